/*
 * License levels 0 to 3, stored in the default int type rather than a byte.
 */
namespace AASW08_Lib.Core.PMCLONE
{
    public enum e_PMLicense
    {
        User                = 0x00,
        Maintenance         = 0x01,
        AuthorizedServiceCenter = 0x02,
        ZZZ992              = 0x03
    }
}
