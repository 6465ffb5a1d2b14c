/*
 * Sensor slot indexes 0 to 4, with SENSOR_MAX at 5 and an obsolete 0xFF marker.
 */
namespace AASW08_Lib.Core.PMCLONE
{
    public enum e_SENSOR : byte
    {
        SENSOR_0 = 0,
        SENSOR_1,
        SENSOR_2_VIRTUABLE,
        SENSOR_3,
        SENSOR_4_VIRTUAL,
        SENSOR_MAX,
        SENSOR_INVALID_OBSOLETE = 0xFF
    }
}
