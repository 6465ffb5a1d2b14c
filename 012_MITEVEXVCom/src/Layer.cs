namespace MITEVEX.VCom
{
    using System;

    /// <summary>
    /// Type of the communication
    /// </summary>
    public enum e_VComLayer : byte
    {
        None = 0,
        /// <summary>
        /// usb device
        /// </summary>
        Usb = 1,
        /// <summary>
        /// Bluetooth PRO device (by TI)
        /// </summary>
        BleTIO = 2,
        /// <summary>
        /// grpc-web connection
        /// </summary>
        Grpc = 3,
        /// <summary>
        /// grpc-web tunneled through a BLE/P connection
        /// </summary>
        GrpcOverBle = 4,
        /// <summary>
        /// Bluetooth Classic Serial Port Profile device
        /// </summary>
        BleSPP = 5,

        // The names other parts give the same layers.
        USB = Usb, HWSerial = Usb, UART_FTDI = Usb, eVC_Serial = Usb,
        BLE_TIO = BleTIO, Network = BleTIO, eVC_B120_Serial = BleTIO,
        GRPC = Grpc, COM2LAYER = Grpc, eVC_Grpc = Grpc,
        GRPC_BLE = GrpcOverBle, edgeGprc = GrpcOverBle, eVC_J1BLE_Impl = GrpcOverBle,
        BLE_SPP = BleSPP, edgeBt = BleSPP, eVC_Over_Ble = BleSPP,
        SERIAL = Usb, VComLayerCobs = Usb, Protocol = Usb, Driver = Usb, NetworkNoPing = BleSPP,
        Serial = Usb, WINHID = Usb, MiddleLayerV2 = Usb, LAYER_TIMEOUT_NORMAL = Usb, J1939_CONN = Usb,
        // Layers of other products that the session's print steps name (SessionService.PrintCurrent/.PrintDb): no transport here has them.
        J1939 = 6, Integra = 7, BleGenericForComputer = 8,
    }

    /// <summary>
    /// Layer Status
    /// </summary>
    public enum e_VComStatus : byte
    {
        /// <summary>
        /// Not scanning, not connected
        /// </summary>
        PowerOff,
        /// <summary>
        /// Not scanning, not connected
        /// </summary>
        Idle,
        /// <summary>
        /// Scanning for devices
        /// </summary>
        Scanning,
        /// <summary>
        /// Device found. Connection procedure.
        /// </summary>
        Connecting,
        /// <summary>
        /// Connected
        /// </summary>
        Connected,
        /// <summary>
        /// Not scanning, not connected. Error occured
        /// </summary>
        Error,
        /// <summary>
        /// Connected, the analyzer session is being set up
        /// </summary>
        CONFIGURING,

        // The names other parts give the same states.
        Disconnected = Idle, Discnct = Idle, IDLE = Idle, DISCONNECTED = Idle,
        Scanng = Scanning, FINDING_DEVICES = Scanning, DETECTINGLAYER = Scanning,
        Connng = Connecting, CONNECTING = Connecting,
        Connctd = Connected, CONNECTED = Connected, eConnected = Connected,
        Errored = Error, ERROR = Error, PortClsd = Error,
        Open = Connected, Opening = Connecting,
    }


    /// <summary>
    /// Common errors that the layer interface may encounter.
    /// </summary>
    public enum e_VComErrors : byte
    {
        None = 0,
        NO_ERROR = None, ErrOK = None,

        /// <summary>
        /// Fail to init or unsupported device
        /// </summary>
        Init = 1,

        /// <summary>
        ///  Fail to scan. It could be that a device with the given name is missing or broken.
        /// </summary>
        Scan = 2,

        /// <summary>
        /// Fail to open. It could be that the device is used by another file process. Try restarting the phone or restarting the program.
        /// </summary>
        Connect = 3,

        /// <summary>
        /// Fail to send the data to the device
        /// </summary>
        Write_op = 4,

        /// <summary>
        /// Fail to receive data from the device
        /// </summary>
        Read_op = 5,

        BleBondDevice = 6,
        BleMissingCharacteristic = 7
    }
}
