/*
 * Marks studies for upload, syncs pending ones asynchronously and returns a success flag, and logs
 * the studies that still need upload.
 */
using System.Threading.Tasks;
using Renrerio.ClassLibrary.SLDataStore;
using Renrerio.ClassLibrary.SLPacketLib;

namespace Renrerio.AppLib.SLReporter.Interfaces;

public interface IStudyUploadService
{
  void MarkStudyForUpload(MemoryMap study);
  Task<bool> SyncStudiesNeedingUpload(Settings settings);
  void LogStudiesNeedingUpload();
}
