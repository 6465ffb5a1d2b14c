using System;

namespace MITEVEX.BLE.Core
{
    /// <summary>
    /// Contract for one wireless low-energy link: scanning, connecting to a named device, reporting
    /// status and errors, and exchanging data under credit-based flow control. Callers assign the
    /// Action handlers; the interface itself does not say on which thread they are raised or
    /// whether null handlers are allowed. The int results of ScanStart, ConnectStart, WriteCredits
    /// and WriteMTU are defined by implementations; only ScanStart's is described here, as the
    /// count of devices found. WriteData returns nothing, so send failures can only show through
    /// Errors or StatusChanged.
    /// </summary>
    public interface IBLEManager
    {
        //
        // Summary:
        //     Attention: used for debuging
        string Version { get; }

        //
        // Summary:
        //     Console: BLEStatus
        e_BLEStatus Status { get; }

        //
        // Summary:
        //     Console: Last binary error
        e_BLEErrors Errors { get; }

        //
        // Summary:
        //     Handler: device found. string = device name, string = device macAdress
        Action<string, string> DeviceFound { get; set; }

        //
        // Summary:
        //     Current device name. Setup in start connect method.
        string CurrentDevice { get; }

        //
        // Summary:
        //     Scan device. Handle DeviceFound. Set CurrentDevice name to the first discovered.
        //     Return int value discovered devices
        int ScanStart(int scanTimeoutMs);

        //
        // Summary:
        //     Stop scan
        void ScanStop();

        //
        // Summary:
        //     Connect to the first found device named - CurrentDevice.
        int ConnectStart(string deviceName, int scanTimeoutMs, int connectTimeoutMs);

        //
        // Summary:
        //     Disconnect
        void ConnectStop();

        //
        // Summary:
        //     Get Module number
        e_BLEModule GetModule();

        //
        // Summary:
        //     MTU size
        int GetMTU();

        //
        // Summary:
        //     Handler: BLE status changed
        Action<e_BLEStatus> StatusChanged { get; set; }

        //
        // Summary:
        //     Handler: Data received
        Action<byte[]> DataReceived { get; set; }

        //
        // Summary:
        //     Handler: Credits for sending data received
        Action<byte> CreditsForSendReceived { get; set; }

        //
        // Summary:
        //     Handler: Mtu received
        Action<int> MtuReceived { get; set; }

        //
        // Summary:
        //     Send credentials and data into the device
        void WriteData(byte[] data, byte currentCreditForSend);

        //
        // Summary:
        //     Send credits into the device
        int WriteCredits(byte creditsForReceive);

        //
        // Summary:
        //     Send MTU size to the device
        int WriteMTU(int mtu);
    }
}
