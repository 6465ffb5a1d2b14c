/*
 * Turns K6-S measurement, alarm and analysis codes into display units and report codes.
 * F24GetMUGas picks a unit-name table from DataStructs by measurement type and indexes it with the
 * unit chosen in a Configuration5 instance. If no entry fits, it returns a translated fallback
 * text. GetMUsByAlarm lists the selectable units for an alarm type, and AlarmGasType maps a gas
 * type to its alarm type; every alarm type AlarmGasType can return, except ALARM_EMPTY, has a case
 * in GetMUsByAlarm. Analysis2Report converts one analysis code, and ReportsListGet applies it to a
 * whole byte list. The class keeps no state, so the calls can be made in any order.
 */
using System;
using System.Collections.Generic;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Report;

namespace AASW08_Lib.Core.K6.Data.Analyzer
{
    /// <summary>
    /// Zabezpecuje metody pro praci s pomocnymi strukturami tridy DataStructs.
    /// </summary>
    public static class K6DataStructsFunctions
    {
        /// <summary>
        /// Vraci retezec popisujici merenou velicinu pro plynovy analyzator K6-S.
        /// </summary>
        /// <param name="type">Typ plynu.</param>
        /// <param name="cfg5">Konfigurace plynoveho analyzatoru.</param>
        /// <param name="ppm">Vrati hodnotu v ppm</param>
        /// <returns>Retezec popisujici merenou velicinu.</returns>
        public static string F24GetMUGas(MEAS_TYPE_ENUM type, Configuration5 cfg5, Boolean ppm = false)
        {
            // MUGS starts as the translated fallback text. If any step below throws, for example
            // on a null cfg5 or a failed cast, the empty catch swallows the exception and this
            // value is returned.
            string MUGS = LanguageManager.Instance.GetTranslation("6B57C0D4-82F5-49EC-93C2-316E66B7E825");
            try
            {
                string[] tab = null;
                // iTab starts at 0. When ppm is true, the gas cases skip reading the configured
                // unit and keep this index, so table entry 0 is used. The ppm flag relies on entry
                // 0 being the ppm entry.
                int iTab = 0;
                switch (type)
                {
                    // The temperature, velocity and pressure cases always read the configured unit
                    // and ignore the ppm flag.
                    case MEAS_TYPE_ENUM.TYPE_TF:
                    case MEAS_TYPE_ENUM.TYPE_TA:
                    case MEAS_TYPE_ENUM.TYPE_T1:
                    case MEAS_TYPE_ENUM.TYPE_T2:
                    case MEAS_TYPE_ENUM.TYPE_T3:
                        tab = DataStructs.MU_TEMPERATURE;
                        iTab = (int)cfg5.UnitT;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_VELOCITY:
                        tab = DataStructs.MU_VELOCITY;
                        iTab = cfg5.PitotUnit;
                        break;
                    // Ion current and O2 have no configurable unit here and always use entry 0 of
                    // their tables.
                    case MEAS_TYPE_ENUM.TYPE_I_ION:
                        tab = DataStructs.MU_I_ION;
                        iTab = 0;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_P:
                    case MEAS_TYPE_ENUM.TYPE_PD:
                    case MEAS_TYPE_ENUM.TYPE_PS:
                        tab = DataStructs.MU_PRESSURE;
                        iTab = (int)cfg5.UnitP;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_O2:
                        tab = DataStructs.MU_O2_CONCENTRATION;
                        iTab = 0;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_CO:
                    case MEAS_TYPE_ENUM.TYPE_CO_LOW:
                    case MEAS_TYPE_ENUM.TYPE_CO_20000:
                    case MEAS_TYPE_ENUM.TYPE_CO_100000:
                    case MEAS_TYPE_ENUM.TYPE_CO_2000_O2EXT:
                    case MEAS_TYPE_ENUM.TYPE_CO_EXT:
                    case MEAS_TYPE_ENUM.TYPE_COAUTO:
                    case MEAS_TYPE_ENUM.TYPE_CO_H2COMP:
                        // When ppm is false, the configured CO unit enum is cast straight to an
                        // int and used as the table position. Its numeric values must therefore
                        // follow the order of MU_CO_CONCENTRATION.
                        tab = DataStructs.MU_CO_CONCENTRATION;
                        if (!ppm)
                            iTab = (int)cfg5.UnitCO;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_NO:
                    case MEAS_TYPE_ENUM.TYPE_NO_LOW:
                    case MEAS_TYPE_ENUM.TYPE_NO2:
                    case MEAS_TYPE_ENUM.TYPE_NO2_LOW:
                    case MEAS_TYPE_ENUM.TYPE_NO_HIGH:
                    case MEAS_TYPE_ENUM.TYPE_NO2_HIGH:
                    case MEAS_TYPE_ENUM.TYPE_NOx:
                    case MEAS_TYPE_ENUM.TYPE_NOx_LOW:
                        tab = DataStructs.MU_NO_CONCENTRATION;
                        if (!ppm)
                            iTab = (int)cfg5.UnitNOx;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_SO2:
                    case MEAS_TYPE_ENUM.TYPE_SO2_LOW:
                    case MEAS_TYPE_ENUM.TYPE_SO2_200_LOW:
                        tab = DataStructs.MU_SO_CONCENTRATION;
                        if (!ppm)
                            iTab = (int)cfg5.UnitSO2;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_CxHy:
                    case MEAS_TYPE_ENUM.TYPE_CH4IR_PEL:
                        tab = DataStructs.MU_CxHy_CONCENTRATION;
                        if (!ppm)
                            iTab = Configuration5.GetNormalizedIndex(29, (byte)cfg5.UnitCxHy);
                        break;
                    case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
                    case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
                        tab = DataStructs.MU_CO2IR_CONCENTRATION;
                        if (!ppm)
                            iTab = Configuration5.GetNormalizedIndex(30, (byte)cfg5.UnitCO2IR);
                        break;
                    case MEAS_TYPE_ENUM.TYPE_H2S_LOW:
                    case MEAS_TYPE_ENUM.TYPE_H2S:
                        tab = DataStructs.MU_H2S_CONCENTRATION;
                        if (!ppm)
                            iTab = (int)cfg5.UnitH2S;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_COIR_5000:
                        tab = DataStructs.MU_COIR_CONCENTRATION;
                        if (!ppm)
                            iTab = (int)((K6Configuration5)cfg5).UnitCOIR;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_CH4IR_OGP:
                        tab = DataStructs.MU_HCIR_CONCENTRATION;
                        if (!ppm)
                            iTab = Configuration5.GetNormalizedIndex(37, (byte)((K6Configuration5)cfg5).UnitCH4IR);
                        break;
                    case MEAS_TYPE_ENUM.TYPE_NH3:
                    case MEAS_TYPE_ENUM.TYPE_NH3_LOW:
                        tab = DataStructs.MU_NH3_CONCENTRATION;
                        if (!ppm)
                            iTab = (int)cfg5.UnitNH3;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_H2:
                    case MEAS_TYPE_ENUM.TYPE_H2_HIGH:
                    case MEAS_TYPE_ENUM.TYPE_H2_LOW:
                        tab = DataStructs.MU_H2_CONCENTRATION;
                        if (!ppm)
                            iTab = (int)cfg5.UnitH2;
                        break;
                    // TYPE_DUMMY and every type not listed leave tab null, so the check below
                    // returns the fallback text. Setting MUGS here has no effect on the result.
                    case MEAS_TYPE_ENUM.TYPE_DUMMY:
                    default:
                        MUGS = LanguageManager.Instance.GetTranslation("6B57C0D4-82F5-49EC-93C2-316E66B7E825");
                        break;
                }
                // This bounds check turns a bad index into the fallback text instead of an
                // IndexOutOfRangeException. For example, an index of 5 into a four-entry table, or
                // a negative normalized index, returns the fallback.
                if (tab != null && iTab >= 0 && iTab < tab.Length)
                {
                    MUGS = tab[iTab];
                }
                else
                {
                    // This returns the same translated text that MUGS was initialised with,
                    // leaving the method early.
                    return LanguageManager.Instance.GetTranslation("6B57C0D4-82F5-49EC-93C2-316E66B7E825");
                }
            }
            catch
            {
            }

            // The method reaches here either after a successful table lookup or after a swallowed
            // exception, when MUGS still holds the fallback.
            return MUGS;
        }

