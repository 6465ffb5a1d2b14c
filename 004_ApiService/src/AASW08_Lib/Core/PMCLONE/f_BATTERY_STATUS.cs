/*
 * Battery and charger status bits in one byte; INVALID sets all eight bits, so every other flag
 * also tests true against it.
 */
using System;

namespace AASW08_Lib.Core.PMCLONE
{
    [Obsolete("TODO: 0x01 : consolidare")]
    [Flags]
    public enum f_BATTERY_STATUS : byte
    {
        INIT_ERROR = 0x01,
        POWER_GOOD = 0x02,
        CHARGER_RUNNING = 0x04,
        BATTERY_LOW = 0x08,
        BATTERY_CUT_OFF = 0x10,
        BATTERY_ABSENT = 0x20,
        BATTERY_FAULT = 0x40,
        BATTERY_END = 0x80,
        INVALID = 0xFF,
    }
}
