using System.Collections.Generic;

namespace AASW08_Lib.Core.Report
{
    /// <summary>
    /// A report file writer (CSV, XML here; PDF and AdE in the program).
    /// The program calls it with three arguments: the export mode then is <see cref="CSV_REPORT_TYPE_FORMAT.DEFAULT"/>.
    /// </summary>
    public interface IReportCreator
    {
        /// <summary>
        /// Saves the given reports; returns the paths of the files written.
        /// </summary>
        List<string> ExportData(List<ReportData> toExport, string fullFilePath, ReportSettings settings, CSV_REPORT_TYPE_FORMAT csvMode = CSV_REPORT_TYPE_FORMAT.DEFAULT);

        /// <summary>
        /// Saves the given QR code reports; returns the paths of the files written.
        /// </summary>
        List<string> ExportDataQr(List<ReportData> toExport, string fullFilePath, ReportSettings settings, CSV_REPORT_TYPE_FORMAT csvMode = CSV_REPORT_TYPE_FORMAT.DEFAULT);
    }
}
