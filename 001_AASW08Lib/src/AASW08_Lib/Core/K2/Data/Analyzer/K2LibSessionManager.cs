/*
 * Runs the K2 analyzer's side of a session: it sends version and configuration requests, then
 * rebuilds downloaded memory records from response frames. Each request's Action callback checks
 * the shared bootstrap cancellation token, parses the frame and issues the next request chosen by
 * the session path, so the steps run as a chain of callbacks. Configuration frames are pieced
 * together through the shared buffer and lastCopiedBytes fields, and record frames through
 * tmpNode. After a full catalog download, analizeRecords, saveRecordToMemory and storeNodeResponse
 * walk MemorySlots using saveNodeIndex. They write an averaged analysis back for a record that
 * holds more than one sample.
 */
using System;
using System.Diagnostics;
using System.Linq;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using AASW08_Lib.Core.K2.Report;
using AASW08_Lib.Core.Utils;
using MITEVEX.Lang.Core;
using static AASW08_Lib.Core.LibSessionManager;

namespace AASW08_Lib.Core.K2.Data.Analyzer
{
    public partial class K2LibSessionManager : KxSessionManager
    {
        #region PROPERTIES

        /// <summary>
        /// Position in AnalyzerData.MemorySlots of the record being averaged and written back. It
        /// is reset to 0 just before analizeRecords starts its pass, and each skipped record moves
        /// it forward by one.
        /// </summary>
        private int saveNodeIndex;
        /// <summary>
        /// Averaged sample built by analizeRecords for the record at saveNodeIndex.
        /// saveRecordToMemory serializes its Analysis, and storeNodeResponse checks it to decide
        /// whether the walk ends or moves on.
        /// </summary>
        private Sample _lastNodeSaved;
        private Stopwatch autozeroStopwatch;

        private H2PeriodicStats periodicStats = null;

        private ushort _configPart;
        private GAS_LINE_ENUM _lastFuelRequested;

        // Download all records management
        private ushort _downloadRecordsFrame = 0,
                        _downloadRecordsFramesTotal = 0;

        private ushort _currentRecordNumber,
                       _currentSampleNumber,
                       _requestedRecordNumber,
                       _requestedSampleNumber;


        /// <summary>
        /// Product of node length and configuration part; for example, _nodeLen 1 and _configPart 4
        /// give 4.
        /// </summary>
        private int _downloadRecordsFramesSize
        {
            get { return _nodeLen * _configPart; }
        }

        private int _nodeLen = 1;
        private K2Configuration4 workingConfig = null;

        private K2Configuration4 pendingConfig = null;

        private Stopwatch _smokeLinearitySoundTimeElapsed,
                          _calTestSoundTimeElapsed;
        private bool _isLowNOx = false;

        private Action _pendingAction;
        private bool _pendingActionEnabled;


        #endregion

        #region CTOR

        /// <summary>
        /// Only the communication manager is stored here. Status begins as Undefined, and
        /// StatusChanged calls in the response handlers set it later.
        /// </summary>
        public K2LibSessionManager(LibCommunicationManager comm) : base()
        {
            _Comm = comm;
            Status = LibSessionManager.ExitCode.Undefined;
        }


        #endregion


        #region METHODS

        #region REQUESTS ISSUING METHODS


        /// <summary>
        /// Issues firmware version request command and delegates
        /// </summary>
        /// <param name="sessionPath">session path.</param>
        protected override void versionRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            // A cancelled bootstrap queues nothing, and the same check inside the callback drops
            // any response that arrives after cancellation.
            if (_CancelTokenBootstrap.IsCancellationRequested)
                return;

