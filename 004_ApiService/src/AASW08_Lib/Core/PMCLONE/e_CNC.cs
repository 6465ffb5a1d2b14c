/*
 * Two indexes, 0 and 1, with CNC_MAX equal to their count, 2.
 */
namespace AASW08_Lib.Core.PMCLONE
{
    public enum e_CNC : byte
    {
        CNC_0 = 0,
        CNC_1,
        CNC_MAX
    }
}
