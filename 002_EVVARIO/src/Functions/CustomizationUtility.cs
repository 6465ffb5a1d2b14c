using MITEVEX.Lang.Core;

namespace EVVARIO.Functions
{
    /// <summary>
    /// The tutorial entry of the dealers without their own (Constants.TUTORIAL_ICON / TUTORIAL_TEXT name the others).
    /// </summary>
    public static class CustomizationUtility
    {
        public static string GetTutorialIcon(bool dealerOwn)
        {
            return "global_tutorial.png";
        }

        public static string GetTutorialTranslation(bool dealerOwn)
        {
            return LanguageManager.Instance[3265];
        }
    }
}
