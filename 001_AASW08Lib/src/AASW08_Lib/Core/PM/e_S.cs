/*
 * Byte-backed enum of four values, where S_MAX equals 4, their count.
 */
namespace AASW08_Lib.Core.PM
{
    public enum e_S : byte
    {
        S_0 = 0,
        S_1,
        S_2,
        S_3,
        S_MAX,
    }
}
