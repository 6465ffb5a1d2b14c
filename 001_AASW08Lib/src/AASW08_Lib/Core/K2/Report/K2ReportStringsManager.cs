/*
 * Builds the report text for K2 analyzer samples. For each report-list byte, GetTag gives a short
 * fixed key, GetLabel a translated caption, GetMU the unit text and GetValue the formatted reading
 * plus an alarm flag, and the four share one set of enum cases. The bind methods fill fixed-size
 * string grids whose columns are tag, label, unit and value, and append them to the report's
 * PlantMeasures list only when their leading measurement is present. ConvertSnapToMemory wraps a
 * live DataOutput snapshot into a new memory slot holding one dated K2Sample. The dealer given to
 * the constructor changes some labels and whether some draft rows appear.
 */
using System;
using System.Collections.Generic;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Report;
using AASW08_Lib.Core.K1.Data.Analyzer;
using AASW08_Lib.Core.K2.Data.Analyzer;
using MITEVEX.Lang;

namespace AASW08_Lib.Core.K2.Report
{
    /// <summary>
    /// K2-specific override of the shared report string manager. Every override keys on a byte that
    /// is cast to REPORT_LIST_ENUM, so a value with no matching case returns the empty string (tag,
    /// label, unit) or the default placeholder (value) and never throws from the switch itself.
    /// </summary>
    public class K2ReportStringsManager : ReportStringsManager
    {

        /// <summary>
        /// Appended to a base tag to form the tag of the oxygen-referenced variant, so "Gas 1"
        /// becomes "Gas 1RefO2" and "Gas 1_ppm" becomes "Gas 1_ppmRefO2".
        /// </summary>
        private const string RefO2Suffix = "RefO2";

        /// <summary>
        /// The dealer is only handed to the base class; the methods below read it back through the
        /// inherited Dealer property, and a null dealer matches none of the dealer-specific
        /// branches.
        /// </summary>
        public K2ReportStringsManager(DEALER_ENUM? dealer)
            : base(dealer)
        {
        }

        /// <summary>
        /// Returns the fixed, untranslated key for a measure type, built from string literals or
        /// inherited TAG_ constants; j1Meas is accepted for the override signature but never read
        /// here.
        /// </summary>
        public override string GetTag(byte measType, J1MeasLabel j1Meas = null)
        {
            // Any byte outside the listed cases falls through to default and returns this empty
            // string, so callers must treat "" as "no tag".
            string str = "";
            // The byte is cast straight to the enum without a range check; an undefined value
            // simply matches no case.
            switch ((REPORT_LIST_ENUM)measType)
            {
                case REPORT_LIST_ENUM.REPORT_LIST_GasO2:
                    str = TAG_02_PERC;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_GasCO2:
                    str = TAG_C02_PERC;
                    break;
                // Lambda and excess air get their own literal keys rather than inherited
                // constants, unlike O2 and CO2 above.
                case REPORT_LIST_ENUM.REPORT_LIST_Lambda:
                    str = "a";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_ExcAir:
                    str = "ExcAir";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Tflue:
                    str = TAG_T_FLUE;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Tair:
                    str = TAG_T_AIR;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Taux:
                    str = "Taux";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Tpeltier:
                    str = "Tpeltier";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Thead:
                    str = "Thead";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Those:
                    str = "Those";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_dT:
                    str = "T_g_r";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Qs:
                    str = "Qs";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Es:
                    str = "Es";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Ec:
                    str = "Ec";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Et:
                    str = "Et";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV:
                    str = "Qs_h";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV:
                    str = "Qt_h";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Es_HHV:
                    str = "Es_h";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV:
                    str = "Ec_h";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Et_HHV:
                    str = "Et_h";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1:
                    str = "Gas 1";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2:
                    str = "Gas 2";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3:
                    str = "Gas 3";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4:
                    str = "Gas 4";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5:
                    str = "Gas 5";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6:
                    str = "Gas 6";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas7:
                    str = "Gas 7";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas8:
                    str = "Gas 8";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas9:
                    str = "Gas 9";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2:
                    str = "CO2";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO:
                    str = "CO";
                    break;
                // The hydrocarbon entries use inherited TAG_ constants for the plain, RefO2 and
                // ppm forms instead of building them from a literal, so changing those constants
                // changes these tags too.
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC:
                    str = TAG_NDIRHC;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_NOx:
                    str = "NOx";
                    break;
                // Each RefO2 tag is the plain gas tag plus RefO2Suffix; keeping the plain literal
                // identical to the case above keeps the two tags paired.
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2:
                    str = "Gas 1" + RefO2Suffix;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2:
                    str = "Gas 2" + RefO2Suffix;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2:
                    str = "Gas 3" + RefO2Suffix;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2:
                    str = "Gas 4" + RefO2Suffix;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2:
                    str = "Gas 5" + RefO2Suffix;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2:
                    str = "Gas 6" + RefO2Suffix;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2:
                    str = "Gas 7" + RefO2Suffix;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2:
                    str = "Gas 8" + RefO2Suffix;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2:
                    str = "Gas 9" + RefO2Suffix;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2RefO2:
                    str = "CO2" + RefO2Suffix;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2:
                    str = "CO" + RefO2Suffix;
                    break;
                // Unlike the other RefO2 entries, hydrocarbons take a ready-made constant rather
                // than a literal plus RefO2Suffix.
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2:
                    str = TAG_NDIRHCREFO2;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2:
                    str = "NOx" + RefO2Suffix;
                    break;

                case REPORT_LIST_ENUM.REPORT_LIST_Draft:
                    str = "Pdraft";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Smoke:
                    str = "PUA-LIB";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_COmax:
                    str = TAG_CO_MAX;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Tflow:
                    str = "T_gf";
                    break;
                // Both REPORT_LIST_Pgas and REPORT_LIST_P yield the tag "P", so a tag alone does
                // not tell those two measures apart.
                case REPORT_LIST_ENUM.REPORT_LIST_Pgas:
                    str = "P";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Pitot:
                    str = "Pitot";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_ThermalPower:
                    str = "P_t";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_I_ion:
                    str = "Iion";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Tsen:
                    str = "Tsen";
                    break;

                case REPORT_LIST_ENUM.REPORT_LIST_COAUTO:
                    str = "COAUTO";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2:
                    str = "COAUTO" + RefO2Suffix;
                    break;

                case REPORT_LIST_ENUM.REPORT_LIST_FlowRate:
                    str = "Flow rate";
                    break;

                case REPORT_LIST_ENUM.REPORT_LIST_PI:
                    str = "P.I.";
                    break;

                case REPORT_LIST_ENUM.REPORT_LIST_P:
                    str = "P";
                    break;

                // The NOx ppm tags start from "NO_ppm", not from "NOx" as the plain NOx tag does.
                case REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm:
                    str = "NO_ppm";
                    break;

                case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm:
                    str = "NO_ppm" + RefO2Suffix;
                    break;

                // The ppm tags add "_ppm" to the plain gas literal; the RefO2 ppm tags below put
                // RefO2Suffix after "_ppm".
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm:
                    str = "Gas 1_ppm";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm:
                    str = "Gas 2_ppm";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm:
                    str = "Gas 3_ppm";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm:
                    str = "Gas 4_ppm";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm:
                    str = "Gas 5_ppm";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm:
                    str = "Gas 6_ppm";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas7_ppm:
                    str = "Gas 7_ppm";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas8_ppm:
                    str = "Gas 8_ppm";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas9_ppm:
                    str = "Gas 9_ppm";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO_ppm:
                    str = "CO_ppm";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC_ppm:
                    str = TAG_NDIRHCppm;
                    break;
                // Suffix order here is ppm first, then RefO2, e.g. "Gas 3_ppm" + "RefO2" gives
                // "Gas 3_ppmRefO2".
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm:
                    str = "Gas 1_ppm" + RefO2Suffix;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm:
                    str = "Gas 2_ppm" + RefO2Suffix;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm:
                    str = "Gas 3_ppm" + RefO2Suffix;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm:
                    str = "Gas 4_ppm" + RefO2Suffix;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm:
                    str = "Gas 5_ppm" + RefO2Suffix;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm:
                    str = "Gas 6_ppm" + RefO2Suffix;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2_ppm:
                    str = "Gas 7_ppm" + RefO2Suffix;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2_ppm:
                    str = "Gas 8_ppm" + RefO2Suffix;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2_ppm:
                    str = "Gas 9_ppm" + RefO2Suffix;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2_ppm:
                    str = "CO_ppm" + RefO2Suffix;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2_ppm:
                    str = TAG_NDIRHCREFO2ppm;
                    break;

                case REPORT_LIST_ENUM.REPORT_LIST_Carbon_Content:
                    str = "Carb. Content";
                    break;
                // NDIR CO2 has no ppm entries in any of the four switches, so such a byte would
                // land here.
                default:
                    break;
            }

            return str;
        }

