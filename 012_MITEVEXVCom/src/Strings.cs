namespace MITEVEX.VCom
{
    /// <summary>
    /// Prefixes of the device names that tell their layer apart (upper case, as LayerUtility.Detect
    /// compares them): serial ports, BLE addresses, gRPC URLs and BLE-tunnelled gRPC devices.
    /// </summary>
    public static class Strings
    {
        public const string FirmwareInterface = "COM";
        public const string Address = "BT:";
        public const string Https = "HTTP";
        public const string Devices = "J1-";
    }
}
