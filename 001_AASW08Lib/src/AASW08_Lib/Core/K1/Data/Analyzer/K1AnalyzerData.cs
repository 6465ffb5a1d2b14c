/*
 * Exposes analyzer settings such as model, memory position, datalogger mode and period, fuel,
 * altitude unit, serial number, enabled sensors and report and analysis lists, all read from one
 * stored EEpConfiguration snapshot. K1UpdateConfiguration fills that snapshot, Reset clears it,
 * and serialization writes and restores it alongside two version structures. Model,
 * MemoryPosition, SerialNumber and SensorEnabled allow a missing snapshot. Most other members
 * dereference it directly, so the configuration must be loaded before they are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Utils;

namespace AASW08_Lib.Core.K1.Data.Analyzer
{
	[Serializable]
	public class K1AnalyzerData: AnalyzerData, ISerializable
	{
		/// <summary>
		/// This is the only state the class adds to its base. It is null until
		/// K1UpdateConfiguration or the deserialization constructor sets it, and null again after
		/// Reset.
		/// </summary>
		EEpConfiguration configuration;

		public static Int32 SENSORS_COUNT = 3;
		public override Int32 SensorsCount =>  SENSORS_COUNT;

		public K1AnalyzerData(): base(1)
		{
		}

		/// <summary>
		/// Reads the same three names that GetObjectData writes, so the key strings in both methods
		/// must stay identical; SerializationInfo.GetValue throws if a name is absent.
		/// </summary>
		public K1AnalyzerData(SerializationInfo info, StreamingContext ctxt): base(1)
		{
			this.vComDataVersionT = (K1VComVersionDataT) info.GetValue("vComDataVersionT", typeof(K1VComVersionDataT));
			this.vComVersionSystemT = (VComVersionSystemT) info.GetValue("vComVersionSystemT", typeof(VComVersionSystemT));
			this.configuration = (EEpConfiguration) info.GetValue("configuration", typeof(EEpConfiguration));
			SerializationFlavourAddition(info);
		}

		public override e_AnalyzerType Family => e_AnalyzerType.K1;
		public override string Model => HexUtils.GetString4Class(K1Configuration?.Instance.dealr.model);
		public override Int32 MaxRecordNumber => 5;

		public override ushort? MemoryPosition => K1Configuration?.Instance.memory.memory_num;

		/// <summary>
		/// Translates the device's mode enum into the library's enum. Any mode not listed maps to
		/// DATA_LOGGER_MODE_MAX instead of throwing.
		/// </summary>
		public override DATA_LOGGER_MODE_ENUM DataLoggerMode {
			get {
				switch(K1Configuration.Instance.memory.datalogger_mode) {
					case DataloggerMode.DATALOGGER_MODE_AUTO: return DATA_LOGGER_MODE_ENUM.DATA_LOGGER_DATALOGGER;
					case DataloggerMode.DATALOGGER_MODE_MANUAL: return DATA_LOGGER_MODE_ENUM.DATA_LOGGER_MANUAL;
					case DataloggerMode.DATALOGGER_MODE_UNI10389: return DATA_LOGGER_MODE_ENUM.DATA_LOGGER_UNI10389;
					default: return DATA_LOGGER_MODE_ENUM.DATA_LOGGER_MODE_MAX;
				}
			}
		}

		/// <summary>
		/// The period array is indexed by the mode's own integer value, so each mode keeps its own
		/// period: a mode whose value is 2 reads datalogger_period[2].
		/// </summary>
		public override UInt16 DataLoggerInterval => K1Configuration.Instance.memory.datalogger_period[(int)K1Configuration.Instance.memory.datalogger_mode];

		public override UInt16 DataLoggerSamples => 3;

		public override FuelLib FuelCurrent => FuelByNumber(K1Configuration.Instance.analysisUser.combustible);

		public override Boolean BluetoothPrinter { get { return true; } }

		/// <summary>
		/// Slot 13 of the unit array holds the altitude unit; AltitudeUnitS reads the same slot and
		/// turns it into text through MU.
		/// </summary>
		public override Byte AltitudeUnit => (Byte)K1Configuration.Instance.analysisUser.unit[13];

		public override string AltitudeUnitS => K1DataStructsFunctions.MU(K1Configuration.Instance.analysisUser.unit[13]);

		public override List<Alarm> AlarmsToList { get { throw new NotImplementedException(); } }

		public override void Reset()
		{
			base.Reset();
			configuration = null;
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue("vComDataVersionT", vComDataVersionT);
			info.AddValue("vComVersionSystemT", vComVersionSystemT);
			info.AddValue("configuration", configuration);
			SerializationFlavourAddition(info, ctxt);
		}

		/// <summary>
		/// The hash is taken from a new instance that carries only a copy of the configuration, not
		/// from this object.
		/// </summary>
		public override Int32 GetSerializationHash()
		{
			return GetDataEffectivelyInUse().GetHashCode();
		}

		K1AnalyzerData GetDataEffectivelyInUse()
		{
			return new K1AnalyzerData {
				configuration = this.configuration?.Copy()
			};
		}

		/// <summary>
		/// Each sensor is one bit of enSensorPos: bit 0 for sensor 0, bit 1 for sensor 1, bit 2 for
		/// sensor 2. For example, enSensorPos 5 (binary 101) enables sensors 0 and 2. A missing
		/// configuration or an index outside 0..2 gives false.
		/// </summary>
		public override bool SensorEnabled(int sensorIndexZeroBased, bool excludeO2 = false) {
			if(configuration == null) {
				return false;
			}

			switch(sensorIndexZeroBased) {
				case 0: return (this.configuration.Instance.dealr.CfgEnable.enSensorPos & 1) == 1;
				case 1: return (this.configuration.Instance.dealr.CfgEnable.enSensorPos & 2) == 2;
				case 2: return (this.configuration.Instance.dealr.CfgEnable.enSensorPos & 4) == 4;
				default: return false;
			}
		}

		public override void UpdateConfiguration0(Configuration02 newConf)
		{
			throw new System.NotImplementedException();
		}

		public override void UpdateConfiguration2(Configuration02 newConf)
		{
			throw new System.NotImplementedException();
		}

		public override void UpdateConfiguration4(Configuration4 newConf)
		{
			throw new System.NotImplementedException();
		}

		public override void UpdateConfiguration5(Configuration5 newConf)
		{
			throw new System.NotImplementedException();
		}

		public override void UpdateConfiguration6(Configuration6 newConf)
		{
			throw new System.NotImplementedException();
		}

		public override MemorySlotLib FromEmpty() {
			return new K1Memory(0);
		}

		public override FuelLib FuelFromEmpty(byte number) {
			return K1Combustible.FromEmpty(number);
		}

		public EEpConfiguration K1Configuration => this.configuration;

		/// <summary>
		/// Returns null, not zero, when no configuration has been loaded.
		/// </summary>
		public override UInt32? SerialNumber { get {
				EEpConfiguration k1Configuration = this.K1Configuration;
				return k1Configuration == null ? (UInt32?) null: k1Configuration.Instance.dealr.snInstrument;
		} }

		public override UInt16 DataLoggerPeriodMax_s => 999;

		public override UInt16 DataLoggerPeriodMax_m => throw new System.NotImplementedException();

		public override UInt16 DataLoggerPeriodMax_h => throw new System.NotImplementedException();

		public override UInt16 DataLoggerSamplesMax => 5;

		/// <summary>
		/// Builds a new EEpConfiguration from newConf's raw bytes rather than storing newConf
		/// itself. A null argument leaves the current configuration unchanged.
		/// </summary>
		public void K1UpdateConfiguration(EEpConfiguration newConf)
		{
			if(newConf != null) {
				configuration = new EEpConfiguration(newConf.ToRawByte());
			}
		}

		/// <summary>
		/// Converts each measure type in the printer report list to an analysis index and keeps
		/// only indices below 32. The result preserves the report list's order.
		/// </summary>
		public override Byte[] ReportListGet(Boolean pitot)
		{
			var result = new System.Collections.Generic.List<Byte>();
			foreach(MeasureType type in K1Configuration.Instance.printerUser.reportList) {
				AnalysisIndex index = K1DataStructsFunctions.TypeToAnalysisIndex(type);
				if((Byte)index < 32) {
					result.Add((Byte)index);
				}
			}
			return result.ToArray();

		}

		/// <summary>
		/// Copies element by element into a fresh array, so callers can modify the result without
		/// touching the configuration's list.
		/// </summary>
		public override Byte[] AnalysesListAll {
			get {
				var data = new Byte[K1Configuration.Instance.analysisUser.analysis_list.Length];
				for(Int32 index = 0; index < data.Length; index++) {
					data[index] = K1Configuration.Instance.analysisUser.analysis_list[index];
				}

				return data;
			}
		}

		public override Byte[] AnalysisListGet(out Int32 nonDummyCount)
		{
			return K1DataStructsFunctions.ReportsListGet(this.AnalysesListAll, out nonDummyCount);
		}
	}
}
