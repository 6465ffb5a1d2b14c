/*
 * Wraps Serilog behind static methods. Init stores the creator, and each logging call first runs
 * Create, which lazily builds the main logger and a communication child. BugReportStart closes
 * both and blocks re-creation until BugReportStop. While no logger exists, the text methods print
 * to the console, and IS, DS, VS and WS drop the message. One family of methods takes Serilog
 * templates and values; another takes a plain message joined after the calling member's name.
 */
using Serilog;

namespace MITEVEX.Utility.Core
{
	public class Logger
	{
		public static SerilogConfig.e_RollingInterval RollingInterval = SerilogConfig.e_RollingInterval.Day;
		public static string OutputTemplate = "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] ({Caller}) {Message:lj}{NewLine}{Exception}";
		public static string PropertyNameCaller = "Caller";


		private static ISerilogCreator _LogCreator;
		private static ILogger _Log;
		private static ILogger _LogComm;
		private static bool _ToDebugConsoleWriteLine;
		private static bool _Reporting;

		// info
		public static string Folder => _LogCreator.Folder;
		/// <summary>
		/// These read through the creator set by Init, so Init must run before any of them is used;
		/// LogZipper relies on Folder and DatabaseFullPath.
		/// </summary>
		public static string File => _LogCreator.File;
		public static string FileCom => _LogCreator.FileCom;
		public static string FullPath => _LogCreator.FullPath;
		public static string FullPathCom => _LogCreator.FullPathCom;
		public static string Prefix => _LogCreator.Prefix;
		public static string DatabaseFullPath => _LogCreator.DatabaseFullPath;

		/// <summary>
		/// Returns false rather than failing while no logger exists, such as during a bug report.
		/// </summary>
		public static bool Verbose => _Log == null ? false : _Log.IsEnabled(Serilog.Events.LogEventLevel.Verbose);
		public static bool VerboseCom => _LogComm == null ? false : _LogComm.IsEnabled(Serilog.Events.LogEventLevel.Verbose);


		// INIT ---------------------------------------------------------------------------------
		public static string pippo = null;
		public static void Init(ISerilogCreator logCreator, bool toDebugConsoleWriteLine = false)
		{
			_LogCreator = logCreator;
			_ToDebugConsoleWriteLine = toDebugConsoleWriteLine;
		}

		public static void InitASP()
		{
			// Both fields point to Serilog's global logger, so communication messages lack the COM
			// property here. After a Close, Create rebuilds from the creator instead.
			_Log = Serilog.Log.Logger;
			_LogComm = Serilog.Log.Logger;
		}


		// BUG REPORTING ---------------------------------------------------------------------------------
		public static void BugReportLogLevel(bool activate = true)
		{
			F("Activating full log {FullLog}", activate);
			if (activate)
			{
				_LogCreator.ChangeLogLevel(Serilog.Events.LogEventLevel.Verbose);
				_LogCreator.ChangeLogLevelCom(Serilog.Events.LogEventLevel.Verbose);
			}
			else
				_LogCreator.DefaultLogLevel();
		}

		public static bool FullLog => _LogCreator.LogLevel == Serilog.Events.LogEventLevel.Verbose;

		// BUG REPORT
		public static void BugReportStart()
		{
			_Reporting = true;

			Close();
		}

		public static void BugReportStop()
		{
			_Reporting = false;

			// Clearing _Reporting first lets Create build new loggers; the level reset then undoes
			// any full-log setting from before the report.
			if (_Log == null)
				Create();

			BugReportLogLevel(false);
		}

		
		// CALLER TEMPLATE
		public static ILogger CallerLogger(string caller) 
		{
			// Returns null while no logger exists, so callers must check before use.
			return _Log?.ForContext(PropertyNameCaller, caller);
		}


		// CREATE/CLOSE ---------------------------------------------------------------------------------
		private static void Create()
		{
			// Does nothing during a bug report or when loggers already exist, so repeated calls
			// cost one or two checks.
			if (_Reporting)
				return;

			if (_Log == null)
			{
				_Log = _LogCreator?.Create();
				// The communication logger is a child of the main one tagged COM=true, so both
				// share sinks and are replaced together.
				_LogComm = _Log?.ForContext("COM", true);
			}
		}

		private static void Close()
		{
			// CloseAndFlush acts on Serilog's global logger. The fields are then cleared so that
			// the next Create outside a report builds fresh loggers.
			Log.CloseAndFlush();

			_Log = null;
			_LogComm = null;
		}


		// CVP   V Information I  Warning E  Error F (Fatal) - PARAMS ---------------------------------------------------------------------------------
		public static void V(string template, params object[] propertyValues)
		{
			Create();
			// The console fallback joins the values after the raw template with commas; the debug
			// line shows only the template.
			if (_Log == null)
				System.Console.WriteLine("AASWXX.V: " + template + (propertyValues == null ? "" : string.Join(",", propertyValues)));
			else
				_Log.Verbose(template, propertyValues);
			if (_ToDebugConsoleWriteLine)
				System.Diagnostics.Debug.WriteLine($"SWLOG.V: {template}");
		}