        /// <summary>
        /// Returns the translated caption for a measure. Fixed measures look up a translation key,
        /// gas channels ask GetGasLabel for a sensor-aware name, and ppm channels also append their
        /// unit from GetMU. The whole lookup is skipped when cfg5 is null, giving the empty string.
        /// </summary>
        public override string GetLabel(byte reportListEnum, Configuration5 cfg5, List<SensorLib> sensors, K1AnalyzerData k1AData = null, J1MeasLabel j1Meas = null)
        {
            string str = "";
            // The null guard covers every case, including those that never read cfg5, so a missing
            // configuration blanks all labels.
            if (cfg5 != null)
            {
                switch ((REPORT_LIST_ENUM)reportListEnum)
                {
                    case REPORT_LIST_ENUM.REPORT_LIST_GasO2:
                    case REPORT_LIST_ENUM.REPORT_LIST_GasCO2:
                    case REPORT_LIST_ENUM.REPORT_LIST_Lambda:
                        // The translation key is the decimal text of 2700 plus the byte value; a
                        // byte of 5 looks up "2705". The byte is promoted to int before the
                        // addition, so no byte overflow occurs.
                        str = LanguageManager.Instance.GetTranslation((2700 + reportListEnum).ToString());
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_ExcAir:
                        {
                            // The dealer is read once into a local so the value and HasValue tests
                            // below use the same snapshot.
                            DEALER_ENUM? dealer = Dealer;
                            // True only when a dealer is set and equals this specific enum value;
                            // a null dealer gives false through HasValue and so falls back to the
                            // numeric key in the else branch.
                            if (((dealer.GetValueOrDefault() == DEALER_ENUM.DEALER_GALRELIA_GMBH) && dealer.HasValue) == true)
                            {
                                str = LanguageManager.Instance.GetTranslation("Excess air");
                            }
                            else
                            {
                                str = LanguageManager.Instance.GetTranslation((2700 + reportListEnum).ToString());
                            }
                        }
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Tflue:
                    case REPORT_LIST_ENUM.REPORT_LIST_Tair:
                    case REPORT_LIST_ENUM.REPORT_LIST_Taux:
                    case REPORT_LIST_ENUM.REPORT_LIST_Tpeltier:
                    case REPORT_LIST_ENUM.REPORT_LIST_Thead:
                    case REPORT_LIST_ENUM.REPORT_LIST_Those:
                    case REPORT_LIST_ENUM.REPORT_LIST_dT:
                        // All temperatures share the same 2700-plus-byte key scheme as the O2, CO2
                        // and lambda cases.
                        str = LanguageManager.Instance.GetTranslation((2700 + reportListEnum).ToString());
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Qs:
                    case REPORT_LIST_ENUM.REPORT_LIST_Es:
                    case REPORT_LIST_ENUM.REPORT_LIST_Ec:
                    case REPORT_LIST_ENUM.REPORT_LIST_Et:
                        {
                            // Only the dealer value tested here swaps the efficiency caption;
                            // every other dealer, and no dealer, gets the 2700-based key.
                            DEALER_ENUM? dealer = Dealer;
                            if (((dealer.GetValueOrDefault() == DEALER_ENUM.DEALER_GALRELIA_AMERICAS) && dealer.HasValue) == true)
                            {
                                // Here the key is the enum's ToString of 2812 plus the byte minus
                                // 12; when that sum is a defined REPORT_LIST_ENUM member the key
                                // is the member's name, otherwise it is the number's digits.
                                str = LanguageManager.Instance.GetTranslation(((REPORT_LIST_ENUM)(2812 + reportListEnum - 12)).ToString());
                                // Appends the translated "(Percent)" text after a space and
                                // opening bracket to the caption from the line above.
                                str += " [" + LanguageManager.Instance.GetTranslation("(Percent)") + ")";
                            }
                            else
                            {
                                str = LanguageManager.Instance.GetTranslation((2700 + reportListEnum).ToString());
                            }
                        }
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV:
                    case REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV:
                    case REPORT_LIST_ENUM.REPORT_LIST_Es_HHV:
                    case REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV:
                    case REPORT_LIST_ENUM.REPORT_LIST_Et_HHV:
                        {
                            DEALER_ENUM? dealer = Dealer;
                            // The branch logic is reversed relative to the Qs group: this dealer
                            // gets the bare 2812-based caption, and all others get the 2700-based
                            // caption with a translated HHV suffix appended.
                            if (((dealer.GetValueOrDefault() == DEALER_ENUM.DEALER_GALRELIA_AMERICAS) && dealer.HasValue) == true)
                            {
                                str = LanguageManager.Instance.GetTranslation(((REPORT_LIST_ENUM)(2812 + reportListEnum - 12)).ToString());
                            }
                            else
                            {
                                str = LanguageManager.Instance.GetTranslation((2700 + reportListEnum).ToString());
                                str += " [" + LanguageManager.Instance.GetTranslation("HHV") + ")";
                            }
                        }
                        break;
                    // The plain and ppm variant of each gas channel share one case; the ppm byte
                    // is recognised inside by direct comparison so it alone gets the unit suffix.
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas1:
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm:
                        // False asks GetGasLabel for the caption without oxygen reference; the
                        // sensors list is forwarded so the label can reflect the fitted sensor.
                        str = GetGasLabel(Configuration5.GAS1_INDEX, false, cfg5, sensors);
                        // The enum is cast to byte for the comparison because reportListEnum is
                        // the raw byte parameter.
                        if (reportListEnum == (byte)REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm)
                        {
                            // GetMU is called with the ppm byte, so it takes the ppm branch of its
                            // own switch and returns the ppm unit for this gas type.
                            str += " [" + GetMU(reportListEnum, cfg5);
                        }
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas2:
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm:
                        str = GetGasLabel(Configuration5.GAS2_INDEX, false, cfg5, sensors);
                        if (reportListEnum == (byte)REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm)
                        {
                            str += " [" + GetMU(reportListEnum, cfg5);
                        }
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas3:
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm:
                        str = GetGasLabel(Configuration5.GAS3_INDEX, false, cfg5, sensors);
                        if (reportListEnum == (byte)REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm)
                        {
                            str += " [" + GetMU(reportListEnum, cfg5);
                        }
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas4:
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm:
                        str = GetGasLabel(Configuration5.GAS4_INDEX, false, cfg5, sensors);
                        if (reportListEnum == (byte)REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm)
                        {
                            str += " [" + GetMU(reportListEnum, cfg5);
                        }
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas5:
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm:
                        str = GetGasLabel(Configuration5.GAS5_INDEX, false, cfg5, sensors);
                        if (reportListEnum == (byte)REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm)
                        {
                            str += " [" + GetMU(reportListEnum, cfg5);
                        }
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas6:
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm:
                        str = GetGasLabel(Configuration5.GAS6_INDEX, false, cfg5, sensors);
                        if (reportListEnum == (byte)REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm)
                        {
                            str += " [" + GetMU(reportListEnum, cfg5);
                        }
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas7:
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas7_ppm:
                        str = GetGasLabel(Configuration5.GAS7_INDEX, false, cfg5, sensors);
                        if (reportListEnum == (byte)REPORT_LIST_ENUM.REPORT_LIST_Gas7_ppm)
                        {
                            str += " [" + GetMU(reportListEnum, cfg5);
                        }
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas8:
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas8_ppm:
                        str = GetGasLabel(Configuration5.GAS8_INDEX, false, cfg5, sensors);
                        if (reportListEnum == (byte)REPORT_LIST_ENUM.REPORT_LIST_Gas8_ppm)
                        {
                            str += " [" + GetMU(reportListEnum, cfg5);
                        }
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas9:
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas9_ppm:
                        str = GetGasLabel(Configuration5.GAS9_INDEX, false, cfg5, sensors);
                        if (reportListEnum == (byte)REPORT_LIST_ENUM.REPORT_LIST_Gas9_ppm)
                        {
                            str += " [" + GetMU(reportListEnum, cfg5);
                        }
                        break;
                    // NDIR CO2 has only a plain case, so no unit suffix is ever added to its
                    // label.
                    case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2:
                        str = GetGasLabel(Configuration5.NDIR_CO2IR_INDEX, false, cfg5, sensors);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO:
                    case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO_ppm:
                        str = GetGasLabel(Configuration5.NDIR_COIR_INDEX, false, cfg5, sensors);
                        if (reportListEnum == (byte)REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO_ppm)
                        {
                            str += " [" + GetMU(reportListEnum, cfg5);
                        }
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC:
                    case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC_ppm:
                        str = GetGasLabel(Configuration5.NDIR_HCIR_INDEX, false, cfg5, sensors);
                        if (reportListEnum == (byte)REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC_ppm)
                        {
                            str += " [" + GetMU(reportListEnum, cfg5);
                        }
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_NOx:
                        str = LanguageManager.Instance.GetTranslation((2700 + reportListEnum).ToString());
                        break;
                    // The RefO2 group mirrors the plain gas group, passing true so GetGasLabel
                    // returns the oxygen-referenced caption for the same channel index.
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2:
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm:
                        str = GetGasLabel(Configuration5.GAS1_INDEX, true, cfg5, sensors);
                        if (reportListEnum == (byte)REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm)
                        {
                            str += " [" + GetMU(reportListEnum, cfg5);
                        }
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2:
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm:
                        str = GetGasLabel(Configuration5.GAS2_INDEX, true, cfg5, sensors);
                        if (reportListEnum == (byte)REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm)
                        {
                            str += " [" + GetMU(reportListEnum, cfg5);
                        }
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2:
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm:
                        str = GetGasLabel(Configuration5.GAS3_INDEX, true, cfg5, sensors);
                        if (reportListEnum == (byte)REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm)
                        {
                            str += " [" + GetMU(reportListEnum, cfg5);
                        }
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2:
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm:
                        str = GetGasLabel(Configuration5.GAS4_INDEX, true, cfg5, sensors);
                        if (reportListEnum == (byte)REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm)
                        {
                            str += " [" + GetMU(reportListEnum, cfg5);
                        }
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2:
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm:
                        str = GetGasLabel(Configuration5.GAS5_INDEX, true, cfg5, sensors);
                        if (reportListEnum == (byte)REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm)
                        {
                            str += " [" + GetMU(reportListEnum, cfg5);
                        }
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2:
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm:
                        str = GetGasLabel(Configuration5.GAS6_INDEX, true, cfg5, sensors);
                        if (reportListEnum == (byte)REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm)
                        {
                            str += " [" + GetMU(reportListEnum, cfg5);
                        }
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2:
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2_ppm:
                        str = GetGasLabel(Configuration5.GAS7_INDEX, true, cfg5, sensors);
                        if (reportListEnum == (byte)REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2_ppm)
                        {
                            str += " [" + GetMU(reportListEnum, cfg5);
                        }
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2:
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2_ppm:
                        str = GetGasLabel(Configuration5.GAS8_INDEX, true, cfg5, sensors);
                        if (reportListEnum == (byte)REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2_ppm)
                        {
                            str += " [" + GetMU(reportListEnum, cfg5);
                        }
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2:
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2_ppm:
                        str = GetGasLabel(Configuration5.GAS9_INDEX, true, cfg5, sensors);
                        if (reportListEnum == (byte)REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2_ppm)
                        {
                            str += " [" + GetMU(reportListEnum, cfg5);
                        }
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2RefO2:
                        str = GetGasLabel(Configuration5.NDIR_CO2IR_INDEX, true, cfg5, sensors);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2:
                    case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2_ppm:
                        str = GetGasLabel(Configuration5.NDIR_COIR_INDEX, true, cfg5, sensors);
                        if (reportListEnum == (byte)REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2_ppm)
                        {
                            str += " [" + GetMU(reportListEnum, cfg5);
                        }
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2:
                    case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2_ppm:
                        str = GetGasLabel(Configuration5.NDIR_HCIR_INDEX, true, cfg5, sensors);
                        if (reportListEnum == (byte)REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2_ppm)
                        {
                            str += " [" + GetMU(reportListEnum, cfg5);
                        }
                        break;
                    // The reference oxygen value is formatted with one decimal in the invariant
                    // culture, so a RefO2NOxDec of 3 gives "[3.0% O2]" in every UI language and
                    // always with a dot.
                    case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2:
                        str = LanguageManager.Instance.GetTranslation("NOx") + " [" + cfg5.RefO2NOxDec.ToString("F1", System.Globalization.CultureInfo.InvariantCulture) + "% O2]";
                        break;

                    case REPORT_LIST_ENUM.REPORT_LIST_Draft:
                    case REPORT_LIST_ENUM.REPORT_LIST_Smoke:
                    case REPORT_LIST_ENUM.REPORT_LIST_COmax:
                    case REPORT_LIST_ENUM.REPORT_LIST_Tflow:
                    case REPORT_LIST_ENUM.REPORT_LIST_Pgas:
                        str = LanguageManager.Instance.GetTranslation((2700 + reportListEnum).ToString());
                        break;

                    // From here on several captions use English text as the translation key
                    // instead of a numeric key.
                    case REPORT_LIST_ENUM.REPORT_LIST_Pitot:
                        str = LanguageManager.Instance.GetTranslation("Pitot");
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_ThermalPower:
                        str = LanguageManager.Instance.GetTranslation("Thermal Power");
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_I_ion:
                        str = LanguageManager.Instance.GetTranslation("Ionization current");
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Tsen:
                        str = LanguageManager.Instance.GetTranslation("Sensor temperature");
                        break;

                    case REPORT_LIST_ENUM.REPORT_LIST_COAUTO:
                        str = LanguageManager.Instance.GetTranslation("CO Auto");
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2:
                        // CO Auto takes its reference from RefO2CO, not RefO2NOxDec, so the two
                        // referenced labels can show different oxygen values.
                        str = LanguageManager.Instance.GetTranslation("CO Auto") + " [" + cfg5.RefO2CO.ToString("F1", System.Globalization.CultureInfo.InvariantCulture) + "% O2]";
                        break;

                    case REPORT_LIST_ENUM.REPORT_LIST_FlowRate:
                        str = LanguageManager.Instance.GetTranslation("Flow rate");
                        break;

                    case REPORT_LIST_ENUM.REPORT_LIST_PI:
                        str = LanguageManager.Instance.GetTranslation("P.I.");
                        break;

                    // Both REPORT_LIST_P here and the Pgas case above label a pressure, but Pgas
                    // uses the numeric key and P uses this literal.
                    case REPORT_LIST_ENUM.REPORT_LIST_P:
                        str = LanguageManager.Instance.GetTranslation("Pgas / P");
                        break;

                    case REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm:
                        str = LanguageManager.Instance.GetTranslation("NOx ppm");
                        break;

                    // Same reference formatting as the NOx RefO2 label, on the "NOx ppm" caption.
                    case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm:
                        str = LanguageManager.Instance.GetTranslation("NOx ppm") + " [" + cfg5.RefO2NOxDec.ToString("F1", System.Globalization.CultureInfo.InvariantCulture) + "% O2]";
                        break;

                    case REPORT_LIST_ENUM.REPORT_LIST_Carbon_Content:
                        // This caption is fetched through the LanguageManager numeric indexer
                        // rather than GetTranslation.
                        str = LanguageManager.Instance[2785];
                        break;
                    default:
                        break;
                }
            }

            return str;
        }

