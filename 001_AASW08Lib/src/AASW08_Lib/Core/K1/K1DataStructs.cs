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
        O2,
        CO,
        NO,
    }

    /// <summary>
    /// Measure units of the K1; the ...Min / ...Max members bound the units of one quantity.
    /// </summary>
    public enum MeasUnitType : byte
    {
        Min,
        mg_m3,
        mg_kWh,
        g_GJ,
        g_m3,
        g_kWh,
        ng_J,
        pct,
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
    /// Position of an auxiliary measure of a K1 memory (0-16).
    /// </summary>
    public enum AuxiliaryIndex : byte
    {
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
        MEAS_OK,
        MEAS_ERR,
        MEAS_LIM_INF,
        MEAS_LIM_SUP,
        MEAS_ABSENT,
        MEAS_AZ_RUN,
        MEAS_AZ_ERR,
    }

    /// <summary>
    /// Device data structures of the K1 (EEPROM blocks), byte for byte (Pack = 1, fixed arrays).
    /// </summary>
    public class K1DataStructs
    {
    }
}
