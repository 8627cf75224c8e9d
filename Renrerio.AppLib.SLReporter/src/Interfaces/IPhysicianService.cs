/*
 * Looks up a physician, possibly finding none, and splits an address line into three strings.
 */
using Renrerio.ClassLibrary.SLDataStore;

namespace Renrerio.AppLib.SLReporter.Interfaces;

public interface IPhysicianService
{
  PhyProfile? GetPhysician(string physicianName, string practiceName);

  (string, string, string?) ExtractAddressInfo(string addr3);
}
