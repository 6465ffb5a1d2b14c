/*
 * Decides which screen stack to open when the app's root view first appears, and relays app-wide
 * messages to the UI. ViewAppearing subscribes to error and pairing messages on the main thread,
 * starts the app lifecycle with the session, then picks a route. The route depends on the
 * platform, a stored init-steps bit mask, the login state and any stored pairing, and leads to
 * presentation, home, summary, find or login. Each navigation helper pushes MainMasterViewModel,
 * plus LeftMenuViewModel on Windows where that helper includes it, before its own page. A logon
 * change that leaves the session logged out routes back to login.
 */
using EVVARIO.Services;
using MITEVEX.Lang;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MITEVEX.Utility.Core;
using EVVARIO.Functions;
using EVVARIO.Models;
using EVVARIO.Interfaces;
using MvvmCross.ViewModels;
using MvvmCross.Navigation;
using IMvxNavigationService = MvvmCross.Navigation.IMvxNavigationService;
using Microsoft.Extensions.Logging;
using EVVARIO.ViewModels.WPF;

namespace EVVARIO.ViewModels
{
    public class RootViewModel : BaseContentViewModel
    {
        /// <summary>
        /// Resolved from the IoC container once, when the type is first used, so the static GoTo
        /// helpers can navigate without an instance; it is separate from the navigationService
        /// passed to the constructor.
        /// </summary>
        static readonly IMvxNavigationService navigationService = MvvmCross.Mvx.IoCProvider.Resolve<IMvxNavigationService>();
        readonly IAppLifecycle appLifecycle;
        private static readonly IUtilInfo utilInfo = MvvmCross.Mvx.IoCProvider.Resolve<IUtilInfo>();
        /// <summary>
        /// Cancelled in ViewDisappearing.
        /// </summary>
        CancellationTokenSource cts = new CancellationTokenSource();
        bool updateAvailable;
        string updateAvailablePath;

        public RootViewModel(ILoggerFactory logP, IMvxNavigationService navigationService, IMvxMessenger messenger, IAppLifecycle appLifecycle,
            IPrefService prefs,
            IUIDialog dialog, IUtilInfo util, IVComService vcomService
            )
            : base(logP, navigationService, util, messenger, prefs, dialog, vcomService, true)
        {
            Logger.D("gm_b", nameof(RootViewModel));

            this.appLifecycle = appLifecycle;
		}
		
        public override void ViewAppearing()
        {
            try
            {
                Logger.D("v_k", "i_a");

                base.ViewAppearing();
                // Clears any navigation bar text and icon so the root view shows none.
                NavBarText = null; NavBarIcon = null;
                SubscribeOnMainThread<MessageErrors>(EventErrors, ToString());
                SubscribeOnMainThread<MessageDevicePairedChanged>(EventDevicePairedChanged, ToString());

                appLifecycle.Init(_SessionService);
                Logger.D("d_ar" + appLifecycle.KeepScreenOn(), "i_a");

                // In development mode the LOGIN bit is ORed into APP_INIT_STEPS, so the
                // presentation branch below is skipped. For example, an unset value reads as 0, 0
                // | LOGIN gives LOGIN, and the mask test then comes out non-zero.
                if (Constants.IsInDevelopmentMode())
                {
                    _Prefs.Set<Prefs.APP_INIT_STEPS>(_Prefs.Get<Prefs.APP_INIT_STEPS>(0) | (Int32)Prefs.APP_INIT_STEPS.e_AppInit.LOGIN);
                }

                // Windows never shows the presentation. On other platforms it is shown whenever
                // the LOGIN bit is clear, which includes a first run where the pref is unset and
                // defaults to 0.
                if (_UtilInfo.RuntimePlatform != Interfaces.e_RuntimePlatform.Windows &&  ((_Prefs.Get<Prefs.APP_INIT_STEPS>(0) & (Int32)Prefs.APP_INIT_STEPS.e_AppInit.LOGIN) == 0))
                {
                    // Navigation starts through MvxNotifyTask without being awaited, so
                    // ViewAppearing returns before the new pages are pushed.
                    MvxNotifyTask.Create(GoToPresentation);
                }
                else if (_SessionService.IsLogged)
                {
                    // A stored pairing ID goes straight to home with a Device built from that ID.
                    // Permissions are checked first, with the first flag being the inverse of
                    // QrMode.
                    if (_SessionService.IsPairedPrefs(out var pPairingID))
                    {
                        Logger.I(string.Format("c_zc", pPairingID, QrMode), "i_a");
                        _Dialog.CheckPermissions(!QrMode, true, true);
                        MvxNotifyTask.Create(async () => await GoToHome(Device.CreateFromScanInfo(pPairingID)));
                    }
                    else if (_UtilInfo.RuntimePlatform != Interfaces.e_RuntimePlatform.Windows)
                    {
                        Logger.I(string.Format("f_bc", QrMode), "i_a");
                        _Dialog.CheckPermissions(!QrMode, true, true);
                        MvxNotifyTask.Create(GoToSummary);
                    }
                    else
                    {
                        Logger.I("f_b", "i_a");
                        MvxNotifyTask.Create(GoToFind);
                    }
                }
                else
                {
                    Logger.I("f_bb", "i_a");

                    MvxNotifyTask.Create(GoToLogin);
                }
            }
            catch (Exception ex)
            {
                // Any failure during setup is logged and swallowed, so the view still appears but
                // may not have navigated anywhere.
                Logger.E("v_k", ex, "i_a"); 
            }
        }

