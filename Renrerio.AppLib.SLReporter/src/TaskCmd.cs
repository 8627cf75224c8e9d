/*
 * Task commands numbered from 1, so no command is 0 and TechniciansWatcherEvent is 8.
 */
namespace Renrerio.AppLib.SLReporter;

public enum TaskCmd
{
  FileWatcherEvent = 0x01,
  ShowFileImage,
  InstallDeviceUpdate,
  InstallDeviceUpdateCompleted,
  InstallAppUpdate,
  ShutdownApp,
  PhyProfilesWatcherEvent,
  TechniciansWatcherEvent,
}
