/*
 * Byte-sized codes numbered contiguously from 0x00 to 0x19, with MAX as the exclusive bound and
 * INVALID as a separate marker.
 */
namespace AASW08_Lib.Core.J1
{
	public enum e_CODEf : byte
	{
		/// <summary>
		/// The name suffixes do not follow value order, so values must not be inferred from names.
		/// </summary>
		YAJS004 = 0x00,
		YAJS007 = 0x01,
		YAJS006 = 0x02,
		YAJS010 = 0x03,
		YAJS009 = 0x04,
		YAJS001 = 0x05,
		YAJS002 = 0x06,
		YAJS003 = 0x07,
		YAJS015 = 0x08,
		YAJS016 = 0x09,
		YAJS017 = 0x0A,
		YAJS018 = 0x0B,
		YAJS011 = 0x0C,
		YAJS012 = 0x0D,
		YAJS013 = 0x0E,
		YAJS014 = 0x0F,
		YAJS021 = 0x10,
		YAJS019 = 0x11,
		YAJS020 = 0x12,
		YAJS022 = 0x13,
		YAJS023 = 0x14,
		YAJS024 = 0x15,
		YAJS025 = 0x16,
		YAJS005 = 0x17,
		YAJS008 = 0x18,
		YAJS026 = 0x19,

		MAX = 0x1A,//exclusive

		/// <summary>
		/// 0xff is above MAX, so a check against MAX rejects it.
		/// </summary>
		INVALID = 0xff
	}
}
