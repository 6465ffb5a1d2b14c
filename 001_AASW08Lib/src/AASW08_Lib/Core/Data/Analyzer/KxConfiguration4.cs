/*
 * Keeps the K0/K6 user-settings page as a marshalled struct, built from device bytes or a
 * serialized byte image and turned back into bytes by ToRawByte. Each property reads or writes one
 * struct field in place, and the data logger getters and SetDataLogger share the three 5-entry
 * arrays through the slot ModeIndex gives for a mode.
 */
using System;
using System.Runtime.Serialization;

namespace AASW08_Lib.Core.Data.Analyzer
{
    /// <summary>
    /// Configuration page 4 (user settings) of the K0 and K6, which share its layout (KxDataStructs.CONFIGURATION_4);
    /// the K2 page carries more (K2Configuration4).
    /// </summary>
    [Serializable]
    public abstract class KxConfiguration4 : Configuration4
    {
        private KxDataStructs.CONFIGURATION_4 _conf4;

        protected KxConfiguration4(byte[] rawData)
        {
            _conf4 = FromRawByte<KxDataStructs.CONFIGURATION_4>(rawData);
        }

        protected KxConfiguration4(SerializationInfo info, StreamingContext ctxt)
        {
            // Rebuilds the page from the byte array stored under "rawData"; GetValue throws
            // SerializationException when that entry is missing.
            _conf4 = FromRawByte<KxDataStructs.CONFIGURATION_4>((byte[])info.GetValue("rawData", typeof(byte[])));
        }

        public override byte Combustible { get => _conf4.combustible; set => _conf4.combustible = value; }
        public override byte Operator { get => _conf4.operator_index; set => _conf4.operator_index = value; }
        public override ushort Record { get => _conf4.record; set => _conf4.record = value; }
        /// <summary>
        /// The page stores a ushort, so a fractional altitude loses its fraction, e.g. 312.8 is
        /// stored as 312.
        /// </summary>
        public override float Altitude { get => _conf4.altitude; set => _conf4.altitude = (ushort)value; }
        public override byte AltitudeUnit { get => _conf4.altitude_unit; set => _conf4.altitude_unit = value; }
        public override uint RHAir { get => _conf4.rh_air; set => _conf4.rh_air = (byte)value; }
        public override byte PrinterType { get => _conf4.printer_type; set => _conf4.printer_type = value; }
        public override DATA_LOGGER_MODE_ENUM DataloggerMode { get => _conf4.datalogger_mode; set => _conf4.datalogger_mode = value; }
        public override ushort DataloggerPeriodUNI10389 { get => _conf4.datalogger_period_uni10389; set => _conf4.datalogger_period_uni10389 = value; }

        /// <summary>
        /// Reads the slot of the mode currently on the page; an index outside 0..4 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public override ushort GetDataLoggerInterval() => _conf4.datalogger_period[ModeIndex(DataloggerMode)];

        public override UNIT_TIME_ENUM GetDataLoggerUnit() => _conf4.datalogger_unit[ModeIndex(DataloggerMode)];

        public override ushort GetDataLoggerSamples() => _conf4.datalogger_samples[ModeIndex(DataloggerMode)];

        public override void SetDataLogger(DATA_LOGGER_MODE_ENUM mode, ushort interval, UNIT_TIME_ENUM unit, ushort samples)
        {
            // The mode is stored first so the getters afterwards read the slot just written; slots
            // of the other modes keep their values.
            DataloggerMode = mode;
            int i = ModeIndex(mode);
            _conf4.datalogger_period[i] = interval;
            _conf4.datalogger_unit[i] = unit;
            _conf4.datalogger_samples[i] = samples;
        }

        public override byte[] ToRawByte()
        {
            return ToRawByte<KxDataStructs.CONFIGURATION_4>(_conf4);
        }
    }
}
