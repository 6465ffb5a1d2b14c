namespace MITEVEX.Lang.Core
{
    /// <summary>
    /// Texts the screens ask by name (002 WPF/MeasuresListViewModel). Where a shipped screen shows the same text by number, that
    /// number is used (the save-changes prompt: 2900, 3243, 47, 3143; the saving-failed toast: 3359); Forgot3 has a new number,
    /// shown "ToTranslate-N" until a language table has it.
    /// </summary>
    public partial class LanguageManager
    {
        public string AlertTitle => this[2900];

        public string Quit1 => this[3243];

        public string Ok2 => this[47];

        public string UpdateLater => this[3143];

        public string SaveError => this[3359];

        public string Forgot3 => this[70050];
    }
}
