namespace AASW08_Lib.Core.PMCLONE
{
    public enum e_SENSOR_ALGO : byte
    {
        ALGO_1 = 0,     // OBD grezzo
        ALGO_O2,        // OBD ossigeno
        ALGO_COMB,      // OBD combustibili

        ALGO_MAX,
        ALGO_INVALID = 0xFF
    }
}
