namespace SYBENO.Interfaces
{
    /// <summary>
    /// State of the Google Play services that IUIDialog.GetGooglePlayServicesStatus reports (for the bug report);
    /// Windows has none: UndefinedOldOS.
    /// </summary>
    public enum EnumGooglePlayServicesStatus
    {
        UndefinedOldOS = -1,
    }
}
