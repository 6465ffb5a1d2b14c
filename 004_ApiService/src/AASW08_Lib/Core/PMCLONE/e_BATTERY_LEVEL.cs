/*
 * Battery levels 0 to 4 as bytes; BATTERY_LEVEL_MAX is their count, five, and 0xFF marks invalid.
 */
namespace AASW08_Lib.Core.PMCLONE
{
    public enum e_BATTERY_LEVEL : byte
    {
        BATTERY_LEVEL_0 = 0,
        BATTERY_LEVEL_1,
        BATTERY_LEVEL_2,
        BATTERY_LEVEL_3,
        BATTERY_LEVEL_4,
        BATTERY_LEVEL_MAX,
        BATTERY_LEVEL_INVALID = 0xFF
    }
}
