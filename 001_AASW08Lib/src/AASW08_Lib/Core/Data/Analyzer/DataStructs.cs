/*
 * Lays out each analyzer record as a sequential struct packed to one byte, so marshalling places
 * fields back to back with no alignment gaps, and each fixed array takes its length from SizeConst
 * rather than from the managed array. Small structs such as M64RAW, DATE and CONFIGURATION_TYPE
 * are embedded by value in larger ones, so resizing one of them moves every later offset in every
 * record that holds it. Alongside the layouts, static tables pair each measure's offered units
 * with display texts. The gas tables are derived through Texts from MU_STANDARD_CONCENTRATION,
 * which makes the order of the static fields significant.
 */
using System;
using System.Runtime.InteropServices;

namespace AASW08_Lib.Core.Data.Analyzer
{
    /// <summary>
    /// Device data structures shared by the K0, K2 and K6 analyzers, byte for byte as they travel
    /// in the frames (Pack = 1, fixed arrays), with the measure unit tables and constants.
    /// Field order and sizes are those this library reads and writes; the analyzer stand-in uses the same.
    /// </summary>
    public partial class DataStructs
    {
        #region Constants

        /// <summary>
        /// 255 is the largest value a byte holds and lies well above GAS_NUMBER (12), so it cannot
        /// coincide with any value from 0 to 11.
        /// </summary>
        public const byte GAS_INVALID_INDEX = 255;

        /// <summary>
        /// Index of "ppm" in MU_STANDARD_CONCENTRATION.
        /// </summary>
        public const byte MS_INDEX_IPPM = 0;

        public const int GAS_NUMBER = 12;
        /// <summary>
        /// Sets the lengths of both the SINGLE_ALARM array and the RELAY_ENUM array in ALARM.
        /// Raising it without shrinking ALARM.free by the same number of bytes changes the length
        /// of that record.
        /// </summary>
        public const int ALARM_NUMBER = 10;
        /// <summary>
        /// Used as SizeConst of STATISTICS.analysisNum, so each extra slot inserts four bytes (one
        /// uint) ahead of every later field of STATISTICS.
        /// </summary>
        public const int STATISTIC_DATALOGGER_MODE_MAX = 8;
        /// <summary>
        /// Used as SizeConst of STATISTICS.tightnessNum, and it shifts later fields in the same
        /// way, four bytes per slot.
        /// </summary>
        public const int STATISTIC_TIGHTNESS_MODE_MAX = 8;
        /// <summary>
        /// Sets how many STATISTIC_MEASURE entries STATISTICS holds inline; at 36 bytes each, 12
        /// entries take 432 bytes.
        /// </summary>
        public const int STATISTIC_MEASURE_MAX = 12;

        #endregion

        #region Measure units

        // Per measure: the units offered (..._U, enums) and their texts (same order).

        public static readonly string MU_EMPTY = "";

        /// <summary>
        /// Text of each UNIT_GAS_ENUM.
        /// </summary>
        public static readonly string[] MU_STANDARD_CONCENTRATION = new string[] { "ppm", "%", "mg/kWh", "g/GJ", "mg/Nm3", "g/kWh", "g/Nm3", "ng/J", "g/bhp-hr" };

