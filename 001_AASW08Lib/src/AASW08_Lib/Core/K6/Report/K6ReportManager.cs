using System.Collections.Generic;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K6.Data.Analyzer;
using AASW08_Lib.Core.Report;

namespace AASW08_Lib.Core.K6.Report
{
    /// <summary>
    /// K6 record reports (named by ReportManager.Factory, the K6 real-time report and the K6 session manager).
    /// </summary>
    public class K6ReportManager : RecordReportManager
    {
        internal K6ReportManager(DEALER_ENUM? dealer) : base(dealer, e_AnalyzerType.K6)
        {
            reportStringsManager = new K6ReportStringsManager(dealer);
        }

        /// <summary>
        /// The average analysis of the samples of a record (stored as the record's average node).
        /// </summary>
        public static Analysis GetAVGAnalysis(List<MemorySlotSampleLib> samples) => AverageAnalysis(samples);

        protected override byte[] ReportsListGet(byte[] analysesListAll) => K6DataStructsFunctions.ReportsListGet(analysesListAll, out _);
    }
}
