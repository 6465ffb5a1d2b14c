/*
 * Specializes the shared real-time report manager for the K0 analyzer family. It reports K0 as its
 * family and, on construction, installs K0 report and report-string managers built for the given
 * dealer, while the base class keeps the settings and page number.
 */
using System;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Report;

namespace AASW08_Lib.Core.K0.Report
{
    public class K0RealTimeReportManager : RealTimeReportManager
    {
        public override e_AnalyzerType Family
        {
            get
            {
                return e_AnalyzerType.K0;
            }
        }

        internal K0RealTimeReportManager(DEALER_ENUM? productDealer, ReportSettings settings, Int32 pageNo) :
            base(settings, pageNo)
        {
            this._ReportManager = new K0ReportManager(productDealer);
            this.reportStringsManager = new K0ReportStringsManager(productDealer);
        }
    }
}
