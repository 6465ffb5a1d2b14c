using System;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Microsoft.Extensions.Logging;
using MITEVEX.Utility.Core;
using MITEVEX.Lang.Core;
using MITEVEX.VCom.Abstractions;
using MITEVEX.VComOverBle.Abstractions;
using SW.ACL.Abstractions;
using AASW08_Lib.Core;
using AASW08_Lib.Core.Data;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Analyzer.DataOutput;
using AASW08_Lib.Core.Data.Models;
using EVVARIO.Functions;
using EVVARIO.Models;
using EVVARIO.ViewModels.PrintDevice;

namespace EVVARIO.ViewModels
{
    public partial class AnalysisViewModel : BaseContentViewModel<AnalysisViewModelParameter>
    {
        private async void OnMeasureTextClick(CSVClientSettings imradOutSettings)
        {
            try
            {
                LogInfo($"{nameof(OnMeasureTextClick)}{InstanceTag}", nameof(OnMeasureTextClick));
                IsBusy = true;
                await UpdateBusyStateAsync();

                LogDebug($"Instance state set to BUSY{InstanceTag}", nameof(OnMeasureTextClick));
                if (IsPc)
                {
                    if (PrefProvider.Instance.H2Periodic(H2AnyKind))
                    {
                        LogInfo($"{nameof(CsvOn)}: {CsvOn}{InstanceTag}", nameof(OnMeasureTextClick));
                        _SessionService?.H2PeriodicToggle(imradOutSettings.CompletePath, imradOutSettings.Notes);
                    }
                    else
                    {
                        LogInfo($"{nameof(CsvOn)}: {CsvOn}{InstanceTag}", nameof(OnMeasureTextClick));
                        _SessionService?.CsvRealTimeToggle(imradOutSettings.CompletePath, imradOutSettings.Notes);
                    }
                    await RaisePropertyChanged(() => StartPauseAnalysisIcon);
                    await RaisePropertyChanged(() => StartPauseAnalysisText);
                    await RaisePropertyChanged(() => CsvOn);
                    IsBusy = false;
                    await UpdateBusyStateAsync();
                }
                else if (_SessionService.AnaSrv.AnalysisIsDataLogger)
                {
                    switch (AnaSrv_DataLoggerSimplifiedState)
                    {
                        case e_DataLoggerSimplifiedState.ReadyToStart:
                            if (ViewModel_PersistentData.AutomaticAnalysisStarted)
                            {
                                LogInfo($"{nameof(ViewModel_PersistentData.AutomaticAnalysisStarted)}{InstanceTag}", nameof(OnMeasureTextClick));

                                bool toCsvFile;
                                if (J1)
                                {
                                    toCsvFile = await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[230, false], "M3038", LanguageManager.Instance[180, false], LanguageManager.Instance[3143, false], false));

                                    LogInfo($"Prompt result: {toCsvFile}{InstanceTag}", nameof(OnMeasureTextClick));
                                }
                                else
                                {
                                    toCsvFile = await ShowPromptOnMainThread("M3039", true, 3178, 2945);

                                    LogInfo($"Prompt result: {toCsvFile}{InstanceTag}", nameof(OnMeasureTextClick));
                                }

                                if (!toCsvFile)
                                {
                                    IsBusy = false;
                                    await UpdateBusyStateAsync();
                                    LogInfo($"Log before M3049{InstanceTag}", nameof(OnMeasureTextClick));
                                    return;
                                }
                            }

                            ViewModel_PersistentData.Saved = false;
                            ViewModel_PersistentData.AutomaticAnalysisStarted = false;
                            ViewModel_PersistentData.AutomaticAnalysisFinished = false;

                            LogDebug($"Starting automatic analysis; Log before M3051{InstanceTag}", nameof(OnMeasureTextClick));

                            if (await _SessionService.AnalysisSaveAutomaticStartPauseStop(e_AnalysisDataloggerCmd.Start))
                            {
                                UpdateDataLoggerInterface();

                                LogWarning($"Log before M3079{InstanceTag}", nameof(OnMeasureTextClick));
                            }
                            break;
                        case e_DataLoggerSimplifiedState.ReadyToPause:
                            LogDebug($"Pausing automatic analysis; Log before M3052{InstanceTag}", nameof(OnMeasureTextClick));

                            if (AutomaticMode)
                            {
                                if (await _SessionService.AnalysisSaveAutomaticStartPauseStop(e_AnalysisDataloggerCmd.AutomaticStartPauseOrStop))
                                {
                                    UpdateDataLoggerInterface();
                                }
                            }
                            else if (await _SessionService.AnalysisSaveAutomaticStartPauseStop(e_AnalysisDataloggerCmd.Stop))
                            {
                                UpdateDataLoggerInterface();
                            }
                            break;
                        case e_DataLoggerSimplifiedState.ReadyToReset:
                        case e_DataLoggerSimplifiedState.ReadyToAnalyzeData:
                            LogDebug($"Analyzing data, measured by J1; Log before M3053{InstanceTag}", nameof(OnMeasureTextClick));

                            if (AutomaticMode)
                            {
                                if (await _SessionService.AnalysisSaveAutomaticStartPauseStop(e_AnalysisDataloggerCmd.AutomaticStartPauseOrStop))
                                {
                                    UpdateDataLoggerInterface();
                                }
                            }
                            else if (J1)
                            {
                                if (await _SessionService.AnalysisSaveAutomaticStartPauseStop(e_AnalysisDataloggerCmd.SaveMeasuresOnly))
                                {
                                    UpdateDataLoggerInterface();
                                }
                            }
                            else if (await _SessionService.AnalysisSaveAutomaticStartPauseStop(e_AnalysisDataloggerCmd.Stop))
                            {
                                UpdateDataLoggerInterface();
                            }
                            break;
                    }
                }
                else
                {
                    // Manual analysis
                    LogDebug($"Manual analysis, saving measures; Log before M3054{InstanceTag}", nameof(OnMeasureTextClick));
                    ViewModel_PersistentData.ManualAnalysisSaved = await _SessionService.AnalysisSaveManual();
                    LogDebug($"{nameof(ViewModel_PersistentData.ManualAnalysisSaved)}: {ViewModel_PersistentData.ManualAnalysisSaved}; Log before M3055{InstanceTag}", nameof(OnMeasureTextClick));

                    // Add new sample notes
                    ViewModel_PersistentData.SampleNotes1Based.Add((uint)(ViewModel_PersistentData.SampleNotes1Based.Count + 1), string.Empty);

                    ViewModel_PersistentData.Saved = false;

                    IsBusy = false;
                    await UpdateBusyStateAsync();

                    SampleNotesEnabled = CanEnableSampleNotes();

                    LogDebug($"Measures saved with M3057; Log after M3057{InstanceTag}", nameof(OnMeasureTextClick));
                }

                LogDebug($"{nameof(OnMeasureTextClick)} exit{InstanceTag}", nameof(OnMeasureTextClick));
            }
            catch (Exception ex)
            {
                LogError($"Unexpected error during measure retrieving{InstanceTag}", ex, nameof(OnMeasureTextClick));
            }
        }
    }
}
