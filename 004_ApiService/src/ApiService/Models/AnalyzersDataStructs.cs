/*
 * Defines fixed-size byte layouts for analyzer statistics so the structs can be marshaled to and
 * from raw memory. STATISTICS embeds one DATE and an array of STATISTIC_MEASURE records, and the
 * public constants set its array lengths and total size. Each layout uses Pack = 1, so fields sit
 * back to back with no padding, and each Size attribute equals the summed widths of its fields.
 */
#region Using directives

using System;
using System.Runtime.InteropServices;

#endregion

namespace ApiService.Models
{
    public class AnalyzersDataStructs
    {
        #region Public fields

        public const int STATISTIC_STRUCT_VERSION = 2;
        public const int STATISTIC_STRUCT_API_LENGTH = 1024;
        public const int STATISTIC_DATALOGGER_MODE_MAX = 8;
        public const int STATISTIC_TIGHTNESS_MODE_MAX = 8;
        public const int STATISTIC_MEASURE_LENGTH = 36;
        public const int STATISTIC_MEASURE_MAX = 12;

        #endregion

        #region Public enums

        /// <summary>
        /// Byte-backed, so a value takes one byte in additional_family; UNKNOWN is 0 and K1 is 6.
        /// </summary>
        public enum e_AnalyzerType : byte
        {
            UNKNOWN,
            K8,
            K9,
            K0,
            K2,
            K6,
            K1,
        }

        #endregion

        #region Public structs

        /// <summary>
        /// The fields from working_secs to crc16 take 12 + 32 + 4 + 32 + 4 + 7 + 432 + 49 + 4 = 576
        /// bytes, and the API fields add 438 + 5 + 4 + 1 = 448, filling Size to exactly 1024.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = STATISTIC_STRUCT_API_LENGTH)]
        public struct STATISTICS
        {
            public uint working_secs;
            public uint charge_cycles;
            public uint charging_secs;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = AnalyzersDataStructs.STATISTIC_DATALOGGER_MODE_MAX)]
            public uint[] analysisNum;

            public uint draftNum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = AnalyzersDataStructs.STATISTIC_TIGHTNESS_MODE_MAX)]
            public uint[] tightnessNum;

            public uint working_days;
            public DATE last_powerup;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = AnalyzersDataStructs.STATISTIC_MEASURE_MAX)]
            public STATISTIC_MEASURE[] measures;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 49)]
            public byte[] free;

            public byte version;
            public byte initialized;
            public ushort crc16;

            #region API exported fields

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 438)]
            public byte[] additional_free;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public byte[] additional_fw_version;
            public int additional_sn;
            public AnalyzersDataStructs.e_AnalyzerType additional_family;
            #endregion
            #region API accessor properties

            public DateTime LastPowerup
            {
                get
                {
                    DateTime powerup = DateTime.MinValue;
                    try
                    {
                        // An out-of-range part, such as month 13 or year 0, makes the DateTime
                        // constructor throw; the empty catch then leaves DateTime.MinValue as the
                        // result.
                        powerup = new DateTime((int)(last_powerup.year), (int)(last_powerup.month), (int)(last_powerup.dayMonth));
                    }
                    catch
                    {
                    }

                    return powerup;
                }
            }

            /// <summary>
            /// Joins the family enum name, the string from global::d.a and the serial number; a
            /// family byte with no enum name prints as its number.
            /// </summary>
            public string GMac => additional_family.ToString() + global::d.a("", 60047) + additional_sn.ToString();

            #endregion
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 7)]
        public struct DATE
        {
            public byte dayMonth;
            public byte dayWeek;
            public byte month; //[1 , 12]
            public ushort dayYear;
            public ushort year;
        }

        /// <summary>
        /// Three floats, a uint, a byte, a float, a uint, a float and seven free bytes give 12 + 4
        /// + 1 + 4 + 4 + 4 + 7 = 36, matching STATISTIC_MEASURE_LENGTH.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = AnalyzersDataStructs.STATISTIC_MEASURE_LENGTH)]
        public struct STATISTIC_MEASURE
        {
            public float min, max, avg;
            public uint working_sec;
            public byte measType;
            public float IsAzFail;
            public uint SerialNumber;
            public float CncAccumulation;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
            public byte[] free;
        }

        #endregion
    }
}