        /// <summary>
        /// Each _U array lists the UNIT_GAS_ENUM values offered for one gas, in the order they are
        /// offered. Its texts come from Texts below and line up index by index with the matching
        /// MU_..._CONCENTRATION array.
        /// </summary>
        public static readonly UNIT_GAS_ENUM[] MU_O2_CONCENTRATION_U = new[] { UNIT_GAS_ENUM.UNIT_pct };
        public static readonly UNIT_GAS_ENUM[] MU_CO_CONCENTRATION_U = new[] { UNIT_GAS_ENUM.UNIT_ppm, UNIT_GAS_ENUM.UNIT_pct, UNIT_GAS_ENUM.UNIT_mg_kWh, UNIT_GAS_ENUM.UNIT_g_GJ, UNIT_GAS_ENUM.UNIT_mg_Nm3, UNIT_GAS_ENUM.UNIT_g_kWh, UNIT_GAS_ENUM.UNIT_g_Nm3, UNIT_GAS_ENUM.UNIT_GAS_ng_J, UNIT_GAS_ENUM.UNIT_g_bhp_hr };
        /// <summary>
        /// NO and SO reuse the CO array instance rather than a copy, so changing an element through
        /// any one of the three names changes all three.
        /// </summary>
        public static readonly UNIT_GAS_ENUM[] MU_NO_CONCENTRATION_U = MU_CO_CONCENTRATION_U;
        public static readonly UNIT_GAS_ENUM[] MU_SO_CONCENTRATION_U = MU_CO_CONCENTRATION_U;
        public static readonly UNIT_GAS_ENUM[] MU_CxHy_CONCENTRATION_U = new[] { UNIT_GAS_ENUM.UNIT_ppm, UNIT_GAS_ENUM.UNIT_pct, UNIT_GAS_ENUM.UNIT_mg_kWh, UNIT_GAS_ENUM.UNIT_g_GJ, UNIT_GAS_ENUM.UNIT_mg_Nm3 };
        public static readonly UNIT_GAS_ENUM[] MU_H2S_CONCENTRATION_U = new[] { UNIT_GAS_ENUM.UNIT_ppm, UNIT_GAS_ENUM.UNIT_mg_kWh, UNIT_GAS_ENUM.UNIT_g_GJ, UNIT_GAS_ENUM.UNIT_mg_Nm3 };
        /// <summary>
        /// NH3 shares the H2S array instance, and H2, COIR and HCIR below share the CxHy instance,
        /// so they offer the same units in the same order.
        /// </summary>
        public static readonly UNIT_GAS_ENUM[] MU_NH3_CONCENTRATION_U = MU_H2S_CONCENTRATION_U;
        public static readonly UNIT_GAS_ENUM[] MU_H2_CONCENTRATION_U = MU_CxHy_CONCENTRATION_U;
        /// <summary>
        /// Percent comes before ppm here, so index 0 of MU_CO2IR_CONCENTRATION is the text for
        /// UNIT_pct. Positions in this table do not match those in the CO tables.
        /// </summary>
        public static readonly UNIT_GAS_ENUM[] MU_CO2IR_CONCENTRATION_U = new[] { UNIT_GAS_ENUM.UNIT_pct, UNIT_GAS_ENUM.UNIT_ppm };
        public static readonly UNIT_GAS_ENUM[] MU_COIR_CONCENTRATION_U = MU_CxHy_CONCENTRATION_U;
        public static readonly UNIT_GAS_ENUM[] MU_HCIR_CONCENTRATION_U = MU_CxHy_CONCENTRATION_U;
        /// <summary>
        /// Enum.GetValues returns every member of UNIT_PRESS_ENUM sorted by value, so this array
        /// follows the enum itself. MU_PRESSURE must keep one text per member in that same value
        /// order.
        /// </summary>
        public static readonly UNIT_PRESS_ENUM[] MU_PRESSURE_U = (UNIT_PRESS_ENUM[])Enum.GetValues(typeof(UNIT_PRESS_ENUM));
        public static readonly UNIT_TEMP_ENUM[] MU_TEMPERATURE_U = new[] { UNIT_TEMP_ENUM.UNIT_TEMP_C, UNIT_TEMP_ENUM.UNIT_TEMP_F };
        public static readonly UNIT_FLOW_ENUM[] MU_FLOW_U = new[] { UNIT_FLOW_ENUM.UNIT_TIME_lmin };

