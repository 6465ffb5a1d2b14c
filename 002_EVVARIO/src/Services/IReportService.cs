/*
 * Generates a report of memory slots at a given path and format, also passing out its MIME type.
 */
using AASW08_Lib.Core.Report;
using EVVARIO.Models;
using System.Collections.Generic;

namespace EVVARIO.Services {
  public interface IReportService {
    string GenerateReport(List<TabCustomer> memorySlots, string completePath, AnalyzerReportType reportFormat,
      ReportSettings repSet, out string mime);
  }

}
