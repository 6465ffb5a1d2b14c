/*
 * Shared timeouts, ATT MTU sizes and a second set of names for GATT UUIDs, each alias taking its
 * value straight from BleConstants or BleTIOConstants so the two stay equal.
 */
namespace MITEVEX.BLE.Core.Utility
{
	public static class Constants
	{
		// Timeouts
		public const int SCAN_TIMEOUT_S	= 20000;
		public const int CONNECT_TIMEOUT_S = 20000;

		// ATT/MTU Sizes
		public const int ATW_ATT_MTU_SIZE_REQUESTED = 517;
		public const int S50_ATT_MTU_SIZE_REQUESTED = 158;
		public const int ATT_MTU_SIZE_DEFAULT = 23;
		public const int ATT_HEADER_SIZE = 3;
		/// <summary>
		/// Computed on each read as 23 - 3 = 20, the bytes left for payload in one packet at the
		/// default MTU after the 3-byte ATT header.
		/// </summary>
		public static int ATT_PAYLOAD_SIZE_DEFAULT => ATT_MTU_SIZE_DEFAULT - ATT_HEADER_SIZE;

		// GATT UUIDs of the W10 managers
		public const string UUID_SERVICE_DATA = BleTIOConstants.S_UUID_SERVICE_TIO;
		/// <summary>
		/// These are const, so other assemblies compile the value in and must be rebuilt to see a
		/// change in the source constant.
		/// </summary>
		public const string ChUuidUpstream = BleConstants.S_UUID_CH_DTXRX;
		public const string ChUuid128Upstream = BleConstants.S_UUID_CH_TX_ESP32;
		public const string ChUuid128Dnstream = BleConstants.S_UUID_CH_RX_ESP32;
		public const string BLE_CHAR_SMARTRF_DATA_UUID = BleTIOConstants.S_UUID_CH_TIO_DTX;
		public const string BLE_CHAR_DATA_TEST_UUID = BleTIOConstants.S_UUID_CH_TIO_DRX;
		public const string BLE_CHAR_MAX_TRANSFER_UNIT_UUID = BleTIOConstants.S_UUID_CH_TIO_MTUTX;
		public const string BLE_CHAR_MTU_REQUEST_UUID = BleTIOConstants.S_UUID_CH_TIO_MTURX;
		public const string BLE_CHAR_CREDITS_TX_UUID = BleTIOConstants.S_UUID_CH_TIO_CTX;
		public const string BLE_CHAR_CREDITS_RX_UUID = BleTIOConstants.S_UUID_CH_TIO_CRX;
	}
}
