// Stand-in for a K1 analyzer: its answers written in 001's K1 structs (K1DataStructs): version data, the
// configuration block, fuels, memories of six frames each and the snapshot of 49 measures.
using System;
using System.Collections.Generic;
using System.Linq;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Utils;
using AASW08_Lib.Core.K1;
using AASW08_Lib.Core.K1.Data.Analyzer;
using MITEVEX.Utility.Core;
using static AASW08_Lib.Core.Communication.CommandConstants;
using static AASW08_Lib.Core.K1.K1DataStructs;

namespace AnalyzerDevice
{
	public class K1Analyzer : Analyzer
	{
		/// <summary>
		/// Sizes the K1 session manager reads: version data, configuration block (K1_CONFIG_READ_SN), one fuel.
		/// </summary>
		private const int VERSION_SIZE = 139;
		private const int CONFIGURATION_SIZE = 4604;
		private const int FUEL_SIZE = 128;
		private const int ANALYSIS_MEASURES = 32;
		private const int AUX_MEASURES = 17;
		/// <summary>
		/// The serial number answer holds it at this payload offset.
		/// </summary>
		private const int SERIAL_NUMBER_OFFSET = 2;

		private readonly byte[] _configuration;

		public K1Analyzer() : base(e_AnalyzerType.K1)
		{
			var c = Utility.FromRawByte<EEPCONFIGURATION>(null);
			c.manuf.snInstrument = c.dealr.snInstrument = SerialNumber;
			c.manuf.CfgEnable.enSensorPos = c.dealr.CfgEnable.enSensorPos = 0x07;
			Model.SetString4Class(c.manuf.model);
			Model.SetString4Class(c.dealr.model);
			c.analysisUser.combustible = 0;
			for (int i = 0; i < 3; i++)
				c.analysisUser.refO2[i] = (float)Combustion.REFERENCE_O2;
			var list = new[] { AnalysisIndex.CNC_O2_GAS, AnalysisIndex.CNC_CO_GAS, AnalysisIndex.CNC_NO_GAS, AnalysisIndex.CNC_CO2_T, AnalysisIndex.T_FLUE, AnalysisIndex.T_AIR, AnalysisIndex.T_DT };
			for (int i = 0; i < c.analysisUser.analysis_list.Length; i++)
				c.analysisUser.analysis_list[i] = (byte)(i < list.Length ? list[i] : AnalysisIndex.ANALYSIS_INDEX_INVALID);
			c.memory.memory_num = K1Constants.MEMORY_NUM;
			c.memory.datalogger_mode = DataloggerMode.DATALOGGER_MODE_MANUAL;
			_configuration = Utility.ToRawByte(c, 0, CONFIGURATION_SIZE);
		}

		protected override string ProductCode => K1VComVersionDataT.PRODUCT_CODE;

		private EEPCONFIGURATION Configuration => Utility.FromRawByte<EEPCONFIGURATION>(_configuration);

		protected override List<byte[]> Answer(byte function, byte arg1, byte arg2, byte[] payload, byte[] request)
		{
			switch (function)
			{
				case VERSION_FUNCTION:
					return One(function, VersionData());
				case K1_CONFIG_FUNCTION:
					if (arg1 == 1)
					{
						byte[] serialNumber = new byte[SERIAL_NUMBER_OFFSET + sizeof(uint)];
						BitConverter.GetBytes(SerialNumber).CopyTo(serialNumber, SERIAL_NUMBER_OFFSET);
						return One(function, serialNumber);
					}
					return Frames(function, _configuration);
				case FUEL_FUNCTION:
					return Frames(function, Enumerable.Range(0, Fuels.Length).Where(n => Fuel(n) != null).SelectMany(FuelBlock).ToArray());
				case DOWNLOAD_RECORDS_FUNCTION:
					int position = arg1 | arg2 << 8;
					IEnumerable<Memory> memories = position == 0 ? Memories : Memories.Skip(position - 1).Take(1);
					return Frames(function, memories.SelectMany(MemoryParts).ToList());
				case SNAP_K1_FUNCTION:
					Measures live = Live.Copy();
					return One(function, AnalysisMeasures(live, Fuel(Configuration.analysisUser.combustible)).Concat(AuxMeasures(live)).SelectMany(e => Utility.ToRawByte(e)).ToArray());
				default:
					return null;
			}
		}

