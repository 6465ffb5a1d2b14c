/*
 * Holds the entry points that start and stop the K2 H2 operations, together with the first
 * response handlers they chain into. One chain saves analysis records: each record's data beyond
 * 512 bytes is written as calculation data, the multi-frame reply is put back together, and the
 * record is added to its memory slot before analizeRecords moves to the next index.
 * StartH2Periodic stores the test parameters and begins by reading configuration page 4.
 * StartH2DataloggerPC copies the configuration, writes a modified one to RAM, issues a clean and
 * then polls snapshots. The stop methods only set flags, which the handlers check before they go
 * on.
 */
using AASW08_Lib.Core.Communication;
using static AASW08_Lib.Core.Communication.CommunicationEnums;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using AASW08_Lib.Core.K2.Report;
using System;
using System.Diagnostics;
using System.Threading;
using static AASW08_Lib.Core.LibSessionManager;

namespace AASW08_Lib.Core.K2.Data.Analyzer
{
    public partial class K2LibSessionManager : KxSessionManager
    {
        #region Autozero
        /// <summary>
        /// Serializes _lastNodeSaved.Analysis. Any bytes past the first 512 are CAN data and are
        /// written as the calculation of the memory slot at saveNodeIndex. For example, 700 bytes
        /// give a 188-byte canData copied from offset 512.
        /// </summary>
        private void StartAutozero(Request request)
        {
            byte[] toSend = _lastNodeSaved.Analysis.ToRawByte();
            if (toSend == null)
            {
                // A record with no serialized analysis is skipped, and analizeRecords continues
                // with the next slot.
                saveNodeIndex++;
                analizeRecords(request);
                return;
            }
            if (toSend.Length < 512)
            {
                protocolActionFailed(Literal.MISSING_CAN_DATA, request);
                return;
            }
            byte[] canData = new byte[toSend.Length - 512];
            Array.Copy(toSend, 512, canData, 0, toSend.Length - 512);
            // The write targets the slot's Number with a fixed 1 and the CAN payload. The reply is
            // sent on the Xml path with the current family and layer.
            Request setCalculation = Request.New(new GetCalculationOperation(AnalyzerDataProvider.AnalyzerData.MemorySlots[saveNodeIndex].Number, 1, canData).GetWriteCommand(), "", e_AnalyzerSessionPath.Xml).SetPrivilege(e_CommandPrivilege.OPERATOR, _Comm.Family, _Comm.Layer);
            setCalculation.Action = AsynchRepetitionCbk;
            setCalculation.ActionFail = protocolActionFailed;
            AddRequest(setCalculation);
        }

        /// <summary>
        /// Collects the reply, which may span several frames. While frames remain, each payload
        /// after the header is appended to a 1024-byte tmpNode, and the method returns to wait for
        /// more. The last frame completes the buffer and builds a K2Calculation for the saved node.
        /// If data, the slots, the node or the slot's sample list is missing, the record is skipped
        /// instead.
        /// </summary>
        private void AsynchRepetitionCbk(byte[] data, Request request)
        {
            if (data == null
                || AnalyzerDataProvider.AnalyzerData.MemorySlots == null
                || _lastNodeSaved == null
                || AnalyzerDataProvider.AnalyzerData.MemorySlots[saveNodeIndex].Samples == null)
            {
                saveNodeIndex++;
                analizeRecords(request);
                return;
            }

            ushort remainingFrame = data.GetRemainingFrames(_Comm.Family, _Comm.Layer);
            int peakCount = data.GetDataLength(_Comm.Family, _Comm.Layer);
            // The payload length must be at least HEADER_LENGTH and must fit in the bytes after
            // the header. Otherwise the copy below would read past data.
            if (peakCount < CommandConstants.HEADER_LENGTH || peakCount > data.Length - CommandConstants.HEADER_LENGTH)
            {
                protocolActionFailed(Literal.PEAK_COUNT_IS_0_INVALID, request);
                return;
            }
            if (remainingFrame != 0)
            {
                if (tmpNode == null)
                {
                    tmpNode = new byte[1024];
                    lastCopiedBytes = 0;
                }
                // Stops an overflow of the 1024-byte buffer. For example, with 1000 bytes already
                // copied, a 30-byte frame exceeds the 24 bytes left, so the buffer is dropped and
                // the save fails.
                if (peakCount > tmpNode.Length - lastCopiedBytes)
                {
                    tmpNode = null;
                    protocolActionFailed(Literal.PEAK_COUNT_IS_0_INVALID, request);
                    return;
                }
                Array.Copy(data, CommandConstants.HEADER_LENGTH, tmpNode, lastCopiedBytes, peakCount);
                lastCopiedBytes += peakCount;
                return;
            }
            // If the reply came in a single frame, tmpNode is still null. The node is then added
            // without any Calculation being set here.
            if (tmpNode != null)
            {
                if (peakCount > tmpNode.Length - lastCopiedBytes)
                {
                    tmpNode = null;
                    protocolActionFailed(Literal.PEAK_COUNT_IS_0_INVALID, request);
                    return;
                }
                Array.Copy(data, CommandConstants.HEADER_LENGTH, tmpNode, lastCopiedBytes, peakCount);
                // lastCopiedBytes is not advanced for this final copy, because the buffer is
                // discarded once the record is stored.
                Calculation calculation = new K2Calculation(tmpNode);
                _lastNodeSaved.Calculation = calculation;
            }
            AnalyzerDataProvider.AnalyzerData.MemorySlots[saveNodeIndex].Samples.Add((MemorySlotSampleLib)_lastNodeSaved);
            saveNodeIndex++;
            analizeRecords(request);
            // Clears the assembly buffer, so the next record starts with a new 1024-byte array.
            tmpNode = null;
        }

