/*
 * Translates between the analyzer's measurement, alarm, analysis and report codes, and turns unit
 * settings into unit labels. F24GetMUGas reads the unit chosen in a Configuration5 for a
 * measurement type and returns the matching label from a DataStructs table, falling back to the
 * translated MU_EMPTY label. AlarmGasType maps a measurement type to its alarm type, and
 * GetMUsByAlarm takes that alarm type as a byte and lists the selectable units with their
 * translations. Analysis2Report is the single mapping from analysis codes to report codes;
 * Report2Analysis inverts it by searching, and ReportsListGet applies it to a whole byte list. All
 * members are static and keep no state between calls.
 */
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using AASW08_Lib.Core.Data.Analyzer;
using System;
using System.Collections.Generic;
using System.Linq;
using AASW08_Lib.Core.Report;
using AASW08_Lib.Core.K2.Data.Analyzer;

namespace AASW08_Lib.Core.K2.Data.Analyzer
{
    /// <summary>
    /// Keeps no fields, so every result depends only on the arguments, the DataStructs tables and
    /// the two translation managers, and the methods can be called in any order.
    /// </summary>
    public static class K2DataStructsFunctions
    {
        /// <summary>
        /// 코드로부터 단위값을 표현하는 문자열을 얻어온다.
        /// </summary>
        public static string F24GetMUGas(MEAS_TYPE_ENUM type, Configuration5 cfg5, bool ppm = false)
        {
            // The result starts as the translated MU_EMPTY label, and that is what comes back when
            // the try block throws before str is reassigned, for example when cfg5 is null in a
            // case that reads it, or when the COIR or HCIR cast fails. This first call sits
            // outside the try, so an exception from GetTranslation here reaches the caller.
            string str = LanguageManager.Instance.GetTranslation(DataStructs.MU_EMPTY);
            try
            {
                // arr stays null for any type the switch does not list, and the range check below
                // then yields the empty label.
                string[] arr = null;
                // index is the position in arr; many cases take it from the matching unit field of
                // cfg5 converted to byte, so the stored setting is used directly as a table
                // position.
                int index = 0;
                switch (type)
                {
                    case MEAS_TYPE_ENUM.TYPE_T1:
                    case MEAS_TYPE_ENUM.TYPE_T2:
                    case MEAS_TYPE_ENUM.TYPE_T3:
                    case MEAS_TYPE_ENUM.TYPE_T4:
                    case MEAS_TYPE_ENUM.TYPE_T5:
                        // Temperature types T1 to T5 share one unit setting and one table, and ppm
                        // has no effect on them.
                        index = (byte)cfg5.UnitT;
                        arr = DataStructs.MU_TEMPERATURE;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_O2:
                        // O2 always uses entry 0, so its label never depends on cfg5.
                        index = 0;
                        arr = DataStructs.MU_O2_CONCENTRATION;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_CO_LOW:
                    case MEAS_TYPE_ENUM.TYPE_CO_20000:
                    case MEAS_TYPE_ENUM.TYPE_CO_100000:
                    case MEAS_TYPE_ENUM.TYPE_CO:
                    case MEAS_TYPE_ENUM.TYPE_CO_H2:
                    case MEAS_TYPE_ENUM.TYPE_CO_H2_LOW:
                    case MEAS_TYPE_ENUM.TYPE_CO_HIGH:
                    case MEAS_TYPE_ENUM.TYPE_CO_4000:
                    case MEAS_TYPE_ENUM.TYPE_CO_50000:
                        // When ppm is true, entry 0 of the table is used instead of the configured
                        // CO unit; all nine CO variants share this setting and this table.
                        index = ppm ? (byte)0 : (byte)cfg5.UnitCO;
                        arr = DataStructs.MU_CO_CONCENTRATION;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
                    case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
                    case MEAS_TYPE_ENUM.TYPE_CO2IR_LUM:
                        // The position goes through Configuration5.GetNormalizedIndex with
                        // TYPE_CO2IR_20 as the type for all three CO2IR variants, so that call
                        // treats the 50 and LUM types as 20; ppm is not consulted here.
                        index = Configuration5.GetNormalizedIndex((int)MEAS_TYPE_ENUM.TYPE_CO2IR_20, (byte)cfg5.UnitCO2IR);
                        arr = DataStructs.MU_CO2IR_CONCENTRATION;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_COIR:
                        // UnitCOIR is read through a cast to K2Configuration5, so a Configuration5
                        // of another type makes the cast throw; the catch swallows the exception
                        // and the initial empty label is returned.
                        index = ppm ? (byte)0 : (byte)((K2Configuration5)(cfg5)).UnitCOIR;
                        arr = DataStructs.MU_COIR_CONCENTRATION;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_NO:
                    case MEAS_TYPE_ENUM.TYPE_NO_LOW:
                    case MEAS_TYPE_ENUM.TYPE_NO2:
                    case MEAS_TYPE_ENUM.TYPE_NO2_LOW:
                    case MEAS_TYPE_ENUM.TYPE_NO_HIGH:
                    case MEAS_TYPE_ENUM.TYPE_NO2_HIGH:
                    case MEAS_TYPE_ENUM.TYPE_NOX:
                    case MEAS_TYPE_ENUM.TYPE_NOX_LOW:
                        // All NO, NO2 and NOx variants use the single UnitNOx setting and the
                        // MU_NO_CONCENTRATION table.
                        index = ppm ? (byte)0 : (byte)cfg5.UnitNOx;
                        arr = DataStructs.MU_NO_CONCENTRATION;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_SO2:
                    case MEAS_TYPE_ENUM.TYPE_SO2_LOW:
                    case MEAS_TYPE_ENUM.TYPE_SO2_200_LOW:
                        index = ppm ? (byte)0 : (byte)cfg5.UnitSO2;
                        arr = DataStructs.MU_SO_CONCENTRATION;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_CxHy:
                    case MEAS_TYPE_ENUM.TYPE_CH4IR_PEL:
                        // For CxHy and CH4IR_PEL the ppm check comes first, so GetNormalizedIndex
                        // runs only when ppm is false.
                        index = ppm ? (byte)0 : Configuration5.GetNormalizedIndex((int)MEAS_TYPE_ENUM.TYPE_CxHy, (byte)cfg5.UnitCxHy);
                        arr = DataStructs.MU_CxHy_CONCENTRATION;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_P:
                    case MEAS_TYPE_ENUM.TYPE_PdiffInt:
                    case MEAS_TYPE_ENUM.TYPE_PlowExt:
                        index = (byte)cfg5.UnitP;
                        arr = DataStructs.MU_PRESSURE;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_VPitot:
                        // PitotUnit is assigned as it stands, without the byte conversion the
                        // other configured cases use.
                        index = cfg5.PitotUnit;
                        arr = DataStructs.MU_VELOCITY;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_I_ION:
                        // Ion current has a single label at entry 0, independent of cfg5 and ppm.
                        index = 0;
                        arr = DataStructs.MU_I_ION;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_FLOW_RATE:
                        index = 0; // 부피유량 단위는 하나임.
                        arr = DataStructs.MU_FLOW;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_H2S_LOW:
                    case MEAS_TYPE_ENUM.TYPE_H2S:
                        index = ppm ? (byte)0 : (byte)cfg5.UnitH2S;
                        arr = DataStructs.MU_H2S_CONCENTRATION;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_HCIR:
                        // HCIR combines three steps: the ppm check first, then the
                        // K2Configuration5 cast to read UnitHCIR, then normalization with
                        // TYPE_HCIR as the type.
                        index = ppm ? (byte)0 : Configuration5.GetNormalizedIndex((int)MEAS_TYPE_ENUM.TYPE_HCIR, (byte)(((K2Configuration5)cfg5).UnitHCIR));
                        arr = DataStructs.MU_HCIR_CONCENTRATION;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_NH3:
                    case MEAS_TYPE_ENUM.TYPE_NH3_LOW:
                        index = ppm ? (byte)0 : (byte)cfg5.UnitNH3;
                        arr = DataStructs.MU_NH3_CONCENTRATION;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_H2:
                    case MEAS_TYPE_ENUM.TYPE_H2_LOW:
                    case MEAS_TYPE_ENUM.TYPE_H2_HIGH:
                        index = ppm ? (byte)0 : (byte)cfg5.UnitH2;
                        arr = DataStructs.MU_H2_CONCENTRATION;
                        break;
                    default:
                        // Any other type leaves arr null; str is set here, and the null check
                        // below sets it again to the same label.
                        str = LanguageManager.Instance.GetTranslation(DataStructs.MU_EMPTY);
                        break;
                }
                // Catches both a null table and any position outside it. Example: with a
                // three-entry table, index 2 returns arr[2], while index 3, from a setting the
                // table does not cover, returns the empty label instead of throwing.
                if (arr == null || index < 0 || index >= arr.Length)
                {
                    str = LanguageManager.Instance.GetTranslation(DataStructs.MU_EMPTY);
                }
                else
                {
                    // The table entry is returned as stored; unlike the empty label, it is not
                    // passed through GetTranslation here.
                    str = arr[index];
                }
            }
            catch { }
            return str;
        }

