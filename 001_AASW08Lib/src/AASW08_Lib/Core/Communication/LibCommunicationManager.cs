/*
 * Runs request and reply traffic with a device over an IVCom link, using two background loops that
 * share this object's fields. Callers queue Request objects. QueueRequest appends CRCs,
 * COBS-encodes the frames when the family and layer use COBS, and fills in default timeout and
 * retries. The write loop takes one request at a time, sends its next frame or a pending ACK
 * frame, and times the reply with _ackStopwatch. The VCom receive callback stores raw chunks in
 * _readBuffer. The read loop joins those chunks, splits them into frames, decodes them and checks
 * each CRC, then acknowledges, completes or fails the current request. Connect must run before
 * anything is queued, because it creates the queue and buffer and starts both loops; Stop cancels
 * the loops and drops the queue.
 */
using MITEVEX.Lang;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace AASW08_Lib.Core.Communication
{
    /// <summary>
    /// Service to manage serial port communication with devices.
    /// </summary>
    public class LibCommunicationManager
    {
        #region |  PRIVATE VARIABLES  |

        /// <summary>
        /// IsAlive, IsPingable, Errors and PrintBleSupported tolerate this being null. Layer,
        /// Status, IsOpen, CurrentDevice and every log helper dereference it directly.
        /// </summary>
        private IVCom _vcom;
        private CommunicationEnums.e_DeviceFamily _deviceFamily;

        /// <summary>
        /// The read loop sets this while it splits and parses frames and clears it in its finally
        /// block. The write loop refuses to send while it is true, so a new frame is not written
        /// while a reply is being handled.
        /// </summary>
        private bool _isReading;

        /// <summary>
        /// Set by Connect. QueueRequest writes it into requests whose timeout is zero, and every
        /// reset of request state restores _currentTimeoutMs to it.
        /// </summary>
        private int _defaultTimeoutMs;
        /// <summary>
        /// Timeout of the request in flight. PeekNextRequest takes it from the request when it is
        /// positive. The write loop resends or fails once the stopwatch passes this many
        /// milliseconds.
        /// </summary>
        private int _currentTimeoutMs;
        /// <summary>
        /// When true, LogDebug writes nothing and LogVerbose passes an extra argument to the
        /// logger.
        /// </summary>
        private bool _xamarin;

        /// <summary>
        /// Set by Connect. QueueRequest substitutes it for a request's zero retries, and every
        /// reset restores _currentRetries to it.
        /// </summary>
        private int _defaultRetries;
        /// <summary>
        /// Send limit for the current request. After a timeout, the write loop fails the request
        /// once _attempts has reached this value.
        /// </summary>
        private int _currentRetries;

        /// <summary>
        /// Created up front so that Stop and the catch blocks in Connect can cancel it even before
        /// any loop has started. Connect replaces it with a new source each time it starts the
        /// loops, because a cancelled source stays cancelled.
        /// </summary>
        private CancellationTokenSource _stopRequested = new CancellationTokenSource();
        /// <summary>
        /// Null means nothing is awaiting a reply; non-null means a frame was sent and is being
        /// timed. The read loop restarts it on every batch of incoming data, so the timeout
        /// measures silence since the last data rather than the whole reply.
        /// </summary>
        private Stopwatch _ackStopwatch;

        /// <summary>
        /// Pending requests, head first, guarded by RequestQueueLock. It is null before Connect and
        /// after Stop, and QueueRequest treats null as not connected.
        /// </summary>
        private List<Request> _requestQueue;
        /// <summary>
        /// The request currently being sent or awaiting its reply. It is taken out of the queue
        /// when it becomes current, so queue operations no longer see it.
        /// </summary>
        private Request _currentRequest;
        /// <summary>
        /// Raw chunks added by OnReceivedData. The read loop drains all of them at once under
        /// ReadBufferLock.
        /// </summary>
        private List<byte[]> _readBuffer;
        /// <summary>
        /// Sends made for the current request; it is incremented before each write. Code that must
        /// stop further resends sets it equal to _currentRetries.
        /// </summary>
        private int _attempts;

        /// <summary>
        /// Pause between read loop passes, fixed in the constructor from family and layer.
        /// </summary>
        private int _decodeSleepTimeMs;
        /// <summary>
        /// Pause after each write and again at the end of every write loop pass.
        /// </summary>
        private int _writeSleepTimeMs;
        /// <summary>
        /// Extra pause before writing a request frame; ACK frames skip it, and zero disables it.
        /// </summary>
        private int _intraCommandSendDelayMs;

        /// <summary>
        /// Non-null only while Connect waits for the VCom to leave the Opening state.
        /// OnStatusChanged releases it, and Connect's finally block sets it back to null.
        /// </summary>
        private SemaphoreSlim _connectSemaphore;
        private Task _writeTask;
        private Task _readTask;

        /// <summary>
        /// Interpacket delay. It starts at 30 ms and SlowDownBlastRate raises it to 200 and then
        /// 400; nothing in this class lowers it again.
        /// </summary>
        private ushort _bleBlastInterpacketSleepTimeMs = 30;

        /// <summary>
        /// Static, so all instances share this lock, just as they share RequestQueueLock and
        /// RequestStateLock.
        /// </summary>
        private static object ReadBufferLock = new object();
        /// <summary>
        /// Optional. When set, every exception caught in the write loop reports
        /// COMPortConnectionError to it.
        /// </summary>
        private LibSessionManager _sessionManager;
        #endregion

        /// <summary>
        /// Invoked by the write loop after each write. ACK frames pass FrameAckRaw and request
        /// frames pass Command.
        /// </summary>
        private Action<byte[]> _dataSentForLogging;
        /// <summary>
        /// [OBs] Action called when data are sent
        /// </summary>
        [Obsolete]
        public Action<byte[]> DataSentForLogging { private get { return _dataSentForLogging; } set { _dataSentForLogging = value; } }

        /// <summary>
        /// Invoked by the read loop with each CRC-valid frame, with its two CRC bytes removed.
        /// </summary>
        private Action<byte[]> _dataReceivedForLogging;
        /// <summary>
        /// [OBs] Action called when data are received
        /// </summary>
        [Obsolete]
        public Action<byte[]> DataReceivedForLogging { private get { return _dataReceivedForLogging; } set { _dataReceivedForLogging = value; } }
        /// <summary>
        /// Check if serialport is alive. If not it needs to close done and create a new instance
        /// </summary>
        public bool IsAlive => _vcom?.IsAlive ?? false;

        /// <summary>
        /// Check if serialport is pingable. If not it needs to close done and create a new instance
        /// </summary>
        public bool IsPingable => _vcom?.IsPingable ?? false;

        /// <summary>
        /// VCom Layer
        /// </summary>
        public e_VComLayer Layer => _vcom.Layer;

        /// <summary>
        /// Protocol Family
        /// </summary>
        public CommunicationEnums.e_DeviceFamily Family => _deviceFamily;

        /// <summary>
        /// VCom Status
        /// </summary>
        public e_VComStatus Status => _vcom.Status;

        /// <summary>
        /// VCom Error trace
        /// </summary>
        public e_VComErrors? Errors => _vcom?.Errors;

        /// <summary>
        /// VCom BLE
        /// </summary>
        public bool PrintBleSupported => _vcom?.PrintBleSupported ?? false;

        /// <summary>
        /// Get BLE Blast interpacket delay time. Default to 30 ms.
        /// </summary>
        public ushort BLE_BLAST_INTERPACKET_SLEEP_TIME_MS { get => _bleBlastInterpacketSleepTimeMs; private set => _bleBlastInterpacketSleepTimeMs = value; }

        /// <summary>
        /// VCom IsOpen Flag.It defines whether it is open.
        /// </summary>
        public bool IsOpen => _vcom.IsOpen;

        /// <summary>
        /// Return the current selected serial port monitored by the class.
        /// </summary>
        public string CurrentDevice => _vcom.CurrentDevice;

        //--------------------------------------------------------------------------/
        #region |  CONSTRUCTOR  |

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="vcomService">IVComService service from SW.VCOM reference package or any IVCOM service to setup the communication for the class</param>
        /// <param name="deviceFamily">Protocol family</param>
        /// <param name="intraCommandSendDelayMs">Delay time in ms for intra command sending</param>
        public LibCommunicationManager(IVCom vcomService, CommunicationEnums.e_DeviceFamily deviceFamily, int intraCommandSendDelayMs = 0)
        {
            // The VCom is assigned first because the Layer property used below reads it.
            _vcom = vcomService;
            // Assigning replaces whatever callbacks the VCom held before, so the manager
            // constructed last on a given IVCom receives its data and status events.
            _vcom.ReceivedData = OnReceivedData;
            _vcom.StatusChanged = OnStatusChanged;
            _deviceFamily = deviceFamily;

            // Both sleep times are computed once here from Family and Layer and are not recomputed
            // later. This is why _deviceFamily must be assigned before this point.
            _decodeSleepTimeMs = CommunicationUtils.ProtocolDecodeSleepTime(Family, Layer);
            _writeSleepTimeMs = CommunicationUtils.ProtocolWriteSleepTime(Family, Layer);

            _intraCommandSendDelayMs = intraCommandSendDelayMs;
        }

        #endregion
        //--------------------------------------------------------------------------/


        //--------------------------------------------------------------------------/
        #region |  VCOM CONTROL  |

        /// <summary>
        /// Get the list of all valid serial ports.<br />
        /// </summary>
        /// <param name="timeoutMs">Amount of time to search for available serial ports. Setting this to zero will cause the function to retun immediately. Usually used combined with the next paramenter when you are only looking for one or two serial ports and you have opened a connection before.</param>
        /// <param name="deviceFound">Call this function every time a new device is found.</param>
        /// <returns>0 on successful start operation (use the event or IsScanning to determine when finished), >0 otherwise - Use ScanLastError to get error description.</returns>
        public int GetPorts(int timeoutMs, Action<string> deviceFound)
        {
            // Replaces any earlier device callback. The result is ScanStart's return value, passed
            // through unchanged.
            _vcom.DeviceFound = deviceFound;

            return _vcom.ScanStart(timeoutMs);
        }

        /// <summary>
        /// This connect to a serial port. Once connected, you must listen to the events.
        /// </summary>
        /// <param name="portName">This can be generated by the serial port network manager class.</param>
        /// <param name="scanTimeoutMs">VCom timeout in ms that determines how much time the scan should run before attempting to connect to serial port.</param>
        /// <param name="connectTimeoutMs">VCom timeout in ms that determines how much time to wait before canceling an "on-going" connection attempt.</param>
        /// <param name="serialPortRWTiemoutMs">Maximum delay of reading from a serial port during a limited period of time.</param>
        /// <param name="vcomCommansdWriteRetriesDefault">Number of retries to attempt to retrieve the response for a command sent.</param>
        /// <param name="vcomCommandsWriteReplayDefaultTimeoutMs">Maximum amount of time waiting for a response for a command sent.</param>
        /// <param name="cancellationToken">This is used to cancel this connection attempt.</param>
        /// <param name="xamarin">Tell the lib to use xamarin functionality</param>
        /// <param name="lsm">LibSessionManger option, necessary only for CORe Platform session context</param>
        public async Task<int> Connect(string portName, int scanTimeoutMs, int connectTimeoutMs, int serialPortRWTiemoutMs, int vcomCommansdWriteRetriesDefault, int vcomCommandsWriteReplayDefaultTimeoutMs, CancellationToken cancellationToken = default, bool xamarin = false, LibSessionManager lsm = null)
        {
            try
            {
                LogVerbose(true, $"LIB CM: Connection started @ {portName}{Environment.NewLine}Current: {_vcom.CurrentDevice}{Environment.NewLine}Status: {_vcom.Status.ToString()}{Environment.NewLine}Connect: {connectTimeoutMs}ms{Environment.NewLine}Retries: {vcomCommansdWriteRetriesDefault}{Environment.NewLine}Timeout: {vcomCommandsWriteReplayDefaultTimeoutMs}ms{Environment.NewLine}Xamarin: {xamarin}{Environment.NewLine}LSM: {lsm?.ToString()}");

                // Clears leftovers from a previous session without failing them. Before the first
                // Connect the queue is null, so this only logs a warning and clears the buffers.
                ResetQueue("connection start", false);

                _defaultRetries = vcomCommansdWriteRetriesDefault;
                _defaultTimeoutMs = vcomCommandsWriteReplayDefaultTimeoutMs;
                _xamarin = xamarin;
                _sessionManager = lsm;

                // The link is opened when no other Connect is waiting and the VCom is neither open
                // nor opening, or when a different port is requested. Reconnecting to the device
                // that is already open skips straight to restarting the loops.
                if ((_connectSemaphore == null && _vcom.Status != e_VComStatus.Open && _vcom.Status != e_VComStatus.Opening) || _vcom.CurrentDevice != portName)
                {
                    // Initial count 0 and maximum 1, so the wait below blocks until
                    // OnStatusChanged releases it once.
                    _connectSemaphore = new SemaphoreSlim(0, 1);

                    // A non-zero code from ConnectStart is returned as is. Connect's own codes are
                    // 0x100 and above.
                    int _result = _vcom.ConnectStart(portName, scanTimeoutMs, connectTimeoutMs, serialPortRWTiemoutMs);
                    if (_result != 0)
                    {
                        LogError(true, $"Error at vcom connect : {_result}");
                        return _result;
                    }

                    // Example: connectTimeoutMs 5000 gives a 6000 ms wait, one second beyond the
                    // VCom's own connect timeout. If the token is cancelled, WaitAsync throws
                    // OperationCanceledException, which maps to 0x102 below.
                    int _waitTimeMs = connectTimeoutMs + 1000;
                    if (!await _connectSemaphore.WaitAsync(_waitTimeMs, cancellationToken))
                    {
                        LogError(true, $"Cancellation requested during vcom.connectStart, check if device drivers / hardware are installed. Waited => {_waitTimeMs}");
                        // 0x100 means no status other than Opening arrived within the wait.
                        return 0x100;
                    }

                    // The semaphore is released on any status other than Opening, including
                    // failures, so the outcome must be checked again here.
                    if (_vcom.Status != e_VComStatus.Open)
                    {
                        LogError(true, $"Error at vcom open, device status : {_vcom.Status.ToString()}");
                        return 0x103;
                    }
                }
                else
                    LogError(true, $"Connect operation on already open VCOM and for same device. Device status : {_vcom.Status.ToString()}");

                // Ends loops left from a previous Connect without closing the link just opened. It
                // also nulls the queue and buffer, which are recreated right below.
                Stop(false);

                _requestQueue = new List<Request>();
                _currentRequest = null;
                _readBuffer = new List<byte[]>();
                _ackStopwatch = null;
                _currentTimeoutMs = _defaultTimeoutMs;
                _currentRetries = _defaultRetries;
                _attempts = 0;

                _vcom.ClearBuffer();

                // Both loops capture this local source's token. A later Connect replacing the
                // field does not change which token the running loops watch; Stop cancels whatever
                // source the field holds at the time.
                var stopRequested = _stopRequested = new CancellationTokenSource();
                _readTask = Task.Run(() => ReadTask(stopRequested.Token));
                _writeTask = Task.Run(() => WriteTask(stopRequested.Token));

                return 0;
            }
            catch (OperationCanceledException)
            {
                // Cancels the source of any loops still running from an earlier Connect. Those
                // tasks are neither waited for nor cleared here.
                _stopRequested.Cancel();
                LogError(true, "Communication manager tasks canceled @ connect before os open");
                return 0x102;
            }
            catch (Exception ex)
            {
                _stopRequested.Cancel();
                LogError(true, "Communication manager error @ connect before os open", null, ex);
                return 0x101;
            }
            finally
            {
                // Runs on every exit path. Later status changes therefore cannot release a stale
                // semaphore, and the next Connect's check sees null.
                _connectSemaphore = null;
            }
        }

        /// <summary>
        /// Stop the tasks associated to the communication manager
        /// </summary>
        public void Stop(bool disconnectVcom = true)
        {
            LogVerbose(true, $"Stopping LibCM, disconnect vcom : {disconnectVcom}");

            // Both loops poll this token, so each exits at its next check, which can come after
            // its current sleep or write.
            _stopRequested.Cancel();

            if (_writeTask != null)
            {
                try
                {
                    // Waits at most 500 ms per loop. A loop that is still running is only logged,
                    // and the field is cleared either way.
                    if (!_writeTask.Wait(500))
                    {
                        LogError(true, "Write loop did not end in 500 ms");
                    }
                }
                catch (Exception ex)
                {
                    LogError(true, "General error in write loop", null, ex);
                }

                _writeTask = null;
            }

            if (_readTask != null)
            {
                try
                {
                    if (!_readTask.Wait(500))
                    {
                        LogError(true, "Read loop did not end in 500 ms");
                    }
                }
                catch (Exception ex)
                {
                    LogError(true, "General error in read loop", null, ex);
                }

                _readTask = null;
            }

            // Connect passes false so the link it has just opened stays up.
            if (disconnectVcom)
                _vcom.ConnectStop();

            // With the queue and buffer null, QueueRequest refuses new requests and OnReceivedData
            // drops data until the next Connect. Requests still queued are discarded without Fail
            // being called.
            _currentRequest = null;
            _requestQueue = null;
            _readBuffer = null;
            _attempts = 0;

            GC.Collect();

            LogVerbose(true, $"Stopped");
        }

        /// <summary>
        /// Insert an INTERRUPT request into the communication manager
        /// </summary>
        /// <param name="cmd">request to add into the queue</param>
        /// <param name="cancellationToken">cancellation token object to cancel the operation</param>
        /// <param name="avoidDuplicates">if an identical request is in the queue the add will be canceled and no further action will be processed</param>
        /// <param name="position">fix insertion position if the rule should not be the next</param>
        /// <returns>true for successful, false aborted</returns>
        public async Task<bool> AddRequestAsync(Request cmd, CancellationToken cancellationToken, bool avoidDuplicates = false, int? position = null)
        {
            try
            {
                // Only requests flagged async can be awaited here; others must go through
                // AddRequest.
                if (!cmd.IsAsync)
                {
                    LogError(false, "Request is not flagged as async, unable to wait for it");
                    return false;
                }

                // QueueRequest replaces zero TimeoutMs and Retries with the defaults before the
                // wait time below is computed.
                QueueRequest(cmd, avoidDuplicates, position);

                // Example: Retries 3 and TimeoutMs 1000 give 4000 ms, while the write loop makes
                // at most 3 sends before failing the request.
                int _waitTimeMs = (cmd.Retries + 1) * cmd.TimeoutMs;

                bool _completed = await cmd.WaitAsync(_waitTimeMs, cancellationToken).ConfigureAwait(false);

                if (!_completed)
                    LogError(false, string.Format("Async request not completed in {0}ms, retries : {1}, timeout : {2}ms", _waitTimeMs, cmd.Retries, cmd.TimeoutMs));

                // Finishing within the wait is not enough; the request's own Success check for
                // this family and layer must also pass.
                return _completed && cmd.Success(Family, Layer).Item1;
            }
            catch (OperationCanceledException ex)
            {
                LogError(false, "Async request canceled", null, ex);
                return false;
            }
        }

        /// <summary>
        /// Insert an INTERRUPT request into the communication manager
        /// </summary>
        /// <param name="cmd">request to add into the queue</param>
        /// <param name="avoidDuplicates">if an identical request is in the queue the add will be canceled and no further action will be processed</param>
        public void AddRequest(Request cmd, bool avoidDuplicates = false)
        {
            // The caller learns the outcome only through the request object itself.
            QueueRequest(cmd, avoidDuplicates, null);
        }

        private void QueueRequest(Request cmd, bool avoidDuplicates = false, int? position = null)
        {
            // A request whose first frame is empty is dropped with only a log entry.
            // AddRequestAsync still goes on to wait for it.
            if (cmd.GetNextFrameOriginal().Length == 0)
            {
                LogError(false, "Unable to queue a request without frames");
                return;
            }

            if (_requestQueue == null)
            {
                LogError(false, "Unable to queue a request, the communication manager is not connected");
                return;
            }

            LogVerbose(false, $"Queueing at {position} with linkTimeout : {cmd.TimeoutMs}, linkRetries : {cmd.Retries}", cmd.GetNextFrameOriginal());

            // CRCs are appended using the request's CRCAddon for this family and layer. The result
            // feeds only the COBS branch; without COBS, the frames are set from FramesOriginal.
            List<byte[]> _frames = CommunicationUtils.AppendCRC(cmd.FramesOriginal, cmd.CRCAddon, Family, Layer);

            if (CommunicationUtils.HasCOBSEncoding(Family, Layer))
                cmd.SetFrames(CommunicationUtils.EncodeCOBS(_frames, true));
            else
                cmd.SetFrames(cmd.FramesOriginal);

            _frames.Clear();
            _frames = null;

            // Zero means "use the Connect defaults". PeekNextRequest later adopts the request's
            // values only when they are positive.
            if (cmd.TimeoutMs == 0)
            {
                cmd.TimeoutMs = _defaultTimeoutMs;
                LogVerbose(false, $"GC Adding link timeout at {position} : {cmd.TimeoutMs}ms, retries : {cmd.Retries}", cmd.GetNextFrame());
            }

            if (cmd.Retries == 0)
            {
                cmd.Retries = _defaultRetries;
                LogVerbose(false, $"GC Adding link retries at {position} : {cmd.TimeoutMs}ms, retries : {cmd.Retries}", cmd.GetNextFrame());
            }

            bool _alreadyQueued = false;

            // Duplicates are matched on the exact bytes of the next frame. Failing to get the lock
            // within 500 ms throws instead of queuing.
            if (avoidDuplicates)
            {
                if (!SafeLock(RequestQueueLock, 500, () => _alreadyQueued = IsAlreadyQueued(cmd)))
                    throw new Exception("GC Unable to release request semaphore");
            }

            if (!_alreadyQueued)
                if (!SafeLock(RequestQueueLock, 500, () => InsertRequest(cmd, position)))
                    throw new Exception("GC Unable to release request semaphore");
        }

        private bool IsAlreadyQueued(Request cmd)
        {
            if (_requestQueue == null)
            {
                LogWarning(false, "Queue is null on duplicate check");
                return false;
            }

            // Comparison starts at index 1. Example: in queue [A, B], a new copy of B is reported
            // as a duplicate, but a new copy of A is not.
            for (int i = 1; i < _requestQueue.Count; i++)
                if (_requestQueue[i].GetNextFrame().SequenceEqual(cmd.GetNextFrame()))
                {
                    LogWarning(false, $"Commad already on queue", _requestQueue[i].GetNextFrame());
                    return true;
                }

            return false;
        }

        private void InsertRequest(Request cmd, int? position)
        {
            if (_requestQueue == null)
            {
                LogWarning(false, "Queue is null on insert");
                return;
            }

            // Position is an index into the pending queue and does not count the request in
            // flight. Example: position 1 in a queue of 3 makes the request second; position 1 in
            // a queue of 1, or no position, appends it.
            if (position.HasValue && position.Value < _requestQueue.Count)
            {
                LogWarning(false, $"Inserting async burst at {position} in a queue size of {_requestQueue.Count}");
                _requestQueue.Insert(position.Value, cmd);
            }
            else
                _requestQueue.Add(cmd);

            LogVerbose(false, "Queued", cmd.GetNextFrame());
        }

        /// <summary>
        /// Clear any pending command and optionally fail the commands
        /// </summary>
        /// <param name="caller">name of the requester, used in the log</param>
        /// <param name="throwFailCallback">true will fail all commands</param>
        public void ResetQueue(string caller, bool throwFailCallback)
        {
            try
            {
                // FailQueuedRequests already removes every entry. ClearRequestQueue below empties
                // the list if that step was cut short by an exception or a lock timeout.
                if (!SafeLock(RequestQueueLock, 500, () => FailQueuedRequests(caller, throwFailCallback)))  //SEMAPHORE!!!!
                    throw new Exception("GC Unable to reset request queue due to unreleased semaphore, this is bad!");
            }
            catch (Exception ex)
            {
                LogError(false, $"Reset Queue error as requested from <{caller}> : Unable to release COM semaphore, this is bad!", null, ex);
            }
            SafeLock(RequestQueueLock, 500, ClearRequestQueue);  //SEMAPHORE!!!!

            SafeLock(ReadBufferLock, 100, () => _readBuffer?.Clear());  //SEMAPHORE!!!!

            // The request in flight stays in _currentRequest. Because _ackStopwatch becomes null,
            // the write loop sends it again on its next pass, with _attempts unchanged and the
            // default timeout rather than the request's own.
            _vcom.ClearBuffer();

            _ackStopwatch = null;

            _currentTimeoutMs = _defaultTimeoutMs;
            _currentRetries = _defaultRetries;

            LogVerbose(true, $"Reset Queue requested from <{caller}>");
        }

        private void FailQueuedRequests(string caller, bool throwFailCallback)
        {
            if (_requestQueue == null)
            {
                LogWarning(true, "Queue is null on reset");
                return;
            }

            // Removes entries from the head one at a time, calling Fail first when requested. Null
            // entries are removed without a call.
            while (_requestQueue.Count > 0)
            {
                Request _request = _requestQueue[0];

                if (throwFailCallback)
                {
                    LogError(true, "Failing queued request on reset");

                    _request?.Fail($"Queue reset requested from {caller}");
                }

                _requestQueue.RemoveAt(0);
            }
        }

        private void ClearRequestQueue()
        {
            if (_requestQueue == null)
            {
                LogWarning(true, "Queue is null on clear");
                return;
            }

            if (_requestQueue.Count > 0)
            {
                _requestQueue.Clear();
                LogWarning(false, "Queue cleared");
            }
        }

        #region build output 
        private string GetStatusMessage()
        {
            string dataDump = "";

            // WaitingAck shows whether _ackStopwatch exists, that is, whether a sent frame is
            // still being timed.
            string _status = $"Queue: {_requestQueue?.Count.ToString()}, WaitingAck: {(_ackStopwatch != null ? "TRUE" : "FALSE")}";

            return dataDump + _status;
        }
        #endregion
        /// <summary>
        /// Check the length of a device to use different types of formatting strings based on the platform or XAM version requirements
        /// </summary>
        private string GetPaddedCurrentDevice()
        {
            e_VComLayer _layer = _vcom.Layer;


            // Network and NetworkNoPing device names are padded to 22 characters and all other
            // layers to 6, so log prefixes line up per layer; PadRight never shortens longer
            // names.
            foreach (e_VComLayer _l in new e_VComLayer[] { e_VComLayer.Network, e_VComLayer.NetworkNoPing })
                if (_layer == _l)
                    return this.CurrentDevice.PadRight(22);


            return this.CurrentDevice.PadRight(6);
        }
        /// <summary>
        /// Output VERBOSE log 
        /// </summary>
        /// <param name="TaskType">Agent type given by any active loop in the class, true write loop, false read loop</param>
        /// <param name="Message">Message to the log tool</param>
        /// <param name="Data">Serial data to the log tool</param>
        /// <param name="caller">The caller line to log</param>
        private void LogVerbose(bool TaskType, string Message, byte[] Data = null, [CallerMemberName] string caller = "LIB")
        {
            // The header fields Pos and At carry _currentRetries and _currentTimeoutMs, next to
            // the attempt count and queue state.
            Logger.IS($"AASW08 Lib ({Status.ToString().PadRight(10)}" +
                $" in {Layer.ToString()}" +
                $" w.{(TaskType ? "Write" : "Read")}){Environment.NewLine}" +
                $"{GetStatusMessage()}{Environment.NewLine}" +
                $"Attempt: {_attempts.ToString()}{Environment.NewLine}" +
                $"Pos: {_currentRetries.ToString()}{Environment.NewLine}" +
                $"At: {_currentTimeoutMs.ToString()}ms"
                + $"{Environment.NewLine}Message: {Message}",
               Data,
               _xamarin ? new int?(16) : null,
               $"{"LIB-"}{GetPaddedCurrentDevice()}{"->"}{caller}");
        }

        /// <summary>
        /// Output DEBUG log 
        /// </summary>
        /// <param name="TaskType">Agent type given by any active loop in the class, true write loop, false read loop</param>
        /// <param name="Message">Message to the log tool</param>
        /// <param name="Data">Serial data to the log tool</param>
        /// <param name="caller">The caller line to log</param>
        private void LogDebug(bool TaskType, string Message, byte[] Data = null, [CallerMemberName] string caller = "LIB")
        {
            // Debug output is dropped entirely when Connect was called with xamarin true.
            if (_xamarin)
                return;

            Logger.DS($"AASW08 Lib ({Status.ToString().PadRight(10)}" +
                $" in {Layer.ToString()}" +
                $" w.{(TaskType ? "Write" : "Read")}){Environment.NewLine}" +
                $"{GetStatusMessage()}{Environment.NewLine}" +
                $"Attempt: {_attempts.ToString()}{Environment.NewLine}" +
                $"Pos: {_currentRetries.ToString()}{Environment.NewLine}" +
                $"At: {_currentTimeoutMs.ToString()}ms"
                + $"{Environment.NewLine}Message: {Message}",
               Data,
               null,
               $"{"LIB-"}{GetPaddedCurrentDevice()}{"->"}{caller}");
        }

        /// <summary>
        /// Output WARNING log
        /// </summary>
        /// <param name="TaskType">Agent type given by any active loop in the class, true write loop, false read loop</param>
        /// <param name="Message">Message to the log tool</param>
        /// <param name="Data">Serial data to the log tool</param>
        /// <param name="caller">The caller line to log</param>
        private void LogWarning(bool TaskType, string Message, byte[] Data = null, [CallerMemberName] string caller = "LIB")
        {
            Logger.WS($"AASW08 Lib ({Status.ToString().PadRight(10)}" +
                $" in {Layer.ToString()}" +
                $" w.{(TaskType ? "Write" : "Read")}){Environment.NewLine}" +
                $"{GetStatusMessage()}{Environment.NewLine}" +
                $"Attempt: {_attempts.ToString()}{Environment.NewLine}" +
                $"Pos: {_currentRetries.ToString()}{Environment.NewLine}" +
                $"At: {_currentTimeoutMs.ToString()}ms"
                + $"{Environment.NewLine}Message: {Message}",
               Data,
               null,
               $"{"LIB-"}{GetPaddedCurrentDevice()}{"->"}{caller}");
        }

        /// <summary>
        /// Output ERROR log
        /// </summary>
        /// <param name="TaskType">Agent type given by any active loop in the class, true write loop, false read loop</param>
        /// <param name="Message">Message to the log tool</param>
        /// <param name="Data">Serial data to the log tool</param>
        /// <param name="ex">Exception to the log tool</param>
        /// <param name="caller">The caller line to log</param>
        private void LogError(bool TaskType, string Message, byte[] Data = null, Exception ex = null, [CallerMemberName] string caller = "LIB")
        {
            Logger.ES($"AASW08 Lib ({Status.ToString().PadRight(10)}" +
                $" in {Layer.ToString()}" +
                $" w.{(TaskType ? "Write" : "Read")}){Environment.NewLine}" +
                $"{GetStatusMessage()}{Environment.NewLine}" +
                $"Attempt: {_attempts.ToString()}{Environment.NewLine}" +
                $"Pos: {_currentRetries.ToString()}{Environment.NewLine}" +
                $"At: {_currentTimeoutMs.ToString()}ms"
                + $"{Environment.NewLine}Message: {Message}",
               Data,
               ex,
               $"{"LIB-"}{GetPaddedCurrentDevice()}{"->"}{caller}");
        }

        /// <summary>
        /// Semaphore for a given object
        /// </summary>
        /// <param name="s">semaphore object</param>
        /// <param name="timeoutMs">timeout after which the method will disengage</param>
        /// <param name="action">action to execute in the loop, it should be brief (execution should not exceed timeout value)</param>
        /// <returns>true when the operation exits the loop before the timeout value</returns>
        private bool SafeLock(object s, int timeoutMs, Action action)
        {
            // All locking in this class goes through this wrapper, with per-call timeouts of 10,
            // 100 or 500 ms.
            return Utility.SafeLocker(s, timeoutMs, action);
        }

        #endregion

        // VCOM EVENTS --------------------------------------------------------------/
        #region VCOM EVENTS

        /// <summary>
        /// SerialPort new data event
        /// </summary>
        /// <param name="data">The full serialport buffer</param>
        private void OnReceivedData(byte[] data)
        {
            try
            {
                LogDebug(true, $"Data received, read queue size : {_readBuffer?.Count}, poll counter : {_ackStopwatch?.ElapsedMilliseconds.ToString("N0")}ms", data);

                // Data arriving before Connect or after Stop is dropped, because the buffer is
                // null then.
                if (_readBuffer == null)
                    LogWarning(true, "Read buffer is null, received data dropped", data);
                else if (!SafeLock(ReadBufferLock, 10, () => { _readBuffer.Add(data); }))  //SEMAPHORE!!!!
                {
                    LogError(true, "Unable to append to read buffer, retrying");
                    // When the 10 ms lock attempt fails, the method calls itself again with the
                    // same chunk, adding a stack frame each time until the append succeeds. The
                    // return avoids a second KeepAlive, since the inner call has already made one.
                    OnReceivedData(data);
                    return;
                }

                _currentRequest?.KeepAlive();
            }
            catch (Exception ex)
            {
                LogError(true, $"General error reading serial port data", null, ex);
            }
        }

        /// <summary>
        /// VCOM status has changed event
        /// </summary>
        /// <param name="status">VCom status</param>
        private void OnStatusChanged(e_VComStatus status)
        {
            try
            {
                LogVerbose(true, $"Status Change {status}, sempahore != null : {(_connectSemaphore != null ? "TRUE" : "FALSE")}");

                // Any status other than Opening ends Connect's wait, whether the link opened or
                // failed. With a maximum count of 1, a second release before Connect resumes
                // throws SemaphoreFullException, which the catch below logs.
                if (status != e_VComStatus.Opening && _connectSemaphore != null)
                    _connectSemaphore.Release();
                else if (status == e_VComStatus.Open)
                    LogWarning(true, "Status to open");
            }
            catch (Exception ex)
            {
                LogError(true, $"General error at status changes", null, ex);
            }
        }
        #endregion

        // WRITER TASK FUNCTIONS -------------------------------------------------------/

        #region TASK SYNC STARTERS & STOPPERS
        static readonly object RequestQueueLock = new object();
        /// <summary>
        /// Serializes ClearCurrentRequest and ResetRequestState across both loops. The write loop
        /// reads _currentRequest and _ackStopwatch without taking it.
        /// </summary>
        static readonly object RequestStateLock = new object();
        #endregion

        #region TASK ACTORS
        /// <summary>
        /// Task to look for read data
        /// </summary>
        private void ReadTask(CancellationToken stopRequested)
        {
            ReadLoop(stopRequested);
        }

        /// <summary>
        /// Task to process write data
        /// </summary>
        private void WriteTask(CancellationToken stopRequested)
        {
            WriteLoop(stopRequested);
        }

        /// <summary>
        /// Keep alive queued requests
        /// </summary>
        private void KeepAliveQueuedRequests()
        {
            if (_requestQueue == null)
            {
                LogWarning(false, "Queue is null on keep alive requests");
                return;
            }
            int _n = _requestQueue.Count;
            if (_n == 0)
            {
                LogWarning(false, "Queue is 0 on keep alive requests");
                return;
            }
            else
                for (int i = 0; i < _requestQueue.Count; i++)
                {
                    Request _request = _requestQueue[i];
                    if (_request != null)
                        _request.KeepAlive();
                }
        }

        /// <summary>
        /// GET the next command from the queue and sets the new timeout
        /// </summary>
        private void PeekNextRequest()
        {
            if (_requestQueue == null)
            {
                LogWarning(false, "Queue is null on peek");
                return;
            }

            int n = _requestQueue.Count;
            if (n == 0)
            {
                LogWarning(false, "Queue is 0 on peek");
                return;
            }

            // The head leaves the queue when it becomes current, so IsAlreadyQueued and ResetQueue
            // no longer see it.
            _currentRequest = _requestQueue[0];
            _requestQueue.RemoveAt(0);

            // Zero or negative values keep the defaults set by the last reset.
            if (_currentRequest.TimeoutMs > 0)
            {
                _currentTimeoutMs = _currentRequest.TimeoutMs;
            }

            if (_currentRequest.Retries > 0)
            {
                _currentRetries = _currentRequest.Retries;
            }

            LogVerbose(false, $"Starting new tx waiting for ack, timeout {_currentRequest?.TimeoutMs}ms, retries {_currentRequest?.Retries}", _currentRequest.GetNextFrame());
        }

        /// <summary>
        /// Reset variables and close the current operation
        /// </summary>
        private void ClearCurrentRequest()
        {
            // Ends the request entirely so the write loop can take the next one.
            _currentRequest = null;

            _currentTimeoutMs = _defaultTimeoutMs;
            _currentRetries = _defaultRetries;

            _attempts = 0;

            _ackStopwatch = null;

            LogVerbose(true, "Success, tx and rx done");
        }

        /// <summary>
        /// Clear the operation variables and setup for the next command from the queue.
        /// </summary>
        private void ResetRequestState()
        {
            // Unlike ClearCurrentRequest, this keeps _currentRequest. Attempts restart at 0, and
            // the cleared stopwatch lets the write loop send the prepared ACK frame on its next
            // pass.
            _currentTimeoutMs = _defaultTimeoutMs;
            _currentRetries = _defaultRetries;

            _attempts = 0;

            _ackStopwatch = null;

            LogVerbose(true, $"Post Task Reset x");
        }
        #endregion
        #region WRITER TASK SUPPORTING FUNCTIONS
        private void WriteLoop(CancellationToken stopRequested)
        {

            // Each pass keeps queued requests alive, takes the next request when idle, sends when
            // nothing is being timed, then checks the timeout.
            while (!stopRequested.IsCancellationRequested)
            {
                try
                {
                    if (_requestQueue != null)
                        if (_requestQueue.Count > 0)
                            SafeLock(RequestQueueLock, 500, KeepAliveQueuedRequests);  //SEMAPHORE!!!!

                    // A new request is taken only when none is current and no frame is being
                    // timed.
                    if (_currentRequest == null)
                        if (_requestQueue != null && _requestQueue.Count > 0 && _ackStopwatch == null)
                            SafeLock(RequestQueueLock, 500, PeekNextRequest);  //SEMAPHORE!!!!

                    if (_currentRequest != null)
                        if (_ackStopwatch == null)
                        {
                            // The stopwatch stays null, so the send is tried again on a later pass
                            // once the read loop has finished.
                            if (_isReading)
                                LogWarning(false, $"CAN'T SEND Request ready checked but we are not reading a response");
                            else
                            {
                                // A non-empty FrameAck, set by the read loop after a non-final
                                // reply, is sent instead of the request's next frame.
                                if (_currentRequest?.FrameAck?.Length > 0)
                                {
                                    // The attempt is counted and timing starts before the write,
                                    // even when the port turns out to be closed. A closed port
                                    // therefore still uses up retries through timeouts and ends in
                                    // Fail.
                                    _attempts++;

                                    _ackStopwatch = Stopwatch.StartNew();

                                    if (IsOpen)
                                    {
                                        LogVerbose(false, $"Request is ready, it's ACK response, sending new...", _currentRequest.FrameAck);
                                        LogVerbose(false, $"Request is ready, it's ACK response, sending new...", _currentRequest.FrameAckRaw);

                                        // Blocks this loop thread until WriteData finishes; its
                                        // int result is discarded.
                                        ConfiguredTaskAwaitable<int>.ConfiguredTaskAwaiter _un = _vcom.WriteData(_currentRequest.FrameAck).ConfigureAwait(false).GetAwaiter();

                                        _un.GetResult();

                                        DataSentForLogging?.Invoke(_currentRequest.FrameAckRaw);

                                        Thread.Sleep(_writeSleepTimeMs);
                                    }
                                    else
                                        LogError(false, "GC Unable operate on a closed serial port", _currentRequest.FrameAck);
                                }
                                else
                                {

                                    _attempts++;

                                    _ackStopwatch = Stopwatch.StartNew();

                                    if (IsOpen)
                                    {
                                        if (_intraCommandSendDelayMs > 0)
                                        {
                                            Thread.Sleep(_intraCommandSendDelayMs);
                                        }

                                        LogVerbose(false, $"Request is ready, requesting next frame x writing to vcom, intraCommandDelayMs : {_intraCommandSendDelayMs}", _currentRequest.GetNextFrame());

                                        ConfiguredTaskAwaitable<int>.ConfiguredTaskAwaiter _un = _vcom.WriteData(_currentRequest.GetNextFrame()).ConfigureAwait(false).GetAwaiter();

                                        _un.GetResult();

                                        DataSentForLogging?.Invoke(_currentRequest.Command);

                                        Thread.Sleep(_writeSleepTimeMs);
                                    }
                                    else
                                        LogError(false, $"GC Unable operate on a closed serial port", _currentRequest.GetNextFrame());
                                }
                            }
                        }

                    if (_ackStopwatch != null)
                    {
                        // Example: timeout 1000 ms, retries 3. At 1001 ms after the last send or
                        // received chunk, attempt 1 is below 3, so the frame is resent on the next
                        // pass. When the third send times out, 3 is not below 3 and the request
                        // fails.
                        int _elapsedTimeMs = (int)_ackStopwatch.ElapsedMilliseconds;

                        if (_elapsedTimeMs > _currentTimeoutMs)
                        {
                            LogError(false, $"TIMEOUT : {_elapsedTimeMs.ToString()} / Max : {_currentTimeoutMs.ToString()}", _currentRequest?.GetNextFrameOriginal());

                            // The CRC error flag is cleared on each timeout so that the next
                            // attempt's reply can complete the request.
                            _currentRequest?.ResetCRCErrors();

                            if (_attempts < _currentRetries)
                            {
                                // A null stopwatch makes the send block above fire again on the
                                // next pass.
                                _ackStopwatch = null;
                            }
                            else
                            {
                                LogError(true, $"End of retries at : {_elapsedTimeMs.ToString()} / Max : {_currentTimeoutMs.ToString()} x attempts : {_attempts} / {_currentRetries}", _currentRequest?.GetNextFrame());

                                _currentRequest?.Fail($"End of retries at : {_elapsedTimeMs.ToString()} / Max : {_currentTimeoutMs.ToString()} x attempts : {_attempts} / {_currentRetries}");

                                LogError(true, "Request failed on end of retries, completing it", _currentRequest?.GetNextFrameOriginal());

                                // Taken under RequestStateLock; this frees the slot so
                                // PeekNextRequest can take the next request.
                                ClearCurrentRequestSync();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogError(true, $"Write loop unexpected exception while working on the current request, if this persists check your code", null, ex);

                    // Exceptions do not end the loop. The session manager, when present, is told
                    // of a port error on each one.
                    if (_sessionManager != null)
                        _sessionManager.ChangeStatus(LibSessionManager.ExitCode.COMPortConnectionError);
                }

                Thread.Sleep(_writeSleepTimeMs);
            }

            LogWarning(true, "Write Task ended!");
        }


        #endregion

        #region READER TASK SUPPORTING FUNCTIONS
        private void ReadLoop(CancellationToken stopRequested)
        {
            // Lives across passes, so a partial frame left by a break is joined with the chunks
            // that arrive later.
            byte[] _buffer = new byte[] { };

            while (!stopRequested.IsCancellationRequested)
            {
                try
                {
                    if (_readBuffer != null && _readBuffer.Count > 0)
                    {
                        byte[][] _ar = { };
                        // Takes all chunks at once and empties the list, so OnReceivedData
                        // competes for the lock only briefly. A lock miss continues at once,
                        // skipping this pass's sleep.
                        if (!SafeLock(ReadBufferLock, 100, () => { _ar = _readBuffer.ToArray(); _readBuffer.Clear(); }))  //SEMAPHORE!!!!
                        {
                            LogError(true, "GC Unable to copy bytes from read queue");
                            continue;
                        }

                        // Any incoming data restarts the reply timer of the frame being awaited.
                        _ackStopwatch?.Restart();
                        CommunicationUtils.GetLinearBuffer(ref _buffer, _ar);

                        while (_buffer.Length != 0 && !stopRequested.IsCancellationRequested)
                        {
                            _isReading = true;

                            byte[] _frame = CommunicationUtils.RemoveFirstFrame(ref _buffer);

                            // A missing frame, or one of 2 bytes or fewer, ends this pass;
                            // whatever is left in _buffer waits for more data.
                            if (_frame == null || _frame.Length <= 2)
                                break;

                            byte[] _frameReceived = new byte[] { };

                            if (CommunicationUtils.HasCOBSEncoding(Family, Layer))
                            {
                                try
                                {
                                    // On a decode failure _frameReceived stays empty, and the
                                    // length check below breaks out of the pass.
                                    _frameReceived = CommunicationUtils.DecodeCOBS(_frame, 2);
                                }
                                catch (Exception rex)
                                {
                                    LogError(true, "Read loop exception on decode COB, bad communication for ACK or more data?", _frame, rex);

                                    // Only families and layers that support it slow the blast rate
                                    // down.
                                    if (CommunicationUtils.SupportsSlowDownFrameRate(Family, Layer))
                                        SlowDownBlastRate();

                                    // Flags the request so a later valid reply does not complete
                                    // it. The timeout path clears the flag and resends.
                                    if (_currentRequest != null)
                                        _currentRequest?.SetCRCErrors();
                                    else
                                        LogWarning(true, "COBS decode error, nothing to to because we have no request object");
                                }

                                LogVerbose(true, "Read loop decoded response", _frameReceived);
                            }
                            else
                            {
                                _frameReceived = new byte[_frame.Length];
                                Array.Copy(_frame, 0, _frameReceived, 0, _frame.Length);
                            }

                            // Two bytes or fewer cannot hold both data and the 2-byte CRC.
                            if (_frameReceived.Length <= 2)
                            {
                                LogWarning(true, "Nothing to be done", _frameReceived);
                                break;
                            }

                            ushort _crc = 0;

                            try
                            {
                                // The CRC is the last two bytes, read in BitConverter's platform
                                // byte order. Example: a 10-byte frame yields 8 data bytes and a
                                // CRC taken from bytes 8 and 9.
                                _crc = BitConverter.ToUInt16(_frameReceived, _frameReceived.Length - 2);
                            }
                            catch (Exception cex)
                            {
                                LogError(true, "Read loop exception while parsing received data from frame, bad communication for ACK or more data?", _frameReceived, cex);
                            }

                            byte[] _frameData = new byte[_frameReceived.Length - 2];
                            Array.Copy(_frameReceived, 0, _frameData, 0, _frameReceived.Length - 2);

                            // Checked against the current request's CRCAddon, or null when no
                            // request is in flight.
                            if (CommunicationUtils.CheckCRC(_frameData, _currentRequest?.CRCAddon, _crc, Family, Layer))
                            {
                                ushort? len = CommandExtensions.GetPayloadLength(_frameData, Family, Layer);
                                // A missing length is only logged; processing continues.
                                if (len == null) { LogWarning(true, $"Unable to find length of the remote command"); }
                                DataReceivedForLogging?.Invoke(_frameData);

                                ushort _remainingFrames = _frameData.GetRemainingFrames(Family, Layer);
                                bool _finalFrame = _remainingFrames == 0;

                                // A reply that arrives after its request was failed or cleared is
                                // validated but otherwise ignored.
                                if (_currentRequest == null)
                                {
                                    LogWarning(true, $"VALIDATED CRC  for an has ignored (time out) cmd on earlier setup with remaining frames {(_finalFrame ? "EOR FINAL" : $"{_remainingFrames}")}");
                                }
                                else
                                if (_currentRequest?.CRCErrors ?? false)
                                {
                                    LogError(true, $"VALIDATED but requesting retry because last command fail CRC for remaining frames {(_finalFrame ? "EOR FINAL" : $"{_remainingFrames}")}", _frameData);
                                    // Setting attempts to the limit makes the next timeout fail
                                    // the request instead of resending. This frame is neither
                                    // acknowledged nor passed to Done.
                                    _attempts = _currentRetries;
                                }
                                else
                                {
                                    // Ack receives the remaining-frame count. Done runs only once
                                    // the request no longer waits for an ACK.
                                    if (_currentRequest?.WaitingAck() ?? false)
                                    {
                                        _currentRequest?.Ack(_remainingFrames);

                                        LogVerbose(true, $"Ack on {_remainingFrames}");
                                    }

                                    if (_currentRequest?.WaitingAck() == false)
                                    {
                                        if (_currentRequest?.ProtocolHasAckSupport ?? false)
                                        {
                                            // With ACK support, a non-final frame prepares an ACK
                                            // frame built from itself for the write loop to send;
                                            // the final frame clears any pending ACK.
                                            if (!_finalFrame)
                                            {
                                                _currentRequest?.SetFrameAck(_frameData.BuildCOBSACK(_currentRequest?.CRCAddon, Family, Layer, out byte[] _frameAckRaw), _frameAckRaw);
                                            }
                                            else
                                            {
                                                _currentRequest?.ResetFrameAck();
                                            }
                                        }

                                        LogDebug(true, $"VALIDATED COMPLETING X no more frame ? == {(_currentRequest != null).ToString()}, {(_finalFrame ? "EOR FINAL" : $"{_remainingFrames}")}", _frameData);

                                        _currentRequest?.Done(_frameData, _finalFrame);

                                        LogVerbose(true, $"Done with remaining frames {(_finalFrame ? "EOR FINAL" : $"{_remainingFrames}")}");
                                    }
                                }

                                // The non-short-circuit & evaluates both sides. A complete request
                                // on its final frame is released, unless a CRC error is flagged,
                                // in which case it is left for the timeout path.
                                if (_currentRequest?.WaitingAck() == false & _finalFrame)
                                {
                                    if (_currentRequest?.CRCErrors ?? false)
                                    {
                                        LogError(true, $"VALIDATED but requesting retry because last command fail CRC", _frameData);
                                    }
                                    else
                                    {
                                        ClearCurrentRequestSync();
                                    }
                                }
                                else if (_currentRequest?.ProtocolHasAckSupport ?? false)
                                {
                                    if (_currentRequest?.CRCErrors ?? false)
                                    {
                                        LogError(true, $"VALIDATED but requesting retry because frame ack command fail CRC for rem {_remainingFrames}", _frameData);
                                    }
                                    else
                                    {
                                        LogDebug(true, $"rr : {_remainingFrames}, waiting : {_currentRequest?.WaitingAck()}");

                                        ResetRequestStateSync();
                                    }
                                }
                            }
                            else
                            {
                                // A bad CRC only flags the request. Nothing is sent, and the
                                // stopwatch keeps running so the timeout path resends.
                                _currentRequest?.SetCRCErrors();
                                LogError(true, $"FAILED CRC for {_currentRequest?.ToString()} request", _frame);
                            }

                            Array.Resize(ref _frame, 0);
                            _frame = null;

                            Array.Resize(ref _frameReceived, 0);
                            _frameReceived = null;

                            Array.Resize(ref _frameData, 0);
                            _frameData = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogError(true, $"READ loop unexpected exception, branching read buffer cleanup", null, ex);
                }
                finally
                {
                    // Runs after every pass, including early breaks, continues and exceptions, so
                    // the write loop is not left blocked.
                    _isReading = false;
                }

                Thread.Sleep(_decodeSleepTimeMs);
            }

            LogWarning(true, "READ Task ended");
        }
        #endregion

        #region SYNC'ED MEMBER
        /// <summary>
        /// The lock is tried for 500 ms. On a miss this is only logged and the request stays
        /// current.
        /// </summary>
        private void ClearCurrentRequestSync()
        {
            if (!SafeLock(RequestStateLock, 500, ClearCurrentRequest))
                LogError(true, "MLWriterTaskFunction returned false when setting WaitAck, this will impact other commands");
        }

        private void ResetRequestStateSync()
        {
            // The lock is tried for 500 ms. On a miss the stopwatch is not cleared and the
            // prepared ACK waits for the timeout path.
            if (!SafeLock(RequestStateLock, 500, ResetRequestState))
                LogError(true, "retry slow default parameter --> GC Unable to reset variables");
        }

        private void SlowDownBlastRate()
        {
            LogError(true, $"Delay change : {BLE_BLAST_INTERPACKET_SLEEP_TIME_MS.ToString()}");

            bool _changed = false;

            // Steps from 30 to 200 to 400 ms. At 400, or any other value, nothing changes and
            // nothing is queued, so decode errors queue at most two of these requests per
            // instance.
            if (BLE_BLAST_INTERPACKET_SLEEP_TIME_MS == 30)
            {
                BLE_BLAST_INTERPACKET_SLEEP_TIME_MS = 200;
                _changed = true;
            }
            else if (BLE_BLAST_INTERPACKET_SLEEP_TIME_MS == 200)
            {
                BLE_BLAST_INTERPACKET_SLEEP_TIME_MS = 400;
                _changed = true;
            }

            if (!_changed)
                return;

            LogWarning(true, $"Decoder in slowdown mode ===> NEW DELAY {BLE_BLAST_INTERPACKET_SLEEP_TIME_MS.ToString()}");

            // The request is built from the new delay with a 1000 ms timeout. QueueRequest turns
            // its zero retries into the default.
            Request _r = Request.New(CommandConstants.BATTERY_INFO(BLE_BLAST_INTERPACKET_SLEEP_TIME_MS), "", CommunicationEnums.e_AnalyzerSessionPath.Xml);
            _r.TimeoutMs = 1000;

            // Position 1 puts it right behind the first pending request, or at the end when the
            // queue holds one entry or none.
            QueueRequest(_r, false, 1);

            //Safety against retrying messages
            LogWarning(false, $"Queue modified x responses queue - reset", _r.GetNextFrameOriginal());

            // Makes the request in flight fail at its next timeout instead of being resent.
            _attempts = _currentRetries;
        }
        #endregion
    }
}
