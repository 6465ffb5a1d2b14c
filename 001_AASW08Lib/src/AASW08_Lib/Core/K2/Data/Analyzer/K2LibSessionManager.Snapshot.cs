/*
 * Reads the analyzer's memory snapshot and sends it on according to the session path of the
 * request. DownloadSnap queues the SNAP command and resets the shared buffer and copy offset.
 * SnapResponse is called once per frame: it appends each non-final frame to the buffer and, on the
 * last frame, fills the rest of the 2656-byte buffer and builds a K2DataOutput. The snapshot then
 * goes to the XML export, or into report data and on to the H2 periodic, data logger or plain
 * snapshot flow. Also handles the answer to the H2 configuration write that commits workingConfig.
 */
using System;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using AASW08_Lib.Core.K2.Report;
using AASW08_Lib.Core.Report;
using MITEVEX.VCom;
using static AASW08_Lib.Core.Communication.CommunicationEnums;

#pragma warning disable 8618, 8625

namespace AASW08_Lib.Core.K2.Data.Analyzer
{
    /// <summary>
    /// Class that handles all communication with the K2 for Lib Session
    /// </summary>
    public partial class K2LibSessionManager : KxSessionManager
    {
        #region private

        /// <summary>
        /// Unlike the step handlers, a missing or wrong echo here fails the run instead of
        /// continuing.
        /// </summary>
        protected void H2PeriodicPresetCfg4WriteResponse(byte[] rawData, Communication.Request callerRequest)
        {
            try
            {
                V($"{Stringify(rawData)}");
                if (rawData != null && rawData.Length > 1 && rawData[1] == CommandConstants.H2_WRITE_CONFIGURATION_RAM_FUNCTION)
                {
                    // workingConfig is stored only after the device has echoed the write, so a
                    // refused write leaves Configuration4 as it was.
                    AnalyzerDataProvider.AnalyzerData.Configuration4 = workingConfig;
                    // send next message
                    H2PeriodicNextStep(callerRequest);
                }
                else
                {
                    protocolActionFailed($"H2Periodic Failed. Did not Receive a Write Response", callerRequest, null, periodicStats);
                }
            }
            catch (Exception e)
            {
                protocolActionFailed($"H2Periodic Failed. Exception occured - {e.Message}", callerRequest, e, periodicStats);
            }
        }

        /// <summary>
        /// Download snap.
        /// </summary>
        protected override void DownloadSnap(e_AnalyzerSessionPath sessionPath)
        {
            Communication.Request command = Communication.Request.New(CommandConstants.SNAP, "", sessionPath)
                .SetPrivilege(e_CommandPrivilege.OPERATOR, e_DeviceFamily.Analyzer, e_VComLayer.USB);

            command.Action = SnapResponse;
            command.ActionFail = protocolActionFailed;
            // Both are reset before queuing so the answer frames start filling at offset 0;
            // SnapResponse treats an offset of 0 as the first frame.
            buffer = new byte[2656];
            lastCopiedBytes = 0;

            AddRequest(command, true);
        }

