/*
 * Hour format as a byte: 0 for 24-hour, 1 for 12-hour.
 */
namespace AASW08_Lib.Core.PMCLONE
{
    public enum e_RTC_HOUR : byte
    {
        RTC_H24 = 0,
        RTC_H12 = 1
    }
}
