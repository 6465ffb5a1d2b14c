/*
 * Static helpers that turn analyzer measurement, alarm and analysis codes into unit labels, unit
 * choice lists and report codes. F24GetMUGas picks a unit-label table and an index (from a
 * Configuration5 setting, or 0) for a measured quantity and returns that label, or the translated
 * "NA" text. AlarmGasType maps a measurement type to an alarm category, and GetMUsByAlarm takes
 * that category as a byte and lists the selectable units with their translations. Analysis2Report
 * converts analysis-list codes to report-list codes one to one, and ReportsListGet applies it
 * across a byte array while counting entries that are not DUMMY. The class keeps no fields, so the
 * methods can be called in any order.
 */
using MITEVEX.Lang;
using System;
using System.Collections.Generic;
using System.Linq;
using AASW08_Lib.Core.Data.Analyzer;

namespace AASW08_Lib.Core.K0.Data.Analyzer
{
    /// <summary>
    /// Holds no state; every method works only from its arguments, the static DataStructs tables
    /// and the translation managers it calls.
    /// </summary>
    public static class K0DataStructsFunctions
    {
        /// <summary>
        /// Returns the unit label for a measurement type: each case sets a label table and an index
        /// into it, and the label is read only after a bounds check. When ppm is true, the
        /// concentration cases skip reading their unit setting and MU_index stays 0, so the first
        /// table entry is returned; the O2, temperature, pressure, speed and ion cases ignore ppm.
        /// </summary>
        public static string F24GetMUGas(Core.Data.Analyzer.MEAS_TYPE_ENUM type, Core.Data.Analyzer.Configuration5 cfg5, bool ppm)
        {
            // Default result, kept when the type has no case, when the table stays null, when the
            // index is out of range, or when an exception is thrown inside the switch.
            string outS = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("NA");
            // Starting at 0 is what makes the ppm path work: the concentration cases only
            // overwrite the index when ppm is false.
            int MU_index = 0;
            string[] MU_table = null;
            // Any exception raised while reading cfg5 or the tables is swallowed by the empty
            // catch below, and execution continues to the bounds check with whatever table and
            // index were set before the throw. For example, with a null cfg5 the O2 case still
            // returns its label because it never touches cfg5, while the temperature case throws
            // before MU_table is assigned and yields "NA".
            try
            {
                switch (type)
                {
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_O2:
                        MU_index = 0;
                        MU_table = Core.Data.Analyzer.DataStructs.MU_O2_CONCENTRATION;
                        break;

                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO2_CALC:
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_EXCESS_AIR:
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_LAMBDA:
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_Qs:
                        // The unit enum value is used directly as the table position; casting to
                        // byte keeps it in 0 to 255, so it is never negative and only the upper
                        // bound check below can reject it.
                        MU_index = (byte)cfg5.UnitT;
                        MU_table = Core.Data.Analyzer.DataStructs.MU_TEMPERATURE;
                        break;

                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO_LOW:
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO_20000:
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO_100000:
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO:
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO_COMPENSATED:
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO_ELECTRONIC:
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO_NO_COMPENSATED:
                        if (!ppm)
                        {
                            // The CO unit setting selects the position in the CO label table; with
                            // ppm true this line is skipped and position 0 is used.
                            MU_index = (byte)cfg5.UnitCO;
                        }

                        MU_table = Core.Data.Analyzer.DataStructs.MU_CO_CONCENTRATION;
                        break;

                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO2IR:
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO2IR_20:
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO2IR_50:
                        if (!ppm)
                        {
                            // Here the index is not the raw setting but the result of
                            // Configuration5.GetNormalizedIndex applied to the constant 30 and the
                            // CO2IR unit setting; the result is still checked against the table
                            // length below.
                            MU_index = Core.Data.Analyzer.Configuration5.GetNormalizedIndex(30, (byte)cfg5.UnitCO2IR);
                        }

                        MU_table = Core.Data.Analyzer.DataStructs.MU_CO2IR_CONCENTRATION;
                        break;

                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_NO:
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_NOx:
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_NO_LOW:
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_NO2:
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_NO2_LOW:
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_NOX_ELECTRONIC:
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_NOXCOMP:
                        if (!ppm)
                        {
                            // One NOx unit setting serves all seven NO, NO2 and NOx variants
                            // listed above.
                            MU_index = (byte)cfg5.UnitNOx;
                        }

                        MU_table = Core.Data.Analyzer.DataStructs.MU_NO_CONCENTRATION;
                        break;

                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_SO2:
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_SO2_LOW:
                        if (!ppm)
                        {
                            MU_index = (byte)cfg5.UnitSO2;
                        }

                        MU_table = Core.Data.Analyzer.DataStructs.MU_SO_CONCENTRATION;
                        break;

                    // Handled exactly like the two SO2 cases above: same unit setting and same
                    // label table.
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_SO2_200_LOW:
                        if (!ppm)
                        {
                            MU_index = (byte)cfg5.UnitSO2;
                        }

                        MU_table = Core.Data.Analyzer.DataStructs.MU_SO_CONCENTRATION;
                        break;

                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CxHy:
                        if (!ppm)
                        {
                            // Like the CO2IR case, the CxHy index goes through GetNormalizedIndex,
                            // here with the constant 29 instead of 30.
                            MU_index = Core.Data.Analyzer.Configuration5.GetNormalizedIndex(29, (byte)cfg5.UnitCxHy);
                        }

                        MU_table = Core.Data.Analyzer.DataStructs.MU_CxHy_CONCENTRATION;
                        break;

                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_H2:
                        if (!ppm)
                        {
                            MU_index = (byte)cfg5.UnitH2;
                        }

                        MU_table = Core.Data.Analyzer.DataStructs.MU_H2_CONCENTRATION;
                        break;

                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_ABS_PRESS:
                        MU_index = (byte)cfg5.UnitP;
                        MU_table = Core.Data.Analyzer.DataStructs.MU_PRESSURE;
                        break;

                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_SPEED:
                        // PitotUnit is used without a byte cast, so the bounds check below is what
                        // guards both ends of its range.
                        MU_index = cfg5.PitotUnit;
                        MU_table = Core.Data.Analyzer.DataStructs.MU_VELOCITY;
                        break;

                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_I_ION:
                        MU_index = 0;       // I NEED THE 0 index to be valid.. Always!
                        MU_table = Core.Data.Analyzer.DataStructs.MU_I_ION;
                        break;

                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_H2S_LOW:
                        if (!ppm)
                        {
                            // H2S has its own unit setting and table; only the low-range type is
                            // handled.
                            MU_index = (byte)cfg5.UnitH2S;
                        }

                        MU_table = Core.Data.Analyzer.DataStructs.MU_H2S_CONCENTRATION;
                        break;

                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_NH3:
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_NH3_LOW:
                        if (!ppm)
                        {
                            MU_index = (byte)cfg5.UnitNH3;
                        }

                        MU_table = Core.Data.Analyzer.DataStructs.MU_NH3_CONCENTRATION;
                        break;

                    // H2 (% volume)
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_H2_HIGH:
                    // Shares the unit setting and label table with TYPE_H2, so all three H2 types
                    // display the same unit.
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_H2_LOW:
                        if (!ppm)
                        {
                            MU_index = (byte)cfg5.UnitH2;
                        }

                        MU_table = Core.Data.Analyzer.DataStructs.MU_H2_CONCENTRATION;
                        break;

                    // Assigns the same "NA" text again and leaves MU_table null, so the bounds
                    // check fails and "NA" is returned.
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_DUMMY:
                        outS = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("NA");
                        break;
                }
            }
            catch 
            {
            }

            // set data only if all elements seems to be good!
            if (MU_table != null && MU_index >= 0 && MU_index < MU_table.Length)
            {
                // Reached only when all three checks pass; for example a table of 3 labels with an
                // index of 3 fails the length test and the method returns "NA" instead of
                // throwing.
                outS = MU_table[MU_index];
            }

            // The result is never null unless a table entry or the translation itself is null.
            return outS;
        }

