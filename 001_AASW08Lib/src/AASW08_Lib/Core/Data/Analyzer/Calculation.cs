/*
 * Declares the abstract shape of a set of calculation results tied to the VComBindable base: a tag
 * and version, many results exposed as strings, a few typed as m64, per-gas m64 lookups and
 * conversion to raw bytes or a copy. No member here has a body, so derived classes own all
 * storage, formatting and byte layout.
 */
using System;

using MITEVEX.VCom;

namespace AASW08_Lib.Core.Data.Analyzer
{
    public abstract class Calculation : VComBindable
    {
        public abstract byte TagID { get; set; }
        public abstract byte Version { get; set; }
        public abstract string GasO2 { get; }
        public abstract string GasNOx { get; }
        public abstract string GasNOxRef0 { get; }
        public abstract string GasNOxRefO2 { get; }
        public abstract string GasCO2 { get; }
        public abstract string Lambda { get; }
        public abstract string ExcAir { get; }
        public abstract string DT { get; }
        public abstract string Qs { get; }
        public abstract string Es { get; }
        public abstract string PAtm { get; }
        public abstract string MAir { get; }
        public abstract string MGas { get; }
        public abstract string XAir { get; }
        public abstract string XGas { get; }
        public abstract string XRes { get; }
        public abstract string Tdew { get; }
        public abstract string RHGas { get; }
        public abstract string QLat { get; }
        public abstract string Qc { get; }
        public abstract string Ec { get; }
        public abstract string Et { get; }
        public abstract string QsHHV { get; }
        public abstract string QtHHV { get; }
        public abstract string EsHHV { get; }
        public abstract string EcHHV { get; }
        public abstract string EtHHV { get; }
        public abstract string RhoGas { get; }
        public abstract string PI { get; }
        public abstract m64 M64DT { get; }
        public abstract m64 M64GasNOx { get; }
        public abstract m64 M64GasNOxRef0 { get; }
        public abstract m64 M64GasNOxRefO2 { get; }
        public abstract m64 M64PI { get; }
        /// <summary>
        /// Both per-gas lookups take a zero-based gas index; the index range they accept is left to
        /// the derived class.
        /// </summary>
        public abstract m64 GetM64GasRef0(int gasIndexZeroBased);
        public abstract m64 GetM64GasRefO2(int gasIndexZeroBased);
        /// <summary>
        /// The byte layout is defined only by the derived class.
        /// </summary>
        public abstract byte[] ToRawByte();
        /// <summary>
        /// Copy is declared to return the base type, so callers that need derived members must cast
        /// the result.
        /// </summary>
        public abstract Calculation Copy();
    }
}
