// Stand-in for MvvmCross 8 (not served here): ICommand implementations over delegates.
// CanExecuteChanged is raised on the UI thread when a dispatcher is registered.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Base;

namespace MvvmCross.Commands
{
    public abstract class MvxCommandBase
    {
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
            => MvxMainThread.Run(() => CanExecuteChanged?.Invoke(this, EventArgs.Empty));

        /// <summary>A command parameter as T: null gives default(T); other types are converted (a binding may give "1" for an int).</summary>
        protected static T ToParameter<T>(object parameter)
        {
            if (parameter == null)
                return default(T);
            if (parameter is T typed)
                return typed;
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(parameter, target, CultureInfo.InvariantCulture);
        }
    }

    public class MvxCommand : MvxCommandBase, IMvxCommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute() => _canExecute == null || _canExecute();

        public bool CanExecute(object parameter) => CanExecute();

        public void Execute()
        {
            if (CanExecute())
                _execute();
        }

        public void Execute(object parameter) => Execute();
    }

    public class MvxCommand<T> : MvxCommandBase, IMvxCommand<T>
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(T parameter) => _canExecute == null || _canExecute(parameter);

        public bool CanExecute() => CanExecute(default(T));

        public bool CanExecute(object parameter) => CanExecute(ToParameter<T>(parameter));

        public void Execute(T parameter)
        {
            if (CanExecute(parameter))
                _execute(parameter);
        }

        public void Execute() => Execute(default(T));

        public void Execute(object parameter) => Execute(ToParameter<T>(parameter));
    }

    /// <summary>Runs a task per execution; while one runs, CanExecute is false unless concurrent runs are allowed.</summary>
    public abstract class MvxAsyncCommandBase : MvxCommandBase
    {
        private readonly bool _allowConcurrentExecutions;
        private int _running;

        protected MvxAsyncCommandBase(bool allowConcurrentExecutions)
        {
            _allowConcurrentExecutions = allowConcurrentExecutions;
        }

        public bool IsRunning => _running > 0;

        protected bool CanStart => _allowConcurrentExecutions || !IsRunning;

        /// <summary>
        /// The delegate gets no cancellation token in this stub, unlike MvvmCross, whose async
        /// commands also take a task that receives a CancellationToken and can be cancelled while
        /// they run.
        /// </summary>
        protected async Task Run(Func<Task> execute)
        {
            Interlocked.Increment(ref _running);
            RaiseCanExecuteChanged();
            try
            {
                await execute();
            }
            finally
            {
                Interlocked.Decrement(ref _running);
                RaiseCanExecuteChanged();
            }
        }
    }

    public class MvxAsyncCommand : MvxAsyncCommandBase, IMvxAsyncCommand
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;

        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute() => CanStart && (_canExecute == null || _canExecute());

        public bool CanExecute(object parameter) => CanExecute();

        public Task ExecuteAsync(object parameter = null)
            => CanExecute() ? Run(_execute) : Task.CompletedTask;

        /// <summary>Starts the task without waiting for it (as a bound button does).</summary>
        public void Execute() => ExecuteAsync();

        public void Execute(object parameter) => ExecuteAsync(parameter);
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommandBase, IMvxAsyncCommand<T>
    {
        private readonly Func<T, Task> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(T parameter) => CanStart && (_canExecute == null || _canExecute(parameter));

        public bool CanExecute() => CanExecute(default(T));

        public bool CanExecute(object parameter) => CanExecute(ToParameter<T>(parameter));

        public Task ExecuteAsync(T parameter)
            => CanExecute(parameter) ? Run(() => _execute(parameter)) : Task.CompletedTask;

        /// <summary>Starts the task without waiting for it (as a bound button does).</summary>
        public void Execute(T parameter) => ExecuteAsync(parameter);

        public void Execute() => Execute(default(T));

        public void Execute(object parameter) => Execute(ToParameter<T>(parameter));
    }
}
