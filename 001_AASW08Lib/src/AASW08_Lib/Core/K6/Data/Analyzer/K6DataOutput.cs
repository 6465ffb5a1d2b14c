/*
 * Wraps the K6 snapshot struct DATA_OUTPUT in the model-independent DataOutput. The byte
 * constructor parses the struct once and passes its analysis, calculation and fuel parts as ref
 * arguments to their wrapper objects. The other properties read and write the struct directly, and
 * ToRawByte marshals the whole struct back.
 */
using AASW08_Lib.Core.Data.Analyzer;
using static AASW08_Lib.Core.K6.Data.Analyzer.K6DataStructs;
using DataStructs = AASW08_Lib.Core.Data.Analyzer.DataStructs;
using System;

namespace AASW08_Lib.Core.K6.Data.Analyzer
{
    public class K6DataOutput : DataOutput
    {
        private DATA_OUTPUT query;

        /// <summary>
        /// query stays at its default here, so its arrays are null, and analysis, calculation and
        /// fuel keep whatever the base constructor gives them.
        /// </summary>
        public K6DataOutput() : base()
        {
        }

        public K6DataOutput(byte[] rawData) : base()
        {
            query = this.FromRawByte<DATA_OUTPUT>(rawData);

            analysis = new K6Analysis(ref query.analysis);
            calculation = new K6Calculation(ref query.calculation);
            fuel = new Fuel(ref query.combustible);
        }

        public override byte Type
        {
            get => query.type;
            set => query.type = value;
        }

        public override byte Version
        {
            get => query.version;
            set => query.version = value;
        }

        internal override DataStructs.ANALYSIS_AVG_RANGE AvgRange
        {
            get => query.analysis_avg_range;
            set => query.analysis_avg_range = value;
        }

        internal override DataStructs.DATA_LOGGER_SAMPLE DataloggerSample
        {
            get => query.datalogger_sample;
            set => query.datalogger_sample = value;
        }

        public override byte[] ToRawByte()
        {
            return this.ToRawByte<DATA_OUTPUT>(query);
        }

        public override DataOutput Copy()
        {
            return new K6DataOutput(ToRawByte());
        }
    }
}
