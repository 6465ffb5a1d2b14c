using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ApiService.Utility;
using EVVARIO;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Services;
using EVVARIO.ViewModels;
using EVVARIO.ViewModels.WPF;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using MvvmCross;
using MvvmCross.Core;
using MvvmCross.IoC;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using SW.ACL;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The screens (002's view models) run alone: they work on the static Mvx IoC, AnalyzerDataProvider and the account roots of ApiService.
    /// </summary>
    [CollectionDefinition("Screens", DisableParallelization = true)]
    public class ScreensCollection : ICollectionFixture<AccountServerFixture>
    {
    }

    /// <summary>
    /// The screens as the program runs them: the MvvmCross setup builds CoreApp, the app start navigates, the navigation service creates the
    /// view models and a presenter shows them (003's views and Windows services replaced by the doubles below), over the real services, the
    /// analyzer stand-in on a serial pty and the account stand-in.
    /// </summary>
    [Collection("Screens")]
    public class ScreenTests : IDisposable
    {
        /// <summary>
        /// A folder unique to this test instance; it holds the database, the generated reports and
        /// the CSV files, and Dispose deletes it.
        /// </summary>
        internal readonly string _dir = Path.Combine(Path.GetTempPath(), "ScreenTests_" + Guid.NewGuid().ToString("N"));
        internal readonly ScreenSetup _setup;
        private TransportTests.PtyPair _pty;
        internal AnalyzerDevice.SerialAnalyzer _device;

        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets a fresh setup; the
        /// account endpoints are pointed at the shared account server before the setup is
        /// initialized.
        /// </summary>
        public ScreenTests(AccountServerFixture server)
        {
            ApiConstants.API_ROOT = server.Root;
            ApiConstants.API_ROOT_GALRELIA = server.Root;
            // The public-ip endpoint is a path under the same server root.
            ApiConstants.API_PUBLIC_IP = server.Root + "/public-ip";
            _setup = new ScreenSetup(_dir);
            _setup.Initialize();
        }

        public void Dispose()
        {
            if (_device != null)
            {
                _device.Stop();
                Task.Delay(300).Wait();
                Session.Stop("test", true);
                _device.Dispose();
                _pty.Dispose();
            }
            // A failure to delete the folder is swallowed so that teardown cannot fail the test.
            try { Directory.Delete(_dir, true); } catch { }
        }

        /// <summary>
        /// Resolved from the static IoC on every use, so it always belongs to the current test's
        /// setup; the cast fails if a different ISessionService is registered.
        /// </summary>
        internal SessionService Session => (SessionService)Mvx.IoCProvider.Resolve<ISessionService>();

        internal static MvvmCross.Navigation.IMvxNavigationService Nav => Mvx.IoCProvider.Resolve<MvvmCross.Navigation.IMvxNavigationService>();

        /// <summary>
        /// Polls value every 100 ms, up to seconds × 10 times (200 polls, at least 20 s, by
        /// default), and returns as soon as done accepts a value. If it never does, the last value
        /// read is returned anyway so the caller's assert reports it. With seconds = 3, for
        /// example, there are 30 polls of roughly 3 s in total.
        /// </summary>
        internal static async Task<T> Until<T>(Func<T> value, Func<T, bool> done, int seconds = 20)
        {
            for (int i = 0; i < seconds * 10; i++)
            {
                T v = value();
                if (done(v))
                    return v;
                await Task.Delay(100);
            }
            return value();
        }

        /// <summary>
        /// A K2 (or other) stand-in on a serial pty, paired through the pair screen as the scan screen hands it over, until the main screen shows.
        /// </summary>
        internal async Task<MainDetailViewModel> Pair(AASW08_Lib.Core.Data.Analyzer.e_AnalyzerType family = AASW08_Lib.Core.Data.Analyzer.e_AnalyzerType.K2, AASW08_Lib.Core.Data.Analyzer.PRODUCT_FAMILY_ENUM productFamily = AASW08_Lib.Core.Data.Analyzer.PRODUCT_FAMILY_ENUM.ANALYZER, bool settled = true)
        {
            _pty = new TransportTests.PtyPair();
            _device = new AnalyzerDevice.SerialAnalyzer(family, productFamily);
            _device.Start(_pty.Device);
            Session.IdToken = "id"; // logged in, as Find (the way to the pair screen) is only reached so
            Session.RefreshToken = "refresh";
            return await PairScreen(Device.CreateFromScanInfo(_pty.Program), settled);
        }

        /// <summary>The pair screen, as the scan screen hands the analyzer over, until the main screen shows.</summary>
        internal async Task<MainDetailViewModel> PairScreen(Device device, bool settled = true)
        {
            // Navigation returns before the pair screen's own bootstrap finishes, so its
            // Bootstrapped flag is awaited before pairing.
            await Nav.Navigate<PairViewModel, Device>(device);
            var pair = _setup.Presenter.Top<PairViewModel>();
            Assert.True(await Until(() => pair.Bootstrapped, b => b), "bootstrap");

            pair.PairCommand.Execute(null);

            // Pairing leads to the main screen, which is polled for on the presenter.
            var main = await Until(() => _setup.Presenter.Top<MainDetailViewModel>(), m => m != null);
            Assert.NotNull(main);
            // the main screen bootstraps the paired analyzer anew
            Assert.True(await Until(() => main.IsBootstrapped, b => b), "main bootstrap");
            // the bootstrap goes on with the fuels and the service information; 001's session manager runs one flow at a time
            if (settled)
                await Until(() => Session.AnaSrv?.Infoservice, s => s != null);
            // With settled false the caller gets the main screen while the service-information
            // read may still be running.
            return main;
        }

        [Fact]
        public async Task Root_RoutesToTheLogin_WhenLoggedOut_AndToFind_WhenLoggedInOnWindows()
        {
            // Runs the app start as the program does at launch, with no tokens stored.
            await Mvx.IoCProvider.Resolve<IMvxAppStart>().StartAsync();

            // Logged out, the root shows the login and the left menu, and not Find.
            Assert.NotNull(await Until(() => _setup.Presenter.Top<UserLoginViewModel>(), v => v != null));
            Assert.NotNull(_setup.Presenter.Top<LeftMenuViewModel>());
            Assert.Null(_setup.Presenter.Top<FindViewModel>());

            Session.IdToken = "id";
            Session.RefreshToken = "refresh";
            // Re-running the root's appearing with tokens set makes it route again, this time to
            // Find.
            _setup.Presenter.Top<RootViewModel>().ViewAppearing();

            Assert.NotNull(await Until(() => _setup.Presenter.Top<FindViewModel>(), v => v != null));
        }

        /// <summary>
        /// Fills and submits the registration form, then waits for the form to close: 20 s when
        /// success is expected, and only 3 s when it should stay open. It returns the form's view
        /// model so the caller can check whether it is still shown.
        /// </summary>
        private static async Task<UserRegisterViewModel> Register(string email, string password, bool closes = true)
        {
            await Nav.Navigate<UserRegisterViewModel, RegisterParameter>(new RegisterParameter { EditingAccount = false });
            var register = ScreenSetup.Current.Presenter.Top<UserRegisterViewModel>();
            register.UserEmail = email;
            register.UserPassword = password;
            register.UserPasswordAgain = password;
            register.UserPhone = "0123456789";
            register.UserPrivacy1 = true;

            register.RegisterOrUpdateCommand.Execute(null);

            // Resolved through ScreenSetup.Current because this helper is static.
            await Until(() => ScreenSetup.Current.Presenter.Top<UserRegisterViewModel>(), v => v == null, closes ? 20 : 3);
            return register;
        }

        [Fact]
        public async Task Register_CreatesTheAccount_ThatThenLogsIn()
        {
            // A new address on each run, so the account server never holds it already.
            string email = Guid.NewGuid().ToString("N") + "@example.test";

            await Register(email, "secret-pw1");

            // No prompt means the registration raised no error.
            Assert.Empty(_setup.Dialog.Prompts);
            // Logs in straight through the API manager, bypassing the screens, to prove the
            // account exists.
            var user = await ApiService.Manager.Instance.LoginAnalyzersAsyncV2(new ApiService.Models.ApiAccount { email = email, password = "secret-pw1" });
            Assert.False(string.IsNullOrEmpty(user.idToken));

            // the same email again: the server refuses it, and the form stays open after the error
            var again = await Register(email, "secret-pw1", false);
            // Only the refusal of the duplicate produced a prompt; the first registration added
            // none.
            Assert.Single(_setup.Dialog.Prompts);
            Assert.Same(again, _setup.Presenter.Top<UserRegisterViewModel>());
        }

        /// <summary>
        /// Submits the login form and returns at once; callers poll for the outcome.
        /// </summary>
        private async Task<UserLoginViewModel> Login(string email, string password)
        {
            await Nav.Navigate<UserLoginViewModel>();
            var login = _setup.Presenter.Top<UserLoginViewModel>();
            login.UserEmail = email;
            login.UserPassword = password;
            login.LoginUserCommand.Execute(null);
            return login;
        }

        [Fact]
        public async Task Login_RightPassword_LogsIn_AndOpensFind()
        {
            string email = Guid.NewGuid().ToString("N") + "@example.test";
            await Register(email, "secret-pw1");

            await Login(email, "secret-pw1");

            Assert.NotNull(await Until(() => _setup.Presenter.Top<FindViewModel>(), v => v != null));
            // The session is marked logged in as well as Find being shown.
            Assert.True(Session.IsLogged);
        }

        [Fact]
        public async Task Login_WrongPassword_IsRefused_WithThePromptOfTheServer()
        {
            string email = Guid.NewGuid().ToString("N") + "@example.test";
            await Register(email, "secret-pw1");

            await Login(email, "wrong-pw12");

            // Waits for the server's refusal to surface as a prompt.
            var prompt = await Until(() => _setup.Dialog.Prompts.LastOrDefault(), p => p != null);
            Assert.NotNull(prompt);
            Assert.False(Session.IsLogged);
            Assert.Null(_setup.Presenter.Top<FindViewModel>());
        }

        [Fact]
        public async Task Pair_BootstrapsTheAnalyzer_AndOpensItsMainScreen()
        {
            var main = await Pair();

            Assert.True(main.IsBootstrapped);
            Assert.True(Session.IsPaired);
            Assert.Equal("K2 stand-in", Session.PairedDevice.Model);
        }

        [Fact]
        public async Task Analysis_Starts_ShowsTheLiveMeasures_AndSavesThem()
        {
            await Pair(AASW08_Lib.Core.Data.Analyzer.e_AnalyzerType.K0);
            lock (_device.Analyzer.Lock)
                _device.Analyzer.Live = new AnalyzerDevice.Measures { O2 = 5.5m, CO = 80m, NO = 20m, Tflue = 150m, Tair = 20m };

            await Nav.Navigate<AnalysisViewModel, AnalysisViewModelParameter>(new AnalysisViewModelParameter());
            var analysis = _setup.Presenter.Top<AnalysisViewModel>();

            // The analysis screen starts measuring asynchronously; it is waited on until it lists
            // any measure.
            await Until(() => analysis.Measures.Count, c => c > 0);
            Assert.Equal(e_SessionStage.Snap, Session.Stage);
            // Parsed with the current culture, the culture in which the screen formats its values.
            Assert.Equal(5.5m, decimal.Parse(analysis.Measures.Single(m => m.Name == "O2").Value, System.Globalization.CultureInfo.CurrentCulture));
            Assert.NotNull(analysis.ChartBufferLast);

            // the save key: the analyzer keeps the measures as a sample of its memory in use; the import brings it into the archive
            int samples = _device.Analyzer.Memories.Sum(m => m.Samples.Count);
            analysis.StartPauseAnalysisCommand.Execute(null);
            Assert.Equal(samples + 1, await Until(() => _device.Analyzer.Memories.Sum(m => m.Samples.Count), n => n > samples));
            analysis.ImportAnalysisCommand.Execute(null);
            // The import ends on the edit screen of the imported memory.
            var edit = await Until(() => _setup.Presenter.Top<AnalysisEditViewModel>(), v => v != null);
            var memories = Mvx.IoCProvider.Resolve<IMemoriesService>();
            // The archive holds exactly one memory after the import.
            var memory = Assert.Single(await memories.GetAllMemories());
            // the memory in use was cleared at the start: the saved sample (and the average of the samples)
            Assert.Single((await memories.GetMemoryAndSamples(memory.Id.Value)).Samples, s => !AASW08_Lib.Core.Data.Analyzer.Record.IsAverage(s.Type));
        }

        [Fact]
        public async Task AnalysisSaved_WithNoMemoryReadBack_StaysOnTheAnalysis()
        {
            await Pair(AASW08_Lib.Core.Data.Analyzer.e_AnalyzerType.K0);
            await Nav.Navigate<AnalysisViewModel, AnalysisViewModelParameter>(new AnalysisViewModelParameter());
            var analysis = _setup.Presenter.Top<AnalysisViewModel>();
            await Until(() => analysis.Measures.Count, c => c > 0);
            lock (_device.Analyzer.Lock)
                _device.Analyzer.Memories.Clear();

            // Awaited through IMvxAsyncCommand so that the toast has been recorded before it is
            // checked.
            await ((MvvmCross.Commands.IMvxAsyncCommand)analysis.ImportAnalysisCommand).ExecuteAsync();

            Assert.Contains(MITEVEX.Lang.Core.LanguageManager.Instance[61], _setup.Dialog.Toasts);
            // Waits 2 s for an edit screen that must never appear.
            Assert.Null(await Until(() => _setup.Presenter.Top<AnalysisEditViewModel>(), v => v != null, 2));
        }

        [Fact]
        public async Task Archive_KeepsTheImportedMemories_AndExportsOneAsCsv()
        {
            await Pair();
            await Nav.Navigate<AnalysesImportViewModel, AnalysesImportInfo>(new AnalysesImportInfo(false, null));
            var import = _setup.Presenter.Top<AnalysesImportViewModel>();
            await Until(() => import.Recs.Count, c => c >= 2);
            // Every listed memory is selected so that all of them are imported.
            foreach (var rec in import.Recs.ToList())
                import.MemoriesSelected.Add(rec);

            import.ImportCommand.Execute();

            // Waits until the archive screen shows and lists at least two analyses, then checks
            // that it lists exactly two.
            var archive = await Until(() => _setup.Presenter.Top<AnalysisArchiveViewModel>(), v => v != null && v.Analyses.Count >= 2);
            Assert.Equal(2, archive.Analyses.Count);
            archive.ShareCommandCSV.Execute(archive.Analyses[0]);
            // The CSV lands in the test folder and is polled for because the export completes
            // after the command returns.
            var csv = await Until(() => Directory.GetFiles(_dir, "*.csv").FirstOrDefault(), f => f != null);
            Assert.NotNull(csv);
            var o2 = _device.Analyzer.Memories.Single(m => m.Client == archive.Analyses[0].Name).Samples.Select(s => s.O2.ToString(System.Globalization.CultureInfo.CurrentCulture));
            // The O2 values must appear on one line as a run separated by semicolons, with a
            // semicolon on each side.
            Assert.Contains(File.ReadAllLines(csv), l => l.Contains(";" + string.Join(";", o2) + ";")); // the measured O2
        }

        [Fact]
        public async Task MemoryEdit_SavesTheChangedName()
        {
            var memories = Mvx.IoCProvider.Resolve<IMemoriesService>();
            // The memory is created straight through the service, so this test needs no analyzer.
            await memories.SaveCustomer(new TabCustomer(DateTime.Now) { Name = "Rossi" });
            // The database is new for each test, so the saved memory is the only one.
            uint id = (await memories.GetAllMemories()).Single().Id.Value;
            await Nav.Navigate<AnalysisEditViewModel, AnalysisEditInfo>(new AnalysisEditInfo(id, true, false, false));
            var edit = _setup.Presenter.Top<AnalysisEditViewModel>();
            await Until(() => edit.SlotName, n => n == "Rossi"); // the memory loads in Initialize, not awaited by the navigation

            edit.SlotName = "Bianchi";
            await edit.SaveCommand.ExecuteAsync(false);

            // Read back from the service, not from the screen, to prove the rename was stored.
            Assert.Equal("Bianchi", (await memories.GetMemoryAndSamples(id)).Name);
            // Saving also closes the edit screen.
            Assert.Null(_setup.Presenter.Top<AnalysisEditViewModel>());
        }

        [Fact]
        public async Task Scan_ListsTheSerialPortsOfTheMachine()
        {
            await Nav.Navigate<FindViewModel>();

            _setup.Presenter.Top<FindViewModel>().FindCommand.Execute("_usb");

            var scan = await Until(() => _setup.Presenter.Top<ScanViewModel>(), v => v != null);
            // The serial port names of this machine, sorted for comparison with what the scan
            // lists.
            var ports = System.IO.Ports.SerialPort.GetPortNames().OrderBy(p => p).ToList();
            // the scan goes through the serial line the factory builds; this machine may have no serial port
            Assert.IsType<MITEVEX.VComSerial.VComSerial>(await Until(() => Mvx.IoCProvider.Resolve<IVComService>().VCom, v => v != null));
            // The scan is done once it is no longer busy and lists at least as many devices as
            // there are ports.
            await Until(() => scan.Devices.Count, c => c >= ports.Count && !scan.Busy);
            // Each port is expected to appear as one scanned device named after the port.
            Assert.Equal(ports, scan.Devices.Select(d => d.AnalyzerName).OrderBy(p => p));
            Assert.Empty(_setup.Dialog.Prompts);
            // an analyzer found under its serial number shows the icon of its model
            Assert.Equal(Constants.K2(PrefProvider.Instance.DealerLast), Device.CreateFromScanInfo("T6012345").Icon);
        }

        [Fact]
        public async Task AnalysisSettings_SaveAChange_StoresIt_AndPublishesTheSaving()
        {
            await Pair();
            await Nav.Navigate<AnalysisSettingsViewModel>();
            var settings = _setup.Presenter.Top<AnalysisSettingsViewModel>();
            MessageSettingsSaving saving = null;
            // Records the last MessageSettingsSaving published while the save runs.
            var token = Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<MessageSettingsSaving>(m => saving = m, MvxReference.Strong);
            // The stored value is inverted below so that the save always has a change to store.
            bool textual = _setup.Prefs.Get<Prefs.APP_ANALYSIS_TEXTUAL>(true);

            settings.AnalysisValueData = !textual;
            await settings.SaveSettings("test");

            Assert.NotNull(saving);
            Assert.Equal(!textual, _setup.Prefs.Get<Prefs.APP_ANALYSIS_TEXTUAL>(true));
            // After saving, the screen no longer counts itself as changed.
            Assert.False(settings.IsChanged);
        }

        internal AnalyzerDevice.KxAnalyzer Kx => (AnalyzerDevice.KxAnalyzer)_device.Analyzer;

        [Fact]
        public async Task FuelAdded_IsSavedToTheAnalyzer()
        {
            await Pair();
            await Nav.Navigate<FuelsViewModel>();

            // Adding a fuel opens the fuel edit screen.
            _setup.Presenter.Top<FuelsViewModel>().AddFuelCommand.Execute(null);
            var edit = await Until(() => _setup.Presenter.Top<FuelEditViewModel>(), v => v != null);
            edit.FuelSelected.Name = "Biogas";
            edit.FuelSelected.Phase = AASW08_Lib.Core.Data.Analyzer.COMB_PHASE_ENUM.PHASE_GASEOUS;
            edit.FuelSelected.A1 = 0.6m;
            edit.FuelSelected.CO2t = 17m;
            // A successful save closes the edit screen with no prompt.
            edit.SaveCommand.Execute(null);

            Assert.Null(await Until(() => _setup.Presenter.Top<FuelEditViewModel>(), v => v == null));
            Assert.Empty(_setup.Dialog.Prompts);
            lock (_device.Analyzer.Lock)
            {
                Assert.Equal("Biogas", _device.Analyzer.Fuels[32]?.Name);
                Assert.Equal(0.6m, _device.Analyzer.Fuels[32].A1);
                Assert.Equal(17m, _device.Analyzer.Fuels[32].CO2t);
            }
        }

        [Fact]
        public async Task OperatorsEdited_AndAnAlarmAdded_AreSavedToTheAnalyzer()
        {
            await Pair(AASW08_Lib.Core.Data.Analyzer.e_AnalyzerType.K0);
            int written = 0;
            // Counts the OperatorsUpdated messages, the messages that report the operators being
            // written.
            var token = Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<MessagePrefsChanged>(m => { if (m.Status == MessagePrefsChanged.e_PrefStatus.OperatorsUpdated) written++; }, MvxReference.Strong);
            await Nav.Navigate<OperatorsViewModel>();
            var operators = _setup.Presenter.Top<OperatorsViewModel>();
            // Deletes the first operator and renames the one then listed second.
            operators.DeleteCommand.Execute(operators.Operators[0]);
            operators.Operators[1].Name = "Mario Rossi";

            operators.SaveCommand.Execute(null);
            // Saving writes the operators once.
            await Until(() => written, n => n == 1);
            await Nav.Close(operators); // leaving the screen saves them once more
            await Until(() => written, n => n == 2);

            lock (_device.Analyzer.Lock)
                Assert.Equal(new[] { "Operator 2", "Mario Rossi" }, new AASW08_Lib.Core.Data.Analyzer.Operators(Kx.OperatorsData).List.Take(2).Select(o => o.Name));

            await Nav.Navigate<AlarmsViewModel>();
            var alarms = _setup.Presenter.Top<AlarmsViewModel>();
            alarms.AddAlarmCommand.Execute(null); // the first free alarm
            var edit = await Until(() => _setup.Presenter.Top<AlarmEditViewModel>(), v => v != null);
            edit.ThresholdForHumans = 150m;

            edit.SaveCommand.Execute(null);

            Assert.Null(await Until(() => _setup.Presenter.Top<AlarmEditViewModel>(), v => v == null));
            Assert.Empty(_setup.Dialog.Prompts);
            lock (_device.Analyzer.Lock)
            {
                var alarm = MITEVEX.Utility.Core.Utility.FromRawByte<AASW08_Lib.Core.Data.Analyzer.DataStructs.ALARM>(Kx.AlarmsData).number[1];
                Assert.Equal(edit.Measure, alarm.type);
                // The stored m64 threshold converts back to the 150 that was entered.
                Assert.Equal(150m, new AASW08_Lib.Core.Data.Analyzer.m64(alarm.threshold).ToDecimal());
            }
            Assert.Equal(2, await Until(() => alarms.Alarms.Count, n => n == 2)); // the alarms screen lists the new one
        }

        [Fact]
        public async Task H2Config_SaveAChange_WritesTheConfigurationOfTheAnalyzer()
        {
            // A K2 of the H2 product family, the family whose configuration screen is tested.
            await Pair(AASW08_Lib.Core.Data.Analyzer.e_AnalyzerType.K2, AASW08_Lib.Core.Data.Analyzer.PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_H20010);
            await Nav.Navigate<EVVARIO.ViewModels.WPF.H2.H2ConfigViewModel>();
            var config = _setup.Presenter.Top<EVVARIO.ViewModels.WPF.H2.H2ConfigViewModel>();

            // One change goes to configuration page 4 (the Modbus address) and one to page 6 (a
            // 4-20 mA output).
            config.ModbusAddress = 7;
            config.Out420_5 = AASW08_Lib.Core.Data.Analyzer.ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tflue;
            config.SaveCommand.Execute(null);

            // A successful save closes the configuration screen.
            Assert.Null(await Until(() => _setup.Presenter.Top<EVVARIO.ViewModels.WPF.H2.H2ConfigViewModel>(), v => v == null));
            // page 4, then (once it is written) the 4-20 mA outputs of page 6
            var output = await Until(() => { lock (_device.Analyzer.Lock) return new AASW08_Lib.Core.K2.Data.Analyzer.K2Configuration6(Kx.ConfigurationPage(6)).Out_4_20mA_list2[0]; }, o => o == AASW08_Lib.Core.Data.Analyzer.ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tflue);
            Assert.Equal(AASW08_Lib.Core.Data.Analyzer.ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tflue, output);
            lock (_device.Analyzer.Lock)
                Assert.Equal(7, new AASW08_Lib.Core.K2.Data.Analyzer.K2Configuration4(Kx.ConfigurationPage(4)).ModbusAddress);
        }

        [Fact]
        public async Task Settings_SaveAChange_StoresIt_AndCloses()
        {
            await Nav.Navigate<SettingsViewModel>();
            var settings = _setup.Presenter.Top<SettingsViewModel>();
            // Picks a separator different from the current one so the screen always sees a change.
            string separator = settings.CSVSeparator == ";" ? "|" : ";";

            settings.CSVSeparator = separator;
            Assert.True(settings.IsChanged);
            // A valid save stores the separator and closes the screen.
            settings.SaveCommand.Execute();

            Assert.Equal(separator, _setup.Prefs.Get<Prefs.APP_REPORT_CSV_SEPARATOR>("", true));
            Assert.Null(_setup.Presenter.Top<SettingsViewModel>());

            // a backup without a folder is refused: nothing is stored and the screen stays
            await Nav.Navigate<SettingsViewModel>();
            settings = _setup.Presenter.Top<SettingsViewModel>();
            settings.CSVSeparator = separator == ";" ? "|" : ";";
            settings.BackupEnabled = true;
            settings.BackupPath = "";
            settings.SaveCommand.Execute();

            // The refusal surfaces as exactly one prompt.
            Assert.Single(_setup.Dialog.Prompts);
            // Neither the backup flag nor the new separator is stored.
            Assert.False(PrefProvider.Instance.BackupEnabled);
            Assert.Equal(separator, _setup.Prefs.Get<Prefs.APP_REPORT_CSV_SEPARATOR>("", true));
            // The same settings screen is still shown.
            Assert.Same(settings, _setup.Presenter.Top<SettingsViewModel>());
        }

        [Fact]
        public async Task SiteEdited_ThenShownAgain_IsStillToBeSaved()
        {
            // An existing site, given an Id, is opened for editing.
            var site = new TabSito { Id = 2, Tag = "Boiler room" };
            await Nav.Navigate<EVVARIO.ViewModels.J1.SiteEditViewModel, EVVARIO.ViewModels.J1.SiteEditInfo>(new EVVARIO.ViewModels.J1.SiteEditInfo(new TabCustomer { Id = 1 }, site, null, true, false, false, false));
            var edit = _setup.Presenter.Top<EVVARIO.ViewModels.J1.SiteEditViewModel>();
            // A site just loaded has nothing to save.
            Assert.False(edit.IsChanged);

            edit.SiteTag = "Cellar";
            edit.ViewAppearing(); // back from another page

            // Appearing again must not reset the changed flag of the unsaved edit.
            Assert.True(edit.IsChanged);
        }

        [Fact]
        public async Task QrScan_ShowsTheReportRead_AndKeepsItInTheArchive()
        {
            await Nav.Navigate<QrScanViewModel>();

            // The scanned QR text carries name, value and unit triples for O2 and CO.
            _setup.Presenter.Top<QrScanViewModel>().QrScannedCommand.Execute("O2,5.5,%,CO,80,ppm");

            var result = await Until(() => _setup.Presenter.Top<QrResultViewModel>(), v => v != null);
            // One result item is listed per measure, in the order the text gives them.
            Assert.Equal(new[] { "O2", "CO" }, result.Items.Select(i => i.Description));
            // Saving moves to the archive and stores the scan as a new memory.
            await result.SaveCommand.ExecuteAsync();
            Assert.NotNull(_setup.Presenter.Top<AnalysisArchiveViewModel>());
            var memory = Assert.Single(await Mvx.IoCProvider.Resolve<IMemoriesService>().GetAllMemories());
            // The sample keeps the scanned text unchanged.
            Assert.Equal("O2,5.5,%,CO,80,ppm", (await Mvx.IoCProvider.Resolve<IMemoriesService>().GetMemoryAndSamples(memory.Id.Value)).Samples.Single().QrRaw);
        }

        [Fact]
        public async Task About_RefusesALicenceKey()
        {
            await Nav.Navigate<AboutViewModel>();
            var about = _setup.Presenter.Top<AboutViewModel>();
            MessageLicenseChanged changed = null;
            // Records any MessageLicenseChanged published during the unlock.
            var token = Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<MessageLicenseChanged>(m => changed = m, MvxReference.Strong);

            about.LicenseKey = "FULL-1111-2222-3333";
            about.UnlockCommand.Execute();

            Assert.Null(changed);
            Assert.Equal("", _setup.Prefs.Get<Prefs.APP_LICENSE_KEY>("", true));
            // The refusal surfaces as exactly one toast.
            Assert.Single(_setup.Dialog.Toasts);
            // The licence level stays Open.
            Assert.Equal(LicenseType.Open, LicenseLevelManager.Instance.License);
        }

        [Fact]
        public async Task DealerScreens_StayLocked_WithoutARetailerLicence()
        {
            await Nav.Navigate<LeftMenuViewModel>();
            var menu = _setup.Presenter.Top<LeftMenuViewModel>();
            // The menu size before the licence change, for comparison after it.
            int items = menu.MenuItems.Count;

            // A licence change is published without any licence being granted.
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new MessageLicenseChanged(this));

            Assert.Equal(items, menu.MenuItems.Count);
            // Neither of the two dealer entries, found by their localized titles, appears in the
            // menu.
            Assert.DoesNotContain(menu.MenuItems, i => i.Title == MITEVEX.Lang.Core.LanguageManager.Instance[856] || i.Title == MITEVEX.Lang.Core.LanguageManager.Instance[950]);
            await Nav.Navigate<MaintenanceViewModel>();
            // The maintenance screen also hides its retailer-only parts.
            Assert.False(_setup.Presenter.Top<MaintenanceViewModel>().Retailer);
            Assert.False(_setup.Presenter.Top<MaintenanceViewModel>().RemainderEnableVisible);
        }
    }

    /// <summary>
    /// 003's Setup (MvxWpfSetup&lt;CoreApp&gt;) with its Windows services replaced: preferences in memory, the database in a folder, a dialog that
    /// records what it is asked, the analyzer on a serial line, a presenter that shows the view models without views.
    /// </summary>
    internal sealed class ScreenSetup : MvxSetup<CoreApp>
    {
        /// <summary>
        /// The folder that holds the database and the shared reports.
        /// </summary>
        private readonly string _dir;

        public ScreenSetup(string dir)
        {
            _dir = dir;
            // Lets static helpers such as Register reach the presenter and the dialog of the
            // current test's setup.
            Current = this;
            KJobTests.ForgetPrefProvider(); // PrefProvider keeps the first preferences it finds: this setup's, as the program's one setup
        }

        /// <summary>
        /// Overwritten by each new setup, so it refers to the setup of the test that is running.
        /// </summary>
        public static ScreenSetup Current { get; private set; }

        /// <summary>
        /// In-memory preferences, read directly by tests to check what a screen has stored.
        /// </summary>
        public SessionDoubles.TestPrefs Prefs { get; } = new SessionDoubles.TestPrefs();

        public ScreenDialog Dialog { get; } = new ScreenDialog();

        public ScreenPresenter Presenter { get; } = new ScreenPresenter();

        /// <summary>
        /// Logging is discarded.
        /// </summary>
        protected override ILoggerFactory CreateLogFactory() => NullLoggerFactory.Instance;

        protected override ILoggerProvider CreateLogProvider() => NullLoggerProvider.Instance;

        /// <summary>
        /// Registers the doubles in place of the Windows services.
        /// </summary>
        protected override void InitializePlatformServices(IMvxIoCProvider ioc)
        {
            // One object serves as both the VCom service and the VCom factory, so the line the
            // factory builds is the one the service reports (which the scan test relies on).
            var vcomService = new SessionDoubles.SerialVComService();
            // The presenter, the dialog and the preferences are the instances the tests inspect.
            ioc.RegisterSingleton<IMvxViewPresenter>(Presenter);
            ioc.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            ioc.RegisterSingleton<IPrefService>(Prefs);
            ioc.RegisterSingleton<IUtilInfo>(new SessionDoubles.TestUtilInfo());
            ioc.RegisterSingleton<IUIDialog>(Dialog);
            ioc.RegisterSingleton<ISave>(new SessionDoubles.TestSave(_dir));
            ioc.RegisterSingleton<IBugReporterService>(new SessionDoubles.TestBugReporter());
            ioc.RegisterSingleton<ISystemInfo>(new SessionDoubles.TestSystemInfo());
            ioc.RegisterSingleton<IAppLifecycle>(new ScreenAppLifecycle());
            // A single ScreenShare serves both share interfaces.
            var share = new ScreenShare(_dir);
            ioc.RegisterSingleton<EVVARIO.Report.IShareService>(share);
            ioc.RegisterSingleton<IShare>(share);
            ioc.RegisterSingleton<IVComService>(vcomService);
            ioc.RegisterSingleton<IVComFactory>(vcomService);
        }
    }

    /// <summary>Shows a view model as a view would: appearing, appeared; and closes it once: disappearing, disappeared.</summary>
    internal sealed class ScreenPresenter : IMvxViewPresenter
    {
        /// <summary>
        /// The view models currently shown, oldest first; it is locked because navigation and the
        /// tests can touch it from different threads.
        /// </summary>
        private readonly List<IMvxViewModel> _shown = new List<IMvxViewModel>();

        /// <summary>
        /// Returns the most recently shown view model of type T still on screen, or null if none
        /// is.
        /// </summary>
        public T Top<T>() where T : class, IMvxViewModel
        {
            lock (_shown)
                return _shown.OfType<T>().LastOrDefault();
        }

        public Task<bool> Show(MvxViewModelRequest request)
        {
            // The navigation service is expected to pass instance requests that carry the view
            // model it has already built; any other request type makes the cast throw.
            var viewModel = ((MvxViewModelInstanceRequest)request).ViewModelInstance;
            lock (_shown)
                _shown.Add(viewModel);
            // The appearing callbacks run outside the lock, because they may navigate and so call
            // back into the presenter.
            viewModel.ViewAppearing();
            viewModel.ViewAppeared();
            return Task.FromResult(true);
        }

        /// <summary>
        /// Removes the view model, then raises disappearing and disappeared on it.
        /// </summary>
        public Task<bool> Close(IMvxViewModel viewModel)
        {
            lock (_shown)
                if (!_shown.Remove(viewModel))
                    return Task.FromResult(false); // no view shows it (any more)
            // Only reached for a view model that was shown, so closing the same view model twice
            // raises its callbacks only once.
            viewModel.ViewDisappearing();
            viewModel.ViewDisappeared();
            return Task.FromResult(true);
        }

        /// <summary>
        /// Presentation hints are accepted and ignored.
        /// </summary>
        public Task<bool> ChangePresentation(MvxPresentationHint hint) => Task.FromResult(true);
    }

    /// <summary>Records the prompts and toasts; answers every question with yes.</summary>
    internal sealed class ScreenDialog : IUIDialog
    {
        /// <summary>
        /// The prompts and toasts are appended under their own list's lock, since they may come
        /// from background work.
        /// </summary>
        public List<AlertMessage> Prompts { get; } = new List<AlertMessage>();
        public List<string> Toasts { get; } = new List<string>();

        public void InitApiService() { }
        /// <summary>
        /// Every permission is reported as granted.
        /// </summary>
        public Task<UIDialogPermissionResult> CheckPermissions(bool showDialog, bool isCameraNeeded, bool isLocalStorageNeeded) => Task.FromResult(new UIDialogPermissionResult { Success = true });
        public bool LoginOrRegister() => false;
        public void HideMasterMenu(MvvmCross.Navigation.IMvxNavigationService navigation, string toggle = null) { }
        /// <summary>
        /// Menu navigation goes straight to the navigation service, so the screen it opens reaches
        /// the presenter.
        /// </summary>
        public Task NavigateFromMaster<TViewModel>(MvvmCross.Navigation.IMvxNavigationService navigation) where TViewModel : IMvxViewModel => navigation.Navigate<TViewModel>();
        public Task NavigateFromMaster<TViewModel, TParameter>(TParameter par, MvvmCross.Navigation.IMvxNavigationService navigation) where TViewModel : IMvxViewModel<TParameter> where TParameter : class => navigation.Navigate<TViewModel, TParameter>(par);
        public Task OpenBrowserAsync(string url) => Task.CompletedTask;
        /// <summary>
        /// Answers true, which is the "yes" to every question.
        /// </summary>
        public Task<bool> PromptDisplayOnMainThread(AlertMessage message) { lock (Prompts) Prompts.Add(message); return Task.FromResult(true); }
        public void PromptDisplayNonBlocking(AlertMessage message) { lock (Prompts) Prompts.Add(message); }
        public void PromptToast(string message) { lock (Toasts) Toasts.Add(message); }
        public void OpenMemoryNumberPopup(string title, uint? memorySlotPreselected, Action<string> callback) { }
        public void ClosePopup() { }
        /// <summary>
        /// The network is always reported as available.
        /// </summary>
        public bool CheckNetworkConnection() => true;
        public void Vibrate(TimeSpan timeSpan) { }
        public void QrScanStart() { }
        public void QrScanStop() { }
        public void OpenSampleNotesPopup(string currentIndex, string currentValue, Action<string> callback) { }
        public int GetGooglePlayServicesStatus() => 0;
        public void TopPageHasNoHistorySet(bool hasNoHistory) { }
    }

    /// <summary>Writes the report into the test folder (003 asks the path in a Windows file dialog); a file shared stays where it is (003 shows it in the explorer).</summary>
    internal sealed class ScreenShare : EVVARIO.Report.IShareService, IShare
    {
        private readonly string _dir;

        public ScreenShare(string dir) => _dir = dir;

        // as 003 does once its file dialog has given the path: one report of the memories
        public Task<int> ShareReportAsync(List<TabCustomer> memories, AASW08_Lib.Core.Report.AnalyzerReportType reportFormat, AASW08_Lib.Core.Report.ReportSettings reportSettings)
        {
            // The report is named after its format in lower case, for example report.csv, inside
            // the test folder.
            string path = Path.Combine(_dir, "report." + reportFormat.ToString().ToLowerInvariant());
            // Returns 3 when GenerateReport produces an empty or null result and 0 otherwise.
            return Task.FromResult(string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IReportService>().GenerateReport(memories, path, reportFormat, reportSettings, out _)) ? 3 : 0);
        }

        /// <summary>
        /// A shared file is left where it is.
        /// </summary>
        public Task Share(string filePath, string contentType) => Task.CompletedTask;
    }

    /// <summary>
    /// Lifecycle hooks that do nothing; the screen is never kept on.
    /// </summary>
    internal sealed class ScreenAppLifecycle : IAppLifecycle
    {
        public void Init(ISessionService session) { }
        public void KeepAlive() { }
        public bool KeepScreenOn() => false;
    }
}
