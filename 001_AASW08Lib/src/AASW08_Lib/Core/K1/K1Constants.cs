namespace AASW08_Lib.Core.K1
{
    public class K1Constants
    {
        public static readonly byte PATTERN = 0xAA;
        //! EEProm Calsenscalib version
        public static readonly byte EEPCALSENCALIB_VERSION = 1;
        //! EEProm Logo version
        public static readonly byte EEPLOGO_VERSION = 1;
        //! Datalog : Minimum period in 1/8 of seconds.
        public static readonly ushort DLOG_PERIOD_MIN = 1;
        //! Datalog : Maximum period in 1/8 of seconds.
        public static readonly ushort DLOG_PERIOD_MAX = 900;
        //! Datalog : Unidil10389 period in 1/8 of seconds.
        public static readonly ushort DLOG_PERIOD_UNI10389 = 120; /* 15 secondes */
        //! Number of memory in the datalog chained list
        public static readonly byte MEMORY_NUM = 5;
        //! Measurement
        internal static byte MEAS_LUT = 0x01;
        //! Sensibility calibration
        internal static byte MEAS_CAL_SENS = 0x01;
        //! Offset calibration
        internal static byte MEAS_CAL_OFFSET = 0x01;

        //! Calcul du % d'hmidit relative.
        internal static byte CALC_HR = 0x01;
        //! Calcul de la temprature du point de rose.
        internal static byte CALC_DEWPOINT = 0x01;
        //! Calcul de la teneur en eau.
        internal static byte CALC_WATERRATIO = 0x01;
        //! Calcul des grammes d'eau par kilogramme d'air sec.
        internal static byte CALC_GAIRSEC = 0x01;
        //! Calcul de l'enthalpie.
        internal static byte CALC_ENTHALPIE = 0x01;
        //! Calcul de l'pression partielle de la vapeur.
        internal static byte CALC_PPW = 0x01;
        //! Calcul de l'humidit absolue.
        internal static byte CALC_HUMIDITYEAU = 0x01;
        //! Calcul du point de rose environement.
        internal static byte CALC_DPTEENV = 0x01;
        //! Calcul de la pression partielle d'oxygne.
        internal static byte CALC_PPO2 = 0x01;
        //!Enable logo
        internal static byte USE_LOGO = 0x00;
        internal static byte USE_I18_440 = 0x00;

        internal static byte SDK_MRI0031 = 0x01;

        //! Versions of the blocks the K1 version data names (compared with VERSIONDATA)
        public static readonly byte CALIB_SEN_ID_VERSION = 1;
        public static readonly byte CALIB_SEN_CAL_ON_SITE_VERSION = 1;
        public static readonly byte CALIB_SEN_CALIB_VERSION = 1;
        public static readonly byte CFG_MANUF_VERSION = 1;
        public static readonly byte CFG_DEALER_VERSION = 1;
        public static readonly byte CFG_INSTRUMENT_VERSION = 1;
        public static readonly byte CFG_ANALYSIS_VERSION = 1;
        public static readonly byte CFG_MEMORY_VERSION = 1;
        public static readonly byte CFG_PRINTER_VERSION = 1;
        public static readonly byte CFG_PITOT_VERSION = 1;
        public static readonly byte CFG_TIGHTNESS_VERSION = 1;
        public static readonly byte CFG_BURNER_PWR_VERSION = 1;
        public static readonly byte CFG_MAINTENANCE_VERSION = 1;
        public static readonly byte CFG_INFO_SERVICE_VERSION = 1;
        public static readonly byte CFG_ALARM_VERSION = 1;
    }
}
