using TORREVAN08_Lib.Core;
using TORREVAN08_Lib.Core.Data;
using TORREVAN08_Lib.Core.Data.Analyzer;
using TORREVAN08_Lib.Core.Data.Models;
using TORREVAN08_Lib.Core.K2.Data.Analyzer;
using TORREVAN08_Lib.Core.TypeExtensions;
using EVVARIO.Functions;
using EVVARIO.Functions.AlarmsAndResets;
using EVVARIO.Functions.Prefs;
using EVVARIO.Helpers;
using EVVARIO.Managers;
using EVVARIO.Models;
using EVVARIO.Models.Charts;
using EVVARIO.Services;
using Microsoft.AppCenter.Analytics;
using MvvmCross.Commands;
using Newtonsoft.Json;
using MITEVEX.Lang.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace EVVARIO.ViewModels
{
    public partial class AnalysisViewModel : BaseContentViewModel<AnalysisViewModelParameter>
    {
        #region Command

        public MvxAsyncCommand PumpToggleCommand => new MvxAsyncCommand(async () => await PumpToggle());

        public IMvxCommand<CSVClientSettings> StartPauseAnalysisCommand => new MvxCommand<CSVClientSettings>(async (settings) => await StartPauseAnalysis(settings));

        public IMvxCommand<ChartSeriesConfig> AddChartSeriesConfigCommand => new MvxCommand<ChartSeriesConfig>(async config =>
        {
            try
            {
                await AddChartFeed(config.Id);
            }
            catch (Exception ex)
            {
                PromptErrorSup(global::aytn.f.a("Z" + "" + "Z" + "" + "Z", 2721, 1183), ex);
            }
        });

        public IMvxCommand<ChartSeriesConfig> RemoveChartSeriesConfigCommand => new MvxCommand<ChartSeriesConfig>(async config =>
        {
            try
            {
                await RemoveChartFeed(config.Id);
            }
            catch (Exception ex)
            {
                PromptErrorSup(global::aytn.f.a("", 16361, 54678), ex);
            }
        });

        public IMvxCommand SaveChartSeriesConfigCommand => new MvxCommand(SaveSeries);

        public ICommand SaveChartConfig => new MvxCommand(() => { _Prefs.Set(PrefsConstants.APP_CHART_TIME_FRAME_MINUTES, AppChartTimeFrameMinutes); });

        public IMvxCommand ChartsRealTimeToggle => new MvxCommand(() =>
        {
            Charts = !Charts;
        });

        public IMvxCommand<string> AlarmResetCommand => new MvxCommand<string>((AlarmReset) => {
            try
            {
                // Track Event Alarm Reset
                Analytics.TrackEvent(string.Format(global::aytn.f.a("", 17261, 8532), appVersion, appPackageName));

                PumpToggle(AlarmReset, true);
            }
            catch (Exception ex)
            {
                PromptErrorSup(global::aytn.f.a("", 13087, 17133), ex);
            }
        });
             
        public ICommand ForceAutozeroCommand => new MvxCommand(async () =>
        {
            try
            {
                ForceAutozeroEnabled = true;
                PromptToast(LanguageManager.Instance[2899]);

                await RunOnPooledThread(async () => {
                    try
                    {
                        // Track Event Force AutoZero H2Total
                        Analytics.TrackEvent(string.Format(global::aytn.f.a("", 3538, 52317), appVersion, appPackageName));

                        bool success = await _SessionService.ForceAutozero();
                        if (!success)
                        {
                            ForceAutozeroEnabled = false;
                            PromptToast(LanguageManager.Instance[375]);
                        }
                    }
                    catch (Exception ex)
                    {
                        PromptErrorSup(global::aytn.f.a("Z" + "ZZ" + "" + "", 46225, 53898), ex, global::aytn.f.a("Z" + "ZZZ" + "", 27598, 17469));
                    }
                });
            }
            catch (Exception ex)
            {
                PromptErrorSup(global::aytn.f.a("", 788, 30353), ex, global::aytn.f.a("Z" + "ZZ" + "", 58470, 16802));
            }
        });

        public ICommand SampleNotesCommand => new MvxCommand(() =>
        {
            try
            {
                if (SampleNotesCurrent == "")
                {
                    PromptToast(LanguageManager.Instance[486]);
                }
                else
                {
                    // Track Event Sample Notes Command Update
                    Analytics.TrackEvent(string.Format(global::aytn.f.a("", 31410, 47291), appVersion, appPackageName));

                    PromptInputPcLandscape(LanguageManager.Instance[1736], SampleNotesCurrent, "", false, 0);
                }
            }
            catch (Exception ex)
            {
                PromptErrorSup(global::aytn.f.a("", 50425, 24501), ex);
            }
        });

        public ICommand SampleNotesSaveCommand => new MvxCommand(() =>
        {
            try
            {
                if (InputResult != null)
                {
                    NotesSaving(InputResult.Data.Input);
                }
            }
            catch (Exception ex)
            {
                PromptErrorSup(global::aytn.f.a("Z" + "ZZ" + "" + "", 47243, 39368), ex);
            }
        });

        public override IMvxCommand NavBarIconCommand => new MvxCommand(async () =>
        {
            if (aot.SampleNotes1Based.Count > 0)
            {
                await OPCUAStateWarningDialog();
                return;
            }

            await PopState();
        });

        private void NotesSaving(string saving)
        {
            if (aot.ManualAnalysisSaved)
            {
                aot.SampleNotes1Based[(uint)aot.SampleNotes1Based.Count] = saving;
                return;
        }
            aot.SampleNotes1Based[Sample.GetAVGNumber(Family)] = saving;
        }
        #endregion Command

        #region Functions

        private string DebugState
        {
            get
            {
                return string.Format(global::f.a("", 62756), aot.Disappearing, aot.FirstStart, aot.Saving, aot.Saved, aot.SampleNotes1Based?.Count, _SessionService?.Stage, IsPc, apc, _SessionService?.AnaSrv?.DataLoggerMode, apz, aot.AutomaticAnalysisStarted, aot.AutomaticAnalysisFinished, aot.ManualAnalysisSaved);
            }
        }

        /// <summary>
        /// Calculates a number by chance
        /// </summary>
        private int GetRandom()
        {
            return new Random().NextDouble() > 0.5 ? 1 : -1;
        }

        /// <summary>
        /// Just for debugging system.
        /// </summary>
        private void SetRandomTestValue(PrintMeasure measure)
        {
            PromptErrorSup(global::f.a("", 58589) + measure.Name + global::f.a("", 57631) + measure.Value + measure.Unit + global::f.a("", 58254) + measure.Description, null, global::f.a("", 61604));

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

        private void Update(MessageSnapResponse message)
        {
            try
            {
                bool added = false;

                apy = message.Snap;

                LogEvent(global::aytn.f.a("" + "" + "ZZZ", 32701, 34812)
                     + string.Format(global::aytn.f.a("ZZZ" + "Z", 12058, 16899), apy.DataLoggerRealWorldStatus)
                     + string.Format(global::aytn.f.a("", 60390, 16702), apy.DataLoggerSamplesAcquiredCount, apy.DataLoggerSamplesToAcquireCount)
                     + string.Format(global::aytn.f.a("", 52287, 5717), apy.DataLoggerCountdownSeconds, apy.DataLoggerPeriodSeconds), global::f.a("", 59433));

                if (!ForceAutozeroEnabled)
                {
                    PromptErrorSup(global::f.a("", 59988), null, global::f.a("", 59433));
                    ForceAutozeroEnabled = true;
                }

                var measures = message.Snap.PrintReportData?.GetSnapPrintMeasures();

                foreach (var measure in measures)
                {
                    if (!measure.Value.HideOnScreen)
                    {
                        UISafe(() =>
                        {
                            // Defaults to 1 here for: PhaseA (total gas) and PhaseB (water)
                            int phase = aot.IsOilPlus
                            ? 0
                            : _SessionService.AnaSrv.DataLoggerMode == e_DataLoggerModesU.Oil
                              ? 0
                              : _SessionService.AnaSrv.DataLoggerMode == e_DataLoggerModesU.TotalPlusPhaseA &&
                                (measure.Value.Name == Resources.Measurements.TotalGas ||
                                 measure.Value.Name == Resources.Measurements.Water)
                                   ? 1
                                   : 0;

                            Measures[phase].UpdateMeasure(measure.Value);
                        }, true);

                        if (!H2AnyKind || message.Snap.DataLoggerAutoZeroDone)
                            apg.AddOrUpdate(measure.Key, new AlarmTriggered(measure.Key, measure.Value.Alarmed, false), (key, existingMeasure) => ResetAlarms(key,_Prefs.Get<PREF_ALARMS_RESET_TIMEOUT_MINUTES>(typeof(PREF_ALARMS_RESET_TIMEOUT_MINUTES)).Value, existingMeasure));
                    }
                }

                if (!added)
                {
                    Alarmed = false;
                    AlarmDescription = "";
                    AlarmTag = "";
                }
                
                int ChartTimeFrame = _Prefs.Get<APP_CHART_TIME_FRAME_MINUTES>(1);
                while (aoz.TryPeek(out var oldest))
                {
                    var age = DateTime.Now - oldest.Date;
                    if (age.TotalMinutes > ChartTimeFrame)
                        aoz.TryDequeue(out _);
                    else
                        break;
                }
                apa = new ChartPoint(measures);
                aoz.Enqueue(apa);
                UpdateChartPoints();

                if (message.Snap.DataLoggerRealWorldStatus == DataOutput.e_DataLoggerSimplifiedState.MeasurementInProgress)
                {
                    aot.AutomaticAnalysisStarted = true;
                    aot.AutomaticAnalysisFinished = false;
                }
                else
                {
                    if (!aot.Disappearing && aot.AutomaticAnalysisStarted && (message.Snap.DataLoggerSamplesToAcquireCount == message.Snap.DataLoggerSamplesAcquiredCount && message.Snap.DataLoggerCountdownSeconds == 0 || FinishedGiven))
                    {
                        if (!aot.AutomaticAnalysisFinished)
                        {
                            aot.AutomaticAnalysisFinished = true;

                            aot.SampleNotes1Based[Sample.GetAVGNumber(Family)] = "";
                            RaisePropertyChanged(() => StartPauseAnalysisText);
                            RaisePropertyChanged(() => StartPauseAnalysisIcon);
                            RaisePropertyChanged(() => ImportButtonEnabled);
                            RaisePropertyChanged(() => PrintSupportedByAna);
                            SampleNotesEnabled = CheckWhetherSampleNotesEnabled();
                            RaisePropertyChanged(() => SampleNotesCurrent);
                        }
                    }

                    HandleDataLoggerSnapWorkaround();
                }

                if (aoy == null)
                {
                    this.aoy = new ObservableCollection<ChartSeriesConfig>();
                    foreach (var measure in Measures)
                    {
                        if (!measure.HideOnScreen)
                        {
                            this.aoy.Add(new ChartSeriesConfig(measure.Name, measure.Description, measure.Unit));
                        }
                    }

                    UISafe(() => ChangeMeasuresAndOrder(), false);
                    BuildAndApplyChartSeries();
                }

                RaisePropertyChanged(() => PumpButtonEnabled);

                //Switch to auto CSV mode logger btn update
                if (message.CSVAutoStop)
                {
                    RaisePropertyChanged(() => StartPauseAnalysisText);
                    RaisePropertyChanged(() => StartPauseAnalysisIcon);
                    RaisePropertyChanged(() => CsvOn);
                }

                if (H2AnyKind || (_SessionService?.AnaSrv?.Family == e_AnalyzerType.H2 && _SessionService?.AnaSrv?.DataLoggerMode == e_DataLoggerModesU.TotalPlusPhaseA))
                {
                    if (!message.Snap.DataLoggerAutoZeroDone)
                    {
                        if (message.H2PeriodicStats != null)
                        {
                            if (message.H2PeriodicStats.CurrentStep == K2LibSessionManager.H2Steps.H2_AnalyzerAutoZeroing)
                                apq = true;
                            else
                                apq = false;
                        }

                        AZeroCleanIcon = "&#xf253;";
                        if (apq)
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
                    
                    if (message.Snap.DataLoggerL1)
                        StatusL1L2 = "L1";
                    else if (message.Snap.DataLoggerL2)
                        StatusL1L2 = "L2";
                    else
                        StatusL1L2 = "";
                }
                
                //H2
                if (message.H2PeriodicStats != null)
                {
                    H2TotalTime = message.H2PeriodicStats.Time;
                    H2Stage = BuildStateString(message.H2PeriodicStats.CurrentStep).ToLowerInvariant();
                    H2Cycles = message.H2PeriodicStats.CurrentCycle + "/" + message.H2PeriodicStats.TotalCycles;

                    if (message.H2PeriodicStats.CurrentStep == K2LibSessionManager.H2Steps.H2_Idle)
                    {
                        LogEvent(global::f.a("", 62671), global::f.a("", 59433));
                        apo = message.H2PeriodicStats.CurrentStep;
                        RaisePropertyChanged(() => StartPauseAnalysisText);
                        RaisePropertyChanged(() => StartPauseAnalysisIcon);
                        PromptDisplayNonBlocking(new AlertMessage(LanguageManager.Instance[2900], LanguageManager.Instance[242] + "t -p" + Environment.NewLine + _SessionService.CsvPath, LanguageManager.Instance[180], false));
                    }

                    if (message.H2PeriodicStats.CurrentStep == K2LibSessionManager.H2Steps.H2_Cleaning && apo == K2LibSessionManager.H2Steps.H2_Idle) 
                    {
                        apo = message.H2PeriodicStats.CurrentStep;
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

                H2PeriodicStartDateCountdown = message.H2Countdown;
            }
            catch (Exception ex)
            {
                PromptErrorSup(global::aytn.f.a("", 36200, 36068), ex, global::f.a("", 59433));
            }
        }

        private void HandleAutoZeroing(MessageAutoZeroing message)
        {
            try
            {
                ForceAutozeroEnabled = false;
                apq = message.AZFailed;

                if (apq)
                {
                    PromptToast(LanguageManager.Instance[1657] + " (" + LanguageManager.Instance[2901]);
                }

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
                PromptErrorSup(global::aytn.f.a("Z" + "ZZ" + "Z" + "ZZ", 18346, 4484), ex, global::aytn.f.a("Z" + "ZZ" + "ZZ" + "ZZ", 20477, 39268));
            }
        }

        #endregion Functions
    }
}
