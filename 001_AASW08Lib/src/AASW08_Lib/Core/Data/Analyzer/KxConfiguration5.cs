/*
 * Wraps a family's configuration page 5 struct, loaded from device bytes or a serialized byte
 * image and written back by ToRawByte, and maps the 12 gas slots, whose types come from the
 * family's TypeGas, onto per-gas units and O2 references. Each lookup by slot goes through
 * GetTypeGas, then DataStructsFunctions.GetMeasTypeNormalizedType, then a switch to the property
 * kept for that gas, so slots of paired types (CO and COIR, CxHy and HCIR) share one unit and one
 * reference.
 */
using System;
using System.Runtime.Serialization;

namespace AASW08_Lib.Core.Data.Analyzer
{
    /// <summary>
    /// Configuration page 5 of the K0, K2 and K6 (T: the family's CONFIGURATION_5): the gas slots, units and O2 references they
    /// share, over the page fields each family maps.
    /// </summary>
    [Serializable]
    public abstract class KxConfiguration5<T> : Configuration5 where T : struct
    {
        /// <summary>
        /// Held as read from the device; ToRawByte marshals it back as it stands.
        /// </summary>
        protected T _conf5;

        /// <summary>
        /// Index of the NOx value among the gases (after the 12 slots).
        /// </summary>
        public static readonly byte GASNOx_INDEX = 12;

        protected KxConfiguration5(byte[] rawData)
        {
            _conf5 = FromRawByte<T>(rawData);
        }

        protected KxConfiguration5(SerializationInfo info, StreamingContext ctxt)
        {
            _conf5 = FromRawByte<T>((byte[])info.GetValue("rawData", typeof(byte[])));
        }

        /// <summary>
        /// Type of each of the 12 gas slots.
        /// </summary>
        protected abstract MEAS_TYPE_ENUM[] TypeGas { get; }

        /// <summary>
        /// The decimal to byte cast drops the fraction (5.9 becomes 5) and throws OverflowException
        /// outside 0..255.
        /// </summary>
        public override decimal RefO2NOxDec { get => RefO2NOx; set => RefO2NOx = (byte)value; }

        public override MEAS_TYPE_ENUM GetTypeGas(int gasIndexZeroBased)
        {
            // A negative or too high index gives TYPE_DUMMY instead of throwing, so callers can
            // ask past the last slot.
            if (gasIndexZeroBased < 0 || gasIndexZeroBased >= TypeGas.Length)
                return MEAS_TYPE_ENUM.TYPE_DUMMY;
            return TypeGas[gasIndexZeroBased];
        }

        public override bool CheckTypeGas(MEAS_TYPE_ENUM gas)
        {
            // Compares the raw slot types, without the normalization the unit and reference
            // lookups apply, so COIR is found only if a slot holds COIR itself.
            return Array.IndexOf(TypeGas, gas) >= 0;
        }

        public override decimal GetRefO2(int gasIndex) => getRefO2ForGas(GetTypeGas(gasIndex));

        public override void SetRefO2(int gasIndex, decimal value) => setRefO2ForGas(GetTypeGas(gasIndex), value);

        public override UNIT_GAS_ENUM GetMUGas(int gasIndexZeroBased)
        {
            // Example: a COIR slot gives UnitCO, the same unit as a CO slot; any type with no case
            // here, after normalization, is reported as percent.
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
            // A type with no case is ignored, so setting its unit changes nothing; setting a COIR
            // slot also changes the unit of any CO slot, since both share UnitCO.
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
            // H2 has a unit above but no O2 reference here: it falls to the default and gives 0,
            // as does any type without a case.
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
            // Truncates toward zero (6.5 becomes 6); a value outside 0..255 throws
            // OverflowException before any field is touched.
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
            return ToRawByte<T>(_conf5);
        }
    }
}
