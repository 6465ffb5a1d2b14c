/*
 * Alarm model of the K2. It is built the same way as the K0 alarm and offers a longer list of
 * watchable alarm types.
 */
using System.Collections.Generic;
using AASW08_Lib.Core.Data.Analyzer;
using MITEVEX.Lang;

namespace AASW08_Lib.Core.K2.Data.Analyzer
{
    public class K2Alarm : Alarm
    {
        /// <summary>
        /// The relay defaults to NONE. The id and the device entry go unchanged to the base Alarm.
        /// </summary>
        public K2Alarm(int id, DataStructs.SINGLE_ALARM singleAlarm, RELAY_ENUM relay = RELAY_ENUM.NONE) : base(id, singleAlarm, relay)
        {
        }

        /// <summary>
        /// Measures a K2 alarm can watch (those K2DataStructsFunctions.GetMUsByAlarm knows).
        /// </summary>
        public static List<EnumTrans<byte>> Measures(AnalyzerData aData)
        {
            // This list has 21 types against the K0's 15. It adds COIR, HCIR, flow rate and the
            // O2, H2 and fuel on/off alarms.
            return MeasuresOf(ALARM_TYPE_ENUM.ALARM_EMPTY, ALARM_TYPE_ENUM.ALARM_O2, ALARM_TYPE_ENUM.ALARM_CO, ALARM_TYPE_ENUM.ALARM_NO, ALARM_TYPE_ENUM.ALARM_NO2, ALARM_TYPE_ENUM.ALARM_SO2, ALARM_TYPE_ENUM.ALARM_CxHy,
                ALARM_TYPE_ENUM.ALARM_H2S, ALARM_TYPE_ENUM.ALARM_CO2IR, ALARM_TYPE_ENUM.ALARM_COIR, ALARM_TYPE_ENUM.ALARM_NH3, ALARM_TYPE_ENUM.ALARM_H2, ALARM_TYPE_ENUM.ALARM_HCIR,
                ALARM_TYPE_ENUM.ALARM_PdiffInt, ALARM_TYPE_ENUM.ALARM_PlowExt, ALARM_TYPE_ENUM.ALARM_T1, ALARM_TYPE_ENUM.ALARM_T2, ALARM_TYPE_ENUM.ALARM_FLOW_RATE,
                ALARM_TYPE_ENUM.ALARM_O2_ON_OFF, ALARM_TYPE_ENUM.ALARM_H2_ON_OFF, ALARM_TYPE_ENUM.ALARM_FUEL_ON_OFF);
        }
    }
}
