using System;
using System.Runtime.Serialization;
using AASW08_Lib.Core.Data.Analyzer;

namespace AASW08_Lib.Core.K6.Data.Analyzer
{
    /// <summary>
    /// K6 configuration page 5 (gases: type, measure unit and O2 reference of each slot; units; Pitot).
    /// </summary>
    [Serializable]
    public class K6Configuration5 : Configuration5, ISerializable
    {
        private K6DataStructs.CONFIGURATION_5 _conf5;

        /// <summary>
        /// Index of the NOx value among the gases (after the 12 slots).
        /// </summary>
        public static readonly byte GASNOx_INDEX = 12;

        public K6Configuration5(byte[] rawData)
        {
            _conf5 = FromRawByte<K6DataStructs.CONFIGURATION_5>(rawData);
        }

        public K6Configuration5(SerializationInfo info, StreamingContext ctxt)
        {
            _conf5 = FromRawByte<K6DataStructs.CONFIGURATION_5>((byte[])info.GetValue("rawData", typeof(byte[])));
        }

        public override byte RefO2CO { get => _conf5.ref_o2_co; set => _conf5.ref_o2_co = value; }
        public override byte RefO2NOx { get => _conf5.ref_o2_nox; set => _conf5.ref_o2_nox = value; }
        public override byte RefO2SO2 { get => _conf5.ref_o2_so2; set => _conf5.ref_o2_so2 = value; }
        public override byte RefO2CxHy { get => _conf5.ref_o2_cxhy; set => _conf5.ref_o2_cxhy = value; }
        public override byte RefO2H2S { get => _conf5.ref_o2_h2s; set => _conf5.ref_o2_h2s = value; }
        public override byte RefO2CO2IR { get => _conf5.ref_o2_co2ir; set => _conf5.ref_o2_co2ir = value; }
        public override byte RefO2NH3 { get => _conf5.ref_o2_nh3; set => _conf5.ref_o2_nh3 = value; }

        public override UNIT_GAS_ENUM UnitCO { get => _conf5.unit_co; set => _conf5.unit_co = value; }
        public override UNIT_GAS_ENUM UnitNOx { get => _conf5.unit_nox; set => _conf5.unit_nox = value; }
        public override UNIT_GAS_ENUM UnitSO2 { get => _conf5.unit_so2; set => _conf5.unit_so2 = value; }
        public override UNIT_GAS_ENUM UnitCxHy { get => _conf5.unit_cxhy; set => _conf5.unit_cxhy = value; }
        public override UNIT_GAS_ENUM UnitH2S { get => _conf5.unit_h2s; set => _conf5.unit_h2s = value; }
        public override UNIT_GAS_ENUM UnitCO2IR { get => _conf5.unit_co2ir; set => _conf5.unit_co2ir = value; }
        public override UNIT_GAS_ENUM UnitNH3 { get => _conf5.unit_nh3; set => _conf5.unit_nh3 = value; }
        public override UNIT_GAS_ENUM UnitH2 { get => _conf5.unit_h2; set => _conf5.unit_h2 = value; }
        public UNIT_GAS_ENUM UnitCOIR { get => _conf5.unit_coir; set => _conf5.unit_coir = value; }
        public UNIT_GAS_ENUM UnitCH4IR { get => _conf5.unit_ch4ir; set => _conf5.unit_ch4ir = value; }
        public override UNIT_TEMP_ENUM UnitT { get => _conf5.unit_t; set => _conf5.unit_t = value; }
        public override UNIT_PRESS_ENUM UnitP { get => _conf5.unit_p; set => _conf5.unit_p = value; }
        public override UNIT_PRESS_ENUM UnitPDraft { get => _conf5.unit_p_draft; set => _conf5.unit_p_draft = value; }

        public override ushort PitotK { get => _conf5.pitot_k; set => _conf5.pitot_k = value; }
        public override byte PitotGas { get => _conf5.pitot_gas; set => _conf5.pitot_gas = value; }
        public override byte PitotTcK { get => _conf5.pitot_tck; set => _conf5.pitot_tck = value; }
        public override byte PitotUnit { get => _conf5.pitot_unit; set => _conf5.pitot_unit = value; }

        public override decimal RefO2NOxDec { get => RefO2NOx; set => RefO2NOx = (byte)value; }

        public override MEAS_TYPE_ENUM GetTypeGas(int gasIndexZeroBased)
        {
            if (gasIndexZeroBased < 0 || gasIndexZeroBased >= _conf5.type_gas.Length)
                return MEAS_TYPE_ENUM.TYPE_DUMMY;
            return _conf5.type_gas[gasIndexZeroBased];
        }

        public override bool CheckTypeGas(MEAS_TYPE_ENUM gas)
        {
            return Array.IndexOf(_conf5.type_gas, gas) >= 0;
        }

        public override decimal GetRefO2(int gasIndex) => getRefO2ForGas(GetTypeGas(gasIndex));

