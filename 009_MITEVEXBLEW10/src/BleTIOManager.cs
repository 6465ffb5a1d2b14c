/*
 * Connects to a Bluetooth LE device and runs the setup for two kinds of module: a terminal-IO
 * module with MTU and flow-control credit characteristics, or a standard one. ConnectStart caches
 * a TIODeviceCache, opens the GATT service and calls DetectBtModule, which picks the module kind
 * from the characteristics it finds, then runs further steps separated by 300 ms pauses. For a
 * terminal-IO module, the _TerminalIOEnable flags record three events: the data subscription, the
 * MTU notification and the credits notification. Whichever path sees all three flags set calls
 * WriteMtuBytes, and that method goes on to RequestCredits, which sets Status to Service. The
 * public WriteCredits and WriteMTU block on their GATT writes and return integer result codes, and
 * CancelConnection clears the flags and the stored MTU.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using MITEVEX.BLE.Core;
using MITEVEX.BLE.Core.Utility;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;
using Constants = MITEVEX.BLE.Core.Utility.Constants;

namespace MITEVEX.BLE.W10
{
    public sealed partial class BleTIOManager : BleManager, IBleTIOManager, IBleManager
    {
        #region Variables
        /// <summary>
        /// Bit flags recording which terminal-IO setup events have happened so far.
        /// CancelConnection resets them to 0, so flags never carry over into a new connection.
        /// </summary>
        private e_S50TerminalIOEnable _TerminalIOEnable;
        /// <summary>
        /// MTU taken from the last MTU notification as a little-endian 16-bit value and never below
        /// Constants.ATT_PAYLOAD_SIZE_DEFAULT. It stays 0 until the first notification arrives, and
        /// WriteMtuBytes writes it back to the device.
        /// </summary>
        private int _Mtu;
        private Action<byte> _CreditsForSendReceived;
        private Action<int> _MtuReceived;
        #endregion

        #region Properties

        /// <summary>
        /// Null when there is no cached device or the cached device is not a TIODeviceCache. The
        /// setup methods dereference it without checks, so they depend on ConnectStart having added
        /// the entry first.
        /// </summary>
        private TIODeviceCache _CachedTIODevice => _CachedDevice is TIODeviceCache ? (TIODeviceCache)_CachedDevice : null;
        #endregion

        #region Constructor
        public BleTIOManager()
        {
        }
        #endregion

        #region Destructor
        /// <summary>
        /// Returning early when already disposed keeps base.Dispose from running twice. This class
        /// has no resources of its own to release.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_Disposed)
                return;

            base.Dispose(disposing);
        }
        #endregion

       
        /// <summary>
        /// OnCreditsValueChanged invokes this with the first byte of each credits notification
        /// before it checks Status, so it fires during setup as well as in Service.
        /// </summary>
        public Action<byte> CreditsForSendReceived
        {
            get { return _CreditsForSendReceived; }
            set { _CreditsForSendReceived = value; }
        }

        /// <summary>
        /// OnMtuValueChanged invokes this only while Status is Service. Before that, the received
        /// value is only kept in _Mtu for WriteMtuBytes.
        /// </summary>
        public Action<int> MtuReceived
        {
            get { return _MtuReceived; }
            set { _MtuReceived = value; }
        }

        /// <summary>
        /// Returns 2 when the credits characteristic has not been resolved, 1 when the write fails
        /// and 0 on success. There is no catch here, so an exception from the write reaches the
        /// caller wrapped by Result.
        /// </summary>
        public int WriteCredits(byte creditsForReceive)
        {
            var cache = _CachedTIODevice;
            if (cache?.ChCrx == null)
            {
                LogError("Credits characteristic is not available.");
                return 2;
            }

            // Task.Run runs the await on the thread pool, so the blocking Result call does not
            // wait for a continuation on the caller's context.
            var gattWriteResult = Task.Run(async () =>
            {
               return await cache.ChCrx.Characteristics[0]
                    .WriteValueWithResultAsync(new byte[] { creditsForReceive }.AsBuffer(), GattWriteOption.WriteWithResponse)
                    .AsTask().ConfigureAwait(false);
            }).Result;
            // A write counts as successful only with a non-null result, no protocol error and
            // Success status. Every write in this class uses the same test.
            if (gattWriteResult == null || gattWriteResult.ProtocolError.HasValue ||
                gattWriteResult.Status != GattCommunicationStatus.Success)
            {
                LogError($"gattWriteResult: {gattWriteResult}, protocolError: {gattWriteResult?.ProtocolError}, status: {gattWriteResult?.Status}");
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Returns 3 for a non-positive mtu, 1 on a failed write, 2 on any exception and 0 on
        /// success. A null cache or an unresolved Mrx characteristic throws inside the try and so
        /// gives 2. This method updates neither _Mtu nor MTU.
        /// </summary>
        public int WriteMTU(int mtu)
        {
            try
            {
                if (mtu <= 0)
                    return 3;

                LogDebug("Writing mtu: " + mtu);
                // Little-endian with the low byte first: 247 becomes {0xF7, 0x00} and 512 becomes
                // {0x00, 0x02}. Bits above 16 are dropped.
                var bMTU = new byte[2];
                bMTU[0] = (byte)mtu;
                bMTU[1] = (byte)((mtu >> 8));
                var gattWriteResult = Task.Run(async () =>
                {
                    return await _CachedTIODevice.ChMrx.Characteristics[0].WriteValueWithResultAsync(bMTU.AsBuffer(), GattWriteOption.WriteWithResponse).AsTask().ConfigureAwait(false);
                }).Result;
                if (gattWriteResult == null || gattWriteResult.ProtocolError.HasValue ||
                    gattWriteResult.Status != GattCommunicationStatus.Success)
                {
                    LogError($"gattWriteResult: {gattWriteResult}, protocolError: {gattWriteResult?.ProtocolError}, status: {gattWriteResult?.Status}");
                    return 1;
                }

                return 0;
            }
            catch (Exception e)
            {
                LogError("Failure.", e);
                return 2;
            }
        }
        
        public void SetCurrentCreditForSend(byte currentCreditForSend)
        {
        }

        /// <summary>
        /// Returns false at the first step that fails. A true result means every step for the
        /// detected module kind completed, but Status may only reach Service later, from a
        /// notification handler.
        /// </summary>
        protected override async Task<bool> ConnectStart(DeviceInformation device)
        {
            #region Save Created BleDevice
            // This entry must exist before the next steps, because they read _CachedTIODevice
            // without a null check.
            var exists = _CachedTIODevice != null;
            if (!exists)
                _DevicesCache.Add(device.Id, new TIODeviceCache(device) { DataReceivedCD = DataReceivedW10 });

            LogDebug($"Device.Count: {_DevicesCache.Count}, exist: {exists}, " +
                     $"IsEnabled: {device.IsEnabled},Kind: {device.Kind}," +
                     $"IsPaired: {device.Pairing.IsPaired}, " +
                     $"Name: {device.Name}, Id: {device.Id}");
            #endregion

            #region Get IO Characteristics
            var gattDeviceService = await GattDeviceService.FromIdAsync(device.Id);
            LogDebug("GattDeviceService of Service Data Access: " + _CachedTIODevice.IOService + "," + gattDeviceService);
            // Setup fails only when no fresh service could be opened and none was cached from
            // before.
            if (null == gattDeviceService && null == _CachedTIODevice.IOService)
            {
                LogError("GattDeviceService could not be accessed.");
                return false;
            }

            // A freshly opened service always replaces the cached one. The log level shows only
            // whether a cached service was being replaced.
            if (null != gattDeviceService)
            {
                if (null != _CachedTIODevice.IOService)
                {
                    LogWarning("Using service provided by the ManagedDevice: " + _CachedTIODevice.IOService);
                }
                else
                {
                    LogInfo("Caching the new service: " + gattDeviceService);
                }

                _CachedTIODevice.IOService = gattDeviceService;
            }
            else
            {
                LogWarning("Using service provided by the ManagedDevice: " + _CachedTIODevice.IOService);
            }

            LogWarning(_CachedTIODevice.IOService.Session?.SessionStatus + "," + Status);
            // If the service's session is already Active, the method returns false and no further
            // setup runs.
            if (_CachedTIODevice.IOService.Session?.SessionStatus == GattSessionStatus.Active)
                return false;
            #endregion

            // This class's DetectBtModule always returns true after probing. Its real effect is
            // setting BleModule and the two data UUIDs that the steps below use.
            if (!await DetectBtModule("Check if HM10 BLE Module.").ConfigureAwait(false))
                return false;

            // Terminal-IO path: write the CCCD, initialise the characteristics, then subscribe,
            // which sets DataNotification. After that, the MTU is written only if not yet in
            // Service.
            if (e_BLEModule.TerminalIO == BleModule)
            {
                await Task.Delay(300);
                if (!await WriteCccd("Write CCCD.").ConfigureAwait(false))
                    return false;

                await Task.Delay(300);
                if (!await InitializeCharacteristics("Initialize IO Characteristics.").ConfigureAwait(false))
                    return false;

                await Task.Delay(300);
                if (!await SubscribeToDtx("Subscribe to data.", GattClientCharacteristicConfigurationDescriptorValue.Notify).ConfigureAwait(false))
                    return false;

                // If MTU and credits notifications arrived before the subscription finished, the
                // handlers did not write the MTU because DataNotification was still missing. This
                // branch then does it, once all three flags are present.
                if (Status != e_BLEStatus.Service)
                {
                    if ((_TerminalIOEnable & e_S50TerminalIOEnable.DataNotification) != 0 &&
                        (_TerminalIOEnable & e_S50TerminalIOEnable.MtuNotification) != 0 &&
                        (_TerminalIOEnable & e_S50TerminalIOEnable.CreditsNotification) != 0)
                    {
                        await Task.Delay(300);
                        // WriteMtuBytes also requests credits, which moves Status to Service on
                        // this path.
                        if (!await WriteMtuBytes("Write MTU.").ConfigureAwait(false))
                            return false;
                    }
                    else
                        LogDebug("Char Mode: " + ((Enum)_TerminalIOEnable).ToString("G"));
                }
            }
            else
            {
                // Standard path: initialise, subscribe and request credits. RequestCredits does
                // not set Service here; OnCreditsValueChanged does that when the first credits
                // notification arrives.
                await Task.Delay(300);
                if (!await InitializeCharacteristics("Initialize IO Characteristics.").ConfigureAwait(false))
                    return false;

                await Task.Delay(300);
                if (!await SubscribeToDtx("Subscribe to data.", GattClientCharacteristicConfigurationDescriptorValue.Notify).ConfigureAwait(false))
                    return false;

                await Task.Delay(300);
                if (!await RequestCredits("Request credits.").ConfigureAwait(false))
                    return false;

                DetectMtuSize();
            }

            return true;
        }

        /// <summary>
        /// Clearing the flags and _Mtu makes the next connection collect its notifications from
        /// scratch instead of reusing old values.
        /// </summary>
        protected override void CancelConnection(object sender = null, System.Timers.ElapsedEventArgs e = null)
        {
            base.CancelConnection(sender, e);
            _TerminalIOEnable = 0;
            _Mtu = 0;
        }

        /// <summary>
        /// Detect which BLE Module is available.
        /// </summary>
        /// <param name="stepToLog"></param>
        /// <returns></returns>
        protected override async Task<bool> DetectBtModule(string stepToLog)
        {
            // Each flag stays true unless its characteristic is still missing after the second of
            // two lookups made 300 ms apart.
            var bMtx = true;
            var bMrx = true;
            /*---------------------------*/
            var cache = _CachedTIODevice;
            // The lookup result is stored on the cache, where WriteMTU and WriteMtuBytes later
            // read ChMrx.
            cache.ChMtx = await cache.IOService.GetCharacteristicsForUuidAsync(new Guid(Constants.BLE_CHAR_MAX_TRANSFER_UNIT_UUID));
            cache = null;

            if (!IsCharacteristicAvailable(_CachedTIODevice.ChMtx))
            {
                LogError(stepToLog + $"Characteristics for Service Mtx not found! {_CachedTIODevice.ChMtx}, protocolError: {_CachedTIODevice.ChMtx?.ProtocolError}, status: {_CachedTIODevice.ChMtx?.Status}, Characteristics: {_CachedTIODevice.ChMtx?.Characteristics?.Count}");

                await Task.Delay(300);
                cache = _CachedTIODevice;
                cache.ChMtx = await cache.IOService.GetCharacteristicsForUuidAsync(new Guid(Constants.BLE_CHAR_MAX_TRANSFER_UNIT_UUID));
                cache = null;

                if (!IsCharacteristicAvailable(_CachedTIODevice.ChMtx))
                {
                    LogError(stepToLog + $"Characteristics for Service Mtx not found! {_CachedTIODevice.ChMtx}, protocolError: {_CachedTIODevice.ChMtx?.ProtocolError}, status: {_CachedTIODevice.ChMtx?.Status}, Characteristics: {_CachedTIODevice.ChMtx?.Characteristics?.Count}");
                    bMtx = false;
                }
            }
            /*---------------------------*/
            cache = _CachedTIODevice;
            cache.ChMrx = await cache.IOService.GetCharacteristicsForUuidAsync(new Guid(Constants.BLE_CHAR_MTU_REQUEST_UUID));
            cache = null;

            if (!IsCharacteristicAvailable(_CachedTIODevice.ChMrx))
            {
                LogError(stepToLog + $"Characteristics for Service Mrx not found! {_CachedTIODevice.ChMrx}, protocolError: {_CachedTIODevice.ChMrx?.ProtocolError}, status: {_CachedTIODevice.ChMrx?.Status}, Characteristics: {_CachedTIODevice.ChMrx?.Characteristics?.Count}");

                await Task.Delay(300);
                cache = _CachedTIODevice;
                cache.ChMrx = await cache.IOService.GetCharacteristicsForUuidAsync(new Guid(Constants.BLE_CHAR_MTU_REQUEST_UUID));
                cache = null;

                if (!IsCharacteristicAvailable(_CachedTIODevice.ChMrx))
                {
                    LogError(stepToLog + $"Characteristics for Service Mrx not found! {_CachedTIODevice.ChMrx}, protocolError: {_CachedTIODevice.ChMrx?.ProtocolError}, status: {_CachedTIODevice.ChMrx?.Status}, Characteristics: {_CachedTIODevice.ChMrx?.Characteristics?.Count}");
                    bMrx = false;
                }
            }
            /*---------------------------*/
            BleModule = bMtx & bMrx ? e_BLEModule.TerminalIO : e_BLEModule.Standard;

            // Both module kinds use the same data UUIDs.
            _CharacteristicDataTxUUID = Constants.BLE_CHAR_SMARTRF_DATA_UUID;
            _CharacteristicDataRxUUID = Constants.BLE_CHAR_DATA_TEST_UUID;
            /*---------------------------*/
            return true;
        }

        /// <summary>
        /// All four conditions must hold. A null Characteristics list makes the comparison null
        /// &gt; 0, which is false.
        /// </summary>
        private static bool IsCharacteristicAvailable(GattCharacteristicsResult characteristics)
        {
            return null != characteristics && !characteristics.ProtocolError.HasValue &&
                   characteristics.Status == GattCommunicationStatus.Success &&
                   characteristics.Characteristics?.Count > 0;
        }

        /// <summary>
        /// DataNotification is set only when subscribing succeeds on a terminal-IO module. It is
        /// one of the three flags that start the MTU write.
        /// </summary>
        protected override async Task<bool> SubscribeToDtx(string stepToLog, GattClientCharacteristicConfigurationDescriptorValue value)
        {
            var result = await base.SubscribeToDtx(stepToLog, value);
            if (result && BleModule == e_BLEModule.TerminalIO)
                _TerminalIOEnable = _TerminalIOEnable | e_S50TerminalIOEnable.DataNotification;
            return result;
        }

        /// <summary>
        /// Writes _Mtu little-endian to the Mrx characteristic with the default write option,
        /// retrying once after 300 ms. On success it updates MTU and then returns the result of
        /// RequestCredits.
        /// </summary>
        private async Task<bool> WriteMtuBytes(string stepToLog)
        {
            var bMTU = new byte[2];
            bMTU[1] = (byte)(_Mtu >> 8);
            bMTU[0] = (byte)_Mtu;

            var gattWriteResult = await _CachedTIODevice.ChMrx.Characteristics[0].WriteValueWithResultAsync(bMTU.AsBuffer());
            if (gattWriteResult == null || gattWriteResult.ProtocolError.HasValue ||
                gattWriteResult.Status != GattCommunicationStatus.Success)
            {
                LogError($"{stepToLog}, Cannot write MTU first time ... gattWriteResult: {gattWriteResult}, protocolError: {gattWriteResult?.ProtocolError}, status: {gattWriteResult?.Status}");

                await Task.Delay(300);

                gattWriteResult = await _CachedTIODevice.ChMrx.Characteristics[0].WriteValueWithResultAsync(bMTU.AsBuffer());
                if (gattWriteResult == null || gattWriteResult.ProtocolError.HasValue ||
                    gattWriteResult.Status != GattCommunicationStatus.Success)
                {
                    LogError($"{stepToLog}, Cannot write MTU first time ... gattWriteResult: {gattWriteResult}, protocolError: {gattWriteResult?.ProtocolError}, status: {gattWriteResult?.Status}");
                    return false;
                }
            }
            else
                LogDebug($"{stepToLog}, MTU written, status: {gattWriteResult.Status}");

            // MTU is assigned only after a write has succeeded, so a failed write leaves the
            // previous value in place.
            LogDebug($"MTU {_Mtu} applied.");
            MTU = _Mtu;

            await Task.Delay(300);
            return await RequestCredits("Request credits.").ConfigureAwait(false);
        }

        /// <summary>
        /// Looks up the Crx characteristic and writes TIO_INITIAL_CREDITS_FOR_RECEIVE to it as one
        /// byte. The lookup and the write are each retried once after 300 ms.
        /// </summary>
        private async Task<bool> RequestCredits(string stepToLog)
        {
            var cache = _CachedTIODevice;
            cache.ChCrx = await cache.IOService.GetCharacteristicsForUuidAsync(new Guid(Constants.BLE_CHAR_CREDITS_RX_UUID));
            cache = null;

            if (!IsCharacteristicAvailable(_CachedTIODevice.ChCrx))
            {
                LogError(stepToLog + $"Characteristics for Service Crx not found! {_CachedTIODevice.ChCrx}, protocolError: {_CachedTIODevice.ChCrx?.ProtocolError}, status: {_CachedTIODevice.ChCrx?.Status}, Characteristics: {_CachedTIODevice.ChCrx?.Characteristics?.Count}");

                await Task.Delay(300);
                cache = _CachedTIODevice;
                cache.ChCrx = await cache.IOService.GetCharacteristicsForUuidAsync(new Guid(Constants.BLE_CHAR_CREDITS_RX_UUID));
                cache = null;

                if (!IsCharacteristicAvailable(_CachedTIODevice.ChCrx))
                {
                    LogError(stepToLog + $"Characteristics for Service Crx not found! {_CachedTIODevice.ChCrx}, protocolError: {_CachedTIODevice.ChCrx?.ProtocolError}, status: {_CachedTIODevice.ChCrx?.Status}, Characteristics: {_CachedTIODevice.ChCrx?.Characteristics?.Count}");
                    return false;
                }
            }

            LogDebug($"{stepToLog}, Crx characteristic: {_CachedTIODevice.ChCrx.Characteristics[0]}");
            await Task.Delay(300);

            var gattWriteResult = await _CachedTIODevice.ChCrx.Characteristics[0].WriteValueWithResultAsync(new byte[] { MITEVEX.BLE.Core.Constants.TIO_INITIAL_CREDITS_FOR_RECEIVE }.AsBuffer());
            if (gattWriteResult == null || gattWriteResult.ProtocolError.HasValue ||
                gattWriteResult.Status != GattCommunicationStatus.Success)
            {
                LogError($"{stepToLog}, Cannot write credits ... gattWriteResult: {gattWriteResult}, protocolError: {gattWriteResult?.ProtocolError}, status: {gattWriteResult?.Status}");

                await Task.Delay(300);

                gattWriteResult = await _CachedTIODevice.ChCrx.Characteristics[0].WriteValueWithResultAsync(new byte[] { MITEVEX.BLE.Core.Constants.TIO_INITIAL_CREDITS_FOR_RECEIVE }.AsBuffer());
                if (gattWriteResult == null || gattWriteResult.ProtocolError.HasValue ||
                    gattWriteResult.Status != GattCommunicationStatus.Success)
                {
                    LogError($"{stepToLog}, Cannot write credits ... gattWriteResult: {gattWriteResult}, protocolError: {gattWriteResult?.ProtocolError}, status: {gattWriteResult?.Status}");
                    return false;
                }
            }
            else
                LogDebug($"{stepToLog}, credits written, status: {gattWriteResult.Status}");

            // Only terminal-IO modules reach Service here. Standard modules reach it in
            // OnCreditsValueChanged.
            if (BleModule == e_BLEModule.TerminalIO)
            {
                LogInfo($"Status {Status} changed to Service.");
                Status = e_BLEStatus.Service;
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the MTU from the first two notification bytes, low byte first. For example,
        /// {0xF7, 0x00} gives 247, and a result below the default is raised to it. A payload
        /// shorter than two bytes throws, and the catch below logs it.
        /// </summary>
        private void OnMtuValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            try
            {
                var data = args.CharacteristicValue.ToArray();
                LogDebug("MTU value changed: Sender: " + sender?.ToString() + " Data: " + MITEVEX.Utility.Core.Utility.Stringify(data, null, false));
                _Mtu = 0;
                // The shift binds tighter than the bitwise OR, so data[1] is shifted into the high
                // byte before it is combined.
                _Mtu = _Mtu | data[1] << 8;
                _Mtu = _Mtu | data[0];
                if (_Mtu < Constants.ATT_PAYLOAD_SIZE_DEFAULT)
                {
                    LogWarning("Received MTU below default: " + _Mtu);
                    _Mtu = Constants.ATT_PAYLOAD_SIZE_DEFAULT;
                }

                // Once in Service the new MTU only goes to the callback. Before Service it counts
                // as the MTU notification step of setup.
                if (Status == e_BLEStatus.Service)
                {
                    MtuReceived?.Invoke(_Mtu);
                }
                else
                {
                    _TerminalIOEnable |= e_S50TerminalIOEnable.MtuNotification;
                    if ((_TerminalIOEnable & e_S50TerminalIOEnable.DataNotification) != 0 &&
                        (_TerminalIOEnable & e_S50TerminalIOEnable.CreditsNotification) != 0)
                        WriteMtuBytes("Write MTU.").ConfigureAwait(false);
                    else
                        LogDebug("Char Mode: " + ((Enum)_TerminalIOEnable).ToString("G"));
                }
            }
            catch (Exception e)
            {
                LogError("Failure.", e);
            }
        }

        /// <summary>
        /// Passes the first byte to CreditsForSendReceived on every notification. An empty payload
        /// throws before the callback runs, and the catch below logs it.
        /// </summary>
        private void OnCreditsValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            try
            {
                var data = args.CharacteristicValue.ToArray();
                LogDebug("Credits value changed: Sender: " + sender?.ToString() + " Data: " + MITEVEX.Utility.Core.Utility.Stringify(data, null, false));
                CreditsForSendReceived?.Invoke(data[0]);

                // After Service, credits notifications only feed the callback and no longer affect
                // setup.
                if (Status == e_BLEStatus.Service)
                    return;

                // A standard module enters Service on its first credits notification. A
                // terminal-IO module instead records the credits flag and writes the MTU once the
                // data and MTU flags are also set.
                if (BleModule != e_BLEModule.TerminalIO)
                {
                    LogInfo($"Status {Status} changed to Service.");
                    Status = e_BLEStatus.Service;
                }
                else
                {
                    _TerminalIOEnable |= e_S50TerminalIOEnable.CreditsNotification;
                    if ((_TerminalIOEnable & e_S50TerminalIOEnable.DataNotification) != 0 &&
                        (_TerminalIOEnable & e_S50TerminalIOEnable.MtuNotification) != 0)
                        WriteMtuBytes("Write MTU.").ConfigureAwait(false);
                    else
                        LogDebug("Char Mode: " + ((Enum)_TerminalIOEnable).ToString("G"));
                }
            }
            catch (Exception e)
            {
                LogError("Failure.", e);
            }
        }

        #region Utility

        /// <summary>
        /// Each logger puts the calling member's name and the current Status before the message,
        /// with a different separator for each level. The default caller text appears only when no
        /// caller name is supplied.
        /// </summary>
        protected override void LogInfo(string message, [CallerMemberName]string caller = "BW10_TIO_I") => MITEVEX.Utility.Core.Logger.I($"{caller} Status: {Status.ToString()} --- " + message);
        protected override void LogDebug(string message, [CallerMemberName]string caller = "BW10_TIO_D") => MITEVEX.Utility.Core.Logger.D($"{caller} Status: {Status.ToString()} => " + message);
        protected override void LogWarning(string message, [CallerMemberName]string caller = "BW10_TIO_W") => MITEVEX.Utility.Core.Logger.W($"{caller} Status: {Status.ToString()} << " + message);
        protected override void LogError(string message, Exception ex = null, [CallerMemberName]string caller = "BW10_TIO_E") => MITEVEX.Utility.Core.Logger.E($"{caller} Status: {Status.ToString()} <= " + message, ex);
        protected override void LogData(string message, byte[] data, [CallerMemberName]string caller = "BW10_TIO_D") => MITEVEX.Utility.Core.Logger.DS($"{caller} Status: {Status.ToString()} -> " + message, data);
        #endregion
    }
}
