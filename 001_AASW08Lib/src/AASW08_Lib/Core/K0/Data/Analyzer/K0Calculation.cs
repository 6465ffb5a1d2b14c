/*
 * Wraps one K0 calculation record held as a K0DataStructs.CALCULATION value, built either by
 * parsing a raw byte array or from a value passed by reference. Readers get each computed quantity
 * as text, through a new m64 built from the matching field, or as an m64 for a subset of fields.
 * The per-gas getters pick the gas1 to gas4 field by a zero-based index checked against
 * K0AnalyzerData.SENSORS_COUNT. Only TagID and Version can be written, and ToRawByte turns the
 * current record back into bytes, which Copy parses again to make a separate instance.
 */
using AASW08_Lib.Core.Data.Analyzer;
using System;

namespace AASW08_Lib.Core.K0.Data.Analyzer
{
    public class K0Calculation : Calculation
    {
        /// <summary>
        /// Record behind every property; the TagID and Version setters write into it, so ToRawByte
        /// and Copy see those changes.
        /// </summary>
        internal K0DataStructs.CALCULATION data;

        public K0Calculation(byte[] rawData)
        {
            // The byte array is read through the base FromRawByte helper as the K0 calculation
            // layout.
            data = FromRawByte<K0DataStructs.CALCULATION>(rawData);
        }

        public K0Calculation(ref K0DataStructs.CALCULATION i)
        {
            data = i;
        }

        public override byte TagID
        { get { return data.tag_id; } set { data.tag_id = value; } }
        public override byte Version
        { get { return data.version; } set { data.version = value; } }

        /// <summary>
        /// Each string property wraps the matching field of data in a new m64 and returns its
        /// ToString, so the text format is whatever m64 produces, and every read builds a fresh
        /// value.
        /// </summary>
        public override string GasO2
        {
            get
            {
                return new m64(data.gasO2).ToString();
            }
        }

        public override string GasNOx
        {
            get
            {
                return new m64(data.gasNOx).ToString();
            }
        }

        public override string GasNOxRef0
        {
            get
            {
                return new m64(data.gasNOx_ref0).ToString();
            }
        }

        public override string GasNOxRefO2
        {
            get
            {
                return new m64(data.gasNOx_refO2).ToString();
            }
        }

        public override string GasCO2
        {
            get
            {
                return new m64(data.gasCO2).ToString();
            }
        }

        public override string Lambda
        {
            get
            {
                return new m64(data.lambda).ToString();
            }
        }

        public override string ExcAir
        {
            get
            {
                return new m64(data.exc_air).ToString();
            }
        }

        public override string DT
        {
            get
            {
                return new m64(data.dT).ToString();
            }
        }

        public override string Qs
        {
            get
            {
                return new m64(data.Qs).ToString();
            }
        }

        public override string Es
        {
            get
            {
                return new m64(data.Es).ToString();
            }
        }

        public override string PAtm
        {
            get
            {
                return new m64(data.Patm).ToString();
            }
        }

        public override string MAir
        {
            get
            {
                return new m64(data.m_air).ToString();
            }
        }

        public override string MGas
        {
            get
            {
                return new m64(data.m_gas).ToString();
            }
        }

        public override string XAir
        {
            get
            {
                return new m64(data.x_air).ToString();
            }
        }

        public override string XGas
        {
            get
            {
                return new m64(data.x_gas).ToString();
            }
        }

        public override string XRes
        {
            get
            {
                return new m64(data.x_res).ToString();
            }
        }

        public override string Tdew
        {
            get
            {
                return new m64(data.Tdew).ToString();
            }
        }

        public override string RHGas
        {
            get
            {
                return new m64(data.rh_gas).ToString();
            }
        }

        public override string QLat
        {
            get
            {
                return new m64(data.q_lat).ToString();
            }
        }

        public override string Qc
        {
            get
            {
                return new m64(data.Qc).ToString();
            }
        }

        public override string Ec
        {
            get
            {
                return new m64(data.Ec).ToString();
            }
        }

        public override string Et
        {
            get
            {
                return new m64(data.Et).ToString();
            }
        }

        public override string QsHHV
        {
            get
            {
                return new m64(data.Qs_HHV).ToString();
            }
        }

