/*
 * Byte-sized enumerations that name the codes the analyzer data carry: analyzer family, version
 * check result, measure types and states, units, data logger modes and states, gas lines, relays,
 * alarms, sensors, tightness results and a few device settings. The types hold no logic. Other
 * code casts raw struct bytes to them and back, so a byte with no member still converts and simply
 * shows as its number. Several enums give one value two names; C# then does not fix which name
 * ToString returns, and rejects both names as case labels of one switch. The System import is
 * needed for the Flags attribute.
 */
using System;

namespace AASW08_Lib.Core.Data.Analyzer
{
    // Device codes of the analyzer data structs (see DataStructs). Each enum is stored in the
    // structs as one byte, so the values are the numbers on the wire: members without an
    // explicit value take theirs from their position, and inserting or reordering them
    // changes the numbers.

    /// <summary>
    /// Analyzer family. Same byte values as ApiService.Models.AnalyzersDataStructs.e_AnalyzerType.
    /// </summary>
    public enum e_AnalyzerType : byte
    {
        /// <summary>
        /// UNKNOWN is 0, so a zeroed struct or a default value reads as an unknown family; counting
        /// on by position, K8 is 1, J1 is 7 and Cl200 is 8.
        /// </summary>
        UNKNOWN,
        K8,
        K9,
        K0,
        K2,
        K6,
        K1,
        J1,
        // Another product's analyzer, which the session's print step turns away (SessionService.PrintDb.cs); no memory here is one.
        Cl200,
    }

    /// <summary>
    /// Outcome of the version data check. 0 is success under both names, and every other member is
    /// a failure code, from ERROR at 1 to DATA at 6.
    /// </summary>
    public enum e_VersionDataValidation : byte
    {
        OK,
        ERROR,
        PROTOCOL_VERSION,
        MANUFACTURER,
        DEALER,
        VERSION,
        DATA,

        // The name the version data classes give the same result.
        NO_ERROR = OK,
    }

