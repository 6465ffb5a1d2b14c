/*
 * Declares the K0 device layouts for marshaling. Sequential layout with Pack = 1 places fields one
 * after another with no padding, so each field's byte offset is the sum of the sizes before it.
 * ByValArray fields lie inline with SizeConst elements. Each configuration page ends in crc16, and
 * SAMPLE and DATA_OUTPUT nest ANALYSIS and CALCULATION. K0DataStructs extends KxDataStructs, so
 * the nested structs of that base are also reachable through this class.
 */
using System;
using System.Runtime.InteropServices;
using AASW08_Lib.Core.Data.Analyzer;

namespace AASW08_Lib.Core.K0.Data.Analyzer
{
    /// <summary>
    /// Device data structures of the K0, byte for byte as they travel in the frames (Pack = 1, fixed arrays).
    /// </summary>
    public class K0DataStructs : KxDataStructs
    {
        /// <summary>
        /// Configuration page 0 (manufacturer), 256 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CONFIGURATION_0
        {
            public byte pattern;
            public DataStructs.CONFIGURATION_TYPE type;
            /// <summary>
            /// A struct made with default or new holds null in this field and in every other
            /// ByValArray field until code assigns arrays. A struct read from bytes has exactly
            /// SizeConst entries in each.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public byte[] password_calib_standard;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public byte[] password_calib_gas;
            /// <summary>
            /// If these text fields are written with HexUtils.SetString4Class, the last byte is
            /// kept for the end mark. At most 8 characters of serial number and 24 of model then
            /// fit.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public byte[] sernum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
            public byte[] model;
            public ushort gas_position;
            public byte standard;
            public byte dilutor;
            public byte evalv_flue;
            public byte evalv_press;
            public byte bluetooth;
            public byte PlowInt;
            public byte PlowExt;
            public byte Iion;
            public byte std_type;
            public byte pitot;
            public byte int_printer_off;
            /// <summary>
            /// free_0 and free_end are reserve bytes. They keep crc16 in the last two bytes of the
            /// 256-byte page.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 171)]
            public byte[] free_0;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
            public byte[] free_end;
            /// <summary>
            /// crc16 takes the final two bytes of the page.
            /// </summary>
            public ushort crc16;
        }

