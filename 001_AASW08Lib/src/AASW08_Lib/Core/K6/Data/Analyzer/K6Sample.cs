/*
 * Wraps one K6 sample: a SAMPLE structure parsed from raw bytes plus a K6Analysis built over its
 * analysis block, with plant measures copyable from another sample and the structure serialized
 * back by ToRawByte.
 */
using AASW08_Lib.Core.K6.Data.Analyzer;
using AASW08_Lib.Core.Data.Analyzer;
using static AASW08_Lib.Core.Data.Analyzer.DataStructs;
using AASW08_Lib.Core.Communication;
using System;

namespace AASW08_Lib.Core.K6.Data.Analyzer
{
    public class K6Sample : Sample
    {
        K6DataStructs.SAMPLE data;

        public override uint Number
        {
            get { return analysis.Number;}
            // Writes both the structure field and the analysis object so they stay in step, since
            // the getter reads only the analysis object.
            set { data.analysis.number = (UInt16)value; analysis.Number = (UInt16)value; }
        }

        public override byte Version
        {
            get { return data.version; }
        }

        private K6Sample(){}

        public K6Sample(byte[] rawData)
        {
            data = FromRawByte<K6DataStructs.SAMPLE>(rawData);

            analysis = new K6Analysis(ref data.analysis);
        }

        public override void updatePlantMeasures(Sample updated)
        {
            // Copies the nine plant measures only when both the sample and its analysis are K6
            // types; otherwise the call does nothing.
            if (updated is K6Sample updatedK6)
                if (updated.Analysis is K6Analysis updatedAnalysis)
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
                }
        }

        public override MemorySlotSampleLib Copy()
        {
            // Analysis and Calculation are duplicated through their own Copy methods; the private
            // constructor skips raw parsing.
            return new K6Sample() { data = data, Analysis = analysis.Copy(), Calculation = Calculation.Copy() };
        }

        public override byte[] ToRawByte()
        {
            return ToRawByte<K6DataStructs.SAMPLE>(data);
        }

    }
}
