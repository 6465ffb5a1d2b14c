/*
 * Drives the analysis screen's start/pause command against the paired analyzer and checks two
 * outcomes: the analyzer's datalogger moving through on, paused and off, and a CSV file written
 * with live values the test sets on the device. Both tests go through one helper that pairs, saves
 * an analysis mode picked by predicate, opens the analysis screen and waits until it shows
 * measures. Each test instance builds its own ScreenTests and disposes it afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using EVVARIO.ViewModels;
using Xunit;
using static Tests.ScreenTests;

namespace Tests
{
    /// <summary>
    /// A K2's recordings from the analysis screen's start/pause key, through the program's setup (ScreenTests') against the K stand-in:
    /// the analyzer's datalogger and the program's CSV recording of the live values.
    /// </summary>
    [Collection("Screens")]
    public class KRecordingTests : IDisposable
    {
        /// <summary>
        /// Holds the pairing, navigation and device helpers; it is created per test and released in
        /// Dispose, so tests do not share setup.
        /// </summary>
        private readonly ScreenTests _screens;

        public KRecordingTests(AccountServerFixture server)
        {
            _screens = new ScreenTests(server);
        }

        public void Dispose() => _screens.Dispose();

        /// <summary>
        /// The K2 paired, the analysis mode of its settings that <paramref name="mode"/> picks saved, the analysis screen showing the live values.
        /// </summary>
        private async Task<AnalysisViewModel> Analysis(Func<EnumTransDL, bool> mode)
        {
            var settings = (await _screens.Pair()).SettingsVM;
            // Single throws unless exactly one listed mode matches the predicate, so a predicate
            // that matches none or several fails the test here.
            settings.AnalysisMode = settings.AnalysisModes.Single(mode);
            await settings.SaveSettings("test");
            // Waits until Busy clears, so the saved mode is in place before the analysis screen
            // opens.
            await Until(() => settings.Busy, b => !b);
            await Nav.Navigate<AnalysisViewModel, AnalysisViewModelParameter>(new AnalysisViewModelParameter());
            var analysis = _screens._setup.Presenter.Top<AnalysisViewModel>();
            // A non-empty Measures list is the sign that live values have reached the screen.
            await Until(() => analysis.Measures.Count, c => c > 0);
            return analysis;
        }

        [Fact]
        public async Task K2Datalogger_StartsAndStops()
        {
            var analysis = await Analysis(m => m.Enum == e_DataLoggerModesU.SYNCED_TIMED_ACQ);
            var device = _screens._device.Analyzer;
            // The idle key text is kept so the test can tell when the key switches to pausing and
            // back again.
            string idle = analysis.StartPauseAnalysisText;

            // The same command is pressed three times: the first press starts the datalogger, the
            // second pauses it and the third stops it.
            analysis.StartPauseAnalysisCommand.Execute(new CSVClientSettings());
            Assert.True(await Until(() => device.DataloggerOn, on => on), "started");
            await Until(() => analysis.StartPauseAnalysisText, t => t != idle); // the key now pauses
            analysis.StartPauseAnalysisCommand.Execute(new CSVClientSettings());
            Assert.True(await Until(() => device.DataloggerPaused, p => p), "paused");
            await Until(() => analysis.StartPauseAnalysisText, t => t == idle);
            analysis.StartPauseAnalysisCommand.Execute(new CSVClientSettings());

            // Until returns the last value it read, so asserting False here means DataloggerOn did
            // turn off within the timeout.
            Assert.False(await Until(() => device.DataloggerOn, on => !on), "stopped");
        }

        [Fact]
        public async Task CsvRecording_WritesItsFile_WithTheLiveValues()
        {
            var analysis = await Analysis(m => m.PcMode);
            // Live is replaced under the analyzer's Lock so the swap does not overlap with code
            // reading the values.
            lock (_screens._device.Analyzer.Lock)
                _screens._device.Analyzer.Live = new AnalyzerDevice.Measures { O2 = 5.5m, CO = 80m, NO = 20m, Tflue = 150m, Tair = 20m };

            analysis.StartPauseAnalysisCommand.Execute(new CSVClientSettings { CompletePath = Path.Combine(_screens._dir, "live.csv"), Notes = "boiler room" });

            // The file checked is live_1.csv although live.csv was requested, so the recording is
            // expected to add a numbered suffix to the name it is given.
            string file = Path.Combine(_screens._dir, "live_1.csv");
            // O2 is formatted in the current culture, so the match holds whether the decimal
            // separator is a dot or a comma.
            string o2 = 5.5m.ToString(System.Globalization.CultureInfo.CurrentCulture);
            // Polls until the file exists and a line holds the O2 value between semicolons; before
            // the file appears, an empty array stands for no lines.
            Assert.Contains(await Until(() => File.Exists(file) ? File.ReadAllLines(file) : new string[0], l => l.Any(r => r.Contains(";" + o2 + ";"))), l => l.Contains(";" + o2 + ";"));
        }
    }
}