        /// <summary>
        /// Configuration page 6 (analysis and report lists), 256 bytes: the K0's analysis list holds 0x20 entries (MeasuresListViewModel of the K0).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public new struct CONFIGURATION_6
        {
            /// <summary>
            /// The new keyword hides the CONFIGURATION_6 inherited from KxDataStructs, so K0 code
            /// naming CONFIGURATION_6 gets this layout. Its size is 32 + 64 + 158 + 2 = 256 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 0x20)]
            public byte[] analysis_list;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 0x40)]
            public byte[] report_list;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 158)]
            public byte[] free;
            public ushort crc16;
        }

        /// <summary>
        /// Configuration page 2 (dealer), 256 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CONFIGURATION_2
        {
            /// <summary>
            /// This page has the same fields, order and sizes as CONFIGURATION_0, with only the
            /// reserve renamed free_2. A given byte offset therefore holds the same setting in both
            /// pages.
            /// </summary>
            public byte pattern;
            public DataStructs.CONFIGURATION_TYPE type;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public byte[] password_calib_standard;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public byte[] password_calib_gas;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public byte[] sernum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
            public byte[] model;
            public ushort gas_position;
            public byte standard;
            public byte dilutor;
            public byte evalv_flue;
            public byte evalv_press;
            public byte bluetooth;
            public byte PlowInt;
            public byte PlowExt;
            public byte Iion;
            public byte std_type;
            public byte pitot;
            public byte int_printer_off;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 171)]
            public byte[] free_2;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
            public byte[] free_end;
            public ushort crc16;
        }

        /// <summary>
        /// Configuration page 5 (gases: type of each of the 12 slots, O2 references and units per gas; units; Pitot), 256 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CONFIGURATION_5
        {
            /// <summary>
            /// The fields of known size take 1 + 1 + 7 + 2 + 3 + 217 + 2 = 233 bytes. The 256-byte
            /// page therefore holds only if the 12 gas types and the 11 unit fields take one byte
            /// each, 23 bytes in all.
            /// </summary>
            public byte pattern;
            public byte version;
            /// <summary>
            /// There are 12 slot types, as many as the entries of ANALYSIS.gas.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public MEAS_TYPE_ENUM[] type_gas;
            public byte ref_o2_co;
            public byte ref_o2_nox;
            public byte ref_o2_so2;
            public byte ref_o2_cxhy;
            public byte ref_o2_h2s;
            public byte ref_o2_co2ir;
            public byte ref_o2_nh3;
            public UNIT_GAS_ENUM unit_co;
            public UNIT_GAS_ENUM unit_nox;
            public UNIT_GAS_ENUM unit_so2;
            public UNIT_GAS_ENUM unit_cxhy;
            public UNIT_GAS_ENUM unit_h2s;
            public UNIT_GAS_ENUM unit_co2ir;
            public UNIT_GAS_ENUM unit_nh3;
            public UNIT_GAS_ENUM unit_h2;
            public UNIT_TEMP_ENUM unit_t;
            public UNIT_PRESS_ENUM unit_p;
            public UNIT_PRESS_ENUM unit_p_draft;
            public ushort pitot_k;
            public byte pitot_gas;
            public byte pitot_tck;
            public byte pitot_unit;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 217)]
            public byte[] free;
            public ushort crc16;
        }

        /// <summary>
        /// Calculated values of a sample (calculation node, tag 0x02), 1024 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CALCULATION
        {
            /// <summary>
            /// 39 M64RAW fields lie between the two header bytes and the 710 reserve bytes. Since
            /// 1024 − 2 − 710 = 312 = 39 × 8, the stated 1024 bytes hold with 8 bytes per M64RAW.
            /// </summary>
            public byte tag_id;
            public byte version;
            public DataStructs.M64RAW gasO2;
            public DataStructs.M64RAW gasCO2;
            public DataStructs.M64RAW gasNOx;
            public DataStructs.M64RAW gasNOx_ref0;
            public DataStructs.M64RAW gasNOx_refO2;
            public DataStructs.M64RAW gasCOAuto_ref0;
            public DataStructs.M64RAW gasCOAuto_refO2;
            public DataStructs.M64RAW gas1_ref0;
            public DataStructs.M64RAW gas1_refO2;
            public DataStructs.M64RAW gas2_ref0;
            public DataStructs.M64RAW gas2_refO2;
            public DataStructs.M64RAW gas3_ref0;
            public DataStructs.M64RAW gas3_refO2;
            public DataStructs.M64RAW gas4_ref0;
            public DataStructs.M64RAW gas4_refO2;
            public DataStructs.M64RAW lambda;
            public DataStructs.M64RAW exc_air;
            public DataStructs.M64RAW dT;
            public DataStructs.M64RAW Qs;
            public DataStructs.M64RAW Es;
            public DataStructs.M64RAW Patm;
            public DataStructs.M64RAW m_air;
            public DataStructs.M64RAW m_gas;
            public DataStructs.M64RAW x_air;
            public DataStructs.M64RAW x_gas;
            public DataStructs.M64RAW x_res;
            public DataStructs.M64RAW Tdew;
            public DataStructs.M64RAW rh_gas;
            public DataStructs.M64RAW q_lat;
            public DataStructs.M64RAW Qc;
            public DataStructs.M64RAW Ec;
            public DataStructs.M64RAW Et;
            public DataStructs.M64RAW Qs_HHV;
            public DataStructs.M64RAW Qt_HHV;
            public DataStructs.M64RAW Es_HHV;
            public DataStructs.M64RAW Ec_HHV;
            public DataStructs.M64RAW Et_HHV;
            public DataStructs.M64RAW Rho_gas;
            public DataStructs.M64RAW PI;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 710)]
            public byte[] free;
        }

        /// <summary>
        /// Measures of one analysis, 1020 bytes (the first 512 and the rest go to the device in two parts).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ANALYSIS
        {
            public ushort number;
            public byte version;
            public DataStructs.DATE date;
            public DATA_LOGGER_MODE_ENUM mode;
            public byte status;
            public DataStructs.M64RAW Tair;
            public DataStructs.M64RAW Tflue;
            public DataStructs.M64RAW Pdraft;
            public DataStructs.M64RAW Pgas;
            public DataStructs.M64RAW gas_co_auto;
            /// <summary>
            /// There are 12 gas values, one per type_gas slot of CONFIGURATION_5, read and written
            /// through GetGasValue and SetGasValue.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public DataStructs.M64RAW[] gas;
            public DataStructs.DRAFT draft;
            public DataStructs.SMOKE smoke;
            public DataStructs.AMBIENT_GAS ambient_gas;
            public DataStructs.TEMPERATURE temperature;
            public DataStructs.PRESSURE pressure;
            public DataStructs.IONIZATION ionization;
            public DataStructs.PITOT pitot;
            public DataStructs.TIGHTNESS tightness;
            public DataStructs.THERMAL_POWER thermal_power;
            public DataStructs.M64RAW gas_co_ext;
            public DataStructs.VENTILATION ventilation;
            /// <summary>
            /// The 642 reserve bytes fill the struct out to its 1020 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 642)]
            public byte[] free;
        }

        /// <summary>
        /// Sample node (tag 0x01), 1024 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SAMPLE
        {
            /// <summary>
            /// tag_id comes before the analysis, so the analysis starts at offset 1. The total is 1
            /// + 1020 + 1 + 2 = 1024 bytes.
            /// </summary>
            public byte tag_id;
            public ANALYSIS analysis;
            /// <summary>
            /// The sample's own version sits after the analysis and is separate from
            /// analysis.version.
            /// </summary>
            public byte version;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] free;
        }

        /// <summary>
        /// Snapshot (SNAP answer): current analysis, calculations, fuel, averages and data logger state.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DATA_OUTPUT
        {
            /// <summary>
            /// With ANALYSIS at 1020 bytes and CALCULATION at 1024, the analysis starts at offset
            /// 2, the calculation at 1022 and combustible at 2046.
            /// </summary>
            public byte type;
            public byte version;
            public ANALYSIS analysis;
            public CALCULATION calculation;
            public DataStructs.COMBUSTIBLE combustible;
            public DataStructs.ANALYSIS_AVG_RANGE analysis_avg_range;
            public DataStructs.DATA_LOGGER_SAMPLE datalogger_sample;
        }
    }
}
