/*
 * Alarm model of the K0. It builds an alarm from a device SINGLE_ALARM entry and lists, through
 * the base MeasuresOf, the 15 alarm types a K0 alarm may watch.
 */
using System.Collections.Generic;
using AASW08_Lib.Core.Data.Analyzer;
using MITEVEX.Lang;

namespace AASW08_Lib.Core.K0.Data.Analyzer
{
    public class K0Alarm : Alarm
    {
        /// <summary>
        /// The relay defaults to NONE when the caller gives none. The id and the device entry go
        /// unchanged to the base Alarm.
        /// </summary>
        public K0Alarm(int id, DataStructs.SINGLE_ALARM singleAlarm, RELAY_ENUM relay = RELAY_ENUM.NONE) : base(id, singleAlarm, relay)
        {
        }

        /// <summary>
        /// Measures a K0 alarm can watch (those K0DataStructsFunctions.GetMUsByAlarm knows).
        /// </summary>
        public static List<EnumTrans<byte>> Measures(AnalyzerData aData)
        {
            return MeasuresOf(ALARM_TYPE_ENUM.ALARM_EMPTY, ALARM_TYPE_ENUM.ALARM_O2, ALARM_TYPE_ENUM.ALARM_CO, ALARM_TYPE_ENUM.ALARM_NO, ALARM_TYPE_ENUM.ALARM_NO2, ALARM_TYPE_ENUM.ALARM_SO2, ALARM_TYPE_ENUM.ALARM_CxHy,
                ALARM_TYPE_ENUM.ALARM_H2S, ALARM_TYPE_ENUM.ALARM_CO2IR, ALARM_TYPE_ENUM.ALARM_NH3, ALARM_TYPE_ENUM.ALARM_H2, ALARM_TYPE_ENUM.ALARM_PdiffInt, ALARM_TYPE_ENUM.ALARM_PlowExt,
                ALARM_TYPE_ENUM.ALARM_T1, ALARM_TYPE_ENUM.ALARM_T2);
        }
    }
}
