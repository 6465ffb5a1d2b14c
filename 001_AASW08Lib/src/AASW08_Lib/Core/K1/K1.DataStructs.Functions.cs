/*
 * Static lookups for K1 sensors, measurement units and analysis indexes. Sensor codes map to a gas
 * kind, to a 1-based position through a small byte table, and to a model through a row table
 * searched by code. Unit values become display text. Measure types map one-to-one to analysis
 * indexes, which ReportsListGet uses to filter a raw analysis list for report building. Each
 * lookup returns a fallback value when no entry matches.
 */
using System.Collections.Generic;
using AASW08_Lib.Core;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.J1;
using MITEVEX.Lang.Core;

namespace AASW08_Lib.Core.K1 {
	public static class K1DataStructsFunctions {
		/// <summary>
		/// Each row is one position and holds the byte values of the sensor codes found there. The
		/// values 0 to 6 each appear once. 255 fills unused cells and can never match, since
		/// GetPosition1BasedFor only searches codes below 7.
		/// </summary>
		private static byte[,] inverseIndexes = new byte[,] {
			{ 0, 5, 6 },
			{ 1, 2, 255 },
			{ 3, 4, 255 }
		};

		/// <summary>
		/// Unlisted codes return SENS_GAS_TYPE_MAX as the no-match value.
		/// </summary>
		public static SENS_GAS_TYPE_ENUM GetGasValue(SensorCode sensCode) {
			switch (sensCode) {
				case SensorCode.AACSE50:
				case SensorCode.AACSE67:
				case SensorCode.AACSE70:
					return SENS_GAS_TYPE_ENUM.SENS_GAS_O2;

				case SensorCode.AACSE54:
				case SensorCode.AACSE58:
					return SENS_GAS_TYPE_ENUM.SENS_GAS_CO;

				case SensorCode.AACSE60:
				case SensorCode.AACSE64:
					return SENS_GAS_TYPE_ENUM.SENS_GAS_NO;

				default:
					return SENS_GAS_TYPE_ENUM.SENS_GAS_TYPE_MAX;
			}
		}

		/// <summary>
		/// Returns the 1-based row of inverseIndexes that holds the code's byte value, scanning the
		/// rows in order. For example, value 5 is in row 0 and gives 1, value 2 gives 2, and value
		/// 4 gives 3. Codes of 7 or more give 0.
		/// </summary>
		public static byte GetPosition1BasedFor(SensorCode sensCode) {
			if ((byte)sensCode < 7) {
				for (int i = 0; i < inverseIndexes.GetLength(0); i++) {
					for (int j = 0; j < inverseIndexes.GetLength(1); j++) {
						if (inverseIndexes[i, j] == (byte)sensCode) {
							return (byte)(i + 1);
						}
					}
				}
			}

			return 0;
		}

		/// <summary>
		/// Each row has four cells: sensor code, gas, product code text and model. The cells are
		/// typed object, so readers cast by column. GetSensorModelFor casts columns 0 and 3, so
		/// every row must keep those types there or the cast throws.
		/// </summary>
		public static object[,] SensorParametersDatabase = new object[,] {
			//sens code             //gas                       //productCode     //model

			{SensorCode.AACSE50,    SensorGas.O2,               "2SXXX0028",      SensorModel.MODEL_O2A2NI},   //1
			{SensorCode.AACSE54,    SensorGas.CO,               "2SXXX0032",      SensorModel.MODEL_GS_4COF},  //2
			{SensorCode.AACSE58,    SensorGas.CO,               "2SXXX0028",      SensorModel.MODEL_COAX},     //3
			{SensorCode.AACSE60,    SensorGas.NO,               "2SXXX0212",      SensorModel.MODEL_NE4_NO},   //4
			{SensorCode.AACSE64,    SensorGas.NO,               "2SXXX0028",      SensorModel.MODEL_NO_A1},    //5
			{SensorCode.AACSE67,    SensorGas.O2,               "2SXXX1036",      SensorModel.MODEL_4OXV},     //6
			{SensorCode.AACSE70,    SensorGas.O2,               "2SXXX0032",      SensorModel.MODEL_S_4OX}     //7
		};

		/// <summary>
		/// A linear scan returns the model of the first row whose code matches, or MODEL_MAX when
		/// none does.
		/// </summary>
		public static SensorModel GetSensorModelFor(SensorCode sensCode) {
			for (int i = 0; i < SensorParametersDatabase.GetLength(0); i++) {
				SensorCode sense = (SensorCode)SensorParametersDatabase[i, 0];

				if (sense == sensCode) {
					return ((SensorModel)SensorParametersDatabase[i, 3]);
				}
			}

			return SensorModel.MODEL_MAX;
		}

