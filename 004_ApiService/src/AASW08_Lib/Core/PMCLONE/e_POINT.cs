/*
 * Two point indexes, zero at 0 and span at 1, with POINT_MAX counting them.
 */
namespace AASW08_Lib.Core.PMCLONE
{
    public enum e_POINT : byte
    {
        POINT_ZERO = 0,
        POINT_SPAN,
        POINT_MAX,
    }
}
