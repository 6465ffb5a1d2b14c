namespace EVVARIO.Functions
{
    // The constants of the Windows program: its command-line protocol, file names, log tag and start checks.
    public static partial class Constants
    {
        // Command-line arguments of the program: the updater asks it to close (exit code PROTOCOL_NUMBER) or for its version (exit code major*100+minor).
        public static readonly string ARG_CLOSE = "--close";
        public static readonly string ARG_VERSION = "--version";
        public static readonly string EXIT_PROTOCOL = "Exit with the protocol number";

        public static readonly string DIR_LOG = "Log";
        public static readonly string APP_LOG_TAG = "SYBENO";

        public static readonly string DOT = ".";
        public static readonly string SPACE = " ";
        public static readonly string UNDERSCORE = "_";
        public static readonly string PDF = "pdf";

        public static readonly string DIALOG_FILE_EXTENSION_CSV = ".csv";
        public static readonly string DIALOG_FILTER_CSV_FILES = "CSV (*.csv)|*.csv";

        // A debugger is attached: the developer's run skips the first-start steps (login)
        public static bool IsInDevelopmentMode() => System.Diagnostics.Debugger.IsAttached;

        // The login is hidden where the system's TLS cannot reach the account server (Windows 7)
        public static bool UIHideDevice1823s(bool windows7TLSBug) => windows7TLSBug;
    }
}
