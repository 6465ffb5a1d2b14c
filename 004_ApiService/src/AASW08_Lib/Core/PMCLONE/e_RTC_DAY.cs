/*
 * Byte switch with two values: RTC_YEAR is 0 and RTC_DAY is 1.
 */
namespace AASW08_Lib.Core.PMCLONE
{
    public enum e_RTC_DAY : byte
    {
        RTC_YEAR = 0,
        RTC_DAY = 1
    }
}