            // Only the Xml path reports bootstrap progress at this step; the other paths send the
            // request without a progress update.
            switch (sessionPath)
            {
                case CommunicationEnums.e_AnalyzerSessionPath.Xml:
                    ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 50, LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA], LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA]);
                    break;
                default:
                    break;
            }

            // The version command has an empty payload and uses operator privilege on the analyzer
            // family over the serial layer, whatever the current link.
            Request versionReq = Request.New(CommandConstants.VERSION, string.Empty, sessionPath).SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, CommunicationEnums.e_DeviceFamily.Analyzer, MITEVEX.VCom.e_VComLayer.SERIAL);

            versionReq.Action = (b, req) =>
            {
                if (_CancelTokenBootstrap.IsCancellationRequested)
                    return;

                if (b != null && AnalyzerDataProvider.AnalyzerData != null)
                {
                    // The version block is a fixed 140 bytes. A shorter payload counts as a
                    // data-structure version mismatch rather than a protocol failure, and the
                    // session status is set accordingly.
                    ushort len = b.GetDataLength(_Comm.Family, _Comm.Layer);
                    if (len < 140)
                    {
                        StatusChanged(ExitCode.DataStructsVersionError, req, req.SessionPath);
                        return;
                    }

                    byte[] raw = new byte[140];
                    // The 140 bytes are copied from just after the frame header, so the parser
                    // sees payload only.
                    Array.Copy(b, CommandConstants.HEADER_LENGTH, raw, 0, 140);

                    VComVersionDataT vcomVersion = new K2VComVersionDataT(raw);

                    // Only OK stores the parsed version. Every other validation result maps to its
                    // own exit code and returns, which ends the chain at this step.
                    switch (vcomVersion.Validation)
                    {
                        case e_VersionDataValidation.OK:
                            AnalyzerDataProvider.AnalyzerData.VComVersionDataT = vcomVersion;
                            break;
                        case e_VersionDataValidation.DATA:
                        case e_VersionDataValidation.ERROR:
                            StatusChanged(ExitCode.DataStructsError, req, req.SessionPath);
                            return;
                        case e_VersionDataValidation.PROTOCOL_VERSION:
                            StatusChanged(ExitCode.ProtocolVersionError, req, req.SessionPath);
                            return;
                        case e_VersionDataValidation.VERSION:
                            StatusChanged(ExitCode.DataStructsVersionError, req, req.SessionPath);
                            return;
                        case e_VersionDataValidation.MANUFACTURER:
                            StatusChanged(ExitCode.DataStructsManufacturerMismatch, req, req.SessionPath);
                            return;
                        case e_VersionDataValidation.DEALER:
                            StatusChanged(ExitCode.DataStructsDealerMismatch, req, req.SessionPath);
                            return;
                        default:
                            StatusChanged(ExitCode.GenericError, req, req.SessionPath);
                            return;
                    }

                    // The report manager is built from the dealer in the version data just stored.
                    // It must come after the OK branch because that value is read back from
                    // AnalyzerData.
                    _ReportManager = new K2ReportManager(AnalyzerDataProvider.AnalyzerData.VComVersionDataT.Dealer);
                    // The session path picks the next link of the chain: Xml goes on to the remote
                    // lock, Bootstrap to pump-off and SerialNumber to the serial number read. Any
                    // other path is reported as a failure.
                    switch (req.SessionPath)
                    {
                        case CommunicationEnums.e_AnalyzerSessionPath.Xml:
                            remoteLockRequest(req.SessionPath);
                            break;
                        case CommunicationEnums.e_AnalyzerSessionPath.Bootstrap:
                            PumpOffRequest(req.SessionPath);
                            break;
                        case CommunicationEnums.e_AnalyzerSessionPath.SerialNumber:
                            serialNumberRequest(req.SessionPath);
                            break;
                        default:
                            protocolActionFailed("Unknown session path: " + req.SessionPath, req);
                            break;
                    }
                }
                else
                    protocolActionFailed("Response version data is null...", req);
            };

            versionReq.ActionFail = protocolActionFailed;
            this.AddRequest(versionReq);
        }


        /// <summary>
        /// Issues configuration data request command and delegates
        /// </summary>
        /// <param name="sessionPath">session path.</param>
        protected override void configurationRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested)
                return;

            // The full configuration comes back over several frames. The remaining-frames counter
            // counts down from 3 to 0, and each frame is handled according to that value.
            Request configReq = Request.New(CommandConstants.CONFIG_ALL_REQ, string.Empty, sessionPath).SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, CommunicationEnums.e_DeviceFamily.Analyzer, MITEVEX.VCom.e_VComLayer.SERIAL);
            configReq.Action = (b, req) =>
                {
                    if (_CancelTokenBootstrap.IsCancellationRequested)
                        return;

                    if (b != null)
                    {
                        int size;
                        int index;
                        // Stays -1 if GetRemainingFrames throws, so the catch block below
                        // re-issues the whole request instead of reporting a retry failure.
                        int remaining = -1;
                        try
                        {
                            remaining = b.GetRemainingFrames(_Comm.Family, _Comm.Layer);
                            index = CommandConstants.HEADER_LENGTH;

                            // Each configuration section is 256 bytes, and sections do not line up
                            // with frame edges. The tail of a frame is left in buffer, with its
                            // length in lastCopiedBytes, and the next frame completes it first.
                            // The progress values 30, 40, 50 and 60 follow the frame order.
                            switch (remaining)
                            {
                                case 1:
                                    ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 50, LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA], LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA]);

                                    // The payload length is tracked in size, so the bytes left
                                    // after the full sections become the partial tail carried into
                                    // the next frame.
                                    size = b.GetDataLength(_Comm.Family, _Comm.Layer);
                                    // Completes the section begun in the previous frame. For
                                    // example, if 100 bytes were carried over, 156 bytes are taken
                                    // from just after the header and index then moves 156 bytes
                                    // forward.
                                    Array.Copy(b, index, buffer, lastCopiedBytes, buffer.Length - lastCopiedBytes);
                                    size -= buffer.Length - lastCopiedBytes;

                                    AnalyzerDataProvider.AnalyzerData.Configuration4 = new K2Configuration4(buffer);
                                    index += 256 - lastCopiedBytes;
                                    buffer = new byte[256];

                                    Array.Copy(b, index, buffer, 0, buffer.Length);
                                    size -= buffer.Length;

                                    AnalyzerDataProvider.AnalyzerData.Configuration5 = new K2Configuration5(buffer);
                                    index += 256;
                                    buffer = new byte[256];

                                    // The leftover bytes start a fresh buffer, and lastCopiedBytes
                                    // records how far it is filled for the next frame.
                                    lastCopiedBytes = size;
                                    Array.Copy(b, index, buffer, 0, size);
                                    break;
                                case 2:
                                    ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 40, LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA], LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA]);

                                    size = b.GetDataLength(_Comm.Family, _Comm.Layer);
                                    Array.Copy(b, index, buffer, lastCopiedBytes, buffer.Length - lastCopiedBytes);
                                    size -= buffer.Length - lastCopiedBytes;

                                    AnalyzerDataProvider.AnalyzerData.Configuration2 = new K2Configuration2(buffer);
                                    index += 256 - lastCopiedBytes;
                                    buffer = new byte[256];

                                    // The second full block of this frame is copied but no
                                    // configuration object is built from it. Only index moves past
                                    // it before the leftover bytes are kept.
                                    Array.Copy(b, index, buffer, 0, buffer.Length);
                                    size -= buffer.Length;

                                    index += 256;
                                    buffer = new byte[256];

                                    lastCopiedBytes = size;
                                    Array.Copy(b, index, buffer, 0, size);
                                    break;
                                case 3:
                                    ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 30, LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA], LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA]);

                                    // The first frame has no carry-over, so it starts at offset 0
                                    // and holds sections 0 and 1 whole. Only the bytes after those
                                    // 512 are kept as the tail.
                                    size = b.GetDataLength(_Comm.Family, _Comm.Layer);
                                    Array.Copy(b, index, buffer, 0, buffer.Length);
                                    size -= buffer.Length;

                                    AnalyzerDataProvider.AnalyzerData.Configuration0 = new K2Configuration0(buffer);

                                    index += 256;
                                    buffer = new byte[256];

                                    Array.Copy(b, index, buffer, 0, buffer.Length);
                                    size -= buffer.Length;


                                    AnalyzerDataProvider.AnalyzerData.Configuration1 = new Configuration1(buffer);

                                    index += 256;
                                    buffer = new byte[256];

                                    lastCopiedBytes = size;
                                    Array.Copy(b, index, buffer, 0, size);
                                    break;
                                case 0:
                                    ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 60, LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA], LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA]);

                                    // The last frame completes the carried-over section as section
                                    // 6 and reads section 7 whole. Nothing is carried further, so
                                    // buffer is shrunk to zero length.
                                    size = b.GetDataLength(_Comm.Family, _Comm.Layer);
                                    Array.Copy(b, index, buffer, lastCopiedBytes, buffer.Length - lastCopiedBytes);
                                    size -= buffer.Length - lastCopiedBytes;

                                    AnalyzerDataProvider.AnalyzerData.Configuration6 = new K2Configuration6(buffer);

                                    index += 256 - lastCopiedBytes;
                                    buffer = new byte[256];

                                    Array.Copy(b, index, buffer, 0, buffer.Length);
                                    size -= buffer.Length;

                                    AnalyzerDataProvider.AnalyzerData.Configuration7 = new Configuration7(buffer);
                                    Array.Resize(ref buffer, 0);

                                    // In snap mode, or on any path except Bootstrap, the chain
                                    // goes on to the current fuel request; only Bootstrap
                                    // downloads the fuel list first.
                                    if (_Snap)
                                        CurrentFuelRequest(req.SessionPath);
                                    else
                                    {
                                        switch (req.SessionPath)
                                        {
                                            case CommunicationEnums.e_AnalyzerSessionPath.Bootstrap:
                                                DownloadFuels(req.SessionPath);
                                                break;
                                            default:
                                                CurrentFuelRequest(req.SessionPath);
                                                break;
                                        }
                                    }
                                    break;
                                default:
                                    protocolActionFailed("Configuration sections problem!", req);
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A parse error in the middle of the sequence is reported through
                            // protocolActionFailed. An error on the last frame, or before the
                            // counter could be read, restarts the whole configuration request.
                            if (remaining > 0)
                                protocolActionFailed("Configuration request retrying...  " + ex.Message, req);
                            else
                                configurationRequest(req.SessionPath);
                        }
                    }
                    else
                        protocolActionFailed("Response configuration data is null...", req);
                };

            configReq.ActionFail = protocolActionFailed;
            // Resets the carry-over state before queuing, so the first frame starts on an empty
            // 256-byte buffer at offset 0 and nothing is left over from an earlier attempt.
            lastCopiedBytes = 0;
            buffer = new byte[256];
            this.AddRequest(configReq);
        }


        #endregion

        #region PROTOCOL SPECIFIC - DOWNLOADED RECORDS METHODS


        /// <summary>
        /// Invoked every time a record frame is received from analyzer. History to manage reception is updated after each frame is consumed.
        /// </summary>
        /// <param name="rawData">Raw data transmitted within response frame.</param>
        /// <param name="callerRequest">Inner request component deployed to originate the response received.</param>
        protected override void downloadRecordsResponse(byte[] rawData, Request callerRequest)
        {
            // A null frame ends the download through the failure handler; neither storeCurrentNode
            // nor the completion routines are reached.
            if (rawData == null)
            {
                protocolActionFailed("Records response data is null...", callerRequest);
                return;
            }
            ushort remaining = rawData.GetRemainingFrames(_Comm.Family, _Comm.Layer);

            // The first frame sets the total frame count. On that frame a full-catalog download
            // also empties MemorySlots, while a single-record download leaves the stored catalog
            // untouched.
            if (_DownloadRecordsFramesTotal == 0)
            {
                _DownloadRecordsFramesTotal = remaining;
                if (callerRequest.SessionPath != CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
                    AnalyzerDataProvider.AnalyzerData.MemorySlots.Clear();
            }

            // The percentage counts frames already consumed against the total set at the start.
            // For example, a total of 10 with 4 remaining gives 100 * 6 / 10 = 60.
            if (_DownloadRecordsFramesTotal > 0)
                ProgressUpdater?.Invoke(e_ProgressType.MemoriesDownloadAll, 100 * (_DownloadRecordsFramesTotal - remaining) / _DownloadRecordsFramesTotal, LanguageManager.Instance[LanguageMessages.SELECTION_DOWNLOADING], LanguageManager.Instance[LanguageMessages.SELECTION_DOWNLOADING]);

            // protocol tell me what is the ending frame, double check with remaining too...
            if (rawData.Length == CommandConstants.HEADER_LENGTH || remaining == 0)
            {
                // A frame made of the header alone carries no node data, so only a final frame
                // with a payload is stored before completion.
                if (rawData.Length != CommandConstants.HEADER_LENGTH)
                    storeCurrentNode(remaining, rawData, callerRequest);

                // Single-record and all-records downloads finish in their own completion routines.
                // Any other path starts the averaging walk from the first record.
                if (callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
                    downloadSingleRecordCompleted(callerRequest);
                else if (callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.DownloadAllRecords)
                    downloadAllRecordsForMobileCompleted(callerRequest);
                else
                {
                    saveNodeIndex = 0;

                    analizeRecords(callerRequest);
                }
            }
            else
                storeCurrentNode(remaining, rawData, callerRequest);
        }


        /// <summary>
        /// Real action to store node data, common frames and measurements.
        /// </summary>
        /// <param name="remaining">Remaining frames after the current consumed.</param>
        /// <param name="rawData">Raw data received within current response.</param>
        /// <param name="callerRequest">Request issuer reference, used to distinguish single download from whole catalog dump.</param>
        private void storeCurrentNode(int remaining, byte[] rawData, Request callerRequest)
        {
            if (rawData == null)
                return;

            // Each frame carries half of a node. The data after the header is copied into a
            // half-size array, and a node is only built once two frames are paired.
            byte[] currentData = new byte[LibSessionManager.NODE_SIZE / 2];
            // 1) recuperate fields
            Array.Copy(rawData, CommandConstants.HEADER_LENGTH, currentData, 0, rawData.Length - CommandConstants.DOWNLOAD_RECORDS_DATA_INDEX);

            // first half of a node: keep it until the second half arrives
            if (tmpNode == null)
            {
                // The first byte of the first half gives the node type: 0 for record, 1 for
                // sample, 2 for calculation. A first half of any other type is dropped, so the
                // next frame starts a new pairing.
                switch (currentData[0])
                {
                    case 0x00:
                    case 0x01:
                    case 0x02:
                        tmpNode = new byte[LibSessionManager.NODE_SIZE];
                        Array.Copy(currentData, tmpNode, currentData.Length);
                        break;
                }
                return;
            }

            // The node type comes from the first half only. The second half is appended after it,
            // at an offset of half the node size, before parsing.
            try
            {
                // 2) store in memory: record, sample, calculation.
                switch (tmpNode[0])
                {
                    case 0x00: // record node
                        Array.Copy(currentData, 0, tmpNode, currentData.Length, currentData.Length);
                        Record record = new K2Record(tmpNode);
                        // The record is kept in the request's UserState so that the samples and
                        // calculations of a single-record download can be attached to it.
                        callerRequest.UserState = record;

                        if (callerRequest.SessionPath != CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
                            AnalyzerDataProvider.AnalyzerData.MemorySlots.Add(record);

                        break;

                    case 0x01: // sample node
                        // In a catalog download a sample belongs to the most recently added
                        // record. If MemorySlots is still empty, the sample is dropped.
                        Array.Copy(currentData, 0, tmpNode, currentData.Length, currentData.Length);
                        Sample sample = new K2Sample(tmpNode);
                        if (callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
                            (callerRequest.UserState as Record).Samples.Add(sample);
                        else if (AnalyzerDataProvider.AnalyzerData.MemorySlots.Count > 0)
                            AnalyzerDataProvider.AnalyzerData.MemorySlots[AnalyzerDataProvider.AnalyzerData.MemorySlots.Count - 1].Samples.Add(sample);
                        break;

                    case 0x02: // calculation node
                        Array.Copy(currentData, 0, tmpNode, currentData.Length, currentData.Length);
                        K2Calculation calculation = new K2Calculation(tmpNode);

                        if (callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
                        {
                            // A calculation is attached to the latest sample of the current
                            // record. If there is no sample yet, the calculation is dropped
                            // without error.
                            Sample lastSample = (callerRequest.UserState as Record).Samples.LastOrDefault() as Sample;
                            if (lastSample != null)
                                lastSample.Calculation = calculation;
                        }
                        else
                        {
                            Sample lastSample = AnalyzerDataProvider.AnalyzerData?.MemorySlots?.LastOrDefault()?.Samples?.LastOrDefault() as Sample;
                            if (lastSample != null)
                                lastSample.Calculation = calculation;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // A parse error is logged and the pair is dropped; the download carries on with
                // the following frames.
                SSM_ERR("collectionData routine exception...", rawData, ex);
            }

            // Cleared whether parsing succeeded or failed, so the next frame is always read as the
            // first half of a new node.
            tmpNode = null;
        }


        /// <summary>
        /// When all catalog elements have been downloaded begins the calc average process.
        /// This step is requested when user has a complete downloaded sample and is watch a single analysis.
        /// </summary>
        /// <param name="callerRequest">caller request object, contains identifiers to process response.</param>
        private void analizeRecords(Request callerRequest)
        {
            // recordAnalyzed is never changed, so the test below only checks that MemorySlots is
            // not empty.
            int totalRecords = AnalyzerDataProvider.AnalyzerData.MemorySlots.Count;
            int recordAnalyzed = 0;
            if (totalRecords > recordAnalyzed)
            {
                // The walk ends here once saveNodeIndex passes the last record, and the final
                // status is reported with the record count.
                if (saveNodeIndex >= AnalyzerDataProvider.AnalyzerData.MemorySlots.Count)
                {
                    StatusChangedGenerator(AnalyzerDataProvider.AnalyzerData.MemorySlots.Count, callerRequest);
                    return;
                }

                // courtesy check
                if (AnalyzerDataProvider.AnalyzerData.MemorySlots[saveNodeIndex].Samples == null)
                {
                    // Records without a sample list are skipped by moving the index forward and
                    // calling this method again. The recursion grows by one level for each skipped
                    // record.
                    saveNodeIndex++;
                    analizeRecords(callerRequest);
                    return;
                }

                if (AnalyzerDataProvider.AnalyzerData.MemorySlots[saveNodeIndex].Samples.Count > 1)
                {
                    // Only records with two or more samples are averaged. The result is a
                    // zero-filled sample numbered 0xFFFF whose Analysis holds the average of the
                    // record's samples. For example, with records holding 1 sample, no list and 4
                    // samples, indices 0 and 1 are skipped and index 2 is averaged.
                    _lastNodeSaved = new K2Sample(new byte[1024])
                    {
                        Number = 0xFFFF,
                        Analysis = K2ReportManager.GetAVGAnalysis(AnalyzerDataProvider.AnalyzerData.MemorySlots[saveNodeIndex].Samples)
                    };

                    saveRecordToMemory(callerRequest);
                    return;
                }

                // not elegible for averaging, l8r pls.
                saveNodeIndex++;
                analizeRecords(callerRequest);
                return;
            }

            StatusChangedGenerator(AnalyzerDataProvider.AnalyzerData.MemorySlots.Count, callerRequest);
        }


        /// <summary>
        /// Makes the Record request-action.
        /// </summary>
        /// <param name="callerRequest">caller request object, contains identifiers to process response.</param>
        private void saveRecordToMemory(Request callerRequest)
        {
            // With no averaged sample there is nothing to write, so the walk moves on to the next
            // record.
            if (_lastNodeSaved == null)
            {
                saveNodeIndex++;
                analizeRecords(callerRequest);
                return;
            }

            byte[] buffer = _lastNodeSaved.Analysis.ToRawByte();
            if (buffer == null)
            {
                protocolActionFailed("Buffer with node average report data is null...", callerRequest);
                return;
            }

            // The write command takes exactly 512 bytes. A shorter serialization is refused, and a
            // longer one is cut to its first 512 bytes.
            if (buffer.Length < 512)
            {
                protocolActionFailed("Buffer with node average report incorrect sized...", callerRequest);
                return;
            }

            byte[] newBuffer = new byte[512];
            Array.Copy(buffer, 0, newBuffer, 0, 512);

            // The averaged analysis is written to the analyzer under the current record's Number
            // over the Xml path, using the link's own family and layer. Its response goes to
            // storeNodeResponse.
            Request saveToNode = Request.New(new GetCalculationOperation(AnalyzerDataProvider.AnalyzerData.MemorySlots[saveNodeIndex].Number, 0, newBuffer).GetWriteCommand(), string.Empty, CommunicationEnums.e_AnalyzerSessionPath.Xml).SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, _Comm.Family, _Comm.Layer);
            saveToNode.Action = storeNodeResponse;

            AddRequest(saveToNode);
        }


        /// <summary>
        /// Response to store record analysis
        /// </summary>
        /// <param name="b">Raw data.</param>
        /// <param name="req">Caller request.</param>
        private void storeNodeResponse(byte[] b, Request req)
        {
            // When an averaged sample is held, its write response hands the session over to
            // StartAutozero and the walk stops here; the index only advances when _lastNodeSaved
            // is null.
            if (_lastNodeSaved != null)
            {
                StartAutozero(req);
                return;
            }

            saveNodeIndex++;
            analizeRecords(req);
        }


        #endregion

        #endregion
    }
}
