/*
 * Starts and stops an analysis session on the connected analyzer. AnalysisStart checks the session
 * stage, moves it to Snap, starts the pump and, when the DataLoggerPc preference is set, prepares
 * the real-time report. It then either hands control to the H2 data-logger routine or asks the
 * analyzer service to start analysing. Stop halts CSV writing and any H2 routine, stops the pump,
 * then cancels and replaces the shared cancellation source that the analyzer calls here run on, so
 * the two private helpers are cancelled with it.
 */
using System;
using System.Threading.Tasks;
using EVVARIO.ViewModels;
using EVVARIO.Functions;
using static EVVARIO.Functions.Prefs;
using EVVARIO.Models;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K2.Data.Analyzer;
using AASW08_Lib.Core.Report;
using MITEVEX.Lang;
using SW.ACL;
using MITEVEX.J1Comm.Report;

namespace EVVARIO.Services
{
    public sealed partial class SessionService : ISessionService
    {
        /// <summary>
        /// Sends the toggle command on the shared analysis token; returns false both when the
        /// service refuses it and when it throws.
        /// </summary>
        async Task<bool> ReinitAnalysisAsync(e_AnalysisDataloggerCmd cmd)
        {
            try
            {
                LogI(f.a("", 63151)+cmd.ToString());
                if (!await AnaSrv.AnaAnalysisToggle(cmd, _analysisCts.Token))
                { LogE(f.a("", 63099)); return false; }
                LogI(f.a("", 62216));
                return true;
            }
            catch (Exception e) { LogE(f.a("", 59016), e); }
            return false;
        }

        /// <summary>
        /// Asks the analyzer to save the current analysis manually, with the same result rules as
        /// the toggle helper.
        /// </summary>
        async Task<bool> AnaSaveAsync()
        {
            try
            {
                if (!await AnaSrv.AnaAnalysisSaveManual(_analysisCts.Token))
                { LogE(f.a("", 62501)); return false; }
                LogI(f.a("", 60800));
                return true;
            }
            catch (Exception e) { LogE(f.a("", 62468), e); }
            return false;
        }
    