        /// <summary>
        /// Casts the byte back to ALARM_TYPE_ENUM and returns a new list with one entry per unit in
        /// the table for that alarm, in table order, so list position i matches table position i.
        /// Each entry pairs the unit's value as a byte with its text from
        /// ReportStringsManager.GetMUTrans. Gas, pressure, temperature and flow units come from
        /// different enums but are all stored as bytes, so the caller needs the alarm type to read
        /// Enum back. Alarm types with no case here, ALARM_EMPTY included, return an empty list
        /// rather than null.
        /// </summary>
        public static List<EnumTrans<byte>> GetMUsByAlarm(byte typeb)
        {
            ALARM_TYPE_ENUM type = (ALARM_TYPE_ENUM)typeb;
            List<EnumTrans<byte>> resultList = new List<EnumTrans<byte>>();
            switch (type)
            {
                case ALARM_TYPE_ENUM.ALARM_O2:
                    {
                        UNIT_GAS_ENUM[] mu = DataStructs.MU_O2_CONCENTRATION_U;
                        for (int i = 0; i < mu.Length; i++)
                        {
                            UNIT_GAS_ENUM unit = mu[i];
                            resultList.Add(new EnumTrans<byte>
                            {
                                Enum = (byte)unit,
                                Trans = ReportStringsManager.GetMUTrans(unit)
                            });
                        }
                    }
                    break;
                case ALARM_TYPE_ENUM.ALARM_CO:
                case ALARM_TYPE_ENUM.ALARM_NO:
                case ALARM_TYPE_ENUM.ALARM_NO2:
                case ALARM_TYPE_ENUM.ALARM_SO2:
                    {
                        // The CO, NO, NO2 and SO2 alarms all offer the units of
                        // MU_CO_CONCENTRATION_U, whereas F24GetMUGas reads NO and SO2 labels from
                        // their own tables.
                        UNIT_GAS_ENUM[] mu = DataStructs.MU_CO_CONCENTRATION_U;
                        for (int i = 0; i < mu.Length; i++)
                        {
                            UNIT_GAS_ENUM unit = mu[i];
                            resultList.Add(new EnumTrans<byte>
                            {
                                Enum = (byte)unit,
                                Trans = ReportStringsManager.GetMUTrans(unit)
                            });
                        }
                    }
                    break;
                case ALARM_TYPE_ENUM.ALARM_CxHy:
                    {
                        UNIT_GAS_ENUM[] mu = DataStructs.MU_CxHy_CONCENTRATION_U;
                        for (int i = 0; i < mu.Length; i++)
                        {
                            UNIT_GAS_ENUM unit = mu[i];
                            resultList.Add(new EnumTrans<byte>
                            {
                                Enum = (byte)unit,
                                Trans = ReportStringsManager.GetMUTrans(unit)
                            });
                        }
                    }
                    break;
                case ALARM_TYPE_ENUM.ALARM_H2S:
                    {
                        UNIT_GAS_ENUM[] mu = DataStructs.MU_H2S_CONCENTRATION_U;
                        for (int i = 0; i < mu.Length; i++)
                        {
                            UNIT_GAS_ENUM unit = mu[i];
                            resultList.Add(new EnumTrans<byte>
                            {
                                Enum = (byte)unit,
                                Trans = ReportStringsManager.GetMUTrans(unit)
                            });
                        }
                    }
                    break;
                case ALARM_TYPE_ENUM.ALARM_CO2IR:
                    {
                        UNIT_GAS_ENUM[] mu = DataStructs.MU_CO2IR_CONCENTRATION_U;
                        for (int i = 0; i < mu.Length; i++)
                        {
                            UNIT_GAS_ENUM unit = mu[i];
                            resultList.Add(new EnumTrans<byte>
                            {
                                Enum = (byte)unit,
                                Trans = ReportStringsManager.GetMUTrans(unit)
                            });
                        }
                    }
                    break;
                case ALARM_TYPE_ENUM.ALARM_COIR:
                    {
                        UNIT_GAS_ENUM[] mu = DataStructs.MU_COIR_CONCENTRATION_U;
                        for (int i = 0; i < mu.Length; i++)
                        {
                            UNIT_GAS_ENUM unit = mu[i];
                            resultList.Add(new EnumTrans<byte>
                            {
                                Enum = (byte)unit,
                                Trans = ReportStringsManager.GetMUTrans(unit)
                            });
                        }
                    }
                    break;
                case ALARM_TYPE_ENUM.ALARM_NH3:
                    {
                        UNIT_GAS_ENUM[] mu = DataStructs.MU_NH3_CONCENTRATION_U;
                        for (int i = 0; i < mu.Length; i++)
                        {
                            UNIT_GAS_ENUM unit = mu[i];
                            resultList.Add(new EnumTrans<byte>
                            {
                                Enum = (byte)unit,
                                Trans = ReportStringsManager.GetMUTrans(unit)
                            });
                        }
                    }
                    break;
                case ALARM_TYPE_ENUM.ALARM_H2:
                    {
                        UNIT_GAS_ENUM[] mu = DataStructs.MU_H2_CONCENTRATION_U;
                        for (int i = 0; i < mu.Length; i++)
                        {
                            UNIT_GAS_ENUM unit = mu[i];
                            resultList.Add(new EnumTrans<byte>
                            {
                                Enum = (byte)unit,
                                Trans = ReportStringsManager.GetMUTrans(unit)
                            });
                        }
                    }
                    break;
                case ALARM_TYPE_ENUM.ALARM_HCIR:
                    {
                        UNIT_GAS_ENUM[] mu = DataStructs.MU_HCIR_CONCENTRATION_U;
                        for (int i = 0; i < mu.Length; i++)
                        {
                            UNIT_GAS_ENUM unit = mu[i];
                            resultList.Add(new EnumTrans<byte>
                            {
                                Enum = (byte)unit,
                                Trans = ReportStringsManager.GetMUTrans(unit)
                            });
                        }
                    }
                    break;
                case ALARM_TYPE_ENUM.ALARM_PdiffInt:
                case ALARM_TYPE_ENUM.ALARM_PlowExt:
                    {
                        // Both pressure alarms list the pressure unit enum, whose values are cast
                        // to byte the same way as the gas units.
                        UNIT_PRESS_ENUM[] mu = DataStructs.MU_PRESSURE_U;
                        for (int i = 0; i < mu.Length; i++)
                        {
                            UNIT_PRESS_ENUM unit = mu[i];
                            resultList.Add(new EnumTrans<byte>
                            {
                                Enum = (byte)unit,
                                Trans = ReportStringsManager.GetMUTrans(unit)
                            });
                        }
                    }
                    break;
                case ALARM_TYPE_ENUM.ALARM_T1:
                case ALARM_TYPE_ENUM.ALARM_T2:
                    {
                        // Only T1 and T2 have temperature alarm cases here.
                        UNIT_TEMP_ENUM[] mu = DataStructs.MU_TEMPERATURE_U;
                        for (int i = 0; i < mu.Length; i++)
                        {
                            UNIT_TEMP_ENUM unit = mu[i];
                            resultList.Add(new EnumTrans<byte>
                            {
                                Enum = (byte)unit,
                                Trans = ReportStringsManager.GetMUTrans(unit)
                            });
                        }
                    }
                    break;
                case ALARM_TYPE_ENUM.ALARM_FLOW_RATE:
                    {
                        // Flow rate lists every entry of MU_FLOW_U, even though F24GetMUGas always
                        // picks entry 0 of MU_FLOW for the flow type.
                        UNIT_FLOW_ENUM[] mu = DataStructs.MU_FLOW_U;
                        for (int i = 0; i < mu.Length; i++)
                        {
                            UNIT_FLOW_ENUM unit = mu[i];
                            resultList.Add(new EnumTrans<byte>
                            {
                                Enum = (byte)unit,
                                Trans = ReportStringsManager.GetMUTrans(unit)
                            });
                        }
                    }
                    break;
                // Unlisted values end here and leave the list empty, including bytes that name no
                // member after the cast.
                default:
                    break;
            }
            return resultList;
        }