        /// <summary>
        /// Vrati moznosti Merna jednotka pro dany typ alarmu.
        /// </summary>
        /// <param name="typeb">Byte typ alarmu.</param>
        /// <returns>Vraci moznosti Merna jednotka.</returns>
        public static List<EnumTrans<byte>> GetMUsByAlarm(byte typeb)
        {
            // The byte is cast to the enum without any check. A value with no matching case falls
            // through the switch and yields an empty list.
            ALARM_TYPE_ENUM type = (ALARM_TYPE_ENUM)typeb;
            // A new list is built on every call, so the caller can change it freely.
            List<EnumTrans<byte>> ret = new List<EnumTrans<byte>>();

            switch (type)
            {
                case ALARM_TYPE_ENUM.ALARM_O2:
                    // Each entry pairs the unit's byte value with its translation from
                    // ReportStringsManager.GetMUTrans. The list keeps the order of the DataStructs
                    // unit array.
                    foreach (var unit in DataStructs.MU_O2_CONCENTRATION_U)
                    {
                        ret.Add(new EnumTrans<byte>() { Enum = (byte)unit, Trans = ReportStringsManager.GetMUTrans(unit) });
                    }
                    break;

                // The CO, NO, NO2 and SO2 alarms all offer the CO unit set.
                case ALARM_TYPE_ENUM.ALARM_CO:
                case ALARM_TYPE_ENUM.ALARM_NO:
                case ALARM_TYPE_ENUM.ALARM_NO2:
                case ALARM_TYPE_ENUM.ALARM_SO2:
                    foreach (var unit in DataStructs.MU_CO_CONCENTRATION_U)
                    {
                        ret.Add(new EnumTrans<byte>() { Enum = (byte)unit, Trans = ReportStringsManager.GetMUTrans(unit) });
                    }
                    break;

                case ALARM_TYPE_ENUM.ALARM_CxHy:
                    foreach (var unit in DataStructs.MU_CxHy_CONCENTRATION_U)
                    {
                        ret.Add(new EnumTrans<byte>() { Enum = (byte)unit, Trans = ReportStringsManager.GetMUTrans(unit) });
                    }
                    break;

                case ALARM_TYPE_ENUM.ALARM_H2S:
                    foreach (var unit in DataStructs.MU_H2S_CONCENTRATION_U)
                    {
                        ret.Add(new EnumTrans<byte>() { Enum = (byte)unit, Trans = ReportStringsManager.GetMUTrans(unit) });
                    }
                    break;

                case ALARM_TYPE_ENUM.ALARM_CO2IR:
                    foreach (var unit in DataStructs.MU_CO2IR_CONCENTRATION_U)
                    {
                        ret.Add(new EnumTrans<byte>() { Enum = (byte)unit, Trans = ReportStringsManager.GetMUTrans(unit) });
                    }
                    break;
                case ALARM_TYPE_ENUM.ALARM_NH3:
                    foreach (var unit in DataStructs.MU_NH3_CONCENTRATION_U)
                    {
                        ret.Add(new EnumTrans<byte>() { Enum = (byte)unit, Trans = ReportStringsManager.GetMUTrans(unit) });
                    }
                    break;
                case ALARM_TYPE_ENUM.ALARM_H2:
                    foreach (var unit in DataStructs.MU_H2_CONCENTRATION_U)
                    {
                        ret.Add(new EnumTrans<byte>() { Enum = (byte)unit, Trans = ReportStringsManager.GetMUTrans(unit) });
                    }
                    break;
                // Both pressure alarms share the pressure unit set.
                case ALARM_TYPE_ENUM.ALARM_PdiffInt:
                case ALARM_TYPE_ENUM.ALARM_PlowExt:
                    foreach (var unit in DataStructs.MU_PRESSURE_U)
                    {
                        ret.Add(new EnumTrans<byte>() { Enum = (byte)unit, Trans = ReportStringsManager.GetMUTrans(unit) });
                    }
                    break;

                // Only T1 and T2 temperature alarms offer units. Other temperature channels get an
                // empty list.
                case ALARM_TYPE_ENUM.ALARM_T1:
                case ALARM_TYPE_ENUM.ALARM_T2:
                    foreach (var unit in DataStructs.MU_TEMPERATURE_U)
                    {
                        ret.Add(new EnumTrans<byte>() { Enum = (byte)unit, Trans = ReportStringsManager.GetMUTrans(unit) });
                    }
                    break;
            }

            // The list is empty for ALARM_EMPTY and for any alarm type not listed above.
            return ret;
        }

