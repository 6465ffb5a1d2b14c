/*
 * Groups fixed values per device model code: code strings, output and temperature limits, mode
 * numbers, boost durations and relay bit values. Being const, these values are copied into callers
 * at compile time, so other assemblies see a change only after they are rebuilt.
 */
namespace ApiService.Utility
{
    public static class GCW03MRConstants
    {
        public const string CODE = "GCW03MR";
    }

    public static class GG0315Constants
    {
        public const ushort PROP_OUTPUT_MIN_VALUE = 0x00;
        /// <summary>
        /// 0xFA is 250, the upper bound of an output range that starts at 0.
        /// </summary>
        public const ushort PROP_OUTPUT_MAX_VALUE = 0xFA;
    }

    public static class GIWXXMRConstants
    {
        public const string CODE = "GIWXXMR";

        /// <summary>
        /// All defaults sit inside 0 to TEMP_VALUE_MAX, 400, and the fast step is ten times the
        /// slow step.
        /// </summary>
        public const short TEMP_DEFROST_DEF = 50;
        public const short TEMP_HEAT_ECONOMY_DEF = 160;
        public const short TEMP_HEAT_COMFORT_DEF = 200;
        public const short TEMP_COOL_ECONOMY_DEF = 280;
        public const short TEMP_COOL_COMFORT_DEF = 240;

        public const short TEMP_VALUE_MAX = 400;
        public const short TEMP_VALUE_FAST_STEP = 10;
        public const short TEMP_VALUE_SLOW_STEP = 1;

        public const short FAN_SETP_AUTO = 4;

        public const byte TEMP_DEFROST_MODE = 0;
        public const byte TEMP_ECONOMY_MODE = 1;
        public const byte TEMP_MIDDLE_MODE = 2;
        public const byte TEMP_COMFORT_MODE = 3;


        /// <summary>
        /// Written in hex: 0x1E, 0x3C and 0x5A are 30, 60 and 90, matching the names.
        /// </summary>
        public const ushort TEMP_BOOST_30 = 0x001E;
        public const ushort TEMP_BOOST_60 = 0x003C;
        public const ushort TEMP_BOOST_90 = 0x0005A;

        /// <summary>
        /// A single quote character, so a 30 boost would read as 30'.
        /// </summary>
        public const char TEMP_BOOST_MINS_UNIT = '\'';
    }

    public static class GS001MConstants
    {
        public const string CODE = "GS001M";

        public const byte R1_POWER_OFF = 0x0;
        public const byte R1_POWER_ON = 0x1;

        public const byte R2_POWER_OFF = 0x0;
        /// <summary>
        /// R2's on value is bit 4 (0x10) while R1 uses bit 0, so both states can be OR-ed into one
        /// byte.
        /// </summary>
        public const byte R2_POWER_ON = 0x1 << 4;

        /// <summary>
        /// Impulse duration limits run from 1 to 240 seconds.
        /// </summary>
        public const int IMPULSE_MAX_DURATION_S = 240;
        public const int IMPULSE_MIN_DURATION_S = 1;
    }
}
