/*
 * Runs the analyzer bootstrap, serial number, fuel, record download and snapshot sessions as a
 * chain of request and callback pairs. Each request method builds a Request, sets a success
 * callback and protocolActionFailed as the failure callback, and queues it with AddRequest. Each
 * callback parses the reply and then queues the next request, chosen by the session path, or ends
 * the session through StatusChanged or protocolActionFailed. The version reply leads to
 * remoteLockRequest on Xml, to configuration and then fuels on Bootstrap, and to the serial number
 * read on SerialNumber. Multi-frame replies are put back together in the shared buffer and
 * lastCopiedBytes fields, which the request methods reset before queuing.
 */
using System;
using System.Linq;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using MITEVEX.Lang.Core;
using static AASW08_Lib.Core.LibSessionManager;

namespace AASW08_Lib.Core.K1.Data.Analyzer
{
    /// <summary>
    /// Concrete library session manager.
    /// </summary>
    /// <remarks>This class is used to pass a generality, instance object used to perform K1 specific operations, 
    /// abstractly from <see cref="LibSessionManager.DoBootStrap"/></remarks>.
    public class K1LibSessionManager : KxSessionManager
    {
        /// <summary>
        /// Uses an `as` cast on the shared analyzer data, so it yields null when the provider holds
        /// another type. versionResponse treats null as missing response data, but the other
        /// callbacks dereference it directly.
        /// </summary>
        private K1AnalyzerData K1Data
        {
            get { return AnalyzerDataProvider.AnalyzerData as K1AnalyzerData; }
        }

        /// <summary>
        /// Constructor | set the communication instance | set the status to <see cref="LibSessionManager.ExitCode.Undefined"/>
        /// </summary>
        /// <param name="comm">Library communication manager</param>
        public K1LibSessionManager(LibCommunicationManager comm)
        {
            // Family and Layer of this manager are used by every callback to read payload lengths
            // and remaining frame counts.
            _Comm = comm;
            Status = ExitCode.Undefined;
        }

        /// <inheritdoc/>
        protected override void versionRequest(AASW08_Lib.Core.Communication.CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            // Declared outside the try so the catch can hand protocolActionFailed whatever was
            // built, which is null if Request.New threw.
            Request r = null;
            try
            {
                // A cancelled bootstrap stops here without reporting a status, so the chain of
                // requests simply ends. Every bootstrap step has the same check.
                if (_CancelTokenBootstrap.IsCancellationRequested)
                    return;

                // Progress is reported only on the SerialNumber path; it reads 50 here and 70 at
                // the serial number request.
                if (sessionPath == AASW08_Lib.Core.Communication.CommunicationEnums.e_AnalyzerSessionPath.SerialNumber)
                    ProgressUpdater?.Invoke(Core.Utils.e_ProgressType.Bootstrap, 50, LanguageManager.Instance[Core.Utils.LanguageMessages.CONNECTION_RETRIEVING_DATA], LanguageManager.Instance[Core.Utils.LanguageMessages.CONNECTION_RETRIEVING_DATA]);

                // Sends the VERSION command with an empty text argument, at operator privilege,
                // for the Analyzer family on the J1939_CONN layer.
                r = Request.New(CommandConstants.VERSION, "", sessionPath)
                    .SetPrivilege(Communication.CommunicationEnums.e_CommandPrivilege.OPERATOR, Communication.CommunicationEnums.e_DeviceFamily.Analyzer, MITEVEX.VCom.e_VComLayer.J1939_CONN);
                // The reply goes to versionResponse, and a failed exchange goes to
                // protocolActionFailed.
                r.Action = new Request.Callback(versionResponse);
                r.ActionFail = new Request.CallbackFail(protocolActionFailed);
                AddRequest(r);
            }
            catch (Exception e)
            {
                protocolActionFailed(Constants.RQ_ACTNFAIL + e.Message, r, null, null);
            }
        }

        private void versionResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                if (_CancelTokenBootstrap.IsCancellationRequested)
                    return;

