/*
 * Two ordering keys, Name (0) and Date (1).
 */
namespace SYBENO.DesignData
{
    public enum e_AnalysisArchiveOrder
    {
        Name = 0,
        Date = 1,
    }
}
