/*
 * Holds the string keys for PM sensor kinds, from the O2 variants through the flame states. Each
 * key is the shared "PM_" prefix followed by a suffix, so PM_O2LF is "PM_O2_LF".
 */
namespace AASW08_Lib.Core.PM
{
    public class PMConstants
    {
        /// <summary>
        /// This field must stay above the others. Static initializers run in textual order, so if
        /// it came later, the other fields would be built while it is still null and would lose the
        /// prefix.
        /// </summary>
        private static readonly string PM_type = "PM_";

        public static readonly string PM_O2LF = PM_type + "O2_LF";

        public static readonly string PM_O2Pb = PM_type + "O2_PB";

        public static readonly string PM_CO = PM_type + "CO";

        public static readonly string PM_H2S = PM_type + "H2S";

        public static readonly string PM_SO2 = PM_type + "SO2";

        public static readonly string PM_NO = PM_type + "NO";

        public static readonly string PM_NO2 = PM_type + "NO2";

        public static readonly string PM_NH3 = PM_type + "NH3";

        public static readonly string PM_H2 = PM_type + "H2";

        public static readonly string PM_CL2 = PM_type + "CL2";

        public static readonly string PM_DUAL = PM_type + "DUAL";

        public static readonly string PM_FLAME1 = PM_type + "FLAME_1";

        public static readonly string PM_FLAME0 = PM_type + "FLAME_0";
    }
}
