using AASW08_Lib.Core.Data.Analyzer;
using MITEVEX.Lang;

namespace AASW08_Lib.Core.Data.Models
{
    /// <summary>
    /// A datalogger mode with its translated text, for the analysis mode lists; PcMode marks the modes run by the PC,
    /// Operable the modes the analyzer can be set to.
    /// </summary>
    public class EnumTransDL : EnumTrans<e_DataLoggerModesU>
    {
        public bool PcMode { get; set; }
        public bool Operable { get; set; }

        public EnumTransDL(e_DataLoggerModesU mode, string trans, bool pcMode, bool operable)
        {
            Enum = mode;
            Trans = trans;
            PcMode = pcMode;
            Operable = operable;
        }
    }
}