        private void SnapResponse(byte[] rawData, Communication.Request callerRequest)
        {
            if (rawData != null)
            {
                // A frame with a nonzero remaining count is partial: its payload is appended and
                // the method returns before the offset reset at the end, so the offset carries
                // over to the next frame.
                ushort remainingFrames = rawData.GetRemainingFrames(_Comm.Family, _Comm.Layer);
                int cmdHeaderLength = CommandConstants.HEADER_LENGTH;

                if (remainingFrames != 0)
                {
                    int dataLength = rawData.GetDataLength(_Comm.Family, _Comm.Layer);
                    if (lastCopiedBytes == 0)
                        buffer = new byte[2656]; // the first frame: a flow answered after this request was queued (the service information) may have taken the buffer
                    // Copies the payload length read from the frame itself, starting after the
                    // header; lastCopiedBytes then points at the next free byte.
                    Array.Copy(rawData, cmdHeaderLength, buffer, lastCopiedBytes, dataLength);
                    lastCopiedBytes += dataLength;
                    return;
                }

                // Example: if earlier frames copied 2400 bytes, 256 remain; the last frame passes
                // when its total length is at least 256, and the 256 bytes after its header are
                // copied, so the buffer ends exactly full.
                int syringeBufferSpaceLeft = buffer.Length - lastCopiedBytes;

                if (rawData.Length >= syringeBufferSpaceLeft)
                {
                    // we reached the buffer limit
                    // stage 1. fill remaining buffer space
                    Array.Copy(rawData, cmdHeaderLength, buffer, lastCopiedBytes, syringeBufferSpaceLeft);

                    // stage 2. process incoming data
                    K2DataOutput snap = new K2DataOutput(buffer);

                    // A session path that matches no case leaves the snapshot unused, though the
                    // offset is still reset at the end.
                    switch (callerRequest.SessionPath)
                    {
                        case e_AnalyzerSessionPath.Xml:
                            Func<string, string> fileName = K2SdkConsoleXmlSaver.Export(AnalyzerDataProvider.AnalyzerData.VComVersionDataT.Dealer, snap);

                            checkFile(fileName, callerRequest);
                            break;
                        case e_AnalyzerSessionPath.Snap:
                        case e_AnalyzerSessionPath.H2PeriodicCleanWaiting:
                        case e_AnalyzerSessionPath.H2DataLoggerPC:
                        case e_AnalyzerSessionPath.H2DataLoggerPCAZWaiting:
                        case e_AnalyzerSessionPath.H2Periodic:
                            MemorySlotLib downloaded = _ReportManager.ConvertSnapToMemory(snap, DateTime.Now, null, AnalyzerDataProvider.AnalyzerData);
                            // The report data reads Configuration2's Analysis with the
                            // null-forgiving operator; in the code shown, serialNumberResponse is
                            // where Configuration2 gets filled.
                            snap.PrintReportData = _ReportManager.GetReportData(
                                downloaded,
                                AnalyzerDataProvider.AnalyzerData.AnalysesListAll,
                                AnalyzerDataProvider.AnalyzerData.Model,
                                AnalyzerDataProvider.AnalyzerData.SerialNumber.ToString(),
                                AnalyzerDataProvider.AnalyzerData.Sensors,
                                AnalyzerDataProvider.AnalyzerData.Configuration5,
                                AnalyzerDataProvider.AnalyzerData.FuelCurrent,
                                AnalyzerDataProvider.AnalyzerData.AltitudeUnit,
                                AnalyzerDataProvider.AnalyzerData.Configuration2!.Analysis,
                                AnalyzerDataProvider.AnalyzerData.H2AnyKind);

                            // Keeps the snapshot on the request so that steps which later receive
                            // callerRequest can read it.
                            callerRequest.UserState = snap;

                            if (callerRequest.SessionPath == e_AnalyzerSessionPath.H2PeriodicCleanWaiting)
                            {
                                H2PeriodicCleanOutputResponse(snap, callerRequest);
                            }
                            else
                            {
                                if (callerRequest.SessionPath == e_AnalyzerSessionPath.H2Periodic)
                                {
                                    H2PeriodicNextStep(callerRequest);
                                }
                                else if (callerRequest.SessionPath == e_AnalyzerSessionPath.H2DataLoggerPC)
                                {
                                    checkH2DataLoggerPCStart(snap, callerRequest);
                                }
                                else if (callerRequest.SessionPath == e_AnalyzerSessionPath.H2DataLoggerPCAZWaiting)
                                {
                                    // Elapsed time is passed in whole seconds by integer division,
                                    // so 12,345 ms becomes 12.
                                    _H2DataloggerPCAZWaitingResponse(pendingConfig.AutozeroTimeSec, dlSwAllsteps.ElapsedMilliseconds / 1000, LibSessionManager.ExitCode.Success, callerRequest);
                                }
                                else
                                {
                                    StatusChanged(LibSessionManager.ExitCode.Success, callerRequest, callerRequest.SessionPath, null, null);
                                }
                            }
                            break;
                    }
                }
                else
                {
                    // The last frame is too short for the space left: in an H2 periodic run the
                    // snapshot is dropped and the run moves on, and on other paths the request is
                    // failed.
                    if (callerRequest.SessionPath == e_AnalyzerSessionPath.H2Periodic || callerRequest.SessionPath == e_AnalyzerSessionPath.H2PeriodicCleanWaiting)
                    {
                        E(null, $"H2Periodic: Overflow happenning for memory snapshot. Go to next step");
                        H2PeriodicNextStep(callerRequest);
                    }
                    else
                    {
                        // protocol fail for overflow happening
                        protocolActionFailed($"K2DataLogger: Overflow happenning for memory snapshot. Trying again.", callerRequest, null, periodicStats);
                    }
                }
            }
            else
            {
                // A null answer is handled the same way, but both branches return before the
                // offset reset and leave that to the next DownloadSnap.
                if (callerRequest.SessionPath == e_AnalyzerSessionPath.H2Periodic || callerRequest.SessionPath == e_AnalyzerSessionPath.H2PeriodicCleanWaiting)
                {
                    E(null, $"H2Periodic: SnapResponse --> Went to else. Go to next step");
                    H2PeriodicNextStep(callerRequest);
                    return;
                }
                else
                {
                    protocolActionFailed($"H2Periodic: SnapResponse --> Went to else. Try again.", callerRequest, null, periodicStats);
                    return;
                }
            }

            // Resetting here lets the next snapshot's first frame see offset 0 and take a fresh
            // buffer.
            lastCopiedBytes = 0;
        }
        #endregion
    }
}
