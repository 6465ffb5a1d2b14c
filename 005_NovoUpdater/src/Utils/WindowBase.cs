/*
 * A base window that forwards its load and closing events to a BaseViewModel held in DataContext,
 * and that can focus a named control once queued UI work has run.
 */
using NovoUpdater.ViewModels;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;
using System;

namespace NovoUpdater.Utils
{
    public class WindowBase : Window
    {
        public WindowBase()
        {
            Loaded += Window_Loaded;
            Closing += Window_Closing;
        }
        /// <summary>
        /// A DataContext that is not a BaseViewModel is ignored at load time,
        /// like the closing handler.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as BaseViewModel)?.ViewLoaded();
        }

        /// <summary>
        /// The view model receives the same CancelEventArgs, so setting Cancel there keeps the
        /// window open.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            (DataContext as BaseViewModel)?.ViewClosing(e);
        }

        /// <summary>
        /// Does nothing if FindName finds no element or finds one that is not a Control. Otherwise
        /// the focus change is queued at Input priority, so it runs after pending work of higher
        /// priority such as layout and rendering; the method returns before focus is applied.
        /// </summary>
        public void Focus(string controlName)
        {
            bool focused;

            var ctrl = FindName(controlName) as Control;

            if (ctrl is not null)
            {
                focused = false;
                Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
                {
                    Keyboard.Focus(ctrl);
                    focused = ctrl.Focus();
                }));
            }
        }
    }
}
