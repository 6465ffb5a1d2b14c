/*
 * Static readonly byte values for K2 analyzer data: PATTERN and one version number per data kind,
 * from user configuration to samples.
 */
namespace AASW08_Lib.Core.K2.Data.Analyzer
{
    public class K2Constants
    {
        /// <summary>
        /// These are static readonly rather than const, so other assemblies read them at run time
        /// instead of embedding them.
        /// </summary>
        public static readonly byte PATTERN = 170;
        public static readonly byte USER_CFG_VERSION = 2;
        public static readonly byte ALARM_VERSION = 2;
        public static readonly byte MAINTENANCE_VERSION = 1;
        public static readonly byte COMB_VERSION = 1;
        public static readonly byte CALIB_VERSION = 1;
        public static readonly byte PLANT_VERSION = 1;
        public static readonly byte ANALYSIS_VERSION = 1;
        public static readonly byte CALCULATION_VERSION = 2;
        public static readonly byte DATA_OUTPUT_VERSION = 2;
        public static readonly byte RECORD_VERSION = 2;
        public static readonly byte SAMPLE_VERSION = 2;
    }
}