        /// <summary>
        /// Vraci pro analyzator K6-S dle typu plynu jeho alarmovy typ.
        /// </summary>
        /// <param name="gas">Typ plynu.</param>
        /// <returns>Alarmovy typ analyzatoru.</returns>
        public static ALARM_TYPE_ENUM AlarmGasType(MEAS_TYPE_ENUM gas)
        {
            ALARM_TYPE_ENUM ret;
            // Several types that F24GetMUGas gives units for have no case here and end up as
            // ALARM_EMPTY. These include TYPE_CO_2000_O2EXT, TYPE_CO_EXT, TYPE_COAUTO,
            // TYPE_CO_H2COMP, the NO_HIGH, NO2_HIGH and NOx types, TYPE_COIR_5000 and
            // TYPE_CH4IR_OGP. TYPE_CO2IR_LUM maps to ALARM_CO2IR.
            switch (gas)
            {
                case MEAS_TYPE_ENUM.TYPE_O2:
                    ret = ALARM_TYPE_ENUM.ALARM_O2;
                    break;
                case MEAS_TYPE_ENUM.TYPE_CO:
                case MEAS_TYPE_ENUM.TYPE_CO_LOW:
                case MEAS_TYPE_ENUM.TYPE_CO_20000:
                case MEAS_TYPE_ENUM.TYPE_CO_100000:
                    ret = ALARM_TYPE_ENUM.ALARM_CO;
                    break;
                case MEAS_TYPE_ENUM.TYPE_NO:
                case MEAS_TYPE_ENUM.TYPE_NO_LOW:
                    ret = ALARM_TYPE_ENUM.ALARM_NO;
                    break;
                case MEAS_TYPE_ENUM.TYPE_NO2:
                case MEAS_TYPE_ENUM.TYPE_NO2_LOW:
                    ret = ALARM_TYPE_ENUM.ALARM_NO2;
                    break;
                case MEAS_TYPE_ENUM.TYPE_SO2:
                case MEAS_TYPE_ENUM.TYPE_SO2_LOW:
                case MEAS_TYPE_ENUM.TYPE_SO2_200_LOW:
                    ret = ALARM_TYPE_ENUM.ALARM_SO2;
                    break;
                case MEAS_TYPE_ENUM.TYPE_CxHy:
                case MEAS_TYPE_ENUM.TYPE_CH4IR_PEL:
                    ret = ALARM_TYPE_ENUM.ALARM_CxHy;
                    break;
                case MEAS_TYPE_ENUM.TYPE_H2S_LOW:
                case MEAS_TYPE_ENUM.TYPE_H2S:
                    ret = ALARM_TYPE_ENUM.ALARM_H2S;
                    break;
                case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
                case MEAS_TYPE_ENUM.TYPE_CO2IR_LUM:
                case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
                    ret = ALARM_TYPE_ENUM.ALARM_CO2IR;
                    break;
                case MEAS_TYPE_ENUM.TYPE_NH3:
                case MEAS_TYPE_ENUM.TYPE_NH3_LOW:
                    ret = ALARM_TYPE_ENUM.ALARM_NH3;
                    break;
                case MEAS_TYPE_ENUM.TYPE_H2:
                case MEAS_TYPE_ENUM.TYPE_H2_LOW:
                case MEAS_TYPE_ENUM.TYPE_H2_HIGH:
                    ret = ALARM_TYPE_ENUM.ALARM_H2;
                    break;
                // ALARM_EMPTY is the "no alarm" result. GetMUsByAlarm returns an empty unit list
                // for it.
                default:
                    ret = ALARM_TYPE_ENUM.ALARM_EMPTY;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Maps each analysis code to the report code with the same suffix. Each value is listed
        /// explicitly rather than cast, so the numeric values of the two enums do not need to line
        /// up.
        /// </summary>
        public static REPORT_LIST_ENUM Analysis2Report(ANALYSIS_LIST_ENUM analysis)
        {
            switch (analysis)
            {
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_EMPTY: return REPORT_LIST_ENUM.REPORT_LIST_Empty;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasO2: return REPORT_LIST_ENUM.REPORT_LIST_GasO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasCO2: return REPORT_LIST_ENUM.REPORT_LIST_GasCO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Lambda: return REPORT_LIST_ENUM.REPORT_LIST_Lambda;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_ExcAir: return REPORT_LIST_ENUM.REPORT_LIST_ExcAir;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tflue: return REPORT_LIST_ENUM.REPORT_LIST_Tflue;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tair: return REPORT_LIST_ENUM.REPORT_LIST_Tair;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_dT: return REPORT_LIST_ENUM.REPORT_LIST_dT;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs: return REPORT_LIST_ENUM.REPORT_LIST_Qs;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es: return REPORT_LIST_ENUM.REPORT_LIST_Es;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec: return REPORT_LIST_ENUM.REPORT_LIST_Ec;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et: return REPORT_LIST_ENUM.REPORT_LIST_Et;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs_HHV: return REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qt_HHV: return REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es_HHV: return REPORT_LIST_ENUM.REPORT_LIST_Es_HHV;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec_HHV: return REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et_HHV: return REPORT_LIST_ENUM.REPORT_LIST_Et_HHV;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1: return REPORT_LIST_ENUM.REPORT_LIST_Gas1;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2: return REPORT_LIST_ENUM.REPORT_LIST_Gas2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3: return REPORT_LIST_ENUM.REPORT_LIST_Gas3;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4: return REPORT_LIST_ENUM.REPORT_LIST_Gas4;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5: return REPORT_LIST_ENUM.REPORT_LIST_Gas5;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6: return REPORT_LIST_ENUM.REPORT_LIST_Gas6;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx: return REPORT_LIST_ENUM.REPORT_LIST_NOx;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2: return REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2: return REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2: return REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2: return REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2: return REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2: return REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2: return REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Draft: return REPORT_LIST_ENUM.REPORT_LIST_Draft;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_PI: return REPORT_LIST_ENUM.REPORT_LIST_PI;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTO: return REPORT_LIST_ENUM.REPORT_LIST_COAUTO;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTORefO2: return REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_P: return REPORT_LIST_ENUM.REPORT_LIST_P;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx_ppm: return REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2_ppm: return REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_CO_EXT: return REPORT_LIST_ENUM.REPORT_LIST_CO_EXT;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_MAX: return REPORT_LIST_ENUM.REPORT_LIST_MAX;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_DUMMY: return REPORT_LIST_ENUM.REPORT_LIST_DUMMY;
                // Any analysis value without a case, including a byte that is not a defined enum
                // value, throws NotImplementedException with the value in the message.
                default: throw new NotImplementedException("Unknown analysis list " + analysis.ToString());
            }
        }

        /// <summary>
        /// Converts a byte list of analysis codes into a byte list of report codes, one for one. It
        /// also reports how many of the results are not REPORT_LIST_DUMMY.
        /// </summary>
        public static byte[] ReportsListGet(byte[] analysesList, out int nonDummyCount)
        {
            // The out value is set before the loop, so an empty input returns an empty array and a
            // count of 0. A null input throws when the foreach starts.
            nonDummyCount = 0;
            List<byte> reportsList = new List<byte>();
            foreach (byte analysis in analysesList)
            {
                // Analysis2Report is called without a try block. One unknown byte throws
                // NotImplementedException, which aborts the whole conversion, and no partial array
                // is returned.
                REPORT_LIST_ENUM val = Analysis2Report((ANALYSIS_LIST_ENUM)analysis);
                // Dummy results are kept, so the output always has the same length and order as
                // the input. For example, GasO2, DUMMY, Lambda gives three report bytes and a
                // nonDummyCount of 2.
                reportsList.Add((byte)val);

                // Only REPORT_LIST_DUMMY is left out of the count. REPORT_LIST_Empty and
                // REPORT_LIST_MAX are counted as non-dummy entries.
                if (val != REPORT_LIST_ENUM.REPORT_LIST_DUMMY)
                {
                    nonDummyCount++;
                }
            }

            // This returns a new array built from the list.
            return reportsList.ToArray();
        }
    }
}
