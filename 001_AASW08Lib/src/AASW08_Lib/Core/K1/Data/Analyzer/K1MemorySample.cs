/*
 * Wraps one decoded K1 ANALYSIS record together with a sample number, built either from an
 * existing record or from raw bytes. ToRawByte turns it back into bytes. Number 65535 marks the
 * average sample, and any other number is reported as a regular analysis. Copy builds a new
 * wrapper around the same instance and number.
 */
using System;
using AASW08_Lib.Core.Data.Analyzer;
using mitevex.j1grpc;

namespace AASW08_Lib.Core.K1.Data.Analyzer
{
    public class K1MemorySample : MemorySlotSampleLib
    {
        private uint number;
        private readonly K1DataStructs.ANALYSIS instance;
        public K1DataStructs.ANALYSIS Instance
        {
            get
            {
                return this.instance;
            }
        }
        public K1DataStructs.EEREP[] Measures
        {
            get
            {
                return this.Instance.measures;
            }
        }
        public override uint Number
        {
            get
            {
                return this.number;
            }
            set
            {
                this.number = value;
            }
        }
        /// <summary>
        /// For example, sample 3 reports Analysis, while 65535, the number K1Memory.SetAnalysisAvg
        /// assigns, reports AnalysisAverage.
        /// </summary>
        public override AnalysisType Type
        {
            get
            {
                if (this.Number != 65535u)
                {
                    return AnalysisType.Analysis;
                }
                return AnalysisType.AnalysisAverage;
            }
        }
        public override byte Version
        {
            get
            {
                // Always 0, whatever record was decoded.
                return 0;
            }
        }
        public override DateTime Datetime
        {
            get
            {
                // Falls back to the current local time when the stored fields do not form a valid
                // date. For example, month 0 or 31 April makes the DateTime constructor throw,
                // which is caught below. In that case each read returns a different moment.
                DateTime now = DateTime.Now;

                try
                {
                    now = new DateTime(
                        (int)this.Instance.timeDate.date.year,
                        (int)this.Instance.timeDate.date.month,
                        (int)this.Instance.timeDate.date.dayMonth,
                        (int)this.Instance.timeDate.time.hrs,
                        (int)this.Instance.timeDate.time.min,
                        (int)this.Instance.timeDate.time.sec
                    );
                }
                catch
                {
                    // Ignore unexpected data.
                }

                return now;
            }
        }
        public K1MemorySample(K1DataStructs.ANALYSIS instance, uint number)
        {
            this.instance = instance;
            this.Number = number;
        }
        public K1MemorySample(byte[] rawData, uint number)
        {
            this.instance = this.FromRawByte<K1DataStructs.ANALYSIS>(rawData);
            this.Number = number;
        }
        public override byte[] ToRawByte()
        {
            return this.ToRawByte<K1DataStructs.ANALYSIS>(this.Instance);
        }
        public override MemorySlotSampleLib Copy()
        {
            return new K1MemorySample(this.Instance, this.Number);
        }
    }
}
