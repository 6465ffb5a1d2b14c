/*
 * Holds what is known about one Bluetooth LE device: its enumeration record, its GATT service, the
 * characteristic lookup results found on it, and the notification handler. The base class keeps
 * two characteristic results, and the derived class adds four more. Dispose writes a status line,
 * then releases the session and service and clears every stored reference.
 */
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;
namespace MITEVEX.BLE.W10
{
    public class DeviceCache
    {
        protected DeviceInformation _DeviceInfo;
        public DeviceCache(DeviceInformation deviceInfo)
        {
            _DeviceInfo = deviceInfo;
        }
        public string Name
        {
            get
            {
                // Returns null once Dispose has cleared the device record.
                return _DeviceInfo?.Name;
            }
        }
        GattDeviceService _IOService;
        public GattDeviceService IOService { get => _IOService; set => _IOService = value; }
        GattCharacteristicsResult _ChDtx;
        public GattCharacteristicsResult ChDtx { get => _ChDtx; set => _ChDtx = value; }
        GattCharacteristicsResult _ChDrx;
        public GattCharacteristicsResult ChDrx { get => _ChDrx; set => _ChDrx = value; }
        /// <summary>
        /// Handler of the data characteristic's notifications: the manager that made this cache.
        /// </summary>
        public Windows.Foundation.TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> DataReceivedCD { get; set; }

        public virtual string Dispose()
        {
            // The status is read first because the session is disposed below; with no service or
            // session, only the label and newline remain.
            var str = "GatService Session Status: " + IOService?.Session?.SessionStatus.ToString() + "\n";
            _DeviceInfo = null;

            // The session is disposed before its service, and then the references are dropped.
            IOService?.Session?.Dispose();
            IOService?.Dispose();
            IOService = null;
            ChDtx = null;
            ChDrx = null;
            return str;
        }
    }
    public class TIODeviceCache : DeviceCache
    {
        public TIODeviceCache(DeviceInformation deviceInfo) : base(deviceInfo)
        {
        }
        GattCharacteristicsResult _ChMtx;
        public GattCharacteristicsResult ChMtx { get => _ChMtx; set => _ChMtx = value; }
        GattCharacteristicsResult _ChCtx;
        public GattCharacteristicsResult ChCtx { get => _ChCtx; set => _ChCtx = value; }
        GattCharacteristicsResult _ChMrx;
        public GattCharacteristicsResult ChMrx { get => _ChMrx; set => _ChMrx = value; }
        GattCharacteristicsResult _ChCrx;
        public GattCharacteristicsResult ChCrx { get => _ChCrx; set => _ChCrx = value; }
        public override string Dispose()
        {
            // The base teardown runs first, and its status string is passed on unchanged.
            var str = base.Dispose();
            ChMtx = null;
            ChCtx = null;
            ChMrx = null;
            ChCrx = null;
            return str;
        }
    }
}
