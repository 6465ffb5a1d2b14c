using System;
using static AASW08_Lib.Core.Data.Analyzer.DataStructs;
using AASW08_Lib.Core.Data.Utils;
using mitevex.j1grpc;

namespace AASW08_Lib.Core.Data.Analyzer
{
    /// <summary>
    /// Memoryslot sample object
    /// </summary>
    public abstract class MemorySlotSampleLib : VComBindable
    {
        public static readonly int ADE_MEASURE_CO_ANOMALIE_L = 10;
        public static readonly int ADE_MEASURE_CO_ANOMALIE_H = 50;

        private string _notes;

        protected MemorySlotSampleLib()
        {
        }

        public abstract UInt32 Number { get; set; }
        public string Date => MITEVEX.Lang.DateTimeUtils.ToShortDateString(Datetime, MITEVEX.Lang.Core.LanguageManager.Instance.Culture.Name);
        public string Time => MITEVEX.Lang.DateTimeUtils.ToLongTimeString(Datetime, MITEVEX.Lang.Core.LanguageManager.Instance.Culture.Name);
        public abstract DateTime Datetime { get; }

        public string Notes
        {
            get => _notes;
            internal set => _notes = value;
        }

        /// <summary>
        /// Returns alarm info from sample data.
        /// </summary>
        /// <param name="reportListEnumValue"></param>
        public virtual bool GetMeasureAlarm(byte reportListEnumValue)
        {
            throw new NotSupportedException();
        }

        public bool IsAverage => Record.IsAverage(Type);

        /// <summary>
        /// Serializes the memory slot sample into a byte array
        /// </summary>
        /// <returns>Serialized memory slot</returns>
        public abstract byte[] ToRawByte();

        /// <summary>
        /// The version byte of a mem 
        /// </summary>
        public abstract byte Version { get; }

        /// <summary>
        /// Makes a copy of the current memory slot
        /// </summary>
        /// <returns>Memory slot sample</returns>
        public abstract MemorySlotSampleLib Copy();

        public abstract AnalysisType Type { get; }

        /// <summary>
        /// GetAdEResultID - returns value for result from AdE operator page.
        /// </summary>
        /// <param name="coMaxPpm"></param>
        /// <param name="statusOk"></param>
        public string GetAdEResultID(float? coMaxPpm, bool? statusOk)
        {
            try
            {
                string adeResultMessage = "LABEL_NOTAVAILABLE";

                if (coMaxPpm != null && statusOk != null)
                {
                    float coAd = (float)coMaxPpm;
                    bool okAd = (bool)statusOk;

                    if (okAd == false)
                    {
                        adeResultMessage = "LABEL_NOTAVAILABLE";
                    }
                    else
                    {
                        if (coAd <= ADE_MEASURE_CO_ANOMALIE_L)
                        {
                            adeResultMessage = "_2436"; // vert fonce
                        }
                        else
                        if ((coAd > ADE_MEASURE_CO_ANOMALIE_L) && (coAd < ADE_MEASURE_CO_ANOMALIE_H))
                        {
                            adeResultMessage = "_0943"; // orange
                        }
                        else
                        if (coAd >= ADE_MEASURE_CO_ANOMALIE_H)
                        {
                            adeResultMessage = "_0540"; // rouge
                        }
                    }
                }

                return adeResultMessage;
            }
            catch
            {
                return "LABEL_ERROR";
            }
        }
    }
}
