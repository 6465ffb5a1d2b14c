namespace MITEVEX.VCom
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Virtual communication layer interface. <br/>
    /// Flow:<br/>
    /// 1. Scan -> 2. Connect -> 3. Receive/Write -> 4. Disconnectl-> 5. StopScan<br/>
    /// Also: DisposeDelegate method at the end of the usage of the class.
    /// </summary>
    public interface IVCom
    {
        /// <summary>
        /// Clean up the actions attach to delegated to the interface
        /// </summary>
        void DisposeDelegate();

        /// <summary>
        /// Version of the interface. <br/>
        /// 1.1.1:<br/>
        /// Improved behavior RSSI during connection.<br/>
        /// Used for usb/serial interface.
        /// </summary>
        string Version { get; }

        /// <summary>
        /// Defines the operating mode of the current working object in the SW.VCom project. <br/>
        /// There are two mode types: <br/>
        /// Stream - exchange through the BLE / PRO on the phone side, <br/>
        /// HID - data exchange through the USB Core Specification 1.1
        /// </summary>
        e_VComLayer Layer { get; }

        /// <summary>
        /// Status of the Layer representing the current action
        /// </summary>
        e_VComStatus Status { get; }

        /// <summary>
        /// Error status of the Layer, or e_VComErrors.None
        /// </summary>
        e_VComErrors Errors { get; }

        /// <summary>
        /// Subscribe on status changed event. Use in the Application layer
        /// </summary>
        Action<e_VComStatus> StatusChanged { get; set; }

        /// <summary>
        /// Method to execute scanning.
        /// </summary>
        /// <param name="scanTimeoutMs">
        /// Scan for a duration of this time exclusively.
        /// If lesser or equal to 0, scan for devices as much as it is disposed.
        /// </param>
        /// <returns>
        /// -1: interface to be disposed.<br/>
        /// 0: there exist already an successful scan.<br/>
        /// 1: scan will occur.
        /// </returns>
        int ScanStart(int scanTimeoutMs);

        /// <summary>
        /// Method to stop scanning for devices nearby.
        /// </summary>
        void ScanStop();

        /// <summary>
        /// Subscribe on device found event. Use in the Application layer
        /// </summary>
        Action<string> DeviceFound { get; set; }

        /// <summary>
        /// Allow low level access to the device name
        /// </summary>
        string CurrentDevice { get; }

        /// <summary>
        /// Method to set up a connection to a device.
        /// </summary>
        /// <param name="deviceName">device name to be connected with exactly.</param>
        /// <param name="scanTimeoutMs">
        /// Scan for a device to connect with this time only.
        /// If lesser or equal to 0, use default instead.
        /// </param>
        /// <param name="connectTimeoutMs">
        /// Scan for a device to connect with this time only.
        /// If lesser or equal to 0, scan till deviceName found.
        /// </param>
        /// <returns>
        /// -1: interface to be disposed.<br/>
        /// 0: already connected to target device.<br/>
        /// 1: connection will be start.
        /// </returns>
        int ConnectStart(string deviceName, int scanTimeoutMs, int connectTimeoutMs);

        /// <summary>
        /// Connection with a read/write timeout for the layers that have one (serial);
        /// the others ignore it.
        /// </summary>
        int ConnectStart(string deviceName, int scanTimeoutMs, int connectTimeoutMs, int rwTimeoutMs) => ConnectStart(deviceName, scanTimeoutMs, connectTimeoutMs);

        /// <summary>
        /// True when the analyzer's printer is reached through this link.
        /// </summary>
        bool PrintBleSupported => false;

        /// <summary>
        /// Method to stop connection to the device currently in.
        /// </summary>
        void ConnectStop();

        /// <summary>
        /// Return with reference to the IsOpen property of the SerialPort instance
        /// </summary>
        /// <returns>the value of port.IsOpen</returns>
        bool IsOpen { get; }

        /// <summary>
        /// Method to check if the connection is still connected
        /// </summary>
        bool IsAlive { get; }

        /// <summary>
        /// Method to check connectability of the device and availability from phone
        /// </summary>
        bool IsPingable { get; }

        /// <summary>
        /// Reset the send and receive buffers of phone side only
        /// </summary>
        void ClearBuffer();

        /// <summary>
        /// Write with an array of command bytes
        /// </summary>
        /// <param name="command">the array of buffer to be sent</param>
        /// <returns>-1: error, sent with a count of bytes sent</returns>
        Task<int> WriteData(byte[] command);

        /// <summary>
        /// Subscribe on buffer received event. Use in the Application layer
        /// </summary>
        Action<byte[]> ReceivedData { get; set; }
    }
}
