/*
 * Device model codes 1 to 7, with 0 reserved for unknown.
 */
namespace AASW08_Lib.Core.PMCLONE
{
    public enum e_StatsDeviceModel : byte
    {
        UNKNOWN = 0,
        K8 = 1,
        K9 = 2,
        K0 = 3,
        K2 = 4,
        K6 = 5,
        K1 = 6,
        PM4 = 7
    }
}
