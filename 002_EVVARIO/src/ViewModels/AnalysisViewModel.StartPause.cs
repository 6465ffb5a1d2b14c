/*
 * Handles the analysis screen's main measure/start/pause button. On PC it toggles H2 periodic
 * output or real-time CSV output. For data-logger analyses it picks a session command from the
 * current logger state: start (with an optional confirmation prompt), pause, stop, or save
 * measures only. For manual analyses it saves one measurement and opens a slot for a new sample
 * note. Busy is raised before any work and cleared on the PC path, the manual path, a declined
 * prompt and any exception.
 */
using System;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Microsoft.Extensions.Logging;
using MITEVEX.Utility.Core;
using MITEVEX.Lang.Core;
using AASW08_Lib.Core;
using AASW08_Lib.Core.Data;
using AASW08_Lib.Core.Data.Analyzer;
using static AASW08_Lib.Core.Data.Analyzer.DataOutput;
using AASW08_Lib.Core.Data.Models;
using EVVARIO.Functions;
using EVVARIO.Models;

namespace EVVARIO.ViewModels
{
    public partial class AnalysisViewModel : BaseContentViewModel<AnalysisViewModelParameter>
    {
        /// <summary>
        /// async void, so callers cannot await it; every failure is caught below and only logged.
        /// </summary>
        private async void OnMeasureTextClick(CSVClientSettings imradOutSettings)
        {
            try
            {
                I($"{nameof(OnMeasureTextClick)}{OBJECTID}", nameof(OnMeasureTextClick));
                Busy = true;
                // The change notification is awaited so the busy indicator is raised before the
                // session calls start.
                await RaisePropertyChanged(() => Busy);

                DL($"Instance state set to BUSY{OBJECTID}", nameof(OnMeasureTextClick));
                if (IsPc)
                {
                    // The H2 periodic preference decides which output toggles, and both use the
                    // file path and notes from the CSV settings.
                    if (PrefProvider.Instance.H2Periodic(H2AnyKind))
                    {
                        I($"{nameof(CsvOn)}: {CsvOn}{OBJECTID}", nameof(OnMeasureTextClick));
                        _SessionService?.H2PeriodicToggle(imradOutSettings.CompletePath, imradOutSettings.Notes);
                    }
                    else
                    {
                        I($"{nameof(CsvOn)}: {CsvOn}{OBJECTID}", nameof(OnMeasureTextClick));
                        _SessionService?.CsvRealTimeToggle(imradOutSettings.CompletePath, imradOutSettings.Notes);
                    }
                    await RaisePropertyChanged(() => StartPauseAnalysisIcon);
                    await RaisePropertyChanged(() => StartPauseAnalysisText);
                    await RaisePropertyChanged(() => CsvOn);
                    Busy = false;
                    await RaisePropertyChanged(() => Busy);
                }
                else if (_SessionService.AnaSrv.AnalysisIsDataLogger)
                {
                    // States without a case here fall through with no command sent.
                    switch (_dataLoggerState)
                    {
                        case e_DataLoggerSimplifiedState.Idle:
                            // A previous automatic run is still flagged, so the user must confirm
                            // before a new start; J1 only chooses which prompt texts and which
                            // final flag are shown.
                            if (_parameter.AutomaticAnalysisStarted)
                            {
                                I($"{nameof(_parameter.AutomaticAnalysisStarted)}{OBJECTID}", nameof(OnMeasureTextClick));

                                bool toCsvFile;
                                if (J1)
                                {
                                    toCsvFile = await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[230, false], "M3038", LanguageManager.Instance[180, false], LanguageManager.Instance[3143, false], false));

                                    I($"Prompt result: {toCsvFile}{OBJECTID}", nameof(OnMeasureTextClick));
                                }
                                else
                                {
                                    toCsvFile = await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[230, false], "M3039", LanguageManager.Instance[3178, false], LanguageManager.Instance[2945, false], true));

                                    I($"Prompt result: {toCsvFile}{OBJECTID}", nameof(OnMeasureTextClick));
                                }

                                // Declining ends the handler, leaving the previous run's flags
                                // untouched and clearing Busy.
                                if (!toCsvFile)
                                {
                                    Busy = false;
                                    await RaisePropertyChanged(() => Busy);
                                    I($"Log before M3049{OBJECTID}", nameof(OnMeasureTextClick));
                                    return;
                                }
                            }

