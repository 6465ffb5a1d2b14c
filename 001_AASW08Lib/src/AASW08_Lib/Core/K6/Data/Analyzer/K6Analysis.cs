/*
 * Wraps the K6DataStructs.ANALYSIS struct held in the KxAnalysis base and presents it through the
 * common Analysis properties. Each property reads or writes one struct field with no conversion.
 * Gases are reached by slot index through GetGasValue and SetGasValue, and Copy rebuilds an
 * instance from ToRawByte.
 */
using System;
using AASW08_Lib.Core.Data.Analyzer;

namespace AASW08_Lib.Core.K6.Data.Analyzer
{
    /// <summary>
    /// Measures of one K6 analysis (sample, snapshot, average).
    /// </summary>
    public class K6Analysis : KxAnalysis<K6DataStructs.ANALYSIS>
    {
        /// <summary>
        /// An instance can be built from an existing struct passed by ref, or from a raw byte image
        /// through the next constructor.
        /// </summary>
        public K6Analysis(ref K6DataStructs.ANALYSIS analysis) : base(ref analysis)
        {
        }

        public K6Analysis(byte[] rawData) : base(rawData)
        {
        }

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
        /// This is not an override, so GasCOExt exists only on K6Analysis and code holding an
        /// Analysis reference cannot see it.
        /// </summary>
        public DataStructs.M64RAW GasCOExt { get => data.gas_co_ext; set => data.gas_co_ext = value; }

        /// <summary>
        /// This indexes data.gas directly, so an index outside the array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public override DataStructs.M64RAW GetGasValue(int gasIndex) => data.gas[gasIndex];

        /// <summary>
        /// This writes an element of the struct's gas array, so the change lands in that array
        /// itself.
        /// </summary>
        public override void SetGasValue(int gasIndex, DataStructs.M64RAW value) => data.gas[gasIndex] = value;

        /// <summary>
        /// The copy is made by a round trip through ToRawByte, so only what the byte image holds
        /// reaches the copy.
        /// </summary>
        public override Analysis Copy() => new K6Analysis(ToRawByte());
    }
}
