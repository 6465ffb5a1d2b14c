/*
 * Drives the periodic H2 sequence. The sequence's position comes from the elapsed time on
 * autozeroStopwatch, and the handlers chain analyzer requests through Action and ActionFail
 * callbacks. ComputeNextStep maps elapsed minutes and cycle counters to an H2Steps value and
 * writes the minutes and seconds shown in periodicStats. The response handlers check the ACK
 * function byte, then queue the next request through AddRequest or move the sequence on with
 * H2PeriodicNextStep. They share periodicStats, pendingConfig, workingConfig and
 * AnalyzerDataProvider's Configuration4K2, and every failure is sent to protocolActionFailed with
 * periodicStats.
 */
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using static AASW08_Lib.Core.Data.Analyzer.DataStructs;
using AASW08_Lib.Core.Data.Models;
using Newtonsoft.Json;
using System;
using System.Threading;

namespace AASW08_Lib.Core.K2.Data.Analyzer
{
    /// <summary>
    /// K2 Lib high level session manager
    /// </summary>
    public partial class K2LibSessionManager
    {
        #region "H2 PERIODIC"

        /// <summary>
        /// Picks the step from elapsed minutes, testing the latest window of the cycle first and
        /// the earliest last. Example: autozeroPhaseMinutes 6, idleMinutes 10, auto gas line with
        /// L1 2 and L2 3, clean 1, pause 4. The cycle is 26 minutes: 22–25 gives Pause, 21 gives
        /// Clean, 18–20 gives L2, 16–17 gives CleanL1L2, and below 16 the autozero windows apply.
        /// </summary>
        private H2Steps ComputeNextStep(bool even)
        {
            // This check runs before the stop request, so a stop with no stopwatch yields Idle
            // rather than Done.
            if (autozeroStopwatch == null)
            {
                SSM_W("Stopwatch not running", null, "GetStEp");
                periodicStats.Minutes = "00";
                periodicStats.Seconds = "00";
                return H2Steps.Idle;
            }
            if (periodicStats.StopRequest)
            {
                SSM_W("User stop", null, "GetStEp");
                periodicStats.Minutes = "00";
                periodicStats.Seconds = "00";
                return H2Steps.Done;
            }
            // Whole seconds, truncated. For example, 125 s gives Minutes "02" and Seconds "05".
            int elapsed = (int)(autozeroStopwatch.ElapsedMilliseconds / 1000);
            int min = elapsed / 60;
            periodicStats.Minutes = min.ToString().PadLeft(2, '0');
            periodicStats.Seconds = (elapsed - (min * 60)).ToString().PadLeft(2, '0');

            // The end of the full cycle includes the gas line times only in auto mode. It starts a
            // new cycle at autozero1 unless CurrentCycle has reached TotalCycles.
            if (min >= (autozeroPhaseMinutes + idleMinutes + (gasLineMode == GAS_LINE_ENUM.GAS_LINE_AUTO ? gasLineOneTime + gasLineTwoTime : 0) + cleanMinutes + pauseMinutes))
            {
                if (periodicStats.CurrentCycle >= periodicStats.TotalCycles)
                    return H2Steps.Done;
                else
                    return H2Steps.autozero1;
            }
            // Zero-length pause and clean phases are skipped, so time after the gas line phase
            // falls through to the earlier windows.
            if (pauseMinutes > 0)
            {
                if (min >= (autozeroPhaseMinutes + idleMinutes + (gasLineMode == GAS_LINE_ENUM.GAS_LINE_AUTO ? gasLineOneTime + gasLineTwoTime : 0) + cleanMinutes))
                    return H2Steps.Pause;
            }
            if (cleanMinutes > 0)
            {
                if (min >= (autozeroPhaseMinutes + idleMinutes + (gasLineMode == GAS_LINE_ENUM.GAS_LINE_AUTO ? gasLineOneTime + gasLineTwoTime : 0)))
                    return H2Steps.Clean;
            }
            if (gasLineMode == GAS_LINE_ENUM.GAS_LINE_AUTO)
            {
                // No check on gasLineTwoTime is needed here. When it and the later phases are
                // zero, this minute already meets the end-of-cycle test above.
                if (min >= (autozeroPhaseMinutes + idleMinutes + gasLineOneTime))
                    return H2Steps.L2;
                else if ((gasLineOneTime > 0) && (min >= (autozeroPhaseMinutes + idleMinutes)))
                    return H2Steps.CleanL1L2;
            }

            // These windows use autozeroTimeMinutes, which is a separate field from
            // autozeroPhaseMinutes. With autozeroTimeMinutes 2: minutes 0–1 give autozero1, 2–3
            // give autozero2, and 4–5 give autozero3.
            if (min < (autozeroTimeMinutes * 3))
            {
                if (min < (autozeroTimeMinutes * 2))
                {
                    if (min < autozeroTimeMinutes)
                    {
                        return H2Steps.autozero1;
                    }
                    else
                    {
                        // In the second and third windows, the even flag switches between logging
                        // and the next autozero.
                        if (even)
                            return H2Steps.Datalogger;
                        else
                            return H2Steps.autozero2;
                    }
                }
                else
                {
                    if (even)
                        return H2Steps.Datalogger;
                    else
                        return H2Steps.autozero3;
                }
            }
            // Time past three autozero windows but before the later phases is spent logging.
            return H2Steps.Datalogger;
        }
        /// <summary>
        /// Periodic high level H2 sequence
        /// </summary>
        protected void H2PeriodicFinalSwitchOffResponse(byte[] rawData, AASW08_Lib.Core.Communication.Request callerRequest)
        {
            // Any exception, including one from reading callerRequest, goes to
            // protocolActionFailed with periodicStats.
            try
            {
                V("Rawdata = {0}",
                new object[] { Stringify(rawData) });

                // The ACK checks only log through E; the restore or advance below follows them.
                if (rawData == null)
                {
                    E(null, "Expected ACK but was {0}", Stringify(rawData));
                }
                else if (rawData.Length < 2)
                {
                    E(null, "Expected ACK but was {0}", Stringify(rawData));
                }
                else if (rawData[1] != CommandConstants.SWITCH_FUNCTION)
                {
                    E(null, "Expected ACK but was {0}", Stringify(rawData));
                }
                // pendingConfig holds the user's settings saved before the periodic run. Only
                // these four fields are copied back into the shared configuration before it is
                // written.
                if (pendingConfig != null)
                {
                    V("Restoring previous output paramiters", new object[] { });

                    AnalyzerDataProvider.AnalyzerData.Configuration4K2.AutozeroTimeSec = pendingConfig.AutozeroTimeSec;
                    AnalyzerDataProvider.AnalyzerData.Configuration4K2.AutozeroAuto = pendingConfig.AutozeroAuto;
                    AnalyzerDataProvider.AnalyzerData.Configuration4K2.DataloggerAutocleanTime = pendingConfig.DataloggerAutocleanTime;
                    AnalyzerDataProvider.AnalyzerData.Configuration4K2.GasLineSwitchMode = pendingConfig.GasLineSwitchMode;
                    // The write keeps the caller's session path, and VerifyResponse handles its
                    // reply.
                    var request = Request.New(CommandConstants.H2WriteConfigurationRAM(CommunicationEnums.e_CommandPrivilege.OPERATOR, AnalyzerDataProvider.AnalyzerData.Configuration4K2.ToRawByte(), 5), "", callerRequest.SessionPath);
                    request.Action = new Request.Callback(VerifyResponse);
                    request.ActionFail = new Request.CallbackFail(protocolActionFailed);
                    V("Writing last user K2Configuration {0}, {1}, {2}, {3}",
                        new object[] {
                        AnalyzerDataProvider.AnalyzerData.Configuration4K2.AutozeroTimeSec,
                        AnalyzerDataProvider.AnalyzerData.Configuration4K2.AutozeroAuto,
                        AnalyzerDataProvider.AnalyzerData.Configuration4K2.DataloggerAutocleanTime,
                        AnalyzerDataProvider.AnalyzerData.Configuration4K2.GasLineSwitchMode,
                        });

                    AddRequest(request, false);
                }
                else
                {
                    V("No configuration to restore, proceed to sleep", new object[] { });

                    // With nothing to restore, the switch-off reply is handed straight to
                    // VerifyResponse, so both branches continue through H2PeriodicNextStep.
                    VerifyResponse(rawData, callerRequest);
                }
            }
            catch (Exception ex)
            {
                protocolActionFailed("H2PeriodicDoneSwitchOff: " + ex.Message, callerRequest, ex, periodicStats);
            }
        }

