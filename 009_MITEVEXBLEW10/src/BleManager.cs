/*
 * Drives a Windows Bluetooth LE link to a serial-style module: it finds named GATT devices,
 * connects to one by name, sends bytes to one characteristic and receives them from another. A
 * device query feeds both scanning, which reports device names through DeviceFound, and
 * connecting, which picks the first device with a matching name. Connecting then caches the
 * device's GATT service, detects the module type, subscribes for indications and sets Status to
 * CONNECTED. The scan and connect timers and the device cache are shared state. CancelConnection
 * tears all of it down and resets Status, BleModule and MTU, whether it is called from a timer,
 * from ConnectStop, from Dispose or after a failed connect.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

using MITEVEX.BLE.Core;
using MITEVEX.Utility.Core;

using System.Runtime.InteropServices.WindowsRuntime;

using Windows.Devices.Enumeration;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using MITEVEX.BLE.Core.Utility;
using Constants = MITEVEX.BLE.Core.Utility.Constants;

namespace MITEVEX.BLE.W10
{
    public partial class BleManager : IBleManager, IDisposable
    {
        /// <summary>
        /// Cache of connected devices keyed by DeviceInformation.Id. Entries are added by
        /// ConnectStart(DeviceInformation) and are disposed and removed only by ClearDevicesCache.
        /// </summary>
        protected Dictionary<string, DeviceCache> _DevicesCache;
        /// <summary>
        /// Key into _DevicesCache for the active device. It is set before the connection attempt so
        /// that _CachedDevice resolves during it, and CancelConnection sets it back to null.
        /// </summary>
        protected string _ConnectedDeviceId;
        /// <summary>
        /// UUID of the characteristic that SubscribeToDtx subscribes to for incoming data. It is
        /// chosen by DetectBtModule.
        /// </summary>
        protected string _CharacteristicDataTxUUID;

        /// <summary>
        /// UUID of the characteristic that WriteData writes to. DetectBtModule chooses it, and it
        /// equals the Tx UUID when the module is detected as BM77.
        /// </summary>
        protected string _CharacteristicDataRxUUID;

        /// <summary>
        /// Looks up the device entry for _ConnectedDeviceId on every access. It yields null when no
        /// id is set or the cache has been cleared, so callers must re-check it after each await.
        /// </summary>
        protected DeviceCache _CachedDevice
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_ConnectedDeviceId) == false && _DevicesCache.ContainsKey(_ConnectedDeviceId))
                {
                    return _DevicesCache[_ConnectedDeviceId];
                }
                return null;
            }
        }

        #region Construction

        /// <summary>
        /// Starts with an empty cache and no connected device. Status, Errors and MTU keep their
        /// default values until the first operation.
        /// </summary>
        public BleManager() : base()
        {
            _DevicesCache = new Dictionary<string, DeviceCache>();
            _ConnectedDeviceId = null;
        }

        #endregion

        #region Implementations

        #region Destruction

        /// <summary>
        /// Standard dispose pattern. Managed cleanup runs once, and the finalizer is suppressed
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            LogDebug("Dispose");

            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected bool _Disposed;
        /// <summary>
        /// The _Disposed flag makes repeated calls do nothing. When called from the finalizer
        /// (disposing false), only the flag is set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_Disposed == true) return;

            if (disposing == true)
            {
                LogDebug("Disposing");

                // Cancels any connection, disposes both timers and the cached devices before the
                // task references are dropped.
                ConnectStop();

                // A Task may only be disposed once it has completed, so a still-running scan task
                // is just released.
                if (_ScanTask?.IsCompleted == true)
                    _ScanTask.Dispose();
                _ScanTask = null;

                if (_ConnectTask?.IsCompleted == true)
                    _ConnectTask.Dispose();
                _ConnectTask = null;
            }

            _Disposed = true;
        }
        ~BleManager()
        {
            Dispose(false);
        }

        public void DisposeDelegate() => Dispose();

        #endregion

        public string Version
        {
            get
            {
                return "2_2019.07.15_ConnectFix_Cancellation";
            }
        }

        e_BLEStatus _Status;
        /// <summary>
        /// StatusChanged fires only on an actual change. Setting the same value twice raises no
        /// event.
        /// </summary>
        public e_BLEStatus Status { get => _Status; protected set { if (_Status != value) { _Status = value; StatusChanged?.Invoke(_Status); } } }

        e_BLEErrors _Errors;
        /// <summary>
        /// The setter always stores the value. Any value other than NO_ERROR also forces Status to
        /// ERROR, which raises StatusChanged. Callers use |= so that error flags accumulate.
        /// </summary>
        public e_BLEErrors Errors { get => _Errors; protected set { _Errors = value; if (Errors != e_BLEErrors.NO_ERROR) Status = e_BLEStatus.ERROR; } }

        Action<string> _DeviceFound;
        public Action<string> DeviceFound { get => _DeviceFound; set => _DeviceFound = value; }

        /// <summary>
        /// Name of the cached connected device, or an empty string when nothing is connected.
        /// </summary>
        public string CurrentDevice { get => _CachedDevice?.Name?? ""; }

        /// <summary>
        /// Returns NO_ERROR once the scan has been started, not when it finishes. Results arrive
        /// asynchronously through DeviceFound.
        /// </summary>
        public int ScanStart(int scanTimeoutMs)
        {
            try
            {
                {   // проверка на всякий случай
                    // A scan counts as running if Status says SCANNING or the previous scan task
                    // is still executing. In either case the call returns 769 without starting
                    // anything.
                    var ScanRunning = Status == e_BLEStatus.SCANNING;
                    if (ScanRunning == false && _ScanTask != null)
                    {
                        ScanRunning = _ScanTask.Status == TaskStatus.Running;
                    }
                    if (ScanRunning == true)
                    {
                        LogWarning("Scan is already running, scanTimeoutMs=" + scanTimeoutMs.ToString());
                        return 769;
                    }
                }
                LogInfo("scanTimeoutMs=" + scanTimeoutMs.ToString());
                Status = e_BLEStatus.SCANNING;
                // When the timer elapses, TimerScanTimeOut disposes the timer and sets Status to
                // IDDLE. The device query already in flight is not cancelled and still reports its
                // results.
                _TimerScanTimeOut = new System.Timers.Timer(scanTimeoutMs);// Timeout since signal is stopped to stop scan.
                _TimerScanTimeOut.Elapsed += TimerScanTimeOut;
                _TimerScanTimeOut.Start();

                // The scan work runs on the thread pool so that the caller is not blocked by the
                // asynchronous device enumeration.
                _ScanTask = Task.Run(ScanTask);
                _ScanTask?.ConfigureAwait(false);

                return (int)e_BLEErrors.NO_ERROR;
            }
            catch (Exception ex)
            {
                // Any failure while setting up the scan adds ScanError, which also puts Status
                // into ERROR, and returns 771.
                LogError("Scan start failed", ex);
                Errors |= e_BLEErrors.ScanError;
                return 771;
            }
        }

        /// <summary>
        /// Stops a scan early by running the same teardown as the timeout. The string passed in
        /// only shows up as the logged sender.
        /// </summary>
        public void ScanStop()
        {
            TimerScanTimeOut("ScanStop");
        }

        System.Timers.Timer _TimerScanTimeOut;
        Task _ScanTask;

        /// <summary>
        /// Shared end point of a scan, called from the timer, from ScanStop and from the end of
        /// ScanTask. The null check makes repeated calls harmless. The finally block always returns
        /// Status to IDDLE, even if disposing the timer throws.
        /// </summary>
        private void TimerScanTimeOut(object sender = null, System.Timers.ElapsedEventArgs e = null)
        {
            try
            {
                LogInfo("sender=" + sender?.ToString());

                if (_TimerScanTimeOut != null)
                {
                    // Unhooks the handler before disposing. A System.Timers.Timer repeats by
                    // default, so this makes the timer act once.
                    _TimerScanTimeOut.Elapsed -= TimerScanTimeOut;
                    _TimerScanTimeOut.Dispose();

                    _TimerScanTimeOut = null;
                }
            }
            catch (Exception ex)
            {
                LogError("TimerScanTimeOut", ex);
            }
            finally
            {
                Status = e_BLEStatus.IDDLE;
            }
        }

        /// <summary>
        /// Reports every named device the query returns, one DeviceFound call each. Because
        /// DevicesQuery merges three service queries, a device matching two of them is reported
        /// twice.
        /// </summary>
        private async Task ScanTask()
        {
            try
            {
                var foundDevices = await DevicesQuery().ConfigureAwait(false);
                foreach (var device in foundDevices)
                {
                    LogDebug("Found: " + device.Name);
                    DeviceFound?.Invoke(device.Name);
                }
            }
            catch (Exception ex)
            {
                LogError("Scan failed", ex);
            }
            finally
            {
                // Ending the scan here means Status goes back to IDDLE as soon as enumeration
                // finishes, which is often before the timeout.
                TimerScanTimeOut();
            }
        }

        /// <summary>
        /// Starts a connect attempt in the background and returns NO_ERROR right away. The outcome
        /// is seen through Status: CONNECTED on success, IDDLE after CancelConnection runs.
        /// </summary>
        public int ConnectStart(string deviceName, int scanTimeoutMs, int connectTimeoutMs)
        {
            try
            {
                {   // проверка на всякий случай
                    // Same guard as ScanStart: a connect attempt already in progress makes the
                    // call return 770.
                    var ConnectTaskRunning = Status == e_BLEStatus.CONNECTING;
                    if (ConnectTaskRunning == false && _ConnectTask != null)
                    {
                        ConnectTaskRunning = _ConnectTask.Status == TaskStatus.Running;
                    }
                    if (ConnectTaskRunning == true)
                    {
                        LogWarning("Connection is already running, connectTimeoutMs=" + connectTimeoutMs.ToString());
                        return 770;
                    }
                }

                LogInfo("devaceName=" + deviceName + "scanTimeoutMs=" + scanTimeoutMs.ToString() + "connectTimeoutMs=" + connectTimeoutMs.ToString());
                Status = e_BLEStatus.CONNECTING;
                // Timeout for the whole attempt. If it elapses before the background task disposes
                // the timer, CancelConnection tears down the partial connection.
                _TimerConnectTimeOut = new System.Timers.Timer(connectTimeoutMs);
                _TimerConnectTimeOut.Elapsed += CancelConnection;
                _TimerConnectTimeOut.Start();

                _ConnectTask = Task.Run(async () =>
                {
                    try
                    {
                        var foundDevices = await DevicesQuery().ConfigureAwait(false);
                        foreach (var device in foundDevices)
                        {
                            // Names are compared exactly. Only the first device with a matching
                            // name is tried, because the task returns after it whatever the
                            // result.
                            if (device.Name == deviceName)
                            {
                                // Must be set before calling ConnectStart(device), which finds its
                                // cache entry through _CachedDevice and so through this id.
                                _ConnectedDeviceId = device.Id;
                                var result = await ConnectStart(device).ConfigureAwait(false);
                                if (result == false)
                                {
                                    // A failed attempt is cleaned up at once instead of waiting
                                    // for the connect timeout.
                                    ConnectStop();
                                }
                                else
                                {
                                    {
                                        // On success both timers are disposed so that the timeout
                                        // cannot cancel the established connection later.
                                        if (_TimerScanTimeOut != null)
                                        {
                                            _TimerScanTimeOut.Elapsed -= TimerScanTimeOut;
                                            _TimerScanTimeOut.Dispose();

                                            _TimerScanTimeOut = null;
                                        }
                                        if (_TimerConnectTimeOut != null)
                                        {
                                            _TimerConnectTimeOut.Elapsed -= CancelConnection;
                                            _TimerConnectTimeOut.Dispose();

                                            _TimerConnectTimeOut = null;
                                        }
                                    }
                                }
                                return;
                            }
                        }
                        // When no name matches, or an exception is caught below, Status stays
                        // CONNECTING until the connect timer fires CancelConnection.
                        LogError("Device not found: " + deviceName);
                    }
                    catch (Exception ex1)
                    {
                        LogError("Connection failed", ex1);
                    }
                });
                _ConnectTask?.ConfigureAwait(false);

                return (int)e_BLEErrors.NO_ERROR;
            }
            catch (Exception ex)
            {
                // Failure to start the attempt adds ConnectError, which also sets Status to ERROR,
                // and returns 772.
                LogError("Connect start failed", ex);
                Errors |= e_BLEErrors.ConnectError;
                return 772;
            }
        }

        /// <summary>
        /// Same teardown as the connect timeout. It also clears every cached device and stops a
        /// running scan timer.
        /// </summary>
        public void ConnectStop()
        {
            CancelConnection("ConnectStop");
        }

        System.Timers.Timer _TimerConnectTimeOut;
        Task _ConnectTask;

        e_BLEModule _BleModule;
        /// <summary>
        /// Logs only on a change. CancelConnection resets it to UNSUPPORTED, and DetectBtModule
        /// sets BM77 or BM78.
        /// </summary>
        public e_BLEModule BleModule { get => _BleModule; protected set { if (_BleModule != value) { _BleModule = value; LogInfo("bleModule=" + value.ToString()); } } }

        int _MTU;
        /// <summary>
        /// Payload size per packet. CancelConnection resets it to ATT_PAYLOAD_SIZE_DEFAULT, and
        /// OnMaxPduSizeChanged derives it from the negotiated PDU size.
        /// </summary>
        public int MTU { get => _MTU; protected set { if (_MTU != value) { _MTU = value; LogInfo("value=" + value.ToString()); } } }

        Action<e_BLEStatus> _OnStatusChanged;
        public Action<e_BLEStatus> StatusChanged { get => _OnStatusChanged; set => _OnStatusChanged = value; }

        Action<byte[]> _DataReceived;
        /// <summary>
        /// Invoked from DataReceivedW10 with each notification or indication payload, on the thread
        /// that raised the GATT event.
        /// </summary>
        public Action<byte[]> ReceivedData { get => _DataReceived; set => _DataReceived = value; }

        /// <summary>
        /// Returns the number of bytes written, or 0 on any failure. Exceptions are logged and
        /// never reach the caller.
        /// </summary>
        public async Task<int> WriteData(byte[] data, int timeout = 500)
        {
            try
            {
                if (_CachedDevice == null) throw new Exception(LogMess.PPBT_Err_Not_Connected);
                // The write characteristic is looked up on the first write and kept on the cache
                // entry, so later writes skip the GATT query.
                if (_CachedDevice.ChDrx == null)
                {
                    // Keeps a reference to the entry taken before the await. The result is then
                    // stored on that entry even if the cache changes while the query runs.
                    var deviceLocal = _CachedDevice;
                    var setChDrx = await _CachedDevice.IOService.GetCharacteristicsForUuidAsync(new Guid(_CharacteristicDataRxUUID));
                    if (deviceLocal != null) { deviceLocal.ChDrx = setChDrx; deviceLocal = null; }
                    // After the lookup this re-reads _CachedDevice. If a cancellation cleared the
                    // cache in the meantime, the access throws, is caught below and the call
                    // returns 0.
                    if (_CachedDevice.ChDrx == null
                        || _CachedDevice.ChDrx.ProtocolError.HasValue
                        || _CachedDevice.ChDrx.Status != GattCommunicationStatus.Success
                        || !(_CachedDevice.ChDrx.Characteristics?.Count > 0))
                    {
                        throw new Exception("GetCharacteristicsForUuidAsync returned NULL = " + _CachedDevice.ChDrx?.ToString() + " Error = " + _CachedDevice.ChDrx?.ProtocolError.ToString() + " Status = " + _CachedDevice.ChDrx?.Status.ToString() + " Count = " + _CachedDevice.ChDrx?.Characteristics?.Count.ToString());
                    }
                    else
                    {
                        LogDebug(LogMess.GATT_DTx_Found + _CachedDevice.ChDrx.Characteristics[0]?.ToString());
                    }
                }
                // Writes without response, so success only means the stack accepted the buffer,
                // not that the peer acknowledged it. A null data argument throws here and yields
                // 0.
                var error = await _CachedDevice.ChDrx.Characteristics[0].WriteValueWithResultAsync( data.AsBuffer(), GattWriteOption.WriteWithoutResponse );
                LogData(LogMess.GATT_Data_Send, data);
                // A null result, a protocol error or a non-Success status all count as failure.
                if (error == null || error.ProtocolError.HasValue || error.Status != GattCommunicationStatus.Success)
                {
                    throw new Exception(LogMess.GATT_DTx_Error + error);
                }
                else
                {
                    return data.Length;
                }
            }
            catch (Exception ex1)
            {
                LogError("Write failed", ex1);
                return 0;
            }
        }

        #endregion

        /// <summary>
        /// Runs one GATT service query for each of three UUIDs: the module's data service,
        /// GenericAttribute and GenericAccess. Devices without a name are skipped. Results are
        /// appended without removing duplicates, so a device exposing two of these services appears
        /// twice.
        /// </summary>
        private async Task<List<DeviceInformation>> DevicesQuery()
        {
            try
            {
                var guidList = new List<string>{
                    MITEVEX.BLE.Core.Utility.Constants.UUID_SERVICE_DATA,
                    GattServiceUuids.GenericAttribute.ToString(),
                    GattServiceUuids.GenericAccess.ToString()
                };

                var result = new List<DeviceInformation>();

                LogDebug( string.Format(LogMess.ScanQueryDevicesCount_d, guidList.Count) );

                foreach (var guid in guidList)
                {
                    LogDebug(LogMess.ScanQueryDevices + guid);

                    // The selector matches GATT service entries, so the Id of each result is a
                    // service id. ConnectStart later passes it to GattDeviceService.FromIdAsync.
                    var foundDevices = await DeviceInformation.FindAllAsync(GattDeviceService.GetDeviceSelectorFromUuid(new Guid(guid)));

                    LogDebug(string.Format(LogMess.ScanQueryDevicesCountFounded_d, foundDevices?.Count, guid));
                    
                    foreach (var device in foundDevices)
                    {
                        if (string.IsNullOrWhiteSpace(device.Name)) continue;

                        result.Add(device);
                    }
                }

                LogDebug(string.Format(LogMess.ScanQueryDevicesCountResult_d, result?.Count));

                return result;
            }
            catch (Exception ex)
            {
                LogError("Device query failed", ex);
                return new List<DeviceInformation>();
            }
        }

        /// <summary>
        /// Connects to one service-level device entry. It returns false when the GATT service
        /// cannot be obtained, when a session is already active, or when module detection or
        /// subscription fails. On success it sets Status to CONNECTED.
        /// </summary>
        protected virtual async Task<bool> ConnectStart(DeviceInformation device)
        {
            var isCached = _CachedDevice != null;
            // Creates the cache entry only when none exists for _ConnectedDeviceId, which the
            // caller has just set to device.Id, so Add does not meet a duplicate key. Incoming
            // values are routed to DataReceivedW10 through DataReceivedCD.
            if (isCached == false) lock (this) _DevicesCache.Add(device.Id, new DeviceCache(device) { DataReceivedCD = DataReceivedW10 });
            
            LogDebug("\n Devs=" + _DevicesCache.Count.ToString()
                
                + " CachedDevice=" + isCached.ToString()
                
                + " Device.IsEnabled=" + device.IsEnabled.ToString()
                
                + " Device.Kind=" + device.Kind.ToString()
                
                + " Device.Pairing.IsPaired=" + device.Pairing.IsPaired.ToString()
                
                + " For[Name]=" + device.Name
                + " For[Id]=" + device.Id );

            GattDeviceService service = await GattDeviceService.FromIdAsync(device.Id);
            
            LogDebug(
                "\n Bef CachedDevice=" + _CachedDevice?.IOService?.ToString() + 
                "\n Bef Service=" + service?.ToString()
                );

            // Fails only when neither a fresh service nor one cached from an earlier attempt is
            // available.
            if (service == null && _CachedDevice?.IOService == null)
            {
                LogError(LogMess.PPBT_Err_BLE_NotSupported);
                return false;
            }
            if (_CachedDevice == null)
            {
                LogWarning(LogMess.PPBT_Err_Service_NotFound);
                return false;
            }

            // A fresh service replaces any cached one. When FromIdAsync returns null, the
            // previously cached service is reused.
            if (service != null)
            {
                if(_CachedDevice?.IOService != null) LogWarning(LogMess.Bluetooth_WarningServiceRepeatedConnect + _CachedDevice?.IOService);
                else LogInfo(LogMess.Bluetooth_WarningServiceRepeatedConnect + service);

                _CachedDevice.IOService = service;
            }
            else
            {
                LogWarning(LogMess.PPBT_Err_Service_ReconnectError + _CachedDevice?.IOService);
            }

            LogDebug("\n Now CachedDevice=" + _CachedDevice.IOService.Session?.SessionStatus.ToString() + " Status=" + Status.ToString() );

            // An already active session makes the call return false, and the connect task then
            // runs ConnectStop.
            if (_CachedDevice.IOService.Session?.SessionStatus == GattSessionStatus.Active)
            {
                return false;
            }

            // Order matters: DetectBtModule picks the Tx and Rx UUIDs that SubscribeToDtx, and
            // later WriteData, depend on.
            var setCharacteristics = await DetectBtModule(LogMess.GATT_DTx_DetectBTSerial).ConfigureAwait(false);
            if (setCharacteristics == true)
            {
                var setSubscription = await SubscribeToDtx(LogMess.GATT_DTx_SubscribeForData, GattClientCharacteristicConfigurationDescriptorValue.Indicate).ConfigureAwait(false);
                if (setSubscription == true)
                {
                    DetectMtuSize(); // detect the size for one packet data transfer without fragmentation
                    
                    LogInfo("Status=" + Status.ToString() + " Subscription Established");
                    Status = e_BLEStatus.CONNECTED;

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Derives the payload size from the session's MaxPduSize. For a MaxPduSize P at or above
        /// ATT_MTU_SIZE_MIN, MTU becomes P minus ATT_HEADER_SIZE. Below that minimum MTU keeps its
        /// current value. The loop body runs at most once because of the break.
        /// </summary>
        private void OnMaxPduSizeChanged(GattSession sender, object args)
        {
            try
            {
                // попытка определить размер MTU в пересчете на сырые данные
                ushort localMTUs = sender.MaxPduSize;

                while(localMTUs >= MITEVEX.BLE.Core.Constants.ATT_MTU_SIZE_MIN)
                {
                    LogInfo("MaxPduSize=" + sender.MaxPduSize.ToString());
                        
                    MTU = sender.MaxPduSize - Constants.ATT_HEADER_SIZE;
                    break;
                }
            }
            catch (Exception ex)
            {
                LogError("MTU detection failed", ex);
            }
        }

        /// <summary>
        /// Central teardown, used by the connect timer, ConnectStop, Dispose and failed connects.
        /// It disposes both timers and clears the device cache, and the finally block always resets
        /// the id, Status, BleModule and MTU.
        /// </summary>
        protected virtual void CancelConnection(object sender = null, System.Timers.ElapsedEventArgs e = null)
        {
            try
            {
                LogInfo("sender=" + sender?.ToString());

                if (_TimerScanTimeOut != null)
                {
                    _TimerScanTimeOut.Elapsed -= TimerScanTimeOut;
                    _TimerScanTimeOut.Dispose();

                    _TimerScanTimeOut = null;
                }
                if (_TimerConnectTimeOut != null)
                {
                    _TimerConnectTimeOut.Elapsed -= CancelConnection;
                    _TimerConnectTimeOut.Dispose();

                    _TimerConnectTimeOut = null;
                }

                // The cache is cleared through SafeLocker with this object and 500 ms. A false
                // result is turned into a "TimeOut" exception, which is logged, and the reset in
                // the finally block still runs.
                if (!MITEVEX.Utility.Core.Utility.SafeLocker(this, 500, ClearDevicesCache)) throw new Exception("TimeOut");
            }

            catch (Exception ex)
            {
                LogError("CancelConnection", ex);
                // Returning from the catch block still runs the finally block, so the state reset
                // happens on every path.
                return;
            }

            finally
            {
                _ConnectedDeviceId = null;
                Status = e_BLEStatus.IDDLE;
                BleModule = e_BLEModule.UNSUPPORTED;
                MTU = Constants.ATT_PAYLOAD_SIZE_DEFAULT;
            }
        }

        /// <summary>
        /// Disposes every cached device and then empties the dictionary. Because the key is
        /// dropped, a later connect builds a fresh cache entry.
        /// </summary>
        private void ClearDevicesCache()
        {
            LogInfo("Status=" + Status.ToString());
            foreach (var deviceCache in _DevicesCache.Values)
            {
                LogError("Dispose device: " + deviceCache?.ToString());
                var disposeResult = deviceCache.Dispose();
                LogError("Disposed: " + disposeResult);
            }
            _DevicesCache.Clear();
        }

        /// <summary>
        /// Probes for the BM77 characteristic first, then for the BM78 pair. Each lookup is retried
        /// once after 300 ms. It returns false only when both probes fail. Exceptions are not
        /// caught here and end the connect attempt in the task's catch block.
        /// </summary>
        protected virtual async Task<bool> DetectBtModule(string stepToLog)
        {
            bool isError1 = false;

            {
                var chUp = await _CachedDevice.IOService.GetCharacteristicsForUuidAsync(new Guid(MITEVEX.BLE.Core.Utility.Constants.ChUuidUpstream));
                if (chUp == null || chUp.ProtocolError.HasValue || chUp.Status != GattCommunicationStatus.Success || !(chUp.Characteristics?.Count > 0))
                {
                    await Task.Delay(300);
                    chUp = await _CachedDevice.IOService.GetCharacteristicsForUuidAsync(new Guid(MITEVEX.BLE.Core.Utility.Constants.ChUuidUpstream));
                    if (chUp == null || chUp.ProtocolError.HasValue || chUp.Status != GattCommunicationStatus.Success || !(chUp.Characteristics?.Count > 0))
                    {
                        isError1 = true;
                    }
                }
                // A BM77 uses one characteristic for both directions, so Tx and Rx get the same
                // UUID.
                if (isError1 == false)
                {
                    BleModule = e_BLEModule.BM77;
                    _CharacteristicDataTxUUID = Constants.ChUuidUpstream;
                    _CharacteristicDataRxUUID = Constants.ChUuidUpstream;
                    return true;
                }
            }

            {
                var chUp = await _CachedDevice.IOService.GetCharacteristicsForUuidAsync(new Guid(Constants.ChUuid128Upstream));
                if (chUp == null || chUp.ProtocolError.HasValue || chUp.Status != GattCommunicationStatus.Success || !(chUp.Characteristics?.Count > 0))
                {
                    await Task.Delay(300);
                    chUp = await _CachedDevice.IOService.GetCharacteristicsForUuidAsync(new Guid(Constants.ChUuid128Upstream));
                    if (chUp == null || chUp.ProtocolError.HasValue || chUp.Status != GattCommunicationStatus.Success || !(chUp.Characteristics?.Count > 0))
                    {
                        return false;
                    }
                }
                // A BM78 uses separate characteristics: data arrives on the Upstream UUID and is
                // written to the Dnstream UUID.
                BleModule = e_BLEModule.BM78;
                _CharacteristicDataTxUUID = Constants.ChUuid128Upstream;
                _CharacteristicDataRxUUID = Constants.ChUuid128Dnstream;
                return true;
            }
        }

        /// <summary>
        /// Looks up the Tx characteristic, stores it on the cache entry and writes the given
        /// configuration value to its CCCD. The connect path passes Indicate. It returns true only
        /// when that descriptor write succeeds.
        /// </summary>
        protected virtual async Task<bool> SubscribeToDtx(string stepToLog, GattClientCharacteristicConfigurationDescriptorValue value)
        {
            try
            {
                // Keeps the entry taken before the await so the characteristic is stored on the
                // same entry the handler is attached to.
                var localCachedDevice = _CachedDevice;
                var setChDtx = await _CachedDevice.IOService.GetCharacteristicsForUuidAsync(new Guid(_CharacteristicDataTxUUID));
                localCachedDevice.ChDtx = setChDtx;

                if (setChDtx == null || setChDtx.ProtocolError.HasValue || setChDtx.Status != GattCommunicationStatus.Success || setChDtx.Characteristics?.Count <= 0)
                {
                    LogWarning(stepToLog + "Characteristics NOT FOUND");
                    return false;
                }
                else
                {
                    LogInfo(stepToLog + "Characteristics FOUND = " + localCachedDevice.ChDtx.Characteristics[0]);
                }

                // Removing the handler before adding it keeps a repeated subscription from
                // delivering each value twice.
                localCachedDevice.ChDtx.Characteristics[0].ValueChanged -= localCachedDevice.DataReceivedCD;
                localCachedDevice.ChDtx.Characteristics[0].ValueChanged += localCachedDevice.DataReceivedCD;

                var result = await localCachedDevice.ChDtx.Characteristics[0].WriteClientCharacteristicConfigurationDescriptorAsync(value);
                if (result == GattCommunicationStatus.Success)
                {
                    LogDebug(stepToLog + "Established");
                    return true;
                }
                else
                {
                    LogWarning(stepToLog + "FAILED");
                    return false;
                }
            }

            catch (Exception ex)
            {
                LogError("Subscription failed", ex);
                return false;
            }
        }

        #region Callbacks

        /// <summary>
        /// Copies each changed value into a new array, logs it and hands it to ReceivedData.
        /// Exceptions, including any thrown by subscribers, are logged and stop there.
        /// </summary>
        protected void DataReceivedW10(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            try
            {
                var data = args.CharacteristicValue.ToArray();

                LogData(LogMess.BTSerial_Data + sender?.ToString(), data);

                ReceivedData?.Invoke(data);
            }
            catch (Exception ex)
            {
                LogError("Data receive failed", ex);
            }
        }
        #endregion

        #region Temp

        /// <summary>
        /// Each log line is prefixed with the calling member, filled in by CallerMemberName, and
        /// the current Status, and is tagged with this class's name.
        /// </summary>
        protected virtual void LogInfo(string message, [CallerMemberName] string caller = "LogInfo") => Logger.I(caller + ": " + Status.ToString() + ": " + message, "MITEVEX.BLE.W10.BleManager");

        protected virtual void LogDebug(string message, [CallerMemberName] string caller = "LogDebug") => Logger.D(caller + ": " + Status.ToString() + ": " + message, "MITEVEX.BLE.W10.BleManager");

        protected virtual void LogWarning(string message, [CallerMemberName] string caller = "LogWarning") => Logger.W(caller + ": " + Status.ToString() + ": " + message, "MITEVEX.BLE.W10.BleManager");

        /// <summary>
        /// Same format as the others, with an optional exception passed through to the logger.
        /// </summary>
        protected virtual void LogError(string message, Exception ex = null, [CallerMemberName] string caller = "LogError") => Logger.E(caller + ": " + Status.ToString() + ": " + message, ex, "MITEVEX.BLE.W10.BleManager");

        /// <summary>
        /// Logs a byte payload at debug level together with the message.
        /// </summary>
        protected virtual void LogData(string message, byte[] data, [CallerMemberName] string caller = "LogDebug") => Logger.DS(caller + ": " + Status.ToString() + ": " + message, data, null, "MITEVEX.BLE.W10.BleManager");

        #endregion
    }
}
