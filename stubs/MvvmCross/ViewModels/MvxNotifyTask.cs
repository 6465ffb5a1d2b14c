// Stand-in for MvvmCross 8 (not served here): starts a task and watches it, so a fault never goes unobserved;
// the fault is handed to onException when given.
using System;
using System.Threading.Tasks;

namespace MvvmCross.ViewModels
{
    public sealed class MvxNotifyTask
    {
        private MvxNotifyTask(Task task, Action<Exception> onException)
        {
            Task = task;
            TaskCompleted = Watch(task, onException);
        }

        /// <summary>The task itself (awaiting it rethrows its fault).</summary>
        public Task Task { get; }

        /// <summary>Completes when the task ends, whatever the outcome.</summary>
        public Task TaskCompleted { get; }

        public bool IsFaulted => Task.IsFaulted;

        public Exception Exception => Task.Exception?.InnerException;

        public static MvxNotifyTask Create(Func<Task> asyncAction, Action<Exception> onException = null)
        {
            Task task;
            try
            {
                task = asyncAction();
            }
            catch (Exception ex)
            {
                task = Task.FromException(ex);
            }
            return new MvxNotifyTask(task, onException);
        }

        public static MvxNotifyTask Create(Task task, Action<Exception> onException = null)
            => new MvxNotifyTask(task, onException);

        private static async Task Watch(Task task, Action<Exception> onException)
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                onException?.Invoke(ex);
            }
        }
    }
}