        /// <summary>
        /// Receives the configuration-RAM write reply or the forwarded switch-off reply. It checks
        /// the write function byte, then advances the periodic sequence.
        /// </summary>
        private void VerifyResponse(byte[] rawData, AASW08_Lib.Core.Communication.Request callerRequest)
        {
            try
            {
                V("Rawdata = {0}",
                new object[] { Stringify(rawData) });

                if (rawData == null || rawData.Length < 2 || rawData[1] != CommandConstants.H2_WRITE_CONFIGURATION_RAM_FUNCTION)
                {
                    E(null, "Expected ACK but was {0}", Stringify(rawData));
                }
                V("Good exit", new object[] { });

                H2PeriodicNextStep(callerRequest);
            }
            catch (Exception ex)
            {
                protocolActionFailed("H2PeriodicDoneSwitchOff: " + ex.Message, callerRequest, ex, periodicStats);
            }
        }


        /// <summary>
        /// Waits for the analyzer's clean to finish, then writes the clean duration into
        /// workingConfig. Its reply goes to H2PeriodicPresetCfg4WriteResponse.
        /// </summary>
        private void ApplyCleanTimeConfig(K2DataOutput rawData, AASW08_Lib.Core.Communication.Request callerRequest)
        {
            try
            {
                V("Rawdata = {0}", new object[] { rawData });

                // A null output counts as not finished and leads to another snapshot.
                if (rawData != null && rawData.DataloggerSample.CleanDone())
                {
                    // The field is in seconds, so cleanMinutes 3 becomes 180.
                    workingConfig.DataloggerAutocleanTime = (ushort)(cleanMinutes * 60);
                    var request = Request.New(CommandConstants.H2WriteConfigurationRAM(CommunicationEnums.e_CommandPrivilege.OPERATOR, workingConfig.ToRawByte(), 5), "", CommunicationEnums.e_AnalyzerSessionPath.H2Periodic);

                    request.Action = new Request.Callback(H2PeriodicPresetCfg4WriteResponse);
                    request.ActionFail = new Request.CallbackFail(protocolActionFailed);

                    V("Writing new clean config {0}, {1}, {2}, {3}",
                        new object[] {
            workingConfig.AutozeroTimeSec,
            workingConfig.AutozeroAuto,
            workingConfig.DataloggerAutocleanTime,
            workingConfig.GasLineSwitchMode,
                        });
                    AddRequest(request, false);
                }
                else
                {
                    V("Clean isn't ended... let's wait.", new object[] { });
                    // Waits half a second before asking for a new snapshot, tagged with the
                    // clean-waiting session path.
                    Thread.Sleep(500);
                    DownloadSnap(CommunicationEnums.e_AnalyzerSessionPath.H2PeriodicCleanWaiting);
                }
            }
            catch (Exception ex)
            {
                // Passes null because this handler receives no caller request of its own.
                protocolActionFailed("H2PeriodicPresetCfg1WriteResponse: " + ex.Message, null, ex, periodicStats);
            }
        }


