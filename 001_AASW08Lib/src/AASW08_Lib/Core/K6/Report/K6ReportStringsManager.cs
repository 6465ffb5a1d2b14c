/*
 * Turns stored K6 analyzer samples into report text. For one report code, a byte read as
 * REPORT_LIST_ENUM, GetTag, GetLabel, GetMU and GetValue give the tag, the translated label, the
 * unit and the formatted value, so a caller passes the same byte to all four. GetLabel calls GetMU
 * to build the labels of the _ppm codes. The bind methods each read one group of measures from a
 * Sample's Analysis and add a grid of strings to rd.PlantMeasures. ConvertSnapToMemory wraps a
 * live snapshot into a memory slot. Labels and the draft grid depend on the inherited Dealer
 * value, and all text comes from the LanguageManager.Instance singleton.
 */
using System;
using System.Collections.Generic;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K1.Data.Analyzer;
using AASW08_Lib.Core.K6.Data.Analyzer;
using MITEVEX.Lang;

namespace AASW08_Lib.Core.K6.Report
{
    /// <summary>
    /// Report strings for K6 samples. Each getter casts its byte argument to REPORT_LIST_ENUM and
    /// switches on it, so a byte with no matching case falls through and gives the method's
    /// default: an empty string for tag, label and unit, and LangConsts.DEFAULT_VALUE with alarmed
    /// false for the value. The dealer passed to the constructor goes to the base class and is read
    /// back through Dealer.
    /// </summary>
    public class K6ReportStringsManager : AASW08_Lib.Core.Report.ReportStringsManager
    {
        // ==================================== Constructors =============================
        public K6ReportStringsManager(DEALER_ENUM? dealer) : base(dealer) { }

        // ======== Overrides Methods ================

        public override string GetTag(byte measType, AASW08_Lib.Core.Report.J1MeasLabel j1Meas = null)
        {
            // Tags need no configuration. Each code maps one-to-one to a tag constant of the base
            // class, and j1Meas is not read. A code without a case returns this empty string.
            string res = "";
            switch ((REPORT_LIST_ENUM)measType)
            {
                case REPORT_LIST_ENUM.REPORT_LIST_GasO2:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_02_PERC;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_GasCO2:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_C02_PERC;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Lambda:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_LAMBDA;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_ExcAir:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_AIRXS;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Tflue:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_T_FLUE;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Tair:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_T_AIR;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_dT:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_T_DT;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Qs:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_QS;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Es:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_ES;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Ec:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_EC;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Et:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_ET;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_QSHHV;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_QTHHV;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Es_HHV:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_ESHHV;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_ECHHV;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Et_HHV:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_ETHHV;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_GAS_1;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_GAS_1_PPM;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_GAS_2;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_GAS_2_PPM;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_GAS_3;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_GAS_3_PPM;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_GAS_4;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_GAS_4_PPM;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_GAS_5;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_GAS_5_PPM;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_GAS_6;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_GAS_6_PPM;
                    break;
                // The six gas slots, plain, _ppm and RefO2 alike, get tags fixed by slot number,
                // so the tag does not change with the gas set up in that slot. The configured gas
                // shows up only in GetLabel and GetMU.
                case REPORT_LIST_ENUM.REPORT_LIST_NOx:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_GASNOX;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_GAS_1_REF;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_GAS_1_REF_PPM;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_GAS_2_REF;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_GAS_2_REF_PPM;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_GAS_3_REF;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_GAS_3_REF_PPM;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_GAS_4_REF;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_GAS_4_REF_PPM;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_GAS_5_REF;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_GAS_5_REF_PPM;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_GAS_6_REF;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_GAS_6_REF_PPM;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_GASNOXREFO2;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Draft:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_DRAFT;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Smoke:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_SMOKE_1;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_COmax:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_CO_MAX;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Tflow:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_T_FLOW;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Pgas:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_P_GAS;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Pitot:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_PITOT;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_ThermalPower:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_THERMAL_POWER;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_I_ion:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_I_ION;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_PI:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_PI;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_COAUTO:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_CO_AUTO;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_CO_AUTO_REFO2;
                    break;


                // These four codes have their own tag constants, separate from TAG_P_GAS and
                // TAG_GASNOX used above for Pgas and NOx. Their values in GetValue come partly
                // from the same sources.
                case REPORT_LIST_ENUM.REPORT_LIST_P:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_P_GAS_SNIFFING;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_NOX_SNIFFING;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_NOX_REF_SNIFFING;
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_CO_EXT:
                    res = AASW08_Lib.Core.Report.ReportStringsManager.TAG_CO_EXTERNAL;
                    break;
            }
            return res;
        }

