// Stand-in for MvvmCross.Platforms.Wpf 8 (not served here): the WPF application base of 003's App.
// When the main window has loaded, it runs the registered setup (IoC, services, CoreApp.Initialize)
// and the app start, which shows the first view model in that window.
using System;
using System.Windows;
using MvvmCross.Platforms.Wpf.Core;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Wpf.Views
{
    public class MvxApplication : Application
    {
        private Type _setupType;
        private bool _initialized;

        public MvxApplication()
        {
            RegisterSetup();
        }

        /// <summary>The app calls RegisterSetupType here.</summary>
        protected virtual void RegisterSetup()
        {
        }

        public void RegisterSetupType<TMvxSetup>() where TMvxSetup : MvxWpfSetup, new()
        {
            _setupType = typeof(TMvxSetup);
        }

        /// <summary>Called by the main MvxWindow once loaded: setup, then the first navigation.</summary>
        public virtual async void ApplicationInitialized()
        {
            if (_initialized || MainWindow == null)
                return;
            _initialized = true;
            var setup = (MvxWpfSetup)Activator.CreateInstance(_setupType);
            setup.PlatformInitialize(Dispatcher, MainWindow);
            setup.Initialize();
            await Mvx.IoCProvider.Resolve<IMvxAppStart>().StartAsync();
        }
    }
}
