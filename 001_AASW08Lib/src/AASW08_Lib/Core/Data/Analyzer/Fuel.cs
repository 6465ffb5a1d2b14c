/*
 * Fuel keeps one DataStructs.COMBUSTIBLE record, built from a raw byte image or passed in
 * directly, and exposes its fields as properties: numeric fields are stored as raw m64 values and
 * converted to and from decimal with a fixed digit count per field. The setters of Name, the ten
 * decimal fields and Phase each recompute the record's crc16 through setCRC16, while the Number,
 * Pattern and Version setters leave it unchanged. FuelLib is the abstract contract behind Fuel; it
 * adds lookup by Number in a list, a translated phase list and culture-formatted strings. Copying
 * and serialization both go through the raw byte image.
 */
using System;
using System.Collections.Generic;
using AASW08_Lib.Core.Communication;
using System.Runtime.Serialization;

namespace AASW08_Lib.Core.Data.Analyzer
{
	[Serializable]
	public class Fuel : FuelLib, ISerializable
	{
		private DataStructs.COMBUSTIBLE _fuel;

		/// <summary>
		/// The byte layout and the length the buffer needs are set by DataStructs.COMBUSTIBLE and
		/// the base FromRawByte.
		/// </summary>
		public Fuel(byte[] rawData)
		{
			_fuel = FromRawByte<DataStructs.COMBUSTIBLE>(rawData);
		}

		/// <summary>
		/// Starts from a 256-byte zero buffer and then assigns Number; since the Number setter does
		/// not call setCRC16, crc16 keeps whatever the zero buffer decoded to.
		/// </summary>
		public static Fuel FromEmpty(byte number)
		{
			return new Fuel(new byte[256]) { Number = number };
		}

		public Fuel(ref DataStructs.COMBUSTIBLE i)
		{
			_fuel = i;
		}

		/// <summary>
		/// Deserialization constructor; reads the raw image stored by GetObjectData under the key
		/// "Fuel".
		/// </summary>
		public Fuel(SerializationInfo info, StreamingContext ctxt)
		{
			byte[] rawData = (byte[])info.GetValue("Fuel", typeof(byte[]));

			_fuel = FromRawByte<DataStructs.COMBUSTIBLE>(rawData);
		}

		/// <summary>
		/// A record counts as empty when its name is null or whitespace, or when its pattern byte
		/// is 0xFF, whatever its other fields hold.
		/// </summary>
		public override bool IsEmpty
		{
			get
			{
				return string.IsNullOrWhiteSpace(Name) || Pattern == 0xFF;
			}
		}

		/// <summary>
		/// The field is a byte, so the setter keeps only the low 8 bits: 300 is stored as 44 and
		/// reads back as 44. It does not refresh crc16.
		/// </summary>
		public override uint Number
		{
			get
			{
				return _fuel.number;
			}
			set
			{
				_fuel.number = (byte)value;
			}
		}

		public override string Name
		{
			get
			{
				return Utils.HexUtils.GetString4Class(_fuel.name);
			}

			set
			{
				// Writes the text into the record's name buffer through HexUtils, then refreshes
				// crc16 so the checksum matches the new bytes.
				Utils.HexUtils.SetString4Class(value, _fuel.name);
				setCRC16();
			}
		}

		/// <summary>
		/// Numbers 0 to 31 report not editable; 32 and above report editable.
		/// </summary>
		public override bool Editable { get { return Number >= 32; } }

		/// <summary>
		/// The Pattern and Version setters do not refresh crc16, unlike the value setters below.
		/// </summary>
		public override byte Pattern
		{
			get
			{
				return _fuel.pattern;
			}

			set
			{
				_fuel.pattern = value;
			}
		}

		public override byte Version
		{
			get
			{
				return _fuel.version;
			}

			set
			{
				_fuel.version = value;
			}
		}

