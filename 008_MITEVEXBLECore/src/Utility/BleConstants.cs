/*
 * Holds the GATT service and characteristic UUID strings for two module families: a custom 128-bit
 * service with one shared data characteristic, and an ESP32 service built on the Bluetooth base
 * UUID.
 */
namespace MITEVEX.BLE.Core.Utility
{
	public static class BleConstants
	{
		/**
		 * BlueModSR Service UUIDs
		 */
		public const string S_UUID_SERVICE  = "00000001-b47c-11eb-8529-0242ac130003";
		public const string S_UUID_CH_DTXRX = "00000002-b47c-11eb-8529-0242ac130003";

		/**
			* ESP32 Service UUID
		*/
		public const string S_UUID_SERVICE_ESP32        = "0000a002-0000-1000-8000-00805f9b34fb";
		/// <summary>
		/// Each short form is the 16-bit value inside its full UUID, e.g. A002 in 0000a002-..., so
		/// both must be changed together.
		/// </summary>
		public const string S_UUID_SERVICE_ESP32_SHORT   = "A002";

		public const string S_UUID_CH_TX_ESP32          = "0000c306-0000-1000-8000-00805f9b34fb";
		public const string S_UUID_CH_TX_ESP32_SHORT     = "C306";

		public const string S_UUID_CH_RX_ESP32          = "0000c304-0000-1000-8000-00805f9b34fb";
		public const string S_UUID_CH_RX_ESP32_SHORT     = "C304";
	}
}
