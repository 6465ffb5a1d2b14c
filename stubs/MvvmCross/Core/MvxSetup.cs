// Stand-in for MvvmCross 8 (not served here): the start sequence shared by the hosts: a new IoC container,
// logging and navigation registered, the platform's services, InitializeFirstChance, the core application
// built and initialized (it registers its services and its IMvxAppStart).
using Microsoft.Extensions.Logging;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace MvvmCross.Core
{
    public abstract class MvxSetup
    {
        public virtual void Initialize()
        {
            var iocProvider = MvxIoCProvider.Initialize();
            iocProvider.RegisterSingleton<IMvxIoCProvider>(iocProvider);
            iocProvider.RegisterSingleton<ILoggerFactory>(CreateLogFactory());
            iocProvider.RegisterSingleton<ILoggerProvider>(CreateLogProvider());
            iocProvider.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService(iocProvider));
            InitializePlatformServices(iocProvider);
            InitializeFirstChance(iocProvider);
            var application = CreateApp(iocProvider);
            iocProvider.RegisterSingleton<IMvxApplication>(application);
            application.Initialize();
        }

        /// <summary>The host registers its view presenter, views and dispatcher here.</summary>
        protected virtual void InitializePlatformServices(IMvxIoCProvider iocProvider)
        {
        }

        protected virtual void InitializeFirstChance(IMvxIoCProvider iocProvider)
        {
        }

        protected abstract ILoggerProvider CreateLogProvider();

        protected abstract ILoggerFactory CreateLogFactory();

        protected abstract IMvxApplication CreateApp(IMvxIoCProvider iocProvider);
    }

    public abstract class MvxSetup<TApplication> : MvxSetup where TApplication : class, IMvxApplication
    {
        protected override IMvxApplication CreateApp(IMvxIoCProvider iocProvider)
            => iocProvider.IoCConstruct<TApplication>();
    }
}