		/// <summary>
		/// Each getter decodes the stored raw m64; each setter encodes with a fixed digit count (A1
		/// 3, A2 3, B 4, CO2t 2, LHV 0, HHV 0, MAir 2, MH2O 3, VgasDry 2, Rho 3), the same counts
		/// the matching string properties in FuelLib use, then refreshes crc16.
		/// </summary>
		public override decimal A1 { get { return new m64(_fuel.A1).ToDecimal(); } set { _fuel.A1 = m64.m64FromDecimal(value, 3).ToM64RAW(); setCRC16(); } }
		public override decimal A2 { get { return new m64(_fuel.A2).ToDecimal(); } set { _fuel.A2 = m64.m64FromDecimal(value, 3).ToM64RAW(); setCRC16(); } }
		public override decimal B { get { return new m64(_fuel.B).ToDecimal(); } set { _fuel.B = m64.m64FromDecimal(value, 4).ToM64RAW(); setCRC16(); } }
		public override decimal CO2t { get { return new m64(_fuel.CO2t).ToDecimal(); } set { _fuel.CO2t = m64.m64FromDecimal(value, 2).ToM64RAW(); setCRC16(); } }

		public override decimal LHV { get { return new m64(_fuel.LHV).ToDecimal(); } set { _fuel.LHV = m64.m64FromDecimal(value, 0).ToM64RAW(); setCRC16(); } }
		public override decimal HHV { get { return new m64(_fuel.HHV).ToDecimal(); } set { _fuel.HHV = m64.m64FromDecimal(value, 0).ToM64RAW(); setCRC16(); } }

		public override decimal MAir { get { return new m64(_fuel.m_air).ToDecimal(); } set { _fuel.m_air = m64.m64FromDecimal(value, 2).ToM64RAW(); setCRC16(); } }
		public override decimal MH2O { get { return new m64(_fuel.m_H2O).ToDecimal(); } set { _fuel.m_H2O = m64.m64FromDecimal(value, 3).ToM64RAW(); setCRC16(); } }
		public override decimal VgasDry { get { return new m64(_fuel.Vgas_dry).ToDecimal(); } set { _fuel.Vgas_dry = m64.m64FromDecimal(value, 2).ToM64RAW(); setCRC16(); } }
		public override decimal Rho { get { return new m64(_fuel.rho).ToDecimal(); } set { _fuel.rho = m64.m64FromDecimal(value, 3).ToM64RAW(); setCRC16(); } }

		public override COMB_PHASE_ENUM Phase { get { return _fuel.phase; } set { _fuel.phase = value; setCRC16(); } }

		public override byte[] ToRawByte()
		{
			return ToRawByte<DataStructs.COMBUSTIBLE>(_fuel);
		}

		/// <summary>
		/// Round-trips through the raw image, so the copy holds its own record and later edits to
		/// either instance do not reach the other.
		/// </summary>
		public override FuelLib Copy()
		{
			return new Fuel(ToRawByte());
		}

		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue("Fuel", ToRawByte());
		}

