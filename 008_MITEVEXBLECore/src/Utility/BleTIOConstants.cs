/*
 * Constants for a serial-port-over-BLE protocol: service and characteristic UUIDs, two write
 * timeouts, receive credit amounts and three fixed test command frames.
 */
namespace MITEVEX.BLE.Core.Utility
{
	/**
	 * Constants of BLE Serial Port protocol (TIO)
	 */
	public static class BleTIOConstants
	{
		// TIO Service UUIDs
    public const string S_UUID_SERVICE_TIO_SHORT  = "FEFB";

    public const string S_UUID_SERVICE_TIO                = "0000fefb-0000-1000-8000-00805f9b34fb";
    /// <summary>
    /// The data, credit and MTU characteristics use their own 128-bit base rather than the
    /// service's Bluetooth base UUID, and pair up per direction: odd values are RX (1, 3, 9), even
    /// values TX (2, 4, a).
    /// </summary>
    public const string S_UUID_CH_TIO_DTX       = "00000002-0000-1000-8000-008025000000";
    public const string S_UUID_CH_TIO_DRX         = "00000001-0000-1000-8000-008025000000";
    public const string S_UUID_CH_TIO_CTX       = "00000004-0000-1000-8000-008025000000";
    public const string S_UUID_CH_TIO_CRX        = "00000003-0000-1000-8000-008025000000";
    public const string S_UUID_CH_TIO_MTUTX     = "0000000a-0000-1000-8000-008025000000";
    public const string S_UUID_CH_TIO_MTURX      = "00000009-0000-1000-8000-008025000000";

		public const int WRITE_CRX_TIMEOUT_S          = 2000;
		public const int WRITE_MRX_TIMEOUT_S    = 2000;
		/// <summary>
		/// Byte-typed, so both stay within 0 to 255; the trigger amount, 50, is half the initial
		/// 100.
		/// </summary>
		public const byte S_TIO_INITIAL_CREDITS_FOR_RECEIVE  = 100;
		public const byte S_TIO_TRIGGER_CREDITS_FOR_RECEIVE  = 50;

		/// <summary>
		/// Each test frame is 19 bytes ending in two zero bytes; readonly fixes only the array
		/// reference, so writing into an element changes the frame for every later user.
		/// </summary>
		public static readonly byte[] TEST_CMD_LOCK = {
			0x09, 0x01, 0x04, 0x02, 0xFF, 0x03, 0x01, 0xFF,
			0xFF, 0x01, 0x02, 0x02, 0x05, 0x46, 0x43, 0x35, 0x9C, 0x00, 0x00
		};

		public static readonly byte[] TEST_CMD_INFO = {
			0x03, 0x01, 0x06, 0x06, 0xFF, 0x03, 0x01, 0xFF,
			0xFF, 0x01, 0x02, 0x02, 0x05, 0x46, 0x43, 0x76, 0x14, 0x00, 0x00
		};

		public static readonly byte[] TEST_CMD_CFG1 = {
			0x03, 0x01, 0x11, 0x06, 0xFF, 0x03, 0x01, 0xFF,
			0xFF, 0x01, 0x01, 0x02, 0x01, 0x04, 0x01, 0x7E, 0xDD, 0x00, 0x00,
		};
	}
}
