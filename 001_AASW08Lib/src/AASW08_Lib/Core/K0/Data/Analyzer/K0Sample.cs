/*
 * Wraps one K0 sample as a raw K0DataStructs.SAMPLE struct together with a K0Analysis object built
 * from the struct's analysis part. The constructor parses the bytes and creates the analysis, and
 * ToRawByte serializes only the struct. The Number setter therefore updates both copies.
 * updatePlantMeasures and Copy move measurement data between samples.
 */
using System;
using AASW08_Lib.Core.Data.Analyzer;
using static AASW08_Lib.Core.Data.Analyzer.DataStructs;

namespace AASW08_Lib.Core.K0.Data.Analyzer
{
    public class K0Sample : Sample
    {
        private K0DataStructs.SAMPLE sampleStruct;

        public override uint Number
        {
            // Reads from the analysis object while the setter writes both the struct and the
            // analysis, keeping the serialized value and the in-memory value in step.
            get { return this.analysis.Number; }
            set
            {
                sampleStruct.analysis.number = (UInt16)value;
                this.analysis.Number = (UInt16)value;
            }
        }

        public override byte Version
        {
            get { return sampleStruct.version; }
        }

        private K0Sample() { }

        public K0Sample(byte[] rawData)
        {
            sampleStruct = FromRawByte<K0DataStructs.SAMPLE>(rawData);
            // The struct's analysis section is passed by ref to build the analysis object exposed
            // through Analysis.
            this.analysis = new K0Analysis(ref sampleStruct.analysis);
        }

        /// <summary>
        /// Copies nine plant measures from updated into this sample's analysis. This happens only
        /// when updated is a K0Sample whose Analysis is a K0Analysis; any other input, including
        /// null, leaves this sample unchanged.
        /// </summary>
        public override void updatePlantMeasures(Sample updated)
        {
            if(updated != null)
            {
                if (updated as K0Sample != null)
                {
                    if (updated.Analysis != null)
                    {
                        if (updated.Analysis as K0Analysis != null)
                        {
                            this.Analysis.Draft = updated.Analysis.Draft;
                            this.Analysis.Smoke = updated.Analysis.Smoke;
                            this.Analysis.AmbientGas = updated.Analysis.AmbientGas;
                            this.Analysis.Temperature = updated.Analysis.Temperature;
                            this.Analysis.Pressure = updated.Analysis.Pressure;
                            this.Analysis.Ionization = updated.Analysis.Ionization;
                            this.Analysis.Pitot = updated.Analysis.Pitot;
                            this.Analysis.Tightness = updated.Analysis.Tightness;
                            this.Analysis.ThermalPower = updated.Analysis.ThermalPower;
                        }
                    }
                }
            }
        }

        public override MemorySlotSampleLib Copy()
        {
            // The struct is assigned by value, and Analysis and Calculation are duplicated through
            // their own Copy methods.
            return new K0Sample()
            {
                sampleStruct = sampleStruct,
                Analysis = analysis.Copy(),
                Calculation = Calculation.Copy(),
            };
        }

        public override byte[] ToRawByte()
        {
            return ToRawByte(sampleStruct);
        }

    }
}