        /// <summary>
        /// Maps each measurement type to its alarm type, and the result can be cast to byte for
        /// GetMUsByAlarm. Types without a case, such as the temperature and pressure types,
        /// TYPE_CO_HIGH, TYPE_NO_HIGH or TYPE_NOX, return ALARM_EMPTY, and GetMUsByAlarm then gives
        /// an empty list because ALARM_EMPTY has no case there. No measurement type leads to
        /// ALARM_T1, ALARM_T2, ALARM_PdiffInt or ALARM_PlowExt in this method.
        /// </summary>
        public static ALARM_TYPE_ENUM AlarmGasType(MEAS_TYPE_ENUM gas)
        {
            switch (gas)
            {
                case MEAS_TYPE_ENUM.TYPE_O2:
                    return ALARM_TYPE_ENUM.ALARM_O2;
                // Only four of the nine CO variants used in F24GetMUGas map to ALARM_CO; CO_H2,
                // CO_H2_LOW, CO_HIGH, CO_4000 and CO_50000 fall to the default.
                case MEAS_TYPE_ENUM.TYPE_CO_LOW:
                case MEAS_TYPE_ENUM.TYPE_CO_20000:
                case MEAS_TYPE_ENUM.TYPE_CO_100000:
                case MEAS_TYPE_ENUM.TYPE_CO:
                    return ALARM_TYPE_ENUM.ALARM_CO;
                case MEAS_TYPE_ENUM.TYPE_NO:
                case MEAS_TYPE_ENUM.TYPE_NO_LOW:
                    return ALARM_TYPE_ENUM.ALARM_NO;
                case MEAS_TYPE_ENUM.TYPE_NO2:
                case MEAS_TYPE_ENUM.TYPE_NO2_LOW:
                    return ALARM_TYPE_ENUM.ALARM_NO2;
                case MEAS_TYPE_ENUM.TYPE_SO2:
                case MEAS_TYPE_ENUM.TYPE_SO2_LOW:
                case MEAS_TYPE_ENUM.TYPE_SO2_200_LOW:
                    return ALARM_TYPE_ENUM.ALARM_SO2;
                case MEAS_TYPE_ENUM.TYPE_CxHy:
                case MEAS_TYPE_ENUM.TYPE_CH4IR_PEL:
                    return ALARM_TYPE_ENUM.ALARM_CxHy;
                case MEAS_TYPE_ENUM.TYPE_H2S_LOW:
                case MEAS_TYPE_ENUM.TYPE_H2S:
                    return ALARM_TYPE_ENUM.ALARM_H2S;
                case MEAS_TYPE_ENUM.TYPE_NH3:
                case MEAS_TYPE_ENUM.TYPE_NH3_LOW:
                    return ALARM_TYPE_ENUM.ALARM_NH3;
                case MEAS_TYPE_ENUM.TYPE_H2:
                case MEAS_TYPE_ENUM.TYPE_H2_LOW:
                case MEAS_TYPE_ENUM.TYPE_H2_HIGH:
                    return ALARM_TYPE_ENUM.ALARM_H2;
                case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
                case MEAS_TYPE_ENUM.TYPE_CO2IR_LUM:
                case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
                    return ALARM_TYPE_ENUM.ALARM_CO2IR;
                case MEAS_TYPE_ENUM.TYPE_COIR:
                    return ALARM_TYPE_ENUM.ALARM_COIR;
                case MEAS_TYPE_ENUM.TYPE_HCIR:
                    return ALARM_TYPE_ENUM.ALARM_HCIR;
                case MEAS_TYPE_ENUM.TYPE_FLOW_RATE:
                    return ALARM_TYPE_ENUM.ALARM_FLOW_RATE;

                default:
                    return ALARM_TYPE_ENUM.ALARM_EMPTY;
            }
        }
        /// <summary>
        /// Inverts Analysis2Report by trying every ANALYSIS_LIST_ENUM value in the order
        /// Enum.GetValues returns them, which is ascending underlying value, and returning the
        /// first whose report code equals report. Example: REPORT_LIST_Pitot returns
        /// ANALYSIS_LIST_VPitot, the only analysis mapped to it. Each call is a linear search over
        /// the enum, and a report code that no analysis maps to returns ANALYSIS_LIST_EMPTY.
        /// </summary>
        public static ANALYSIS_LIST_ENUM Report2Analysis(REPORT_LIST_ENUM report)
        {
            foreach (ANALYSIS_LIST_ENUM analysis in Enum.GetValues(typeof(ANALYSIS_LIST_ENUM)))
            {
                // Analysis2Report throws for any enum member without a case, so a member added to
                // ANALYSIS_LIST_ENUM without a matching case makes this search throw when it
                // reaches that member, unless a match was found earlier.
                if (report == Analysis2Report(analysis)) return analysis;
            }
            return ANALYSIS_LIST_ENUM.ANALYSIS_LIST_EMPTY;
        }
        /// <summary>
        /// Maps each analysis code to the report code for the same quantity. Almost every pair
        /// shares a suffix; the exceptions are ANALYSIS_LIST_VPitot, which goes to
        /// REPORT_LIST_Pitot, and ANALYSIS_LIST_CarbonContent, which goes to
        /// REPORT_LIST_Carbon_Content. Each case maps to a different report code, which is what
        /// lets Report2Analysis invert it. The EMPTY, MAX and DUMMY markers also map to their
        /// report counterparts.
        /// </summary>
        public static REPORT_LIST_ENUM Analysis2Report(ANALYSIS_LIST_ENUM analysis)
        {
            switch (analysis)
            {
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_EMPTY:
                    return REPORT_LIST_ENUM.REPORT_LIST_EMPTY;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_GasO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasCO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_GasCO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Lambda:
                    return REPORT_LIST_ENUM.REPORT_LIST_Lambda;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_ExcAir:
                    return REPORT_LIST_ENUM.REPORT_LIST_ExcAir;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tflue:
                    return REPORT_LIST_ENUM.REPORT_LIST_Tflue;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tair:
                    return REPORT_LIST_ENUM.REPORT_LIST_Tair;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Taux:
                    return REPORT_LIST_ENUM.REPORT_LIST_Taux;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tpeltier:
                    return REPORT_LIST_ENUM.REPORT_LIST_Tpeltier;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Thead:
                    return REPORT_LIST_ENUM.REPORT_LIST_Thead;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Those:
                    return REPORT_LIST_ENUM.REPORT_LIST_Those;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_dT:
                    return REPORT_LIST_ENUM.REPORT_LIST_dT;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs:
                    return REPORT_LIST_ENUM.REPORT_LIST_Qs;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es:
                    return REPORT_LIST_ENUM.REPORT_LIST_Es;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec:
                    return REPORT_LIST_ENUM.REPORT_LIST_Ec;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et:
                    return REPORT_LIST_ENUM.REPORT_LIST_Et;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs_HHV:
                    return REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qt_HHV:
                    return REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es_HHV:
                    return REPORT_LIST_ENUM.REPORT_LIST_Es_HHV;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec_HHV:
                    return REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et_HHV:
                    return REPORT_LIST_ENUM.REPORT_LIST_Et_HHV;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas1;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas3;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas4;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas5;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas6;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas7;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas8;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas9;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO:
                    return REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HC:
                    return REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx:
                    return REPORT_LIST_ENUM.REPORT_LIST_NOx;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7RefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8RefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9RefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO2RefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CORefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HCRefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Draft:
                    return REPORT_LIST_ENUM.REPORT_LIST_Draft;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tsen:
                    return REPORT_LIST_ENUM.REPORT_LIST_Tsen;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTO:
                    return REPORT_LIST_ENUM.REPORT_LIST_COAUTO;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTORefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_FlowRate:
                    return REPORT_LIST_ENUM.REPORT_LIST_FlowRate;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_PI:
                    return REPORT_LIST_ENUM.REPORT_LIST_PI;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_P:
                    return REPORT_LIST_ENUM.REPORT_LIST_P;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_VPitot:
                    return REPORT_LIST_ENUM.REPORT_LIST_Pitot;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas7_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas8_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas9_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HC_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7RefO2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8RefO2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9RefO2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CORefO2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HCRefO2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_CarbonContent:
                    return REPORT_LIST_ENUM.REPORT_LIST_Carbon_Content;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_MAX:
                    return REPORT_LIST_ENUM.REPORT_LIST_MAX;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_DUMMY:
                    return REPORT_LIST_ENUM.REPORT_LIST_DUMMY;
                // Any value without a case throws NotImplementedException instead of returning a
                // default, including a raw byte cast to the enum that names no member, so callers
                // such as ReportsListGet and Report2Analysis see the exception.
                default:
                    throw new NotImplementedException("Analysis2Report switch missing " + analysis.ToString());
            }

        }

        /// <summary>
        /// Converts a list of analysis codes, one byte each, into report codes with the same order
        /// and length, and counts in nonDummyCount the entries whose report code is not
        /// REPORT_LIST_DUMMY. EMPTY and MAX entries count as non-dummy. Example: the bytes for
        /// GasO2, DUMMY and Tflue give three report bytes and nonDummyCount 2; an empty array gives
        /// an empty array and 0.
        /// </summary>
        public static byte[] ReportsListGet(byte[] analysesList, out int nonDummyCount)
        {
            // nonDummyCount is set before the loop because an out parameter must be assigned on
            // every path, and an empty input never enters the loop.
            nonDummyCount = 0;
            List<byte> resu = new List<byte>();

            foreach (byte analysis in analysesList)
            {
                // A byte with no matching case makes Analysis2Report throw, and the exception
                // leaves this method without any partial result.
                REPORT_LIST_ENUM val = Analysis2Report((ANALYSIS_LIST_ENUM)analysis);
                resu.Add((byte)val);
                if (val != REPORT_LIST_ENUM.REPORT_LIST_DUMMY) nonDummyCount += 1;
            }
            return resu.ToArray();
        }

    }
}
