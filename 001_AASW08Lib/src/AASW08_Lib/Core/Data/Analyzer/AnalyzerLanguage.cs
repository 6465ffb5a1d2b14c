using MITEVEX.Lang.Core;
using System;
using System.Linq;

namespace AASW08_Lib.Core.Data.Analyzer
{
    public class AnalyzerLanguage
    {
        /* in Translator defined languages order should be same as analyzer defined language order*/
        private static readonly string[] U_LANG_strings = new string[] { // fallback static strings. can be redefined with all possible strings that are suppoted by the device
            "D", // 0x00 dansk
            "EN", // 0x01 english
            "NL", // 0x02 dutch
            "SV", // 0x03 svenska
            "FI", // 0x04 afrikaans
            "NO", // 0x05 norsk
            "DE", // 0x06 deutsch
            "IT", // 0x07 italiano
            "SP", // 0x08 espanol
            "PT", // 0x09 portugues
            "EO", // 0x0A esperanto
            "FR", // 0x0B francais
            "RU", // 0x0C russkji
            "JP", // 0x0D nihon
            "ZH", // 0x0E chinese
            "KO", // 0x0F korean
            "NA"}; // 0x10 na
        private byte id;
        private string name;

        public byte ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
                if (id >= 0 && id < U_LANG_strings.Count())
                    name = U_LANG_strings[id];
                else
                    name = LangConsts.DEFAULT_VALUE;
            }
        }

        public string Name { get => name; }

        public AnalyzerLanguage()
        {
        }
    }
}
