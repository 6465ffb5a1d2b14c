/*
 * Supplies the K2 family's real-time report manager: settings and the visible-analysis count go to
 * the base class, and K2 report and string managers are built from the model.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Report;


namespace AASW08_Lib.Core.K2.Report
{
    public class K2RealTimeReportManager : RealTimeReportManager
    {
        public override e_AnalyzerType Family => e_AnalyzerType.K2;

        internal K2RealTimeReportManager(DEALER_ENUM? model, ReportSettings settings, int CountVisibleAnalysis) : base(settings, CountVisibleAnalysis)
        {
            _ReportManager = new K2ReportManager(model);
            reportStringsManager = new K2ReportStringsManager(model);
        }
    }
}
