using System;
using System.Diagnostics;
using System.Threading;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using AASW08_Lib.Core.Communication;
using static AASW08_Lib.Core.Data.Analyzer.DataStructs;
using MITEVEX.VCom;

namespace AASW08_Lib.Core.K2.Data.Analyzer
{
    public partial class K2LibSessionManager : KxSessionManager
    {
        #region H2Periodic VARIABLES

        /// <summary>
        /// Returns the execution status of a H2Periodic test.
        /// </summary>
        public bool H2PeriodicRunning
        {
            get
            {
                return autozeroStopwatch != null;
            }
        }

        #endregion H2Periodic VARIABLES

        #region H2Periodic METHODS

        /// <summary>
        /// Processing H2Periodic datalogger response, starts the autozero stopwatch and notifies the result.
        /// </summary>
        /// <param name="rawData">The response that came from the analyzer.</param>
        /// <param name="callerRequest">The request to respond.</param>
        private void H2PeriodicDataloggerPCResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                V("H2PeriodicDataloggerPCResponse: {0}", Stringify(rawData));

                if (dlDataloggerStopRequest)
                {
                    throw new Exception("H2Periodic datalogger response not accepted.");
                }

                if (rawData != null
                    && rawData.Length > 1
                    && rawData[1] == CommandConstants.AUTOZERO_FUNCTION)
                {
                    ushort autozeroTime = pendingConfig.AutozeroTimeSec;
                    dlSwAllsteps = Stopwatch.StartNew();
                    V("H2Periodic datalogger started.");
                    _H2DataloggerPCResponse.Invoke(skipAutozero, autozeroTime, LibSessionManager.ExitCode.Success, callerRequest);
                }
                else
                {
                    // Invalid packet received.
                    protocolActionFailed("Invalid packet received for H2Periodic datalogger.",
                        callerRequest, null, periodicStats);
                }
            }
            catch (Exception ex)
            {
                protocolActionFailed("Exception processing H2Periodic datalogger response: " + ex.Message,
                    callerRequest, ex, periodicStats);
            }
        }

        /// <summary>
        /// Processing H2Periodic output while cleaning. When cleaning is done, the original autoclean
        /// interval and gas line mode are written back, otherwise the next snapshot is downloaded.
        /// </summary>
        /// <param name="output">The output received from the analyzer.</param>
        /// <param name="callerRequest">The request to respond.</param>
        private void H2PeriodicCleanOutputResponse(K2DataOutput output, Request callerRequest)
        {
            try
            {
                V("H2PeriodicCleanOutputResponse: {0}", output);

                if (dlDataloggerStopRequest)
                {
                    throw new Exception("H2Periodic clean output not accepted.");
                }

                if (output != null)
                {
                    DATA_LOGGER_SAMPLE sample = output.DataloggerSample;
                    if (sample.CleanDone())
                    {
                        V("Restoring datalogger autoclean interval: {0}", pendingConfig.DataloggerAutocleanTime);
                        AnalyzerDataProvider.AnalyzerData.Configuration4K2.DataloggerAutocleanTime = pendingConfig.DataloggerAutocleanTime;
                        if (pendingConfig.GasLineSwitchMode == GAS_LINE_ENUM.GAS_LINE_AUTO)
                        {
                            V("Restoring automatic gas line switch mode.");
                            AnalyzerDataProvider.AnalyzerData.Configuration4K2.GasLineSwitchMode = GAS_LINE_ENUM.GAS_LINE_AUTO;
                        }

                        Request cfgRequest = Request.New(CommandConstants.H2WriteConfigurationRAM(CommunicationEnums.e_CommandPrivilege.OPERATOR, AnalyzerDataProvider.AnalyzerData.Configuration4K2.ToRawByte(), 5), "", CommunicationEnums.e_AnalyzerSessionPath.H2Periodic);
                        cfgRequest.Action = new Request.Callback(H2PeriodicPresetCfg4WriteResponse);
                        cfgRequest.ActionFail = new Request.CallbackFail(protocolActionFailed);
                        V("H2Periodic restored Datalogger Autoclean Interval: {0}, gasline {1}",
                            AnalyzerDataProvider.AnalyzerData.Configuration4K2.DataloggerAutocleanTime,
                            AnalyzerDataProvider.AnalyzerData.Configuration4K2.GasLineSwitchMode);
                        AddRequest(cfgRequest, false);
                        return;
                    }
                }

                V("H2Periodic cleaning not done, downloading next snapshot.");
                Thread.Sleep(500);
                DownloadSnap(callerRequest.SessionPath);
            }
            catch (Exception ex)
            {
                protocolActionFailed("Exception processing H2Periodic clean output: " + ex.Message,
                    null, ex, periodicStats);
            }
        }

        /// <summary>
        /// Requests the stored configuration page 4 to preset the H2Periodic datalogger configuration.
        /// </summary>
        /// <param name="sessionPath">The session path of the request.</param>
        private void H2PeriodicStopRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            Request cfgRequest = Request.New(CommandConstants.CONFIG_PAGE_4_REQ, "", sessionPath).SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, CommunicationEnums.e_DeviceFamily.Analyzer, e_VComLayer.Protocol);
            cfgRequest.Action = new Request.Callback(H2PeriodicStopResponse);
            cfgRequest.ActionFail = new Request.CallbackFail(protocolActionFailed);

            buffer = new byte[256];
            lastCopiedBytes = 0;
            V("READ_CONFIGURATION_PAGE_4");
            AddRequest(cfgRequest, false);
        }

        /// <summary>
        /// Processes the configuration page 4 response and writes the H2Periodic datalogger configuration.
        /// </summary>
        /// <param name="rawData"> The response that came from the analyzer.</param>
        /// <param name="callerRequest">The request object that was sent to the device adapter.</param>
        private void H2PeriodicStopResponse(byte[] rawData, AASW08_Lib.Core.Communication.Request callerRequest)
        {
            try
            {
                V("H2PeriodicStopResponse: {0} bytes", rawData.Length);

                // Basic Configuration 4 packet validation.
                if (rawData != null
                    && rawData.Length > 1
                    && rawData[1] == CommandConstants.READ_CONFIGURATION_FUNCTION)
                {
                    // Correct packet, store saved configuration.
                    Array.Copy(rawData, CommandConstants.HEADER_LENGTH, buffer, 0, buffer.Length);

                    workingConfig = new K2Configuration4(buffer);
                    pendingConfig = new K2Configuration4(buffer);

                    workingConfig.AutozeroTimeSec = (ushort)(autozeroTimeMinutes * 60);
                    workingConfig.AutozeroAuto = false;
                    workingConfig.DataloggerAutocleanTime = 3;
                    workingConfig.GasLineSwitchMode = GAS_LINE_ENUM.GAS_LINE_DATALOGGER;

                    Request cfgRequest = Request.New(CommandConstants.H2WriteConfigurationRAM(CommunicationEnums.e_CommandPrivilege.OPERATOR, workingConfig.ToRawByte(), 5), "", callerRequest.SessionPath);
                    cfgRequest.Action = new Request.Callback(H2PeriodicPresetCfg4WriteResponse0Clean);
                    cfgRequest.ActionFail = new Request.CallbackFail(protocolActionFailed);
                    V("H2Periodic New AUTOZERO time: {0}, enabled: {1}, Datalogger Autoclean Interval: {2}, gasline {3}", workingConfig.AutozeroTimeSec, workingConfig.AutozeroAuto, workingConfig.DataloggerAutocleanTime, workingConfig.GasLineSwitchMode);
                    AddRequest(cfgRequest, false);
                }
                else
                {
                    // Invalid packet received.
                    protocolActionFailed("Invalid packet received for H2Periodic configuration.", callerRequest, null, periodicStats);
                }
            }
            catch (Exception ex)
            {
                protocolActionFailed("Exception processing H2Periodic Stop Configuration response: " + ex.Message, callerRequest, ex, periodicStats);
            }
        }

        /// <summary>
        /// Processing H2Periodic config 4 write response to disable internal, start autoclean and datalogger record mode.
        /// </summary>
        /// <param name="rawData">The response that came from the analyzer.</param>
        /// <param name="callerRequest">The request to respond.</param>
        protected void H2PeriodicPresetCfg4WriteResponse0Clean(byte[] rawData, Request callerRequest)
        {
            try
            {
                V("H2PeriodicPresetCfg4WriteResponse0Clean: {0}", Stringify(rawData));

                if (rawData != null && rawData.Length > 1 && rawData[1] == CommandConstants.H2_WRITE_CONFIGURATION_RAM_FUNCTION)
                {
                    AnalyzerDataProvider.AnalyzerData.Configuration4 = workingConfig;  // Update configuration with shadow variables.

                    Request cfgRequest = Request.New(CommandConstants.CLEAN_SET(), "", callerRequest.SessionPath);
                    cfgRequest.Action = new Request.Callback(H2Periodic0CleanResponse);
                    cfgRequest.ActionFail = new Request.CallbackFail(protocolActionFailed);
                    AddRequest(cfgRequest, false);
                }
                else
                {
                    // Invalid packet received.
                    protocolActionFailed("Invalid packet received for H2Periodic configuration.",
                        callerRequest, null, periodicStats);
                }
            }
            catch (Exception ex)
            {
                protocolActionFailed("Exception processing H2Periodic preset configuration response: " + ex.Message,
                    callerRequest, ex, periodicStats);
            }
        }

        /// <summary>
        /// Processing H2Periodic clean response. Downloads the snapshot while waiting for the cleaning.
        /// </summary>
        /// <param name="rawData">The response that came from the analyzer.</param>
        /// <param name="callerRequest">The request to respond.</param>
        protected void H2Periodic0CleanResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                V("H2Periodic0CleanResponse: {0}", Stringify(rawData));

                // This ack came without data.
                if (rawData != null
                    && rawData.Length > 1
                    && rawData[1] == CommandConstants.CLEAN_FUNCTION)
                {
                    V("Setting datalogger clean.");

                    DownloadSnap(CommunicationEnums.e_AnalyzerSessionPath.H2PeriodicCleanWaiting);
                }
                else
                {
                    // Invalid packet received.
                    protocolActionFailed("Invalid packet received for H2Periodic configuration.",
                        callerRequest, null, periodicStats);
                }
            }
            catch (Exception ex)
            {
                protocolActionFailed("Exception processing H2Periodic preset configuration response: " + ex.Message,
                    callerRequest, ex, periodicStats);
            }
        }

        #endregion H2Periodic METHODS
    }
}
