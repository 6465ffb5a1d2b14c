using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.UnitValues;
using AASW08_Lib.Core.Helper;
using AASW08_Lib.Core.LibSessionManager;
using EVVARIO.Models;
using EVVARIO.ViewModels.Dialogs;
using ApiService;
using ApiService.Models;
using Microsoft.Extensions.Logging.Abstractions;
using MvvmCross;
using MITEVEX.J1Comm.Abstraction.Model;
using MITEVEX.Utility.Core.Helpers;
using mitevex.j1grpc;
using System;
using System.Threading;
using System.Threading.Tasks;
using static AASW08_Lib.Core.Data.Analyzer.AnalyzerTree;
using static AASW08_Lib.Core.ParameterHandling.CH_Parameter;
using static AASW08_Lib.Core.ParameterHandling.CH_Parameter_Trigger;

namespace EVVARIO.Services
{
    public sealed partial class KAnalyzerService : AnalyzerService
    {
        /// <summary>
        ///     request the analyzer to save a sample
        /// </summary>
        /// <param name="ct"></param>
        /// <returns></returns>
        public async Task<bool> RequestEnterInCalibrationMode(CancellationToken ct)
        {
            try
            {
                var request = Request.NewAsync(CommandConstants.SAVE_SAMPLE(CommunicationEnums.e_CommandPrivilege.Analysis, 1), "");
                return await _garviza.AddRequestAsync(request, ct).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                AS_E(LogTags.CALIBRATION, ex, LogTags.Analysis);
            }
            return false;
        }

        /// <summary>
        /// Start/stop datalogging
        /// </summary>
        /// <param name="command"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        public async Task<bool> RequestStartStopDataLoggerAsync(e_AnalysisDataloggerCmd command, CancellationToken ct)
        {
            try
            {
                // Sometimes just triggering the logitem index will clear the datalogging,
                // make sure that we don't clear it when we pause the datalogging.
                if (command == e_AnalysisDataloggerCmd.Clear) // here we should never get a clear; just interested in pause state ...
                {
                    command = e_AnalysisDataloggerCmd.Pause;
                }

                AS_W($"RequestStartStopDataLoggerAsync: command: {command.ToString()}", LogTags.Analysis);

                var request = Request.NewAsync(CommandConstants.DATA_LOGGER_StartStopPause(command), "")
                    .SetPrivilege(CommunicationEnums.e_CommandPrivilege.Analysis);
                var res = await _garviza.AddRequestAsync(request, ct).ConfigureAwait(false);

                AS_W($"RequestStartStopDataLoggerAsync: command: {command.ToString()} returned: {res.ToString()}", LogTags.Analysis);
                return res;
            }
            catch (Exception ex)
            {
                AS_E(nameof(RequestStartStopDataLoggerAsync), ex, LogTags.Analysis);
            }

            return false;
        }

        /// <summary>
        /// Set the autozero analysis parameter
        /// </summary>
        /// <param name="ct"></param>
        /// <returns></returns>
        public async Task<bool> RequestEnableAutozeroAnalysisParameterAsync(CancellationToken ct)
        {
            bool bRetVal;

            try
            {
                var request = Request.NewAsync(CommandConstants.AUTOZERO_SET(false), "")
                    .SetPrivilege(CommunicationEnums.e_CommandPrivilege.Analysis);
                bRetVal = await _garviza.AddRequestAsync(request, ct).ConfigureAwait(false);
                AS_I($"{nameof(RequestEnableAutozeroAnalysisParameterAsync)} result: {bRetVal}", LogTags.DeviceDataHost);
            }
            catch (Exception ex)
            {
                AS_E(nameof(RequestEnableAutozeroAnalysisParameterAsync), ex, LogTags.DeviceDataHost);
                bRetVal = false;
            }

            return bRetVal;
        }

