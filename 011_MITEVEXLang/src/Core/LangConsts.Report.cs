namespace MITEVEX.Lang.Core
{
    /// <summary>
    /// Report labels used by 001 (AASW08_Lib) reports.
    /// The int members are string ids of the language tables; where a shipped neighbour names the same label by id
    /// (the XML savers of 001: 260-273, 123, 487; the QR report: 3331) that id is used. The string members are the
    /// keys given to <see cref="LanguageManager.GetTranslation(string)"/> and also stand as report tags: plain labels.
    /// </summary>
    public partial class LangConsts
    {
        #region Report header and data rows (string ids)

        public const int RECORD = 260;
        public const int SERIAL_NUMBER = 260;
        public const int DATE = 261;
        public const int CLIENT = 262;
        public const int FUEL = 264;
        public const int OPERATOR = 265;
        public const int ALTITUDE = 266;
        public const int COMAIR = 267;
        public const int ADDRESS_1 = 268;
        public const int PHONE = 269;
        public const int NOTE = 277;
        public const int SERIAL = 123;
        public const int ANALYZER_MODEL = 487;
        public const int ADDRESS_3 = 3331;
        // No shipped caller names the ids of these labels.
        public const int TYPE = 3700;
        public const int FLUID_PHASE_E_F = 3701;
        public const int WATERMIX = 3702;

        #endregion

        #region Auxiliary measures (translation keys, also report tags)

        public const string SMOKE_ANALYSIS = "Smoke analysis";
        public const string SCALE_RUSS = "Smoke scale";
        public const string SCALE_RUSS_F = "Smoke average";
        public const string AMBIENT_CO_MAX = "Ambient CO";
        public const string AMBIENT_CO_APPROXIMATE = "CO max";
        public const string AMBIENT_CO_MAX_ADE = "AdE ambient CO";
        public const string FLAME_IONIZATION = "Flame ionization";
        public const string FLAME_IONIZATION_CURRENT = "Ionization current";
        public const string BURNER_FIRING_RATE = "Burner firing rate";
        public const string BURNER_FIRING_RATE_UN = "kW";
        public const string PROBE = "Probe";

        #endregion

        /// <summary>
        /// Label of the manual data logger mode: "snapshot" for the Americas, "manual" elsewhere.
        /// </summary>
        public static string ManualSnapshot(bool americas)
        {
            return americas ? LanguageManager.Instance[3712, false] : LanguageManager.Instance[3139, false];
        }
    }
}
