/*
 * Asynchronous contract to create or update a study upload from a request and settings, each
 * returning a CloudSyncResult.
 */
using System.Threading.Tasks;
using Renrerio.AppLib.SLReporter.Models;
using Renrerio.ClassLibrary.SLDataStore;

namespace Renrerio.AppLib.SLReporter.Interfaces;

public interface ICloudSyncService
{
  Task<CloudSyncResult> CreateStudyUpload(
    StudyUploadRequest study,
    Settings settings
  );
  Task<CloudSyncResult> UpdateStudyUpload(
    StudyUploadRequest study,
    Settings settings
  );
}
