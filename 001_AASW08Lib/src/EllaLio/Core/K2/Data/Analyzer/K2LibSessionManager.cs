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
        private void StartAutozero(Request request)
        {
            byte[] toSend = currentSample.Analysis.ToRawByte();
            if (toSend == null)
            {
                sampleNumber++;
                StartAutozeroWaiting(request);
                return;
            }
            if (toSend.Length < 512)
            {
                protocolActionFailed(Literal.MISSING_CAN_DATA, request);
                return;
            }
            byte[] canData = new byte[toSend.Length - 512];
            Array.Copy(toSend, 512, canData, 0, toSend.Length - 512);
            Request setCalculation = Request.New(new GetCalculationOperation(AnalyzerDataProvider.AnalyzerData.MemorySlots[sampleNumber].Number, 1, canData).GetWriteCommand(), "", e_AnalyzerSessionPath.Xml).SetPrivilege(e_CommandPrivilege.OPERATOR, _Comm.Family, _Comm.Layer);
            setCalculation.Action = AsynchRepetitionCbk;
            setCalculation.ActionFail = protocolActionFailed;
            AddRequest(setCalculation);
        }

        private void AsynchRepetitionCbk(byte[] data, Request request)
        {
            if (data == null
                || AnalyzerDataProvider.AnalyzerData.MemorySlots == null
                || currentSample == null
                || AnalyzerDataProvider.AnalyzerData.MemorySlots[sampleNumber].Samples == null)
            {
                sampleNumber++;
                StartAutozeroWaiting(request);
                return;
            }

            ushort remainingFrame = data.GetRemainingFrames(_Comm.Family, _Comm.Layer);
            int peakCount = data.GetDataLength(_Comm.Family, _Comm.Layer);
            if (peakCount < CommandConstants.HEADER_LENGTH || peakCount > data.Length - CommandConstants.HEADER_LENGTH)
            {
                protocolActionFailed(Literal.PEAK_COUNT_IS_0_INVALID, request);
                return;
            }
            if (remainingFrame != 0)
            {
                tmpNode = new byte[1024];
                if (peakCount > tmpNode.Length)
                {
                    tmpNode = null;
                    protocolActionFailed(Literal.PEAK_COUNT_IS_0_INVALID, request);
                    return;
                }
                Array.Copy(data, CommandConstants.HEADER_LENGTH, tmpNode, 0, peakCount);
                return;
            }
            if (tmpNode != null)
            {
                if (peakCount > tmpNode.Length - peakCount)
                {
                    tmpNode = null;
                    protocolActionFailed(Literal.PEAK_COUNT_IS_0_INVALID, request);
                    return;
                }
                Array.Copy(data, CommandConstants.HEADER_LENGTH, tmpNode, peakCount, peakCount);
                Calculation calculation = new K2Calculation(tmpNode);
                currentSample.Calculation = calculation;
            }
            AnalyzerDataProvider.AnalyzerData.MemorySlots[sampleNumber].Samples.Add((MemorySlotSampleLib)currentSample);
            sampleNumber++;
            StartAutozeroWaiting(request);
            tmpNode = null;
        }

        private void StatusChangedGenerator(int analysisCount, Request request)
        {
            try
            {
                if (analysisCount > 0)
                {
                    Func<string, string> pathFilename = K2SdkConsoleXmlSaver.SaveMemorySlotsToXml(AnalyzerDataProvider.AnalyzerData, AnalyzerDataProvider.AnalyzerData.MemorySlots);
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

        public void StartH2Periodic(Action<ExitCode, H2PeriodicStats, Request> H2PeriodicResponse,
                                                      ushort az, GAS_LINE_ENUM im, ushort fq,
                                                      ushort l1tl, ushort l1l2c, ushort l2tl, ushort cl, ushort p,
                                                        ushort c, string csvPath)
        {
            Status = ExitCode.Running;
            stopwatch = new Stopwatch();
            kxPeriodicStats = new H2PeriodicStats(H2Steps.Idle, 0, c, 
                "",
                "",
                0, false, false, false, false, csvPath);
            _H2PeriodicResponse = H2PeriodicResponse;
            azWaitingTime = az;
            azWaitingIM = im;
            azWaitingConcFrom = fq;
            azWaitingChangeL1toL2Conc = l1tl;
            azWaitingTimeLous2 = l1l2c;
            azWaitingCleanT1 = l2tl;
            azWaitingCleanT1Conc = cl;
            azWaitingChangeL2toL1Conc = p;
            configuration = null;
            configurationBackup = null;
            dlSwAutozeroPeriodic = new Stopwatch();
            LogDebug("AutozeroTimeSec-AutozeroIntermediateLine-AutozeroConcentrationFrom1to2: {0}-{1}-{2}", azWaitingTime, azWaitingIM, azWaitingConcFrom);
            StartH2PeriodicAutoZero(e_AnalyzerSessionPath.H2Periodic);
        }


        public void StopH2Periodic()
        {
            LogDebug("StopH2Periodic");
            if (kxPeriodicStats != null)
                kxPeriodicStats.StopRequest = true;
        }

        #endregion H2Periodic

        #region H2DataloggerPC

        public void StartH2DataloggerPC(bool skipAz, Action<bool, ushort, ExitCode, Request> H2DlPcResponse, Action stopSessionServiceCsv)
        {
            Status = ExitCode.Running;
            AZFilenameBacktick = skipAz;
            _H2DataloggerPCResponse = H2DlPcResponse;
            configuration = null;
            configurationBackup = null;
            dlDataloggerStopRequest = false;
            stopSessionServiceCsvAction = stopSessionServiceCsv;
            LogDebug("StartH2DataloggerPC");
            StartAutoZero(e_AnalyzerSessionPath.H2DataLoggerPC);
        }

        public void StopH2DataloggerPC()
        {
            LogDebug("StopH2DataloggerPC");
            dlDataloggerStopRequest = true;
        }

        public void StartH2DataloggerPCAutoZeroWaiting(Action<ushort, long, ExitCode, Request> snapAZWaitingResponse)
        {
            Status = ExitCode.Running;
            _H2DataloggerPCAZWaitingResponse = snapAZWaitingResponse;
            dlDataloggerStopRequest = false;
            LogDebug("StartH2DataloggerPCAutoZeroWaiting");
            DownloadSnap(e_AnalyzerSessionPath.H2DataLoggerPCAZWaiting);
        }


        #endregion H2DataloggerPC

        private void StartAutoZero(e_AnalyzerSessionPath sessionPath)
        {
            try
            {
                ushort autocleanTime = 3;
                LogDebug("Start AutoZero for configuration " + autocleanTime.ToString());
                configurationBackup = AnalyzerDataProvider.AnalyzerData.Configuration4K2.Copy() as K2Configuration4;
                AnalyzerDataProvider.AnalyzerData.Configuration4K2.DataloggerAutocleanTime = autocleanTime;
                if (AnalyzerDataProvider.AnalyzerData.Configuration4K2.GasLineSwitchMode == GAS_LINE_ENUM.GAS_LINE_AUTO)
                {
                    LogDebug("GasLineSwitchMode is Auto, we need to set it Off before to save");
                    AnalyzerDataProvider.AnalyzerData.Configuration4K2.GasLineSwitchMode = GAS_LINE_ENUM.GAS_LINE_OFF;
                }
                Request cfgWrite = Request.New(CommandConstants.H2WriteConfigurationRAM(e_CommandPrivilege.OPERATOR, AnalyzerDataProvider.AnalyzerData.Configuration4K2.ToRawByte(), 5), "", sessionPath);
                cfgWrite.Action = k2H2CSHandlerResp;
                cfgWrite.ActionFail = protocolActionFailed;
                LogDebug("Autoclean - Configuration.DataloggerAutocleanTime:{0} Configuration.GasLineSwitchMode:{1}", AnalyzerDataProvider.AnalyzerData.Configuration4K2.DataloggerAutocleanTime, AnalyzerDataProvider.AnalyzerData.Configuration4K2.GasLineSwitchMode);
                AddRequest(cfgWrite);
            }
            catch (Exception ex)
            {
                protocolActionFailed(Literal.REQUEST_FAILED + ex.Message, null, exception : ex, data : kxPeriodicStats);
            }
        }

        private void k2H2CSHandlerResp(byte[] data, Request request)
        {
            try
            {
                LogDebug("k2H2CSHandlerResp: {0}", Stringify(data));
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
                    protocolActionFailed(Literal.INTERNAL_ERROR_CLEAN_SET_FAIL, request, data: kxPeriodicStats);
            }
            catch (Exception ex)
            {
                protocolActionFailed(Literal.REQUEST_FAILED + ex.Message, request, ex, kxPeriodicStats);
            }
        }

        private void k2H2CFHandlerResp(byte[] data, Request request)
        {
            try
            {
                LogDebug("k2H2CFHandlerResp: {0}", data);
                if (dlDataloggerStopRequest)
                    throw new Exception(Literal.STOP_REQUESTED_BY_USER);
                if (data != null && data.Length > 1 && data[1] == (byte)e_AnswerCommand.H2_CF)
                {
                    LogDebug("AUTOZERO -SUCCESS CLEAN");
                    DownloadSnap(request.SessionPath);
                }
                else
                    protocolActionFailed(Literal.INTERNAL_ERROR_CLEAN_SET_FAIL, request, data : kxPeriodicStats);
            }
            catch (Exception ex)
            {
                protocolActionFailed(Literal.REQUEST_FAILED + ex.Message, null, ex, kxPeriodicStats);
            }
        }

        private void k2H2AZSHandlerResp(byte[] data, Request request)
        {
            try
            {
                LogDebug("k2H2AZSHandlerResp: {0}", Stringify(data));
                if (dlDataloggerStopRequest)
                    throw new Exception(Literal.STOP_REQUESTED_BY_USER);
                if (data != null && data.Length > 1 && data[1] == (byte)e_AnswerCommand.H2_AZ_SET)
                {
                    if (AZFilenameBacktick)
                    {
                        ushort autoZeroTime = configurationBackup.AutozeroTimeSec;
                        dlSwAllsteps = Stopwatch.StartNew();
                        LogDebug($"k2H2AZSHandlerResp: {Literal.indicates_autozero_success}");
                        _H2DataloggerPCResponse(AZFilenameBacktick, autoZeroTime, ExitCode.Success, request);
                        return;
                    }
                    LogDebug("k2H2AZSHandlerResp: retry AUTOZERO_SET");
                    Thread.Sleep(1000);
                    Request r = Request.New(CommandConstants.AUTOZERO_SET(false), "", request.SessionPath);
                    r.Action = k2H2AZHandlerResp;
                    r.ActionFail = protocolActionFailed;
                    AddRequest(r);
                }
                else
                    protocolActionFailed("Internal error: autozero set fail", request, data: kxPeriodicStats);
            }
            catch (Exception ex)
            {
                protocolActionFailed(Literal.REQUEST_FAILED + ex.Message, request, ex, kxPeriodicStats);
            }

        }
    }
}
