/*
 * Defines the shared base for analyzer records of the K0, K2 and K6 families, with static helpers
 * that build the matching subclass. Records are built either from a database row, by
 * Base64-decoding its RawByte column and choosing the subclass from the Family column, or as an
 * empty 1024-byte record stamped with that family's version constants. Each record owns one
 * mutable list of samples. GetSampleByType and IsAdEValid search that list, treating sample number
 * 65535 as the average. to512BytesRaw splits the serialized record into two 512-byte halves padded
 * with 0xFF.
 */
using System;
using System.Collections.Generic;
using System.Data;

using mitevex.j1grpc;

using static AASW08_Lib.Core.Data.Analyzer.DataStructs;

using AASW08_Lib.Core.Data;
using AASW08_Lib.Core.Data.Utils;
using AASW08_Lib.Extensions;
using AASW08_Lib.Core.K6.Data.Analyzer;
using AASW08_Lib.Core.K2.Data.Analyzer;
using AASW08_Lib.Core.K0.Data.Analyzer;

namespace AASW08_Lib.Core.Data.Analyzer
{
    /// <summary>
    /// Subclasses supply every field accessor over their raw layout, while the family and the
    /// samples list live here.
    /// </summary>
    public abstract class Record : MemorySlotLib
    {
        private readonly e_AnalyzerType m_OwnFamily;
        private readonly List<MemorySlotSampleLib> m_Samples;

        #region Property Defined
        public abstract string Operator { get; set; }
        public abstract string ClientAddr1 { get; set; }
        public abstract string ClientAddr2 { get; set; }
        public abstract string ClientAddr3 { get; set; }
        public abstract string ClientTel { get; set; }
        public abstract string BurnerAddr1 { get; set; }
        public abstract string BurnerAddr2 { get; set; }
        public abstract string BurnerAddr3 { get; set; }
        public abstract string BurnerTel { get; set; }
        public abstract float Altitude { get; set; }
        public abstract UInt32 RHAir { get; set; }
        public abstract Byte Version { get; set; }
        public abstract Byte VersionPlant { get; set; }
        public abstract String Meter0 { get; set; }
        public abstract String Meter1 { get; set; }
        public abstract String Meter2 { get; set; }
        public abstract String Meter3 { get; set; }
        public abstract DATE RecordingDate { get; set; }

        public abstract bool EqualsDB(Record rec);

        /// <summary>
        /// Joins the three client address parts into one memory-format string via
        /// HexUtils.AddressToMemory.
        /// </summary>
        public override string ClientAddress
        {
            get { return HexUtils.AddressToMemory(ClientAddr1, ClientAddr2, ClientAddr3); }
        }

        /// <summary>
        /// Returns the stored Altitude converted to the unit selected by altitudeMu; the stored
        /// value itself is not changed.
        /// </summary>
        public float AltitudeGet(byte altitudeMu)
        {
            return DataStructsFunctions.UnitConv_Altitude(Altitude, altitudeMu);
        }

        public e_AnalyzerType Family { get { return m_OwnFamily; } }

        /// <summary>
        /// Returns the same list instance each time, so callers such as FromDB add samples to it
        /// directly.
        /// </summary>
        public override List<MemorySlotSampleLib> Samples { get { return this.m_Samples; } }

        #endregion

        #region core methods
        /// <summary>
        /// The family is fixed for the record's lifetime, and the sample list starts empty.
        /// </summary>
        public Record(e_AnalyzerType family) : base()
        {
            m_OwnFamily = family;

            m_Samples = new List<MemorySlotSampleLib>();
        }

        /// <summary>
        /// Only the plant row's RawByte and Family columns are read here. Enum.Parse needs the
        /// Family text to match an e_AnalyzerType name exactly, otherwise it throws.
        /// </summary>
        public static Record FromDB(DataRow plantRow, DataTable measures)
        {
            Record record = null;

            byte[] rawByte = Convert.FromBase64String(plantRow["RawByte"].ToString());
            e_AnalyzerType family = (e_AnalyzerType)Enum.Parse(typeof(e_AnalyzerType), plantRow[DBTables.AnalyzerDB.Family].ToString());

            switch (family)
            {
                case e_AnalyzerType.K0:
                    record = new K0Record(rawByte);
                    break;
                case e_AnalyzerType.K2:
                    record = new K2Record(rawByte);
                    break;
                case e_AnalyzerType.K6:
                    record = new K6Record(rawByte);
                    break;
            }

            // A null measures table yields a record with no samples. Only rows whose RawMeasure
            // cell already holds a Sample object are attached, and other rows are skipped without
            // decoding.
            if (measures != null)
            {
                foreach (DataRow r in measures.Rows)
                {
                    if (r["RawMeasure"] is Sample)
                    {
                        record.Samples.Add((r["RawMeasure"]) as Sample);
                    }
                }
            }

            return record;
        }

