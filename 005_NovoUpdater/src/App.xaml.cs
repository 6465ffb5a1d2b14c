/*
 * Sets up logging before anything else runs: builds a log folder under the user's application
 * data, hands it to Logger, then carries on with the normal WPF startup.
 */
using MITEVEX.Utility.Core;
using NovoUpdater.Services;
using Serilog.Events;
using System;
using System.IO;
using System.Windows;

namespace NovoUpdater
{
    /// <summary>
    /// Start of the updater: the log, then MainWindow (StartupUri).
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NovoUpdater", "Logs");
            // CreateDirectory does nothing when the folder already exists, so every start can call
            // it.
            Directory.CreateDirectory(folder);
            Logger.Init(new SeriloggerW10("NOVO", folder, "NovoUpdater.log", "NovoUpdater.com.log", LogEventLevel.Information, LogEventLevel.Information, ""));
            base.OnStartup(e);
        }
    }
}