    /// <summary>
    /// Measure type (sensor / calculated value) of a gas slot or of an m64 value (flags bits 24-31).
    /// </summary>
    public enum MEAS_TYPE_ENUM : byte
    {
        /// <summary>
        /// Unlike most enums here, every member has an explicit number. Inserting a member
        /// therefore renumbers nothing, but a repeated number would make two names share one value
        /// without any compiler error.
        /// </summary>
        TYPE_O2 = 0,
        TYPE_CO = 1,
        TYPE_CO_LOW = 2,
        TYPE_CO_HIGH = 3,
        TYPE_CO_DIL = 4,
        TYPE_CO_LOW_DIL = 5,
        TYPE_CO_20000 = 6,
        TYPE_CO_20000_DIL = 7,
        TYPE_CO_100000 = 8,
        TYPE_CO_50000 = 9,
        TYPE_CO_4000 = 10,
        TYPE_CO_AUTO = 11,
        /// <summary>
        /// TYPE_COAUTO is 12 and TYPE_CO_AUTO is 11: the names differ by one underscore but are
        /// different codes.
        /// </summary>
        TYPE_COAUTO = 12,
        TYPE_CO_H2 = 13,
        TYPE_CO_H2_LOW = 14,
        TYPE_CO_H2COMP = 15,
        TYPE_CO_COMPENSATED = 16,
        TYPE_CO_NO_COMPENSATED = 17,
        TYPE_CO_2000_O2EXT = 18,
        // 19-22 and 25-28: the NO family (AnalyzerData.checkNO)
        TYPE_NO = 19,
        TYPE_NO_LOW = 20,
        TYPE_NO_HIGH = 21,
        TYPE_NOx = 22,
        TYPE_NO2 = 23,
        TYPE_NO2_LOW = 24,
        /// <summary>
        /// TYPE_NOX is 25 and TYPE_NOx is 22. The names differ only by case, so typing one for the
        /// other compiles and yields the other code.
        /// </summary>
        TYPE_NOX = 25,
        TYPE_NOx_LOW = 26,
        TYPE_NOX_LOW = 27,
        TYPE_NOXCOMP = 28,
        TYPE_NO2_HIGH = 29,
        TYPE_NOx_CALC = 30,
        TYPE_NOx_CALC_LOW = 31,
        TYPE_NOx_TRUE = 32,
        TYPE_NOx_TRUE_LOW = 33,
        TYPE_NOX_ELECTRONIC = 34,
        TYPE_SO2 = 35,
        TYPE_SO2_LOW = 36,
        TYPE_SO2_200_LOW = 37,
        TYPE_CxHy = 38,
        TYPE_H2S = 39,
        TYPE_H2S_LOW = 40,
        TYPE_NH3 = 41,
        TYPE_NH3_LOW = 42,
        TYPE_H2 = 43,
        TYPE_H2_LOW = 44,
        TYPE_H2_HIGH = 45,
        TYPE_CO2IR = 46,
        TYPE_CO2IR_20 = 47,
        TYPE_CO2IR_50 = 48,
        TYPE_CO2IR_LUM = 49,
        TYPE_COIR = 50,
        TYPE_COIR_5000 = 51,
        TYPE_HCIR = 52,
        TYPE_CH4IR_PEL = 53,
        TYPE_CH4IR_OGP = 54,
        TYPE_SNIFFER = 55,
        TYPE_CO_EXT = 56,
        TYPE_CO_ELECTRONIC = 57,
        TYPE_CO2_CALC = 58,
        TYPE_T1 = 59,
        TYPE_T2 = 60,
        TYPE_T3 = 61,
        TYPE_T4 = 62,
        TYPE_T5 = 63,
        TYPE_TA = 64,
        TYPE_TF = 65,
        TYPE_T_BOILER = 66,
        TYPE_T_RTD = 67,
        TYPE_T_TcK = 68,
        TYPE_T_TcT = 69,
        TYPE_P = 70,
        TYPE_PD = 71,
        TYPE_PS = 72,
        TYPE_P_HIGH = 73,
        TYPE_P_LOW_INT = 74,
        TYPE_P_LOW_EXT = 75,
        TYPE_PdiffInt = 76,
        TYPE_PlowExt = 77,
        TYPE_ABS_PRESS = 78,
        TYPE_I_ION = 79,
        TYPE_LAMBDA = 80,
        TYPE_EXCESS_AIR = 81,
        TYPE_Qs = 82,
        TYPE_FLOW_RATE = 83,
        TYPE_SPEED = 84,
        TYPE_VELOCITY = 85,
        TYPE_VELOCITY_GAS = 86,
        TYPE_VPitot = 87,
        /// <summary>
        /// 254 lies far past the last regular code, 87. A table indexed by the regular codes needs
        /// 88 entries and has no slot for this value.
        /// </summary>
        TYPE_DUMMY = 0xFE,
    }

