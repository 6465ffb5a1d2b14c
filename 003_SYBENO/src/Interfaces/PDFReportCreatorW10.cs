/*
 * Turns a list of ReportData records into PDF files with MigraDocCore and PdfSharpCore. ExportData
 * first rewrites every cell of each record's data and plant-measure matrices through
 * ReportStringsManager.ReduceFontWindows. It then uses settings.FileSplitStrategy to write either
 * one combined file or one file per record. Both export paths build a MigraDoc Document through
 * LoadReportFile, render it with Unicode text and save it, collecting the saved paths for the
 * caller. LoadReportFile adds one section per record and appends to document.LastSection in a
 * fixed order: banner and page-number footer, analyzer and plant header tables, one sample table
 * per data page, then the plant measure tables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using AASW08_Lib.Core.Report;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using PdfSharpCore.Utils;
using SixLabors.ImageSharp.PixelFormats;
using Application = System.Windows.Application;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;

namespace SYBENO.Interfaces
{
    /// <summary>
    /// Pdf report creator for Win10 (migradoc)
    /// </summary>
    public partial class PDFReportCreatorW10 : IReportCreator
    {
        /// <summary>
        /// Created lazily by the Instance getter on first access and reused for every later export.
        /// </summary>
        private static PDFReportCreatorW10 m_Instance;

        // sample columns per data page
        private static int SAMPLE_COLUMNS_PER_PAGE = 4;
        // header col formatter
        private static int COLUMNS_PER_PAGE = 6;

        /// <summary>
        /// Run length at which BreakStringForColumns forces a line break inside a run of characters
        /// with no space.
        /// </summary>
        private static int MAX_LINE_LENGTH = 12;

        public static PDFReportCreatorW10 Instance
        {
            get
            {
                // The first access creates the instance, and every later access returns that same
                // object.
                if (m_Instance == null)
                {
                    m_Instance = new PDFReportCreatorW10();
                }

                return m_Instance;
            }
        }

        /// <summary>
        /// Returns the paths of the files actually written. A null list or a blank path gives an
        /// empty list, and any exception is logged and swallowed, so the caller may get back only
        /// some paths.
        /// </summary>
        public List<string> ExportData(List<ReportData> toExport, string fullFilePath, ReportSettings settings,
            CSV_REPORT_TYPE_FORMAT csvMode)
        {
            List<string> exportResult = new List<string>();

            if (toExport == null)
            {
                return exportResult;
            }

            if (string.IsNullOrWhiteSpace(fullFilePath))
            {
                return exportResult;
            }

            try
            {
                var stopWatchReport = Stopwatch.StartNew();

                // Array cells are assigned in place, so the caller's ReportData matrices stay
                // converted after this call returns.
                foreach (var reportData in toExport)
                {
                    // fix strange char for single step
                    for (int i = 0; i < reportData.DataMatrix.GetLength(0); i++)
                    {
                        for (int j = 0; j < reportData.DataMatrix.GetLength(1); j++)
                        {
                            reportData.DataMatrix[i, j] =
                                ReportStringsManager.ReduceFontWindows(reportData.DataMatrix[i, j]);
                        }
                    }

                    foreach (var plantMeasure in reportData.PlantMeasures)
                    {
                        for (int i = 0; i < plantMeasure.GetLength(0); i++)
                        {
                            for (int j = 0; j < plantMeasure.GetLength(1); j++)
                            {
                                plantMeasure[i, j] = ReportStringsManager.ReduceFontWindows(plantMeasure[i, j]);
                            }
                        }
                    }
                }

                // The timing covers only the character conversion pass, not the rendering.
                stopWatchReport.Stop();
                Logger.D(string.Format("{0}ms [{1}]", stopWatchReport.ElapsedMilliseconds, fullFilePath));

                // Any strategy other than SINGLE goes to the one-file-per-record export.
                if (settings.FileSplitStrategy == AnalyzerReportFileCreationType.SINGLE)
                {
                    ExportSingleReport(toExport, fullFilePath, settings, ref exportResult);
                }
                else
                {
                    ExportMultipleReports(toExport, fullFilePath, settings, ref exportResult);
                }
            }
            catch (Exception ex)
            {
                Logger.E($"ERROR on exporting data ", ex);
            }

            return exportResult;
        }

        public List<string> ExportDataQr(List<ReportData> toExport, string fullFilePath, ReportSettings settings,
            CSV_REPORT_TYPE_FORMAT csvMode)
        {
            // Same behaviour as ExportData with the same arguments.
            return ExportData(toExport, fullFilePath, settings, csvMode);
        }

        /// <summary>
        /// Export a single report for multiple data input
        /// </summary>
        /// <param name="toExport"></param>
        /// <param name="fullFilePath"></param>
        private void ExportSingleReport(List<ReportData> toExport, string fullFilePath, ReportSettings settings,
            ref List<string> exportResult)
        {
            string debugInfFrom =
                $"[Report:E{toExport?.Count}] [\"{fullFilePath}\"]";
            string debugInfTag = $"RPT_Single";

            this.LogInfo(debugInfFrom, debugInfTag);

            // These checks repeat ExportData's checks so the method also guards itself; an empty
            // list returns here without writing a file.
            if (toExport == null || toExport.Count == 0 || string.IsNullOrEmpty(fullFilePath))
            {
                this.LogError(
                    $"[Report:E{toExport?.Count}] [\"{fullFilePath}\"]" +
                    $" empty or null input parameters",
                    debugInfTag);

                return;
            }


            // The timestamp prefix comes from the record's RecDate when there is exactly one
            // record, and otherwise from the current clock. For example, "report.pdf" becomes
            // "<yyyyMMdd-HHmmss>-report.pdf" in the same folder.
            if (settings.ReportAnalyzerTimestamp)
            {
                if (toExport.Count == 1)
                {
                    var analyzerPath = Path.GetDirectoryName(fullFilePath);
                    var timestampStr = toExport[0].RecDate.ToString("yyyyMMdd-HHmmss");
                    fullFilePath = Path.Combine(analyzerPath, $"{timestampStr}-{Path.GetFileName(fullFilePath)}");
                }
                else
                {
                    var analyzerPath = Path.GetDirectoryName(fullFilePath);
                    var timestampStr = DateTime.Now.ToString("yyyyMMdd-HHmmss");
                    fullFilePath = Path.Combine(analyzerPath, $"{timestampStr}-{Path.GetFileName(fullFilePath)}");
                }
            }

            this.LogInfo(
                $"[Report:E{toExport?.Count}] for file \"{fullFilePath}\"",
                debugInfTag);

            // An existing file at the final path is deleted first, so the export overwrites it
            // rather than failing.
            if (File.Exists(fullFilePath))
            {
                this.LogError(
                    $"[Report:E{toExport?.Count}] [\"{fullFilePath}\"] exist! Deleting..",
                    debugInfTag);
                File.Delete(fullFilePath);
            }

            // All records share this one document, and each LoadReportFile call adds its own
            // section, so every record starts on a new page of the same PDF.
            Document document = new Document();

            for (int i = 0; i < toExport.Count; i++)
            {
                this.LoadReportFile(document, toExport[i], settings);
            }

            document.UseCmykColor = true;
            
            const bool unicode = true;
            // The Unicode flag makes the renderer encode text as Unicode, so characters outside
            // the basic Latin set are written to the PDF.
            PdfDocumentRenderer pdfRenderer = new PdfDocumentRenderer(unicode) {Document = document};

            // RenderDocument must run before PdfDocument is read; Save then writes the rendered
            // pages to the path chosen above.
            pdfRenderer.RenderDocument();
            // Save the document...
            pdfRenderer.PdfDocument.Save(fullFilePath);


            // The path is added only after a successful save; an exception here reaches
            // ExportData's catch, and the path is left out.
            exportResult.Add(fullFilePath);
        }

        /// <summary>
        /// Export multiple report for multiple data input. Export single reports for each ReportData instance
        /// </summary>
        /// <param name="toExport"></param>
        /// <param name="fullFilePath"></param>
        private void ExportMultipleReports(List<ReportData> toExport, string fullFilePath, ReportSettings settings,
            ref List<string> exportResult)
        {
            string debugInfFrom =
                $"[Report:E{toExport?.Count}] [\"{fullFilePath}\"]";
            string debugInfTag = $"RPT_Multi";

            this.LogInfo(debugInfFrom, debugInfTag);

            if (toExport == null || toExport.Count == 0 || string.IsNullOrEmpty(fullFilePath))
            {
                this.LogError(
                    $"[Report:E{toExport?.Count}] [\"{fullFilePath}\"]" +
                    $" No records to export (skipping export)",
                    debugInfTag);

                return;
            }

            // With a single record and no timestamp setting, neither naming branch runs, so the
            // file is written exactly at fullFilePath.
            string tmpPath = fullFilePath;

            foreach (var reportData in toExport)
            {
                try
                {
                    // Counts the sample columns that follow the unit column; the extra name part
                    // is added only when an ADE record has exactly one such column.
                    int acceptedEntries = reportData.DataMatrix.GetLength(1) -
                                          (ReportData.MU_COLUMN_INDEX + 1);

                    string differenceStr = "";

                    // With several records and no timestamp, the name becomes
                    // "<name>_<Recnumber>[_<value>].pdf", where value is the DATA_NUMBER_ROW_INDEX
                    // cell of that single sample column. The extension is always ".pdf", whatever
                    // the original one was.
                    if (toExport.Count > 1 && !settings.ReportAnalyzerTimestamp)
                    {
                        if (reportData.IsAde && acceptedEntries == 1)
                        {
                            differenceStr = "_" + reportData.DataMatrix[ReportData.DATA_NUMBER_ROW_INDEX,
                                                  (ReportData.MU_COLUMN_INDEX + 1)];
                        }

                        tmpPath =
                            Path.Combine(Path.GetDirectoryName(fullFilePath),
                                Path.GetFileNameWithoutExtension(fullFilePath) + "_" + reportData.Recnumber.ToString() +
                                differenceStr + ".pdf");
                    }
                    else if (settings.ReportAnalyzerTimestamp)
                    {
                        if (reportData.IsAde && acceptedEntries == 1)
                        {
                            differenceStr = reportData.DataMatrix[ReportData.DATA_NUMBER_ROW_INDEX,
                                                (ReportData.MU_COLUMN_INDEX + 1)] + "_";
                        }

                        var timestampStr = reportData.RecDate.ToString("yyyyMMdd-HHmmss");
                        tmpPath = Path.Combine(Path.GetDirectoryName(fullFilePath),
                            $"{timestampStr}_{differenceStr}{Path.GetFileName(fullFilePath)}");
                    }

                    // Like the single export, an existing file is deleted so the new one replaces
                    // it.
                    if (File.Exists(tmpPath))
                    {
                        File.Delete(tmpPath);
                    }

                    // Each record gets its own document and renderer, so nothing from an earlier
                    // record leaks into the next file.
                    Document document = new Document();
                    this.LoadReportFile(document, reportData, settings);

                    document.UseCmykColor = true;

                    const bool unicode = true;
                    PdfDocumentRenderer pdfRenderer =
                        new PdfDocumentRenderer(unicode) {Document = document};

                    pdfRenderer.RenderDocument();
                    // Save the document...
                    pdfRenderer.PdfDocument.Save(tmpPath);

                    exportResult.Add(tmpPath);
                }
                catch (Exception ex)
                {
                    this.LogError(
                        $"[Report:E{toExport?.Count}] [\"{fullFilePath}\"]" +
                        $" Exception {ex}",
                        debugInfTag);
                }
            }
        }

        #region PDF_Creator

        /// <summary>
        /// Delegating method to realize MigraDoc Document Object Model of the report with measures
        /// </summary>
        /// <param name="document"></param>
        /// <param name="reportData"></param>
        private void LoadReportFile(Document document, ReportData reportData, ReportSettings settings)
        {
            // On missing input, the method returns without adding a section, so in a combined
            // export that record contributes no pages.
            if (document == null || reportData == null || reportData.HeaderMatrix == null ||
                reportData.DataMatrix == null)
            {
                return;
            }

            int numPages = this.CalculateNumPages(reportData.DataMatrix.GetLength(1), settings);

            // Margins are numeric MigraDoc units, which are points; the 90-point top margin leaves
            // room for the banner placed above the margin by CreateBanner.
            Section section = document.AddSection();
            section.PageSetup.TopMargin = 90;
            section.PageSetup.LeftMargin = 40;
            section.PageSetup.RightMargin = 40;

            // The banner and page numbers live in the section's primary header and footer, so they
            // repeat on every page of this record.
            this.CreateBanner(section, settings);
            this.AddPageNumbers(document, section);

            // Zero pages means every export flag is off, so AddHeader adds nothing and only the
            // banner and page numbers remain.
            if (numPages == 0)
            {
                this.AddHeader(document, reportData.HeaderMatrix, settings);
                return;
            }

            this.AddHeader(document, reportData.HeaderMatrix, settings);

            // Each pass adds one data table covering the next SAMPLE_COLUMNS_PER_PAGE sample
            // columns. A page break is added between tables but not after the last one, so the
            // plant measures can follow directly.
            for (int i = 0; i < numPages; i++)
            {
                this.FillDataSection(document, reportData, i, settings);

                if (i < (numPages - 1))
                {
                    section.AddPageBreak();
                }
            }

            // Plant measures come last; AddPlantMeasure adds its own page break when sample tables
            // were printed.
            this.AddPlantMeasure(document, reportData.PlantMeasures, settings, reportData.IsoCodeComplete);
        }

        private void CreateBanner(Section section, ReportSettings settings)
        {
            try
            {
                // MigraDocCore reads images through an image source: the ImageSharp one of PdfSharpCore
                if (ImageSource.ImageSourceImpl == null)
                    ImageSource.ImageSourceImpl = new ImageSharpImageSource<Rgba32>();
                var image = section.Headers.Primary.AddImage(ImageSource.FromFile(settings.BannerFilePath));
                image.LockAspectRatio = true;

                // The offsets are relative to the page margins, so Top = -65 lifts the image into
                // the 90-point top margin set by LoadReportFile.
                image.RelativeHorizontal = RelativeHorizontal.Margin;
                image.Left = -5;
                image.RelativeVertical = RelativeVertical.Margin;
                image.Top = -65;
                
                // The file is opened a second time only to read its pixel size, which is then used
                // directly as the image's size in points; the finally block releases it even when
                // sizing throws.
                System.Drawing.Image bmp = System.Drawing.Image.FromFile(settings.BannerFilePath);
                try
                {
                    var bmpWidth = bmp.Width;
                    var bmpHeight = bmp.Height;
                    
                    var maxHeight = 50;
                    // Height is capped first and width follows the aspect ratio. For example,
                    // 400x100 becomes 200x50. Then 2000x100 becomes 1000x50, which is still too
                    // wide and is handled next.
                    if (bmpHeight > maxHeight)
                    {
                        var ratio = (float) bmpWidth / (float) bmpHeight;
                        Logger.I($"[Banner Size] [old] [ratio:{ratio}] => (h:{bmpHeight} ms:" +
                                 $"{maxHeight}, w:{bmpWidth}) values to " +
                                 $"[new] => (w:{(int) (bmpHeight * ratio)})");
                        bmpHeight = maxHeight;
                        bmpWidth = (int) (bmpHeight * ratio);
                    }

                    // 185 mm is about 524 points. For example, 1000x50 has ratio 20, so the width
                    // becomes 524 and the height becomes (int)(524 / 20) = 26.
                    var maxWidth = (int) Unit.FromMillimeter(185).Point;

                    if (bmpWidth > maxWidth)
                    {
                        var ratio = (float) bmpWidth / (float) bmpHeight;
                        Logger.I($"[Banner Size] [old] [ratio:{ratio}] => (w:{bmpWidth}" +
                                 $" ms:{maxWidth}, h:{bmpHeight}) values to " +
                                 $"[new] => (h:{(int) (bmpWidth / ratio)})");
                        bmpWidth = maxWidth;
                        bmpHeight = (int) (bmpWidth / ratio);
                    }
                    
                    Logger.I($"[Banner Size] [new] => (w:{bmpWidth} h:{bmpHeight})");
                    image.Height = bmpHeight;
                    image.Width = bmpWidth;
                    
                }
                finally
                {
                    {
                        bmp.Dispose();
                    }
                }
                
                // The company lines sit in the same try as the banner, so a missing or unreadable
                // banner file also stops these lines from being added.
                if (settings.PrintCompanyData)
                {
                    // Each line is indented 351 points to the right of the banner. The negative
                    // SpaceBefore pulls the first line up, closer to the top of the header.
                    Paragraph paP =
                         section.Headers.Primary.AddParagraph(settings.Company);
                    paP.Format.Font.Size = 8;
                    paP.Format.LeftIndent = new Unit(351, UnitType.Point);
                    paP.Format.SpaceBefore = -10;

                    Paragraph paP2 =
                        section.Headers.Primary.AddParagraph(settings.CompanyAddress1);
                    paP2.Format.Font.Size = 8;
                    paP2.Format.LeftIndent = new Unit(351, UnitType.Point);

                    Paragraph paP3 =
                        section.Headers.Primary.AddParagraph(settings.CompanyAddress2);
                    paP3.Format.Font.Size = 8;
                    paP3.Format.LeftIndent = new Unit(351, UnitType.Point);

                    Paragraph paP4 =
                        section.Headers.Primary.AddParagraph(settings.CompanyAddress3);
                    paP4.Format.Font.Size = 8;
                    paP4.Format.LeftIndent = new Unit(351, UnitType.Point);

                    Paragraph paP5 =
                        section.Headers.Primary.AddParagraph(settings.CompanyPhone);
                    paP5.Format.Font.Size = 8;
                    paP5.Format.LeftIndent = new Unit(351, UnitType.Point);
                }
            }
            catch (Exception ex)
            {
                Logger.E(ex, "Error on logo loading..");
            }
        }

        /// <summary>
        /// Delegating method to add the analyzer and plant header sections
        /// </summary>
        /// <param name="document"></param>
        /// <param name="header"></param>
        private void AddHeader(Document document, string[,] header, ReportSettings settings)
        {
            // Both parts are optional and independent; the method draws only the analyzer table,
            // only the plant table, both, or neither.
            bool printAnalyzerHeaderData = settings.ReportAnalyzerExportAnalyzerData;

            if (printAnalyzerHeaderData)
            {
                document.LastSection.AddParagraph();
                document.LastSection.PageSetup.RightMargin = 30;
                document.LastSection.LastParagraph.AddFormattedText(
                    LanguageManager.Instance.GetTranslation("ANALYZER INFORMATION") + ": ", TextFormat.Bold);
                document.LastSection.LastParagraph.Format.SpaceAfter = Unit.FromPoint(5);

                Table table = document.LastSection.AddTable();
                table.Borders.Visible = true;
                table.Borders.Color = Colors.Gainsboro;
                table.Borders.DistanceFromTop = 10;

                table.TopPadding = 2;
                table.BottomPadding = 2;
                table.Columns.Width = 87;

                for (int column = 0; column < COLUMNS_PER_PAGE; column++)
                {
                    Column c = table.AddColumn();
                    c.Format.Alignment = ParagraphAlignment.Left;
                }

                // The analyzer block is a single row of three label/value pairs taken from header
                // rows 0, 1 and 2.
                Row row = table.AddRow();
                
                int entranceCounter, position;

                try
                {
                    entranceCounter = 0;
                    for (position = 0; position < table.Columns.Count; position++)
                    {
                        // Even columns take the label of the current header row. The following odd
                        // column takes "value unit" in italics, with the value at MU_COLUMN_INDEX
                        // + 1 placed before the unit, and only then moves to the next header row.
                        if (position % 2 == 0)
                        {
                            if (!string.IsNullOrEmpty(header[entranceCounter, ReportData.LABEL_COLUMN_INDEX]))
                            {
                                string tmpTitle =
                                    BreakStringForColumns(header[entranceCounter, ReportData.LABEL_COLUMN_INDEX]);
                                row.Cells[position].AddParagraph(tmpTitle);
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(header[entranceCounter, ReportData.MU_COLUMN_INDEX]))
                            {
                                string tmpTwoRowCellString
                                    = BreakStringForColumns(
                                        header[entranceCounter, ReportData.MU_COLUMN_INDEX + 1] +
                                        " " + header[entranceCounter, ReportData.MU_COLUMN_INDEX]);
                                row.Cells[position].AddParagraph()
                                    .AddFormattedText(tmpTwoRowCellString, TextFormat.Italic);
                            }
                            else
                            {
                                string tmpTwoRowCellString =
                                    BreakStringForColumns(header[entranceCounter,
                                        ReportData.MU_COLUMN_INDEX + 1]);
                                row.Cells[position].AddParagraph()
                                    .AddFormattedText(tmpTwoRowCellString, TextFormat.Italic);
                            }

                            entranceCounter++;
                        }
                    }
                }
                catch (Exception exception)
                {
                }
            }

            if (!settings.ReportAnalyzerExportPlantData)
            {
                return;
            }

            document.LastSection.AddParagraph();
            document.LastSection.LastParagraph.AddFormattedText(
                LanguageManager.Instance.GetTranslation("PLANT INFORMATION") + ": ", TextFormat.Bold);
            // Extra space above the plant title is added only when the analyzer table comes before
            // it.
            if (settings.ReportAnalyzerExportAnalyzerData)
            {
                document.LastSection.LastParagraph.Format.SpaceBefore = Unit.FromPoint(15);
            }
            document.LastSection.LastParagraph.Format.SpaceAfter = Unit.FromPoint(5);
            document.LastSection.PageSetup.RightMargin = 30;
            
            Table plantTable = document.LastSection.AddTable();
            plantTable.Borders.Visible = true;
            plantTable.Borders.Color = Colors.Gainsboro;
            plantTable.Borders.DistanceFromTop = 10;

            plantTable.TopPadding = 2;
            plantTable.BottomPadding = 2;
            plantTable.Columns.Width = 87;

            for (int column = 0; column < COLUMNS_PER_PAGE; column++)
            {
                Column c = plantTable.AddColumn();
                c.Format.Alignment = ParagraphAlignment.Left;
            }

            try
            {
                // The plant table reads header rows in three vertical blocks of five. With S =
                // HEADER_SERIAL_NUMBER_ROW_INDEX, pair 0 shows rows S+1 to S+5, pair 1 shows rows
                // S+6 to S+10, and pair 2 shows rows S+11 to S+15.
                int accumSpace = 5;
                int entranceCounter, position;

                for (entranceCounter = ReportData.HEADER_SERIAL_NUMBER_ROW_INDEX+1 ;
                    entranceCounter < (accumSpace + ReportData.HEADER_SERIAL_NUMBER_ROW_INDEX + 1);
                    entranceCounter++)
                {
                    Row row = plantTable.AddRow();
                    // The row index of the current pair is entranceCounter + (position / 2) * 5.
                    // The inner loop stops at the first position whose index reaches
                    // HEADER_ROWS_TOTAL, so the remaining cells of that table row stay empty.
                    for (position = 0; position < plantTable.Columns.Count 
                                       && entranceCounter + ((position / 2) * accumSpace) < ReportData.HEADER_ROWS_TOTAL; 
                                       position++)
                    {

                        if (entranceCounter == 0)
                        {
                            string tmpTitle = BreakStringForColumns(header[entranceCounter + ((position / 2) * accumSpace), ReportData.LABEL_COLUMN_INDEX ]);
                            row.Cells[position].AddParagraph(tmpTitle);
                        }
                        if (position % 2 == 0)
                        {
                            if (!string.IsNullOrEmpty(header[entranceCounter + ((position / 2) * accumSpace),
                                ReportData.LABEL_COLUMN_INDEX]))
                            {
                                string tmpTitle = BreakStringForColumns(header[entranceCounter + ((position / 2) * accumSpace), ReportData.LABEL_COLUMN_INDEX]);
                                row.Cells[position].AddParagraph(tmpTitle);
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(header[entranceCounter + ((position / 2) * accumSpace),
                                ReportData.MU_COLUMN_INDEX]))
                            {
                                string tmpTwoRowCellString 
                                    = BreakStringForColumns(
                                        header[entranceCounter + ((position / 2) * accumSpace), ReportData.MU_COLUMN_INDEX+ 1] + 
                                        " " + header[entranceCounter + ((position / 2) * accumSpace), ReportData.MU_COLUMN_INDEX]);
                                row.Cells[position].AddParagraph().AddFormattedText(tmpTwoRowCellString, TextFormat.Italic);
                            }
                            else
                            {
                                string tmpTwoRowCellString = 
                                    BreakStringForColumns(header[entranceCounter + ((position / 2) * accumSpace), ReportData.MU_COLUMN_INDEX + 1]);
                                row.Cells[position].AddParagraph().AddFormattedText(tmpTwoRowCellString, TextFormat.Italic);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
            }
        }

        /// <summary>
        /// Delegating method to add the footer section
        /// </summary>
        /// <param name="document"></param>
        /// <param name="footerTitle"></param>
        private void AddFooter(Document document, string footerTitle)
        {
            // Builds a bold heading followed by a bordered one-column table whose single cell
            // holds the footer text in italics.
            document.LastSection.AddParagraph();
            document.LastSection.PageSetup.RightMargin = 30;
            document.LastSection.LastParagraph.AddFormattedText(
                LanguageManager.Instance.GetTranslation("FOOTER") + ": ", TextFormat.Bold);
            document.LastSection.LastParagraph.Format.SpaceBefore = Unit.FromPoint(15);
            document.LastSection.LastParagraph.Format.SpaceAfter = Unit.FromPoint(5);
            document.LastSection.PageSetup.RightMargin = 30;
            Table table = document.LastSection.AddTable();
            table.Borders.Visible = true;
            table.Borders.Color = Colors.Gainsboro;
            table.Borders.DistanceFromTop = 20;
            table.TopPadding = 2;
            table.BottomPadding = 2;
            table.Columns.Width = 87;
            Column x;
            x = table.AddColumn();
            x.Format.Alignment = ParagraphAlignment.Left;

            Row row = table.AddRow();

            row.Cells[0].AddParagraph().AddFormattedText(footerTitle, TextFormat.Italic);
        }

        /// <summary>
        /// Delegating method to add the data section
        /// </summary>
        /// <param name="document"></param>
        /// <param name="reportData"></param>
        private void FillDataSection(Document document, ReportData reportData, int pageIndex,
            ReportSettings settings)
        {
            // When sample export is off, each page call returns here, so LoadReportFile's single
            // page adds no data table.
            bool printSampleData = settings.ReportAnalyzerExportSamples;

            if (!printSampleData)
            {
                return;
            }

            // The avg flag is passed to GetSamplesCount, which decides how many sample columns are
            // printed. CalculateNumPages counts pages from the matrix width instead, so columns
            // past this count are shown as blank cells.
            int samplesToPrint = reportData.GetSamplesCount(settings.ReportExportAvgSample);

            if (samplesToPrint <= 0)
            {
                return;
            }

            document.LastSection.AddParagraph();
            // Space above the DATA title is added only when a header table is printed before it.
            if (settings.ReportAnalyzerExportAnalyzerData || settings.ReportAnalyzerExportPlantData)
            {
                document.LastSection.LastParagraph.Format.SpaceBefore = Unit.FromPoint(15);
            }
            document.LastSection.LastParagraph.Format.SpaceAfter = Unit.FromPoint(5);
            document.LastSection.PageSetup.RightMargin = 30;
            document.LastSection.LastParagraph.AddFormattedText(
                LanguageManager.Instance.GetTranslation("DATA") + ": ", TextFormat.Bold);
            document.LastSection.LastParagraph.Format.SpaceAfter = Unit.FromPoint(5);
            document.LastSection.PageSetup.RightMargin = 30;

            // Six columns: label, unit, and SAMPLE_COLUMNS_PER_PAGE sample columns.
            Table table = document.LastSection.AddTable();
            table.Borders.Visible = true;
            table.Borders.Color = Colors.Gainsboro;
            table.Borders.DistanceFromTop = 20;
            table.TopPadding = 2;
            table.BottomPadding = 2;
            table.Columns.Width = 87;

            Column x;
            x = table.AddColumn();
            x.Format.Alignment = ParagraphAlignment.Left;
            x = table.AddColumn();
            x.Format.Alignment = ParagraphAlignment.Left;
            x = table.AddColumn();
            x.Format.Alignment = ParagraphAlignment.Left;
            x = table.AddColumn();
            x.Format.Alignment = ParagraphAlignment.Left;
            x = table.AddColumn();
            x.Format.Alignment = ParagraphAlignment.Left;
            x = table.AddColumn();
            x.Format.Alignment = ParagraphAlignment.Left;

            try
            {
                // Every matrix row is printed on every page, with its label and unit repeated in
                // the first two cells.
                for (int entranceCounter = 0; entranceCounter < reportData.DataMatrix.GetLength(0); entranceCounter++)
                {
                    int position = 0;
                    Row row = table.AddRow();
                    row.Cells[position++].AddParagraph(reportData.DataMatrix[entranceCounter, ReportData.LABEL_COLUMN_INDEX]);
                    row.Cells[position++].AddParagraph(reportData.DataMatrix[entranceCounter, ReportData.MU_COLUMN_INDEX].ToString());

                    // With m = MU_COLUMN_INDEX + 1, page p covers columns m + 4p to m + 4p + 3.
                    // For example, with 6 samples, page 1 prints columns m+4 and m+5 and leaves
                    // the last two cells empty.
                    for (int subindex = (pageIndex * SAMPLE_COLUMNS_PER_PAGE) +
                                        (ReportData.MU_COLUMN_INDEX + 1);
                        subindex < (pageIndex * SAMPLE_COLUMNS_PER_PAGE) +
                        (ReportData.MU_COLUMN_INDEX + 1) + SAMPLE_COLUMNS_PER_PAGE;
                        subindex++)
                    {
                        if (subindex < (ReportData.MU_COLUMN_INDEX + 1) + samplesToPrint)
                        {
                            string result =
                                reportData.DataMatrix[entranceCounter, subindex];
                            row.Cells[position++].AddParagraph().AddFormattedText(result, TextFormat.Italic);
                        }
                        else
                        {
                            row.Cells[position++].AddParagraph("");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.E("ERROR on filling data section", ex);
            }
        }

        /// <summary>
        /// Delegating method to add the plant measures section
        /// </summary>
        /// <param name="document"></param>
        /// <param name="data"></param>
        private void AddPlantMeasure(Document document, List<string[,]> data, ReportSettings settings,
            string ecmComplete)
        {
            // A null or empty list, or the plant-measures flag being off, returns before any
            // heading is written.
            if (document == null || data == null)
            {
                return;
            }

            var countPlantMeasures = data.Count;

            if (countPlantMeasures <= 0)
            {
                return;
            }

            bool isPrintingPlantMeasures = settings.ReportAnalyzerExportPlantMeasures;

            if (!isPrintingPlantMeasures)
            {
                return;
            }

            bool isPrintingSamples = settings.ReportAnalyzerExportSamples;

            // When sample tables were printed, the measures start on a new page.
            if (isPrintingSamples)
            {
                document.LastSection.AddPageBreak();
            }

            document.LastSection.AddParagraph();

            // Extra space above the title is added only when header tables are directly above it,
            // that is, when no sample table sits in between.
            if (settings.ReportAnalyzerExportAnalyzerData || settings.ReportAnalyzerExportPlantData)
            {
                if (!settings.ReportAnalyzerExportSamples)
                {
                    document.LastSection.LastParagraph.Format.SpaceBefore = Unit.FromPoint(15);
                }
            }

            document.LastSection.LastParagraph.Format.SpaceAfter = Unit.FromPoint(5);
            
            document.LastSection.PageSetup.RightMargin = 30;
            document.LastSection.LastParagraph.AddFormattedText(
                LanguageManager.Instance.GetTranslation("MEASURES FOR") + " :", TextFormat.Bold);
            document.LastSection.LastParagraph.Format.SpaceAfter = Unit.FromPoint(5);
            document.LastSection.PageSetup.RightMargin = 30;

            foreach (var plantMeasure in data)
            {
                // Matrices with no rows are skipped entirely, with no title and no table.
                if (plantMeasure.GetLength(0) > 0)
                {
                    int startIndex;
                    // Row 0's label is used as the table's title. With several rows, that title
                    // row is left out of the table. A single row serves as both the title and the
                    // only table row.
                    if (plantMeasure.GetLength(0) == 1)
                    {
                        startIndex = 0;
                    }
                    else
                    {
                        startIndex = 1;
                    }

                    document.LastSection.AddParagraph();
                    document.LastSection.LastParagraph.AddFormattedText(
                        plantMeasure[0, ReportData.LABEL_COLUMN_INDEX] + " :", TextFormat.Bold);
                    document.LastSection.LastParagraph.Format.SpaceAfter = Unit.FromPoint(5);

                    Table tablePlantMeasures = document.LastSection.AddTable();

                    DrawPlantMeasureTable(tablePlantMeasures, plantMeasure, startIndex, ecmComplete);
                    // The empty paragraph after each table separates it from the next title.
                    document.LastSection.AddParagraph();
                }
            }
        }

        private void DrawPlantMeasureTable(Table table, string[,] data, int startIndex, string ecmComplete)
        {
            // A start row past the end leaves the table with no columns or rows.
            if (table == null || data == null || startIndex >= data.GetLength(0))
            {
                return;
            }

            table.Format.SpaceAfter = 5;
            table.Borders.Visible = true;
            table.Borders.Color = Colors.Gainsboro;
            table.Borders.DistanceFromTop = 20;

            table.TopPadding = 2;
            table.BottomPadding = 2;
            table.Columns.Width = 87;

            // Three columns: label, unit and value.
            Column x;
            x = table.AddColumn();
            x.Format.Alignment = ParagraphAlignment.Left;
            x = table.AddColumn();
            x.Format.Alignment = ParagraphAlignment.Left;
            x = table.AddColumn();
            x.Format.Alignment = ParagraphAlignment.Left;


            for (int entranceCounter = startIndex; entranceCounter < data.GetLength(0); entranceCounter++)
            {
                int k = 0;

                // Rows with an empty label are skipped and produce no table row.
                if (!string.IsNullOrEmpty(data[entranceCounter, ReportData.LABEL_COLUMN_INDEX]))
                {
                    Row row = table.AddRow();

                    row.Cells[k++].AddParagraph(data[entranceCounter, ReportData.LABEL_COLUMN_INDEX]);
                    if (!string.IsNullOrEmpty(data[entranceCounter, ReportData.MU_COLUMN_INDEX]))
                    {
                        row.Cells[k++].AddParagraph(data[entranceCounter, ReportData.MU_COLUMN_INDEX]);
                    }
                    else
                    {
                        k++;
                    }

                    if (!string.IsNullOrEmpty(data[entranceCounter, ReportData.MU_COLUMN_INDEX + 1]))
                    {
                        row.Cells[k++].AddParagraph(data[entranceCounter, ReportData.MU_COLUMN_INDEX + 1]);
                    }
                }
            }
        }

        /// <summary>
        /// Format string block in a new line, as PDF export doenst suppport word wrapping
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        private string BreakStringForColumns(string content)
        {
            string output = content;

            if (string.IsNullOrEmpty(content))
            {
                return output;
            }

            // Counts the characters since the last space. The space itself resets the count and is
            // then counted as 1, so a word after a space breaks after 11 of its own letters.
            output = "";
            int k = 0;
            for (int i = 0; i < content.Length; i++)
            {
                if (content[i] == ' ') //words
                {
                    k = 0;
                }

                // At a count of 12, a newline goes before the current character and the count
                // restarts at 0 without counting that character. For example, "ABCDEFGHIJKLMNO"
                // becomes "ABCDEFGHIJKL\nMNO", and later lines hold up to 13 characters.
                if (k == MAX_LINE_LENGTH) //lettering
                {
                    output = output += "\n" + content[i];
                    k = 0;
                    continue;
                }

                output += content[i];
                k++;
            }

            return output;
        }

        /// <summary>
        /// When the tag is omitted, C# fills it with the calling member's name; the callers in this
        /// class pass their own tag instead.
        /// </summary>
        private void LogInfo(string log, [CallerMemberName] string tag = "RC_PDFW_I")
        {
            Logger.I(tag + ": " + log);
        }

        private void LogError(string log, [CallerMemberName] string tag = "RC_PDFW_E")
        {
            // The null is cast to Exception so the call picks the message-plus-exception overload
            // of Logger.E.
            Logger.E(tag + ": " + log, (Exception) null);
        }

        /// <summary>
        /// Returns how many data pages LoadReportFile should produce for a matrix with colsInFile
        /// columns, label and unit columns included.
        /// </summary>
        private int CalculateNumPages(int colsInFile, ReportSettings settings)
        {
            int numPages = 0;

            bool printAnalyzer = settings.ReportAnalyzerExportAnalyzerData;
            bool printPlant = settings.ReportAnalyzerExportPlantData;
            bool printSamples = settings.ReportAnalyzerExportSamples;
            bool printPlantMeasures = settings.ReportAnalyzerExportPlantMeasures;

            if (!(printAnalyzer || printPlant || printSamples || printPlantMeasures))
            {
                numPages = 0; // nothing will be printed
            }
            else if (!printSamples)
            {
                numPages = 1; // just header data will be printed, just one page
            }
            else
            {
                // A matrix with only label and unit columns still gets one page, so that the
                // header can be printed.
                if (colsInFile == (ReportData.MU_COLUMN_INDEX + 1))
                {
                    numPages = 1;
                }
                else
                {
                    float numPagesFrac = 0;
                    // With m = MU_COLUMN_INDEX + 1, fewer than m columns leaves a negative count,
                    // which gives 0 pages.
                    colsInFile -= (ReportData.MU_COLUMN_INDEX + 1); // discount label and mu columns

                    numPages += (colsInFile>0)?1:0;
                    numPagesFrac =
                        ((float) colsInFile / (float) SAMPLE_COLUMNS_PER_PAGE);
                    // This rounds the page count up: it starts at 1 and increments while the exact
                    // ratio is still larger. For example, 10 sample columns give a ratio of 2.5
                    // and 3 pages, while 8 give 2.
                    while (numPagesFrac - numPages > 0)
                    {
                        numPages++;
                        numPagesFrac =
                            ((float) colsInFile / (float) SAMPLE_COLUMNS_PER_PAGE);
                    }
                }
            }

            return numPages;
        }

        private void AddPageNumbers(Document filledDocument, Section section)
        {
            // Writes "page / total" in 9-point Gainsboro grey inside a text frame in the section's
            // primary footer, so it shows on every page of the section.
            Paragraph paragraph = section.Footers.Primary.AddTextFrame().AddParagraph();
            paragraph.Format.Alignment = ParagraphAlignment.Left;
            FormattedText ft1 = paragraph.AddFormattedText();
            ft1.Font.Size = 9;
            ft1.Font.Bold = true;
            ft1.Color = Colors.Gainsboro;
            ft1.AddPageField();                   

            // The second run holds " / " and the total page count; it sets size and colour but not
            // bold, so only the current page number is bold.
            ft1 = paragraph.AddFormattedText(" / ");
            ft1.AddNumPagesField();
            ft1.Font.Size = 9;                   
            ft1.Color = Colors.Gainsboro;               
        }
        #endregion
    }
}
