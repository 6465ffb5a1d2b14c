using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace NovoUpdater.ViewModels
{
    /// <summary>
    /// What every window of the updater shows: title, busy state, messages, errors and progress;
    /// the window forwards its Loaded and Closing here (WindowBase).
    /// </summary>
    public class BaseViewModel : ObservableObject
    {
        /// <summary>
        /// Cancelled when the window closes: every running step stops.
        /// </summary>
        protected CancellationTokenSource _CancelToken = new CancellationTokenSource();

        /// <summary>
        /// Cancelled by the upload when it fails, to stop the status reading.
        /// </summary>
        protected CancellationTokenSource _ErrorCanceler = new CancellationTokenSource();

        public bool DesignMode => DesignerProperties.GetIsInDesignMode(new DependencyObject());

        /// <summary>
        /// Version of the program.
        /// </summary>
        public string V => Assembly.GetExecutingAssembly().GetName().Version?.ToString(3);

        private string title;
        public string Title { get => title; set => SetProperty(ref title, value); }

        private bool busy;
        public bool Busy { get => busy; set => SetProperty(ref busy, value); }

        private string errors;
        /// <summary>
        /// Text of the message panel; the panel shows while it is not empty.
        /// </summary>
        public string Errors
        {
            get => errors;
            set
            {
                if (SetProperty(ref errors, value))
                    ErrorShow = !string.IsNullOrEmpty(value);
            }
        }

        private bool errorShow;
        public bool ErrorShow { get => errorShow; set => SetProperty(ref errorShow, value); }

        private string errorImg;
        public string ErrorImg { get => errorImg; set => SetProperty(ref errorImg, value); }

        private string messages;
        public string Messages { get => messages; set => SetProperty(ref messages, value); }

        private int progress;
        public int Progress { get => progress; set => SetProperty(ref progress, value); }

        private bool progressIndeterminate;
        public bool ProgressIndeterminate { get => progressIndeterminate; set => SetProperty(ref progressIndeterminate, value); }

        public virtual void ViewLoaded()
        {
        }

        public virtual void ViewClosing(CancelEventArgs e)
        {
        }

        /// <summary>
        /// Clears the last run's messages, errors and progress before a new one.
        /// </summary>
        public Task Reset()
        {
            Errors = "";
            ErrorImg = null;
            Messages = "";
            Progress = 0;
            ProgressIndeterminate = false;
            return Task.CompletedTask;
        }
    }
}
