/*
 * Builds one Serilog pipeline with console and rolling-file output and installs it as the
 * process-wide static logger. Events are split into two streams by whether they carry a "COM"
 * property. The constructor wires four sub-loggers, two per stream, and each stream is gated by
 * its own LoggingLevelSwitch, so ChangeLogLevel, ChangeLogLevelCom and DefaultLogLevel retune the
 * running sinks without rebuilding them. Create, Factory and Provider all hand out loggers that go
 * through the static Log.Logger, so the constructor has to run before they produce output.
 */
using Microsoft.Extensions.Logging;
using Serilog;
using Serilog.Events;
using MITEVEX.Utility.Core;
using System.IO;
using Serilog.Core;
using System;
using Serilog.Extensions.Logging;

namespace NovoUpdater.Services
{
    public class SeriloggerW10 : ISerilogCreator
    {
        /// <summary>
        /// 209715200 bytes is 200 × 1024 × 1024, that is 200 MiB; each file sink rolls to a new
        /// file when it reaches this size.
        /// </summary>
        public long FileSizeLimit
        {
            get => 209715200L;
#nullable disable
#pragma warning disable CS8618
        }

        /// <summary>
        /// This is the number of rolled files kept per file sink; Serilog deletes older files
        /// beyond 30.
        /// </summary>
        public int FileCountLimit { get => 30; }
        /// <summary>
        /// Reports only the main switch; the level of the COM stream is not exposed here.
        /// </summary>
        public LogEventLevel LogLevel { get => _LogLevelSwitch.MinimumLevel; }
        public string Prefix { get; set; }
        public string Folder { get; set; }
        public string File { get; set; }
        public string FileCom { get; set; }

        /// <summary>
        /// This is read once in the constructor, when the file sinks are built; setting Folder or
        /// File afterwards changes this value but not where logs are written.
        /// </summary>
        public string FullPath { get => Path.Combine(Folder, File); }
        public string FullPathCom { get => Path.Combine(Folder, FileCom); }
        public string DatabaseFullPath { get; set; }

        private readonly LogEventLevel _DefaultLogLevel;
        private readonly LogEventLevel _DefaultLogLevelCom;

        private LoggingLevelSwitch _LogLevelSwitch;
        private LoggingLevelSwitch _LogLevelComSwitch;
        private LoggerConfiguration _LogConfig;
        /// <summary>
        /// Returns whatever Log.Logger holds at call time, so if another instance is constructed
        /// later, this instance's Create returns the newer pipeline.
        /// </summary>
        public Serilog.ILogger Create()
        {
            return Log.Logger;
        }
        /// <summary>
        /// Built without a logger argument, so it forwards to the static Log.Logger that the
        /// constructor assigns.
        /// </summary>
        public Microsoft.Extensions.Logging.ILoggerFactory Factory()
        {
            return new Serilog.Extensions.Logging.SerilogLoggerFactory();
        }
        /// <summary>
        /// Like Factory, it is created without a logger and so writes through the static
        /// Log.Logger.
        /// </summary>
        public ILoggerProvider Provider()
        {
            return new Serilog.Extensions.Logging.SerilogLoggerProvider();
        }