		private byte[] VersionData()
		{
			var v = new VERSIONDATA
			{
				vcomProtocol = (ushort)(PROTOCOL_MAJOR << 8 | PROTOCOL_MINOR),
				manufSnFamily = PRODUCT_FAMILY_ENUM.ANALYZER,
				manufTrademark = TRADEMARK_ENUM.SWITZERLAND,
				manufDealer = DEALER_ENUM.DEALER_GALRELIA,
				dealerSnFamily = PRODUCT_FAMILY_ENUM.ANALYZER,
				dealerTrademark = TRADEMARK_ENUM.SWITZERLAND,
				dealerDealer = DEALER_ENUM.DEALER_GALRELIA,
				calibSenId = K1Constants.CALIB_SEN_ID_VERSION,
				calibSenCalOnSite = K1Constants.CALIB_SEN_CAL_ON_SITE_VERSION,
				calibSenCalib = K1Constants.CALIB_SEN_CALIB_VERSION,
				cfgManuf = K1Constants.CFG_MANUF_VERSION,
				cfgDealer = K1Constants.CFG_DEALER_VERSION,
				cfgInstrument = K1Constants.CFG_INSTRUMENT_VERSION,
				cfgAnalysis = K1Constants.CFG_ANALYSIS_VERSION,
				cfgMemory = K1Constants.CFG_MEMORY_VERSION,
				cfgPrinter = K1Constants.CFG_PRINTER_VERSION,
				cfgPitot = K1Constants.CFG_PITOT_VERSION,
				cfgTightness = K1Constants.CFG_TIGHTNESS_VERSION,
				cfgBurnerPwr = K1Constants.CFG_BURNER_PWR_VERSION,
				cfgMaintenance = K1Constants.CFG_MAINTENANCE_VERSION,
				cfgInfoService = K1Constants.CFG_INFO_SERVICE_VERSION,
				cfgAlarm = K1Constants.CFG_ALARM_VERSION,
			};
			return Utility.ToRawByte(v, 0, VERSION_SIZE);
		}

		private byte[] FuelBlock(int number)
		{
			var c = Utility.FromRawByte<COMBUSTIBLE>(null);
			c.number = (byte)number;
			c.phase = Fuel(number).Phase;
			Fuel(number).Name.SetString4Class(c.name);
			return Utility.ToRawByte(c, 0, FUEL_SIZE);
		}

		/// <summary>
		/// A memory in six frames: conditions, three analyses, the auxiliary measures, the average analysis.
		/// </summary>
		private IEnumerable<byte[]> MemoryParts(Memory memory)
		{
			var conditions = Utility.FromRawByte<CONDITIONS>(null);
			conditions.timeDate = TIMEDATE.FromDateTime(memory.Date);
			conditions.combustible = (CombustibleEnum)memory.Fuel;
			conditions.RHair = 50;
			yield return Utility.ToRawByte(conditions);
			for (int i = 0; i < 3; i++)
				yield return i < memory.Samples.Count ? Analysis(memory.Samples[i], Fuel(memory.Fuel)) : Utility.ToRawByte(Utility.FromRawByte<ANALYSIS>(null));
			if (memory.Samples.Count == 0)
			{
				yield return new byte[AUX_MEASURES * 8];
				yield return Utility.ToRawByte(Utility.FromRawByte<ANALYSIS>(null));
				yield break;
			}
			Measures average = Average(memory.Samples);
			yield return AuxMeasures(average).SelectMany(e => Utility.ToRawByte(e)).ToArray();
			yield return Analysis(average, Fuel(memory.Fuel));
		}

