/*
 * Configures MvvmCross for the WPF host of CoreApp. It uses a multi-region view presenter and adds
 * a secondary view finder to the default views container. Before the base first-chance
 * initialisation runs, it upgrades user settings once if flagged and registers each platform
 * service as an IoC singleton. Logging for the IoC services, the log provider and the log factory
 * all comes from the single logger that App.CreateLog shares.
 */
using SYBENO.Mvvm;
using MvvmCross;
using MvvmCross.Core;
using MvvmCross.IoC;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Platforms.Wpf.Core;
using MvvmCross.Platforms.Wpf.Presenters;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using System.Windows.Controls;

namespace SYBENO
{

	public class Setup : MvxWpfSetup<EVVARIO.CoreApp>
	{
		protected override IMvxWpfViewPresenter CreateViewPresenter(ContentControl root)
		{
			return new MvxMultiRegionWpfViewPresenter(root);
		}

		protected override IMvxWpfViewsContainer CreateWpfViewsContainer()
		{
			IMvxWpfViewsContainer container = base.CreateWpfViewsContainer();
			// The secondary finder is added to the container that the base method builds, so the
			// default view lookup is kept.
			container.AddSecondary(new MvxSecondaryViewFinder());
			return container;
		}

		protected override void InitializeFirstChance(IMvxIoCProvider iocProvider)
		{
			MITEVEX.Utility.Core.Logger.I("Start", "Setup:InitializeFirstChance");
			// When the flag is set, Upgrade copies settings from the previous application version.
			// Clearing the flag and saving keeps this from repeating on later starts.
			if (Properties.Settings.Default.UpdateSettings)
			{
				Properties.Settings.Default.Upgrade();
				Properties.Settings.Default.UpdateSettings = false;
				Properties.Settings.Default.Save();
			}

			// Every registration below happens before base.InitializeFirstChance runs.
			Mvx.IoCProvider.RegisterSingleton(new Interfaces.SystemInfo() as SW.ACL.ISystemInfo);
			Mvx.IoCProvider.RegisterSingleton(new Interfaces.UtilInfo() as EVVARIO.Interfaces.IUtilInfo);
			Mvx.IoCProvider.RegisterSingleton(new Interfaces.SaveW10() as EVVARIO.Interfaces.ISave);
			Mvx.IoCProvider.RegisterSingleton(new Interfaces.ShareW10() as EVVARIO.Interfaces.IShare);
			// This is the App instance that App.RegisterSetup stored, registered as IAppLifecycle.
			Mvx.IoCProvider.RegisterSingleton(App.AppLifecycle);
			Mvx.IoCProvider.RegisterSingleton(new Interfaces.UIDialog() as EVVARIO.Interfaces.IUIDialog);
			Mvx.IoCProvider.RegisterSingleton(new Interfaces.ShareServiceW10() as EVVARIO.Report.IShareService);
			// This is the same logger instance that App.RegisterSetup passed to Logger.Init.
			Mvx.IoCProvider.RegisterSingleton(App.CreateLog() as MITEVEX.Utility.Core.ISerilogCreator);
			Mvx.IoCProvider.RegisterSingleton(new Services.PrefService() as EVVARIO.Services.IPrefService);
			Mvx.IoCProvider.RegisterSingleton(new MvxMessengerHub() as IMvxMessenger);
			// The factory overload registers a singleton that is created when it is first
			// resolved, not here.
			Mvx.IoCProvider.RegisterSingleton(() => new MvxHamburgerTogglePresentationHint() as MvxPresentationHint);
			Mvx.IoCProvider.RegisterSingleton(new Interfaces.VComFactory() as EVVARIO.Interfaces.IVComFactory);
			Mvx.IoCProvider.RegisterSingleton(new Services.VComService() as EVVARIO.Services.IVComService);
			// This registers the existing shared Instance instead of constructing a new creator.
			Mvx.IoCProvider.RegisterSingleton(Interfaces.PDFReportCreatorW10.Instance as AASW08_Lib.Core.Report.IReportCreator);
			Mvx.IoCProvider.RegisterSingleton(new Interfaces.BugManager() as EVVARIO.Interfaces.IBugReporterService);
			base.InitializeFirstChance(iocProvider);
		}

		protected override Microsoft.Extensions.Logging.ILoggerProvider CreateLogProvider()
		{
			return App.CreateLog().Provider();
		}

		protected override Microsoft.Extensions.Logging.ILoggerFactory CreateLogFactory()
		{
			return App.CreateLog().Factory();
		}
	}
}