        /// <summary>
        /// The switch is read for each event, so the new level applies from the next write to both
        /// the non-COM console sink and the non-COM file sink.
        /// </summary>
        public void ChangeLogLevel(LogEventLevel level)
        {
            _LogLevelSwitch.MinimumLevel = level;
        }
        public void ChangeLogLevelCom(LogEventLevel level)
        {
            _LogLevelComSwitch.MinimumLevel = level;
        }
        /// <summary>
        /// Restores both switches to the levels captured in the constructor, undoing any earlier
        /// ChangeLogLevel or ChangeLogLevelCom calls.
        /// </summary>
        public void DefaultLogLevel()
        {
            _LogLevelSwitch.MinimumLevel = _DefaultLogLevel;
            _LogLevelComSwitch.MinimumLevel = _DefaultLogLevelCom;
        }
        public SeriloggerW10(string prefix, string folder, string logFileName, string logFileNameCom, LogEventLevel defaultLogLevel, LogEventLevel defaultLogLevelCom, string databaseFullPath)
        {
            Prefix = prefix;
            Folder = folder;
            File = logFileName;
            FileCom = logFileNameCom;
            DatabaseFullPath = databaseFullPath;
            _DefaultLogLevel = defaultLogLevel;
            _DefaultLogLevelCom = defaultLogLevelCom;
            _LogLevelSwitch = new LoggingLevelSwitch(defaultLogLevel);
            _LogLevelComSwitch = new LoggingLevelSwitch(defaultLogLevelCom);

            // The root minimum is Verbose, so nothing is dropped before the sub-loggers, and each
            // sub-logger then applies its own switch and filter. An event with a COM property
            // passes ByIncludingOnly and fails ByExcluding, so it reaches exactly the two COM
            // sinks. The file sinks also pass LogConfig.LogFileMinLevel as their own minimum, so a
            // file write must clear both that level and the switch. SourceContext is set to Prefix
            // on events that lack one.
            _LogConfig = new LoggerConfiguration()
                .MinimumLevel.Verbose()
                .Enrich.WithProperty("SourceContext", Prefix)
                .WriteTo.Logger(lc => lc.WriteTo.Console(outputTemplate: MITEVEX.Utility.Core.Logger.OutputTemplate).MinimumLevel.ControlledBy(_LogLevelSwitch).Filter.ByExcluding((e) => e.Properties.ContainsKey("COM")))
                .WriteTo.Logger(lc => lc.WriteTo.Console(outputTemplate: MITEVEX.Utility.Core.Logger.OutputTemplate).MinimumLevel.ControlledBy(_LogLevelComSwitch).Filter.ByIncludingOnly((e) => e.Properties.ContainsKey("COM")))
                .WriteTo.Logger(lc => lc.WriteTo.File(FullPath, (LogEventLevel)LogConfig.LogFileMinLevel, MITEVEX.Utility.Core.Logger.OutputTemplate, rollingInterval: (RollingInterval)MITEVEX.Utility.Core.Logger.RollingInterval, fileSizeLimitBytes: FileSizeLimit, retainedFileCountLimit: FileCountLimit, rollOnFileSizeLimit: true).MinimumLevel.ControlledBy(_LogLevelSwitch).Filter.ByExcluding((e) => e.Properties.ContainsKey("COM")))
                .WriteTo.Logger(lc => lc.WriteTo.File(FullPathCom, (LogEventLevel)LogConfig.LogFileMinLevel, MITEVEX.Utility.Core.Logger.OutputTemplate, rollingInterval: (RollingInterval)MITEVEX.Utility.Core.Logger.RollingInterval, fileSizeLimitBytes: FileSizeLimit, retainedFileCountLimit: FileCountLimit, rollOnFileSizeLimit: true).MinimumLevel.ControlledBy(_LogLevelComSwitch).Filter.ByIncludingOnly((e) => e.Properties.ContainsKey("COM")))
                ;

            // Replaces the process-wide logger, which the static Log calls below then use.
            Log.Logger = _LogConfig.CreateLogger();

            // Fatal clears any switch setting, so these three lines reach the non-COM console and
            // file sinks as a visible separator, whatever the levels are set to.
            Log.Fatal("");
            Log.Fatal("---");
            Log.Fatal("");

            // These are logged at Verbose with no COM property, so they appear only when the main
            // switch is at Verbose; the second line names the COM file but is written to the main
            // sinks.
            Log.Verbose("Started new serilogger {SeriloggerW10} on file {File}", this, FullPath);
            Log.Verbose("Started new serilogger {SeriloggerW10} on file {File}", this, FullPathCom);
        }
    }
}
