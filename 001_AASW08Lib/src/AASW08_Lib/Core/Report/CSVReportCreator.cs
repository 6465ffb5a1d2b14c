/*
 * Writes report data held in two-dimensional string matrices to CSV text files and returns the
 * paths it wrote. The public entry points pick a layout from the requested mode and the report
 * settings. They hand each report to a builder that fills a StringBuilder, then write it with
 * SaveCSV (replace) or AppendCSV (append). AddHeader and PrepareCSV_MSEXCEL emit header rows,
 * sample rows and plant measures, while PrepareCSV_PC turns each data column into one text line.
 * Every field is followed by settings.ReportDataSeparator, and the one shared instance is reached
 * through Instance.
 */
using mitevex.j1grpc;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace AASW08_Lib.Core.Report
{
    /// <summary>
    /// Class for creation of report in the form of CSV file or files.
    /// </summary>
    public class CSVReportCreator : IReportCreator
    {
        /// <summary>
        /// Placed between the date-row cell and the following row's cell in PrepareCSV_PC, so both
        /// land in one field.
        /// </summary>
        private const string DATE_TIME_SEPARATOR = "";
        /// <summary>
        /// Placed between a column-name cell and its unit cell when PrepareCSV_PC writes volatile
        /// column names.
        /// </summary>
        private const string NAME_VALUE_SEPARATOR = "";

        /// <summary>
        /// Constructor.
        /// </summary>
        private CSVReportCreator() { }

        // Singleton Pattern Implementation
        private static CSVReportCreator _instance;
        /// <summary>
        /// Getter for singleton pattern.
        /// </summary>
        public static CSVReportCreator Instance
        {
            // Creates the instance lazily on first access, and later reads return the same object;
            // the class has no instance fields, so all export state comes in through parameters.
            get
            {
                if (_instance == null)
                    _instance = new CSVReportCreator();
                return _instance;
            }
        }
        /// <summary>
        /// Saves the given list of <see cref="ReportData"/> in the form of CSV file or files.
        /// </summary>
        /// <param name="toExport">Data of the report to save. 
        /// In case of ADE_RT measures and ADE_GR data.</param>
        /// <param name="fullFilePath">Path where save the report.</param>
        /// <param name="settings">Report settings (also for header).</param>
        /// <param name="csvMode">The CSV Export type needed.</param>
        /// <returns>List of generated report paths.</returns>
        public List<string> ExportData(List<ReportData> toExport, string fullFilePath, ReportSettings settings, CSV_REPORT_TYPE_FORMAT csvMode)
        {
            // Only the MS_EXCEL branches add to this list. Callers get it back even after a caught
            // exception, and it then holds the paths written before the failure.
            List<string> generatedPaths = new List<string>();
            if (toExport == null)
            {
                return generatedPaths;
            }

            if (string.IsNullOrWhiteSpace(fullFilePath))
            {
                return generatedPaths;
            }

            try
            {
                // PC mode appends the first report's columns to the file without a header.
                // MS_EXCEL mode uses settings.CsvReportFlow to choose between the multi-report
                // writers and a single-report transposed layout. Any other mode writes nothing.
                switch (csvMode)
                {
                    case CSV_REPORT_TYPE_FORMAT.PC:
                        
                        // On an empty list or a missing data matrix this branch returns null
                        // rather than the empty list. On success it does not record the path, so
                        // PC mode hands back an empty list.
                        if (toExport is null ||
                            toExport.Count <= 0)
                            return null;

                        string[,] toSave = toExport[0]?.DataMatrix;

                        if (toSave is null)
                            return null;

                        StringBuilder sb2 = new StringBuilder();
                        // With isDate false, the label and unit columns are dropped unless
                        // VolatileColumnsNameCSV asks for the name column, and no header is
                        // written; AppendCSV adds to any existing file instead of replacing it.
                        PrepareCSV_PC(toExport[0], settings, sb2, false);
                        
                        AppendCSV(fullFilePath, sb2);
                        break;

                    case CSV_REPORT_TYPE_FORMAT.MS_EXCEL:

                        switch (settings.CsvReportFlow)
                        {
                            case CSV_REPORT_TYPE_FORMAT.MS_EXCEL:
                                // SPLIT_REPORT goes to ExportSplitData, which concatenates every
                                // report into one file; any other strategy goes to ExportAllData,
                                // which writes one file per report.
                                switch (settings.FileSplitStrategy)
                                {
                                    case AnalyzerReportFileCreationType.SPLIT_REPORT:
                                        ExportSplitData(toExport, fullFilePath, settings, ref generatedPaths);
                                        break;
                                    default:
                                        ExportAllData(toExport, fullFilePath, settings, ref generatedPaths);
                                        break;
                                }
                                break;
                            default:

                                // This layout handles exactly one report. With zero or several
                                // reports, a null data matrix or an empty path, it writes nothing
                                // and returns the list unchanged.
                                if (toExport.Count != 1 ||
                                    toExport[0].DataMatrix == null ||
                                    string.IsNullOrEmpty(fullFilePath))
                                    break;

                                // The old file is removed first because AppendCSV is used below.
                                // If deletion fails, the exception is swallowed and the new
                                // content is appended after the old.
                                try
                                {
                                    if (System.IO.File.Exists(fullFilePath))
                                    {
                                        System.IO.File.Delete(fullFilePath);
                                    }
                                }
                                catch { }

                                StringBuilder sb = new StringBuilder();
                                // The header and two blank lines come before the data only when a
                                // header matrix exists; the data is then written column by column
                                // with the label column included (isDate true).
                                if (toExport[0].HeaderMatrix != null)
                                {
                                    AddHeader(toExport[0].HeaderMatrix, sb, settings);
                                    sb.AppendLine();
                                    sb.AppendLine();
                                }
                                PrepareCSV_PC(toExport[0], settings, sb, true);

                                AppendCSV(fullFilePath, sb);
                                generatedPaths.Add(fullFilePath);

                                break;
                        }
                        break;
                    default:
                        break;
                }

            }
            catch (Exception ex)
            {
                // The exception's full text, stack trace included, goes into the log through
                // string.Format, and nothing is rethrown.
                Log_Error(string.Format("Unable to save {0} reports as CSV file {1} due to: {2}",
                    toExport?.Count, fullFilePath, ex));
            }
            return generatedPaths;
        }

        /// <summary>
        /// Saves the given list of QR code <see cref="ReportData"/> in the form of CSV files.
        /// </summary>
        /// <param name="toExport">Data of the report to save.</param>
        /// <param name="fullFilePath">Path where save the report.</param>
        /// <param name="settings">Report settings (also for header).</param>
        /// <param name="csvMode">The CSV Export type needed.</param>
        /// <returns>List of generated report paths.</returns>
        public List<string> ExportDataQr(List<ReportData> toExport, string fullFilePath, ReportSettings settings, CSV_REPORT_TYPE_FORMAT csvMode)
        {
            var generatedPaths = new List<string>();
            if (toExport is null)
            {
                return generatedPaths;
            }
            if(string.IsNullOrWhiteSpace(fullFilePath))
            {
                return generatedPaths;
            }
            try
            {
                // Only MS_EXCEL produces output, and every other mode returns an empty list. Any
                // exception escaping ExportDataQr_PC is discarded, leaving the paths already
                // recorded.
                switch(csvMode)
                {
                    case CSV_REPORT_TYPE_FORMAT.MS_EXCEL:
                        ExportDataQr_PC(toExport, fullFilePath, settings, ref generatedPaths);
                        break;
                    default:
                        break;
                }
            }catch
            {
              /* reporting things are not that critical */
            }
            return generatedPaths;
        }
        #region CSV Exporters calls
        /// <summary>
        /// Saves all the given reports one after the other in a single CSV file.
        /// </summary>
        /// <param name="toExport">The data to save</param>
        /// <param name="fullFilePath">The filepath to save file</param>
        /// <param name="settings">The settings to be used</param>
        /// <param name="generatedPaths">the list of generated file paths</param>
        private void ExportSplitData(List<ReportData> toExport, string fullFilePath, ReportSettings settings, ref List<string> generatedPaths)
        {
            string info_CSV_R_S = string.Format("{0} record(s) to save as CSV file(s) {1}.", toExport?.Count, fullFilePath);
            string tag_csv_r_s_pc = "CSV_R_S";
            string reportFilePath = fullFilePath;
            Log_Info(info_CSV_R_S, tag_csv_r_s_pc);
            // Nothing is written for a null or empty list or an empty path; the error is logged
            // with tag CSV_R_S and generatedPaths stays unchanged.
            if (toExport == null || toExport.Count == 0 || string.IsNullOrEmpty(fullFilePath))
            {
                Log_Error(string.Format("Unable to save {0} reports as CSV file {1}.",
                        toExport?.Count, fullFilePath), "CSV_R_S");
                return;
            }
            StringBuilder SB_csv = new StringBuilder();
            // With ReportAnalyzerTimestamp on, the file name gets a HHmmss_ddMMyy prefix. The
            // prefix comes from the single report's RecDate when there is one report, and from the
            // current time otherwise; for example, "report.csv" becomes "<stamp>_report.csv" in
            // the same directory.
            if (settings.ReportAnalyzerTimestamp)
            {
                /// In this case it's better to take FileName default out then compose it
                /// with time stamp then completely custom complete file path.
                if (toExport.Count == 1)
                {
                    reportFilePath = Path.Combine(Path.GetDirectoryName(reportFilePath), $"{toExport[0].RecDate.ToString("HHmmss_ddMMyy") }_{Path.GetFileName(reportFilePath)}");
                }
                else
                {
                    reportFilePath = Path.Combine(Path.GetDirectoryName(reportFilePath), $"{DateTime.Now.ToString("HHmmss_ddMMyy") }_{Path.GetFileName(reportFilePath)}");
                }
            }
            /// Delete the stream before writing on each export time
            try
            {
                // Removes any previous file at the final path. A failed delete is ignored here,
                // and SaveCSV rewrites the whole file with WriteAllText.
                if (System.IO.File.Exists(reportFilePath))
                {
                    System.IO.File.Delete(reportFilePath);
                }
            }
            catch { }
            foreach (var rD in toExport)
            {
                // A report with a null header or data matrix adds nothing here, because
                // PrepareCSV_MSEXCEL returns early, but it still gets the separator lines below.
                PrepareCSV_MSEXCEL(rD, settings, SB_csv);
                // Three blank lines separate consecutive reports. The test compares by reference
                // with the last list element, so nothing trails the final report, and an object
                // that is also the last element gets no separator at an earlier position either.
                if (toExport.Count > 1 && rD != toExport[toExport.Count - 1])
                {
                    SB_csv.AppendLine();
                    SB_csv.AppendLine();
                    SB_csv.AppendLine();
                }
            }
            SaveCSV(reportFilePath, SB_csv);
            generatedPaths.Add(reportFilePath);
        }

        /// <summary>
        /// Saves each of the given reports in its own CSV file.
        /// </summary>
        /// <param name="toExport">The data to save</param>
        /// <param name="fullFilePath">The filepath to save file</param>
        /// <param name="settings">The settings to be used</param>
        /// <param name="generatedPaths">the list of generated file paths</param>
        private void ExportAllData(List<ReportData> toExport, string fullFilePath, ReportSettings settings, ref List<string> generatedPaths)
        {
            string info_CSV_R_A = string.Format("{0} record(s) to save as CSV file {1}.", toExport?.Count, fullFilePath);
            string tag_csv_r_a = "CSV_R_A";
            Log_Info(info_CSV_R_A, tag_csv_r_a);
            // Same guard as in ExportSplitData, logged with tag CSV_R_A.
            if (toExport == null || toExport.Count == 0 || string.IsNullOrEmpty(fullFilePath))
            {
                Log_Error(string.Format("Unable to save {0} reports as CSV file {1}.",
                        toExport?.Count, fullFilePath), tag_csv_r_a);
                return;
            }
            string reportFilePath = fullFilePath;
            foreach (var rd in toExport)
            {
                // The path is rebuilt from fullFilePath on every pass, so the stamps and suffixes
                // of the previous report do not pile up.
                reportFilePath = fullFilePath;
                // A report lacking either matrix is logged and skipped: it gets no file and no
                // entry in generatedPaths, and the loop goes on.
                if (rd.HeaderMatrix == null || rd.DataMatrix == null)
                {
                    Log_Error(string.Format("Unable to save {0} reports as CSV file {1}. "
                                    + "Message: Given ReportData doesn't contain data.",
                        toExport?.Count, fullFilePath), tag_csv_r_a);
                    continue;
                }
                var sb = new StringBuilder();
                PrepareCSV_MSEXCEL(rd, settings, sb);
                var fileSuffix = "";
                // An ADE report with exactly one sample gets "_" plus the data-number-row cell
                // just after the unit column, which is the first sample column. For example, if
                // that cell holds "7", "out.csv" becomes "out_7.csv".
                if (rd.IsAde && rd.GetSamplesCount(settings.ReportExportAvgSample) == 1)
                {
                    fileSuffix = "_" + rd.DataMatrix[ReportData.DATA_NUMBER_ROW_INDEX, ReportData.MU_COLUMN_INDEX + 1];
                }
                if (settings.ReportAnalyzerTimestamp)
                {
                    // The prefix is the report's RecDate when there is one report; otherwise it is
                    // DateTime.Now, read again for each report, so files written across a second
                    // boundary can carry different prefixes.
                    if (toExport.Count == 1)
                    {
                        reportFilePath = Path.Combine(Path.GetDirectoryName(fullFilePath), $"{toExport[0].RecDate.ToString("HHmmss_ddMMyy") }_{Path.GetFileNameWithoutExtension(fullFilePath)}{fileSuffix}{Path.GetExtension(fullFilePath)}");
                    }
                    else
                    {
                        reportFilePath = Path.Combine(Path.GetDirectoryName(fullFilePath), $"{DateTime.Now.ToString("HHmmss_ddMMyy") }_{Path.GetFileNameWithoutExtension(fullFilePath)}{fileSuffix}{Path.GetExtension(fullFilePath)}");
                    }
                }
                // With several reports, each file also gets "_" plus its own RecDate as
                // HHmmss_ddMMyy before the extension. With two reports, no timestamp option and no
                // suffix, "out.csv" gives "out_<first RecDate>.csv" and "out_<second
                // RecDate>.csv"; two reports whose RecDate matches to the second get the same
                // name, and the later one overwrites the earlier.
                if (toExport.Count > 1)
                {
                    reportFilePath = Path.Combine(Path.GetDirectoryName(reportFilePath), $"{Path.GetFileNameWithoutExtension(reportFilePath) }_{rd.RecDate.ToString("HHmmss_ddMMyy")}{Path.GetExtension(reportFilePath)}");
                }
                SaveCSV(reportFilePath, sb);
                generatedPaths.Add(reportFilePath);
            }
        }


        /// <summary>
        /// Saves each of the given QR code reports in its own CSV file.
        /// </summary>
        /// <param name="toExport">The data to save</param>
        /// <param name="fullFilePath">The filepath to save file</param>
        /// <param name="settings">The settings to be used</param>
        /// <param name="generatedPaths">the list of generated file paths</param>
        private void ExportDataQr_PC(List<ReportData> toExport, string fullFilePath, ReportSettings settings, ref List<string> generatedPaths)
        {
            // Each QR report gets its own file: index 0 keeps the base name and later ones add "_"
            // and their index, so "qr.csv" yields "qr.csv", "qr_1.csv" and "qr_2.csv". With
            // ReportAnalyzerTimestamp, the current time as HHmmss_ddMMyy is prefixed.
            for (int i = 0; i < toExport.Count; i++)
            {
                var rd = toExport[i];
                var reportFilePath = fullFilePath;
                var fileSuffix = i > 0 ? $"_{i}" : "";
                if (settings.ReportAnalyzerTimestamp)
                {
                    reportFilePath = Path.Combine(Path.GetDirectoryName(fullFilePath), $"{DateTime.Now.ToString("HHmmss_ddMMyy") }_{Path.GetFileNameWithoutExtension(fullFilePath)}{fileSuffix}{Path.GetExtension(fullFilePath)}");
                }
                else
                {
                    reportFilePath = Path.Combine(Path.GetDirectoryName(fullFilePath), $"{Path.GetFileNameWithoutExtension(fullFilePath)}{fileSuffix}{Path.GetExtension(fullFilePath)}");
                }
                // Failures are caught per report, logged with tag RptEx_Qr, and the loop moves on;
                // a path is added only after SaveCSV returns.
                try
                {
                    var separator = settings.ReportDataSeparator;
                    StringBuilder sb = new StringBuilder();

                    if (rd.HeaderMatrix != null)
                    {
                        // Header rows are written as three blocks, using the client, burner and
                        // operator index ranges from ReportData, with a blank line between blocks.
                        // Each line holds columns 1 and 2 with every separator occurrence
                        // stripped, so a value cannot split into extra fields, and column 0 is not
                        // written.
                        for (int j = ReportData.QR_HEADER_CLIENT_START_INDEX; j < ReportData.QR_HEADER_BURNER_START_INDEX; j++)
                        {
                            var line = $"{rd.HeaderMatrix[j, 1].Replace(separator, "")}{separator}{rd.HeaderMatrix[j, 2].Replace(separator, "")}{separator}";
                            sb.AppendLine(line);
                        }
                        sb.AppendLine();
                        for (int j = ReportData.QR_HEADER_BURNER_START_INDEX; j < ReportData.QR_HEADER_OPERATOR_START_INDEX; j++)
                        {
                            var line = $"{rd.HeaderMatrix[j, 1].Replace(separator, "")}{separator}{rd.HeaderMatrix[j, 2].Replace(separator, "")}{separator}";
                            sb.AppendLine(line);
                        }
                        sb.AppendLine();
                        for (int j = ReportData.QR_HEADER_OPERATOR_START_INDEX; j < ReportData.QR_HEADER_ROWS_LENGTH; j++)
                        {
                            var line = $"{rd.HeaderMatrix[j, 1].Replace(separator, "")}{separator}{rd.HeaderMatrix[j, 2].Replace(separator, "")}{separator}";
                            sb.AppendLine(line);
                        }
                    }
                    if (rd.DataMatrix != null)
                    {
                        sb.AppendLine();
                        // Data rows follow a blank line. Only column 0 goes through CleanString;
                        // columns 1 and 2 are written as they are, and each field is followed by
                        // the separator.
                        for (int j = 0; j < rd.DataMatrix.GetLength(0); j++)
                        {
                            var text = CleanString(rd.DataMatrix[j, 0], separator);
                            var column1 = rd.DataMatrix[j, 1];
                            var column2 = rd.DataMatrix[j, 2];
                            var line = $"{text}{separator}{column1}{separator}{column2}{separator}";
                            sb.AppendLine(line);
                        }
                    }

                    SaveCSV(reportFilePath, sb);
                    generatedPaths.Add(reportFilePath);

                }
                catch (Exception e)
                {
                    Logger.E("Error during qr code CSV generation.", e, "RptEx_Qr");
                }
            }
        }


        #endregion
        #region CSV Prepare
        /// <summary>
        /// Prepares the <see cref="ReportData"/> to save as CSV report, one line per data column.
        /// </summary>
        /// <param name="toSave">Data to save.</param>
        /// <param name="settings">Report settings (layout, what to save, etc..).</param>
        /// <param name="csv">csv0rows that needed to be save</param>
        /// <param name="isDate">True to write the label column too.</param>
        private void PrepareCSV_PC(ReportData toSave, ReportSettings settings, StringBuilder csv, bool isDate)
        {
            var rSeparator = settings.ReportDataSeparator;
            // Transposes the data matrix: each column j becomes one output line and each row i one
            // field in it. Columns up to MU_COLUMN_INDEX are filtered by isDate and
            // VolatileColumnsNameCSV, while later columns are always written in full.
            for (int j = ReportData.LABEL_COLUMN_INDEX; j < toSave.DataMatrix.GetLength(1); j++)
            {
                var line = "";
                for (int i = 0; i < toSave.DataMatrix.GetLength(0); i++)
                {
                    int column = j;
                    if (j <= ReportData.MU_COLUMN_INDEX)
                    {
                        // With isDate true, only the label and unit columns survive among the
                        // leading columns; any column strictly between them yields an empty line,
                        // which is dropped below.
                        if (isDate)
                        {
                            if (j != ReportData.LABEL_COLUMN_INDEX && j != ReportData.MU_COLUMN_INDEX)
                                continue;
                        }
                        else
                        {
                            // With isDate false, the leading columns are skipped except the unit
                            // column when VolatileColumnsNameCSV is set. A non-empty unit cell is
                            // written as the cell to its left, NAME_VALUE_SEPARATOR and the unit;
                            // an empty unit cell falls back to the left cell alone.
                            if (j != ReportData.MU_COLUMN_INDEX || !settings.VolatileColumnsNameCSV)
                                continue;
                            if (!string.IsNullOrEmpty(toSave.DataMatrix[i, j]))
                            {
                                line += toSave.DataMatrix[i, j - 1] + NAME_VALUE_SEPARATOR + toSave.DataMatrix[i, j] + rSeparator;
                                continue;
                            }
                            column = j - 1;
                        }
                    }
                    // The date row is merged with the row after it: both cells go into one field
                    // joined by DATE_TIME_SEPARATOR, and i is advanced so the next row is not
                    // written twice. When the date row is the last row, it is written alone.
                    if (i == ReportData.DATA_DATE_ROW_INDEX && toSave.DataMatrix.GetLength(0) > i + 1)
                    {
                        line += toSave.DataMatrix[i, column] + DATE_TIME_SEPARATOR;
                        i++;
                    }
                    line += toSave.DataMatrix[i, column] + rSeparator;
                }
                // A line whose fields were all skipped stays empty and is not appended, so
                // filtered columns leave no blank lines.
                if (!string.IsNullOrEmpty(line))
                    csv.AppendLine(line);
            }
        }
        #region AddHeaderCompleted
        /// <summary>
        /// Adds the header section in the CSV content.
        /// </summary>
        /// <param name="_headerMatrix">Header matrix.</param>
        /// <param name="_csv">StringBuilder of the CSV that needs to be update.</param>
        /// <param name="settings">Report settings (also for header).</param>
        private static void AddHeader(string[,] _headerMatrix, StringBuilder _csv, ReportSettings settings)
        {
            var rSeparator = settings.ReportDataSeparator;
            // Rows up to HEADER_SERIAL_NUMBER_ROW_INDEX count as analyzer data and the rest as
            // plant data; each group is written only when its setting is on.
            for (int i = 0; i < _headerMatrix.GetLength(0); i++)
            {
                if (i <= ReportData.HEADER_SERIAL_NUMBER_ROW_INDEX)
                {
                    if (!settings.ReportAnalyzerExportAnalyzerData)
                    {
                        continue;
                    }
                }
                else
                {
                    if (!settings.ReportAnalyzerExportPlantData)
                    {
                        continue;
                    }
                }
                var line = "";
                // Every row yields exactly three fields: label, unit and the value in the column
                // after the unit. An empty field is kept where the label or unit is missing, so
                // columns stay aligned; for example, label "Serial", no unit, value "123" and
                // separator ";" give "Serial;;123;".
                if (!string.IsNullOrEmpty(_headerMatrix[i, ReportData.LABEL_COLUMN_INDEX]))
                {
                    line += _headerMatrix[i, ReportData.LABEL_COLUMN_INDEX] + rSeparator;
                }
                else
                {
                    line += rSeparator;
                }
                if (!string.IsNullOrEmpty(_headerMatrix[i, ReportData.MU_COLUMN_INDEX]))
                {
                    line += _headerMatrix[i, ReportData.MU_COLUMN_INDEX] + rSeparator + _headerMatrix[i, ReportData.MU_COLUMN_INDEX + 1] + rSeparator;
                }
                else
                {
                    line += rSeparator + _headerMatrix[i, ReportData.MU_COLUMN_INDEX + 1] + rSeparator;
                }
                _csv.AppendLine(line);
            }
        }
        #endregion

        /// <summary>
        /// Prepares the <see cref="ReportData"/> to save as CSV report with header, samples and plant measures.
        /// </summary>
        /// <param name="toSave">Data to save.</param>
        /// <param name="settings">Report settings (layout, what to save, etc..).</param>
        /// <param name="csv">StringBuilder of the CSV that needs to be update.</param>
        private void PrepareCSV_MSEXCEL(ReportData toSave, ReportSettings settings, StringBuilder csv)
        {
            // Any null input writes nothing, so the target file gets no content for this report.
            if (toSave is null)
                return;
            if (toSave.HeaderMatrix is null)
                return;
            if (toSave.DataMatrix is null)
                return;
            if (csv is null)
                return;
            var rSeparator = settings.ReportDataSeparator;
            AddHeader(toSave.HeaderMatrix, csv, settings);
            // The two blank lines before the samples depend only on whether a header section is
            // enabled in the settings, not on whether AddHeader actually produced rows.
            if (settings.ReportAnalyzerExportSamples)
            {
                // min is the sample count for the chosen averaging, and each data row is written
                // from column LABEL_COLUMN_INDEX through MU_COLUMN_INDEX + min. For example, min 3
                // adds three sample columns after the unit, and a count of zero skips the sample
                // block.
                var min = toSave.GetSamplesCount(settings.ReportExportAvgSample);
                if (min > 0)
                {
                    if (settings.ReportAnalyzerExportAnalyzerData ||
                        settings.ReportAnalyzerExportPlantData)
                    {
                        csv.AppendLine();
                        csv.AppendLine();
                    }
                    for (int i = 0; i < toSave.DataMatrix.GetLength(0); i++)
                    {
                        var line = "";
                        for (int j = ReportData.LABEL_COLUMN_INDEX; j < ReportData.MU_COLUMN_INDEX + 1 + min; j++)
                        {
                            line += toSave.DataMatrix[i, j] + rSeparator;
                        }
                        csv.AppendLine(line);
                    }
                }
            }
            if (settings.ReportAnalyzerExportPlantMeasures &&
                toSave.PlantMeasures != null &&
                toSave.PlantMeasures.Count > 0)
            {
                if (settings.ReportAnalyzerExportAnalyzerData ||
                    settings.ReportAnalyzerExportPlantData ||
                    settings.ReportAnalyzerExportSamples)
                {
                    csv.AppendLine();
                    csv.AppendLine();
                }
                // Each plant-measure matrix uses the header's three-field layout and skips rows
                // with an empty label. A single blank line separates matrices, decided by
                // reference comparison with the last one.
                foreach (var pM in toSave.PlantMeasures)
                {
                    for (int i = 0; i < pM.GetLength(0); i++)
                    {
                        var line = "";
                        if (string.IsNullOrEmpty(pM[i, ReportData.LABEL_COLUMN_INDEX]))
                            continue;
                        line += pM[i, ReportData.LABEL_COLUMN_INDEX] + rSeparator;
                        if (!string.IsNullOrEmpty(pM[i, ReportData.MU_COLUMN_INDEX]))
                        {
                            line += pM[i, ReportData.MU_COLUMN_INDEX] + rSeparator + pM[i, ReportData.MU_COLUMN_INDEX + 1] + rSeparator;
                        }
                        else
                        {
                            line += rSeparator + pM[i, ReportData.MU_COLUMN_INDEX + 1] + rSeparator;
                        }
                        csv.AppendLine(line);
                    }
                    if (pM != toSave.PlantMeasures[toSave.PlantMeasures.Count - 1])
                        csv.AppendLine();
                }
            }
        }
        #endregion
        #region Utility
        /// <summary>
        /// Writes the whole buffer as UTF-8, replacing any existing file; a failed delete is
        /// ignored because WriteAllText overwrites anyway. An empty path or null buffer writes
        /// nothing, and write errors propagate to the caller.
        /// </summary>
        private void SaveCSV(string _filePath, StringBuilder _csv)
        {
            if (!string.IsNullOrEmpty(_filePath))
            {
                if (_csv != null)
                {
                    if (System.IO.File.Exists(_filePath))
                    {
                        try
                        {
                            System.IO.File.Delete(_filePath);
                        }
                        catch { }
                    }
                    System.IO.File.WriteAllText(_filePath, _csv.ToString(), Encoding.UTF8);
                }
            }
        }
        /// <summary>
        /// Adds the buffer to the end of the file as UTF-8, creating the file if it is absent. An
        /// empty path or null buffer does nothing.
        /// </summary>
        private void AppendCSV(string _filePath, StringBuilder _csv)
        {
            if (!string.IsNullOrEmpty(_filePath))
            {
                if (_csv != null)
                {
                    System.IO.File.AppendAllText(_filePath, _csv.ToString(), Encoding.UTF8);
                }
            }
        }
        /// <summary>
        /// Removes line feeds and every occurrence of the separator, then trims, so the text fits
        /// in one CSV field. A null text throws, which ExportDataQr_PC catches and logs for that
        /// report.
        /// </summary>
        private string CleanString(string text, string separator)
        {

            text = text.Replace("\n", "");
            text = text.Replace(separator, "");
            text = text.Trim();
            return text;
        }
        /// <summary>
        /// When no tag is passed, CallerMemberName fills in the calling method's name, so messages
        /// read like "ExportAllData: ..."; callers such as ExportSplitData also pass explicit tags.
        /// </summary>
        private void Log_Info(string _msg, [CallerMemberName] string _tag = "RC_CSV_I")
        {
            Logger.I($"{_tag}: {_msg}", "Export_CSV");
        }
        /// <summary>
        /// Tags messages the same way as Log_Info, but logs without an exception object and under
        /// the Export_CSV_E category.
        /// </summary>
        private void Log_Error(string _msg, [CallerMemberName] string _tag = "RC_CSV_E")
        {
            Logger.E($"{_tag}: {_msg}", null, "Export_CSV_E");
        }
        #endregion
    }
}
