/*
 * Exercises SessionService jobs against an AnalyzerDevice.SerialAnalyzer on one end of a
 * pseudo-terminal pair, with the session opening the other end through a serial VCom double. The
 * constructor rebuilds the static IoC with this test's messenger, prefs and a memories service
 * stored in a per-test temporary directory, and clears PrefProvider's cached instance. Paired
 * starts the device; Connect then bootstraps a fresh session and waits for its service
 * information. Calling Connect again replaces the session, which is how tests check what a write
 * left on the device. Until polls a condition, and Published awaits a messenger message that an
 * action raises.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Repositories;
using EVVARIO.Services;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Plugin.Messenger;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The K analyzer jobs of the session: SessionService + KAnalyzerService + VComSerial against the analyzer stand-in on a pty.
    /// </summary>
    [Collection("AnalyzerDataProvider")]
    public class KJobTests : IDisposable
    {
        /// <summary>
        /// A new GUID per test instance, so no two tests share stored memories.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "KJobTests_" + Guid.NewGuid().ToString("N"));
        private readonly SessionDoubles.TestPrefs _prefs = new SessionDoubles.TestPrefs();
        private readonly IMvxMessenger _messenger = new MvxMessengerHub();
        /// <summary>
        /// The pty, device and session stay null until a test creates them; Dispose uses
        /// null-conditional calls for this reason.
        /// </summary>
        private TransportTests.PtyPair _pty;
        private AnalyzerDevice.SerialAnalyzer _device;
        private SessionService _session;

        public KJobTests()
        {
            // Replaces the static provider, which the session and the AnalyzerDataProvider lookups
            // use; hence the shared collection.
            var ioc = MvxIoCProvider.Initialize();
            ioc.RegisterSingleton<IMvxMessenger>(_messenger);
            ioc.RegisterSingleton<IPrefService>(_prefs);
            ioc.RegisterSingleton<IUtilInfo>(new SessionDoubles.TestUtilInfo());
            // Memories are saved under _dir, which Dispose deletes.
            ioc.RegisterSingleton<IMemoriesService>(new MemoriesService(new MemoriesRepository(new SessionDoubles.TestSave(_dir)), _prefs));
            ForgetPrefProvider();
        }

        /// <summary>
        /// PrefProvider keeps the preferences it met first (the program has one): each test lets it take its own.
        /// </summary>
        internal static void ForgetPrefProvider() => typeof(PrefProvider).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

        /// <summary>
        /// The device falls silent first, so that no frame reaches the serial port while the session closes it.
        /// </summary>
        public void Dispose()
        {
            _device?.Stop();
            // The session stops only after this pause, then the device and finally the pty are
            // disposed. PrefProvider is cleared again so the next test starts without these prefs,
            // and errors during directory deletion are ignored.
            Thread.Sleep(300);
            _session?.Stop("test", false);
            _device?.Dispose();
            _pty?.Dispose();
            ForgetPrefProvider();
            try { Directory.Delete(_dir, true); } catch { }
        }

        /// <summary>
        /// A stand-in of <paramref name="family"/> on a pty, paired through the session as the program does; returns once the
        /// bootstrap's follow-up (fuels and service information, DownloadAllFuels) is over, since 001 runs one flow at a time.
        /// </summary>
        private async Task<SessionService> Paired(e_AnalyzerType family = e_AnalyzerType.K2, PRODUCT_FAMILY_ENUM productFamily = PRODUCT_FAMILY_ENUM.ANALYZER)
        {
            _pty = new TransportTests.PtyPair();
            // family chooses the analyzer type the device answers as, and productFamily its
            // product line; the H2 periodic test uses the H2 root.
            _device = new AnalyzerDevice.SerialAnalyzer(family, productFamily);
            _device.Start(_pty.Device);
            return await Connect();
        }

        private async Task<SessionService> Connect()
        {
            // Any earlier session is stopped before a new one opens the same pty end.
            _session?.Stop("test", false);
            var vcomService = new SessionDoubles.SerialVComService();
            _session = new SessionService(_messenger, Mvx.IoCProvider.Resolve<IMemoriesService>(), _prefs, new SessionDoubles.TestUtilInfo(), new SessionDoubles.TestDialog(), vcomService, vcomService);
            // The scan info is the path of the pty's program-side end.
            var (booted, connected) = await _session.Bootstrap(Device.CreateFromScanInfo(_pty.Program), false, true);
            Assert.True(booted && connected);
            // Infoservice being set marks the end of the bootstrap's follow-up.
            await Until(() => _session.AnaSrv.Infoservice != null);
            return _session;
        }

        private static async Task Until(Func<bool> condition, int timeoutMs = 10000)
        {
            // Polls every 50 ms. waited counts delays, not elapsed time, so 10000 ms allows about
            // 200 polls. One last check after the loop lets a late success pass.
            for (int waited = 0; !condition() && waited < timeoutMs; waited += 50)
                await Task.Delay(50);
            Assert.True(condition(), "timed out");
        }

        /// <summary>
        /// The first message of type <typeparamref name="T"/> published while <paramref name="action"/> runs (or after it).
        /// </summary>
        private async Task<T> Published<T>(Action action, Func<T, bool> which = null) where T : MvxMessage
        {
            // Continuations run asynchronously, so the awaiting test does not resume inside the
            // messenger's publish callback.
            var got = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            // With no filter, which?.Invoke yields null, and null != false is true, so any message
            // of type T is accepted. The strong reference keeps the handler alive until the token
            // is disposed.
            var token = _messenger.Subscribe<T>(m => { if (which?.Invoke(m) != false) got.TrySetResult(m); }, MvxReference.Strong);
            // The subscription comes before the action, so a message published synchronously
            // inside it is not missed.
            action();
            // Waits up to 15 s, and unsubscribes whether or not the message came.
            var done = await Task.WhenAny(got.Task, Task.Delay(15000));
            token.Dispose();
            Assert.True(done == got.Task, typeof(T).Name + " not published");
            // Result does not block here, because the task has already completed.
            return got.Task.Result;
        }

        [Fact]
        public async Task Snapshot_GivesTheLiveMeasuresOfTheDevice()
        {
            // A K6, so the snapshot must come back as K6DataOutput.
            var session = await Paired(e_AnalyzerType.K6);
            lock (_device.Analyzer.Lock)
                _device.Analyzer.Live = new AnalyzerDevice.Measures { O2 = 7.1m, CO = 55m, NO = 12m, Tflue = 140m, Tair = 19m };

            var snap = await session.AnaSrv.AnaSnap(CancellationToken.None);

            var k6 = Assert.IsType<AASW08_Lib.Core.K6.Data.Analyzer.K6DataOutput>(snap);
            // The first gas of the snapshot carries the O2 value set on the device.
            Assert.Equal(7.1m, k6.Analysis.GetM64Gas(0).ToDecimal());
        }

        [Fact]
        public async Task DownloadAllMemories_StoresEachInTheDatabase()
        {
            var session = await Paired();

            // The message is published during AnalysisDownloadAll; the device holds memories 1 and
            // 2.
            var downloaded = await Published<MessageRecordsDownloaded>(() => session.AnalysisDownloadAll(false));
            Assert.True(downloaded.Success);
            Assert.Equal(new[] { 1, 2 }, downloaded.MemorySlots.Select(m => (int)m.Number));
            foreach (var slot in downloaded.MemorySlots)
                Assert.True(await session.AnalysisDownloadChemistBySlotId(1, (ushort)slot.Number));

            var memories = Mvx.IoCProvider.Resolve<IMemoriesService>();
            // Ordered by date, so the names compare in a fixed order.
            var stored = (await memories.GetAllMemories()).OrderBy(m => m.Date).ToList();
            Assert.Equal(new[] { "ACME Ltd", "Smith house" }, stored.Select(m => m.Name));
            Assert.Equal(3, (await memories.GetMemoryAndSamples(stored[0].Id.Value)).Samples.Count);
        }

        [Fact]
        public async Task ConfigurationWrite_IsReadBackByTheNextSession()
        {
            var session = await Paired();
            // A fuel other than the current one, so reading it back proves the write changed it.
            var fuel = session.AnaSrv.FuelsValid.First(f => f.Number != session.AnaSrv.FuelCurrent.Number);

            Assert.True(await session.UpdateConfiguration(new AnalyzerConfiguration
            {
                Fuel = fuel, Operator = 1, MemorySlotNumber = 3, DataLoggerMode = e_DataLoggerModesU.DATA_LOGGER_MANUAL,
                DataLoggerUNIInterval = 30, DataLoggerTimeUnit = UNIT_TIME_ENUM.UNIT_TIME_s, DataLoggerSamples = 5,
            }));

            // A new session reads the configuration from the device again.
            session = await Connect();
            Assert.Equal(fuel.Number, session.AnaSrv.FuelCurrent.Number);
            Assert.Equal((byte)1, session.AnaSrv.OperatorCurrentIndex);
        }

        [Fact]
        public async Task FuelsOperatorsAlarms_AreDownloadedFromTheDevice()
        {
            var session = await Paired(e_AnalyzerType.K0); // the K2 bootstrap reads all fuels and ends: alarms and operators only come with K0 and K6
            Assert.Equal(new[] { "Operator 1", "Operator 2" }, session.AnaSrv.Operators.Take(2).Select(o => o.Name));
            // Alarms are read from the static AnalyzerDataProvider that the bootstrap filled.
            var alarm = AnalyzerDataProvider.AnalyzerData.AlarmsToList[0];
            Assert.Equal((byte)ALARM_TYPE_ENUM.ALARM_CO, alarm.Type);
            Assert.Equal(100m, alarm.ThresholdForHumans);
            lock (_device.Analyzer.Lock)
                _device.Analyzer.Fuels[32] = new AnalyzerDevice.FuelData { Name = "Biogas", Phase = COMB_PHASE_ENUM.PHASE_GASEOUS, A1 = 0.6m, A2 = 0.7m, B = 0.01m, CO2t = 17m, LHV = 20000m, HHV = 22000m };

            // Waits for the Saved status, which comes after the fuels are stored in the
            // preferences.
            await Published<MessagePrefsChanged>(() => session.DownloadAllFuels(1), m => m.Status == MessagePrefsChanged.e_PrefStatus.Saved);

            Assert.Contains("Biogas", session.AnaSrv.FuelsValid.Select(f => f.Name));
        }

        [Fact]
        public async Task OperatorsAndAlarmsWritten_AreReadBackByTheNextSession()
        {
            var session = await Paired(e_AnalyzerType.K0);
            // New Operator objects with only Order and Name copied, so the edit does not touch the
            // session's own list.
            var operators = new ObservableCollection<Operator>(session.AnaSrv.Operators.Select(o => new Operator { Order = o.Order, Name = o.Name }));
            operators[1].Name = "Mario Rossi";
            var alarms = AnalyzerDataProvider.AnalyzerData.AlarmsToList;
            alarms[0].ThresholdForHumans = 150m;
            // The alarm set is copied and the edited list applied to the copy; the copy is what
            // gets written.
            var written = AnalyzerDataProvider.AnalyzerData.Alarms.Copy();
            written.NumberSet(alarms);

            Assert.True(await session.UpdateOperators(operators));
            Assert.True(await session.UpdateAlarms(written));

            session = await Connect();
            Assert.Equal("Mario Rossi", session.AnaSrv.Operators[1].Name);
            Assert.Equal(150m, AnalyzerDataProvider.AnalyzerData.AlarmsToList[0].ThresholdForHumans);
        }

        [Fact]
        public async Task K2H2Periodic_StartsWithTheCsvWriting_AndStops()
        {
            // Set before pairing, so the bootstrap and the analysis see PC data logging in
            // periodic H2 mode.
            _prefs.Set<Prefs.APP_DATALOGGER_PC>(true);
            _prefs.Set<Prefs.APP_H2_DATALOGGER_MODE>(Constants.DataLoggerModesForH2().FindIndex(m => m.Enum == e_DataLoggerModesU.PERIODIC));
            var session = await Paired(e_AnalyzerType.K2, PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_H20010);
            string csv = Path.Combine(_dir, "h2.csv");
            // The analysis has to run before the periodic test can be toggled.
            Assert.Equal(0ul, await session.AnalysisStart("test", false, null));

            // The next snap starts the periodic test: the analyzer cleans, then the first cycle begins with an autozero.
            var started = await Published<MessageSnapResponse>(() => session.H2PeriodicToggle(csv, "test"), m => m.H2Stats?.CurrentStep == AASW08_Lib.Core.K2.Data.Analyzer.K2LibSessionManager.H2Steps.autozero1);
            Assert.True(session.CsvRealTime);
            Assert.Equal(1, started.H2Stats.CurrentCycle);

            // A second toggle stops the test; the Done step follows, and CSV writing stops with
            // it.
            await Published<MessageSnapResponse>(() => session.H2PeriodicToggle(csv, "test"), m => m.H2Stats?.CurrentStep == AASW08_Lib.Core.K2.Data.Analyzer.K2LibSessionManager.H2Steps.Done);
            Assert.False(session.CsvRealTime);
            // Waits until the device's GasLine is back at 0.
            await Until(() => _device.Analyzer.GasLine == 0);
        }

        [Fact]
        public async Task SilentDevice_TheSessionReportsTheBootstrapFailed()
        {
            _pty = new TransportTests.PtyPair(); // nothing answers on the other end
            var vcomService = new SessionDoubles.SerialVComService();
            _session = new SessionService(_messenger, null, _prefs, new SessionDoubles.TestUtilInfo(), new SessionDoubles.TestDialog(), vcomService, vcomService);
            (bool, bool) result = default;

            // Bootstrap runs inside the action and is blocked on with Result, so the error message
            // it publishes is caught. The tuple shows booted but not connected.
            var error = await Published<MessageErrors>(() => result = _session.Bootstrap(Device.CreateFromScanInfo(_pty.Program), false, true).Result);

            Assert.Equal((true, false), result);
            Assert.Equal(MessageErrors.e_ErrorStage.BootstrapFailed, error.ErrorStage);
            Assert.Equal(MessageErrors.e_ErrorLevel.Error, error.ErrorLevel);
            // After the failure the model stays null and the session is back in the Idle stage.
            Assert.Null(_session.AnaSrv.Model);
            Assert.Equal(e_SessionStage.Idle, _session.Stage);
        }
    }
}
