/*
 * Drives the main home screen of a paired analyzer session: it starts an automatic session
 * bootstrap when the page appears idle, keeps a lazily built analysis settings panel in step with
 * the page's own appear/disappear lifecycle, and exposes commands for scanning, archive, help
 * links and starting an analysis. Messenger subscriptions and session stage changes feed back into
 * bindable flags such as IsBootstrapped and IsBusyOrInvalidSettings by raising their change
 * notifications. Busy is set when the settings page is opened and cleared by a prefs Ready/Error
 * message or by a return to Pinging from a non-idle stage. The bootstrap flag is shared between
 * the background bootstrap and ViewDisappeared, which can cancel its retry.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using EVVARIO.Extensions;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using MvvmCross.ViewModels;
using Microsoft.Extensions.Logging;
using MITEVEX.VCom;
using Utility = MITEVEX.Utility.Core.Utility;

namespace EVVARIO.ViewModels
{
    public class MainDetailViewModel : BaseContentViewModel<Device>
    {
        /// <summary>
        /// Settings panel view model; created only through SettingsVM, so code reading this field
        /// directly sees null until SettingsVM has been accessed (ViewAppearing does so).
        /// </summary>
        private AnalysisSettingsViewModel _settingsVM;
        /// <summary>
        /// Analyzer handed in by Prepare and passed to every bootstrap call.
        /// </summary>
        private Device _analyzer;
        /// <summary>
        /// True while PuppeteerAsync is running; ViewDisappeared clears it, which also suppresses
        /// the delayed second bootstrap.
        /// </summary>
        private bool _isBootstrapping;
        /// <summary>
        /// Background task running PuppeteerAsync, replaced on each new auto-bootstrap.
        /// </summary>
        private Task _puppeteer;
        private bool _isProgressUnspecified;

        #region Construction **************************************************

        public MainDetailViewModel(ILoggerFactory logP, IMvxNavigationService navigation, IUtilInfo util, IMvxMessenger messenger, IPrefService prefs, IUIDialog dialog, IVComService vcomService)
            : base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
        {
            HeaderText = LanguageManager.Instance[3102];

            FooterVisibled = false;
            
            Log("Construction complete.", "MAIN_CTOR");

            // Only the first instance built registers itself as the session's main singleton;
            // later instances leave the existing registration in place.
            if (((SessionService)_SessionService).SingletonMain == null)
            {
                Log("Singleton instance set ...", "MAIN_CTOR");
                ((SessionService)_SessionService).SingletonMain = this;
            }
        }

        /// <summary>
        /// Stores the analyzer the bootstrap will target; it must run before ViewAppearing starts
        /// the bootstrap.
        /// </summary>
        public override void Prepare(Device analyzer)
        {
            _analyzer = analyzer;
        }

        #endregion ************************************************************

        #region Override Methods **********************************************

        public override void ViewAppearing()
        {
            try
            {
                #region Application start VDC brings-up ...

                _Dialog.TopPageHasNoHistorySet(true);

                base.ViewAppearing();

                // Auto-bootstrap needs a logged-in user and a paired device in preferences; the
                // paired value itself is discarded.
                if (_SessionService.IsLogged && _SessionService.IsPairedPrefs(out var _))
                {
                    // Bootstrap is only started from the Idle stage, so reappearing on an already
                    // connected session does not reconnect.
                    if (_SessionService.Stage == e_SessionStage.Idle)
                    {
                        #region Auto Bootstrap ... 

                        try
                        {
                            if (!_isBootstrapping)
                            {
                                // The bootstrap runs on a separately started task so ViewAppearing
                                // returns without waiting for it.
                                _puppeteer = new Task(PuppeteerAsync);
                                _puppeteer.ConfigureAwait(false);
                                _puppeteer.Start();
                            }
                            else
                            {
                                // When a bootstrap is flagged as running, the previous task
                                // reference is dropped instead of starting a second one.
                                _puppeteer?.Dispose();
                                _puppeteer = null;
                                Log($"Another concurrent bootstrap is already running!, skipping..", "MAIN_VA_I");
                            }
                        }
                        catch (Exception e)
                        {
                            LogW($"Auto Bootstraping Error! Puppeteer.Status = {_puppeteer?.Status} ", e, "MAIN_VA_I");
                        }

                        #endregion
                    }
                }

                // Each subscription is tagged with this instance's ToString so the handlers are
                // tied to this view model.
                SubscribeOnMainThread<MessagePrefsChanged>(SettingPrefsChanged, $"{ToString()}");

                SubscribeOnMainThread<MessageSettingsChanged>(SettingsChanged, $"{ToString()}");

                SubscribeOnMainThread<MessageSettingsSaving>(SettingsSaving, $"{ToString()}");

                SubscribeOnMainThread<MessageProgressMemory>(ProgressMemory, $"{ToString()}");

                #endregion

                // Error and recovery messages are subscribed with nested set to false, unlike the
                // settings and progress messages above.
                SubscribeOnMainThread<MessageErrors>(AsyncVoid_OnErrors, $"{ToString()}", nested: false);

                SubscribeOnMainThread<MessageAnalysisRecover>(AsyncVoid_OnAnalysisRecover, $"{ToString()}", nested: false);

                #region Settings VDC ...

                if (SettingsVM != null) // the settings panel's view model (made on first use) goes through its lifecycle with the page
                {
                    // The panel's ViewAppearing runs only when its Appearing flag is false;
                    // ViewDisappearing resets that flag so the next appearance runs it again.
                    if (!_settingsVM.Appearing)
                    {
                        _settingsVM.ViewAppearing();
                    }
                }

                #endregion

                // Refreshes the busy/invalid flag, which on Windows depends on the settings panel
                // that may have just been created.
                RaisePropertyChanged(() => IsBusyOrInvalidSettings);
            }
            catch (Exception e)
            {
                LogW(LangConsts.EXC_VDC_VIEW_APP_ING, e, "MAIN_VA_I");
            }
        }

        public override void ViewAppeared()
        {
            try
            {
                base.ViewAppeared();

                if (_settingsVM != null)
                {
                    if (!_settingsVM.Appeared)
                    {
                        // The panel is only forced to appeared once the session has reached
                        // Pinging or a later stage; earlier, SessionChangedBase forces it on the
                        // transition to Pinging.
                        if (_SessionService?.Stage >= e_SessionStage.Pinging)
                        {
                            _settingsVM.ViewAppearedForce(nameof(MainDetailViewModel));
                        }
                    }
                }

                Log($"Appeared! ..", "MAIN_VA_E");
            }
            catch (Exception e)
            {
                LogW(LangConsts.EXC_VDC_VIEW_APPED, e, "MAIN_VA_E");
            }
        }

        /// <summary>
        /// Runs as async void, so the confirmation prompt is awaited without the page lifecycle
        /// waiting for it.
        /// </summary>
        public override async void ViewDisappearing()
        {
            try
            {
                #region Others

                base.ViewDisappearing();

                // The conditions short-circuit left to right, so the discard prompt is only shown
                // when there are unsaved settings, a panel exists, the stage is Pinging or later
                // and the device is paired.
                if (IsChanged && _settingsVM != null && _SessionService?.Stage >= e_SessionStage.Pinging && (_SessionService?.IsPaired ?? false) && await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], LanguageManager.Instance[3243], LanguageManager.Instance[47], LanguageManager.Instance[3143])))
                {
                    _settingsVM.ViewDisappearing(); //Auto cancel "if and only if" dirty and user confirmed
                }

                #endregion

                #region Settings VDC reset ...

                if (_settingsVM != null)
                {
                    // Cleared whether or not the prompt ran, so the panel's ViewAppearing is
                    // repeated on the next appearance.
                    _settingsVM.Appearing = false;
                }

                #endregion
            }
            catch (Exception e)
            {
                LogW(LangConsts.EXC_VDC_VIEW_APP_ING_AUTO_CANCEL, e, "MAIN_VD_I");
            }
        }

        public override void ViewDisappeared()
        {
            try
            {
                base.ViewDisappeared();

                // Clearing the flag here lets a later appearance start a fresh bootstrap and makes
                // a PuppeteerAsync still waiting in its delay skip its second bootstrap.
                _isBootstrapping = false;

                // if main is lunching after quitting a concurrent chain, 
                // both detail and master *must be reset 100% correctly.
                _settingsVM?.ViewDisappeared();
            }
            catch (Exception e)
            {
                LogW("Disappeared Error! ..", e, "MAIN_VD_E");
            }
        }

        #endregion

        #region Properties ****************************************************

        /// <summary>
        /// Translated string indicating the analysis mode
        /// </summary>
        public string AnalysisMode
        {
            get
            {
                // H2 devices read the mode from the stored preference index instead of from the
                // connected analyzer.
                if (H2AnyKind)
                {
                    var modes = Constants.DataLoggerModesForH2();

                    // The loop only matches when the stored index equals i, so it effectively
                    // picks modes[index]; with index 1 it returns the translation for modes[1] if
                    // its enum is SNAPSHOT, FIND_MAX or PERIODIC.
                    for (int i = 0; i < modes.Count; i++)
                    {
                        if (_Prefs.Get<Prefs.APP_H2_DATALOGGER_MODE>(0) == i)
                        {
                            switch (modes[i].Enum)
                            {
                                case e_DataLoggerModesU.SNAPSHOT:
                                    return LanguageManager.Instance[3256].ToUpperInvariant();
                                case e_DataLoggerModesU.FIND_MAX:
                                    return LanguageManager.Instance[3255].ToUpperInvariant();
                                case e_DataLoggerModesU.PERIODIC:
                                    return modes[i].Trans.ToUpperInvariant();
                            }
                        }
                    }

                    // Reached when the stored index is outside the list or the selected entry's
                    // enum is none of the three handled values.
                    LogW("No proper DL mode is set!");
                    return "";
                }

                // Without an analysis service or a data logger mode the label is empty.
                if (!(_SessionService.AnaSrv?.DataLoggerMode is {} dataLoggerMode))
                {
                    return "";
                }

                switch (dataLoggerMode)
                {
                    case e_DataLoggerModesU.DATA_LOGGER_DATALOGGER:
                        return LanguageManager.Instance[1603];

                    case e_DataLoggerModesU.DATA_LOGGER_UNI10389:
                        return LanguageManager.Instance[1604];

                    case e_DataLoggerModesU.DATA_LOGGER_MANUAL:
                        // The manual mode shows the snapshot label when the PC data logger
                        // preference is on, otherwise a manual snapshot text built for the J1
                        // Americas constant.
                        if (_Prefs.Get<Prefs.APP_DATALOGGER_PC>(false))
                        {
                            return LanguageManager.Instance[3256].ToUpperInvariant();
                        }
                        return LangConsts.ManualSnapshot(Constants.J1Americas);

                    case e_DataLoggerModesU.DATA_LOGGER_ATESTATION:
                        return LanguageManager.Instance[3139];

                    case e_DataLoggerModesU.DATA_LOGGER_PERIODIC:
                        return LanguageManager.Instance[3255];

                    case e_DataLoggerModesU.DATA_LOGGER_SNAPSHOT:
                        return LanguageManager.Instance[3712];

                    case e_DataLoggerModesU.ADE_LINE_FINDER:
                        return "CUSTOM";

                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Bootstrapped means paired and in either the Pinging or the Snap stage; any other stage,
        /// or no session service, gives false.
        /// </summary>
        public bool IsBootstrapped => _SessionService?.IsPaired == true && (_SessionService.Stage == e_SessionStage.Pinging || _SessionService.Stage == e_SessionStage.Snap);

        /// <summary>
        /// Busy is set by AnalysisSettingsCommand and cleared by the prefs and session handlers, so
        /// this turns false while the settings page is being opened.
        /// </summary>
        public bool IsBootstrappedOrNotBusyMobile => IsBootstrapped && !Busy;

        public bool ProgressUnspecified
        {
            get => _isProgressUnspecified;
            set => _isProgressUnspecified = value;
        }

        /// <summary>
        /// Falls back to Constants.Kx when the paired device or its icon is missing or blank.
        /// </summary>
        public string DeviceIcon => !string.IsNullOrWhiteSpace(_SessionService?.PairedDevice?.Icon) ? _SessionService?.PairedDevice?.Icon : Constants.Kx;

        /// <summary>
        /// Lazily builds the panel on first access and keeps it in the field, so later reads return
        /// the same instance.
        /// </summary>
        public AnalysisSettingsViewModel SettingsVM => _settingsVM = _settingsVM ?? new AnalysisSettingsViewModel(LoggerFactory, _UtilInfo, NavigationService, _Messenger, _Prefs, _Dialog, _VComService);

        public bool IsBusyOrInvalidSettings
        {
            get
            {
                // While paired, a running bootstrap or the Connecting or Print stage counts as
                // busy.
                if ((_SessionService?.IsPaired ?? false) && (_isBootstrapping || _SessionService.Stage == e_SessionStage.Connecting || _SessionService.Stage == e_SessionStage.Print ))
                {
                    return true;
                }

                // On Windows the panel must also exist, be idle and have appeared; for example a
                // Windows page whose panel has not yet appeared reports true even when the session
                // is idle.
                if (_UtilInfo.RuntimePlatform == e_RuntimePlatform.Windows && (_settingsVM == null || _settingsVM.Busy || !_settingsVM.Appeared))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Unsaved changes are those of the settings panel; with no panel there are none.
        /// </summary>
        public override bool IsChanged => _settingsVM?.IsChanged ?? false;

        #endregion
        
        #region Commands **************************************************
        
        public string AnalysisStartTitle => LanguageManager.Instance[250];

        public string ScanToString => CustomizationUtility.GetQRScanTranslation(Nortadex);

        public string ArchiveToString => CustomizationUtility.GetArchiveTranslation(Nortadex, true);
        
        public string FindUsToString => CustomizationUtility.GetFindUsTranslation(Nortadex);

        public string TutorialToString => Constants.TUTORIAL_TEXT(PrefProvider.Instance.DealerLastRemember);
        
        public string TutorialToIcon => Constants.TUTORIAL_ICON(PrefProvider.Instance.DealerLastRemember);

        /// <summary>
        /// Each command property builds a new command instance every time it is read.
        /// </summary>
        public ICommand ScanQrCodeCommand => new MvxCommand(() =>
        {
            try
            {
                AppCenterUtils.TrackEvent("MainView->ScanQRCode", null);
                NavigateTo<QrScanViewModel>();
            }
            catch (Exception e)
            {
                LogW("Error! ..", e, "MainView->ScanQRCode");
            }
        });

        public ICommand ShowArchiveCommand => new MvxCommand(() =>
        {
            try
            {
                AppCenterUtils.TrackEvent("MainView->Archive", null);
                NavigateTo<AnalysisArchiveViewModel>();
            }
            catch (Exception e)
            {
                LogW("Error! ..", e, "MainView->Archive");
            }
        });

        public IMvxAsyncCommand StartAnalysisCommand => new MvxAsyncCommand(async () =>
        {
            try
            {
                // Analysis may only start while the stage extension reports Pinging; a missing
                // session service also stops here.
                if (_SessionService?.Stage.Pinging() != true)
                {
                    Log($"Cannot start analysis from here! Session state is: {_SessionService?.Stage}, while expected state is <{e_SessionStage.Pinging}>.");
                    return;
                }

                // Starts from the mode, interval unit and sample count currently on the analyzer.
                var proc = _SessionService.AnaSrv.DataLoggerMode; //Reference
                var unit = _SessionService.AnaSrv.DataLoggerIntervalUnit; //Reference
                var samples = _SessionService.AnaSrv.DataLoggerSamples; //Reference

                // Unsaved panel values take precedence, so the operability check judges what the
                // user has edited rather than what the device holds.
                if (IsChanged)
                {
                    proc = SettingsVM.AnalysisMode.Enum;
                    unit = SettingsVM.DataLoggerTimeUnit;
                    samples = SettingsVM.DataLoggerSamples;
                }

                // Decides from memory position, family, chosen mode, timing, platform and dealer
                // whether the user must be asked before continuing.
                var promptUser = Constants.DataLoggerModeOperable2(
                    _SessionService.AnaSrv.MemoryPositionKx,
                    _SessionService.AnaSrv.Family,
                    proc,
                    unit,
                    samples,
                    _UtilInfo.RuntimePlatform,
                    Dealer);

                var ret = false;
                
                if (promptUser)
                {
                    // The warning text differs for J1 builds.
                    var warn = J1 ? 3502 : 3213;

                    ret = await PromptDisplayOnMainThread(AlertMessage.YesCancelQuestion(LanguageManager.Instance[warn]));

                    // Declining the prompt ends the command with nothing saved or navigated.
                    if (!ret)
                    {
                        return;
                    }
                }

                // The | binds tighter than &&, so this reads Windows && (IsChanged | ret): on
                // Windows either unsaved edits or a confirmed prompt lead to saving instead of
                // starting.
                if (_UtilInfo.RuntimePlatform == e_RuntimePlatform.Windows && IsChanged | ret)
                {
                    Log("Some settings changed, auto saving settings ... asking:" + ret);

                    // A confirmed prompt resets the data logger mode to the first available entry
                    // before saving; the command then returns without starting the analysis.
                    if (ret)
                    {
                        //Force autoreset of DL-Mode
                        SettingsVM.AnalysisMode = SettingsVM.AnalysisModes[0];
                    }

                    SettingsVM.SaveSettings("Diag-App Analysis Settings Saved. Asking " + ret + ".");
                    return;
                }
                else if (_UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows && ret)
                {
                    Log("Auto navigating to settings ...");

                    NavigateTo<AnalysisSettingsViewModel>();
                    return;
                }
                else if (_UtilInfo.RuntimePlatform == e_RuntimePlatform.Windows && _SessionService.AnaSrv.FuelCurrent == null)
                {
                    Log("FuelCurrent missing, user has not choose any fuel, which is mandatory!.");

                    _Dialog.PromptDisplayNonBlocking(
                        new AlertMessage(
                            LanguageManager.Instance[2900], 
                            string.Format(LanguageManager.Instance[3515], LanguageManager.Instance[264]) + ".", LanguageManager.Instance[180]));

                    return;
                }

                AnalysisViewModelParameter param = new AnalysisViewModelParameter();

                // A parameter left in the session's LastState (camera, process, fuel input) is
                // reused; otherwise a default parameter is sent.
                if (_SessionService.LastState is AnalysisViewModelParameter p)
                {
                    Log("Will start Analysis with user input [camera, proc, fuel] parameters.");
                    param = p;
                }

                Log(string.Format("Navigating => {0} param for AnalysisViewModel ...", param));
                NavigateTo<AnalysisViewModel, AnalysisViewModelParameter>(param);
            }
            catch (Exception e)
            {
                LogW("Trying to start analysis LastState is null. Cannot continue navigation!.", e);
            }
        });

        public ICommand AnalysisSettingsCommand => new MvxCommand(() =>
        {
            try
            {
                // Busy stays set until a prefs Ready/Error message or a session return to Pinging
                // clears it.
                Busy = true;
                RaisePropertyChanged(() => IsBootstrappedOrNotBusyMobile);

                AppCenterUtils.TrackEvent("MainView->AnalysisSettings", null);
                NavigateTo<AnalysisSettingsViewModel>();
            }
            catch (Exception e)
            {
                LogW("Error! ..", e, "MainView->AnalysisSettings");
            }
        });

        public ICommand FindUsCommand => new MvxCommand(() =>
        {
            try
            {
                Logger.D("Url => " + Constants.URL_ASSISTANCE(DealerOrLocale), "MainOnFindUs");
                
                AppCenterUtils.TrackEvent("MainOnFindUs", null);
                // The returned browser task is not awaited here, unlike in TutorialCommand.
                _Dialog.OpenBrowserAsync(Constants.URL_ASSISTANCE(DealerOrLocale));
            }
            catch (Exception e)
            {
                LogW("Error! ..", e, "MainOnFindUs");
            }
        });

        /// <summary>
        /// The async lambda makes this an async void body; the try still covers the awaited browser
        /// call.
        /// </summary>
        public ICommand TutorialCommand => new MvxCommand(async () =>
        {
            try
            {
                Logger.D("Url => " + Constants.URL_TUTORIAL(DealerOrLocale), "MainOnTutorial");
                
                AppCenterUtils.TrackEvent("MainOnTutorial", null);
                await _Dialog.OpenBrowserAsync(Constants.URL_TUTORIAL(DealerOrLocale)).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                LogW("Error! ..", e, "MainOnTutorial");
            }
        });
        
        /// <summary>
        /// Null until the settings panel has been created, and reflects whatever command that panel
        /// exposes at the moment of reading.
        /// </summary>
        public ICommand ShowFuelsCommand => _settingsVM?.ShowFuelsCommand;
        
        #endregion

        #region Message Processing ********************************************

        private void SettingPrefsChanged(MessagePrefsChanged er)
        {
            try
            {
                // The handler body runs through Utility.SafeLocker with this instance as the lock
                // target.
                Utility.SafeLocker(this, 500, () => 
                {
                    if (er.Status == MessagePrefsChanged.e_PrefStatus.Error)
                    {
                        LogW($"{er.Caller} {er.Status}, {er.Sender}", null, "SettingsPrefsChanged");
                    }
                    else
                    {
                        Log($"{er.Caller} {er.Status}, {er.Sender}", "SettingsPrefsChanged");
                    }

                    switch (er.Status)
                    {
                        // Only Ready and Error clear Busy; any other status leaves it unchanged
                        // and just refreshes the bindings below.
                        case MessagePrefsChanged.e_PrefStatus.Ready:
                            Busy = false;
                            break;

                        case MessagePrefsChanged.e_PrefStatus.Error:

                            // The error alert is not awaited, so Busy is cleared without waiting
                            // for the user to dismiss it.
                            PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], LanguageManager.Instance[3214], LanguageManager.Instance[180]));

                            Busy = false;
                            break;
                    }

                    // Preferences can change pairing, mode and icon, so every dependent property
                    // is refreshed.
                    RaisePropertyChanged(() => IsBootstrapped);
                    RaisePropertyChanged(() => IsBootstrappedOrNotBusyMobile);
                    RaisePropertyChanged(() => IsBusyOrInvalidSettings);
                    RaisePropertyChanged(() => AnalysisMode);
                    RaisePropertyChanged(() => DeviceIcon);
                });

                Log($"Received {er.Caller} {er.Status}, isDirty = {IsChanged}, @sender = {er.Sender}");
            }
            catch (Exception e)
            {
                LogW("SettingsPrefsChanged", e);
            }
        }

        private void SettingsChanged(MessageSettingsChanged er)
        {
            try
            {
                Log($"{er.Caller} {er.Sender}", "SettingSettingsChanged");

                // A settings edit changes the dirty state, and on Windows the busy/invalid flag
                // also depends on the panel.
                RaisePropertyChanged(() => IsChanged);
                RaisePropertyChanged(() => IsBusyOrInvalidSettings);
            }
            catch (Exception e)
            {
                LogW("SettingsChanged", e, "SettingSettingsChanged");
            }
        }

        private void SettingsSaving(MessageSettingsSaving er)
        {
            try
            {
                Log($"{er.Info} {er.Sender}", "SettingsSettingsSaving");

                RaisePropertyChanged(() => IsBootstrapped);
                RaisePropertyChanged(() => IsBootstrappedOrNotBusyMobile);
                RaisePropertyChanged(() => IsBusyOrInvalidSettings);
            }
            catch (Exception e)
            {
                LogW("SettingsSaving", e, "SettingsSettingsSaving");
            }
        }

        private void ProgressMemory(MessageProgressMemory message)
        {
            try
            {
                var progress = message.Progress;
                Progress = progress;
                // Query and client queue synchronisation report no percentage, so the progress is
                // marked as indeterminate for those two types.
                ProgressUnspecified = message.Type == e_ProgressType.Query || message.Type == e_ProgressType.Analyzer_Synch_Clients_Queue; // no percentage

                RaisePropertyChanged(() => ProgressUnspecified);
            }
            catch (Exception e)
            {
                LogW("ProgressMemory", e);
            }
        }

        protected override void SessionChangedBase(MessageSessionStageChanged m)
        {
            try
            {
                Log($"Received {m.Stage} (Disp@{_settingsVM?.OBJECTID})", "MainOnChange");

                // The base handler runs first, and the dependent properties are refreshed from the
                // updated stage.
                base.SessionChangedBase(m);

                RaisePropertyChanged(() => IsBootstrapped);
                RaisePropertyChanged(() => IsBusyOrInvalidSettings);
                RaisePropertyChanged(() => DeviceIcon);

                // Reaching Pinging makes the settings panel usable, so it is forced to appeared if
                // it has not yet appeared.
                if (m.Stage == e_SessionStage.Pinging)
                {
                    if (_settingsVM != null && !_settingsVM.Appeared)
                    {
                        _settingsVM.ViewAppearedForce(nameof(MainDetailViewModel));
                    }

                    // Busy is cleared only when arriving from a working stage; staying in Pinging
                    // or coming from Idle leaves it unchanged.
                    if (m.PreviousStage != e_SessionStage.Pinging && m.PreviousStage != e_SessionStage.Idle)
                    {
                        Busy = false;
                        RaisePropertyChanged(() => IsBootstrappedOrNotBusyMobile);
                    }
                }
                else if (m.Stage < e_SessionStage.Pinging)
                {
                    if (_settingsVM != null)
                    {
                        LogW($"Resetting Settings VM ...", null, "MainOnChange");
                        _settingsVM.Appeared = false;
                    }
                }
            }
            catch (Exception e)
            {
                LogW("MainOnChange", e, "MainOnChange");
            }
        }
        
        private async void AsyncVoid_OnErrors(MessageErrors ev)
        {
            try
            {
                // Only the Android Bluetooth pairing and firmware incompatibility errors show an
                // alert; every other error stage is ignored here.
                switch (ev.ErrorStage)
                {
                    case MessageErrors.e_ErrorStage.BluetoothPairedAndroid:
                        await PromptDisplayOnMainThread(ev.GetAlertMessage());
                        break;

                    case MessageErrors.e_ErrorStage.FirmwareIncompatible:

                        await PromptDisplayOnMainThread(ev.GetAlertMessage());
                        break;
                }
            }
            catch (Exception e)
            {
                LogW("AsyncVoid_OnMessageErrors", e, "Errors!");
            }
        }

        private void AsyncVoid_OnAnalysisRecover(MessageAnalysisRecover message)
        {
            try
            {
                Log($"=====================================> Preparing recover... will execute Analysis-Command ..", "MainOnRecover");

                // Recovery reuses the normal start path with all its stage, prompt and fuel
                // checks; the command is started without awaiting it.
                StartAnalysisCommand.ExecuteAsync(message);
            }
            catch (Exception e)
            {
                LogW("Error! ..", e, "MainOnRecover");
            }
        }

        #endregion *************************************************************

        /// <summary>
        /// When caller is omitted, CallerMemberName fills in the calling member's name, so the
        /// literal default is replaced in ordinary calls; an explicit tag overrides it.
        /// </summary>
        private void Log(string message, [System.Runtime.CompilerServices.CallerMemberName] string caller = "MAIN_I")
        {
            Logger.I($"{caller}.({OBJECTID}) => {message}");
        }

        /// <summary>
        /// Writes at error level with the optional exception, using the same caller and object id
        /// prefix as Log.
        /// </summary>
        private void LogW(string message, Exception exception = null, [System.Runtime.CompilerServices.CallerMemberName] string caller = "MAIN_E")
        {
            Logger.E($"{caller}.({OBJECTID}) => {message}", exception);
        }

        #region ASYNC/AWAIT ***************************************************

        private async void PuppeteerAsync()
        {
            // All instance state is accessed through this local reference.
            var @this = this;

            try
            {
                @this.Log($"Begin async operation << Puppeteer Bootstrapping .., Session Magic: {_SessionService.Stage} >>", "MainPuppeteerAsync");
                // The flag is set only once the task body runs, not when ViewAppearing starts the
                // task.
                @this._isBootstrapping = true;

                //The boostrap task might take some time before completed
                var bootstrap = (await _SessionService.Bootstrap(@this._analyzer, false, false).ConfigureAwait(false));

                // A second attempt is made only when the first result's first item is true and its
                // second is false, on Windows over the gRPC or USB layer; other results or
                // platforms end after one call.
                if (bootstrap.Item1 && !bootstrap.Item2 && @this._UtilInfo.RuntimePlatform == e_RuntimePlatform.Windows && (@this._VComService?.VCom?.Layer == e_VComLayer.Grpc || @this._VComService?.VCom?.Layer == e_VComLayer.Usb))
                {
                    // The two second delay gives ViewDisappeared a chance to clear the flag and
                    // cancel the retry.
                    await Task.Delay(2000);

                    if (@this._isBootstrapping)
                    {
                        //Weak event could be lost here (!). Since at least 3 various bugs has been reported on this point, an extra level of security is used.
                        await _SessionService.Bootstrap(@this._analyzer, false, false).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception e)
            {
                @this.LogW("Error! ..", e, "MainPuppeteerAsync");
            }
            finally
            {
                // Cleared on success, failure or skip, so a later appearance can start another
                // bootstrap.
                @this._isBootstrapping = false;
            }
        }

        #endregion *************************************************************
    }
}