		/// <summary>
		/// Computes the CRC over the first 254 bytes of the current raw image, so any bytes from
		/// offset 254 on do not enter the checksum; a raw image shorter than 254 bytes makes
		/// Array.Copy throw.
		/// </summary>
		private void setCRC16()
		{
			var all0 = new byte[254];

			// Write calc. crc16
			var raw = ToRawByte();

			Array.Copy(raw, 0, all0, 0, all0.Length);

			_fuel.crc16 = CommunicationUtils.CalcCRC(all0, CommunicationUtils.CRC_FLASH_DATA);
		}
	}

	public abstract class FuelLib : VComBindable
	{
		public abstract string Name
		{
			get;
			set;
		}

		public abstract uint Number { get; set; }
		public abstract decimal A1 { get; set; }
		public abstract decimal A2 { get; set; }
		public abstract decimal B { get; set; }
		public abstract decimal CO2t { get; set; }
		public abstract decimal LHV { get; set; }
		public abstract decimal HHV { get; set; }
		public abstract decimal MAir { get; set; }
		public abstract decimal MH2O { get; set; }
		public abstract decimal VgasDry { get; set; }
		public abstract decimal Rho { get; set; }
		public abstract COMB_PHASE_ENUM Phase { get; set; }

		/// <summary>
		/// Linear scan comparing the argument to Number directly; with duplicates the first match
		/// in list order wins, and a null or empty list returns false with fuel set to null.
		/// </summary>
		public static bool FuelByNumber(uint number0basedOrId, List<FuelLib> fuels, out FuelLib fuel)
		{
			if (fuels != null)
			{
				if (fuels.Count > 0)
				{
					foreach (var f in fuels)
					{
						if (f.Number == number0basedOrId)
						{
							fuel = f;

							return true;
						}
					}
				}
			}

			fuel = null;

			return false;
		}

		/// <summary>
		/// Falls back to the language default value when no fuel in the list has that number.
		/// </summary>
		public static string FuelDescription(byte number0based, List<FuelLib> fuels)
		{
			FuelLib fuel;

			if (FuelByNumber(number0based, fuels, out fuel))
			{
				return fuel.Name;
			}

			return MITEVEX.Lang.Core.LangConsts.DEFAULT_VALUE;
		}

		public abstract FuelLib Copy();
		public abstract byte[] ToRawByte();
		public abstract bool Editable { get; }
		public abstract bool IsEmpty { get; }
		public abstract byte Pattern { get; set; }
		public abstract byte Version { get; set; }
		/// <summary>
		/// A new list is built on each read, with translations fetched at that moment, so the texts
		/// follow the current language; the order is solid, misc, gaseous.
		/// </summary>
		public static List<MITEVEX.Lang.EnumTrans<COMB_PHASE_ENUM>> Phases
		{
			get
			{
				return new List<MITEVEX.Lang.EnumTrans<COMB_PHASE_ENUM>>() {
				new MITEVEX.Lang.EnumTrans<COMB_PHASE_ENUM> { Enum = COMB_PHASE_ENUM.PHASE_SOLID, Trans = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("Fuel.Phase_Solid") },
				new MITEVEX.Lang.EnumTrans<COMB_PHASE_ENUM> { Enum = COMB_PHASE_ENUM.PHASE_MISC, Trans = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("Fuel.Phase_Misc") },
				new MITEVEX.Lang.EnumTrans<COMB_PHASE_ENUM> { Enum = COMB_PHASE_ENUM.PHASE_GASEOUS, Trans = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("Fuel.Phase_Gas") }
	};
			}
		}

		/// <summary>
		/// Formats each value with the current UI culture name and the same digit count that Fuel
		/// uses when storing it.
		/// </summary>
		public string A1s { get { return MITEVEX.Lang.NumUtils.Stored(A1, 3, MITEVEX.Lang.Core.LanguageManager.Instance.Culture.Name); } }
		public string A2s { get { return MITEVEX.Lang.NumUtils.Stored(A2, 3, MITEVEX.Lang.Core.LanguageManager.Instance.Culture.Name); } }
		public string Bs { get { return MITEVEX.Lang.NumUtils.Stored(B, 4, MITEVEX.Lang.Core.LanguageManager.Instance.Culture.Name); } }
		public string CO2ts { get { return MITEVEX.Lang.NumUtils.Stored(CO2t, 2, MITEVEX.Lang.Core.LanguageManager.Instance.Culture.Name); } }
		public string LHVs { get { return MITEVEX.Lang.NumUtils.Stored(LHV, 0, MITEVEX.Lang.Core.LanguageManager.Instance.Culture.Name); } }
		public string HHVs { get { return MITEVEX.Lang.NumUtils.Stored(HHV, 0, MITEVEX.Lang.Core.LanguageManager.Instance.Culture.Name); } }
		public string MAirs { get { return MITEVEX.Lang.NumUtils.Stored(MAir, 2, MITEVEX.Lang.Core.LanguageManager.Instance.Culture.Name); } }
		public string MH2Os { get { return MITEVEX.Lang.NumUtils.Stored(MH2O, 3, MITEVEX.Lang.Core.LanguageManager.Instance.Culture.Name); } }
		public string VgasDrys { get { return MITEVEX.Lang.NumUtils.Stored(VgasDry, 2, MITEVEX.Lang.Core.LanguageManager.Instance.Culture.Name); } }
		public string Rhos { get { return MITEVEX.Lang.NumUtils.Stored(Rho, 3, MITEVEX.Lang.Core.LanguageManager.Instance.Culture.Name); } }

		/// <summary>
		/// Rebuilds Phases on each call and returns the first matching translation, or an empty
		/// string for a phase not in that list.
		/// </summary>
		public string Phasei18
		{
			get
			{
				foreach (var p in Phases)
				{
					if (p.Enum == Phase)
					{
						return p.Trans;
					}
				}

				return "";
			}
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
