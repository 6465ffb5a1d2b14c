/*
 * A view model for a pairing screen that gets a device ready for a session and then pairs with it.
 * Prepare stores the device and resets the retry state. ViewAppeared starts Bootstrap on a
 * background task unless one is already running. Bootstrap asks the shared session service to
 * bootstrap up to three counted times, waiting two seconds between tries. bootstrapTry is shared
 * by Bootstrap, OnErrors, ViewAppeared, ViewDisappearing and CancelMethod; setting it above
 * bootstrapTries ends the loop at its next check. PairCommand then hands the device to the session
 * service's Main flow.
 */
using System;
using System.Threading.Tasks;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Resources;
using EVVARIO.Services;
using Microsoft.Extensions.Logging;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;

namespace EVVARIO.ViewModels
{
    public class PairViewModel : BaseContentViewModel<Device>
    {
        // Fields
        private Device                analyzer;
        private bool                   bootstrapped;
        private string                 errors;
        private const int             bootstrapTries = 3;
        /// <summary>
        /// Counts bootstrap attempts from 1 to bootstrapTries. A value of 4 is used as a stop
        /// signal, because it fails the loop's "&lt;= bootstrapTries" test.
        /// </summary>
        private int                   bootstrapTry;
        /// <summary>
        /// True while Bootstrap's loop runs, so ViewAppeared does not start a second loop.
        /// </summary>
        private bool                  bootstrapping;
        private Task                  bootstrapTask;
        #region Constructors and Destructor

        /// <summary>
        /// Sets the header text from the language table and shows the footer.
        /// </summary>
        public PairViewModel(
                    ILoggerFactory       logP, 
                    IUtilInfo            util,
                    IMvxNavigationService navigation,
                    IMvxMessenger        messenger, 
                    IPrefService         prefs, 
                    IUIDialog            dialog,
                    IVComService         vcomService
        ) : base(
                    logP,
                    navigation,
                    util, 
                    messenger, 
                    prefs, 
                    dialog,
                    vcomService,
                    true
        ) { log("PairVM setup called (nav/msgr' = " + navigation?.ToString() + "/" + BaseContentViewModel._SessionService?.ToString() + "/" + messenger?.ToString()); HeaderText = LanguageManager.Instance[3100];  FooterVisibled = true; }

        #endregion Constructors and Destructor
        // Methods
        #region Public Methods

        public override void Prepare(Device analyzer)
        { log("PairVM preparing w/analyzer '" + analyzer?.ToString()); this.analyzer = analyzer; bootstrapped = false; bootstrapTry = 0; errors = ""; Busy = true; }

        /// <summary>
        /// Shows Busy until bootstrapped and subscribes to session error messages on the main
        /// thread.
        /// </summary>
        public override void ViewAppearing()
        {
            try
            {
                base.ViewAppearing();
                base.Busy = !this.Bootstrapped;
                // Old errors are cleared only while more tries may follow. After a cancel or an
                // incompatibility (bootstrapTry = 4), the last error stays visible.
                if (!this.Bootstrapped && this.bootstrapTry <= bootstrapTries) this.Errors = "";
                base.SubscribeOnMainThread<MessageErrors>(new Action<MessageErrors>(this.OnErrors), this.ToString(), false);
            }
            catch (Exception eSysSty)
            {
                err("Error in ViewAppearing", eSysSty);
            }
        }

