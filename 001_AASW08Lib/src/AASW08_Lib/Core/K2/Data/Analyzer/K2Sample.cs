using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Utils;

namespace AASW08_Lib.Core.K2.Data.Analyzer
{
    /// <summary>
    /// Class used to representate K2 Samples.
    /// </summary>
    public class K2Sample : Sample
    {
        private K2DataStructs.SAMPLE data;

        public override uint Number { get { return analysis.Number; } set { data.analysis.number = (ushort)value; analysis.Number = (ushort)value; } }

        /// <summary> 
        /// Sample version
        /// </summary>
        public override byte Version { get { return data.version; } }

        private bool probeSwitchLine1;
        private bool probeSwitchLine2;
        public bool ProbeSwitchLine1
        {
            get { return probeSwitchLine1; }
            set { probeSwitchLine1 = value; }
        }
        public bool ProbeSwitchLine2
        {
            get { return probeSwitchLine2; }
            set { probeSwitchLine2 = value; }
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        private K2Sample() { }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="rawData">Array of bytes received from the K2 analyzer containig the data form the sample.</param>
        public K2Sample(byte[] rawData)
        {
            data = FromRawByte<K2DataStructs.SAMPLE>(rawData);
            analysis = new K2Analysis(ref data.analysis);
        }

        public override void updatePlantMeasures(Sample updated)
        {
            if (updated is K2Sample)
                if (updated.Analysis is K2Analysis)
                {
                    Analysis.Draft = updated.Analysis.Draft;
                    Analysis.Smoke = updated.Analysis.Smoke;
                    Analysis.AmbientGas = updated.Analysis.AmbientGas;
                    Analysis.Temperature = updated.Analysis.Temperature;
                    Analysis.Pressure = updated.Analysis.Pressure;
                    Analysis.Ionization = updated.Analysis.Ionization;
                    Analysis.Pitot = updated.Analysis.Pitot;
                    Analysis.Tightness = updated.Analysis.Tightness;
                    Analysis.ThermalPower = updated.Analysis.ThermalPower;
                    ((K2Analysis)Analysis).HeatedProbe = ((K2Analysis)updated.Analysis).HeatedProbe;
                }
        }

        /// <summary>
        /// Create a deep copy of the current Sample instance.
        /// </summary>
        /// <returns>Deep copy of the current Sample instance</returns>
        public override MemorySlotSampleLib Copy()
        {
            return new K2Sample() { data = data, Analysis = analysis.Copy(), Calculation = Calculation.Copy() };
        }

        /// <summary>
        /// Conversion method from Class to raw byte
        /// </summary>
        /// <returns>byte array [K2DataStructs.SAMPLE.size] containing the serialized data</returns>
        public override byte[] ToRawByte() { return ToRawByte<K2DataStructs.SAMPLE>(data); }
    }
}
