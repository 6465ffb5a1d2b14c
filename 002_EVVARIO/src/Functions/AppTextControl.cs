using MITEVEX.Lang.Core;

namespace EVVARIO.Functions
{
    /// <summary>
    /// Texts of the H2 line modes, by their text number.
    /// </summary>
    public static class AppTextControl
    {
        public static string Txt_100 => LanguageManager.Instance[100];
        public static string Txt_101 => LanguageManager.Instance[101];
    }
}