    /// <summary>
    /// Entry of the analysis list of configuration 6 (one byte each) of a K2 or K6; the K0 numbers its own (K0DataEnums).
    /// </summary>
    public enum ANALYSIS_LIST_ENUM : byte
    {
        /// <summary>
        /// The four blocks of nine gases are evenly spaced. For gas n, the plain entry is n, _ppm
        /// is n+9, RefO2 is n+18 and RefO2_ppm is n+27. For example, Gas3RefO2 is 3+18 = 21.
        /// </summary>
        ANALYSIS_LIST_EMPTY,
        ANALYSIS_LIST_Gas1,
        ANALYSIS_LIST_Gas2,
        ANALYSIS_LIST_Gas3,
        ANALYSIS_LIST_Gas4,
        ANALYSIS_LIST_Gas5,
        ANALYSIS_LIST_Gas6,
        ANALYSIS_LIST_Gas7,
        ANALYSIS_LIST_Gas8,
        ANALYSIS_LIST_Gas9,
        ANALYSIS_LIST_Gas1_ppm,
        ANALYSIS_LIST_Gas2_ppm,
        ANALYSIS_LIST_Gas3_ppm,
        ANALYSIS_LIST_Gas4_ppm,
        ANALYSIS_LIST_Gas5_ppm,
        ANALYSIS_LIST_Gas6_ppm,
        ANALYSIS_LIST_Gas7_ppm,
        ANALYSIS_LIST_Gas8_ppm,
        ANALYSIS_LIST_Gas9_ppm,
        ANALYSIS_LIST_Gas1RefO2,
        ANALYSIS_LIST_Gas2RefO2,
        ANALYSIS_LIST_Gas3RefO2,
        ANALYSIS_LIST_Gas4RefO2,
        ANALYSIS_LIST_Gas5RefO2,
        ANALYSIS_LIST_Gas6RefO2,
        ANALYSIS_LIST_Gas7RefO2,
        ANALYSIS_LIST_Gas8RefO2,
        ANALYSIS_LIST_Gas9RefO2,
        ANALYSIS_LIST_Gas1RefO2_ppm,
        ANALYSIS_LIST_Gas2RefO2_ppm,
        ANALYSIS_LIST_Gas3RefO2_ppm,
        ANALYSIS_LIST_Gas4RefO2_ppm,
        ANALYSIS_LIST_Gas5RefO2_ppm,
        ANALYSIS_LIST_Gas6RefO2_ppm,
        ANALYSIS_LIST_Gas7RefO2_ppm,
        ANALYSIS_LIST_Gas8RefO2_ppm,
        ANALYSIS_LIST_Gas9RefO2_ppm,
        /// <summary>
        /// 37, the first value after the four gas blocks (1..36).
        /// </summary>
        ANALYSIS_LIST_GasO2,
        ANALYSIS_LIST_GasCO2,
        ANALYSIS_LIST_NOx,
        ANALYSIS_LIST_NOx_ppm,
        ANALYSIS_LIST_NOxRefO2,
        ANALYSIS_LIST_NOxRefO2_ppm,
        ANALYSIS_LIST_NDIR_CO2,
        ANALYSIS_LIST_NDIR_CO2RefO2,
        ANALYSIS_LIST_NDIR_CO,
        ANALYSIS_LIST_NDIR_CO_ppm,
        ANALYSIS_LIST_NDIR_CORefO2,
        ANALYSIS_LIST_NDIR_CORefO2_ppm,
        ANALYSIS_LIST_NDIR_HC,
        ANALYSIS_LIST_NDIR_HC_ppm,
        ANALYSIS_LIST_NDIR_HCRefO2,
        ANALYSIS_LIST_NDIR_HCRefO2_ppm,
        ANALYSIS_LIST_COAUTO,
        ANALYSIS_LIST_COAUTORefO2,
        /// <summary>
        /// This entry is 55, which pushes Tair to 56. The report list has no entry at this point,
        /// so its Tair is 55.
        /// </summary>
        ANALYSIS_LIST_CO_EXT,
        ANALYSIS_LIST_Tair,
        ANALYSIS_LIST_Tflue,
        ANALYSIS_LIST_dT,
        ANALYSIS_LIST_Taux,
        ANALYSIS_LIST_Thead,
        ANALYSIS_LIST_Tsen,
        ANALYSIS_LIST_Tpeltier,
        ANALYSIS_LIST_Those,
        ANALYSIS_LIST_Lambda,
        ANALYSIS_LIST_ExcAir,
        ANALYSIS_LIST_Qs,
        ANALYSIS_LIST_Es,
        ANALYSIS_LIST_Ec,
        ANALYSIS_LIST_Et,
        ANALYSIS_LIST_Qs_HHV,
        ANALYSIS_LIST_Es_HHV,
        ANALYSIS_LIST_Ec_HHV,
        ANALYSIS_LIST_Et_HHV,
        ANALYSIS_LIST_Qt_HHV,
        ANALYSIS_LIST_PI,
        ANALYSIS_LIST_P,
        ANALYSIS_LIST_Draft,
        ANALYSIS_LIST_Smoke,
        ANALYSIS_LIST_FlowRate,
        ANALYSIS_LIST_CarbonContent,
        ANALYSIS_LIST_VPitot,
        /// <summary>
        /// 82, one past VPitot at 81. The DUMMY value, 255, sits outside this count.
        /// </summary>
        ANALYSIS_LIST_MAX,
        ANALYSIS_LIST_DUMMY = 0xFF,
    }

