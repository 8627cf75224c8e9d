/*
 * Paired calls to start and stop an upload process.
 */
namespace Renrerio.AppLib.SLReporter.Interfaces;
public interface IStudyUploadWorker
{
  void StartProcess();
  void StopProcess();
}
