/*
 * Six single-bit settings flags in a 32-bit word, where FREE masks the unused upper bits.
 */
using System;

namespace AASW08_Lib.Core.PM
{
    [Flags]
    public enum f_INSTRUMENT_SETTINGS : UInt32
    {
        PSW_ENABLE = 0x00000001,
        ANALYSIS_REVERSE = 0x00000002,
        ALARM_TOGGLE = 0x00000004,
        RESUME_GAS_AVERAGE = 0x00000008,
        DATALOGGER_ENABLE = 0x00000010,
        TEMPERATURE_UNIT_F = 0x00000020,
        // free
        FREE = 0xFFFFFFC0,

        /// <summary>
        /// All 32 bits set, so it covers every flag plus FREE.
        /// </summary>
        INVALID = 0xFFFFFFFF,
    }
}
