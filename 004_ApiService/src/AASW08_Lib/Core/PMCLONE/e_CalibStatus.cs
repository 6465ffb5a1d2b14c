/*
 * Calibration result as a byte: 0 is OK, 1 is not OK, 0xFF is invalid.
 */
namespace AASW08_Lib.Core.PMCLONE
{
    public enum e_CalibStatus : byte
    {
        CALIB_STATUS_OK = 0,
        CALIB_STATUS_NOK = 1,
        CALIB_STATUS_INVALID = 0xFF
    }
}
