/*
 * Weekday codes numbered from RTC_SA at 0 through RTC_FR at 6.
 */
namespace AASW08_Lib.Core.PMCLONE
{
    public enum e_RTC_DAY_NAME : byte
    {
        RTC_SA = 0,
        RTC_SU,
        RTC_MO,
        RTC_TU,
        RTC_WE,
        RTC_TH,
        RTC_FR,
    }
}
