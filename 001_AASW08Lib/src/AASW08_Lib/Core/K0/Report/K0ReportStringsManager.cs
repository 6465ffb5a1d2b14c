/*
 * Turns one stored measurement sample into report text for this analyzer family, and builds the
 * plant-measure tables that go with it. Callers pass a report-list item as a byte. GetTag,
 * GetLabel, GetMU and GetValue each switch on that byte to return the short tag, translated label,
 * unit and formatted value for the same item, and return an empty string or DEFAULT_VALUE when the
 * item or its inputs do not match. The nullable Dealer value held by the base class changes some
 * labels and trims the draft table. The bind methods each fill a string[rows, 4] grid and append
 * it to rd.PlantMeasures only when that group's main measurement is present. ConvertSnapToMemory
 * wraps a live analysis and calculation into a memory slot holding one dated sample.
 */
using System;
using System.Collections.Generic;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using AASW08_Lib.Core.Report;
using AASW08_Lib.Core.K1.Data.Analyzer;
using AASW08_Lib.Core.K0.Data.Analyzer;
using REPORT_LIST_ENUM = AASW08_Lib.Core.K0.Data.Analyzer.REPORT_LIST_ENUM;
using System.Globalization;
using AASW08_Lib.Core.Data.Analyzer;
using static MITEVEX.Lang.Core.LangConsts;
using static AASW08_Lib.Core.Report.ReportData;

namespace AASW08_Lib.Core.K0.Report
{
    /// <summary>
    /// Implements the base report-strings contract for this analyzer family by mapping each
    /// REPORT_LIST_ENUM item to text. Its results depend only on the arguments and on the Dealer
    /// value passed to the constructor.
    /// </summary>
    public class K0ReportStringsManager : ReportStringsManager
    {
        /// <summary>
        /// Hands the dealer straight to the base class. A null dealer makes every dealer test below
        /// false, so the default labels and the full draft table are used.
        /// </summary>
        public K0ReportStringsManager(DEALER_ENUM? dealer) : base(dealer)
        {
        }

        /// <summary>
        /// Returns the short tag for a report item, chosen only by the byte cast to
        /// REPORT_LIST_ENUM. j1Meas is accepted for the override signature and not read.
        /// </summary>
        public override string GetTag(byte measType, J1MeasLabel j1Meas = null)
        {
            // The byte is cast without a range check. A value with no matching case skips the
            // switch and gets the empty tag at the end.
            switch ((REPORT_LIST_ENUM)measType)
            {
                case REPORT_LIST_ENUM.REPORT_LIST_GasO2:
                    return TAG_02_PERC;
                case REPORT_LIST_ENUM.REPORT_LIST_GasCO2:
                    return TAG_C02_PERC;
                case REPORT_LIST_ENUM.REPORT_LIST_Lambda:
                    return TAG_LAMBDA;
                case REPORT_LIST_ENUM.REPORT_LIST_ExcAir:
                    return TAG_AIRXS;
                case REPORT_LIST_ENUM.REPORT_LIST_Tflue:
                    return TAG_T_FLUE;
                case REPORT_LIST_ENUM.REPORT_LIST_Tair:
                    return TAG_T_AIR;
                case REPORT_LIST_ENUM.REPORT_LIST_dT:
                    return TAG_T_DT;
                case REPORT_LIST_ENUM.REPORT_LIST_Qs:
                    return TAG_QS;
                case REPORT_LIST_ENUM.REPORT_LIST_Es:
                    return TAG_ES;
                case REPORT_LIST_ENUM.REPORT_LIST_Ec:
                    return TAG_EC;
                case REPORT_LIST_ENUM.REPORT_LIST_Et:
                    return TAG_ET;
                // The higher-heating-value energy items get literal tags built from the
                // lower-heating-value tag text plus a trailing "+", so that each pair keeps
                // distinct tags.
                case REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV:
                    return "Qs+";
                case REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV:
                    return "Qt+";
                case REPORT_LIST_ENUM.REPORT_LIST_Es_HHV:
                    return "Es+";
                case REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV:
                    return "Ec+";
                case REPORT_LIST_ENUM.REPORT_LIST_Et_HHV:
                    return "Et+";
                // The plain and reference-O2 gas items have literal tags. Their ppm variants
                // further down add a trailing "+" to the same text.
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2:
                    return "Gas2";
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3:
                    return "Gas3";
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4:
                    return "Gas4";
                case REPORT_LIST_ENUM.REPORT_LIST_NOx:
                    return "NOx";
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2:
                    return "Gas2RefO2";
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2:
                    return "Gas3RefO2";
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2:
                    return "Gas4RefO2";
                case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2:
                    return "NOxRefO2";
                case REPORT_LIST_ENUM.REPORT_LIST_Draft:
                    return TAG_DRAFT;
                case REPORT_LIST_ENUM.REPORT_LIST_Smoke:
                    return "Smoke";
                case REPORT_LIST_ENUM.REPORT_LIST_COmax:
                    return TAG_CO_MAX;
                case REPORT_LIST_ENUM.REPORT_LIST_Tflow:
                    return TAG_T_FLOW;
                // The gas pressure and Pitot velocity items use short literal tags here, while the
                // auxiliary pressure item below uses the TAG_PRESSURE constant.
                case REPORT_LIST_ENUM.REPORT_LIST_Pgas:
                    return "P+";
                case REPORT_LIST_ENUM.REPORT_LIST_Pitot:
                    return "v+";
                case REPORT_LIST_ENUM.REPORT_LIST_ThermalPower:
                    return "TP";
                case REPORT_LIST_ENUM.REPORT_LIST_I_ion:
                    return "Iion";
                case REPORT_LIST_ENUM.REPORT_LIST_PI:
                    return "PI";
                case REPORT_LIST_ENUM.REPORT_LIST_COAUTO:
                    return "COAUTO";
                case REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2:
                    return "COAUTORefO2";
                case REPORT_LIST_ENUM.REPORT_LIST_P:
                    return TAG_PRESSURE;
                // The ppm NOx item and the external CO item follow the same "+" suffix pattern as
                // the other ppm variants.
                case REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm:
                    return "NOx+";
                case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm:
                    return "NOxRefO2+";
                case REPORT_LIST_ENUM.REPORT_LIST_CO_EXT:
                    return "CO+";
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm:
                    return "Gas2+";
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm:
                    return "Gas3+";
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm:
                    return "Gas4+";
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm:
                    return "Gas2RefO2+";
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm:
                    return "Gas3RefO2+";
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm:
                    return "Gas4RefO2+";
                case REPORT_LIST_ENUM.REPORT_LIST_Ventilation:
                    return TAG_VENTILATION;
            }

            // Any byte not listed above, including values outside the enum, ends up with an empty
            // tag rather than an exception.
            return "";
        }

