/*
 * Tracks running tasks to publish a loading flag and the messages of unfinished tasks, with change
 * notifications for binding. WithLoadingAsync adds a task under a lock and starts a background
 * polling loop if none is running. Each second the loop publishes the messages of incomplete
 * tasks, sets the flag, and drops completed tasks, exiting once the list is empty.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Renrerio.AppLib.SLReporter
{
    public class LoadService : INotifyPropertyChanged
    {
        private object lockObject = new object();
        private List<TaskModel> tasks = new List<TaskModel>();
        /// <summary>
        /// All registrations share this one instance, since the constructor is private.
        /// </summary>
        public static LoadService Instance { get; } = new LoadService();
        private LoadService() { }
        private Task watcher;
        public event PropertyChangedEventHandler PropertyChanged;

        private bool isLoading;

        public bool IsLoading
        {
            get { return isLoading; }
            private set
            {
                if (isLoading != value)
                {
                    isLoading = value;
                    OnPropertyChanged();
                }
            }
        }

        private IEnumerable<string> tasksMessages;

        public IEnumerable<string> TasksMessages
        {
            get { return tasksMessages; }
            private set
            {
                tasksMessages = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Returns the same task it was given, so a caller can await it directly while it is
        /// tracked.
        /// </summary>
        public T WithLoadingAsync<T>(T action, string message) where T : Task
        {
            var task = new TaskModel(action, message);
            lock (lockObject)
            {
                tasks.Add(task);
            }

            if (watcher == null)
            {
                watcher = Task.Run(VerifyTasks);
            }

            return action;
        }

        private async Task VerifyTasks()
        {
            while (tasks.Count > 0)
            {
                lock (lockObject)
                {
                    // Copied to an array so the published messages stay fixed when the list is
                    // pruned on the next line.
                    TasksMessages = tasks.Where(t => !t.Action.IsCompleted).Select(t => t.Message).ToArray();
                    IsLoading = TasksMessages.Any();

                    tasks.RemoveAll(t => t.Action.IsCompleted);
                }
                await Task.Delay(1000).ConfigureAwait(false);
            }

            // Cleared so that the next registration starts a new loop.
            watcher = null;
        }

        void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
