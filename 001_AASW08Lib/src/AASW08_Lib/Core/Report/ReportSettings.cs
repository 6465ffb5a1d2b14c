namespace AASW08_Lib.Core.Report
{
    /// <summary>
    /// Export settings of the CSV / XML reports.
    /// </summary>
    public partial class ReportSettings
    {
    }
}