        /// <summary>
        /// After the switch ACK that comes before autozero, turns the pump on.
        /// H2PeriodicPumpOnResponse handles the pump reply.
        /// </summary>
        protected void H2PeriodicSwitchBeforeAZResponse(byte[] rawData, AASW08_Lib.Core.Communication.Request callerRequest)
        {
            try
            {
                V("Rawdata = {0}",
              new object[] { Stringify(rawData) });
                if (rawData == null || rawData.Length < 2 || rawData[1] != CommandConstants.SWITCH_FUNCTION)
                {
                    E(null, "Expected ACKbut was {0}", Stringify(rawData));
                }
                V("Cycle : {0} of {1}",
                    new object[] { periodicStats.CurrentCycle, periodicStats.TotalCycles });
                // The pump request keeps the caller's session path and goes to the analyzer at
                // operator privilege over the serial layer.
                var request = Request.New(CommandConstants.PUMP_ON, "", callerRequest.SessionPath).SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, CommunicationEnums.e_DeviceFamily.Analyzer, MITEVEX.VCom.e_VComLayer.Serial);
                request.Action = new Request.Callback(H2PeriodicPumpOnResponse);
                request.ActionFail = new Request.CallbackFail(protocolActionFailed);
                AddRequest(request, false);
            }
            catch (Exception ex)
            {
                protocolActionFailed("H2PeriodicSwitchOnResponse: " + ex.Message, callerRequest, ex, periodicStats);
            }
        }
        #endregion
    }
}
