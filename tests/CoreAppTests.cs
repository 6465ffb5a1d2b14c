using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EVVARIO;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Repositories;
using EVVARIO.Services;
using MITEVEX.Lang.Core;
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
    /// 002's core as CoreApp joins it, with the Windows services of 003 replaced by the small doubles below.
    /// </summary>
    [Collection("Mvx")]
    public class CoreAppTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "CoreAppTests_" + Guid.NewGuid().ToString("N"));
        private readonly TestPrefs _prefs = new TestPrefs();
        private readonly TestDialog _dialog = new TestDialog();

        public CoreAppTests()
        {
            var ioc = MvxIoCProvider.Initialize();
            ioc.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            ioc.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService(ioc));
            ioc.RegisterSingleton<IPrefService>(_prefs);
            ioc.RegisterSingleton<IUtilInfo>(new TestUtilInfo());
            ioc.RegisterSingleton<IUIDialog>(_dialog);
            ioc.RegisterSingleton<ISave>(new TestSave(_dir));
            ioc.RegisterSingleton<IBugReporterService>(new TestBugReporter());
            ioc.RegisterSingleton<ISystemInfo>(new TestSystemInfo());
            ioc.RegisterSingleton<IVComService>(new TestVComService());
            ioc.RegisterSingleton<EVVARIO.Interfaces.IVComFactory>(new TestVComFactory());
        }

        public void Dispose()
        {
            try { Directory.Delete(_dir, true); } catch { }
        }

        [Fact]
        public void Initialize_RegistersTheServices_LanguagesAndLicence_AndTheAppStart()
        {
            _prefs.Set<Prefs.APP_LANGUAGE_OVERRIDE>("it-IT");

            new CoreApp().Initialize();

            Assert.IsType<SessionService>(Mvx.IoCProvider.Resolve<ISessionService>());
            Assert.IsType<MemoriesService>(Mvx.IoCProvider.Resolve<IMemoriesService>());
            Assert.Equal("IT", LanguageManager.Instance.ISOCodeShort);
            Assert.Equal(LicenseType.Open, LicenseLevelManager.Instance.License);
            Assert.Equal("TEST-SYSTEM", LicenseLevelManager.Instance.AppCode);
            Assert.True(_dialog.ApiServiceInitialized);
            Assert.IsType<AppStart>(Mvx.IoCProvider.Resolve<IMvxAppStart>());
        }

        [Fact]
        public void LicenceKeyEntered_IsRefused()
        {
            _prefs.Set<Prefs.APP_LICENSE_KEY>("RETAILER-0000-0000");
            new CoreApp().Initialize();

            Assert.False(LicenseLevelManager.Instance.ChangeLicense("FULL-1111-2222"));
            Assert.Equal(LicenseType.Open, LicenseLevelManager.Instance.License);
            Assert.False(LicenseLevelManager.Instance.IsRetailerOrMore);
        }

        [Fact]
        public async Task MemoriesService_CreatesItsDatabase_StoresAndReadsBackAMemory()
        {
            var memories = new MemoriesService(new MemoriesRepository(new TestSave(_dir)), _prefs);

            await memories.SaveCustomer(new TabCustomer(new DateTime(2024, 5, 6, 7, 8, 9)) { Name = "Rossi", City = "Milano" });

            var read = new MemoriesService(new MemoriesRepository(new TestSave(_dir)), _prefs);
            var all = await read.GetAllMemories();
            var memory = Assert.Single(all);
            Assert.Equal("Rossi", memory.Name);
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), memory.Date);
            Assert.True(File.Exists(Path.Combine(_dir, Constants.DB_FILE)));
        }

        [Fact]
        public void SessionStop_ChangesTheStage_AndPublishesIt()
        {
            var messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            var session = new SessionService(messenger, null, _prefs, new TestUtilInfo(), _dialog, new TestVComService(), new TestVComFactory());
            MessageSessionStageChanged published = null;
            var token = messenger.Subscribe<MessageSessionStageChanged>(m => published = m);

            Assert.True(session.Stop("test", false));

            Assert.NotNull(published);
            Assert.Equal(e_SessionStage.PowerOff, published.Stage);
            Assert.Equal(e_SessionStage.Idle, published.PreviousStage);
            Assert.Equal(e_SessionStage.PowerOff, session.Stage);
        }

        // ---- doubles of the services 003 registers in Setup ----

        private sealed class TestPrefs : IPrefService
        {
            private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

            public string SHARED_NAME => "tests";

            public void Set<T>(object val) => _values[typeof(T).Name] = val;

            private TV Read<T, TV>(TV defaultValue) => _values.TryGetValue(typeof(T).Name, out var v) && v is TV tv ? tv : defaultValue;

            public string Get<T>(string defaultValue = "", bool allowEmptyValue = true)
            {
                var v = Read<T, string>(defaultValue);
                return string.IsNullOrEmpty(v) && !allowEmptyValue ? defaultValue : v;
            }

            public bool Get<T>(bool defaultValue) => Read<T, bool>(defaultValue);

            public int Get<T>(int defaultValue) => Read<T, int>(defaultValue);

            public long Get<T>(long defaultValue) => Read<T, long>(defaultValue);
        }

        private sealed class TestUtilInfo : IUtilInfo
        {
            public string GetVersionNumber() => "1.0";
            public string GetBuildNumber() => "1";
            public int NavigationBarHeight => 0;
            public e_RuntimePlatform RuntimePlatform => e_RuntimePlatform.Windows;
            public string RuntimePlatformVersion => "10";
            public bool Windows7TLSBug => false;
        }

        private sealed class TestSave : ISave
        {
            public TestSave(string dir) { DatabasePath = dir; LogDirectory = dir; }
            public string ShareablePath() => DatabasePath;
            public string DatabasePath { get; }
            public string LogDirectory { get; }
        }

        private sealed class TestBugReporter : IBugReporterService
        {
            public void PrintDeviceInfo() { }
            public Task<bool> ReportBug(string report) => Task.FromResult(false);
        }

        private sealed class TestSystemInfo : ISystemInfo
        {
            public string GetSystemId() => "TEST-SYSTEM";
            public string GetMemoryUsage() => "0";
        }

        private sealed class TestVComFactory : EVVARIO.Interfaces.IVComFactory
        {
            public IVCom BuildVCom(e_VComLayer layer) => new VComSerial();
        }

        /// <summary>No analyzer: a serial transport that is switched off.</summary>
        private sealed class TestVComService : IVComService
        {
            public IVCom VCom { get; } = new VComSerial { Status = e_VComStatus.PowerOff };
            public AnalyzerService AnalyzerService => null;
            public void DisposeDelegate(bool unpair = false) { }
            public Task<int> AnalyzerServiceFactory(e_VComLayer layer, EVVARIO.Interfaces.IVComFactory vcomFactory, SessionService sessionService) => Task.FromResult(-1);
            public Task AnalyzerServiceStop(int awaitAfterStopTimeMs = 0, bool dispose = false, bool unpair = false) => Task.CompletedTask;
            public string GetJ1AnalyzerIPFirstOrDefault() => null;
            public Task<bool> J1AnalyzerIsConnectedViaGrpc(string ipJ1) => Task.FromResult(false);
            public Task<bool> J1AnalyzerSoftwareUpdate(string ipJ1) => Task.FromResult(false);
        }

        private sealed class TestDialog : IUIDialog
        {
            public bool ApiServiceInitialized { get; private set; }

            public void InitApiService() => ApiServiceInitialized = true;
            public Task<UIDialogPermissionResult> CheckPermissions(bool showDialog, bool isCameraNeeded, bool isLocalStorageNeeded) => Task.FromResult(new UIDialogPermissionResult { Success = true });
            public bool LoginOrRegister() => false;
            public void HideMasterMenu(IMvxNavigationService navigation, string toggle = null) { }
            public Task NavigateFromMaster<TViewModel>(IMvxNavigationService navigation) where TViewModel : IMvxViewModel => navigation.Navigate<TViewModel>();
            public Task NavigateFromMaster<TViewModel, TParameter>(TParameter par, IMvxNavigationService navigation) where TViewModel : IMvxViewModel<TParameter> where TParameter : class => navigation.Navigate<TViewModel, TParameter>(par);
            public Task OpenBrowserAsync(string url) => Task.CompletedTask;
            public Task<bool> PromptDisplayOnMainThread(AlertMessage message) => Task.FromResult(false);
            public void PromptDisplayNonBlocking(AlertMessage message) { }
            public void PromptToast(string message) { }
            public void OpenMemoryNumberPopup(string title, uint? memorySlotPreselected, Action<string> callback) { }
            public void ClosePopup() { }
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
