/*
 * Drives a K6 analyzer session as a chain of request/response callbacks: each request method
 * builds a command, attaches a response handler and a failure handler, and queues it with
 * AddRequest, and each response handler parses the reply and queues the next step. The version
 * reply is validated and chooses the next step by session path. The configuration and snapshot
 * replies span several frames and are reassembled in the shared buffer and lastCopiedBytes fields.
 * Downloaded records are built from half-node frames in tmpNode and then averaged slot by slot,
 * with each average sent to the analyzer in two parts and its calculation read back. The slots are
 * then exported as XML.
 */
using System;
using System.Linq;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K6.Report;
using AASW08_Lib.Core.Report;
using AASW08_Lib.Core.Utils;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using static g;
using m64 = AASW08_Lib.Core.Data.Analyzer.m64;

namespace AASW08_Lib.Core.K6.Data.Analyzer
{
    /// <summary>
    /// K6 variant of the session manager, with handlers that keep reassembly state in fields shared
    /// between callbacks of the same exchange.
    /// </summary>
    public class K6LibSessionManager : KxSessionManager
    {
        /// <summary>
        /// Number of payload bytes after the header that K6VComVersionDataT parses; a reply that
        /// declares fewer is rejected as a version error.
        /// </summary>
        private const int VERSION_RESPONSE_BYTE_COUNT = 140;
        /// <summary>
        /// Size of the first chunk of the serialized average analysis; part 0 carries these bytes
        /// and part 1 carries the rest.
        /// </summary>
        private const int ANALYSIS_PART_LENGTH = 512;

        /// <summary>
        /// Keeps the communication manager, whose Family and Layer are needed to read frame
        /// headers, and starts with an Undefined status.
        /// </summary>
        public K6LibSessionManager(LibCommunicationManager comm)
        {
            this._Comm = comm;
            this.Status = LibSessionManager.ExitCode.Undefined;
        }

        #region PROTOCOL ACTION METHODS

        protected override void versionRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            // A cancelled bootstrap returns before queuing, so the request chain ends here with no
            // status change.
            if (_CancelTokenBootstrap.IsCancellationRequested)
                return;

