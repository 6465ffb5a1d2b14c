namespace MITEVEX.BLE.Core.Utility
{
	public static class Constants
	{
		// Timeouts
		public const int SCAN_TIMEOUT_S	= 20000;
		/// <summary>
		/// Like the scan timeout, 20000 here reads as milliseconds.
		/// </summary>
		public const int CONNECT_TIMEOUT_S = 20000;

		// ATT/MTU Sizes
		public const int ATW_ATT_MTU_SIZE_REQUESTED = 517;
		public const int S50_ATT_MTU_SIZE_REQUESTED = 158;
		public const int ATT_MTU_SIZE_DEFAULT = 23;
		public const int ATT_HEADER_SIZE = 3;
		/// <summary>
		/// With the default 23-byte MTU and a 3-byte ATT header, 20 bytes of payload fit in one
		/// packet.
		/// </summary>
		public static int ATT_PAYLOAD_SIZE_DEFAULT => ATT_MTU_SIZE_DEFAULT - ATT_HEADER_SIZE;
	}
}