        /// <summary>
        /// Starts from a zero-filled 1024-byte buffer, then sets Version, VersionPlant and Number
        /// through the subclass setters. Families other than K0, K2 and K6 return null.
        /// </summary>
        public static Record FromEmpty(e_AnalyzerType family, ushort number = 0)
        {
            switch (family)
            {
                case e_AnalyzerType.K0:
                    return new K0Record(new byte[1024]) { Version = K0Constants.RECORD_VERSION, VersionPlant = K0Constants.PLANT_VERSION, Number = number };
                case e_AnalyzerType.K6:
                    return new K6Record(new byte[1024]) { Version = K6Constants.RECORD_VERSION, VersionPlant = K6Constants.PLANT_VERSION, Number = number};
                case e_AnalyzerType.K2:
                    return new K2Record(new byte[1024]) { Version = K2Constants.RECORD_VERSION, VersionPlant = K2Constants.PLANT_VERSION, Number = number };
                default:
                    return null;
            }
        }

        /// <summary>
        /// Maps the runtime subclass back to its family. A null record or any other subclass gives
        /// UNKNOWN.
        /// </summary>
        public static e_AnalyzerType RecordFamily(Record rec)
        {
            if (rec is K6Record)
                return e_AnalyzerType.K6;
            if (rec is K2Record)
                return e_AnalyzerType.K2;
            if (rec is K0Record)
                return e_AnalyzerType.K0;
            return e_AnalyzerType.UNKNOWN;
        }

		/// <summary>
		/// A null anType compares unequal, so it returns false.
		/// </summary>
		public static bool IsAverage(AnalysisType? anType)
        {
            return anType == AnalysisType.AnalysisAverage;
        }

        /// <summary>
        /// Counts None and the four listed analysis kinds as single samples. Null and any other
        /// value, including AnalysisAverage, give false.
        /// </summary>
        public static bool IsSample(AnalysisType? anType)
        {
            return (anType == AnalysisType.None
                || anType == AnalysisType.CombustionAde
                || anType == AnalysisType.AnalysisUni10389
                || anType == AnalysisType.Analysis
                || anType == AnalysisType.AnalysisBimschv);
        }

        /// <summary>
        /// True for anything IsSample or IsAverage accepts, so null is never a combustion.
        /// </summary>
        public static bool IsCombustion(AnalysisType? anType)
        {
            return (IsSample(anType)
                || IsAverage(anType));
        }

        /// <summary>
        /// part 1 gives the first 512 bytes of ToRawByte and part 2 the bytes from index 512 on.
        /// Unfilled bytes, and any other part value, stay 0xFF.
        /// </summary>
        public byte[] to512BytesRaw(int part)
        {
            byte[] rawByte = new byte[512];
            byte[] data = ToRawByte();

            for (int i = 0; i < 512; ++i)
            {
                rawByte[i] = 0xFF;
            }

            if (part == 1)
            {
                if (data != null)
                {
                    // A serialized record shorter than 512 bytes, such as 300, copies all 300
                    // bytes and leaves the tail at 0xFF.
                    int minLen = rawByte.Length <= data.Length ? rawByte.Length : data.Length;
                    Array.Copy(data, 0, rawByte, 0, minLen);
                }
            }
            else if (part == 2)
            {
                if (data != null)
                {
                    // For a 1024-byte record the offset is 512, so bytes 512 to 1023 fill the
                    // whole buffer. For 700 bytes only 188 are copied. Below 512 bytes the count
                    // is 0 and nothing is copied.
                    int offset;
                    if (data.Length >= rawByte.Length)
                    {
                        offset = data.Length - rawByte.Length;
                    }
                    else
                    {
                        offset = 0;
                    }
                    Array.Copy(data, rawByte.Length, rawByte, 0, offset);
                }
            }
            Array.Resize(ref data, 0);

            return rawByte;
        }

        /// <summary>
        /// Each item is cast to Sample while looping, so the list is expected to hold only Sample
        /// instances.
        /// </summary>
        public override MemorySlotSampleLib GetSampleByType(AnalysisType analysisType)
        {
            Sample sample = null;

            // For the average, returns the first sample whose Analysis.Number is 65535, or null if
            // there is none.
            if (IsAverage(analysisType))
            {
                foreach (Sample item in Samples)
                {
                    if (item.Analysis.Number == 65535)
                    {
                        sample = item;
                        break;
                    }
                }
            }
            else
            {
                // Otherwise keeps the last sample that comes before the first average. It returns
                // null if the list is empty or the average comes first.
                foreach (Sample item in Samples)
                {
                    if (item.IsAverage)
                    {
                        break;
                    }
                    else
                    {
                        sample = item;
                    }
                }
            }
            return sample;
        }

        /// <summary>
        /// Uses the first sample whose Number matches. It returns false when no sample has that
        /// number.
        /// </summary>
        public override bool IsAdEValid(uint sampleNumber)
        {
            foreach (Sample item in Samples)
            {
                if(item.Number == sampleNumber)
                {
                    return item.Analysis.IsAdEValid;
                }
            }
            return false;
        }

        public override String ToString()
        {
            return "{ Number: " + this.Number.ToString() + " SamplesCount/Wihtout: " + this.AnalysesCountWithoutAverage.ToString() + " Datetime: " + this.Datetime.ToString() + " Client: " + this.Client + " }";
        }
        #endregion
    }
}
