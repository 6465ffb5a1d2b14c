using System;
using System.Threading.Tasks;

using MITEVEX.BLE.Core;

namespace MITEVEX.BLE.W10
{
    public partial class BleManager
    {
        /// <summary>
        /// These modules have no Modbus address of their own.
        /// </summary>
        /// <returns>0: the modbus address cannot change for this device</returns>
        public Task<byte> ModbusAddressRead(int timeout = 500) => Task.FromResult((byte)0);

        /// <summary>
        /// The modules these managers drive tell no optional feature.
        /// </summary>
        public e_BleFeatureSupport Features => e_BleFeatureSupport.None;

        /// <summary>
        /// Payload size of one packet without fragmentation: read now from the GATT session's PDU size
        /// and again whenever the session renegotiates it.
        /// </summary>
        protected void DetectMtuSize()
        {
            var session = _CachedDevice?.IOService?.Session;
            if (session == null)
            {
                LogWarning("No GATT session to read the MTU from");
                return;
            }
            session.MaxPduSizeChanged -= OnMaxPduSizeChanged;
            session.MaxPduSizeChanged += OnMaxPduSizeChanged;
            OnMaxPduSizeChanged(session, null);
        }
    }

    /// <summary>
    /// Log texts of the W10 managers.
    /// </summary>
    internal static class LogMess
    {
        internal const string PPBT_Err_Not_Connected = "Not connected to a device";
        internal const string PPBT_Err_BLE_NotSupported = "The device offers no GATT service";
        internal const string PPBT_Err_Service_NotFound = "Device service not found in the cache";
        internal const string PPBT_Err_Service_ReconnectError = "No new service, reusing the cached one: ";
        internal const string Bluetooth_WarningServiceRepeatedConnect = "Service: ";
        internal const string GATT_DTx_Found = "Write characteristic found: ";
        internal const string GATT_DTx_Error = "Write failed: ";
        internal const string GATT_DTx_DetectBTSerial = "Detect module: ";
        internal const string GATT_DTx_SubscribeForData = "Subscribe to data: ";
        internal const string GATT_Data_Send = "Sent";
        internal const string BTSerial_Data = "Received from ";
        internal const string ScanQueryDevices = "Query devices of service ";
        internal const string ScanQueryDevicesCount_d = "Query devices of {0} services";
        internal const string ScanQueryDevicesCountFounded_d = "Found {0} devices of service {1}";
        internal const string ScanQueryDevicesCountResult_d = "Found {0} named devices";
    }
}
