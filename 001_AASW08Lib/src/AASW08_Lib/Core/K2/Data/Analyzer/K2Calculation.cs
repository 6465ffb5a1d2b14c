using AASW08_Lib.Core.Data.Analyzer;
using System;

namespace AASW08_Lib.Core.K2.Data.Analyzer
{
    public class K2Calculation : Calculation
    {
        internal K2DataStructs.CALCULATION _calc;


        //****************************************************************
        //  Constructors
        //****************************************************************

        /// <summary>
        /// Constructor from raw data
        /// </summary>
        public K2Calculation(Byte[] rawData)
        {
            _calc = FromRawByte<K2DataStructs.CALCULATION>(rawData);
        }


        /// <summary>
        /// Constructor from calculation struct
        /// </summary>
        public K2Calculation(ref K2DataStructs.CALCULATION calc)
        {
            _calc = calc;
        }

        //****************************************************************
        //  Properties
        //****************************************************************

        /// <summary>
        /// Get/Set TagID
        /// </summary>
        public override Byte TagID
        {
            get { return _calc.tag_id; }
            set { _calc.tag_id = value; }
        }


        /// <summary>
        /// Get/Set Version
        /// </summary>
        public override Byte Version
        {
            get { return _calc.version; }
            set { _calc.version = value; }
        }


        /// <summary>
        /// Get Gas O2 as string
        /// </summary>
        public override String GasO2 { get { return new m64(_calc.gasO2).ToString(); } }

        /// <summary>
        /// Get Gas NOx as string
        /// </summary>
        public override String GasNOx { get { return new m64(_calc.gasNOx).ToString(); } }


        /// <summary>
        /// Get Gas NOx corrected as string
        /// </summary>
        public override String GasNOxRef0 { get { return new m64(_calc.gasNOx_ref0).ToString(); } }


        /// <summary>
        /// Get Gas NOx corrected as string
        /// </summary>
        public override String GasNOxRefO2 { get { return new m64(_calc.gasNOx_refO2).ToString(); } }


        /// <summary>
        /// Get Gas CO2 as string
        /// </summary>
        public override String GasCO2 { get { return new m64(_calc.gasCO2).ToString(); } }


        /// <summary>
        /// Get Lambda as string
        /// </summary>
        public override String Lambda { get { return new m64(_calc.lambda).ToString(); } }


        /// <summary>
        /// Get ExcAir as string
        /// </summary>
        public override String ExcAir { get { return new m64(_calc.exc_air).ToString(); } }


        /// <summary>
        /// Get dT as string
        /// </summary>
        public override String DT { get { return new m64(_calc.dT).ToString(); } }


        /// <summary>
        /// Get Qs as string
        /// </summary>
        public override String Qs { get { return new m64(_calc.Qs).ToString(); } }


        /// <summary>
        /// Get Es as string
        /// </summary>
        public override String Es { get { return new m64(_calc.Es).ToString(); } }


        /// <summary>
        /// Get Patm as string
        /// </summary>
        public override String PAtm { get { return new m64(_calc.Patm).ToString(); } }


        /// <summary>
        /// Get MAir as string
        /// </summary>
        public override String MAir { get { return new m64(_calc.m_air).ToString(); } }


        /// <summary>
        /// Get MGas as string
        /// </summary>
        public override String MGas { get { return new m64(_calc.m_gas).ToString(); } }


        /// <summary>
        /// Get XAir as string
        /// </summary>
        public override String XAir { get { return new m64(_calc.x_air).ToString(); } }


        /// <summary>
        /// Get XGas as string
        /// </summary>
        public override String XGas { get { return new m64(_calc.x_gas).ToString(); } }


        /// <summary>
        /// Get XRes as string
        /// </summary>
        public override String XRes { get { return new m64(_calc.x_res).ToString(); } }


        /// <summary>
        /// Get Tdew as string
        /// </summary>
        public override String Tdew { get { return new m64(_calc.Tdew).ToString(); } }


        /// <summary>
        /// Get RHGas as string
        /// </summary>
        public override String RHGas { get { return new m64(_calc.rh_gas).ToString(); } }


        /// <summary>
        /// Get QLat as string
        /// </summary>
        public override String QLat { get { return new m64(_calc.q_lat).ToString(); } }


        /// <summary>
        /// Get Qc as string
        /// </summary>
        public override String Qc { get { return new m64(_calc.Qc).ToString(); } }


        /// <summary>
        /// Get Ec as string
        /// </summary>
        public override String Ec { get { return new m64(_calc.Ec).ToString(); } }


