/*
 * Checks CoreApp.Initialize against an MvvmCross container that the constructor fills with doubles
 * from SessionDoubles. The doubles stand in for preferences, dialogs, saving, bug reports, system
 * info and the serial services. Each test has its own temp directory, which Dispose removes. The
 * licence checks read the LicenseLevelManager singleton: its Init sets the level to Open and
 * ChangeLicense returns false, so the level stays Open whatever key is stored.
 */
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
    [Collection("AnalyzerDataProvider")]
    public class CoreAppTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "CoreAppTests_" + Guid.NewGuid().ToString("N"));
        private readonly SessionDoubles.TestPrefs _prefs = new SessionDoubles.TestPrefs();
        private readonly SessionDoubles.TestDialog _dialog = new SessionDoubles.TestDialog();

        public CoreAppTests()
        {
            // The container is filled before any test creates CoreApp.
            var ioc = MvxIoCProvider.Initialize();
            ioc.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            ioc.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService(ioc));
            ioc.RegisterSingleton<IPrefService>(_prefs);
            ioc.RegisterSingleton<IUtilInfo>(new SessionDoubles.TestUtilInfo());
            ioc.RegisterSingleton<IUIDialog>(_dialog);
            ioc.RegisterSingleton<ISave>(new SessionDoubles.TestSave(_dir));
            ioc.RegisterSingleton<IBugReporterService>(new SessionDoubles.TestBugReporter());
            ioc.RegisterSingleton<ISystemInfo>(new SessionDoubles.TestSystemInfo());
            ioc.RegisterSingleton<IVComService>(new SessionDoubles.TestVComService());
            ioc.RegisterSingleton<EVVARIO.Interfaces.IVComFactory>(new SessionDoubles.TestVComFactory());
        }

        public void Dispose()
        {
            // Errors on delete are ignored; the directory may never have been created.
            try { Directory.Delete(_dir, true); } catch { }
        }

        [Fact]
        public void Initialize_RegistersTheServices_LanguagesAndLicence_AndTheAppStart()
        {
            // Set before Initialize, so "it-IT" must show up as the short code "IT".
            _prefs.Set<Prefs.APP_LANGUAGE_OVERRIDE>("it-IT");
            var app = new CoreApp();
            // Registers the app as the setup does before Initialize.
            Mvx.IoCProvider.RegisterSingleton<IMvxApplication>(app); // as the setup does before Initialize

            app.Initialize();

            Assert.IsType<SessionService>(Mvx.IoCProvider.Resolve<ISessionService>());
            Assert.IsType<MemoriesService>(Mvx.IoCProvider.Resolve<IMemoriesService>());
            Assert.Equal("IT", LanguageManager.Instance.ISOCodeShort);
            Assert.Equal(LicenseType.Open, LicenseLevelManager.Instance.License);
            // AppCode is the system id that LicenseLevelManager.Init reads from the registered
            // TestSystemInfo.
            Assert.Equal("TEST-SYSTEM", LicenseLevelManager.Instance.AppCode);
            Assert.True(_dialog.ApiServiceInitialized);
            Assert.IsType<AppStart>(Mvx.IoCProvider.Resolve<IMvxAppStart>());
        }

        [Fact]
        public void LicenceKeyEntered_IsRefused()
        {
            // A stored key still leaves the level at Open after Initialize.
            _prefs.Set<Prefs.APP_LICENSE_KEY>("RETAILER-0000-0000");
            new CoreApp().Initialize();

            // A key entered later is refused as well, and the level and IsRetailerOrMore do not
            // change.
            Assert.False(LicenseLevelManager.Instance.ChangeLicense("FULL-1111-2222"));
            Assert.Equal(LicenseType.Open, LicenseLevelManager.Instance.License);
            Assert.False(LicenseLevelManager.Instance.IsRetailerOrMore);
        }

    }
}
