/*
 * Holds one K1 analyzer memory slot as a binary MEMORY record, plus a list of per-analysis sample
 * wrappers and an optional average sample. A slot starts from raw bytes, or from an empty buffer,
 * and is then filled piece by piece through SetConditions, SetAnalysis, SetAnalysisAvg,
 * SetAuxMeasures and SetDate. Each setter decodes its bytes with FromRawByte into the matching
 * part of the record. ToRawByte serializes only the record, so Copy rebuilds a slot from those
 * bytes and then copies the sample list and the average separately.
 */
using System;
using System.Collections.Generic;
using AASW08_Lib.Core.Data.Analyzer;
using mitevex.j1grpc;

namespace AASW08_Lib.Core.K1.Data.Analyzer
{
    public class K1Memory : MemorySlotLib
    {
        /// <summary>
        /// Filled only by SetAnalysis and Copy here. Samples hands out this same list, which is how
        /// Copy appends to the new slot.
        /// </summary>
        private readonly List<MemorySlotSampleLib> samples;
        /// <summary>
        /// Sample number 65535 marks this as the average sample. It is null when no average data
        /// was supplied.
        /// </summary>
        private K1MemorySample sampleAvg;
        /// <summary>
        /// Kept outside the binary record, so ToRawByte does not carry it and Copy must pass it
        /// separately.
        /// </summary>
        private uint number;
        private K1DataStructs.MEMORY memory;
        public const int MAX_MEMORY_NUMBER = 5;
        public override List<MemorySlotSampleLib> Samples
        {
            get
            {
                return this.samples;
            }
        }
        public K1MemorySample SampleAvg
        {
            get
            {
                return this.sampleAvg;
            }
            set
            {
                this.sampleAvg = value;
            }
        }
        public K1DataStructs.CONDITIONS Conditions
        {
            get
            {
                return this.memory.conditions;
            }
        }
        public K1DataStructs.EEREP[] AuxiliaryMeasures
        {
            get
            {
                return this.memory.analysisAux;
            }
        }
        public K1DataStructs.MEMORY Instance
        {
            get
            {
                return this.memory;
            }
        }
        /// <summary>
        /// Reads the timestamp from the conditions block, which SetConditions or SetDate fill.
        /// </summary>
        public override DateTime Datetime
        {
            get
            {
                return this.Conditions.timeDate.ToDateTime();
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
        /// Stored in the conditions block as a CombustibleEnum. The byte is cast both ways with no
        /// range check, and the getter narrows the enum value back to a byte.
        /// </summary>
        public override byte FuelIndex
        {
            get
            {
                return (byte)this.memory.conditions.combustible;
            }
            set
            {
                this.memory.conditions.combustible = (CombustibleEnum)value;
            }
        }
        public string ClientAddr1
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }
        public string ClientAddr2
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }
        public string ClientAddr3
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }
        public string ClientTel
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }
        public string BurnerAddr1
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }
        public string BurnerAddr2
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }
        public string BurnerAddr3
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }
        public string BurnerTel
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }
        public string Operator
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }
        public float Altitude
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }
        public uint RHAir
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }
        public override string Client
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }
        public override string ClientAddress
        {
            get
            {
                throw new NotImplementedException();
            }
        }
        public override string Burner
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }
        /// <summary>
        /// Rebuilding from ToRawByte carries conditions, analyses and auxiliary measures as bytes.
        /// The constructor leaves Samples empty, so each sample is copied explicitly. The
        /// null-conditional call keeps a missing average null instead of throwing.
        /// </summary>
        public override MemorySlotLib Copy()
        {
            K1Memory copy = new K1Memory(this.ToRawByte(), this.Number) { SampleAvg = (K1MemorySample)this.SampleAvg?.Copy() };
            foreach (MemorySlotSampleLib sample in this.Samples)
                copy.Samples.Add(sample.Copy());
            return copy;
        }
        /// <summary>
        /// Starts a blank slot from a zero-filled 1080-byte buffer.
        /// </summary>
        internal K1Memory(uint number) : this(new byte[1080], number)
        {
        }
        /// <summary>
        /// Samples starts empty even if rawData already contains analyses. Only SetAnalysis adds to
        /// it.
        /// </summary>
        public K1Memory(byte[] rawData, uint number)
        {
            this.Number = number;
            this.samples = new List<MemorySlotSampleLib>();
            this.memory = this.FromRawByte<K1DataStructs.MEMORY>(rawData);
        }
        public override byte[] ToRawByte()
        {
            return this.ToRawByte<K1DataStructs.MEMORY>(this.memory);
        }
        /// <summary>
        /// Replaces the whole conditions block, which overwrites any fuel or date set earlier
        /// through FuelIndex or SetDate.
        /// </summary>
        public void SetConditions(byte[] rawData)
        {
            this.memory.conditions = this.FromRawByte<K1DataStructs.CONDITIONS>(rawData);
        }
        /// <summary>
        /// zeroBasedIndex must lie within the record's analysis array. The new sample is numbered
        /// index + 1 (index 0 gives sample 1, index 4 gives sample 5), and the ushort cast wraps
        /// larger results. A sample is appended on every call, so setting the same index twice
        /// leaves two entries in Samples.
        /// </summary>
        public void SetAnalysis(int zeroBasedIndex, byte[] rawData)
        {
            this.memory.analysis[zeroBasedIndex] = this.FromRawByte<K1DataStructs.ANALYSIS>(rawData);
            this.Samples.Add(new K1MemorySample(this.memory.analysis[zeroBasedIndex], (uint)(ushort)(zeroBasedIndex + 1)));
        }
        /// <summary>
        /// Null or empty input clears the average. Otherwise number 65535 makes the sample report
        /// AnalysisAverage. The average lives only in SampleAvg, not in the binary record.
        /// </summary>
        public void SetAnalysisAvg(byte[] rawData)
        {
            if (rawData == null || rawData.Length == 0)
            {
                this.SampleAvg = null;
                return;
            }
            this.SampleAvg = new K1MemorySample(this.FromRawByte<K1DataStructs.ANALYSIS>(rawData), 65535u);
        }
        /// <summary>
        /// Always installs a fresh 17-entry array, so empty input leaves 17 default entries rather
        /// than keeping older ones. Otherwise entry i is decoded by the indexed FromRawByte
        /// overload, called with i and 8.
        /// </summary>
        public void SetAuxMeasures(byte[] rawData)
        {
            if (rawData == null || rawData.Length == 0)
            {
                this.memory.analysisAux = new K1DataStructs.EEREP[17];
                return;
            }
            this.memory.analysisAux = new K1DataStructs.EEREP[17];
            for (int i = 0; i < 17; i++)
            {
                this.memory.analysisAux[i] = this.FromRawByte<K1DataStructs.EEREP>(rawData, i, 8);
            }
        }
        /// <summary>
        /// Changes only the timestamp in the conditions block. Datetime reads it back from there.
        /// </summary>
        public void SetDate(DateTime date)
        {
            this.memory.conditions.timeDate = K1DataStructs.TIMEDATE.FromDateTime(date);
        }
        public override bool Compatible(e_AnalyzerType family, byte recordVersion, byte plantVersion)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Returns null for every analysis type, so callers must use Samples or SampleAvg directly.
        /// </summary>
        public override MemorySlotSampleLib GetSampleByType(AnalysisType analysisType)
        {
            return null;
        }
        public override bool IsAdEValid(uint sampleNumber)
        {
            throw new NotImplementedException();
        }
    }
}
