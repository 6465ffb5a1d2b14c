/*
 * Sensor part codes numbered consecutively from 0 in declaration order, thirty-one codes in all,
 * so CODE_MAX is 31. Values depend only on position: adding codes just before CODE_MAX leaves
 * every existing value unchanged.
 */
namespace AASW08_Lib.Core.PMCLONE
{
    public enum e_SENSOR_CODE : byte
    {
        CODE_AACSE44SS = 0x0,
        CODE_AACSE43SS,
        CODE_AACSE68SS,
        CODE_AACSE50SS,
        CODE_AACSE67SS,
        CODE_AACSE70SS,

        CODE_WSGSGS_4CO,
        CODE_WSGSCO_AF,
        CODE_WSGS2112B20,
        CODE_WSGS2112B201,
        CODE_WSGSGS_4H2S,
        CODE_WSGS2112B202,

        CODE_WSGSGS_4SO2,
        CODE_WSGSSO2_AF,        //intero

        CODE_WSGSAF4NT_8,
        CODE_WSGSGS_4NO,
        CODE_WSGSNO_A1,
        CODE_WSGSGS_4NO2,

        CODE_WSGSNO2_A1,        //intero

        CODE_WSGSAG200_8,

        CODE_WSGSCTL4,
        CODE_WSGSGS_4NH3,
        CODE_AACSE57SS,

        CODE_WSGSGS_4H2,

        CODE_WSGSCL2_A1,
        CODE_WSGSGS_4CL2,

        CODE_WSGSAH200_8,

        CODE_WSGSGS_4DT,
        CODE_WSGSABC05_8,

        CODE_WSGS4P75,

        // nuovi
        CODE_WSGSVQ548MP,
        // fine nuovi

        CODE_MAX,
        /// <summary>
        /// Set explicitly, so it stays 0xFF however many codes are added above.
        /// </summary>
        CODE_INVALID = 0xFF
    }
}
