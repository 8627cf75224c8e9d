/*
 * Saves a Settings object and derives a current path string from one.
 */
using Renrerio.ClassLibrary.SLDataStore;

namespace Renrerio.AppLib.SLReporter.Interfaces;

public interface ISettingsService
{
  void Save(Settings settings);
  string GetCurrentPath(Settings settings);
}
