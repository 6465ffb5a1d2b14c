/*
 * Months numbered from zero, RTC_GEN at 0 through RTC_DIC at 11; add one to get a 1-based month
 * number.
 */
namespace AASW08_Lib.Core.PMCLONE
{
    public enum e_RTC_MONTH : byte
    {
        RTC_GEN = 0,
        RTC_FEB,
        RTC_MAR,
        RTC_APR,
        RTC_MAY,
        RTC_JUN,
        RTC_JUL,
        RTC_AUG,
        RTC_SEP,
        RTC_OCT,
        RTC_NOV,
        RTC_DIC,
    }
}
