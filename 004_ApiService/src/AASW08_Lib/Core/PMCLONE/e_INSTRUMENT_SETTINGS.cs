/*
 * Instrument options as 32-bit flags in the low six bits; FREE covers all higher bits, and INVALID
 * sets every bit, so test it by equality.
 */
using System;

namespace AASW08_Lib.Core.PMCLONE
{
    [Flags]
    public enum e_INSTRUMENT_SETTINGS : uint
    {
        PSW_ENABLE = 0x00000001,
        ANALYSIS_REVERSE_OBSOLETE = 0x00000002,
        ALARM_TOGGLE = 0x00000004,
        TEMPERATURE_UNIT_F = 0x00000008,
        DATALOGGER_ENABLE = 0x00000010,
        SHOW_EOL = 0x00000020,
        FREE = 0xFFFFFFC0,
        INVALID = 0xFFFFFFFF
    }
}
