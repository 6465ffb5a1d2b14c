using System;
using System.Data;

using mitevex.j1grpc;
using AASW08_Lib.Extensions;
using AASW08_Lib.Core.Data.Utils;
using AASW08_Lib.Core.K0.Data.Analyzer;
using AASW08_Lib.Core.K6.Data.Analyzer;
using AASW08_Lib.Core.K2.Data.Analyzer;
using static AASW08_Lib.Core.Data.Analyzer.DataStructs;

namespace AASW08_Lib.Core.Data.Analyzer
{
    /// <summary>
    /// Defines the shared base for K0, K2 and K6 samples, each pairing an Analysis with a
    /// Calculation. Date and type are derived from the analysis: the date takes its year from an
    /// offset from 2000, and sample number 65535 marks the average. FromDB rebuilds a
    /// family-specific sample and its calculation from two Base64 columns. To512BytesRaw splits the
    /// serialized sample into two 0xFF-padded 512-byte halves.
    /// </summary>
    public abstract class Sample : MemorySlotSampleLib
    {
        #region Field
        protected Analysis analysis;
        private Calculation calculation;
        #endregion

        #region property

        /// <summary>
        /// The stored year is an offset from 2000, so yer 23 gives 2023. Fields that form no valid
        /// date, such as month 0 from a zero-filled buffer, make the constructor throw. The catch
        /// then falls back to the current local time.
        /// </summary>
        public override DateTime Datetime
        {
            get
            {
                var dt = DateTime.Now;
                try
                {
                    dt = new DateTime(analysis.Date.yer + 2000, analysis.Date.mth, analysis.Date.day, analysis.Date.hrs, analysis.Date.min, analysis.Date.sec);
                }
                catch
                {
                    //ignored
                }
                return dt;
            }
        }

        public Analysis Analysis
        {
            get
            {
                return analysis;
            }
            set
            {
                analysis = value;
            }
        }

        public Calculation Calculation
        {
            get
            {
                return calculation;
            }
            set
            {
                calculation = value;
            }
        }
        #endregion

        #region core method
        /// <summary>
        /// Splits the sample the same way as Record.to512BytesRaw. part 1 gives the first 512 bytes
        /// and part 2 the bytes from index 512 on. Every byte not copied stays 0xFF.
        /// </summary>
        public byte[] To512BytesRaw(int part)
        {
            byte[] rawByte = new byte[512];
            byte[] data = ToRawByte();
            for (int i = 0; i < 512; i++)
            {
                rawByte[i] = 0xFF;
            }
            if (part == 1)
            {
                if (data != null)
                {
                    int minLen = rawByte.Length <= data.Length ? rawByte.Length : data.Length;
                    Array.Copy(data, 0, rawByte, 0, minLen);
                }
            }
            else if (part == 2)
            {
                if (data != null)
                {
                    int offset;
                    // For a 1024-byte sample the copy covers bytes 512 to 1023. For 700 bytes it
                    // covers 188, and below 512 bytes it copies nothing.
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
        /// A null compare gives false. Otherwise the samples count as equal when Date, Time,
        /// Analysis.Mode and Analysis.AnalysisStatus all match.
        /// </summary>
        public bool EqualsDB(Sample compare)
        {
            bool b = false;
            if (this == null && compare == null)
                b = true;
            else if (this != null && compare != null)
            {
                if (this.Date.CompareTo(compare.Date) == 0 && this.Time.CompareTo(compare.Time) == 0 &&
                    this.Analysis.Mode == compare.Analysis.Mode && this.Analysis.AnalysisStatus == compare.Analysis.AnalysisStatus)
                    b = true;
            }
            return b;
        }

        /// <summary>
        /// Number 65535 is always reported as AnalysisAverage, whatever the mode.
        /// </summary>
        public override AnalysisType Type
        {
            get
            {
                if (this.Number == 65535)
                {
                    return AnalysisType.AnalysisAverage;
                }
                else
                {
                    // A null Analysis or a null Mode falls into the null case and gives None.
                    // Otherwise the mode and the sample number are mapped through
                    // ToJ1AnalysisTypeEnum.
                    switch (this.Analysis?.Mode)
                    {
                        case null:
                            return AnalysisType.None;
                    }
                    return this.Analysis.Mode.ToJ1AnalysisTypeEnum(this.Number);
                }
            }
        }

        /// <summary>
        /// Decodes both the analysis bytes and the calculation bytes from Base64, then chooses the
        /// subclass by the Family column. Families other than K0, K2 and K6 return null.
        /// </summary>
        public static Sample FromDB(DataRow analysisRow)
        {
            byte[] rawByte = Convert.FromBase64String(analysisRow[DBTables.Analysis.RawByte].ToString());
            byte[] rawByteCalc = Convert.FromBase64String(analysisRow[DBTables.Analysis.RawByteCalculation].ToString());
            e_AnalyzerType type =(e_AnalyzerType) Enum.Parse(typeof(e_AnalyzerType), analysisRow[DBTables.AnalyzerDB.Family].ToString());
            switch (type)
            {
                case e_AnalyzerType.K0:
                    return new K0Sample(rawByte) { Calculation = new K0Calculation(rawByteCalc) };
                case e_AnalyzerType.K2:
                    return new K2Sample(rawByte) { Calculation = new K2Calculation(rawByteCalc) };
                case e_AnalyzerType.K6:
                    return new K6Sample(rawByte) { Calculation = new K6Calculation(rawByteCalc) };
                default:
                    return null;
            }
        }

        /// <summary>
        /// A null sample or any other subclass gives UNKNOWN.
        /// </summary>
        public static e_AnalyzerType RecordFamily(Sample sample)
        {
            if (sample is K6Sample)
                return e_AnalyzerType.K6;
            if (sample is K2Sample)
                return e_AnalyzerType.K2;
            if (sample is K0Sample)
                return e_AnalyzerType.K0;
            return e_AnalyzerType.UNKNOWN;
        }
        
        /// <summary>
        /// J1 returns 0. Every other family, UNKNOWN included, returns 65535, the number that Type
        /// and Record.GetSampleByType treat as the average.
        /// </summary>
        public static uint GetAVGNumber(e_AnalyzerType family)
        {
            if (family == e_AnalyzerType.J1)
                return 0;
            return 65535;
        }

        public abstract void updatePlantMeasures(Sample updated);
        #endregion
    }
}
