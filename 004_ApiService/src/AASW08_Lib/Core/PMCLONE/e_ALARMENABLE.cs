/*
 * Alarm kinds as single bits, so several can be enabled together in one byte.
 */
using System;

namespace AASW08_Lib.Core.PMCLONE
{
    [Flags]
    public enum e_ALARMENABLE : byte
    {
        Min = 0x01,
        Max = 0x02,
        Stel = 0x04,
        TWA = 0x08,
    }
}
