/*
 * Gives the K2's page 4 layout to the shared Configuration4 members and adds the H2 settings.
 * Unlike the K0 page, this class holds its own CONFIGURATION_4 struct, and every property reads or
 * writes it directly. Data logger interval, unit and sample count are stored per mode in three
 * parallel arrays, picked by ModeIndex of the current DataloggerMode. ToRawByte serializes _conf4,
 * and Copy and deserialization both rebuild the struct from those raw bytes.
 */
using System;
using System.Runtime.Serialization;
using AASW08_Lib.Core.Data.Analyzer;

namespace AASW08_Lib.Core.K2.Data.Analyzer
{
    /// <summary>
    /// K2 configuration page 4 (user settings).
    /// </summary>
    [Serializable]
    public class K2Configuration4 : Configuration4, ISerializable
    {
        /// <summary>
        /// This holds the whole page. Nothing else keeps a second view of it, so the raw bytes
        /// always reflect the property values.
        /// </summary>
        private K2DataStructs.CONFIGURATION_4 _conf4;

        public K2Configuration4(byte[] rawData)
        {
            _conf4 = FromRawByte<K2DataStructs.CONFIGURATION_4>(rawData);
        }

        /// <summary>
        /// Deserialization reads the page from the "rawData" entry. The serialized form must store
        /// the raw bytes under exactly that name.
        /// </summary>
        public K2Configuration4(SerializationInfo info, StreamingContext ctxt)
        {
            _conf4 = FromRawByte<K2DataStructs.CONFIGURATION_4>((byte[])info.GetValue("rawData", typeof(byte[])));
        }

        public override byte Combustible { get => _conf4.combustible; set => _conf4.combustible = value; }
        public override byte Operator { get => _conf4.operator_index; set => _conf4.operator_index = value; }
        public override ushort Record { get => _conf4.record; set => _conf4.record = value; }
        /// <summary>
        /// The float is cast to ushort, so the fraction is dropped: 123.7 is stored as 123, and the
        /// getter only ever returns whole numbers.
        /// </summary>
        public override float Altitude { get => _conf4.altitude; set => _conf4.altitude = (ushort)value; }
        public override byte AltitudeUnit { get => _conf4.altitude_unit; set => _conf4.altitude_unit = value; }
        /// <summary>
        /// The uint is cast to byte, which in the default unchecked context keeps the low 8 bits:
        /// 300 is stored as 44.
        /// </summary>
        public override uint RHAir { get => _conf4.rh_air; set => _conf4.rh_air = (byte)value; }
        public override byte PrinterType { get => _conf4.printer_type; set => _conf4.printer_type = value; }
        public override DATA_LOGGER_MODE_ENUM DataloggerMode { get => _conf4.datalogger_mode; set => _conf4.datalogger_mode = value; }
        public override ushort DataloggerPeriodUNI10389 { get => _conf4.datalogger_period_uni10389; set => _conf4.datalogger_period_uni10389 = value; }

        /// <summary>
        /// These getters read the slot of the current DataloggerMode. Changing DataloggerMode alone
        /// switches which stored interval, unit and sample count they return.
        /// </summary>
        public override ushort GetDataLoggerInterval() => _conf4.datalogger_period[ModeIndex(DataloggerMode)];

        public override UNIT_TIME_ENUM GetDataLoggerUnit() => _conf4.datalogger_unit[ModeIndex(DataloggerMode)];

        public override ushort GetDataLoggerSamples() => _conf4.datalogger_samples[ModeIndex(DataloggerMode)];

        /// <summary>
        /// The given mode becomes current and only its slot is written. The slots of the other
        /// modes keep their values.
        /// </summary>
        public override void SetDataLogger(DATA_LOGGER_MODE_ENUM mode, ushort interval, UNIT_TIME_ENUM unit, ushort samples)
        {
            DataloggerMode = mode;
            int i = ModeIndex(mode);
            _conf4.datalogger_period[i] = interval;
            _conf4.datalogger_unit[i] = unit;
            _conf4.datalogger_samples[i] = samples;
        }

        #region H2 (K2)

        public ushort DataloggerNumberCycles { get => _conf4.datalogger_number_cycles; set => _conf4.datalogger_number_cycles = value; }
        public ushort DataloggerPeriodCycles { get => _conf4.datalogger_period_cycles; set => _conf4.datalogger_period_cycles = value; }
        public UNIT_TIME_ENUM DataloggerUnitCycles { get => _conf4.datalogger_unit_cycles; set => _conf4.datalogger_unit_cycles = value; }
        public ushort DataloggerNumberRepeat { get => _conf4.datalogger_number_repeat; set => _conf4.datalogger_number_repeat = value; }

