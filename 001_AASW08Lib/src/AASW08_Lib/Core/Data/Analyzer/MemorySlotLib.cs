/*
 * Base for one stored analyzer memory slot. Subclasses supply the timestamp, the sample list, the
 * client data and the serialized form. This class derives display text and counts from those
 * members. Date and Time format Datetime with the current language culture, and the sample-based
 * members scan Samples again on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static AASW08_Lib.Core.Data.Analyzer.DataStructs;
using AASW08_Lib.Core.Data.Utils;
using mitevex.j1grpc;

namespace AASW08_Lib.Core.Data.Analyzer
{
    /// <summary>
    /// List of memory slots within the analyzer
    /// </summary>
    public abstract class MemorySlotLib : VComBindable
    {
        protected MemorySlotLib()
        {
        }

        public abstract UInt32 Number { get; set; }
        /// <summary>
        /// The culture is read from the language manager at each access, so a language change shows
        /// up on the next read without rebuilding the slot.
        /// </summary>
        public string Date => MITEVEX.Lang.DateTimeUtils.ToShortDateString(Datetime, MITEVEX.Lang.Core.LanguageManager.Instance.Culture.Name);
        public string Time => MITEVEX.Lang.DateTimeUtils.ToLongTimeString(Datetime, MITEVEX.Lang.Core.LanguageManager.Instance.Culture.Name);

        public int AnalysesCountWithoutAverage
        {
            get
            {
                // A null sample list counts as zero analyses here.
                if (Samples == null) return 0;
                // Average rows are excluded. For example, three samples of which one is an average
                // give 2.
                return Samples.Count(d => !(d.IsAverage));
            }
        }
        public string DateAndTime => Date + " " + Time;

        /// <summary>
        /// DateTime.MinValue marks an unset timestamp and yields an empty string, not null, despite
        /// the property's name.
        /// </summary>
        public string DateAndTimeOrNull => Datetime == DateTime.MinValue ? "" : DateAndTime;

        public bool IsAdE
        {
            get
            {
                // Returns at the first sample whose type is CombustionAde, so the order of samples
                // does not change the result.
                foreach (MemorySlotSampleLib sample in Samples)
                {
                    if (sample.Type == AnalysisType.CombustionAde)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        public int Analyses => Samples.Count;
        public abstract DateTime Datetime { get; }
        public abstract List<MemorySlotSampleLib> Samples { get; }

        public abstract byte FuelIndex { get; set; }

        /// <summary>
        /// Serializes the memory slot into a byte array
        /// </summary>
        /// <returns>Serialized memory slot</returns>
        public abstract byte[] ToRawByte();

        /// <summary>
        /// Makes a copy of the current memory slot
        /// </summary>
        /// <returns>Memory slot</returns>
        public abstract MemorySlotLib Copy();

        public abstract bool Compatible(e_AnalyzerType family, byte recordVersion, byte plantVersion);

        public abstract MemorySlotSampleLib GetSampleByType(AnalysisType analysisType);
        public abstract bool IsAdEValid(UInt32 sampleNumber);
        public abstract string Client { get; set; }
        public abstract string ClientAddress { get;  }
        public abstract string Burner { get; set; }
    }
}