            switch (sessionPath)
            {
                // Only the bootstrap path reports progress here, at 50 percent; other paths go
                // straight to the request.
                case CommunicationEnums.e_AnalyzerSessionPath.Bootstrap:
                    {
                        (ProgressUpdater)?.Invoke(e_ProgressType.Bootstrap,
                            50,
                            LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA, false],
                            LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA, false]);
                        break;
                    }
            }

            var r = Request.New(CommandConstants.VERSION, "", sessionPath)
                .SetPrivilege(
                    CommunicationEnums.e_CommandPrivilege.OPERATOR,
                    CommunicationEnums.e_DeviceFamily.Analyzer,
                    MITEVEX.VCom.e_VComLayer.LAYER_TIMEOUT_NORMAL);

            // The reply is handled by versionResponse; any transport failure goes to
            // protocolActionFailed, which ends the chain.
            r.Action = this.versionResponse;
            r.ActionFail = protocolActionFailed;
            this.AddRequest(r);
        }

        private void versionResponse(byte[] rawData, Request callerRequest)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested)
                return;

            // AnalyzerData must exist because the parsed version block is stored in it below; a
            // missing frame or missing AnalyzerData fails the session.
            if (rawData is null || AnalyzerDataProvider.AnalyzerData is null)
            {
                protocolActionFailed(param8(7663) + param8(2160, -1746) + param8(13282) + param8(9859), callerRequest);
                return;
            }

            // The payload length comes from the frame header, read according to the manager's
            // family and layer.
            ushort frameLength = CommandExtensions.GetDataLength(rawData, this._Comm.Family, this._Comm.Layer);

            // For example, a declared length of 120 is below 140, so the session ends with
            // DataStructsVersionError and nothing is stored.
            if (frameLength < VERSION_RESPONSE_BYTE_COUNT)
            {
                StatusChanged(LibSessionManager.ExitCode.DataStructsVersionError, callerRequest, callerRequest.SessionPath);
                return;
            }

            byte[] buffer = new byte[VERSION_RESPONSE_BYTE_COUNT];

            // Copies exactly 140 bytes that start after the header; any further payload bytes are
            // not parsed.
            System.Array.Copy(rawData, CommandConstants.HEADER_LENGTH, buffer, 0, VERSION_RESPONSE_BYTE_COUNT);

            var VComVersionDataT = new K6VComVersionDataT(buffer);

            var validationResult = VComVersionDataT.Validation;

            // Each non-OK result maps to an exit code and returns before the version is stored:
            // DATA and ERROR share DataStructsError, and unknown values give GenericError.
            if( validationResult != e_VersionDataValidation.OK )
            {
                switch (validationResult)
                {
                    case e_VersionDataValidation.DATA:
                    case e_VersionDataValidation.ERROR:
                        StatusChanged(LibSessionManager.ExitCode.DataStructsError, callerRequest, callerRequest.SessionPath);
                        break;
                    case e_VersionDataValidation.PROTOCOL_VERSION:
                        StatusChanged(LibSessionManager.ExitCode.ProtocolVersionError, callerRequest, callerRequest.SessionPath);
                        break;
                    case e_VersionDataValidation.VERSION:
                        StatusChanged(LibSessionManager.ExitCode.DataStructsVersionError, callerRequest, callerRequest.SessionPath);
                        break;
                    case e_VersionDataValidation.MANUFACTURER:
                        StatusChanged(LibSessionManager.ExitCode.DataStructsManufacturerMismatch, callerRequest, callerRequest.SessionPath);
                        break;
                    case e_VersionDataValidation.DEALER:
                        StatusChanged(LibSessionManager.ExitCode.DataStructsDealerMismatch, callerRequest, callerRequest.SessionPath);
                        break;
                    default:
                        StatusChanged(LibSessionManager.ExitCode.GenericError, callerRequest, callerRequest.SessionPath);
                        break;
                }

                return;
            }

            // The version is stored first because the report manager is built from the dealer
            // value held in the stored data.
            AnalyzerDataProvider.AnalyzerData.VComVersionDataT = VComVersionDataT;

            this._ReportManager = new K6ReportManager(AnalyzerDataProvider.AnalyzerData.VComVersionDataT.Dealer);
            

            // The next step depends on the path: Xml locks remotely, Bootstrap turns the pump off,
            // and SerialNumber reads the serial number. Any other path fails, with the path name
            // in the message.
            switch (callerRequest.SessionPath)
            {
                case CommunicationEnums.e_AnalyzerSessionPath.Xml:
                    remoteLockRequest(callerRequest.SessionPath);
                    break;
                case CommunicationEnums.e_AnalyzerSessionPath.Bootstrap:
                    PumpOffRequest(callerRequest.SessionPath);
                    break;
                case CommunicationEnums.e_AnalyzerSessionPath.SerialNumber:
                    serialNumberRequest(callerRequest.SessionPath);
                    break;
                default:
                    protocolActionFailed(param8(2160,-1746) + param8(10727) + callerRequest.SessionPath.ToString(), callerRequest );
                    break;
            }
        }

        protected override void configurationRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested)
                return;

            var r = Request.New(CommandConstants.CONFIG_ALL_REQ, "", sessionPath)
                    .SetPrivilege(
                        CommunicationEnums.e_CommandPrivilege.OPERATOR,
                        CommunicationEnums.e_DeviceFamily.Analyzer,
                        MITEVEX.VCom.e_VComLayer.LAYER_TIMEOUT_NORMAL);

            r.Action = configurationResponse;
            r.ActionFail = protocolActionFailed;
            // Resets reassembly before the request: the first reply frame fills the fresh 256-byte
            // buffer from offset 0, and lastCopiedBytes counts bytes carried into the next frame.
            this.lastCopiedBytes = 0;
            this.buffer = new byte[256];
            this.AddRequest(r);
        }



        /// <summary>
        /// Reassembles 256-byte configuration blocks from frames counted down 3, 2, 1, 0. Each
        /// frame first completes the block left partly filled by the previous frame and then
        /// carries its tail forward. For example, if frame 3 holds 600 payload bytes, blocks 0 and
        /// 1 take 512 and 88 bytes are carried. Frame 2 then copies 256 - 88 = 168 bytes to finish
        /// block 2.
        /// </summary>
        private void configurationResponse(byte[] rawData, Request callerRequest)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested)
                return;

            if (rawData is null)
            {
                protocolActionFailed(param8(2160,-1746) + param8(1298, -1746) + param8(15119, -1746), callerRequest );
                return;
            }

            // Starts at -1 so the catch can tell a failure after the frame count was read from one
            // before it: a count above zero fails the session, and anything else sends the whole
            // configuration request again.
            int remainingFrames = -1;

            try
            {
            
                remainingFrames = CommandExtensions.GetRemainingFrames(rawData, this._Comm.Family, this._Comm.Layer);

                int dataStart = CommandConstants.HEADER_LENGTH;

                int dataLength = 0;

                switch (remainingFrames)
                {
   
                    // Last frame: it completes Configuration6 from the carried bytes, reads
                    // Configuration7 from the next full block, and then proceeds to the fuel step.
                    case 0:
                        (ProgressUpdater)?.Invoke(e_ProgressType.Bootstrap, 60, LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA, false], LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA, false]);

                        dataLength = CommandExtensions.GetDataLength(rawData, this._Comm.Family, this._Comm.Layer);

                        System.Array.Copy(rawData, dataStart, this.buffer, this.lastCopiedBytes, this.buffer.Length - this.lastCopiedBytes);
                        dataLength -= this.buffer.Length - this.lastCopiedBytes;
                        AnalyzerDataProvider.AnalyzerData.Configuration6 = new K6Configuration6(this.buffer);
                        // Moves past the bytes used to finish the carried block; with 88 bytes
                        // carried, dataStart moves on by 168.
                        dataStart += 256 - this.lastCopiedBytes;

                        this.buffer = new byte[256];
                        System.Array.Copy(rawData, dataStart, this.buffer, 0, this.buffer.Length);
                        dataLength -= this.buffer.Length;

                        AnalyzerDataProvider.AnalyzerData.Configuration7 = new Configuration7(this.buffer);
                        // Empties the buffer so that nothing is carried past the last frame.
                        System.Array.Resize<byte>(ref this.buffer, 0);


                        //NEXT STEPS on last valid record.
                        if (this._Snap)
                            this.CurrentFuelRequest(callerRequest.SessionPath);
                        else
                            switch (callerRequest.SessionPath)
                            {
                                // When _Snap is set, the current fuel is always requested;
                                // otherwise only the DownloadMemories path goes on to download the
                                // fuel list.
                                case CommunicationEnums.e_AnalyzerSessionPath.DownloadMemories:
                                    this.DownloadFuels(callerRequest.SessionPath);
                                    break;
                                default:
                                    this.CurrentFuelRequest(callerRequest.SessionPath);
                                    break;
                            }
                        return;
                    // Second-to-last frame: it completes Configuration4, reads Configuration5
                    // whole, and keeps the remaining payload as the start of the next block.
                    case 1:
                        (ProgressUpdater)?.Invoke(e_ProgressType.Bootstrap, 50, LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA, false], LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA, false]);

                        dataLength = CommandExtensions.GetDataLength(rawData, this._Comm.Family, this._Comm.Layer);

                        System.Array.Copy(rawData, dataStart, this.buffer, this.lastCopiedBytes, this.buffer.Length - this.lastCopiedBytes);
                        dataLength -= this.buffer.Length - this.lastCopiedBytes;
                        AnalyzerDataProvider.AnalyzerData.Configuration4 = new K6Configuration4(this.buffer);
                        dataStart += 256 - this.lastCopiedBytes;

                        this.buffer = new byte[256];
                        System.Array.Copy(rawData, dataStart, this.buffer, 0, this.buffer.Length);
                        dataLength -= this.buffer.Length;
                        AnalyzerDataProvider.AnalyzerData.Configuration5 = new K6Configuration5(this.buffer);
                        dataStart += 256;

                        this.buffer = new byte[256];
                        // The leftover payload count becomes the carry, so the next frame copies
                        // only 256 minus this number of bytes to finish its first block.
                        this.lastCopiedBytes = dataLength;
                        System.Array.Copy(rawData, dataStart, this.buffer, 0, dataLength);

                        break;

                    // Completes Configuration2 from the carry, then counts and passes over one
                    // full 256-byte block before carrying the tail.
                    case 2:
                        (ProgressUpdater)?.Invoke(e_ProgressType.Bootstrap, 40, LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA, false], LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA, false]);

                        dataLength = CommandExtensions.GetDataLength(rawData, this._Comm.Family, this._Comm.Layer);

                        System.Array.Copy(rawData, dataStart, this.buffer, this.lastCopiedBytes, this.buffer.Length - this.lastCopiedBytes);
                        dataLength -= this.buffer.Length - this.lastCopiedBytes;
                        AnalyzerDataProvider.AnalyzerData.Configuration2 = new K6Configuration2(this.buffer);
                        dataStart += 256 - this.lastCopiedBytes;

                        this.buffer = new byte[256];
                        System.Array.Copy(rawData, dataStart, this.buffer, 0, this.buffer.Length);
                        dataLength -= this.buffer.Length;
                        dataStart += 256;

                        this.buffer = new byte[256];
                        this.lastCopiedBytes = dataLength;
                        System.Array.Copy(rawData, dataStart, this.buffer, 0, dataLength);
                        break;

                    // First frame: nothing is carried yet, so Configuration0 is copied from buffer
                    // offset 0 with no lastCopiedBytes adjustment.
                    case 3:
                        (ProgressUpdater)?.Invoke(e_ProgressType.Bootstrap, 30, LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA, false], LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA, false]);

                        dataLength = CommandExtensions.GetDataLength(rawData, this._Comm.Family, this._Comm.Layer);

                        System.Array.Copy(rawData, dataStart, this.buffer, 0, this.buffer.Length);
                        dataLength -= this.buffer.Length;
                        AnalyzerDataProvider.AnalyzerData.Configuration0 = new K6Configuration0(this.buffer);
                        dataStart += 256;

                        this.buffer = new byte[256];
                        System.Array.Copy(rawData, dataStart, this.buffer, 0, this.buffer.Length);
                        dataLength -= this.buffer.Length;

                        AnalyzerDataProvider.AnalyzerData.Configuration1 = new Configuration1(this.buffer);
                        dataStart += 256;

                        this.buffer = new byte[256];
                        this.lastCopiedBytes = dataLength;
                        System.Array.Copy(rawData, dataStart, this.buffer, 0, dataLength);

                        break;
                    // Any frame count other than 0 to 3 fails the session.
                    default:
                        protocolActionFailed(param8(2160,-1746) + param8(1298, -1746) + param8(15119, -1746) + param8(510, -1746), callerRequest );
                        break;
                }
                
            }
            
            catch(Exception ex)
            {

                if( remainingFrames > 0 )
                    protocolActionFailed(param8(2160,-1746) + param8(1298 , -1746) + param8(15280, -1746) + ex.Message , callerRequest );
                else
                    configurationRequest(callerRequest.SessionPath);
                return;
            }
            

        }

        #endregion


        #region DOWNLOAD RECORDS ACTION METHODS

        protected override void downloadRecordsResponse(byte[] rawData, Request callerRequest)
        {


            if (rawData is null)
            {
                protocolActionFailed(param8(2160,-1746) + param8(1298 , -1746) + param8(15119 , -1746), callerRequest );
                return;
            }

            var remainingFrames = CommandExtensions.GetRemainingFrames(rawData, this._Comm.Family, this._Comm.Layer);
            int dataStart = CommandConstants.HEADER_LENGTH;

            // A zero total marks the first frame of a download. It records the announced frame
            // count and clears the memory slots, except on the DownloadRecords path.
            if (this._DownloadRecordsFramesTotal == 0)
            {
                if (callerRequest.SessionPath != CommunicationEnums.e_AnalyzerSessionPath.DownloadRecords)
                    AnalyzerDataProvider.AnalyzerData.MemorySlots.Clear();

                this._DownloadRecordsFramesTotal = remainingFrames;
            }

            int _frames = _DownloadRecordsFramesTotal;

            // Progress is the share of frames already received; with 10 frames in total and 4
            // remaining it reports 60. The guard above avoids dividing by zero.
            if (_frames > 0)
                ProgressUpdater?.Invoke(e_ProgressType.MemoriesDownloadAll, (100 * (_DownloadRecordsFramesTotal - remainingFrames)) / (_DownloadRecordsFramesTotal), LanguageManager.Instance[LanguageMessages.SELECTION_DOWNLOADING, false], LanguageManager.Instance[LanguageMessages.SELECTION_DOWNLOADING, false]);

            // A header-only frame has no payload, so the download is finished according to the
            // session path.
            if (rawData.Length == CommandConstants.HEADER_LENGTH)
            {
                
                //THIS IS ALL, CLOSE REQUEST

                switch (callerRequest.SessionPath)
                {
                    case CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord:
                        downloadSingleRecordCompleted(callerRequest);
                        break;
                    case CommunicationEnums.e_AnalyzerSessionPath.DownloadAllRecords:
                        downloadAllRecordsForMobileCompleted(callerRequest);
                        break;
                    default:

                        // The averaging pass begins at the first slot, so the index is reset
                        // before it starts.
                        this.currentSlotIndex = 0;
                        analyzerToAnalysisViewModelNew(callerRequest);
                        break;
                }
                return;
            }

            // Intermediate frames are only fed to the node assembler; completion waits for the
            // frame whose remaining count is zero.
            if (remainingFrames != 0)
            {
                this.processSingleNode(remainingFrames, rawData, callerRequest);
                return;
            }

            // The final frame is assembled first so its node is included before the completion
            // step runs.
            switch (callerRequest.SessionPath)
            {
                case CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord:
                    this.processSingleNode(remainingFrames, rawData, callerRequest);
                    downloadSingleRecordCompleted(callerRequest);
                    break;
                case CommunicationEnums.e_AnalyzerSessionPath.DownloadAllRecords:
                    this.processSingleNode(remainingFrames, rawData, callerRequest);
                    downloadAllRecordsForMobileCompleted(callerRequest);
                    break;
                default:
                    this.currentSlotIndex = 0;
                    this.processSingleNode(remainingFrames, rawData, callerRequest);
                    analyzerToAnalysisViewModelNew(callerRequest);
                    break;
            }
        }

        #region NODE EXTENSIONS

        /// <summary>
        /// Tag values found in the first byte of a node, which choose the parser for the assembled
        /// node.
        /// </summary>
        private const byte TYPE_CYCLE = 0x00;
        private const byte TYPE_SAMPLE = 0x01;
        private const byte TYPE_CALCULATION = 0x02;

        /// <summary>
        /// Processes single node
        /// </summary>
        /// <param name="remainingFrames">Remaining frames of the current node</param>
        /// <param name="rawData">Raw data of the current node</param>
        private void processSingleNode(int remainingFrames, byte[] rawData, Request callerRequest)
        {

            // A null frame is ignored and any pending half node is kept.
            if (rawData == null)
                return;

            // Each frame carries half a node. The payload after the header is copied into a
            // half-size array, and its length is the frame length minus
            // DOWNLOAD_RECORDS_DATA_INDEX.
            byte[] nodePart = new byte[LibSessionManager.NODE_SIZE / 2];


            System.Array.Copy(rawData, CommandConstants.HEADER_LENGTH, nodePart, 0, rawData.Length - CommandConstants.DOWNLOAD_RECORDS_DATA_INDEX);


            // With no pending half, this frame is taken as the first half. A known type tag stores
            // it in a new full-size node and waits; an unknown tag is dropped, so the next frame
            // is again treated as a first half.
            if (this.tmpNode == null)
            {
                if (nodePart[0] == TYPE_CYCLE)
                {
                    this.tmpNode = new byte[LibSessionManager.NODE_SIZE];
                    System.Array.Copy(nodePart, this.tmpNode, nodePart.Length);

                    return;
                }
                else if (nodePart[0] == TYPE_SAMPLE)
                {
                    this.tmpNode = new byte[LibSessionManager.NODE_SIZE];
                    System.Array.Copy(nodePart, this.tmpNode, nodePart.Length);

                    return;
                }
                else if (nodePart[0] == TYPE_CALCULATION)
                {
                    this.tmpNode = new byte[LibSessionManager.NODE_SIZE];
                    System.Array.Copy(nodePart, this.tmpNode, nodePart.Length);

                    return;
                }

                return;
            }


            try
            {

                // The second half is appended after the first, and the type tag from the first
                // half decides how the full node is parsed.
                if (this.tmpNode[0] == TYPE_CYCLE)
                {
                    System.Array.Copy(nodePart, 0, this.tmpNode, nodePart.Length, nodePart.Length);
                    var cycle = new K6Record(this.tmpNode);

                    // The cycle becomes the request's UserState, so that samples that follow on
                    // the single-record path attach to it; other paths also append it as a new
                    // memory slot.
                    callerRequest.UserState = cycle;

                    if( callerRequest.SessionPath != CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
                        AnalyzerDataProvider.AnalyzerData.MemorySlots.Add(cycle);

                }
                else if (this.tmpNode[0] == TYPE_SAMPLE)
                {
                    System.Array.Copy(nodePart, 0, this.tmpNode, nodePart.Length, nodePart.Length);
                    var sample = new K6Sample(this.tmpNode);

                    // On the single-record path, samples go to the record held in UserState;
                    // otherwise they go to the last memory slot, and they are dropped while no
                    // slot exists.
                    if( callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
                        (callerRequest.UserState as Record).Samples.Add(sample);
                    else
                        if (AnalyzerDataProvider.AnalyzerData.MemorySlots.Count > 0)
                            AnalyzerDataProvider.AnalyzerData.MemorySlots[AnalyzerDataProvider.AnalyzerData.MemorySlots.Count - 1]
                            .Samples.Add(sample);

                }
                else if (this.tmpNode[0] == TYPE_CALCULATION)
                {
                    System.Array.Copy(nodePart, 0, this.tmpNode, nodePart.Length, nodePart.Length);
                    var calculation = new K6Calculation(this.tmpNode);

                    if( callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
                    {
                        // A calculation belongs to the most recent sample; if there is no sample
                        // it is ignored.
                        if ((callerRequest.UserState as Record).Samples.LastOrDefault() is Sample lastSample)
                            lastSample.Calculation = calculation;
                    }
                    else
                    {
                        if (AnalyzerDataProvider.AnalyzerData?.MemorySlots
                            .LastOrDefault()?.Samples.LastOrDefault() is Sample lastSample)
                            lastSample.Calculation = calculation;
                    }

                }
                
            }
            catch (Exception ex)
            {
                // Parse failures are logged with the raw frame and do not stop the download; the
                // pending node is still cleared below.
                this.SSM_ERR(param8(2160,-1746) + param8(3013 , -1746) + param8(3136 , -1746) + param8(3050 , -1746) + param8(2997 , -1746) + param8(2886 , -1746) + param8(2894, -1746), rawData, ex, param8( 2894 , -1746 ) + param8(2886, -1746) + param8(3033, -1746));
            }

            // Cleared after every second half, so the next frame starts a new node.
            this.tmpNode = null;
        }

        /// <summary>
        /// Index of the memory slot being averaged; every path through the averaging chain advances
        /// it before moving to the next slot.
        /// </summary>
        int currentSlotIndex = 0;
        ///<summary>
        ///  Process <see cref="MemorySlotLib"/> list to <see cref="Analysis" /> in <see cref="Sample" />
        ///</summary>
        private void analyzerToAnalysisViewModelNew(Request callerRequest)
        {

            // Walks the slots one at a time, recursing directly past skipped slots and otherwise
            // continuing only after the analyzer replies.
            int l = AnalyzerDataProvider.AnalyzerData.MemorySlots.Count;

            if (l > 0 && currentSlotIndex < AnalyzerDataProvider.AnalyzerData.MemorySlots.Count)
            {
                var samples = AnalyzerDataProvider.AnalyzerData.MemorySlots[currentSlotIndex].Samples;

                // Slots with no samples or one sample are skipped. With sample counts [1, 3], slot
                // 0 is skipped and slot 1 gets an average.
                if (samples is null || samples.Count <= 1)
                {
                    currentSlotIndex++;
                    analyzerToAnalysisViewModelNew(callerRequest);
                    return;
                }

                // The average sample is built from a blank 1024-byte buffer, given Number 0xFFFF,
                // and its analysis is averaged over the slot's samples by K6ReportManager.
                avgSample = new K6Sample(new byte[1024]);
                avgSample.Number = 0xFFFF;
                avgSample.Analysis = K6ReportManager.GetAVGAnalysis( samples );

                this.requestCalculationPart1(callerRequest);
                return;
            }
             
            // Runs once the index passes the last slot; a count of zero ends the session with
            // NoAnalysisFound.
            this.exportMemorySlots( AnalyzerDataProvider.AnalyzerData.MemorySlots.Count , callerRequest);

        }

        /// <summary>
        /// Average sample for the current slot, shared by the part-1 and part-2 request and
        /// response handlers.
        /// </summary>
        Sample avgSample;

        /// <summary>
        /// Sends the first 512 bytes of the serialized average, tagged with the slot's Number and
        /// part index 0.
        /// </summary>
        void requestCalculationPart1( Request callerRequest )
        {
            if (this.avgSample is null)
            {
                this.currentSlotIndex++;
                this.analyzerToAnalysisViewModelNew(callerRequest);
                return;
            }

            // The analysis is serialized again here; part 2 serializes it once more and takes the
            // bytes after 512.
            byte[] buffer = this.avgSample.Analysis.ToRawByte();

            if (buffer is null)
            {
                this.protocolActionFailed("Average analysis data is not available", callerRequest);
                return;
            }

            // An analysis shorter than 512 bytes fails the whole session instead of skipping the
            // slot.
            if (buffer.Length < ANALYSIS_PART_LENGTH)
            {
                this.protocolActionFailed(param8(2894,-1746) + param8(2886,-1746) + param8(2160,-1746)+ param8(1298, -1746) + param8(15119 , -1746) , callerRequest);
                return;
            }

            byte[] handle = new byte[ANALYSIS_PART_LENGTH];
            System.Array.Copy(buffer, 0, handle, 0, ANALYSIS_PART_LENGTH);

            // These requests use the Xml path and take family and layer from the communication
            // manager rather than fixed analyzer values.
            Request request = Request.New(
                new GetCalculationOperation(AnalyzerDataProvider.AnalyzerData.MemorySlots[this.currentSlotIndex].Number, 0, handle).GetWriteCommand(),
                "",
                CommunicationEnums.e_AnalyzerSessionPath.Xml)
                .SetPrivilege(
                    CommunicationEnums.e_CommandPrivilege.OPERATOR,
                    this._Comm.Family,
                    this._Comm.Layer);


            request.Action = this.calculationPart1Response;
            request.ActionFail = this.protocolActionFailed;
            this.AddRequest(request);
        }

        /// <summary>
        /// The part-1 reply content is not read; its arrival only triggers part 2.
        /// </summary>
        private void calculationPart1Response(byte[] rawData, Request request)
        {
            if (this.avgSample is null)
            {
                this.currentSlotIndex++;
                this.analyzerToAnalysisViewModelNew(request);
                return;
            }

            this.requestCalculationPart2(request);
        }

        /// <summary>
        /// Sends the bytes after the first 512, tagged with part index 1; for example, a 700-byte
        /// analysis sends 188 bytes here.
        /// </summary>
        private void requestCalculationPart2(Request request)
        {
            byte[] buffer = this.avgSample.Analysis.ToRawByte();

            // A null serialization here skips the slot without failing, unlike in part 1.
            if (buffer is null)
            {
                this.currentSlotIndex++;
                this.analyzerToAnalysisViewModelNew(request);
                return;
            }

            if (buffer.Length < ANALYSIS_PART_LENGTH)
            {
                this.protocolActionFailed(param8(2894,-1746) + param8(2886,-1746) + param8(2160,-1746) + param8(1298, -1746) + param8(16929, -1746), request);
                return;
            }

            byte[] handle = new byte[ buffer.Length - ANALYSIS_PART_LENGTH ];
            System.Array.Copy(buffer, ANALYSIS_PART_LENGTH, handle, 0, buffer.Length - ANALYSIS_PART_LENGTH);

            Request r = Request.New(
                new GetCalculationOperation(AnalyzerDataProvider.AnalyzerData.MemorySlots[this.currentSlotIndex].Number, 1, handle).GetWriteCommand(),
                "",
                CommunicationEnums.e_AnalyzerSessionPath.Xml)
                .SetPrivilege(
                    CommunicationEnums.e_CommandPrivilege.OPERATOR,
                    this._Comm.Family,
                    this._Comm.Layer);

            r.Action = this.calculationPart2Response;
            r.ActionFail = this.protocolActionFailed;

            this.AddRequest(r);
        }

        /// <summary>
        /// Reads the calculation returned for the averaged analysis, reassembling multi-frame
        /// replies in a 1024-byte tmpNode, and then adds the average sample to the slot.
        /// </summary>
        private void calculationPart2Response(byte[] rawData, Request request)
        {
            // Missing reply, slots or sample data skip the current slot and continue with the
            // next.
            if (rawData is null
                || AnalyzerDataProvider.AnalyzerData.MemorySlots is null
                || this.avgSample is null
                || AnalyzerDataProvider.AnalyzerData.MemorySlots[currentSlotIndex].Samples is null)
            {
                this.currentSlotIndex++;
                this.analyzerToAnalysisViewModelNew(request);
                return;
            }

            int remainingFrames = CommandExtensions.GetRemainingFrames(rawData, this._Comm.Family, this._Comm.Layer);
            int dataLength = CommandExtensions.GetDataLength(rawData, this._Comm.Family, this._Comm.Layer);

            if (dataLength < CommandConstants.HEADER_LENGTH)
            {
                this.protocolActionFailed("Calculation response is too short", request);
                return;
            }

            // Each intermediate frame allocates the assembly buffer if needed and is then appended
            // at lastCopiedBytes, which tracks the write offset.
            if (remainingFrames != 0)
            {
                if (this.tmpNode == null)
                {
                    this.tmpNode = new byte[1024];
                    this.lastCopiedBytes = 0;
                }
                System.Array.Copy(rawData, CommandConstants.HEADER_LENGTH, this.tmpNode, this.lastCopiedBytes, dataLength);
                this.lastCopiedBytes += dataLength;
                return;
            }

            // The final frame is appended and parsed only when earlier frames were collected; a
            // single-frame reply leaves the average without a calculation.
            if (this.tmpNode != null)
            {
                System.Array.Copy(rawData, CommandConstants.HEADER_LENGTH, this.tmpNode, this.lastCopiedBytes, dataLength);
                this.avgSample.Calculation = new K6Calculation(this.tmpNode);
            }

            // The average is appended as the slot's last sample.
            AnalyzerDataProvider.AnalyzerData.MemorySlots[currentSlotIndex].Samples.Add(this.avgSample);

            this.currentSlotIndex++;
            this.analyzerToAnalysisViewModelNew(request);

            this.tmpNode = null;
        }

        /// <summary>
        /// Builds an XML writer from the analyzer data and all slots and passes it to checkFile;
        /// any exception ends the session with ErrorOnExportingFile.
        /// </summary>
        private void exportMemorySlots(int memorySlotsCount, Request request)
        {
            try
            {
                if (memorySlotsCount > 0)
                {
                    Func<string, string> xmlData = K6SdkConsoleXmlSaver.SaveXml(AnalyzerDataProvider.AnalyzerData, AnalyzerDataProvider.AnalyzerData.MemorySlots);

                    this.checkFile(xmlData, request);
                }
                else
                    this.StatusChanged(LibSessionManager.ExitCode.NoAnalysisFound, request, request.SessionPath);
            }
            catch (Exception ex)
            {
                this.StatusChanged(LibSessionManager.ExitCode.ErrorOnExportingFile, request, request.SessionPath, ex);
            }
        }


        #endregion

        #endregion

        #region SAVE DOWNLOAD FILE METHODS

        /// <summary>
        /// Accumulates a snapshot reply into the buffer sized by DownloadSnap and parses it once
        /// the frame with zero remaining arrives.
        /// </summary>
        private void saveDownloadFileResponse(byte[] rawData, Request callerRequest)
        {
            if (rawData is null)
            {
                protocolActionFailed(param8(2160,-1746) + param8(1298, -1746) + param8(15119 , -1746), callerRequest);
                return;
            }

            var remainingFrames = CommandExtensions.GetRemainingFrames(rawData, this._Comm.Family, this._Comm.Layer);
            int dataStart = CommandConstants.HEADER_LENGTH;

            if (remainingFrames != 0)
            {
                int dataLength = CommandExtensions.GetDataLength(rawData, this._Comm.Family, this._Comm.Layer);

                // Rejects a frame that declares more payload than it carries or than the buffer
                // has left. For example, with 2500 bytes already copied into 2608, a 200-byte
                // frame fails and the offset resets.
                if (dataLength > rawData.Length - dataStart || dataLength > this.buffer.Length - this.lastCopiedBytes)
                {
                    protocolActionFailed("Snapshot response is too long", callerRequest);
                    this.lastCopiedBytes = 0;
                    return;
                }

                System.Array.Copy(rawData, dataStart, this.buffer, this.lastCopiedBytes, dataLength);

                this.lastCopiedBytes += dataLength;
                return;
            }

            // The final frame must supply at least the bytes still missing; only that many are
            // taken and any extra is ignored.
            if (rawData.Length - dataStart < this.buffer.Length - this.lastCopiedBytes)
            {
                protocolActionFailed("Snapshot response is too short", callerRequest);
                this.lastCopiedBytes = 0;
                return;
            }

            System.Array.Copy(rawData, dataStart, this.buffer, this.lastCopiedBytes, this.buffer.Length - this.lastCopiedBytes);

            // Xml sessions export the snapshot as XML. Snap sessions convert it to a memory record
            // stamped with the current time, attach report data, put it on UserState and report
            // Success. Other paths end without a status change.
            K6DataOutput output = new K6DataOutput(this.buffer);
            switch (callerRequest.SessionPath)
            {
                case CommunicationEnums.e_AnalyzerSessionPath.Xml:
                    Func<string, string> xmlData = K6SdkConsoleXmlSaver.SaveXml(AnalyzerDataProvider.AnalyzerData.VComVersionDataT.Dealer, output);

                    this.checkFile( xmlData , callerRequest );

                    break;
                case CommunicationEnums.e_AnalyzerSessionPath.Snap:
                    var temporary = _ReportManager.ConvertSnapToMemory( output, DateTime.Now, null, AnalyzerDataProvider.AnalyzerData);

                    output.PrintReportData = _ReportManager.GetReportData( temporary , AnalyzerDataProvider.AnalyzerData.AnalysesListAll, AnalyzerDataProvider.AnalyzerData.Model, AnalyzerDataProvider.AnalyzerData.SerialNumber.ToString(), AnalyzerDataProvider.AnalyzerData.Sensors, AnalyzerDataProvider.AnalyzerData.Configuration5, AnalyzerDataProvider.AnalyzerData.FuelCurrent, AnalyzerDataProvider.AnalyzerData.AltitudeUnit, AnalyzerDataProvider.AnalyzerData.Configuration2.Analysis);
                    callerRequest.UserState = output;

                    this.StatusChanged(LibSessionManager.ExitCode.Success, callerRequest, callerRequest.SessionPath);
                    break;
            }

            // Reset so the next snapshot starts filling from offset 0.
            this.lastCopiedBytes = 0;
        }

        #region REQUESTS

        protected override void DownloadSnap(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            var r = Request.New(CommandConstants.SNAP, "", sessionPath)
                .SetPrivilege(
                    CommunicationEnums.e_CommandPrivilege.OPERATOR,
                    CommunicationEnums.e_DeviceFamily.Analyzer,
                    MITEVEX.VCom.e_VComLayer.LAYER_TIMEOUT_NORMAL);

            r.Action = this.saveDownloadFileResponse;
            r.ActionFail = this.protocolActionFailed;
            // The 2608-byte buffer is the amount saveDownloadFileResponse fills before parsing,
            // and the offset starts at zero.
            this.buffer = new byte[2608];
            this.lastCopiedBytes = 0;

            this.AddRequest(r, true);
        }

        #endregion


        #endregion

        #region MOBILE SPECIFIC METHODS

        protected override void serialNumberResponse(byte[] rawData, Request callerRequest)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested)
                return;

            byte[] buffer;

            if (rawData is null)
            {
                protocolActionFailed("Serial number response is empty", callerRequest);
                return;
            }

            // Logs the raw frame before its length is checked.
            this.SSM( param8(2160, -1746) + param8(1298) + param8(13282) + param8(9859), rawData, param8(4791));

            buffer = new byte[256];

            // The frame must hold a full 256-byte block after the header, or the session fails
            // before anything is stored.
            if (rawData.Length < CommandConstants.HEADER_LENGTH + buffer.Length)
            {
                protocolActionFailed("Serial number response is too short", callerRequest);
                return;
            }

            Array.Copy(rawData, CommandConstants.HEADER_LENGTH, buffer, 0, buffer.Length);

            // The block is parsed as Configuration2, and the session then ends with Success.
            AnalyzerDataProvider.AnalyzerData.Configuration2 = new K6Configuration2(buffer);


            //COMPLETE REQUEST

            StatusChanged(LibSessionManager.ExitCode.Success, callerRequest, callerRequest.SessionPath);
        }
        
        #endregion

        #region DIAGNOSTIC METHODS

        protected override void PlowExtRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            var r = Request.New(CommandConstants.PLOW_EXT_REQ, "", sessionPath)
            .SetPrivilege(
                CommunicationEnums.e_CommandPrivilege.OPERATOR,
                CommunicationEnums.e_DeviceFamily.Analyzer,
                MITEVEX.VCom.e_VComLayer.LAYER_TIMEOUT_NORMAL);

            r.Action = this.plowExtResponse;
            r.ActionFail = this.protocolActionFailed;
            this.AddRequest(r);
        }

        /// <summary>
        /// A null frame or missing AnalyzerData returns silently, so no sensor requests follow.
        /// </summary>
        private void plowExtResponse(byte[] rawData, Request callerRequest)
        {

            if (rawData is null)
            {
                return;
            }

            var analyzerData = AnalyzerDataProvider.AnalyzerData;

            if (analyzerData is null)
            {
                return;
            }

            // Reuses the shared buffer field as an 8-byte holder for the diagnostic value.
            buffer = new byte[ 8 ];

            // A frame too short for 8 payload bytes skips the copy, and the new buffer is parsed
            // as it is.
            if (rawData.Length >= CommandConstants.HEADER_LENGTH + buffer.Length)
                System.Array.Copy(rawData, CommandConstants.HEADER_LENGTH, buffer, 0, buffer.Length);

            AnalyzerDataProvider.AnalyzerData.Diagnostic.PlowExt = new m64(buffer);
                

            // Starts the 1-based sensor counter at the first sensor before the sensor request
            // chain begins.
            this._CurrSensorRequest1Based = 1;
            this.sensorRequest(callerRequest.SessionPath);
        }

        #endregion

    }
}
