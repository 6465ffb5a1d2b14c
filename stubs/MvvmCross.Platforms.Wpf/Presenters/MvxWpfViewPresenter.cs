// Stand-in for MvvmCross.Platforms.Wpf 8 (not served here): the view presenter base of 003's multi-region
// presenter. It shows each view as the content of the root control (the main window), keeps the shown views
// in a stack, and on Close of the top view model shows the one before.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Wpf.Presenters
{
    public interface IMvxWpfViewPresenter : IMvxViewPresenter
    {
    }

    public class MvxWpfViewPresenter : IMvxWpfViewPresenter
    {
        private readonly ContentControl _root;
        private readonly Stack<FrameworkElement> _shown = new Stack<FrameworkElement>();

        public MvxWpfViewPresenter(ContentControl contentControl)
        {
            _root = contentControl;
        }

        public virtual Task<bool> Show(MvxViewModelRequest request)
        {
            var view = Mvx.IoCProvider.Resolve<IMvxWpfViewLoader>().CreateView(request);
            _shown.Push(view);
            _root.Content = view;
            return Task.FromResult(true);
        }

        public virtual Task<bool> Close(IMvxViewModel viewModel)
        {
            if (_shown.Count == 0 || _shown.Peek().DataContext != viewModel)
                return Task.FromResult(false);
            _shown.Pop();
            _root.Content = _shown.Count > 0 ? _shown.Peek() : null;
            return Task.FromResult(true);
        }

        /// <summary>Acts on MvxClearHistoryPresentationHint (only the view shown now stays); other hints are for derived presenters.</summary>
        public virtual Task<bool> ChangePresentation(MvxPresentationHint hint)
        {
            if (hint is not MvxClearHistoryPresentationHint || _shown.Count == 0)
                return Task.FromResult(false);
            var current = _shown.Pop();
            _shown.Clear();
            _shown.Push(current);
            return Task.FromResult(true);
        }
    }
}

namespace MvvmCross.Platforms.Wpf.Presenters.Attributes
{
    /// <summary>Shows the view as the content of the main window: what the base presenter does for every view.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxContentPresentationAttribute : Attribute
    {
    }
}
