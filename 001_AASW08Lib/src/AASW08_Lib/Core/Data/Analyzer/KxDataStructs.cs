using System;
using System.Runtime.InteropServices;

namespace AASW08_Lib.Core.Data.Analyzer
{
    /// <summary>
    /// Device data structures shared by the K0, K2 and K6 (KxDataStructs.PLANT is K0DataStructs.PLANT, K2DataStructs.PLANT, ...),
    /// byte for byte as they travel in the frames (Pack = 1, fixed arrays). A family with another layout of a page declares its own (K2: pages 4 and 6).
    /// </summary>
    public class KxDataStructs
    {
        /// <summary>
        /// Configuration page 4 (user settings), 256 bytes; data logger period, unit and samples per DATA_LOGGER_MODE_ENUM.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CONFIGURATION_4
        {
            public byte pattern;
            public byte version;
            public byte combustible;
            public byte operator_index;
            public ushort record;
            public ushort altitude;
            public byte rh_air;
            public byte altitude_unit;
            public byte printer_type;
            public DATA_LOGGER_MODE_ENUM datalogger_mode;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public ushort[] datalogger_period;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public UNIT_TIME_ENUM[] datalogger_unit;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public ushort[] datalogger_samples;
            public ushort datalogger_period_uni10389;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 215)]
            public byte[] free;
            public ushort crc16;
        }

        /// <summary>
        /// Configuration page 6 (analysis and report lists), 256 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CONFIGURATION_6
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] analysis_list;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] report_list;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 126)]
            public byte[] free;
            public ushort crc16;
        }

        /// <summary>
        /// Plant of a record: number, conditions, customer, burner, operator, meters (493 bytes).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PLANT
        {
            public ushort number;
            public byte version;
            public DataStructs.DATE date;
            public byte combustible;
            public ushort altitude;
            public byte rh_air;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] client_name;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] client_addr1;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] client_addr2;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] client_addr3;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public byte[] client_tel;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] burner_model;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] burner_addr1;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] burner_addr2;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] burner_addr3;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public byte[] burner_tel;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] operator_name;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public byte[] meter_0;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public byte[] meter_1;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public byte[] meter_2;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public byte[] meter_3;
        }

        /// <summary>
        /// Record node (tag 0x00), 1024 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct RECORD
        {
            public byte tag_id;
            public PLANT plant;
            public byte version;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 529)]
            public byte[] free;
        }
    }
}
