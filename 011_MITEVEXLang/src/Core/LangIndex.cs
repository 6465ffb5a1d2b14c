namespace MITEVEX.Lang.Core
{
    /// <summary>
    /// Numbers of the texts the J1 archive rows show (site, intervention, sample, comments, "add new" line).
    /// The shipped language tables hold no text under these names: the numbers here are new, so until a table
    /// has them LanguageManager shows "ToTranslate-N".
    /// </summary>
    public static class LangIndex
    {
        public const int PTR_ADD_NEW_ITEM_FORMAT = 70001;
        public const int PTR_INTERVENTION = 70002;
        public const int SYS_INTERVENTO = 70003;
        public const int SYS_SITE = 70004;
        public const int SYS_SAMPLE = 70005;
        public const int ALL_COMMENTS = 70006;
    }
}
