// The named text ids the screens give LanguageManager. Where a shipped screen shows the same text by number, that number is
// used; the others are new numbers (from 70020, after LangIndex's), shown "ToTranslate-N" until a language table has them.

namespace EVVARIO.ViewModels.WPF
{
    internal static class LangCore
    {
        // LangConsts.CompanyAddress: the five rows of the company address
        public const int UD_ABOUT1_S1_SYSTEMS = 3000;
        public const int UD_ABOUT1_S2_LANGUAGE_2 = 3001;
        public const int UD_ABOUT1_S3_CREATOR = 3002;
        public const int UD_ABOUT1_S4_VERSION = 3003;
        public const int UD_ABOUT1_S5_PROTOKOLL = 3004;

        // the error title and the close button of the alerts
        public const int TOAST_CAP_ACTION_ERROR = 702;
        public const int BTN_CLOSE = 180;

        public const int WPF_ABOUT_LEVEL_OPEN = 70020;
        public const int WPF_ABOUT_LEVEL_DEMO = 70021;
        public const int WPF_ABOUT_LEVEL_FULL = 70022;
        public const int BINARCH_PROGRAM = 70023;
        public const int TOAST_LICENSE_LEVEL_SET = 70024;
        public const int TOAST_LICENSE_NOT_CHANGED = 70025;
    }

    internal static class LangResources
    {
        // the page title (as its design data shows it), the warning title and the OK button
        public const int LogbookAlarms = 590;
        public const int Alert = 2900;
        public const int Ok = 180;

        public const int CommMessage1 = 70026;
        public const int SystemSettings8 = 70027;
        public const int LogbookDownloadFail = 70028;
        public const int MessageAlarmsLimit = 70029;
    }

    internal static class Tr
    {
        // the error title, the OK button; the rest have new numbers
        public const int glb_error = 702;
        public const int glb_ok = 180;
        public const int brwsr_add_job = 70070;
        public const int mapping_preview = 70071;
        public const int glb_file = 70072;
        public const int map_tooltip_click_change = 70073;
        public const int map_row = 70074;
        public const int map_import_done = 70075;
        public const int map_rows = 70076;
        public const int map_errors = 70077;
        public const int mapping_new_site = 70078;
        public const int mapping_inside_preview = 70079;
        public const int glb_row = 70080;
        public const int map_tooltip_family = 70081;
        public const int glb_family_chemist = 70082;
        public const int glb_family_novo = 70083;
        public const int glb_job_done = 70084;
        public const int glb_import_done = 70085;

        // log texts and the log tag of the mapping job
        public const string map_job = "CSVMapping";
        public const string map = "Mapping";
        public const string import = "Import";
        public const string loop = "Row ";
        public const string of = " of ";
        public const string percent = "%";
        public const string mapping_tot_rows = "Rows imported: ";
        public const string import_cancelled = "Import cancelled";
        public const string map_load_fatal_warning = "Loading the CSV file failed";
        public const string map_load_notify_error = "Loading the CSV file failed";
        public const string fail_to_map_import = "Import failed";
        public const string fail_to_stop_map_import = "Stopping the import failed";
    }

    internal static class AppLang
    {
        // the saving-failed toast, the error title and the close button
        public const int ALERT_Fail = 3359;
        public const int FAILED = 702;
        public const int CLOSE = 180;
    }
}

namespace EVVARIO.ViewModels.WPF.H2
{
    internal static class STRID
    {
        // the warning title and the cancel button
        public const int IDS_ERR_REMINDER = 2900;
        public const int IDS_CANCEL = 3143;

        public const int IDS_EMPTY = 70030;
        public const int IDS_CALIB = 70031;
        /// <summary>{0}: the sensor</summary>
        public const int IDS_SAVED = 70032;
    }
}

namespace EVVARIO.ViewModels.WPF.H2
{
    internal static class TKeys
    {
        // the save-changes prompt (as the other settings pages ask it), the error title and the OK button
        public const int LOCAL_PREFERENCES_CLOSE_W_CHANGES_H = 2900;
        public const int LOCAL_PREFERENCES_CLOSE_W_CHANGES_M = 3243;
        public const int EXIT_WITHOUT_CHANGES = 47;
        public const int CANCEL = 3143;
        public const int ERROR = 702;
        public const int ACCEPT = 180;

        public const int LOCAL_PREFERENCES_SAVE = 70033;
        /// <summary>{0}: the result</summary>
        public const int LOCAL_PREFERENCES_SAVE_COUNT = 70034;
        public const int LOCAL_PREFERENCES_EXIT = 70035;
    }
}

namespace EVVARIO.ViewModels
{
    internal static class H2StepTexts
    {
        // the steps of an H2 periodic test (AnalysisViewModel.GetStepDescription)
        public const int ANA_EXIT_FLOW_ADJUST = 70060;
        public const int ANA_READY = 70061;
        public const int ANA_FLOWING = 70062;
        public const int ANA_VENT = 70063;
        public const int ANA_SAMPLE_PREP = 70064;
    }
}

namespace EVVARIO.ViewModels.J1
{
    internal static class LanguagePhrases
    {
        // save, attention, cancel, the customer (memory), the saving-failed toast, the error title
        public const int Save = 47;
        public const int Attention = 2900;
        public const int Discard = 3143;
        public const int Memory = 262;
        public const int FailedToSaveMemories = 3359;
        public const int AnErrorOccured = 702;

        public const int Next = 70040;
        public const int Nome = 70041;
        public const int OfMemory = 70042;
        /// <summary>{0}: what to select</summary>
        public const int Select0 = 70043;
        /// <summary>{0}: what holds the changes</summary>
        public const int SaveChangesTo0 = 70044;
        public const int Generator = 70045;
        public const int AreYouSureToDeleteThisGenerator = 70046;
        /// <summary>{0}: what was saved</summary>
        public const int _0_Saved = 70047;
    }
}
