/*
 * Wraps one sensor record decoded from raw bytes and exposes its identity, calibration and status
 * fields as typed values and display strings. The constructor decodes a SENSOR_DATA block, wraps
 * its id section in a SensorID and derives Enabled from the status. Many string properties fall
 * back to LangConsts placeholders when the sensor is disabled or a field holds a sentinel value.
 * The display position and the measurement statistics live only in memory, so ToRawByte, Copy and
 * serialization carry only the decoded block. Two static tables, indexed by the sensor name value,
 * supply the range text.
 */
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

namespace AASW08_Lib.Core.Data.Analyzer
{
	[Serializable]
	public class Sensor : SensorLib, ISerializable
	{
		/// <summary>
		/// Detection range per sensor name, indexed by the byte value of SENS_NAME_ENUM and paired
		/// entry for entry with _measureUnitByGasTypeNdx; both hold 49 entries. Range joins them,
		/// e.g. index 1 gives 8000 and "ppm", so "8000ppm".
		/// </summary>
		private static readonly int[] _detectionRageIndexArray = new int[]
		{
			25, 8000, 5000, 25, 25, 5000, 1000, 20000, 100000, 50000,
			8000, 200000, 200000, 0, 50000, 500, 500000, 500000, 500000, 1000,
			500, 500, 500, 50000, 200000, 200000, 5000, 25, 25, 25,
			500000, 25, 500, 2000, 25, 1100000, 5000, 1100000, 8000, 1000,
			500000, 250000, 100000, 1000, 40000, 2000, 25000, 400000, 100000
		};

		private static readonly string[] _measureUnitByGasTypeNdx = new string[]
		{
			"%V", "ppm", "ppm", "%V", "%V", "ppm", "ppm", "ppm", "ppm", "ppm",
			"ppm", "%V", "%V", "%V", "ppm", "ppm", "ppm", "ppm", "ppm", "ppm",
			"ppm", "ppm", "ppm", "ppm", "%V", "%V", "ppm", "%V", "%V", "%V",
			"%V", "%V", "ppm", "ppm", "%V", "ppm", "ppm", "ppm", "ppm", "ppm",
			"ppm", "ppm", "ppm", "ppm", "ppm", "ppm", "ppm", "ppm", "ppm"
		};

		/// <summary>
		/// Decoded record; ToRawByte writes it back out, so only what lives here survives Copy and
		/// GetObjectData.
		/// </summary>
		private DataStructs.SENSOR_DATA _data;

		protected SensorID sensorID;

		/// <summary>
		/// Display position set through SetPositionVolatile; 0 means unset, and
		/// SensorLib.PositionVolatile then shows nothing.
		/// </summary>
		private byte _volatilePosition1Based;

		/// <summary>
		/// Set from the status in the constructor but writable later; it is not stored in _data, so
		/// a copy takes the status-derived value again.
		/// </summary>
		private bool _enabled;

		/// <summary>
		/// Null until assigned; PpmAcc, SensorLifeSeconds and SensorLifeFormatted return empty
		/// strings while it is null.
		/// </summary>
		private DataStructs.STATISTIC_MEASURE? _volatileStatististics;

		public override bool Enabled
		{
			get
			{
				return _enabled;
			}
			set
			{
				_enabled = value;
			}
		}

		public DataStructs.SENSOR_CALIB SensorCalib
		{
			get
			{
				return _data.calib_table_x_gas;
			}
			set
			{
				_data.calib_table_x_gas = value;
			}
		}

		public DataStructs.SENSOR_CALIB_tab_4_gas SensorCalib4
		{
			get
			{
				// Reads the same calibration bytes in the four-gas table layout by round-tripping
				// through raw bytes.
				return Utility.FromRawByte<DataStructs.SENSOR_CALIB_tab_4_gas>(Utility.ToRawByte<DataStructs.SENSOR_CALIB>(SensorCalib, 0, 0));
			}
			set
			{
				byte[] rawData = Utility.ToRawByte<DataStructs.SENSOR_CALIB_tab_4_gas>(value, 0, 0);
				// The bytes go by reference through CalcCRC with FLEX_CAL_PSW before they are
				// stored, so a table set here passes that CRC step first.
				CommunicationUtils.CalcCRC(CommunicationUtils.FLEX_CAL_PSW, ref rawData, false);
				SensorCalib = Utility.FromRawByte<DataStructs.SENSOR_CALIB>(rawData);
			}
		}

		public DataStructs.SENSITIVITY Param
		{
			get
			{
				return _data.param;
			}
			set
			{
				_data.param = value;
			}
		}

		public SENS_STATUS_ENUM Status => _data.status;

		public MEAS_TYPE_ENUM Type
		{
			get
			{
				return _data.type;
			}
			set
			{
				_data.type = value;
			}
		}

		public SENS_OUTPUT_ENUM Output
		{
			get
			{
				return _data.output;
			}
			set
			{
				_data.output = value;
			}
		}

		public string Name
		{
			get
			{
				// Disabled sensors report NA_VALUE instead of the name looked up from the id.
				if (!Enabled)
				{
					return LangConsts.NA_VALUE;
				}
				return DataStructsFunctions.GetSensorName(sensorID.SensorName);
			}
		}

