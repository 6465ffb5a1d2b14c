/*
 * Joins the session's public entry points, such as save, download, configuration and alarm
 * updates, to AnaSrv, mostly as thin wrappers that add the session's cancellation token and
 * logging. It also holds the K2 auto-zero wait callback: each time the library reports a sample
 * number, the callback either starts the analysis, counts down _autoZeroRetries, or re-registers
 * itself to keep waiting. When the countdown is used up, an AUTOZERO_SET request is sent, and
 * Test2 or Failure runs when it completes. Fuel downloads retry themselves through _fuelRetries
 * and use Busy so that only one download runs at a time.
 */
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using AASW08_Lib.Core.K2.Data.Analyzer;
using AASW08_Lib.Core.Report;
using EVVARIO.Functions;
using EVVARIO.Models;
using EVVARIO.Interfaces;
using MvvmCross.Plugin.Messenger;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;

namespace EVVARIO.Services
{
    /// <summary>
    /// Session And Analysis Services
    /// </summary>
    public sealed partial class SessionService : ISessionService
    {
        #region Private Methods


        /// <summary>
        /// Callback passed to StartH2DataloggerPCAutoZeroWaiting, which it re-registers until the
        /// sample number reaches statusValue, forming a polling loop. It blocks the calling thread
        /// with Thread.Sleep, so it must not run on the UI thread.
        /// </summary>
        private void K2AutoZeroingLoopWaiting(ushort statusValue, long sampleNumber, AASW08_Lib.Core.LibSessionManager.ExitCode exitCode, Request request)
        {
            try
            {
                switch (exitCode)
                {
                    case AASW08_Lib.Core.LibSessionManager.ExitCode.Success:
                        {
                            // Each do-while sleeps at least once and at most five times, so each
                            // stage wait lasts 0.5 to 2.5 s, letting a logging stop and then a
                            // logging start settle before the result is judged.
                            int i = 0;
                            do
                                System.Threading.Thread.Sleep(500);
                            while (Stage == e_SessionStage.StoppingLogging && ++i < 5);

                            i = 0;
                            do
                                System.Threading.Thread.Sleep(500);
                            while (Stage == e_SessionStage.SettingLogging && ++i < 5);



                            // UserState may be missing or of another type; output is then null and
                            // the auto-zero is treated as not done.
                            var output = request?.UserState as DataOutput;



                            // Example: statusValue 30 and sampleNumber 12 take the else branch and
                            // wait again; at sampleNumber 30 or more the outcome is decided here.
                            if (sampleNumber >= statusValue)
                            {
                                if (output is not null && output.DataLoggerAutoZeroDone)
                                {
                                    LogI($"{_autoZeroRetries} AAutozero Done {output.DataLoggerAutoZeroDone}");
                                    LogI($"{_autoZeroRetries} K2 Start Datalogger PC");
                                    AnaSrv.AnalysisStart(nameof(K2AutoZeroingLoopWaiting), _analysisCts.Token);

                                }
                                else
                                {
                                    LogI($"{_autoZeroRetries} Decremented _autoZeroRetries...");

                                    // The retry counter is decremented before the test, so with
                                    // _autoZeroRetries at 1 this branch is taken on the first
                                    // undone result.
                                    if (--_autoZeroRetries <= 0)
                                    {
                                        //Stop waiting for SampleNumber
                                        _messenger.Publish(new MessageAutoZeroing(this, true));

                                        LogI($"{_autoZeroRetries} ...and Start Datalogger PC");
                                        // Auto-zero is forced with MANUF privilege; Test2 starts
                                        // the analysis when the analyzer accepts the request, and
                                        // Failure publishes the auto-zero error otherwise.
                                        var request1 = Request.NewAsync(CommandConstants.AUTOZERO_SET(true), "")
                                        .SetPrivilege(CommunicationEnums.e_CommandPrivilege.MANUF);
                                        request1.Action = Test2;
                                        request1.ActionFail = Failure;
                                        AnaSrv.LibComm.AddRequest(request1);

                                    }
                                    else
                                    {
                                        //Stop waiting for SampleNumber
                                        _messenger.Publish(new MessageAutoZeroing(this, true));

                                        LogI($"{_autoZeroRetries} ...and exiting instead Start Datalogger PC");
                                        // From here the method returns early when the PC
                                        // datalogger is off, when no H2 kind is present, or when
                                        // all required H2 periodic fields are selected; only
                                        // otherwise does control reach StartH2DataloggerPC.
                                        if (!PrefProvider.Instance.DataLoggerPc)
                                            return;

                                        var AllRequiredH2PeriodicFields = PrefProvider.Instance.H2Periodic(AnaSrv.H2AnyKind);
                                        if (!AnaSrv.H2AnyKind)
                                        {
                                            return;
                                        }
                                        else
                                        if (AllRequiredH2PeriodicFields)
                                        {
                                            return;
                                        }
                                        else
                                        {

                                            LogI($"Can not start logging K2, not all H2 fields in H2 Periodic are selected");
                                        }


                                        ((K2LibSessionManager)AnaSrv.KxSession).StartH2DataloggerPC(!_autoZeroH2Forced && _reportSettings.H2AutoZeroSkip, OnH2DataloggerPCReady, StopRealTimeReport);
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                LogI($"Waiting for SampleNumber at {sampleNumber} :  {statusValue}");
                                // Reports progress with the current sample number before
                                // registering this method again as the waiting callback.
                                _messenger.Publish(new MessageAutoZeroing(this, output, sampleNumber));

                                ((K2LibSessionManager)AnaSrv.KxSession)?.StartH2DataloggerPCAutoZeroWaiting(K2AutoZeroingLoopWaiting);
                            }
                        }
                        break;
                    default:
                        // Any exit code other than Success ends the wait without retrying and
                        // shows the localized auto-zero failure as an Info-level error.
                        LogE($"AutoZero exit code {exitCode}");
                        _messenger.Publish(new MessageErrors(this, MessageErrors.e_ErrorStage.SessionService, MessageErrors.e_ErrorLevel.Info, LanguageManager.Instance[(int)ResourceStrings.SessionErr_H2AutozeroFailed, false]));
                        break;
                }
            }
            catch (Exception ex)
            {
                LogE($"Error Datalogger autozeroing waiting", ex);
                _messenger.Publish(new MessageErrors(this, MessageErrors.e_ErrorStage.SessionService, MessageErrors.e_ErrorLevel.Info, LanguageManager.Instance[(int)ResourceStrings.SessionErr_H2AutozeroFailed, false]));
            }
        }
        /// <summary>
        /// Failure callback of the AUTOZERO_SET request; it shows the same localized auto-zero
        /// error used by the wait callback.
        /// </summary>
        private void Failure(string arg, Request request, Exception ex, H2PeriodicStats h2PeriodicStats)
        {
            LogE($"Session Not OK", ex);
            _messenger.Publish(new MessageErrors(this, MessageErrors.e_ErrorStage.SessionService, MessageErrors.e_ErrorLevel.Info, LanguageManager.Instance[(int)ResourceStrings.SessionErr_H2AutozeroFailed, false]));
        }

        /// <summary>
        /// Success callback of the AUTOZERO_SET request; it ignores the status bytes and starts the
        /// analysis.
        /// </summary>
        private void Test2(byte[] status, Request request)
        {
            try
            {
                LogI($"Starting datalogger Firewire after Autozero done...");
                AnaSrv.AnalysisStart(nameof(Test2), _analysisCts.Token);
            }
            catch (Exception ex)
            {
                LogE($"Error Request later", ex);
            }
        }

        #endregion

        #region Public Methods

        #region Analysis / StartPauseStop
        /// <summary>
        /// Autoselecting service Start/Pause/Stop
        /// </summary>
        /// <returns></returns>
        public async Task AnalysisStop()
        {
            await Stop();
        }
        #endregion
        #region Analysis / SaveManual
        /// <summary>
        /// Save button of Analysis, or Report Preview
        /// </summary>
        /// <returns></returns>
        public async Task<bool> AnalysisSaveManual()
        {
            // Delegates to AnaSaveAsync and returns its result.
            return await AnaSaveAsync();
        }

        /// <summary>
        /// Save button of Analysis, or Report Preview
        /// </summary>
        /// <returns></returns>
        public async Task<bool> AnalysisSaveAutomaticStartPauseStop(e_AnalysisDataloggerCmd ssp)
        {
            // Passes the start, pause or stop command on to ReinitAnalysisAsync and returns its
            // result.
            return await ReinitAnalysisAsync(ssp);
        }
        #endregion
        #region Analysis / j1 Download
        /// <summary>
        /// J1Download service
        /// </summary>
        public Task<(TabCustomer, TabIntervento)> AnalysisDownload1(TabCustomer j1CustomerToAttach, TabSito j1SiteToAttach, Dictionary<uint, string> sampleNotes1Based)
        {
            try
            {
                // Downloads the single record at index 1, attaching the given customer and site.
                // The catch only covers exceptions thrown while the call returns its task; a task
                // that later faults reaches the awaiting caller unchanged.
                return AnaSrv.AnalysisDownloadSingleRecord(1, sampleNotes1Based, j1CustomerToAttach, j1SiteToAttach, _analysisCts.Token);
            }
            catch (Exception ex)
            {
                LogE($"JDownloadAnalysis failed", ex);
                return Task.FromResult<(TabCustomer, TabIntervento)>((null, null));
            }
        }
        #endregion
        #region Analysis / Log / Download All
        /// <summary>
        /// Log service, Downloads all Log, H2 customers, sites, billings, analyses
        /// </summary>
        /// <returns></returns>
        public void AnalysisDownloadAll(bool registryOnly, int? retries = null)
        {

            try
            {
                LogI($"Param: retries {retries}, _downloadLogSecondRetry {_downloadLogSecondRetry}, registry {registryOnly}]");

                // A null retries resets the second-retry counter to 0, so only callers that pass a
                // value get further log download attempts.
                if (retries is not null)
                    _downloadLogSecondRetry = (int)retries;
                else
                    _downloadLogSecondRetry = 0;

                AnaSrv.AnalysisDownloadAll(registryOnly, _analysisCts.Token);
            }
            catch (Exception ex)
            {
                LogE($"Failed Log Download service", ex);
            }
        }

        /// <summary>
        /// 1.5.0 chemistSlotId
        /// </summary>
        /// <returns></returns>
        public async Task<bool> AnalysisDownloadChemistBySlotId(int retries, ushort memNum)
        {
            // Note the argument order: TimerSearchNewRecord takes the slot number first and the
            // retry count second.
            return await TimerSearchNewRecord(memNum, retries);
        }
        #endregion
        #region Analysis / Configuration / Read And Write
        /// <summary>
        /// Update Configuration of Analyzer after a dialog with user
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public async Task<bool> UpdateConfiguration(AnalyzerConfiguration config)
        {
            return await SetConfigurationParamterSets(config);
        }


        public void UpdateConfiguration4(AnalyzerConfigurationH2 configH2)
        {
            try
            {
                // Stores the H2 configuration before starting the update, so it is already in
                // place when UpdatePreferenceCallback2_EXTRA runs.
                _h2Configuration = configH2;
                LogI("save direct action");
                AnaSrv.KxSession.StartUpdateConfiguration4(configH2, UpdatePreferenceCallback2_EXTRA);
            }
            catch (Exception ex)
            {
                LogE($"Error updating configuration h2 from host", ex);
            }
        }

        public async Task<bool> UpdateConfigurationMeasList(AnalyzerConfiguration config)
        {
            return await SetMeasurements(config);
        }

        public void UpdateConfiguration6(AnalyzerConfigurationH2 configH2)
        {
            try
            {
                LogI("FinalizeUpdateFuels update configuration h2 from host");

                // Unlike UpdateConfiguration4, this does not store configH2 in _h2Configuration;
                // only Configuration6Callback_EXTRA sees the outcome.
                AnaSrv.KxSession.StartUpdateConfiguration6(configH2, Configuration6Callback_EXTRA);
            }
            catch (Exception ex)
            {
                LogE($"Error updating configuration h2 from host", ex);
            }
        }
        #endregion
        #region SW 0411 Fuels
        /// <summary>
        /// async void, so callers cannot await it or see its exceptions; everything is caught and
        /// logged here. A value for retries starts a new countdown, while null continues the
        /// current one, which is how the method retries itself.
        /// </summary>
        public async void DownloadAllFuels(int? retries)
        {
            try
            {
                LogI($"{nameof(DownloadAllFuels)}() - [{_fuelRetries}]->[{retries}]");

                // The Busy check applies only to calls with a value, so the self-retry with null
                // passes it while Busy is still true from the failed attempt.
                if (retries.HasValue && Busy)
                    return; // one download at a time: the one running publishes the fuels when done
                Busy = true;

                if (retries.HasValue)
                {
                    _fuelRetries = retries.Value;
                }

                _messenger.Publish(new MessageProgress(this, e_ProgressType.Marque, 100, LanguageManager.Instance[42], $""));

                var success = await AnaSrv.AnaDownloadFuelsAll(_analysisCts.Token);

                if (!success)
                {
                    // Example: retries 3; a failure leaves 2 and retries, the next leaves 1 and
                    // retries, the third leaves 0 and falls through to report failure. Each retry
                    // is started without being awaited, and the early return leaves Busy set for
                    // that retry to clear.
                    if (--_fuelRetries > 0)
                    {
                        LogW($"{nameof(DownloadAllFuels)}() - RETRIES left = {_fuelRetries}");
                        DownloadAllFuels(null);
                        return;
                    }
                }
                else
                    _messenger.Publish(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.FuelsLoaded, $""));

                // On Windows a successful fuel download is followed by the info-service download,
                // and a failed one is only logged so start-up continues; other platforms report
                // Saved or NotSavedNoMemory.
                if (_utilInfo.RuntimePlatform == e_RuntimePlatform.Windows)
                {
                    LogI($"{nameof(DownloadAllFuels)}() - !! {AnaSrv?.FuelsValid.Count} !!");

                    if (success)
                    {
                        _messenger.Publish(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Saved, $""));

                        var success2 = await DownloadInfoService();

                        if (success2) { LogI($"Y: Download Info Service!"); }
                        else          { LogE($"F: Download Info Service"); }
                    }
                    else
                    {
                        // Try to continue without failing out on start-up
                        LogE($"F: Download Fuels");
                    }
                }
                else
                {
                    _messenger.Publish(new MessagePrefsChanged(this, success ? MessagePrefsChanged.e_PrefStatus.Saved : MessagePrefsChanged.e_PrefStatus.NotSavedNoMemory, $""));
                }
                Busy = false;
            }
            catch (Exception ex) { LogE($"{nameof(DownloadAllFuels)}()", ex); Busy = false; }
        }