    /// <summary>
    /// Entry of the report list of configuration 6 (one byte each) of a K2 or K6; the K0 numbers its own (K0DataEnums).
    /// </summary>
    public enum REPORT_LIST_ENUM : byte
    {
        /// <summary>
        /// Up to GasO2 and the NDIR and COAUTO entries, the values match ANALYSIS_LIST_ENUM: the
        /// gas blocks use the same n, n+9, n+18, n+27 spacing and COAUTORefO2 is 54 in both.
        /// </summary>
        REPORT_LIST_EMPTY,
        REPORT_LIST_Gas1,
        REPORT_LIST_Gas2,
        REPORT_LIST_Gas3,
        REPORT_LIST_Gas4,
        REPORT_LIST_Gas5,
        REPORT_LIST_Gas6,
        REPORT_LIST_Gas7,
        REPORT_LIST_Gas8,
        REPORT_LIST_Gas9,
        REPORT_LIST_Gas1_ppm,
        REPORT_LIST_Gas2_ppm,
        REPORT_LIST_Gas3_ppm,
        REPORT_LIST_Gas4_ppm,
        REPORT_LIST_Gas5_ppm,
        REPORT_LIST_Gas6_ppm,
        REPORT_LIST_Gas7_ppm,
        REPORT_LIST_Gas8_ppm,
        REPORT_LIST_Gas9_ppm,
        REPORT_LIST_Gas1RefO2,
        REPORT_LIST_Gas2RefO2,
        REPORT_LIST_Gas3RefO2,
        REPORT_LIST_Gas4RefO2,
        REPORT_LIST_Gas5RefO2,
        REPORT_LIST_Gas6RefO2,
        REPORT_LIST_Gas7RefO2,
        REPORT_LIST_Gas8RefO2,
        REPORT_LIST_Gas9RefO2,
        REPORT_LIST_Gas1RefO2_ppm,
        REPORT_LIST_Gas2RefO2_ppm,
        REPORT_LIST_Gas3RefO2_ppm,
        REPORT_LIST_Gas4RefO2_ppm,
        REPORT_LIST_Gas5RefO2_ppm,
        REPORT_LIST_Gas6RefO2_ppm,
        REPORT_LIST_Gas7RefO2_ppm,
        REPORT_LIST_Gas8RefO2_ppm,
        REPORT_LIST_Gas9RefO2_ppm,
        REPORT_LIST_GasO2,
        REPORT_LIST_GasCO2,
        REPORT_LIST_NOx,
        REPORT_LIST_NOx_ppm,
        REPORT_LIST_NOxRefO2,
        REPORT_LIST_NOxRefO2_ppm,
        REPORT_LIST_NDIR_CO2,
        REPORT_LIST_NDIR_CO2RefO2,
        REPORT_LIST_NDIR_CO,
        REPORT_LIST_NDIR_CO_ppm,
        REPORT_LIST_NDIR_CORefO2,
        REPORT_LIST_NDIR_CORefO2_ppm,
        REPORT_LIST_NDIR_HC,
        REPORT_LIST_NDIR_HC_ppm,
        REPORT_LIST_NDIR_HCRefO2,
        REPORT_LIST_NDIR_HCRefO2_ppm,
        REPORT_LIST_COAUTO,
        REPORT_LIST_COAUTORefO2,
        /// <summary>
        /// From here on the values part from the analysis list (Tair is 55 here and 56 there). A
        /// plain cast between the two lists gives the right entry only for values up to 54.
        /// </summary>
        REPORT_LIST_Tair,
        REPORT_LIST_Tflue,
        REPORT_LIST_dT,
        REPORT_LIST_Taux,
        REPORT_LIST_Thead,
        REPORT_LIST_Tsen,
        REPORT_LIST_Tpeltier,
        REPORT_LIST_Those,
        REPORT_LIST_Lambda,
        REPORT_LIST_ExcAir,
        REPORT_LIST_Qs,
        REPORT_LIST_Es,
        REPORT_LIST_Ec,
        REPORT_LIST_Et,
        REPORT_LIST_Qs_HHV,
        REPORT_LIST_Es_HHV,
        REPORT_LIST_Ec_HHV,
        REPORT_LIST_Et_HHV,
        REPORT_LIST_Qt_HHV,
        REPORT_LIST_PI,
        REPORT_LIST_P,
        REPORT_LIST_Draft,
        REPORT_LIST_Smoke,
        REPORT_LIST_FlowRate,
        REPORT_LIST_Carbon_Content,
        REPORT_LIST_Pitot,
        REPORT_LIST_COmax,
        REPORT_LIST_I_ion,
        REPORT_LIST_Pgas,
        REPORT_LIST_Tflow,
        REPORT_LIST_ThermalPower,
        REPORT_LIST_Ventilation,
        // The K6 external CO after the K2 entries: the K2 XML saver exports the entries 1..85, each one a K2 measure with its tag.
        REPORT_LIST_CO_EXT,
        /// <summary>
        /// 88, one past CO_EXT at 87 and Ventilation at 86.
        /// </summary>
        REPORT_LIST_MAX,
        REPORT_LIST_DUMMY = 0xFF,