        /// <summary>
        /// Builds the human-readable label for a report item from the language manager, the gas
        /// configuration and the sensor list. k1AData and j1Meas are accepted for the override
        /// signature and not read.
        /// </summary>
        public override string GetLabel(byte reportListEnum, Configuration5 cfg5, List<SensorLib> sensors, K1AnalyzerData k1AData = null, J1MeasLabel j1Meas = null)
        {
            // Every label path depends on a non-null configuration, so a null cfg5 yields an empty
            // label even for items that never read it.
            if (cfg5 != null)
            {
                switch ((REPORT_LIST_ENUM)reportListEnum)
                {
                    case REPORT_LIST_ENUM.REPORT_LIST_GasO2:
                    case REPORT_LIST_ENUM.REPORT_LIST_GasCO2:
                    case REPORT_LIST_ENUM.REPORT_LIST_Lambda:

                        // The translation key is the decimal text of 1100 plus the item's byte
                        // value. For example, a byte of 3 looks up the key "1103". Renumbering the
                        // enum therefore changes which translation these items show.
                        return LanguageManager.Instance.GetTranslation("" + (1100 + reportListEnum));

                    case REPORT_LIST_ENUM.REPORT_LIST_ExcAir:
                        // The test is true only when Dealer has a value and that value is the one
                        // dealer checked here. A null Dealer falls to the else branch.
                        if (Dealer.GetValueOrDefault() == DEALER_ENUM.DEALER_GALRELIA_AMERICAS && Dealer.HasValue)
                        {
                            // For that dealer the excess-air label comes from a fixed numeric
                            // index in the language table instead of the 1100-based key.
                            return LanguageManager.Instance[1192];
                        }
                        else
                        {
                            return LanguageManager.Instance.GetTranslation("" + (1100 + reportListEnum));
                        }
                    case REPORT_LIST_ENUM.REPORT_LIST_Tflue:
                    case REPORT_LIST_ENUM.REPORT_LIST_Tair:
                    case REPORT_LIST_ENUM.REPORT_LIST_dT:
                        return LanguageManager.Instance.GetTranslation("" + (1100 + reportListEnum));

                    case REPORT_LIST_ENUM.REPORT_LIST_Qs:
                    case REPORT_LIST_ENUM.REPORT_LIST_Es:
                    case REPORT_LIST_ENUM.REPORT_LIST_Ec:
                    case REPORT_LIST_ENUM.REPORT_LIST_Et:
                        // For that dealer the four lower-heating-value energy items get a label
                        // from an enum-name key, followed by a comma, the translated "Net" and the
                        // literal " (LHV)".
                        if (Dealer.GetValueOrDefault() == DEALER_ENUM.DEALER_GALRELIA_AMERICAS && Dealer.HasValue)
                        {
                            // 1168 + n - 8 is 1160 + n. For a byte of 9 this gives 1169. That int
                            // is cast to REPORT_LIST_ENUM, and its ToString gives the member name
                            // used as the translation key, or just the digits if no member has
                            // that value.
                            return LanguageManager.Instance.GetTranslation(((REPORT_LIST_ENUM)(1168 + reportListEnum - 8)).ToString()) + ", "
                                + LanguageManager.Instance.GetTranslation("Net")
                                + " (LHV)";
                        }
                        else
                        {
                            return LanguageManager.Instance.GetTranslation("" + (1100 + reportListEnum));
                        }

                    case REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV:
                    case REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV:
                    case REPORT_LIST_ENUM.REPORT_LIST_Es_HHV:
                    case REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV:
                    case REPORT_LIST_ENUM.REPORT_LIST_Et_HHV:
                        // The five higher-heating-value items use the opposite arrangement: that
                        // dealer gets the bare enum-name label, and every other dealer gets a
                        // suffix.
                        if (Dealer.GetValueOrDefault() == DEALER_ENUM.DEALER_GALRELIA_AMERICAS && Dealer.HasValue)
                        {
                            // Uses the same 1160 + n enum-name key as the lower-heating-value
                            // branch, with no suffix added.
                            return LanguageManager.Instance.GetTranslation(((REPORT_LIST_ENUM)(1168 + reportListEnum - 8)).ToString());
                        }
                        else
                        {
                            // For other dealers the label is the 1100-based translation, a comma,
                            // the translation of the key "Groos" and the literal " (HHV)".
                            return LanguageManager.Instance.GetTranslation("" + (1100 + reportListEnum)) + ", "
                                + LanguageManager.Instance.GetTranslation("Groos")
                                + " (HHV)";
                        }
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas2:
                        // Gas labels for the configurable gas channels are delegated to
                        // GetGasLabel with the channel index from Configuration5. The boolean is
                        // false for the plain values and true for the reference-O2 values.
                        return GetGasLabel(Configuration5.GAS2_INDEX, false, cfg5, sensors);
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm:
                        // Each ppm variant reuses its plain label, then appends " [" and the unit
                        // that GetMU returns for the same ppm item.
                        return GetGasLabel(Configuration5.GAS2_INDEX, false, cfg5, sensors) + " [" + GetMU(reportListEnum, cfg5);
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas3:
                        return GetGasLabel(Configuration5.GAS3_INDEX, false, cfg5, sensors);
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm:
                        return GetGasLabel(Configuration5.GAS3_INDEX, false, cfg5, sensors) + " [" + GetMU(reportListEnum, cfg5);
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas4:
                        return GetGasLabel(Configuration5.GAS4_INDEX, false, cfg5, sensors);
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm:
                        return GetGasLabel(Configuration5.GAS4_INDEX, false, cfg5, sensors) + " [" + GetMU(reportListEnum, cfg5);
                    case REPORT_LIST_ENUM.REPORT_LIST_NOx:
                        return LanguageManager.Instance.GetTranslation("NOX");
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2:
                        // The reference-O2 variants pass true to GetGasLabel for the same channel
                        // index as their plain counterpart.
                        return GetGasLabel(Configuration5.GAS2_INDEX, true, cfg5, sensors);
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm:
                        return GetGasLabel(Configuration5.GAS2_INDEX, true, cfg5, sensors) + " [" + GetMU(reportListEnum, cfg5);
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2:
                        return GetGasLabel(Configuration5.GAS3_INDEX, true, cfg5, sensors);
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm:
                        return GetGasLabel(Configuration5.GAS3_INDEX, true, cfg5, sensors) + " [" + GetMU(reportListEnum, cfg5);
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2:
                        return GetGasLabel(Configuration5.GAS4_INDEX, true, cfg5, sensors);
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm:
                        return GetGasLabel(Configuration5.GAS4_INDEX, true, cfg5, sensors) + " [" + GetMU(reportListEnum, cfg5);
                    case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2:
                        // The O2 reference is printed with the invariant culture and exactly two
                        // decimals, so it reads the same in every UI language. For example, a
                        // reference of 3 gives "3.00%O2" after the translated NOX text.
                        return LanguageManager.Instance.GetTranslation("NOX") + " " + cfg5.RefO2NOxDec.ToString("0.00", CultureInfo.InvariantCulture) + "%O2";
                    case REPORT_LIST_ENUM.REPORT_LIST_Draft:
                    case REPORT_LIST_ENUM.REPORT_LIST_Smoke:
                    case REPORT_LIST_ENUM.REPORT_LIST_COmax:
                    case REPORT_LIST_ENUM.REPORT_LIST_Tflow:
                    case REPORT_LIST_ENUM.REPORT_LIST_Pgas:

                        // These five items share the numeric 1100 + n key scheme used for O2, CO2,
                        // lambda and the temperatures.
                        return LanguageManager.Instance.GetTranslation("" + (1100 + reportListEnum));
                    case REPORT_LIST_ENUM.REPORT_LIST_Pitot:
                        return LanguageManager.Instance.GetTranslation("PK");
                    case REPORT_LIST_ENUM.REPORT_LIST_ThermalPower:
                        return LanguageManager.Instance.GetTranslation("TP");
                    case REPORT_LIST_ENUM.REPORT_LIST_I_ion:
                        return LanguageManager.Instance.GetTranslation("Iion");
                    case REPORT_LIST_ENUM.REPORT_LIST_PI:
                        return LanguageManager.Instance.GetTranslation("COAUTO");
                    case REPORT_LIST_ENUM.REPORT_LIST_COAUTO:
                        return LanguageManager.Instance.GetTranslation("COC");
                    case REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2:
                        // The CO reference-O2 label takes its percentage from RefO2CO, while the
                        // NOx labels use RefO2NOxDec. Both are formatted the same way.
                        return LanguageManager.Instance.GetTranslation("COC") + " " + cfg5.RefO2CO.ToString("0.00", CultureInfo.InvariantCulture) + "%O2";
                    case REPORT_LIST_ENUM.REPORT_LIST_P:
                        return LanguageManager.Instance.GetTranslation("Pasp");
                    case REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm:
                        return LanguageManager.Instance.GetTranslation("NOxppm");
                    case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm:
                        // The ppm reference label uses the "NOXppm" key, which differs in case
                        // from the "NOxppm" key of the plain ppm label.
                        return LanguageManager.Instance.GetTranslation("NOXppm") + " " + cfg5.RefO2NOxDec.ToString("0.00", CultureInfo.InvariantCulture) + "%O2";
                    case REPORT_LIST_ENUM.REPORT_LIST_CO_EXT:
                        return LanguageManager.Instance.GetTranslation("coppm");
                    case REPORT_LIST_ENUM.REPORT_LIST_Ventilation:
                        // The ventilation label comes from a fixed numeric index in the language
                        // table.
                        return LanguageManager.Instance[3335];
                }


            }
            // Reached when cfg5 is null or the byte matches no case.
            return "";
        }

