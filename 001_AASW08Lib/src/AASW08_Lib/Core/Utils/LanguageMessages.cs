namespace AASW08_Lib.Core.Utils
{
    /// <summary>
    /// Text ids (LanguageManager) of the progress messages of the session managers.
    /// </summary>
    public static class LanguageMessages
    {
        public const int CONNECTION_RETRIEVING_DATA = 3115;
        public const int SELECTION_DOWNLOADING = 252;
    }
}