		public override string NameOrDefault
		{
			get
			{
				// Maps NA_VALUE to DEFAULT_VALUE; any other name passes through unchanged.
				if (!(Name == LangConsts.NA_VALUE))
				{
					return Name;
				}
				return LangConsts.DEFAULT_VALUE;
			}
		}

		public SENS_NAME_ENUM NameEnum => sensorID.SensorName;

		public ushort Crc16 => sensorID.Crc16;

		public string SerialNumGalrelia
		{
			get
			{
				// Only values from 1 to 2147483646 are shown; 0 and anything from int.MaxValue up
				// give DEFAULT_VALUE.
				if (Enabled && sensorID.SernumGalrelia < 2147483647u && sensorID.SernumGalrelia > 0u)
				{
					return sensorID.SernumGalrelia.ToString();
				}
				return LangConsts.DEFAULT_VALUE;
			}
		}

		public override string SerialNumManufact
		{
			get
			{
				if (Enabled)
				{
					string @string = HexUtils.GetString4Class(sensorID.NdirSernum);
					// A non-blank NdirSernum string wins over the numeric serial, which must lie
					// in 1..2147483646.
					if (!string.IsNullOrWhiteSpace(@string))
					{
						return @string;
					}
					if (sensorID.SernumManufact > 0 && sensorID.SernumManufact < 2147483647u)
					{
						return sensorID.SernumManufact.ToString();
					}
				}
				return LangConsts.DEFAULT_VALUE;
			}
		}

		public uint SerialNumManufUint => sensorID.SernumManufact;

		public byte ManufDay => sensorID.Day;

		public byte ManufMonth => sensorID.Month;

		public byte ManufYear => sensorID.Year;

		public string ManufacturingDate
		{
			get
			{
				try
				{
					// Year is stored as an offset from 2000; a month of 0 or 13, or a day past the
					// month end, makes the constructor throw and the placeholder is returned.
					DateTime dateTime = new DateTime(sensorID.Year + 2000, sensorID.Month, sensorID.Day);
					return dateTime.ToShortDateString();
				}
				catch (Exception)
				{
					return LangConsts.DEFAULT_VALUE;
				}
			}
		}

		public string CalibrationDate
		{
			get
			{
				try
				{
					DateTime dateTime = new DateTime(SensorCalib.year + 2000, SensorCalib.month, SensorCalib.day);
					return dateTime.ToShortDateString();
				}
				catch (Exception)
				{
					return LangConsts.DEFAULT_VALUE;
				}
			}
		}

		public DateTime CalibrationDateTime
		{
			get
			{
				try
				{
					// Unlike CalibrationDate, an invalid stored date yields the current time here
					// instead of a placeholder.
					return new DateTime(SensorCalib.year + 2000, SensorCalib.month, SensorCalib.day);
				}
				catch
				{
					return DateTime.Now;
				}
			}
		}

		/// <summary>
		/// Bitwise complement of the status cut to 8 bits: a status of 254 gives 1.
		/// </summary>
		public byte CalibrationStatusPositive => (byte)(~SensorCalib.status);

		public ushort Batch => sensorID.DateCode;

		public string Revision
		{
			get
			{
				// 255 marks an unset revision.
				if (sensorID.SensorRevision == 255)
				{
					return LangConsts.DEFAULT_VALUE_SMALL;
				}
				return sensorID.SensorRevision.ToString();
			}
		}

		public string HWRevision
		{
			get
			{
				if (sensorID.HWRevision == 255)
				{
					return LangConsts.DEFAULT_VALUE;
				}
				return sensorID.HWRevision.ToString();
			}
		}

		public string Firm
		{
			get
			{
				return HexUtils.GetString4Class(sensorID.Firm);
			}
			set
			{
				// Stores the ASCII bytes of the string; the getter reads them back through
				// HexUtils.GetString4Class.
				sensorID.Firm = Encoding.ASCII.GetBytes(value);
			}
		}

		public bool IsCOAmbientForAdE
		{
			get
			{
				bool result = false;
				SENS_NAME_ENUM sensorName = sensorID.SensorName;
				// True only for the five listed names; COAmbientSensorIndexForAde uses this to
				// pick the first matching sensor.
				switch (sensorName)
				{
				case SENS_NAME_ENUM.SENS_AACSE12:
				case SENS_NAME_ENUM.SENS_AACSE20:
				case SENS_NAME_ENUM.SENS_AACSE24:
				case SENS_NAME_ENUM.SENS_AACSE30:
				case SENS_NAME_ENUM.SENS_AACSE31:
					result = true;
					break;
				}
				return result;
			}
		}

		public override string Range
		{
			get
			{
				if (!Enabled)
				{
					return LangConsts.DEFAULT_VALUE;
				}
				string result = "";
				try
				{
					// A name value past the 49-entry tables throws IndexOutOfRangeException, which
					// the empty catch turns into an empty string.
					result = ((Name == LangConsts.NA_VALUE) ? LangConsts.DEFAULT_VALUE : (_detectionRageIndexArray[(byte)sensorID.SensorName].ToString() + _measureUnitByGasTypeNdx[(byte)sensorID.SensorName]));
				}
				catch
				{
				}
				return result;
			}
		}