        /// <summary>
        /// Exports all memory slots when at least one analysis exists and hands the resulting path
        /// function to checkFile. A count of zero reports NoAnalysisFound, and any exception
        /// reports ErrorOnExportingFile.
        /// </summary>
        private void StatusChangedGenerator(int analysisCount, Request request)
        {
            try
            {
                if (analysisCount > 0)
                {
                    Func<string, string> pathFilename = K2SdkConsoleXmlSaver.ExportMultiple(AnalyzerDataProvider.AnalyzerData, AnalyzerDataProvider.AnalyzerData.MemorySlots);
                    checkFile(pathFilename, request);
                }
                else
                    StatusChanged(ExitCode.NoAnalysisFound, request, request.SessionPath);
            }
            catch (Exception e)
            {
                StatusChanged(ExitCode.ErrorOnExportingFile, request, request.SessionPath, ex: e);
            }
        }
        #endregion Autozero

        #region H2Periodic

        /// <summary>
        /// Stores the test parameters in fields that H2PeriodicNextStep and its handlers read. The
        /// mapping is not one to one by name: autoZeroIntervalSec becomes the sampling interval in
        /// seconds, and l1Duration, l1LeakDuration, l2Duration, l2LeakDuration and
        /// inactivityTimeoutMin go to idleMinutes, gasLineOneTime, gasLineTwoTime, cleanMinutes and
        /// pauseMinutes.
        /// </summary>
        public void StartH2Periodic(Action<ExitCode, H2PeriodicStats, Request> H2PeriodicResponse,
                                                      ushort autoZeroMinutes, GAS_LINE_ENUM inputMode, ushort autoZeroIntervalSec,
                                                      ushort l1Duration, ushort l1LeakDuration, ushort l2Duration, ushort l2LeakDuration, ushort inactivityTimeoutMin,
                                                        ushort cycleNumber, string csvFilePath)
        {
            Status = ExitCode.Running;
            // The stopwatch is created but not started. The first sample skips the throttle
            // anyway, and the sampling branch restarts the watch there.
            sampleStopwatch = new Stopwatch();
            // The stats start at Idle, at cycle 0 of cycleNumber, with the CSV path for the sample
            // output.
            periodicStats = new H2PeriodicStats(H2Steps.Idle, 0, cycleNumber, 
                "",
                "",
                0, false, false, false, false, csvFilePath);
            _H2PeriodicResponse = H2PeriodicResponse;
            autozeroTimeMinutes = autozeroPhaseMinutes = autoZeroMinutes;
            gasLineMode = inputMode;
            m_h2PeriodicSensoryElapsedTime = autoZeroIntervalSec;
            idleMinutes = l1Duration;
            gasLineOneTime = l1LeakDuration;
            gasLineTwoTime = l2Duration;
            cleanMinutes = l2LeakDuration;
            pauseMinutes = inactivityTimeoutMin;
            // Both configurations are rebuilt from the page 4 read that H2PeriodicStopRequest
            // starts.
            workingConfig = null;
            pendingConfig = null;
            // A non-null stopwatch is what makes H2PeriodicRunning return true.
            autozeroStopwatch = new Stopwatch();
            V("AutozeroTimeSec-AutozeroIntermediateLine-AutozeroConcentrationFrom1to2: {0}-{1}-{2}", autozeroTimeMinutes, gasLineMode, m_h2PeriodicSensoryElapsedTime);
            H2PeriodicStopRequest(e_AnalyzerSessionPath.H2Periodic);
        }


