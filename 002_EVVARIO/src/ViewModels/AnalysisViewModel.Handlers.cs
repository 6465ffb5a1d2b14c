/*
 * Drives the analysis screen's reactions to analyzer and session events. It maps H2 session steps
 * to localized status text, mirrors the data-logger state into bindable properties, and runs a
 * background countdown task between data-logger samples. It also handles alarm acknowledgement,
 * chart series and config persistence, forced autozero, and sample-note flags.
 * UpdateDataLoggerStatus owns the countdown task's lifecycle: it cancels and waits for the
 * previous ticker before creating a new token source, because the ticker polls the shared
 * _cancellation field. The private logging helpers prefix each message with the calling member's
 * name, or with an explicit tag when one is passed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;

using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K2.Data.Analyzer;

using EVVARIO.Functions;
using static EVVARIO.Functions.Prefs;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Models.Charts;
using EVVARIO.Services;

namespace EVVARIO.ViewModels
{
    public partial class AnalysisViewModel : BaseContentViewModel<AnalysisViewModelParameter>
    {
        /// <summary>
        /// The three autozero steps share one localized base text; autozero1 and autozero2 add an
        /// English suffix so the two variants can be told apart on screen.
        /// </summary>
        string GetStepDescription(K2LibSessionManager.H2Steps step)
        {
            switch (step)
            {
                case K2LibSessionManager.H2Steps.autozero3:
                    return LanguageManager.Instance[H2StepTexts.ANA_EXIT_FLOW_ADJUST, false];

                case K2LibSessionManager.H2Steps.autozero1:
                    return LanguageManager.Instance[H2StepTexts.ANA_EXIT_FLOW_ADJUST, false] + " - autozero";

                case K2LibSessionManager.H2Steps.autozero2:
                    return LanguageManager.Instance[H2StepTexts.ANA_EXIT_FLOW_ADJUST, false] + " - forced autozero";

                case K2LibSessionManager.H2Steps.Datalogger:
                case K2LibSessionManager.H2Steps.Done:
                    return LanguageManager.Instance[H2StepTexts.ANA_READY, false];

                case K2LibSessionManager.H2Steps.Pause:
                case K2LibSessionManager.H2Steps.L2:
                    return LanguageManager.Instance[H2StepTexts.ANA_FLOWING, false];

                case K2LibSessionManager.H2Steps.CleanL1L2:
                    return LanguageManager.Instance[H2StepTexts.ANA_VENT, false];

                case K2LibSessionManager.H2Steps.Clean:
                    return LanguageManager.Instance[H2StepTexts.ANA_SAMPLE_PREP, false];

                // Any step not listed, including ones added to the enum later, yields an empty
                // string rather than throwing.
                default:
                    return "";
            }
        }

        /// <summary>
        /// Refreshes the data-logger statistics text, restarts the countdown ticker when a new
        /// sample arrives, and on a state change re-raises every dependent binding. Any exception
        /// is logged and swallowed, so a failure leaves the previous UI state in place.
        /// </summary>
        void UpdateDataLoggerStatus()
        {
            try
            {
                // The field is read once so that every check below works on the same DataOutput
                // instance, even if the field is replaced meanwhile.
                var ana = _dataOutput;

                if (ana == null)
                {
                    DataLoggerStatistics = "";
                    return;
                }

                // The statistics line appears only for data-logger analyses that are not Idle, for
                // example "Samples: 12  Next: 5s"; every other case clears it.
                if (_SessionService.AnaSrv.AnalysisIsDataLogger == true
                    && ana.DataLoggerRealWorldStatus != DataOutput.e_DataLoggerSimplifiedState.Idle)
                {
                    string statNow = string.Format("Samples: {0}  Next: {1}s", ana.DataLoggerSamplesAcquiredCount, ana.DataLoggerCountdownSeconds);

                    DataLoggerStatistics = statNow;
                }
                else
                {
                    DataLoggerStatistics = "";
                }

                if (_SessionService.AnaSrv.AnalysisIsDataLogger == true)
                {
                    try
                    {
                        // The ticker restarts only when the acquired-sample count changes, and
                        // _lastUpdate marks that moment, so the countdown is measured from the
                        // latest sample.
                        if (ana.DataLoggerSamplesAcquiredCount != _sampleCount)
                        {
                            _sampleCount = ana.DataLoggerSamplesAcquiredCount;
                            _lastUpdate = DateTime.Now;
                            _samplePeriodSeconds = ana.DataLoggerPeriodSeconds;

                            // With a period of 1 s or less no ticker is started and any running
                            // ticker is left alone; only the stored count, time and period change.
                            if (ana.DataLoggerPeriodSeconds > 1)
                            {
                                // The old ticker must finish before _cancellation is replaced,
                                // because the ticker reads the field on every loop; with a fresh,
                                // uncancelled source in place, the old loop would keep running
                                // alongside the new one.
                                j_CTS_SignalAndWait();
                                _cancellation = new CancellationTokenSource();
                                _backgroundTask = Task.Run(j_BGWK_Ticker, _cancellation.Token);
                            }
                        }
                    }
                    catch { }
                }

                // Everything below runs only on a transition of the real-world state, so repeated
                // calls in the same state cost nothing beyond the statistics update.
                if (_dataLoggerState != ana.DataLoggerRealWorldStatus)
                {
                    DLW(string.Format("{0}>{1}", _dataLoggerState, ana.DataLoggerRealWorldStatus), "DLog_KCB");

                    _dataLoggerState = ana.DataLoggerRealWorldStatus;

                    RaisePropertyChanged(() => StartPauseAnalysisText);
                    RaisePropertyChanged(() => StartPauseAnalysisIcon);
                    RaisePropertyChanged(() => ImportButtonEnabled);
                    RaisePropertyChanged(() => PrintSupportedByAna);
                    RaisePropertyChanged(() => SampleNotesCurrent);

                    LogoVisible = (ana.DataLoggerRealWorldStatus == DataOutput.e_DataLoggerSimplifiedState.Idle);
                    // The header icon shows only when the logo is hidden and the logger is Running
                    // or Paused, so it stays hidden for WaitingToPause.
                    MultiPurposeHeaderIconVisible = (LogoVisible == false && (ana.DataLoggerRealWorldStatus == DataOutput.e_DataLoggerSimplifiedState.Running || ana.DataLoggerRealWorldStatus == DataOutput.e_DataLoggerSimplifiedState.Paused));

                    // Leaving the background-task phase (Idle, WaitingToPause or Running) clears
                    // the flag once and re-checks note availability without awaiting it.
                    if (_backgroundTaskActive == true
                        && (ana.DataLoggerRealWorldStatus == DataOutput.e_DataLoggerSimplifiedState.Idle
                        || ana.DataLoggerRealWorldStatus == DataOutput.e_DataLoggerSimplifiedState.WaitingToPause
                        || ana.DataLoggerRealWorldStatus == DataOutput.e_DataLoggerSimplifiedState.Running))
                    {
                        _backgroundTaskActive = false;
                        _ = IsSampleNotesAvailable();
                    }

                    SampleNotesEnabled = SampleNotesAllowed();
                }
            }
            catch (Exception ex)
            {
                DL_E("Err", ex, "DLog_KCB");
            }
        }

        /// <summary>
        /// Polls every 200 ms until cancelled or until the sample period has elapsed since
        /// _lastUpdate. While time remains it only logs the countdown. A null DataOutput makes it
        /// wait, and exceptions are logged while the loop continues.
        /// </summary>
        void j_BGWK_Ticker()
        {
            while (_cancellation.IsCancellationRequested == false)
            {
                try
                {
                    var ana = _dataOutput;

                    if (ana == null)
                    {
                        Thread.Sleep(200);
                        continue;
                    }

                    var timMe = DateTime.Now - _lastUpdate;
                    // Elapsed time is truncated to whole seconds: with a 10 s period and 3.7 s
                    // elapsed, timForBg is 3 and timUntilNextMeas is 7.
                    int timForBg = ((int)timMe.TotalSeconds);
                    int timUntilNextMeas = ((int)_samplePeriodSeconds) - timForBg;

                    if (timUntilNextMeas < 0)
                        timUntilNextMeas = 0;

                    // Once the remaining time reaches zero (negative values are clamped above),
                    // the loop ends on its own without any cancellation.
                    if (timUntilNextMeas > 0)
                    {
                        I("Countdown " + timForBg.ToString() + " sec since last meas " + _samplePeriodSeconds.ToString() + " sec period, remaining " + this.DataLoggerStatistics, "DLog_BGWK");
                    }
                    else
                    {
                        break;
                    }

                    Thread.Sleep(200);
                }
                catch (Exception ex)
                {
                    DL_E("Err", ex, "DLog_BGWK");
                }
            }
        }

        /// <summary>
        /// Blocks the calling thread, polling every 50 ms, until the current ticker has completed.
        /// It does nothing if no ticker was ever started.
        /// </summary>
        void j_CTS_SignalAndWait()
        {
            if (_backgroundTask != null)
            {
                _cancellation?.Cancel();

                while (_backgroundTask.IsCompleted == false)
                {
                    DLW("Background countdown completed", "DLog_CTS");

                    Thread.Sleep(50);
                }
            }
        }

        void OnPrintingProgress(MessageProgressPrinting m)
        {
            try
            {
                I("Printing " + m?.ToString() + " progress " + _SessionService.Stage.ToString(), "ANA_PRNPRG/DE");

                // A finished print job (100 %) triggers a fresh, unawaited sample-notes
                // availability check.
                if (m.Progress == 100)
                {
                    _ = IsSampleNotesAvailable();
                }
            }
            catch (Exception ex)
            {
                DL_E("ANA_PRNPRG/E", ex, "ANA_PRNPRG/DE");
            }
        }

        protected override void SessionChangedBase(MessageSessionStageChanged m)
        {
            try
            {
                base.SessionChangedBase(m);

                // Any stage other than Print releases the print button's busy state.
                if (m.Stage != e_SessionStage.Print)
                    this.PrintButtonBusy = false;

                _ = IsSampleNotesAvailable();
            }
            catch (Exception ex)
            {
                DL_E("Err", ex, "DLog_SCB");
            }
        }

        void OnPumpResponse(MessagePumpResponse m)
        {
            // The pump command's busy flag is cleared on any response, and the button text is
            // re-read.
            PumpButtonBusy = false;
            RaisePropertyChanged(() => PumpButtonText);
        }

        /// <summary>
        /// Because the tag is the CallerMemberName parameter, a second argument given by the caller
        /// (such as "DLog_KCB") replaces the method name as the message prefix.
        /// </summary>
        private void DL(string into, [CallerMemberName] String memberNameMtd = "ANA_D")
        {
            Logger.D(memberNameMtd + " " + into, "---");
        }

        private void I(string into, [CallerMemberName] String memberNameMtd = "ANA_I")
        {
            Logger.I(memberNameMtd + " " + into, "---");
        }

        private void DLW(string into, [CallerMemberName] String memberNameMtd = "ANA_W")
        {
            Logger.W(memberNameMtd + " " + into, "---");
        }

        private void DL_E(string into, Exception exception = null, [CallerMemberName] String memberNameMtd = "ANA_E")
        {
            Logger.E(memberNameMtd + " " + into, exception, "---");
        }

        void handle_MessageTranslation(MessageTranslation m)
        {
            PromptToast(m.MessageStr);
        }

        void HandleLinesOverlay()
        {
            Charts = true;
        }

        void HandleTiles()
        {
            Charts = false;
        }

        void AddChartSeries(ChartSeriesConfig series)
        {
            try
            {
                // Each add is persisted right away through the save command, so the stored series
                // list follows the UI.
                ChartLinesChoosen.Add(series);
                SaveChartSeriesConfigCommand.Execute();
            }
            catch (Exception ex)
            {
                DL_E("Err", ex, "ANA_SERADD");
            }
        }

        void RemoveChartSeries(ChartSeriesConfig series)
        {
            try
            {
                ChartLinesChoosen.Remove(series);
                SaveChartSeriesConfigCommand.Execute();
            }
            catch (Exception ex)
            {
                DL_E("Err", ex, "ANA_SERDEL");
            }
        }

        void SaveChartSeriesConfig()
        {
            try
            {
                // Stores the chosen series as one serialized string preference; a failure is only
                // logged.
                _Prefs.Set<APP_CHART_SERIES>(APP_CHART_SERIES.SeriesToString(ChartLinesChoosen));
            }
            catch (Exception ex)
            {
                DL_E("Err", ex, "ANA_SERSAVE");
            }
        }

        void SaveChartConfigToPrefs()
        {
            try
            {
                // Stores the chart configuration as one serialized string preference; a failure is
                // only logged.
                _Prefs.Set<APP_CHART_CONFIG>(APP_CHART_CONFIG.ConfigToString(ChartConfig));
            }
            catch (Exception ex)
            {
                DL_E("Err", ex, "ANA_CFGSAVE");
            }
        }

        void ToggleChartsRealtime()
        {
            try
            {
                // The flag is private, so the three properties derived from it must be raised by
                // hand to refresh the icon, the state and the tooltip.
                _chartsRealTimeEnabled = !_chartsRealTimeEnabled;

                RaisePropertyChanged(() => ChartsRealtimeIcon);
                RaisePropertyChanged(() => ChartsRealTimeEnabled);
                RaisePropertyChanged(() => ChartsRealtimeTooltip);
            }
            catch (Exception ex)
            {
                DL_E("Err", ex, "ANA_RTTOGGLE");
            }
        }

        /// <summary>
        /// Clears the displayed alarm in every case. A non-blank tag is also recorded as disabled:
        /// a new tag is added as a new AlarmTriggered, and an existing entry goes through
        /// DisableAlarm.
        /// </summary>
        void AcknowledgeAlarm(string tag)
        {
            try
            {
                Alarmed = false;
                AlarmDescription = "";
                AlarmTag = "";

                if (!string.IsNullOrWhiteSpace(tag))
                {
                    _alarmsTriggered.AddOrUpdate(tag, new AlarmTriggered(tag, true, true), DisableAlarm);
                }
            }
            catch (Exception ex)
            {
                DL_E("Err", ex, "ANA_ALMACK");
            }
        }

        /// <summary>
        /// Update callback for AddOrUpdate: it mutates and returns the existing entry instead of
        /// creating a new one, so references already held to it see Disabled set.
        /// </summary>
        AlarmTriggered DisableAlarm(string tag, AlarmTriggered existing)
        {
            try
            {
                existing.Disabled = true;
            }
            catch (Exception ex)
            {
                DL_E("Err", ex, "ANA_ALMDIS");
            }

            return existing;
        }

        void ForceAutozero()
        {
            const string AFA = "AFA";

            try
            {
                I("Force autozero requested", AFA);

                // The control is disabled before the session call, so it stays disabled even if
                // the call throws.
                ForceAutozeroEnabled = false;

                BaseContentViewModel._SessionService.AutozeroH2ForcedStart();
            }
            catch (Exception excep)
            {
                DL_E("Err", excep, AFA);
            }
        }

        void SampleNotesSave()
        {
            try
            {
                string strMsg
                    = "SampleNotesSave requested, ParamData has "
                    + _parameter.SampleNotes1Based?.Count.ToString();

                I(strMsg, "ANA_SNS");

                // Only on Windows is SampleNotesSaving set; on other platforms the method only
                // logs.
                if (_UtilInfo.RuntimePlatform == e_RuntimePlatform.Windows)   // Don't crash under iOS
                {
                    SampleNotesSaving = true;
                }
            }
            catch (Exception ex)
            {
                DL_E("Failed to save note", ex, "ANA_SNS");
            }
        }

        void SampleNotesCancel()
        {
            try
            {
                string strMsg
                    = "SampleNotesSave requested, ParamData has "
                    + _parameter.SampleNotes1Based?.Count.ToString();

                I(strMsg, "ANA_SNS");

                if (_UtilInfo.RuntimePlatform == e_RuntimePlatform.Windows)   // Don't crash under iOS
                {
                    // Clears the saving flag, again only on Windows.
                    SampleNotesSaving = false;
                }
            }
            catch (Exception ex)
            {
                DL_E("Failed to save note", ex, "ANA_SNS");
            }
        }
    }
}
