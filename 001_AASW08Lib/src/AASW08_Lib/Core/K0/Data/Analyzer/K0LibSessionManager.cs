/*
 * Runs the K0 analyzer's command exchanges as chains of queued requests. Each request method
 * builds a Request from a command constant, attaches a success callback and protocolActionFailed
 * as the failure callback, and queues it with AddRequest. Each response callback reads the payload
 * after CommandConstants.HEADER_LENGTH and does one of two things: it stores decoded structures in
 * AnalyzerDataProvider.AnalyzerData and starts the next request, or it ends the chain through
 * StatusChanged or protocolActionFailed. Multi-frame replies are rebuilt in the inherited fields
 * buffer, lastCopiedBytes and tmpNode, which the configuration, snap, record and calculation
 * exchanges all share, so each exchange relies on its frames arriving in order without another
 * multi-frame exchange in between.
 */
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K0.Report;
using AASW08_Lib.Core.Report;
using AASW08_Lib.Core.Utils;
using System;
using System.Linq;
using MITEVEX.Lang.Core;
using MITEVEX.VCom;
using static AASW08_Lib.Core.LibSessionManager;

namespace AASW08_Lib.Core.K0.Data.Analyzer
{
    /// <summary>
    /// Session manager for the AASW08-K0 analyzer
    /// </summary>
    public class K0LibSessionManager : KxSessionManager
    {
        #region Constructor

        /// <summary>
        /// Keeps the communication manager because its Family and Layer are passed to every header
        /// parse (GetDataLength, GetRemainingFrames) in the callbacks. Status stays Undefined until
        /// a callback reports an exit code through StatusChanged.
        /// </summary>
        public K0LibSessionManager(LibCommunicationManager comm)
        {
            _Comm = comm;
            Status = LibSessionManager.ExitCode.Undefined;
        }

        #endregion
        #region Protected Methods

        /// <summary>
        /// Ask for AASW08-K0 Version data
        /// </summary>
        /// <param name="sessionPath">The session current running path</param>
        protected override void versionRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            // A cancelled bootstrap queues nothing, so the whole chain stops at this step.
            if (this._CancelTokenBootstrap.IsCancellationRequested)
                return;