        public override void ViewAppeared()
        {
            try
            {
                Logger.D("v_f", "d_e");
                base.ViewAppeared();
                
                // Init runs only for a logged-in session; a later login reaches it through
                // UserLogonChangedBase instead.
                if (_SessionService.IsLogged)
                {
                    Init();
                }
               
            }
            catch (Exception ex)
            {
                Logger.E("v_f", ex, "d_e");
            }
        }
       
        public override void ViewDisappearing()
        {
            try
            {
                // Cancels before calling the base. Every exception here is swallowed, including
                // one from base.ViewDisappearing.
                cts?.Cancel();
                
                base.ViewDisappearing();
            }
            catch { }
         
        }
       

        /// <summary>
        /// Pushes the master page and then the presentation page.
        /// </summary>
        public static async Task GoToPresentation()
        {
            try
            {
                _ = await navigationService.Navigate<MainMasterViewModel>();
                _ = await navigationService.Navigate<PresentationViewModel>();
            }
            catch (Exception ex)
            { Logger.E(nameof(GoToPresentation), ex, nameof(RootViewModel)); }
        }
        /// <summary>
        /// The left menu is added only on Windows, after the master page and before the login page.
        /// </summary>
        public static async Task GoToLogin()
        {
            try
            {
                _ = await navigationService.Navigate<MainMasterViewModel>();
                if (utilInfo.RuntimePlatform == Interfaces.e_RuntimePlatform.Windows)
                {
                    _ = await navigationService.Navigate<LeftMenuViewModel>();
                }
                _ = await navigationService.Navigate<UserLoginViewModel>();
            }
            catch (Exception ex)
            { Logger.E(nameof(GoToLogin), ex, nameof(RootViewModel)); }
        }
        /// <summary>
        /// On Windows the left menu is pushed before the master page, which is the reverse of
        /// GoToLogin. The rest is handed to SessionService.Main. The cast to the concrete
        /// SessionService throws if the session is another implementation; that failure is logged
        /// like any other.
        /// </summary>
        public static async Task GoToHome(Device analyzer)
        {
            try
            {
                if (utilInfo.RuntimePlatform == Interfaces.e_RuntimePlatform.Windows)
                    _ = await navigationService.Navigate<LeftMenuViewModel>();
                _ = await navigationService.Navigate<MainMasterViewModel>();
                _ = await ((SessionService)_SessionService).Main(navigationService, analyzer);
            }
            catch (Exception ex)
            { Logger.E("v_d", ex, "gm_e"); }
        }
        /// <summary>
        /// Unlike the other helpers this is an instance method, because it reads the instance
        /// _UtilInfo.
        /// </summary>
        async Task GoToFind()
        {
            try
            {
                if (_UtilInfo.RuntimePlatform == Interfaces.e_RuntimePlatform.Windows)
                    _ = await navigationService.Navigate<LeftMenuViewModel>();
                _ = await navigationService.Navigate<MainMasterViewModel>();
                _ = await navigationService.Navigate<FindViewModel>();
            }
            catch (Exception ex)
            { Logger.E(nameof(GoToFind), ex, nameof(RootViewModel)); }
        }

        public static async Task GoToSummary()
        {
            try
            {
                _ = await navigationService.Navigate<MainMasterViewModel>();
                _ = await navigationService.Navigate<SummaryMenuViewModel>();
            }
            catch (Exception ex)
            { Logger.E(nameof(GoToSummary), ex, nameof(RootViewModel)); }
        }

