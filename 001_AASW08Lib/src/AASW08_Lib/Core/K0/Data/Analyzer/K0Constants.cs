namespace AASW08_Lib.Core.K0.Data.Analyzer
{
    public class K0Constants
    {
        /// <summary>
        /// Byte pattern and struct versions of the K0 model (compared with the version data of the device).
        /// </summary>
        public static readonly byte PATTERN = 170;
        public static readonly byte USER_CFG_VERSION = 1;
        public static readonly byte ALARM_VERSION = 1;
        public static readonly byte MAINTENANCE_VERSION = 1;
        public static readonly byte COMB_VERSION = 1;
        public static readonly byte CALIB_VERSION = 1;
        public static readonly byte PLANT_VERSION = 1;
        public static readonly byte ANALYSIS_VERSION = 1;
        public static readonly byte CALCULATION_VERSION = 1;
        public static readonly byte DATA_OUTPUT_VERSION = 1;
        public static readonly byte RECORD_VERSION = 1;
        public static readonly byte SAMPLE_VERSION = 1;
    }
}