        /// <summary>
        /// Runs AnaSensors on a pool thread and blocks there on Result; a fault comes back through
        /// the awaited Task.Run wrapped in an AggregateException.
        /// </summary>
        public async Task<bool> DownloadAllSensors()
        {
            bool result = false;
            await Task.Run(() =>
            {
                result = AnaSrv.AnaSensors(_analysisCts.Token).Result;
            });
            return result;
        }

        #endregion
        #region Analysis / Alarm
        /// <summary>
        /// Update Fuel of Analyzer after a dialog with user
        /// </summary>
        /// <param name="fuelEdited"></param>
        /// <returns></returns>
        public async Task<bool> UpdateFuel(FuelLib fuelEdited, byte pattern)
        {
            return await SaveFuel(fuelEdited, pattern);
        }

        /// <summary>
        /// Update Operators of Analyzer after a dialog with user
        /// </summary>
        /// <param name="ops"></param>
        /// <returns></returns>
        public async Task<bool> UpdateOperators(ObservableCollection<Operator> ops)
        {
            return await SaveOperators(ops);
        }

        /// <summary>
        /// Update Alarms of Analyzer after a dialog with user
        /// </summary>
        /// <param name="alarms"></param>
        /// <returns></returns>
        public async Task<bool> UpdateAlarms(Alarms alarms)
        {
            // Writes the alarms in two segments through EnableSensorAlarms; see that method for
            // when it returns true.
            return await EnableSensorAlarms(alarms);
        }
        #endregion
        #region Analysis / Info Service
        /// <summary>
        /// Info service
        /// </summary>
        /// <returns></returns>
        public Task<bool> DownloadInfoService()
        {
            try
            {
                LogI($"DownloadInfoService");
                // As in AnalysisDownload1, only a synchronous throw while the task is returned
                // becomes false; a later fault stays in the task.
                return AnaSrv.AnaInfoservice(_analysisCts.Token);
            }
            catch (Exception ex)
            {
                LogE($"Failed EventDownload service", ex);
                return Task.FromResult(false);
            }
        }
        #endregion
        #endregion
    }
}
