/*
 * Handles the device's answers to the commands of an H2 periodic run, where each handler is the
 * callback of the request sent before it. A handler logs the answer and checks that its second
 * byte echoes the expected function code. It then either queues the next command with its own
 * successor as callback, or hands control to H2PeriodicNextStep. The chains are pump on, then
 * autozero set, then autozero start; a separate autozero retry pair; and switch before clean, then
 * clean. All handlers log progress from the shared periodicStats and send any exception to
 * protocolActionFailed together with the failing request and those stats.
 */
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using AASW08_Lib.Core.Utils;
using System;
using static AASW08_Lib.Core.K2.K2LibProtocol;
using static AASW08_Lib.Core.Utils.LogUtils;
using static System.DateTime;

namespace AASW08_Lib.Core.K2.Data.Analyzer
{
    public partial class K2LibSessionManager : KxSessionManager
    {
        #region K2 Periodic ONLY
        /// <summary>
        /// Callback for the pump-on command; it does not advance the step itself but queues an
        /// autozero set whose answer does.
        /// </summary>
        protected void H2PeriodicPumpOnResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                LogInfo($"H2 - PUMP ON response: {Stringify(rawData)}");
                // Null is tested before Length, and Length before index 1, so a missing or
                // one-byte answer is reported instead of throwing; a mismatch is only reported and
                // the chain still goes on.
                if (rawData == null || rawData.Length < 2 || rawData[1] != (byte)_commandCode.PUMP_SET)
                    ReportError(null, $"Unexpected response for ByteMap: {Stringify(rawData)}");
                LogInfo($"H2 Periodic - {periodicStats.CurrentCycle} of total {periodicStats.TotalCycles}");
                // The new request keeps the caller's session path, so its answer is routed through
                // the same session; H2PeriodicAutozeroStartResponse runs on success and
                // protocolActionFailed on failure.
                var req = Request.New(CommandConstants.AUTOZERO_SET(false), "", callerRequest.SessionPath);
                req.Action = new Request.Callback(H2PeriodicAutozeroStartResponse);
                req.ActionFail = new Request.CallbackFail(protocolActionFailed);
                AddRequest(req);
            }
            catch (Exception ex)
            {
                protocolActionFailed($"H2 - Error on PUMP ON response: {ex.Message}", callerRequest, ex, periodicStats);
            }
        }
        protected void H2PeriodicAutozeroStartResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                LogInfo($"H2 - Autozero response: {Stringify(rawData)}");
                if (rawData == null || rawData.Length < 2 || rawData[1] != (byte)_commandCode.AUTOZERO_SET)
                    ReportError(null, $"Unexpected response for ByteMap: {Stringify(rawData)}");
                LogInfo($"H2 Periodic - {periodicStats.CurrentCycle} of total {periodicStats.TotalCycles}");
                // A new stopwatch object is created each time an autozero start answer arrives, so
                // timing counts from this answer.
                autozeroStopwatch = System.Diagnostics.Stopwatch.StartNew();
                H2PeriodicNextStep(callerRequest);
            }
            catch (Exception ex)
            {
                protocolActionFailed($"H2 - Error on Autozero ON response: {ex.Message}", callerRequest, ex, periodicStats);
            }

        }
        /// <summary>
        /// First half of the retry pair: its answer is not checked at all and only leads to a new
        /// autozero set, whose answer goes to H2PeriodicAutozeroRetryStartResponse.
        /// </summary>
        protected void H2PeriodicAutozeroRetryStopResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                LogInfo($"H2 - Autozero Stop retry response: {Stringify(rawData)}");
                LogInfo($"H2 Periodic - {periodicStats.CurrentCycle} of total {periodicStats.TotalCycles}");
                var req = Request.New(CommandConstants.AUTOZERO_SET(false), "", callerRequest.SessionPath);
                req.Action = new Request.Callback(H2PeriodicAutozeroRetryStartResponse);
                req.ActionFail = new Request.CallbackFail(protocolActionFailed);
                AddRequest(req);
            }
            catch (Exception ex)
            {
                protocolActionFailed($"H2 - Error on Autozero Stop retry response: {ex.Message}", callerRequest, ex, periodicStats);
            }
        }
        protected void H2PeriodicAutozeroRetryStartResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                LogInfo($"H2 - Autozero Starts retry response: {Stringify(rawData)}");
                LogInfo($"H2 Periodic - {periodicStats.CurrentCycle} of total {periodicStats.TotalCycles}");
                // Unlike the first autozero start, a retry does not replace autozeroStopwatch, so
                // any time read from it still counts from the earlier start.
                H2PeriodicNextStep(callerRequest);
            }
            catch (Exception ex)
            {
                protocolActionFailed($"H2 - Error on Autozero Starts retry response: {ex.Message}", callerRequest, ex, periodicStats);
            }
        }

        /// <summary>
        /// Takes one periodic sample: it asks for a snapshot to be saved to CSV, restarts the
        /// sample timer and counts the sample. DownloadSnap only queues the request, so the count
        /// goes up before the snapshot data has arrived.
        /// </summary>
        private void RecordSample(byte[] rawData, Request callerRequest)
        {
            try
            {
                LogInfo($"H2 Periodic - minutes: {periodicStats.Minutes}, seconds: {periodicStats.Seconds}, currentCycle: {periodicStats.CurrentCycle}, totalCycles: {periodicStats.TotalCycles}, samples: {periodicStats.Samples}");

                periodicStats.SaveToCSV = true; ;
                DownloadSnap(callerRequest.SessionPath);

                //reset stopwatch
                sampleStopwatch.Restart();

                // Incremented only after DownloadSnap and the timer restart have returned without
                // throwing, so an exception there leaves the count unchanged.
                periodicStats.Samples++;
            }
            catch (Exception ex)
            {
                protocolActionFailed($"H2 - Error on Analyzer Snap: {ex.Message}", callerRequest, ex, periodicStats);
            }

        }

        /// <summary>
        /// Handles switch answers inside the periodic run; after the echo check it advances
        /// straight to the next step.
        /// </summary>
        protected void H2PeriodicSwitchResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                LogInfo($"H2 - Switch to AnalyzerA/B response: {Stringify(rawData)}");
                if (rawData == null || rawData.Length < 2 || rawData[1] != (byte)_commandCode.SWITCH_SET)
                    ReportError(null, $"Unexpected response for ByteMap: {Stringify(rawData)}");
                H2PeriodicNextStep(callerRequest);
            }
            catch (Exception ex)
            {
                protocolActionFailed($"H2 - Error on Switch to AnalyzerA/B response: {ex.Message}", callerRequest, ex, periodicStats);
            }
        }
        /// <summary>
        /// Switch answer used ahead of cleaning: rather than advancing, it queues CLEAN_SET and
        /// leaves H2PeriodicCleanResponse to advance once the clean answer arrives.
        /// </summary>
        protected void H2PeriodicSwitchBeforeCleanResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                LogInfo($"H2 - Switch to AnalyzerA/B for H2 Periodic before clean response: {Stringify(rawData)}");
                if (rawData == null || rawData.Length < 2 || rawData[1] != (byte)_commandCode.SWITCH_SET)
                    ReportError(null, $"Unexpected response for ByteMap: {Stringify(rawData)}");
                LogInfo($"H2 Periodic - {periodicStats.CurrentCycle} of total {periodicStats.TotalCycles}");

                var req = Request.New(CommandConstants.CLEAN_SET(), "", callerRequest.SessionPath);
                req.Action = new Request.Callback(H2PeriodicCleanResponse);
                req.ActionFail = new Request.CallbackFail(protocolActionFailed);
                AddRequest(req);
            }
            catch (Exception ex)
            {
                protocolActionFailed($"H2 - Error on Switch to AnalyzerA/B response before clean: {ex.Message}", callerRequest, ex, periodicStats);
            }
        }
        protected void H2PeriodicCleanResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                LogInfo($"H2 - Clean stop for H2 periodic response: {Stringify(rawData)}");
                if (rawData == null || rawData.Length < 2 || rawData[1] != (byte)_commandCode.CLEAN_SET)
                    ReportError(null, $"Unexpected response for ByteMap: {Stringify(rawData)}");
                H2PeriodicNextStep(callerRequest);
            }
            catch (Exception ex)
            {
                protocolActionFailed($"H2 - Error on Clean stop for H2 periodic response: {ex.Message}", callerRequest, ex, periodicStats);
            }
        }
        #endregion
    }
}