        public override async void ViewAppeared()
        {
            try
            {
                base.ViewAppeared();
                try
                {
                    if (!this.bootstrapping)
                    {
                        // Bootstrap is async void, so this task only covers its run up to the
                        // first await. The loop then carries on without the task.
                        this.bootstrapTask = new Task(new Action(this.Bootstrap));
                        this.bootstrapTask.ConfigureAwait(false);
                        this.bootstrapTask.Start();
                    }
                    else
                    {
                        this.bootstrapTask?.Dispose();
                        this.bootstrapTask = null;
                        // A loop is already running, so the count goes back to 1 and that loop
                        // gets its full set of tries again.
                        this.bootstrapTry = 1;
                        log("Bootstrap already in progress, not starting another one..");
                    }
                }
                catch (Exception e)
                {
                    err(string.Format("error in bootstrap task starter\n task status is: {0}", this.bootstrapTask?.Status), e);
                }
            }
            catch (Exception e)
            {
                err("error in ViewAppeared", e);
                Busy = false; Errors = e.Message;
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702], e.Message, LanguageManager.Instance[180], false));
            }
        }

        public override void ViewDisappearing()
        {
            try
            {
                base.ViewDisappearing();
                // Being above bootstrapTries, this makes the running loop leave at its next check
                // instead of retrying after the view is gone.
                this.bootstrapTry = 4;
                this.bootstrapTask?.Dispose();
                this.bootstrapTask = null;
            }
            catch (Exception eSysSty)
            {
                err("Error in ViewDisappearing", eSysSty);
            }
        }

        #endregion Public Methods
        // Events

        #region Public Properties

        // Properties
        public Device Analyzer { get { return this.analyzer; } }

        /// <summary>
        /// When the value changes, the device details are refreshed so the view can update them
        /// once bootstrap succeeds.
        /// </summary>
        public bool Bootstrapped
        {
            get
            {
                return this.bootstrapped;
            }
            set
            {
                if (base.SetProperty(ref this.bootstrapped, value, nameof(Bootstrapped)))
                {
                    base.RaisePropertyChanged(() => AnalyzerName);
                    base.RaisePropertyChanged(() => AnalyzerIcon);
                    base.RaisePropertyChanged(() => AnalyzerIconValid);
                    base.RaisePropertyChanged(() => AnalyzerSerial);
                    base.RaisePropertyChanged(() => AnalyzerFirmware);
                }
            }
        }

        public string Errors { get { return this.errors; } set { this.SetProperty(ref this.errors, value, nameof(Errors)); } }

        public string ConnectionStatus
        {
            get
            {
                // Recomputed from the session stage whenever SessionChangedBase reports a change.
                return TranslateSessionStage.TranslateGlobalSession(BaseContentViewModel._SessionService.Stage);
            }
        }

        public bool AnalyzerEmptyPlaceHolder { get { return this.Analyzer?.EmptyPlaceHolder ?? false; } }

        public string AnalyzerName { get { return this.Analyzer?.Model; } }

        public string AnalyzerIcon { get { return this.Analyzer?.Icon; } }

        public string AnalyzerIconValid { get { return this.Analyzer?.IconValid; } }

        /// <summary>
        /// When there is no device, this still returns the label followed by ": " with an empty
        /// value.
        /// </summary>
        public string AnalyzerSerial { get { return LanguageManager.Instance[156] + ": " + this.Analyzer?.Serial; } }

        public string AnalyzerFirmware { get { return LanguageManager.Instance[2919] + ": " + this.Analyzer?.Firmware; } }

        public int StopVisible { get { return 14; } }

        #endregion Public Properties

        #region Public Methods And Command

        /// <summary>
        /// Each read builds a new command wrapping PairMethod.
        /// </summary>
        public System.Windows.Input.ICommand PairCommand { get { return new MvxCommand(() => this.PairMethod()); } }
        public System.Windows.Input.ICommand CancelCommand { get { return new MvxCommand(() => this.CancelMethod()); } }

        #endregion Public Methods And Command

        #region Protected Methods

        /// <summary>
        /// Raises ConnectionStatus so the view re-reads the translated session stage.
        /// </summary>
        protected override void SessionChangedBase(MessageSessionStageChanged m)
        { base.SessionChangedBase(m); RaisePropertyChanged(() => ConnectionStatus); }

        #endregion Protected Methods
        #region Private Methods

        // Methods
        private async void OnErrors(MessageErrors message)
        {
            try
            {
                // Stages not listed here are ignored.
                switch (message.ErrorStage)
                {
                    case MessageErrors.e_ErrorStage.BluetoothPairedAndroid:
                        // Failures during tries 1 and 2 are silent because another try follows.
                        // Only the third or a later one alerts the user.
                        if (this.bootstrapTry < bootstrapTries) return;
                        await PromptDisplayOnMainThread(message.GetAlertMessage(180, -1));
                        break;
                    case MessageErrors.e_ErrorStage.BootstrapFailed:
                        if (this.bootstrapTry < bootstrapTries) return;
                        this.Errors = message.ErrorTranslated;
                        break;
                    case MessageErrors.e_ErrorStage.FirmwareIncompatible: // fall through
                    // An incompatible device or firmware will not improve with retries.
                    // bootstrapTry = 4 stops the loop before the user is alerted.
                    case MessageErrors.e_ErrorStage.DeviceNotCompatible:
                        this.bootstrapTry = 4;
                        await PromptDisplayOnMainThread(message.GetAlertMessage(180, -1));
                        this.Errors = message.ErrorTranslated;
                        break;
                }
            }
            catch (Exception e) { err("error handling session errors message", e); }
        }

        /// <summary>
        /// Calls Pair on the session service, then awaits the concrete SessionService's Main with
        /// the navigator and device. Any exception is logged and not rethrown.
        /// </summary>
        private async Task PairTask()
        {
            try
            {
                log("Going to pair w/device '" + this.Analyzer?.ToString());

                BaseContentViewModel._SessionService.Pair();
                await ((SessionService)BaseContentViewModel._SessionService).Main(this.NavigationService, this.Analyzer);
            }
            catch (Exception e) { err("error invoking pairing", e); }
        }

        /// <summary>
        /// CallerMemberName fills in the caller's method name, so each line is prefixed with the
        /// method that logged it.
        /// </summary>
        private void log(string msg, [System.Runtime.CompilerServices.CallerMemberName] string what = "PAIRVM") => MITEVEX.Utility.Core.Logger.I(what + ": " + msg, "PairViewModel.cs");
        private void err(string msg, Exception e = null, [System.Runtime.CompilerServices.CallerMemberName] string what = "PAIRVM_ERR") => MITEVEX.Utility.Core.Logger.E(what + ": " + msg, e, "PairViewModel.cs");

        /// <summary>
        /// Each pass asks the session service to bootstrap the device. The first tuple item says
        /// whether the result counts; if so, the second sets Bootstrapped. The loop ends on success
        /// or when bootstrapTry goes above bootstrapTries.
        /// </summary>
        private async void Bootstrap()
        {
            try
            {
                log(string.Format("State is currently '{0}', will trigger full bootstrap..", BaseContentViewModel._SessionService.Stage));
                this.bootstrapping = true;
                this.bootstrapTry = 1;
                while (!this.Bootstrapped && this.bootstrapTry <= bootstrapTries)
                {
                    log("Starting bootstrap tries (" + this.bootstrapTry + "/" + bootstrapTries + ").. Going to bootstrap session using analyzer '" + this.Analyzer?.ToString());
                    ValueTuple<bool, bool> bootstrapResult = await BaseContentViewModel._SessionService.Bootstrap(this.Analyzer, true, false).ConfigureAwait(false);
                    // If Item1 is false, Bootstrapped keeps its previous value.
                    if (bootstrapResult.Item1) Bootstrapped = bootstrapResult.Item2;
                    if (!this.Bootstrapped && this.bootstrapTry <= bootstrapTries)
                    {
                        // A result that does not count gives its try back. For example, on try 2
                        // the count drops to 1 and the ++ below returns it to 2, so the same try
                        // is repeated.
                        if (!bootstrapResult.Item1) this.bootstrapTry--;
                        // Stops the analyzer service, if any, before the two-second pause so the
                        // next try starts from a stopped state.
                        if (BaseContentViewModel._SessionService.AnaSrv != null) BaseContentViewModel._SessionService.AnaSrv.Stop("PairVM bootstrap wait");
                        await Task.Delay(2000);
                    }
                    this.bootstrapTry++;
                }
            }
            catch (Exception e)
            {
                err("Error in bootstrap", e);
            }
            finally
            {
                // Runs on success, on exhausted tries and on exceptions. It clears the flag so a
                // later ViewAppeared can start a new loop, and it removes the busy state.
                this.bootstrapping = false;
                base.Busy = false;
            }
        }

        /// <summary>
        /// PairTask is started without awaiting; its own catch logs any failure.
        /// </summary>
        private void PairMethod() { PairTask(); }

        /// <summary>
        /// Setting 4 ends the bootstrap loop at its next check; the request is logged through the
        /// error channel.
        /// </summary>
        private void CancelMethod() { try { err("cancel requested"); this.bootstrapTry = 4; } catch (Exception e) { err("error in cancel action", e); } }

        #endregion Private Methods
    }
}