		public static void i(string template, params object[] propertyValues)
		{
			Create();
			if (_Log == null)
				System.Console.WriteLine("AASWXX.i: " + template + (propertyValues == null ? "" : string.Join(",", propertyValues)));
			else
				_Log.Information(template, propertyValues);
			if (_ToDebugConsoleWriteLine)
				System.Diagnostics.Debug.WriteLine($"SWLOG.i: {template}");
		}

		public static void E(System.Exception ex, string template, params object[] propertyValues)
		{
			Create();
			if (_Log == null)
				System.Console.WriteLine("AASWXX.E: " + template + (propertyValues == null ? "" : string.Join(",", propertyValues)));
			else
				_Log.Error(ex, template, propertyValues);
			if (_ToDebugConsoleWriteLine)
				System.Diagnostics.Debug.WriteLine($"SWLOG.E: {template}");
		}

		public static void F(string template, params object[] propertyValues)
		{
			Create();
			if (_Log == null)
				System.Console.WriteLine("AASWXX.F: " + template + (propertyValues == null ? "" : string.Join(",", propertyValues)));
			else
				_Log.Fatal(template, propertyValues);
			if (_ToDebugConsoleWriteLine)
				System.Diagnostics.Debug.WriteLine($"SWLOG.F: {template}");
		}


		// CVP   V Information I  Warning E  Error F (Fatal) --------------------------------------------------------------------------------
		public static void I(string message, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
		{
			// The message becomes part of the template after a {Callerz} placeholder. For example,
			// I("Started") inside Run logs the template "{Callerz}.Started" with Callerz = "Run".
			// Braces in the message are therefore read as placeholders.
			Create();
			if (_Log == null)
				System.Console.WriteLine("AASWXX.I: " + caller + ": " + message);
			else
				_Log.Information("{Callerz}." + message, caller);
			if (_ToDebugConsoleWriteLine)
				System.Diagnostics.Debug.WriteLine($"SWLOG.i: {caller}:  {message}");
		}

		public static void D(string message, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
		{
			Create();
			if (_Log == null)
				System.Console.WriteLine("AASWXX.D: " + caller + ": " + message);
			else
				_Log.Debug("{Callerz}." + message, caller);
			if (_ToDebugConsoleWriteLine)
				System.Diagnostics.Debug.WriteLine($"SWLOG.D: {caller}:  {message}");
		}

		public static void W(string message, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
		{
			Create();
			if (_Log == null)
				System.Console.WriteLine("AASWXX.W: " + caller + ": " + message);
			else
				_Log.Warning("{Callerz}." + message, caller);
			if (_ToDebugConsoleWriteLine)
				System.Diagnostics.Debug.WriteLine($"SWLOG.W: {caller}:  {message}");
		}

		/// <summary>
		/// Unlike the template overload above, this one takes an optional exception and the caller
		/// name; LogZipper passes the method name explicitly as the third argument.
		/// </summary>
		public static void E(string message, System.Exception ex = null, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
		{
			Create();
			if (_Log == null)
				System.Console.WriteLine("AASWXX.E: " + caller + ": " + message + ". " + ex?.ToString());
			else
				_Log.Error(ex, "{Callerz}." + message, caller);
			if (_ToDebugConsoleWriteLine)
				System.Diagnostics.Debug.WriteLine($"SWLOG.E: {caller}:  {message}");
		}


		// COM ---------------------------------------------------------------------------
		public static void IS(string msg, byte[] comm, int? cut = null, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
		{
			Create();
			// Nothing is written, not even to the console, when the communication logger is
			// absent; cut is passed to Utility.Stringify unchanged.
			_LogComm?.Information("{Callerz}." + msg + ": {Raw}", caller, Utility.Stringify(comm, cut));
		}

		public static void DS(string msg, byte[] comm, int? cut = null, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
		{
			Create();
			_LogComm?.Debug("{Callerz}." + msg + ": {Raw}", caller, Utility.Stringify(comm, cut));
		}

		public static void VS(string msg, byte[] comm, int? cut = null, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
		{
			Create();
			_LogComm?.Verbose("{Callerz}." + msg + ": {Raw}", caller, Utility.Stringify(comm, cut));
		}

		public static void WS(string msg, byte[] comm, int? cut = null, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
		{
			Create();
			_LogComm?.Warning("{Callerz}." + msg + ": {Raw}", caller, Utility.Stringify(comm, cut));
		}

		public static void ES(string msg, byte[] comm, System.Exception ex = null, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
		{
			Create();
			// ES tests the main logger for its console fallback, and always passes the payload to
			// Stringify without a cut.
			if (_Log == null)
				System.Console.WriteLine("AASWXX.ES: " + caller + ": " + msg + ". " + ex?.ToString());
			else
				_LogComm?.Error(ex, "{Callerz}." + msg + ": {Raw}", caller, Utility.Stringify(comm));
		}


		// -------------------------------------------------
		public static string TrimToken(string token, int cut = 10)
		{
			// A null token fails the length test and comes back null. A 14-character token with
			// cut 10 becomes its first 10 characters plus three dots, 13 in all.
			if (token?.Length > cut)
				return token.Remove(cut) + "...";
			return token;
		}

		public static string Trim(string msg, int cut = 15)
		{
			// Same rule as TrimToken but with a default of 15 and a single ellipsis character, so
			// a 20-character message becomes 16 characters.
			if (msg?.Length > cut)
				return msg.Remove(cut) + "…";
			return msg;
		}
	}
}
