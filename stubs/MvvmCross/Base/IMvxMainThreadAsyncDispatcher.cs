// Stand-in for MvvmCross 8 (not served here): the UI-thread dispatcher that the platform host registers.
// With none registered (tests, console hosts) work runs on the calling thread.
using System;
using System.Threading.Tasks;

namespace MvvmCross.Base
{
    public interface IMvxMainThreadAsyncDispatcher
    {
        bool IsOnMainThread { get; }

        Task ExecuteOnMainThreadAsync(Func<Task> action);
    }

    internal static class MvxMainThread
    {
        public static Task Run(Action action)
            => Run(() => { action(); return Task.CompletedTask; });

        public static Task Run(Func<Task> action)
        {
            IMvxMainThreadAsyncDispatcher dispatcher = null;
            if (Mvx.IoCProvider?.TryResolve(out dispatcher) != true || dispatcher.IsOnMainThread)
                return action();
            return dispatcher.ExecuteOnMainThreadAsync(action);
        }

        public static async Task<T> Run<T>(Func<Task<T>> action)
        {
            T result = default(T);
            await Run(async () => { result = await action(); });
            return result;
        }
    }
}