        public override void SetRefO2(int gasIndex, decimal value) => setRefO2ForGas(GetTypeGas(gasIndex), value);

        public override UNIT_GAS_ENUM GetMUGas(int gasIndexZeroBased)
        {
            switch (DataStructsFunctions.GetMeasTypeNormalizedType(GetTypeGas(gasIndexZeroBased)))
            {
                case MEAS_TYPE_ENUM.TYPE_CO:
                case MEAS_TYPE_ENUM.TYPE_COIR:
                    return UnitCO;
                case MEAS_TYPE_ENUM.TYPE_NO:
                    return UnitNOx;
                case MEAS_TYPE_ENUM.TYPE_SO2:
                    return UnitSO2;
                case MEAS_TYPE_ENUM.TYPE_CxHy:
                case MEAS_TYPE_ENUM.TYPE_HCIR:
                    return UnitCxHy;
                case MEAS_TYPE_ENUM.TYPE_H2S:
                    return UnitH2S;
                case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
                    return UnitCO2IR;
                case MEAS_TYPE_ENUM.TYPE_NH3:
                    return UnitNH3;
                case MEAS_TYPE_ENUM.TYPE_H2:
                    return UnitH2;
                default:
                    return UNIT_GAS_ENUM.UNIT_pct;
            }
        }

        public override void SetMUGas(int gasIndexZeroBased, UNIT_GAS_ENUM uge)
        {
            switch (DataStructsFunctions.GetMeasTypeNormalizedType(GetTypeGas(gasIndexZeroBased)))
            {
                case MEAS_TYPE_ENUM.TYPE_CO:
                case MEAS_TYPE_ENUM.TYPE_COIR:
                    UnitCO = uge;
                    break;
                case MEAS_TYPE_ENUM.TYPE_NO:
                    UnitNOx = uge;
                    break;
                case MEAS_TYPE_ENUM.TYPE_SO2:
                    UnitSO2 = uge;
                    break;
                case MEAS_TYPE_ENUM.TYPE_CxHy:
                case MEAS_TYPE_ENUM.TYPE_HCIR:
                    UnitCxHy = uge;
                    break;
                case MEAS_TYPE_ENUM.TYPE_H2S:
                    UnitH2S = uge;
                    break;
                case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
                    UnitCO2IR = uge;
                    break;
                case MEAS_TYPE_ENUM.TYPE_NH3:
                    UnitNH3 = uge;
                    break;
                case MEAS_TYPE_ENUM.TYPE_H2:
                    UnitH2 = uge;
                    break;
            }
        }

        protected override decimal getRefO2ForGas(MEAS_TYPE_ENUM type)
        {
            switch (DataStructsFunctions.GetMeasTypeNormalizedType(type))
            {
                case MEAS_TYPE_ENUM.TYPE_CO:
                case MEAS_TYPE_ENUM.TYPE_COIR:
                    return RefO2CO;
                case MEAS_TYPE_ENUM.TYPE_NO:
                    return RefO2NOx;
                case MEAS_TYPE_ENUM.TYPE_SO2:
                    return RefO2SO2;
                case MEAS_TYPE_ENUM.TYPE_CxHy:
                case MEAS_TYPE_ENUM.TYPE_HCIR:
                    return RefO2CxHy;
                case MEAS_TYPE_ENUM.TYPE_H2S:
                    return RefO2H2S;
                case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
                    return RefO2CO2IR;
                case MEAS_TYPE_ENUM.TYPE_NH3:
                    return RefO2NH3;
                default:
                    return 0;
            }
        }

        protected override void setRefO2ForGas(MEAS_TYPE_ENUM type, decimal dValue)
        {
            byte value = (byte)dValue;
            switch (DataStructsFunctions.GetMeasTypeNormalizedType(type))
            {
                case MEAS_TYPE_ENUM.TYPE_CO:
                case MEAS_TYPE_ENUM.TYPE_COIR:
                    RefO2CO = value;
                    break;
                case MEAS_TYPE_ENUM.TYPE_NO:
                    RefO2NOx = value;
                    break;
                case MEAS_TYPE_ENUM.TYPE_SO2:
                    RefO2SO2 = value;
                    break;
                case MEAS_TYPE_ENUM.TYPE_CxHy:
                case MEAS_TYPE_ENUM.TYPE_HCIR:
                    RefO2CxHy = value;
                    break;
                case MEAS_TYPE_ENUM.TYPE_H2S:
                    RefO2H2S = value;
                    break;
                case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
                    RefO2CO2IR = value;
                    break;
                case MEAS_TYPE_ENUM.TYPE_NH3:
                    RefO2NH3 = value;
                    break;
            }
        }

        public override byte[] ToRawByte()
        {
            return ToRawByte<K6DataStructs.CONFIGURATION_5>(_conf5);
        }

        public override Configuration5 Copy()
        {
            return new K6Configuration5(ToRawByte());
        }
    }
}
