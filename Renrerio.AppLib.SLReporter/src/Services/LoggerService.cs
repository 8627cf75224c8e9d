/*
 * Routes messages to four named NLog loggers, each at Info level; where each one writes is set by
 * the NLog configuration.
 */
using NLog;
using Renrerio.AppLib.SLReporter.Interfaces;
using Renrerio.ClassLibrary.SysCoreLib;

namespace Renrerio.AppLib.SLReporter.Services
{
  /// <summary>
  /// Writes to the NLog loggers of the app config: SafeLogger, UnsafeLogger, DefaultLogger and
  /// CloudLogger.
  /// </summary>
  public class LoggerService : ILoggerService
  {
    /// <summary>
    /// Static, so every LoggerService instance shares the same four loggers.
    /// </summary>
    private static readonly Logger safeLogger = LogHelper.GetLogger("SafeLogger");
    private static readonly Logger unsafeLogger = LogHelper.GetLogger("UnsafeLogger");
    private static readonly Logger defaultLogger = LogHelper.GetLogger("DefaultLogger");
    private static readonly Logger cloudLogger = LogHelper.GetLogger("CloudLogger");

    public void LogSafe(string message) => safeLogger.Info(message);

    public void LogUnsafe(string message) => unsafeLogger.Info(message);

    public void LogMessage(string message) => defaultLogger.Info(message);

    /// <summary>
    /// CloudSyncService writes its upload results here.
    /// </summary>
    public void LogCloudMessage(string message) => cloudLogger.Info(message);
  }
}
