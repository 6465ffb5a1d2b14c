/*
 * Checks how a single analyzer session behaves as the user moves between screens. The tests cover
 * what follows leaving the analysis, whether live values and fuels arrive when screens open before
 * the startup downloads end, and how analysis mode and sensor changes persist. They also check
 * what lists the analyzer returns and that an idle link is not restarted. Each test pairs through
 * its own ScreenTests, navigates with ScreenTests.Nav and reads the topmost screen through Top;
 * the small members here only shorten those calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AASW08_Lib.Core.Data.Analyzer;
using EVVARIO.Functions;
using EVVARIO.Services;
using EVVARIO.ViewModels;
using EVVARIO.ViewModels.WPF;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A K analyzer session kept from screen to screen, through the program's setup as <see cref="ScreenTests"/> joins it, against the K stand-in.
    /// </summary>
    [Collection("Screens")]
    public class KSessionTests : IDisposable
    {
        private readonly ScreenTests _screens;

        public KSessionTests(AccountServerFixture server) => _screens = new ScreenTests(server);

        public void Dispose() => _screens.Dispose();

        /// <summary>
        /// Shortcut to the session that the test's ScreenTests holds.
        /// </summary>
        private SessionService Session => _screens.Session;

        /// <summary>
        /// Returns the presenter's topmost view model of type T; tests compare it with null, so
        /// another screen on top yields null.
        /// </summary>
        private T Top<T>() where T : class, MvvmCross.ViewModels.IMvxViewModel => _screens._setup.Presenter.Top<T>();

        /// <summary>
        /// Defaults to 20 seconds; callers pass 5 or 10 where they expect a quicker answer.
        /// </summary>
        private static Task<T> Until<T>(Func<T> value, Func<T, bool> done, int seconds = 20) => ScreenTests.Until(value, done, seconds);

        [Fact]
        public async Task AnalysisLeft_AMemoryIsThenDownloaded()
        {
            await _screens.Pair(e_AnalyzerType.K0);
            await ScreenTests.Nav.Navigate<AnalysisViewModel, AnalysisViewModelParameter>(new AnalysisViewModelParameter());
            var analysis = Top<AnalysisViewModel>();
            await Until(() => analysis.Measures.Count, c => c > 0);

            // Closing the analysis screen should send the session back to Pinging, which is
            // checked with only a 5 s wait.
            await ScreenTests.Nav.Close(analysis);

            Assert.Equal(e_SessionStage.Pinging, await Until(() => Session.Stage, s => s == e_SessionStage.Pinging, 5));
            // the archive's download of the memory in place 1 (its number popup's answer)
            Assert.True(await Session.AnalysisDownloadChemistBySlotId(3, 1));
        }

        [Fact]
        public async Task K2Analysis_ShowsTheLiveValues()
        {
            // settled: false lets the test go on before pairing has finished its startup work.
            await _screens.Pair(settled: false);
            lock (_screens._device.Analyzer.Lock)
                _screens._device.Analyzer.Live = new AnalyzerDevice.Measures { O2 = 5.5m, CO = 80m, NO = 20m, Tflue = 150m, Tair = 20m };

            // opened right after pairing: the first snapshot is queued behind the bootstrap's fuels and service information
            await ScreenTests.Nav.Navigate<AnalysisViewModel, AnalysisViewModelParameter>(new AnalysisViewModelParameter());

            var analysis = Top<AnalysisViewModel>();
            Assert.True(await Until(() => analysis.Measures.Count, c => c > 0, 5) > 0);
            // The O2 text is parsed in the current culture so it compares with the 5.5 set on the
            // device whatever the separator.
            Assert.Equal(5.5m, decimal.Parse(analysis.Measures.Single(m => m.Name == "O2").Value, System.Globalization.CultureInfo.CurrentCulture));
        }

        [Fact]
        public async Task AnalysisSettingsOpenedRightAfterPairing_TheFuelTableStaysWhole()
        {
            await _screens.Pair(e_AnalyzerType.K0, settled: false);
            await ScreenTests.Nav.Navigate<AnalysisSettingsViewModel>();
            // Waits for the service information that the startup downloads before opening the fuel
            // table.
            await Until(() => Session.AnaSrv.Infoservice, i => i != null);

            await ScreenTests.Nav.Navigate<FuelsViewModel>();

            Assert.NotNull(Session.AnaSrv.FuelCurrent);
            // Only non-null entries of the analyzer's fuel table count, so empty slots are not
            // expected on screen; a shorter list would mean fuels were lost.
            Assert.Equal(_screens._device.Analyzer.Fuels.Count(f => f != null), Top<FuelsViewModel>().Fuels.Count);
        }

        [Fact]
        public async Task ManualModeChosen_ReadsBackUnchanged_AndStartOpensTheAnalysis()
        {
            var main = await _screens.Pair(e_AnalyzerType.K0);
            var settings = main.SettingsVM;
            // Index 0 is taken as the manual mode the test name refers to.
            settings.AnalysisMode = settings.AnalysisModes[0];
            await settings.SaveSettings("test");
            await Until(() => settings.Busy, b => !b);

            // The session's DataLoggerMode must equal the saved mode's Enum, so what was written
            // reads back unchanged.
            Assert.Equal(settings.AnalysisModes[0].Enum, Session.AnaSrv.DataLoggerMode);
            // IsChanged false means the main screen sees no pending change after the save.
            Assert.False(main.IsChanged);
            await main.StartAnalysisCommand.ExecuteAsync();
            Assert.NotNull(await Until(() => Top<AnalysisViewModel>(), a => a != null));
        }

        [Fact]
        public async Task K0Paired_ThePanelListsItsFuels_AndStartOpensTheAnalysisAtTheFirstPress()
        {
            var main = await _screens.Pair(e_AnalyzerType.K0, settled: false);

            // the panel appears while the bootstrap still downloads the fuels
            int fuels = _screens._device.Analyzer.Fuels.Count(f => f != null);
            // Waits until the panel's fuel count equals the device's non-null fuels, since the
            // list fills while downloads still run.
            Assert.Equal(fuels, await Until(() => main.SettingsVM.Fuels.Count, c => c == fuels));
            Assert.NotNull(main.SettingsVM.FuelSelected);
            await main.StartAnalysisCommand.ExecuteAsync();
            // Allows 10 s for the first press to bring up the analysis screen.
            Assert.NotNull(await Until(() => Top<AnalysisViewModel>(), a => a != null, 10));
        }

        [Fact]
        public async Task SensorSwitchedOff_IsShownOffAfterTheReboot()
        {
            await _screens.Pair(e_AnalyzerType.K0);
            await ScreenTests.Nav.Navigate<SensorsViewModel>();
            var sensors = Top<SensorsViewModel>();
            // All three sensors start enabled.
            Assert.Equal(new[] { true, true, true }, sensors.Sensors.Select(s => s.Enabled));

            // The paired device is kept now because the reboot after saving unpairs it, and
            // PairScreen needs it to pair again.
            var device = Session.PairedDevice;
            sensors.Sensors[2].Enabled = false;
            await sensors.SaveCommand.ExecuteAsync(true);

            // Saving closes the sensors screen.
            Assert.Null(Top<SensorsViewModel>());
            Assert.False(Session.IsPaired); // the reboot unpairs: the analyzer is paired again
            await _screens.PairScreen(device);
            await ScreenTests.Nav.Navigate<SensorsViewModel>();
            // Only the third sensor reads back off after pairing again.
            Assert.Equal(new[] { true, true, false }, Top<SensorsViewModel>().Sensors.Select(s => s.Enabled));
        }

        [Fact]
        public async Task K2OperatorsAndAlarms_ListWhatTheAnalyzerHolds()
        {
            await _screens.Pair();

            await ScreenTests.Nav.Navigate<OperatorsViewModel>();
            // Take(2) checks only the first two operator names; any further entries are not
            // compared.
            Assert.Equal(new[] { "Operator 1", "Operator 2" }, Top<OperatorsViewModel>().Operators.Take(2).Select(o => o.Name));
            await ScreenTests.Nav.Navigate<AlarmsViewModel>();
            // Assert.Single fails unless exactly one alarm is listed, then its Type is compared
            // with the CO alarm.
            Assert.Equal((byte)ALARM_TYPE_ENUM.ALARM_CO, Assert.Single(Top<AlarmsViewModel>().Alarms).Type);
        }

        [Fact]
        public async Task IdleAnalyzer_IsNotReconnected()
        {
            await _screens.Pair();
            var stages = new List<e_SessionStage>();
            // A strong reference keeps the handler alive through the wait; stages is locked
            // because stage messages can arrive on other threads.
            var token = Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<MessageSessionStageChanged>(m => { lock (stages) stages.Add(m.Stage); }, MvxReference.Strong);

            // The 14 s wait spans several watchdog checks, so an unneeded reconnect would have
            // time to show.
            await Task.Delay(14000); // the watchdog reconnects after 5 s of silence, looking every 4 s

            // A BootStrap stage in the list would mean the session reconnected.
            lock (stages)
                Assert.DoesNotContain(e_SessionStage.BootStrap, stages);
        }
    }
}
