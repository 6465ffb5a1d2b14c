using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using AASW08_Lib.Core.K2.Data.Analyzer;
using AASW08_Lib.Core.Report;
using EVVARIO.Functions;
using EVVARIO.Models;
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


        private void K2AutoZeroingLoopWaiting(ushort statusValue, long sampleNumber, AASW08_Lib.Core.LibSessionManager.ExitCode exitCode, Request request)
        {
            try
            {
                switch (exitCode)
                {
                    case AASW08_Lib.Core.LibSessionManager.ExitCode.LibExitCodeSuccess:
                        {
                            int i = 0;
                            do
                                System.Threading.Thread.Sleep(500);
                            while (Stage == e_SessionStage.StoppingLogging && ++i < 5);

                            i = 0;
                            do
                                System.Threading.Thread.Sleep(500);
                            while (Stage == e_SessionStage.SettingLogging && ++i < 5);



                            var output = request?.UserState as DataOutput;



                            if (sampleNumber >= statusValue)
                            {
                                if (output is not null && output.DataLoggerAutoZeroDone)
                                {
                                    Log($"{azh} AAutozero Done {output.DataLoggerAutoZeroDone}", CtName.XXX);
                                    Log($"{azh} K2 Start Datalogger PC", CtName.XXX);
                                    AnaSrv.AnalysisStart(AnalyzerService.e_StartPauseStopStart.Continue, ayp.Token);

                                }
                                else
                                {
                                    Log($"{azh} Decremented _autoZeroRetries...", CtName.XXX);

                                    if (--azh <= 0)
                                    {
                                        //Stop waiting for SampleNumber
                                        ayf.Publish(new MessageAutoZeroing(this, true));

                                        Log($"{azh} ...and Start Datalogger PC", CtName.XXX);
                                        var request1 = new Request(CommandConstants.AUTOZERO_SET(true), "", communicationLib: CommunicationEnums.e_DeviceFamily.K2)
                                        .SetPrivilege(CommunicationEnums.e_CommandPrivilege.Admin, communicationLib: CommunicationEnums.e_DeviceFamily.K2);
                                        request1.Action = Test2;
                                        request1.ActionFail = Failure;
                                        AnaSrv.a_Requests.AddRequest(request1);

                                    }
                                    else
                                    {
                                        //Stop waiting for SampleNumber
                                        ayf.Publish(new MessageAutoZeroing(this, true));

                                        Log($"{azh} ...and exiting instead Start Datalogger PC", CtName.XXX);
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

                                            Log($"Can not start logging K2, not all H2 fields in H2 Periodic are selected", CtName.XXX);
                                        }


                                        ((K2LibSessionManager)AnaSrv.a_LibSessionManager).StartH2DataloggerPC(!azi && aze.H2AutoZeroSkip, K2AutoZeroingStarted, K2LibSessionManager_OnStoppedLogging);
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                Log($"Waiting for SampleNumber at {sampleNumber} :  {statusValue}", CtName.XXX);
                                ayf.Publish(new MessageAutoZeroing(this, output, sampleNumber));

                                ((K2LibSessionManager)AnaSrv.a_LibSessionManager)?.StartH2DataloggerPCAutoZeroWaiting(K2AutoZeroingLoopWaiting);
                            }
                        }
                        break;
                    default:
                        Err($"AutoZero exit code {exitCode}");
                        ayf.Publish(new MessageErrors(this, MessageErrors.e_ErrorStage.SessionService, MessageErrors.e_ErrorLevel.Info, LanguageManager.Instance[(int)ResourceStrings.SessionErr_H2AutozeroFailed, false]));
                        break;
                }
            }
            catch (Exception ex)
            {
                Err($"Error Datalogger autozeroing waiting", ex);
                ayf.Publish(new MessageErrors(this, MessageErrors.e_ErrorStage.SessionService, MessageErrors.e_ErrorLevel.Info, LanguageManager.Instance[(int)ResourceStrings.SessionErr_H2AutozeroFailed, false]));
            }
        }
        private void Failure(string arg, Request request, Exception ex, H2PeriodicStats h2PeriodicStats)
        {
            Err($"Session Not OK", ex);
            ayf.Publish(new MessageErrors(this, MessageErrors.e_ErrorStage.SessionService, MessageErrors.e_ErrorLevel.Info, LanguageManager.Instance[(int)ResourceStrings.SessionErr_H2AutozeroFailed, false]));
        }

        private void Test2(byte[] status, Request request)
        {
            try
            {
                Log($"Starting datalogger Firewire after Autozero done...", CtName.NLib);
                AnaSrv.AnalysisStart(AnalyzerService.e_StartPauseStopStart.Continue, ayp.Token);
            }
            catch (Exception ex)
            {
                Err($"Error Request later", ex, CtName.NLib);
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
            await Task.Run(() =>
            {
                AnaSrv.AnalysisStop(ayp.Token);
            });
        }
        #endregion
        #region Analysis / SaveManual
        /// <summary>
        /// Save button of Analysis, or Report Preview
        /// </summary>
        /// <returns></returns>
        public async Task<bool> AnalysisSaveManual()
        {
            bool result = true;
            await Task.Run(() =>
            {
                AnaSrv.AnalysisSave(ayp.Token);
            });
            return result;
        }

        /// <summary>
        /// Save button of Analysis, or Report Preview
        /// </summary>
        /// <returns></returns>
        public async Task<bool> AnalysisSaveAutomaticStartPauseStop(e_AnalysisDataloggerCmd ssp)
        {
            bool result = true;
            await Task.Run(() =>
            {
                AnaSrv.AnalysisSaveAutomaticStartPauseStop(ayp.Token, ssp);
            });
            return result;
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
                return AnaSrv.AnalysisDownloadSingleRecord(1, sampleNotes1Based, j1CustomerToAttach, j1SiteToAttach, ayp.Token);
            }
            catch (Exception ex)
            {
                Err($"JDownloadAnalysis failed", ex, CtName.Services);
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
                Log($"Param: retries {retries}, _downloadLogSecondRetry {aj}, registry {registryOnly}]", CtName.NLib);

                if (retries is not null)
                    aj = (int)retries;
                else
                    aj = 0;

                AnaSrv.AnalysisDownloadAll(registryOnly, ayp.Token);
            }
            catch (Exception ex)
            {
                Err($"Failed Log Download service", ex, CtName.NLib);
            }
        }

        /// <summary>
        /// 1.5.0 chemistSlotId
        /// </summary>
        /// <returns></returns>
        public async Task<bool> AnalysisDownloadChemistBySlotId(int retries, ushort memNum)
        {
            bool result = false;
            await Task.Run(() =>
            {
                AnaSrv.AnalysisDownloadChemistBySlotId(retries, memNum, ayp.Token);
            });
            return result;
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
            bool result = await Task.Run(() =>
            {
                AnaSrv.UpdateConfiguration(config);
                return true;
            });
            return result;
        }


        public void UpdateConfiguration4(AnalyzerConfigurationH2 configH2)
        {
            try
            {
                azf = configH2;
                Log("save direct action", CtName.NLib);
                AnaSrv.a_LibSessionManager.StartUpdateConfiguration4(configH2, UpdateConfiguration4Done);
            }
            catch (Exception ex)
            {
                Err($"Error updating configuration h2 from host", ex, CtName.NLib);
            }
        }

        public async Task<bool> UpdateConfigurationMeasList(AnalyzerConfiguration config)
        {
            bool result = await Task.Run(() =>
            {
                AnaSrv.UpdateConfigurationMeasList(config, ayp.Token);
                return true;
            });
            return result;
        }

        public void UpdateConfiguration6(AnalyzerConfigurationH2 configH2)
        {
            try
            {
                Log("FinalizeUpdateFuels update configuration h2 from host", CtName.NLib);

                AnaSrv.a_LibSessionManager.StartUpdateConfiguration6(configH2, UpdateConfiguration6Done);
            }
            catch (Exception ex)
            {
                Err($"Error updating configuration h2 from host", ex, CtName.NLib);
            }
        }
        #endregion
        #region SW 0411 Fuels
        public async void DownloadAllFuels(int? retries)
        {
            var request = AnaSrv.SynoptSrv.CreateH2PeriodicStatsLogAndPersist((AnaSrv.a_LibSessionManager as K2LibSessionManager).K2PeriodicAsDouble.FixDevicePeriodicTimeForStats(), AnaSrv.A2lVariables, out bool stored);
            AnaSrv.SynoptSrv.SendH2PeriodicStatsLog(request, true, successAction: Finish);
        }

        public async Task<bool> DownloadAllSensors()
        {
            bool result = false;
            await Task.Run(() =>
            {
                result = AnaSrv.SwAaHost0512DownloadAllSensors(ayp.Token);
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
            bool result = await Task.Run(() =>
            {
                AnaSrv.UpdateFuel(fuelEdited, pattern);
                return true;
            });
            return result;
        }

        /// <summary>
        /// Update Operators of Analyzer after a dialog with user
        /// </summary>
        /// <param name="ops"></param>
        /// <returns></returns>
        public async Task<bool> UpdateOperators(ObservableCollection<Operator> ops)
        {
            bool result = await Task.Run(() =>
            {
                AnaSrv.UpdateOperators(ops, ayp.Token);
                return true;
            });
            return result;
        }

        /// <summary>
        /// Update Alarms of Analyzer after a dialog with user
        /// </summary>
        /// <param name="alarms"></param>
        /// <returns></returns>
        public async Task<bool> UpdateAlarms(Alarms alarms)
        {
            bool result = await Task.Run(() =>
            {
                AnaSrv.UpdateAlarms(alarms, ayp.Token);
                return true;
            });
            return result;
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
                Log($"DownloadInfoService", CtName.NLib);
                return AnaSrv.AnaInfoservice(ayp.Token);
            }
            catch (Exception ex)
            {
                Err($"Failed EventDownload service", ex, CtName.NLib);
                return Task.FromResult(false);
            }
        }
        #endregion
        #endregion
    }
}