        /// <summary>
        /// These initializers call Texts, which reads MU_STANDARD_CONCENTRATION. Static fields
        /// initialize in textual order, so that table must stay declared above these lines;
        /// otherwise it would still be null here and the type initializer would throw.
        /// </summary>
        public static readonly string[] MU_O2_CONCENTRATION = Texts(MU_O2_CONCENTRATION_U);
        public static readonly string[] MU_CO_CONCENTRATION = Texts(MU_CO_CONCENTRATION_U);
        public static readonly string[] MU_NO_CONCENTRATION = Texts(MU_NO_CONCENTRATION_U);
        public static readonly string[] MU_SO_CONCENTRATION = Texts(MU_SO_CONCENTRATION_U);
        public static readonly string[] MU_CxHy_CONCENTRATION = Texts(MU_CxHy_CONCENTRATION_U);
        public static readonly string[] MU_H2S_CONCENTRATION = Texts(MU_H2S_CONCENTRATION_U);
        public static readonly string[] MU_NH3_CONCENTRATION = Texts(MU_NH3_CONCENTRATION_U);
        public static readonly string[] MU_H2_CONCENTRATION = Texts(MU_H2_CONCENTRATION_U);
        public static readonly string[] MU_CO2IR_CONCENTRATION = Texts(MU_CO2IR_CONCENTRATION_U);
        public static readonly string[] MU_COIR_CONCENTRATION = Texts(MU_COIR_CONCENTRATION_U);
        public static readonly string[] MU_HCIR_CONCENTRATION = Texts(MU_HCIR_CONCENTRATION_U);
        /// <summary>
        /// Carbon tenor has no enum array, so its single text is written out directly instead of
        /// going through Texts.
        /// </summary>
        public static readonly string[] MU_CARBON_TENOR_CONCENTRATION = new string[] { "%" };

        /// <summary>
        /// Text of each UNIT_PRESS_ENUM.
        /// </summary>
        public static readonly string[] MU_PRESSURE = new string[] { "hPa", "Pa", "mbar", "mmH2O", "inH2O", "mmHg", "psi" };

        /// <summary>
        /// Text of each UNIT_TEMP_ENUM.
        /// </summary>
        public static readonly string[] MU_TEMPERATURE = new string[] { "°C", "°F" };

        /// <summary>
        /// Text of each UNIT_FLOW_ENUM.
        /// </summary>
        public static readonly string[] MU_FLOW = new string[] { "l/min" };
        public static readonly string[] MU_VELOCITY = new string[] { "m/s", "ft/min" };
        public static readonly string[] MU_I_ION = new string[] { "µA" };
        public static readonly string[] MU_DENSITY = new string[] { "kg/m3" };
        public static readonly string[] MU_VOLUME = new string[] { "l", "m3" };
        public static readonly string[] MU_TIGHTNESS = new string[] { "l/h" };

        /// <summary>
        /// Index of "ppm" in MU_NO_CONCENTRATION.
        /// </summary>
        public const int MU_NO_CONCENTRATION_PPM_INDEX = 0;
        public static readonly string[] MU_ALTITUDE = new string[] { "m", "ft" };

        /// <summary>
        /// Builds a text array the same length as units, taking for each entry the element of
        /// MU_STANDARD_CONCENTRATION at the enum's numeric value. This holds only while
        /// UNIT_GAS_ENUM values equal positions in that table. For example, {UNIT_ppm, UNIT_pct}
        /// with values 0 and 1 give {"ppm", "%"}. A value of 9 or more would throw
        /// IndexOutOfRangeException during type initialization.
        /// </summary>
        private static string[] Texts(UNIT_GAS_ENUM[] units)
        {
            string[] texts = new string[units.Length];
            for (int i = 0; i < units.Length; i++)
                texts[i] = MU_STANDARD_CONCENTRATION[(int)units[i]];
            return texts;
        }

        #endregion

        #region Common parts

        /// <summary>
        /// Eight packed bytes: a signed raw value followed by the flag word described below. This
        /// struct applies no scaling of its own.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct M64RAW
        {
            public int value;
            /// <summary>
            /// bits 0-4 resolution (signed), bit 5 alarm, bits 18-23 MEAS_STATUS_ENUM, bits 24-31 MEAS_TYPE_ENUM
            /// </summary>
            public uint flags;

            /// <summary>
            /// Shifts bit 5 down to bit 0 and masks it. Flags of 0x20 or 0xFF000020 give true, and
            /// 0x1F gives false.
            /// </summary>
            public bool Alarmed => ((flags >> 5) & 1) == 1;
        }