        public async Task<ulong> AnalysisStart(string caller, bool resume, AnalysisViewModelParameter param)
        {
            // Stored before the stage check, so even a rejected start leaves these parameters as
            // the last state until Stop clears it.
            LastState = param;
            try
            {
                LogI(f.a("", 58943)+caller + (resume ? f.a("", 62371) : ""));
                // Only Pinging or Print may begin an analysis; any other stage returns the
                // wrong-stage code before the pump or report is touched.
                if (Stage != e_SessionStage.Pinging && Stage != e_SessionStage.Print)
                {
                    LogE(String.Format(f.a("", 61793), Stage, 1ul)); 
                    return (ulong)e_SSReturnCodes.AnalysisStartWrongStage;
                }
                // Set before the first await, so a second call arriving while the pump starts sees
                // Snap and is rejected.
                Stage = e_SessionStage.Snap;

                await PumpStart(false);

                if (PrefProvider.Instance.DataLoggerPc)
                {
                    _reportSettings = PrefProvider.Instance.ReportSettings(_utilInfo);
                    bool h2Periodic = PrefProvider.Instance.H2Periodic(AnaSrv.H2AnyKind);
                    // In H2 periodic mode the CSV samples per file and separator come from the
                    // stored periodic settings.
                    if (h2Periodic)
                    {
                        var h2Calculator = H2PeriodicCalculator.Load(_prefs.Get<APP_H2_PERIODIC>("", true), null);
                        _reportSettings.SamplesPerFile = h2Calculator.CSVSamplesPerFile;
                        _reportSettings.ReportDataSeparator = h2Calculator.CSVSeparator;
                    }

                    var realTimeReportFamily = _realTimeReport?.Family;
                    // A report of the same analyzer family is reused with the new settings;
                    // otherwise the old one is disposed and a J1 or family-specific manager is
                    // built.
                    if (realTimeReportFamily != null && realTimeReportFamily == AnaSrv.Family)
                    {
                        LogI(f.a("", 59347));
                        _realTimeReport.Update(_reportSettings, 100, AnaSrv.FuelsValid);
                    }
                    else
                    {
                        _realTimeReport?.Dispose();
                        if (AnaSrv.Family == e_AnalyzerType.J1)
                            _realTimeReport = new J1RealTimeReportManager(PrefProvider.Instance.J1CountryLastRemember, _reportSettings, 100);
                        else
                            _realTimeReport = RealTimeReportManager.Factory(AnaSrv.Family, PrefProvider.Instance.DealerLastRemember, _reportSettings, 100, h2Periodic);
                    }

                    // Plain H2 logging is driven by the library's data-logger routine, so Success
                    // returns here without the service's AnalysisStart; auto-zero is skipped only
                    // when the settings ask for it and it was not forced.
                    if (AnaSrv.H2AnyKind && !h2Periodic)
                    {
                        LogI(f.a("", 58161));
                        force2dScreenReinit = 3;
                        ((K2LibSessionManager)AnaSrv.KxSession).StartH2DataloggerPC(!_autoZeroH2Forced && _reportSettings.H2AutoZeroSkip, OnH2DataloggerPCReady, StopRealTimeReport);
                        return (ulong)e_SSReturnCodes.Success;
                    }
                }

                // A fresh J1 start first clears unsaved analyses and marks the previous analysis
                // done; a resume keeps them.
                if (AnaSrv.J1 && !resume)
                {
                    LogI(f.a("", 59010));
                    LogI(String.Format(f.a("", 57889), await AnaSrv.AnaClearUnsavedAnalyses(_analysisCts.Token)));
                    LogI(String.Format(f.a("", 59032), await AnaSrv.AnaJ1AnalysisDone(_analysisCts.Token)));
                }

                LogI(String.Format(f.a("", 59470), AnaSrv.DataLoggerMode));
                // Not awaited: Success returns at once and later snaps are scheduled by the snap
                // callback.
                AnaSrv.AnalysisStart(f.a("", 57975), _analysisCts.Token);
                return (ulong)e_SSReturnCodes.Success;
            }
            catch (Exception e) { LogE(f.a("", 59357), e); }
            return (ulong)e_SSReturnCodes.AnalysisStartException;
        }
        
        public async Task Stop()
        {
            try
            {
                LogI(f.a("", 60914));
                LastState = null;
                if (_realTimeReport?.CsvWriting ?? false)
                    _realTimeReport.StopCsv();
                // Periodic mode is checked first, so only one of the two H2 stop calls runs.
                if (PrefProvider.Instance.H2Periodic(AnaSrv.H2AnyKind))
                {
                    LogI(f.a("", 62863));
                    (AnaSrv.KxSession as K2LibSessionManager)?.StopH2Periodic();
                }
                else if (AnaSrv.H2AnyKind)
                {
                    LogI(f.a("", 57422));
                    (AnaSrv.KxSession as K2LibSessionManager)?.StopH2DataloggerPC();
                }
                if (AnaSrv.J1)
                    LogI(f.a("", 63661)); 

                await PumpStop(false);
            }
            catch (Exception e) { LogE(f.a("", 60491), e); }
            finally
            {
                // Cancels before replacing, so jobs still holding the old token stop; a null or
                // already cancelled source makes the check false.
                if (_analysisCts?.IsCancellationRequested == false)
                    _analysisCts.Cancel();
                _analysisCts = new System.Threading.CancellationTokenSource(); // the session's next jobs (memories, measures, fuels) run on a new token
                // A stage still at Snap triggers Prepare without awaiting it.
                if (Stage == e_SessionStage.Snap)
                    _ = Prepare();
            }
        }
    }
}
