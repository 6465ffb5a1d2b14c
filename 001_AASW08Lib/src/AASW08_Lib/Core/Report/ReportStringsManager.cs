/*
 * Builds report rows and labels from stored analyzer samples, as an abstract partial base that
 * subclasses complete through the abstract tag, label, unit, value, conversion and bind methods.
 * The string constants are keys written into the tag column of report rows. The static GetMUTrans
 * overloads turn unit enums into bracketed suffixes, and ReduceFontMobile and ReduceFontWindows
 * replace text using two-row lookup tables. BindAuxiliaryMeasures looks up each auxiliary sample
 * type in a memory slot and hands every sample it finds to a bind method. The virtual bind methods
 * here fill string[rows, 4] arrays and append them to ReportData.PlantMeasures. Most methods use a
 * while loop that runs at most once, so that a break can skip the rest of the work.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using AASW08_Lib.Core.K1.Data.Analyzer;
using AASW08_Lib.Core.Data.Analyzer;
using mitevex.j1grpc;

namespace AASW08_Lib.Core.Report
{

	public abstract partial class ReportStringsManager
	{
		#region Constants

		#region Data

		#region Analyzer



		/// <summary>
		/// Tag strings identify a row in the report data. Of this group, bindAmbientCO writes
		/// TAG_CO_MAX into the tag column of its second row.
		/// </summary>
		public static readonly string TAG_DATE = "data";
		public static readonly string TAG_TIME = "ora";

		public static readonly string TAG_02_PERC = "O2";
		public static readonly string TAG_C02_PERC = "CO2";
		public static readonly string TAG_T_FLUE = "tf";
		public static readonly string TAG_T_AIR = "ta";
		public static readonly string TAG_T_DT = "Dt";
		public static readonly string TAG_CO_MAX = "AGCO";
		public static readonly string TAG_P_DIFF = "dP";
		public static readonly string TAG_GAS2 = "XS1";
		public static readonly string TAG_GAS2REFO2 = "XS1@O2";
		public static readonly string TAG_GAS3 = "XSc";
		public static readonly string TAG_GAS3REFO2 = "XSc@O2";
		public static readonly string TAG_LAMBDA = "LAMBDA";
		public static readonly string TAG_AIRXS = "ExAIR";
		public static readonly string TAG_QS = "QS";
		public static readonly string TAG_ES = "ES";
		public static readonly string TAG_EC = "EC";
		public static readonly string TAG_ET = "ET";
		public static readonly string TAG_QSHHV = "QSHHV";
		public static readonly string TAG_QTHHV = "QTHHV";
		public static readonly string TAG_ESHHV = "ESHHV";
		public static readonly string TAG_ECHHV = "ECHHV";
		public static readonly string TAG_ETHHV = "ETHHV";
		public static readonly string TAG_GASNOX = "gasNOx";
		public static readonly string TAG_GASNOXREFO2 = "gasnox@O2";
		public static readonly string TAG_POISON_INDEX = "POISON INDEX";

        public static readonly string TAG_T_FLOW = "Tflow";

        public static readonly string TAG_DRAFT = "DRAFT";
		public static readonly string TAG_DRAFT_T_OUT = "DRAFT_T_OUT";
		public static readonly string TAG_DRAFT_P_RIF = "DRAFT_P_RIF";

		public static readonly string TAG_PRESSURE = "pressure";
		public static readonly string TAG_PRESSURE_AUX = "pAux";
		public static readonly string TAG_T_AUX = "tAux";
		public static readonly string TAG_TFLUE_AUX = "tfAux";
		public static readonly string TAG_TAIR_AUX = "taAux";
		public static readonly string TAG_T_DT_AUX = "dtAux";

		public static readonly string TAG_NDIRHC = "NDIR_HC";
		public static readonly string TAG_NDIRHCREFO2 = "NDIR_HCref@O2";
		public static readonly string TAG_NDIRHCppm = "NDIR_HC[ppm]";
		public static readonly string TAG_NDIRHCREFO2ppm = "NDIR_HCref@O2[ppm]";


		#endregion Analyzer

		#region System Information
		// -- System Information
		public static readonly string TAG_NUMBER = "Nr";
		/// <summary>
		/// System information tags; unlike the short analyzer tags, several contain spaces, so they
		/// must be matched exactly as written.
		/// </summary>
		public static readonly string TAG_MODEL = "Modello Analyzer";
		public static readonly string TAG_SERIAL_NUMBER = "SN Analyzer";
		public static readonly string TAG_LOCATION = "Sede di calibrazione";
		public static readonly string TAG_NAME = "Nome";
		public static readonly string TAG_SURNAME = "Cognome";
		public static readonly string TAG_ADDRESS = "Indirizzo";
		public static readonly string TAG_PHONE = "Telefono";
		public static readonly string TAG_EMAIL = "e-Mail";
		#endregion



		#endregion Data

		#region Flue Gas Analysis

		#region LPG
		// -- Client
		public static readonly string TAG_CLIENT = "CLIENTE";
		/// <summary>
		/// Client tags come in a phone tag plus three numbered address-line tags; the burner tags
		/// below follow the same pattern.
		/// </summary>
		public static readonly string TAG_CLIENT_PHONE = "TelCliente";

		public static readonly string TAG_CLIENT_ADDRESS_1 = "AddrCliente1";
		public static readonly string TAG_CLIENT_ADDRESS_2 = "AddrCliente2";
		public static readonly string TAG_CLIENT_ADDRESS_3 = "AddrCliente3";

		// -- Inventory
		public static readonly string TAG_BURNER = "BRUCIATORE";
		public static readonly string TAG_BURNER_PHONE = "TelBruciatore";

		public static readonly string TAG_BURNER_ADDRESS_1 = "AddrBruciatore1";
		public static readonly string TAG_BURNER_ADDRESS_2 = "AddrBruciatore2";
		public static readonly string TAG_BURNER_ADDRESS_3 = "AddrBruciatore3";

		// --- Operator
		public static readonly string TAG_OPERATOR = "OPERATORE";
		#endregion

		public static readonly string TAG_FUEL = "COMBUSTIBILE";
		public static readonly string TAG_FUEL_PHASE = "FASE COMBUSTIBILE";

		public static readonly string TAG_ADE_ADDRESS_FOR_J1 = "ADE_ADDRESS";

		public static readonly string TAG_OPERATOR_ADDRESS = "Addr Operatore";
		public static readonly string TAG_OPERATOR_PHONE = "Tel. Operatore";
		public static readonly string TAG_OPERATOR_EMAIL = "e-Mail Operatore";

		public static readonly string TAG_TIME_TIGHT_STAB = "tStab";
		public static readonly string TAG_TIME_TIGHT_TEST = "tTest";

		public static readonly string TAG_VENTILATION = "VENTILATION";
		public static readonly string TAG_VENTILATION_P_AVG = "ventilationPAvg";

		public static readonly string TAG_PROBE_SN = "SN SONDA";

		#endregion Flue Gas Analysis

		#endregion Constants

		/// <summary>
		/// Backing field for AdE. bindAmbientCO decides its extra row from the record's IsAdE, not
		/// from this flag.
		/// </summary>
		private bool _BAdE;

		/// <summary>
		/// Set once by the constructor; the private setter lets subclasses read the dealer but not
		/// replace it. It may be null.
		/// </summary>
		protected DEALER_ENUM? Dealer { get; private set; }
		/// <summary>
		/// Each table has two rows: row 0 holds the text to find and row 1 its replacement, one
		/// column per pair. The property returns the array itself, so a change made through it is
		/// seen by every later caller.
		/// </summary>
		public static string[,] REDUCED_CHARACTERS_MOBILE { get { return _REDUCED_CHARACTERSMobile; } }
		public static string[,] REDUCED_CHARACTERS_WIN { get { return _REDUCED_CHARACTERSWin; } }
		public bool AdE { get { return _BAdE; } set { _BAdE = value; } }

		/// <summary>
		/// Protected, so only subclasses that supply the abstract members can create an instance.
		/// </summary>
		protected ReportStringsManager(DEALER_ENUM? dealer)
		{
			Dealer = dealer;
		}

		#region Static Methods
		/// <summary>
		/// Maps a gas unit to the suffix appended after a label, for example UNIT_mg_Nm3 gives "
		/// [mg/Nm3]". The ppm, percent and ng/J suffixes have no leading space, while the others
		/// do. A value with no case returns an empty string.
		/// </summary>
		public static string GetMUTrans(UNIT_GAS_ENUM mus)
		{
			string retVal = "";
			switch (mus)
			{
				case UNIT_GAS_ENUM.UNIT_ppm:
					retVal = "[ppm]";
					break;
				case UNIT_GAS_ENUM.UNIT_mg_Nm3:
					retVal = " [mg/Nm3]";
					break;
				case UNIT_GAS_ENUM.UNIT_mg_kWh:
					retVal = " [mg/kWh]";
					break;
				case UNIT_GAS_ENUM.UNIT_g_GJ:
					retVal = " [g/GJ]";
					break;
				case UNIT_GAS_ENUM.UNIT_g_Nm3:
					retVal = " [g/Nm3]";
					break;
				case UNIT_GAS_ENUM.UNIT_g_kWh:
					retVal = " [g/kWh]";
					break;
				case UNIT_GAS_ENUM.UNIT_pct:
					retVal = "[%]";
					break;
				case UNIT_GAS_ENUM.UNIT_GAS_ng_J:
					retVal = "[ng/J]";
					break;
				case UNIT_GAS_ENUM.UNIT_g_bhp_hr:
					retVal = " [g/bhp/hr]";
					break;
			}
			return retVal;
		}

		/// <summary>
		/// Converts element by element, so the result has the same length and order as the input. A
		/// null array throws when Length is read.
		/// </summary>
		public static string[] GetMUTrans(UNIT_GAS_ENUM[] mus)
		{
			var retVal = new string[mus.Length];

			for (var i = 0; i < mus.Length; i++)
			{
				retVal[i] = GetMUTrans(mus[i]);
			}
			return retVal;
		}

		/// <summary>
		/// Every pressure suffix starts with a space, for example UNIT_hPa gives " [hPa]". Unlisted
		/// units give an empty string.
		/// </summary>
		public static string GetMUTrans(UNIT_PRESS_ENUM mus)
		{
			string retVal = "";
			switch (mus)
			{
				case UNIT_PRESS_ENUM.UNIT_hPa:
					retVal = " [hPa]";
					break;
				case UNIT_PRESS_ENUM.UNIT_Pa:
					retVal = " [Pa]";
					break;
				case UNIT_PRESS_ENUM.UNIT_mbar:
					retVal = " [mbar]";
					break;
				case UNIT_PRESS_ENUM.UNIT_mmH2O:
					retVal = " [mmH2O]";
					break;
				case UNIT_PRESS_ENUM.UNIT_mmHg:
					retVal = " [mmHg]";
					break;
				case UNIT_PRESS_ENUM.UNIT_inH2O:
					retVal = " [inH2O]";
					break;
				case UNIT_PRESS_ENUM.UNIT_psi:
					retVal = " [psi]";
					break;
			}
			return retVal;
		}

		public static string[] GetMUTrans(UNIT_PRESS_ENUM[] mus)
		{
			var retVal = new string[mus.Length];

			for (var i = 0; i < mus.Length; i++)
			{
				retVal[i] = GetMUTrans(mus[i]);
			}
			return retVal;
		}

		/// <summary>
		/// Only Celsius and Fahrenheit have a case; any other temperature unit gives an empty
		/// string.
		/// </summary>
		public static string GetMUTrans(UNIT_TEMP_ENUM mus)
		{
			string retVal = "";
			switch (mus)
			{
				case UNIT_TEMP_ENUM.UNIT_TEMP_oC:
					retVal = " [°C]";
					break;
				case UNIT_TEMP_ENUM.UNIT_TEMP_oF:
					retVal = " [°F]";
					break;
			}
			return retVal;
		}

		public static string[] GetMUTrans(UNIT_TEMP_ENUM[] mus)
		{
			var retVal = new string[mus.Length];

			for (var i = 0; i < mus.Length; i++)
			{
				retVal[i] = GetMUTrans(mus[i]);
			}
			return retVal;
		}

		/// <summary>
		/// Only litres per minute is mapped; any other flow unit gives an empty string.
		/// </summary>
		public static string GetMUTrans(UNIT_FLOW_ENUM mus)
		{
			string retVal = "";
			switch (mus)
			{
				case UNIT_FLOW_ENUM.UNIT_TIME_lmin:
					retVal = " [l/min]";
					break;
			}
			return retVal;
		}

		public static string[] GetMUTrans(UNIT_FLOW_ENUM[] mus)
		{
			var retVal = new string[mus.Length];

			for (var i = 0; i < mus.Length; i++)
			{
				retVal[i] = GetMUTrans(mus[i]);
			}
			return retVal;
		}

		#region FORMATTING

		/// <summary>
		/// converte i gas in base al fuel selezionato
		/// </summary>
		public m64 GetGasValue(Data.Analyzer.Analysis analysis, Calculation calculation, FuelLib fuel, byte gasIndexZeroBased, Configuration5 cfg5)
		{
			// The raw reading for the given zero-based gas index is wrapped in m64. An absent
			// reading is returned unchanged, and the loop runs at most once.
			var m = new m64(analysis.GetGasValue(gasIndexZeroBased));

			while (m.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
			{
				// When the reading is OK and UnitGasEnergy holds for this configuration, the
				// calculation's GetM64GasRef0 value replaces the raw reading. This swap comes
				// first, so the unit conversion below acts on the replaced value.
				if (m.Status == MEAS_STATUS_ENUM.MEAS_OK && DataStructsFunctions.UnitGasEnergy(m, cfg5))
				{
					m = calculation.GetM64GasRef0(gasIndexZeroBased);
				}

				// Conversion also runs for statuses other than OK and absent, so a value flagged
				// with another status is still converted.
				m = DataStructsFunctions.UnitConvGas(m, (Data.Analyzer.Fuel)fuel, cfg5);
				break;
			}

			return m;
		}

		public m64 GetGasRefO2Value(Calculation calculation, FuelLib fuel, byte gasIndexZeroBased, Configuration5 cfg5)
		{
			// Starts from the calculation's O2-referenced value rather than the raw analysis
			// reading. As in GetGasValue, an absent status skips both the alarm reset and the
			// conversion.
			var m = calculation.GetM64GasRefO2(gasIndexZeroBased);

			while (m.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
			{
				// settimg all value like no o2 coumputable
				m.Alarm = false;

				// conversione unità di misura
				m = DataStructsFunctions.UnitConvGas(m, (Data.Analyzer.Fuel)fuel, cfg5);
				break;
			}

			return m;
		}

		#endregion FORMATTING
		/// <summary>
		/// Returns an empty string when cfg5 is null, because the single-pass loop is never
		/// entered. Otherwise the label is the measurement type name plus optional suffixes.
		/// </summary>
		public string GetGasLabel(byte gasIndexZeroBased, bool refO2, Configuration5 cfg5, List<SensorLib> sensors)
		{
			string sGas = "";

			while (cfg5 != null)
			{
				sGas = DataStructsFunctions.MeasTypeToString(cfg5.GetTypeGas(gasIndexZeroBased), true, gasIndexZeroBased);

				UNIT_GAS_ENUM mug = cfg5.GetMUGas(gasIndexZeroBased);

				if (DataStructsFunctions.SensorGasMultiple(gasIndexZeroBased, sensors, cfg5))
				{
					// When several sensors share this gas, the translated probe word and a
					// one-based number are added, so index 0 becomes 1.
					sGas += " " + LanguageManager.Instance.GetTranslation(LangConsts.PROBE) + (gasIndexZeroBased + 1).ToString();
				}

				if (refO2)
				{
					// The reference O2 level is formatted with invariant culture and one decimal,
					// so 3 gives "@O2= 3.0%" whatever the UI language is.
					sGas += "@O2= " +cfg5.GetRefO2(gasIndexZeroBased).ToString("0.0", CultureInfo.InvariantCulture) + "%";
				}

				if (mug == UNIT_GAS_ENUM.UNIT_g_bhp_hr)
				{
					// For g/bhp/hr the translated string 2947 and the engine efficiency follow.
					// The efficiency is scaled by 100 and formatted as "##.0", so 0.35 gives
					// "35.0%".
					sGas += "@O2= " + LanguageManager.Instance[2947, false] + " " + (cfg5.EngineEfficiency * 100).ToString("##.0", CultureInfo.InvariantCulture) + "%";
				}
				break;
			}

			return sGas;
		}

		/// <summary>
		/// Bind all analysis data threated as auxiliary measure
		/// </summary>
		public void BindAuxiliaryMeasures(MemorySlotLib memSlot, ReportData rd, Configuration5 cfg5, ANALYSIS_AVAIL_ENUM fraAnalysisAvail, byte altitudeMu, List<J1MeasLabel> j1Meas = null)
		{
			// A null report object returns before the slot is read. A null memSlot would throw at
			// the first lookup.
			if (rd == null) return;

			var s = memSlot.GetSampleByType(AnalysisType.Draft);

			// The lookups run in a fixed order, so blocks added to PlantMeasures by the bind
			// methods appear in this order. Draft and DraftUni10845 are bound one after the other,
			// so both appear when both exist.
			while (true)
			{
				if (s != null)
					bindDraft(s, rd, cfg5, j1Meas);

				s = memSlot.GetSampleByType(AnalysisType.DraftUni10845);
				if (s != null)
					bindDraft(s, rd, cfg5, j1Meas);

				s = memSlot.GetSampleByType(AnalysisType.Blacksmoke);
				if (s != null)
					bindSmoke(s, rd, j1Meas);

				s = memSlot.GetSampleByType(AnalysisType.AmbientCo);
				if (s != null)
					bindAmbientCO(s, rd, memSlot, fraAnalysisAvail, j1Meas);

				s = memSlot.GetSampleByType(AnalysisType.Temperature);
				if (s != null)
					bindTemperature(s, rd, cfg5, j1Meas);

				s = memSlot.GetSampleByType(AnalysisType.Pdiff);
				if (s != null)
					bindPressure(s, rd, cfg5, j1Meas);

				s = memSlot.GetSampleByType(AnalysisType.Ionization);
				if (s != null)
					bindIonization(s, rd, j1Meas);

				s = memSlot.GetSampleByType(AnalysisType.Pitot);
				if (s != null)
					bindVelocity(s, rd, cfg5, altitudeMu, j1Meas);

				// The three tightness types are tried in turn and the first one found is bound, so
				// at most one tightness block is produced.
				s = memSlot.GetSampleByType(AnalysisType.Tightness);
				if (s == null) s = memSlot.GetSampleByType(AnalysisType.TightnessUni7129);
				if (s == null) s = memSlot.GetSampleByType(AnalysisType.TightnessUni11137);
				if (s != null)
					bindTightness(s, rd, cfg5, j1Meas);

				s = memSlot.GetSampleByType(AnalysisType.ThermalPower);
				if (s != null)
					bindBurnerPower(s, rd, j1Meas);

				s = memSlot.GetSampleByType(AnalysisType.Ventilation);
				if (s != null)
					bindVentilation(s, rd, cfg5, j1Meas);

				break;
			}

			// The loop always ends at its break, so the Pgas lookup always runs after all the
			// others.
			s = memSlot.GetSampleByType(AnalysisType.Pgas);
			if (s != null)
				bindPGas(s, rd, cfg5, j1Meas);
		}

		/// <summary>
		/// Replacement pairs are applied in column order, so a later pair also sees the text
		/// produced by earlier ones. Null input gives an empty string when the table has at least
		/// one column; with no columns, null is returned as is.
		/// </summary>
		public static string ReduceFontMobile(string input)
		{
			for (int i = 0; i < REDUCED_CHARACTERS_MOBILE.GetLength(1); i++)
			{
				if (input != null)
					input = input.Replace(REDUCED_CHARACTERS_MOBILE[0, i], REDUCED_CHARACTERS_MOBILE[1, i]);
				else
					return string.Empty;
			}
			return input;
		}

		/// <summary>
		/// Same procedure as ReduceFontMobile, but it uses the Windows table.
		/// </summary>
		public static string ReduceFontWindows(string input)
		{
			for (int i = 0; i < REDUCED_CHARACTERS_WIN.GetLength(1); i++)
			{
				if (input != null)
					input = input.Replace(REDUCED_CHARACTERS_WIN[0, i], REDUCED_CHARACTERS_WIN[1, i]);
				else
					return string.Empty;
			}
			return input;
		}
		#endregion Static Methods

		#region Abstract Methods

		/// <summary>
		/// Subclass contract for turning a report item code, optionally with a J1 label, into a
		/// tag, label, unit suffix and formatted value. GetValue also reports through alarmed
		/// whether the value is flagged.
		/// </summary>
		public abstract string GetTag(byte rpt, J1MeasLabel j1Meas = null);
		public abstract string GetLabel(byte reportListEnum,  Configuration5 cfg5, List<SensorLib> sensors, K1AnalyzerData  k1AData = null, J1MeasLabel j1Meas = null);
		public abstract string GetMU(byte rpt,  Configuration5 cfg5, byte? analysesMUForJ1 = null, K1AnalyzerData k1AData = null);

		public abstract string GetValue(byte rpt, MemorySlotSampleLib sample, FuelLib fuel, Configuration5 cfg5, J1MeasLabel j1Meas, out bool alarmed);

		/// <summary>
		/// Builds a memory slot from a live data snapshot with the given date, optional sample
		/// number and notes.
		/// </summary>
		public abstract MemorySlotLib ConvertSnapToMemory(DataOutput dt, DateTime sampleDate, ushort? sampleNumber, AnalyzerData aData, string notes = null);

		#endregion Abstract Methods

		#region Analysis Delegates

		/// <summary>
		/// Called by BindAuxiliaryMeasures only when a sample of the matching type exists. Each
		/// subclass decides what to add to rd.
		/// </summary>
		protected abstract void bindDraft(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas);
		protected abstract void bindTemperature(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas);
		protected abstract void bindPressure(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas);
		protected abstract void bindVelocity(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, byte altitudeMu, List<J1MeasLabel> j1Meas);
		protected abstract void bindTightness(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas);
		protected abstract void bindVentilation(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas);
		protected abstract void bindPGas(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas);

		#endregion Analysis Delegates

		#region Analysis Methods

		#region Smoke

		/// <summary>
		/// Does nothing unless the sample is a Sample and rd is not null. Otherwise it adds a
		/// five-row block: a header, three readings and the average.
		/// </summary>
		protected virtual void bindSmoke(MemorySlotSampleLib sampleLib, ReportData rd, List<J1MeasLabel> j1Meas)
		{
			var s = sampleLib as Sample;

			while (s != null)
			{
				//se c'è il fumo acquisisce i dati
				if (rd == null) break;

				// 255 in all three readings means no smoke test, so nothing is added. If only some
				// readings are 255, those rows show the default value.
				if (s.Analysis.Smoke.smoke1 == 255 && s.Analysis.Smoke.smoke2 == 255 && s.Analysis.Smoke.smoke3 == 255) break;

				int r = 0;
				var s_fum = new string[5, 4];

				s_fum[r, ReportData.TAG_COLUMN_INDEX] = "NETTOPOL_HEADER";

				s_fum[r, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation(LangConsts.SMOKE_ANALYSIS);

				r++;

				s_fum[r, ReportData.TAG_COLUMN_INDEX] = "NETTOPOL_SUC_BACH";

				s_fum[r, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation(LangConsts.SCALE_RUSS) + " (" + "X0-1" + ")";

				// Values go in the column after the unit column, and the unit cell stays null. A 0
				// or 255 reading shows LangConsts.DEFAULT_VALUE, so 3 gives "3" and 0 gives the
				// default.
				s_fum[r, ReportData.MU_COLUMN_INDEX + 1] = s.Analysis.Smoke.smoke1 != 0 && s.Analysis.Smoke.smoke1 != 255 ? s.Analysis.Smoke.smoke1.ToString() : LangConsts.DEFAULT_VALUE;

				r++;

				s_fum[r, ReportData.TAG_COLUMN_INDEX] = "NETTOPOL_BASSO";

				s_fum[r, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation(LangConsts.SCALE_RUSS) + " (" + "X0-2" + ")";

				s_fum[r, ReportData.MU_COLUMN_INDEX + 1] = s.Analysis.Smoke.smoke2 != 0 && s.Analysis.Smoke.smoke2 != 255 ? s.Analysis.Smoke.smoke2.ToString() : LangConsts.DEFAULT_VALUE;

				r++;

				s_fum[r, ReportData.TAG_COLUMN_INDEX] = "NETTOPOL_MEDIO";

				s_fum[r, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation(LangConsts.SCALE_RUSS) + " (" + "X0-3" + ")";

				s_fum[r, ReportData.MU_COLUMN_INDEX + 1] = s.Analysis.Smoke.smoke3 != 0 && s.Analysis.Smoke.smoke3 != 255 ? s.Analysis.Smoke.smoke3.ToString() : LangConsts.DEFAULT_VALUE;


				r++;
				s_fum[r, ReportData.TAG_COLUMN_INDEX] = LangConsts.SCALE_RUSS_F;
				s_fum[r, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation(LangConsts.SCALE_RUSS_F);
				// The average follows the same 0/255 rule but is not part of the skip test above,
				// so a valid average alone does not produce a block.
				s_fum[r, ReportData.MU_COLUMN_INDEX + 1] = s.Analysis.Smoke.smokeAVG != 0 && s.Analysis.Smoke.smokeAVG != 255 ? s.Analysis.Smoke.smokeAVG.ToString() : LangConsts.DEFAULT_VALUE;



				rd.PlantMeasures.Add(s_fum);
				break;

			}
		}

		#endregion Smoke

		#region Ambient CO

		/// <summary>
		/// Needs both a Sample and a Record and a non-absent COmax. Otherwise nothing is added.
		/// </summary>
		protected virtual void bindAmbientCO(MemorySlotSampleLib sampleLib, ReportData rd, MemorySlotLib recLib, ANALYSIS_AVAIL_ENUM fraAnalysisAvail, List<J1MeasLabel> j1Meas)
		{
			var s = sampleLib as Sample;
			var r = recLib as Record;
			while (s != null)
			{
				if (r == null) break;
				if (rd == null) break;

				var coMax = new m64(s.Analysis.AmbientGas.COmax);

				if (coMax.Status == MEAS_STATUS_ENUM.MEAS_ABSENT) break;

				// Three rows are reserved, but the third is filled only for AdE records. Without
				// AdE, the block is still added with a third row whose cells are all null.
				var data = new string[3, 4];
				var jj = 0;
				data[jj, ReportData.TAG_COLUMN_INDEX] = LangConsts.AMBIENT_CO_MAX;

				data[jj, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation(LangConsts.AMBIENT_CO_MAX);
				jj++;

				data[jj, ReportData.TAG_COLUMN_INDEX] = TAG_CO_MAX;

				data[jj, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation(LangConsts.AMBIENT_CO_APPROXIMATE);

				// The unit cell uses the first entry of the standard concentration unit list.
				data[jj, ReportData.MU_COLUMN_INDEX] = DataStructs.MU_STANDARD_CONCENTRATION[0];

				data[jj, ReportData.MU_COLUMN_INDEX + 1] = coMax.ToString();
				jj++;

				if (r.IsAdE)
				{
					data[jj, ReportData.TAG_COLUMN_INDEX] = LangConsts.AMBIENT_CO_MAX_ADE;

					data[jj, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation(LangConsts.AMBIENT_CO_MAX_ADE);

					float? value = null;
					// The displayed value is parsed back with the current culture; if parsing
					// fails, null goes to GetAdEResultID together with whether the status is OK.
					// The returned ID is then translated.
					if (float.TryParse(coMax?.ToString(), out var temp))
						value = temp;

					data[jj, ReportData.MU_COLUMN_INDEX + 1] = LanguageManager.Instance.GetTranslation(s.GetAdEResultID(value, coMax?.Status == MEAS_STATUS_ENUM.MEAS_OK));

					jj++;
				}

				rd.PlantMeasures.Add(data);
				break;
			}
		}

		#endregion Ambient CO

		#region Ionization

		/// <summary>
		/// Adds a header row and a current row when the ionization reading is present. An absent
		/// reading adds nothing, even though the array is created first.
		/// </summary>
		protected virtual void bindIonization(MemorySlotSampleLib sampleLib, ReportData rd, List<J1MeasLabel> j1Meas)
		{
			var s = sampleLib as Sample;
			while (s != null)
			{
				if (rd == null) break;

				var i = new m64(s.Analysis.Ionization.I);

				var data = new string[2, 4];
				int r = 0;
				if (i.Status == MEAS_STATUS_ENUM.MEAS_ABSENT) break;

				data[r, ReportData.TAG_COLUMN_INDEX] = "NETTOPOL_HEADER";

				data[r, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation(LangConsts.FLAME_IONIZATION);

				r++;

				data[r, ReportData.TAG_COLUMN_INDEX] = "NETTOPOL_SM";

				data[r, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation(LangConsts.FLAME_IONIZATION_CURRENT);

				data[r, ReportData.MU_COLUMN_INDEX] = DataStructs.MU_I_ION[0];

				data[r, ReportData.MU_COLUMN_INDEX + 1] = i.ToString();

				rd.PlantMeasures.Add(data);
				break;
			}
		}

		#endregion Ionization

		#region Burner Power

		/// <summary>
		/// Adds one row with the thermal power. A stored value of -1 or less means no power and is
		/// skipped.
		/// </summary>
		protected virtual void bindBurnerPower(MemorySlotSampleLib sampleLib, ReportData rd, List<J1MeasLabel> j1Meas)
		{
			var s = sampleLib as Sample;
			while (s != null)
			{
				if (rd == null) break;
				if (s.Analysis.ThermalPower.pwr <= -1)  break;

				// The stored value is in hundredths; for example 1250 becomes 12.50, which is
				// passed to NumUtils.Stored with 2 and the language culture name.
				decimal value = s.Analysis.ThermalPower.pwr * (decimal)Math.Pow(10, -2);

				var data = new string[1, 4];

				data[0, ReportData.TAG_COLUMN_INDEX] = "TERMICO";

				data[0, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation(LangConsts.BURNER_FIRING_RATE);

				data[0, ReportData.MU_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation(LangConsts.BURNER_FIRING_RATE_UN);

				data[0, ReportData.MU_COLUMN_INDEX + 1] = NumUtils.Stored(value, 2, LanguageManager.Instance.Culture.Name);
				rd.PlantMeasures.Add(data);
				break;
			}
		}

		#endregion Burner Power

		#endregion Analysis Methods
	}
}
