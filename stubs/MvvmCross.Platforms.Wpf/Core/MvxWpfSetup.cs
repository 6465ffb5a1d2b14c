// Stand-in for MvvmCross.Platforms.Wpf 8 (not served here): the WPF setup of 003's Setup. Besides the core
// sequence it registers the UI-thread dispatcher, the views container (the views of the setup's assembly),
// the view loader and the view presenter over the main window.
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;
using MvvmCross.Base;
using MvvmCross.Core;
using MvvmCross.IoC;
using MvvmCross.Platforms.Wpf.Presenters;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Wpf.Core
{
    public abstract class MvxWpfSetup : MvxSetup
    {
        private Dispatcher _uiThreadDispatcher;
        private ContentControl _root;

        public virtual void PlatformInitialize(Dispatcher uiThreadDispatcher, ContentControl root)
        {
            _uiThreadDispatcher = uiThreadDispatcher;
            _root = root;
        }

        protected override void InitializePlatformServices(IMvxIoCProvider iocProvider)
        {
            iocProvider.RegisterSingleton<IMvxMainThreadAsyncDispatcher>(new MvxWpfMainThreadDispatcher(_uiThreadDispatcher));
            var container = CreateWpfViewsContainer();
            iocProvider.RegisterSingleton<IMvxWpfViewsContainer>(container);
            iocProvider.RegisterSingleton<IMvxViewsContainer>(container);
            iocProvider.RegisterSingleton<IMvxWpfViewLoader>(new MvxWpfViewLoader());
            var presenter = CreateViewPresenter(_root);
            iocProvider.RegisterSingleton<IMvxWpfViewPresenter>(presenter);
            iocProvider.RegisterSingleton<IMvxViewPresenter>(presenter);
        }

        /// <summary>The views of the setup's assembly (the program's), by [MvxViewFor] or by name.</summary>
        protected virtual IMvxWpfViewsContainer CreateWpfViewsContainer()
        {
            var container = new MvxWpfViewsContainer();
            container.AddViews(GetType().Assembly.GetTypes().Where(t => !t.IsAbstract && typeof(IMvxWpfView).IsAssignableFrom(t)));
            return container;
        }

        protected virtual IMvxWpfViewPresenter CreateViewPresenter(ContentControl root)
            => new MvxWpfViewPresenter(root);
    }

    public abstract class MvxWpfSetup<TApplication> : MvxWpfSetup where TApplication : class, IMvxApplication
    {
        protected override IMvxApplication CreateApp(IMvxIoCProvider iocProvider)
            => iocProvider.IoCConstruct<TApplication>();
    }

    /// <summary>Runs work on the WPF UI thread.</summary>
    public class MvxWpfMainThreadDispatcher : IMvxMainThreadAsyncDispatcher
    {
        private readonly Dispatcher _dispatcher;

        public MvxWpfMainThreadDispatcher(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public bool IsOnMainThread => _dispatcher.CheckAccess();

        public Task ExecuteOnMainThreadAsync(Func<Task> action)
            => IsOnMainThread ? action() : _dispatcher.InvokeAsync(action).Task.Unwrap();
    }
}
