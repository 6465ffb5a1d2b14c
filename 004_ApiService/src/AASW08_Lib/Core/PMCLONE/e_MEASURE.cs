/*
 * Five measure slots, 0 to 4, with MEASURE_MAX as their count, 5.
 */
namespace AASW08_Lib.Core.PMCLONE
{
    public enum e_MEASURE : byte
    {
        MEASURE_0 = 0,
        MEASURE_1,
        MEASURE_2,
        MEASURE_3,
        MEASURE_4,
        MEASURE_MAX
    }
}