		private static byte[] Analysis(Measures m, FuelData fuel)
		{
			var a = Utility.FromRawByte<ANALYSIS>(null);
			a.timeDate = TIMEDATE.FromDateTime(m.Date);
			a.measures = AnalysisMeasures(m, fuel);
			return Utility.ToRawByte(a);
		}

		/// <summary>
		/// The 32 analysis measures, by AnalysisIndex (type: the MeasureType of the same name).
		/// </summary>
		private static EEREP[] AnalysisMeasures(Measures m, FuelData fuel)
		{
			Combustion c = Combustion.Of(m, fuel);
			var values = new Dictionary<AnalysisIndex, (decimal value, byte decimals, bool calculated)>
			{
				[AnalysisIndex.T_FLUE] = (m.Tflue, 1, false),
				[AnalysisIndex.T_AIR] = (m.Tair, 1, false),
				[AnalysisIndex.T_DT] = (c.DT, 1, false),
				[AnalysisIndex.CNC_O2_GAS] = (m.O2, 1, false),
				[AnalysisIndex.CNC_CO_GAS] = (m.CO, 0, false),
				[AnalysisIndex.CNC_CO_GAS_ref0] = (c.CORef0, 0, true),
				[AnalysisIndex.CNC_CO_GAS_refO2] = (c.CORefO2, 0, true),
				[AnalysisIndex.CNC_NO_GAS] = (m.NO, 0, false),
				[AnalysisIndex.CNC_NO_GAS_ref0] = (c.NORef0, 0, true),
				[AnalysisIndex.CNC_NO_GAS_refO2] = (c.NORefO2, 0, true),
				[AnalysisIndex.CNC_CO2_T] = (c.CO2, 1, true),
				[AnalysisIndex.LAMBDA] = (c.Lambda, 2, true),
				[AnalysisIndex.EXC_AIR] = (c.ExcessAir, 1, true),
				[AnalysisIndex.QS] = (c.Qs, 1, true),
				[AnalysisIndex.ES] = (c.Es, 1, true),
			};
			var measures = new EEREP[ANALYSIS_MEASURES];
			for (int i = 0; i < measures.Length; i++)
			{
				measures[i] = new EEREP { type = (byte)(i + 1), status = (byte)Status.MEAS_ABSENT };
				if (values.TryGetValue((AnalysisIndex)i, out var v))
				{
					measures[i].value = (float)v.value;
					measures[i].decimalDigits = v.decimals;
					measures[i].status = (byte)(v.calculated && !c.Valid ? Status.MEAS_ERR : Status.MEAS_OK);
				}
			}
			return measures;
		}

		/// <summary>
		/// The 17 auxiliary measures, by AuxiliaryIndex.
		/// </summary>
		private static EEREP[] AuxMeasures(Measures m)
		{
			var values = new Dictionary<AuxiliaryIndex, (decimal value, byte decimals)>
			{
				[AuxiliaryIndex.T_MEAS_FLUE] = (m.Tflue, 1),
				[AuxiliaryIndex.T_MEAS_AIR] = (m.Tair, 1),
				[AuxiliaryIndex.T_MEAS_DT] = (m.Tflue - m.Tair, 1),
				[AuxiliaryIndex.P_MEAS_DRAFT] = (m.Draft, 2),
			};
			var measures = new EEREP[AUX_MEASURES];
			for (int i = 0; i < measures.Length; i++)
			{
				measures[i] = new EEREP { status = (byte)Status.MEAS_ABSENT };
				if (values.TryGetValue((AuxiliaryIndex)i, out var v))
					measures[i] = new EEREP { value = (float)v.value, decimalDigits = v.decimals, status = (byte)Status.MEAS_OK };
			}
			return measures;
		}

		private static Measures Average(List<Measures> samples)
		{
			return new Measures
			{
				Date = samples.Last().Date,
				O2 = samples.Average(s => s.O2),
				CO = samples.Average(s => s.CO),
				NO = samples.Average(s => s.NO),
				Tflue = samples.Average(s => s.Tflue),
				Tair = samples.Average(s => s.Tair),
				Draft = samples.Average(s => s.Draft),
			};
		}
	}
}
