using AASW08_Lib.Core.Data.Analyzer;
using System;

namespace EVVARIO.Models
{
    public class Duration
    {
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

        public override string ToString()
        {
            return DurationAdimensional.ToString() + MU.ToString().Replace("UNIT_TIME_ENUM.", "") + " " + DurationSeconds.ToString() + "s " + DurationMinutes.ToString() + "m " + DurationHours.ToString() + "h";
        }

    }
}