        /// <summary>
        /// Builds the units a user can pick for an alarm category: the byte is cast to
        /// ALARM_TYPE_ENUM, the matching unit enum array is walked in order, and each entry becomes
        /// a pair of its byte value and the text from ReportStringsManager.GetMUTrans. Categories
        /// without a case return an empty list, never null, so callers can bind the result
        /// directly.
        /// </summary>
        public static List<EnumTrans<byte>> GetMUsByAlarm(byte typeb)
        {
            // C# allows casting any byte to the enum even if no member has that value; such
            // values, like ALARM_EMPTY, reach the default branch.
            ALARM_TYPE_ENUM type = (ALARM_TYPE_ENUM)typeb;
            List<EnumTrans<byte>> list = new List<EnumTrans<byte>>();
            Core.Data.Analyzer.UNIT_GAS_ENUM[] testT;
            switch (type)
            {
                case ALARM_TYPE_ENUM.ALARM_O2:
                    // Entries keep the array order, so the list position matches the position in
                    // MU_O2_CONCENTRATION_U.
                    testT = Core.Data.Analyzer.DataStructs.MU_O2_CONCENTRATION_U;
                    for (int i = 0; i < testT.Length; i++)
                    {
                        Core.Data.Analyzer.UNIT_GAS_ENUM temp = testT[i];
                        list.Add(new EnumTrans<byte>()
                        {
                            Enum = (byte)temp,
                            Trans = Core.Report.ReportStringsManager.GetMUTrans(temp)
                        });
                    }
                    break;

                // These four gas alarms all offer the units from the CO unit array.
                case ALARM_TYPE_ENUM.ALARM_CO:
                case ALARM_TYPE_ENUM.ALARM_NO:
                case ALARM_TYPE_ENUM.ALARM_NO2:
                case ALARM_TYPE_ENUM.ALARM_SO2:
                    testT = Core.Data.Analyzer.DataStructs.MU_CO_CONCENTRATION_U;
                    for (int i = 0; i < testT.Length; i++)
                    {
                        Core.Data.Analyzer.UNIT_GAS_ENUM temp = testT[i];
                        list.Add(new EnumTrans<byte>()
                        {
                            Enum = (byte)temp,
                            Trans = Core.Report.ReportStringsManager.GetMUTrans(temp)
                        });
                    }
                    break;

                case ALARM_TYPE_ENUM.ALARM_CxHy:
                    testT = Core.Data.Analyzer.DataStructs.MU_CxHy_CONCENTRATION_U;
                    for (int i = 0; i < testT.Length; i++)
                    {
                        Core.Data.Analyzer.UNIT_GAS_ENUM temp = testT[i];
                        list.Add(new EnumTrans<byte>()
                        {
                            Enum = (byte)temp,
                            Trans = Core.Report.ReportStringsManager.GetMUTrans(temp)
                        });
                    }
                    break;

                case ALARM_TYPE_ENUM.ALARM_H2S:
                    testT = Core.Data.Analyzer.DataStructs.MU_H2S_CONCENTRATION_U;
                    for (int i = 0; i < testT.Length; i++)
                    {
                        Core.Data.Analyzer.UNIT_GAS_ENUM temp = testT[i];
                        list.Add(new EnumTrans<byte>()
                        {
                            Enum = (byte)temp,
                            Trans = Core.Report.ReportStringsManager.GetMUTrans(temp)
                        });
                    }
                    break;

                case ALARM_TYPE_ENUM.ALARM_CO2IR:
                    testT = Core.Data.Analyzer.DataStructs.MU_CO2IR_CONCENTRATION_U;
                    for (int i = 0; i < testT.Length; i++)
                    {
                        Core.Data.Analyzer.UNIT_GAS_ENUM temp = testT[i];
                        list.Add(new EnumTrans<byte>()
                        {
                            Enum = (byte)temp,
                            Trans = Core.Report.ReportStringsManager.GetMUTrans(temp)
                        });
                    }
                    break;

                case ALARM_TYPE_ENUM.ALARM_NH3:
                    testT = Core.Data.Analyzer.DataStructs.MU_NH3_CONCENTRATION_U;
                    for (int i = 0; i < testT.Length; i++)
                    {
                        Core.Data.Analyzer.UNIT_GAS_ENUM temp = testT[i];
                        list.Add(new EnumTrans<byte>()
                        {
                            Enum = (byte)temp,
                            Trans = Core.Report.ReportStringsManager.GetMUTrans(temp)
                        });
                    }
                    break;

                case ALARM_TYPE_ENUM.ALARM_H2:
                    testT = Core.Data.Analyzer.DataStructs.MU_H2_CONCENTRATION_U;
                    for (int i = 0; i < testT.Length; i++)
                    {
                        Core.Data.Analyzer.UNIT_GAS_ENUM temp = testT[i];
                        list.Add(new EnumTrans<byte>()
                        {
                            Enum = (byte)temp,
                            Trans = Core.Report.ReportStringsManager.GetMUTrans(temp)
                        });
                    }
                    break;

                case ALARM_TYPE_ENUM.ALARM_PdiffInt:
                case ALARM_TYPE_ENUM.ALARM_PlowExt:
                    // Pressure alarms read a UNIT_PRESS_ENUM array, but the values are cast to
                    // byte, so the caller receives the same list type as for gas alarms.
                    Core.Data.Analyzer.UNIT_PRESS_ENUM[] testP = Core.Data.Analyzer.DataStructs.MU_PRESSURE_U;
                    for (int i = 0; i < testP.Length; i++)
                    {
                        Core.Data.Analyzer.UNIT_PRESS_ENUM temp = testP[i];
                        list.Add(new EnumTrans<byte>()
                        {
                            Enum = (byte)temp,
                            Trans = Core.Report.ReportStringsManager.GetMUTrans(temp)
                        });
                    }
                    break;

                case ALARM_TYPE_ENUM.ALARM_T1:
                case ALARM_TYPE_ENUM.ALARM_T2:
                    // Both temperature alarms offer the same temperature unit list, again returned
                    // as byte values.
                    Core.Data.Analyzer.UNIT_TEMP_ENUM[] testT2 = Core.Data.Analyzer.DataStructs.MU_TEMPERATURE_U;
                    for (int i = 0; i < testT2.Length; i++)
                    {
                        Core.Data.Analyzer.UNIT_TEMP_ENUM temp = testT2[i];
                        list.Add(new EnumTrans<byte>()
                        {
                            Enum = (byte)temp,
                            Trans = Core.Report.ReportStringsManager.GetMUTrans(temp)
                        });
                    }
                    break;


                // Unhandled categories add nothing, leaving the list empty.
                default:
                    break;
            }

            // A new list is built on every call, so callers may modify it without affecting later
            // calls.
            return list;
        }

