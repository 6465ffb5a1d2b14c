using System.Collections.Generic;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;

namespace AASW08_Lib.Core.Data.Analyzer
{
    /// <summary>
    /// Tightness test offered by the analyzer (the dealer page's choice, as ANALYSIS_AVAIL_ENUM is for the national analyses).
    /// </summary>
    public enum TIGHTNESS_AVAIL_ENUM : byte
    {
        TIGHTNESS_NOT_AVAILABLE,
        TIGHTNESS_AVAILABLE,
    }

    /// <summary>
    /// The choices the dealer page (002 WPF/DealerManufViewModel) offers, with their texts.
    /// </summary>
    public abstract partial class Configuration02
    {
        /// <summary>
        /// Tightness test offered (TIGHTNESS_AVAIL_ENUM). The configuration pages of these analyzers hold no byte for it: it stays
        /// in this object (0, not offered, as read) and is not written to the analyzer.
        /// </summary>
        public byte Tightness { get; set; }

        public static List<EnumTrans<ANALYSIS_AVAIL_ENUM>> Analyses => new List<EnumTrans<ANALYSIS_AVAIL_ENUM>>
        {
            new EnumTrans<ANALYSIS_AVAIL_ENUM> { Enum = ANALYSIS_AVAIL_ENUM.ANALYSIS_NOT_AVAILABLE, Trans = LanguageManager.Instance.GetTranslation("Analysis_Not_Available") },
            new EnumTrans<ANALYSIS_AVAIL_ENUM> { Enum = ANALYSIS_AVAIL_ENUM.ANALYSIS_AVAIL_ITA, Trans = LanguageManager.Instance.GetTranslation("Analysis_Avail_ITA") },
        };

        public static List<EnumTrans<TIGHTNESS_AVAIL_ENUM>> Tightnesses => new List<EnumTrans<TIGHTNESS_AVAIL_ENUM>>
        {
            new EnumTrans<TIGHTNESS_AVAIL_ENUM> { Enum = TIGHTNESS_AVAIL_ENUM.TIGHTNESS_NOT_AVAILABLE, Trans = LanguageManager.Instance.GetTranslation("Tightness_Not_Available") },
            new EnumTrans<TIGHTNESS_AVAIL_ENUM> { Enum = TIGHTNESS_AVAIL_ENUM.TIGHTNESS_AVAILABLE, Trans = LanguageManager.Instance.GetTranslation("Tightness_Available") },
        };
    }
}