        /// <summary>
        /// Returns the unit text for a measure. Gas channels resolve their unit from the gas type
        /// configured at that channel index, and other measures from a fixed measure type or a unit
        /// table indexed by a configuration field. analysesMUForJ1 and k1AData are accepted but not
        /// read here. Null cfg5 returns "".
        /// </summary>
        public override string GetMU(byte measType, Configuration5 cfg5, byte? analysesMUForJ1 = null, K1AnalyzerData k1AData = null)
        {
            string str = "";
            // The null check guards the cfg5 reads below; the fixed cases such as "%" are blanked
            // too when it is null.
            if (cfg5 != null)
            {
                switch ((REPORT_LIST_ENUM)measType)
                {
                    case REPORT_LIST_ENUM.REPORT_LIST_GasO2:
                    case REPORT_LIST_ENUM.REPORT_LIST_GasCO2:
                        str = LanguageManager.Instance.GetTranslation("%");
                        break;
                    // Lambda is dimensionless, so its unit is the empty string rather than a
                    // translation.
                    case REPORT_LIST_ENUM.REPORT_LIST_Lambda:
                        str = "";
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_ExcAir:
                        str = LanguageManager.Instance.GetTranslation("%");
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Tflue:
                    case REPORT_LIST_ENUM.REPORT_LIST_Tair:
                    case REPORT_LIST_ENUM.REPORT_LIST_Taux:
                    case REPORT_LIST_ENUM.REPORT_LIST_Tpeltier:
                    case REPORT_LIST_ENUM.REPORT_LIST_Thead:
                    case REPORT_LIST_ENUM.REPORT_LIST_Those:
                    case REPORT_LIST_ENUM.REPORT_LIST_dT:
                        // Every temperature, including the difference dT, takes the unit
                        // configured for the thermocouple measure type.
                        str = K2DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Qs:
                    case REPORT_LIST_ENUM.REPORT_LIST_Es:
                    case REPORT_LIST_ENUM.REPORT_LIST_Ec:
                    case REPORT_LIST_ENUM.REPORT_LIST_Et:
                    case REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV:
                    case REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV:
                    case REPORT_LIST_ENUM.REPORT_LIST_Es_HHV:
                    case REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV:
                    case REPORT_LIST_ENUM.REPORT_LIST_Et_HHV:
                        str = LanguageManager.Instance.GetTranslation("%");
                        break;
                    // The unit follows the gas type assigned to the channel in cfg5, so changing a
                    // channel's configured gas changes its unit.
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas1:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS1_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas2:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS2_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas3:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS3_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas4:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS4_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas5:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS5_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas6:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS6_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas7:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS7_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas8:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS8_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas9:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS9_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.NDIR_CO2IR_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.NDIR_COIR_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.NDIR_HCIR_INDEX), cfg5);
                        break;
                    // NOx and NOx RefO2 take the unit of the NO measure type, not of a configured
                    // channel.
                    case REPORT_LIST_ENUM.REPORT_LIST_NOx:
                        str = K2DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_NO, cfg5);
                        break;
                    // Referencing to oxygen does not change the unit, so each RefO2 channel
                    // repeats its plain channel's lookup.
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS1_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS2_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS3_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS4_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS5_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS6_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS7_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS8_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS9_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2RefO2:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.NDIR_CO2IR_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.NDIR_COIR_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.NDIR_HCIR_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2:
                        str = K2DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_NO, cfg5);
                        break;

