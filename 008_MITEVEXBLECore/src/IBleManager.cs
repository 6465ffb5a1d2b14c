using System;
using System.Threading.Tasks;

namespace MITEVEX.BLE.Core
{
	public interface IBleManager
	{
		void DisposeDelegate();
		String Version { get; }
		/// <summary>
		/// Starts a new scan.
		/// </summary>
		/// <param name="scanTimeoutMs">A time in ms, after which the scan automatically stops. (important in case app is in background, so scanning is not time restricted)</param>
		/// <returns>-1 (error: init), 0 (success), 1 (error: scanning), 2 (error: off), 3 (error: auth)</returns>
		Int32 ScanStart(Int32 scanTimeoutMs);
		/// <summary>
		/// Stops the current scan.
		/// </summary>
		void ScanStop();
		e_BLEStatus Status { get; }
		e_BLEErrors Errors { get; }
		Action<e_BLEStatus> StatusChanged { get; set; }
		Action<String> DeviceFound { get; set; } // deviceName
		String CurrentDevice { get; }
		/// <summary>
		/// Connects to a device with the given name.
		/// </summary>
		/// <param name="deviceName">The name of the Bluetooth LE device you want to connect (can be null in case you know a valid serial number).</param>
		/// <param name="scanTimeoutMs">The time in ms you want to scan. If device is not found -> automatic stop connection attempt</param>
		/// <param name="connectTimeoutMs">The time in ms you want to connect. If connection cannot established -> Automatic stop connection attempt</param>
		/// <returns>0 -> (success) 1 -> (error: off) 2 -> (error: auth)/-1 -> (error: could not init) 4 -> (error: no device found within your time-out)/5 -> (error: characteristics not found) /6 -> (error: failed to bond device)/ 7 -> (error: got SerialFoundException when scanning)/8 -> android error code with ".ToPieString"</returns>
		Int32 ConnectStart(String deviceName, Int32 scanTimeoutMs, Int32 connectTimeoutMs);
		/// <summary>
		/// Disconnects from the current device.
		/// </summary>
		void ConnectStop();
		/// <summary>
		/// Max value which can be pushed via writeValue
		/// </summary>
		Int32 MTU { get; }
		/// <summary>
		/// Writes some data to the connected device.
		/// </summary>
		/// <param name="data">The data to write.</param>
		/// <returns>0 (success) 1 (failure writing) 2(missing characteristics)</returns>
		Task<Int32> WriteData(Byte[] data, Int32 timeout = 500);
		Action<Byte[]> ReceivedData { get; set; }
		/// <summary>
		/// Read S50 module address
		/// </summary>
		/// <param name="timeout"></param>
		/// <returns>1-247 Modbus device address, 0 modbus address cannot change for this device, 255 bus error to retrieve modbus address</returns>
		Task<Byte> ModbusAddressRead(Int32 timeout = 500);
		/// <summary>
		/// Retrieve feature support off module/app
		/// </summary>
		/// <returns> features supported by the connected device</returns>
		e_BleFeatureSupport Features { get; }
	}
}
