/*
 * Enumerations for module type, connection state, error kind and a terminal-I/O flag byte; each
 * zero member is what an unset field holds.
 */
namespace MITEVEX.BLE.Core.Utility
{
		public enum e_BLEModule : byte
		{
			Unknown = 0,
			BlueModSR,
			BlueModS50,
			ATWILC3000,
			ESP32
		};

    public enum e_BLEStatus
    {
			PowerOff = 0,
			Idle,
			Scanning,
			Connecting,
			Connected,
			Error
		}

    public enum e_BLEErrors : byte
    {
			None = 0,
			Init,
			Scan,
			Connect,
			Write_op,
			Read_op,
			BondDevice,
			MissingCharacteristic
		}

		/// <summary>
		/// Members 1, 2 and 4 are separate bits, so states combine by OR, e.g. 1|2|4 = 7.
		/// </summary>
		public enum e_S50TerminalIOEnable : byte
		{
			Disabled = 0,
			Enabled_DTX = 1,
			Received_MTX = 2,
			Received_CTX = 4,
	};
}
