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
    }
}