        /// <summary>
        /// Six bytes, ordered from seconds up to year, smallest unit first.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DATE
        {
            public byte sec;
            public byte min;
            public byte hrs;
            public byte day;
            public byte mth;
            /// <summary>
            /// Years from 2000
            /// </summary>
            public byte yer;

            /// <summary>
            /// Passes the raw bytes to the DateTime constructor. Any out-of-range part, such as
            /// month 13, second 60 or 30 February, makes it throw, and the catch returns
            /// DateTime.MinValue instead, so callers never see the exception.
            /// </summary>
            public DateTime ToDateTime()
            {
                try
                {
                    return new DateTime(yer + 2000, mth, day, hrs, min, sec);
                }
                catch
                {
                    return DateTime.MinValue;
                }
            }

            /// <summary>
            /// Keeps whole seconds and the calendar parts only. The year is stored as Year - 2000
            /// cast to byte, so only years 2000 to 2255 round-trip; in an unchecked context 1999
            /// becomes 255, which ToDateTime reads back as 2255.
            /// </summary>
            public static DATE FromDateTime(DateTime dt)
            {
                return new DATE { sec = (byte)dt.Second, min = (byte)dt.Minute, hrs = (byte)dt.Hour, day = (byte)dt.Day, mth = (byte)dt.Month, yer = (byte)(dt.Year - 2000) };
            }
        }

        /// <summary>
        /// Embedded twice in VCOM_VERSION_DATA_T and exposed as Configuration02.Type. Its byte size
        /// depends on the underlying type of PRODUCT_FAMILY_ENUM.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CONFIGURATION_TYPE
        {
            public PRODUCT_FAMILY_ENUM product_family;
            public byte trademark;
            public byte dealer;

            public CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM productFamily, byte trademark, byte dealer)
            {
                product_family = productFamily;
                this.trademark = trademark;
                this.dealer = dealer;
            }
        }

        /// <summary>
        /// One four-byte point of a correction curve. SENSOR_CORRECTION holds 32 of them, 128
        /// bytes, after its one-byte enable flag.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CORRECTION_TYPE
        {
            public ushort x;
            public ushort y;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct VERSION_HW
        {
            public byte mother_board;
            public byte cpu_board;
        }

        /// <summary>
        /// Takes 5 + 7 + 2 = 14 bytes. VCOM_VERSION_SYSTEM_T embeds two of them back to back,
        /// firmware first, then bootloader.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct VERSION_FW
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public byte[] version;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
            public byte[] protocol;
            public ushort crc;
        }

        #endregion

        #region Analyzer kind

        /// <summary>
        /// Family given to AnalyzerData; same byte values as e_AnalyzerType.
        /// </summary>
        public enum ANALYZER_TYPE : byte
        {
            /// <summary>
            /// Each member takes its numeric value from e_AnalyzerType rather than from declaration
            /// order, so a cast between the two enums keeps the same analyzer. K1 is listed last
            /// here but carries whatever value e_AnalyzerType gives it, and all those values must
            /// fit in a byte for this enum to compile.
            /// </summary>
            K0 = e_AnalyzerType.K0,
            K2 = e_AnalyzerType.K2,
            K6 = e_AnalyzerType.K6,
            K1 = e_AnalyzerType.K1,
        }

        #endregion

        #region Statistics

        /// <summary>
        /// 36 bytes per entry: three floats, a uint, a byte, a float, a uint, two floats and three
        /// spare bytes. Pack = 1 leaves no padding, even after the lone measType byte.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct STATISTIC_MEASURE
        {
            public float min;
            public float max;
            public float avg;
            public uint working_sec;
            public byte measType;
            public float IsAzFail;
            public uint SerialNumber;
            /// <summary>
            /// Accumulated concentration (ppm·h): [0] since the last calibration, [1] over the sensor life.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public float[] CncAccumulation;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] free;
        }

