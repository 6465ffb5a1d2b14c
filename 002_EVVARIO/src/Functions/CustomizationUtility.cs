using MITEVEX.Lang.Core;

namespace EVVARIO.Functions
{
    /// <summary>
    /// The tutorial entry of the dealers without their own (Constants.TUTORIAL_ICON / TUTORIAL_TEXT name the others); the flag is the Nortadex one that the view models pass to its other members.
    /// </summary>
    public static class CustomizationUtility
    {
        public static string GetTutorialIcon(bool nortadex)
        {
            return "global_tutorial.png";
        }

        public static string GetTutorialTranslation(bool nortadex)
        {
            return LanguageManager.Instance[3265];
        }

        /// <summary>
        /// The pair entry: the title of the pair page.
        /// </summary>
        public static string GetPairAnalyzerTranslation(bool nortadex)
        {
            return LanguageManager.Instance[3100];
        }

        /// <summary>
        /// The find-us entry, as the menus name it.
        /// </summary>
        public static string GetFindUsTranslation(bool nortadex)
        {
            return LanguageManager.Instance[3239];
        }

        /// <summary>
        /// The QR scan entry. No shipped caller names its text id: the number is new (ToTranslate-N until a table has it).
        /// </summary>
        public static string GetQRScanTranslation(bool nortadex)
        {
            return LanguageManager.Instance[70010];
        }

        /// <summary>
        /// The archive entry (upper: in capitals, as the buttons show it). No shipped caller names its text id: the number is new
        /// (ToTranslate-N until a table has it).
        /// </summary>
        public static string GetArchiveTranslation(bool nortadex, bool upper = false)
        {
            return LanguageManager.Instance[70011, upper];
        }
    }
}
