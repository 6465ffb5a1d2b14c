/*
 * Holds one analyzer session: its stage, the paired device, the login tokens and the
 * software-update helper, and publishes every change through the messenger. The Stage setter is
 * the single place that announces stage changes, so Stop, Restore and Prepare move the session by
 * assigning Stage rather than the field. Restore needs both tokens, sets Connecting and starts a
 * bootstrap of the paired device without awaiting it. After a bootstrap, Prepare switches to
 * Pinging and keeps a single ping loop running. Pair and Unpair persist or clear the paired scan
 * name in preferences and announce the change, and Logout clears the tokens before stopping.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Extensions.Logging;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross.Base;
using MvvmCross.Navigation;
using System.Threading.Tasks;
using System.Security.Cryptography;
using MvvmCross.Commands;
using static AASW08_Lib.Core.LibSessionManager;
using mitevex.j1grpc;
using mitevex.j1grpc.Core;
using AASW08_Lib.Core.K2.Data.Analyzer;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using MITEVEX.Utility.Core;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Report;
using Grpc.Core;
using MITEVEX.Lang.Core;
using EVVARIO.ViewModels;
using EVVARIO.Functions;
using EVVARIO.Models;
using System.Collections.Concurrent;
using Newtonsoft.Json;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using EVVARIO.Interfaces;
using MITEVEX.VCom;
using static AASW08_Lib.Core.Report.RealTimeReportManager;
using SQLite;
using System.Linq.Expressions;
using Device = EVVARIO.Models.Device;

namespace EVVARIO.Services
{
    public sealed partial class SessionService : ISessionService
    {
        /// <summary>
        /// Shared by every instance and incremented in the constructor, so the first instance gets
        /// 1, the second 2, and so on; the value only tags log lines.
        /// </summary>
        public static int INSTID;

        /// <summary>
        /// Copied from INSTID at construction and written into every log prefix, which keeps the
        /// lines of different instances apart.
        /// </summary>
        private int _instanceId;
        private readonly IMvxMessenger _messenger;
        private readonly IMemoriesService _memoriesService;
        private readonly IPrefService _prefs;
        private readonly IUtilInfo _utilInfo;
        private readonly IUIDialog _uiDialog;
        private readonly IVComService _vcomService;
        private readonly IVComFactory _vcomFactory;
        /// <summary>
        /// Backing field of Stage; assign through the property so that a change is published.
        /// </summary>
        private e_SessionStage _stage;
        private int _progress;
        private readonly MvxSubscriptionToken _progressToken;
        /// <summary>
        /// Cancelled by Stop; OnH2DataloggerPCReady passes its token to AnalysisStart, so it must
        /// exist before that call.
        /// </summary>
        private CancellationTokenSource _analysisCts;
        private int _bootstrapAttempts;
        private bool _analysisRunning;
        private Task _bootstrapTask;
        private Task _connectionTask;
        private Task _restoreTask;
        private Device _candidateDevice;
        private Device _pairedDevice;
        private static readonly ulong AnalysisFailed;
        private static readonly ulong AnalysisCancelled;
        private static readonly ulong AnalysisNotReady;
        private static readonly ulong AnalysisTimeout;
        internal bool Busy;
        private object _lock;
        private int _h2Index;
        private ReportSettings _reportSettings;
        private AnalyzerConfigurationH2 _h2Configuration;
        private K2LibSessionManager.H2Steps _h2Step;
        private int _h2Counter;
        private bool _h2Running;
        private bool _h2Waiting;
        private RealTimeReportManager _realTimeReport;
        private (bool, string, string) _lastError;
        private AnalyzerSoftwareUpdate _softwareUpdate;
        private int _attempt;
        private object _lastState;
        private BackupItem _lastBackup;
        private float _firmwareVersion;
        private string _warningMsg;
        private bool _warningShown;
        private bool _pumpStatus;
        private bool _sleeping;
        private object _topStackedViewModel;
        private bool _appCenterOneTimeTracked;
        private bool _autoZeroH2Forced;
        private int _autoZeroRetries;
        private int _downloadLogSecondRetry;
        private int _fuelRetries;
        private bool _watchDogActive;
        private bool _bootstrapStarted;
        private bool _triggerStart;
        private Task _printTask;
        private int _beepStatus;
        private int force2dScreenReinit;
        /// <summary>
        /// nameof gives each constant its own name as its value, e.g. PrintLog equals "PrintLog".
        /// </summary>
        private const string PrintLog = nameof(PrintLog);
        private const string PrintNoAddToPrint = nameof(PrintNoAddToPrint);
        private const string PrintIdMasterCartridgeForDelete = nameof(PrintIdMasterCartridgeForDelete);

        /// <summary>
        /// Stop clears this unless the session is sleeping; Restore checks whether it holds an
        /// AnalysisViewModelParameter to decide on an analysis recovery.
        /// </summary>
        public object LastState
        {
            get { return _lastState; }
            set { _lastState = value; }
        }

        public BackupItem LastBackup
        {
            get { return _lastBackup; }
            set { _lastBackup = value; }
        }

        /// <summary>
        /// An exception here is logged and not rethrown, so fields after the failing step keep
        /// their default values.
        /// </summary>
        public SessionService(IMvxMessenger messenger, IMemoriesService memoriesService, IPrefService prefs, IUtilInfo iutil, IUIDialog uiDialog, IVComService vcomService, IVComFactory vcomFactory)
        {
            try
            {
                // Set first so that even the constructor's own log line carries the instance
                // number.
                _instanceId = ++INSTID;
                LogInfo("", "");
                _stage = e_SessionStage.Idle;
                Busy = false;
                _messenger = messenger;
                _memoriesService = memoriesService;
                _prefs = prefs;
                _utilInfo = iutil;
                _uiDialog = uiDialog;
                _vcomService = vcomService;
                _vcomFactory = vcomFactory;
                _h2Waiting = false;
                // The helper gets four callbacks (log, change notice, package path, yes/cancel
                // confirmation), a gRPC ping to find the analyzer, and the VCom service's call to
                // reboot it into update mode.
                _softwareUpdate = new AnalyzerSoftwareUpdate(SoftwareUpdateLog, SoftwareUpdateChanged, SoftwareUpdateGetPackageAsync, SoftwareUpdateConfirmAsync) { FindAnalyzerAsync = PingFirstIpViaGrpcAsync, RebootIntoUpdateModeAsync = _vcomService.J1AnalyzerSoftwareUpdate };
                // A weak subscription lives only as long as its token, which is why the token is
                // kept in a field for the life of the service.
                _progressToken = _messenger.Subscribe<MessageProgress>(OnMessageProgress, MvxReference.Weak, ToString(), false);
            }
            catch (Exception ex)
            {
                LogError("", ex, "");
            }
        }

        public e_SessionStage Stage
        {
            get { return _stage; }
            // Assigning the current value does nothing, so subscribers see only real transitions;
            // the old value is saved first, so going from Idle to Connecting publishes new
            // Connecting with previous Idle.
            internal set
            {
                if (_stage == value)
                    return;
                e_SessionStage previous = _stage;
                _stage = value;
                LogTrace("" + value.ToString(), "");
                _messenger.Publish(new MessageSessionStageChanged(this, Stage, PairedDevice, previous), false);
            }
        }

        public float FirmwareVersion
        {
            get { return _firmwareVersion; }
            private set { _firmwareVersion = value; }
        }

        public int Progress
        {
            get { return _progress; }
        }

        public AnalyzerService AnaSrv
        {
            get { return _vcomService.AnalyzerService; }
        }

        public string WarningMsg
        {
            get { return _warningMsg; }
            set { _warningMsg = value; }
        }

        public Device PairedDevice
        {
            get { return _pairedDevice; }
        }

        public bool IsPaired
        {
            get { return _pairedDevice != null; }
        }

        /// <summary>
        /// Reads the persisted scan name, not _pairedDevice, so this can be true while no device is
        /// held in memory; an empty name gives false.
        /// </summary>
        public bool IsPairedPrefs(out string scanName)
        {
            scanName = _prefs.Get<Prefs.PAIRED_DEVICE_SCAN_NAME>("", true);
            return !string.IsNullOrEmpty(scanName);
        }

        public AnalyzerSoftwareUpdate SoftwareUpdate
        {
            get { return _softwareUpdate; }
        }

        /// <summary>
        /// Returns false only when something throws, and then Stage may be left unchanged.
        /// </summary>
        public bool Stop(string caller, bool unpair = false)
        {
            try
            {
                _analysisCts?.Cancel();
                _analysisRunning = false;
                _progress = 0;
                // While sleeping, the last state is kept so that a later Restore can still recover
                // the analysis.
                if (!Sleeping)
                    LastState = null;

                e_SessionStage stage = e_SessionStage.Idle;
                IVCom vcom = _vcomService.VCom;
                // The session ends in PowerOff only when a VCom exists and reports power off;
                // otherwise, including when there is no VCom, it ends in Idle.
                if (vcom != null && vcom.Status == e_VComStatus.PowerOff)
                    stage = e_SessionStage.PowerOff;

                LogInfo("" + caller + "" + stage.ToString(), "");
                // The unpair flag goes into both flags of the call; Stage is changed only after
                // the service has been stopped.
                _vcomService.AnalyzerServiceStop(0, unpair, unpair);
                Stage = stage;
                LogInfo("" + Stage.ToString(), "");
                return true;
            }
            catch (Exception ex)
            {
                LogError("", ex, "");
                return false;
            }
        }

        /// <summary>
        /// Persists the candidate device but does not set _pairedDevice. With no candidate, the ?.
        /// calls pass but ConnectionId throws, so nothing is saved or published and the exception
        /// is only logged.
        /// </summary>
        public void Pair()
        {
            try
            {
                LogInfo("" + _candidateDevice?.ToString(), "");
                AppCenterUtils.TrackEvent("", new Dictionary<string, string>() { { "Model", _candidateDevice?.Model } });
                _prefs.Set<Prefs.PAIRED_DEVICE_SCAN_NAME>(_candidateDevice.ConnectionId);
                _messenger.Publish(new MessageDevicePairedChanged(this, _candidateDevice), false);
            }
            catch (Exception ex)
            {
                LogError("", ex, "");
            }
        }

        /// <summary>
        /// The family falls back to the enum default when no device is paired; the analytics event
        /// is sent only for a real device.
        /// </summary>
        public void Unpair()
        {
            try
            {
                e_AnalyzerType family = _pairedDevice != null ? _pairedDevice.Family : default(e_AnalyzerType);
                LogInfo(string.Format("", _pairedDevice, family), "");

                if (_pairedDevice != null)
                {
                    Dictionary<string, string> properties = new Dictionary<string, string>();
                    properties.Add("Model", _pairedDevice?.Model);
                    properties.Add("Family", family.ToString());
                    AppCenterUtils.TrackEvent("", properties);
                }

                // Clears the saved scan name, the dealer for that family, the remembered country
                // and the PC datalogger flag before dropping the in-memory device and publishing
                // null.
                _prefs.Set<Prefs.PAIRED_DEVICE_SCAN_NAME>("");
                PrefProvider.Instance.DealerLastSet(family, null);
                PrefProvider.Instance.J1CountryLastRemember = default(J1Country);
                _prefs.Set<Prefs.APP_DATALOGGER_PC>(false);
                _pairedDevice = null;
                _messenger.Publish(new MessageDevicePairedChanged(this, null), false);
            }
            catch (Exception ex)
            {
                LogError("", ex, "");
            }
        }

        /// <summary>
        /// Every read goes to preferences, so the value is never cached here.
        /// </summary>
        public string IdToken
        {
            get { return _prefs.Get<Prefs.API_LOGIN_TOKEN_ACC>("", true); }
            set { _prefs.Set<Prefs.API_LOGIN_TOKEN_ACC>(value); }
        }

        public string RefreshToken
        {
            get { return _prefs.Get<Prefs.API_LOGIN_TOKEN_REF>("", true); }
            set { _prefs.Set<Prefs.API_LOGIN_TOKEN_REF>(value); }
        }

        /// <summary>
        /// Both tokens must be non-empty; Logout empties both, which makes this false.
        /// </summary>
        public bool IsLogged
        {
            get { return !string.IsNullOrEmpty(IdToken) && !string.IsNullOrEmpty(RefreshToken); }
        }

        /// <summary>
        /// The tokens are cleared before Stop and the message, so anything reacting to them already
        /// sees a logged-out session.
        /// </summary>
        public void Logout(bool unpairing)
        {
            IdToken = "";
            RefreshToken = "";
            Stop("", unpairing);
            _messenger.Publish(new MessageUserLogonChanged(this), false);
        }

        /// <summary>
        /// When not logged in, it returns at once and leaves the stage as it is.
        /// </summary>
        internal void Restore(string caller)
        {
            if (!IsLogged)
            {
                LogInfo("" + caller, "");
                return;
            }

            LogInfo(string.Format("", caller, LastState == null), "");
            // Connecting is published before the bootstrap starts; the task is stored in
            // _restoreTask and not awaited here.
            Stage = e_SessionStage.Connecting;
            _restoreTask = RestoreConnectionAsync();

            // The recovery message goes out right away, not after the connection completes.
            if (LastState is AnalysisViewModelParameter)
            {
                LogDebug("" + caller + "", "");
                _messenger.Publish(new MessageAnalysisRecover(this), false);
            }
        }

        /// <summary>
        /// Connects again to the paired analyzer (Restore, when the app comes back).
        /// </summary>
        private async Task RestoreConnectionAsync()
        {
            // Uses whatever _pairedDevice holds at that moment, without the two optional bootstrap
            // features.
            await Bootstrap(_pairedDevice, false, false).ConfigureAwait(false);
        }

        private void SoftwareUpdateLog(string message) => LogInfo(message, nameof(SoftwareUpdate));

        private void SoftwareUpdateChanged(AnalyzerSoftwareUpdate update) => PublishSoftwareUpdate(_messenger, update);

        /// <summary>
        /// The firmware package to send: the file the user chose (J1SoftwareUpdateViewModel sets FwFile).
        /// </summary>
        private Task<string> SoftwareUpdateGetPackageAsync() => Task.FromResult(_softwareUpdate?.FwFile);

        /// <summary>
        /// Resolves to the user's yes or cancel answer from a dialog shown on the main thread.
        /// </summary>
        private Task<bool> SoftwareUpdateConfirmAsync(string question) => _uiDialog.PromptDisplayOnMainThread(AlertMessage.YesCancelQuestion(question));

        /// <summary>
        /// Sleep(true) drops what was read from the analyzer; Sleep(false) bootstraps again, which reads it anew.
        /// </summary>
        private void ClearCache() => AnalyzerDataProvider.AnalyzerData = null;

        /// <summary>
        /// Marks the memory slots as not yet downloaded so that the next read fetches them again;
        /// it does nothing when there is no analyzer service.
        /// </summary>
        private void PrepareCacheReload()
        {
            if (AnaSrv != null)
                AnaSrv.MemorySlotsDownloaded = false;
        }

        /// <summary>
        /// The add-on a privileged write carries (Request.CRCAddon): the analyzer's credential, which was not shipped.
        /// </summary>
        private string GetAddOnCrcs() => string.Empty;

        /// <summary>
        /// Only logs the status; nothing else reacts to it here.
        /// </summary>
        private void VCom_OnWilLoseConnection(e_VComStatus status) => LogInfo("VCom status " + status, nameof(UpdateConnectionLayer));

        /// <summary>
        /// Set by the analyzer service's bootstrap: whether the connection can be shared.
        /// </summary>
        internal bool IsTetheringSupported { get; set; }

        /// <summary>
        /// Starts as a completed task, so the first Prepare always starts a ping loop.
        /// </summary>
        private Task<bool> _anaPing = Task.FromResult(false);

        /// <summary>
        /// After a bootstrap (KAnalyzerService.Bootstrap): the analyzer is ready, the session pings it from now on (one ping loop at a time).
        /// </summary>
        internal Task<bool> Prepare()
        {
            Stage = e_SessionStage.Pinging;
            // A new loop starts only after the previous one has finished, so repeated calls during
            // a ping run are ignored; the method still returns a completed true.
            if (_anaPing.IsCompleted)
                _anaPing = AnaPing();
            return Task.FromResult(true);
        }

        /// <summary>
        /// On a phone the bootstrap ends by clearing the named preference; no preference of that name is kept here, so this logs it.
        /// </summary>
        internal void ClearPreference(string name) => LogInfo(name, nameof(ClearPreference));

        /// <summary>
        /// Prefix example: caller "Stop", instance 2, stage Idle gives "Stop:2_Idle: message".
        /// Trace and debug both write at the D level.
        /// </summary>
        private void LogTrace(string message, string caller) => Logger.D($"{caller}:{_instanceId}_{Stage}: {message}", nameof(SessionService));

        private void LogDebug(string message, string caller) => Logger.D($"{caller}:{_instanceId}_{Stage}: {message}", nameof(SessionService));

        private void LogInfo(string message, string caller) => Logger.I($"{caller}:{_instanceId}_{Stage}: {message}", nameof(SessionService));

        private void LogError(string message, Exception ex, string caller) => Logger.E($"{caller}:{_instanceId}_{Stage}: {message}", ex, nameof(SessionService));

        private void StopRealTimeReport()
        {
            // Does nothing when no real-time report exists.
            _realTimeReport?.StopCsv();
        }

        /// <summary>
        /// Ends in one of three ways: an error exit code reports an info-level error and stops;
        /// startAnalysis starts the analysis; otherwise the K2 session waits for auto-zeroing with
        /// K2AutoZeroingLoopWaiting as its callback.
        /// </summary>
        private void OnH2DataloggerPCReady(bool startAnalysis, ushort step, ExitCode exitCode, Request request)
        {
            try
            {
                // Any exit code other than the enum default counts as a failure.
                if (exitCode != default(ExitCode))
                {
                    LogError("" + exitCode.ToString(), null, "");
                    _messenger.Publish(new MessageErrors(this, MessageErrors.e_ErrorStage.SessionService, MessageErrors.e_ErrorLevel.Info, LanguageManager.Instance[61, false], null), false);
                    return;
                }

                if (startAnalysis)
                {
                    LogInfo("", "");
                    AnaSrv.AnalysisStart("", _analysisCts.Token);
                    return;
                }

                LogInfo("" + step.ToString(), "");
                // The cast through object lets a null session through as null, but a session of
                // another type throws, and the catch below reports that exception.
                K2LibSessionManager sessionManager = (K2LibSessionManager)(object)AnaSrv.KxSession;
                if (sessionManager != null)
                    sessionManager.StartH2DataloggerPCAutoZeroWaiting(K2AutoZeroingLoopWaiting);
            }
            catch (Exception ex)
            {
                LogError("", ex, "");
                _messenger.Publish(new MessageErrors(this, MessageErrors.e_ErrorStage.SessionService, MessageErrors.e_ErrorLevel.Info, LanguageManager.Instance[61, false], ex), false);
            }
        }
    }
}
