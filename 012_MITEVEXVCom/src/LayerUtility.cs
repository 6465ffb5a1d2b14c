namespace MITEVEX.VCom
{
    using System;

    /// <summary>
    /// Helpers to classify a device and pick layer dependent timeouts
    /// </summary>
    public static class LayerUtility
    {
        /// <summary>
        /// Timeout for a serial write operation
        /// </summary>
        public const int COMM_TIMEOUT_WRITE_MS = 3000;

        /// <summary>
        /// Retries to resend a write operation encountering a timeout
        /// </summary>
        public const int COMM_WRITE_RETRIES = 3;

        /// <summary>
        /// Retries to resend a multi-pack write operation
        /// </summary>
        public const int COMM_SESSION_MULTIPACKET_SEND_RETRIES = 4;

        /// <summary>
        /// Deduce the vcom layer given a device name
        /// </summary>
        public static e_VComLayer Detect(string deviceName)
        {
			switch (deviceName?.ToUpperInvariant())
            {
                default:
                    return e_VComLayer.BleTIO;
                case null:
                case string s when (string.IsNullOrEmpty(s)):
                case string f when (f.StartsWith(Strings.FirmwareInterface)):
                    return e_VComLayer.Usb;
                case string s when (s.StartsWith(Strings.Address)):
                    return e_VComLayer.BleSPP;
                case string s when (s.StartsWith(Strings.Https)):
                    return e_VComLayer.Grpc;
                case string s when (s.StartsWith(Strings.Devices)):
                    return e_VComLayer.GrpcOverBle;
            }
        }

        /// <summary>
        /// Device scan timeout depending on the layer
        /// </summary>
        public static int ScanTimeoutMS(e_VComLayer layer)
        {
            switch (layer)
            {
                default:
                    return 10 * 1000;
                case e_VComLayer.Usb:
                    return 1 * 1000;
            }
        }

        /// <summary>
        /// Device connection timeout depending on the layer
        /// </summary>
        public static int ConnectTimeoutMS(e_VComLayer layer)
        {
            switch (layer)
            {
                default:
                    return 20 * 1000;
                case e_VComLayer.Usb:
                    return 5 * 1000;
            }
        }

        /// <summary>
        /// Ping interval depending on the layer
        /// </summary>
        public static int PingTimeoutMS(e_VComLayer layer)
        {
            switch (layer)
            {
                default:
                    return 1000;
                case e_VComLayer.Grpc :
                case e_VComLayer.Usb:
                    return 500;
            }
        }
    }
}