		/// <summary>
		/// Extension that gives the display text of a unit. TempMin and the Max-named members
		/// return a default unit's text (TempMin and TempMax both give °C, PressMax mbar,
		/// AltitudeMax m, SpeedMax m/s, VoltageMax Volt). Dimensionless gives an empty string, and
		/// any value not listed gives language entry 239.
		/// </summary>
		public static string MU(this MeasUnitType mu) {
			switch (mu) {
				case MeasUnitType.Min:
					return "MIN";

				case MeasUnitType.mg_m3:
					return "mg/m3";

				case MeasUnitType.mg_kWh:
					return "mg/kWh";

				case MeasUnitType.g_GJ:
					return "g/GJ";

				case MeasUnitType.g_m3:
					return "g/m3";

				case MeasUnitType.g_kWh:
					return "g/kWh";

				case MeasUnitType.pct:
					return "%";

				case MeasUnitType.TempMin:
					return "°C";

				case MeasUnitType.oF:
					return "°F";

				case MeasUnitType.TempMax:
					return "°C";

				case MeasUnitType.Pa:
					return "Pa";

				case MeasUnitType.mbar:
					return "mbar";

				case MeasUnitType.mmH2O:
					return "mmH2O";

				case MeasUnitType.mmHg:
					return "mmHg";

				case MeasUnitType.inH2O:
					return "inH2O";

				case MeasUnitType.psi:
					return "psi";

				case MeasUnitType.PressMax:
					return "mbar";

				case MeasUnitType.ft:
					return "ft";

				case MeasUnitType.AltitudeMax:
					return "m";

				case MeasUnitType.km_h:
					return "km/h";

				case MeasUnitType.fpm:
					return "fpm";

				case MeasUnitType.mph:
					return "mph";

				case MeasUnitType.SpeedMax:
					return "m/s";

				case MeasUnitType.uV:
					return "µV";

				case MeasUnitType.VoltageMax:
					return "Volt";

				case MeasUnitType.kg_m3:
					return "kg/m3";

				case MeasUnitType.kg_kg:
					return "kg/kg";

				case MeasUnitType.kJ_kg:
					return "kJ/kg";

				case MeasUnitType.dimensionless:
					return string.Empty;

				case MeasUnitType.ng_J:
					return "ng/J";
			}

			return LanguageManager.Instance[239, false];
		}

		/// <summary>
		/// Each listed measure type maps to the analysis index of the same name, and all others
		/// give ANALYSIS_INDEX_INVALID.
		/// </summary>
		public static AnalysisIndex TypeToAnalysisIndex(MeasureType type) {
			switch (type) {
				case MeasureType.T_FLUE:
					return AnalysisIndex.T_FLUE;

				case MeasureType.T_AIR:
					return AnalysisIndex.T_AIR;

				case MeasureType.T_DT:
					return AnalysisIndex.T_DT;

				case MeasureType.CNC_O2_GAS:
					return AnalysisIndex.CNC_O2_GAS;

				case MeasureType.CNC_CO_GAS:
					return AnalysisIndex.CNC_CO_GAS;

				case MeasureType.CNC_CO_GAS_ref0:
					return AnalysisIndex.CNC_CO_GAS_ref0;

				case MeasureType.CNC_CO_GAS_refO2:
					return AnalysisIndex.CNC_CO_GAS_refO2;

				case MeasureType.CNC_NO_GAS:
					return AnalysisIndex.CNC_NO_GAS;

				case MeasureType.CNC_NO_GAS_ref0:
					return AnalysisIndex.CNC_NO_GAS_ref0;

				case MeasureType.CNC_NO_GAS_refO2:
					return AnalysisIndex.CNC_NO_GAS_refO2;

				case MeasureType.CNC_CO2_T:
					return AnalysisIndex.CNC_CO2_T;

				case MeasureType.LAMBDA:
					return AnalysisIndex.LAMBDA;

				case MeasureType.EXC_AIR:
					return AnalysisIndex.EXC_AIR;

				case MeasureType.QS:
					return AnalysisIndex.QS;

				case MeasureType.ES:
					return AnalysisIndex.ES;

				case MeasureType.EC:
					return AnalysisIndex.EC;

				case MeasureType.ET:
					return AnalysisIndex.ET;

				case MeasureType.QS_HHV:
					return AnalysisIndex.QS_HHV;

				case MeasureType.ES_HHV:
					return AnalysisIndex.ES_HHV;

				case MeasureType.EC_HHV:
					return AnalysisIndex.EC_HHV;

				case MeasureType.ET_HHV:
					return AnalysisIndex.ET_HHV;

				case MeasureType.QT_HHV:
					return AnalysisIndex.QT_HHV;

				case MeasureType.CNC_NOx_GAS:
					return AnalysisIndex.CNC_NOx_GAS;

				case MeasureType.CNC_NOx_GAS_ref0:
					return AnalysisIndex.CNC_NOx_GAS_ref0;

				case MeasureType.CNC_NOx_GAS_refO2:
					return AnalysisIndex.CNC_NOx_GAS_refO2;

				case MeasureType.POISON_INDEX:
					return AnalysisIndex.POISON_INDEX;

				default:
					return AnalysisIndex.ANALYSIS_INDEX_INVALID;
			}
		}

		/// <summary>
		/// Each byte is read as a measure type and mapped to an analysis index, and the index is
		/// kept only if its byte value is below 32. Order and duplicates are kept, and entries
		/// whose index is 32 or more are dropped. nonDummyCount always equals the returned array's
		/// length, so an empty list gives an empty array and 0.
		/// </summary>
		public static byte[] ReportsListGet(byte[] analysesList, out int nonDummyCount) {
			List<byte> validAnalysis = new List<byte>();

			foreach (byte analysis in analysesList) {
				AnalysisIndex index = TypeToAnalysisIndex((MeasureType)analysis);

				if ((byte)index < 32) {
					validAnalysis.Add((byte)index);
				}
			}

			nonDummyCount = validAnalysis.Count;

			return validAnalysis.ToArray();
		}
	}
}
