/*
 * Creates a new test asynchronously, possibly yielding null, and formats tree item headers for
 * search results in short or full form.
 */
using System;
using System.Threading.Tasks;
using Renrerio.ClassLibrary.SLPacketLib;
using Renrerio.AppLib.SLReporter.Models;

namespace Renrerio.AppLib.SLReporter.Interfaces;

public interface IStudyService
{
  Task<NewTestModel?> CreateNewTestAsync(
    byte[] image,
    DateTime createdOn,
    ModelDevice modelDevice,
    int indexPacketEnd,
    string? id,
    IStudyServiceHelper studyServiceHelper
  );
  string GetTreeItemHeader(SearchData item, bool isShort);
}
