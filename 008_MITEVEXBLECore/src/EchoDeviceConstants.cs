using System;

namespace MITEVEX.BLE.Core
{
    public static class Constants
    {
        public const int ATT_MTU_SIZE_MAX = 514;
        /// <summary>
        /// The S50 implementation uses the reported length of the received ATT MTU packet to determine the size of the packet. As a result the ATT MTU packet will
        /// be clamped by the android bluetooth API at 158 bytes minus 3 bytes of header size. Current workaround is to only send a maximum of 155 bytes.
        /// </summary>
        public const int ATT_MTU_SIZE_S50 = 158;
        public const int ATT_MTU_SIZE_MIN = 23;
        public const int ATT_HEADER_SIZE = 3;
        public const int ATT_PAYLOAD_SIZE_MIN = ATT_MTU_SIZE_MIN - ATT_HEADER_SIZE; // 20 bytes

        #region internal UUIDs

        internal const string ATWJ1_SERVICE_UUID = "00000001-b47c-11eb-8529-0242ac130003";
        internal const string ATWJ1_CHAR_TX_RX_UUID = "00000002-b47c-11eb-8529-0242ac130003";

        // https://docs.sensative.ideaspot.no/other/service-uuids/
        internal const string FEFB_SERVICE_UUID = "0000a002-0000-1000-8000-00805f9b34fb";
        internal const string FEFB_SERVICE_UUID_AD = "A002"; // advertisement id
        internal const string FEFB_CHAR_READ_UUID = "0000c306-0000-1000-8000-00805f9b34fb";
        internal const string FEFB_CHAR_READ_UUID_AD = "C306";
        internal const string FEFB_CHAR_WRITE_UUID = "0000c304-0000-1000-8000-00805f9b34fb";
        internal const string FEFB_CHAR_WRITE_UUID_AD = "C304";
        internal const string FEFB_CHAR_UNIQUE_UUID = "0000fefb-0000-1000-8000-00805f9b34fb";
        internal const string FEFB_CHAR_UNIQUE_UUID_AD = "FEFB";

        // J1 Analyzer module, ESP32 BLE
        // Service and Characteristic IDs
        internal const string J1_SERVICE_A_UUID = "00000002-0000-1000-8000-008025000000";
        internal const string J1_SERVICE_UUID_AD = "00000001-0000-1000-8000-008025000000"; // advertisement id

        internal const string J1_CHAR_TX_RX_UUID = "00000004-0000-1000-8000-008025000000";
        internal const string J1_CHAR_TX_RX_UUID_AD = "00000003-0000-1000-8000-008025000000";

        internal const string J1_CHAR_RX_IOS_UUID = "0000000a-0000-1000-8000-008025000000";
        internal const string J1_CHAR_RX_IOS_UUID_AD = "00000009-0000-1000-8000-008025000000";

        #endregion internal UUIDs

        public const short WRITE_CRX_TIMEOUT_MS = 2000;
        public const short WRITE_MRX_TIMEOUT_MS = 2000;
        public const byte TIO_INITIAL_CREDITS_FOR_RECEIVE = 100;
        public const byte TIO_TRIGGER_CREDITS_FOR_RECEIVE = 50;

        //https://github.com/telit/iot-ble/tree/master/doc/wip/TIO/src  
        //https://github.com/telit-ble-api/telit-custom-services/blob/master/Telit_IoT_BLE-user_and_dev_guide-v3.6.3.pdf
        internal const string TIO_SERVICE_UUID = "0A756F73-8A1F-4A62-A2A4-162D03EA720C";
        internal const string TIO_SERVICE_UUID_AD = "B381A8F8-9314-6E97-1D49-DFC1A166B031";
        internal const string TIO_CHAR_ASYNC_CTRL_TX_UUID = "21058BDE-B8EF-11ED-AFA1-0242AC120002";
        internal const string TIO_CHAR_MTU_EXCHANGE_UUID_RX = "000018F0-0000-1000-8000-00805F9B34FB";
        internal const string TIO_CHAR_MTU_EXCHANGE_UUID_RX_AD = "18F0";
        internal const string TIO_CHAR_MTU_EXCHANGE_UUID_TX = "00002AF1-0000-1000-8000-00805F9B34FB";
        internal const string TIO_CHAR_MTU_EXCHANGE_UUID_TX_AD = "2AF1";
    }

    /// <summary>
    /// Feature support on module/app software
    /// </summary>
    [Flags]
    public enum e_BleFeatureSupport : UInt16
    {
        /// <summary>
        /// no feature support detected
        /// </summary>
        None = 0,
        /// <summary>
        /// printer feature supported
        /// </summary>
        Print = 1 << 0
    }
    /// <summary>
    /// Status of the connection
    /// </summary>
    public enum e_BLEStatus
    {
        PowerOff = 0, Idle, Scanning, Connecting, Connected, Error,
        // names of the older W10 managers; Service (TIO ready for data) is the connected state
        IDDLE = Idle, SCANNING = Scanning, CONNECTING = Connecting, CONNECTED = Connected, Service = Connected, ERROR = Error
    }
    /// <summary>
    /// Module type connected
    /// </summary>
    public enum e_BLEModule : Byte
    {
        Unknown = 0,                    
        BlueModSR = 1,                  // BlueCore module for SiRGas
        BlueModS50 = 2,                 // BlueCore module for S50
        ATWILC3000 = 3,                 // Chemist ID
        ESP32_Chemist = 4,              // ESP32 - reserved for future Chemist
        ESP32_J1 = 5,                   // J1 analyzer 
        ESP32_Gas = 6,                  // Gas analyzer      
        ESP32_Printer = 7,              // Printer
        // names of the older W10 managers
        UNSUPPORTED = Unknown, TerminalIO = BlueModS50, BM77 = BlueModSR,
        BM78 = 8,                       // module with upstream and downstream characteristics
        Standard = 9                    // TIO service without MTU characteristics
    }
    /// <summary>
    /// Error state
    /// </summary>
    public enum e_BLEErrors : Byte
    {
        None,// no error                                                                                                             
        Init, // error during init
        Scan, // error while scanning/discovery
        Connect, // connection error
        Write_op, // error during writing
        Read_op, // error during reading
        BondDevice, //failed to use device bondmanager
        MissingCharacteristic, // failed to get characteristic
        // names of the older W10 managers
        NO_ERROR = None, ScanError = Scan, ConnectError = Connect,
    }
    /// <summary>
    /// enable TIO to enter command mode due to special character on DTX exchange
    /// </summary>
    public enum e_S50TerminalIOEnable : Byte
    {
        Disabled = 0,
        Enabled_DTX = 1 << 0,
        Received_MTX = 1 << 1,
        Received_CTX = 1 << 2,
        // names of the older W10 managers
        DataNotification = Enabled_DTX, MtuNotification = Received_MTX, CreditsNotification = Received_CTX
    }
    /// <summary>
    /// Signal Strength approximation on a BLE connection used for advertisement
    /// </summary>
    public enum e_SignalRangeStrength : Byte
    {
        /// <summary>
        /// Typically a 1 bar reception strength
        /// </summary>
        Weak = 0,
        /// <summary>
        /// Typically a 2 bar reception strength — this strength represents an acceptable ‘average’ maintained connection
        /// </summary>
        Fair,
        /// <summary>
        /// Typically a 3 bar reception strength
        /// </summary>
        Good,
        /// <summary>
        /// Typically a 4+ bar reception strength
        /// </summary>
        Excellent
    }
}
