/*
 * This is the K1 real-time report manager: after the base constructor runs, it installs K1 report
 * and string managers built for the same dealer.
 */
using AASW08_Lib.Core;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K1;
using AASW08_Lib.Core.K1.Data.Analyzer;
using AASW08_Lib.Core.Report;
using MITEVEX.Lang.Core;
using mitevex.j1grpc;

namespace AASW08_Lib.Core.K1.Report {
	public class K1RealTimeReportManager : RealTimeReportManager {
		public override e_AnalyzerType Family => e_AnalyzerType.K1;

		internal K1RealTimeReportManager(DEALER_ENUM? dealer, ReportSettings settings, int newDate) : base(settings, newDate) {
			_ReportManager = new K1ReportManager(dealer);
			reportStringsManager = new K1ReportStringsManager(dealer);
		}
	}
}
