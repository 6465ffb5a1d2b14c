/*
 * Builds the J1 real-time report manager. The base class takes the report settings and the sample
 * memory limit, and the J1 report manager and J1 strings manager are both created for the same
 * country.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K1.Data.Analyzer;
using AASW08_Lib.Core.Report;
using MITEVEX.J1Comm.Data;
using mitevex.j1grpc;
using MITEVEX.J1Comm.Extensions;
using Google.Protobuf.Collections;
using MITEVEX.Lang.Core;

namespace MITEVEX.J1Comm.Report
{
    public class J1RealTimeReportManager : RealTimeReportManager
    {
        public override e_AnalyzerType Family => e_AnalyzerType.J1;

        public J1RealTimeReportManager(J1Country country, ReportSettings settings, int samplesLimitMemory) : base(settings, samplesLimitMemory)
        {
            _ReportManager = new J1ReportManager(country);
            reportStringsManager = new J1ReportStringsManager(country);
        }               
    }   
}