                            // The per-run flags are reset before Start is sent, so the new run
                            // starts unsaved and not yet started or finished.
                            _parameter.Saved = false;
                            _parameter.AutomaticAnalysisStarted = false;
                            _parameter.AutomaticAnalysisFinished = false;

                            DL($"Starting automatic analysis; Log before M3051{OBJECTID}", nameof(OnMeasureTextClick));

                            // Status is refreshed only when the session reports that the command
                            // succeeded.
                            if (await _SessionService.AnalysisSaveAutomaticStartPauseStop(e_AnalysisDataloggerCmd.Start))
                            {
                                UpdateDataLoggerStatus();

                                DLW($"Log before M3079{OBJECTID}", nameof(OnMeasureTextClick));
                            }
                            break;
                        case e_DataLoggerSimplifiedState.Running:
                            DL($"Pausing automatic analysis; Log before M3052{OBJECTID}", nameof(OnMeasureTextClick));

                            // Ultra-light mode cannot pause, so Running goes straight to Stop
                            // there; otherwise the session decides between start, pause and stop.
                            if (!IsUltraLightMode)
                            {
                                if (await _SessionService.AnalysisSaveAutomaticStartPauseStop(e_AnalysisDataloggerCmd.AutomaticStartPauseOrStop))
                                {
                                    UpdateDataLoggerStatus();
                                }
                            }
                            else if (await _SessionService.AnalysisSaveAutomaticStartPauseStop(e_AnalysisDataloggerCmd.Stop))
                            {
                                UpdateDataLoggerStatus();
                            }
                            break;
                        case e_DataLoggerSimplifiedState.Paused:
                        case e_DataLoggerSimplifiedState.WaitingToPause:
                            DL($"Analyzing data, measured by J1; Log before M3053{OBJECTID}", nameof(OnMeasureTextClick));

                            // From Paused or WaitingToPause, ultra-light mode sends
                            // SaveMeasuresOnly when J1 is set and Stop otherwise.
                            if (!IsUltraLightMode)
                            {
                                if (await _SessionService.AnalysisSaveAutomaticStartPauseStop(e_AnalysisDataloggerCmd.AutomaticStartPauseOrStop))
                                {
                                    UpdateDataLoggerStatus();
                                }
                            }
                            else if (J1)
                            {
                                if (await _SessionService.AnalysisSaveAutomaticStartPauseStop(e_AnalysisDataloggerCmd.SaveMeasuresOnly))
                                {
                                    UpdateDataLoggerStatus();
                                }
                            }
                            else if (await _SessionService.AnalysisSaveAutomaticStartPauseStop(e_AnalysisDataloggerCmd.Stop))
                            {
                                UpdateDataLoggerStatus();
                            }
                            break;
                    }
                }
                else
                {
                    // Manual analysis
                    DL($"Manual analysis, saving measures; Log before M3054{OBJECTID}", nameof(OnMeasureTextClick));
                    // The save result is stored, then a new empty note is added under key Count +
                    // 1, so with notes 1 and 2 present the new key is 3, which keeps keys 1-based
                    // and in step with the saved measurements.
                    _parameter.ManualAnalysisSaved = await _SessionService.AnalysisSaveManual();
                    DL($"{nameof(_parameter.ManualAnalysisSaved)}: {_parameter.ManualAnalysisSaved}; Log before M3055{OBJECTID}", nameof(OnMeasureTextClick));

                    // Add new sample notes
                    _parameter.SampleNotes1Based.Add((uint)(_parameter.SampleNotes1Based.Count + 1), string.Empty);

                    _parameter.Saved = false;

                    Busy = false;
                    await RaisePropertyChanged(() => Busy);

                    // Note editing is re-evaluated after the new note slot and the unsaved flag
                    // are in place.
                    SampleNotesEnabled = SampleNotesAllowed();

                    DL($"Measures saved with M3057; Log after M3057{OBJECTID}", nameof(OnMeasureTextClick));
                }

                DL($"{nameof(OnMeasureTextClick)} exit{OBJECTID}", nameof(OnMeasureTextClick));
            }
            catch (Exception ex)
            {
                DL_E($"Unexpected error during measure retrieving{OBJECTID}", ex, nameof(OnMeasureTextClick));
                // Clearing Busy here keeps the button usable after a failure in any branch.
                Busy = false;
                await RaisePropertyChanged(() => Busy);
            }
        }
    }
}
