/*
 * Builds and maintains the app's side menu ("master" menu) and exposes the paired analyzer's
 * details, app version text and backup availability for binding. The constructor fills MenuItems
 * in Order sequence and keeps references to the items that later come and go. Session-stage and
 * device-pairing messages both funnel into ManageAnalyzerChange, which adds or removes the
 * analyzer-update and tutorial items on the UI thread and then refreshes every bound property.
 * Picking an item in MenuSelected runs that item's command and clears the selection again. Each
 * command either navigates through _Dialog or opens a dealer- or locale-specific web page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using AASW08_Lib.Core;
using AASW08_Lib.Core.Data.Analyzer;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Services;
using EVVARIO.ViewModels.WPF;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using Microsoft.Extensions.Logging;
using System.Runtime.CompilerServices;
using MvvmCross.Navigation;
using SQLite;

namespace EVVARIO.ViewModels
{
    public class MainMasterViewModel : BaseContentViewModel
    {
        #region MasterMenu Items

        private readonly IBugReporterService _bugService;
        /// <summary>
        /// Kept as fields so ManageAnalyzerChange can find, remove and reinsert these exact
        /// instances. _miAnalyzerUpdate is created but only enters the list later.
        /// </summary>
        private MainMasterPageMenuItem _miSettings, _miMDSoftwareUpdate, _miAnalyzerUpdate, _miFindUs, _miTutorial;
        ObservableCollection<MainMasterPageMenuItem> _MenuItems = new ObservableCollection<MainMasterPageMenuItem>();

        public MainMasterViewModel(ILoggerFactory logP, IUtilInfo util, IMvxNavigationService navigation, IMvxMessenger messenger, IPrefService prefs, IUIDialog dialog, IBugReporterService bugService, IVComService vcomService) : base(logP, navigation, util, messenger, prefs, dialog, vcomService)
        {
            
            _bugService = bugService;

            // The login/register item (Order 0) is left out entirely when the Windows 7 TLS flag
            // is set, so ManageUserChange finds no Order 0 item at the top and does nothing.
            if (!util.Windows7TLSBug)
                MenuItems.Add(new MainMasterPageMenuItem(0, (LoggedIn ? LanguageManager.Instance[3149] : LanguageManager.Instance[3162]), LoginRegisterCommand, null));

            _miSettings = new MainMasterPageMenuItem(1, LanguageManager.Instance[17], SettingsCommand, null);
            MenuItems.Add(_miSettings);
            // The software update item exists only on Windows, so the list positions of later
            // items differ between platforms.
            if (_UtilInfo.RuntimePlatform == e_RuntimePlatform.Windows)
            {
                _miMDSoftwareUpdate = new MainMasterPageMenuItem(2, LanguageManager.Instance[3500], SwUpdateCommand, null);
                MenuItems.Add(_miMDSoftwareUpdate);
            }
            // Order 3 sits between software update and Find Us, but the item is not added here;
            // ManageAnalyzerChange inserts it only for a non-whitelisted analyzer during the
            // connecting stages.
            _miAnalyzerUpdate = new MainMasterPageMenuItem(3, LanguageManager.Instance[3314], ArchiveAnalyzerCommand, null);
            _miFindUs = new MainMasterPageMenuItem(4, LanguageManager.Instance[3239], FindUsCommand, null);
            MenuItems.Add(_miFindUs);
            _miTutorial = new MainMasterPageMenuItem(5, Constants.TUTORIAL_TEXT(), TutorialCommand, null);
            MenuItems.Add(_miTutorial);
            _MenuSelected = null;
        }


        public override void ViewAppearing()
        {
            try
            {
                base.ViewAppearing();
                NavigationService.ClearHistory();
            }
            catch (Exception e)
            {
                E(e.Message, e);
            }
            finally
            {
                NavBarText = null;
                NavBarIcon = null;
            }

            // The subscription is made after the try/finally, so it still happens when the base
            // call or ClearHistory throws.
            SubscribeOnMainThread<MessageDevicePairedChanged>(AnalyzerChanged, ToString());
        }
        public ObservableCollection<MainMasterPageMenuItem> MenuItems { get => _MenuItems; set => _MenuItems = value; }

        MainMasterPageMenuItem _MenuSelected;
        /// <summary>
        /// Works as a one-shot trigger rather than a lasting selection. A new item runs its
        /// command, and the finally block resets the backing field to null and raises the change
        /// notification, so the view shows no selection. Tapping the same item again therefore
        /// registers as a change. The null write from the view then matches the field and makes
        /// SetProperty return false, which ends the cycle.
        /// </summary>
        public MainMasterPageMenuItem MenuSelected
        {
            get => _MenuSelected;
            set
            {
                try
                {
                    if (SetProperty(ref _MenuSelected, value))
                    {
                        if (_MenuSelected != null)
                        {
                            try
                            {
                                if (MenuSelected.Command != null)
                                {
                                    V("MenuSelected.Command: " + MenuSelected.Command);
                                    MenuSelected.Command.Execute(null);
                                }
                            }
                            catch (Exception e)
                            {
                                E("MenuSelected.Command: " + MenuSelected?.ToString(), e);
                            }
                            finally
                            {
                                _MenuSelected = null;
                                RaisePropertyChanged(() => MenuSelected);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    E("Master View Model error", e);
                }
            }
        }

        public bool LoggedIn => _SessionService.IsLogged;

        /// <summary>
        /// The front communications (the analyzer reached over the network): see FrontDoorAvailable.
        /// </summary>
        bool FrontDoorEnabled => FrontDoorAvailable();

        public bool AnalyzerConnected => _SessionService?.PairedDevice != null;

        public string AnalyzerName => _SessionService?.PairedDevice?.Model;

        // Get the analyzer serial number
        public string AnalyzerSerial => LanguageManager.Instance[123] + ": " + _SessionService?.PairedDevice?.Serial;

        // Get the analyzer firmware
        public string AnalyzerFirmware => LanguageManager.Instance[2919] + ": " + _SessionService?.PairedDevice?.Firmware;

        // Get the analyzer icon
        public string AnalyzerIcon => _SessionService?.PairedDevice == null ? Constants.Kx : _SessionService?.PairedDevice.Icon;

        public string AppVersion =>
            $"v.({_UtilInfo.GetVersionNumber()}/{_UtilInfo.GetBuildNumber()}) {LanguageManager.Instance[803]}(PN:{Constants.PROTOCOL_NUMBER}/SVN:{Constants.SVN_NUMBER})";
        
        public string AppVersionFull =>
            $"{Constants.PRODUCT_CODE(_UtilInfo.RuntimePlatform)}{LanguageManager.Instance[3007]} v.{_UtilInfo.GetVersionNumber()} {LanguageManager.Instance[803]}{Constants.PROTOCOL_NUMBER}/SVN:{Constants.SVN_NUMBER}";

        public string AnalyzerLastBackup => LanguageManager.Instance[2840] + ": " + _SessionService?.LastBackup?.Date.ToShortDateString();

        /// <summary>
        /// True only when the backup preference is on and the session's analyzer connection uses
        /// the gRPC layer. Any null along the chain makes the comparison false.
        /// </summary>
        public bool BackupEnabled
        {
            get
            {
                if (PrefProvider.Instance.BackupEnabled)
                {
                    return _SessionService?.AnaSrv?.LibComm?.Layer == e_VComLayer.Grpc;
                }
                return false;
            }
        }

        // Get the Engine HardwareType (2010 or 2020)
        public string H2Kind
        {
            // The flags are tested in order and the first true one wins. For example, with H20010
            // and H20021 both set the result is "2010". It is empty when none is set.
            get
            {
                if (H20010)
                    return @"2010";
                if (H20020)
                    return @"2020T";
                if (H20021)
                    return @"2020";
                
                return "";
            }
        }
        

        #endregion

        #region COMMANDS
        /// <summary>
        /// Each read of a command property creates a new MvxCommand, so menu items hold the
        /// instance created when the constructor read the property.
        /// </summary>
        public ICommand PairCommand => new MvxCommand(PairCommandExecute);

        public ICommand LoginRegisterCommand => new MvxCommand(LoginRegisterCommandExecute);

        public ICommand SettingsCommand => new MvxCommand(SettingsCommandExecute);

        public ICommand SwUpdateCommand => new MvxCommand(SwUpdateCommandExecute);

        public ICommand FindUsCommand => new MvxCommand(FindUsCommandExecute);

        public ICommand TutorialCommand => new MvxCommand(TutorialCommandExecute);

        public ICommand BugReportCommand => new MvxCommand(ReportBugCommandExecute);

        public ICommand ArchiveAnalyzerCommand => new MvxCommand(ArchiveAnalyzerCommandExecute);

        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// Manage session status changes
        /// </summary>
        protected override void SessionChangedBase(MessageSessionStageChanged m)
        {
            // The base handler runs before the menu update, so base state changes are already in
            // place when ManageAnalyzerChange reads session data.
            base.SessionChangedBase(m); 
            
            // Passing the message gives ManageAnalyzerChange the session stage; only this path can
            // add the analyzer-update item.
            ManageAnalyzerChange($@"SessionChanged to {m.Stage},", m);
        }

        /// <summary>
        /// Handles all changes to the analyzer pairing,connect,disconnect etc.
        /// </summary>
        void AnalyzerChanged(MessageDevicePairedChanged fc) => ManageAnalyzerChange(@"AnalyzerChanged");

        /// <summary>
        /// stg is null when called from AnalyzerChanged, which means this call can remove menu
        /// items or re-add the tutorial but can never add the analyzer-update item.
        /// </summary>
        void ManageAnalyzerChange(string msg, MessageSessionStageChanged stg = null)
        {
            try
            {
                V(msg + @", Name:" + AnalyzerName + @" Serial:" + AnalyzerSerial);
                // Menu edits run through UISafe because MenuItems is a bound ObservableCollection.
                UISafe(() =>
                {
                   #region Manage the Mainmaster menu
                   // All menu changes are skipped unless FrontDoorAvailable is true: logged in,
                   // paired, gRPC layer and a J1 analyzer.
                   if (!FrontDoorEnabled)
                        W(@"Ignored because front communication is disabled. Master Menu was not updated.");
                    else
                    {
                        var state = _UtilInfo.RuntimePlatform;
                        //Manage the Update Analyzer button
                        if (state == e_RuntimePlatform.Windows)
                        {
                            // A false result from the whitelist check makes the analyzer-update
                            // item a candidate for insertion, while a true result removes it.
                            if (LibConstants.K1WhiteList(Dealer,Family==e_AnalyzerType.K1)==false)
                            { 
                                // Casting to int compares stage values numerically, so any stage
                                // declared between Connecting and Pinging, both included,
                                // qualifies.
                                if(stg != null && (int)stg.Stage>=(int)e_SessionStage.Connecting && (int)stg.Stage <=(int)e_SessionStage.Pinging)
                                   if (!MenuItems.Contains(_miAnalyzerUpdate))
                                      MenuItems.Insert(2, _miAnalyzerUpdate);
                            }
                            else
                                if (_miAnalyzerUpdate != null)
                                MenuItems.Remove(_miAnalyzerUpdate);
                        }
                        // The tutorial is hidden for the WECA and XTOOL dealers remembered in
                        // preferences. Remove on an item that is already absent simply returns
                        // false.
                        if (PrefProvider.Instance.DealerLastRemember == DEALER_ENUM.WECA ||
                            PrefProvider.Instance.DealerLastRemember == DEALER_ENUM.XTOOL)
                            MenuItems.Remove(_miTutorial);
                        else
                        {
                            if (!MenuItems.Contains(_miTutorial))
                            {
                                // The tutorial goes back right after Find Us. If Find Us were
                                // missing, IndexOf would return -1 and the insert would go to
                                // position 0.
                                int i = MenuItems.IndexOf(_miFindUs);
                                MenuItems.Insert(i + 1, _miTutorial);
                            }
                        }

                    }
                    #endregion
               
                }, true);
                // Computed properties such as AnalyzerName, AnalyzerIcon and BackupEnabled have no
                // backing fields, so a full refresh is the only way bound views pick up the new
                // session state.
                RaiseAllPropertiesChanged();
                V(msg + @" complete. Name:" + AnalyzerName + @" Serial:" + AnalyzerSerial);
            }
            catch (Exception e)
            {
                E($@"{msg} exception", e);
            }
        }


        /// <summary>
        /// Manage user logon changes
        /// </summary>
        protected override void UserLogonChangedBase(MessageUserLogonChanged m)
        {
            try
            {
                base.UserLogonChangedBase(m);
                V($@"Master View UserLogin Changed. Name:{AnalyzerName} Serial:{AnalyzerSerial}");
                // The title swap runs through UISafe because it edits the bound collection.
                UISafe(ManageUserChange);
            }
            catch (Exception e)
            {
                E($@"UserLogonChangedBase exception", e);
            }
        }

        /// <summary>
        /// Inserts m before the first item with a larger Order. If no item has a larger Order, the
        /// loop ends without inserting anything.
        /// </summary>
        void ManageMasterMenuItemInsert(MainMasterPageMenuItem m)
        {
            for (int i = 0; i < MenuItems.Count; i++)
            {
                if (MenuItems[i].Order > m.Order)
                {
                    MenuItems.Insert(i, m);
                    return;
                }
            }
        }
        bool FrontDoorAvailable()
        {
            var logged = _SessionService.IsLogged;
            var paired = _SessionService.IsPaired;
            // The transport is read from the VCom service here, whereas BackupEnabled reads it
            // from the session's analyzer connection.
            var wifi = this._VComService?.VCom?.Layer == e_VComLayer.Grpc;
            
            if (logged && paired && wifi)
                return (Family == e_AnalyzerType.J1);
            
            return false;
        }

        /// <summary>
        /// CallerMemberName replaces the default with the calling member's name, so each log line
        /// is prefixed by the method that logged it. This helper logs at info level.
        /// </summary>
        private void V( string msg, [CallerMemberName] string caller = "MASTER_I") => Logger.I(caller + " " + msg);
        private void W(string msg, [CallerMemberName] string caller = "MASTER_W") => Logger.W(caller + ": " + msg);
        private void E(string msg,System.Exception e=null,[CallerMemberName] string caller="MASTER_E") => Logger.E(caller +": " + msg, e);

        private void PairCommandExecute()
        {
            try
            {
                // Every platform except Windows goes to the summary menu, while Windows goes to
                // the find view.
                if (_UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows)
                    _Dialog.NavigateFromMaster<SummaryMenuViewModel>(NavigationService);
                else
                    _Dialog.NavigateFromMaster<FindViewModel>(NavigationService);

                
            }
            catch (Exception e)
            {
                E("exception", e);
            }
        }

        void LoginRegisterCommandExecute()
        {
            try
            {
                if (LoggedIn)
                {
                    V("Navigating to UserRegisterViewModel");
                    // A logged-in user goes straight to the registration view in account-editing
                    // mode.
                    _Dialog.NavigateFromMaster<UserRegisterViewModel,RegisterParameter>(new RegisterParameter() { EditingAccount=true},NavigationService);
                }
                else
                {
                    bool loginOrRegister = _Dialog.LoginOrRegister();
                    V("_Dialog.LoginOrRegister(): " + loginOrRegister.ToString());
                    // On Windows, navigation to the login view happens only when LoginOrRegister
                    // returns false. On every other platform it always happens, whatever the
                    // dialog returned.
                    if(_UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows || !loginOrRegister)
                        _Dialog.NavigateFromMaster<UserLoginViewModel>(NavigationService);
                }
            }
            catch (Exception e)
            {
                E("Exception", e);
            }
        }

        void SettingsCommandExecute()
        {
            try
            {
                V(nameof(SettingsCommandExecute));
                AppCenterUtils.TrackEvent("Android_Settings");
                _Dialog.NavigateFromMaster<SettingsViewModel>(NavigationService);
            }
            catch (Exception e) { E(nameof(SettingsCommandExecute), e); }

        }

        void SwUpdateCommandExecute()
        {
            try
            {
                // The check only picks which analytics event name is recorded. Navigation to the
                // software update view happens either way.
                bool frontDoorEnabled = FrontDoorAvailable();
                
                V("Front communications enabled: "+frontDoorEnabled.ToString());
                
                if(frontDoorEnabled)
                    AppCenterUtils.TrackEvent("Windows_Software_Update_Via_WiFi");
                else
                    AppCenterUtils.TrackEvent(nameof(SwUpdateCommandExecute));

                _Dialog.NavigateFromMaster<J1SoftwareUpdateViewModel>(NavigationService);
            } catch (Exception e) { E("Exception", e); }
        }

        void FindUsCommandExecute()
        {
            try
            {
                // The page depends on DealerOrLocale, and the master menu is hidden before the
                // browser opens.
                var url = Constants.URL_ASSISTANCE(DealerOrLocale);
                V("URL_ASSISTANCE = " + url);
                _Dialog.HideMasterMenu(NavigationService);
                _Dialog.OpenBrowserAsync(url);
            }
            catch (Exception e)
            {
                E("Browser exception", e);
            }
        }

        void TutorialCommandExecute()
        {
            try
            {
                var url = Constants.URL_TUTORIAL(DealerOrLocale);
                V("URL_TUTORIAL = " + url);
                _Dialog.HideMasterMenu(NavigationService);
                _Dialog.OpenBrowserAsync(url);
            }
            catch (Exception e)
            {
                E(nameof(TutorialCommandExecute), e);
            }
        }

        void ReportBugCommandExecute()
        {
            try
            {
                AppCenterUtils.TrackEvent("Bug_Report");
                // Sends a bug report with an empty string argument.
                _bugService.ReportBug("");
            }
            catch (Exception e)
            {
                E("Exception", e);
            }
        }


        void ArchiveAnalyzerCommandExecute()
        {
            try
            {
                V(nameof(ArchiveAnalyzerCommandExecute));
                AppCenterUtils.TrackEvent("ArchiveAnalyzer");
                _Dialog.NavigateFromMaster<AnalysesImportViewModel>(NavigationService);
            }
            catch (Exception e) { Logger.E("",e); }
        }

        private void ManageUserChange()
        {
            // Does nothing unless the first item is the Order 0 login item, which covers both an
            // empty list and the case where the constructor left that item out.
            if (MenuItems.Count == 0 || MenuItems[0].Order != 0)
                return;
            var x = MenuItems[0];
            // Removing and reinserting raises the collection's own change events, so a bound list
            // is notified that the item changed along with its new title.
            MenuItems.RemoveAt(0);
            if (LoggedIn)
            {
                x.Title = LanguageManager.Instance[3149];
            }
            else
            {
                x.Title = LanguageManager.Instance[3162];
            }
            MenuItems.Insert(0, x);
        }
        #endregion
    }
}
