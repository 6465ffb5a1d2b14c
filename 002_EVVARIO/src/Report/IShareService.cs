/*
 * Shares a list of TabCustomer memories as a report, using the chosen format and report settings.
 */
using AASW08_Lib.Core.Report;
using EVVARIO.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EVVARIO.Report {
  public interface IShareService {
    Task<int> ShareReportAsync(List<TabCustomer> memories, AnalyzerReportType reportFormat, ReportSettings reportSettings);
  }
}
