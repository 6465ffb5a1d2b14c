/*
 * Clock status bits in the low nibble; FREE marks the unused high four bits.
 */
using System;

namespace AASW08_Lib.Core.PMCLONE
{
    [Flags]
    public enum f_RTC_STATUS : byte
    {
        H12 = 0x01,
        DATE_USA = 0x02,
        DAY = 0x04,
        CFG_DONE = 0x08,
        FREE = 0xF0,
        INVALID = 0xFF
    }
}
