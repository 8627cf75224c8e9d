/*
 * Contract giving other code one access point to application-wide state and services: revision
 * numbers, settings, data managers, the main window and page, and resource and normal-limit
 * lookups. DeviceSerialNbr is the only property it lets callers set.
 */
using Renrerio.ClassLibrary.SLDataStore;
using Renrerio.ClassLibrary.SLPacketLib;

namespace Renrerio.AppLib.SLReporter.Interfaces;

public interface IApplicationService
{
  int DeviceSerialNbr { get; set; }
  byte ClientMajorRev { get; }
  byte ClientMinorRev { get; }
  int ClientBuild { get; }
  Settings Settings { get; }
  WindowMain MainWindow { get; }
  DataManager GetPendingDataManager();
  DataManager GetArchiveDataManager();
  Settings GetCurrentSettings();
  ITestManagerPage GetTestManagerPage();
  ParameterNormalLimit GetAmplitudeNormalLimit(Settings settings, int fwRevMajor, GenDevice getGenDevice);
  ParameterNormalLimit GetConductionVelocityNormalLimit(Settings settings, int fwRevMajor, GenDevice getGenDevice);
  object FindResource(object resourceKey);
}
