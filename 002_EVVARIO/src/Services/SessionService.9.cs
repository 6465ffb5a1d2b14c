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
        async Task<bool> ReinitAnalysisAsync(e_AnalysisDataloggerCmd cmd)
        {
            try
            {
                Log(f.a("", 63151)+cmd.ToString());
                if (!await AnaSrv.AnaAnalysisToggle(cmd, sessionCts.Token))
                { LogError(f.a("", 63099)); return false; }
                Log(f.a("", 62216));
                return true;
            }
            catch (Exception e) { LogError(f.a("", 59016), e); }
            return false;
        }

        async Task<bool> AnaSaveAsync()
        {
            try
            {
                if (!await AnaSrv.AnaAnalysisSaveManual(sessionCts.Token))
                { LogError(f.a("", 62501)); return false; }
                Log(f.a("", 60800));
                return true;
            }
            catch (Exception e) { LogError(f.a("", 62468), e); }
            return false;
        }
    

        public async Task<ulong> AnalysisStart(string ridType, bool resume, AnalysisViewModelParameter param)
        {
            LastState = param;
            try
            {
                Log(f.a("", 58943)+ridType + (resume ? f.a("", 62371) : ""));
                if (Stage != e_SessionStage.Pinging && Stage != e_SessionStage.Print)
                {
                    LogError(String.Format(f.a("", 61793), Stage, 1ul)); 
                    return 1;
                }
                Stage = e_SessionStage.Snap;

                await PumpStart(false);

                if (PrefProvider.Instance.DataLoggerPc)
                {
                    reportSettings = PrefProvider.Instance.ReportSettings(project);
                    bool h2a = PrefProvider.Instance.H2Periodic(AnaSrv.H2AnyKind);
                    if (h2a)
                    {
                        var hy = H2PeriodicCalculator.Load(settings.Get<APP_H2_PERIODIC>("", true), null);
                        reportSettings.SamplesPerFile = hy.CSVSamplesPerFile;
                        reportSettings.ReportDataSeparator = hy.CSVSeparator;
                    }

                    var lrt = realTimeReport?.Family;
                    if (lrt != null && lrt == AnaSrv.Family)
                    {
                        Log(f.a("", 59347));
                        realTimeReport.Update(reportSettings, 100, AnaSrv.FuelsValid);
                    }
                    else
                    {
                        realTimeReport?.Dispose();
                        if (AnaSrv.Family == e_AnalyzerType.J1)
                            realTimeReport = new J1RealTimeReportManager(PrefProvider.Instance.J1CountryLastRemember, reportSettings, 100);
                        else
                            realTimeReport = RealTimeReportManager.Factory(AnaSrv.Family, PrefProvider.Instance.DealerLastRemember, reportSettings, 100, h2a);
                    }

                    if (AnaSrv.H2AnyKind && !h2a)
                    {
                        Log(f.a("", 58161));
                        force2dScreenReinit = 3;
                        ((K2LibSessionManager)AnaSrv.i).StartH2DataloggerPC(!nonZeroViz2d && reportSettings.H2AutoZeroSkip, H2Started, H2Started);
                        return 0;
                    }
                }

                if (AnaSrv.J1 && !resume)
                {
                    Log(f.a("", 59010));
                    Log(String.Format(f.a("", 57889), await AnaSrv.AnaClearUnsavedAnalyses(sessionCts.Token)));
                    Log(String.Format(f.a("", 59032), await AnaSrv.AnaJ1AnalysisDone(sessionCts.Token)));
                }

                Log(String.Format(f.a("", 59470), AnaSrv.DataLoggerMode));
                AnaSrv.AnalysisStart(f.a("", 57975), sessionCts.Token);
                return 0;
            }
            catch (Exception e) { LogError(f.a("", 59357), e); }
            return 2;
        }
        
        public async Task Stop()
        {
            try
            {
                Log(f.a("", 60914));
                LastState = null;
                if (realTimeReport?.CsvWriting ?? false)
                    realTimeReport.StopCsv();
                if (PrefProvider.Instance.H2Periodic(AnaSrv.H2AnyKind))
                {
                    Log(f.a("", 62863));
                    (AnaSrv.i as K2LibSessionManager)?.StopH2Periodic();
                }
                else if (AnaSrv.H2AnyKind)
                {
                    Log(f.a("", 57422));
                    (AnaSrv.i as K2LibSessionManager)?.StopH2DataloggerPC();
                }
                if (AnaSrv.J1)
                    J1(f.a("", 63661)); 

                await PumpStop(false);
            }
            catch (Exception e) { LogError(f.a("", 60491), e); }
            finally
            {
                if (sessionCts?.IsCancellationRequested == false)
                    Cancel(f.a("", 59150));
            }
        }
    }
}
