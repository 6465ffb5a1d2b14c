/*
 * Defines the abstract analyzer configuration that concrete formats fill in: per-gas O2 references
 * and units, temperature and pressure units, and Pitot settings, all as abstract members. Binary
 * serialization stores only the bytes that a subclass's ToRawByte returns, under the key
 * "rawData". Static helpers translate a unit index between a gas type's own unit list and the
 * standard concentration list by matching unit names.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using static MITEVEX.Lang.Core.LanguageManager;
using MITEVEX.VCom;

namespace AASW08_Lib.Core.Data.Analyzer
{
	[Serializable]
	public abstract class Configuration5 : VComBindable, ISerializable
	{
		#region Constants

		/// <summary>
		/// Gas slots use indices 0 to 8 and the NDIR channels use 9 to 11, so 255 lies outside both
		/// ranges and means no gas.
		/// </summary>
		public static readonly byte GAS_INVALID_INDEX = (byte)255;

		public static readonly byte GAS1_INDEX = 0;

		public static readonly byte GAS2_INDEX = 1; 

		public static readonly byte GAS3_INDEX = 2;

		public static readonly byte GAS4_INDEX = 3;

		public static readonly byte GAS5_INDEX = 4;

		public static readonly byte GAS6_INDEX = 5;

		public static readonly byte GAS7_INDEX = 6;

		public static readonly byte GAS8_INDEX = 7;

		public static readonly byte GAS9_INDEX = 8;

		public static readonly byte NDIR_CO2IR_INDEX = 9;

		public static readonly byte NDIR_COIR_INDEX = 10;

		public static readonly byte NDIR_HCIR_INDEX = 11;

		/// <summary>
		/// These four bounds are plain static ints rather than readonly, so an assignment anywhere
		/// changes them for every reader.
		/// </summary>
		public static int MIN_C = 90;
		
		public static int MAX_C = 130;
		
		public static int MIN_F = 195;
		
		public static int MAX_F = 270;
		
		#endregion Constants

		#region Properties

		/// <summary>
		/// The base getter always returns 1 and the setter discards the value, so a subclass must
		/// override both to keep a real efficiency.
		/// </summary>
		public virtual decimal EngineEfficiency // Efficacité du moteur
		{ 
			get { return 1; }
			set {}
		}

		public abstract byte RefO2CO
		{
			get;
			set;
		}

		public abstract byte RefO2NOx
		{
			get;
			set;
		}

		public abstract byte RefO2SO2
		{
			get;
			set;
		}

		public abstract byte RefO2CxHy
		{
			get;
			set;
		}

		public abstract byte RefO2H2S
		{
			get;
			set;
		}

		public abstract byte RefO2CO2IR
		{
			get;
			set;
		}

		public abstract byte RefO2NH3
		{
			get;
			set;
		}

		public abstract UNIT_GAS_ENUM UnitCO
		{
			get;
			set;
		}

		public abstract UNIT_GAS_ENUM UnitNOx
		{
			get;
			set;
		}

		public abstract UNIT_GAS_ENUM UnitSO2
		{
			get;
			set;
		}

		public abstract UNIT_GAS_ENUM UnitCxHy
		{
			get;
			set;
		}

		public abstract UNIT_GAS_ENUM UnitH2S
		{
			get;
			set;
		}

		public abstract UNIT_GAS_ENUM UnitCO2IR
		{
			get;
			set;
		}

		public abstract UNIT_GAS_ENUM UnitNH3
		{
			get;
			set;
		}

		public abstract UNIT_GAS_ENUM UnitH2
		{
			get;
			set;
		}

		public abstract UNIT_TEMP_ENUM UnitT
		{
			get;
			set;
		}

		public abstract UNIT_PRESS_ENUM UnitP
		{
			get;
			set;
		}

		public abstract UNIT_PRESS_ENUM UnitPDraft
		{
			get;
			set;
		}

		public abstract ushort PitotK
		{
			get;
			set;
		}

		public abstract byte PitotGas
		{
			get;
			set;
		}

		public abstract byte PitotTcK
		{
			get;
			set;
		}

		public abstract byte PitotUnit
		{
			get;
			set;
		}

		// PROPERTIES
		public abstract decimal RefO2NOxDec
		{
			get;
			set;
		}

		#endregion Properties

		#region ISerializable
		/// <summary>
		/// Only the raw byte image is written, so any setting that the subclass's ToRawByte does
		/// not encode is lost on serialization.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue("rawData", ToRawByte());
		}
		#endregion ISerializable members



		#region Static Methods
		// Fonctions statiques utiles pour définir les indices continus normalisés
		public static byte GetNormalizedIndex(byte type, byte index)
		{
			// Definit l'indice normalisé d'une unité de mesure
			// Chaque type a ses unités
			// Les unités normalisées sont toujours en ordre
			if (type < DataStructs.GAS_INVALID_INDEX)
			{
				// Takes the unit name at position index of the standard list and returns that
				// name's position in this type's list; if it is the type's second entry, the
				// result is 1. index has no range check here, so it must lie within
				// MU_STANDARD_CONCENTRATION.
				string[] MUList = DataStructsFunctions.GetMULists(type);

				string s = DataStructs.MU_STANDARD_CONCENTRATION[index];
				for (int i = 0; i < MUList.Length; i++)
				{
					if (MUList[i].CompareTo(s) == 0)
					{
						return (byte)i;
					}
				}
			}
			// Reached both when type is at or past DataStructs.GAS_INVALID_INDEX and when no name
			// matches.
			return DataStructs.MS_INDEX_IPPM;
		}

		public static byte GetRealIndex(byte type, byte index)
		{
			// Definit l'indice retourne l'index concentration associe a l'index norme
			if (type < DataStructs.GAS_INVALID_INDEX)
			{
				string[] MUList = DataStructsFunctions.GetMULists(type);
				// This is the reverse of GetNormalizedIndex: index is a position in the type's own
				// list, checked against its length, and the result is where the same name sits in
				// the standard list.
				if (index < MUList.Length)
				{
					string s = MUList[index];
					for (int i = 0; i < DataStructs.MU_STANDARD_CONCENTRATION.Length; i++)
					{
						if (DataStructs.MU_STANDARD_CONCENTRATION[i].CompareTo(s) == 0)
						{
							return (byte)i;
						}
					}
				}
			}
			return DataStructs.MS_INDEX_IPPM;
		}

		/// <summary>
		/// A new list is built on every read, so both labels come from LanguageManager.Instance at
		/// that moment; Celsius is first, then Fahrenheit.
		/// </summary>
		public static List<EnumTrans<UNIT_TEMP_ENUM>> TemperatureUnits
		{
			get
			{
				return new List<EnumTrans<UNIT_TEMP_ENUM>> {
					new EnumTrans<UNIT_TEMP_ENUM> { Enum = UNIT_TEMP_ENUM.UNIT_TEMP_C, Trans = LanguageManager.Instance[4079] },
					new EnumTrans<UNIT_TEMP_ENUM> { Enum = UNIT_TEMP_ENUM.UNIT_TEMP_F, Trans = LanguageManager.Instance[4080]}
				};
			}
		}
	#endregion Static Methods
		public abstract byte[] ToRawByte();
		public abstract Configuration5 Copy();
		protected abstract decimal getRefO2ForGas(MEAS_TYPE_ENUM type);
		protected abstract void setRefO2ForGas(MEAS_TYPE_ENUM type, decimal dValue);
		public abstract MEAS_TYPE_ENUM GetTypeGas(int gasIndexZeroBased);
		public abstract bool CheckTypeGas(MEAS_TYPE_ENUM gas);
		public abstract decimal GetRefO2(int gasIndex);
		public abstract void SetRefO2(int gasIndex, decimal value);
		public abstract UNIT_GAS_ENUM GetMUGas(int gasIndexZeroBased);
		public abstract void SetMUGas(int gasIndexZeroBased, UNIT_GAS_ENUM uge);
	}
}
