/*
 * Starts and stops the WPF MvvmCross application, and answers two single-argument command lines by
 * exiting at once with a numeric exit code. RegisterSetup builds the shared logger first, stores
 * this instance as the static lifecycle object and then registers Setup, which reads both back
 * through AppLifecycle and CreateLog. A session service handed in through Init is kept in a static
 * field until KeepAlive clears it or OnExit stops it. CreateLog creates one logger and one save
 * object on its first call, and every later caller gets the same logger.
 */
using AASW08_Lib.Core.Report;
using EVVARIO;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Services;
using SYBENO.Interfaces;
using MvvmCross.Core;
using MvvmCross.Platforms.Wpf.Views;
using SW.ACL;
using MITEVEX.Utility.Core;
using System;
using System.IO;
using System.Windows;

namespace SYBENO
{
	/// <summary>
	/// App.xaml 的互動邏輯
	/// </summary>
	public partial class App : MvxApplication, IAppLifecycle
	{
		#region -- Field --

		private static IAppLifecycle _appLifecycle;
		private static ISessionService _session;

		#endregion -- Field --

		#region -- Override --

		protected override void OnStartup(StartupEventArgs sea)
		{
			Logger.I("Start", "App:OnStartup");

			Logger.I("OnStartup", "App:OnStartup");
			base.OnStartup(sea);
			Logger.I("End", "App:OnStartup");

			//AppCenter
			AppCenterUtils.Start("<APP_CENTER_SECRET>");
		}

		protected override void RegisterSetup()
		{
			// The logger is initialised here, before any other step logs through it.
			var lg = App.CreateLog();
			Logger.Init(lg);

			Logger.I("Start", "App:RegisterSetup");
			// This is assigned before Setup is registered, so AppLifecycle already returns this
			// instance when Setup registers it as a singleton.
			_appLifecycle = this;
			this.RegisterSetupType<Setup>();
		}

		private void App_Startup(object sender, StartupEventArgs e)
		{
			try
			{
				Logger.I("Start", "App:App_Startup");
				// A null event, null Args or any count other than one skips both branches, and
				// startup continues normally.
				if (e?.Args?.Length == 1)
				{
					if (e.Args[0] == Constants.ARG_CLOSE)
					{
						Logger.I(Constants.EXIT_PROTOCOL, "App:App_Startup");
						int closeInt;
						// The exit code comes from parsing a constant string, and -1 is used if
						// that string is not an integer.
						if (int.TryParse(Constants.PROTOCOL_NUMBER, out closeInt))
						{
							Logger.I("closeInt:" + closeInt, "App:App_Startup");
							App.Current.Shutdown(closeInt);
						}
						else
						{
							Logger.E("closeInt parsing failed", caller: "App:App_Startup");
							App.Current.Shutdown(-1);
						}
					}
					else if (e.Args[0] == Constants.ARG_VERSION)
					{
						var ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
						int verInt;
						// The exit code is the major version followed by the minor version padded
						// to two digits. For example, version 3.7 gives "307", which is 307.
						if (int.TryParse(ver.Major.ToString() + ver.Minor.ToString().PadLeft(2, '0'), out verInt))
						{
							App.Current.Shutdown(verInt);
						}
						else
						{
							App.Current.Shutdown(-1);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Exceptions are logged and then discarded, so a failure here does not stop the
				// application.
				Logger.E("Exception", ex, "App:App_Startup");
			}
		}

		protected override void OnExit(ExitEventArgs e)
		{
			try
			{
				Logger.I(nameof(OnExit), "App:OnExit");
				// The session is stopped only if Init stored one and KeepAlive has not cleared it
				// since.
				_session?.Stop(nameof(OnExit), false);
			}
			catch (Exception ex)
			{
				Logger.E("Exception", ex, "App:OnExit");
			}
			// This runs outside the try block, so the base exit logic still runs if stopping the
			// session throws.
			base.OnExit(e);
		}

		#endregion -- Override --

		#region -- IAppLifecycle --

		public static IAppLifecycle AppLifecycle => _appLifecycle;

		public void Init(ISessionService session)
		{
			// Only the first session is kept, and later calls are ignored until KeepAlive sets the
			// field back to null.
			if (_session == null)
			{
				Logger.I("初始化 :" + session?.ToString(), "App:Init");
				_session = session;
			}
		}

		public void KeepAlive()
		{
			Logger.I("結束連線 :" + _session, "App:KeepAlive");
			// The reference is dropped without calling Stop, so OnExit will not stop this session.
			_session = null;
		}

		public bool KeepScreenOn()
		{
			return false;
		}

		#endregion -- IAppLifecycle --

		private static SeriloggerW10 seriLog;
		private static ISave save;

		internal static SeriloggerW10 CreateLog()
		{
			var _serilogMinLevelDB = Serilog.Events.LogEventLevel.Information;
			var _serilogMinLevel = Serilog.Events.LogEventLevel.Information;

			if (save == null)
			{
				save = new Interfaces.SaveW10();
			}
			if (seriLog == null)
			{
				// Both the API and UI log file names start with the Windows product code, and both
				// minimum levels are Information.
				seriLog = new SeriloggerW10(
					Constants.PRODUCT_CODE(e_RuntimePlatform.WINDOWS),
					save.LogDirectory,
					Constants.PRODUCT_CODE(e_RuntimePlatform.WINDOWS) + "_api.log",
					Constants.PRODUCT_CODE(e_RuntimePlatform.WINDOWS) + "_ui.log",
					_serilogMinLevel,
					_serilogMinLevelDB,
					Path.Combine(save.DatabasePath, Constants.DB_FILE)
					);
			}
			return seriLog;
		}
	}
}
