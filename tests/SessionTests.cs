/*
 * Builds the session and memories services by hand against the Mvx IoC provider, in-memory
 * preferences and a temporary folder. The tests check that a customer memory is stored and read
 * back, that backup file names are parsed, that the periodic-analysis calculator clamps its times,
 * that stopping a session publishes the new stage, and that a K2 can be paired over a
 * pseudo-terminal serial pair. Each test instance registers the messenger, preferences and util
 * info singletons in its constructor, so services that resolve them through Mvx.IoCProvider get
 * these objects. The serial tests get a paired session from PairedK2 and must end with Close.
 * SessionDoubles supplies the interface implementations used in place of the platform services.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Repositories;
using EVVARIO.Services;
using MITEVEX.VCom;
using MITEVEX.VComSerial;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using SW.ACL;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The tests that work on the static AnalyzerDataProvider.AnalyzerData (001's session managers, 002's session) run apart from all
    /// others: AnalyzerLibTests' export also fills it.
    /// </summary>
    [CollectionDefinition("AnalyzerDataProvider", DisableParallelization = true)]
    public class AnalyzerDataProviderCollection
    {
    }

    /// <summary>
    /// 002's session and memories services as the program joins them, with the Windows services of 003 replaced by the doubles below.
    /// The session works on the static Mvx IoC and AnalyzerDataProvider.AnalyzerData: it shares the collection of the device tests.
    /// </summary>
    [Collection("AnalyzerDataProvider")]
    public class SessionTests : IDisposable
    {
        /// <summary>
        /// One folder per test instance, named with a GUID in "N" form (32 hex digits, no hyphens),
        /// so runs never share a database file; nothing here creates it, only code that writes into
        /// it.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "SessionTests_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The same preferences object is registered in the IoC and passed to the services built by
        /// the tests, so a value set through one is read by all.
        /// </summary>
        private readonly SessionDoubles.TestPrefs _prefs = new SessionDoubles.TestPrefs();
        private readonly SessionDoubles.TestDialog _dialog = new SessionDoubles.TestDialog();

        public SessionTests()
        {
            // xUnit builds a new instance of the class for every test, so these registrations are
            // made again before each test.
            var ioc = MvxIoCProvider.Initialize();
            ioc.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            ioc.RegisterSingleton<IPrefService>(_prefs);
            ioc.RegisterSingleton<IUtilInfo>(new SessionDoubles.TestUtilInfo());
        }

        public void Dispose()
        {
            // Errors are swallowed because the folder does not exist when a test never wrote to
            // it, as in the session tests, and Directory.Delete throws in that case.
            try { Directory.Delete(_dir, true); } catch { }
        }

        [Fact]
        public async Task MemoriesService_CreatesItsDatabase_StoresAndReadsBackAMemory()
        {
            // The write goes through one service and the read through a second one built on a new
            // repository over the same folder, so the memory has to come back through the database
            // file.
            var memories = new MemoriesService(new MemoriesRepository(new SessionDoubles.TestSave(_dir)), _prefs);

            await memories.SaveCustomer(new TabCustomer(new DateTime(2024, 5, 6, 7, 8, 9)) { Name = "Rossi", City = "Milano" });

            var read = new MemoriesService(new MemoriesRepository(new SessionDoubles.TestSave(_dir)), _prefs);
            var all = await read.GetAllMemories();
            var memory = Assert.Single(all);
            Assert.Equal("Rossi", memory.Name);
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), memory.Date);
            // TestSave sets DatabasePath to _dir, so the database file is expected directly inside
            // the test folder.
            Assert.True(File.Exists(Path.Combine(_dir, Constants.DB_FILE)));
        }

        [Fact]
        public async Task Memories_WithoutARecord_AndBackupsInAFolderWithUnderscores()
        {
            var memories = new MemoriesService(new MemoriesRepository(new SessionDoubles.TestSave(_dir)), _prefs);
            await memories.SaveCustomer(new TabCustomer(AASW08_Lib.Core.Data.Analyzer.e_AnalyzerType.K2, "K2", "1", "Site", "Rossi", null, null, null, null, null, null, null, null,
                "Luca", null, null, null, null, null, null, null));
            // The "Luca" passed at that position of the long constructor must come back as the
            // memory's Operator.
            Assert.Equal("Luca", Assert.Single(await memories.GetAllMemories()).Operator);

            // Only the file name is parsed: a name outside the expected pattern gives UNKNOWN even
            // when the folder names contain underscores.
            Assert.Equal(AASW08_Lib.Core.Data.Analyzer.e_AnalyzerType.UNKNOWN, new BackupItem(Path.Combine("/backup_j1", "old_copy_2", "notes_1.mem")).Family);
            // Worked example: "J1_123_240102_030405_7" gives family J1, serial "123", date
            // 2024-01-02 03:04:05 and 7 elements.
            var backup = new BackupItem(Path.Combine("/backup_j1", "J1_123_240102_030405_7.mem"));
            Assert.Equal((AASW08_Lib.Core.Data.Analyzer.e_AnalyzerType.J1, "123", new DateTime(2024, 1, 2, 3, 4, 5), 7), (backup.Family, backup.SerialNumber, backup.Date, backup.ElementsCount));
        }

        [Fact]
        public void H2PeriodicSettings_AutozeroRaisedWithinTheSpareTime_IsKept()
        {
            // 20 cycles a day of 30 min autozero, 20 min clean and 10 samples 1 s apart leave 21 min a cycle; with 31 min of autozero, 20.
            var calculator = new AnalysisSettingsPeriodicCalculator(10, 1, AASW08_Lib.Core.Data.Analyzer.UNIT_TIME_ENUM.Seconds, 20, 72, AASW08_Lib.Core.Data.Analyzer.UNIT_TIME_ENUM.Minutes, 1, 30, 20, default);
            calculator.Autozero_m = 31;
            Assert.Equal(31, calculator.Autozero_m);
            // Clean can grow only by the spare time left in the cycle: after autozero went to 31
            // min, 20 min remain, so 20 + 20 = 40 and the requested 500 is cut to 40.
            calculator.Clean_m = 500;
            Assert.Equal(40, calculator.Clean_m);

            // 70 min of autozero and 20 of clean leave no room for a sample in a 72 min cycle
            var full = new AnalysisSettingsPeriodicCalculator(10, 1, AASW08_Lib.Core.Data.Analyzer.UNIT_TIME_ENUM.Seconds, 1, 72, AASW08_Lib.Core.Data.Analyzer.UNIT_TIME_ENUM.Minutes, 1, 70, 20, default);
            // Any requested sample count is cut to 0 here, because the cycle has no time left for
            // a sample.
            full.Samples = 20;
            Assert.Equal(0, full.Samples);
        }


        [Fact]
        public void SessionStop_ChangesTheStage_AndPublishesIt()
        {
            var messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            // TestVComService reports a serial transport in PowerOff and no analyzer service, so
            // the session starts Idle with nothing to pair.
            var session = new SessionService(messenger, null, _prefs, new SessionDoubles.TestUtilInfo(), _dialog, new SessionDoubles.TestVComService(), new SessionDoubles.TestVComFactory());
            MessageSessionStageChanged published = null;
            // The token is kept in a local because the MvvmCross messenger holds subscriptions
            // through weak references by default, and a discarded token lets the subscription be
            // collected.
            var token = messenger.Subscribe<MessageSessionStageChanged>(m => published = m);

            // The assertions run with no wait, so the stage message has to be published before
            // Stop returns.
            Assert.True(session.Stop("test", false));

            Assert.NotNull(published);
            Assert.Equal(e_SessionStage.PowerOff, published.Stage);
            Assert.Equal(e_SessionStage.Idle, published.PreviousStage);
            Assert.Equal(e_SessionStage.PowerOff, session.Stage);
        }

        /// <summary>
        /// A K2 stand-in on a serial pty, paired through the session as the program does (Bootstrap over 003's VComService double).
        /// </summary>
        private async Task<(TransportTests.PtyPair pty, AnalyzerDevice.SerialAnalyzer device, SessionService session)> PairedK2()
        {
            var pty = new TransportTests.PtyPair();
            var device = new AnalyzerDevice.SerialAnalyzer(AASW08_Lib.Core.Data.Analyzer.e_AnalyzerType.K2);
            device.Start(pty.Device);
            var vcomService = new SessionDoubles.SerialVComService();
            // The same object is passed as both the VCom service and the VCom factory, so
            // AnalyzerServiceFactory builds its transport through SerialVComService.BuildVCom.
            var session = new SessionService(Mvx.IoCProvider.Resolve<IMvxMessenger>(), null, _prefs, new SessionDoubles.TestUtilInfo(), _dialog, vcomService, vcomService);
            var analyzer = Device.CreateFromScanInfo(pty.Program);

            // Bootstrap returns two flags, and both must be true before the stage and the analyzer
            // service are checked.
            var (booted, connected) = await session.Bootstrap(analyzer, false, true);

            Assert.True(booted && connected);
            Assert.IsType<KAnalyzerService>(session.AnaSrv);
            Assert.Equal(e_SessionStage.Pinging, session.Stage);
            Assert.Equal("K2 stand-in", analyzer.Model);
            return (pty, device, session);
        }

        /// <summary>
        /// The device stops answering first, so that no frame reaches the serial port while the session closes it.
        /// </summary>
        private static async Task Close(TransportTests.PtyPair pty, AnalyzerDevice.SerialAnalyzer device, SessionService session)
        {
            device.Stop();
            // The pause gives the device's stop time to take effect before the session closes the
            // port; the device and the pty are disposed only after the session no longer uses
            // them.
            await Task.Delay(300);
            session.Stop("test", false);
            device.Dispose();
            pty.Dispose();
        }

        [Fact]
        public async Task Bootstrap_PairsAK2OverSerial_AndTheSessionDrivesItsPump()
        {
            var (pty, device, session) = await PairedK2();
            Assert.False(device.Analyzer.PumpOn);

            Assert.True(await session.PumpStart(true));
            Assert.True(device.Analyzer.PumpOn);
            Assert.True(session.PumpStatus);
            await Close(pty, device, session);
        }

        [Fact]
        public async Task AnalysisStart_SnapsTheLiveMeasuresOverAndOver()
        {
            var (pty, device, session) = await PairedK2();
            // The live measures are replaced under device.Analyzer.Lock, so the write is
            // serialized with any other code that holds that lock.
            lock (device.Analyzer.Lock)
                device.Analyzer.Live = new AnalyzerDevice.Measures { O2 = 5.5m, CO = 80m, NO = 20m, Tflue = 150m, Tair = 20m };
            var snaps = new List<MessageSnapResponse>();
            // The handler adds to snaps under a lock because it may run on a thread other than the
            // test loop that reads Count.
            var token = Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<MessageSnapResponse>(m => { lock (snaps) snaps.Add(m); });
            // The bootstrap goes on with the fuels and the service information (DownloadAllFuels); 001's session manager runs one flow at a time.
            for (int i = 0; i < 100 && session.AnaSrv.Infoservice == null; i++)
                await Task.Delay(100);

            // In this setup AnalysisStart returns 0 when the analysis starts.
            Assert.Equal(0ul, await session.AnalysisStart("test", false, null));

            Assert.Equal(e_SessionStage.Snap, session.Stage);
            // The test waits up to 10 s for at least two snaps, so that the second snap (index 1)
            // shows the snap is repeated.
            for (int i = 0; i < 100 && snaps.Count < 2; i++)
                await Task.Delay(100);
            Assert.True(snaps.Count >= 2, "snaps: " + snaps.Count);
            var snap = Assert.IsType<AASW08_Lib.Core.K2.Data.Analyzer.K2DataOutput>(snaps[1].Snap);
            Assert.Equal(5.5m, snap.Analysis.GetM64Gas(0).ToDecimal());
            Assert.True(device.Analyzer.PumpOn);
            await Close(pty, device, session);
        }
    }

    /// <summary>
    /// Doubles of the services 003 registers in Setup.
    /// </summary>
    internal static class SessionDoubles
    {

        internal sealed class TestPrefs : IPrefService
        {
            /// <summary>
            /// Values are keyed by typeof(T).Name, the simple name without namespace, so two key
            /// types with the same name share one slot.
            /// </summary>
            private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

            public string SHARED_NAME => "tests";

            public void Set<T>(object val) => _values[typeof(T).Name] = val;

            /// <summary>
            /// The default is returned when the key is missing and also when the stored value has
            /// another type, for example a bool read as an int.
            /// </summary>
            private TV Read<T, TV>(TV defaultValue) => _values.TryGetValue(typeof(T).Name, out var v) && v is TV tv ? tv : defaultValue;

            public string Get<T>(string defaultValue = "", bool allowEmptyValue = true)
            {
                var v = Read<T, string>(defaultValue);
                // With allowEmptyValue false, a stored null or "" becomes defaultValue: after
                // Set<X>(""), Get<X>("d", false) returns "d", while Get<X>("d") returns "".
                return string.IsNullOrEmpty(v) && !allowEmptyValue ? defaultValue : v;
            }

            public bool Get<T>(bool defaultValue) => Read<T, bool>(defaultValue);

            public int Get<T>(int defaultValue) => Read<T, int>(defaultValue);

            public long Get<T>(long defaultValue) => Read<T, long>(defaultValue);
        }

        internal sealed class TestUtilInfo : IUtilInfo
        {
            public string GetVersionNumber() => "1.0";
            public string GetBuildNumber() => "1";
            public int NavigationBarHeight => 0;
            public e_RuntimePlatform RuntimePlatform => e_RuntimePlatform.Windows;
            public string RuntimePlatformVersion => "10";
            public bool Windows7TLSBug => false;
        }

        internal sealed class TestSave : ISave
        {
            /// <summary>
            /// The database and the logs both go to the test's temporary folder.
            /// </summary>
            public TestSave(string dir) { DatabasePath = dir; LogDirectory = dir; }
            public string ShareablePath() => DatabasePath;
            public string DatabasePath { get; }
            public string LogDirectory { get; }
        }

        internal sealed class TestBugReporter : IBugReporterService
        {
            public void PrintDeviceInfo() { }
            public Task<bool> ReportBug(string report) => Task.FromResult(false);
        }

        internal sealed class TestSystemInfo : ISystemInfo
        {
            public string GetSystemId() => "TEST-SYSTEM";
            public string GetMemoryUsage() => "0";
        }

        internal sealed class TestVComFactory : EVVARIO.Interfaces.IVComFactory
        {
            /// <summary>
            /// Every layer gets a serial VCom built with its default constructor.
            /// </summary>
            public IVCom BuildVCom(e_VComLayer layer) => new VComSerial();
        }

        /// <summary>No analyzer: a serial transport that is switched off.</summary>
        internal sealed class TestVComService : IVComService
        {
            /// <summary>
            /// The transport is created already in PowerOff; the factory below returns -1 and never
            /// builds an analyzer service.
            /// </summary>
            public IVCom VCom { get; } = new VComSerial { Status = e_VComStatus.PowerOff };
            public AnalyzerService AnalyzerService => null;
            public void DisposeDelegate(bool unpair = false) { }
            public Task<int> AnalyzerServiceFactory(e_VComLayer layer, EVVARIO.Interfaces.IVComFactory vcomFactory, SessionService sessionService) => Task.FromResult(-1);
            public Task AnalyzerServiceStop(int awaitAfterStopTimeMs = 0, bool dispose = false, bool unpair = false) => Task.CompletedTask;
            public string GetJ1AnalyzerIPFirstOrDefault() => null;
            public Task<bool> J1AnalyzerIsConnectedViaGrpc(string ipJ1) => Task.FromResult(false);
            public Task<bool> J1AnalyzerSoftwareUpdate(string ipJ1) => Task.FromResult(false);
        }

        /// <summary>
        /// The analyzer on a serial line: 003's VComService as it builds the K service, over 015's serial transport.
        /// </summary>
        internal sealed class SerialVComService : IVComService, EVVARIO.Interfaces.IVComFactory
        {
            public IVCom VCom { get; private set; }
            public AnalyzerService AnalyzerService { get; private set; }
            public IVCom BuildVCom(e_VComLayer layer) => new VComSerial(dtr: false, rts: false);
            /// <summary>
            /// The analyzer service is disposed before the VCom it uses, and both are set to null
            /// so that the next factory call builds them again.
            /// </summary>
            public void DisposeDelegate(bool unpair = false) { AnalyzerService?.Dispose(); AnalyzerService = null; VCom?.DisposeDelegate(); VCom = null; }
            public Task<int> AnalyzerServiceFactory(e_VComLayer layer, EVVARIO.Interfaces.IVComFactory vcomFactory, SessionService sessionService)
            {
                // The pair is rebuilt when either one is missing; otherwise the existing pair is
                // reused, and the result is 0 in both cases.
                if (VCom == null || AnalyzerService == null)
                {
                    VCom = vcomFactory.BuildVCom(layer);
                    AnalyzerService = new KAnalyzerService(sessionService, VCom);
                }
                return Task.FromResult(0);
            }
            public Task AnalyzerServiceStop(int awaitAfterStopTimeMs = 0, bool dispose = false, bool unpair = false)
            {
                // The analyzer service is stopped before the optional dispose, which also drops
                // the transport.
                AnalyzerService?.Stop(nameof(AnalyzerServiceStop));
                if (dispose) DisposeDelegate(unpair);
                return Task.CompletedTask;
            }
            public string GetJ1AnalyzerIPFirstOrDefault() => null;
            public Task<bool> J1AnalyzerIsConnectedViaGrpc(string ipJ1) => Task.FromResult(false);
            public Task<bool> J1AnalyzerSoftwareUpdate(string ipJ1) => Task.FromResult(false);
        }

        internal sealed class TestDialog : IUIDialog
        {
            public bool ApiServiceInitialized { get; private set; }

            /// <summary>
            /// InitApiService only records the call in ApiServiceInitialized.
            /// </summary>
            public void InitApiService() => ApiServiceInitialized = true;
            /// <summary>
            /// Permissions are always granted, so the session never waits on a permission dialog.
            /// </summary>
            public Task<UIDialogPermissionResult> CheckPermissions(bool showDialog, bool isCameraNeeded, bool isLocalStorageNeeded) => Task.FromResult(new UIDialogPermissionResult { Success = true });
            public bool LoginOrRegister() => false;
            public void HideMasterMenu(IMvxNavigationService navigation, string toggle = null) { }
            public Task NavigateFromMaster<TViewModel>(IMvxNavigationService navigation) where TViewModel : IMvxViewModel => navigation.Navigate<TViewModel>();
            public Task NavigateFromMaster<TViewModel, TParameter>(TParameter par, IMvxNavigationService navigation) where TViewModel : IMvxViewModel<TParameter> where TParameter : class => navigation.Navigate<TViewModel, TParameter>(par);
            public Task OpenBrowserAsync(string url) => Task.CompletedTask;
            /// <summary>
            /// Blocking prompts answer false, and the non-blocking prompts, toasts and popups do
            /// nothing.
            /// </summary>
            public Task<bool> PromptDisplayOnMainThread(AlertMessage message) => Task.FromResult(false);
            public void PromptDisplayNonBlocking(AlertMessage message) { }
            public void PromptToast(string message) { }
            public void OpenMemoryNumberPopup(string title, uint? memorySlotPreselected, Action<string> callback) { }
            public void ClosePopup() { }
            /// <summary>
            /// The network is always reported as unavailable.
            /// </summary>
            public bool CheckNetworkConnection() => false;
            public void Vibrate(TimeSpan timeSpan) { }
            public void QrScanStart() { }
            public void QrScanStop() { }
            public void OpenSampleNotesPopup(string currentIndex, string currentValue, Action<string> callback) { }
            public int GetGooglePlayServicesStatus() => 0;
            public void TopPageHasNoHistorySet(bool hasNoHistory) { }
        }
    }
}
