/*
 * Holds a time span as a number plus a unit and converts it to seconds, minutes or hours.
 * DurationConv converts through DataStructsFunctions.UnitConv_Time and clamps the result to the
 * range 1 to 65535, and the per-unit properties read through it. DurationEscalation uses the
 * seconds value to pick the largest whole unit.
 */
using AASW08_Lib.Core.Data.Analyzer;
using System;

namespace EVVARIO.Models
{
    public class Duration
    {
        /// <summary>
        /// The defaults describe zero seconds, which DurationConv reports as 1.
        /// </summary>
        private int _DurationAdimensional = 0;
        private UNIT_TIME_ENUM _MU = UNIT_TIME_ENUM.Seconds;

        public int DurationAdimensional
        {
            get
            {
                return _DurationAdimensional;
            }
            set
            {
                _DurationAdimensional = value;
            }
        }

        public UNIT_TIME_ENUM MU
        {
            get
            {
                return _MU;
            }
            set
            {
                _MU = value;
            }
        }

        public int DurationSeconds
        {
            get
            {
                return DurationConv(UNIT_TIME_ENUM.Seconds);
            }
        }
        public int DurationMinutes
        {
            get
            {
                return DurationConv(UNIT_TIME_ENUM.Minutes);
            }
        }
        public int DurationHours
        {
            get
            {
                return DurationConv(UNIT_TIME_ENUM.Hours);
            }
        }


        /// <summary>
        /// Results above UInt16.MaxValue become 65535 and results of zero or below become 1, so a
        /// conversion never yields 0; a zero duration, for example, is reported as 1 in any unit.
        /// </summary>
        public ushort DurationConv(UNIT_TIME_ENUM mu)
        {
            var tmp = DataStructsFunctions.UnitConv_Time(DurationAdimensional, MU, mu, false);
            if (tmp > UInt16.MaxValue)
            {
                tmp = UInt16.MaxValue;
            }
            if (tmp <= 0)
            {
                tmp = 1;
            }
            return (UInt16)tmp;
        }

        /// <summary>
        /// The duration in the largest unit (hours, minutes, seconds) that holds it exactly.
        /// </summary>
        public void DurationEscalation(out ushort value, out UNIT_TIME_ENUM mu)
        {
            // DurationSeconds is clamped, so at most 65535 seconds are considered. For example,
            // 7200 gives 2 hours and 120 gives 2 minutes, while 90 is divisible by neither 3600
            // nor 60 and stays 90 seconds.
            int seconds = DurationSeconds;
            if (seconds % 3600 == 0)
            {
                value = (ushort)(seconds / 3600);
                mu = UNIT_TIME_ENUM.Hours;
            }
            else if (seconds % 60 == 0)
            {
                value = (ushort)(seconds / 60);
                mu = UNIT_TIME_ENUM.Minutes;
            }
            else
            {
                value = (ushort)seconds;
                mu = UNIT_TIME_ENUM.Seconds;
            }
        }

        public override string ToString()
        {
            // Lists the raw value and unit, followed by the three clamped conversions.
            return DurationAdimensional.ToString() + MU.ToString().Replace("UNIT_TIME_ENUM.", "") + " " + DurationSeconds.ToString() + "s " + DurationMinutes.ToString() + "m " + DurationHours.ToString() + "h";
        }

    }
}
