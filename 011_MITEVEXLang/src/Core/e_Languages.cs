namespace MITEVEX.Lang.Core
{
    /// <summary>
    /// Languages of the string tables (TranslRes); the two-letter names are the ones the apps list.
    /// </summary>
    public enum e_Languages
    {
        Brasileiro,
        Català,
        Deutsch,
        English,
        Español,
        Français,
        Galego,
        Italiano,
        Nederlands,
        Polski,
        Русский,
        Čeština,
        Hrvatski,
        Slovenský,
        Türkçe,
        Українська,

        EN = English,
        IT = Italiano,
        FR = Français,
        TR = Türkçe,
        ES = Español,
        DE = Deutsch,
        UK = Українська,
    }

    /// <summary>
    /// Dealer of the analyzer database, as a byte in the device data.
    /// </summary>
    public enum e_DBDealer : byte
    {
        Local,
        Welvirio,
        Qualetix,
    }
}