        // The name the K6 files give the same entry.
        REPORT_LIST_Empty = REPORT_LIST_EMPTY,
    }

    /// <summary>
    /// MEAS_OK is 0, so a zeroed status byte reads as a valid measure. The rest count up to
    /// MEAS_AZ_ERR at 9.
    /// </summary>
    public enum MEAS_STATUS_ENUM : byte
    {
        MEAS_OK,
        MEAS_NONE,
        MEAS_NO_MEAS,
        MEAS_ABSENT,
        MEAS_LIM_INF,
        MEAS_LIM_SUP,
        MEAS_ERR_SENS,
        MEAS_ERR_CALC,
        MEAS_AZ_RUN,
        MEAS_AZ_ERR,
    }

    /// <summary>
    /// Gas measure unit; the index of DataStructs.MU_STANDARD_CONCENTRATION.
    /// </summary>
    public enum UNIT_GAS_ENUM : byte
    {
        /// <summary>
        /// Nine units, 0 to 8, so the table these values index needs at least nine entries.
        /// </summary>
        UNIT_ppm,
        UNIT_pct,
        UNIT_mg_kWh,
        UNIT_g_GJ,
        UNIT_mg_Nm3,
        UNIT_g_kWh,
        UNIT_g_Nm3,
        UNIT_GAS_ng_J,
        UNIT_g_bhp_hr,
    }

    public enum UNIT_TEMP_ENUM : byte
    {
        UNIT_TEMP_C,
        UNIT_TEMP_F,

        /// <summary>
        /// Second names for 0 and 1; ToString of either value may give either name.
        /// </summary>
        UNIT_TEMP_oC = UNIT_TEMP_C,
        UNIT_TEMP_oF = UNIT_TEMP_F,
    }

    /// <summary>
    /// Pressure measure unit; the index of DataStructs.MU_PRESSURE.
    /// </summary>
    public enum UNIT_PRESS_ENUM : byte
    {
        /// <summary>
        /// Seven units, 0 to 6, in the order of the table they index.
        /// </summary>
        UNIT_hPa,
        UNIT_Pa,
        UNIT_mbar,
        UNIT_mmH2O,
        UNIT_inH2O,
        UNIT_mmHg,
        UNIT_psi,
    }

    public enum UNIT_TIME_ENUM : byte
    {
        UNIT_TIME_s,
        UNIT_TIME_min,
        UNIT_TIME_h,
        /// <summary>
        /// 3, the number of real time units before it. The alias None shares this value.
        /// </summary>
        UNIT_TIME_MAX,
        SEC = UNIT_TIME_s, Seconds = UNIT_TIME_s, Minutes = UNIT_TIME_min, Hours = UNIT_TIME_h, None = UNIT_TIME_MAX,
    }

    public enum UNIT_FLOW_ENUM : byte
    {
        UNIT_TIME_lmin,
    }

    public enum DATA_LOGGER_MODE_ENUM : byte
    {
        /// <summary>
        /// Values 0 to 4. DATA_LOGGER_MODE_MAX is 5, the SizeConst of the per-mode period, unit and
        /// samples arrays in KxDataStructs.CONFIGURATION_4. Configuration4.ModeIndex turns any
        /// value from 5 up into 0, the manual slot.
        /// </summary>
        DATA_LOGGER_MANUAL,
        DATA_LOGGER_DATALOGGER,
        DATA_LOGGER_UNI10389,
        DATA_LOGGER_ATESTATION,
        DATA_LOGGER_BImSchV,
        DATA_LOGGER_MODE_MAX,
    }

