/*
 * Turns analyzer report records into Word documents by filling a template chosen by combustion
 * phase with header values, measurements and company settings. ExportData picks one of two export
 * paths from the file split strategy: one shared file for all records, or one file per record.
 * Both paths ask the injected callback to write a blank template, open it with the Open XML SDK
 * and call Replace, which swaps «TAG» placeholders in the main part's XML text. GetAnalyzerPhase
 * reads the phase from the header; records whose phase falls outside the enum range are skipped.
 * Paths of the written files are collected in a list that ExportData returns.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Report;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security;

namespace EVVARIO.Report
{
    public class AdEReportCreator : IReportCreator
    {
        /// <summary>
        /// Unicode white square (U+25A1); Replace uses it as an unticked box in the three CO
        /// classification boxes.
        /// </summary>
        private static readonly string WhiteSquare = $"{(char)9633}";
        /// <summary>
        /// Unicode black square (U+25A0); Replace uses it to tick the one CO box that matches the
        /// measured value.
        /// </summary>
        private static readonly string BlackSquare = $"{(char)9632}";

        /// <summary>
        /// Callback that writes a blank template for the given phase at the given path. Both export
        /// paths open that path for editing right after calling it, so it must leave a valid .docx
        /// there.
        /// </summary>
        private Action<COMB_PHASE_ENUM, string> templateCreator;

        public AdEReportCreator(Action<COMB_PHASE_ENUM, string> templateGenerator)
        {
            templateCreator = templateGenerator;
        }

        /// <summary>
        /// Returns an empty list when the records are null or the path is blank. Any exception from
        /// the chosen export path is written to the console, and whatever paths were collected
        /// before the failure are still returned.
        /// </summary>
        public List<string> ExportData(List<ReportData> toExport, string fullFilePath, ReportSettings settings, CSV_REPORT_TYPE_FORMAT csvMode)
        {
            List<string> pdfPath = new List<string>();

            if (toExport == null)
            {
                return pdfPath;
            }
            if (string.IsNullOrWhiteSpace(fullFilePath))
            {
                return pdfPath;
            }

            try
            {
                // OneForAll merges every record into one document; any other strategy writes one
                // document per record.
                if (settings.FileSplitStrategy == AnalyzerReportFileCreationType.OneForAll)
                {
                    ExportToWordSingle(toExport, fullFilePath, settings, ref pdfPath);
                } else
                {
                    ExportToWordMultiple(toExport, fullFilePath, settings, ref pdfPath);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("AdE_ReportCreator:ExportData new document creation failed: " + e);
            }
            return pdfPath;
        }

        /// <summary>
        /// Produces no files and returns an empty list whatever its arguments.
        /// </summary>
        public List<string> ExportDataQr(List<ReportData> toExport, string fullFilePath, ReportSettings settings, CSV_REPORT_TYPE_FORMAT csvMode)
        {
            return new List<string>();
        }

        /// <summary>
        /// In this mode it is possible that more than one analysis is reported into a single word file
        /// </summary>
        private void ExportToWordSingle(List<ReportData> toExport, string fullFilePath, ReportSettings settings, ref List<string> pdf)
        {
            LogI($"ExportToWordSingle() START: Records to export: {toExport?.Count}  to file = \'{fullFilePath}\'");


            if (toExport == null || toExport.Count == 0 || string.IsNullOrEmpty(fullFilePath))
            {
                LogE($"nothing to export or file path is NULL or EMPTY! Records to export: {toExport?.Count}  to file = \'{fullFilePath}\'");
                return;
            }

            try
            {
                int counter = 0;

                // With the timestamp option, the file name gets a "yyyyMMdd_HHmmss_" prefix. A
                // single record uses its own RecDate, while several records use the current time,
                // because they share one file.
                if (settings.ReportAnalyzerTimestamp)
                {
                    if (toExport.Count == 1)
                    {
                        fullFilePath = Path.Combine(Path.GetDirectoryName(fullFilePath), toExport[0].RecDate.ToString("yyyyMMdd_HHmmss") + "_" + Path.GetFileName(fullFilePath));
                    } else if (toExport.Count > 1)
                    {
                        fullFilePath = Path.Combine(Path.GetDirectoryName(fullFilePath), DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + Path.GetFileName(fullFilePath));
                    }
                }

                LogI($"working on: Records to export: {toExport?.Count}  to file = \'{fullFilePath}\'");

                // The old file is removed so the first record starts from a fresh template instead
                // of being written into an earlier report.
                if (File.Exists(fullFilePath))
                {
                    LogE($"file exists, delete it! Records to export: {toExport?.Count}  to file = \'{fullFilePath}\'");
                    File.Delete(fullFilePath);
                }

                foreach (ReportData rd in toExport)
                {
                    // The counter stays 0 for a single record and runs 1, 2, 3… when there are
                    // several. The check at the counter <= 1 branch relies on this, so the first
                    // or only record fills the main document directly.
                    if (toExport.Count > 1) { counter++; }

                    COMB_PHASE_ENUM phaseMode = GetAnalyzerPhase(rd.HeaderMatrix);
                    // The phase is a byte cast from the header, so it can fall outside the enum.
                    // Only values from PHASE_SNG up to, but not including, NUM are exported; other
                    // records are skipped without a log entry.
                    if (phaseMode >= COMB_PHASE_ENUM.PHASE_SNG && phaseMode < COMB_PHASE_ENUM.NUM)
                    {

                        // The template is written only while the file is missing, normally for the
                        // first exported record. Later records reopen the same file and add to it.
                        if (!File.Exists(fullFilePath))
                        {
                            templateCreator(phaseMode, fullFilePath); // recreate the template when the file doesn't exist
                        }

                        // Open the WordprocessingDocument for editing using the filepath.
                        using (WordprocessingDocument wordProcessor = WordprocessingDocument.Open(fullFilePath, true))
                        {
                            // Assign a reference to the existing document body.
                            MainDocumentPart p = wordProcessor.MainDocumentPart;

                            if (counter <= 1)
                            {
                                Replace(p, rd, settings);
                            } else
                            {
                                // Each later record is rendered into its own temporary document
                                // made from the same phase template. Its placeholders are filled
                                // there, so the shared file's own placeholders are not needed
                                // again.
                                string tmpFile = Path.GetTempFileName() + ".docx";
                                templateCreator(phaseMode, tmpFile);

                                using (WordprocessingDocument tmpWordProcessor = WordprocessingDocument.Open(tmpFile, true))
                                {
                                    // Assign a reference to the existing document body.
                                    MainDocumentPart tmp = tmpWordProcessor.MainDocumentPart;
                                    
                                    Replace(tmp, rd, settings);

                                    tmp.Document.Save();

                                }

                                // The id must be unique within the main part; deriving it from the
                                // growing counter gives each embedded record a distinct
                                // relationship id, for example "AltChunkId2", "AltChunkId3".
                                string altChunkId = "AltChunkId" + counter.ToString();
                                // The finished temporary .docx is stored inside the package as an
                                // alternative format import part. The altChunk element appended
                                // below points at it, and Word merges its content into the body
                                // when the file is opened.
                                AlternativeFormatImportPart chunk = p.AddAlternativeFormatImportPart(AlternativeFormatImportPartType.WordprocessingML, altChunkId);
                                using (FileStream nStream = System.IO.File.Open(tmpFile, FileMode.Open))
                                {
                                    chunk.FeedData(nStream);
                                }
                                AltChunk newich = new AltChunk();
                                newich.Id = altChunkId;
                                p.Document.Body.Append(newich);

                                // The temporary document has already been copied into the package
                                // by FeedData, so it can be deleted.
                                if (File.Exists(tmpFile))
                                {
                                    File.Delete(tmpFile);
                                }
                            }
                            
                            p.Document.Save();

                            // All records share one file, so its path is added only once.
                            if (pdf.Count == 0)
                            {
                                pdf.Add(fullFilePath);
                            }
                        }
                   }

                }
            } catch (Exception e)
            {
                // Any failure stops the remaining records. The file may hold only the records
                // processed before the error.
                LogE($"Generating Word failed! Records to export: {toExport?.Count}  to file = \'{fullFilePath}\' error: {e}");
            }
        }

        /// <summary>
        /// In this mode only one report is written into each WORD file
        /// </summary>
        private void ExportToWordMultiple(List<ReportData> toExport, string fullFilePath, ReportSettings settings, ref List<string> pdf)
        {
            // With a single record and no timestamp option, neither renaming branch runs and the
            // given path is used unchanged.
            string path = fullFilePath;

            LogI($"ExportToWordMultiple() START: Records to export: {toExport?.Count}  to file = \'{fullFilePath}\'");


            if (toExport == null || toExport.Count == 0 || string.IsNullOrEmpty(fullFilePath))
            {
                LogE($"nothing to export or file path is NULL or EMPTY! Records to export: {toExport?.Count}  to file = \'{fullFilePath}\'");
                return;
            }
            
            int counter = 0;
            foreach (ReportData rd in toExport)
            {
                // Here the counter only labels the error log entry.
                if (toExport.Count > 1) { counter++; }

                // Records without header or data matrices cannot be rendered and are skipped.
                if (rd.HeaderMatrix == null || rd.DataMatrix == null)
                {
                    LogE($"Records to export: {toExport?.Count}  to file = \'{fullFilePath}\'");
                    continue;
                }

                try
                {
                    //check analyzer mode, we are able to avoid compute it for each test step, so performances are much better
                    COMB_PHASE_ENUM phaseMode = GetAnalyzerPhase(rd.HeaderMatrix);
                    if (phaseMode >= COMB_PHASE_ENUM.PHASE_SNG && phaseMode < COMB_PHASE_ENUM.NUM)
                    {
                        // Counts the data columns after the MU column. For example, GetLength(1)
                        // equal to MU_COLUMN_INDEX + 2 gives lastStep 1, meaning exactly one test
                        // step.
                        int lastStep = rd.DataMatrix.GetLength(1) - (ReportData.MU_COLUMN_INDEX + 1);
                        
                        string txt = "";
                        // Several records without timestamps become
                        // "<name>_<Recnumber>[_<number>].docx", which always ends in .docx. For
                        // example, "rep.docx" with Recnumber 7 and an AdE single-step number "12"
                        // gives "rep_7_12.docx".
                        if (toExport.Count > 1 && !settings.ReportAnalyzerTimestamp)
                        {
                            if (rd.IsAde && lastStep == 1)
                            {
                                txt = "_" + rd.DataMatrix[ReportData.DATA_NUMBER_ROW_INDEX, ReportData.MU_COLUMN_INDEX + 1];
                            }

                            path = Path.Combine(Path.GetDirectoryName(fullFilePath), Path.GetFileNameWithoutExtension(fullFilePath) + "_" + rd.Recnumber.ToString() + txt + ".docx");
                        } else if (settings.ReportAnalyzerTimestamp)
                        {
                            if (rd.IsAde && lastStep == 1)
                            {
                                txt = rd.DataMatrix[ReportData.DATA_NUMBER_ROW_INDEX, ReportData.MU_COLUMN_INDEX + 1] + "_";
                            }
                            path = Path.Combine(Path.GetDirectoryName(fullFilePath), rd.RecDate.ToString("yyyyMMdd_HHmmss") + "_" + txt + Path.GetFileName(fullFilePath));
                        }

                        LogI($"working on: \'{path}\'  Records to export: {toExport?.Count}");

                        // An existing file is deleted first, so the template below always starts
                        // from a blank document.
                        if (File.Exists(path))
                        {
                            LogE($"previous file exists! Deleting it: \'{path}\'  Records to export: {toExport?.Count}");
                            File.Delete(path);
                        }

                        templateCreator(phaseMode, path); // recreate the template cause previous report has been deleted

                        // Open the WordprocessingDocument for editing using the filepath.
                        using (WordprocessingDocument wordProcessor = WordprocessingDocument.Open(path, true))
                        {
                            // Assign a reference to the existing document body.
                            MainDocumentPart p = wordProcessor.MainDocumentPart;

                            Replace(p, rd, settings);

                            // The path is recorded only after a successful save.
                            wordProcessor.Save();
                            pdf.Add(path);
                        }
                    }
                } catch (Exception e)
                {                   
                    // A failure affects only this record; the loop carries on with the next one.
                    LogE($"error writing word file{counter}, Records to export: {toExport?.Count}  to file = \'{fullFilePath}\' error: {e}");
                }

            }
        }


        /// <summary>
        /// For AdE word document templates replace <> tags with values
        /// </summary>
        private void Replace(MainDocumentPart part, ReportData d, ReportSettings s)
        {
            // Does nothing unless the part, the record, its data matrix and its plant measures are
            // all present.
            if (part != null && d != null && d.DataMatrix != null && d.PlantMeasures != null)
            {
                string html = null;
                // The main part's XML is handled as plain text. A placeholder is found only when
                // its «…» text appears in one piece in the XML; if it is split across runs, it
                // stays unchanged.
                using (StreamReader streamReader = new StreamReader(part.GetStream()))
                {
                    html = streamReader.ReadToEnd();
                }

                // Measured values are taken from the last column, which holds the whole test
                // sequence.
                int last = d.DataMatrix.GetLength(1) - 1; // index of last column (whole test sequence of data)

                string ci = d.GetValueOfHeaderMatrix(ReportStringsManager.TAG_CLIENT);
                ci = string.IsNullOrEmpty(ci) ? "" : ci;
                // SecurityElement.Escape turns <, >, &, " and ' into XML entities, so text from
                // the header cannot break the document XML. Measurement values below are inserted
                // without escaping.
                html = html.Replace("«CLIENT»", SecurityElement.Escape(ci));

                // The three parts are always joined with ", ". If all three are empty, the result
                // is ", , " rather than an empty string.
                string ca = d.GetValueOfHeaderMatrix(ReportStringsManager.TAG_CLIENT_ADDRESS_1) + ", " + d.GetValueOfHeaderMatrix(ReportStringsManager.TAG_CLIENT_ADDRESS_2) + ", " +
                            d.GetValueOfHeaderMatrix(ReportStringsManager.TAG_CLIENT_ADDRESS_3);
                ca = string.IsNullOrEmpty(ca) ? "" : ca;
                // A non-blank J1 address replaces the whole composed client address.
                string caForJ1 = d.GetValueOfHeaderMatrix(ReportStringsManager.TAG_ADE_ADDRESS_FOR_J1);
                if (!string.IsNullOrWhiteSpace(caForJ1))
                {
                    LogD($"client address = \'{ca}\'  replaced by = \'{caForJ1}\'");
                    ca = caForJ1;
                }
                html = html.Replace("«CLIENT_ADDRESS»", SecurityElement.Escape(ca));

                string ba = d.GetValueOfHeaderMatrix(ReportStringsManager.TAG_BURNER_ADDRESS_1) + ", " + d.GetValueOfHeaderMatrix(ReportStringsManager.TAG_BURNER_ADDRESS_2) + ", " +
                            d.GetValueOfHeaderMatrix(ReportStringsManager.TAG_BURNER_ADDRESS_3);
                ba = string.IsNullOrEmpty(ba) ? "" : ba;
                // The same J1 value also replaces the burner address when it is non-blank.
                caForJ1 = d.GetValueOfHeaderMatrix(ReportStringsManager.TAG_ADE_ADDRESS_FOR_J1);
                if (!string.IsNullOrWhiteSpace(caForJ1))
                {
                    LogD($"burner address = \'{ba}\'  replaced by = \'{caForJ1}\'");
                    ba = caForJ1;
                }
                html = html.Replace("«BURNER_ADDRESS»", SecurityElement.Escape(ba));

                // Performer name, telephone and address come from the report settings, not from
                // the record.
                string cN = s.Company;
                cN = string.IsNullOrEmpty(cN) ? "" : cN;
                html = html.Replace("«PERFORMER_NAME»", SecurityElement.Escape(cN));

                string cP = s.CompanyPhone;
                cP = string.IsNullOrEmpty(cP) ? "" : cP;
                html = html.Replace("«PERFORMER_TELEPHONE»", SecurityElement.Escape(cP));

                string cA = s.CompanyAddress1 + ", " + s.CompanyAddress2 + ", " + s.CompanyAddress3;
                cA = string.IsNullOrEmpty(cA) ? "" : cA;
                html = html.Replace("«PERFORMER_ADDRESS»", SecurityElement.Escape(cA));

                string mTf = d.GetValueOfDataMatrix(ReportStringsManager.TAG_T_FLUE, last);
                mTf = string.IsNullOrEmpty(mTf) ? "" : mTf;
                html = html.Replace("«FLUE_GAS_TEMPERATURE»", mTf);

                string mTa = d.GetValueOfDataMatrix(ReportStringsManager.TAG_T_AIR, last);
                mTa = string.IsNullOrEmpty(mTa) ? "" : mTa;
                html = html.Replace("«AIR_TEMPERATURE»", mTa);

                string mO2 = d.GetValueOfDataMatrix(ReportStringsManager.TAG_02_PERC, last);
                mO2 = string.IsNullOrEmpty(mO2) ? "" : mO2;
                html = html.Replace("«OXIGEN_CONTENT»", mO2);

                string mCo2 = d.GetValueOfDataMatrix(ReportStringsManager.TAG_C02_PERC, last);
                mCo2 = string.IsNullOrEmpty(mCo2) ? "" : mCo2;
                html = html.Replace("«CARBON_DIOXIDE»", mCo2);

                // CO max comes from the plant measures, not from the data matrix columns.
                string mCo = d.GetValueOfPlantMeasures(ReportStringsManager.TAG_CO_MAX);
                mCo = string.IsNullOrEmpty(mCo) ? "" : mCo;
                html = html.Replace("«CO_MAX»", mCo);

                // All three boxes start unticked. If the CO value cannot be parsed, for example
                // when it is empty, all three stay white.
                string b1 = WhiteSquare;
                string b2 = WhiteSquare;
                string b3 = WhiteSquare;
                try
                {
                    // A decimal comma becomes a dot before parsing with the invariant culture, so
                    // "12,5" parses as 12.5. A parsed NaN fails every comparison below and leaves
                    // all boxes white.
                    float m = float.Parse(mCo.Replace(",", "."), CultureInfo.InvariantCulture);
                    LogI($"mCoValue = {m}");

                    // Exactly one box is ticked: box 1 for values up to the low limit, box 2 for
                    // values strictly between the limits, and box 3 for values at or above the
                    // high limit.
                    if (m <= MemorySlotSampleLib.ADE_MEASURE_CO_ANOMALIE_L)
                    {
                        b1 = BlackSquare;
                    } else if (m > MemorySlotSampleLib.ADE_MEASURE_CO_ANOMALIE_L && m < MemorySlotSampleLib.ADE_MEASURE_CO_ANOMALIE_H)
                    {
                        b2 = BlackSquare;
                    } else if (m >= MemorySlotSampleLib.ADE_MEASURE_CO_ANOMALIE_H)
                    {
                        b3 = BlackSquare;
                    }
                } catch (Exception e)
                {
                    MITEVEX.Utility.Core.Logger.E("failed to convert mCo value = \'" + mCo + "\'", e);
                }

                html = html.Replace("«BLACK_SQUARE_1»", b1);
                html = html.Replace("«BLACK_SQUARE_2»", b2);
                html = html.Replace("«BLACK_SQUARE_3»", b3);

                string mPd = d.GetValueOfPlantMeasures(ReportStringsManager.TAG_P_DIFF);
                mPd = string.IsNullOrEmpty(mPd) ? "" : mPd;
                html = html.Replace("«CHIMNEY_DRAFT»", mPd);

                string mod = d.GetValueOfHeaderMatrix(ReportStringsManager.TAG_MODEL);
                string sn = d.GetValueOfHeaderMatrix(ReportStringsManager.TAG_SERIAL_NUMBER);
                // Inserted as "<model> - <serial>".
                html = html.Replace("«ANALYZER»", SecurityElement.Escape(mod + " - " + sn));

                string dat = d.GetValueOfDataMatrix(ReportStringsManager.TAG_DATE, last);
                dat = string.IsNullOrEmpty(dat) ? "" : dat;
                html = html.Replace("«DATE»", dat);


                // FileMode.Create truncates the part before the new text is written. Callers save
                // the document afterwards.
                using (StreamWriter streamWriter = new StreamWriter(part.GetStream(FileMode.Create)))
                {
                    streamWriter.Write(html);
                }
            }

        }


        /// <summary>
        /// Walks the tag column row by row until it reaches an empty tag or the fuel phase row. On
        /// that row it reads the cell just after the MU column. A byte value such as "2" is
        /// returned as (COMB_PHASE_ENUM)2. A null header, a missing row or a non-numeric value
        /// falls back to PHASE_SNG.
        /// </summary>
        private COMB_PHASE_ENUM GetAnalyzerPhase(string[,] header)
        {

            //find the row number using the tag on position 0,0
            int rowToFind = 0;
            while (header != null && rowToFind < header.GetLength(0))
            {
                // An empty tag marks the end of the header rows, so the search stops there.
                if (string.IsNullOrEmpty(header[rowToFind, ReportData.TAG_COLUMN_INDEX])) { break; }
                if (header[rowToFind, ReportData.TAG_COLUMN_INDEX].CompareTo(ReportStringsManager.TAG_FUEL_PHASE) == 0)
                {
                    int columns = header.GetLength(1);
                    //also check for the single test phase mode
                    for (int i = ReportData.MU_COLUMN_INDEX; i < columns; i++)
                    {
                        string s = header[rowToFind, ReportData.MU_COLUMN_INDEX + 1];
                        LogD($"mode = {s}");
                        if (byte.TryParse(s, out byte b))
                        {
                            COMB_PHASE_ENUM comb = (COMB_PHASE_ENUM)b;
                            LogI($"found phase = {$"{comb}"}");
                            return comb;
                        }
                    }

                    //if we are here there is no result 
                    break;
                }
                rowToFind++;
            }

            LogE($"mode not found in header!");

            //default
            return COMB_PHASE_ENUM.PHASE_SNG;
        }


#region LOGS

        /// <summary>
        /// CallerMemberName puts the calling method's name in m, so the default only appears if a
        /// caller passes nothing and the compiler cannot supply a name. Info messages go to the
        /// "Report" category.
        /// </summary>
        private void LogI(string s, [CallerMemberName] string m = "RC_ADE_I")
        {
            Logger.I($"{m} : {s}", "Report");
        }

        /// <summary>
        /// Debug messages are logged under a different category string from the info and error
        /// helpers.
        /// </summary>
        private void LogD(string s, [CallerMemberName] string m = "RC_ADE_D")
        {
            Logger.D($"{m} : {s}", "Acl_T27_Project.Report");
        }

        /// <summary>
        /// Errors are logged with no exception object. Callers put the exception text into the
        /// message instead.
        /// </summary>
        private void LogE(string s, [CallerMemberName] string m = "RC_ADE_E")
        {
            Logger.E($"{m} : {s}", null, "Report");
        }
#endregion
    }
}