                    // The configured draft unit is used as an index into the pressure unit table;
                    // any exception from that lookup, such as an index beyond the table, is
                    // swallowed and leaves the empty string.
                    case REPORT_LIST_ENUM.REPORT_LIST_Draft:
                        try
                        {
                            str = DataStructs.MU_PRESSURE[(byte)cfg5.UnitPDraft];
                        }
                        catch
                        {
                        }
                        break;
                    // COmax always uses entry 0 of the standard concentration units, independent
                    // of cfg5.
                    case REPORT_LIST_ENUM.REPORT_LIST_COmax:
                        str = DataStructs.MU_STANDARD_CONCENTRATION[0];
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Tflow:
                        str = K2DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5);
                        break;
                    // Same guarded table lookup as Draft, using the general pressure unit instead
                    // of the draft unit.
                    case REPORT_LIST_ENUM.REPORT_LIST_Pgas:
                        try
                        {
                            str = DataStructs.MU_PRESSURE[(byte)cfg5.UnitP];
                        }
                        catch
                        { }
                        break;
                    // The Pitot reading is a velocity, so its unit comes from the gas-velocity
                    // measure type.
                    case REPORT_LIST_ENUM.REPORT_LIST_Pitot:
                        str = K2DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_VELOCITY_GAS, cfg5);
                        break;
                    // Thermal power is always labelled in kW; GetValue scales the stored integer
                    // to match.
                    case REPORT_LIST_ENUM.REPORT_LIST_ThermalPower:
                        str = LanguageManager.Instance.GetTranslation("kW");
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_I_ion:
                        str = K2DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_I_ION, cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Tsen:
                        str = K2DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5);
                        break;

                    case REPORT_LIST_ENUM.REPORT_LIST_COAUTO:
                        str = K2DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_CO_AUTO, cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2:
                        str = K2DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_CO_AUTO, cfg5);
                        break;

                    case REPORT_LIST_ENUM.REPORT_LIST_FlowRate:
                        str = K2DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_FLOW_RATE, cfg5);
                        break;

                    case REPORT_LIST_ENUM.REPORT_LIST_PI:
                        str = LanguageManager.Instance.GetTranslation("%");
                        break;

                    case REPORT_LIST_ENUM.REPORT_LIST_P:
                        str = K2DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_P_HIGH, cfg5);
                        break;

                    // NOx ppm units bypass configuration and always use the ppm entry of the NO
                    // concentration table.
                    case REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm:
                    case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm:
                        str = DataStructs.MU_NO_CONCENTRATION[DataStructs.MU_NO_CONCENTRATION_PPM_INDEX];
                        break;

                    // The extra true argument asks F24GetMUGas for the ppm form of the channel's
                    // unit.
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS1_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS2_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS3_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS4_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS5_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS6_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas7_ppm:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS7_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas8_ppm:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS8_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas9_ppm:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS9_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO_ppm:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.NDIR_COIR_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC_ppm:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.NDIR_HCIR_INDEX), cfg5, true);
                        break;

                    // The RefO2 ppm channels use the same ppm unit as their plain ppm channel.
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS1_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS2_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS3_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS4_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS5_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS6_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2_ppm:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS7_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2_ppm:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS8_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2_ppm:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS9_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2_ppm:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.NDIR_COIR_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2_ppm:
                        str = K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.NDIR_HCIR_INDEX), cfg5, true);
                        break;
                    // Carbon content uses entry 0 of its own concentration unit table.
                    case REPORT_LIST_ENUM.REPORT_LIST_Carbon_Content:
                        str = DataStructs.MU_CARBON_TENOR_CONCENTRATION[0];
                        break;
                    // Smoke has no case here, so it has no unit, along with any undefined byte.
                    default:
                        break;
                }
            }

            return str;
        }

        /// <summary>
        /// Returns the reading for one measure as text and reports through alarmed whether it is in
        /// alarm. Values come either from preformatted calculation strings or from m64 readings
        /// that are converted to the configured unit before ToString. Anything not handled yields
        /// the default placeholder with alarmed false.
        /// </summary>
        public override string GetValue(byte measType, MemorySlotSampleLib sampleLib, FuelLib fuel, Configuration5 cfg5, J1MeasLabel j1Meas, out bool alarmed)
        {
            // Set first so every early exit, and every case that never touches the flag, reports
            // no alarm.
            alarmed = false;
            // The placeholder stays whenever the sample types do not match, the byte is unknown,
            // or a reading is absent in cases that check for absence.
            string valueStr = LangConsts.DEFAULT_VALUE;

            // Stored samples of other analyzer families fail this test and return the placeholder.
            if (sampleLib is Sample)
            {
                Sample sampleData = sampleLib as Sample;
                // The calculation and analysis must be the K2 subtypes for the casts below, and
                // fuel must be non-null because the gas cases pass it on; cases that convert units
                // also read cfg5 members, so callers pass a non-null configuration.
                if (sampleData != null && sampleData is K2Sample
                    && sampleData.Calculation != null
                    && sampleData.Calculation is K2Calculation
                    && sampleData.Analysis != null
                    && sampleData.Analysis is K2Analysis
                    && fuel != null
                    )
                {

                    // These casts cannot fail because the condition above already checked both
                    // runtime types.
                    K2Calculation calc = (K2Calculation)sampleData.Calculation;
                    K2Analysis analysis = (K2Analysis)sampleData.Analysis;

                    // Locals declared in one case section, such as Those, gasValue and dT, are
                    // scoped to the whole switch block, which is why later cases assign them
                    // without declaring them again.
                    switch ((REPORT_LIST_ENUM)measType)
                    {

                        #region Percent and Lambda
                        // O2 and CO2 take their alarm from the raw calculation structure and their
                        // text from the preformatted calculation property.
                        case REPORT_LIST_ENUM.REPORT_LIST_GasO2:
                            alarmed = calc._calc.gasO2.Alarmed;
                            valueStr = calc.GasO2;
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_GasCO2:
                            alarmed = calc._calc.gasCO2.Alarmed;
                            valueStr = calc.GasCO2;
                            break;
                        // Lambda and excess air never set alarmed, so they always report false.
                        case REPORT_LIST_ENUM.REPORT_LIST_Lambda:
                            valueStr = calc.Lambda;
                            break;

                        case REPORT_LIST_ENUM.REPORT_LIST_ExcAir:
                            valueStr = calc.ExcAir;
                            break;

                        #endregion

                        #region Temperature

                        // Temperatures are converted from the analysis reading to the configured
                        // unit before formatting; the alarm flag is taken from the unconverted
                        // analysis reading.
                        case REPORT_LIST_ENUM.REPORT_LIST_Tflue:
                            alarmed = analysis.Tflue.Alarmed;
                            valueStr = DataStructsFunctions.UnitConv_T(new m64(analysis.Tflue), cfg5.UnitT).ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Tair:
                            alarmed = analysis.Tair.Alarmed;
                            valueStr = DataStructsFunctions.UnitConv_T(new m64(analysis.Tair), cfg5.UnitT).ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Taux:
                            alarmed = analysis.Taux.Alarmed;
                            valueStr = DataStructsFunctions.UnitConv_T(new m64(analysis.Taux), cfg5.UnitT).ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Tpeltier:
                            // Heated-probe temperatures are converted, then their resolution is
                            // reset to 0 and the value divided by ten, so a converted Value of 235
                            // is passed on as 23.5.
                            m64 Tpel = DataStructsFunctions.UnitConv_T(new m64(analysis.HeatedProbe.Tpeltier), cfg5.UnitT);
                            Tpel.Resol = 0;
                            Tpel.SetDecimal((decimal)Tpel.Value / 10);
                            valueStr = Tpel.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Thead:
                            // The variable named Those is declared here in the Thead case and
                            // reused by the Those case below.
                            m64 Those = DataStructsFunctions.UnitConv_T(new m64(analysis.HeatedProbe.Thead), cfg5.UnitT);
                            Those.Resol = 0;
                            Those.SetDecimal((decimal)Those.Value / 10);
                            valueStr = Those.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Those:
                            // Same scaling as Tpeltier and Thead: convert, set resolution 0, pass
                            // the value divided by ten.
                            Those = DataStructsFunctions.UnitConv_T(new m64(analysis.HeatedProbe.Those), cfg5.UnitT);
                            Those.Resol = 0;
                            Those.SetDecimal((decimal)Those.Value / 10);
                            valueStr = Those.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_dT:
                            // The difference uses UnitConv_dT, not UnitConv_T, then resolution -1
                            // and division by 100, so a converted Value of 1234 is passed on as
                            // 12.34.
                            m64 dT = DataStructsFunctions.UnitConv_dT(calc.M64DT, cfg5.UnitT);
                            dT.Resol = -1;
                            dT.SetDecimal((decimal)dT.Value / 100);
                            valueStr = dT.ToString();
                            break;

                        #endregion

                        #region Efficiency
                        // Efficiency figures come preformatted from the calculation and never set
                        // the alarm flag.
                        case REPORT_LIST_ENUM.REPORT_LIST_Qs:
                            valueStr = calc.Qs;
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Es:
                            valueStr = calc.Es;
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Ec:
                            valueStr = calc.Ec;
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Et:
                            valueStr = calc.Et;
                            break;
                        #endregion

                        #region Efficiency HCV
                        case REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV:
                            valueStr = calc.QsHHV;
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV:
                            valueStr = calc.QtHHV;
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Es_HHV:
                            valueStr = calc.EsHHV;
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV:
                            valueStr = calc.EcHHV;
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Et_HHV:
                            valueStr = calc.EtHHV;
                            break;

                        #endregion

                        #region Gas1-9
                        // Plain and ppm gas bytes read the same value; only GetLabel and GetMU
                        // differ between them.
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas1:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm:
                            // GetGasValue looks up the reading for the channel index; both the
                            // alarm and the text come from the m64 it returns.
                            m64 gasValue = GetGasValue(analysis, calc, fuel, Configuration5.GAS1_INDEX, cfg5);
                            alarmed = gasValue.Alarm;
                            valueStr = gasValue.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas2:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm:
                            gasValue = GetGasValue(analysis, calc, fuel, Configuration5.GAS2_INDEX, cfg5);
                            alarmed = gasValue.Alarm;
                            valueStr = gasValue.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas3:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm:
                            gasValue = GetGasValue(analysis, calc, fuel, Configuration5.GAS3_INDEX, cfg5);
                            alarmed = gasValue.Alarm;
                            valueStr = gasValue.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas4:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm:
                            gasValue = GetGasValue(analysis, calc, fuel, Configuration5.GAS4_INDEX, cfg5);
                            alarmed = gasValue.Alarm;
                            valueStr = gasValue.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas5:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm:
                            gasValue = GetGasValue(analysis, calc, fuel, Configuration5.GAS5_INDEX, cfg5);
                            alarmed = gasValue.Alarm;
                            valueStr = gasValue.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas6:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm:
                            gasValue = GetGasValue(analysis, calc, fuel, Configuration5.GAS6_INDEX, cfg5);
                            alarmed = gasValue.Alarm;
                            valueStr = gasValue.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas7:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas7_ppm:
                            gasValue = GetGasValue(analysis, calc, fuel, Configuration5.GAS7_INDEX, cfg5);
                            alarmed = gasValue.Alarm;
                            valueStr = gasValue.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas8:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas8_ppm:
                            gasValue = GetGasValue(analysis, calc, fuel, Configuration5.GAS8_INDEX, cfg5);
                            alarmed = gasValue.Alarm;
                            valueStr = gasValue.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas9:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas9_ppm:
                            gasValue = GetGasValue(analysis, calc, fuel, Configuration5.GAS9_INDEX, cfg5);
                            alarmed = gasValue.Alarm;
                            valueStr = gasValue.ToString();
                            break;
                        #endregion

                        #region NDIR
                        // NDIR channels go through the same GetGasValue path as the numbered gas
                        // channels.
                        case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2:
                            gasValue = GetGasValue(analysis, calc, fuel, Configuration5.NDIR_CO2IR_INDEX, cfg5);
                            alarmed = gasValue.Alarm;
                            valueStr = gasValue.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO:
                        case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO_ppm:
                            gasValue = GetGasValue(analysis, calc, fuel, Configuration5.NDIR_COIR_INDEX, cfg5);
                            alarmed = gasValue.Alarm;
                            valueStr = gasValue.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC:
                        case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC_ppm:
                            gasValue = GetGasValue(analysis, calc, fuel, Configuration5.NDIR_HCIR_INDEX, cfg5);
                            alarmed = gasValue.Alarm;
                            valueStr = gasValue.ToString();
                            break;
                        #endregion

                        #region NOx
                        // For NOx, an absent reading skips all conversion and is formatted as it
                        // is.
                        case REPORT_LIST_ENUM.REPORT_LIST_NOx:
                            m64 gasNOxMeasure = calc.M64GasNOx;
                            if (gasNOxMeasure.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                // Only when the reading is OK and UnitGasEnergy reports true is
                                // the value swapped for the Ref0 form; other statuses keep the
                                // measured value.
                                if (gasNOxMeasure.Status == MEAS_STATUS_ENUM.MEAS_OK && DataStructsFunctions.UnitGasEnergy(gasNOxMeasure, cfg5))
                                {
                                    gasNOxMeasure = calc.M64GasNOxRef0;
                                }

                                // The fuel is cast to Fuel for the conversion, so a FuelLib that
                                // is not a Fuel throws InvalidCastException here.
                                gasNOxMeasure = DataStructsFunctions.UnitConvGas(gasNOxMeasure, (Fuel)fuel, cfg5);
                            }
                            // The alarm is read after conversion, so it is whatever flag the
                            // converted value carries.
                            alarmed = gasNOxMeasure.Alarm;
                            valueStr = gasNOxMeasure.ToString();
                            break;
                        // Each RefO2 channel reads through GetGasRefO2Value, which takes no
                        // analysis argument, unlike GetGasValue.
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm:
                            gasValue = GetGasRefO2Value(calc, fuel, Configuration5.GAS1_INDEX, cfg5);
                            alarmed = gasValue.Alarm;
                            valueStr = gasValue.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm:
                            gasValue = GetGasRefO2Value(calc, fuel, Configuration5.GAS2_INDEX, cfg5);
                            alarmed = gasValue.Alarm;
                            valueStr = gasValue.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm:
                            gasValue = GetGasRefO2Value(calc, fuel, Configuration5.GAS3_INDEX, cfg5);
                            alarmed = gasValue.Alarm;
                            valueStr = gasValue.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm:
                            gasValue = GetGasRefO2Value(calc, fuel, Configuration5.GAS4_INDEX, cfg5);
                            alarmed = gasValue.Alarm;
                            valueStr = gasValue.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm:
                            gasValue = GetGasRefO2Value(calc, fuel, Configuration5.GAS5_INDEX, cfg5);
                            alarmed = gasValue.Alarm;
                            valueStr = gasValue.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm:
                            gasValue = GetGasRefO2Value(calc, fuel, Configuration5.GAS6_INDEX, cfg5);
                            alarmed = gasValue.Alarm;
                            valueStr = gasValue.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2_ppm:
                            gasValue = GetGasRefO2Value(calc, fuel, Configuration5.GAS7_INDEX, cfg5);
                            alarmed = gasValue.Alarm;
                            valueStr = gasValue.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2_ppm:
                            gasValue = GetGasRefO2Value(calc, fuel, Configuration5.GAS8_INDEX, cfg5);
                            alarmed = gasValue.Alarm;
                            valueStr = gasValue.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2_ppm:
                            gasValue = GetGasRefO2Value(calc, fuel, Configuration5.GAS9_INDEX, cfg5);
                            alarmed = gasValue.Alarm;
                            valueStr = gasValue.ToString();
                            break;

                        case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2RefO2:
                            gasValue = GetGasRefO2Value(calc, fuel, Configuration5.NDIR_CO2IR_INDEX, cfg5);
                            alarmed = gasValue.Alarm;
                            valueStr = gasValue.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2:
                        case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2_ppm:
                            gasValue = GetGasRefO2Value(calc, fuel, Configuration5.NDIR_COIR_INDEX, cfg5);
                            alarmed = gasValue.Alarm;
                            valueStr = gasValue.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2:
                        case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2_ppm:
                            gasValue = GetGasRefO2Value(calc, fuel, Configuration5.NDIR_HCIR_INDEX, cfg5);
                            alarmed = gasValue.Alarm;
                            valueStr = gasValue.ToString();
                            break;

                        // The NOx RefO2 path tests UnitGasEnergy before checking presence, the
                        // reverse of the plain NOx order, so even a non-OK reading can be swapped
                        // for the Ref0 form.
                        case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2:
                            m64 gasNOxRefO2Measure = calc.M64GasNOxRefO2;
                            // When UnitGasEnergy is true the referenced value is replaced by the
                            // Ref0 value before any other step.
                            if (DataStructsFunctions.UnitGasEnergy(gasNOxRefO2Measure, cfg5))
                            {
                                gasNOxRefO2Measure = calc.M64GasNOxRef0;
                            }
                            if (gasNOxRefO2Measure.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                // The alarm is cleared before conversion, so the referenced
                                // reading's own alarm flag is not carried into the result.
                                gasNOxRefO2Measure.Alarm = false;
                                gasNOxRefO2Measure = DataStructsFunctions.UnitConvGas(gasNOxRefO2Measure, (Fuel)fuel, cfg5);
                            }
                            alarmed = gasNOxRefO2Measure.Alarm;
                            valueStr = gasNOxRefO2Measure.ToString();
                            break;
                        #endregion

                        #region Draft
                        // Draft prefers the live draft pressure and falls back to the saved Pdraft
                        // reading; both are converted to the draft unit before formatting.
                        case REPORT_LIST_ENUM.REPORT_LIST_Draft:
                            m64 mDP = new m64(analysis.Draft.P);
                            m64 mDPa = new m64(analysis.Pdraft);
                            // The first present reading wins; the second is only consulted when
                            // the first is absent.
                            if (mDP.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                mDP = DataStructsFunctions.UnitConv_P(mDP, cfg5.UnitPDraft);
                                alarmed = mDP.Alarm;
                                valueStr = mDP.ToString();
                            }
                            else
                                if (mDPa.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                mDPa = DataStructsFunctions.UnitConv_P(mDPa, cfg5.UnitPDraft);
                                alarmed = mDPa.Alarm;
                                valueStr = mDPa.ToString();
                            }
                            else
                            {
                                // When both readings are absent the absent live reading is
                                // formatted anyway, so the text comes from m64.ToString for an
                                // absent value rather than from the placeholder.
                                alarmed = mDP.Alarm;
                                valueStr = mDP.ToString();
                            }
                            break;
                        #endregion

                        #region PUA LIB - Smoke
                        // Smoke comes preformatted from the analysis and never sets the alarm
                        // flag.
                        case REPORT_LIST_ENUM.REPORT_LIST_Smoke:
                            valueStr = analysis.SmokeToString;
                            break;
                        #endregion

                        #region COmax
                        // Reset to the placeholder so an absent COmax shows it explicitly; no unit
                        // conversion is applied to this reading.
                        case REPORT_LIST_ENUM.REPORT_LIST_COmax:
                            valueStr = LangConsts.DEFAULT_VALUE;
                            m64 mCOmax = new m64(analysis.AmbientGas.COmax);
                            if (mCOmax.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                alarmed = mCOmax.Alarm;
                                valueStr = mCOmax.ToString();
                            }
                            break;
                        #endregion

                        #region Tflow
                        // Only a present flow temperature is converted to the configured
                        // temperature unit.
                        case REPORT_LIST_ENUM.REPORT_LIST_Tflow:
                            valueStr = LangConsts.DEFAULT_VALUE;
                            m64 mTflow = new m64(analysis.Temperature.Tflow);
                            if (mTflow.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                alarmed = mTflow.Alarm;
                                valueStr = DataStructsFunctions.UnitConv_T(mTflow, cfg5.UnitT).ToString();
                            }
                            break;
                        #endregion

                        #region Pgas / P
                        // Prefers the pressure-sensor reading and falls back to Pgas; if both are
                        // absent the placeholder and a false alarm remain.
                        case REPORT_LIST_ENUM.REPORT_LIST_Pgas:
                            valueStr = LangConsts.DEFAULT_VALUE;
                            m64 mPhigh = new m64(analysis.Pressure.P);
                            m64 mP = new m64(analysis.Pgas);
                            if (mPhigh.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                alarmed = mPhigh.Alarm;
                                valueStr = DataStructsFunctions.UnitConv_P(mPhigh, cfg5.UnitP).ToString();
                            }
                            else
                                if (mP.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                alarmed = mP.Alarm;
                                valueStr = DataStructsFunctions.UnitConv_P(mP, cfg5.UnitP).ToString();
                            }
                            break;
                        #endregion

                        #region Pitot
                        // Prefers the live Pitot velocity and falls back to the saved VPitot
                        // value, each converted to the configured Pitot unit; both absent leaves
                        // the placeholder.
                        case REPORT_LIST_ENUM.REPORT_LIST_Pitot:
                            m64 mvPitot = new m64(analysis.Pitot.v);
                            m64 mvPitotIsaved = new m64(analysis.VPitot);
                            if (mvPitot.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                mvPitot = DataStructsFunctions.UnitConv_Velocity(mvPitot, cfg5.PitotUnit);
                                alarmed = mvPitot.Alarm;
                                valueStr = mvPitot.ToString();
                            }
                            else
                                if (mvPitotIsaved.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                mvPitotIsaved = DataStructsFunctions.UnitConv_Velocity(mvPitotIsaved, cfg5.PitotUnit);
                                alarmed = mvPitotIsaved.Alarm;
                                valueStr = mvPitotIsaved.ToString();
                            }
                            break;
                        #endregion

                        #region ThermalPower
                        // Thermal power is a plain integer field rather than an m64, so it has no
                        // status and no alarm.
                        case REPORT_LIST_ENUM.REPORT_LIST_ThermalPower:
                            valueStr = LangConsts.DEFAULT_VALUE;
                            // Negative values leave the placeholder.
                            if (analysis.ThermalPower.pwr > -1)
                            {
                                // The integer is divided by 100 and formatted with two decimals
                                // for the current UI culture, so a pwr of 1250 becomes 12.50 with
                                // that culture's separator.
                                valueStr = (((decimal)analysis.ThermalPower.pwr) / 100).Stored(2, LanguageManager.Instance.Culture.Name);
                            }
                            break;
                        #endregion

                        #region I_ion
                        case REPORT_LIST_ENUM.REPORT_LIST_I_ion:
                            valueStr = LangConsts.DEFAULT_VALUE;
                            m64 mIion = new m64(analysis.Ionization.I);
                            if (mIion.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                alarmed = mIion.Alarm;
                                valueStr = mIion.ToString();
                            }
                            break;
                        #endregion

                        #region Tsen
                        // Sensor temperature follows the same convert-and-format pattern as the
                        // flue and air temperatures.
                        case REPORT_LIST_ENUM.REPORT_LIST_Tsen:
                            alarmed = analysis.Tsen.Alarmed;
                            valueStr = DataStructsFunctions.UnitConv_T(new m64(analysis.Tsen), cfg5.UnitT).ToString();
                            break;
                        #endregion

                        #region COAUTO
                        // Plain and referenced CO Auto share one section, and the source value is
                        // chosen by comparing measType.
                        case REPORT_LIST_ENUM.REPORT_LIST_COAUTO:
                        case REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2:
                            m64 gasCOAuto;
                            // The referenced value is swapped for Ref0 whenever UnitGasEnergy is
                            // true, and a present referenced value has its alarm cleared.
                            if (measType == (byte)REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2)
                            {
                                gasCOAuto = new m64(calc.M64GasCOAutoRefO2);
                                if (DataStructsFunctions.UnitGasEnergy(gasCOAuto, cfg5))
                                {
                                    gasCOAuto = new m64(calc.M64GasCOAutoRef0);
                                }
                                if (gasCOAuto.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                                {
                                    gasCOAuto.Alarm = false;
                                }
                            }
                            else
                            {
                                // The plain value comes from the analysis, and is swapped for Ref0
                                // only when it is OK and UnitGasEnergy is true, matching the plain
                                // NOx rule.
                                gasCOAuto = new m64(analysis.GasCOAuto);
                                if (gasCOAuto.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                                {
                                    if (gasCOAuto.Status == MEAS_STATUS_ENUM.MEAS_OK && DataStructsFunctions.UnitGasEnergy(gasCOAuto, cfg5))
                                    {
                                        gasCOAuto = new m64(calc.M64GasCOAutoRef0);
                                    }
                                }
                            }

                            // Both branches meet here; only present values are unit-converted,
                            // with the same Fuel cast as NOx.
                            if (gasCOAuto.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                gasCOAuto = DataStructsFunctions.UnitConvGas(gasCOAuto, (Fuel)fuel, cfg5);
                            }
                            alarmed = gasCOAuto.Alarm;
                            valueStr = gasCOAuto.ToString();
                            break;

                        #endregion
                        // Flow rate is formatted without a presence check or unit conversion.
                        case REPORT_LIST_ENUM.REPORT_LIST_FlowRate:
                            m64 m64FlowRate = new m64(analysis.FlowRate);
                            alarmed = m64FlowRate.Alarm;
                            valueStr = m64FlowRate.ToString();
                            break;
                        // The P.I. value is converted only when present, through the CO conversion
                        // with the engine efficiency from cfg5.
                        case REPORT_LIST_ENUM.REPORT_LIST_PI:
                            m64 mPI = new m64(calc.M64PI);
                            if (mPI.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                // The unit is chosen by the value's type: COIR readings use
                                // UnitCOIR, which requires cfg5 to be a K2Configuration5 or the
                                // cast throws, and all other types use UnitCO.
                                mPI = DataStructsFunctions.UnitConv_CO(mPI, (Fuel)fuel, (mPI.Type == MEAS_TYPE_ENUM.TYPE_COIR) ? ((K2Configuration5)cfg5).UnitCOIR : cfg5.UnitCO, cfg5.EngineEfficiency);
                            }
                            alarmed = mPI.Alarm;
                            valueStr = mPI.ToString();
                            break;

                        // Same source order and fallback as the Pgas case above, so both bytes
                        // show the same reading.
                        case REPORT_LIST_ENUM.REPORT_LIST_P:
                            valueStr = LangConsts.DEFAULT_VALUE;
                            m64 mPhigh1 = new m64(analysis.Pressure.P);
                            m64 mP1 = new m64(analysis.Pgas);
                            if (mPhigh1.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                alarmed = mPhigh1.Alarm;
                                valueStr = DataStructsFunctions.UnitConv_P(mPhigh1, cfg5.UnitP).ToString();
                            }
                            else
                                if (mP1.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                alarmed = mP1.Alarm;
                                valueStr = DataStructsFunctions.UnitConv_P(mP1, cfg5.UnitP).ToString();
                            }
                            break;

                        // NOx ppm is formatted raw, with no energy swap or unit conversion, and
                        // its alarm is taken from the calculation structure rather than from the
                        // m64.
                        case REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm:
                            alarmed = calc._calc.gasNOx.Alarmed;
                            valueStr = calc.M64GasNOx.ToString();
                            break;

                        // The referenced ppm value is likewise formatted raw, with the alarm taken
                        // from the referenced NOx entry of the calculation structure.
                        case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm:
                            alarmed = calc._calc.gasNOx_refO2.Alarmed;
                            valueStr = calc.M64GasNOxRefO2.ToString();
                            break;
                        // Carbon content reads its alarm from the calculation structure and its
                        // text from M64CarbonTenor.
                        case REPORT_LIST_ENUM.REPORT_LIST_Carbon_Content:
                            alarmed = calc._calc.CarbonContent.Alarmed;
                            valueStr = calc.M64CarbonTenor.ToString();
                            break;
                        default:
                            break;
                    }
                }
            }
            // Single exit: the placeholder unless a case above replaced it.
            return valueStr;
        }

        /// <summary>
        /// Builds a memory slot holding exactly one new K2Sample made from a live snapshot, stamped
        /// with the given date and optional number and notes, so it can be used where stored
        /// samples are expected.
        /// </summary>
        public override MemorySlotLib ConvertSnapToMemory(DataOutput dt, DateTime sampleDate, ushort? sampleNumber, AnalyzerData aData, string notes = null)
        {
            // The slot starts from what aData.FromEmpty returns and is tagged with the current
            // fuel number truncated to a byte.
            MemorySlotLib memSlotLib = aData.FromEmpty();
            memSlotLib.FuelIndex = (byte)aData.FuelCurrent.Number;
            // The sample is built over a fresh 1024-byte buffer; the analysis and calculation are
            // then taken from the snapshot, and any field not set below keeps the value the new
            // sample starts with.
            MemorySlotSampleLib memSlotSampleLib = (MemorySlotSampleLib)new K2Sample(new byte[1024]);

            (memSlotSampleLib as Sample).Analysis = dt.Analysis;
            (memSlotSampleLib as Sample).Calculation = dt.Calculation;

            // The type test on the nullable value is true only when it has a value, so a null
            // number leaves the sample's own default number.
            if (sampleNumber is ushort)
                memSlotSampleLib.Number = (ushort)sampleNumber;

            (memSlotSampleLib as K2Sample).ProbeSwitchLine1 = (dt.DataloggerSample.statuses & DL_STATUSES_ENUM.L1_STATUS) == DL_STATUSES_ENUM.L1_STATUS;
            (memSlotSampleLib as K2Sample).ProbeSwitchLine2 = (dt.DataloggerSample.statuses & DL_STATUSES_ENUM.L2_STATUS) == DL_STATUSES_ENUM.L2_STATUS;

            memSlotSampleLib.Notes = notes;

            // The analysis is read out, dated and assigned back, so the sample holds the dated
            // analysis whether the property hands out a reference or a copy.
            Analysis analysis = (memSlotSampleLib as Sample).Analysis;
            DataStructs.DATE date;
            // The year is stored in one byte as an offset from 2000, so year 2000 plus n stores n;
            // the other fields fit a byte directly. All six fields are set because the local
            // struct must be fully assigned before it is used.
            date.yer = (byte)(sampleDate.Year - 2000);
            date.mth = (byte)(sampleDate.Month);
            date.day = (byte)(sampleDate.Day);
            date.sec = (byte)(sampleDate.Second);
            date.min = (byte)(sampleDate.Minute);
            date.hrs = (byte)(sampleDate.Hour);
            analysis.Date = date;
            (memSlotSampleLib as Sample).Analysis = analysis;

            // The sample is appended to the slot's Samples list, and the slot is returned with
            // this one added sample.
            memSlotLib.Samples.Add(memSlotSampleLib);

            return memSlotLib;
        }

        /// <summary>
        /// Adds the draft section to the report when a draft pressure reading is present: a heading
        /// row, the pressure difference, and, for dealers other than the one tested below, the
        /// draft temperature and an optional compensated pressure.
        /// </summary>
        protected override void bindDraft(MemorySlotSampleLib sampleLib, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
        {
            if (sampleLib is Sample)
            {
                Sample sampleData = sampleLib as Sample;
                if (sampleData != null && rd != null)
                {
                    m64 mDP = new m64(sampleData.Analysis.Draft.P);
                    m64 mDPTemp = new m64(sampleData.Analysis.Draft.T);
                    m64 mDPCompensated = new m64(sampleData.Analysis.Draft.Pcomp);

                    // At most four rows are written (heading, pressure, temperature, compensated),
                    // matching the four rows allocated; unused cells stay null. Columns are tag,
                    // label, unit and value.
                    string[,] divmValues = new string[4, 4];
                    int j = 0;

                    // Without a present pressure nothing is added, even if the temperature or
                    // compensated values exist.
                    if (mDP.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                    {
                        // The heading row carries only a tag and label, with no unit or value.
                        divmValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_DRAFT;
                        divmValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Draft");

                        j++;

                        divmValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_P_DIFF;
                        divmValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Diff. Pressure");

                        // Same guarded unit lookup as GetMU: a failing table index leaves the unit
                        // empty rather than aborting the section.
                        string muModifiers = "";
                        try
                        {
                            muModifiers = DataStructs.MU_PRESSURE[(byte)cfg5.UnitPDraft];
                        }
                        catch { }

                        divmValues[j, ReportData.MU_COLUMN_INDEX] = muModifiers;
                        // The value column is MU_COLUMN_INDEX + 1, so the grid's four columns
                        // assume the unit sits just before the value.
                        divmValues[j, ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_P(mDP, cfg5.UnitPDraft).ToString();

                        j++;
                        // A null Dealer compares unequal to the tested value, so with no dealer
                        // set the temperature and compensated rows are included.
                        if ((Dealer != DEALER_ENUM.DEALER_GALRELIA_AMERICAS) == true)
                        {
                            divmValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_T_FLUE;
                            divmValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("T. flue");
                            divmValues[j, ReportData.MU_COLUMN_INDEX] = K2DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5);
                            divmValues[j, ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_T(mDPTemp, cfg5.UnitT).ToString();

                            j++;

                            // The compensated row is added only when that reading is present,
                            // repeating the guarded unit lookup.
                            if (mDPCompensated.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                divmValues[j, ReportData.TAG_COLUMN_INDEX] = "DraftComp";
                                divmValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Diff. Pressure") + " " + LanguageManager.Instance.GetTranslation("Compensated");

                                muModifiers = "";
                                try
                                {
                                    muModifiers = DataStructs.MU_PRESSURE[(byte)cfg5.UnitPDraft];
                                }
                                catch { }

                                divmValues[j, ReportData.MU_COLUMN_INDEX] = muModifiers;
                                divmValues[j, ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_P(mDPCompensated, cfg5.UnitPDraft).ToString();

                                j++;
                            }
                        }
                        // The grid is appended whole, including any trailing empty rows.
                        rd.PlantMeasures.Add(divmValues);
                    }

                }
            }
        }

        /// <summary>
        /// Adds the temperature section when a flow temperature is present: a heading row, then the
        /// flow reading, and the return and difference readings when each is present.
        /// </summary>
        protected override void bindTemperature(MemorySlotSampleLib sampleLib, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
        {
            if (sampleLib is Sample)
            {
                Sample sampleData = sampleLib as Sample;
                if (sampleData != null && rd != null)
                {
                    m64 mTflow = new m64(sampleData.Analysis.Temperature.Tflow);
                    m64 mTcoll = new m64(sampleData.Analysis.Temperature.Treturn);
                    m64 mTdiff = new m64(sampleData.Analysis.Temperature.Tdiff);

                    // Four rows are the maximum here: heading, flow, return and difference.
                    string[,] termoValues = new string[4, 4];
                    int j = 0;

                    // The whole section depends on Tflow; return and difference readings alone add
                    // nothing.
                    if (mTflow.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                    {
                        // The heading row uses the air-temperature tag and an "Air Sensor" caption
                        // but holds no unit or value.
                        termoValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_T_AIR;
                        termoValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("T. Air Sensor");

                        j++;

                        // The Tflow reading is written under the flue tag and "T. flue" caption.
                        termoValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_T_FLUE;
                        termoValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("T. flue");
                        termoValues[j, ReportData.MU_COLUMN_INDEX] = K2DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5);
                        termoValues[j, ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_T(mTflow, cfg5.UnitT).ToString();

                        j++;

                        // Treturn is shown under the flow tag and "T. Flow" caption, so tag names
                        // do not match the analysis field names here.
                        if (mTcoll.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            termoValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_T_FLOW;
                            termoValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("T. Flow");
                            termoValues[j, ReportData.MU_COLUMN_INDEX] = K2DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5);
                            termoValues[j, ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_T(mTcoll, cfg5.UnitT).ToString();

                            j++;
                        }
                        // The difference is converted with UnitConv_T, not the UnitConv_dT used
                        // for the dT measure in GetValue.
                        if (mTdiff.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            termoValues[j, ReportData.TAG_COLUMN_INDEX] = "Tdiff";
                            termoValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Delta T");
                            termoValues[j, ReportData.MU_COLUMN_INDEX] = K2DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5);
                            termoValues[j, ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_T(mTdiff, cfg5.UnitT).ToString();
                        }
                        // The row counter is not advanced after the last row because nothing
                        // follows it.
                        rd.PlantMeasures.Add(termoValues);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a two-row pressure section, a heading plus the sensor pressure in the configured
        /// unit, only when that pressure is present.
        /// </summary>
        protected override void bindPressure(MemorySlotSampleLib sampleLib, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
        {
            if (sampleLib is Sample)
            {
                Sample sampleData = sampleLib as Sample;
                if (sampleData != null && rd != null)
                {
                    m64 mDT = new m64(sampleData.Analysis.Pressure.P);
                    // Two rows exactly: heading and pressure.
                    string[,] divmValues = new string[2, 4];
                    int j = 0;

                    if (mDT.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                    {
                        divmValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_PGAS;
                        divmValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Pgas");

                        j++;

                        divmValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_PRESSURE;
                        divmValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Pressure");
                        divmValues[j, ReportData.MU_COLUMN_INDEX] = K2DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_P_HIGH, cfg5);
                        divmValues[j, ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_P(mDT, cfg5.UnitP).ToString();

                        rd.PlantMeasures.Add(divmValues);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the Pitot section when a velocity is present: heading, velocity, gas kind, density,
        /// diameter, duct temperature and K factor, filling all seven allocated rows.
        /// </summary>
        protected override void bindVelocity(MemorySlotSampleLib sampleLib, ReportData rd, Configuration5 cfg5, byte altitudeMu, List<J1MeasLabel> j1Meas)
        {
            if (sampleLib is Sample)
            {
                Sample sampleData = sampleLib as Sample;
                if (sampleData != null && rd != null)
                {
                    m64 mdT = new m64(sampleData.Analysis.Pitot.v);
                    m64 mrho = new m64(sampleData.Analysis.Pitot.Rho);
                    m64 mtemPitot = new m64(sampleData.Analysis.Pitot.T);

                    // Seven rows, each written once in order, so every row of this grid is filled.
                    string[,] pitotValues = new string[7, 4];
                    int j = 0;

                    if (mdT.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                    {
                        // A null configuration aborts after the presence check, so the section is
                        // silently left out.
                        if (cfg5 == null)
                            return;

                        pitotValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_VELCOLITY;
                        pitotValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Velocity");

                        j++;

                        pitotValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_VELCOLITY_GAS;
                        pitotValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Velocity");
                        pitotValues[j, ReportData.MU_COLUMN_INDEX] = K2DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_VELOCITY_GAS, cfg5);
                        pitotValues[j, ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_Velocity(mdT, cfg5.PitotUnit).ToString();

                        j++;

                        pitotValues[j, ReportData.TAG_COLUMN_INDEX] = "PitotGas";
                        pitotValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Gas");
                        // A gas code of 0 is shown as air and every other code as flue gas; the
                        // same test picks the temperature caption further down.
                        if (sampleData.Analysis.Pitot.gas == 0)
                        {
                            pitotValues[j, ReportData.MU_COLUMN_INDEX + 1] = LanguageManager.Instance.GetTranslation("Air");
                        }
                        else
                            pitotValues[j, ReportData.MU_COLUMN_INDEX + 1] = LanguageManager.Instance.GetTranslation("Flue gas");

                        j++;

                        pitotValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_AIR_DENSITY;
                        pitotValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Density_air");
                        // Density always uses entry 0 of the density unit table and is formatted
                        // without conversion.
                        pitotValues[j, ReportData.MU_COLUMN_INDEX] = DataStructs.MU_DENSITY[0];
                        pitotValues[j, ReportData.MU_COLUMN_INDEX + 1] = mrho.ToString();

                        j++;

                        pitotValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_DIAMETER;
                        pitotValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Diameter_Flue");
                        // The unit text comes from the altitude unit selected by altitudeMu, which
                        // also picks the conversion factor below.
                        pitotValues[j, ReportData.MU_COLUMN_INDEX] = DataStructsFunctions.AltitudeUnitS(altitudeMu);
                        ushort diametro = 0;
                        try
                        {
                            // The stored altitude field is scaled by the factor for altitudeMu;
                            // the decimal-to-ushort cast throws OverflowException when the result
                            // is outside 0 to 65535, and a bad index also throws, and either
                            // leaves 0.
                            diametro = (ushort)(((decimal)(sampleData.Analysis.Pitot.altitude)) * Conversions.Unit_Altitude.conv[altitudeMu]);
                            // For unit 1 the value is rounded to the nearest hundred with
                            // Math.Round's default to-even rule, so 1234 gives 1200 and 1250 gives
                            // 1200.
                            if (altitudeMu == 1)
                                diametro = (ushort)(System.Math.Round(diametro / 100.0, 0) * 100);
                        }
                        catch { }
                        // The diameter is shown as a whole number, since the ushort drops any
                        // fraction.
                        pitotValues[j, ReportData.MU_COLUMN_INDEX + 1] = diametro.ToString();

                        j++;

                        pitotValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_T_PITOT;
                        if (sampleData.Analysis.Pitot.gas == 0)
                        {
                            pitotValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Temperature_duct");
                        }
                        else
                            pitotValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Flue_temp");

                        pitotValues[j, ReportData.MU_COLUMN_INDEX] = K2DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5);
                        pitotValues[j, ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_T(mtemPitot, cfg5.UnitT).ToString();

                        j++;

                        pitotValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_KPITOT;
                        pitotValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Factor K");
                        // The stored K is scaled by ten to the minus three, so 850 becomes 0.850,
                        // formatted with the current thread culture.
                        pitotValues[j, ReportData.MU_COLUMN_INDEX + 1] = ((decimal)sampleData.Analysis.Pitot.K * (decimal)System.Math.Pow(10, -3)).ToString();

                        rd.PlantMeasures.Add(pitotValues);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the tightness test section when its P1 pressure is present. Rows are written in a
        /// fixed order, with the gas-only rows and the volume row included depending on the test
        /// type.
        /// </summary>
        protected override void bindTightness(MemorySlotSampleLib sampleLib, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
        {
            if (sampleLib is Sample)
            {
                Sample sampleData = sampleLib as Sample;
                if (sampleData != null)
                {
                    // The structure is copied to a local because Tightness takes it by ref.
                    DataStructs.TIGHTNESS tightness = sampleData.Analysis.Tightness;
                    Tightness tight = new Tightness(ref tightness);

                    // Sixteen rows is the maximum reachable: six fixed leading rows, three gas
                    // rows, volume, three pressures, two leakage rows and the result.
                    string[,] tightValues = new string[16, 4];
                    int j = 0;

                    // Presence of P1 decides the whole section; unlike the other bind methods rd
                    // is used without a null test.
                    if (tight.M64P1.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                    {
                        tightValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_TIGHT_STATUS;
                        tightValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Tightness status");

                        j++;

                        tightValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_TIGHT_REGULATION;
                        tightValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Technical regulation");
                        tightValues[j, ReportData.MU_COLUMN_INDEX + 1] = tight.RegulationIsoName;

                        j++;

                        tightValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_DATE;
                        tightValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Date");
                        tightValues[j, ReportData.MU_COLUMN_INDEX + 1] = tight.Date.ToDateTime().ToShortDateString(LanguageManager.Instance.Culture.Name);

                        j++;

                        tightValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_TIME;
                        tightValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Time");
                        tightValues[j, ReportData.MU_COLUMN_INDEX + 1] = tight.Date.ToDateTime().ToLongTimeString(LanguageManager.Instance.Culture.Name);

                        j++;

                        // The stabilization row shows elapsed time, StabTime minus StabCountdown,
                        // so 300 and 120 give 180 seconds, converted by SecondsToDate and shown as
                        // a long time string.
                        tightValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_TIME_TIGHT_STAB;
                        tightValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Stabilization Countdown");
                        // The difference is cast to UInt16 before conversion to a time of day.
                        DataStructs.DATE ts =
                            DataStructsFunctions.SecondsToDate((UInt16)(tight.StabTime - tight.StabCountdown));
                        tightValues[j, ReportData.MU_COLUMN_INDEX + 1] = ts.ToDateTime().ToLongTimeString(LanguageManager.Instance.Culture.Name);

                        j++;

                        tightValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_TIME_TIGHT_TEST;
                        tightValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Test Countdown");
                        DataStructs.DATE tt =
                            DataStructsFunctions.SecondsToDate((UInt16)(tight.TestTime - tight.TestCountdown));
                        tightValues[j, ReportData.MU_COLUMN_INDEX + 1] = tt.ToDateTime().ToLongTimeString(LanguageManager.Instance.Culture.Name);

                        j++;


                        // The combustible, test gas and plant rows appear only for the two LP gas
                        // test types.
                        if (tight.Type == (byte)TIGHTNESS_TYPE_ENUM.TIGHTNESS_TYPE_GAS_LP ||
                            tight.Type == (byte)TIGHTNESS_TYPE_ENUM.TIGHTNESS_TYPE_GAS_LP_EXC_AIR)
                        {
                            tightValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_TIGHT_STAB_COMB;
                            tightValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Combustble");
                            tightValues[j, ReportData.MU_COLUMN_INDEX + 1] = tight.GasCombToString;

                            j++;

                            tightValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_TIGHT_TEST_COMB;
                            tightValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Gas used");
                            tightValues[j, ReportData.MU_COLUMN_INDEX + 1] = tight.GasTestToString;

                            j++;

                            tightValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_TIGHT_PLANT;
                            tightValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[1343];
                            // The plant row shows one of two indexed translations for the external
                            // and internal values and is blank for any other plant value.
                            tightValues[j, ReportData.MU_COLUMN_INDEX + 1] = tight.Plant == TIGHTNESS_PLANT_ENUM.TIGHTNESS_PLANT_EXT ? LanguageManager.Instance[1345] : tight.Plant == TIGHTNESS_PLANT_ENUM.TIGHTNESS_PLANT_INT ? LanguageManager.Instance[1344] : "";

                            j++;
                        }

                        // The volume row is skipped for type 6; types 3, 4 and 5 take volume unit
                        // 1 and all others unit 0.
                        if (tight.Type != 6)
                        {
                            tightValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_TIGHT_VOL_TEST;
                            tightValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Plant volume");
                            if (tight.Type == 3 || tight.Type == 4 || tight.Type == 5)
                                tightValues[j, ReportData.MU_COLUMN_INDEX] = DataStructs.MU_VOLUME[1];
                            else
                                tightValues[j, ReportData.MU_COLUMN_INDEX] = DataStructs.MU_VOLUME[0];
                            tightValues[j, ReportData.MU_COLUMN_INDEX + 1] = tight.VolumeToString;

                            j++;
                        }

                        // P1, P2 and the difference always appear, each converted to the
                        // configured pressure unit under the high-pressure unit label.
                        tightValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_TIGHT_P1;
                        tightValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Pressure P1");
                        tightValues[j, ReportData.MU_COLUMN_INDEX] = K2DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_P_HIGH, cfg5);
                        tightValues[j, ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_P(tight.M64P1, cfg5.UnitP).ToString();

                        j++;

                        tightValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_TIGHT_P2;
                        tightValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Pressure P2");
                        tightValues[j, ReportData.MU_COLUMN_INDEX] = K2DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_P_HIGH, cfg5);
                        tightValues[j, ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_P(tight.M64P2, cfg5.UnitP).ToString();

                        j++;

                        tightValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_TIGHT_DP;
                        tightValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Diff. Pressure");
                        tightValues[j, ReportData.MU_COLUMN_INDEX] = K2DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_P_HIGH, cfg5);
                        tightValues[j, ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_P(tight.M64DP, cfg5.UnitP).ToString();

                        j++;

                        // Observed and target leakage rows are again limited to the two LP gas
                        // types and use tightness unit 0.
                        if (tight.Type == (byte)TIGHTNESS_TYPE_ENUM.TIGHTNESS_TYPE_GAS_LP ||
                            tight.Type == (byte)TIGHTNESS_TYPE_ENUM.TIGHTNESS_TYPE_GAS_LP_EXC_AIR)
                        {
                            tightValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_TIGHT_Q;
                            tightValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Observed Leakage");
                            tightValues[j, ReportData.MU_COLUMN_INDEX] = DataStructs.MU_TIGHTNESS[0];
                            tightValues[j, ReportData.MU_COLUMN_INDEX + 1] = tight.M64Qtest.ToString();

                            j++;

                            tightValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_TIGHT_QREF;
                            tightValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Target Leakage");
                            tightValues[j, ReportData.MU_COLUMN_INDEX] = DataStructs.MU_TIGHTNESS[0];
                            tightValues[j, ReportData.MU_COLUMN_INDEX + 1] = tight.M64QRef.ToString();

                            j++;
                        }

                        // The result row is written last; the counter is not advanced after it.
                        tightValues[j, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_TIGHT_RESULT;
                        tightValues[j, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("Result");
                        tightValues[j, ReportData.MU_COLUMN_INDEX + 1] = tight.ResultToString;

                        // Added only inside the P1 check, so an absent P1 leaves the section out
                        // entirely.
                        rd.PlantMeasures.Add(tightValues);
                    }
                }
            }
        }

        /// <summary>
        /// Overridden with an empty body, so no ventilation section is added for this analyzer.
        /// </summary>
        protected override void bindVentilation(MemorySlotSampleLib sampleLib, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
        {

        }

        /// <summary>
        /// Also empty, so no separate gas-pressure section is added; the pressure section comes
        /// from bindPressure.
        /// </summary>
        protected override void bindPGas(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
        {

        }
    }
}