    /// <summary>
    /// Data logger modes common to all families (the device-neutral twin of DATA_LOGGER_MODE_ENUM).
    /// </summary>
    public enum e_DataLoggerModesU : byte
    {
        /// <summary>
        /// The first five members have the same values as DATA_LOGGER_MODE_ENUM, so a cast keeps
        /// those modes. SNAPSHOT (5) and later become 5 or more there, which ModeIndex treats as
        /// manual.
        /// </summary>
        DATA_LOGGER_MANUAL,
        DATA_LOGGER_DATALOGGER,
        DATA_LOGGER_UNI10389,
        DATA_LOGGER_ATESTATION,
        DATA_LOGGER_BImSchV,
        DATA_LOGGER_SNAPSHOT,
        DATA_LOGGER_UNI10389_2,
        DATA_LOGGER_PERIODIC,
        /// <summary>
        /// The alias SNAPSHOT is 0, the manual mode, not DATA_LOGGER_SNAPSHOT, which is 5.
        /// OA_SYNCED_TIMED_ACQ is 6, FIND_MAX is 0x40 (64) and ADE_LINE_FINDER follows at 65.
        /// </summary>
        SNAPSHOT = DATA_LOGGER_MANUAL, SYNCED_TIMED_ACQ = DATA_LOGGER_DATALOGGER, SYNCED_TIMED_ACQ_STAR_TOOL = DATA_LOGGER_UNI10389, OA_SYNCED_TIMED_ACQ = DATA_LOGGER_UNI10389_2, PERIODIC = DATA_LOGGER_PERIODIC, FIND_MAX = 0x40, ADE_LINE_FINDER,
    }

    /// <summary>
    /// One bit per status, so values combine. For example, AUTOZERO_DONE | CLEAN_DONE is 0x03. Test
    /// a status with &amp; or HasFlag; HasFlag(NONE) is always true, because NONE has no bits.
    /// </summary>
    [Flags]
    public enum DL_STATUSES_ENUM : byte
    {
        NONE = 0x00,
        AUTOZERO_DONE = 0x01,
        CLEAN_DONE = 0x02,
        L1_STATUS = 0x04,
        L2_STATUS = 0x08,
    }

    public enum DL_STATUS_ENUM : byte
    {
        /// <summary>
        /// Counting starts at 1, so 0, the default, is none of the states. DL_WAIT is 2 and
        /// DL_PAUSE is 3.
        /// </summary>
        DL_RUN = 1,
        DL_WAIT,
        DL_PAUSE,
    }

    public enum COMB_PHASE_ENUM : byte
    {
        PHASE_GASEOUS,
        PHASE_MISC,
        PHASE_SOLID,
        /// <summary>
        /// PHASE_SNG shares 0 with PHASE_GASEOUS. The measure codes continue from 3 to 5, and NUM
        /// is 6, the count of distinct values.
        /// </summary>
        PHASE_SNG = PHASE_GASEOUS, COMB_MEAS_GAS_CHECK = 3, COMB_MEAS_STABILITY_TEST, COMB_MEAS_LINE_FINDER, NUM,
    }

    public enum GAS_LINE_ENUM : byte
    {
        GAS_LINE_OFF,
        GAS_LINE_L2,
        GAS_LINE_ALTERNATE,
        GAS_LINE_AUTO,
        GAS_LINE_DATALOGGER,
        /// <summary>
        /// The aliases reuse 0, 1 and 2. LINE_1 is the same value as GAS_LINE_OFF and NO_SAMPLE the
        /// same as GAS_LINE_ALTERNATE.
        /// </summary>
        LINE_1 = GAS_LINE_OFF, LINE_2 = GAS_LINE_L2, NO_SAMPLE = GAS_LINE_ALTERNATE,
    }

    public enum RELAY_ENUM : byte
    {
        RELAY_0,
        RELAY_1,
        RELAY_2,
        RELAY_3,
        /// <summary>
        /// 255, well apart from the four relays numbered 0 to 3.
        /// </summary>
        NONE = 0xFF,
    }

