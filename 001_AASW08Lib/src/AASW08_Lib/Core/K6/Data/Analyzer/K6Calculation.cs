/*
 * Wraps one fixed-layout CALCULATION record of a K6 analyzer and exposes its fields as formatted
 * strings and as m64 values. An instance is built either by parsing a flat byte array through the
 * base class or from an existing record, and ToRawByte turns it back into bytes. Each property
 * builds a new m64 from its raw field on every call, so reads always reflect the current _rawData.
 * Per-gas reference values are range-checked against both the stored array and the six-sensor
 * limit.
 */
using AASW08_Lib.Core.Data.Analyzer;
using System;

namespace AASW08_Lib.Core.K6.Data.Analyzer
{
    public class K6Calculation : Calculation
    {
        /// <summary>
        /// Fixed array sized raw data structure representing the calculated values, tranportable cross-platform.
        /// </summary>
        internal K6DataStructs.CALCULATION _rawData;

        /// <summary>
        /// Initializes instance from a flattened raw data byte array.
        /// </summary>
        /// <param name="rawData">Flattened, raw data byte array representing the Calcuation data structure.</param>
        public K6Calculation(byte[] rawData)
        {
            // Parsing and its length and layout rules live in Calculation.FromRawByte.
            _rawData = base.FromRawByte<K6DataStructs.CALCULATION>(rawData);
        }

        /// <summary>
        /// Initializes instance from an existing K6DataStructs.CALCULATION structure
        /// </summary>
        /// <param name="i">Data struct to be used.</param>
        public K6Calculation(ref K6DataStructs.CALCULATION i)
        {
            this._rawData = i;
        }

        /// <summary>
        /// Overrides TagID.
        /// </summary>
        public override byte TagID
        {
            get => _rawData.tag_id;
            // Setters write straight into _rawData, so later ToRawByte and Copy calls carry the
            // new value.
            set => _rawData.tag_id = value;
        }

        /// <summary>
        /// Overrides Version
        /// </summary>
        public override byte Version
        {
            get => _rawData.version;
            set => _rawData.version = value;
        }

        /// <summary>
        /// Every call wraps the raw field in a fresh m64 and returns its ToString text; nothing is
        /// cached.
        /// </summary>
        public override string GasO2 => new m64(_rawData.gasO2).ToString();
        public override string GasNOx => new m64(_rawData.gasNOx).ToString();
        public override string GasNOxRef0 => new m64(_rawData.gasNOx_ref0).ToString();
        public override string GasNOxRefO2 => new m64(_rawData.gasNOx_refO2).ToString();
        public override string GasCO2 => new m64(_rawData.gasCO2).ToString();
        public override string Lambda => new m64(_rawData.lambda).ToString();
        public override string ExcAir => new m64(_rawData.exc_air).ToString();
        public override string DT => new m64(_rawData.dT).ToString();
        public override string Qs => new m64(_rawData.Qs).ToString();
        public override string Es => new m64(_rawData.Es).ToString();
        public override string PAtm => new m64(_rawData.Patm).ToString();
        public override string MAir => new m64(_rawData.m_air).ToString();
        public override string MGas => new m64(_rawData.m_gas).ToString();
        public override string XAir => new m64(_rawData.x_air).ToString();
        public override string XGas => new m64(_rawData.x_gas).ToString();
        public override string XRes => new m64(_rawData.x_res).ToString();
        public override string Tdew => new m64(_rawData.Tdew).ToString();
        public override string RHGas => new m64(_rawData.rh_gas).ToString();
        public override string QLat => new m64(_rawData.q_lat).ToString();
        public override string Qc => new m64(_rawData.Qc).ToString();
        public override string Ec => new m64(_rawData.Ec).ToString();
        public override string Et => new m64(_rawData.Et).ToString();
        public override string QsHHV => new m64(_rawData.Qs_HHV).ToString();
        public override string QtHHV => new m64(_rawData.Qt_HHV).ToString();
        public override string EsHHV => new m64(_rawData.Es_HHV).ToString();
        public override string EcHHV => new m64(_rawData.Ec_HHV).ToString();
        public override string EtHHV => new m64(_rawData.Et_HHV).ToString();
        public override string RhoGas => new m64(_rawData.Rho_gas).ToString();

        /// <summary>
        /// K6-only values with no base override, reachable only through a K6Calculation reference.
        /// </summary>
        public string GasCOAuto_ref0 => new m64(_rawData.gasCOAuto_ref0).ToString();
        public string GasCOAuto_refO2 => new m64(_rawData.gasCOAuto_refO2).ToString();

        public override string PI => new m64(_rawData.PI).ToString();

        /// <summary>
        /// Return the m64 itself, for callers that need the value rather than its formatted text.
        /// </summary>
        public override m64 M64DT => new m64(_rawData.dT);
        public override m64 M64GasNOx => new m64(_rawData.gasNOx);
        public override m64 M64GasNOxRef0 => new m64(_rawData.gasNOx_ref0);
        public override m64 M64GasNOxRefO2 => new m64(_rawData.gasNOx_refO2);
        public m64 M64GasCOAutoRef0 => new m64(_rawData.gasCOAuto_ref0);
        public m64 M64GasCOAutoRefO2 => new m64(_rawData.gasCOAuto_refO2);
        public override m64 M64PI => new m64(_rawData.PI);

        public override m64 GetM64GasRef0(int gasIndex)
        {
            // Stays m64(false) unless the array exists and the index passes every bound below.
            m64 ret = new m64(false);
            if (_rawData.gas_ref0 != null)
                if (gasIndex >= 0)
                    if (gasIndex < _rawData.gas_ref0.Length)
                        if (gasIndex < K6AnalyzerData.SENSORS_COUNT)
                        {
                            ret = new m64(_rawData.gas_ref0[gasIndex]);
                        }

            return ret;
        }

        public override m64 GetM64GasRefO2(int gasIndex)
        {
            // Same bounds as GetM64GasRef0, applied to the gas_refO2 array.
            m64 ret = new m64(false);
            if (_rawData.gas_refO2 != null)
                if (gasIndex >= 0)
                    if (gasIndex < _rawData.gas_refO2.Length)
                        if (gasIndex < K6AnalyzerData.SENSORS_COUNT)
                        {
                            ret = new m64(_rawData.gas_refO2[gasIndex]);
                        }

            return ret;
        }

        /// <summary>
        /// Overrides ToRawByte()
        /// </summary>
        public override byte[] ToRawByte()
        {
            // The record is flattened by the base-class serializer, the counterpart of
            // FromRawByte.
            return base.ToRawByte(_rawData);
        }

        /// <summary>
        /// Overrides Copy()
        /// </summary>
        public override Calculation Copy()
        {
            // The copy is rebuilt by serializing to bytes and parsing them again, not by assigning
            // fields one by one.
            return new K6Calculation(ToRawByte());
        }
    }
}
