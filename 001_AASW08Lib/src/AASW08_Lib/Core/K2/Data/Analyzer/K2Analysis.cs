/*
 * Wraps the K2 ANALYSIS device struct as an Analysis. Each override reads or writes one field of
 * the struct held in the KxAnalysis base's data, so shared code sees K2 values through the common
 * Analysis members. The K2-only H2 values (heated probe, auxiliary and sensor temperatures, flow
 * rate, Pitot speed) are plain properties of this class. Copy goes back through the raw bytes.
 */
using System;
using AASW08_Lib.Core.Data.Analyzer;

namespace AASW08_Lib.Core.K2.Data.Analyzer
{
    /// <summary>
    /// Measures of one K2 analysis (sample, snapshot, average).
    /// </summary>
    public class K2Analysis : KxAnalysis<K2DataStructs.ANALYSIS>
    {
        public K2Analysis(ref K2DataStructs.ANALYSIS analysis) : base(ref analysis)
        {
        }

        public K2Analysis(byte[] rawData) : base(rawData)
        {
        }

        /// <summary>
        /// Each setter below writes straight into the struct held by the base, so the change shows
        /// in every later read and in the raw bytes built from it.
        /// </summary>
        public override ushort Number { get => data.number; set => data.number = value; }
        public override byte Version { get => data.version; set => data.version = value; }
        public override DataStructs.DATE Date { get => data.date; set => data.date = value; }
        public override DATA_LOGGER_MODE_ENUM Mode { get => data.mode; set => data.mode = value; }
        public override byte AnalysisStatus { get => data.status; set => data.status = value; }
        public override DataStructs.M64RAW Tair { get => data.Tair; set => data.Tair = value; }
        public override DataStructs.M64RAW Tflue { get => data.Tflue; set => data.Tflue = value; }
        public override DataStructs.M64RAW Pdraft { get => data.Pdraft; set => data.Pdraft = value; }
        public override DataStructs.M64RAW Pgas { get => data.Pgas; set => data.Pgas = value; }
        public override DataStructs.M64RAW GasCOAuto { get => data.gas_co_auto; set => data.gas_co_auto = value; }
        public override DataStructs.DRAFT Draft { get => data.draft; set => data.draft = value; }
        public override DataStructs.SMOKE Smoke { get => data.smoke; set => data.smoke = value; }
        public override DataStructs.AMBIENT_GAS AmbientGas { get => data.ambient_gas; set => data.ambient_gas = value; }
        public override DataStructs.TEMPERATURE Temperature { get => data.temperature; set => data.temperature = value; }
        public override DataStructs.PRESSURE Pressure { get => data.pressure; set => data.pressure = value; }
        public override DataStructs.IONIZATION Ionization { get => data.ionization; set => data.ionization = value; }
        public override DataStructs.PITOT Pitot { get => data.pitot; set => data.pitot = value; }
        public override DataStructs.TIGHTNESS Tightness { get => data.tightness; set => data.tightness = value; }
        public override DataStructs.THERMAL_POWER ThermalPower { get => data.thermal_power; set => data.thermal_power = value; }

        /// <summary>
        /// Heated probe and Peltier temperatures (H2).
        /// </summary>
        public K2DataStructs.HEATED_PROBE HeatedProbe { get => data.heated_probe; set => data.heated_probe = value; }
        /// <summary>
        /// Taux, Tsen, FlowRate and VPitot are not overrides, like HeatedProbe, so they are reached
        /// only through a K2Analysis reference.
        /// </summary>
        public DataStructs.M64RAW Taux { get => data.Taux; set => data.Taux = value; }
        public DataStructs.M64RAW Tsen { get => data.Tsen; set => data.Tsen = value; }
        public DataStructs.M64RAW FlowRate { get => data.flow_rate; set => data.flow_rate = value; }
        public DataStructs.M64RAW VPitot { get => data.v_pitot; set => data.v_pitot = value; }

        /// <summary>
        /// gasIndex indexes the struct's gas array directly. An index outside its length throws
        /// IndexOutOfRangeException.
        /// </summary>
        public override DataStructs.M64RAW GetGasValue(int gasIndex) => data.gas[gasIndex];

        public override void SetGasValue(int gasIndex, DataStructs.M64RAW value) => data.gas[gasIndex] = value;

        /// <summary>
        /// The copy is rebuilt from the raw bytes. A plain struct copy would share the gas array
        /// and other array fields with this object.
        /// </summary>
        public override Analysis Copy() => new K2Analysis(ToRawByte());
    }
}