        /// <summary>
        /// Maps a measurement type to the alarm category used for its unit list and limits. Only
        /// gas types are mapped; every other type, including TYPE_CO_COMPENSATED, TYPE_NOx and the
        /// temperature types, yields ALARM_EMPTY, and passing (byte)ALARM_EMPTY to GetMUsByAlarm
        /// then gives an empty list.
        /// </summary>
        public static ALARM_TYPE_ENUM AlarmGasType(Core.Data.Analyzer.MEAS_TYPE_ENUM gas)
        {
            ALARM_TYPE_ENUM ret;
            switch (gas)
            {
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_O2:
                    ret = ALARM_TYPE_ENUM.ALARM_O2; break;

                // The four CO range variants share one alarm category; the compensated and
                // electronic CO types are not listed and fall to the default.
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO:
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO_LOW:
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO_20000:
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO_100000:
                    ret = ALARM_TYPE_ENUM.ALARM_CO; break;

                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_NO:
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_NO_LOW:
                    ret = ALARM_TYPE_ENUM.ALARM_NO; break;

                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_NO2:
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_NO2_LOW:
                    ret = ALARM_TYPE_ENUM.ALARM_NO2; break;

                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_SO2:
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_SO2_LOW:
                // All three SO2 variants, including the 200 low range, share the SO2 alarm.
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_SO2_200_LOW:
                    ret = ALARM_TYPE_ENUM.ALARM_SO2; break;

                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CxHy:
                    ret = ALARM_TYPE_ENUM.ALARM_CxHy; break;

                // Only the low-range H2S type is mapped.
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_H2S_LOW:
                    ret = ALARM_TYPE_ENUM.ALARM_H2S; break;

                // Only the 20 and 50 range variants are mapped; plain TYPE_CO2IR falls to the
                // default and gets ALARM_EMPTY.
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO2IR_20:
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO2IR_50:
                    ret = ALARM_TYPE_ENUM.ALARM_CO2IR; break;

                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_NH3:
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_NH3_LOW:
                    ret = ALARM_TYPE_ENUM.ALARM_NH3; break;

                // H2 (% volume)
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_H2:
                // All three H2 types map to one alarm, matching F24GetMUGas, which uses the same
                // H2 table for them.
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_H2_LOW:
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_H2_HIGH:
                    ret = ALARM_TYPE_ENUM.ALARM_H2; break;

                // ALARM_EMPTY marks "no alarm category" rather than an error, so this method never
                // throws.
                default:
                    ret = ALARM_TYPE_ENUM.ALARM_EMPTY;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Converts an analysis-list code to the report-list member with the same suffix, including
        /// the Empty, MAX and DUMMY markers. A value with no case, such as a byte cast to the enum
        /// that names no member, throws NotImplementedException carrying the value's text, and
        /// ReportsListGet does not catch it.
        /// </summary>
        public static Analyzer.REPORT_LIST_ENUM Analysis2Report(Analyzer.ANALYSIS_LIST_ENUM analysis)
        {
            switch (analysis)
            {
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Empty:
                    return REPORT_LIST_ENUM.REPORT_LIST_Empty;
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
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas3;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas4;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx:
                    return REPORT_LIST_ENUM.REPORT_LIST_NOx;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Draft:
                    return REPORT_LIST_ENUM.REPORT_LIST_Draft;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_PI:
                    return REPORT_LIST_ENUM.REPORT_LIST_PI;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTO:
                    return REPORT_LIST_ENUM.REPORT_LIST_COAUTO;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTORefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_P:
                    return REPORT_LIST_ENUM.REPORT_LIST_P;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_CO_EXT:
                    return REPORT_LIST_ENUM.REPORT_LIST_CO_EXT;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm;
                // MAX and DUMMY are translated too, so marker values in an analysis list pass into
                // the report list instead of causing an exception.
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_MAX:
                    return REPORT_LIST_ENUM.REPORT_LIST_MAX;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_DUMMY:
                    return REPORT_LIST_ENUM.REPORT_LIST_DUMMY;
                default:
                    // The value's ToString shows the name, or the number if it names no member,
                    // which identifies the rejected entry.
                    throw new NotImplementedException("K0DataStructsFunctions.Analysis2Report: Invalid Analysis List: " + analysis.ToString());
            }
        }

        /// <summary>
        /// Converts a stored analysis list into a report list of the same length and order, one
        /// byte per entry. For example the input [GasO2, DUMMY, Tflue] gives three report bytes and
        /// nonDummyCount 2; an empty array gives an empty result with a count of 0.
        /// </summary>
        public static byte[] ReportsListGet(byte[] analysesList, out int nonDummyCount)
        {
            // The out parameter must be assigned before the loop; with a null input the foreach
            // throws and the caller never reads the count.
            nonDummyCount = 0;
            List<byte> reportList = new List<byte>();
            foreach (byte anaEle in analysesList)
            {
                // Each byte is cast to ANALYSIS_LIST_ENUM first; one unknown value makes
                // Analysis2Report throw and aborts the whole conversion, with no partial result
                // returned.
                REPORT_LIST_ENUM repEle = K0DataStructsFunctions.Analysis2Report((ANALYSIS_LIST_ENUM)anaEle);
                reportList.Add((byte)repEle);
                // Only DUMMY is excluded from the count; Empty and MAX entries are counted as
                // non-dummy.
                if (repEle != REPORT_LIST_ENUM.REPORT_LIST_DUMMY)
                {
                    nonDummyCount++;
                }
            }

            // ToArray returns a new array, so the result does not share storage with the input.
            return reportList.ToArray();
        }
    }
}
