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
        BleSPP = 5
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
        Error
    }


    /// <summary>
    /// Common errors that the layer interface may encounter.
    /// </summary>
    public enum e_VComErrors : byte
    {
        None = 0,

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