    public enum ALARM_TYPE_ENUM : byte
    {
        /// <summary>
        /// 21 members, from ALARM_EMPTY at 0 to ALARM_FUEL_ON_OFF at 20.
        /// </summary>
        ALARM_EMPTY,
        ALARM_O2,
        ALARM_CO,
        ALARM_NO,
        ALARM_NO2,
        ALARM_SO2,
        ALARM_CxHy,
        ALARM_H2S,
        ALARM_NH3,
        ALARM_H2,
        ALARM_CO2IR,
        ALARM_COIR,
        ALARM_HCIR,
        ALARM_T1,
        ALARM_T2,
        ALARM_PdiffInt,
        ALARM_PlowExt,
        ALARM_FLOW_RATE,
        ALARM_O2_ON_OFF,
        ALARM_H2_ON_OFF,
        ALARM_FUEL_ON_OFF,
    }

    public enum ALARM_MODE_ENUM : byte
    {
        /// <summary>
        /// Values 0 to 3 by position.
        /// </summary>
        AMN_TYPE,
        AMN_OFF_TH1,
        AMN_ON_TH2,
        AMN_FORCED_TRIGGERED,
    }

    public enum PRODUCT_FAMILY_ENUM : byte
    {
        /// <summary>
        /// ANALYZER is 0, so a zeroed family byte reads as ANALYZER.
        /// </summary>
        ANALYZER,
        PRODUCT_FAMILY_ROOT_H20010,
        PRODUCT_FAMILY_ROOT_H20020,
        PRODUCT_FAMILY_ROOT_H20021,
    }

    public enum TRADEMARK_ENUM : byte
    {
        SWITZERLAND,
        GERMANY,
    }

    public enum DEALER_ENUM : byte
    {
        /// <summary>
        /// 22 members, valued 0 to 21 by position. MANUFACTURER is 3, so an insertion above it
        /// would change its code.
        /// </summary>
        DEALER_GALRELIA,
        DEALER_GALRELIA_GMBH,
        DEALER_GALRELIA_AMERICAS,
        MANUFACTURER,
        GENERIC_RETAILER,
        ZENTEVIK_RETAILER,
        IXDALIN_RETAILER,
        G_DRARITRA,
        G_DRARITRA_USA,
        G_DRARITRA_CANADA,
        G_IXDALIN,
        NL_DRARITRA,
        I_DRARITRA,
        I_DRARITRA_NEX,
        I_AUTO,
        I_ELSATEC,
        Galdarix,
        Jallevik,
        VAIFFER,
        WECA,
        XTOOL,
        ZALVIFEN,
    }

    public enum SENS_GAS_TYPE_ENUM : byte
    {
        SENS_GAS_O2,
        SENS_GAS_CO,
        SENS_GAS_NO,
        SENS_GAS_TYPE_MAX,
        /// <summary>
        /// The aliases continue from CO, so CO2_VOL is 2, the same value as SENS_GAS_NO, and
        /// CH4_LEL is 3, equal to SENS_GAS_TYPE_MAX. A check against MAX therefore also rejects
        /// CH4_LEL.
        /// </summary>
        CO_VOL = SENS_GAS_CO, CO2_VOL, CH4_LEL, // the gases of the infrared bench (H2SensorViewModel)
    }

    public enum SENS_STATUS_ENUM : byte
    {
        STATUS_OK,
        STATUS_TO_BE_REPLACED,
        STATUS_DOWN,
        /// <summary>
        /// 255, separate from the three states numbered 0 to 2.
        /// </summary>
        SENS_ABSENT = 0xFF,
    }

