/*
 * Accepts TaskRequest items into a queue and has a separate Start call.
 */
namespace Renrerio.AppLib.SLReporter.Interfaces;

public interface ITaskManager
{
  void Enqueue(TaskRequest tr);
  void Start();
}