                // A missing reply and a provider without K1 analyzer data both end as
                // NO_RESPONSE_DATA.
                if (rawData == null || K1Data == null)
                    protocolActionFailed(Constants.NO_RESPONSE_DATA, callerRequest, null, null);
                else if (rawData.GetDataLength(_Comm.Family, _Comm.Layer) >= 139)
                {
                    // The payload must hold at least 139 bytes, or the session ends with
                    // DataStructsVersionError. Only the 139 bytes right after the header are
                    // copied and any extra bytes are ignored; for a 150-byte payload, raw bytes
                    // HEADER_LENGTH to HEADER_LENGTH+138 are used.
                    byte[] versionRawData = new byte[139];
                    Array.Copy(rawData, CommandConstants.HEADER_LENGTH, versionRawData, 0, 139);
                    IVersionData versionData = new K1VComVersionDataT(versionRawData);
                    // Only NO_ERROR stores the parsed version and lets the session go on. Every
                    // other validation result maps to its own ExitCode and returns, leaving the
                    // stored version data unchanged.
                    switch (versionData.Validation)
                    {
                        case e_VersionDataValidation.NO_ERROR:
                            {
                                K1Data.VComVersionDataT = versionData;
                                break;
                            }
                        case e_VersionDataValidation.DATA:
                        case e_VersionDataValidation.ERROR:
                            {
                                StatusChanged(ExitCode.DataStructsError, callerRequest, callerRequest.SessionPath, null, null); return;
                            }
                        case e_VersionDataValidation.PROTOCOL_VERSION:
                            {
                                StatusChanged(ExitCode.ProtocolVersionError, callerRequest, callerRequest.SessionPath, null, null); return;
                            }
                        case e_VersionDataValidation.VERSION:
                            {
                                StatusChanged(ExitCode.DataStructsVersionError, callerRequest, callerRequest.SessionPath, null, null); return;
                            }
                        case e_VersionDataValidation.MANUFACTURER:
                            {
                                StatusChanged(ExitCode.DataStructsManufacturerMismatch, callerRequest, callerRequest.SessionPath, null, null); return;
                            }
                        case e_VersionDataValidation.DEALER:
                            {
                                StatusChanged(ExitCode.DataStructsDealerMismatch, callerRequest, callerRequest.SessionPath, null, null); return;
                            }
                        default:
                            {
                                StatusChanged(ExitCode.GenericError, callerRequest, callerRequest.SessionPath, null, null); return;
                            }
                    }

                    // Built from the stored version's dealer, which at this point is the version
                    // just accepted. downloadSnapCompleted uses this report manager on the Snap
                    // path.
                    _ReportManager = new K1.Report.K1ReportManager(K1Data.VComVersionDataT.Dealer);

                    // Picks the next step: Xml goes to the remote lock, Bootstrap to the
                    // configuration read, and SerialNumber to the serial number read.
                    switch (callerRequest.SessionPath)
                    {
                        case CommunicationEnums.e_AnalyzerSessionPath.Xml:
                            remoteLockRequest(callerRequest.SessionPath);
                            break;
                        case CommunicationEnums.e_AnalyzerSessionPath.Bootstrap:
                            // The Bootstrap path goes on only if the dealer passes K1WhiteList
                            // with the second argument true. Otherwise the session ends with
                            // AnalyzerPrivilegeError, and the dealer value is appended to the
                            // message.
                            if (LibConstants.K1WhiteList(versionData.Dealer, true))
                                configurationRequest(callerRequest.SessionPath);
                            else
                                protocolActionFailedWithStatus(ExitCode.AnalyzerPrivilegeError,
                                        Constants.ANALYZER_PRIVILEGE_ERROR + versionData.Dealer.ToString(), callerRequest);
                            break;
                        case CommunicationEnums.e_AnalyzerSessionPath.SerialNumber:
                            // The SerialNumber path applies the same dealer check before it reads
                            // the serial number.
                            if (LibConstants.K1WhiteList(versionData.Dealer, true))
                                serialNumberRequest(callerRequest.SessionPath);
                            else
                                protocolActionFailedWithStatus(ExitCode.AnalyzerPrivilegeError, Constants.ANALYZER_PRIVILEGE_ERROR + versionData.Dealer.ToString(), callerRequest);
                            break;
                        default:
                            {
                                // Any other session path cannot continue from a version reply and
                                // is reported with the path name appended.
                                protocolActionFailed(Constants.INVALID_RESPONSE_DATA + callerRequest.SessionPath.ToString(), callerRequest, null, null);
                                break;
                            }
                    }
                }
                else
                    StatusChanged(ExitCode.DataStructsVersionError, callerRequest, callerRequest.SessionPath, null, null);
            }
            catch (Exception e)
            {
                // Catches parsing errors too, for example Array.Copy throwing when the frame is
                // shorter than the header plus 139 bytes.
                protocolActionFailed(Constants.INVALID_VERSION_RESPONSE + e.Message, callerRequest, null, null);
            }
        }

        /// <inheritdoc/>
        protected override void serialNumberRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            Request r = null;
            try
            {
                if (_CancelTokenBootstrap.IsCancellationRequested)
                    return;

                // Second progress step of the SerialNumber path, after the 50 reported by
                // versionRequest.
                if (sessionPath == CommunicationEnums.e_AnalyzerSessionPath.SerialNumber)
                    ProgressUpdater?.Invoke(Core.Utils.e_ProgressType.Bootstrap, 70, LanguageManager.Instance[Core.Utils.LanguageMessages.CONNECTION_RETRIEVING_DATA], LanguageManager.Instance[Core.Utils.LanguageMessages.CONNECTION_RETRIEVING_DATA]);


                // Same read command as configurationRequest, but with OPERATOR privilege and true
                // as the second argument, where the configuration read uses VIEWER and null.
                r = Request.New(CommandConstants.K1_CONFIG_READ_SN(Communication.CommunicationEnums.e_CommandPrivilege.OPERATOR, true), "", sessionPath);
                r.Action = new Request.Callback(serialNumberResponse);
                r.ActionFail = new Request.CallbackFail(protocolActionFailed);
                // Clears the reassembly state before queuing, even though serialNumberResponse
                // reads only a single frame and does not use the buffer.
                lastCopiedBytes = 0;
                buffer = null;
                AddRequest(r);
            }
            catch (Exception e)
            {
                protocolActionFailed(Constants.RQ_ACTNFAIL + e.Message, r, null, null);
            }
        }
        /// <inheritdoc/>
        protected override void serialNumberResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                if (_CancelTokenBootstrap.IsCancellationRequested)
                    return;

                if (rawData != null)//Valid response
                {
                    try
                    {
                        // Reads the serial number as a 4-byte unsigned integer at byte 14 of the
                        // raw frame, in the machine's byte order as BitConverter uses it. A frame
                        // shorter than 18 bytes throws, and the inner catch reports the error.
                        uint sn = BitConverter.ToUInt32(rawData, 14);
                        // The whole raw frame is passed along with the serial number text.
                        SSM(Constants.BOOTSTRAP_SERIAL + sn.ToString(), rawData, Constants.BOOTSTRAP_MODULE_INFO);
                        // Builds a blank 4604-byte configuration, sets only the instrument serial
                        // number in its dealer section, and stores it in the analyzer data. On
                        // this path the stored configuration carries nothing but the serial
                        // number.
                        EEpConfiguration eepConfig = new EEpConfiguration(new byte[4604]);
                        var k1eepconfig = eepConfig.Instance;
                        k1eepconfig.dealr.snInstrument = sn;
                        eepConfig.Instance = k1eepconfig;
                        ((K1AnalyzerData)AnalyzerDataProvider.AnalyzerData).K1UpdateConfiguration(eepConfig);
                        // The SerialNumber path ends here with Success; fuels are not read on this
                        // path.
                        StatusChanged(ExitCode.Success, callerRequest, callerRequest.SessionPath, null, null);
                    }
                    catch (Exception e)
                    {
                        // Errors while decoding the serial number are reported as invalid response
                        // data. The outer catch reports any other error as a response action
                        // failure.
                        protocolActionFailed(Constants.INVALID_RESPONSE_DATA + e.Message, callerRequest, null, null);
                    }
                }
                else
                {
                    protocolActionFailed(Constants.NO_RESPONSE_DATA, callerRequest, null, null);
                }
            }
            catch (Exception e)
            {
                protocolActionFailed(Constants.RS_ACTNFAIL + e.Message, callerRequest, null, null);
            }
        }

        /// <inheritdoc/>        
        protected override void configurationRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            Request r = null;
            try
            {
                if (_CancelTokenBootstrap.IsCancellationRequested)
                    return;

                // Reads the full configuration with VIEWER privilege and null as the second
                // argument.
                r = Request.New(CommandConstants.K1_CONFIG_READ_SN(Communication.CommunicationEnums.e_CommandPrivilege.VIEWER, null), "", sessionPath);
                r.Action = new Request.Callback(configurationResponse);
                r.ActionFail = new Request.CallbackFail(protocolActionFailed);
                // Reassembly restarts from empty so that a retry begins at the start of the
                // buffer.
                lastCopiedBytes = 0;
                buffer = null;
                AddRequest(r);
            }
            catch (Exception e)
            {
                protocolActionFailed(Constants.RQ_ACTNFAIL + e.Message, r, null, null);
            }
        }
        private void configurationResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                if (_CancelTokenBootstrap.IsCancellationRequested)
                    return;

                if (rawData != null)//Valid response
                {
                    // Runs on every frame of the reply, not only the last one.
                    SSM(Constants.CONFIGURATION, rawData, Constants.BOOTSTRAP_MODULE_INFO);
                    // Starts at -1 so the catch can tell that the exception came before the frame
                    // counter was read.
                    var remainingFrames = -1;
                    try
                    {
                        remainingFrames = rawData.GetRemainingFrames(_Comm.Family, _Comm.Layer);
                        int offset = CommandConstants.HEADER_LENGTH;
                        int dataLength = rawData.GetDataLength(_Comm.Family, _Comm.Layer);
                        // On the last frame, the final payload is appended at lastCopiedBytes and
                        // the whole buffer becomes the configuration. The buffer is then released
                        // and the session moves on to the fuel request.
                        if (remainingFrames == 0)
                        {
                            Array.Copy(rawData, offset, buffer, lastCopiedBytes, dataLength);
                            K1Data.K1UpdateConfiguration(new EEpConfiguration(buffer));
                            Array.Resize(ref buffer, 0);
                            lastCopiedBytes = 0;
                            buffer = null;
                            fuelRequest(callerRequest.SessionPath);
                        }
                        else
                        {
                            // The first non-final frame allocates the 4604-byte buffer, and each
                            // later frame appends at lastCopiedBytes. For example, payloads of
                            // 2000, 2000 and a final 604 bytes fill it exactly; a larger total
                            // makes Array.Copy throw.
                            if (buffer == null)
                            {
                                lastCopiedBytes = 0;
                                buffer = new byte[4604];
                            }
                            Array.Copy(rawData, offset, buffer, lastCopiedBytes, dataLength);
                            lastCopiedBytes += dataLength;
                        }
                    }
                    catch (Exception e)
                    {
                        // With remainingFrames 0 or -1, the whole configuration read is requested
                        // again. This covers an error on the last frame, including a null buffer
                        // when the reply had only one frame, or an error while reading the
                        // counters. An error on an intermediate frame ends the session instead.
                        if (remainingFrames <= 0) configurationRequest(callerRequest.SessionPath);
                        else protocolActionFailed(Constants.INVALID_RESPONSE_DATA + e.Message, callerRequest, null, null);
                    }
                }
                else
                {
                    protocolActionFailed(Constants.NO_RESPONSE_DATA, callerRequest, null, null);
                }
            }
            catch (Exception e)
            {
                protocolActionFailed(Constants.RS_ACTNFAIL + e.Message, callerRequest, null, null);
            }
        }

        private void fuelRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            Request r = null;
            try
            {
                if (_CancelTokenBootstrap.IsCancellationRequested)
                    return;

                // Asks for the fuel list with operator privilege and arguments false and 0. The
                // next line overwrites the payload length byte with 2.
                r = Request.New(CommandConstants.FUEL_REQ(Communication.CommunicationEnums.e_CommandPrivilege.OPERATOR, false, 0), "", sessionPath);
                r.Set(CommandConstants.PAYLOAD_LENGTH_INDEX, (byte)2, CommunicationEnums.e_DeviceFamily.Analyzer);
                r.Action = new Request.Callback(fuelResponse);
                r.ActionFail = new Request.CallbackFail(protocolActionFailed);
                lastCopiedBytes = 0;
                // Sets the fuel counter to 1 and opens a fresh list that gathers fuels across all
                // frames of the reply until the last frame arrives.
                currFuelRequest = 1;
                _TemporaryFuels = new System.Collections.Generic.List<FuelLib>();
                AddRequest(r);
            }
            catch (Exception e)
            {
                protocolActionFailed(Constants.CFR_ACTNFAIL + e.Message, r, null, null);
            }
        }


        private void fuelResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                if (_CancelTokenBootstrap.IsCancellationRequested)
                    return;

                if (rawData != null)
                {
                    // Fuels are 128-byte records that may be split across frame boundaries.
                    // lastCopiedBytes holds how much of a record an earlier frame left in buffer.
                    ushort remainingFrames = rawData.GetRemainingFrames(_Comm.Family, _Comm.Layer);
                    int index = CommandConstants.HEADER_LENGTH;
                    // Extracts the number of data bytes (payload)
                    int rawDataLen = rawData.GetDataLength(_Comm.Family, _Comm.Layer);

                    // Rebuild each fuel from the various segments
                    while (rawDataLen + lastCopiedBytes >= 128)
                    {
                        // A new buffer is allocated only when no partial record is carried over.
                        // Otherwise the carried buffer is completed first. After each record
                        // lastCopiedBytes is 0, so every fuel gets its own array.
                        if (lastCopiedBytes == 0)
                            buffer = new byte[128];

                        // Copies just the bytes needed to complete the record. For example, with
                        // 40 bytes carried and a 200-byte payload, 88 bytes are copied and
                        // rawDataLen drops to 112. That is below 128, so the loop ends and those
                        // 112 bytes are kept for the next frame.
                        Array.Copy(rawData, index, buffer, lastCopiedBytes, buffer.Length - lastCopiedBytes);
                        rawDataLen -= buffer.Length - lastCopiedBytes;
                        lastCopiedBytes = 0;
                        // Treats the payload as running to the end of rawData, so the next unread
                        // byte lies rawDataLen bytes before the end.
                        index = rawData.Length - rawDataLen;

                        K1Combustible fuel = new K1Combustible(buffer);
                        _TemporaryFuels.Add(fuel);
                        currFuelRequest++;
                    }

                    // While more frames are due, the leftover bytes are kept and the method
                    // returns without moving on.
                    if (remainingFrames != 0)
                    {
                        // Keep the incomplete fuel for the next frame, after the part that an earlier frame left
                        if (lastCopiedBytes == 0)
                            buffer = new byte[128];
                        Array.Copy(rawData, rawData.Length - rawDataLen, buffer, lastCopiedBytes, rawDataLen);
                        lastCopiedBytes += rawDataLen;
                        return;
                    }

                    // On the last frame, leftover bytes short of a full record are dropped. The
                    // gathered fuels are passed to the analyzer data and the list is cleared.
                    K1Data.FuelsAdd(_TemporaryFuels);
                    _TemporaryFuels.Clear();


                    // Xml goes on to the snapshot when _Snap is set and to the record download
                    // otherwise. Bootstrap and SerialNumber end with Success.
                    switch (callerRequest.SessionPath)
                    {
                        case CommunicationEnums.e_AnalyzerSessionPath.Xml:
                            if (_Snap)
                                DownloadSnap(callerRequest.SessionPath);
                            else
                                downloadRecordsRequestSDK(callerRequest.SessionPath);
                            break;
                        case CommunicationEnums.e_AnalyzerSessionPath.Bootstrap:
                        case CommunicationEnums.e_AnalyzerSessionPath.SerialNumber:
                            StatusChanged(ExitCode.Success, callerRequest, callerRequest.SessionPath, null, null);
                            break;
                        default:
                            protocolActionFailed(Constants.INVALID_RESPONSE_DATA + callerRequest.SessionPath.ToString(), callerRequest, null, null);
                            break;
                    }
                }
                else
                {
                    protocolActionFailed(Constants.NO_RESPONSE_DATA, callerRequest, null, null);
                }
            }
            catch (Exception e)
            {
                protocolActionFailed(Constants.RF_ACTNFAIL + e.Message, callerRequest, null, null);
            }
        }


        protected override void CurrentFuelRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            throw new NotImplementedException();
        }
        protected override void CurrentFuelResponse(byte[] rawData, Request callerRequest)
        {
            throw new NotImplementedException();
        }


        /// <inheritdoc/>
        protected override void downloadRecordsResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                if (rawData != null)
                {
                    // Each record takes six frames, and remainingFrames counts down to 0 on the
                    // last frame of the whole reply.
                    ushort remainingFrames = rawData.GetRemainingFrames(_Comm.Family, _Comm.Layer);
                    // The total is set once, on the first frame seen while it is zero. Every path
                    // except DownloadSingleRecord first clears the memory slots, so the records of
                    // an earlier download are not mixed in.
                    if (_DownloadRecordsFramesTotal == 0)
                    {
                        switch (callerRequest.SessionPath)
                        {
                            case CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord:
                                _DownloadRecordsFramesTotal = remainingFrames / 6; break;
                            default:
                                {
                                    AASW08_Lib.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData.MemorySlots.Clear();
                                    _DownloadRecordsFramesTotal = remainingFrames / 6;
                                    break;
                                }
                        }
                    }
                    // The check keeps the progress division from dividing by zero.
                    if (_DownloadRecordsFramesTotal > 0)
                        ProgressUpdater?.Invoke(Core.Utils.e_ProgressType.MemoriesDownloadAll, 100 * (_DownloadRecordsFramesTotal - remainingFrames) / _DownloadRecordsFramesTotal, LanguageManager.Instance[Core.Utils.LanguageMessages.SELECTION_DOWNLOADING], LanguageManager.Instance[Core.Utils.LanguageMessages.SELECTION_DOWNLOADING]);

                    // Each frame is handed to compileRecords. An error there is reported, but this
                    // method still goes on to the completion check.
                    compileRecords(remainingFrames, rawData, callerRequest);
                    // The frame with remainingFrames 0 finishes the download. A single record goes
                    // to its own completion handler, and a full download passes the number of
                    // memory slots collected.
                    if (remainingFrames == 0)
                    {
                        if (callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
                            downloadSingleRecordCompleted(callerRequest);
                        else
                            downloadRecordsActionCompleted(K1Data.MemorySlots.Count, callerRequest);
                    }
                }
                else
                {
                    protocolActionFailed(Constants.NO_RESPONSE_DATA, callerRequest, null, null);
                }
            }
            catch (Exception e)
            {
                protocolActionFailed(Constants.INVALID_RESPONSE_DATA + e.Message, callerRequest, null, null);
            }
        }

        private void downloadRecordsActionCompleted(int recordsDownloaded, Request callerRequest)
        {
            try
            {
                // Zero or negative counts end the session with NoAnalysisFound, and no file is
                // written.
                if (recordsDownloaded <= 0)
                {
                    StatusChanged(ExitCode.NoAnalysisFound, callerRequest, callerRequest.SessionPath, null, null);
                    return;
                }
                // Builds a function that turns the analyzer data and its memory slots into the XML
                // body. checkFile then uses that function for the export.
                Func<string, string> funct = Report.K1SdkConsoleXmlSaver.GetBodyFun(AnalyzerDataProvider.AnalyzerData, AnalyzerDataProvider.AnalyzerData.MemorySlots);
                checkFile(funct, callerRequest);
            }
            catch (Exception e)
            {
                // Any error while building or exporting is reported as ErrorOnExportingFile, and
                // the exception is passed along.
                StatusChanged(ExitCode.ErrorOnExportingFile, callerRequest, callerRequest.SessionPath, e, null);
            }
        }

        private void compileRecords(int remainingFrames, byte[] rawData, Request callerRequest)
        {
            try
            {
                // Finds the frame's place in its record from remainingFrames mod 6: 5 starts a
                // record with its conditions, 4 to 2 are analyses 0 to 2, 1 is the auxiliary
                // measures and 0 is the average. For two records, remaining 11 starts record 1, 6
                // ends it, and 5 starts record 2.
                int recFrameIdx = remainingFrames % 6;

                // Everything after the header is passed on, including any bytes past the declared
                // payload.
                byte[] paramRawData = new byte[rawData.Length - CommandConstants.HEADER_LENGTH];
                Array.Copy(rawData, CommandConstants.HEADER_LENGTH, paramRawData, 0, paramRawData.Length);

                // The target record is looked up before the switch. A single-record download keeps
                // it in the request's UserState, while a full download uses the last memory slot.
                // Case 5 replaces it with a new record.
                K1Memory rec = null;
                if (callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
                {
                    rec = callerRequest.UserState as K1Memory;
                }
                else
                {
                    rec = K1Data.MemorySlots.LastOrDefault() as K1Memory;
                }

                switch (recFrameIdx)
                {
                    case 5:
                        {
                            if (callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
                            {
                                // A single record is always numbered 1 and kept in UserState, so
                                // the following frames, each a separate callback on the same
                                // request, fill the same object.
                                rec = new K1Memory(1);
                                callerRequest.UserState = rec;
                            }
                            else
                            {
                                // In a full download, records are numbered in arrival order from
                                // 1, as the slot count plus one.
                                rec = new K1Memory((ushort)(K1Data.MemorySlots.Count + 1));
                                K1Data.MemorySlots.Add(rec);
                            }

                            rec.SetConditions(paramRawData);
                            break;
                        }
                    case 4:
                        rec.SetAnalysis(0, paramRawData);
                        break;
                    case 3:
                        rec.SetAnalysis(1, paramRawData);
                        break;
                    case 2:
                        rec.SetAnalysis(2, paramRawData);
                        break;
                    case 1:
                        {
                            rec.SetAuxMeasures(paramRawData);
                            break;
                        }
                    // Only the average frame checks for a missing record. In cases 4 to 1 a
                    // missing record raises an exception, which the catch reports as invalid
                    // response data.
                    case 0:
                        if (rec != null)
                            rec.SetAnalysisAvg(paramRawData);
                        break;
                    default:
                        throw new Exception(Constants.INVALID_REC_FRM_INDEX + recFrameIdx.ToString());

                }
            }
            catch (Exception e)
            {
                protocolActionFailed(Constants.INVALID_RESPONSE_DATA + e.Message, callerRequest, null, null);
            }
        }

        /// <inheritdoc/>
        protected override void DownloadSnap(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            Request r = null;
            try
            {
                // Requests the snapshot at operator privilege on the J1939_CONN layer.
                r = Request.New(CommandConstants.SNAP_K1, "", sessionPath)
                    .SetPrivilege(Communication.CommunicationEnums.e_CommandPrivilege.OPERATOR, CommunicationEnums.e_DeviceFamily.Analyzer, MITEVEX.VCom.e_VComLayer.J1939_CONN);
                r.Action = new Request.Callback(downloadSnapCompleted);
                r.ActionFail = new Request.CallbackFail(protocolActionFailed);
                // The snapshot is gathered into a 392-byte buffer, which is allocated anew for
                // each request.
                buffer = new byte[392];
                lastCopiedBytes = 0;
                AddRequest(r, true);
            }
            catch (Exception e)
            {
                protocolActionFailed(Constants.SF_ACTNFAIL + e.Message, r, null, null);
            }
        }
        private void downloadSnapCompleted(byte[] rawData, Request callerRequest)
        {
            try
            {
                if (rawData != null)
                {
                    int remainingFrames = rawData.GetRemainingFrames(_Comm.Family, _Comm.Layer);
                    int index = CommandConstants.HEADER_LENGTH;
                    if (remainingFrames == 0)
                    {
                        // Compares the whole frame length, header included, with the space left.
                        // The last frame then fills exactly that space; for example, with 300
                        // bytes gathered it copies 92 bytes starting at HEADER_LENGTH.
                        if (rawData.Length >= buffer.Length - lastCopiedBytes)
                        {
                            Array.Copy(rawData, index, buffer, lastCopiedBytes, buffer.Length - lastCopiedBytes);

                            K1DataOutput data = new K1DataOutput(buffer);
                            // Xml writes the snapshot through checkFile. Snap turns it into a
                            // memory stamped with the current time and returns printable report
                            // data. Other paths do nothing and report no status.
                            switch (callerRequest.SessionPath)
                            {
                                case CommunicationEnums.e_AnalyzerSessionPath.Xml:
                                    Func<string, string> funct = Report.K1SdkConsoleXmlSaver.GetBodyFun(K1Data.VComVersionDataT.Dealer, data);
                                    checkFile(funct, callerRequest);
                                    break;
                                case CommunicationEnums.e_AnalyzerSessionPath.Snap:
                                    AASW08_Lib.Core.Data.Analyzer.MemorySlotLib mem = _ReportManager.ConvertSnapToMemory(data, DateTime.Now, null, AnalyzerDataProvider.AnalyzerData);

                                    // The analysis is offered as ANALYSIS_AVAIL_ITA only when that
                                    // menu bit is set in the manufacturer enable mask of the
                                    // stored configuration.
                                    ANALYSIS_AVAIL_ENUM descent = ANALYSIS_AVAIL_ENUM.ANALYSIS_NOT_AVAILABLE;
                                    if ((K1Data.K1Configuration.Instance.manuf.CfgEnable.enMenu & EEpEnableMenu.bEnaMenu10389) != 0)
                                        descent = ANALYSIS_AVAIL_ENUM.ANALYSIS_AVAIL_ITA;

                                    data.PrintReportData = _ReportManager.GetReportData(
                                                                    mem,
                                                                    AnalyzerDataProvider.AnalyzerData.AnalysesListAll,
                                                                    AnalyzerDataProvider.AnalyzerData.Model,
                                                                    AnalyzerDataProvider.AnalyzerData.SerialNumber.ToString(),
                                                                    AnalyzerDataProvider.AnalyzerData.Sensors,
                                                                    AnalyzerDataProvider.AnalyzerData.Configuration5,
                                                                    AnalyzerDataProvider.AnalyzerData.FuelCurrent,
                                                                    AnalyzerDataProvider.AnalyzerData.AltitudeUnit,
                                                                    descent, false, K1Data, null, null, null);

                                    // The snapshot, with its report data attached, goes back to
                                    // the caller through the request's UserState before Success is
                                    // reported.
                                    callerRequest.UserState = data;
                                    StatusChanged(ExitCode.Success, callerRequest, callerRequest.SessionPath, null, null);
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                            protocolActionFailed(Constants.INVALID_RESPONSE_DATA, callerRequest, null, null);
                        // Reset after the last frame whatever the outcome.
                        lastCopiedBytes = 0;
                    }
                    else
                    {
                        // Intermediate frames append their whole payload. A total larger than 392
                        // bytes makes Array.Copy throw, and the catch reports invalid response
                        // data.
                        int dataLength = rawData.GetDataLength(_Comm.Family, _Comm.Layer);
                        Array.Copy(rawData, index, buffer, lastCopiedBytes, dataLength);
                        lastCopiedBytes += dataLength;
                    }
                }
                else
                    protocolActionFailed(Constants.NO_RESPONSE_DATA, callerRequest, null, null);
            }
            catch (Exception e)
            {
                protocolActionFailed(Constants.INVALID_RESPONSE_DATA + e.Message, callerRequest, null, null);
            }
        }

        /// <inheritdoc/>
        protected override void UpdateConfiguration4(AnalyzerConfiguration config)
        {
            var req = Request.New(new byte[0], "", CommunicationEnums.e_AnalyzerSessionPath.UpdateConfig);
            req.Action = new Request.Callback(updateConfigurationResponse);
            req.ActionFail = new Request.CallbackFail(protocolActionFailed);
            req.UserState = default(K1DataStructs.EEPCONFIGURATION);

            throw new NotImplementedException(Constants.J1469_UPDT_CONFIG_NIMPL);
        }

        /// <inheritdoc/>
        protected override void UpdateConfiguration6(AnalyzerConfiguration config)
        {
            throw new NotImplementedException(Constants.UPDT_CONFIG_NIMPL);
        }

        /// <inheritdoc/>
        protected override void DownloadFuels(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            // Sends no request. The Fuels path reports Success at once with null, and any other
            // path fails with the path name and a null request.
            if (sessionPath == CommunicationEnums.e_AnalyzerSessionPath.Fuels)
                _FuelsDownloadedResponse(ExitCode.Success, null);
            else
                protocolActionFailed(Constants.INVALID_RESPONSE_DATA + sessionPath.ToString(), null, null, null);
        }

        /// <inheritdoc/>        
        protected override void DownloadInfoService()
        {
            throw new NotImplementedException();
        }
        /// <inheritdoc/>
        protected override void UpdateInfoService(InfoService infoService, string addon)
        {
            throw new NotImplementedException();
        }
        /// <inheritdoc/>
        protected override void PlowExtRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            throw new NotImplementedException();
        }
    }
}
