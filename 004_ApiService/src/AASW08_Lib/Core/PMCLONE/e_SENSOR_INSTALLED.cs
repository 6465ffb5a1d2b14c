/*
 * One flag bit per sensor slot, bit n matching e_SENSOR value n; NONE means no sensor installed.
 */
using System;

namespace AASW08_Lib.Core.PMCLONE
{
    [Flags]
    public enum e_SENSOR_INSTALLED : byte
    {
        NONE = 0x00,
        SENSOR_0 = 0x01,
        SENSOR_1 = 0x02,
        SENSOR_2_VIRTUABLE = 0x04,
        SENSOR_3 = 0x08,
        SENSOR_4_VIRTUAL = 0x10
    }
}
