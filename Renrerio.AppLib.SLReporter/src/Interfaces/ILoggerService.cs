/*
 * Four string-message logging entry points, split into safe, unsafe, general and cloud.
 */
namespace Renrerio.AppLib.SLReporter.Interfaces;

public interface ILoggerService
{
  void LogSafe(string message);
  void LogUnsafe(string message);
  void LogMessage(string message);
  void LogCloudMessage(string message);
}
