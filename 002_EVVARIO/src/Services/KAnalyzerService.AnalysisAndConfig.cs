using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using static AASW08_Lib.Core.LibSessionManager;
using EVVARIO.Models;
using ApiService;
using ApiService.Models;
using Microsoft.Extensions.Logging.Abstractions;
using MvvmCross;
using mitevex.j1grpc;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace EVVARIO.Services
{
    public sealed partial class KAnalyzerService : AnalyzerService
    {
        /// <summary>
        ///     request the analyzer to save a sample
        /// </summary>
        /// <param name="ct"></param>
        /// <returns></returns>
        public override async Task<bool> AnaAnalysisSaveManual(CancellationToken ct)
        {
            try
            {
                var request = Request.NewAsync(CommandConstants.SAVE_SAMPLE(CommunicationEnums.e_CommandPrivilege.Analysis, 1), "");
                return await LibComm.AddRequestAsync(request, ct).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                AS_E("CALIBRATION", ex, "Analysis");
            }
            return false;
        }

        /// <summary>
        /// Start/stop datalogging
        /// </summary>
        /// <param name="command"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        public override async Task<bool> AnaAnalysisToggle(e_AnalysisDataloggerCmd command, CancellationToken ct)
        {
            try
            {
                // Sometimes just triggering the logitem index will clear the datalogging,
                // make sure that we don't clear it when we pause the datalogging.
                if (command == e_AnalysisDataloggerCmd.Clear) // here we should never get a clear; just interested in pause state ...
                {
                    command = e_AnalysisDataloggerCmd.Pause;
                }

                AS_W($"AnaAnalysisToggle: command: {command.ToString()}", "Analysis");

                var request = Request.NewAsync(CommandConstants.DATA_LOGGER_StartStopPause(command), "")
                    .SetPrivilege(CommunicationEnums.e_CommandPrivilege.Analysis);
                var res = await LibComm.AddRequestAsync(request, ct).ConfigureAwait(false);

                AS_W($"AnaAnalysisToggle: command: {command.ToString()} returned: {res.ToString()}", "Analysis");
                return res;
            }
            catch (Exception ex)
            {
                AS_E(nameof(AnaAnalysisToggle), ex, "Analysis");
            }

            return false;
        }

        /// <summary>
        /// Set the autozero analysis parameter
        /// </summary>
        /// <param name="ct"></param>
        /// <returns></returns>
        public override async Task<bool> AnaAutoZeroStart(CancellationToken ct)
        {
            bool bRetVal;

            try
            {
                var request = Request.NewAsync(CommandConstants.AUTOZERO_SET(false), "")
                    .SetPrivilege(CommunicationEnums.e_CommandPrivilege.Analysis);
                bRetVal = await LibComm.AddRequestAsync(request, ct).ConfigureAwait(false);
                AS_I($"{nameof(AnaAutoZeroStart)} result: {bRetVal}", "DeviceDataHost");
            }
            catch (Exception ex)
            {
                AS_E(nameof(AnaAutoZeroStart), ex, "DeviceDataHost");
                bRetVal = false;
            }

            return bRetVal;
        }

        /// <summary>
        ///  read the Configuration as received in the last LiveDataExtended request
        /// </summary>
        /// <param name="ct"></param>
        /// <returns>True if configuration was read and successfully stored in CurrentData.Configuration6 </returns>
        public override async Task<bool> AnaConfigMeasListSet(CancellationToken ct)
        {
            try
            {
                AS_I($"{nameof(AnaConfigMeasListSet)}", "DeviceDataHost");
                exitCode = ExitCode.Running;   // just setting a value that is not used for the error case
                pendingRequest = null;
                KxSession.StartUpdateConfiguration6(configuration, GenericCb);

                await commandLock.WaitAsync(ct);
                if (exitCode != ExitCode.Success)
                {
                    return false;
                }

                if (pendingRequest?.UserState is Configuration6 retrievedConfig6)
                {
                    AS_I($"{nameof(AnaConfigMeasListSet)} retrievedConfig: {retrievedConfig6}", "DeviceDataHost");
                    CurrentData.Configuration6 = retrievedConfig6;
                    return true;
                }

                AS_E($"{nameof(AnaConfigMeasListSet)} could not retrieve valid configuration 6", null, "DeviceDataHost");
                return false;
            }
            catch (Exception ex)
            {
                AS_E(nameof(AnaConfigMeasListSet), ex, "DeviceDataHost");
                return false;
            }
        }

        /// <summary>
        /// read the Configuration as received in the last LiveDataExtended request
        /// </summary>
        /// <param name="ct"></param>
        /// <returns></returns>
        public override async Task<bool> AnaConfigSet(CancellationToken ct)
        {
            try
            {
                AS_I($"{nameof(AnaConfigSet)}", "ANALYSIS_VAULT");
                exitCode = ExitCode.Running;   // just setting a value that is not used for the error case
                pendingRequest = null;
                KxSession.StartUpdateConfiguration4(configuration, GenericCb);

                await commandLock.WaitAsync(ct);
                if (exitCode != ExitCode.Success)
                {
                    return false;
                }

                if (pendingRequest?.UserState is Configuration4 retrievedConfig)
                {
                    AS_I($"{nameof(AnaConfigSet)} retrievedConfig: {retrievedConfig}", "ANALYSIS_VAULT");
                    CurrentData.Configuration4 = retrievedConfig;
                    if (configuration.EngineEfficiency is decimal efficiency)
                    {
                        AS_I($"{nameof(AnaConfigSet)} using submodule value {efficiency}", "ANALYSIS_VAULT");
                        exitCode = ExitCode.Running;   // just setting a value that is not used for the error case
                        pendingRequest = null;
                        KxSession.StartUpdateConfiguration5(configuration, GenericCb);
                        await commandLock.WaitAsync(ct);
                        if (exitCode != ExitCode.Success)
                        {
                            return false;
                        }

                        if (pendingRequest?.UserState is Configuration5 retrievedConfig5)
                        {
                            AS_I($"{nameof(AnaConfigSet)} retrievedConfig: {retrievedConfig5}", "ANALYSIS_VAULT");
                            CurrentData.Configuration5 = retrievedConfig5;
                            return true;
                        }
                        AS_E($"{nameof(AnaConfigSet)} could not retrieve valid configuration 5", null, "ANALYSIS_VAULT");
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                AS_E($"{nameof(AnaConfigSet)} could not retrieve valid configuration 4", null, "ANALYSIS_VAULT");
                return false;
            }
            catch (Exception ex)
            {
                AS_E(nameof(AnaConfigSet), ex, "ANALYSIS_VAULT");
                return false;
            }
        }
    }
}
