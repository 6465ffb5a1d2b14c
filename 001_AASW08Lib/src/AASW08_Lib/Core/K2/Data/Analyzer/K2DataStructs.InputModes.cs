using System.Collections.Generic;
using AASW08_Lib.Core.Data.Analyzer;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;

namespace AASW08_Lib.Core.K2.Data.Analyzer
{
    public partial class K2DataStructs
    {
        /// <summary>
        /// The gas line modes an H2 periodic test can use, with their texts: line 1, line 2, or both in turn.
        /// </summary>
        public static List<EnumTrans<GAS_LINE_ENUM>> InputModesLangs()
        {
            return new List<EnumTrans<GAS_LINE_ENUM>>
            {
                new EnumTrans<GAS_LINE_ENUM> { Enum = GAS_LINE_ENUM.LINE_1, Trans = LanguageManager.Instance[100] },
                new EnumTrans<GAS_LINE_ENUM> { Enum = GAS_LINE_ENUM.LINE_2, Trans = LanguageManager.Instance[101] },
                new EnumTrans<GAS_LINE_ENUM> { Enum = GAS_LINE_ENUM.NO_SAMPLE, Trans = LanguageManager.Instance[100] + " / " + LanguageManager.Instance[101] },
            };
        }
    }
}
