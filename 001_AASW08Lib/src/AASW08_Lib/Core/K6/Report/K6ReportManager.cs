using System.Collections.Generic;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K1.Data.Analyzer;
using AASW08_Lib.Core.Report;
using mitevex.j1grpc;

namespace AASW08_Lib.Core.K6.Report
{
    public class K6ReportManager : ReportManager
    {
        internal K6ReportManager(DEALER_ENUM? dealer) : base(dealer, e_AnalyzerType.K6)
        {
            reportStringsManager = new K6ReportStringsManager(dealer);
        }

        protected override ReportData BindReportData(MemorySlotLib record, byte[] analysesList, string model, string serialNum, List<SensorLib> sensors, Configuration5 cfg5,
            FuelLib fuel, byte altitudeMu, ANALYSIS_AVAIL_ENUM fraAnalysisAvailable, bool H2, K1AnalyzerData k1Adata, string recordNotes,
            Dictionary<uint, string> notes1based, IEnumerable<AnalysisDataElement> j1MeasList = null)
        {
            return null;
        }
    }
}
