/*
 * Units of measure as byte codes 0 to 12, with UNIT_MAX at 13 and 0xFF invalid.
 */
using System;
#pragma warning disable CS0618

namespace AASW08_Lib.Core.PMCLONE
{
    public enum e_MEASURE_UNIT : byte
    {
        UNIT_ppm = 0x00,
        [Obsolete("O2 usa UNIT_percVol")]
        UNIT_perc,
        UNIT_percLel,
        UNIT_percVol,

        UNIT_mg_m3,

        UNIT_umol,
        UNIT_mol,

        UNIT_mV,               // SW
        UNIT_uA,
        UNIT_mA,

        UNIT_oF,
        UNIT_oC,

        UNIT_number,

        UNIT_MAX,

        UNIT_INVALID = 0xFF
    }
}
