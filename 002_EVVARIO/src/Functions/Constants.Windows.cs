namespace EVVARIO.Functions
{
    // The constants the Windows program (003_SYBENO) reads: its command-line protocol, file names and log tag.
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
    }
}
