using System;

namespace AASW08_Lib.Core.Data.Analyzer
{
    /// <summary>
    /// Measures of one K0, K2 or K6 analysis (T: the family's ANALYSIS): what they share, over the fields each family maps.
    /// </summary>
    public abstract class KxAnalysis<T> : Analysis where T : struct
    {
        protected T data;

        protected KxAnalysis(ref T analysis)
        {
            data = analysis;
        }

        protected KxAnalysis(byte[] rawData)
        {
            data = FromRawByte<T>(rawData);
        }

        /// <summary>
        /// Smoke numbers, "s1 s2 s3 (avg)"; empty when none was measured.
        /// </summary>
        public override string SmokeToString
        {
            get
            {
                DataStructs.SMOKE s = Smoke;
                if (s.smoke1 == 255 && s.smoke2 == 255 && s.smoke3 == 255)
                    return "";
                return string.Format("{0} {1} {2} ({3})", s.smoke1, s.smoke2, s.smoke3, s.smokeAVG);
            }
        }

        public override m64 GetM64Gas(int gasIndex) => new m64(GetGasValue(gasIndex));

        public override byte[] ToRawByte() => ToRawByte<T>(data);

        /// <summary>
        /// Takes the measures taken apart from the gases (draft, smoke, ambient CO, temperatures, pressure, ionization, Pitot, tightness, power).
        /// </summary>
        public override void CopyAuxiliaryMeasures(Analysis analysis)
        {
            Draft = analysis.Draft;
            Smoke = analysis.Smoke;
            AmbientGas = analysis.AmbientGas;
            Temperature = analysis.Temperature;
            Pressure = analysis.Pressure;
            Ionization = analysis.Ionization;
            Pitot = analysis.Pitot;
            Tightness = analysis.Tightness;
            ThermalPower = analysis.ThermalPower;
        }
    }
}