            // Only the Bootstrap path reports progress here, at 50; the other paths go straight to
            // the request.
            switch (sessionPath)
            {
                case CommunicationEnums.e_AnalyzerSessionPath.Bootstrap:
                    ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 50, LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA, false], LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA, false]);
                    break;
            }

            // Sends the version command with an empty payload. Family and layer are fixed to
            // Analyzer and MiddleLayerV2 here, not taken from _Comm.
            var request = AASW08_Lib.Core.Communication.Request.New(CommandConstants.VERSION, "", sessionPath)
                    .SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, CommunicationEnums.e_DeviceFamily.Analyzer, e_VComLayer.MiddleLayerV2);
            request.Action = new Request.Callback(versionResponse);
            request.ActionFail = new Request.CallbackFail(protocolActionFailed);
            this.AddRequest(request);
        }
        /// <summary>
        /// Validates the 140-byte version block, stores it and picks the next step by session path;
        /// a failed validation is turned into a specific exit code instead.
        /// </summary>
        private void versionResponse(byte[] rawData, Request callerRequest)
        {
            if (this._CancelTokenBootstrap.IsCancellationRequested)
                return;

            if (rawData == null)
            {
                protocolActionFailed("Null raw data", callerRequest);
                return;
            }

            if (AnalyzerDataProvider.AnalyzerData != null)
            {
                var dataLength = rawData.GetDataLength(_Comm.Family, _Comm.Layer);
                const int VCOM_VERSION_DATA_SIZE = 140;
                // A payload shorter than 140 bytes skips decoding and is reported as
                // DataStructsVersionError at the end of this branch.
                if (dataLength >= VCOM_VERSION_DATA_SIZE)
                {
                    var data = new byte[VCOM_VERSION_DATA_SIZE];
                    // Copies exactly 140 bytes starting after the header; any bytes beyond that
                    // are ignored.
                    Array.Copy(rawData, CommandConstants.HEADER_LENGTH, data, 0, VCOM_VERSION_DATA_SIZE);

                    var versionData = new K0VComVersionDataT(data);
                    var versionDataValidationResult = versionData.Validation;

                    // Only an OK validation stores the block and continues the chain; every other
                    // result ends it through StatusChanged below.
                    if (versionDataValidationResult == e_VersionDataValidation.OK)
                    {
                        AnalyzerDataProvider.AnalyzerData.VComVersionDataT = versionData;

                        // The report manager is bound to the dealer from the new version data; the
                        // Snap branch of downloadSnapResponse uses this._ReportManager later.
                        this._ReportManager = new K0ReportManager(AnalyzerDataProvider.AnalyzerData.VComVersionDataT.Dealer);

                        // Picks the next request by session path: Xml goes to remote lock,
                        // Bootstrap to pump off, SerialNumber to the serial number request, and
                        // any other path fails with the path name appended to the message.
                        switch (callerRequest.SessionPath)
                        {
                            case CommunicationEnums.e_AnalyzerSessionPath.Xml:
                                this.remoteLockRequest(callerRequest.SessionPath);
                                break;

                            case CommunicationEnums.e_AnalyzerSessionPath.Bootstrap:
                                this.PumpOffRequest(callerRequest.SessionPath);
                                break;

                            case CommunicationEnums.e_AnalyzerSessionPath.SerialNumber:
                                this.serialNumberRequest(callerRequest.SessionPath);
                                break;

                            default:
                                protocolActionFailed("Undefined session path in version response" + callerRequest.SessionPath.ToString(), callerRequest);
                                break;
                        }

                        return;
                    }


                    // Maps each validation failure to an exit code: DATA and ERROR both become
                    // DataStructsError, and any value not listed becomes GenericError.
                    switch (versionDataValidationResult)
                    {
                        case e_VersionDataValidation.DATA:
                        case e_VersionDataValidation.ERROR:
                            this.StatusChanged(ExitCode.DataStructsError, callerRequest, callerRequest.SessionPath);
                            break;

                        case e_VersionDataValidation.PROTOCOL_VERSION:
                            this.StatusChanged(ExitCode.ProtocolVersionError, callerRequest, callerRequest.SessionPath);
                            break;

                        case e_VersionDataValidation.VERSION:
                            this.StatusChanged(ExitCode.DataStructsVersionError, callerRequest, callerRequest.SessionPath);
                            break;

                        case e_VersionDataValidation.MANUFACTURER:
                            this.StatusChanged(ExitCode.DataStructsManufacturerMismatch, callerRequest, callerRequest.SessionPath);
                            break;

                        case e_VersionDataValidation.DEALER:
                            this.StatusChanged(ExitCode.DataStructsDealerMismatch, callerRequest, callerRequest.SessionPath);
                            break;

                        default:
                            this.StatusChanged(ExitCode.GenericError, callerRequest, callerRequest.SessionPath);
                            break;
                    }

                    return;
                }

                this.StatusChanged(ExitCode.DataStructsVersionError, callerRequest, callerRequest.SessionPath);
            }
            else
            {
                protocolActionFailed("Null Analyzer data provider", callerRequest);
            }
        }


        /// <summary>
        /// Ask for AASW08-K0 Configuration data
        /// </summary>
        protected override void configurationRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            // A cancelled bootstrap stops the chain before the configuration request is queued.
            if (this._CancelTokenBootstrap.IsCancellationRequested)
                return;

            // CONFIG_ALL_REQ returns every configuration block in one multi-frame reply, which
            // configurationResponse rebuilds.
            var request = AASW08_Lib.Core.Communication.Request.New(CommandConstants.CONFIG_ALL_REQ, "", sessionPath)
                    .SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, CommunicationEnums.e_DeviceFamily.Analyzer, e_VComLayer.MiddleLayerV2);
            request.Action = new Request.Callback(configurationResponse);
            request.ActionFail = new Request.CallbackFail(protocolActionFailed);

            // Resets the reassembly state. configurationResponse continues a partly filled
            // 256-byte block from the previous frame at offset lastCopiedBytes, so both must start
            // clean.
            this.lastCopiedBytes = 0;
            this.buffer = new byte[256];
            this.AddRequest(request);
        }
        /// <summary>
        /// Rebuilds configuration blocks from four frames counted down by remaining frames 3, 2, 1,
        /// 0. Each block is 256 bytes, and a block cut at a frame boundary is carried in buffer,
        /// with lastCopiedBytes as its filled length. Example: frame 3 with 600 data bytes decodes
        /// blocks 0 and 1 from the first 512 and carries 88; frame 2 copies 168 more bytes to
        /// complete Configuration2, and then reads on from header plus 168.
        /// </summary>
        private void configurationResponse(byte[] rawData, Request callerRequest)
        {
            if (this._CancelTokenBootstrap.IsCancellationRequested)
                return;

            if (rawData == null)
            {
                protocolActionFailed("Null raw data", callerRequest);
                return;
            }

            SSM("Configuration response", rawData, "End Configuration response");
            // Starts at -1 so the catch can tell how far it got. -1 (the header read threw) or 0
            // (the last frame failed) restarts the whole configuration request; a failure on an
            // earlier frame ends the exchange instead.
            int remainingFrames = -1;
            try
            {
                remainingFrames = rawData.GetRemainingFrames(_Comm.Family, _Comm.Layer);
                var startIndex = CommandConstants.HEADER_LENGTH;
                var dataLength = 0;

                switch (remainingFrames)
                {
                    // Last frame: completes Configuration6 from the carried block, reads
                    // Configuration7 whole, then chooses the next step. Progress rises 30, 40, 50,
                    // 60 as the frames count down.
                    case 0:
                        ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 60, LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA, false], LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA, false]);
                        
                        dataLength = rawData.GetDataLength(_Comm.Family, _Comm.Layer);

                        // Fills only the rest of the carried block; the count 256 -
                        // lastCopiedBytes is exactly how many bytes of this frame it consumes.
                        Array.Copy(rawData, startIndex, this.buffer, this.lastCopiedBytes, this.buffer.Length - this.lastCopiedBytes);
                        dataLength -= this.buffer.Length - this.lastCopiedBytes;
                        AnalyzerDataProvider.AnalyzerData.Configuration6 = new K0Configuration6(this.buffer);
                        // Moves the read position past the bytes just used to finish the carried
                        // block, so the next block starts right after them.
                        startIndex += (256 - this.lastCopiedBytes);
                        this.buffer = new byte[256];
                        Array.Copy(rawData, startIndex, this.buffer, 0, this.buffer.Length); 
                        dataLength -= this.buffer.Length;
                        AnalyzerDataProvider.AnalyzerData.Configuration7 = new Configuration7(this.buffer);
                        // Empties the buffer once every block has been decoded; no more
                        // configuration data is expected.
                        Array.Resize<byte>(ref  this.buffer, 0);

                        // When _Snap is set, the current fuel request always follows. Otherwise
                        // only the Xml path downloads the fuel list, and every other path asks for
                        // the current fuel.
                        if (this._Snap)
                        {
                            this.CurrentFuelRequest(callerRequest.SessionPath);
                        }
                        else
                        {
                            switch (callerRequest.SessionPath)
                            {
                                case CommunicationEnums.e_AnalyzerSessionPath.Xml:
                                    this.DownloadFuels(callerRequest.SessionPath);
                                    break;

                                default:
                                    this.CurrentFuelRequest(callerRequest.SessionPath);
                                    break;
                            }
                        }

                        break;

                    // Third frame: completes Configuration4, reads Configuration5 whole, and
                    // carries whatever is left into a new buffer for the last frame.
                    case 1:
                        ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 50, LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA, false], LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA, false]);
                        
                        dataLength = rawData.GetDataLength(_Comm.Family, _Comm.Layer);

                        Array.Copy(rawData, startIndex, this.buffer, this.lastCopiedBytes, this.buffer.Length - this.lastCopiedBytes);
                        dataLength -= this.buffer.Length - this.lastCopiedBytes;
                        AnalyzerDataProvider.AnalyzerData.Configuration4 = new K0Configuration4(this.buffer);
                        startIndex += (256 - this.lastCopiedBytes);
                        this.buffer = new byte[256];
                        Array.Copy(rawData, startIndex, this.buffer, 0, this.buffer.Length);
                        dataLength -= this.buffer.Length;
                        AnalyzerDataProvider.AnalyzerData.Configuration5 = new K0Configuration5(this.buffer);
                        startIndex += 256;
                        this.buffer = new byte[256];
                        // dataLength now holds the unread bytes of this frame. They must fit in
                        // the 256-byte buffer and lie inside rawData, otherwise the exchange fails
                        // rather than letting Array.Copy throw.
                        if (!canCopy(rawData, startIndex, this.buffer, 0, dataLength))
                        {
                            protocolActionFailed("Invalid data length for configuration response", callerRequest);
                            return;
                        }
                        // Records how much of the next block is already filled so the next frame
                        // resumes at that offset.
                        this.lastCopiedBytes = dataLength;
                        Array.Copy(rawData, startIndex, this.buffer, 0, dataLength);

                        break;

                    // Second frame: completes Configuration2 from the carried block, moves past
                    // the next 256-byte block, and carries the leftover bytes the same way as the
                    // other frames.
                    case 2:
                        ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 40, LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA, false], LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA, false]);
                        
                        dataLength = rawData.GetDataLength(_Comm.Family, _Comm.Layer);

                        Array.Copy(rawData, startIndex, this.buffer, this.lastCopiedBytes, this.buffer.Length - this.lastCopiedBytes);
                        dataLength -= this.buffer.Length - this.lastCopiedBytes;
                        AnalyzerDataProvider.AnalyzerData.Configuration2 = new K0Configuration2(this.buffer);
                        startIndex += (256 - this.lastCopiedBytes);
                        this.buffer = new byte[256];
                        Array.Copy(rawData, startIndex, this.buffer, 0, this.buffer.Length);
                        dataLength -= this.buffer.Length;
                        startIndex += 256;
                        this.buffer = new byte[256];
                        if (!canCopy(rawData, startIndex, this.buffer, 0, dataLength))
                        {
                            protocolActionFailed("Invalid data length for configuration response", callerRequest);
                            return;
                        }
                        this.lastCopiedBytes = dataLength;
                        Array.Copy(rawData, startIndex, this.buffer, 0, dataLength);

                        break;

                    // First frame: nothing is carried yet, so blocks are read from offset 0
                    // whatever lastCopiedBytes holds. It decodes Configuration0 and Configuration1
                    // and carries the leftover.
                    case 3:
                        ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 30, LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA, false], LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA, false]);
                        
                        dataLength = rawData.GetDataLength(_Comm.Family, _Comm.Layer);

                        Array.Copy(rawData, startIndex, this.buffer, 0, this.buffer.Length);
                        dataLength -= this.buffer.Length;
                        AnalyzerDataProvider.AnalyzerData.Configuration0 = new K0Configuration0(this.buffer);
                        startIndex += 256;
                        this.buffer = new byte[256];
                        Array.Copy(rawData, startIndex, this.buffer, 0, this.buffer.Length);
                        dataLength -= this.buffer.Length;
                        AnalyzerDataProvider.AnalyzerData.Configuration1 = new Configuration1(this.buffer);
                        startIndex += 256;
                        this.buffer = new byte[256];
                        if (!canCopy(rawData, startIndex, this.buffer, 0, dataLength))
                        {
                            protocolActionFailed("Invalid data length for configuration response", callerRequest);
                            return;
                        }
                        this.lastCopiedBytes = dataLength;
                        Array.Copy(rawData, startIndex, this.buffer, 0, dataLength);

                        break;

                    // A count above 3 or below 0 does not fit the four-frame layout and ends the
                    // exchange.
                    default:
                        protocolActionFailed("Undefined remaining frames for configuration response", callerRequest);
                        break;
                }

            }
            catch (Exception ex)
            {
                // A failure at the final frame, or before the frame count could be read, repeats
                // the request, which resets buffer and lastCopiedBytes. A failure at a middle
                // frame is reported instead.
                if (remainingFrames <= 0)
                {
                    this.configurationRequest(callerRequest.SessionPath);
                }
                else
                {
                    protocolActionFailed("Exception on extracting configurations, exception msg " + ex.Message, callerRequest);
                }
            }
        }

        /// <summary>
        /// Handles each frame of a record download. The first frame, seen while
        /// _DownloadRecordsFramesTotal is 0, fixes the total used for progress; each later frame is
        /// passed to processDownloadMessages. The download ends on a header-only frame, or after
        /// processing the frame whose remaining count is 0. Completion depends on the path: single
        /// record, all records for mobile, or otherwise the averaged-calculation loop starting at
        /// slot 0.
        /// </summary>
        protected override void downloadRecordsResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                if (rawData != null)
                {
                    var remainingFrames = rawData.GetRemainingFrames(_Comm.Family, _Comm.Layer);
                    var previousRemainingFrames = _DownloadRecordsFramesTotal;

                    /// Total frames number
                    /// This is only the first time we receive the total amount of frames
                    if (previousRemainingFrames == 0)
                    {
                        this.V("Download records, session path {0}, total frames {1}", callerRequest.SessionPath, remainingFrames);

                        if (callerRequest.SessionPath != CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
                        {
                            // Full downloads rebuild MemorySlots from scratch, because
                            // processDownloadMessages appends each decoded record to it; a
                            // single-record download keeps the list and builds its record in the
                            // request's UserState.
                            AnalyzerDataProvider.AnalyzerData.MemorySlots.Clear();
                        }

                        _DownloadRecordsFramesTotal = remainingFrames;
                    }

                    // Progress is the share of frames already received. Example: total 20 and
                    // remaining 5 gives 100 * 15 / 20 = 75.
                    if (this._DownloadRecordsFramesTotal > 0)
                    {
                        ///Progress Updater to update progress bar
                        ProgressUpdater?.Invoke(e_ProgressType.MemoriesDownloadAll, (100 * (this._DownloadRecordsFramesTotal - remainingFrames)) / this._DownloadRecordsFramesTotal, LanguageManager.Instance[LanguageMessages.SELECTION_DOWNLOADING, false], LanguageManager.Instance[LanguageMessages.SELECTION_DOWNLOADING, false]);
                    }

                    // A frame with no bytes after the header carries no node, so the download ends
                    // without calling processDownloadMessages.
                    if (rawData.Length == CommandConstants.HEADER_LENGTH) // End of download records.
                    {
                        if (callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
                        {
                            this.downloadSingleRecordCompleted(callerRequest);
                        }
                        else if (callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.DownloadAllRecords)
                        {
                            this.downloadAllRecordsForMobileCompleted(callerRequest);
                        }
                        else
                        {
                            this._DownloadCalcIndex = 0;
                            this.downloadCalculationsResponse(callerRequest);
                        }
                    }
                    else if (remainingFrames == 0) // Last record frame received.
                    {
                        this.processDownloadMessages(remainingFrames, rawData, callerRequest);

                        if (callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
                        {
                            this.downloadSingleRecordCompleted(callerRequest);
                        }
                        else if (callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.DownloadAllRecords)
                        {
                            this.downloadAllRecordsForMobileCompleted(callerRequest);
                        }
                        else
                        {
                            this._DownloadCalcIndex = 0;
                            this.downloadCalculationsResponse(callerRequest);
                        }
                    }
                    else
                        this.processDownloadMessages(remainingFrames, rawData, callerRequest);
                }
                else
                {
                    // A null frame ends the download as ProtocolFailure through StatusChanged, not
                    // through protocolActionFailed.
                    this.StatusChanged(ExitCode.ProtocolFailure, callerRequest, callerRequest.SessionPath, new Exception("Comunication error, rawdata == null"));
                }
            }
            catch (Exception ex)
            {
                // Any exception in this handler, including one thrown while copying a frame in
                // processDownloadMessages, is logged and reported as GenericError.
                SSM_ERR("Download Records Response", rawData, ex, "Download Records Handler");
                this.StatusChanged(ExitCode.GenericError, callerRequest, callerRequest.SessionPath, ex);
            }
        }

        /// <summary>
        /// Each node of NODE_SIZE bytes arrives in two frames of half a node each. The first half
        /// is kept in tmpNode; the second half is appended and the node is decoded by its first
        /// byte. A record is added as a new slot, and a sample or calculation is attached to the
        /// latest record or sample.
        /// </summary>
        private void processDownloadMessages(int remainingFrames, byte[] rawData, Request callerRequest)
        {
            if (rawData == null)
                return;

            var nodePart = new byte[LibSessionManager.NODE_SIZE / 2];
            // Copies this frame's payload into the half-node; a payload longer than half a node
            // makes Array.Copy throw out to the caller's catch.
            Array.Copy(rawData, CommandConstants.HEADER_LENGTH, nodePart, 0, rawData.Length - CommandConstants.DOWNLOAD_RECORDS_DATA_INDEX);

            // With no first half pending, this frame is a first half. A first byte other than 0, 1
            // or 2 is dropped, and the next frame is again treated as a first half.
            if (this.tmpNode == null)
            {
                /// First half of a record, sample or calculation node
                if (nodePart[0] == 0 || nodePart[0] == 1 || nodePart[0] == 2)
                {
                    this.tmpNode = new byte[LibSessionManager.NODE_SIZE];
                    Array.Copy(nodePart, this.tmpNode, nodePart.Length);
                }
                return;
            }

            try
            {
                if (this.tmpNode[0] == 0)
                {
                    // The record goes into UserState so the samples and calculations that follow
                    // can attach to it in the single-record path; full downloads also append it to
                    // MemorySlots.
                    Array.Copy(nodePart, 0, this.tmpNode, nodePart.Length, nodePart.Length);
                    Record record = new K0Record(this.tmpNode);
                    callerRequest.UserState = record;
                    if (callerRequest.SessionPath != CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
                        AnalyzerDataProvider.AnalyzerData.MemorySlots.Add(record);
                }
                else if (this.tmpNode[0] == 1)
                {
                    Array.Copy(nodePart, 0, this.tmpNode, nodePart.Length, nodePart.Length);
                    Sample sample = new K0Sample(this.tmpNode);
                    // A sample belongs to the record most recently decoded: the UserState record
                    // for a single download, or else the last memory slot. It is dropped when no
                    // slot exists yet.
                    if (callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
                    {
                        (callerRequest.UserState as Record).Samples.Add(sample);
                    }
                    else if (AnalyzerDataProvider.AnalyzerData.MemorySlots.Count > 0)
                    {
                        AnalyzerDataProvider.AnalyzerData.MemorySlots[AnalyzerDataProvider.AnalyzerData.MemorySlots.Count - 1].Samples.Add(sample);
                    }
                }
                else if (this.tmpNode[0] == 2)
                {
                    Array.Copy(nodePart, 0, this.tmpNode, nodePart.Length, nodePart.Length);
                    var calculation = new K0Calculation(this.tmpNode);
                    // A calculation attaches to the last sample of the current record and is
                    // dropped if that record has no samples.
                    if (callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
                    {
                        var lastSample = (callerRequest.UserState as Record).Samples.LastOrDefault() as Sample;
                        if (lastSample != null)
                            lastSample.Calculation = calculation;
                    }
                    else
                    {
                        var lastSample = AnalyzerDataProvider.AnalyzerData?.MemorySlots.LastOrDefault()?.Samples.LastOrDefault() as Sample;
                        if (lastSample != null)
                            lastSample.Calculation = calculation;
                    }
                }
            }
            catch (Exception ex)
            {
                // Decoding errors are only logged; tmpNode is still cleared below, so the next
                // frame starts a new node.
                SSM_ERR("Process download messages", rawData, ex, "Process download messages handler");
            }

            this.tmpNode = null;
        }
        
        /// <summary>
        /// Index into MemorySlots of the record whose averaged calculation is being built and sent;
        /// every path of the loop below advances it by one.
        /// </summary>
        private int _DownloadCalcIndex = 0;
        /// <summary>
        /// Synthetic sample holding the average analysis, and later the calculation, of the record
        /// at _DownloadCalcIndex.
        /// </summary>
        private Sample _CalcSampleContainer = null;
        /// <summary>
        /// Walks MemorySlots from _DownloadCalcIndex and stops at the first record with more than
        /// one sample, which gets an averaged sample sent in two parts. After the last slot it
        /// exports to XML. Example: slots with 1, 4 and 0 samples skip slot 0, process slot 1, skip
        /// slot 2, then call writeToXml(3).
        /// </summary>
        private void downloadCalculationsResponse(Request callerRequest)
        {
            if (AnalyzerDataProvider.AnalyzerData.MemorySlots.Count <= 0 ||
                this._DownloadCalcIndex >= AnalyzerDataProvider.AnalyzerData.MemorySlots.Count)
            {
                this.writeToXml(AnalyzerDataProvider.AnalyzerData.MemorySlots.Count, callerRequest);
                return;
            }

            var samples = AnalyzerDataProvider.AnalyzerData.MemorySlots[this._DownloadCalcIndex].Samples;
            // Records with zero or one sample get no averaged sample; the method recurses straight
            // to the next index.
            if (samples == null || samples.Count <= 1)
            {
                this._DownloadCalcIndex++;
                this.downloadCalculationsResponse(callerRequest);
                return;
            }

            /// Average sample holding the calculation of the whole record
            this._CalcSampleContainer = new K0Sample(new byte[1024]);
            this._CalcSampleContainer.Number = 65535u;
            // The average is computed across all samples of this record by
            // K0ReportManager.GetAVGAnalysis.
            this._CalcSampleContainer.Analysis = K0ReportManager.GetAVGAnalysis(samples);
            this.calculationFirstPartRequest(callerRequest);
        }

        /// <summary>
        /// Serializes the averaged analysis and sends its first 512 bytes as part 0 for the
        /// record's Number; the reply goes to calculationFirstPartResponse.
        /// </summary>
        private void calculationFirstPartRequest(Request callerRequest)
        {
            if (this._CalcSampleContainer == null)
            {
                this._DownloadCalcIndex++;
                this.downloadCalculationsResponse(callerRequest);
                return;
            }

            var analysisData = this._CalcSampleContainer.Analysis.ToRawByte();
            if (analysisData == null)
            {
                protocolActionFailed("Null analysis data", callerRequest);
                return;
            }
            // Part 0 is always exactly 512 bytes, so a shorter serialization cannot be split and
            // ends the exchange.
            if (analysisData.Length < 512)
            {
                protocolActionFailed("Invalid analysis data length", callerRequest);
                return;
            }

            var firstPart = new byte[512];
            Array.Copy(analysisData, 0, firstPart, 0, 512);

            // Unlike the other requests in this class, this one takes family and layer from _Comm
            // and always uses the Xml session path.
            var request = AASW08_Lib.Core.Communication.Request.New(new GetCalculationOperation(AnalyzerDataProvider.AnalyzerData.MemorySlots[this._DownloadCalcIndex].Number, 0, firstPart).GetWriteCommand(), "", CommunicationEnums.e_AnalyzerSessionPath.Xml)
                    .SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, _Comm.Family, _Comm.Layer);
            request.Action = new Request.Callback(calculationFirstPartResponse);
            request.ActionFail = new Request.CallbackFail(protocolActionFailed);
            this.AddRequest(request);
        }

        /// <summary>
        /// The reply's content is not read; it only gates sending the second part.
        /// </summary>
        private void calculationFirstPartResponse(byte[] rawData, Request callerRequest)
        {
            if (this._CalcSampleContainer == null)
            {
                this._DownloadCalcIndex++;
                this.downloadCalculationsResponse(callerRequest);
                return;
            }

            this.calculationSecondPartRequest(callerRequest);
        }

        /// <summary>
        /// Sends the analysis bytes after the first 512 as part 1. Example: a 700-byte
        /// serialization gives parts of 512 and 188 bytes.
        /// </summary>
        private void calculationSecondPartRequest(Request callerRequest)
        {
            var analysisData = this._CalcSampleContainer.Analysis.ToRawByte();
            // Here a null serialization skips to the next record instead of failing the exchange.
            if (analysisData == null)
            {
                this._DownloadCalcIndex++;
                this.downloadCalculationsResponse(callerRequest);
                return;
            }
            if (analysisData.Length < 512)
            {
                protocolActionFailed("Invalid analysis data length", callerRequest);
                return;
            }

            var secondPart = new byte[analysisData.Length - 512];
            Array.Copy(analysisData, 512, secondPart, 0, analysisData.Length - 512);

            var request = AASW08_Lib.Core.Communication.Request.New(new GetCalculationOperation(AnalyzerDataProvider.AnalyzerData.MemorySlots[this._DownloadCalcIndex].Number, 1, secondPart).GetWriteCommand(), "", CommunicationEnums.e_AnalyzerSessionPath.Xml)
                    .SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, _Comm.Family, _Comm.Layer);
            request.Action = new Request.Callback(this.calculationSecondPartResponse);
            request.ActionFail = new Request.CallbackFail(protocolActionFailed);
            this.AddRequest(request);
        }

        /// <summary>
        /// Collects the calculation reply, which may span several frames, into a 1024-byte tmpNode.
        /// Frames with a non-zero remaining count are appended at lastCopiedBytes. On the last
        /// frame the bytes are decoded into a K0Calculation on the averaged sample, which is then
        /// appended to the record's samples before the loop moves to the next record.
        /// </summary>
        private void calculationSecondPartResponse(byte[] rawData, Request callerRequest)
        {
            // Anything missing for the current record skips it and continues the loop rather than
            // stopping the export.
            if (rawData == null ||
                AnalyzerDataProvider.AnalyzerData.MemorySlots == null ||
                this._CalcSampleContainer == null ||
                AnalyzerDataProvider.AnalyzerData.MemorySlots[this._DownloadCalcIndex].Samples == null)
            {
                this._DownloadCalcIndex++;
                this.downloadCalculationsResponse(callerRequest);
                return;
            }

            var remainingFrames = rawData.GetRemainingFrames(_Comm.Family, _Comm.Layer);
            int dataLength = rawData.GetDataLength(_Comm.Family, _Comm.Layer);
            if (dataLength < CommandConstants.HEADER_LENGTH)
            {
                protocolActionFailed("Invalid calculation data length", callerRequest);
                return;
            }

            if (remainingFrames != 0)
            {
                // The first continuation frame allocates the accumulation buffer and resets the
                // write offset.
                if (this.tmpNode == null)
                {
                    this.tmpNode = new byte[1024];
                    this.lastCopiedBytes = 0;
                }
                // Accumulated data must stay within 1024 bytes; an overflow discards the partial
                // node and ends the exchange.
                if (!canCopy(rawData, CommandConstants.HEADER_LENGTH, this.tmpNode, this.lastCopiedBytes, dataLength))
                {
                    this.tmpNode = null;
                    protocolActionFailed("Invalid calculation data length", callerRequest);
                    return;
                }
                Array.Copy(rawData, CommandConstants.HEADER_LENGTH, this.tmpNode, this.lastCopiedBytes, dataLength);
                this.lastCopiedBytes += dataLength;
                return;
            }

            // When the reply is a single frame, tmpNode is still null, so the averaged sample is
            // added without a calculation.
            if (this.tmpNode != null)
            {
                if (!canCopy(rawData, CommandConstants.HEADER_LENGTH, this.tmpNode, this.lastCopiedBytes, dataLength))
                {
                    this.tmpNode = null;
                    protocolActionFailed("Invalid calculation data length", callerRequest);
                    return;
                }
                Array.Copy(rawData, CommandConstants.HEADER_LENGTH, this.tmpNode, this.lastCopiedBytes, dataLength);
                Calculation calculation = new K0Calculation(this.tmpNode);
                this._CalcSampleContainer.Calculation = calculation;
            }
            // The averaged sample is appended as an extra sample of the record, so the XML export
            // includes it with the real samples.
            AnalyzerDataProvider.AnalyzerData.MemorySlots[this._DownloadCalcIndex].Samples.Add(this._CalcSampleContainer);

            this._DownloadCalcIndex++;
            this.downloadCalculationsResponse(callerRequest);
            this.tmpNode = null;
        }

        /// <summary>
        /// Export the downloaded records to XML
        /// </summary>
        /// <param name="memoriesToExport">Number of downloaded records</param>
        private void writeToXml(int memoriesToExport, Request callerRequest)
        {
            try
            {
                // With no memory slots there is nothing to export, so the chain ends with
                // NoAnalysisFound.
                if (memoriesToExport <= 0)
                {
                    StatusChanged(ExitCode.NoAnalysisFound, callerRequest, callerRequest.SessionPath);
                    return;
                }
                

                // Exports the analyzer data with every memory slot, including the averaged samples
                // appended by the calculation loop; any exception becomes ErrorOnExportingFile.
                var saveReportFunc = AASW08_Lib.Core.K0.Report.K0SdkConsoleXmlSaver.Export(AnalyzerDataProvider.AnalyzerData, AnalyzerDataProvider.AnalyzerData.MemorySlots);
                this.checkFile(saveReportFunc, callerRequest);
            }
            catch (Exception ex)
            {
                this.StatusChanged(ExitCode.ErrorOnExportingFile, callerRequest, callerRequest.SessionPath, ex);
            }
        }


        /// <summary>
        /// Request to download current snap
        /// </summary>
        protected override void DownloadSnap(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            // The snap reply is collected into the fixed 2635-byte buffer prepared below, starting
            // at offset 0.
            var request = AASW08_Lib.Core.Communication.Request.New(CommandConstants.SNAP, "", sessionPath)
                    .SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, CommunicationEnums.e_DeviceFamily.Analyzer, e_VComLayer.MiddleLayerV2);
            request.Action = new Request.Callback(downloadSnapResponse);
            request.ActionFail = new Request.CallbackFail(protocolActionFailed);

            this.buffer = new byte[2635];
            this.lastCopiedBytes = 0;
            this.AddRequest(request, true);
        }
        /// <summary>
        /// Fills the 2635-byte buffer from the snap frames. Frames with a non-zero remaining count
        /// append their declared length; the last frame supplies exactly the bytes still missing.
        /// Example: after 2500 bytes, the last frame must hold at least 135 bytes after the header.
        /// The Xml path exports the result; the Snap path turns it into report data returned in
        /// UserState; other paths report nothing.
        /// </summary>
        private void downloadSnapResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                if (rawData != null)
                {
                    var remainingFrames = rawData.GetRemainingFrames(_Comm.Family, _Comm.Layer);
                    var startIndex = CommandConstants.HEADER_LENGTH;

                    if (remainingFrames != 0)
                    {
                        int dataLength = rawData.GetDataLength(_Comm.Family, _Comm.Layer);
                        if (!canCopy(rawData, startIndex, this.buffer, this.lastCopiedBytes, dataLength))
                        {
                            // A frame that would overflow the buffer resets the offset and ends
                            // the exchange.
                            this.lastCopiedBytes = 0;
                            this.protocolActionFailed("Comunication error, invalid data length", callerRequest);
                            return;
                        }
                        Array.Copy(rawData, startIndex, this.buffer, this.lastCopiedBytes, dataLength);
                        this.lastCopiedBytes += dataLength;
                    }
                    else
                    {
                        // The last frame's declared length is not used; only the room left in the
                        // buffer decides how much is copied.
                        if (!canCopy(rawData, startIndex, this.buffer, this.lastCopiedBytes, this.buffer.Length - this.lastCopiedBytes))
                        {
                            this.protocolActionFailed("Comunication error, rawdata != 0", callerRequest);
                        }
                        else
                        {
                            Array.Copy(rawData, startIndex, this.buffer, this.lastCopiedBytes, this.buffer.Length - this.lastCopiedBytes);
                            var dataOutput = new K0DataOutput(this.buffer);

                            switch (callerRequest.SessionPath)
                            {
                                case CommunicationEnums.e_AnalyzerSessionPath.Xml:
                                    // Relies on the version block stored by versionResponse for
                                    // the dealer; without it the dereference throws and the catch
                                    // reports ErrorOnExportingFile.
                                    var exportReportFunc = AASW08_Lib.Core.K0.Report.K0SdkConsoleXmlSaver.Export(AnalyzerDataProvider.AnalyzerData.VComVersionDataT.Dealer, dataOutput);
                                    this.checkFile(exportReportFunc, callerRequest);

                                    break;

                                case CommunicationEnums.e_AnalyzerSessionPath.Snap:
                                    // The snap gets the current local time as its timestamp
                                    // because it is converted to a memory on arrival.
                                    var memory = this._ReportManager.ConvertSnapToMemory(dataOutput, 
                                                                                         DateTime.Now, 
                                                                                         null,
                                                                                         AnalyzerDataProvider.AnalyzerData);

                                    // Builds the report from Configuration6, Configuration5 and
                                    // Configuration2 and other analyzer data, so the configuration
                                    // download must have filled these first.
                                    ReportData reportData = this._ReportManager.GetReportData(memory, 
                                                                                                  AnalyzerDataProvider.AnalyzerData.Configuration6.AnalysisList, 
                                                                                                  AnalyzerDataProvider.AnalyzerData.Model, 
                                                                                                  AnalyzerDataProvider.AnalyzerData.SerialNumber.ToString(), 
                                                                                                  AnalyzerDataProvider.AnalyzerData.Sensors, 
                                                                                                  AnalyzerDataProvider.AnalyzerData.Configuration5,
                                                                                                  AnalyzerDataProvider.AnalyzerData.FuelCurrent,
                                                                                                  AnalyzerDataProvider.AnalyzerData.AltitudeUnit,
                                                                                                  AnalyzerDataProvider.AnalyzerData.Configuration2.Analysis,
                                                                                                  false);
                                    dataOutput.PrintReportData = reportData;
                                    
                                    // The decoded snap with its report data goes back to the
                                    // caller in UserState, alongside Success.
                                    callerRequest.UserState = dataOutput;

                                    this.StatusChanged(ExitCode.Success, callerRequest, callerRequest.SessionPath);
                                    break;
                            }
                        }
                        // The offset resets after the last frame whether or not the copy
                        // succeeded, so the next snap starts at 0.
                        this.lastCopiedBytes = 0;
                    }
                }
                else
                {
                    this.protocolActionFailed("Comunication error, rawdata == null", callerRequest);
                }
            }
            catch (Exception ex)
            {
                // Any exception here, including one from export or report building, is reported as
                // ErrorOnExportingFile.
                this.StatusChanged(ExitCode.ErrorOnExportingFile, callerRequest, callerRequest.SessionPath, ex);
            }
        }

        /// <summary>
        /// Handle AASW08-K0 SN data
        /// </summary>
        protected override void serialNumberResponse(byte[] rawData, Request callerRequest)
        {
            // A cancelled bootstrap drops the reply without reporting a status.
            if (this._CancelTokenBootstrap.IsCancellationRequested)
                return;


            if (rawData != null)
            {
                this.SSM("Serial Number Response", rawData, "End Serial Number Response");

                var data = new byte[256];
                // Copies a fixed 256-byte block after the header; a frame shorter than header plus
                // 256 bytes makes Array.Copy throw.
                Array.Copy(rawData, CommandConstants.HEADER_LENGTH, data, 0, data.Length);

                // Only Configuration2 is refreshed on this path. The version response has already
                // been validated before this request was sent.
                AnalyzerDataProvider.AnalyzerData.Configuration2 = new K0Configuration2(data);

                // Success ends the SerialNumber chain here; no further request is queued.
                this.StatusChanged(ExitCode.Success, callerRequest, callerRequest.SessionPath);
            }
            else
            {
                protocolActionFailed("Null data", callerRequest);
            }
        }
        #endregion
        #region Request/Response

        /// <summary>
        /// Plow Ext diagnostic request
        /// </summary>
        protected override void PlowExtRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            // Starts the diagnostic chain: external plow value, then internal plow value, then the
            // sensor loop.
            var request = AASW08_Lib.Core.Communication.Request.New(CommandConstants.PLOW_EXT_REQ, "", sessionPath)
                .SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, CommunicationEnums.e_DeviceFamily.Analyzer, e_VComLayer.MiddleLayerV2);
            request.Action = new Request.Callback(PlowExtResponse);
            request.ActionFail = new Request.CallbackFail(protocolActionFailed);
            this.AddRequest(request);
        }
        /// <summary>
        /// Stores the 8-byte external value and moves on to the internal one. A null frame or
        /// missing analyzer data ends the chain with no status reported.
        /// </summary>
        private void PlowExtResponse(byte[] rawData, Request callerRequest)
        {
            if (rawData != null)
            {
                if (AnalyzerDataProvider.AnalyzerData != null)
                {
                    this.buffer = new byte[8];
                    // A frame too short for 8 data bytes leaves the new buffer at its default zero
                    // bytes, and the value is still stored.
                    if (rawData.Length >= CommandConstants.HEADER_LENGTH + buffer.Length)
                    {
                        Array.Copy(rawData, CommandConstants.HEADER_LENGTH, this.buffer, 0, this.buffer.Length);
                    }
                    AnalyzerDataProvider.AnalyzerData.Diagnostic.PlowExt = new m64(this.buffer);
                    this.PlowIntRequest(callerRequest.SessionPath);
                }
            }
        }

        private void PlowIntRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            var request = AASW08_Lib.Core.Communication.Request.New(CommandConstants.PLOW_INT_REQ, "", sessionPath)
                .SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, CommunicationEnums.e_DeviceFamily.Analyzer, e_VComLayer.MiddleLayerV2);
            request.Action = new Request.Callback(this.PlowIntResponse);
            request.ActionFail = new Request.CallbackFail(protocolActionFailed);
            this.AddRequest(request);
        }

        /// <summary>
        /// Stores the 8-byte internal value the same way, then starts the sensor requests.
        /// </summary>
        private void PlowIntResponse(byte[] rawData, Request callerRequest)
        {
            if (rawData != null)
            {
                if (AnalyzerDataProvider.AnalyzerData != null)
                {
                    this.buffer = new byte[8];
                    if (rawData.Length >= CommandConstants.HEADER_LENGTH + buffer.Length)
                    {
                        Array.Copy(rawData, CommandConstants.HEADER_LENGTH, this.buffer, 0, this.buffer.Length);
                    }
                    AnalyzerDataProvider.AnalyzerData.Diagnostic.PlowInt = new m64(this.buffer);
                    // The sensor counter is one-based, so the first sensor requested is number 1.
                    this._CurrSensorRequest1Based = 1;
                    this.sensorRequest(callerRequest.SessionPath);
                }
            }
        }

        /// <summary>
        /// True only when Array.Copy with these arguments would not throw for null arrays, negative
        /// values or out-of-range lengths. Example: a 300-byte source at index 10 allows a length
        /// up to 290; 291 returns false.
        /// </summary>
        private static bool canCopy(byte[] source, int sourceIndex, byte[] destination, int destinationIndex, int length)
        {
            return source != null && destination != null &&
                   sourceIndex >= 0 && destinationIndex >= 0 && length >= 0 &&
                   length <= source.Length - sourceIndex &&
                   length <= destination.Length - destinationIndex;
        }

        #endregion

    }
}
