/*
 * Sixteen-bit status with flags P0 to P7 in the low byte; FREE covers the high byte, and INVALID
 * sets all bits.
 */
using System;

namespace AASW08_Lib.Core.PMCLONE
{
    [Flags]
    public enum f_SENSOR_STATUS : ushort
    {
        P0 = 0x0001,
        P1 = 0x0002,
        P2 = 0x0004,
        P3 = 0x0008,
        P4 = 0x0010,
        P5 = 0x0020,
        P6 = 0x0040,
        P7 = 0x0080,
        FREE = 0xFF00,
        INVALID = 0xFFFF
    }
}
