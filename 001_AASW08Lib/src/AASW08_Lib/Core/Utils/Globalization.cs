using System.Collections.Generic;
using AASW08_Lib.Core.Data.Analyzer;
using mitevex.j1grpc;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;

namespace AASW08_Lib.Core.Utils
{
    /// <summary>
    /// Localized texts the memories and reports show beside the measures.
    /// </summary>
    public static class Globalization
    {
        /// <summary>
        /// Time units of the data logger intervals.
        /// </summary>
        public static List<EnumTrans<UNIT_TIME_ENUM>> TimeUnits => new List<EnumTrans<UNIT_TIME_ENUM>>
        {
            new EnumTrans<UNIT_TIME_ENUM>() { Enum = UNIT_TIME_ENUM.UNIT_TIME_s, Trans = "s" },
            new EnumTrans<UNIT_TIME_ENUM>() { Enum = UNIT_TIME_ENUM.UNIT_TIME_min, Trans = "min" },
            new EnumTrans<UNIT_TIME_ENUM>() { Enum = UNIT_TIME_ENUM.UNIT_TIME_h, Trans = "h" },
        };

        /// <summary>
        /// Title of a sample: its number, the average label, or for an auxiliary measure (draft, smoke, tightness ...) its type, underlined.
        /// </summary>
        public static string AuxiliaryMeasureTitle(uint number, AnalysisType? type)
        {
            if (Record.IsAverage(type))
                return LanguageManager.Instance[1132];
            if (Record.IsSample(type))
                return number.ToString();
            return "<u>" + type + "</u>";
        }
    }
}
