/*
 * Describes the K1 device blocks byte for byte. The enums' implicit values are the raw bytes
 * stored in the blocks, and the Pack = 1 sequential structs nest into configuration, memory,
 * statistics and version blocks. DATE and TIME form TIMEDATE, and TIMEDATE with 32 EEREP measures
 * forms ANALYSIS. CONDITIONS, three ANALYSIS and 17 auxiliary EEREPs form MEMORY. Each field's
 * width and order fixes its byte offset, so reordering or widening a field moves everything after
 * it. TIMEDATE is the only type with logic: it converts to and from DateTime.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using AASW08_Lib.Core.Data.Analyzer;

namespace AASW08_Lib.Core.K1
{
    /// <summary>
    /// Sensor cell code of a K1 sensor (EEPCALSENCALIB).
    /// </summary>
    public enum SensorCode : byte
    {
        /// <summary>
        /// AACSE50 to AACSE70 take 0-6 in order, and CODE_INVALID is pinned at 0xFF. Inserting a
        /// code in the middle shifts every later value, while appending after AACSE70 gives 7 and
        /// leaves 0xFF untouched.
        /// </summary>
        AACSE50,
        AACSE54,
        AACSE58,
        AACSE60,
        AACSE64,
        AACSE67,
        AACSE70,
        CODE_INVALID = 0xFF,
    }

    public enum SensorGas : byte
    {
        /// <summary>
        /// O2 is 0, CO 1 and NO 2, by order of declaration.
        /// </summary>
        O2,
        CO,
        NO,
    }

    /// <summary>
    /// Measure units of the K1; the ...Min / ...Max members bound the units of one quantity.
    /// </summary>
    public enum MeasUnitType : byte
    {
        /// <summary>
        /// Values follow declaration order from 0: Min 0, pct 7, TempMin 8, oF 9, TempMax 10, psi
        /// 16, dimensionless 29. Inserting a member renumbers every unit byte after it in
        /// CFG_ANALYSIS.unit.
        /// </summary>
        Min,
        mg_m3,
        mg_kWh,
        g_GJ,
        g_m3,
        g_kWh,
        ng_J,
        pct,
        /// <summary>
        /// Only oF (9) lies between TempMin (8) and TempMax (10). The units mg_m3 (1) to pct (7)
        /// sit between Min and TempMin.
        /// </summary>
        TempMin,
        oF,
        TempMax,
        Pa,
        mbar,
        mmH2O,
        mmHg,
        inH2O,
        psi,
        PressMax,
        ft,
        AltitudeMax,
        km_h,
        fpm,
        mph,
        SpeedMax,
        uV,
        VoltageMax,
        kg_m3,
        kg_kg,
        kJ_kg,
        dimensionless,
    }

    /// <summary>
    /// Measure of an EEREP (its type byte).
    /// </summary>
    public enum MeasureType : byte
    {
        /// <summary>
        /// NN takes 0, so each named measure here is one more than the same name in AnalysisIndex.
        /// For example, T_FLUE is 1 here and 0 there, and POISON_INDEX is 26 here and 25 there.
        /// </summary>
        NN,
        T_FLUE,
        T_AIR,
        T_DT,
        CNC_O2_GAS,
        CNC_CO_GAS,
        CNC_CO_GAS_ref0,
        CNC_CO_GAS_refO2,
        CNC_NO_GAS,
        CNC_NO_GAS_ref0,
        CNC_NO_GAS_refO2,
        CNC_CO2_T,
        LAMBDA,
        EXC_AIR,
        QS,
        ES,
        EC,
        ET,
        QS_HHV,
        ES_HHV,
        EC_HHV,
        ET_HHV,
        QT_HHV,
        CNC_NOx_GAS,
        CNC_NOx_GAS_ref0,
        CNC_NOx_GAS_refO2,
        POISON_INDEX,
    }

    /// <summary>
    /// Position of a measure in the analysis of a K1 memory (0-31).
    /// </summary>
    public enum AnalysisIndex : byte
    {
        /// <summary>
        /// T_FLUE to POISON_INDEX fill positions 0-25 of the 32 measure slots of ANALYSIS.
        /// ANALYSIS_INDEX_INVALID, at 0xFF, is outside every array index.
        /// </summary>
        T_FLUE,
        T_AIR,
        T_DT,
        CNC_O2_GAS,
        CNC_CO_GAS,
        CNC_CO_GAS_ref0,
        CNC_CO_GAS_refO2,
        CNC_NO_GAS,
        CNC_NO_GAS_ref0,
        CNC_NO_GAS_refO2,
        CNC_CO2_T,
        LAMBDA,
        EXC_AIR,
        QS,
        ES,
        EC,
        ET,
        QS_HHV,
        ES_HHV,
        EC_HHV,
        ET_HHV,
        QT_HHV,
        CNC_NOx_GAS,
        CNC_NOx_GAS_ref0,
        CNC_NOx_GAS_refO2,
        POISON_INDEX,
        ANALYSIS_INDEX_INVALID = 0xFF,
    }

    /// <summary>
    /// Position of a measure in the unit table of the K1 analysis configuration (CFG_ANALYSIS.unit).
    /// </summary>
    public enum K1AnalysisUnit : byte
    {
        /// <summary>
        /// T to H2O take 0-7, and Altitude is set to 13 to match CFG_ANALYSIS.unit[13], which
        /// leaves positions 8-12 unnamed.
        /// </summary>
        T,
        DT,
        CO,
        NO,
        CO2,
        CO2Formula,
        Draft,
        H2O,
        Altitude = 13,
    }

    /// <summary>
    /// Position of an auxiliary measure of a K1 memory (0-16).
    /// </summary>
    public enum AuxiliaryIndex : byte
    {
        /// <summary>
        /// The named entries cover 0-7 of the 17 MEMORY.analysisAux slots.
        /// </summary>
        T_MEAS_FLUE,
        T_MEAS_AIR,
        T_MEAS_DT,
        P_MEAS_PRESSURE,
        CNC_CO_MAX,
        P_MEAS_DRAFT,
        P_MEAS_DRAFT_RIF,
        T_MEAS_DRAFT,
    }

    /// <summary>
    /// Status of an EEREP measure.
    /// </summary>
    public enum Status : byte
    {
        /// <summary>
        /// MEAS_OK is 0 and MEAS_AZ_ERR is 6. These are the numbers held in the EEREP.status byte.
        /// </summary>
        MEAS_OK,
        MEAS_ERR,
        MEAS_LIM_INF,
        MEAS_LIM_SUP,
        MEAS_ABSENT,
        MEAS_AZ_RUN,
        MEAS_AZ_ERR,
    }

    /// <summary>
    /// Data logger mode of the K1 memory configuration.
    /// </summary>
    public enum DataloggerMode : byte
    {
        /// <summary>
        /// AUTO is 0, MANUAL 1 and UNI10389 2. The byte width gives CFG_MEMORY.datalogger_mode
        /// exactly one byte.
        /// </summary>
        DATALOGGER_MODE_AUTO,
        DATALOGGER_MODE_MANUAL,
        DATALOGGER_MODE_UNI10389,
    }

    /// <summary>
    /// Fuel of a K1 memory (its number in the K1 fuel list).
    /// </summary>
    public enum CombustibleEnum : byte
    {
    }

    /// <summary>
    /// This is a ushort flag set: bEnaMenu10389 is bit 0, and the type makes CFG_ENABLE.enMenu two
    /// bytes wide.
    /// </summary>
    [Flags]
    public enum EEpEnableMenu : ushort
    {
        bEnaMenu10389 = 0x0001,
    }

    /// <summary>
    /// Device data structures of the K1 (EEPROM blocks), byte for byte (Pack = 1, fixed arrays).
    /// </summary>
    public class K1DataStructs
    {
        /// <summary>
        /// 7 bytes: three single bytes, then two ushorts, with no padding because of Pack = 1.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DATE
        {
            public byte dayMonth;
            public byte dayWeek;
            public byte month;
            public ushort dayYear;
            public ushort year;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TIME
        {
            public byte hrs;
            public byte min;
            public byte sec;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TIMEDATE
        {
            public DATE date;
            public TIME time;

            /// <summary>
            /// Builds the value from year, month, day, hour, minute and second only; dayWeek and
            /// dayYear are not read. Any field out of DateTime's range, such as month 0 or day 31
            /// in April, makes the constructor throw, and the catch returns DateTime.MinValue
            /// instead.
            /// </summary>
            public DateTime ToDateTime()
            {
                try
                {
                    return new DateTime(date.year, date.month, date.dayMonth, time.hrs, time.min, time.sec);
                }
                catch
                {
                    return DateTime.MinValue;
                }
            }

            /// <summary>
            /// Fills all five date fields. DayOfWeek casts Sunday to 0 through Saturday to 6, and
            /// milliseconds and the DateTime kind are dropped.
            /// </summary>
            public static TIMEDATE FromDateTime(DateTime dt)
            {
                return new TIMEDATE
                {
                    date = new DATE { dayMonth = (byte)dt.Day, dayWeek = (byte)dt.DayOfWeek, month = (byte)dt.Month, dayYear = (ushort)dt.DayOfYear, year = (ushort)dt.Year },
                    time = new TIME { hrs = (byte)dt.Hour, min = (byte)dt.Minute, sec = (byte)dt.Second }
                };
            }
        }

        /// <summary>
        /// One measure (8 bytes): value, decimals, Status, MeasureType.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct EEREP
        {
            /// <summary>
            /// A 4-byte float, then four single bytes. The status and type bytes hold Status and
            /// MeasureType numbers as plain bytes, so they can carry any byte, including ones no
            /// member names.
            /// </summary>
            public float value;
            public byte decimalDigits;
            public byte status;
            public byte type;
            public byte free;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CFG_ENABLE
        {
            /// <summary>
            /// Two bytes of menu flags plus the sensor byte make this struct 3 bytes.
            /// </summary>
            public EEpEnableMenu enMenu;
            /// <summary>
            /// Sensor positions fitted, one bit each.
            /// </summary>
            public byte enSensorPos;
        }

        /// <summary>
        /// 32 bytes: 3 of enables, 25 of model and 4 of serial number.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CFG_MANUF
        {
            public CFG_ENABLE CfgEnable;
            /// <summary>
            /// The model takes exactly 25 bytes in the layout. Written with
            /// HexUtils.SetString4Class, the last byte stays for the 0x00 end mark, so at most 24
            /// characters are kept.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
            public byte[] model;
            public uint snInstrument;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CFG_ANALYSIS
        {
            /// <summary>
            /// Here the fuel is a plain byte, while CONDITIONS stores it as CombustibleEnum; both
            /// take one byte.
            /// </summary>
            public byte combustible;
            /// <summary>
            /// Measure unit (MeasUnitType) of each measure; [13] the altitude.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public MeasUnitType[] unit;
            /// <summary>
            /// 32 one-byte entries. The array must hold exactly SizeConst elements for the
            /// marshalled layout to match.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] analysis_list;
            /// <summary>
            /// O2 reference (%) of the referred concentrations: [1] CO, [2] NO / NOx.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public float[] refO2;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CFG_MEMORY
        {
            /// <summary>
            /// 13 bytes: memory_num 2, mode 1 and five ushort periods 10.
            /// </summary>
            public ushort memory_num;
            public DataloggerMode datalogger_mode;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public ushort[] datalogger_period;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CFG_PRINTER
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public MeasureType[] reportList;
        }

        /// <summary>
        /// Configuration (512 bytes): manufacturer, dealer, analysis, memory, printer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct EEPCONFIGURATION
        {
            /// <summary>
            /// manuf and dealr share the CFG_MANUF layout, at 32 bytes each.
            /// </summary>
            public CFG_MANUF manuf;
            public CFG_MANUF dealr;
            public CFG_ANALYSIS analysisUser;
            public CFG_MEMORY memory;
            public CFG_PRINTER printerUser;
            /// <summary>
            /// free pads the block after the printer list. A size change in any field above must be
            /// balanced here to keep crc16 at the same offset.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 268)]
            public byte[] free;
            public ushort crc16;
        }

        /// <summary>
        /// One analysis of a memory: date and 32 measures (266 bytes).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ANALYSIS
        {
            /// <summary>
            /// A 10-byte TIMEDATE plus 32 EEREPs of 8 bytes each gives the stated 266 bytes.
            /// </summary>
            public TIMEDATE timeDate;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public EEREP[] measures;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CONDITIONS
        {
            /// <summary>
            /// 146 bytes: 10 for the date, 1 for the fuel, 2 for the altitude, 1 for RHair and 132
            /// free.
            /// </summary>
            public TIMEDATE timeDate;
            public CombustibleEnum combustible;
            public ushort Altitude;
            public byte RHair;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 132)]
            public byte[] free;
        }

        /// <summary>
        /// One memory (1080 bytes): conditions, 3 analyses, 17 auxiliary measures.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct MEMORY
        {
            /// <summary>
            /// 146 + 3 × 266 + 17 × 8 = 1080, which is how the stated size comes out.
            /// </summary>
            public CONDITIONS conditions;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public ANALYSIS[] analysis;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            public EEREP[] analysisAux;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Measure
        {
            /// <summary>
            /// 20 bytes: three floats, one uint, a one-byte MeasureType and three bytes of padding.
            /// </summary>
            public float min;
            public float max;
            public float avg;
            public uint working_sec;
            public MeasureType meas_type;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] free;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct EEpDataStats
        {
            public uint working_secs;
            public uint charge_cycles;
            public uint charging_secs;
            /// <summary>
            /// Eight counters each in analysisNum and tightnessNum, at 32 bytes per array.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public uint[] analysisNum;
            public uint draftNum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public uint[] tightnessNum;
            public uint working_days;
            public TIMEDATE last_powerup;
            /// <summary>
            /// Seven 20-byte Measure entries, 140 bytes in all.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
            public Measure[] measures;
            /// <summary>
            /// version and initialized are single bytes ahead of the closing crc16.
            /// </summary>
            public byte version;
            public byte initialized;
            public ushort crc16;
        }

        /// <summary>
        /// Version data of the K1: protocol, manufacturer and dealer configuration, block versions.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct VERSIONDATA
        {
            /// <summary>
            /// major in the high byte, minor in the low one
            /// </summary>
            public ushort vcomProtocol;
            /// <summary>
            /// The three manufacturer fields come first, then the same three for the dealer. Their
            /// widths follow the enums' underlying types.
            /// </summary>
            public PRODUCT_FAMILY_ENUM manufSnFamily;
            public TRADEMARK_ENUM manufTrademark;
            public DEALER_ENUM manufDealer;
            public PRODUCT_FAMILY_ENUM dealerSnFamily;
            public TRADEMARK_ENUM dealerTrademark;
            public DEALER_ENUM dealerDealer;
            /// <summary>
            /// From here on, each field is a single version byte for one calibration or
            /// configuration block.
            /// </summary>
            public byte calibSenId;
            public byte calibSenCalOnSite;
            public byte calibSenCalib;
            public byte cfgManuf;
            public byte cfgDealer;
            public byte cfgInstrument;
            public byte cfgAnalysis;
            public byte cfgMemory;
            public byte cfgPrinter;
            public byte cfgPitot;
            public byte cfgTightness;
            public byte cfgBurnerPwr;
            public byte cfgMaintenance;
            public byte cfgInfoService;
            public byte cfgAlarm;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COMBUSTIBLE
        {
            /// <summary>
            /// number, then a 21-byte name, then phase. Written with HexUtils.SetString4Class, at
            /// most 20 characters of the name are kept.
            /// </summary>
            public byte number;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
            public byte[] name;
            public COMB_PHASE_ENUM phase;
        }
    }
}