        /// <summary>
        ///  read the Configuration as received in the last LiveDataExtended request
        /// </summary>
        /// <param name="ct"></param>
        /// <returns>True if configuration was read and successfully stored in e_.Configuration6 </returns>
        public async Task<bool> RequestGetConfiguration6Async(CancellationToken ct)
        {
            try
            {
                AS_I($"{nameof(RequestGetConfiguration6Async)}", LogTags.DeviceDataHost);
                this.exitCodeConfig = ExitCode.Requested;   // just setting a value that is not used for the error case
                this.requestConfig = null;
                this._deviceDataHost.StartUpdateConfiguration6(this.liveDataRequestConfig, this.RequestConfigCallback);

                await this.requestConfigCallbackDone.WaitAsync(ct);
                if (this.exitCodeConfig != ExitCode.Success)
                {
                    return false;
                }

                if (this.requestConfig?.UserState is Configuration6 retrievedConfig6)
                {
                    AS_I($"{nameof(RequestGetConfiguration6Async)} retrievedConfig: {retrievedConfig6}", LogTags.DeviceDataHost);
                    e_.Configuration6 = retrievedConfig6;
                    return true;
                }

                AS_E($"{nameof(RequestGetConfiguration6Async)} could not retrieve valid configuration 6", null, LogTags.DeviceDataHost);
                return false;
            }
            catch (Exception ex)
            {
                AS_E(nameof(RequestGetConfiguration6Async), ex, LogTags.DeviceDataHost);
                return false;
            }
        }

        /// <summary>
        /// read the Configuration as received in the last LiveDataExtended request
        /// </summary>
        /// <param name="ct"></param>
        /// <returns></returns>
        public async Task<bool> RequestGetConfiguration4Async(CancellationToken ct)
        {
            try
            {
                AS_I($"{nameof(RequestGetConfiguration4Async)}", LogTags.ANALYSIS_VAULT);
                this.exitCodeConfig = ExitCode.Requested;   // just setting a value that is not used for the error case
                this.requestConfig = null;
                this._deviceDataHost.StartUpdateConfiguration4(this.liveDataRequestConfig, this.RequestConfigCallback);

                await this.requestConfigCallbackDone.WaitAsync(ct);
                if (this.exitCodeConfig != ExitCode.Success)
                {
                    return false;
                }

                if (this.requestConfig?.UserState is Configuration4 retrievedConfig)
                {
                    AS_I($"{nameof(RequestGetConfiguration4Async)} retrievedConfig: {retrievedConfig}", LogTags.ANALYSIS_VAULT);
                    e_.Configuration4 = retrievedConfig;
                    if (this.liveDataRequestConfig.EngineEfficiency is decimal efficiency)
                    {
                        AS_I($"{nameof(Run)} using submodule value {efficiency}", LogTags.ANALYSIS_VAULT);
                        this.exitCodeConfig = ExitCode.Requested;   // just setting a value that is not used for the error case
                        this.requestConfig = null;
                        this._deviceDataHost.StartUpdateConfiguration5(this.liveDataRequestConfig, this.RequestConfigCallback);
                        await this.requestConfigCallbackDone.WaitAsync(ct);
                        if (this.exitCodeConfig != ExitCode.Success)
                        {
                            return false;
                        }

                        if (this.requestConfig?.UserState is Configuration5 retrievedConfig5)
                        {
                            AS_I($"{nameof(RequestGetConfiguration4Async)} retrievedConfig: {retrievedConfig5}", LogTags.ANALYSIS_VAULT);
                            e_.Configuration5 = retrievedConfig5;
                            return true;
                        }
                        AS_E($"{nameof(RequestGetConfiguration4Async)} could not retrieve valid configuration 5", null, LogTags.ANALYSIS_VAULT);
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                AS_E($"{nameof(RequestGetConfiguration4Async)} could not retrieve valid configuration 4", null, LogTags.ANALYSIS_VAULT);
                return false;
            }
            catch (Exception ex)
            {
                AS_E(nameof(RequestGetConfiguration4Async), ex, LogTags.ANALYSIS_VAULT);
                return false;
            }
        }
    }
}
