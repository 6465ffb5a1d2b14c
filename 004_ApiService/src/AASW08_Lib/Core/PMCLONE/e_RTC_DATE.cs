/*
 * Date format choice stored as a byte: EU is 0, USA is 1.
 */
namespace AASW08_Lib.Core.PMCLONE
{
    public enum e_RTC_DATE : byte
    {
        RTC_EU = 0,
        RTC_USA = 1
    }
}
