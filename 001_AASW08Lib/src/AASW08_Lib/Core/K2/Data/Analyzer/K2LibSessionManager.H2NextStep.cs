/*
 * Runs one step of the periodic H2 test as a state machine that is fed by the analyzer's own
 * responses. Each call gets the request that just completed. If that request carries a
 * K2DataOutput, the shared periodicStats is refreshed from its datalogger sample and reported to
 * the caller. ComputeNextStep then chooses a step. When the step changes, one analyzer command is
 * queued, and its Action callback carries the flow on. When the step is unchanged, the method
 * waits and downloads another snapshot instead. periodicStats, m_autoZeroNext, sampleStopwatch and
 * autozeroStopwatch are shared with the start methods and the response handlers.
 */
using AASW08_Lib.Core.Data.Analyzer;
using System;
using System.Linq;
using AASW08_Lib.Core.Communication;
using System.Collections.Generic;
using static AASW08_Lib.Core.Communication.CommunicationEnums;
using static AASW08_Lib.Core.Utilities.LoggingTools;
using MITEVEX.Lang;
using System.Threading;
using static AASW08_Lib.Core.Communication.CommandConstants;
using System.Diagnostics;
using MITEVEX.VCom;
using static AASW08_Lib.Core.LibSessionManager;

namespace AASW08_Lib.Core.K2.Data.Analyzer
{
    /// <summary>
    /// This subclass of session manager sends requests to the analyzer.
    /// </summary>
    public partial class K2LibSessionManager : KxSessionManager
    {
        protected void H2PeriodicNextStep(Request callerRequest) {
            try {
                // Stays null when the finished request carried no data output, and
                // GetValueOrDefault at the ComputeNextStep call turns that into false.
                bool? localRestartAz = null;
                string azStr = "";
                string cleanStr = "";
                // The pattern match fails for a null request or a non-output UserState, so the
                // stats keep their previous flags and no report is sent.
                if (callerRequest?.UserState is K2DataOutput lastDataOutput) {
                    localRestartAz = lastDataOutput.DataloggerSample.AutozeroDone();
                    periodicStats.AutoZeroDone = lastDataOutput.DataloggerSample.AutozeroDone();
                    periodicStats.CleanDone = lastDataOutput.DataloggerSample.CleanDone();
                    // A status is true only when its flag bit is set in statuses, because the
                    // masked value must equal the whole flag.
                    periodicStats.L1 = (lastDataOutput.DataloggerSample.statuses & DL_STATUSES_ENUM.L1_STATUS) == DL_STATUSES_ENUM.L1_STATUS;
                    periodicStats.L2 = (lastDataOutput.DataloggerSample.statuses & DL_STATUSES_ENUM.L2_STATUS) == DL_STATUSES_ENUM.L2_STATUS;
                    azStr = periodicStats.AutoZeroDone
                        ? "AZ=√"
                        : "AZ=X";
                    cleanStr = periodicStats.CleanDone
                        ? "Clean=√"
                        : "Clean=X";
                    // The report goes out before the step decision, so the listener sees the flags
                    // and the SaveToCSV value left by the previous call.
                    _H2PeriodicResponse?.Invoke(ExitCode.Success, periodicStats, callerRequest);
                }
                // SaveToCSV is set to true only in the sampling branch below, after this call's
                // report has gone out. It is therefore carried by the next call's report and then
                // cleared here.
                periodicStats.SaveToCSV = false;
                H2Steps requestedStep = ComputeNextStep(localRestartAz.GetValueOrDefault());
                // A changed step enters the new step by queueing a single command. An unchanged
                // step falls to the else branch, which only polls.
                if (requestedStep != periodicStats.CurrentStep) {
                    SupressLogging($"Precondition: currentStep: {periodicStats.CurrentStep}, new: {requestedStep}.elapsed: {periodicStats.Minutes}m, {periodicStats.Seconds}s, currentcycle: {periodicStats.CurrentCycle}/{periodicStats.TotalCycles}, samples={periodicStats.Samples}, {azStr}, {cleanStr}");
                    periodicStats.CurrentStep = requestedStep;
                    switch (periodicStats.CurrentStep) {
                        #region T0: Preconditon
                        case H2Steps.autozero1:
                            // First step: Precondition
                            periodicStats.CurrentCycle++;
                            // Records which autozero stage (1, 2 or 3) was last entered.
                            m_autoZeroNext = 1;
                            // The gas line mode picks the SWITCH_LINE form: no argument for
                            // alternate, false for L2 and true for any other mode. Every form
                            // answers to H2PeriodicSwitchBeforeAZResponse.
                            if (gasLineMode == GAS_LINE_ENUM.GAS_LINE_ALTERNATE) {
                                SupressLogging($"STEP0: AZ-1 Change m_initialMethodToUse! past[{periodicStats.Minutes}m{periodicStats.Seconds}s curcyc[{periodicStats.CurrentCycle}/{periodicStats.TotalCycles}], totalSmps={periodicStats.Samples}, {azStr}, {cleanStr}");
                                Request gasSwithReq = Request.New(SWITCH_LINE(), "", callerRequest.SessionPath);
                                gasSwithReq.Action = H2PeriodicSwitchBeforeAZResponse;
                                gasSwithReq.ActionFail = protocolActionFailed;
                                AddRequest(gasSwithReq);
                            }
                            else if (gasLineMode == GAS_LINE_ENUM.GAS_LINE_L2) {
                                SupressLogging($"STEP0: AZ-1 Change m_initialMethodToUse! past[{periodicStats.Minutes}m{periodicStats.Seconds}s curcyc[{periodicStats.CurrentCycle}/{periodicStats.TotalCycles}], totalSmps={periodicStats.Samples}, {azStr}, {cleanStr}");
                                Request gasSwithReq = Request.New(SWITCH_LINE(false), "", callerRequest.SessionPath);
                                gasSwithReq.Action = H2PeriodicSwitchBeforeAZResponse;
                                gasSwithReq.ActionFail = protocolActionFailed;
                                AddRequest(gasSwithReq);
                            }
                            else {
                                SupressLogging($"STEP0: AZ-1 Not using background and not using L2, just doing sample run. past[{periodicStats.Minutes}m{periodicStats.Seconds}s curcyc[{periodicStats.CurrentCycle}/{periodicStats.TotalCycles}], totalSmps={periodicStats.Samples}, {azStr}, {cleanStr}");
                                Request gasSwithReq = Request.New(SWITCH_LINE(true), "", callerRequest.SessionPath);
                                gasSwithReq.Action = H2PeriodicSwitchBeforeAZResponse;
                                gasSwithReq.ActionFail = protocolActionFailed;
                                AddRequest(gasSwithReq);
                            }

                            break;
                        #endregion
                        #region T1: Autozero
                        case H2Steps.autozero2:
                            m_autoZeroNext = 2;
                            SupressLogging($"STEP1: AZ-2 Issue AZ. past[{periodicStats.Minutes}m{periodicStats.Seconds}s curcyc[{periodicStats.CurrentCycle}/{periodicStats.TotalCycles}], totalSmps={periodicStats.Samples}, {azStr}, {cleanStr}");
                            // autozero2 and autozero3 send the same AUTOZERO_SET(true) with the
                            // same callback and differ only in m_autoZeroNext.
                            Request reqGetAZ2 = Request.New(CommandConstants.AUTOZERO_SET(true), "", callerRequest.SessionPath);
                            reqGetAZ2.Action = H2PeriodicAutozeroRetryStopResponse;
                            reqGetAZ2.ActionFail = protocolActionFailed;
                            AddRequest(reqGetAZ2);
                            break;
                        case H2Steps.autozero3:
                            m_autoZeroNext = 3;
                            SupressLogging($"STEP2: AZ-3 Issue AZ. past[{periodicStats.Minutes}m{periodicStats.Seconds}s curcyc[{periodicStats.CurrentCycle}/{periodicStats.TotalCycles}], totalSmps={periodicStats.Samples}, {azStr}, {cleanStr}");
                            Request reqGetAZ3 = Request.New(CommandConstants.AUTOZERO_SET(true), "", callerRequest.SessionPath);
                            reqGetAZ3.Action = H2PeriodicAutozeroRetryStopResponse;
                            reqGetAZ3.ActionFail = protocolActionFailed;
                            AddRequest(reqGetAZ3);
                            break;
                        #endregion
                        #region T2: Datalogger
                        case H2Steps.Datalogger:
                            SupressLogging($"STEP3: Start datalogger. past[{periodicStats.Minutes}m{periodicStats.Seconds}s curcyc[{periodicStats.CurrentCycle}/{periodicStats.TotalCycles}], totalSmps={periodicStats.Samples}, {azStr}, {cleanStr}");
                            // The datalogger step sends AUTOZERO_SET(true) as well, but its
                            // response is handled by RecordSample.
                            Request dataloggerReq = Request.New(AUTOZERO_SET(true), "", callerRequest.SessionPath);
                            dataloggerReq.Action = RecordSample;
                            dataloggerReq.ActionFail = protocolActionFailed;
                            AddRequest(dataloggerReq);
                            break;
                        #endregion
                        #region T3: Clean
                        case H2Steps.CleanL1L2:
                            SupressLogging($"STEP4: Clean L1-L2, L1,L2 closed. past[{periodicStats.Minutes}m{periodicStats.Seconds}s curcyc[{periodicStats.CurrentCycle}/{periodicStats.TotalCycles}], totalSmps={periodicStats.Samples}");
                            // The sample counter is zeroed when a clean or L2 step is entered, so
                            // the throttle below treats the first sample of the next sampling step
                            // as immediate.
                            periodicStats.Samples = 0;
                            Request switchToNONeedlReq = Request.New(SWITCH_LINE(false), "", callerRequest.SessionPath);
                            switchToNONeedlReq.Action = H2PeriodicSwitchBeforeCleanResponse;
                            switchToNONeedlReq.ActionFail = protocolActionFailed;
                            AddRequest(switchToNONeedlReq);

                            break;
                        case H2Steps.L2:
                            SupressLogging($"STEP4: Switch method to L2. past[{periodicStats.Minutes}m{periodicStats.Seconds}s curcyc[{periodicStats.CurrentCycle}/{periodicStats.TotalCycles}], totalSmps={periodicStats.Samples}");
                            periodicStats.Samples = 0;
                            // Uses the same SWITCH_LINE(false) as CleanL1L2, but the response goes
                            // to H2PeriodicSwitchResponse rather than the before-clean handler.
                            Request switchToL2Req = Request.New(SWITCH_LINE(false), "", callerRequest.SessionPath);
                            switchToL2Req.Action = H2PeriodicSwitchResponse;
                            switchToL2Req.ActionFail = protocolActionFailed;
                            AddRequest(switchToL2Req);

                            break;
                        case H2Steps.Clean:
                            // Same mode-to-argument choice as in autozero1, but every form answers
                            // to H2PeriodicSwitchBeforeCleanResponse.
                            if (gasLineMode == GAS_LINE_ENUM.GAS_LINE_ALTERNATE) {
                                SupressLogging($"STEP4: Clean switch back to background. past[{periodicStats.Minutes}m{periodicStats.Seconds}s curcyc[{periodicStats.CurrentCycle}/{periodicStats.TotalCycles}], totalSmps={periodicStats.Samples}, {azStr}, {cleanStr}");
                                Request gasSwithReq = Request.New(SWITCH_LINE(), "", callerRequest.SessionPath);
                                gasSwithReq.Action = H2PeriodicSwitchBeforeCleanResponse;
                                gasSwithReq.ActionFail = protocolActionFailed;
                                AddRequest(gasSwithReq);
                            }
                            else if (gasLineMode == GAS_LINE_ENUM.GAS_LINE_L2) {
                                SupressLogging($"STEP4: Clean switch back from L2. past[{periodicStats.Minutes}m{periodicStats.Seconds}s curcyc[{periodicStats.CurrentCycle}/{periodicStats.TotalCycles}], totalSmps={periodicStats.Samples}, {azStr}, {cleanStr}");
                                Request gasSwithReq = Request.New(SWITCH_LINE(false), "", callerRequest.SessionPath);
                                gasSwithReq.Action = H2PeriodicSwitchBeforeCleanResponse;
                                gasSwithReq.ActionFail = protocolActionFailed;
                                AddRequest(gasSwithReq);
                            }
                            else {
                                SupressLogging($"STEP4: Clean and not using background and not using L2, just doing sample, go on to pump off. past[{periodicStats.Minutes}m{periodicStats.Seconds}s curcyc[{periodicStats.CurrentCycle}/{periodicStats.TotalCycles}], totalSmps={periodicStats.Samples}, {azStr}, {cleanStr}");
                                Request gasSwithReq = Request.New(SWITCH_LINE(true), "", callerRequest.SessionPath);
                                gasSwithReq.Action = H2PeriodicSwitchBeforeCleanResponse;
                                gasSwithReq.ActionFail = protocolActionFailed;
                                AddRequest(gasSwithReq);
                            }
                            // Here the counter is zeroed after the request is queued, whatever the
                            // gas line mode.
                            periodicStats.Samples = 0;
                            break;
                        #endregion
                        #region Idle Clean Pause Done
                        case H2Steps.Pause:
                            SupressLogging($"STEP5: Pause immediately finish execution (set idle). past[{periodicStats.Minutes}m{periodicStats.Seconds}s curcyc[{periodicStats.CurrentCycle}/{periodicStats.TotalCycles}], totalSmps={periodicStats.Samples}, {azStr}, {cleanStr}");
                            // Pause turns the pump off with operator privilege on the WINHID
                            // layer, and the response goes to H2PeriodicPumpOffResponse.
                            Request pumpOffReq = Request.New(PUMP_OFF, "", callerRequest.SessionPath).SetPrivilege(e_CommandPrivilege.OPERATOR, e_DeviceFamily.Analyzer, e_VComLayer.WINHID);
                            pumpOffReq.Action = H2PeriodicPumpOffResponse;
                            pumpOffReq.ActionFail = protocolActionFailed;
                            AddRequest(pumpOffReq);
                            break;
                        case H2Steps.Idle:
                            SupressLogging($"STEP5: Idle mode, stop nothing. past[{periodicStats.Minutes}m{periodicStats.Seconds}s curcyc[{periodicStats.CurrentCycle}/{periodicStats.TotalCycles}], totalSmps={periodicStats.Samples}, {azStr}, {cleanStr}");
                            // Idle queues no command and downloads a snapshot on the Snap path
                            // rather than on the caller's session path.
                            DownloadSnap(e_AnalyzerSessionPath.Snap);
                            break;
                        case H2Steps.Done:
                            SupressLogging($"STEP5: Finalize. past[{periodicStats.Minutes}m{periodicStats.Seconds}s curcyc[{periodicStats.CurrentCycle}/{periodicStats.TotalCycles}], totalSmps={periodicStats.Samples}, {azStr}, {cleanStr}");
                            // Stopping the watch leaves it non-null, so H2PeriodicRunning stays
                            // true until the polling branch for Done sets it to null.
                            autozeroStopwatch.Stop();
                            Request finalSwitchOffReq = Request.New(SWITCH_LINE(), "", callerRequest.SessionPath);
                            finalSwitchOffReq.Action = H2PeriodicFinalSwitchOffResponse;
                            finalSwitchOffReq.ActionFail = protocolActionFailed;
                            AddRequest(finalSwitchOffReq);
                            break;
                        #endregion
                        default:
                            // Reached only for an H2Steps value that has no case above. The step
                            // has already been stored, so later calls with the same step fall to
                            // the matching default in the polling branch.
                            SSM_ERR($"INVALID STEP! At {periodicStats.CurrentStep.ToString()}, not found in execution!", null, null, "UNKNOWN STEP TYPE");
                            break;
                    }

                }
                else {
                    // The step is unchanged, so the code waits and downloads a fresh snapshot for
                    // the next evaluation.
                    SupressLogging($"EVALUATION: In Action. past[{periodicStats.CurrentStep}]. Elapsed: {periodicStats.Minutes}m, {periodicStats.Seconds}s, Cycle={periodicStats.CurrentCycle}/{periodicStats.TotalCycles}, Samples={periodicStats.Samples}, {azStr}, {cleanStr}");
                    switch (periodicStats.CurrentStep) {
                        case H2Steps.autozero1:
                            {
                                // Polls after 250 ms when the last sample reported autozero done,
                                // and after 1000 ms otherwise, including when no sample came in.
                                if (localRestartAz == true) {
                                    Thread.Sleep(250);
                                }
                                else {
                                    Thread.Sleep(1000);
                                }

                                DownloadSnap(callerRequest.SessionPath); // We expect this to refresh thus azstatus == true
                                break;
                            }
                        case H2Steps.autozero2:
                            {
                                if (localRestartAz == true) {
                                    Thread.Sleep(250);
                                }
                                else {
                                    Thread.Sleep(1000);
                                }

                                DownloadSnap(callerRequest.SessionPath); // We expect this to refresh thus azstatus == true
                                break;
                            }
                        case H2Steps.autozero3:
                            {
                                if (localRestartAz == true) {
                                    Thread.Sleep(250);
                                }
                                else {
                                    Thread.Sleep(1000);
                                }

                                DownloadSnap(callerRequest.SessionPath); // We expect this to refresh thus azstatus == true
                                break;
                            }
                        case H2Steps.Datalogger:
                        case H2Steps.L2:
                            {
                                // Paces the samples to m_h2PeriodicSensoryElapsedTime seconds. For
                                // example, with 10 s and sampleStopwatch at 8500 ms, sleepTime is
                                // 1500. That is under 2000, so the code sleeps 1.5 s, flags
                                // SaveToCSV, downloads and counts the sample. With the stopwatch
                                // at 3000 ms, sleepTime is 7000, so the code sleeps 1 s, downloads
                                // and returns without counting. When Samples is 0, no throttle
                                // applies and the sample is taken at once.
                                int sleepTime = 0;
                                if (periodicStats.Samples > 0) {
                                    int downloadElapsed = (int)sampleStopwatch.ElapsedMilliseconds;
                                    // A ushort times 1000 is at most 65,535,000, which fits in an
                                    // int.
                                    int requestedElapsed = m_h2PeriodicSensoryElapsedTime * 1000;
                                    if (requestedElapsed > downloadElapsed) {
                                        sleepTime = requestedElapsed - downloadElapsed;
                                    }
                                    else {
                                        sleepTime = 0;
                                    }

                                    if (sleepTime < 2000) {
                                        Thread.Sleep(sleepTime);
                                        periodicStats.SaveToCSV = true;
                                    }
                                    else {
                                        Thread.Sleep(1000);
                                        // Still too early for the next sample: download again and re-evaluate.
                                        SupressLogging($"Reissuing. REASON sleeptime={sleepTime}, elapsed after last sensory {periodicStats.Minutes}m, {periodicStats.Seconds}s, Cycle={periodicStats.CurrentCycle}/{periodicStats.TotalCycles}, Samples={periodicStats.Samples}, {azStr}, {cleanStr}");
                                        DownloadSnap(callerRequest.SessionPath);
                                        // Returning here skips the stopwatch restart and the
                                        // count, so the interval keeps running from the last
                                        // counted sample.
                                        return;
                                    }
                                }

                                SupressLogging($"sleeptime={sleepTime}, elapsed after last sensory {periodicStats.Minutes}m, {periodicStats.Seconds}s, Cycle={periodicStats.CurrentCycle}/{periodicStats.TotalCycles}, Samples={periodicStats.Samples}, {azStr}, {cleanStr}");
                                DownloadSnap(callerRequest.SessionPath);
                                // The interval for the next sample is measured from this download
                                // request.
                                sampleStopwatch.Restart();
                                periodicStats.Samples++;
                                break;
                            }
                        case H2Steps.CleanL1L2:
                            {
                                // Clean and Pause simply poll once per second until
                                // ComputeNextStep moves on.
                                Thread.Sleep(1000);
                                DownloadSnap(callerRequest.SessionPath);
                                break;
                            }
                        case H2Steps.Clean:
                            {
                                Thread.Sleep(1000);
                                DownloadSnap(callerRequest.SessionPath);
                                break;
                            }
                        case H2Steps.Pause:
                            {
                                Thread.Sleep(1000);
                                DownloadSnap(callerRequest.SessionPath);
                                break;
                            }
                        case H2Steps.Done:
                            {
                                SupressLogging("Task done, shooting the callback!");
                                // Notifies the owner that the test has finished.
                                Closure_h2Done?.Invoke();
                                SupressLogging("Task done, shooting the callback! done!");
                                // A null stopwatch makes H2PeriodicRunning report false.
                                autozeroStopwatch = null;
                                DownloadSnap(callerRequest.SessionPath);
                                break;
                            }
                        default:
                            {
                                SSM_ERR($"INVALID STEP! At {periodicStats.CurrentStep.ToString()}, not found in execution!", null, null, "UNKNOWN STEP TYPE");
                                break;
                            }
                    }
                }
            }
            catch (Exception e) {
                // Any exception in either branch, including a null callerRequest reaching
                // SessionPath, is reported through protocolActionFailed together with the current
                // stats.
                protocolActionFailed($"CATASTROPHIC, invalid step path triggered in H1_NEXT_STEP: {e.Message}", callerRequest, e, periodicStats);
            }

        }
    }
}
