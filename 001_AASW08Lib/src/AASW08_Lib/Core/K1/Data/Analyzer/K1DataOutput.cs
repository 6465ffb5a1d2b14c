/*
 * Splits a raw analyzer buffer into 49 fixed-size EEREP measurement records. The first 32 become
 * analysis measures, and the remaining 17 become auxiliary measures, kept both as EERep wrappers
 * and as raw structs. All parsing happens once in the constructor, and the collections have
 * private setters. Type, Version, AvgRange, Copy and ToRawByte throw NotSupportedException, so an
 * instance is only a view of its input.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Utils;
using System;
using System.Collections.Generic;
using static AASW08_Lib.Core.K1.K1DataStructs;

namespace AASW08_Lib.Core.K1.Data.Analyzer
{
    /// <summary>
    /// Charge de donnees
    /// </summary>
    public class K1DataOutput : DataOutput
    {
        private List<EERep> _analysisMeasures;
        private List<EERep> _auxiliaryMeasures;

        public List<EERep> AnalysisMeasures
        {
            get => _analysisMeasures;
            private set => _analysisMeasures = value;
        }

        public List<EERep> AuxiliaryMeasures
        {
            get => _auxiliaryMeasures;
            private set => _auxiliaryMeasures = value;
        }

        /// <summary>
        /// Raw copies of the auxiliary records, indexed from 0 in the same order as
        /// AuxiliaryMeasures.
        /// </summary>
        private EEREP[] _auxMeasures;

        public EEREP[] AuxMeasures
        {
            get => _auxMeasures;
            private set => _auxMeasures = value;
        }

        public override byte Type { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override byte Version { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        private DataStructs.DATA_LOGGER_SAMPLE _dataLoggerSample;

        internal override DataStructs.ANALYSIS_AVG_RANGE AvgRange { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        internal override DataStructs.DATA_LOGGER_SAMPLE DataloggerSample
        {
            get => _dataLoggerSample;
            set => _dataLoggerSample = value;
        }

        public K1DataOutput(byte[] rawData)
        {
            // A fresh default sample is assigned, and nothing from rawData is read into it.
            DataloggerSample = new DataStructs.DATA_LOGGER_SAMPLE();
            AnalysisMeasures = new List<EERep>();
            AuxiliaryMeasures = new List<EERep>();
            // Sized 17 because records 32 through 48 are auxiliary: 49 minus 32 is 17.
            AuxMeasures = new EEREP[17];

            // 7 * 7 = 49 records, each read at index i with the 8-byte struct size, covering 392
            // bytes in all.
            for (int i = 0; i < 7 * 7; i++)
            {
                EEREP measure = FromRawByte<EEREP>(rawData, i, 8); // 8 = SIZEOF STRUCT

                if (i < 32)
                    AnalysisMeasures.Add(new EERep(ref measure));
                else
                {
                    AuxiliaryMeasures.Add(new EERep(ref measure));
                    // The index shift maps record 32 to slot 0 and record 48 to slot 16, the last
                    // slot of the array.
                    AuxMeasures[i - 32] = measure;
                }
            }
        }

        public override DataOutput Copy()
        {
            throw new NotSupportedException();
        }

        public override byte[] ToRawByte()
        {
            throw new NotSupportedException();
        }
    }
}