        /// <summary>
        /// Get Et as string
        /// </summary>
        public override String Et { get { return new m64(_calc.Et).ToString(); } }


        /// <summary>
        /// Get Qs (HHV) as string
        /// </summary>
        public override String QsHHV { get { return new m64(_calc.Qs_HHV).ToString(); } }


        /// <summary>
        /// Get Qt (HHV) as string
        /// </summary>
        public override String QtHHV { get { return new m64(_calc.Qt_HHV).ToString(); } }


        /// <summary>
        /// Get Es (HHV) as string
        /// </summary>
        public override String EsHHV { get { return new m64(_calc.Es_HHV).ToString(); } }


        /// <summary>
        /// Get Ec (HHV) as string
        /// </summary>
        public override String EcHHV { get { return new m64(_calc.Ec_HHV).ToString(); } }


        /// <summary>
        /// Get Et (HHV) as string
        /// </summary>
        public override String EtHHV { get { return new m64(_calc.Et_HHV).ToString(); } }


        /// <summary>
        /// Get RhoGas as string
        /// </summary>
        public override String RhoGas { get { return new m64(_calc.Rho_gas).ToString(); } }

        /// <summary>
        /// Get gasCO corrected ref0 as string
        /// </summary>
        public String GasCOAuto_ref0 { get { return new m64(_calc.gasCOAuto_ref0).ToString(); } }

        /// <summary>
        /// Get gasCO corrected refO2 as string
        /// </summary>
        public String GasCOAuto_refO2 { get { return new m64(_calc.gasCOAuto_refO2).ToString(); } }

        /// <summary>
        /// Get PI index  as string
        /// </summary>
        public override String PI { get { return new m64(_calc.PI).ToString(); } }


        /// <summary>
        /// Get DT as m64
        /// </summary>
        public override m64 M64DT { get { return new m64(_calc.dT); } }


        /// <summary>
        /// Get GasNOx as m64
        /// </summary>
        public override m64 M64GasNOx { get { return new m64(_calc.gasNOx); } }


        /// <summary>
        /// Get GasNOxRef0 as m64
        /// </summary>
        public override m64 M64GasNOxRef0 { get { return new m64(_calc.gasNOx_ref0); } }

        /// <summary>
        /// Get GasNOxRefO2 as m64
        /// </summary>
        public override m64 M64GasNOxRefO2 { get { return new m64(_calc.gasNOx_refO2); } }


        /// <summary>
        /// Get gasCO corrected ref0 as m64
        /// </summary>
        public m64 M64GasCOAutoRef0 { get { return new m64(_calc.gasCOAuto_ref0); } }

        /// <summary>
        /// Get gasCO corrected refO2 as m64
        /// </summary>
        public m64 M64GasCOAutoRefO2 { get { return new m64(_calc.gasCOAuto_refO2); } }


        /// <summary>
        /// Get PI index as m64
        /// </summary>
        public override m64 M64PI { get { return new m64(_calc.PI); } }





        /// <summary>
        /// Get carbon tenor as m64
        /// </summary>
        public m64 M64CarbonTenor { get { return new m64(_calc.CarbonContent); } }


        /// <summary>
        /// Get gas value referred to 0 as m64
        /// </summary>
        public override m64 GetM64GasRef0(int gasIndex)
        {
            m64 value = new m64(false);

            if (_calc.gas_ref0 != null)
            {
                if ((gasIndex >= 0) && (gasIndex < _calc.gas_ref0.Length) && (gasIndex < K2AnalyzerData.SENSORS_COUNT))
                    value = new m64(_calc.gas_ref0[gasIndex]);
            }

            return value;
        }


        /// <summary>
        /// Get gas value referred to O2 as m64
        /// </summary>
        public override m64 GetM64GasRefO2(int gasIndex)
        {
            m64 value = new m64(false);

            if (_calc.gas_refO2 != null)
            {
                if ((gasIndex >= 0) && (gasIndex < _calc.gas_refO2.Length) && (gasIndex < K2AnalyzerData.SENSORS_COUNT))
                    value = new m64(_calc.gas_refO2[gasIndex]);
            }

            return value;
        }


        //****************************************************************
        //  Public Methods
        //****************************************************************

        public override Byte[] ToRawByte()
        {
            return base.ToRawByte<K2DataStructs.CALCULATION>(_calc);
        }


        public override Calculation Copy()
        {
            return new K2Calculation(ToRawByte());
        }
    }
}