        /// <summary>
        /// UserName and UserProfileEnabled are computed from prefs, so they are re-raised here for
        /// bindings to pick up a new login email.
        /// </summary>
        protected override void UserLogonChangedBase(MessageUserLogonChanged m)
        {
            try
            {
                base.UserLogonChangedBase(m);

                RaisePropertyChanged(() => UserName);
                RaisePropertyChanged(() => UserProfileEnabled);

                if (_SessionService.IsLogged)
                {
                    Init();
                }
                else
                {
                    // Logging out sends the user back to the login stack.
                    Logger.W("o_c", "c_x");
                    MvxNotifyTask.Create(GoToLogin);
                }
            }
            catch (Exception ex)
            {
                Logger.E("u_h", ex, "c_x");
            }
        }

        /// <summary>
        /// Reads the stored login email with an empty default, and yields null when _Prefs is null.
        /// UserProfileEnabled is false in both cases.
        /// </summary>
        public string UserName => _Prefs?.Get<Prefs.API_LOGIN_EMAIL>("", true);

        public bool UserProfileEnabled => !string.IsNullOrWhiteSpace(UserName);

        public bool UpdateAvailable
        {
            get => updateAvailable;
            set => SetProperty(ref updateAvailable, value);
        }

        public string UpdateAvailablePath
        {
            get => updateAvailablePath;
            set => SetProperty(ref updateAvailablePath, value);
        }

        /// <summary>
        /// Hidden when UIHideDevice1823s returns true for the platform's Windows7TLSBug flag.
        /// </summary>
        public bool LoginVisible => Functions.Constants.UIHideDevice1823s(_UtilInfo.Windows7TLSBug) ? false : true;

        /// <summary>
        /// Each access builds a new MvxCommand.
        /// </summary>
        public ICommand MasterMenuCommand => new MvxCommand(HideMasterMenu);

        public ICommand PairCommand => new MvxCommand(InitD);

        public ICommand UserProfileCommand => new MvxCommand(OpenUserProfile);

        void Init()
        {
        }

        /// <summary>
        /// This is async void, so the try/catch is the only thing handling failures.
        /// Session-service errors show a non-blocking alert, and backup failures show a toast. A
        /// missing Bluetooth characteristic awaits a dialog on the main thread. Other stages are
        /// ignored.
        /// </summary>
        async void EventErrors(MessageErrors m)
        {
            try
            {
                switch (m.ErrorStage)
                {
                    case MessageErrors.e_ErrorStage.SessionService:
                        PromptDisplayNonBlocking(m.GetAlertMessage(180));
                        break;
                    case MessageErrors.e_ErrorStage.BackupFailed:
                        PromptToast(m.ErrorTranslated);
                        break;
                    case MessageErrors.e_ErrorStage.BluetoothMissingCharacteristic:
                        await PromptDisplayOnMainThread(m.GetAlertMessage(180));
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.E("a_be", ex, "d_d");
            }
        }

        void EventDevicePairedChanged(MessageDevicePairedChanged m)
        {
            try
            {
                // Only tells bindings to re-read PairButtonText; pairing state itself is not
                // touched here.
                RaisePropertyChanged(() => PairButtonText);
            }
            catch (Exception ex)
            {
                Logger.E("o_bc", ex, "d_ab");
            }
        }

        void HideMasterMenu()
        {
            try
            {
                _Dialog.HideMasterMenu(NavigationService, null);
            }
            catch (Exception ex)
            {
                Logger.E(nameof(HideMasterMenu), ex, nameof(MasterMenuCommand));
            }
        }

        /// <summary>
        /// Opens the summary menu on non-Windows and the find page on Windows. This mirrors the
        /// logged-in but unpaired branch of ViewAppearing, but opens the page from the master menu.
        /// </summary>
        async void InitD()
        {
            try
            {
                if (_UtilInfo.RuntimePlatform != Interfaces.e_RuntimePlatform.Windows)
                    await _Dialog.NavigateFromMaster<SummaryMenuViewModel>(NavigationService);
                else
                    await _Dialog.NavigateFromMaster<FindViewModel>(NavigationService);
            }
            catch (Exception ex)
            {
                Logger.E(nameof(RootViewModel), ex, nameof(PairCommand));
            }
        }

        async void OpenUserProfile()
        {
            try
            {
                // EditingAccount is true when a session is logged in, which lets the register page
                // tell editing an account apart from creating one.
                await _Dialog.NavigateFromMaster<UserRegisterViewModel, RegisterParameter>(new RegisterParameter() { EditingAccount = _SessionService.IsLogged }, NavigationService);
            }
            catch (Exception ex)
            {
                Logger.E(nameof(OpenUserProfile), ex, nameof(UserProfileCommand));
            }
        }
    }
}
