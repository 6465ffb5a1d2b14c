using System.Collections.Generic;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K2.Data.Analyzer;
using AASW08_Lib.Core.Report;

namespace AASW08_Lib.Core.K2.Report
{
    /// <summary>
    /// K2 record reports (named by ReportManager.Factory, the K2 real-time report and the K2 session manager).
    /// </summary>
    public class K2ReportManager : RecordReportManager
    {
        internal K2ReportManager(DEALER_ENUM? dealer) : base(dealer, e_AnalyzerType.K2)
        {
            reportStringsManager = new K2ReportStringsManager(dealer);
        }

        /// <summary>
        /// The average analysis of the samples of a record (stored as the record's average node).
        /// </summary>
        public static Analysis GetAVGAnalysis(List<MemorySlotSampleLib> samples) => AverageAnalysis(samples);

        protected override byte[] ReportsListGet(byte[] analysesListAll) => K2DataStructsFunctions.ReportsListGet(analysesListAll, out _);
    }
}
