using System;
using System.Collections.Generic;
using MITEVEX.Lang;

namespace AASW08_Lib.Core.Data.Analyzer
{
    /// <summary>
    /// One alarm of the device (DataStructs.SINGLE_ALARM) with the relay it drives, as the user edits it.
    /// </summary>
    public class Alarm
    {
        private DataStructs.SINGLE_ALARM data;
        private RELAY_ENUM relay;
        private bool isChanged;

        public Alarm(int id, DataStructs.SINGLE_ALARM singleAlarm, RELAY_ENUM relay = RELAY_ENUM.NONE)
        {
            ID = id;
            data = singleAlarm;
            this.relay = relay;
        }

        /// <summary>
        /// 1-based number of the alarm.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Measure watched (ALARM_TYPE_ENUM), 0 for a free alarm.
        /// </summary>
        public byte Type
        {
            get => data.type;
            set { isChanged |= data.type != value; data.type = value; }
        }

        public string TypeS => TypeName((ALARM_TYPE_ENUM)data.type);

        public ALARM_MODE_ENUM Mode
        {
            get => data.mode;
            set { isChanged |= data.mode != value; data.mode = value; }
        }

        /// <summary>
        /// Measure unit of the threshold (UNIT_..._ENUM of the measure).
        /// </summary>
        public byte Unit
        {
            get => data.unit;
            set { isChanged |= data.unit != value; data.unit = value; }
        }

        /// <summary>
        /// Threshold as a number, with the resolution the device gave it.
        /// </summary>
        public decimal ThresholdForHumans
        {
            get => new m64(data.threshold).ToDecimal();
            set
            {
                m64 threshold = new m64(data.threshold);
                decimal old = threshold.ToDecimal();
                threshold.SetDecimal(value);
                data.threshold = threshold.ToM64RAW();
                isChanged |= old != threshold.ToDecimal();
            }
        }

        /// <summary>
        /// Relay driven by the alarm; stored apart from the alarm (DataStructs.ALARM.relay), see ToSingleAlarm.
        /// </summary>
        public RELAY_ENUM VolatileRelay
        {
            get => relay;
            set { isChanged |= relay != value; relay = value; }
        }

        public bool IsChanged => isChanged;

        public void ResetIsChanged()
        {
            isChanged = false;
        }

        public DataStructs.SINGLE_ALARM ToSingleAlarm(out RELAY_ENUM relay)
        {
            relay = this.relay;
            return data;
        }

        public static string TypeName(ALARM_TYPE_ENUM type)
        {
            return type.ToString().Replace("ALARM_", "").Replace("_ON_OFF", " On/Off").Replace('_', ' ');
        }

        /// <summary>
        /// The measures an alarm of the family can watch.
        /// </summary>
        protected static List<EnumTrans<byte>> MeasuresOf(params ALARM_TYPE_ENUM[] types)
        {
            List<EnumTrans<byte>> result = new List<EnumTrans<byte>>();
            foreach (ALARM_TYPE_ENUM type in types)
                result.Add(new EnumTrans<byte> { Enum = (byte)type, Trans = TypeName(type) });
            return result;
        }
    }
}