        /// <summary>
        /// Sends no command. It only flags the stats for the step logic, and it does nothing if no
        /// periodic test was ever started.
        /// </summary>
        public void StopH2Periodic()
        {
            V("StopH2Periodic");
            if (periodicStats != null)
                periodicStats.StopRequest = true;
        }

        #endregion H2Periodic

        #region H2DataloggerPC

        public void StartH2DataloggerPC(bool skipAz, Action<bool, ushort, ExitCode, Request> H2DlPcResponse, Action stopSessionServiceCsv)
        {
            Status = ExitCode.Running;
            skipAutozero = skipAz;
            _H2DataloggerPCResponse = H2DlPcResponse;
            workingConfig = null;
            pendingConfig = null;
            dlDataloggerStopRequest = false;
            // The callback is only stored here and is not invoked by this method.
            _pendingAction = stopSessionServiceCsv;
            V("StartH2DataloggerPC");
            StartAutoZero(e_AnalyzerSessionPath.H2DataLoggerPC);
        }

        /// <summary>
        /// Every handler in this chain checks this flag first, then throws and reports the stop as
        /// a failure.
        /// </summary>
        public void StopH2DataloggerPC()
        {
            V("StopH2DataloggerPC");
            dlDataloggerStopRequest = true;
        }

        /// <summary>
        /// Only starts snapshot polling on the autozero-waiting path. The given callback is kept
        /// for the handler of that path.
        /// </summary>
        public void StartH2DataloggerPCAutoZeroWaiting(Action<ushort, long, ExitCode, Request> snapAZWaitingResponse)
        {
            Status = ExitCode.Running;
            _H2DataloggerPCAZWaitingResponse = snapAZWaitingResponse;
            dlDataloggerStopRequest = false;
            V("StartH2DataloggerPCAutoZeroWaiting");
            DownloadSnap(e_AnalyzerSessionPath.H2DataLoggerPCAZWaiting);
        }


        #endregion H2DataloggerPC

        /// <summary>
        /// Keeps a copy of the live configuration in pendingConfig so it can be restored later. The
        /// live configuration is then changed to an autoclean time of 3, and AUTO gas line
        /// switching is turned OFF. The result is written to RAM, and the reply goes to
        /// k2H2CSHandlerResp.
        /// </summary>
        private void StartAutoZero(e_AnalyzerSessionPath sessionPath)
        {
            try
            {
                ushort autocleanTime = 3;
                V("Start AutoZero for configuration " + autocleanTime.ToString());
                pendingConfig = AnalyzerDataProvider.AnalyzerData.Configuration4K2.Copy() as K2Configuration4;
                AnalyzerDataProvider.AnalyzerData.Configuration4K2.DataloggerAutocleanTime = autocleanTime;
                if (AnalyzerDataProvider.AnalyzerData.Configuration4K2.GasLineSwitchMode == GAS_LINE_ENUM.GAS_LINE_AUTO)
                {
                    V("GasLineSwitchMode is Auto, we need to set it Off before to save");
                    AnalyzerDataProvider.AnalyzerData.Configuration4K2.GasLineSwitchMode = GAS_LINE_ENUM.GAS_LINE_OFF;
                }
                Request cfgWrite = Request.New(CommandConstants.H2WriteConfigurationRAM(e_CommandPrivilege.OPERATOR, AnalyzerDataProvider.AnalyzerData.Configuration4K2.ToRawByte(), 5), "", sessionPath);
                cfgWrite.Action = k2H2CSHandlerResp;
                cfgWrite.ActionFail = protocolActionFailed;
                V("Autoclean - Configuration.DataloggerAutocleanTime:{0} Configuration.GasLineSwitchMode:{1}", AnalyzerDataProvider.AnalyzerData.Configuration4K2.DataloggerAutocleanTime, AnalyzerDataProvider.AnalyzerData.Configuration4K2.GasLineSwitchMode);
                AddRequest(cfgWrite);
            }
            catch (Exception ex)
            {
                // No request is passed on failure here, because the exception may occur before the
                // request exists.
                protocolActionFailed(Literal.REQUEST_FAILED + ex.Message, null, ex: ex, h2Stats: periodicStats);
            }
        }