        public override string QtHHV
        {
            get
            {
                return new m64(data.Qt_HHV).ToString();
            }
        }

        public override string EsHHV
        {
            get
            {
                return new m64(data.Es_HHV).ToString();
            }
        }

        public override string EcHHV
        {
            get
            {
                return new m64(data.Ec_HHV).ToString();
            }
        }

        public override string EtHHV
        {
            get
            {
                return new m64(data.Et_HHV).ToString();
            }
        }

        public override string RhoGas
        {
            get
            {
                return new m64(data.Rho_gas).ToString();
            }
        }

        /// <summary>
        /// Not an override, so it is reachable only through a K0Calculation reference, not through
        /// the base Calculation; the same holds for GasCOAuto_refO2 and the two M64GasCOAuto
        /// properties.
        /// </summary>
        public string GasCOAuto_ref0
        {
            get
            {
                return new m64(data.gasCOAuto_ref0).ToString();
            }
        }

        public string GasCOAuto_refO2
        {
            get
            {
                return new m64(data.gasCOAuto_refO2).ToString();
            }
        }

        public override string PI
        {
            get
            {
                return new m64(data.PI).ToString();
            }
        }

        /// <summary>
        /// The m64 properties return the field wrapped rather than as text, for callers that need
        /// the value itself; each read builds a new m64.
        /// </summary>
        public override m64 M64DT
        {
            get
            {
                return new m64(data.dT);
            }
        }

        public override m64 M64GasNOx
        {
            get
            {
                return new m64(data.gasNOx);
            }
        }

        public override m64 M64GasNOxRef0
        {
            get
            {
                return new m64(data.gasNOx_ref0);
            }
        }

        public override m64 M64GasNOxRefO2
        {
            get
            {
                return new m64(data.gasNOx_refO2);
            }
        }

        public m64 M64GasCOAutoRef0
        {
            get
            {
                return new m64(data.gasCOAuto_ref0);
            }
        }

        public m64 M64GasCOAutoRefO2
        {
            get
            {
                return new m64(data.gasCOAuto_refO2);
            }
        }

        public override m64 M64PI
        {
            get
            {
                return new m64(data.PI);
            }
        }

        public override m64 GetM64GasRef0(int gasIndexZeroBased)
        {
            // An out-of-range index returns this m64(false) default. With SENSORS_COUNT at 4,
            // indices 0 to 3 map to gas1 to gas4, so index 2 gives gas3_ref0, while 4 or -1
            // returns the default.
            m64 ret = new m64(false);

            if ((gasIndexZeroBased < 0) || (gasIndexZeroBased >= K0AnalyzerData.SENSORS_COUNT))
                return ret;

            // If SENSORS_COUNT is set above 4, indices past 3 pass the check but match no case and
            // still return the default.
            switch (gasIndexZeroBased)
            {
                case 0:
                    ret = new m64(data.gas1_ref0);
                    break;
                case 1:
                    ret = new m64(data.gas2_ref0);
                    break;
                case 2:
                    ret = new m64(data.gas3_ref0);
                    break;
                case 3:
                    ret = new m64(data.gas4_ref0);
                    break;
            }

            return ret;
        }

        public override m64 GetM64GasRefO2(int gasIndexZeroBased)
        {
            // Same bounds and mapping as GetM64GasRef0, reading the refO2 fields instead: index 0
            // gives gas1_refO2.
            m64 ret = new m64(false);

            if ((gasIndexZeroBased < 0) || (gasIndexZeroBased >= K0AnalyzerData.SENSORS_COUNT))
                return ret;

            switch (gasIndexZeroBased)
            {
                case 0:
                    ret = new m64(data.gas1_refO2);
                    break;
                case 1:
                    ret = new m64(data.gas2_refO2);
                    break;
                case 2:
                    ret = new m64(data.gas3_refO2);
                    break;
                case 3:
                    ret = new m64(data.gas4_refO2);
                    break;
            }

            return ret;
        }

        public override byte[] ToRawByte()
        {
            // Serializes the current record, including any TagID or Version changes, through the
            // base helper.
            return this.ToRawByte(data);
        }

        public override Calculation Copy()
        {
            // Round-trips through the byte form, so the new instance is built from parsed bytes
            // instead of sharing data with this one.
            return new K0Calculation(ToRawByte());
        }
    }
}
