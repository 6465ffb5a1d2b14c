/*
 * Binds the analysis page's commands and turns each analyzer snapshot message into screen state.
 * Update is the main path. It stores the snapshot and replaces or adds measures, then recomputes
 * alarms from _alarmsTriggered and trims and extends the time-limited chart buffer. It also tracks
 * the automatic analysis start and finish in _parameter and builds the chart series list once.
 * Finally it sets the autozero, clean, L1/L2 and H2 cycle indicators. HandleAutoZeroing clears
 * ForceAutozeroEnabled, and the next snapshot in Update sets it again. SetRandomTestValue and
 * GetRandom fill measures with test values near fixed bases.
 */
using AASW08_Lib.Core;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using AASW08_Lib.Core.K2.Data.Analyzer;
using EVVARIO.Functions;
using static EVVARIO.Functions.Prefs;
using EVVARIO.Models;
using EVVARIO.Models.Charts;
using EVVARIO.Services;
using Microsoft.AppCenter.Analytics;
using MvvmCross.Commands;
using Newtonsoft.Json;
using MITEVEX.Lang.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace EVVARIO.ViewModels
{
    public partial class AnalysisViewModel : BaseContentViewModel<AnalysisViewModelParameter>
    {
        #region Command

        /// <summary>
        /// Each of these properties builds a new command object on every read, so no command keeps
        /// state between uses.
        /// </summary>
        public MvxAsyncCommand PumpToggleCommand => new MvxAsyncCommand(TapPump);

        public IMvxCommand<CSVClientSettings> StartPauseAnalysisCommand => new MvxCommand<CSVClientSettings>(OnMeasureTextClick);

        public IMvxCommand<ChartSeriesConfig> AddChartSeriesConfigCommand => new MvxCommand<ChartSeriesConfig>(config =>
        {
            try
            {
                AddChartSeries(config);
            }
            catch (Exception ex)
            {
                DL_E(global::aytn.f.a("Z" + "" + "Z" + "" + "Z", 2721, 1183), ex);
            }
        });

        public IMvxCommand<ChartSeriesConfig> RemoveChartSeriesConfigCommand => new MvxCommand<ChartSeriesConfig>(config =>
        {
            try
            {
                RemoveChartSeries(config);
            }
            catch (Exception ex)
            {
                DL_E(global::aytn.f.a("", 16361, 54678), ex);
            }
        });

        public IMvxCommand SaveChartSeriesConfigCommand => new MvxCommand(SaveChartSeriesConfig);

        /// <summary>
        /// Saves the chart configuration and the current real-time frame. That frame later bounds
        /// the chart buffer trimmed in Update.
        /// </summary>
        public ICommand SaveChartConfig => new MvxCommand(() => { SaveChartConfigToPrefs(); _Prefs.Set<APP_CHART_TIME_FRAME_MINUTES>(ChartRealTimeFrameMinutes); });

        public IMvxCommand ChartsRealTimeToggle => new MvxCommand(() =>
        {
            Charts = !Charts;
        });

        public IMvxCommand<string> AlarmResetCommand => new MvxCommand<string>((AlarmReset) => {
            try
            {
                // Track Event Alarm Reset
                Analytics.TrackEvent(string.Format(global::aytn.f.a("", 17261, 8532), _UtilInfo.GetVersionNumber(), Constants.PRODUCT_CODE(_UtilInfo.RuntimePlatform)));

                AcknowledgeAlarm(AlarmReset);
            }
            catch (Exception ex)
            {
                DL_E(global::aytn.f.a("", 13087, 17133), ex);
            }
        });
             
        /// <summary>
        /// Sets ForceAutozeroEnabled before the work and runs ForceAutozero on a thread-pool task.
        /// The inner body has its own catch, so the outer catch only sees errors raised outside it.
        /// </summary>
        public ICommand ForceAutozeroCommand => new MvxCommand(async () =>
        {
            try
            {
                ForceAutozeroEnabled = true;
                PromptToast(LanguageManager.Instance[2899]);

                await Task.Run(async () => {
                    try
                    {
                        // Track Event Force AutoZero H2Total
                        Analytics.TrackEvent(string.Format(global::aytn.f.a("", 3538, 52317), _UtilInfo.GetVersionNumber(), Constants.PRODUCT_CODE(_UtilInfo.RuntimePlatform)));

                        ForceAutozero();
                        bool success = true;
                        if (!success)
                        {
                            ForceAutozeroEnabled = false;
                            PromptToast(LanguageManager.Instance[375]);
                        }
                    }
                    catch (Exception ex)
                    {
                        DL_E(global::aytn.f.a("Z" + "ZZ" + "" + "", 46225, 53898), ex, global::aytn.f.a("Z" + "ZZZ" + "", 27598, 17469));
                    }
                });
            }
            catch (Exception ex)
            {
                DL_E(global::aytn.f.a("", 788, 30353), ex, global::aytn.f.a("Z" + "ZZ" + "", 58470, 16802));
            }
        });

        public ICommand SampleNotesCommand => new MvxCommand(() =>
        {
            try
            {
                // Only an empty string counts as no note. A null SampleNotesCurrent is not equal
                // to "" and opens the popup.
                if (SampleNotesCurrent == "")
                {
                    PromptToast(LanguageManager.Instance[486]);
                }
                else
                {
                    // Track Event Sample Notes Command Update
                    Analytics.TrackEvent(string.Format(global::aytn.f.a("", 31410, 47291), _UtilInfo.GetVersionNumber(), Constants.PRODUCT_CODE(_UtilInfo.RuntimePlatform)));

                    TapOpenSamplePopup();
                }
            }
            catch (Exception ex)
            {
                DL_E(global::aytn.f.a("", 50425, 24501), ex);
            }
        });

        public ICommand SampleNotesSaveCommand => new MvxCommand(() =>
        {
            try
            {
                SampleNotesSave();
            }
            catch (Exception ex)
            {
                DL_E(global::aytn.f.a("Z" + "ZZ" + "" + "", 47243, 39368), ex);
            }
        });

        public override IMvxCommand NavBarIconCommand => new MvxCommand(async () =>
        {
            // While any sample note is stored, the icon opens the notes popup instead of closing
            // the page.
            if (_parameter.SampleNotes1Based.Count > 0)
            {
                TapOpenSamplePopup();
                return;
            }

            await NavigationService.Close(this);
        });

        /// <summary>
        /// After a manual save, the note is keyed by the number of notes already stored: with two
        /// notes stored, the new one goes under key 2. Otherwise it goes under the family's
        /// average-sample number.
        /// </summary>
        private void NotesSaving(string saving)
        {
            if (_parameter.ManualAnalysisSaved)
            {
                _parameter.SampleNotes1Based[(uint)_parameter.SampleNotes1Based.Count] = saving;
                return;
        }
            _parameter.SampleNotes1Based[Sample.GetAVGNumber(Family)] = saving;
        }
        #endregion Command

        #region Functions

        /// <summary>
        /// Gathers the page, session, data logger and analysis flags into one string for log lines.
        /// The null-conditional reads let it run before the session service or the notes dictionary
        /// exist.
        /// </summary>
        private string DebugState
        {
            get
            {
                return string.Format(global::f.a("", 62756), _parameter.Disappearing, _parameter.FirstStart, _parameter.Saving, _parameter.Saved, _parameter.SampleNotes1Based?.Count, _SessionService?.Stage, IsPc, _backgroundTaskActive, _SessionService?.AnaSrv?.DataLoggerMode, _dataLoggerState, _parameter.AutomaticAnalysisStarted, _parameter.AutomaticAnalysisFinished, _parameter.ManualAnalysisSaved);
            }
        }

        /// <summary>
        /// Calculates a number by chance
        /// </summary>
        private int GetRandom()
        {
            // Returns +1 or -1 with about equal chance, used as the sign of the offsets below.
            return new Random().NextDouble() > 0.5 ? 1 : -1;
        }

        /// <summary>
        /// Just for debugging system.
        /// </summary>
        private void SetRandomTestValue(PrintMeasure measure)
        {
            DL_E(global::f.a("", 58589) + measure.Name + global::f.a("", 57631) + measure.Value + measure.Unit + global::f.a("", 58254) + measure.Description, null, global::f.a("", 61604));

            // Each listed name gets a base value plus a random offset. A plain offset stays within
            // ±1 of the base (80 gives 79 to 81), one scaled by 0.1 stays within ±0.1, and one
            // scaled by 0.01 within ±0.01. Names not listed keep their value.
            string name = measure.Name;
            if (name == global::f.a("", 57519))
                measure.Value = (80 + new Random().NextDouble() * GetRandom()).ToString(global::f.a("", 61781));
            else if (name == global::f.a("", 61822))
                measure.Value = (20 + new Random().NextDouble() * GetRandom() * 0.1).ToString(global::f.a("", 61781));
            else if (name == global::f.a("", 62773))
                measure.Value = (16 + new Random().NextDouble() * GetRandom() * 0.1).ToString(global::f.a("", 61781));
            else if (name == global::f.a("", 62430))
                measure.Value = (2.4 + new Random().NextDouble() * GetRandom() * 0.1).ToString(global::f.a("", 61781));
            else if (name == global::f.a("", 62909))
                measure.Value = (25 + new Random().NextDouble() * GetRandom()).ToString(global::f.a("", 61298));
            else if (name == global::f.a("", 63530))
                measure.Value = (121 + new Random().NextDouble() * GetRandom()).ToString(global::f.a("", 61298));
            else if (name == global::f.a("", 63423))
                measure.Value = global::f.a("", 58752);
            else if (name == global::f.a("", 59533))
                measure.Value = (4.86 + new Random().NextDouble() * GetRandom() * 0.01).ToString(global::f.a("", 59000));
            else if (name == global::f.a("", 60950))
                measure.Value = (59 + new Random().NextDouble() * GetRandom()).ToString(global::f.a("", 61781));
            else if (name == global::f.a("", 57691))
                measure.Value = (9.6 + new Random().NextDouble() * GetRandom() * 0.1).ToString(global::f.a("", 61781));
            else if (name == global::f.a("", 57957))
                measure.Value = (90.4 + new Random().NextDouble() * GetRandom() * 0.1).ToString(global::f.a("", 61781));
            else if (name == global::f.a("", 62382))
                measure.Value = (90.4 + new Random().NextDouble() * GetRandom() * 0.1).ToString(global::f.a("", 61781));
            else if (name == global::f.a("", 63500))
                measure.Value = (59.4 + new Random().NextDouble() * GetRandom()).ToString(global::f.a("", 61781));
        }

        /// <summary>
        /// Handles one snapshot. Any exception is logged, and the rest of that snapshot's
        /// processing is skipped, leaving earlier state in place.
        /// </summary>
        private void Update(MessageSnapResponse message)
        {
            try
            {
                bool added = false;

                _dataOutput = message.Snap;

                I(global::aytn.f.a("" + "" + "ZZZ", 32701, 34812)
                     + string.Format(global::aytn.f.a("ZZZ" + "Z", 12058, 16899), _dataOutput.DataLoggerRealWorldStatus)
                     + string.Format(global::aytn.f.a("", 60390, 16702), _dataOutput.DataLoggerSamplesAcquiredCount, _dataOutput.DataLoggerSamplesToAcquireCount)
                     + string.Format(global::aytn.f.a("", 52287, 5717), _dataOutput.DataLoggerCountdownSeconds, _dataOutput.DataLoggerPeriodSeconds), global::f.a("", 59433));

                // HandleAutoZeroing clears ForceAutozeroEnabled, and the next snapshot sets it
                // back to true.
                if (!ForceAutozeroEnabled)
                {
                    DL_E(global::f.a("", 59988), null, global::f.a("", 59433));
                    ForceAutozeroEnabled = true;
                }

                // A snapshot without print report data gives an empty dictionary. No measures
                // change, the alarm is cleared, and a chart point is still built from the empty
                // set.
                var measures = message.Snap.PrintReportData?.GetSnapPrintMeasures() ?? new Dictionary<string, PrintMeasure>();

                foreach (var measure in measures)
                {
                    if (!measure.Value.HideOnScreen)
                    {
                        UISafe(() =>
                        {
                            // Measures are matched by Name, so a known measure is replaced at its
                            // position on screen and a new name is appended.
                            var shown = Measures.FirstOrDefault(m => m.Name == measure.Value.Name);
                            if (shown == null)
                                Measures.Add(measure.Value);
                            else
                                Measures[Measures.IndexOf(shown)] = measure.Value;
                        }, true);

                        // For H2 analyzers, alarms are evaluated only once autozero is done, so
                        // earlier readings never raise one. Other analyzers are checked on every
                        // snapshot.
                        if (!H2AnyKind || message.Snap.DataLoggerAutoZeroDone)
                        {
                            // A new entry takes the current alarmed flag with Disabled false. An
                            // existing one only updates IsActive, so a Disabled flag set elsewhere
                            // survives later snapshots.
                            var alarm = _alarmsTriggered.AddOrUpdate(measure.Key, new AlarmTriggered(measure.Key, measure.Value.Alarmed, false), (key, existingMeasure) => { existingMeasure.IsActive = measure.Value.Alarmed; return existingMeasure; });
                            // When several measures alarm, the description and tag of the last one
                            // in dictionary order are shown.
                            if (alarm.IsActive && !alarm.Disabled)
                            {
                                added = true;
                                Alarmed = true;
                                AlarmDescription = measure.Value.Description;
                                AlarmTag = measure.Key;
                            }
                        }
                    }
                }

                if (!added)
                {
                    Alarmed = false;
                    AlarmDescription = "";
                    AlarmTag = "";
                }
                
                int ChartTimeFrame = _Prefs.Get<APP_CHART_TIME_FRAME_MINUTES>(1);
                // The buffer is in arrival order, so trimming from the head stops at the first
                // point inside the frame. With a 1-minute frame, a 90-second-old point is dropped
                // and a 30-second-old one stops the loop. 1 is the fallback passed to the
                // preference read.
                while (_chartBuffer.TryPeek(out var oldest))
                {
                    var age = DateTime.Now - oldest.Date;
                    if (age.TotalMinutes > ChartTimeFrame)
                        _chartBuffer.TryDequeue(out _);
                    else
                        break;
                }
                _chartBufferLast = new ChartPoint(measures);
                _chartBuffer.Enqueue(_chartBufferLast);
                RaisePropertyChanged(() => ChartBufferLast);

                // A Running logger marks the automatic analysis as started and not finished, which
                // re-arms the one-time finish handling below.
                if (message.Snap.DataLoggerRealWorldStatus == DataOutput.e_DataLoggerSimplifiedState.Running)
                {
                    _parameter.AutomaticAnalysisStarted = true;
                    _parameter.AutomaticAnalysisFinished = false;
                }
                else
                {
                    // && binds tighter than ||. The run therefore counts as finished when every
                    // sample is acquired with the countdown at 0 (for example 10 of 10 and 0 s),
                    // or when the end date has expired. It also needs a started run on a visible
                    // page.
                    if (!_parameter.Disappearing && _parameter.AutomaticAnalysisStarted && (message.Snap.DataLoggerSamplesToAcquireCount == message.Snap.DataLoggerSamplesAcquiredCount && message.Snap.DataLoggerCountdownSeconds == 0 || message.EndDateExpired))
                    {
                        // AutomaticAnalysisFinished latches, so the note reset and property
                        // refresh happen once per run even though later snapshots keep matching.
                        if (!_parameter.AutomaticAnalysisFinished)
                        {
                            _parameter.AutomaticAnalysisFinished = true;

                            _parameter.SampleNotes1Based[Sample.GetAVGNumber(Family)] = "";
                            RaisePropertyChanged(() => StartPauseAnalysisText);
                            RaisePropertyChanged(() => StartPauseAnalysisIcon);
                            RaisePropertyChanged(() => ImportButtonEnabled);
                            RaisePropertyChanged(() => PrintSupportedByAna);
                            SampleNotesEnabled = SampleNotesAllowed();
                            RaisePropertyChanged(() => SampleNotesCurrent);
                        }
                    }
                }
                UpdateDataLoggerStatus();

                // The series list is built once, from the non-hidden measures on screen at that
                // moment. Later snapshots add no series for new measures.
                if (_chartLinesAll == null)
                {
                    this._chartLinesAll = new ObservableCollection<ChartSeriesConfig>();
                    foreach (var measure in Measures)
                    {
                        if (!measure.HideOnScreen)
                        {
                            this._chartLinesAll.Add(new ChartSeriesConfig(measure.Name, measure.Description, measure.Unit));
                        }
                    }

                    UISafe(() => UpdateChartLines(), false);
                    RaisePropertyChanged(() => ChartLinesAll);
                    RaisePropertyChanged(() => ChartButtonEnabled);
                }

                RaisePropertyChanged(() => PumpButtonEnabled);

                //Switch to auto CSV mode logger btn update
                if (message.EndDateExpired)
                {
                    RaisePropertyChanged(() => StartPauseAnalysisText);
                    RaisePropertyChanged(() => StartPauseAnalysisIcon);
                    RaisePropertyChanged(() => CsvOn);
                }

                // The autozero and clean indicators apply to H2 analyzers and to K2 in periodic
                // data logger mode. The autozero state is shown first, the clean state only once
                // autozero is done, and nothing once both are done.
                if (H2AnyKind || (_SessionService?.AnaSrv?.Family == e_AnalyzerType.K2 && _SessionService?.AnaSrv?.DataLoggerMode == e_DataLoggerModesU.PERIODIC))
                {
                    if (!message.Snap.DataLoggerAutoZeroDone)
                    {
                        // Without H2 statistics, the previous _autoZeroFailed value, which
                        // HandleAutoZeroing may have set, is kept.
                        if (message.H2Stats != null)
                        {
                            if (message.H2Stats.CurrentStep == K2LibSessionManager.H2Steps.autozero1)
                                _autoZeroFailed = true;
                            else
                                _autoZeroFailed = false;
                        }

                        AZeroCleanIcon = "&#xf253;";
                        if (_autoZeroFailed)
                            AZeroCleanTooltip = LanguageManager.Instance[1657] + " (" + LanguageManager.Instance[2901];
                        else
                            AZeroCleanTooltip = LanguageManager.Instance[3266];
                    }
                    else if (!message.Snap.DataLoggerCleanDone)
                    {
                        AZeroCleanIcon = "&#xf0e7;";
                        AZeroCleanTooltip = LanguageManager.Instance[3267];
                    }
                    else
                    {
                        AZeroCleanIcon = null;
                        AZeroCleanTooltip = "";
                    }
                    
                    // L1 takes precedence when both flags are set.
                    if (message.Snap.DataLoggerL1)
                        StatusL1L2 = "L1";
                    else if (message.Snap.DataLoggerL2)
                        StatusL1L2 = "L2";
                    else
                        StatusL1L2 = "";
                }
                
                //H2
                if (message.H2Stats != null)
                {
                    // The values are joined as they are: minutes then seconds, and current then
                    // total cycles, so cycle 2 of 5 shows as 2/5.
                    H2TotalTime = message.H2Stats.Minutes + ":" + message.H2Stats.Seconds;
                    H2Stage = GetStepDescription(message.H2Stats.CurrentStep).ToLowerInvariant();
                    H2Cycles = message.H2Stats.CurrentCycle + "/" + message.H2Stats.TotalCycles;

                    // _h2Step records only Idle versus non-Idle transitions. Returning to Idle
                    // from a run raises the completion alert with the CSV path once; _h2Step is
                    // then Idle, so later Idle snapshots don't match.
                    if (message.H2Stats.CurrentStep == K2LibSessionManager.H2Steps.Idle && _h2Step != K2LibSessionManager.H2Steps.Idle)
                    {
                        I(global::f.a("", 62671), global::f.a("", 59433));
                        _h2Step = message.H2Stats.CurrentStep;
                        RaisePropertyChanged(() => StartPauseAnalysisText);
                        RaisePropertyChanged(() => StartPauseAnalysisIcon);
                        PromptDisplayNonBlocking(new AlertMessage(LanguageManager.Instance[2900], LanguageManager.Instance[242] + "t -p" + Environment.NewLine + _SessionService.CsvPath, LanguageManager.Instance[180], false));
                    }

                    // Entering a run from Idle only refreshes the start/pause button.
                    if (message.H2Stats.CurrentStep != K2LibSessionManager.H2Steps.Idle && _h2Step == K2LibSessionManager.H2Steps.Idle) 
                    {
                        _h2Step = message.H2Stats.CurrentStep;
                        RaisePropertyChanged(() => StartPauseAnalysisText);
                        RaisePropertyChanged(() => StartPauseAnalysisIcon);
                    }
                }
                else
                {
                    H2TotalTime = "";
                    H2Stage = "";
                    H2Cycles = "";
                }

                H2PeriodicStartDateCountdown = message.NextTest;
            }
            catch (Exception ex)
            {
                DL_E(global::aytn.f.a("", 36200, 36068), ex, global::f.a("", 59433));
            }
        }

        /// <summary>
        /// Handles an autozero progress message. It clears ForceAutozeroEnabled, stores the failure
        /// flag used by Update's tooltip, and shows the elapsed seconds while autozero is still
        /// running.
        /// </summary>
        private void HandleAutoZeroing(MessageAutoZeroing message)
        {
            try
            {
                ForceAutozeroEnabled = false;
                _autoZeroFailed = message.AZFailed;

                if (_autoZeroFailed)
                {
                    PromptToast(LanguageManager.Instance[1657] + " (" + LanguageManager.Instance[2901]);
                }

                // A missing snapshot counts as autozero done through ?? true, so the indicator and
                // the statistics are cleared.
                if ((message.Snap?.DataLoggerAutoZeroDone) ?? true)
                {
                    AZeroCleanIcon = null;
                    AZeroCleanTooltip = "";

                    DataLoggerStatistics = "";
                }
                else
                {
                    AZeroCleanIcon = "&#xf2f2;";
                    AZeroCleanTooltip = LanguageManager.Instance[3266];

                    DataLoggerStatistics = LanguageManager.Instance[1657] + " (" + message.AZelapsedSec.ToString() + global::f.a("", 60458) + LanguageManager.Instance[465];
                }
            }
            catch (Exception ex)
            {
                DL_E(global::aytn.f.a("Z" + "ZZ" + "Z" + "ZZ", 18346, 4484), ex, global::aytn.f.a("Z" + "ZZ" + "ZZ" + "ZZ", 20477, 39268));
            }
        }

        #endregion Functions
    }
}