		public SENS_GAS_TYPE_ENUM Gas => sensorID.Gas;

		public SENS_TABLE_TYPE_ENUM TableType
		{
			get
			{
				return sensorID.TableType;
			}
			set
			{
				sensorID.TableType = value;
			}
		}

		public override string GasDescription
		{
			get
			{
				if (!Enabled)
				{
					return LangConsts.DEFAULT_VALUE;
				}
				return DataStructsFunctions.MeasTypeToString(Type, addInfoRange: false, _volatilePosition1Based);
			}
		}

		public override byte PositionVolatile1Based => _volatilePosition1Based;

		public DataStructs.STATISTIC_MEASURE? StatististicsVolatile
		{
			get
			{
				return _volatileStatististics;
			}
			set
			{
				_volatileStatististics = value;
			}
		}

		public string PpmAcc
		{
			get
			{
				DataStructs.STATISTIC_MEASURE? statististicsVolatile;
				if ((statististicsVolatile = StatististicsVolatile) != null)
				{
					// Only the first CncAccumulation element is shown; NaN there gives an empty
					// string.
					if (!float.IsNaN(StatististicsVolatile.Value.CncAccumulation[0]))
					{
						statististicsVolatile = StatististicsVolatile;
						return statististicsVolatile.Value.CncAccumulation[0].Stored(1, LanguageManager.Instance.Culture.Name);
					}
					return "";
				}
				return "";
			}
		}

		public string SensorLifeSeconds
		{
			get
			{
				DataStructs.STATISTIC_MEASURE? statististicsVolatile = StatististicsVolatile;
				if ((statististicsVolatile == null) ? true : false)
				{
					return "";
				}
				DataStructs.STATISTIC_MEASURE? statististicsVolatile2 = StatististicsVolatile;
				// uint.MaxValue marks an unknown working time and gives an empty string.
				if (statististicsVolatile2.Value.working_sec == uint.MaxValue)
				{
					return "";
				}
				statististicsVolatile = StatististicsVolatile;
				return statististicsVolatile.Value.working_sec.ToString();
			}
		}

		public string SensorLifeFormatted
		{
			get
			{
				DataStructs.STATISTIC_MEASURE? statististicsVolatile;
				if ((statististicsVolatile = StatististicsVolatile) != null)
				{
					// Same uint.MaxValue check as SensorLifeSeconds, then formatted through
					// DateTimeUtils.
					if (StatististicsVolatile.Value.working_sec != uint.MaxValue)
					{
						statististicsVolatile = StatististicsVolatile;
						return DateTimeUtils.TimeSpanSecondsToString(statististicsVolatile.Value.working_sec);
					}
					return "";
				}
				return "";
			}
		}

		public override bool Linearizable
		{
			get
			{
				if (IR)
				{
					return true;
				}
				return false;
			}
		}

		public override bool IR
		{
			get
			{
				SENS_NAME_ENUM sensorName = sensorID.SensorName;
				// Unsigned subtraction turns each test into a range check, so names 16 to 18 and
				// 40 to 42 count as IR; a value below 16 wraps, e.g. 15 − 16 becomes 4294967295
				// and fails.
				if ((uint)(sensorName - 16)<= 2u || (uint)(sensorName - 40)<= 2u)
				{
					return true;
				}
				return false;
			}
		}

		public Sensor(byte[] rawData)
		{
			// _data must be decoded before sensorID, which is built from its id section.
			_data = this.FromRawByte<DataStructs.SENSOR_DATA>(rawData);
			sensorID = new SensorID(ref _data.id);
			// SENS_ABSENT is the only status that leaves the sensor disabled.
			Enabled = (_data.status != SENS_STATUS_ENUM.SENS_ABSENT);
		}

		public static byte COAmbientSensorIndexForAde(List<SensorLib> sensors)
		{
			// Stays GAS_INVALID_INDEX for a null list or when no Sensor matches; entries of other
			// SensorLib types are skipped.
			byte b = Configuration5.GAS_INVALID_INDEX;
			if (sensors != null)
			{
				for (int i = 0; i < sensors.Count; i++)
				{
					if ((sensors[i] as Sensor)?.IsCOAmbientForAdE ?? false)
					{
						// The first match wins, and its list index is cast to byte.
						b = (byte)i;
						break;
					}
				}
			}
			return b;
		}

		public override byte[] ToRawByte()
		{
			return this.ToRawByte<DataStructs.SENSOR_DATA>(_data);
		}

		public override SensorLib Copy()
		{
			// Round-trips through raw bytes, so the copy gets Enabled from the status again and
			// has no display position or statistics.
			return new Sensor(ToRawByte());
		}

		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			// Only the raw record is stored, under "raw"; the in-memory fields are not.
			info.AddValue("raw", ToRawByte());
		}

		public void SetPositionVolatile(byte position1Based)
		{
			// Kept only in memory; it is not part of the raw record.
			_volatilePosition1Based = position1Based;
		}
	}
}
