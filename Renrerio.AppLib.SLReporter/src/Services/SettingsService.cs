/*
 * Null-tolerant wrappers over Settings: with no settings object, reading the path gives null and
 * saving does nothing.
 */
namespace Renrerio.AppLib.SLReporter.Services
{
    using Renrerio.AppLib.SLReporter.Interfaces;
    using Renrerio.ClassLibrary.SLDataStore;

    public class SettingsService : ISettingsService
    {
        public string GetCurrentPath(Settings settings)
        {
            return settings?.CurrentPath;
        }

        public void Save(Settings settings)
        {
            if (settings != null)
            {
                settings.Save();
            }
        }
    }
}