        /// <summary>
        /// When the write is acknowledged with H2_CS, queues CLEAN_SET, whose reply is handled by
        /// k2H2CFHandlerResp on the same session path.
        /// </summary>
        private void k2H2CSHandlerResp(byte[] data, Request request)
        {
            try
            {
                V("k2H2CSHandlerResp: {0}", Stringify(data));
                if (dlDataloggerStopRequest)
                    throw new Exception(Literal.STOP_REQUESTED_BY_USER);
                if (data != null && data.Length > 1 && data[1] == (byte)e_AnswerCommand.H2_CS)
                {
                    Request r = Request.New(CommandConstants.CLEAN_SET(), "", request.SessionPath);
                    r.Action = k2H2CFHandlerResp;
                    r.ActionFail = protocolActionFailed;
                    AddRequest(r);
                }
                else
                    protocolActionFailed(Literal.INTERNAL_ERROR_CLEAN_SET_FAIL, request, h2Stats: periodicStats);
            }
            catch (Exception ex)
            {
                protocolActionFailed(Literal.REQUEST_FAILED + ex.Message, request, ex, periodicStats);
            }
        }

        /// <summary>
        /// When the clean is acknowledged with H2_CF, the chain turns to snapshot polling on the
        /// caller's path.
        /// </summary>
        private void k2H2CFHandlerResp(byte[] data, Request request)
        {
            try
            {
                V("k2H2CFHandlerResp: {0}", data);
                if (dlDataloggerStopRequest)
                    throw new Exception(Literal.STOP_REQUESTED_BY_USER);
                if (data != null && data.Length > 1 && data[1] == (byte)e_AnswerCommand.H2_CF)
                {
                    V("AUTOZERO -SUCCESS CLEAN");
                    DownloadSnap(request.SessionPath);
                }
                else
                    protocolActionFailed(Literal.INTERNAL_ERROR_CLEAN_SET_FAIL, request, h2Stats: periodicStats);
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, this one passes a null request to the failure
                // handler.
                protocolActionFailed(Literal.REQUEST_FAILED + ex.Message, null, ex, periodicStats);
            }
        }

        /// <summary>
        /// When AUTOZERO_SET is acknowledged and autozero is to be skipped, the code starts
        /// dlSwAllsteps and reports success at once, using the stored autozero time. Otherwise it
        /// waits 1 s and sends AUTOZERO_SET(false), and H2PeriodicDataloggerPCResponse makes the
        /// same report once a matching reply arrives.
        /// </summary>
        private void k2H2AZSHandlerResp(byte[] data, Request request)
        {
            try
            {
                V("k2H2AZSHandlerResp: {0}", Stringify(data));
                if (dlDataloggerStopRequest)
                    throw new Exception(Literal.STOP_REQUESTED_BY_USER);
                if (data != null && data.Length > 1 && data[1] == (byte)e_AnswerCommand.H2_AZ_SET)
                {
                    if (skipAutozero)
                    {
                        ushort autoZeroTime = pendingConfig.AutozeroTimeSec;
                        dlSwAllsteps = Stopwatch.StartNew();
                        V($"k2H2AZSHandlerResp: {Literal.indicates_autozero_success}");
                        _H2DataloggerPCResponse(skipAutozero, autoZeroTime, ExitCode.Success, request);
                        return;
                    }
                    V("k2H2AZSHandlerResp: retry AUTOZERO_SET");
                    Thread.Sleep(1000);
                    Request r = Request.New(CommandConstants.AUTOZERO_SET(false), "", request.SessionPath);
                    r.Action = H2PeriodicDataloggerPCResponse;
                    r.ActionFail = protocolActionFailed;
                    AddRequest(r);
                }
                else
                    protocolActionFailed("Internal error: autozero set fail", request, h2Stats: periodicStats);
            }
            catch (Exception ex)
            {
                protocolActionFailed(Literal.REQUEST_FAILED + ex.Message, request, ex, periodicStats);
            }

        }
    }
}
