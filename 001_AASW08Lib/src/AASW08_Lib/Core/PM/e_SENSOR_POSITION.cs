/*
 * Byte-backed sensor positions one to four, where zero marks an invalid position.
 */
namespace AASW08_Lib.Core.PM
{
    public enum e_SENSOR_POSITION : byte
    {
        POSITION_INVALID = 0,
        POSITION_1,
        POSITION_2,
        POSITION_3,
        POSITION_4
    }
}
