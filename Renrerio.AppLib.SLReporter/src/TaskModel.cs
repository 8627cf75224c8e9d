/*
 * Immutable pairing of a Task with a message string; both are set in the constructor and exposed
 * read-only.
 */
using Renrerio.AppLib.SLReporter;
using System.Threading.Tasks;


namespace Renrerio.AppLib.SLReporter
{

    internal class TaskModel
    {
        public Task Action { get; }
        public string Message { get; }

        public TaskModel(Task action, string message)
        {
            this.Action = action;
            this.Message = message;
        }

    }
}