    /// <summary>
    /// Sensor model (cell) codes, in the order of the tables indexed by them (Sensor, DataStructsFunctions.GetSensorName).
    /// </summary>
    public enum SENS_NAME_ENUM : byte
    {
        /// <summary>
        /// 50 members, valued 0 to 49 by position. The number in a name is not its value: the first
        /// member is 0 and the last is 49.
        /// </summary>
        SENS_AACSE11,
        SENS_AACSE12,
        SENS_AACSE10,
        SENS_AACSE15,
        SENS_AACSExx,
        SENS_AACSE13,
        SENS_AACSE14,
        SENS_AACSE18,
        SENS_AACSE17,
        SENS_AACSE23,
        SENS_AACSE20,
        SENS_AACSE34,
        SENS_AACSE21,
        SENS_AACSE30,
        SENS_AACSE19,
        SENS_AACSE35,
        SENS_AACSE38_1,
        SENS_AACSE38_2,
        SENS_AACSE38_3,
        SENS_AACSE24,
        SENS_AACSE25,
        SENS_AACSE26,
        SENS_AACSE28,
        SENS_AACSE39,
        SENS_AACSE40,
        SENS_AACSE41,
        SENS_AACSE42,
        SENS_AACSE43,
        SENS_AACSE44,
        SENS_AACSE45,
        SENS_AACSE47,
        SENS_AACSE48,
        SENS_AACSE56,
        SENS_AACSE57,
        SENS_AACSE68,
        SENS_AACSE71,
        SENS_AACSE72,
        SENS_AACSE73,
        SENS_AACSE74,
        SENS_AACSE75,
        SENS_AACSE76_1,
        SENS_AACSE76_2,
        SENS_AACSE76_3,
        SENS_AACSE77,
        SENS_AACSE78,
        SENS_AACSE79,
        SENS_AACSE80_1,
        SENS_AACSE80_2,
        SENS_AACSE80_3,
        SENS_AACSE31,
    }

    /// <summary>
    /// This enum has no members, so every value, including the default 0, is unnamed and ToString
    /// gives only the number. The next two enums are the same.
    /// </summary>
    public enum SENS_TABLE_ENUM : byte
    {
    }

    public enum SENS_TABLE_TYPE_ENUM : byte
    {
    }

    public enum SENS_OUTPUT_ENUM : byte
    {
    }

    /// <summary>
    /// Tightness test types (TIGHTNESS.type) that measure a gas leak: their reports show the leak rows.
    /// </summary>
    public enum TIGHTNESS_TYPE_ENUM : byte
    {
        /// <summary>
        /// The two types are 0 and 1.
        /// </summary>
        TIGHTNESS_TYPE_GAS_LP = 0,
        TIGHTNESS_TYPE_GAS_LP_EXC_AIR = 1,
    }

    public enum TIGHTNESS_PLANT_ENUM : byte
    {
        TIGHTNESS_PLANT_INT,
        TIGHTNESS_PLANT_EXT,
        TIGHTNESS_PLANT_PAR,
    }

    public enum TIGHTNESS_RESULT_ENUM : byte
    {
        /// <summary>
        /// TIGHTNESS_ERROR is 0, so a zeroed result reads as an error. The rest run to
        /// TIGHTNESS_OPERATOR at 6.
        /// </summary>
        TIGHTNESS_ERROR,
        TIGHTNESS_LOSS,
        TIGHTNESS_TIGHT,
        TIGHTNESS_COMPLIANT,
        TIGHTNESS_COMPLIANT_30_DD,
        TIGHTNESS_NOT_COMPLIANT,
        TIGHTNESS_OPERATOR,
    }

    public enum MODBUS_BAUD_ENUM : byte
    {
        /// <summary>
        /// The values are positions 0 to 5, not the rates: id_9600 is 2. Casting to int does not
        /// give a baud rate.
        /// </summary>
        id_2400,
        id_4800,
        id_9600,
        id_28800,
        id_57600,
        id_115200,
    }

    public enum VENTILATION_STATUS_RESULT_ENUM : byte
    {
        /// <summary>
        /// Values 0 to 2 by position.
        /// </summary>
        VENTILATION_STATUS_RESULT_OK,
        VENTILATION_STATUS_RESULT_ANOMALIE,
        VENTILATION_STATUS_RESULT_ERROR,
    }

    public enum ANALYSIS_AVAIL_ENUM : byte
    {
        /// <summary>
        /// Configuration02.Analysis casts the StdType byte to this enum, so a StdType of 2 or more
        /// gives a value with no name.
        /// </summary>
        ANALYSIS_NOT_AVAILABLE,
        ANALYSIS_AVAIL_ITA,
    }

    public enum e_FuelCountry : byte
    {
        /// <summary>
        /// Values 0 to 2 by position.
        /// </summary>
        EU,
        USA,
        BRAZIL,
    }
}
