// The user settings of the program (written by hand in the form Visual Studio generates from a Settings.settings file).
// Services/PrefService reads and writes them by the name of an EVVARIO.Functions.Prefs key class (typeof(T).Name), with
// the type of the Get overload its callers use. PrefService returns the stored value, so the defaults are here: each is
// the default its callers pass (APP_REPORT_FORMAT: PDF, that of most callers; the two report enums: their first member).
namespace SYBENO.Properties {

    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UpdateSettings { get { return ((bool)(this["UpdateSettings"])); } set { this["UpdateSettings"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string API_LAST_UPLOAD { get { return ((string)(this["API_LAST_UPLOAD"])); } set { this["API_LAST_UPLOAD"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string API_LOGIN_EMAIL { get { return ((string)(this["API_LOGIN_EMAIL"])); } set { this["API_LOGIN_EMAIL"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string API_LOGIN_PASSWORD { get { return ((string)(this["API_LOGIN_PASSWORD"])); } set { this["API_LOGIN_PASSWORD"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string API_LOGIN_TOKEN_ACC { get { return ((string)(this["API_LOGIN_TOKEN_ACC"])); } set { this["API_LOGIN_TOKEN_ACC"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string API_LOGIN_TOKEN_REF { get { return ((string)(this["API_LOGIN_TOKEN_REF"])); } set { this["API_LOGIN_TOKEN_REF"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PAIRED_DEVICE_SCAN_NAME { get { return ((string)(this["PAIRED_DEVICE_SCAN_NAME"])); } set { this["PAIRED_DEVICE_SCAN_NAME"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("PDF")]
        public string APP_REPORT_FORMAT { get { return ((string)(this["APP_REPORT_FORMAT"])); } set { this["APP_REPORT_FORMAT"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string APP_REPORT_BANNER_PATH { get { return ((string)(this["APP_REPORT_BANNER_PATH"])); } set { this["APP_REPORT_BANNER_PATH"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string APP_REPORT_CSV_SEPARATOR { get { return ((string)(this["APP_REPORT_CSV_SEPARATOR"])); } set { this["APP_REPORT_CSV_SEPARATOR"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string APP_PC_SCAN_TYPE { get { return ((string)(this["APP_PC_SCAN_TYPE"])); } set { this["APP_PC_SCAN_TYPE"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string APP_CHART_SERIES { get { return ((string)(this["APP_CHART_SERIES"])); } set { this["APP_CHART_SERIES"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string APP_CHART_CONFIG { get { return ((string)(this["APP_CHART_CONFIG"])); } set { this["APP_CHART_CONFIG"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string APP_LANGUAGE_OVERRIDE { get { return ((string)(this["APP_LANGUAGE_OVERRIDE"])); } set { this["APP_LANGUAGE_OVERRIDE"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string APP_LICENSE_KEY { get { return ((string)(this["APP_LICENSE_KEY"])); } set { this["APP_LICENSE_KEY"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string APP_H2_PERIODIC { get { return ((string)(this["APP_H2_PERIODIC"])); } set { this["APP_H2_PERIODIC"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string APP_REPORT_COMPANY { get { return ((string)(this["APP_REPORT_COMPANY"])); } set { this["APP_REPORT_COMPANY"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string APP_REPORT_COMPANY_PHONE { get { return ((string)(this["APP_REPORT_COMPANY_PHONE"])); } set { this["APP_REPORT_COMPANY_PHONE"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string APP_REPORT_COMPANY_ADDRESS1 { get { return ((string)(this["APP_REPORT_COMPANY_ADDRESS1"])); } set { this["APP_REPORT_COMPANY_ADDRESS1"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string APP_REPORT_COMPANY_ADDRESS2 { get { return ((string)(this["APP_REPORT_COMPANY_ADDRESS2"])); } set { this["APP_REPORT_COMPANY_ADDRESS2"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string APP_REPORT_COMPANY_ADDRESS3 { get { return ((string)(this["APP_REPORT_COMPANY_ADDRESS3"])); } set { this["APP_REPORT_COMPANY_ADDRESS3"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string APP_BACKUP_FULL_PATH { get { return ((string)(this["APP_BACKUP_FULL_PATH"])); } set { this["APP_BACKUP_FULL_PATH"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool APP_ANALYSIS_TEXTUAL { get { return ((bool)(this["APP_ANALYSIS_TEXTUAL"])); } set { this["APP_ANALYSIS_TEXTUAL"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool APP_DATALOGGER_PC { get { return ((bool)(this["APP_DATALOGGER_PC"])); } set { this["APP_DATALOGGER_PC"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool APP_SURNAME_FIRST { get { return ((bool)(this["APP_SURNAME_FIRST"])); } set { this["APP_SURNAME_FIRST"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool APP_REPORT_COMPANY_ENABLED { get { return ((bool)(this["APP_REPORT_COMPANY_ENABLED"])); } set { this["APP_REPORT_COMPANY_ENABLED"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool APP_REPORT_FILENAME_ADD_TIMESTAMP { get { return ((bool)(this["APP_REPORT_FILENAME_ADD_TIMESTAMP"])); } set { this["APP_REPORT_FILENAME_ADD_TIMESTAMP"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool APP_REPORT_EXPORT_ANALYZER_DATA { get { return ((bool)(this["APP_REPORT_EXPORT_ANALYZER_DATA"])); } set { this["APP_REPORT_EXPORT_ANALYZER_DATA"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool APP_REPORT_EXPORT_PLANT_DATA { get { return ((bool)(this["APP_REPORT_EXPORT_PLANT_DATA"])); } set { this["APP_REPORT_EXPORT_PLANT_DATA"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool APP_REPORT_EXPORT_SAMPLES { get { return ((bool)(this["APP_REPORT_EXPORT_SAMPLES"])); } set { this["APP_REPORT_EXPORT_SAMPLES"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool APP_REPORT_EXPORT_PLANT_MEASURES { get { return ((bool)(this["APP_REPORT_EXPORT_PLANT_MEASURES"])); } set { this["APP_REPORT_EXPORT_PLANT_MEASURES"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool APP_REPORT_EXPORT_AVG_SAMPLE { get { return ((bool)(this["APP_REPORT_EXPORT_AVG_SAMPLE"])); } set { this["APP_REPORT_EXPORT_AVG_SAMPLE"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool APP_REPORT_H2_SKIP_AZ { get { return ((bool)(this["APP_REPORT_H2_SKIP_AZ"])); } set { this["APP_REPORT_H2_SKIP_AZ"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool APP_BACKUP_FULL_ENABLED { get { return ((bool)(this["APP_BACKUP_FULL_ENABLED"])); } set { this["APP_BACKUP_FULL_ENABLED"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int APP_INIT_STEPS { get { return ((int)(this["APP_INIT_STEPS"])); } set { this["APP_INIT_STEPS"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("500")]
        public int APP_REPORT_CSV_SAMPLES_PER_FILE { get { return ((int)(this["APP_REPORT_CSV_SAMPLES_PER_FILE"])); } set { this["APP_REPORT_CSV_SAMPLES_PER_FILE"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int APP_REPORT_CSV_TICKTIME { get { return ((int)(this["APP_REPORT_CSV_TICKTIME"])); } set { this["APP_REPORT_CSV_TICKTIME"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int APP_CHART_TIME_FRAME_MINUTES { get { return ((int)(this["APP_CHART_TIME_FRAME_MINUTES"])); } set { this["APP_CHART_TIME_FRAME_MINUTES"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public int APP_LAST_DEALER { get { return ((int)(this["APP_LAST_DEALER"])); } set { this["APP_LAST_DEALER"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public int APP_LAST_DEALER_REMEMBER { get { return ((int)(this["APP_LAST_DEALER_REMEMBER"])); } set { this["APP_LAST_DEALER_REMEMBER"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public int APP_LAST_J1COUNTRY_REMEMBER { get { return ((int)(this["APP_LAST_J1COUNTRY_REMEMBER"])); } set { this["APP_LAST_J1COUNTRY_REMEMBER"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int APP_LAST_FAMILY_REMEMBER { get { return ((int)(this["APP_LAST_FAMILY_REMEMBER"])); } set { this["APP_LAST_FAMILY_REMEMBER"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int APP_H2_DATALOGGER_MODE { get { return ((int)(this["APP_H2_DATALOGGER_MODE"])); } set { this["APP_H2_DATALOGGER_MODE"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int APP_REPORT_SPLIT_STRATEGY { get { return ((int)(this["APP_REPORT_SPLIT_STRATEGY"])); } set { this["APP_REPORT_SPLIT_STRATEGY"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int APP_REPORT_CSV_FLOW { get { return ((int)(this["APP_REPORT_CSV_FLOW"])); } set { this["APP_REPORT_CSV_FLOW"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("180")]
        public int APP_BACKUP_FULL_PERIOD { get { return ((int)(this["APP_BACKUP_FULL_PERIOD"])); } set { this["APP_BACKUP_FULL_PERIOD"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int APP_ARCHIVE_UPLOAD_RULE { get { return ((int)(this["APP_ARCHIVE_UPLOAD_RULE"])); } set { this["APP_ARCHIVE_UPLOAD_RULE"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public long APP_REPORT_CSV_STARTDATE { get { return ((long)(this["APP_REPORT_CSV_STARTDATE"])); } set { this["APP_REPORT_CSV_STARTDATE"] = value; } }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public long APP_REPORT_CSV_STOPDATE { get { return ((long)(this["APP_REPORT_CSV_STOPDATE"])); } set { this["APP_REPORT_CSV_STOPDATE"] = value; } }
    }
}
