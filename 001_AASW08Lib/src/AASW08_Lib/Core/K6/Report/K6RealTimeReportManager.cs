/*
 * Creates the K6 flavour of the real-time report manager. Its constructor hands settings and page
 * format to the base class, then builds the dealer-specific report and strings managers.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Report;

namespace AASW08_Lib.Core.K6.Report
{
    public class K6RealTimeReportManager : RealTimeReportManager
    {
        public override e_AnalyzerType Family => e_AnalyzerType.K6;


        internal K6RealTimeReportManager(DEALER_ENUM? dealer, ReportSettings settings, int formatPage) : base(settings, formatPage)
        {
            _ReportManager = new K6ReportManager(dealer);
            reportStringsManager = new K6ReportStringsManager(dealer);
        }
    }
}
