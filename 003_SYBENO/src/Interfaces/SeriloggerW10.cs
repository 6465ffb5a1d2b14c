/*
 * Builds a Serilog logger that splits events into a normal stream and a communication stream, each
 * written to the console and to its own rolling file. Events with a "COM" property go only to the
 * communication stream, and all others only to the normal one. Each stream's minimum level lives
 * in its own LoggingLevelSwitch, so level changes apply to the running logger without rebuilding
 * it. The constructor installs the logger globally, and Create returns that global logger.
 */
using Microsoft.Extensions.Logging;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Extensions.Logging;
using Serilog.Sinks.SystemConsole.Themes;
using MITEVEX.Utility.Core;
using System;
using System.IO;
using Logger = MITEVEX.Utility.Core.Logger;

namespace SYBENO.Interfaces
{
    public class SeriloggerW10 : ISerilogCreator
    {
        private string loggerPrefix;
       
        private string loggerFolder;
        private string loggerFileName;
        private string loggerCommFileName;
        private string loggerDatabaseFullPath;
        /// <summary>
        /// 209715200 is 200 × 1024 × 1024 bytes. Each file sink rolls over at this size and keeps
        /// FileCountLimit files.
        /// </summary>
        public long FileSizeLimit { get => 209715200L; }//200 Mb
        public int FileCountLimit { get => 2; }

        private readonly LogEventLevel DEFAULT_LOG_LEVEL;
        private readonly LogEventLevel DEFAULT_LOG_LEVEL_COM;

        /// <summary>
        /// The console and file sub-loggers of one stream share the same switch instance, so one
        /// assignment changes both.
        /// </summary>
        private LoggingLevelSwitch logNormalLevelSwitch;
        private LoggingLevelSwitch logCommunicationLevelSwitch;
        public LogEventLevel LogLevel { get => logNormalLevelSwitch.MinimumLevel; }

        public string Prefix { get => loggerPrefix; set => loggerPrefix = value; }
        public string Folder { get => loggerFolder; set => loggerFolder = value; }
        public string File { get => loggerFileName; set => loggerFileName = value; }
        public string FileCom { get => loggerCommFileName; set => loggerCommFileName = value; }
        public string FullPath { get => Path.Combine(this.Folder, this.File); }
        public string FullPathCom { get => Path.Combine(Folder, FileCom); }
        public string DatabaseFullPath { get => loggerDatabaseFullPath; set => loggerDatabaseFullPath = value; }
        /// <summary>
        /// Kept as a factory because a LoggerConfiguration can build only one logger. Prefix and
        /// FullPath are read on each call, so later property changes affect only loggers built
        /// after them.
        /// </summary>
        private Func<LoggerConfiguration> loggerConfig;

        public Serilog.ILogger Create()
        {
            // Builds a new logger only when the global one is the empty Logger.None. Otherwise any
            // existing global logger is returned, even one assigned elsewhere.
            if (Serilog.Log.Logger == Serilog.Core.Logger.None)
                Serilog.Log.Logger = loggerConfig().CreateLogger();
            return Serilog.Log.Logger;
        }

        public Microsoft.Extensions.Logging.ILoggerFactory Factory()
        {
            return new SerilogLoggerFactory();
        }


        public Microsoft.Extensions.Logging.ILoggerProvider Provider()
        {
            return new SerilogLoggerProvider();
        }
        public void ChangeLogLevel(LogEventLevel level)
        {
            logNormalLevelSwitch.MinimumLevel = level;
        }
        public void ChangeLogLevelCom(LogEventLevel level)
        {
            logCommunicationLevelSwitch.MinimumLevel = level;
        }
        /// <summary>
        /// Restores both switches to the levels passed to the constructor.
        /// </summary>
        public void DefaultLogLevel()
        {
            logNormalLevelSwitch.MinimumLevel = DEFAULT_LOG_LEVEL;
            logCommunicationLevelSwitch.MinimumLevel = DEFAULT_LOG_LEVEL_COM;
        }
        public SeriloggerW10(string prefix, string folder, string logFileName, string logFileNameCom, LogEventLevel defaultLogLevel, LogEventLevel defaultLogLevelCom, string databaseFullPath)
        {

            Prefix = prefix;
            Folder = folder;
            File = logFileName;
            FileCom = logFileNameCom;
            DatabaseFullPath = databaseFullPath;
            this.DEFAULT_LOG_LEVEL = defaultLogLevel;
            this.DEFAULT_LOG_LEVEL_COM = defaultLogLevelCom;
            logNormalLevelSwitch = new LoggingLevelSwitch(defaultLogLevel);
            logCommunicationLevelSwitch = new LoggingLevelSwitch(defaultLogLevelCom);
            // The root Verbose level lets every event reach the sub-loggers, where the switch and
            // the COM filter decide. With the normal switch at Information and the communication
            // switch at Debug, a Debug event carrying COM reaches the console and FullPathCom,
            // while a Debug event without COM is dropped.
            loggerConfig = () => new LoggerConfiguration()
             .MinimumLevel.Verbose()
             .Enrich.WithProperty(nameof(Prefix), Prefix)
             .WriteTo.Logger(lc => lc
            .WriteTo.Console(LogEventLevel.Verbose, outputTemplate: Logger.OutputTemplate)
            .MinimumLevel.ControlledBy(logNormalLevelSwitch)
            .Filter.ByExcluding(logEvent => logEvent.Properties.ContainsKey("COM")))
            .WriteTo.Logger(lc => lc
            .WriteTo.Console(LogEventLevel.Verbose, outputTemplate: Logger.OutputTemplate)
            .MinimumLevel.ControlledBy(logCommunicationLevelSwitch)
            .Filter.ByIncludingOnly(logEvent => logEvent.Properties.ContainsKey("COM")))
            .WriteTo.Logger(lc => lc
            .WriteTo.File(FullPath, outputTemplate: Logger.OutputTemplate, rollingInterval: (RollingInterval)Logger.RollingInterval, fileSizeLimitBytes: FileSizeLimit, retainedFileCountLimit: FileCountLimit)
            .MinimumLevel.ControlledBy(logNormalLevelSwitch)
            .Filter.ByExcluding(logEvent => logEvent.Properties.ContainsKey("COM")))
           .WriteTo.Logger(lc => lc
           .WriteTo.File(FullPathCom, outputTemplate: Logger.OutputTemplate, rollingInterval: (RollingInterval)Logger.RollingInterval, fileSizeLimitBytes: FileSizeLimit, retainedFileCountLimit: FileCountLimit)
           .MinimumLevel.ControlledBy(logCommunicationLevelSwitch)
           .Filter.ByIncludingOnly(logEvent => logEvent.Properties.ContainsKey("COM")));
            // This replaces whatever global logger was set, so static Log calls now go to this
            // instance's files.
            Log.Logger = loggerConfig().CreateLogger();
            // Fatal passes any switch level, so this banner always marks a start in the normal
            // stream.
            Log.Fatal("");
            Log.Fatal("***************************************************");
            Log.Fatal("");
            // Both lines are written at Verbose with no COM property, so they appear only in the
            // normal stream and only when its switch is at Verbose.
            Log.Verbose("{Instance} FullPath: {FullPath}", this, FullPath);
            Log.Verbose("{Instance} FullPath: {FullPath}", this, FullPathCom);
        }
    }
}
