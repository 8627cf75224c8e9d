/*
 * Holds a TaskCmd command together with an untyped info object, both set once at construction and
 * exposed read-only.
 */
namespace Renrerio.AppLib.SLReporter
{
    public class TaskRequest
    {
        private TaskCmd taskCmd;
        private object taskInfo;

        public TaskRequest(TaskCmd taskCmd, object taskInfo)
        {
            this.taskCmd = taskCmd;
            this.taskInfo = taskInfo;
        }

        public TaskCmd TaskCommand => this.taskCmd;

        public object TaskInfo => this.taskInfo;
    }
}
