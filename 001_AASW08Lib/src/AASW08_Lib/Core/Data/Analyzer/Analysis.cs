/*
 * Defines the abstract shape of a single stored analysis: its header, raw 64-bit measurement
 * readings, per-gas values reached by index, and grouped auxiliary measurement structs. Derived
 * classes supply the storage along with byte conversion and copying. The only concrete member is a
 * validity check based on the status byte.
 */
using MITEVEX.VCom;
using System;

namespace AASW08_Lib.Core.Data.Analyzer
{
    public abstract class Analysis : VComBindable
    {
        #region Properties
        public abstract ushort Number { get; set; }
        public abstract byte Version { get; set; }
        public abstract DataStructs.DATE Date { get; set; }
        public abstract DATA_LOGGER_MODE_ENUM Mode { get; set; }
        public abstract byte AnalysisStatus { get; set; }
        public abstract DataStructs.M64RAW Tair { get; set; }
        public abstract DataStructs.M64RAW Tflue { get; set; }
        public abstract DataStructs.M64RAW Pdraft { get; set; }
        public abstract DataStructs.M64RAW Pgas { get; set; }
        public abstract DataStructs.M64RAW GasCOAuto { get; set; }
        public abstract DataStructs.DRAFT Draft { get; set; }
        public abstract DataStructs.SMOKE Smoke { get; set; }
        public abstract string SmokeToString { get; }
        public abstract DataStructs.AMBIENT_GAS AmbientGas { get; set; }
        public abstract DataStructs.TEMPERATURE Temperature { get; set; }
        public abstract DataStructs.PRESSURE Pressure { get; set; }
        public abstract DataStructs.IONIZATION Ionization { get; set; }
        public abstract DataStructs.PITOT Pitot { get; set; }
        public abstract DataStructs.TIGHTNESS Tightness { get; set; }
        public abstract DataStructs.THERMAL_POWER ThermalPower { get; set; }
        #endregion Properties

        #region Methods
        /// <summary>
        /// The get and set pair address gas readings by a numeric index whose range is set by the
        /// implementing class.
        /// </summary>
        public abstract DataStructs.M64RAW GetGasValue(int gasIndex);
        public abstract void SetGasValue(int gasIndex, DataStructs.M64RAW value);
        public abstract m64 GetM64Gas(int gasIndex);
        public abstract Byte[] ToRawByte();
        public abstract Analysis Copy();
        /// <summary>
        /// Takes the auxiliary measures from another analysis into this one.
        /// </summary>
        public abstract void CopyAuxiliaryMeasures(Analysis analysis);
        #endregion Methods

        #region Auxiliary
        /// <summary>
        /// True only for the two status values 0x00 and 0xFF; every other status byte counts as
        /// invalid.
        /// </summary>
        public bool IsAdEValid => AnalysisStatus == 0x00 || AnalysisStatus == 0xFF;
        #endregion Auxiliary
    }
}
