using System;
using System.Runtime.Serialization;

namespace AASW08_Lib.Core.Data.Analyzer
{
    /// <summary>
    /// Configuration page 4 (user settings: fuel, operator, memory, data logger, altitude, printer).
    /// </summary>
    [Serializable]
    public abstract class Configuration4 : VComBindable, ISerializable
    {
        public abstract byte Combustible { get; set; }
        public abstract byte Operator { get; set; }

        /// <summary>
        /// Memory slot the next analysis goes to.
        /// </summary>
        public abstract ushort Record { get; set; }
        public abstract float Altitude { get; set; }
        public abstract byte AltitudeUnit { get; set; }
        public abstract uint RHAir { get; set; }
        public abstract byte PrinterType { get; set; }
        public abstract DATA_LOGGER_MODE_ENUM DataloggerMode { get; set; }

        /// <summary>
        /// Interval of the UNI 10389 data logger.
        /// </summary>
        public abstract ushort DataloggerPeriodUNI10389 { get; set; }

        /// <summary>
        /// Interval, unit and samples of the current data logger mode.
        /// </summary>
        public abstract ushort GetDataLoggerInterval();
        public abstract UNIT_TIME_ENUM GetDataLoggerUnit();
        public abstract ushort GetDataLoggerSamples();

        /// <summary>
        /// Sets the data logger mode with the interval, unit and samples of that mode.
        /// </summary>
        public abstract void SetDataLogger(DATA_LOGGER_MODE_ENUM mode, ushort interval, UNIT_TIME_ENUM unit, ushort samples);

        /// <summary>
        /// Position of a data logger mode in the period, unit and samples arrays of the page (the first for an unknown mode).
        /// </summary>
        protected static int ModeIndex(DATA_LOGGER_MODE_ENUM mode)
        {
            return mode < DATA_LOGGER_MODE_ENUM.DATA_LOGGER_MODE_MAX ? (int)mode : 0;
        }

        public abstract byte[] ToRawByte();
        public abstract Configuration4 Copy();

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("rawData", ToRawByte());
        }
    }
}
