/*
 * Exposes configuration page 5 as typed properties over the CONFIGURATION_5 struct that the
 * KxConfiguration5 base holds in _conf5. Each property reads or writes one struct field directly,
 * with no range check or conversion. The one exception is EngineEfficiency, which scales by 1000.
 * Instances are built either from a raw byte image or from serialization data, and Copy builds a
 * new instance from the bytes that ToRawByte returns.
 */
using System;
using System.Runtime.Serialization;
using AASW08_Lib.Core.Data.Analyzer;

namespace AASW08_Lib.Core.K2.Data.Analyzer
{
    /// <summary>
    /// K2 configuration page 5 (gases: type, measure unit and O2 reference of each slot; units; Pitot).
    /// </summary>
    [Serializable]
    public class K2Configuration5 : KxConfiguration5<K2DataStructs.CONFIGURATION_5>
    {
        /// <summary>
        /// Units of the NDIR CO and HC gases.
        /// </summary>
        public UNIT_GAS_ENUM UnitCOIR { get => _conf5.unit_coir; set => _conf5.unit_coir = value; }
        /// <summary>
        /// Like UnitCOIR, this does not override a base member, so it can only be reached through a
        /// K2Configuration5 reference.
        /// </summary>
        public UNIT_GAS_ENUM UnitHCIR { get => _conf5.unit_hcir; set => _conf5.unit_hcir = value; }

        /// <summary>
        /// Engine efficiency for the g/bhp-hr unit, thousandths on the device.
        /// </summary>
        public override decimal EngineEfficiency
        {
            // The device holds a ushort in thousandths, so a stored 350 reads as 0.35.
            get => _conf5.engine_efficiency / 1000m;
            // The cast truncates toward zero: 0.3456 becomes 345.6 and then 345, so it reads back
            // as 0.345. A value of 65.536 or more, or of -0.001 or less, falls outside the ushort
            // range, and the decimal cast throws OverflowException.
            set => _conf5.engine_efficiency = (ushort)(value * 1000m);
        }

        public K2Configuration5(byte[] rawData) : base(rawData)
        {
        }

        /// <summary>
        /// This is the deserialization constructor that the [Serializable] type needs, and it
        /// leaves all restoring to the base.
        /// </summary>
        public K2Configuration5(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
        {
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
        public override UNIT_TEMP_ENUM UnitT { get => _conf5.unit_t; set => _conf5.unit_t = value; }
        public override UNIT_PRESS_ENUM UnitP { get => _conf5.unit_p; set => _conf5.unit_p = value; }
        public override UNIT_PRESS_ENUM UnitPDraft { get => _conf5.unit_p_draft; set => _conf5.unit_p_draft = value; }

        public override ushort PitotK { get => _conf5.pitot_k; set => _conf5.pitot_k = value; }
        public override byte PitotGas { get => _conf5.pitot_gas; set => _conf5.pitot_gas = value; }
        public override byte PitotTcK { get => _conf5.pitot_tck; set => _conf5.pitot_tck = value; }
        public override byte PitotUnit { get => _conf5.pitot_unit; set => _conf5.pitot_unit = value; }

        /// <summary>
        /// Returns the struct's own array reference, so writing an element through it changes
        /// _conf5.type_gas in place.
        /// </summary>
        protected override MEAS_TYPE_ENUM[] TypeGas => _conf5.type_gas;

        public override Configuration5 Copy()
        {
            // Builds the copy from the byte image that ToRawByte produces, so only what that image
            // holds carries over.
            return new K2Configuration5(ToRawByte());
        }
    }
}
