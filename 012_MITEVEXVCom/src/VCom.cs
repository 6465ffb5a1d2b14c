using System;
namespace MITEVEX.VCom
{
    /// <summary>
    /// Timing settings for device communication; scan, connect and ping timeouts depend on the
    /// layer, while write timeout and retry counts are the same for every layer.
    /// </summary>
    public static class VCom
    {
        //Based on the layer connection, we set the appropriate timeouts

        public static readonly UInt64 Timeout = 11442182677366623389UL;

        public static readonly UInt64 SleepTime = 11646767826930337692UL;

        /// <summary>
        /// Provides the appropriate Scan timeout(USB don't need this same long scan
        /// timeout and only worked to create rework to the HCU
        /// </summary>
        public static int COMM_TIMEOUT_SCAN_MS(e_VComLayer layer)
        {
            // Only Usb gets the short 1000 ms scan; every other layer, including unknown values,
            // falls back to 10000 ms.
            if (layer == e_VComLayer.Usb)
                return 1000;
            return 10000;
        }

        public static int COMM_TIMEOUT_CONNECT_MS(e_VComLayer layer)
        {
            // Usb connects within 5000 ms; all other layers wait 20000 ms.
            if (layer == e_VComLayer.Usb)
                return 5000;
            return 20000;
        }

        public static int COMM_TIMEOUT_PING_MS(e_VComLayer layer)
        {
            switch (layer)
            {
                // Grpc and Ethernet ping at 500 ms; Usb and any other layer use 1000 ms.
                case e_VComLayer.Grpc:
                case e_VComLayer.Ethernet:
                    return 500;
                default:
                    return 1000;
            }
        }

        public static int COMM_TIMEOUT_WRITE_MS
        {
            get { return 3000; }
        }

        public static int COMM_WRITE_RETRIES
        {
            get { return 3; }
        }

        public static int COMM_SESSION_MULTIPACKET_SEND_RETRIES
        {
            get { return 4; }
        }
    }
}
