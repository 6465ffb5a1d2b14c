/*
 * Runs multi-step request chains with an analyzer over a shared communication manager. Each public
 * Start method resets Status and stores the caller's callback, then queues a first Request whose
 * Action callback queues the next one, so each session advances one reply at a time. The chains
 * include bootstrap, XML export, record, fuel, sensor and info-service downloads, and
 * configuration writes. Every chain ends in StatusChanged or a stored callback, and StatusChanged
 * picks the handler from the request's session path. Fields such as buffer, lastCopiedBytes and
 * _CancelTokenBootstrap are shared by all chains, so only one session should be in flight at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Models;
using AASW08_Lib.Core.K2.Data.Analyzer;
using AASW08_Lib.Core.Report;
using AASW08_Lib.Core.Utils;
using AASW08_Lib.Extensions;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;
using static AASW08_Lib.Core.Communication.CommunicationEnums;

namespace AASW08_Lib.Core.Data.Analyzer
{
    /// <summary>
    /// Derived classes supply the device-specific steps through the abstract members (version,
    /// configuration, snap, record parsing, serial number, plow extension). The shared steps below
    /// call those members to continue a chain.
    /// </summary>
    public abstract class KxSessionManager
    {
        #region Common Fields

        /// <summary>
        /// Privilege layer passed to SetPrivilege for the analyzer-only requests (sensor, serial
        /// number, remote lock, pump, alarms, operators); other requests keep the privilege set by
        /// their command builder or use _Comm.Layer.
        /// </summary>
        private const e_VComLayer AnalyzerLayer = (e_VComLayer)1;

        /// <summary>
        /// Bytes logged through SSM, SSM_ERR and SSM_W since the last AddRequest. It is divided by
        /// _Bps elapsed time to form the throughput suffix.
        /// </summary>
        private int totalBytes;

        protected LibCommunicationManager _Comm;
        protected ReportManager _ReportManager;
        /// <summary>
        /// Restarted by every AddRequest, so throughput always covers the time since the most
        /// recently queued request, not the whole session.
        /// </summary>
        protected Stopwatch _Bps;
        protected Action<LibSessionManager.ExitCode> _StatusChangedXML;
        /// <summary>
        /// Created by StartBootstrap and released by StatusChanged on the Bootstrap or SerialNumber
        /// path; it is null outside a bootstrap.
        /// </summary>
        private SemaphoreSlim semaphore;
        /// <summary>
        /// Checked at the start of most chain steps and reply handlers. While it is cancelled those
        /// steps return at once without queuing anything or reporting a status.
        /// </summary>
        protected CancellationToken _CancelTokenBootstrap;
        protected string _XmlFilename;
        protected Action<string> _XmlChanged;
        protected bool _Snap;
        protected ushort? _MemoryPosition;
        protected byte[] tmpNode;
        protected int _DownloadRecordsFramesTotal;
        /// <summary>
        /// Number of bytes of a 256-byte fuel record already placed in buffer from earlier frames;
        /// zero means the next frame starts a new record.
        /// </summary>
        protected int lastCopiedBytes;
        /// <summary>
        /// Scratch array shared by the fuel, sensor, alarm, operator and info-service handlers.
        /// Each handler replaces it, so its contents are only valid inside the handler that filled
        /// it.
        /// </summary>
        protected byte[] buffer;
        /// <summary>
        /// Kept until the all-records callback runs, then passed to it and reset to false in
        /// StatusChanged.
        /// </summary>
        private bool downloadRegistryOnly;
        protected int currFuelRequest;
        /// <summary>
        /// Fuels collected over both fuel pages; handed to AnalyzerData only after page 2 finishes.
        /// </summary>
        protected List<FuelLib> _TemporaryFuels;
        /// <summary>
        /// Frame count reported by the first reply of a fuel page; zero means not yet captured. It
        /// is the denominator for that page's progress.
        /// </summary>
        private int _FuelFramesTotal;
        /// <summary>
        /// One-based index of the sensor being requested; sensorResponse increments it until it
        /// equals the analyzer's sensor count.
        /// </summary>
        protected byte _CurrSensorRequest1Based;

        protected Action<LibSessionManager.ExitCode, Request> _DownloadRecordSingleResponse;
        protected Action<LibSessionManager.ExitCode, Request, bool> _DownloadRecordsAllResponse;
        protected Action<LibSessionManager.ExitCode, Request> _ConfigurationUpdatedResponse;
        protected Action<LibSessionManager.ExitCode, Request> _FuelsDownloadedResponse;
        protected Action<LibSessionManager.ExitCode, Request> _InfoServiceDownloadedResponse;
        protected Action<LibSessionManager.ExitCode, H2PeriodicStats, Request> _H2PeriodicResponse;
        protected Action<bool, ushort, LibSessionManager.ExitCode, Request> _H2DataloggerPCResponse;
        protected Action<ushort, long, LibSessionManager.ExitCode, Request> _H2DataloggerPCAZWaitingResponse;

        #endregion

        #region Abstract

        protected abstract void versionRequest(e_AnalyzerSessionPath sessionPath);
        protected abstract void DownloadSnap(e_AnalyzerSessionPath sessionPath);
        protected abstract void downloadRecordsResponse(byte[] rawData, Request callerRequest);
        protected abstract void configurationRequest(e_AnalyzerSessionPath sessionPath);
        protected abstract void serialNumberResponse(byte[] rawData, Request callerRequest);
        protected abstract void PlowExtRequest(e_AnalyzerSessionPath sessionPath);

        #endregion

        #region Exit

        private LibSessionManager.ExitCode exitCode;
        #endregion

        #region Bps

        /// <summary>
        /// Empty when no request has been queued or no time has passed. Otherwise bytes per second
        /// with one decimal: 2048 bytes after 4 s gives " [512.0 B/s]".
        /// </summary>
        protected string Bps
        {
            get
            {
                // ElapsedMilliseconds is a long, so dividing by 1000.0 keeps the fraction: 1500 ms
                // becomes 1.5 s.
                double? seconds = _Bps == null ? null : (double?)(_Bps.ElapsedMilliseconds / 1000.0);
                if (seconds == null || seconds.GetValueOrDefault() <= 0.0)
                    return "";
                return " [" + ((double)totalBytes / seconds.Value).ToString("0.0") + " B/s]";
            }
        }
        #endregion

        /// <summary>
        /// Last exit code passed to StatusChanged, or Undefined after a Start method.
        /// StartBootstrap reads it to decide its result.
        /// </summary>
        public LibSessionManager.ExitCode Status
        {
            get { return exitCode; }
            protected set { exitCode = value; }
        }

        #region ProgressUpdater

        /// <summary>
        /// Set by the bootstrap, record and fuel Start methods. It may be null, so every call site
        /// uses ?.Invoke.
        /// </summary>
        protected Action<e_ProgressType, int, string, string> ProgressUpdater { get; private set; }

        #endregion

        #region Snap
        private Stopwatch snapStopwatch;

        /// <summary>
        /// Milliseconds since the last StartSnap. It returns 500 when no snap has started or the
        /// stopwatch is not running.
        /// </summary>
        public int DownloadSnapElapsedMs => snapStopwatch == null || !snapStopwatch.IsRunning ? 500 : (int)snapStopwatch.ElapsedMilliseconds;
        #endregion

        #region Xml

        /// <summary>
        /// Starts the XML export chain. A null memory position means the record at the analyzer's
        /// current position, which downloadRecordsRequestSDK resolves later. The outcome reaches
        /// statusChanged once, through StatusChanged on the Xml path.
        /// </summary>
        public void StartSessionXML(Action<LibSessionManager.ExitCode> statusChanged, ushort? memoryPosition1based, string filePath, Action<string> xmlChanged, bool snap)
        {
            Status = LibSessionManager.ExitCode.Undefined;
            _StatusChangedXML = statusChanged;
            _MemoryPosition = memoryPosition1based;
            _XmlFilename = filePath;
            _XmlChanged = xmlChanged;
            _Snap = snap;

            // Needs AnalyzerData to be loaded already. A position above MaxRecordNumber, or no
            // data at all, ends the session at once with MemoryOutOfRange and queues nothing.
            if (AnalyzerDataProvider.AnalyzerData != null && (_MemoryPosition == null || _MemoryPosition <= AnalyzerDataProvider.AnalyzerData.MaxRecordNumber))
                versionRequest(e_AnalyzerSessionPath.Xml);
            else
                StatusChanged(LibSessionManager.ExitCode.MemoryOutOfRange, null, e_AnalyzerSessionPath.Xml);
        }

        #endregion

        #region Bootstrap

        /// <summary>
        /// Returns true only if the chain ends in Success within timeoutMs. pairFastMode runs the
        /// shorter SerialNumber path instead of the full Bootstrap path. Timeout and caller
        /// cancellation both end as OperationCancelled and return false.
        /// </summary>
        public async Task<bool> StartBootstrap(int timeoutMs, bool pairFastMode, Action<e_ProgressType, int, string, string> progressUpdater, CancellationToken cancelToken)
        {
            e_AnalyzerSessionPath path = pairFastMode ? e_AnalyzerSessionPath.SerialNumber : e_AnalyzerSessionPath.Bootstrap;

            ProgressUpdater = progressUpdater;

            try
            {
                Status = LibSessionManager.ExitCode.Undefined;
                _CancelTokenBootstrap = cancelToken;
                // Zero initial count, so WaitAsync blocks until StatusChanged releases it at the
                // end of the chain.
                semaphore = new SemaphoreSlim(0, 1);

                // The version request starts the chain; every later step is queued from reply
                // callbacks on whatever thread _Comm uses.
                versionRequest(path);

                // WaitAsync returns false on timeout and throws OperationCanceledException if
                // cancelToken fires; both end in the catch block.
                if (!await semaphore.WaitAsync(timeoutMs, cancelToken))
                {
                    // Replaces the token with one already cancelled, so any reply still arriving
                    // for this chain stops at its cancellation check. It stays cancelled until
                    // RefreshCancelTokenBootstrap or the next StartBootstrap, and fuel and
                    // info-service downloads return silently until then.
                    _CancelTokenBootstrap = new CancellationToken(true);
                    throw new OperationCanceledException("The operation timed out after " + timeoutMs);
                }

                // Status was set by StatusChanged just before it released the semaphore.
                return Status == LibSessionManager.ExitCode.Success;
            }
            catch (OperationCanceledException)
            {
                // On timeout the semaphore is still set, so this call releases it and clears it;
                // the session ends with OperationCancelled.
                StatusChanged(LibSessionManager.ExitCode.OperationCancelled, null, path);
                return false;
            }
        }

        /// <summary>
        /// Lets later sessions run again after a bootstrap timeout left _CancelTokenBootstrap
        /// cancelled.
        /// </summary>
        public void RefreshCancelTokenBootstrap(CancellationToken token)
        {
            _CancelTokenBootstrap = token;
        }

        #endregion

        #region DownloadRecordSingle

        /// <summary>
        /// Downloads one record by its 1-based memory position. The abstract
        /// downloadRecordsResponse parses the frames. downloadSingleRecordCompleted then reports
        /// Success, which reaches downloadRecord1Response through the DownloadSingleRecord path.
        /// </summary>
        public void StartDownloadRecordSingle(ushort memoryPosition1based, Action<LibSessionManager.ExitCode, Request> downloadRecord1Response, Action<e_ProgressType, int, string, string> progressUpdater)
        {
            Status = LibSessionManager.ExitCode.Undefined;
            ProgressUpdater = progressUpdater;
            _DownloadRecordsFramesTotal = 0;
            tmpNode = null;
            _DownloadRecordSingleResponse = downloadRecord1Response;
            // Uses the DownloadSingleRecord session path, which StatusChanged maps to
            // _DownloadRecordSingleResponse.
            Request dloadReq = Request.New(CommandConstants.DOWNLOAD_RECORDS(e_CommandPrivilege.OPERATOR, memoryPosition1based, true), "", e_AnalyzerSessionPath.DownloadSingleRecord);
            dloadReq.Action = downloadRecordsResponse;
            dloadReq.ActionFail = protocolActionFailed;
            AddRequest(dloadReq);
        }

        #endregion

        #region DownloadRecordsAll

        /// <summary>
        /// Downloads all records; position 0 is passed to DOWNLOAD_RECORDS here. registryOnly is
        /// not used in the request and is only passed back to the callback.
        /// </summary>
        public void StartDownloadRecordsAll(bool registryOnly, Action<LibSessionManager.ExitCode, Request, bool> downloadRecordsAllResponse, Action<e_ProgressType, int, string, string> progressUpdater)
        {
            Status = LibSessionManager.ExitCode.Undefined;
            ProgressUpdater = progressUpdater;
            _DownloadRecordsFramesTotal = 0;
            downloadRegistryOnly = registryOnly;
            tmpNode = null;
            _DownloadRecordsAllResponse = downloadRecordsAllResponse;
            Request dloadReq = Request.New(CommandConstants.DOWNLOAD_RECORDS(e_CommandPrivilege.OPERATOR, 0, true), "", e_AnalyzerSessionPath.DownloadAllRecords);
            dloadReq.Action = downloadRecordsResponse;
            dloadReq.ActionFail = protocolActionFailed;
            AddRequest(dloadReq);
        }

        #endregion

        #region DownloadSnap

        private Action<LibSessionManager.ExitCode, H2PeriodicStats, Request> _SnapResponse;

        /// <summary>
        /// The snap reply arrives through StatusChanged on the Snap path, carrying the
        /// H2PeriodicStats given there.
        /// </summary>
        public void StartSnap(Action<LibSessionManager.ExitCode, H2PeriodicStats, Request> snapResponse)
        {
            Status = LibSessionManager.ExitCode.Undefined;
            _SnapResponse = snapResponse;
            // The request is queued before the stopwatch restarts, so DownloadSnapElapsedMs counts
            // from just after queuing.
            DownloadSnap(e_AnalyzerSessionPath.Snap);
            if (snapStopwatch != null)
            {
                snapStopwatch.Restart();
                return;
            }

            snapStopwatch = Stopwatch.StartNew();
        }

        #endregion

        #region InfoService

        /// <summary>
        /// Reuses _ConfigurationUpdatedResponse, so the info-service write and configuration writes
        /// report to the same callback slot; a later Start replaces it.
        /// </summary>
        public void StartUpdateInfoService(InfoService infoservice, Action<LibSessionManager.ExitCode, Request> infoserviceUpdatedResponse, string addon)
        {
            Status = LibSessionManager.ExitCode.Undefined;
            _ConfigurationUpdatedResponse = infoserviceUpdatedResponse;
            UpdateInfoService(infoservice, addon);
        }
        #endregion

        #region UpdateConfiguration

        #region Request

        /// <summary>
        /// Each StartUpdateConfiguration overload only resets Status, stores the callback and calls
        /// the matching virtual write, which queues one request.
        /// </summary>
        public void StartUpdateConfiguration4(AnalyzerConfiguration config, Action<LibSessionManager.ExitCode, Request> configUpdatedResponse)
        {
            Status = LibSessionManager.ExitCode.Undefined;
            _ConfigurationUpdatedResponse = configUpdatedResponse;
            UpdateConfiguration4(config);
        }

        public void StartUpdateConfiguration5(AnalyzerConfiguration config, Action<LibSessionManager.ExitCode, Request> configUpdatedResponse)
        {
            Status = LibSessionManager.ExitCode.Undefined;
            _ConfigurationUpdatedResponse = configUpdatedResponse;
            UpdateConfiguration5(config);
        }

        public void StartUpdateConfiguration4(AnalyzerConfigurationH2 configH2, Action<LibSessionManager.ExitCode, Request> configUpdatedResponse)
        {
            Status = LibSessionManager.ExitCode.Undefined;
            _ConfigurationUpdatedResponse = configUpdatedResponse;
            UpdateConfiguration4(configH2);
        }

        public void StartUpdateConfiguration6(AnalyzerConfiguration config, Action<LibSessionManager.ExitCode, Request> configUpdatedResponse)
        {
            Status = LibSessionManager.ExitCode.Undefined;
            _ConfigurationUpdatedResponse = configUpdatedResponse;
            UpdateConfiguration6(config);
        }

        public void StartUpdateConfiguration6(AnalyzerConfigurationH2 configH2, Action<LibSessionManager.ExitCode, Request> configUpdatedResponse)
        {
            Status = LibSessionManager.ExitCode.Undefined;
            _ConfigurationUpdatedResponse = configUpdatedResponse;
            UpdateConfiguration6(configH2);
        }

        #endregion

        #endregion

        #region DownloadFuels

        /// <summary>
        /// Downloads both fuel pages on the Fuels path; the final page-2 reply invokes
        /// fuelsDownloadedResponse directly.
        /// </summary>
        public void StartDownloadFuels(Action<LibSessionManager.ExitCode, Request> fuelsDownloadedResponse, Action<e_ProgressType, int, string, string> progressUpdater)
        {
            Status = LibSessionManager.ExitCode.Undefined;
            _FuelsDownloadedResponse = fuelsDownloadedResponse;
            ProgressUpdater = progressUpdater;

            DownloadFuels(e_AnalyzerSessionPath.Fuels);
        }
        #endregion

        #region DownloadInfoService

        /// <summary>
        /// Queues one request for the whole info-service block; infoserviceResponse stores it and
        /// reports on the InfoService path.
        /// </summary>
        public void StartDownloadInfoService(Action<LibSessionManager.ExitCode, Request> infoServiceDownloadedResponse)
        {
            Status = LibSessionManager.ExitCode.Undefined;
            _InfoServiceDownloadedResponse = infoServiceDownloadedResponse;

            DownloadInfoService();
        }
        #endregion

        #region Sensors

        /// <summary>
        /// Requests the sensor at _CurrSensorRequest1Based. The caller sets that index before the
        /// first call, and sensorResponse advances it.
        /// </summary>
        protected void sensorRequest(e_AnalyzerSessionPath sessionPath)
        {
            Request request = Request.New(CommandConstants.SENSOR_REQ, "", sessionPath).SetPrivilege(e_CommandPrivilege.OPERATOR, e_DeviceFamily.Analyzer, AnalyzerLayer);
            request.Set(CommandConstants.SENSOR_NUMBER_INDEX, _CurrSensorRequest1Based, e_DeviceFamily.Analyzer);
            request.Action = sensorResponse;
            request.ActionFail = protocolActionFailed;
            AddRequest(request);
        }

        /// <summary>
        /// Null data or no AnalyzerData stops the chain with no status reported. Otherwise each
        /// reply adds one Sensor and either requests the next one or ends with Success.
        /// </summary>
        protected void sensorResponse(byte[] rawData, Request callerRequest)
        {
            if (rawData != null && AnalyzerDataProvider.AnalyzerData != null)
            {
                // Fixed 204-byte sensor block. A reply shorter than that leaves the buffer all
                // zeros, and the Sensor is still built and added.
                buffer = new byte[204];
                if (rawData.Length >= buffer.Length)
                    Array.Copy(rawData, CommandConstants.HEADER_LENGTH, buffer, 0, buffer.Length);
                Sensor sensor = new Sensor(buffer);
                SSM($"sensor{sensor.Type} SN{sensor.SerialNumManufact}/{sensor.SerialNumGalrelia} gas{sensor.Gas}");
                AnalyzerDataProvider.AnalyzerData.Sensors.Add(sensor);
                // Sensors are fetched one per round trip. With three sensors, replies for indexes
                // 1 and 2 queue the next request, and the reply for 3 reports Success on the
                // caller's path.
                if (_CurrSensorRequest1Based == AnalyzerDataProvider.AnalyzerData.SensorsCount)
                    StatusChanged(LibSessionManager.ExitCode.Success, callerRequest, callerRequest.SessionPath);
                else
                {
                    _CurrSensorRequest1Based++;
                    sensorRequest(callerRequest.SessionPath);
                }
            }
        }

        #endregion

        #region DownloadRecordSingle

        protected void downloadSingleRecordCompleted(Request callerRequest)
        {
            StatusChanged(LibSessionManager.ExitCode.Success, callerRequest, callerRequest.SessionPath);
        }

        #endregion

        #region DownloadRecordsAll

        protected void downloadAllRecordsForMobileCompleted(Request callerRequest)
        {
            StatusChanged(LibSessionManager.ExitCode.Success, callerRequest, callerRequest.SessionPath);
        }

        #endregion

        #region SerialNumber

        /// <summary>
        /// Queues the CONFIG_PAGE_2_REQ request whose reply goes to the abstract
        /// serialNumberResponse; nothing happens after a bootstrap cancellation.
        /// </summary>
        protected virtual void serialNumberRequest(e_AnalyzerSessionPath sessionPath)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested)
                return;
            switch (sessionPath)
            {
                case e_AnalyzerSessionPath.SerialNumber:
                    // Progress 70 is shown only on the pair-fast SerialNumber path; the full
                    // Bootstrap path reports no progress at this step.
                    ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 70, LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA, false], LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA, false]);
                    break;
            }
            Request request = Request.New(CommandConstants.CONFIG_PAGE_2_REQ, "", sessionPath).SetPrivilege(e_CommandPrivilege.OPERATOR, e_DeviceFamily.Analyzer, AnalyzerLayer);
            request.Action = serialNumberResponse;
            request.ActionFail = protocolActionFailed;
            AddRequest(request);
        }

        #endregion

        #region DownloadRecord

        /// <summary>
        /// Record download step of the XML chain. It resets the frame counters and node so the
        /// abstract downloadRecordsResponse starts fresh.
        /// </summary>
        protected void downloadRecordsRequestSDK(e_AnalyzerSessionPath sessionPath)
        {
            _DownloadRecordsFramesTotal = 0;
            tmpNode = null;
            // Resolves a null position once to the analyzer's current MemoryPosition, or 0 if that
            // is null, and stores it so later steps reuse the same value.
            if (_MemoryPosition == null)
                _MemoryPosition = AnalyzerDataProvider.AnalyzerData.MemoryPosition ?? 0;
            Request request = Request.New(CommandConstants.DOWNLOAD_RECORDS(e_CommandPrivilege.OPERATOR, (ushort)_MemoryPosition, false), "", sessionPath);
            request.Action = downloadRecordsResponse;
            request.ActionFail = protocolActionFailed;
            AddRequest(request);
        }

        #endregion

        #region Update InfoService

        /// <summary>
        /// Writes the info service in two 256-byte halves. This first request sends bytes 0–255 as
        /// part 1 and keeps the InfoService in UserState so the reply handler can send part 2.
        /// </summary>
        protected virtual void UpdateInfoService(InfoService infoService, string addon)
        {
            // Unlike the configuration writes, this uses MANUF privilege with the connection's own
            // family and layer.
            Request request = Request.New(new UploadOperation(Upload.INFOSERVICE1, infoService.ToRawByte().SubArray(0, 256), CommandConstants.WRITE_CONFIGURATION_FUNCTION, 1, CommandConstants.WRITE_INFOSERVICE_CODE).GetWriteCommand(), addon, e_AnalyzerSessionPath.UpdateConfig).SetPrivilege(e_CommandPrivilege.MANUF, _Comm.Family, _Comm.Layer);
            request.Action = updatedInfoServiceResponse1;
            request.ActionFail = protocolActionFailed;
            request.UserState = (object)infoService;
            AddRequest(request);
        }

        /// <summary>
        /// The reply counts as accepted when byte 1 equals the write function code. Only then are
        /// bytes 256–511 sent as part 2, with the same CRC addon taken from the first request.
        /// </summary>
        protected void updatedInfoServiceResponse1(byte[] data, Request request)
        {
            // The pattern match also requires UserState to still be an InfoService; otherwise it
            // falls through to a protocol failure.
            if (data != null && data.Length > 1 && data[1] == CommandConstants.WRITE_CONFIGURATION_FUNCTION && request.UserState is InfoService userState)
            {
                Request request1 = Request.New(new UploadOperation(Upload.INFOSERVICE2, userState.ToRawByte().SubArray(256, 256), CommandConstants.WRITE_CONFIGURATION_FUNCTION, 2, CommandConstants.WRITE_INFOSERVICE_CODE).GetWriteCommand(), request.CRCAddon, e_AnalyzerSessionPath.UpdateConfig).SetPrivilege(e_CommandPrivilege.MANUF, _Comm.Family, _Comm.Layer);
                request1.Action = updatedInfoServiceResponse2;
                request1.ActionFail = protocolActionFailed;
                request1.UserState = (object)userState;
                AddRequest(request1);
            }
            else
                protocolActionFailed("Update failure (UpIF1)", request);
        }

        /// <summary>
        /// Reports Success straight to _ConfigurationUpdatedResponse, bypassing StatusChanged, so
        /// Status stays Undefined after a successful write.
        /// </summary>
        protected void updatedInfoServiceResponse2(byte[] data, Request request)
        {
            if (data != null && data.Length > 1 && data[1] == CommandConstants.WRITE_CONFIGURATION_FUNCTION)
            {
                Action<LibSessionManager.ExitCode, Request> configurationUpdatedResponse = _ConfigurationUpdatedResponse;
                if (configurationUpdatedResponse == null)
                    return;
                configurationUpdatedResponse(LibSessionManager.ExitCode.Success, request);
            }
            else
                protocolActionFailed("Update failure (UpIF2)", request);
        }
        #endregion

        #region Update Configuration

        /// <summary>
        /// Builds a changed copy of the cached Configuration4 and writes it. The cached object is
        /// not modified here, and the copy travels in UserState. Fields that only K2 configurations
        /// have are set only when the copy is a K2Configuration4.
        /// </summary>
        protected virtual void UpdateConfiguration4(AnalyzerConfiguration config)
        {
            // Throws if AnalyzerData is not loaded; callers need a completed bootstrap first.
            Configuration4 configuration4 = AnalyzerDataProvider.AnalyzerData.Configuration4.Copy();
            configuration4.Combustible = (byte)config.Fuel.Number;
            configuration4.Operator = config.Operator.GetValueOrDefault();
            configuration4.Record = config.MemorySlotNumber;
            // LogE is passed as the error sink so conversion messages go to the session log under
            // the ChemistExtensions caller name.
            configuration4.SetDataLogger(config.DataLoggerMode.ToChemistDLModeEnum(msg => LogE(msg)), config.DataLoggerUNIInterval, config.DataLoggerTimeUnit, config.DataLoggerSamples);
            if (configuration4 is K2Configuration4 k2)
            {
                k2.DataloggerNumberCycles = config.PeriodicCycleSamples;
                k2.DataloggerPeriodCycles = config.PeriodicCycleInterval;
                k2.DataloggerUnitCycles = config.PeriodicCycleTimeUnit;
                k2.DataloggerNumberRepeat = config.PeriodicRepeats;
                // Minutes are multiplied by 60 before the 16-bit cast, so 5 becomes 300; the cast
                // keeps only the low 16 bits of the product.
                k2.DataloggerAutozeroTime = (ushort)(config.PeriodicAutoZeroMin * 60);
                k2.DataloggerAutocleanTime = (ushort)(config.PeriodicCleanMin * 60);
                DataStructs.DATE date = default(DataStructs.DATE);
                // A start date is written only when scheduling is on and the time is neither
                // MinValue nor MaxValue. The year is stored as its offset from 2000 and seconds
                // are always 0.
                if (config.PeriodicScheduledTime > DateTime.MinValue && config.PeriodicScheduledTime < DateTime.MaxValue && config.PeriodicScheduled)
                {
                    date.yer = (byte)(config.PeriodicScheduledTime.Year - 2000);
                    date.mth = (byte)config.PeriodicScheduledTime.Month;
                    date.day = (byte)config.PeriodicScheduledTime.Day;
                    date.hrs = (byte)config.PeriodicScheduledTime.Hour;
                    date.min = (byte)config.PeriodicScheduledTime.Minute;
                    date.sec = (byte)0;
                }
                else
                {
                    // With no schedule, every date byte is 0xFF.
                    date.yer = (byte)0xFF;
                    date.mth = (byte)0xFF;
                    date.day = (byte)0xFF;
                    date.hrs = (byte)0xFF;
                    date.min = (byte)0xFF;
                    date.sec = (byte)0xFF;
                }
                k2.DataloggerStart = date;
            }
            // The last argument is 5 for Configuration4 here, 6 for Configuration5 and 7 for
            // Configuration6 in the methods below.
            Request request =
                Request.New(CommandConstants.K026WriteConfiguration(e_CommandPrivilege.OPERATOR,
                    configuration4.ToRawByte(), 5), "", e_AnalyzerSessionPath.UpdateConfig);
            request.Action = updateConfigurationResponse;
            request.ActionFail = protocolActionFailed;
            request.UserState = (object)configuration4;
            AddRequest(request);
        }

        /// <summary>
        /// H2 variant: copies the H2 switches, autozero, Modbus, stand-by and gas-line settings
        /// into a K2 copy. A non-K2 configuration is written back unchanged.
        /// </summary>
        protected virtual void UpdateConfiguration4(AnalyzerConfigurationH2 configH2)
        {
            Configuration4 configuration4 = AnalyzerDataProvider.AnalyzerData.Configuration4.Copy();
            if (configuration4 is K2Configuration4 K2Conf4)
            {
                K2Conf4.PeltierOn = configH2.PeltierOn;
                K2Conf4.HeatedProbeOn = configH2.HeatedProbeOn;
                K2Conf4.HeatedProbeT = configH2.HeatedProbeT;
                K2Conf4.AutozeroAuto = configH2.AutoAutozeroOn;
                K2Conf4.AutozeroAutoCycleMin = configH2.AutoAutozeroCycleMin;
                K2Conf4.ModbusSpeed = configH2.ModbusSpeed;
                K2Conf4.ModbusAddress = configH2.ModbusAddress;
                K2Conf4.ModbusDelay = configH2.ModbusDelay;
                K2Conf4.AutoZeroAfterStandBy = configH2.AutoZeroAfterStandBy;
                K2Conf4.InputStandByH2 = configH2.InpuStandBy;
                K2Conf4.AlarmsDuringStandBy = configH2.AlarmsDuringStandBy;
                K2Conf4.DilutionPumpForO2Autozero = configH2.AutozeroO2WithDilutor;
                K2Conf4.GasLineSwitchMode = configH2.ProbeSwitchMode;
                K2Conf4.GasLineSwitchTimeMin = configH2.ProbeSwitchTimeMin;
                K2Conf4.AutozeroAtStartup = configH2.AutozeroAtStartup;
                K2Conf4.AutozeroInstant = configH2.AutozeroInstant;
            }

            Request request = Request.New(CommandConstants.K026WriteConfiguration(e_CommandPrivilege.OPERATOR, configuration4.ToRawByte(), 5), "", e_AnalyzerSessionPath.UpdateConfig);
            request.Action = updateConfigurationResponse;
            request.ActionFail = protocolActionFailed;
            request.UserState = (object)configuration4;
            AddRequest(request);
        }

        /// <summary>
        /// Only the engine efficiency is changed, and only when the caller supplied one and the
        /// copy is a K2Configuration5; otherwise the cached values are rewritten as they are.
        /// </summary>
        protected virtual void UpdateConfiguration5(AnalyzerConfiguration config)
        {
            Configuration5 configuration5 = AnalyzerDataProvider.AnalyzerData.Configuration5.Copy();
            if (configuration5 is K2Configuration5 k2)
            {
                // A null efficiency keeps the analyzer's existing value instead of writing zero.
                decimal? efficiency = config.EngineEfficiency;
                if (efficiency.HasValue)
                    k2.EngineEfficiency = efficiency.GetValueOrDefault();
            }
            Request request = Request.New(CommandConstants.K026WriteConfiguration(e_CommandPrivilege.OPERATOR, configuration5.ToRawByte(), 6), "", e_AnalyzerSessionPath.UpdateConfig);
            request.Action = updateConfigurationResponse;
            request.ActionFail = protocolActionFailed;
            request.UserState = (object)configuration5;
            AddRequest(request);
        }

        /// <summary>
        /// The analysis and report lists are replaced with the first tuple item of each caller
        /// entry, keeping their order.
        /// </summary>
        protected virtual void UpdateConfiguration6(AnalyzerConfiguration config)
        {
            Configuration6 configuration6 = AnalyzerDataProvider.AnalyzerData.Configuration6.Copy();
            configuration6.AnalysisList = config.AnalysesList.Select(x => x.Item1).ToArray();
            configuration6.ReportList = config.ReportsList.Select(x => x.Item1).ToArray();
            Request request = Request.New(CommandConstants.K026WriteConfiguration(e_CommandPrivilege.OPERATOR, configuration6.ToRawByte(), 7), "", e_AnalyzerSessionPath.UpdateConfig);
            request.Action = updateConfigurationResponse;
            request.ActionFail = protocolActionFailed;
            request.UserState = (object)configuration6;
            AddRequest(request);
        }

        /// <summary>
        /// Maps the eight H2 outputs onto two four-element arrays: outputs 1–4 go to Out_4_20mA and
        /// outputs 5–8 to Out_4_20mA_list2. Non-K2 copies are written unchanged.
        /// </summary>
        protected virtual void UpdateConfiguration6(AnalyzerConfigurationH2 configH2)
        {
            Configuration6 configuration6 = AnalyzerDataProvider.AnalyzerData.Configuration6.Copy();
            if (configuration6 is K2Configuration6 K2Conf6)
            {
                K2Conf6.Out_4_20mA[0] = configH2.Out_4_20mA_1;
                K2Conf6.Out_4_20mA[1] = configH2.Out_4_20mA_2;
                K2Conf6.Out_4_20mA[2] = configH2.Out_4_20mA_3;
                K2Conf6.Out_4_20mA[3] = configH2.Out_4_20mA_4;
                K2Conf6.Out_4_20mA_list2[0] = configH2.Out_4_20mA_5;
                K2Conf6.Out_4_20mA_list2[1] = configH2.Out_4_20mA_6;
                K2Conf6.Out_4_20mA_list2[2] = configH2.Out_4_20mA_7;
                K2Conf6.Out_4_20mA_list2[3] = configH2.Out_4_20mA_8;
            }

            Request request = Request.New(CommandConstants.K026WriteConfiguration(e_CommandPrivilege.OPERATOR, configuration6.ToRawByte(), 7), "", e_AnalyzerSessionPath.UpdateConfig);
            request.Action = updateConfigurationResponse;
            request.ActionFail = protocolActionFailed;
            request.UserState = (object)configuration6;
            AddRequest(request);
        }

        /// <summary>
        /// Shared reply check for all configuration writes: byte 1 must equal the write function
        /// code. Success goes straight to the callback without updating Status, and any other reply
        /// becomes a protocol failure on the UpdateConfig path.
        /// </summary>
        protected void updateConfigurationResponse(byte[] data, Request request)
        {
            if (data != null && data.Length > 1 && data[1] == CommandConstants.WRITE_CONFIGURATION_FUNCTION)
            {
                Action<LibSessionManager.ExitCode, Request> configurationUpdatedResponse = _ConfigurationUpdatedResponse;
                if (configurationUpdatedResponse != null)
                    configurationUpdatedResponse(LibSessionManager.ExitCode.Success, request);
                return;
            }
            protocolActionFailed("Update failure", request);
        }

        #endregion

        #region DownloadFuels

        /// <summary>
        /// First of two fuel pages. Page 1 fuels get Number 0, 1, 2… and page 2 continues at 32.
        /// Both pages are stored in AnalyzerData together at the end of page 2.
        /// </summary>
        protected virtual void DownloadFuels(e_AnalyzerSessionPath sessionPath)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested)
                return;
            Request request = Request.New(CommandConstants.FUEL_REQ(e_CommandPrivilege.OPERATOR, false, 0), "", sessionPath);
            // Runs once per reply frame and is reused while remainingFrames is non-zero. Fuel
            // records are 256 bytes and can span frames, so the tail of a frame is kept in buffer
            // and completed by the next frame.
            request.Action = (Request.Callback)((data, callerRequest) =>
            {
                if (_CancelTokenBootstrap.IsCancellationRequested)
                    return;
                if (data == null)
                {
                    protocolActionFailed("Fuels Page 1 command: data is null", callerRequest);
                    return;
                }
                SSM("Fuels page 1 request: ", data);
                // _FuelFramesTotal is captured from the first frame, so progress runs 0–50 over
                // page 1. With 10 frames and 4 remaining, 50 − 50/10·4 = 30.
                ushort remainingFrames = data.GetRemainingFrames(_Comm.Family, _Comm.Layer);
                if (_FuelFramesTotal == 0)
                    _FuelFramesTotal = remainingFrames;
                if (_FuelFramesTotal > 0)
                    ProgressUpdater?.Invoke(e_ProgressType.Fuels, (int)(50.0 - 50.0 / _FuelFramesTotal * remainingFrames), LanguageManager.Instance[42, false], LanguageManager.Instance[42, false]);
                // More than 15 pending frames is treated as a malformed reply and ends the
                // session.
                if (remainingFrames > 15)
                {
                    protocolActionFailed("Fuels Page 1 command length is wrong", callerRequest);
                    return;
                }
                int length = CommandConstants.HEADER_LENGTH;
                int dataLength = data.GetDataLength(_Comm.Family, _Comm.Layer);
                // Example: a 300-byte payload with nothing carried over fills one record (256
                // bytes) and leaves 44 bytes. If frames remain, those 44 bytes are carried. The
                // next 300-byte frame first fills bytes 44–255 of that same buffer, then processes
                // the remaining 88.
                while (dataLength + lastCopiedBytes >= 256)
                {
                    if (lastCopiedBytes == 0)
                    {
                        buffer = new byte[256];
                    }
                    Array.Copy(data, length, buffer, lastCopiedBytes, buffer.Length - lastCopiedBytes);
                    dataLength -= buffer.Length - lastCopiedBytes;
                    lastCopiedBytes = 0;
                    // Assumes the payload ends at the end of the array, so the next unread byte is
                    // data.Length − dataLength.
                    length = data.Length - dataLength;
                    Fuel fuel = new Fuel(buffer);
                    // currFuelRequest is 1-based, so the first record of page 1 gets Number 0.
                    fuel.Number = (byte)((currFuelRequest - 1));
                    _TemporaryFuels.Add(fuel);
                    currFuelRequest++;
                    if (!string.IsNullOrWhiteSpace(fuel.Name))
                        PrintB1B9Message(fuel);
                    if (remainingFrames == 0)
                        SSM(waitingMsg, null, nameof(DownloadFuels));
                }
                // The last frame of page 1 resets the counter and moves to page 2. Any partial
                // record left over is dropped, because DownloadFuelsP2 clears lastCopiedBytes.
                if (remainingFrames == 0)
                {
                    currFuelRequest = 1;
                    DownloadFuelsP2(callerRequest.SessionPath);
                    return;
                }
                // Carries the unfinished tail of this frame into a new buffer for the next frame.
                buffer = new byte[256];
                lastCopiedBytes = dataLength;
                Array.Copy(data, data.Length - dataLength, buffer, 0, dataLength);
            });
            request.ActionFail = protocolActionFailed;
            // These counters are reset before the request is queued so the first reply starts from
            // a clean state.
            lastCopiedBytes = 0;
            currFuelRequest = 1;
            _TemporaryFuels = new List<FuelLib>();
            _FuelFramesTotal = 0;
            AddRequest(request);
        }

        private void PrintB1B9Message(Fuel tmpFuel)
        {
        }

        /// <summary>
        /// Page 2 repeats the page 1 framing, numbering fuels from 32 upward and mapping progress
        /// to 50–100.
        /// </summary>
        private void DownloadFuelsP2(e_AnalyzerSessionPath sessionPath)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested)
                return;
            Request request = Request.New(CommandConstants.FUEL_REQ(e_CommandPrivilege.OPERATOR, true, 0), "", sessionPath);
            request.Action = (Request.Callback)((data, callerRequest) =>
            {
                if (_CancelTokenBootstrap.IsCancellationRequested)
                    return;
                if (data == null)
                {
                    protocolActionFailed("Fuels Page 2 command: data is null", callerRequest);
                    return;
                }
                SSM("Fuels page 2 request: ", data);
                ushort remainingFrames = data.GetRemainingFrames(_Comm.Family, _Comm.Layer);
                if (_FuelFramesTotal == 0)
                    _FuelFramesTotal = remainingFrames;
                // With 10 frames and 4 remaining, 100 − 50/10·4 = 80.
                if (_FuelFramesTotal > 0)
                    ProgressUpdater?.Invoke(e_ProgressType.Fuels, (int)(100.0 - 50.0 / _FuelFramesTotal * remainingFrames), LanguageManager.Instance[42, false], LanguageManager.Instance[42, false]);
                if (remainingFrames > 15)
                {
                    protocolActionFailed("Fuels Page 2 command length is wrong", callerRequest);
                    return;
                }
                int length = CommandConstants.HEADER_LENGTH;
                int dataLength = data.GetDataLength(_Comm.Family, _Comm.Layer);
                while (dataLength + lastCopiedBytes >= 256)
                {
                    if (lastCopiedBytes == 0)
                    {
                        buffer = new byte[256];
                    }
                    Array.Copy(data, length, buffer, lastCopiedBytes, buffer.Length - lastCopiedBytes);
                    dataLength -= buffer.Length - lastCopiedBytes;
                    lastCopiedBytes = 0;
                    length = data.Length - dataLength;
                    Fuel fuel = new Fuel(buffer);
                    // The first record of page 2 gets Number 32, following page 1's 0-based
                    // numbers.
                    fuel.Number = (byte)(currFuelRequest + 32 - 1);
                    _TemporaryFuels.Add(fuel);
                    currFuelRequest++;
                    if (!string.IsNullOrWhiteSpace(fuel.Name))
                        PrintB1B9Message(fuel);
                    if (remainingFrames == 0)
                        SSM(waitingMsg, null, nameof(DownloadFuelsP2));
                }
                // More frames are expected, so the partial record is kept and the handler waits
                // for the next reply.
                if (remainingFrames != 0)
                {
                    buffer = new byte[256];
                    lastCopiedBytes = dataLength;
                    Array.Copy(data, data.Length - dataLength, buffer, 0, dataLength);
                    return;
                }
                // The collected list from both pages is handed over and then cleared for the next
                // fuel download.
                AnalyzerDataProvider.AnalyzerData.FuelsAdd(_TemporaryFuels);
                _TemporaryFuels.Clear();
                switch (callerRequest.SessionPath)
                {
                    case e_AnalyzerSessionPath.Xml:
                        downloadRecordsRequestSDK(callerRequest.SessionPath);
                        return;
                    case e_AnalyzerSessionPath.Bootstrap:
                        BootstrapSpecialRequestsAlarms(callerRequest.SessionPath); // the bootstrap goes on as after the current fuel: alarms, operators, sensors
                        return;
                    case e_AnalyzerSessionPath.SerialNumber:
                        StatusChanged(LibSessionManager.ExitCode.Success, callerRequest, callerRequest.SessionPath);
                        return;
                    case e_AnalyzerSessionPath.Fuels:
                        _FuelsDownloadedResponse.Invoke(LibSessionManager.ExitCode.Success, callerRequest);
                        return;
                    default:
                        protocolActionFailed("SessionPath " + callerRequest.SessionPath, callerRequest);
                        return;
                }
            });
            request.ActionFail = protocolActionFailed;
            lastCopiedBytes = 0;
            // Blocks the calling thread for one second between the last page 1 reply and queuing
            // page 2.
            Thread.Sleep(1000);
            SSM_W("Fuels page 2 request: ", request.GetNextFrame());
            // Cleared so that the first page 2 reply sets its own frame total for the 50–100
            // progress range.
            _FuelFramesTotal = 0;
            AddRequest(request);
        }

        /// <summary>
        /// Fetches only the fuel selected in Configuration4. Combustible is 0-based; numbers above
        /// 32 select page 2 with a page-relative index. Combustible 34 becomes 35, which is page 2,
        /// index 3. Combustible 31 becomes 32, which stays on page 1 as index 32.
        /// </summary>
        protected virtual void CurrentFuelRequest(e_AnalyzerSessionPath sessionPath)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested)
                return;
            byte fuelNumber1Based = (byte)(AnalyzerDataProvider.AnalyzerData.Configuration4.Combustible + 1);
            Request request = Request.New(CommandConstants.FUEL_REQ(e_CommandPrivilege.OPERATOR, fuelNumber1Based > 32, fuelNumber1Based > 32 ? (byte)(fuelNumber1Based - 32) : fuelNumber1Based), "", sessionPath);
            request.Action = CurrentFuelResponse;
            request.ActionFail = protocolActionFailed;
            lastCopiedBytes = 0;
            AddRequest(request);
        }

        /// <summary>
        /// Expects the whole fuel in a single frame; any remaining frames end the session with a
        /// protocol failure. The parsed fuel is stored as the current fuel before the chain
        /// continues by session path.
        /// </summary>
        protected virtual void CurrentFuelResponse(byte[] rawData, Request callerRequest)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested)
                return;
            if (rawData == null)
            {
                protocolActionFailed("Current Fuel command: data is null", callerRequest);
                return;
            }
            ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 80, LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA, false], LanguageManager.Instance[LanguageMessages.CONNECTION_RETRIEVING_DATA, false]);
            SSM("Current fuel: ", rawData);
            ushort remainingFrames = rawData.GetRemainingFrames(_Comm.Family, _Comm.Layer);
            // A fuel record is 256 bytes, so more than one frame here means the reply is not the
            // expected single record.
            if (remainingFrames != 0)
            {
                protocolActionFailed("Current Fuel command length is wrong", callerRequest);
                return;
            }
            int length = CommandConstants.HEADER_LENGTH;
            int dataLength = rawData.GetDataLength(_Comm.Family, _Comm.Layer);
            // Uses the same 256-byte assembly as the page handlers. lastCopiedBytes was reset to 0
            // when the request was queued.
            while (dataLength + lastCopiedBytes >= 256)
            {
                if (lastCopiedBytes == 0)
                    buffer = new byte[256];
                Array.Copy(rawData, length, buffer, lastCopiedBytes, buffer.Length - lastCopiedBytes);
                dataLength -= buffer.Length - lastCopiedBytes;
                lastCopiedBytes = 0;
                length = rawData.Length - dataLength;
                Fuel fuel = new Fuel(buffer);
                fuel.Number = AnalyzerDataProvider.AnalyzerData.Configuration4.Combustible;
                AnalyzerDataProvider.AnalyzerData.FuelsAddCurrent(fuel);
            }
            // After the current fuel, the Xml chain downloads a snap if one was requested at
            // StartSessionXML, otherwise the record. SerialNumber ends with Success, and Bootstrap
            // continues with alarms and then operators.
            switch (callerRequest.SessionPath)
            {
                case e_AnalyzerSessionPath.Xml:
                    if (_Snap)
                    {
                        DownloadSnap(callerRequest.SessionPath);
                        return;
                    }

                    downloadRecordsRequestSDK(callerRequest.SessionPath);
                    return;
                case e_AnalyzerSessionPath.SerialNumber:
                    StatusChanged(LibSessionManager.ExitCode.Success, callerRequest, callerRequest.SessionPath);
                    return;
                case e_AnalyzerSessionPath.Bootstrap:
                    BootstrapSpecialRequestsAlarms(callerRequest.SessionPath);
                    return;
                default:
                    protocolActionFailed("Unidentified SessionPath request, " + callerRequest.SessionPath, callerRequest);
                    return;
            }
        }
        #endregion

        #region XmlInfoService
        protected virtual void DownloadInfoService()
        {
            if (_CancelTokenBootstrap.IsCancellationRequested)
                return;
            Request request = Request.New(CommandConstants.INFOSERVICE_ALL_REQ(e_CommandPrivilege.OPERATOR), "", e_AnalyzerSessionPath.InfoService);
            request.Action = infoserviceResponse;
            request.ActionFail = protocolActionFailed;
            AddRequest(request);
        }

        /// <summary>
        /// Stores a 512-byte info-service block and always reports on the InfoService path,
        /// whatever path the request carried. Null data or missing AnalyzerData ends silently.
        /// </summary>
        protected void infoserviceResponse(byte[] rawData, Request callerRequest)
        {
            if (rawData != null && AnalyzerDataProvider.AnalyzerData != null)
            {
                // A reply shorter than 512 bytes leaves the block all zeros, and it is still
                // stored.
                buffer = new byte[512];
                if (rawData.Length >= buffer.Length)
                    Array.Copy(rawData, CommandConstants.HEADER_LENGTH, buffer, 0, buffer.Length);
                AnalyzerDataProvider.AnalyzerData.InfoService = new InfoService(buffer);
                StatusChanged(LibSessionManager.ExitCode.Success, callerRequest, e_AnalyzerSessionPath.InfoService);
            }
        }
        #endregion

        #region RemoteLock
        /// <summary>
        /// Remote lock is followed by pump off and then the abstract configuration request, all on
        /// the same session path.
        /// </summary>
        protected void remoteLockRequest(e_AnalyzerSessionPath sessionPath)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested)
                return;
            Request request = Request.New(CommandConstants.REMOTE_LOCK, "", sessionPath).SetPrivilege(e_CommandPrivilege.OPERATOR, e_DeviceFamily.Analyzer, AnalyzerLayer);
            request.Action = (Request.Callback)((data, callerRequest) =>
            {
                if (_CancelTokenBootstrap.IsCancellationRequested)
                    return;
                if (data != null)
                    PumpOffRequest(callerRequest.SessionPath);
                else
                    protocolActionFailed("Request remote lock failed", callerRequest);
            });
            request.ActionFail = protocolActionFailed;
            AddRequest(request);
        }
        #endregion

        #region Pump
        /// <summary>
        /// PumpOffRequest and PumpOnRequest share PumpResponse, so both continue to the
        /// configuration request after a reply.
        /// </summary>
        protected void PumpOffRequest(e_AnalyzerSessionPath sessionPath)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested)
                return;
            Request request = Request.New(CommandConstants.PUMP_OFF, "", sessionPath).SetPrivilege(e_CommandPrivilege.OPERATOR, e_DeviceFamily.Analyzer, AnalyzerLayer);
            request.Action = PumpResponse;
            request.ActionFail = protocolActionFailed;
            AddRequest(request);
        }
        protected void PumpOnRequest(e_AnalyzerSessionPath sessionPath)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested)
                return;
            Request request = Request.New(CommandConstants.PUMP_ON, "", sessionPath).SetPrivilege(e_CommandPrivilege.OPERATOR, e_DeviceFamily.Analyzer, AnalyzerLayer);
            request.Action = PumpResponse;
            request.ActionFail = protocolActionFailed;
            AddRequest(request);
        }

        /// <summary>
        /// Any non-null reply counts as success; the content is not inspected.
        /// </summary>
        private void PumpResponse(byte[] data, Request callerRequest)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested)
                return;
            if (data != null)
            {
                // Blocks half a second before the configuration request is queued.
                Thread.Sleep(500);
                configurationRequest(callerRequest.SessionPath);
            }
            else
                protocolActionFailed("Request pump on/off failed", callerRequest);
        }
        #endregion

        #region Bootstrap Special Requests

        /// <summary>
        /// Bootstrap tail: alarms, then operators, then the abstract PlowExtRequest. Only this
        /// first step checks the bootstrap cancellation token.
        /// </summary>
        private void BootstrapSpecialRequestsAlarms(e_AnalyzerSessionPath sessionPath)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested)
                return;
            Request request = Request.New(CommandConstants.ALARMS_ALL_REQ, "", sessionPath).SetPrivilege(e_CommandPrivilege.OPERATOR, e_DeviceFamily.Analyzer, AnalyzerLayer);
            request.Action = BootstrapSpecialRequestsAlarmsResponse;
            request.ActionFail = protocolActionFailed;
            AddRequest(request);
        }

        private void BootstrapSpecialRequestsAlarmsResponse(byte[] data, Request callerRequest)
        {
            // Progress 85 is reported before the data check, so it is shown even when the reply is
            // null. With null data the chain stops and no status is reported, and StartBootstrap
            // then waits until its timeout.
            ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 85, LanguageManager.Instance[43, false], LanguageManager.Instance[43, false]);
            if (data != null && AnalyzerDataProvider.AnalyzerData != null)
            {
                buffer = new byte[512];
                if (data.Length >= buffer.Length)
                    Array.Copy(data, CommandConstants.HEADER_LENGTH, buffer, 0, buffer.Length);
                AnalyzerDataProvider.AnalyzerData.UpdateAlarms(buffer);
                BootstrapSpecialRequestsOperators(callerRequest.SessionPath);
            }
        }

        /// <summary>
        /// Operators are copied from a 512-byte block the same way as alarms. Null data or missing
        /// AnalyzerData stops the chain without reporting a status.
        /// </summary>
        private void BootstrapSpecialRequestsOperators(e_AnalyzerSessionPath sessionPath)
        {
            Request request = Request.New(CommandConstants.OPERATORS_ALL_REQ, "", sessionPath).SetPrivilege(e_CommandPrivilege.OPERATOR, e_DeviceFamily.Analyzer, AnalyzerLayer);
            request.Action = BootstrapSpecialRequestsOperatorsResponse;
            request.ActionFail = protocolActionFailed;
            AddRequest(request);
        }

        private void BootstrapSpecialRequestsOperatorsResponse(byte[] data, Request callerRequest)
        {
            if (data != null && AnalyzerDataProvider.AnalyzerData != null)
            {
                buffer = new byte[512];
                if (data.Length >= buffer.Length)
                    Array.Copy(data, CommandConstants.HEADER_LENGTH, buffer, 0, buffer.Length);
                AnalyzerDataProvider.AnalyzerData.Operators = new Operators(buffer);
                PlowExtRequest(callerRequest.SessionPath);
            }
        }
        #endregion

        /// <summary>
        /// Every chain step goes through here, which restarts the throughput measurement before
        /// handing the request to _Comm. avoidDuplicates is passed through unchanged.
        /// </summary>
        protected void AddRequest(Request cmd, bool avoidDuplicates = false)
        {
            _Bps = Stopwatch.StartNew();
            totalBytes = 0;
            _Comm.AddRequest(cmd, avoidDuplicates);
        }

        /// <summary>
        /// Single exit point for most sessions. It records the code in Status, attaches any
        /// exception to the request, then notifies the handler for the session path. A path with no
        /// case throws NotImplementedException.
        /// </summary>
        protected void StatusChanged(LibSessionManager.ExitCode exitCode, Request request, e_AnalyzerSessionPath sessionPath, Exception ex = null, H2PeriodicStats h2Stats = null)
        {
            Status = exitCode;
            // With no request, any exception is not attached to anything here.
            if (request != null)
                request.SetException(ex);
            switch (sessionPath)
            {
                case e_AnalyzerSessionPath.Xml:
                    Action<LibSessionManager.ExitCode> handlerXML = _StatusChangedXML;
                    if (handlerXML != null)
                        handlerXML(exitCode);
                    // The XML handler is cleared after one call, so a second StatusChanged on the
                    // Xml path notifies no one.
                    _StatusChangedXML = null;
                    break;
                case e_AnalyzerSessionPath.SerialNumber:
                case e_AnalyzerSessionPath.Bootstrap:
                    // Unblocks StartBootstrap. Clearing the field makes a later call on these
                    // paths a no-op.
                    if (semaphore != null)
                        semaphore.Release();
                    semaphore = null;
                    break;
                case e_AnalyzerSessionPath.DownloadSingleRecord:
                    Action<LibSessionManager.ExitCode, Request> downloadRecord1Response = _DownloadRecordSingleResponse;
                    if (downloadRecord1Response == null)
                        break;
                    downloadRecord1Response(exitCode, request);
                    break;
                case e_AnalyzerSessionPath.DownloadAllRecords:
                    Action<LibSessionManager.ExitCode, Request, bool> downloadRecordsAllResponse = _DownloadRecordsAllResponse;
                    if (downloadRecordsAllResponse != null)
                        downloadRecordsAllResponse(exitCode, request, downloadRegistryOnly);
                    // The flag is reset even when no callback is registered.
                    downloadRegistryOnly = false;
                    break;
                case e_AnalyzerSessionPath.Snap:
                    Action<LibSessionManager.ExitCode, H2PeriodicStats, Request> snapResponse = _SnapResponse;
                    if (snapResponse == null)
                        break;
                    snapResponse(exitCode, h2Stats, request);
                    break;
                case e_AnalyzerSessionPath.UpdateConfig:
                    Action<LibSessionManager.ExitCode, Request> configurationUpdatedResponse = _ConfigurationUpdatedResponse;
                    if (configurationUpdatedResponse == null)
                        break;
                    configurationUpdatedResponse(exitCode, request);
                    break;
                case e_AnalyzerSessionPath.Fuels:
                    Action<LibSessionManager.ExitCode, Request> fuelsDownloadedResponse = _FuelsDownloadedResponse;
                    if (fuelsDownloadedResponse == null)
                        break;
                    fuelsDownloadedResponse(exitCode, request);
                    break;
                case e_AnalyzerSessionPath.InfoService:
                    Action<LibSessionManager.ExitCode, Request> service = _InfoServiceDownloadedResponse;
                    if (service == null)
                        break;
                    service(exitCode, request);
                    break;
                case e_AnalyzerSessionPath.H2PeriodicCleanWaiting:
                case e_AnalyzerSessionPath.H2Periodic:
                    _H2PeriodicResponse?.Invoke(exitCode, h2Stats, request);
                    break;
                case e_AnalyzerSessionPath.H2DataLoggerPC:
                    _H2DataloggerPCResponse?.Invoke(false, 0, exitCode, request);
                    break;
                case e_AnalyzerSessionPath.H2DataLoggerPCAZWaiting:
                    _H2DataloggerPCAZWaitingResponse.Invoke(0, 0L, exitCode, request);
                    break;
                default:
                    throw new NotImplementedException("Unknown request (" + sessionPath);
            }
        }

        /// <summary>
        /// Finishes an export. An existing target file gives FileAlreadyExists and is never
        /// overwritten. With no target name, saver receives null. saver runs only when _XmlChanged
        /// is set, yet Success is still reported if it is not. A missing saver gives
        /// ErrorOnExportingFile.
        /// </summary>
        protected void checkFile(Func<string, string> saver, Request callerRequest)
        {
            if (!string.IsNullOrWhiteSpace(_XmlFilename))
            {
                // File.Exists is checked before saving, so only new files are written.
                if (File.Exists(_XmlFilename))
                    StatusChanged(LibSessionManager.ExitCode.FileAlreadyExists, callerRequest, callerRequest.SessionPath);
                else if (saver != null)
                {
                    try
                    {
                        // Saver exceptions are caught only in this branch and reported as
                        // ErrorOnSavingFile with the exception attached.
                        Action<string> xmlChanged = _XmlChanged;
                        if (xmlChanged != null)
                            xmlChanged(saver(_XmlFilename));
                        StatusChanged(LibSessionManager.ExitCode.Success, callerRequest, callerRequest.SessionPath);
                    }
                    catch (Exception ex)
                    {
                        StatusChanged(LibSessionManager.ExitCode.ErrorOnSavingFile, callerRequest, callerRequest.SessionPath, ex);
                    }
                }
                else
                    StatusChanged(LibSessionManager.ExitCode.ErrorOnExportingFile, callerRequest, callerRequest.SessionPath);
            }
            else if (saver != null)
            {
                // With no filename this branch has no try block, so a saver exception propagates
                // to the caller.
                Action<string> xmlChanged = _XmlChanged;
                if (xmlChanged != null)
                    xmlChanged(saver(null));
                StatusChanged(LibSessionManager.ExitCode.Success, callerRequest, callerRequest.SessionPath);
            }
            else
                StatusChanged(LibSessionManager.ExitCode.ErrorOnExportingFile, callerRequest, callerRequest.SessionPath);
        }

        /// <summary>
        /// Ends a session with ProtocolFailure and wraps reason in a new Exception. The periodic
        /// clean-waiting path also logs the original exception.
        /// </summary>
        protected void protocolActionFailed(string reason, Request request, Exception ex = null, H2PeriodicStats h2Stats = null)
        {
            if (request != null && request.SessionPath == e_AnalyzerSessionPath.H2PeriodicCleanWaiting)
            {
                E(ex, "Last periodic clean failed: {reason}", reason);
            }
            // A null request is routed to the Xml path, so the XML status handler receives these
            // failures.
            StatusChanged(LibSessionManager.ExitCode.ProtocolFailure, request, request == null ? e_AnalyzerSessionPath.Xml : request.SessionPath, new Exception(reason), h2Stats);
        }

        /// <summary>
        /// Like protocolActionFailed but with a caller-chosen exit code. request must not be null,
        /// since its path is read directly.
        /// </summary>
        protected void protocolActionFailedWithStatus(LibSessionManager.ExitCode exitcode, string reason, Request request)
        {
            StatusChanged(exitcode, request, request.SessionPath, new Exception(reason));
        }

        #region SSM

        /// <summary>
        /// Logs with the calling member's name and the current throughput, and counts raw's length
        /// toward that throughput.
        /// </summary>
        protected void SSM(string message, byte[] raw = null, [CallerMemberName] string caller = nameof(SSM))
        {
            if (raw != null)
                totalBytes += raw.Length;
            Logger.DS(caller + Bps + ": " + message, raw, 14);
        }

        /// <summary>
        /// Error-level variant of SSM; it also counts raw toward throughput and passes the
        /// exception to the logger.
        /// </summary>
        protected void SSM_ERR(string message, byte[] raw = null, Exception ex = null, [CallerMemberName] string caller = nameof(SSM_ERR))
        {
            if (raw != null)
                totalBytes += raw.Length;
            Logger.ES(caller + Bps + ": " + message, raw, ex);
        }
        protected void SSM_W(string message, byte[] raw = null, [CallerMemberName] string caller = nameof(SSM_W))
        {
            if (raw != null)
                totalBytes += raw.Length;
            Logger.WS(caller + Bps + ": " + message, raw, 14);
        }

        #endregion

        #region Serilog Wrappers

        /// <summary>
        /// Prefixes templates with "MDL: " so these entries can be told apart from the SSM session
        /// logs.
        /// </summary>
        protected void V(string template, params object[] props)
        {
            Logger.V("MDL: " + template, props);
        }

        protected void E(Exception ex, string template, params object[] props)
        {
            Logger.E(ex, "MDL: " + template, props);
        }
        #endregion

        #region Utility

        /// <summary>
        /// Thin pass-through to Utility.Stringify with the same optional cut.
        /// </summary>
        protected string Stringify(byte[] raw, int? cut = null)
        {
            return Utility.Stringify(raw, cut);
        }

        private string waitingMsg = "";

        /// <summary>
        /// Used as the error sink for ToChemistDLModeEnum; messages are logged under the
        /// ChemistExtensions caller name.
        /// </summary>
        private void LogE(string message)
        {
            SSM_ERR(message, null, null, nameof(ChemistExtensions));
        }

        #endregion
    }
}