        public override string GetLabel(byte reportListEnum, AASW08_Lib.Core.Data.Analyzer.Configuration5 cfg5, List<AASW08_Lib.Core.Data.Analyzer.SensorLib> sensors, K1AnalyzerData k1AData = null, AASW08_Lib.Core.Report.J1MeasLabel j1Meas = null)
        {
            // Every label lookup is skipped when cfg5 is null, so then every code returns an empty
            // label, even codes whose label does not read cfg5, such as Lambda. Of the optional
            // arguments, only sensors is used, and only by GetGasLabel. k1AData and j1Meas are not
            // read.
            string res = "";
            if (cfg5 != null)
            {
                switch ((REPORT_LIST_ENUM)reportListEnum)
                {
                    case REPORT_LIST_ENUM.REPORT_LIST_GasO2:
                    case REPORT_LIST_ENUM.REPORT_LIST_GasCO2:
                    case REPORT_LIST_ENUM.REPORT_LIST_Lambda:
                        // This is the default label scheme. The translation key is 1800 plus the
                        // raw code byte, written as a decimal string. A code byte of 2 gives key
                        // "1802", so changing enum values changes which translation appears for
                        // these codes.
                        res = LanguageManager.Instance.GetTranslation((1800 + reportListEnum).ToString());
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_ExcAir:
                        // For the one dealer value tested here, the excess-air label comes from a
                        // fixed key. Every other dealer, and a null dealer, uses the 1800-offset
                        // key.
                        if (Dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
                        {
                            res = LanguageManager.Instance.GetTranslation("7126");
                        }
                        else
                        {
                            res = LanguageManager.Instance.GetTranslation((1800 + reportListEnum).ToString());
                        }
                        break;

                    case REPORT_LIST_ENUM.REPORT_LIST_Tflue:
                    case REPORT_LIST_ENUM.REPORT_LIST_Tair:
                    case REPORT_LIST_ENUM.REPORT_LIST_dT:
                        res = LanguageManager.Instance.GetTranslation((1800 + reportListEnum).ToString());
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Es:
                    case REPORT_LIST_ENUM.REPORT_LIST_Qs:
                    case REPORT_LIST_ENUM.REPORT_LIST_Ec:
                    case REPORT_LIST_ENUM.REPORT_LIST_Et:
                        if (Dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
                        {
                            // For this dealer the key comes from casting 2812 + code - 8 to the
                            // explicitly qualified Core.Data.Analyzer.REPORT_LIST_ENUM and calling
                            // ToString. Enum.ToString gives the member name when that value is
                            // defined and the plain number otherwise. A code byte of 10 gives the
                            // cast value 2814.
                            res = LanguageManager.Instance.GetTranslation(((Core.Data.Analyzer.REPORT_LIST_ENUM)(2812 + reportListEnum - 8)).ToString());
                            // A space and the translation of key 7127 are appended, so this
                            // dealer's label for Es, Qs, Ec and Et joins two translations. Other
                            // dealers get the bare offset-key label.
                            res += " " + LanguageManager.Instance.GetTranslation("7127") + ")";
                        }
                        else
                        {
                            res = LanguageManager.Instance.GetTranslation((1800 + reportListEnum).ToString());
                        }
                        break;

                    case REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV:
                    case REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV:
                    case REPORT_LIST_ENUM.REPORT_LIST_Es_HHV:
                    case REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV:
                    case REPORT_LIST_ENUM.REPORT_LIST_Et_HHV:
                        // The HHV codes invert the pattern above. This dealer gets the enum-name
                        // key with no suffix, while every other dealer gets the 1800-offset label
                        // followed by a space and the translation of key 7123.
                        if (Dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
                            res = LanguageManager.Instance.GetTranslation(((Core.Data.Analyzer.REPORT_LIST_ENUM)(2812 + reportListEnum - 8)).ToString());
                        else
                        {
                            res = LanguageManager.Instance.GetTranslation((1800 + reportListEnum).ToString());
                            res += " " + LanguageManager.Instance.GetTranslation("7123") + ")";
                        }
                        break;

                    case REPORT_LIST_ENUM.REPORT_LIST_Gas1:
                        // Plain gas slot labels come from GetGasLabel with the slot index, false
                        // for the non-reference variant, and cfg5 and sensors passed through
                        // unchanged.
                        res = GetGasLabel(Configuration5.GAS1_INDEX, false, cfg5, sensors);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm:
                        // Each _ppm variant appends a comma and the unit that GetMU gives for the
                        // same code. A gas label "X" with unit "U" becomes "X,U", with no space.
                        // GetMU sends the _ppm codes to F24GetMUGas with true as its third
                        // argument.
                        res = GetGasLabel(Configuration5.GAS1_INDEX, false, cfg5, sensors) + "," + GetMU(reportListEnum, cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas2:
                        res = GetGasLabel(Configuration5.GAS2_INDEX, false, cfg5, sensors);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm:
                        res = GetGasLabel(Configuration5.GAS2_INDEX, false, cfg5, sensors) + "," + GetMU(reportListEnum, cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas3:
                        res = GetGasLabel(Configuration5.GAS3_INDEX, false, cfg5, sensors);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm:
                        res = GetGasLabel(Configuration5.GAS3_INDEX, false, cfg5, sensors) + "," + GetMU(reportListEnum, cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas4:
                        res = GetGasLabel(Configuration5.GAS4_INDEX, false, cfg5, sensors);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm:
                        res = GetGasLabel(Configuration5.GAS4_INDEX, false, cfg5, sensors) + "," + GetMU(reportListEnum, cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas5:
                        res = GetGasLabel(Configuration5.GAS5_INDEX, false, cfg5, sensors);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm:
                        res = GetGasLabel(Configuration5.GAS5_INDEX, false, cfg5, sensors) + "," + GetMU(reportListEnum, cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas6:
                        res = GetGasLabel(Configuration5.GAS6_INDEX, false, cfg5, sensors);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm:
                        res = GetGasLabel(Configuration5.GAS6_INDEX, false, cfg5, sensors) + "," + GetMU(reportListEnum, cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_NOx:
                        // NOx is not one of the numbered slots, so its label uses the 1800-offset
                        // key and does not depend on sensors.
                        res = LanguageManager.Instance.GetTranslation((1800 + reportListEnum).ToString());
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2:
                        // Reference-O2 slots make the same GetGasLabel call with true as the
                        // second argument. Their _ppm variants append the comma and unit in the
                        // same way as the plain slots.
                        res = GetGasLabel(Configuration5.GAS1_INDEX, true, cfg5, sensors);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm:
                        res = GetGasLabel(Configuration5.GAS1_INDEX, true, cfg5, sensors) + "," + GetMU(reportListEnum, cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2:
                        res = GetGasLabel(Configuration5.GAS2_INDEX, true, cfg5, sensors);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm:
                        res = GetGasLabel(Configuration5.GAS2_INDEX, true, cfg5, sensors) + "," + GetMU(reportListEnum, cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2:
                        res = GetGasLabel(Configuration5.GAS3_INDEX, true, cfg5, sensors);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm:
                        res = GetGasLabel(Configuration5.GAS3_INDEX, true, cfg5, sensors) + "," + GetMU(reportListEnum, cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2:
                        res = GetGasLabel(Configuration5.GAS4_INDEX, true, cfg5, sensors);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm:
                        res = GetGasLabel(Configuration5.GAS4_INDEX, true, cfg5, sensors) + "," + GetMU(reportListEnum, cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2:
                        res = GetGasLabel(Configuration5.GAS5_INDEX, true, cfg5, sensors);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm:
                        res = GetGasLabel(Configuration5.GAS5_INDEX, true, cfg5, sensors) + "," + GetMU(reportListEnum, cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2:
                        res = GetGasLabel(Configuration5.GAS6_INDEX, true, cfg5, sensors);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm:
                        res = GetGasLabel(Configuration5.GAS6_INDEX, true, cfg5, sensors) + "," + GetMU(reportListEnum, cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2:
                        // The NOx reference label appends cfg5.RefO2NOxDec formatted with "G2"
                        // under the invariant culture, plus a percent sign, so the decimal point
                        // is a dot in every UI language. G2 keeps at most two significant digits:
                        // 3.5 prints as "3.5%" and 15 as "15%".
                        res = LanguageManager.Instance.GetTranslation("1140") + " " + cfg5.RefO2NOxDec.ToString("G2", System.Globalization.CultureInfo.InvariantCulture) + "%";
                        break;

                    case REPORT_LIST_ENUM.REPORT_LIST_Smoke:
                    case REPORT_LIST_ENUM.REPORT_LIST_Draft:
                    case REPORT_LIST_ENUM.REPORT_LIST_COmax:
                    case REPORT_LIST_ENUM.REPORT_LIST_Tflow:
                    case REPORT_LIST_ENUM.REPORT_LIST_Pgas:
                        res = LanguageManager.Instance.GetTranslation((1800 + reportListEnum).ToString());
                        break;


                    case REPORT_LIST_ENUM.REPORT_LIST_Pitot:
                        // From Pitot on, each code uses its own fixed translation key instead of
                        // the 1800 offset. Moving these enum values does not change their labels.
                        res = LanguageManager.Instance.GetTranslation("1865");
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_ThermalPower:
                        res = LanguageManager.Instance.GetTranslation("1947");
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_I_ion:
                        res = LanguageManager.Instance.GetTranslation("1923");
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_PI:
                        res = LanguageManager.Instance.GetTranslation("1895");
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_COAUTO:
                        res = LanguageManager.Instance.GetTranslation("1905");
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2:
                        // The CO auto reference label has the same form as the NOx one, but the
                        // number comes from cfg5.RefO2CO instead of RefO2NOxDec.
                        res = LanguageManager.Instance.GetTranslation("1905") + " " + cfg5.RefO2CO.ToString("G2", System.Globalization.CultureInfo.InvariantCulture) + "%";
                        break;

                    case REPORT_LIST_ENUM.REPORT_LIST_P:
                        res = LanguageManager.Instance.GetTranslation("2136");
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm:
                        res = LanguageManager.Instance.GetTranslation("2135");
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm:
                        // NOxRefO2_ppm reuses key 2135 from NOx_ppm and appends the NOx reference
                        // O2 from cfg5, so it shares its suffix with the REPORT_LIST_NOxRefO2
                        // label above.
                        res = LanguageManager.Instance.GetTranslation("2135") + " " + cfg5.RefO2NOxDec.ToString("G2", System.Globalization.CultureInfo.InvariantCulture) + "%";
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_CO_EXT:
                        res = LanguageManager.Instance.GetTranslation("2137");
                        break;
                }
            }
            return res;
        }

        public override string GetMU(byte measType, AASW08_Lib.Core.Data.Analyzer.Configuration5 cfg5, byte? analysesMUForJ1 = null, K1AnalyzerData k1AData = null)
        {
            // Units are looked up only when cfg5 is not null. When it is null, and for any code
            // without a case, the unit stays this empty string. analysesMUForJ1 and k1AData are
            // not read.
            string res = "";
            if (cfg5 != null)
            {
                switch ((REPORT_LIST_ENUM)measType)
                {
                    case REPORT_LIST_ENUM.REPORT_LIST_GasO2:
                    case REPORT_LIST_ENUM.REPORT_LIST_GasCO2:
                        // Translation key 550 is the unit for O2, CO2, ExcAir, PI and every
                        // efficiency and loss code below, so a change to that one translation
                        // changes them all.
                        res = LanguageManager.Instance.GetTranslation("550");
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Lambda:
                        // Lambda is reported without a unit.
                        res = "";
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_ExcAir:
                        res = LanguageManager.Instance.GetTranslation("550");
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Tflue:
                    case REPORT_LIST_ENUM.REPORT_LIST_Tair:
                    case REPORT_LIST_ENUM.REPORT_LIST_dT:
                        // Tflue, Tair and dT, and Tflow further down, all ask F24GetMUGas for the
                        // TYPE_T_TcK unit, so they change together if that mapping changes.
                        // GetValue converts the same readings with cfg5.UnitT.
                        res = K6DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5);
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
                        res = LanguageManager.Instance.GetTranslation("550");
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas1:
                        // Each plain slot asks cfg5.GetTypeGas for the measurement type set up in
                        // that slot, and F24GetMUGas turns it into a unit. The RefO2 variants
                        // below make the identical call, so for the same cfg5 a slot and its
                        // reference variant get the same unit.
                        res = K6DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS1_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas2:
                        res = K6DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS2_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas3:
                        res = K6DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS3_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas4:
                        res = K6DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS4_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas5:
                        res = K6DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS5_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas6:
                        res = K6DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS6_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_NOx:
                        // Both NOx codes, plain and reference, take the unit of TYPE_NO rather
                        // than a slot type.
                        res = K6DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_NO, cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2:
                        res = K6DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS1_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2:
                        res = K6DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS2_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2:
                        res = K6DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS3_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2:
                        res = K6DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS4_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2:
                        res = K6DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS5_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2:
                        res = K6DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS6_INDEX), cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2:
                        res = K6DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_NO, cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Draft:
                        try
                        {
                            // cfg5.UnitPDraft is cast to int and used as an index into
                            // MU_PRESSURE. A value outside the array throws
                            // IndexOutOfRangeException, which is caught here and leaves the unit
                            // empty.
                            res = DataStructs.MU_PRESSURE[(int)cfg5.UnitPDraft];
                        }
                        catch (Exception er)
                        {
                        }
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Smoke:
                        // Smoke has no unit, so the break leaves the empty string.
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_COmax:
                        // COmax and CO_EXT use the first standard concentration unit whatever cfg5
                        // holds. GetValue likewise returns their readings without unit conversion.
                        res = DataStructs.MU_STANDARD_CONCENTRATION[0];
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Tflow:
                        res = K6DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Pgas:
                        try
                        {
                            // Pgas indexes MU_PRESSURE with cfg5.UnitP, a different setting from
                            // the draft one above. An out-of-range index is caught the same way
                            // and gives an empty unit.
                            res = AASW08_Lib.Core.Data.Analyzer.DataStructs.MU_PRESSURE[(int)cfg5.UnitP];
                        }
                        catch (Exception er)
                        {
                        }
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Pitot:
                        // The pitot velocity unit comes from TYPE_VELOCITY_GAS. GetValue converts
                        // the speed with cfg5.PitotUnit.
                        res = K6DataStructsFunctions.F24GetMUGas(AASW08_Lib.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_VELOCITY_GAS, cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_ThermalPower:
                        // Thermal power has a fixed unit text from key 1951. GetValue prints the
                        // value with two decimals.
                        res = LanguageManager.Instance.GetTranslation("1951");
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_I_ion:
                        res = K6DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_I_ION, cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_PI:
                        res = LanguageManager.Instance.GetTranslation("550");
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_COAUTO:
                        res = K6DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_CO_AUTO, cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2:
                        res = K6DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_CO_AUTO, cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_P:
                        // REPORT_LIST_P uses the TYPE_P_HIGH unit, the same one bindPressure and
                        // bindTightness use for their pressure rows.
                        res = K6DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_P_HIGH, cfg5);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm:
                    case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm:
                        // Both NOx ppm codes use the fixed ppm entry of MU_NO_CONCENTRATION,
                        // independent of cfg5. This matches GetValue, which prints M64GasNOx and
                        // M64GasNOxRefO2 for these codes without UnitConvGas.
                        res = DataStructs.MU_NO_CONCENTRATION[DataStructs.MU_NO_CONCENTRATION_PPM_INDEX];
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_CO_EXT:
                        res = DataStructs.MU_STANDARD_CONCENTRATION[0];
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm:
                        // Each _ppm slot passes true as the third argument of F24GetMUGas, where
                        // the plain slot passes only two. The six RefO2_ppm codes below do the
                        // same, and GetLabel appends this text to their labels.
                        res = K6DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS1_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm:
                        res = K6DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS2_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm:
                        res = K6DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS3_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm:
                        res = K6DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS4_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm:
                        res = K6DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS5_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm:
                        res = K6DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS6_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm:
                        res = K6DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS1_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm:
                        res = K6DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS2_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm:
                        res = K6DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS3_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm:
                        res = K6DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS4_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm:
                        res = K6DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS5_INDEX), cfg5, true);
                        break;
                    case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm:
                        res = K6DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(Configuration5.GAS6_INDEX), cfg5, true); ;
                        break;
                }

            }
            return res;
        }
        public override string GetValue(byte measType, AASW08_Lib.Core.Data.Analyzer.MemorySlotSampleLib sampleLib, AASW08_Lib.Core.Data.Analyzer.FuelLib fuel, AASW08_Lib.Core.Data.Analyzer.Configuration5 cfg5, AASW08_Lib.Core.Report.J1MeasLabel j1Meas, out bool alarmed)
        {
            // The alarm state is collected in alarmedA and copied to the out parameter once at the
            // end. Any path that matches no case, such as a wrong sample type, a null fuel or an
            // unknown code, reports alarmed false with LangConsts.DEFAULT_VALUE.
            bool alarmedA = false;           
            string res = LangConsts.DEFAULT_VALUE;
            // sampleLib must be a Sample. A null or another MemorySlotSampleLib type leaves the
            // default value.
            Sample s = sampleLib as Sample;
            if (s != null)
            {
                // The K6 sample, calculation and analysis types and a non-null fuel are all
                // required, even for codes that never read fuel, such as O2 or Smoke. The two
                // casts just below depend on this check. fuel is later cast to Fuel for the gas
                // and CO conversions.
                if (s is K6Sample && s.Calculation != null && s.Calculation is K6Calculation && s.Analysis != null && s.Analysis is K6Analysis && fuel!=null)
                {
                    K6Calculation k6Calc = (K6Calculation)s.Calculation;
                    K6Analysis k6Analysis = (K6Analysis)s.Analysis;
                    switch ((REPORT_LIST_ENUM)measType)
                    {
                        case REPORT_LIST_ENUM.REPORT_LIST_GasO2:
                            // O2 and CO2 take their alarm flag from the calculation's _rawData,
                            // while the text comes from the preformatted GasO2 and GasCO2
                            // properties, so no unit conversion happens here.
                            alarmedA = k6Calc._rawData.gasO2.Alarmed;
                            res = k6Calc.GasO2;
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_GasCO2:
                            alarmedA = k6Calc._rawData.gasCO2.Alarmed;
                            res = k6Calc.GasCO2;
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Lambda:
                            // Lambda, excess air and the efficiency and loss codes below never set
                            // an alarm. They return the calculation's preformatted strings as they
                            // are.
                            res = k6Calc.Lambda;
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_ExcAir:
                            res = k6Calc.ExcAir;
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Tflue:
                            alarmedA = k6Analysis.Tflue.Alarmed;
                            // Flue and air temperatures are wrapped in a new m64 and converted to
                            // cfg5.UnitT before formatting. The alarm flag is read from the
                            // analysis field itself.
                            res = DataStructsFunctions.UnitConv_T(new m64(k6Analysis.Tflue), cfg5.UnitT).ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Tair:
                            alarmedA = k6Analysis.Tair.Alarmed;
                            res = DataStructsFunctions.UnitConv_T(new m64(k6Analysis.Tair), cfg5.UnitT).ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_dT:
                            {
                                // The difference is converted with UnitConv_dT, then Resol is set
                                // to -1 and SetDecimal stores Value divided by 100 before
                                // formatting. A converted Value of 1234 is set as 12.34.
                                var dt = DataStructsFunctions.UnitConv_dT(k6Calc.M64DT, cfg5.UnitT);
                                dt.Resol = -1;
                                dt.SetDecimal((decimal)dt.Value / 100);
                                res = dt.ToString();
                            }
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Qs:
                            res = k6Calc.Qs;
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Es:
                            res = k6Calc.Es;
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Ec:
                            res = k6Calc.Ec;
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Et:
                            res = k6Calc.Et;
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV:
                            res = k6Calc.QsHHV;
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV:
                            res = k6Calc.QtHHV;
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Es_HHV:
                            res = k6Calc.EsHHV;
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV:
                            res = k6Calc.EcHHV;
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Et_HHV:
                            res = k6Calc.EtHHV;
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas1:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm:
                            // Each plain slot and its _ppm variant share one GetGasValue call, so
                            // both codes give the same number and alarm. Only GetLabel and GetMU
                            // tell them apart. GetGasValue receives the slot index together with
                            // the analysis, the calculation, fuel and cfg5.
                            var gas1 = GetGasValue(k6Analysis, k6Calc, fuel, Configuration5.GAS1_INDEX, cfg5);
                            alarmedA = gas1.Alarm;
                            res = gas1.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas2:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm:
                            var gas2 = GetGasValue(k6Analysis, k6Calc, fuel, Configuration5.GAS2_INDEX, cfg5);
                            alarmedA = gas2.Alarm;
                            res = gas2.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas3:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm:
                            var gas3 = GetGasValue(k6Analysis, k6Calc, fuel, Configuration5.GAS3_INDEX, cfg5);
                            alarmedA = gas3.Alarm;
                            res = gas3.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas4:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm:
                            var gas4 = GetGasValue(k6Analysis, k6Calc, fuel, Configuration5.GAS4_INDEX, cfg5);
                            alarmedA = gas4.Alarm;
                            res = gas4.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas5:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm:
                            var gas5 = GetGasValue(k6Analysis, k6Calc, fuel, Configuration5.GAS5_INDEX, cfg5);
                            alarmedA = gas5.Alarm;
                            res = gas5.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas6:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm:
                            var gas6 = GetGasValue(k6Analysis, k6Calc, fuel, Configuration5.GAS6_INDEX, cfg5);
                            alarmedA = gas6.Alarm;
                            res = gas6.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_NOx:
                            // An absent NOx value skips the conversion and is printed as it is,
                            // with its own alarm flag.
                            m64 m64NOx = k6Calc.M64GasNOx;
                            if (m64NOx.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                // Only a reading with status MEAS_OK is replaced by M64GasNOxRef0,
                                // and only when UnitGasEnergy returns true for cfg5. A present but
                                // non-OK reading keeps its own value but still goes through
                                // UnitConvGas with the fuel.
                                if (m64NOx.Status == MEAS_STATUS_ENUM.MEAS_OK && DataStructsFunctions.UnitGasEnergy(m64NOx, cfg5))
                                    m64NOx = k6Calc.M64GasNOxRef0;
                                m64NOx = DataStructsFunctions.UnitConvGas(m64NOx, (Fuel)fuel, cfg5);
                            }
                            alarmedA = m64NOx.Alarm;
                            res = m64NOx.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm:
                            // Reference-O2 slots delegate to GetGasRefO2Value, which receives the
                            // calculation but not the analysis. Plain and _ppm variants share the
                            // result.
                            m64 m64Gas1RefO2 = GetGasRefO2Value(k6Calc, fuel, Configuration5.GAS1_INDEX, cfg5);
                            alarmedA = m64Gas1RefO2.Alarm;
                            res = m64Gas1RefO2.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm:
                            m64 m64Gas2RefO2 = GetGasRefO2Value(k6Calc, fuel, Configuration5.GAS2_INDEX, cfg5);
                            alarmedA = m64Gas2RefO2.Alarm;
                            res = m64Gas2RefO2.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm:
                            m64 m64Gas3RefO2 = GetGasRefO2Value(k6Calc, fuel, Configuration5.GAS3_INDEX, cfg5);
                            alarmedA = m64Gas3RefO2.Alarm;
                            res = m64Gas3RefO2.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm:
                            m64 m64Gas4RefO2 = GetGasRefO2Value(k6Calc, fuel, Configuration5.GAS4_INDEX, cfg5);
                            alarmedA = m64Gas4RefO2.Alarm;
                            res = m64Gas4RefO2.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm:
                            m64 m64Gas5RefO2 = GetGasRefO2Value(k6Calc, fuel, Configuration5.GAS5_INDEX, cfg5);
                            alarmedA = m64Gas5RefO2.Alarm;
                            res = m64Gas5RefO2.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2:
                        case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm:
                            m64 m64Gas6RefO2 = GetGasRefO2Value(k6Calc, fuel, Configuration5.GAS6_INDEX, cfg5);
                            alarmedA = m64Gas6RefO2.Alarm;
                            res = m64Gas6RefO2.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2:
                            m64 m64NOxRefO2 = k6Calc.M64GasNOxRefO2;
                            // Unlike plain NOx, this energy-unit swap to M64GasNOxRef0 does not
                            // require MEAS_OK and runs before the absence check. A reference value
                            // of any status can be replaced, and the absence check then applies to
                            // the replacement.
                            if (DataStructsFunctions.UnitGasEnergy(m64NOxRefO2, cfg5))
                                m64NOxRefO2 = k6Calc.M64GasNOxRef0;
                            if (m64NOxRefO2.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                // Alarm is cleared before conversion, so the stored alarm flag
                                // does not reach alarmed unless UnitConvGas sets one on the
                                // converted value.
                                m64NOxRefO2.Alarm = false;
                                m64NOxRefO2 = DataStructsFunctions.UnitConvGas(m64NOxRefO2, (Fuel)fuel, cfg5);
                            }
                            alarmedA = m64NOxRefO2.Alarm;
                            res = m64NOxRefO2.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Draft:
                            // The draft value is taken from Draft.P when present, otherwise from
                            // Pdraft. Both go through UnitConv_P with cfg5.UnitPDraft, the same
                            // setting GetMU uses for the draft unit.
                            m64 m64Draft = new m64(k6Analysis.Draft.P),
                                m64Pdraft = new m64(k6Analysis.Pdraft);
                            if (m64Draft.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                m64Draft = DataStructsFunctions.UnitConv_P(m64Draft, cfg5.UnitPDraft);
                                alarmedA = m64Draft.Alarm;
                                res = m64Draft.ToString();
                            }
                            else if (m64Pdraft.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                m64Pdraft = DataStructsFunctions.UnitConv_P(m64Pdraft, cfg5.UnitPDraft);
                                alarmedA = m64Pdraft.Alarm;
                                res = m64Pdraft.ToString();
                            }
                            else
                            {
                                // When both sources are absent, the absent Draft value itself is
                                // formatted. The text is then whatever m64.ToString gives for
                                // MEAS_ABSENT, not LangConsts.DEFAULT_VALUE.
                                alarmedA = m64Draft.Alarm;
                                res = m64Draft.ToString();
                            }
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Smoke:
                            // Smoke uses the analysis's own SmokeToString with no alarm and no
                            // unit.
                            res = k6Analysis.SmokeToString;
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_COmax:
                            // COmax keeps the default text unless the reading is present, and it
                            // is printed without unit conversion, matching the fixed concentration
                            // unit in GetMU.
                            res = LangConsts.DEFAULT_VALUE;
                            m64 m64COmax = new m64(k6Analysis.AmbientGas.COmax);
                            if (m64COmax.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                alarmedA = m64COmax.Alarm;
                                res = m64COmax.ToString();
                            }
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Tflow:
                            res = LangConsts.DEFAULT_VALUE;
                            // Flow temperature is converted with cfg5.UnitT only when present.
                            // Otherwise the default text stays.
                            m64 m64TFlow = new m64(k6Analysis.Temperature.Tflow);
                            if (m64TFlow.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                alarmedA = m64TFlow.Alarm;
                                res = DataStructsFunctions.UnitConv_T(m64TFlow, cfg5.UnitT).ToString();
                            }
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Pgas:
                            res = LangConsts.DEFAULT_VALUE;
                            // Pressure.P is preferred and Pgas is the fallback. Both are converted
                            // with cfg5.UnitP, and if both are absent the default text is
                            // returned. REPORT_LIST_P below reads the same two sources in the same
                            // order.
                            m64 m64PGas = new m64(k6Analysis.Pressure.P);
                            m64 m64CompPGas = new m64(k6Analysis.Pgas);
                            if (m64PGas.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                alarmedA = m64PGas.Alarm;
                                res = DataStructsFunctions.UnitConv_P(m64PGas, cfg5.UnitP).ToString();
                            }
                            else if (m64CompPGas.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                alarmedA = m64CompPGas.Alarm;
                                res = DataStructsFunctions.UnitConv_P(m64CompPGas, cfg5.UnitP).ToString();
                            }
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_Pitot:
                            // An absent pitot speed leaves LangConsts.DEFAULT_VALUE. A present one
                            // is converted with cfg5.PitotUnit.
                            m64 m64VGas = new m64(k6Analysis.Pitot.v);
                            if (m64VGas.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                m64VGas = DataStructsFunctions.UnitConv_Velocity(m64VGas, cfg5.PitotUnit);
                                alarmedA = m64VGas.Alarm;
                                res = m64VGas.ToString();
                            }
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_ThermalPower:
                            res = LangConsts.DEFAULT_VALUE;
                            // A pwr of -1 or below keeps the default text. Otherwise the raw value
                            // is divided by 100 and passed to NumUtils.Stored with 2 and the
                            // current culture name, so a stored 12345 is given as 123.45.
                            if (k6Analysis.ThermalPower.pwr > -1)
                            {
                                res = NumUtils.Stored(((decimal)(s.Analysis.ThermalPower.pwr)) / 100, 2, LanguageManager.Instance.Culture.Name);
                            }
                            break;

                        case REPORT_LIST_ENUM.REPORT_LIST_I_ion:
                            res = LangConsts.DEFAULT_VALUE;
                            // Ionization current is printed unconverted when present, matching the
                            // TYPE_I_ION unit from GetMU.
                            m64 m64I_ion = new m64(s.Analysis.Ionization.I);
                            if (m64I_ion.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                alarmedA = m64I_ion.Alarm;
                                res = m64I_ion.ToString();
                            }
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_PI:
                            // The PI value is converted with UnitConv_CO, using the fuel,
                            // cfg5.UnitCO and cfg5.EngineEfficiency, only when present. An absent
                            // value is printed with its own alarm flag.
                            m64 m64PI = new m64(s.Calculation.M64PI);
                            if (m64PI.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                m64PI = DataStructsFunctions.UnitConv_CO(m64PI, (Fuel)fuel, cfg5.UnitCO, cfg5.EngineEfficiency);
                            }
                            alarmedA = m64PI.Alarm;
                            res = m64PI.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_COAUTO:
                            // CO auto follows the plain NOx pattern. An OK reading is swapped for
                            // M64GasCOAutoRef0 when UnitGasEnergy is true, and any present reading
                            // then goes through UnitConvGas.
                            m64 m64COAuto = new m64(k6Analysis.GasCOAuto);
                            if (m64COAuto.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                if (m64COAuto.Status == MEAS_STATUS_ENUM.MEAS_OK && DataStructsFunctions.UnitGasEnergy(m64COAuto, cfg5))
                                    m64COAuto = new m64(k6Calc.M64GasCOAutoRef0);
                                m64COAuto = DataStructsFunctions.UnitConvGas(m64COAuto, (Fuel)fuel, cfg5);
                            }
                            alarmedA = m64COAuto.Alarm;
                            res = m64COAuto.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2:
                            // CO auto reference follows the NOx reference pattern. The swap
                            // happens before the absence check, and the alarm is cleared before
                            // UnitConvGas.
                            m64 m64COAutoRefO2 = new m64(k6Calc.M64GasCOAutoRefO2);
                            if (DataStructsFunctions.UnitGasEnergy(m64COAutoRefO2, cfg5))
                                m64COAutoRefO2 = new m64(k6Calc.M64GasCOAutoRef0);
                            if (m64COAutoRefO2.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                m64COAutoRefO2.Alarm = false;
                                m64COAutoRefO2 = DataStructsFunctions.UnitConvGas(m64COAutoRefO2, (Fuel)fuel, cfg5);
                            }
                            alarmedA = m64COAutoRefO2.Alarm;
                            res = m64COAutoRefO2.ToString();
                            break;


                        case REPORT_LIST_ENUM.REPORT_LIST_P:
                            res = LangConsts.DEFAULT_VALUE;
                            // The same source order and unit setting as Pgas above: Pressure.P
                            // first, Pgas as fallback, both converted with cfg5.UnitP.
                            m64 m64Pnc = new m64(s.Analysis.Pressure.P);
                            m64 m64PGasSniff = new m64(k6Analysis.Pgas);
                            if (m64Pnc.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                alarmedA = m64Pnc.Alarm;
                                res = DataStructsFunctions.UnitConv_P(m64Pnc, cfg5.UnitP).ToString();
                            }
                            else if (m64PGasSniff.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                alarmedA = m64PGasSniff.Alarm;
                                res = DataStructsFunctions.UnitConv_P(m64PGasSniff, cfg5.UnitP).ToString();
                            }
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm:
                            // Unlike REPORT_LIST_NOx, the ppm code has no energy swap and no
                            // UnitConvGas. The alarm comes from _rawData.gasNOx, and the raw
                            // M64GasNOx is printed.
                            alarmedA = k6Calc._rawData.gasNOx.Alarmed;
                            res = k6Calc.M64GasNOx.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm:
                            alarmedA = k6Calc._rawData.gasNOx_refO2.Alarmed;
                            res = k6Calc.M64GasNOxRefO2.ToString();
                            break;
                        case REPORT_LIST_ENUM.REPORT_LIST_CO_EXT:
                            res = LangConsts.DEFAULT_VALUE;
                            // External CO is printed unconverted when present. Otherwise the
                            // default text stays.
                            m64 m64COExt = new m64(k6Analysis.GasCOExt);
                            if (m64COExt.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                            {
                                alarmedA = m64COExt.Alarm;
                                res = m64COExt.ToString();
                            }
                            break;
                    }
                }
            }
            alarmed = alarmedA;
            return res;
        }

        /*****************************   BINDING FUNCTIONS   ******************************/
        protected override void bindDraft(AASW08_Lib.Core.Data.Analyzer.MemorySlotSampleLib sampleLib, AASW08_Lib.Core.Report.ReportData rd, AASW08_Lib.Core.Data.Analyzer.Configuration5 cfg5, List<AASW08_Lib.Core.Report.J1MeasLabel> j1Meas)
        {
            // Each bind method builds a string[rows, 4] grid indexed by the ReportData column
            // constants. Row 0 is a header holding only a tag and a label. Later rows fill tag,
            // label, unit at MU_COLUMN_INDEX and value at MU_COLUMN_INDEX + 1. The grid is added
            // to rd.PlantMeasures only when the group's leading measurement is present. Otherwise
            // nothing is added.
            Sample s = sampleLib as Sample;
            if (s != null && rd != null)
            {
                m64 m64P = new m64(s.Analysis.Draft.P), m64T = new m64(s.Analysis.Draft.T), m64PComp = new m64(s.Analysis.Draft.Pcomp);
                int k;
                // Four rows fit the largest draft case: header, pressure, compensation temperature
                // and aperture pressure. Rows that are not reached stay null, so consumers of
                // PlantMeasures meet grids with null rows.
                string[,] arrItem = new string[4, 4];
                if (m64P.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                {
                    k = 0;
                    // The header row's tag is the literal string "3" instead of one of the tag
                    // constants used elsewhere.
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = "3";
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1082");
                    k++;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_P_DIFF;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1063");

                    string muPressure = "";
                    try
                    {
                        // As in GetMU, an out-of-range UnitPDraft index is caught and leaves the
                        // unit text empty while the value row is still written.
                        muPressure = DataStructs.MU_PRESSURE[(int)cfg5.UnitPDraft];
                    }
                    catch (Exception er)
                    {
                    }
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX] = muPressure;

                    // The value sits in column MU_COLUMN_INDEX + 1, which must stay below 4, the
                    // column count of every grid here.
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_P(m64P, cfg5.UnitPDraft).ToString();
                    k++;
                    // For the one dealer value tested here, the grid stops after the pressure row.
                    // Neither the temperature row nor the Pcomp row is written, even when Pcomp is
                    // present.
                    if (Dealer != DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
                    {
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_T_COMP;
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1102");
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX] = K6DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5);
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_T(m64T, cfg5.UnitT).ToString();
                        k++;
                        // The aperture row is added only when Pcomp is present. Its label joins
                        // the translations of keys 1063 and 20 with a space.
                        if (m64PComp.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_P_APERTURAIR;
                            arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1063") + " " + LanguageManager.Instance.GetTranslation("20");
                            muPressure = "";
                            try
                            {
                                muPressure = DataStructs.MU_PRESSURE[(int)cfg5.UnitPDraft];
                            }
                            catch (Exception er)
                            {
                            }
                            arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX] = muPressure;
                            arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_P(m64PComp, cfg5.UnitPDraft).ToString();
                            k++;
                        }
                    }
                    // The draft grid is added once, when Draft.P is present, whichever optional
                    // rows were filled.
                    rd.PlantMeasures.Add(arrItem);
                }
            }
        }
        // =============================================
        protected override void bindTemperature(AASW08_Lib.Core.Data.Analyzer.MemorySlotSampleLib sampleLib, AASW08_Lib.Core.Report.ReportData rd, AASW08_Lib.Core.Data.Analyzer.Configuration5 cfg5, List<AASW08_Lib.Core.Report.J1MeasLabel> j1Meas)
        {
            // The temperature grid is added only when Tflow is present. Return and difference
            // temperatures without a flow reading produce no grid.
            Sample s = sampleLib as Sample;
            if (s != null && rd != null)
            {
                m64 m64TFlow = new m64(s.Analysis.Temperature.Tflow), m64TReturn = new m64(s.Analysis.Temperature.Treturn), m64TDiff = new m64(s.Analysis.Temperature.Tdiff);
                int k;
                // Four rows: header, flow, then the optional return and difference rows. The
                // difference row uses the current k, so when the return reading is absent it lands
                // in row 2 and row 3 stays null.
                string[,] arrItem = new string[4,4];
                if (m64TFlow.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                {
                    k = 0;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_T_FLOW;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1478");
                    k++;
                    // The row holding the flow value is tagged TAG_T_FLUE, while the header row
                    // carries TAG_T_FLOW.
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_T_FLUE;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1192");
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX] = K6DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5);
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_T(m64TFlow, cfg5.UnitT).ToString();
                    k++;
                    if (m64TReturn.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                    {
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_T_RETURN;
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1465");
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX] = K6DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5);
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_T(m64TReturn, cfg5.UnitT).ToString();
                        k++;
                    }
                    // The difference is converted with UnitConv_T and cfg5.UnitT like the other
                    // rows. GetValue's dT case uses UnitConv_dT instead.
                    if (m64TDiff.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                    {
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_T_DIFF;
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1103");
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX] = K6DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5);
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_T(m64TDiff, cfg5.UnitT).ToString();
                    }
                    rd.PlantMeasures.Add(arrItem);
                }
            }
        }
        protected override void bindPressure(AASW08_Lib.Core.Data.Analyzer.MemorySlotSampleLib sampleLib, AASW08_Lib.Core.Report.ReportData rd, AASW08_Lib.Core.Data.Analyzer.Configuration5 cfg5, List<AASW08_Lib.Core.Report.J1MeasLabel> j1Meas)
        {
            Sample s = sampleLib as Sample;
            if (s != null && rd != null)
            {
                m64 m64P = new m64(s.Analysis.Pressure.P);
                int k;
                // Two rows: a header and one pressure row. A null cfg5 is not checked here, and
                // unit and value both read it.
                string[,] arrItem = new string[2, 4];
                if (m64P.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                {
                    k = 0;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_P;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1517");
                    k++;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_P_GAS;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1470");
                    // The unit text comes from F24GetMUGas for TYPE_P_HIGH, while the number is
                    // converted with cfg5.UnitP. The tightness pressures use the same pairing.
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX] = K6DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_P_HIGH, cfg5);
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_P(m64P, cfg5.UnitP).ToString();
                    rd.PlantMeasures.Add(arrItem);
                }
            }
        }
        protected override void bindVelocity(AASW08_Lib.Core.Data.Analyzer.MemorySlotSampleLib sampleLib, AASW08_Lib.Core.Report.ReportData rd, AASW08_Lib.Core.Data.Analyzer.Configuration5 cfg5, byte altitudeMu, List<AASW08_Lib.Core.Report.J1MeasLabel> j1Meas)
        {
            Sample s = sampleLib as Sample;
            if (s != null && rd != null)
            {
                m64 m64V = new m64(s.Analysis.Pitot.v);
                m64 m64RhoD = new m64(s.Analysis.Pitot.Rho);
                m64 m64Td = new m64(s.Analysis.Pitot.T);
                int k;
                ushort altitude;
                // Seven rows, all filled whenever the speed is present and cfg5 is not null. cfg5
                // is checked only in this bind method.
                string[,] arrItem = new string[7, 4];
                if (m64V.Status != MEAS_STATUS_ENUM.MEAS_ABSENT && cfg5 != null)
                {
                    k = 0;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_PITOT;
                    // The header and the velocity row carry the same tag and label key. Only the
                    // second row has a unit and a value.
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1062");
                    k++;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_PITOT;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1062");
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX] = K6DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_VELOCITY_GAS, cfg5);
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_Velocity(m64V, cfg5.PitotUnit).ToString();
                    k++;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_PITOT_GAS_TYPE;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1075");
                    // Pitot.gas equal to 0 selects key 1381 for the gas-type value, and any other
                    // value selects 1213. The same test picks the temperature label further down.
                    if (s.Analysis.Pitot.gas == 0)
                    {
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = LanguageManager.Instance.GetTranslation("1381");
                    }
                    else
                    {
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = LanguageManager.Instance.GetTranslation("1213");
                    }
                    k++;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_DENSITY;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1159");
                    // Density is printed unconverted with the first density unit.
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX] = DataStructs.MU_DENSITY[0];
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = m64RhoD.ToString();
                    k++;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_ALTITUDE;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1220");
                    // The altitude unit text comes from the altitudeMu argument rather than from
                    // cfg5.
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX] = DataStructsFunctions.AltitudeUnitS(altitudeMu);
                    altitude = 0;
                    try
                    {
                        // The raw altitude is multiplied by conv[altitudeMu] as a decimal and cast
                        // to ushort, which truncates. If conv held 2.5, a raw 401 gives 1002.5,
                        // which becomes 1002. An out-of-range index or a result beyond the ushort
                        // range throws, is caught, and leaves altitude 0.
                        altitude = (ushort)((decimal)s.Analysis.Pitot.altitude * AASW08_Lib.Core.Data.Analyzer.Conversions.Unit_Altitude.conv[(int)altitudeMu]);
                        if (altitudeMu == 1)
                        {
                            // For unit index 1 the altitude is rounded to the nearest hundred with
                            // Math.Round's default to-even rule: 1234 gives 1200, 1250 gives 1200
                            // and 1350 gives 1400.
                            altitude = (ushort)(Math.Round(altitude / 100d, 0) * 100.0);
                        }
                    }
                    catch (Exception er)
                    {
                    }
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = altitude.ToString();
                    k++;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_T_COMP;
                    if (s.Analysis.Pitot.gas == 0)
                    {
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1103");
                    }
                    else
                    {
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1129");
                    }
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX] = K6DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5);
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_T(m64Td, cfg5.UnitT).ToString();
                    k++;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_PITOT_K;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1085");
                    // The stored K is scaled by 10^-3 as a decimal and printed with the current
                    // culture, so a stored 850 is shown as 0.850.
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = ((decimal)s.Analysis.Pitot.K * (decimal)Math.Pow(10.0, -3.0)).ToString();
                    rd.PlantMeasures.Add(arrItem);
                }
            }
        }
        // ===================================================    
        protected override void bindTightness(AASW08_Lib.Core.Data.Analyzer.MemorySlotSampleLib sampleLib, AASW08_Lib.Core.Report.ReportData rd, AASW08_Lib.Core.Data.Analyzer.Configuration5 cfg5, List<AASW08_Lib.Core.Report.J1MeasLabel> j1Meas)
        {
            Sample s = sampleLib as Sample;
            if (s != null)
            {
                // The TIGHTNESS value is copied into a local so it can be passed by ref to the
                // Tightness constructor. A property cannot be passed by ref.
                DataStructs.TIGHTNESS tig = s.Analysis.Tightness;
                Tightness t = new Tightness(ref tig);
                int k;
                // Sixteen rows fit the longest case. Test types 0 and 1 fill all 16: six fixed
                // rows at the start, three gas and plant rows, volume, three pressure rows, two
                // binding rows and the outcome. Type 6 fills 10 rows, and other types fill 11.
                string[,] arrItem = new string[16, 4];
                // A present P1 pressure gates the whole grid, whatever the other tightness fields
                // hold.
                if (t.M64P1.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                {
                    k = 0;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_TIGHTNESS_DESCRIPTION;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1578");
                    k++;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_TIGHT_ISO;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1575");
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = t.RegulationIsoName;
                    k++;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_DATE;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1052");
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DateTimeUtils.ToShortDateString(t.Date.ToDateTime(), LanguageManager.Instance.Culture.Name);
                    k++;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_TIME;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1173");
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DateTimeUtils.ToLongTimeString(t.Date.ToDateTime(), LanguageManager.Instance.Culture.Name);
                    k++;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_TIME_TIGHT_STAB;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1639");
                    // The elapsed stabilisation seconds are StabTime minus the remaining
                    // countdown, cast to ushort. 300 minus 120 gives 180. They are turned into a
                    // DATE by SecondsToDate and printed as a long time string. The test duration
                    // below is built the same way.
                    DataStructs.DATE date = DataStructsFunctions.SecondsToDate((ushort)(t.StabTime - t.StabCountdown));
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DateTimeUtils.ToLongTimeString(date.ToDateTime(), LanguageManager.Instance.Culture.Name);
                    k++;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_TIME_TIGHT_TEST;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1182");
                    DataStructs.DATE date2 = DataStructsFunctions.SecondsToDate((ushort)(t.TestTime - t.TestCountdown));
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DateTimeUtils.ToLongTimeString(date2.ToDateTime(), LanguageManager.Instance.Culture.Name);
                    k++;
                    // Only test types 0 and 1 add the reference gas, test gas and plant rows here,
                    // and the binding rows further down.
                    if (t.Type == 0 || t.Type == 1)
                    {
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_TIGHTNESS_REFERENCE_GAS;
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1374");
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = t.GasCombToString;
                        k++;
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_TIGHTNESS_GAS_1;
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1563");
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = t.GasTestToString;
                        k++;
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_TIGHTNESS_PLANT;
                        // The plant label and its values are read through the LanguageManager
                        // indexer with false, not GetTranslation.
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[1343, false];
                        // TIGHTNESS_PLANT_EXT gives key 1345 and TIGHTNESS_PLANT_PAR gives key
                        // 1344. Any other plant value leaves the value cell empty.
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = t.Plant == TIGHTNESS_PLANT_ENUM.TIGHTNESS_PLANT_EXT ? LanguageManager.Instance[1345, false] : ((t.Plant == TIGHTNESS_PLANT_ENUM.TIGHTNESS_PLANT_PAR) ? LanguageManager.Instance[1344, false] : "");
                        k++;
                    }
                    // Type 6 has no volume row. Types 3, 4 and 5 use the second volume unit, and
                    // every other type uses the first.
                    if (t.Type != 6)
                    {
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_PLANT_VOLUME;
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1169");
                        if (t.Type == 3 || t.Type == 4 || t.Type == 5)
                        {
                            arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX] = DataStructs.MU_VOLUME[1];
                        }
                        else
                        {
                            arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX] = DataStructs.MU_VOLUME[0];
                        }
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = t.VolumeToString;
                        k++;
                    }
                    // P1, P2 and the pressure difference all pair the TYPE_P_HIGH unit with
                    // conversion by cfg5.UnitP.
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_P1;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1541");
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX] = K6DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_P_HIGH, cfg5);
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_P(t.M64P1, cfg5.UnitP).ToString();
                    k++;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_P2;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1518");
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX] = K6DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_P_HIGH, cfg5);
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_P(t.M64P2, cfg5.UnitP).ToString();
                    k++;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_P_DIFF;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1540");
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX] = K6DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_P_HIGH, cfg5);
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_P(t.M64DP, cfg5.UnitP).ToString();
                    k++;
                    // The binding rows print M64Qtest and M64QRef unconverted, both with the first
                    // tightness unit.
                    if (t.Type == 0 || t.Type == 1)
                    {
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_TIGHTNESS_BINDING;
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1576");
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX] = DataStructs.MU_TIGHTNESS[0];
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = t.M64Qtest.ToString();
                        k++;
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_TIGHTNESS_BINDING_LIMIT;
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1579");
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX] = DataStructs.MU_TIGHTNESS[0];
                        arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = t.M64QRef.ToString();
                        k++;
                    }
                    // The outcome row is always the last one written. For types 0 and 1 it reaches
                    // row 15, the final row of the grid.
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.TAG_COLUMN_INDEX] = AASW08_Lib.Core.Report.ReportStringsManager.TAG_TIGHTNESS_OUTCOME;
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1258");
                    arrItem[k, AASW08_Lib.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = t.ResultToString;
                    rd.PlantMeasures.Add(arrItem);
                }
            }
        }
        public override MemorySlotLib ConvertSnapToMemory(DataOutput dt, DateTime sampleDate, ushort? sampleNumber, AnalyzerData aData, string notes=null)
        {
            // The slot starts from aData.FromEmpty(), and the current fuel's Number is stored,
            // cast to byte, as its fuel index.
            MemorySlotLib res = aData.FromEmpty();
            res.FuelIndex = (byte)aData.FuelCurrent.Number;
            // The snapshot becomes a K6Sample over a new 1024-byte buffer, with the Analysis and
            // Calculation of dt assigned to it.
            MemorySlotSampleLib memSL = new K6Sample(new byte[1024]);
            (memSL as Sample).Analysis = dt.Analysis;
            (memSL as Sample).Calculation = dt.Calculation;
            // The sample number is set only when sampleNumber has a value. A null keeps the number
            // the new K6Sample was created with.
            if (sampleNumber is ushort)
                memSL.Number = (ushort)sampleNumber;
            // Analysis is read into a local, its Date is set and it is written back. If Analysis
            // is a struct, setting Date directly on the property result would not compile.
            Analysis analysisCopy = (memSL as Sample).Analysis;
            // The year is stored as an offset from 2000 in a byte, so only years 2000 to 2255 fit.
            // Month, day, hour, minute and second are stored as they are.
            analysisCopy.Date = new DataStructs.DATE()
            {
                yer = (byte)(sampleDate.Year - 2000),
                mth = (byte)sampleDate.Month,
                day = (byte)sampleDate.Day,
                sec = (byte)(sampleDate.Second),
                min = (byte)(sampleDate.Minute),
                hrs = (byte)(sampleDate.Hour)
            };
            (memSL as Sample).Analysis = analysisCopy;
            // The converted snapshot is the only sample this method adds to the slot returned by
            // FromEmpty.
            res.Samples.Add(memSL);
            return res;
        }

        /// <summary>
        /// This override has an empty body, so ventilation never adds a grid to rd.PlantMeasures
        /// for K6 samples.
        /// </summary>
        protected override void bindVentilation(AASW08_Lib.Core.Data.Analyzer.MemorySlotSampleLib sampleLib, AASW08_Lib.Core.Report.ReportData rd, AASW08_Lib.Core.Data.Analyzer.Configuration5 cfg5, List<AASW08_Lib.Core.Report.J1MeasLabel> j1Meas)
        {
            // NOT USED
        }
        /// <summary>
        /// This override has an empty body as well, so no separate gas-pressure grid is built. Gas
        /// pressure appears only through bindPressure and the Pgas value code.
        /// </summary>
        protected override void bindPGas(AASW08_Lib.Core.Data.Analyzer.MemorySlotSampleLib sample, AASW08_Lib.Core.Report.ReportData rd, AASW08_Lib.Core.Data.Analyzer.Configuration5 cfg5, List<AASW08_Lib.Core.Report.J1MeasLabel> j1Meas)
        {
            // NOT USED
        }
    }
}
