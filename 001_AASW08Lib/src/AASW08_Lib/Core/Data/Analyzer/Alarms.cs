/*
 * Wraps an analyzer alarm configuration held as a DataStructs.ALARM struct built from a raw byte
 * buffer, with properties reading and writing the struct's fields in place. Serialization stores
 * the struct's bytes under the key "bdata" and the serialization constructor rebuilds the struct
 * from them. Copy works the same way, going through ToRawByte and the byte constructor. The static
 * helpers build translated option lists: measures and units are chosen by analyzer family, while
 * alarm modes and relays come from fixed lists.
 */
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.VCom;
using System;
using System.Collections.Generic;

namespace AASW08_Lib.Core.Data.Analyzer
{
    [Serializable]
    public class Alarms : VComBindable, System.Runtime.Serialization.ISerializable
    {
        #region Fields
        private DataStructs.ALARM data; //Analyzer Alarms. 
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Every public constructor chains here before it assigns data.
        /// </summary>
        private Alarms()
        {
            Relays = new RELAY_ENUM[10];
        }

        public Alarms(Byte[] rawData) : this() => data = this.FromRawByte<DataStructs.ALARM>(rawData);

        public Alarms(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) : this()
        {
            Byte[] bdata = (Byte[])info.GetValue("bdata", typeof(Byte[]));
            data = this.FromRawByte<DataStructs.ALARM>(bdata);
        }
        #endregion Constructors

        #region Properties
        public Byte Pattern { get { return data.pattern; } set { data.pattern = value; } }
        public Byte Version { get { return data.version; } set { data.version = value; } }
        public DataStructs.SINGLE_ALARM[] Number { get { return data.number; } }
        /// <summary>
        /// Replaces the alarm array with a new one sized to the list and overwrites the first
        /// alarms.Count relay slots. Relay slots past that count keep their old values. For
        /// example, 3 alarms give number a length of 3 and rewrite relay[0] to relay[2]. The relay
        /// array must already hold at least alarms.Count entries, or an IndexOutOfRangeException is
        /// thrown.
        /// </summary>
        public void NumberSet(List<Alarm> alarms)
        {
            DataStructs.SINGLE_ALARM[] tmpSa = new DataStructs.SINGLE_ALARM[alarms.Count];
            // The new array is assigned before it is filled, so the struct sees each element as it
            // is written in the loop.
            data.number = tmpSa;
            for (int i = 0; i < alarms.Count; i++)
            {
                tmpSa[i] = alarms[i].ToSingleAlarm(out var relay);
                data.relay[i] = relay;
            }
        }
        public RELAY_ENUM[] Relays { get { return data.relay; } set { data.relay = value; } }
        public ushort CRC16 { get { return data.crc16; } set { data.crc16 = value; } }
        #endregion Properties

        #region Methods
        public Alarms Copy()
        {
            return new Alarms(ToRawByte());
        }

        public Byte[] ToRawByte() => this.ToRawByte<DataStructs.ALARM>(data);

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) => info.AddValue("bdata", ToRawByte());

        /// <summary>
        /// A null aData gives a null Family, which matches no case and ends in the
        /// NotImplementedException, as does any family other than K0, K2 or K6.
        /// </summary>
        public static List<EnumTrans<Byte>> Measures(AnalyzerData aData)
        {
            switch (aData?.Family)
            {
                case e_AnalyzerType.K0:
                    return Core.K0.Data.Analyzer.K0Alarm.Measures(aData);
                case e_AnalyzerType.K2:
                    return Core.K2.Data.Analyzer.K2Alarm.Measures(aData);
                case e_AnalyzerType.K6:
                    return Core.K6.Data.Analyzer.K6Alarm.Measures(aData);
            }

            throw new System.NotImplementedException("AlarmsMeasures, AnalyzerTag" + aData?.Family);
        }


        /// <summary>
        /// When onOffKind is true the list holds only AMN_TYPE and AMN_FORCED_TRIGGERED. When it is
        /// false, the two threshold modes are inserted between them, giving four entries in that
        /// order.
        /// </summary>
        public static List<EnumTrans<ALARM_MODE_ENUM>> Modes(bool onOffKind)
        {
            List<EnumTrans<ALARM_MODE_ENUM>> result = new List<EnumTrans<ALARM_MODE_ENUM>>();
            result.Add(new EnumTrans<ALARM_MODE_ENUM>() { Enum = ALARM_MODE_ENUM.AMN_TYPE, Trans = LanguageManager.Instance[617] });

            if (!onOffKind)
            {
                result.Add(new EnumTrans<ALARM_MODE_ENUM>() { Enum = ALARM_MODE_ENUM.AMN_OFF_TH1, Trans = LanguageManager.Instance[618] });
                result.Add(new EnumTrans<ALARM_MODE_ENUM>() { Enum = ALARM_MODE_ENUM.AMN_ON_TH2, Trans = LanguageManager.Instance[619] });
            }
            result.Add(new EnumTrans<ALARM_MODE_ENUM>() { Enum = ALARM_MODE_ENUM.AMN_FORCED_TRIGGERED, Trans = LanguageManager.Instance[455] });

            return result;
        }


        /// <summary>
        /// Dispatches alarmTypeEnum to the family-specific lookup. Null data or an unhandled family
        /// throws, in the same way as Measures.
        /// </summary>
        public static List<EnumTrans<Byte>> Mus(AnalyzerData aData, Byte alarmTypeEnum)
        {
            switch (aData?.Family)
            {
                case e_AnalyzerType.K0:
                    return Core.K0.Data.Analyzer.K0DataStructsFunctions.GetMUsByAlarm(alarmTypeEnum);
                case e_AnalyzerType.K2:
                    return Core.K2.Data.Analyzer.K2DataStructsFunctions.GetMUsByAlarm(alarmTypeEnum);
                case e_AnalyzerType.K6:
                    return Core.K6.Data.Analyzer.K6DataStructsFunctions.GetMUsByAlarm(alarmTypeEnum);
            }

            throw new System.NotImplementedException("Alarms MUs, Analyzer Family" + aData?.Family);
        }


        /// <summary>
        /// Builds a new list on every access, so the labels use the language current at that
        /// moment. Relays 0 to 3 share one translated prefix followed by their number, and NONE
        /// comes last.
        /// </summary>
        public static List<EnumTrans<RELAY_ENUM>> RelaysCombo => new List<EnumTrans<RELAY_ENUM>>
        {
            new EnumTrans<RELAY_ENUM>() { Enum = RELAY_ENUM.RELAY_0, Trans = LanguageManager.Instance[3264] + " 0" },
            new EnumTrans<RELAY_ENUM>() { Enum = RELAY_ENUM.RELAY_1, Trans = LanguageManager.Instance[3264] + " 1" },
            new EnumTrans<RELAY_ENUM>() { Enum = RELAY_ENUM.RELAY_2, Trans = LanguageManager.Instance[3264] + " 2" },
            new EnumTrans<RELAY_ENUM>() { Enum = RELAY_ENUM.RELAY_3, Trans = LanguageManager.Instance[3264] + " 3" },
            new EnumTrans<RELAY_ENUM>() { Enum = RELAY_ENUM.NONE, Trans = LanguageManager.Instance[454] }
        };
        #endregion Methods
    }
}
