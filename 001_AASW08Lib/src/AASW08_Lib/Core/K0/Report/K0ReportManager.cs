using System.Collections.Generic;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K0.Data.Analyzer;
using AASW08_Lib.Core.Report;

namespace AASW08_Lib.Core.K0.Report
{
    /// <summary>
    /// K0 record reports (named by ReportManager.Factory, the K0 real-time report and the K0 session manager).
    /// </summary>
    public class K0ReportManager : RecordReportManager
    {
        internal K0ReportManager(DEALER_ENUM? dealer) : base(dealer, e_AnalyzerType.K0)
        {
            reportStringsManager = new K0ReportStringsManager(dealer);
        }

        /// <summary>
        /// The average analysis of the samples of a record (stored as the record's average node).
        /// </summary>
        public static Analysis GetAVGAnalysis(List<MemorySlotSampleLib> samples) => AverageAnalysis(samples);

        protected override byte[] ReportsListGet(byte[] analysesListAll) => K0DataStructsFunctions.ReportsListGet(analysesListAll, out _);
    }
}