        /// <summary>
        /// Autozero time of the periodic data logger, s.
        /// </summary>
        public ushort DataloggerAutozeroTime { get => _conf4.datalogger_autozero_time; set => _conf4.datalogger_autozero_time = value; }

        /// <summary>
        /// Clean time of the periodic data logger, s.
        /// </summary>
        public ushort DataloggerAutocleanTime { get => _conf4.datalogger_autoclean_time; set => _conf4.datalogger_autoclean_time = value; }

        /// <summary>
        /// Scheduled start of the periodic data logger, all 0xFF when not scheduled.
        /// </summary>
        public DataStructs.DATE DataloggerStart { get => _conf4.datalogger_start; set => _conf4.datalogger_start = value; }

        public byte PeltierOn { get => _conf4.peltier_on; set => _conf4.peltier_on = value; }
        public byte HeatedProbeOn { get => _conf4.heated_probe_on; set => _conf4.heated_probe_on = value; }

        /// <summary>
        /// Heated probe temperature, °C.
        /// </summary>
        public ushort HeatedProbeT { get => _conf4.heated_probe_t; set => _conf4.heated_probe_t = value; }
        /// <summary>
        /// Any nonzero byte reads as true, and a write stores exactly 1 or 0. A device value of 2
        /// therefore becomes 1 if it is written back through this property.
        /// </summary>
        public bool AutozeroAuto { get => _conf4.autozero_auto != 0; set => _conf4.autozero_auto = (byte)(value ? 1 : 0); }
        public ushort AutozeroAutoCycleMin { get => _conf4.autozero_auto_cycle_min; set => _conf4.autozero_auto_cycle_min = value; }

        /// <summary>
        /// Autozero time, s.
        /// </summary>
        public ushort AutozeroTimeSec { get => _conf4.autozero_time_sec; set => _conf4.autozero_time_sec = value; }
        /// <summary>
        /// The Modbus speed, address and delay pass through with no range check.
        /// </summary>
        public MODBUS_BAUD_ENUM ModbusSpeed { get => _conf4.modbus_speed; set => _conf4.modbus_speed = value; }
        public byte ModbusAddress { get => _conf4.modbus_address; set => _conf4.modbus_address = value; }
        public ushort ModbusDelay { get => _conf4.modbus_delay; set => _conf4.modbus_delay = value; }
        public byte AutoZeroAfterStandBy { get => _conf4.autozero_after_standby; set => _conf4.autozero_after_standby = value; }
        public byte InputStandByH2 { get => _conf4.input_standby_h2; set => _conf4.input_standby_h2 = value; }
        public byte AlarmsDuringStandBy { get => _conf4.alarms_during_standby; set => _conf4.alarms_during_standby = value; }
        public byte DilutionPumpForO2Autozero { get => _conf4.dilution_pump_o2_autozero; set => _conf4.dilution_pump_o2_autozero = value; }
        public GAS_LINE_ENUM GasLineSwitchMode { get => _conf4.gas_line_switch_mode; set => _conf4.gas_line_switch_mode = value; }
        public ushort GasLineSwitchTimeMin { get => _conf4.gas_line_switch_time_min; set => _conf4.gas_line_switch_time_min = value; }
        /// <summary>
        /// Uses the same byte-to-bool mapping as AutozeroAuto.
        /// </summary>
        public bool AutozeroAtStartup { get => _conf4.autozero_at_startup != 0; set => _conf4.autozero_at_startup = (byte)(value ? 1 : 0); }
        public byte AutozeroInstant { get => _conf4.autozero_instant; set => _conf4.autozero_instant = value; }

        #endregion

        /// <summary>
        /// Serializes the whole page, including the per-mode data logger arrays and the H2 fields.
        /// </summary>
        public override byte[] ToRawByte()
        {
            return ToRawByte<K2DataStructs.CONFIGURATION_4>(_conf4);
        }

        /// <summary>
        /// Rebuilding from the bytes gives the copy its own data logger arrays instead of sharing
        /// those of _conf4.
        /// </summary>
        public override Configuration4 Copy()
        {
            return new K2Configuration4(ToRawByte());
        }
    }
}
