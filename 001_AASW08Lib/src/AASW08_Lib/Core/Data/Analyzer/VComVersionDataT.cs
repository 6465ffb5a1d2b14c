/*
 * Wraps the marshalled version-data record: the protocol version, the hardware version, the
 * manufacturer and dealer configuration with serial numbers and models, and a set of per-area
 * version bytes. Most properties read and write the record's fields directly, while serial and
 * model strings are converted to and from byte arrays through HexUtils. The parameterless
 * constructor builds a placeholder record, the byte-array constructor unmarshals one, and
 * ToRawByte and Copy marshal it back. Validation reports ERROR here and is virtual, so a derived
 * class must override it to report anything else.
 */
using AASW08_Lib.Core.Data.Utils;

namespace AASW08_Lib.Core.Data.Analyzer
{
	public class VComVersionDataT : VComBindable, IVersionData
	{
		/// <summary>
		/// Protected so that derived classes can read and fill the record directly.
		/// </summary>
		protected DataStructs.VCOM_VERSION_DATA_T instance;

		/// <summary>
		/// Joins major and minor with a dot, e.g. major 2 and minor 5 give "2.5".
		/// </summary>
		public string VComProtocolVersion => instance.vcom_protocol_version_major.ToString() + "." + instance.vcom_protocol_version_minor;

		public DataStructs.VERSION_HW Hardware
		{
			get
			{
				return instance.hardware;
			}
			set
			{
				instance.hardware = value;
			}
		}

		public byte CfgProdPattern
		{
			get
			{
				return instance.cfg_manuf_pattern;
			}
			set
			{
				instance.cfg_manuf_pattern = value;
			}
		}

		public DataStructs.CONFIGURATION_TYPE ConfigurationTypeManuf
		{
			get
			{
				return instance.cfg_type_manuf;
			}
			set
			{
				instance.cfg_type_manuf = value;
			}
		}

		/// <summary>
		/// The setter passes the record's existing array to HexUtils. That call cannot replace the
		/// array, so the text can only go into the array as it already is.
		/// </summary>
		public string CfgProdSernum
		{
			get
			{
				return HexUtils.GetString4Class(instance.cfg_manuf_sernum);
			}
			set
			{
				HexUtils.SetString4Class(value, instance.cfg_manuf_sernum, 255);
			}
		}

		public string CfgProdModel
		{
			get
			{
				return HexUtils.GetString4Class(instance.cfg_manuf_model);
			}
			set
			{
				HexUtils.SetString4Class(value, instance.cfg_manuf_model, 255);
			}
		}

		public byte CfgDealPattern
		{
			get
			{
				return instance.cfg_deal_pattern;
			}
			set
			{
				instance.cfg_deal_pattern = value;
			}
		}

		public DataStructs.CONFIGURATION_TYPE CfgTypeDeal
		{
			get
			{
				return instance.cfg_type_deal;
			}
			set
			{
				instance.cfg_type_deal = value;
			}
		}

		public string CfgDealSernum
		{
			get
			{
				return HexUtils.GetString4Class(instance.cfg_deal_sernum);
			}
			set
			{
				HexUtils.SetString4Class(value, instance.cfg_deal_sernum, 255);
			}
		}

		public string CfgDealModel
		{
			get
			{
				return HexUtils.GetString4Class(instance.cfg_deal_model);
			}
			set
			{
				HexUtils.SetString4Class(value, instance.cfg_deal_model, 255);
			}
		}

		public byte CfgUserVersion
		{
			get
			{
				return instance.cfg_user_version;
			}
			set
			{
				instance.cfg_user_version = value;
			}
		}

		public byte AlarmVersion
		{
			get
			{
				return instance.alarm_version;
			}
			set
			{
				instance.alarm_version = value;
			}
		}

		public byte MaintenanceVersion
		{
			get
			{
				return instance.maintenance_version;
			}
			set
			{
				instance.maintenance_version = value;
			}
		}

		public byte CombustibleVersion
		{
			get
			{
				return instance.combustible_version;
			}
			set
			{
				instance.combustible_version = value;
			}
		}

		public byte CalibrationVersion
		{
			get
			{
				return instance.calibration_version;
			}
			set
			{
				instance.calibration_version = value;
			}
		}

		public byte PlantVersion
		{
			get
			{
				return instance.plant_version;
			}
			set
			{
				instance.plant_version = value;
			}
		}

		public byte AnalysisVersion
		{
			get
			{
				return instance.analysis_version;
			}
			set
			{
				instance.analysis_version = value;
			}
		}

		public byte CalculationVersion
		{
			get
			{
				return instance.calculation_version;
			}
			set
			{
				instance.calculation_version = value;
			}
		}

		public byte DataoutVersion
		{
			get
			{
				return instance.dataout_version;
			}
			set
			{
				instance.dataout_version = value;
			}
		}

		public byte RecordVersion
		{
			get
			{
				return instance.record_version;
			}
			set
			{
				instance.record_version = value;
			}
		}

		public byte SampleVersion
		{
			get
			{
				return instance.sample_version;
			}
			set
			{
				instance.sample_version = value;
			}
		}

		public virtual e_VersionDataValidation Validation => e_VersionDataValidation.ERROR;

		/// <summary>
		/// Family, trademark and dealer are read from the two configuration-type records, with
		/// trademark and dealer cast to their enums.
		/// </summary>
		public PRODUCT_FAMILY_ENUM FamilyRoot => instance.cfg_type_manuf.product_family;

		public TRADEMARK_ENUM TrademarkManuf => (TRADEMARK_ENUM)instance.cfg_type_manuf.trademark;

		public DEALER_ENUM Dealer => (DEALER_ENUM)instance.cfg_type_deal.dealer;

		/// <summary>
		/// Placeholder record: all version numbers are zero, each serial number is eight 255 bytes
		/// followed by a 0, both model arrays are empty and free is set to 255.
		/// </summary>
		public VComVersionDataT()
		{
			instance.vcom_protocol_version_major = (instance.vcom_protocol_version_minor = 0);
			instance.hardware.mother_board = (instance.hardware.cpu_board = 0);
			instance.cfg_manuf_pattern = 0;
			instance.cfg_manuf_sernum = new byte[9] { 255, 255, 255, 255, 255, 255, 255, 255, 0 };
			instance.cfg_manuf_model = new byte[0];
			instance.cfg_deal_pattern = 0;
			instance.cfg_deal_sernum = new byte[9] { 255, 255, 255, 255, 255, 255, 255, 255, 0 };
			instance.cfg_deal_model = new byte[0];
			instance.cfg_user_version = (instance.alarm_version = (instance.combustible_version = (instance.maintenance_version = 0)));
			instance.calibration_version = (instance.plant_version = (instance.analysis_version = (instance.calculation_version = 0)));
			instance.dataout_version = (instance.record_version = (instance.sample_version = 0));
			instance.free = 255;
		}

		/// <summary>
		/// Null or empty input yields default(T), so none of the placeholder values from the
		/// parameterless constructor are applied.
		/// </summary>
		public VComVersionDataT(byte[] rawData)
		{
			instance = FromRawByte<DataStructs.VCOM_VERSION_DATA_T>(rawData);
		}

		public byte[] ToRawByte()
		{
			return ToRawByte(instance);
		}

		/// <summary>
		/// Virtual so that derived wrappers can return their own type; this version rebuilds a
		/// plain VComVersionDataT from the marshalled bytes.
		/// </summary>
		public virtual VComVersionDataT Copy()
		{
			return new VComVersionDataT(ToRawByte());
		}
	}
}
