/*
 * Wraps one marshalled tightness-test record and exposes its fields, along with display strings
 * derived from its codes. The record is set once, either by unmarshalling raw bytes through the
 * inherited FromRawByte or by taking a struct passed by reference, and no member shown changes it
 * afterwards. The text properties map the type, gas and result codes to fixed figures, standard
 * names or translated strings, and return an empty string for any code they do not list. Binary
 * serialisation, ToRawByte and Copy all go through the same byte image of the record.
 */
using System;
using System.Runtime.Serialization;

using MITEVEX.Lang.Core;

namespace AASW08_Lib.Core.Data.Analyzer
{
	[Serializable]
	public class Tightness : VComBindable, ISerializable
	{
		/// <summary>
		/// The single backing record; every property reads from it.
		/// </summary>
		private DataStructs.TIGHTNESS TightnessStructure;

		public byte Type => TightnessStructure.type;

		public DataStructs.DATE Date => TightnessStructure.date;

		public byte Result => TightnessStructure.result;

		public byte GasComb => TightnessStructure.gas_comb;

		public byte GasTest => TightnessStructure.gas_test;

		public ushort StabTime => TightnessStructure.stab_time;

		public ushort TestTime => TightnessStructure.test_time;

		public ushort StabCountdown => TightnessStructure.stab_countdown;

		public ushort TestCountdown => TightnessStructure.test_countdown;

		public byte VolType => TightnessStructure.vol_type;

		/// <summary>
		/// Each get constructs a fresh m64 from the stored field rather than caching one.
		/// </summary>
		public m64 M64Pref => new m64(TightnessStructure.Pref);

		public m64 M64Pmin => new m64(TightnessStructure.Pmin);

		public m64 M64P1 => new m64(TightnessStructure.P1);

		public m64 M64P2 => new m64(TightnessStructure.P2);

		public m64 M64DP => new m64(TightnessStructure.dP);

		public m64 M64Volume => new m64(TightnessStructure.volume);

		public m64 M64Qtest => new m64(TightnessStructure.Qtest);

		public m64 M64QRef => new m64(TightnessStructure.Qref);

		public TIGHTNESS_PLANT_ENUM Plant => TightnessStructure.plant;

		/// <summary>
		/// Only types 0 and 2 can report the measured volume; the other listed types return fixed
		/// figures. For example, type 2 with vol_type 1 gives "25000", while type 2 with any other
		/// vol_type gives M64Volume as text.
		/// </summary>
		public string VolumeToString
		{
			get
			{
				switch (TightnessStructure.type)
				{
				case 0:
					return M64Volume.ToString();
				case 1:
					return "25000";
				case 2:
					if (TightnessStructure.vol_type == 1)
					{
						return "25000";
					}
					return M64Volume.ToString();
				case 3:
					return "25000";
				case 4:
					return "1000";
				case 5:
					return "250";
				default:
					return "";
				}
			}
		}

		/// <summary>
		/// Types share names in groups, e.g. 0 and 1 both give "16678". Type 6 is listed here but
		/// not in VolumeToString, so it has a name but an empty volume.
		/// </summary>
		public string RegulationIsoName
		{
			get
			{
				switch (TightnessStructure.type)
				{
				case 0:
				case 1:
					return "16678";
				case 2:
					return "3666 Annex C.2";
				case 3:
				case 4:
				case 5:
					return "16967";
				case 6:
					return "534";
				default:
					return "";
				}
			}
		}

		public string GasCombToString
		{
			get
			{
				// gas_comb and gas_test use different code tables: code 1 means propane here but
				// natural gas in GasTestToString.
				switch (TightnessStructure.gas_comb)
				{
				case 0:
					return LanguageManager.Instance.GetTranslation("AASW08_TIGHTNESS_GAS_AIR");
				case 1:
					return LanguageManager.Instance.GetTranslation("AASW08_TIGHTNESS_GAS_PROPANE");
				case 2:
					return LanguageManager.Instance.GetTranslation("AASW08_TIGHTNESS_GAS_NATURAL");
				default:
					return "";
				}
			}
		}

		public string GasTestToString
		{
			get
			{
				switch (TightnessStructure.gas_test)
				{
				case 0:
					return LanguageManager.Instance.GetTranslation("AASW08_TIGHTNESS_GAS_AIR");
				case 1:
					return LanguageManager.Instance.GetTranslation("AASW08_TIGHTNESS_GAS_NATURAL");
				default:
					return "";
				}
			}
		}

		public string ResultToString
		{
			get
			{
				// The stored byte is cast to the result enum, so a byte with no matching case
				// falls through to the empty string.
				switch ((TIGHTNESS_RESULT_ENUM)TightnessStructure.result)
				{
				case TIGHTNESS_RESULT_ENUM.TIGHTNESS_ERROR:
					return LanguageManager.Instance.GetTranslation("AASW08_TIGHTNESS_ERROR");
				case TIGHTNESS_RESULT_ENUM.TIGHTNESS_LOSS:
					return LanguageManager.Instance.GetTranslation("AASW08_TIGHTNESS_LOSS");
				case TIGHTNESS_RESULT_ENUM.TIGHTNESS_TIGHT:
					return LanguageManager.Instance.GetTranslation("AASW08_TIGHTNESS_TIGHT");
				case TIGHTNESS_RESULT_ENUM.TIGHTNESS_COMPLIANT:
					return LanguageManager.Instance.GetTranslation("AASW08_TIGHTNESS_COMPLIANT");
				case TIGHTNESS_RESULT_ENUM.TIGHTNESS_COMPLIANT_30_DD:
					return LanguageManager.Instance.GetTranslation("AASW08_TIGHTNESS_COMPLIANT_30_DD");
				case TIGHTNESS_RESULT_ENUM.TIGHTNESS_NOT_COMPLIANT:
					// This case looks its text up by numeric index, not by key like the other
					// cases.
					return LanguageManager.Instance[3334, false];
				case TIGHTNESS_RESULT_ENUM.TIGHTNESS_OPERATOR:
					return LanguageManager.Instance.GetTranslation("AASW08_TIGHTNESS_OPERATOR");
				default:
					return "";
				}
			}
		}

		/// <summary>
		/// Null or empty raw data leaves the record at its default value, because FromRawByte
		/// returns default(T) for that input.
		/// </summary>
		public Tightness(byte[] rawData)
		{
			TightnessStructure = FromRawByte<DataStructs.TIGHTNESS>(rawData);
		}

		public Tightness(ref DataStructs.TIGHTNESS i)
		{
			TightnessStructure = i;
		}

		/// <summary>
		/// Deserialisation counterpart of GetObjectData; the "rawData" key must match the one
		/// written there.
		/// </summary>
		public Tightness(SerializationInfo info, StreamingContext ctxt)
		{
			byte[] rawData = (byte[])info.GetValue("rawData", typeof(byte[]));
			TightnessStructure = FromRawByte<DataStructs.TIGHTNESS>(rawData);
		}

		public byte[] ToRawByte()
		{
			return ToRawByte(TightnessStructure);
		}

		/// <summary>
		/// Builds the copy by marshalling this record to bytes and back, instead of handing over
		/// this record.
		/// </summary>
		public Tightness Copy()
		{
			return new Tightness(ToRawByte());
		}

		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue("rawData", ToRawByte());
		}
	}
}