        /// <summary>
        /// Device statistics (1024 bytes).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct STATISTICS
        {
            public uint working_secs;
            public uint charge_cycles;
            public uint charging_secs;
            /// <summary>
            /// Eight uint counters (32 bytes) stored inline. This struct does not define which mode
            /// each index stands for.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STATISTIC_DATALOGGER_MODE_MAX)]
            public uint[] analysisNum;
            public uint draftNum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STATISTIC_TIGHTNESS_MODE_MAX)]
            public uint[] tightnessNum;
            public uint working_days;
            /// <summary>
            /// An embedded six-byte DATE, read through LastPowerup below.
            /// </summary>
            public DATE last_powerup;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STATISTIC_MEASURE_MAX)]
            public STATISTIC_MEASURE[] measures;
            public ushort H2_PeristalticPumpError;
            public ushort cntHotReboot;
            /// <summary>
            /// The spare bytes sit between the measure data and the trailing version, initialized
            /// and crc16 fields, which stay the last four bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 485)]
            public byte[] free;
            public byte version;
            public byte initialized;
            public ushort crc16;

            /// <summary>
            /// Converts through DATE.ToDateTime, so an invalid stored date reads as
            /// DateTime.MinValue rather than throwing.
            /// </summary>
            public DateTime LastPowerup => last_powerup.ToDateTime();
        }

        #endregion

        #region Sensors

        /// <summary>
        /// Sensor identification (64 bytes).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SENSOR_ID
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] firm;
            public SENS_NAME_ENUM sensor_name;
            public byte sensor_revision;
            public ushort date_code;
            public byte hw_revision;
            public SENS_TABLE_TYPE_ENUM table_type;
            public uint serNumManuf;
            /// <summary>
            /// Manufacturing date kept as three separate bytes in day, month, year order, not as a
            /// DATE, so ToDateTime does not apply to it.
            /// </summary>
            public byte day;
            public byte month;
            public byte year;
            public SENS_GAS_TYPE_ENUM gas;
            public uint AdcSenZero;
            public uint AdcSenSpan;
            public uint AdcAuxZero;
            public uint AdcAuxSpan;
            /// <summary>
            /// Raw byte arrays; this struct does no text decoding of the serial number or the
            /// revision.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] ndir_sernum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] ndir_hw_rev;
            public uint serNumGalrelia;
            public SENS_TABLE_ENUM table;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] free;
            /// <summary>
            /// Last field. With one-byte enums, the fields before it sum to 62 bytes, giving 64 in
            /// total.
            /// </summary>
            public ushort crc16;
        }

        /// <summary>
        /// Sensor sensitivity parameters (8 bytes).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SENSITIVITY
        {
            /// <summary>
            /// Eight opaque bytes; no field meanings are defined here.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] data;
        }

        /// <summary>
        /// Calibration of a sensor (128 bytes): date, status, table, CRC16 in the last two bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SENSOR_CALIB
        {
            public byte year;
            public byte month;
            public byte day;
            public byte status;
            /// <summary>
            /// Four header bytes, 122 table bytes and the two-byte CRC give 4 + 122 + 2 = 128.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 122)]
            public byte[] table;
            public ushort crc16;
        }

        /// <summary>
        /// The same 128 bytes as SENSOR_CALIB, for the sensors calibrated on four gases.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SENSOR_CALIB_tab_4_gas
        {
            /// <summary>
            /// Shares the four-byte header of SENSOR_CALIB. Four 8-byte M64RAW readings take 32 of
            /// the 122 table bytes, leaving 90, so both layouts end with crc16 at the same offset.
            /// </summary>
            public byte year;
            public byte month;
            public byte day;
            public byte status;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public M64RAW[] gas;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 90)]
            public byte[] table;
            public ushort crc16;
        }

        /// <summary>
        /// One sensor (SENSOR_REQ answer, 204 bytes).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SENSOR_DATA
        {
            /// <summary>
            /// Identification and calibration are embedded by value. With one-byte enums the sum is
            /// 64 + 3 + 8 + 128 + 1 = 204.
            /// </summary>
            public SENSOR_ID id;
            public SENS_STATUS_ENUM status;
            public MEAS_TYPE_ENUM type;
            public SENS_OUTPUT_ENUM output;
            public SENSITIVITY param;
            public SENSOR_CALIB calib_table_x_gas;
            public byte free;
        }

        #endregion

        #region Alarms

        /// <summary>
        /// A type byte, a mode, a unit byte and an 8-byte threshold; with a one-byte
        /// ALARM_MODE_ENUM each entry is 11 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SINGLE_ALARM
        {
            /// <summary>
            /// ALARM_TYPE_ENUM, 0 when the alarm is free.
            /// </summary>
            public byte type;
            public ALARM_MODE_ENUM mode;
            public byte unit;
            /// <summary>
            /// The threshold is an M64RAW, so it carries its own flag word like any reading.
            /// </summary>
            public M64RAW threshold;
        }

        /// <summary>
        /// Alarms (ALARMS_ALL_REQ answer, 512 bytes).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ALARM
        {
            public byte pattern;
            public byte version;
            /// <summary>
            /// Alarm entries and relay values are two arrays of the same length ALARM_NUMBER,
            /// placed one after the other rather than interleaved.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = ALARM_NUMBER)]
            public SINGLE_ALARM[] number;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = ALARM_NUMBER)]
            public RELAY_ENUM[] relay;
            /// <summary>
            /// With one-byte ALARM_MODE_ENUM and RELAY_ENUM, the total is 2 + 10×11 + 10 + 388 + 2
            /// = 512.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 388)]
            public byte[] free;
            public ushort crc16;
        }

        #endregion

        #region Texts

        /// <summary>
        /// Print header rows (256 bytes).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HEADERS
        {
            /// <summary>
            /// Six rows of 40 bytes: 2 + 6×40 + 12 + 2 = 256.
            /// </summary>
            public byte pattern;
            public byte version;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] row_0;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] row_1;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] row_2;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] row_3;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] row_4;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] row_5;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] free;
            public ushort crc16;
        }

        /// <summary>
        /// Service information rows (512 bytes, written in two halves of 256).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct INFOSERVICE
        {
            /// <summary>
            /// 2 + 6×80 + 28 + 2 = 512. The halfway point at byte 256 falls inside row_3 (offsets
            /// 242 to 321), so that row spans both halves.
            /// </summary>
            public byte pattern;
            public byte version;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)]
            public byte[] row_0;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)]
            public byte[] row_1;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)]
            public byte[] row_2;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)]
            public byte[] row_3;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)]
            public byte[] row_4;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)]
            public byte[] row_5;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
            public byte[] free;
            public ushort crc16;
        }

        /// <summary>
        /// Operator names (OPERATORS_ALL_REQ answer, 512 bytes).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct OPERATOR
        {
            /// <summary>
            /// Eight rows of 60 bytes: 2 + 8×60 + 28 + 2 = 512.
            /// </summary>
            public byte pattern;
            public byte version;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] row_0;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] row_1;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] row_2;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] row_3;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] row_4;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] row_5;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] row_6;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] row_7;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
            public byte[] free;
            public ushort crc16;
        }

        #endregion

        #region Maintenance

        /// <summary>
        /// 4 + 8 + 12 = 24 raw bytes, embedded by value in MAINTENANCE.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct IDN_ZIV_CODE
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] idn_manuf;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] idn_prod_code;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] idn_sernum;
        }

        /// <summary>
        /// Maintenance data (256 bytes).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct MAINTENANCE
        {
            /// <summary>
            /// Pack = 1 puts the ints at offsets with no alignment: work_time at 4, printer_step at
            /// 8, and work_time_partial at 49, right after ziv_code, which occupies offsets 25 to
            /// 48.
            /// </summary>
            public byte pattern;
            public byte version;
            public ushort memory_ok;
            public int work_time;
            public int printer_step;
            public ushort wdt_form;
            public ushort wdt_cmd;
            public byte wdt_state;
            public DATE date;
            public byte reminder;
            public byte notice;
            public IDN_ZIV_CODE ziv_code;
            public int work_time_partial;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 196)]
            public byte[] free;
            public ushort crc16;
        }

        #endregion

        #region Configuration 7, fuels

        /// <summary>
        /// Configuration page 7 (256 bytes), kept as it is.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CONFIGURATION_7
        {
            /// <summary>
            /// One 256-byte array with no fields interpreted.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] data;
        }

        /// <summary>
        /// Fuel (256 bytes); the CRC16 in the last two bytes covers the first 254.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COMBUSTIBLE
        {
            /// <summary>
            /// Ten M64RAW coefficients take 80 bytes. With a one-byte COMB_PHASE_ENUM the total is
            /// 3 + 21 + 1 + 80 + 149 + 2 = 256, and name holds 21 raw bytes.
            /// </summary>
            public byte pattern;
            public byte version;
            public byte number;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
            public byte[] name;
            public COMB_PHASE_ENUM phase;
            public M64RAW A1;
            public M64RAW A2;
            public M64RAW B;
            public M64RAW CO2t;
            public M64RAW LHV;
            public M64RAW HHV;
            public M64RAW m_air;
            public M64RAW m_H2O;
            public M64RAW Vgas_dry;
            public M64RAW rho;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 149)]
            public byte[] free;
            public ushort crc16;
        }

        #endregion

        #region Analysis parts

        /// <summary>
        /// Each analysis part is a run of 8-byte M64RAW readings: DRAFT and TEMPERATURE take 24
        /// bytes, while PRESSURE, IONIZATION and AMBIENT_GAS take 8.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DRAFT
        {
            public M64RAW P;
            public M64RAW Pcomp;
            public M64RAW T;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SMOKE
        {
            /// <summary>
            /// Four separate bytes; smokeAVG is stored as received and is not computed from the
            /// other three here.
            /// </summary>
            public byte smoke1;
            public byte smoke2;
            public byte smoke3;
            public byte smokeAVG;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct AMBIENT_GAS
        {
            public M64RAW COmax;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TEMPERATURE
        {
            public M64RAW Tflow;
            public M64RAW Treturn;
            public M64RAW Tdiff;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PRESSURE
        {
            public M64RAW P;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct IONIZATION
        {
            public M64RAW I;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PITOT
        {
            /// <summary>
            /// 3×8 + 1 + 2 + 2 = 29 bytes. K is in thousandths, so a stored 1000 means 1.000 and
            /// 850 means 0.850.
            /// </summary>
            public M64RAW v;
            public M64RAW Rho;
            public M64RAW T;
            /// <summary>
            /// 0: flue gas, 1: air
            /// </summary>
            public byte gas;
            public ushort altitude;
            /// <summary>
            /// Pitot factor, thousandths
            /// </summary>
            public ushort K;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TIGHTNESS
        {
            /// <summary>
            /// Set times and running countdowns are all ushort, so each tops out at 65535 in
            /// whatever unit the device uses.
            /// </summary>
            public byte type;
            public DATE date;
            public byte result;
            public byte gas_comb;
            public byte gas_test;
            public ushort stab_time;
            public ushort test_time;
            public ushort stab_countdown;
            public ushort test_countdown;
            public byte vol_type;
            public M64RAW Pref;
            public M64RAW Pmin;
            public M64RAW P1;
            public M64RAW P2;
            public M64RAW dP;
            public M64RAW volume;
            public M64RAW Qtest;
            public M64RAW Qref;
            public TIGHTNESS_PLANT_ENUM plant;
        }

        /// <summary>
        /// A pwr of 1250 means 12.50 kW. Check for -1 before scaling, since -1 would otherwise read
        /// as -0.01 kW.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct THERMAL_POWER
        {
            /// <summary>
            /// Hundredths of kW, -1 when not measured.
            /// </summary>
            public int pwr;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct VENTILATION
        {
            /// <summary>
            /// Embeds a DATE, and sernum holds 12 raw bytes with no text decoding.
            /// </summary>
            public DATE date;
            public VENTILATION_STATUS_RESULT_ENUM result;
            public byte wait;
            public byte time;
            public byte number;
            public M64RAW P;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] sernum;
        }

        #endregion

        #region Data output

        /// <summary>
        /// Averages over the last samples of a snapshot (kept as it is).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ANALYSIS_AVG_RANGE
        {
            /// <summary>
            /// Sixteen opaque bytes copied without interpretation.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] data;
        }

        /// <summary>
        /// State of the data logger in a snapshot.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DATA_LOGGER_SAMPLE
        {
            /// <summary>
            /// 1 while the data logger runs
            /// </summary>
            public byte on;
            public DL_STATUS_ENUM status;
            public DL_STATUSES_ENUM statuses;
            /// <summary>
            /// samples taken
            /// </summary>
            public uint number;
            /// <summary>
            /// samples to take
            /// </summary>
            public uint sample;
            /// <summary>
            /// seconds to the next sample
            /// </summary>
            public uint time;
            /// <summary>
            /// With number 3 and sample 10, seven samples remain; time counts down to the next one.
            /// </summary>
            public uint period_s;

            /// <summary>
            /// Masks statuses with the flag and compares the result to the flag, so it is true only
            /// when every bit of AUTOZERO_DONE is set, whatever other bits such as CLEAN_DONE hold.
            /// </summary>
            public bool AutozeroDone() => (statuses & DL_STATUSES_ENUM.AUTOZERO_DONE) == DL_STATUSES_ENUM.AUTOZERO_DONE;

            /// <summary>
            /// Same test as AutozeroDone, applied to the CLEAN_DONE bits.
            /// </summary>
            public bool CleanDone() => (statuses & DL_STATUSES_ENUM.CLEAN_DONE) == DL_STATUSES_ENUM.CLEAN_DONE;
        }

        #endregion

        #region Version

        /// <summary>
        /// System information (SYS_INFO answer): hardware, firmware, bootloader, product code.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct VCOM_VERSION_SYSTEM_T
        {
            /// <summary>
            /// 2 + 2 + 14 + 14 + 12 = 44 bytes. free_0 places firmware at offset 4.
            /// </summary>
            public VERSION_HW hardware;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] free_0;
            public VERSION_FW firmware;
            public VERSION_FW bootloader;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] product_code;
        }

        /// <summary>
        /// Version data (VERSION answer, 140 bytes): protocol, manufacturer and dealer configuration, struct versions.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 140)]
        public struct VCOM_VERSION_DATA_T
        {
            /// <summary>
            /// Size = 140 fixes the marshalled size at 140 bytes; any room the fields leave is
            /// padding at the end. With a three-byte CONFIGURATION_TYPE the fields fill exactly
            /// 140.
            /// </summary>
            public byte vcom_protocol_version_major;
            public byte vcom_protocol_version_minor;
            public VERSION_HW hardware;
            /// <summary>
            /// The manufacturer and dealer blocks mirror each other: pattern, type, a 9-byte serial
            /// and a 49-byte model.
            /// </summary>
            public byte cfg_manuf_pattern;
            public CONFIGURATION_TYPE cfg_type_manuf;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public byte[] cfg_manuf_sernum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 49)]
            public byte[] cfg_manuf_model;
            public byte cfg_deal_pattern;
            public CONFIGURATION_TYPE cfg_type_deal;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public byte[] cfg_deal_sernum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 49)]
            public byte[] cfg_deal_model;
            /// <summary>
            /// Eleven one-byte version numbers of the other records follow, then one spare byte
            /// ends the struct.
            /// </summary>
            public byte cfg_user_version;
            public byte alarm_version;
            public byte maintenance_version;
            public byte combustible_version;
            public byte calibration_version;
            public byte plant_version;
            public byte analysis_version;
            public byte calculation_version;
            public byte dataout_version;
            public byte record_version;
            public byte sample_version;
            public byte free;
        }

        #endregion
    }
}
