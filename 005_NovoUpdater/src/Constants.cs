namespace NovoUpdater
{
    /// <summary>
    /// Versions this updater carries.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Firmware version of the AJS sensors in the embedded resources (_112_32, _112_48).
        /// </summary>
        public const string AJS_VERSION = "112";

        /// <summary>
        /// Suffix of the title for a release candidate; empty for a release.
        /// </summary>
        public const string ReleaseCandidateVersion = "";
    }
}