        /// <summary>
        /// Returns the unit text for a report item, taken from the translated text, fixed unit
        /// tables or F24GetMUGas on the configured measurement type. analysesMUForJ1 and k1AData
        /// are accepted for the override signature and not read.
        /// </summary>
        public override string GetMU(byte measType, Configuration5 cfg5, byte? analysesMUForJ1 = null, K1AnalyzerData k1AData = null)
        {
            if (cfg5 != null)
            {
                // Cases that end in break instead of return fall through to the empty unit at the
                // bottom.
                switch ((REPORT_LIST_ENUM)measType)
                {
                    case REPORT_LIST_ENUM.REPORT_LIST_GasO2:
                    case REPORT_LIST_ENUM.REPORT_LIST_GasCO2:
                        // O2, CO2, excess air, the energy items and PI all report the translated
                        // "Vol%" unit.
                        return LanguageManager.Instance.GetTranslation("Vol%");
                    case REPORT_LIST_ENUM.REPORT_LIST_Lambda:
                        // Lambda is a dimensionless ratio here, so its unit is deliberately empty,
                        // not a missing case.
                        return "";
                    case REPORT_LIST_ENUM.REPORT_LIST_ExcAir:
                        return LanguageManager.Instance.GetTranslation("Vol%");
                    case REPORT_LIST_ENUM.REPORT_LIST_Tflue:
                    case REPORT_LIST_ENUM.REPORT_LIST_Tair:
                    case REPORT_LIST_ENUM.REPORT_LIST_dT:
                        // All temperature items ask F24GetMUGas for the TYPE_T_TcK unit under the
                        // current configuration, so they share the configured temperature unit.
                        return K0DataStructsFunctions.F24GetMUGas(AASW08_Lib.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5, false);
                    case REPORT_LIST_ENUM.REPORT_LIST_Qs:
                    case REPORT_LIST_ENUM.REPORT_LIST_Es:
                    case REPORT_LIST_ENUM.REPORT_LIST_Ec:
                    case REPORT_LIST_ENUM.REPORT_LIST_Et:
                    case REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV:
                    case REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV:
                    case REPORT_LIST_ENUM.REPORT_LIST_Es_HHV:
                    case REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV:
                    case REPORT_LIST_ENUM.REPORT_LIST_Et_HHV:
                        return LanguageManager.Instance.GetTranslation("Vol%");
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas2:
                        // The unit follows the gas type currently assigned to the channel in cfg5,
                        // so changing the configured gas changes the unit without touching this
                        // code.
                        return K0DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS2_INDEX), cfg5, false);
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas3:
                        return K0DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS3_INDEX), cfg5, false);
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas4:
                        return K0DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS4_INDEX), cfg5, false);
                    case REPORT_LIST_ENUM.REPORT_LIST_NOx:
                        // Both NOx items take their unit from the TYPE_NO measurement type.
                        return K0DataStructsFunctions.F24GetMUGas(AASW08_Lib.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_NO, cfg5, false);
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2:
                        return K0DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS2_INDEX), cfg5, false);
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2:
                        return K0DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS3_INDEX), cfg5, false);
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2:
                        return K0DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS4_INDEX), cfg5, false);
                    case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2:
                        return K0DataStructsFunctions.F24GetMUGas(AASW08_Lib.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_NO, cfg5, false);
                    case REPORT_LIST_ENUM.REPORT_LIST_Draft:
                        // The draft unit is read from MU_PRESSURE at the configured draft
                        // pressure-unit index. Any exception, such as an index outside the table,
                        // is swallowed.
                        try
                        {
                            return DataStructs.MU_PRESSURE[(byte)cfg5.UnitPDraft];
                        }
                        catch { }
                        // After a failed lookup the break leaves the switch, and the method
                        // returns an empty unit.
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_COmax:
                        // CO max and the external CO item use the first entry of the standard
                        // concentration unit table, independent of configuration.
                        return DataStructs.MU_STANDARD_CONCENTRATION[0];
                    case REPORT_LIST_ENUM.REPORT_LIST_Tflow:
                        return K0DataStructsFunctions.F24GetMUGas(AASW08_Lib.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5, false);
                    case REPORT_LIST_ENUM.REPORT_LIST_Pgas:
                        try
                        {
                            // Gas pressure uses the general pressure unit UnitP rather than the
                            // draft unit, with the same swallow-and-fall-through handling.
                            return DataStructs.MU_PRESSURE[(byte)cfg5.UnitP];
                        }
                        catch { }
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Pitot:
                        return K0DataStructsFunctions.F24GetMUGas(AASW08_Lib.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_VELOCITY_GAS, cfg5, false);
                    case REPORT_LIST_ENUM.REPORT_LIST_ThermalPower:
                        return LanguageManager.Instance.GetTranslation("kW");
                    case REPORT_LIST_ENUM.REPORT_LIST_I_ion:
                        return K0DataStructsFunctions.F24GetMUGas(AASW08_Lib.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_I_ION, cfg5, false);
                    case REPORT_LIST_ENUM.REPORT_LIST_PI:
                        return LanguageManager.Instance.GetTranslation("Vol%");
                    case REPORT_LIST_ENUM.REPORT_LIST_COAUTO:
                        return K0DataStructsFunctions.F24GetMUGas(AASW08_Lib.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO_AUTO, cfg5, false);
                    case REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2:
                        return K0DataStructsFunctions.F24GetMUGas(AASW08_Lib.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO_AUTO, cfg5, false);
                    case REPORT_LIST_ENUM.REPORT_LIST_P:
                        return K0DataStructsFunctions.F24GetMUGas(AASW08_Lib.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_P_HIGH, cfg5, false);
                    case REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm:
                    case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm:
                        // Both ppm NOx items use the fixed ppm entry of the NO concentration
                        // table, whatever unit is configured.
                        return DataStructs.MU_NO_CONCENTRATION[DataStructs.MU_NO_CONCENTRATION_PPM_INDEX];
                    case REPORT_LIST_ENUM.REPORT_LIST_CO_EXT:
                        return DataStructs.MU_STANDARD_CONCENTRATION[0];
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm:
                        // The ppm gas variants call F24GetMUGas with true where the plain and
                        // reference-O2 variants pass false, and use the same channel index.
                        return K0DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS2_INDEX), cfg5, true);
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm:
                        return K0DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS3_INDEX), cfg5, true);
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm:
                        return K0DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS4_INDEX), cfg5, true);
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm:
                        return K0DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS2_INDEX), cfg5, true);
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm:
                        return K0DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS3_INDEX), cfg5, true);
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm:
                        return K0DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS4_INDEX), cfg5, true);
                    case REPORT_LIST_ENUM.REPORT_LIST_Ventilation:
                        try
                        {
                            // Ventilation shares the draft pressure unit, which keeps the unit
                            // consistent with the value GetValue converts with UnitPDraft.
                            return DataStructs.MU_PRESSURE[(byte)cfg5.UnitPDraft];
                        }
                        catch { }
                        break;
                }
            }
            return "";
        }

        /// <summary>
        /// Returns the formatted value for a report item from a sample and reports through alarmed
        /// whether that value is flagged. It reads the analysis (raw measurements) and the
        /// calculation (derived values) of the sample. j1Meas is not read.
        /// </summary>
        public override string GetValue(byte measType, MemorySlotSampleLib sampleLib, FuelLib fuel, Configuration5 cfg5, J1MeasLabel j1Meas, out bool alarmed)
        {
            // alarmed starts false, so items with no alarm source, and every early exit, report no
            // alarm.
            alarmed = false;

            // v is the fallback result. It stays DEFAULT_VALUE unless a case returns its own text.
            string v = DEFAULT_VALUE;
            K0Sample sample = sampleLib as K0Sample;
            // Values are produced only when the sample, its calculation and its analysis are of
            // the K0 types and a fuel is given. Anything else, such as a sample from another
            // family, gets DEFAULT_VALUE with no alarm.
            if (sample != null && sample.Calculation != null && sample.Calculation is K0Calculation
                && sample.Analysis != null && sample.Analysis is K0Analysis && fuel != null)
            {
                K0Calculation calculation = (K0Calculation)sample.Calculation;
                K0Analysis analysis = (K0Analysis)sample.Analysis;
                switch ((REPORT_LIST_ENUM)measType)
                {
                    // O2 and CO2 take their alarm from the calculation's data block and their text
                    // from the calculation's ready-made string properties.
                    case REPORT_LIST_ENUM.REPORT_LIST_GasO2:
                        alarmed = calculation.data.gasO2.Alarmed;
                        return calculation.GasO2;
                    case REPORT_LIST_ENUM.REPORT_LIST_GasCO2:
                        alarmed = calculation.data.gasCO2.Alarmed;
                        return calculation.GasCO2;
                    // Lambda and excess air come back as calculation strings with no alarm flag.
                    case REPORT_LIST_ENUM.REPORT_LIST_Lambda:
                        return calculation.Lambda;
                    case REPORT_LIST_ENUM.REPORT_LIST_ExcAir:
                        return calculation.ExcAir;
                    case REPORT_LIST_ENUM.REPORT_LIST_Tflue:
                        // The flue and air temperatures take their alarm from the raw value and
                        // convert to the configured temperature unit before formatting.
                        DataStructs.M64RAW m64Tflue = analysis.Tflue;
                        alarmed = m64Tflue.Alarmed; return DataStructsFunctions.UnitConv_T(new m64(analysis.Tflue), cfg5.UnitT).ToString();
                    case REPORT_LIST_ENUM.REPORT_LIST_Tair:
                        DataStructs.M64RAW m64Tair = analysis.Tair;
                        alarmed = m64Tair.Alarmed; return DataStructsFunctions.UnitConv_T(new m64(analysis.Tair), cfg5.UnitT).ToString();
                    case REPORT_LIST_ENUM.REPORT_LIST_dT:
                        // The temperature difference is converted as a difference through
                        // UnitConv_dT, not UnitConv_T, then given resolution -1 and rescaled.
                        m64 m64DT = DataStructsFunctions.UnitConv_dT(calculation.M64DT, cfg5.UnitT);
                        m64DT.Resol = -1;
                        // The converted integer Value is divided by 100 to give the decimal shown.
                        // For example, a Value of 1234 becomes 12.34.
                        m64DT.SetDecimal((decimal)m64DT.Value / 100);
                        return m64DT.ToString();
                    case REPORT_LIST_ENUM.REPORT_LIST_Qs:
                        // The energy and efficiency items, in both heating-value forms, are
                        // returned directly as calculation strings with no alarm.
                        return calculation.Qs;
                    case REPORT_LIST_ENUM.REPORT_LIST_Es:
                        return calculation.Es;
                    case REPORT_LIST_ENUM.REPORT_LIST_Ec:
                        return sample.Calculation.Ec;
                    case REPORT_LIST_ENUM.REPORT_LIST_Et:
                        return calculation.Et;
                    case REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV:
                        return calculation.QsHHV;
                    case REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV:
                        return calculation.QtHHV;
                    case REPORT_LIST_ENUM.REPORT_LIST_Es_HHV:
                        return calculation.EsHHV;
                    case REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV:
                        return calculation.EcHHV;
                    case REPORT_LIST_ENUM.REPORT_LIST_Et_HHV:
                        return calculation.EtHHV;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas2:
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm:
                        // The plain and ppm variants of a gas channel read the same value through
                        // GetGasValue, so both report the same number and alarm. Only their labels
                        // and units differ.
                        m64 m64Gas2 = GetGasValue(analysis, calculation, fuel, Configuration5.GAS2_INDEX, cfg5);
                        alarmed = m64Gas2.Alarm;
                        return m64Gas2.ToString();
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas3:
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm:
                        m64 m64Gas3 = GetGasValue(analysis, calculation, fuel, Configuration5.GAS3_INDEX, cfg5);
                        alarmed = m64Gas3.Alarm;
                        return m64Gas3.ToString();
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas4:
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm:
                        m64 m64Gas4 = GetGasValue(analysis, calculation, fuel, Configuration5.GAS4_INDEX, cfg5);
                        alarmed = m64Gas4.Alarm;
                        return m64Gas4.ToString();
                    case REPORT_LIST_ENUM.REPORT_LIST_NOx:
                        // NOx starts from the calculated value. An absent value is returned
                        // unconverted, with its own alarm and text.
                        m64 m64GasNO = calculation.M64GasNOx;
                        if (m64GasNO.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            // When the value is valid and UnitGasEnergy is true for this
                            // configuration, the reference-0 value is used in its place before
                            // converting.
                            if (m64GasNO.Status == MEAS_STATUS_ENUM.MEAS_OK && DataStructsFunctions.UnitGasEnergy(m64GasNO, cfg5))
                            {
                                m64GasNO = calculation.M64GasNOxRef0;
                            }

                            // The chosen value is converted with the fuel and configuration, and
                            // the alarm below is read from the converted result.
                            m64GasNO = DataStructsFunctions.UnitConvGas(m64GasNO, (Fuel)fuel, cfg5);
                        }
                        alarmed = m64GasNO.Alarm;
                        return m64GasNO.ToString();
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2:
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm:
                        // The reference-O2 and reference-O2 ppm variants share GetGasRefO2Value,
                        // which reads the calculation only.
                        m64 m64Gas2RefO = GetGasRefO2Value(calculation, fuel, Configuration5.GAS2_INDEX, cfg5);
                        alarmed = m64Gas2RefO.Alarm;
                        return m64Gas2RefO.ToString();
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2:
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm:
                        m64 m64Gas3RefO = GetGasRefO2Value(calculation, fuel, Configuration5.GAS3_INDEX, cfg5);
                        alarmed = m64Gas3RefO.Alarm;
                        return m64Gas3RefO.ToString();
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2:
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm:
                        m64 m64Gas4RefO = GetGasRefO2Value(calculation, fuel, Configuration5.GAS4_INDEX, cfg5);
                        alarmed = m64Gas4RefO.Alarm;
                        return m64Gas4RefO.ToString();
                    case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2:
                        // The reference-O2 NOx value goes through the UnitGasEnergy test before
                        // the absence check, and here the test does not also require an OK status,
                        // unlike the plain NOx case.
                        m64 m64GasRefONO = calculation.M64GasNOxRefO2;
                        if (DataStructsFunctions.UnitGasEnergy(m64GasRefONO, cfg5))
                        {
                            m64GasRefONO = calculation.M64GasNOxRef0;
                        }
                        if (m64GasRefONO.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            // The alarm is cleared before conversion. The reported alarm therefore
                            // comes only from what the conversion sets, not from the stored flag.
                            m64GasRefONO.Alarm = false;
                            m64GasRefONO = DataStructsFunctions.UnitConvGas(m64GasRefONO, (Fuel)fuel, cfg5);
                        }
                        alarmed = m64GasRefONO.Alarm;
                        return m64GasRefONO.ToString();
                    case REPORT_LIST_ENUM.REPORT_LIST_Draft:
                        // Draft prefers the pressure from the draft measurement block and falls
                        // back to the separate Pdraft field when the first is absent.
                        m64 m64DraftPress = new m64(analysis.Draft.P);
                        m64 m64PDraft = new m64(analysis.Pdraft);

                        if (m64DraftPress.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            m64DraftPress = DataStructsFunctions.UnitConv_P(m64DraftPress, cfg5.UnitPDraft);
                            alarmed = m64DraftPress.Alarm;
                            return m64DraftPress.ToString();
                        }
                        else if (m64PDraft.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            m64PDraft = DataStructsFunctions.UnitConv_P(m64PDraft, cfg5.UnitPDraft);
                            alarmed = m64PDraft.Alarm;
                            return m64PDraft.ToString();
                        }
                        // When both sources are absent, the absent draft value is formatted as is,
                        // and its own alarm is reported.
                        alarmed = m64DraftPress.Alarm;
                        return m64DraftPress.ToString();
                    case REPORT_LIST_ENUM.REPORT_LIST_Smoke:
                        // Smoke is returned as the analysis's own string, with no unit conversion
                        // or alarm.
                        return analysis.SmokeToString;
                    case REPORT_LIST_ENUM.REPORT_LIST_COmax:
                        v = DEFAULT_VALUE;
                        // CO max and the flow temperature return DEFAULT_VALUE when absent.
                        // Otherwise CO max is returned without unit conversion, and the flow
                        // temperature is converted to the configured unit.
                        m64 m64COmax = new m64(analysis.AmbientGas.COmax);
                        if (m64COmax.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            alarmed = m64COmax.Alarm;
                            return m64COmax.ToString();
                        }
                        else
                        {
                            return DEFAULT_VALUE;
                        }
                    case REPORT_LIST_ENUM.REPORT_LIST_Tflow:
                        v = DEFAULT_VALUE;
                        m64 m64Temp = new m64(analysis.Temperature.Tflow);
                        if (m64Temp.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            alarmed = m64Temp.Alarm;
                            return DataStructsFunctions.UnitConv_T(m64Temp, cfg5.UnitT).ToString();
                        }
                        else
                        {
                            return DEFAULT_VALUE;
                        }
                    case REPORT_LIST_ENUM.REPORT_LIST_Pgas:
                        v = DEFAULT_VALUE;
                        // Gas pressure prefers the pressure block and falls back to Pgas,
                        // converting with UnitP. With neither present it returns DEFAULT_VALUE.
                        m64 m64Press = new m64(analysis.Pressure.P);
                        m64 m64Pgas = new m64(analysis.Pgas);
                        if (m64Press.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            alarmed = m64Press.Alarm;
                            return DataStructsFunctions.UnitConv_P(m64Press, cfg5.UnitP).ToString();
                        }
                        else if (m64Pgas.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            alarmed = m64Pgas.Alarm;
                            return DataStructsFunctions.UnitConv_P(m64Pgas, cfg5.UnitP).ToString();
                        }
                        else
                        {
                            return DEFAULT_VALUE;
                        }
                    case REPORT_LIST_ENUM.REPORT_LIST_Pitot:
                        v = DEFAULT_VALUE;
                        // Pitot velocity is converted to the configured Pitot unit before its
                        // alarm is read.
                        m64 m64Pitot = new m64(analysis.Pitot.v);
                        if (m64Pitot.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            m64Pitot = DataStructsFunctions.UnitConv_Velocity(m64Pitot, cfg5.PitotUnit);
                            alarmed = m64Pitot.Alarm;
                            return m64Pitot.ToString();
                        }
                        else
                        {
                            return DEFAULT_VALUE;
                        }
                    case REPORT_LIST_ENUM.REPORT_LIST_ThermalPower:
                        v = DEFAULT_VALUE;
                        // A stored power of -1 or less is treated as not measured.
                        if (analysis.ThermalPower.pwr > -1)
                        {
                            // The stored integer is in hundredths and is formatted with two
                            // decimals for the UI culture. For example, 2550 becomes 25.50 before
                            // culture-specific separators are applied.
                            v = (((decimal)analysis.ThermalPower.pwr) / (decimal)100).Stored(2, LanguageManager.Instance.Culture.Name);
                        }
                        else
                        {
                            return DEFAULT_VALUE;
                        }
                        return v;
                    case REPORT_LIST_ENUM.REPORT_LIST_I_ion:
                        v = DEFAULT_VALUE;
                        m64 m64I_ion = new m64(analysis.Ionization.I);
                        if (m64I_ion.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            alarmed = m64I_ion.Alarm;
                            return m64I_ion.ToString();
                        }
                        else
                        {
                            return DEFAULT_VALUE;
                        }
                    case REPORT_LIST_ENUM.REPORT_LIST_PI:
                        // PI is converted through UnitConv_CO with the fuel, the CO unit and the
                        // engine efficiency from the configuration.
                        m64 m64PI = new m64(calculation.M64PI);
                        if (m64PI.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            m64PI = DataStructsFunctions.UnitConv_CO(m64PI, (Fuel)fuel, cfg5.UnitCO, cfg5.EngineEfficiency);
                        }
                        // The PI alarm is read from the calculation's stored value, not from the
                        // converted copy.
                        alarmed = calculation.M64PI.Alarm;
                        return m64PI.ToString();
                    case REPORT_LIST_ENUM.REPORT_LIST_COAUTO:
                        // CO auto follows the plain NOx pattern: a valid value is replaced by the
                        // reference-0 value when UnitGasEnergy holds, then converted. An absent
                        // value is returned unconverted.
                        m64 m64GasCOAUTO = new m64(analysis.GasCOAuto);
                        if (m64GasCOAUTO.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            if (m64GasCOAUTO.Status == MEAS_STATUS_ENUM.MEAS_OK && DataStructsFunctions.UnitGasEnergy(m64GasCOAUTO, cfg5))
                            {
                                m64GasCOAUTO = new m64(calculation.M64GasCOAutoRef0);
                            }
                            m64GasCOAUTO = DataStructsFunctions.UnitConvGas(m64GasCOAUTO, (Fuel)fuel, cfg5);
                        }
                        alarmed = m64GasCOAUTO.Alarm;
                        return m64GasCOAUTO.ToString();
                    case REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2:
                        // CO auto at reference O2 follows the reference-O2 NOx pattern: the energy
                        // test comes before the absence check, and the alarm is cleared before
                        // conversion.
                        m64 m64GasCOAUTORefO = new m64(calculation.M64GasCOAutoRefO2);
                        if (DataStructsFunctions.UnitGasEnergy(m64GasCOAUTORefO, cfg5))
                        {
                            m64GasCOAUTORefO = new m64(calculation.M64GasCOAutoRef0);
                        }
                        if (m64GasCOAUTORefO.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            m64GasCOAUTORefO.Alarm = false;
                            m64GasCOAUTORefO = DataStructsFunctions.UnitConvGas(m64GasCOAUTORefO, (Fuel)fuel, cfg5);
                        }
                        alarmed = m64GasCOAUTORefO.Alarm;
                        return m64GasCOAUTORefO.ToString();
                    case REPORT_LIST_ENUM.REPORT_LIST_P:
                        v = DEFAULT_VALUE;
                        // This auxiliary pressure item uses the same source order, fallback and
                        // UnitP conversion as the gas pressure item.
                        m64 m64Pressure = new m64(analysis.Pressure.P);
                        m64 m64Pgas_v2 = new m64(analysis.Pgas);
                        if (m64Pressure.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            alarmed = m64Pressure.Alarm;
                            return DataStructsFunctions.UnitConv_P(m64Pressure, cfg5.UnitP).ToString();
                        }
                        else if (m64Pgas_v2.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            alarmed = m64Pgas_v2.Alarm;
                            return DataStructsFunctions.UnitConv_P(m64Pgas_v2, cfg5.UnitP).ToString();
                        }
                        else
                        {
                            return DEFAULT_VALUE;
                        }
                    case REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm:
                        // The ppm NOx items return the calculated values with no unit conversion,
                        // with alarms from the calculation's data block.
                        alarmed = calculation.data.gasNOx.Alarmed;
                        return calculation.M64GasNOx.ToString();
                    case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm:
                        alarmed = calculation.data.gasNOx_refO2.Alarmed;
                        return calculation.M64GasNOxRefO2.ToString();
                    case REPORT_LIST_ENUM.REPORT_LIST_CO_EXT:
                        v = DEFAULT_VALUE;
                        // External CO is returned as stored, without conversion, when present.
                        m64 m64COExt = new m64(analysis.GasCOExt);
                        if (m64COExt.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            alarmed = m64COExt.Alarm;
                            return m64COExt.ToString();
                        }
                        else
                        {
                            return DEFAULT_VALUE;
                        }
                    case REPORT_LIST_ENUM.REPORT_LIST_Ventilation:
                        // Ventilation pressure is converted with the draft pressure unit when
                        // present, matching the unit GetMU reports for this item.
                        m64 m64ventilation = new m64(analysis.Ventilation.P);
                        if (m64ventilation.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            m64ventilation = DataStructsFunctions.UnitConv_P(m64ventilation, cfg5.UnitPDraft);
                        }
                        alarmed = m64ventilation.Alarm;
                        return m64ventilation.ToString();
                }
            }
            // Reached for unmatched items or failed type checks. v still holds DEFAULT_VALUE in
            // both paths.
            return v;
        }

        /// <summary>
        /// Builds the draft table: a header row, then draft pressure, and for all but one dealer
        /// also the outlet temperature and the compensated pressure. The table is added only when
        /// draft pressure is present. j1Meas is not read.
        /// </summary>
        protected override void bindDraft(MemorySlotSampleLib sampleLib,
            ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
        {
            Sample sample = sampleLib as Sample;
            if (sample != null && rd != null)
            {
                m64 m64Draft = new m64(sample.Analysis.Draft.P);
                m64 m64TOut = new m64(sample.Analysis.Draft.T);
                m64 m64PComp = new m64(sample.Analysis.Draft.Pcomp);

                // Four rows cover the largest case: header, draft pressure, outlet temperature and
                // compensated pressure. Rows left unfilled stay null.
                string[,] draft = new string[4, 4];
                int j = 0;

                // Without a draft pressure reading no table is added, even if the temperature or
                // the compensated pressure exist.
                if (m64Draft.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                {
                    // The first row has only a tag and a label, acting as the group heading. Value
                    // rows fill the unit column and the column after it.
                    draft[j, TAG_COLUMN_INDEX] = TAG_DRAFT;
                    draft[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Draft");
                    j++;
                    draft[j, TAG_COLUMN_INDEX] = TAG_P_DIFF;
                    draft[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("PdFL");
                    // If the unit lookup throws, the unit cell is left as an empty string, but the
                    // value is still converted and written.
                    string mu = "";
                    try
                    {
                        mu = DataStructs.MU_PRESSURE[(byte)cfg5.UnitPDraft];
                    }
                    catch { }
                    draft[j, MU_COLUMN_INDEX] = mu;
                    draft[j, MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_P(m64Draft, cfg5.UnitPDraft).ToString();

                    j++;
                    // This is the negation of the dealer test used in the label code. The extra
                    // rows are added when Dealer is null or holds any other value.
                    if (Dealer.GetValueOrDefault() != DEALER_ENUM.DEALER_GALRELIA_AMERICAS || !Dealer.HasValue)
                    {
                        draft[j, TAG_COLUMN_INDEX] = TAG_DRAFT_T_OUT;
                        draft[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Tdf");
                        draft[j, MU_COLUMN_INDEX] = K0DataStructsFunctions.F24GetMUGas(AASW08_Lib.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5, false);
                        draft[j, MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_T(m64TOut, cfg5.UnitT).ToString();
                        j++;
                        // The compensated pressure row appears only when that reading is present.
                        // The outlet temperature row is written even when its own reading is
                        // absent.
                        if (m64PComp.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            draft[j, TAG_COLUMN_INDEX] = TAG_DRAFT_P_RIF;
                            draft[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("PdFL") + " vs " + LanguageManager.Instance.GetTranslation("Pasp");
                            mu = "";
                            try
                            {
                                mu = DataStructs.MU_PRESSURE[(byte)cfg5.UnitPDraft];
                            }
                            catch { }
                            draft[j, MU_COLUMN_INDEX] = mu;
                            draft[j, MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_P(m64PComp, cfg5.UnitPDraft).ToString();
                            j++;
                        }
                    }
                    // The grid is appended whether or not the dealer branch added rows, so that
                    // dealer's table has the header and one value row, followed by two null rows.
                    rd.PlantMeasures.Add(draft);
                }
            }
        }

        /// <summary>
        /// Builds the auxiliary temperature table from the flow, return and difference
        /// temperatures, keyed on the flow temperature being present. j1Meas is not read.
        /// </summary>
        protected override void bindTemperature(MemorySlotSampleLib sampleLib,
            ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
        {
            Sample sample = sampleLib as Sample;
            if (sample != null && rd != null)
            {
                m64 m64TFlow = new m64(sample.Analysis.Temperature.Tflow);
                m64 m64treturn = new m64(sample.Analysis.Temperature.Treturn);
                m64 m64Tdiff = new m64(sample.Analysis.Temperature.Tdiff);

                // Four rows fit the header plus the three temperatures. The return and difference
                // rows move up when an earlier optional row is skipped, because j counts only
                // written rows.
                string[,] temperature = new string[4, 4];
                int j = 0;

                // Without a flow temperature nothing is added, even when the return or difference
                // temperatures exist.
                if (m64TFlow.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                {
                    temperature[j, TAG_COLUMN_INDEX] = TAG_T_AUX;
                    temperature[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Aux. Temp");
                    j++; temperature[j, TAG_COLUMN_INDEX] = "Tflw";
                    temperature[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Tflow");
                    temperature[j, MU_COLUMN_INDEX] = K0DataStructsFunctions.F24GetMUGas(AASW08_Lib.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5, false);
                    temperature[j, MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_T(m64TFlow, cfg5.UnitT).ToString();
                    j++;
                    // The return and difference rows are each written only when their own reading
                    // is present, and both use the configured temperature unit.
                    if (m64treturn.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                    {
                        temperature[j, TAG_COLUMN_INDEX] = "Tret";
                        temperature[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Treturn");
                        temperature[j, MU_COLUMN_INDEX] = K0DataStructsFunctions.F24GetMUGas(AASW08_Lib.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5, false);
                        temperature[j, MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_T(m64treturn, cfg5.UnitT).ToString();
                        j++;
                    }
                    if (m64Tdiff.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                    {
                        temperature[j, TAG_COLUMN_INDEX] = "Tdif";
                        temperature[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Tdiff");
                        temperature[j, MU_COLUMN_INDEX] = K0DataStructsFunctions.F24GetMUGas(AASW08_Lib.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5, false);
                        temperature[j, MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_T(m64Tdiff, cfg5.UnitT).ToString();
                        j++;
                    }
                    rd.PlantMeasures.Add(temperature);
                }
            }
        }

        /// <summary>
        /// Builds a two-row auxiliary pressure table, with a header and the pressure converted with
        /// UnitP, when the pressure reading is present. j1Meas is not read.
        /// </summary>
        protected override void bindPressure(MemorySlotSampleLib sampleLib,
            ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
        {
            Sample sample = sampleLib as Sample;
            if (sample != null && rd != null)
            {
                m64 m64P = new m64(sample.Analysis.Pressure.P);

                // The second row is addressed through j after one increment, so the two rows
                // exactly fill the grid.
                string[,] pressure = new string[2, 4];
                int j = 0;

                if (m64P.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                {
                    pressure[j, TAG_COLUMN_INDEX] = TAG_PRESSURE_AUX;
                    pressure[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Pressione aux.");
                    j++;
                    pressure[j, TAG_COLUMN_INDEX] = "P";
                    pressure[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Pasp");
                    pressure[j, MU_COLUMN_INDEX] = K0DataStructsFunctions.F24GetMUGas(AASW08_Lib.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_P_HIGH, cfg5, false);
                    pressure[j, MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_P(m64P, cfg5.UnitP).ToString();
                    rd.PlantMeasures.Add(pressure);
                }
            }
        }

        /// <summary>
        /// Builds the Pitot velocity table: heading, velocity, gas type, density, altitude, average
        /// temperature and Pitot factor. This requires a present velocity and a configuration.
        /// j1Meas is not read.
        /// </summary>
        protected override void bindVelocity(MemorySlotSampleLib sampleLib,
            ReportData rd, Configuration5 cfg5, byte altitudeMu, List<J1MeasLabel> j1Meas)
        {
            Sample sample = sampleLib as Sample;
            if (sample != null && rd != null)
            {
                m64 m64Pitot = new m64(sample.Analysis.Pitot.v);
                m64 m64Rho = new m64(sample.Analysis.Pitot.Rho);
                m64 mTemp = new m64(sample.Analysis.Pitot.T);

                // Seven rows match exactly the seven rows written when the table is built.
                string[,] velocity = new string[7, 4];
                int j = 0;
                if (m64Pitot.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                {
                    if (cfg5 != null)
                    {
                        // The "ws" row is the heading. The "wd" row with the same translated label
                        // carries the converted velocity and its unit.
                        velocity[j, TAG_COLUMN_INDEX] = "ws";
                        velocity[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("vstack");
                        j++;
                        velocity[j, TAG_COLUMN_INDEX] = "wd";
                        velocity[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("vstack");
                        velocity[j, MU_COLUMN_INDEX] = K0DataStructsFunctions.F24GetMUGas(AASW08_Lib.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_VELOCITY_GAS, cfg5, false);
                        velocity[j, MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_Velocity(m64Pitot, cfg5.PitotUnit).ToString();
                        j++;

                        velocity[j, TAG_COLUMN_INDEX] = "ptyp";
                        velocity[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Ptyp");

                        // A gas code of 0 is shown as air, and any other code as flue gas. The
                        // same test later picks the label of the average-temperature row.
                        if (sample.Analysis.Pitot.gas == 0)
                        {
                            velocity[j, MU_COLUMN_INDEX + 1] = LanguageManager.Instance.GetTranslation("AIR");
                        }
                        else
                        {
                            velocity[j, MU_COLUMN_INDEX + 1] = LanguageManager.Instance.GetTranslation("FLUE");
                        }
                        j++;

                        velocity[j, TAG_COLUMN_INDEX] = "Dens";
                        velocity[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Densità");
                        // Density uses the first entry of the density unit table and the stored
                        // value without conversion.
                        velocity[j, MU_COLUMN_INDEX] = DataStructs.MU_DENSITY[0];
                        velocity[j, MU_COLUMN_INDEX + 1] = m64Rho.ToString();
                        j++;
                        velocity[j, TAG_COLUMN_INDEX] = "alt";
                        velocity[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Altitudine");
                        velocity[j, MU_COLUMN_INDEX] = DataStructsFunctions.AltitudeUnitS(altitudeMu);

                        // Altitude defaults to 0, so a failed conversion still leaves a number in
                        // the cell.
                        ushort heightAltitude = 0;

                        try
                        {
                            // Altitude is multiplied by the conversion factor for altitudeMu and
                            // cast to ushort. An out-of-range index or a result outside 0 to 65535
                            // throws, and the catch keeps 0.
                            heightAltitude = (ushort)((decimal)sample.Analysis.Pitot.altitude * Conversions.Unit_Altitude.conv[altitudeMu]);
                            // For unit index 1 the value is rounded to the nearest hundred with
                            // banker's rounding. For example, 1234 becomes 1200, and 1250 gives
                            // 12.5, which rounds to 12, so it also becomes 1200.
                            if (altitudeMu == 1)
                                heightAltitude = (ushort)(Math.Round(heightAltitude / 100.0, 0) * 100);
                        }
                        catch { }

                        velocity[j, MU_COLUMN_INDEX + 1] = heightAltitude.ToString();
                        j++;
                        velocity[j, TAG_COLUMN_INDEX] = "Tavg";
                        if (sample.Analysis.Pitot.gas == 0)
                        {
                            velocity[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Media aria");
                        }
                        else
                        {
                            velocity[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Media fumi");
                        }
                        velocity[j, MU_COLUMN_INDEX] = K0DataStructsFunctions.F24GetMUGas(AASW08_Lib.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5, false);
                        velocity[j, MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_T(mTemp, cfg5.UnitT).ToString();
                        j++;
                        velocity[j, TAG_COLUMN_INDEX] = TAG_PITOT_K;
                        velocity[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("PK");
                        // The stored factor is in thousandths. For example, 850 times 0.001 gives
                        // 0.850, printed by decimal.ToString in the current culture.
                        velocity[j, MU_COLUMN_INDEX + 1] = ((decimal)sample.Analysis.Pitot.K * (decimal)Math.Pow(10, -3)).ToString();
                        // The grid is added only after every row is filled, so a null cfg5 adds
                        // nothing.
                        rd.PlantMeasures.Add(velocity);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the tightness-test table from the sample's tightness block. The rows shown depend
        /// on the test Type, and the table is added only when the first pressure is present. j1Meas
        /// is not read.
        /// </summary>
        protected override void bindTightness(MemorySlotSampleLib sampleLib,
            ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
        {
            Sample sample = sampleLib as Sample;
            if (sample != null)
            {
                // The raw struct is copied into a local so it can be passed by ref to the
                // Tightness wrapper, which supplies the formatted and m64 views used below.
                DataStructs.TIGHTNESS t = sample.Analysis.Tightness;
                Tightness tightness = new Tightness(ref t);

                // Sixteen rows fit the longest layout: Type 0 or 1 adds three gas and plant rows
                // and two leakage rows, and includes the volume row, for 16 in all.
                string[,] b = new string[16, 4];
                int j = 0;

                if (tightness.M64P1.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                {
                    b[j, TAG_COLUMN_INDEX] = TAG_TIGHT_REGULATION;
                    b[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Regulation");
                    j++; b[j, TAG_COLUMN_INDEX] = TAG_TIGHT_REGULATION_ISO;
                    b[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Normativa di riferimento");
                    b[j, MU_COLUMN_INDEX + 1] = tightness.RegulationIsoName;
                    j++;

                    b[j, TAG_COLUMN_INDEX] = TAG_DATE;
                    b[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Data prova");
                    // The test date and time come from the same stored date, formatted for the UI
                    // culture with the short date and long time forms.
                    b[j, MU_COLUMN_INDEX + 1] = tightness.Date.ToDateTime().ToShortDateString(LanguageManager.Instance.Culture.Name);
                    j++;

                    b[j, TAG_COLUMN_INDEX] = TAG_TIME;
                    b[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Ora prova");
                    b[j, MU_COLUMN_INDEX + 1] = tightness.Date.ToDateTime().ToLongTimeString(LanguageManager.Instance.Culture.Name);
                    j++;

                    b[j, TAG_COLUMN_INDEX] = TAG_TIME_TIGHT_STAB;
                    b[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Tempo stabilizzazione");
                    // The stabilization time shown is the elapsed seconds, the configured time
                    // minus the remaining countdown. For example, 120 minus 30 gives 90 seconds,
                    // shown as a time of day.
                    AASW08_Lib.Core.Data.Analyzer.DataStructs.DATE tightStable = Core.Data.Analyzer.DataStructsFunctions.SecondsToDate((ushort)(tightness.StabTime - tightness.StabCountdown));
                    b[j, MU_COLUMN_INDEX + 1] = tightStable.ToDateTime().ToLongTimeString(LanguageManager.Instance.Culture.Name);
                    j++;

                    b[j, TAG_COLUMN_INDEX] = TAG_TIME_TIGHT_TEST;
                    b[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Durata Prova");
                    // The test duration uses the same elapsed-seconds calculation with TestTime
                    // and TestCountdown.
                    AASW08_Lib.Core.Data.Analyzer.DataStructs.DATE tightTest = Core.Data.Analyzer.DataStructsFunctions.SecondsToDate((ushort)(tightness.TestTime - tightness.TestCountdown));
                    b[j, MU_COLUMN_INDEX + 1] = tightTest.ToDateTime().ToLongTimeString(LanguageManager.Instance.Culture.Name);
                    j++;
                    // Only types 0 and 1 show the service gas, the test gas and the plant
                    // location.
                    if (tightness.Type == 0 || tightness.Type == 1)
                    {
                        b[j, TAG_COLUMN_INDEX] = TAG_TIGHT_GAS_COMB;
                        b[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Gas impiego");
                        b[j, MU_COLUMN_INDEX + 1] = tightness.GasCombToString;
                        j++;
                        b[j, TAG_COLUMN_INDEX] = TAG_TIGHT_GAS_TEST;
                        b[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Gas di prova");
                        b[j, MU_COLUMN_INDEX + 1] = tightness.GasTestToString;
                        j++;
                        b[j, TAG_COLUMN_INDEX] = TAG_TIGHT_PLANT;
                        b[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance[1343];
                        // An external or internal plant is shown through fixed numeric language
                        // indexes. Any other plant value leaves the cell empty.
                        b[j, MU_COLUMN_INDEX + 1] = tightness.Plant == TIGHTNESS_PLANT_ENUM.TIGHTNESS_PLANT_EXT ?
                            LanguageManager.Instance[1345]
                            : tightness.Plant == TIGHTNESS_PLANT_ENUM.TIGHTNESS_PLANT_INT ?
                            LanguageManager.Instance[1344]
                            : "";
                        j++;
                    }
                    // Type 6 leaves out the system volume row. Types 3 to 5 use the second volume
                    // unit and all other types the first.
                    if (tightness.Type != 6)
                    {
                        b[j, TAG_COLUMN_INDEX] = TAG_TIGHT_VOLUME;
                        b[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Volume sistema");

                        if (tightness.Type == 3 || tightness.Type == 4 || tightness.Type == 5)
                            b[j, MU_COLUMN_INDEX] = DataStructs.MU_VOLUME[1];
                        else
                            b[j, MU_COLUMN_INDEX] = DataStructs.MU_VOLUME[0];

                        b[j, MU_COLUMN_INDEX + 1] = tightness.VolumeToString;
                        j++;
                    }
                    // The two pressures and their difference are converted with the general
                    // pressure unit UnitP and share the TYPE_P_HIGH unit text.
                    b[j, TAG_COLUMN_INDEX] = TAG_TIGHT_P1;
                    b[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Pressione 1");
                    b[j, MU_COLUMN_INDEX] = K0DataStructsFunctions.F24GetMUGas(AASW08_Lib.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_P_HIGH, cfg5, false);
                    b[j, MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_P(tightness.M64P1, cfg5.UnitP).ToString();
                    j++;
                    b[j, TAG_COLUMN_INDEX] = TAG_TIGHT_P2;
                    b[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Pressione 2");
                    b[j, MU_COLUMN_INDEX] = K0DataStructsFunctions.F24GetMUGas(AASW08_Lib.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_P_HIGH, cfg5, false);
                    b[j, MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_P(tightness.M64P2, cfg5.UnitP).ToString();
                    j++;
                    b[j, TAG_COLUMN_INDEX] = TAG_TIGHT_DP;
                    b[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Delta pressione");
                    b[j, MU_COLUMN_INDEX] = K0DataStructsFunctions.F24GetMUGas(AASW08_Lib.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_P_HIGH, cfg5, false);
                    b[j, MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_P(tightness.M64DP, cfg5.UnitP).ToString();
                    j++;
                    // The measured and corrected leakage rows, using the first tightness unit,
                    // appear only for types 0 and 1.
                    if (tightness.Type == 0 || tightness.Type == 1)
                    {
                        b[j, TAG_COLUMN_INDEX] = TAG_TIGHT_PERDITA_MISURATA;
                        b[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Perdita misurata");
                        b[j, MU_COLUMN_INDEX] = DataStructs.MU_TIGHTNESS[0];
                        b[j, MU_COLUMN_INDEX + 1] = tightness.M64Qtest.ToString();
                        j++;
                        b[j, TAG_COLUMN_INDEX] = TAG_TIGHT_PERDITA_MISURATA_ADJ;
                        b[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Perdita misurata corretta");
                        b[j, MU_COLUMN_INDEX] = DataStructs.MU_TIGHTNESS[0];
                        b[j, MU_COLUMN_INDEX + 1] = tightness.M64QRef.ToString();
                        j++;
                    }
                    // The result row is last. Its position shifts up by the number of rows skipped
                    // above, because j counts only written rows.
                    b[j, TAG_COLUMN_INDEX] = TAG_TIGHT_RESULT;
                    b[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Esito test");
                    b[j, MU_COLUMN_INDEX + 1] = tightness.ResultToString;
                    rd.PlantMeasures.Add(b);
                }
            }
        }

        /// <summary>
        /// Builds the ventilation table when the sample holds a K0 analysis whose average
        /// ventilation pressure is present. j1Meas is not read.
        /// </summary>
        protected override void bindVentilation(MemorySlotSampleLib sampleLib,
            ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
        {
            Sample sample = sampleLib as Sample;
            if (sample != null && rd != null && sample.Analysis != null)
            {
                Analysis aN = null;
                aN = sample.Analysis;
                // The as-cast leaves k0Analysis null for other analysis types, and then no table
                // is added.
                K0Analysis k0Analysis = aN as K0Analysis;
                if (k0Analysis != null)
                {
                    DataStructs.VENTILATION m = k0Analysis.Ventilation;
                    // The raw ventilation struct is copied to a local and passed by ref to build
                    // the Ventilation wrapper used for the row values.
                    Ventilation ventilation = new Ventilation(ref m);
                    if (ventilation.PressureAVG.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                    {
                        // Six rows match exactly the heading, date, time, probe serial number,
                        // average pressure and result.
                        string[,] c = new string[6, 4];
                        int j = 0;
                        c[j, TAG_COLUMN_INDEX] = TAG_VENTILATION;
                        c[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance[2539];
                        j++; c[j, TAG_COLUMN_INDEX] = TAG_DATE;
                        c[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance[261];
                        c[j, MU_COLUMN_INDEX + 1] = ventilation.Date.ToDateTime().ToShortDateString(LanguageManager.Instance.Culture.Name);
                        j++;
                        c[j, TAG_COLUMN_INDEX] = TAG_TIME;
                        c[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance[272];
                        c[j, MU_COLUMN_INDEX + 1] = ventilation.Date.ToDateTime().ToLongTimeString(LanguageManager.Instance.Culture.Name);
                        j++;
                        c[j, TAG_COLUMN_INDEX] = TAG_PROBE_SN;
                        c[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance[3336];
                        c[j, MU_COLUMN_INDEX + 1] = ventilation.ProbeSerialNumber;
                        j++;
                        c[j, TAG_COLUMN_INDEX] = TAG_VENTILATION_P_AVG;
                        c[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance[2539];
                        // The unit comes from this class's own GetMU for the ventilation item. It
                        // falls back to an empty unit when cfg5 is null or the unit lookup fails.
                        c[j, MU_COLUMN_INDEX] = GetMU((byte)REPORT_LIST_ENUM.REPORT_LIST_Ventilation, cfg5);
                        // The average pressure is converted with the draft pressure unit, the same
                        // unit GetMU reports, so value and unit agree.
                        c[j, MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_P(ventilation.PressureAVG, cfg5.UnitPDraft).ToString();
                        j++;
                        c[j, TAG_COLUMN_INDEX] = TAG_VENTILATION_RESULT;
                        c[j, LABEL_COLUMN_INDEX] = LanguageManager.Instance[1316];
                        c[j, MU_COLUMN_INDEX + 1] = ventilation.ResultToString;
                        rd.PlantMeasures.Add(c);
                    }
                }
            }
        }

        /// <summary>
        /// This override adds nothing to the report, so this class contributes no gas-pressure
        /// table through this method.
        /// </summary>
        protected override void bindPGas(MemorySlotSampleLib sample,
            ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
        {
        }

        /// <summary>
        /// Packs a live reading into a new memory slot holding one sample. The slot gets the
        /// current fuel number, the reading's analysis and calculation, an optional sample number
        /// and the given timestamp. notes is not read.
        /// </summary>
        public override MemorySlotLib ConvertSnapToMemory(DataOutput dt, DateTime sampleDate, ushort? sampleNumber, AnalyzerData aData, string notes = null)
        {
            // The slot starts from the analyzer data's empty template, so its other fields come
            // from FromEmpty, not from dt.
            MemorySlotLib mLib = aData.FromEmpty();
            // The fuel number is cast to byte, so only the low eight bits are kept.
            mLib.FuelIndex = (byte)aData.FuelCurrent.Number;
            // A zero-filled 1024-byte buffer backs the new K0Sample before its analysis and
            // calculation are replaced from the reading.
            MemorySlotSampleLib sample = new K0Sample(new byte[1024]);
            (sample as Sample).Analysis = dt.Analysis;
            (sample as Sample).Calculation = dt.Calculation;

            // The pattern test is true only when the nullable has a value, so a null number leaves
            // the sample's default number.
            if (sampleNumber is ushort)
            {
                sample.Number = sampleNumber.Value;
            }

            // The analysis is read back, given its date and assigned again below, so the date
            // reaches the stored sample however the property returns its value.
            Analysis a = (sample as Sample).Analysis;

            DataStructs.DATE d;

            // The year is stored as its offset from 2000 in one byte, so a year 25 past 2000
            // becomes 25. In the default unchecked context, years outside 2000 to 2255 wrap
            // around.
            d.yer = (byte)(sampleDate.Year - 2000);
            d.mth = (byte)sampleDate.Month;
            d.day = (byte)sampleDate.Day;
            d.sec = (byte)sampleDate.Second;
            d.min = (byte)sampleDate.Minute;
            d.hrs = (byte)sampleDate.Hour;

            a.Date = d;

            (sample as Sample).Analysis = a;

            // The slot holds exactly this one sample when returned, and no sample from another
            // family is mixed in.
            mLib.Samples.Add(sample);

            return mLib;
        }
    }
}
