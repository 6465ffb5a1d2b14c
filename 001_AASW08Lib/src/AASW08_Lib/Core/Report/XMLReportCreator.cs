/*
 * Writes lists of ReportData objects to XML files and returns the paths of the files it saved.
 * ExportData either puts every report into one document or writes one document per report,
 * depending on the settings' file split strategy. ExportDataQr writes one document per report in a
 * header and data layout built from HeaderMatrix and DataMatrix. Each writer first deletes any
 * file already at the target path, then builds an XmlDocument with a declaration and a root
 * element, adds nodes built from the report matrices, saves it, and adds the path to the shared
 * created list. Element names, encodings, date formats and file-name separators come from
 * Resource, and analyzer rows are turned into nodes by XMLReport.Instance.
 */
using AASW08_Lib.Core.Data.Utils;
using AASW08_Lib.Resources.Lang;
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using MITEVEX.Utility.Core;

namespace AASW08_Lib.Core.Report
{
    public class XMLReportCreator : IReportCreator
    {
        /// <summary>
        /// Single shared instance, created the first time Instance is read.
        /// </summary>
        private static XMLReportCreator _instance;

        #region Constructors
        /// <summary>
        /// Private so that every caller goes through Instance and shares one object.
        /// </summary>
        private XMLReportCreator()
        {
        }
        #endregion

        public static XMLReportCreator Instance
        {
            get
            {
                // Created on first read; every later read returns the same object.
                if (_instance == null) _instance = new XMLReportCreator();
                return _instance;
            }
        }

        #region Public methods

        /// <summary>
        /// Returns the paths of the files saved; the list is empty when toExport is null or
        /// fullFilePath is blank. A FileSplitStrategy of ONE_FILE writes one file, and any other
        /// value writes one file per report.
        /// </summary>
        public List<string> ExportData(List<ReportData> toExport, string fullFilePath, ReportSettings settings, CSV_REPORT_TYPE_FORMAT csvMode)
        {
            List<String> created = new List<string>();

            // The body ends in break, so it runs at most once; the loop condition acts as a guard
            // that skips all export work for null input or a blank path.
            while (toExport != null && !string.IsNullOrWhiteSpace(fullFilePath))
            {
                if (settings.FileSplitStrategy == AnalyzerReportFileCreationType.ONE_FILE)
                {
                    ExportDataInOneFile(toExport, fullFilePath, settings, ref created);
                }
                else
                {
                    ExportDataInMultipleFiles(toExport, fullFilePath, settings, ref created);
                }
                break;
            }

            return created;
        }

        /// <summary>
        /// Only CSV_REPORT_TYPE_FORMAT.DEFAULT writes files; WITH_OVERHEAD and any other value fall
        /// through and return the empty list.
        /// </summary>
        public List<string> ExportDataQr(List<ReportData> toExport, string fullFilePath, ReportSettings settings, CSV_REPORT_TYPE_FORMAT csvMode)
        {
            List<String> created = new List<string>();

            while (toExport != null && !string.IsNullOrWhiteSpace(fullFilePath))
            {
                switch (csvMode)
                {
                    case CSV_REPORT_TYPE_FORMAT.DEFAULT:
                        ExportDataInMultipleFilesQr(toExport, fullFilePath, settings, ref created);
                        break;
                    default:
                    case CSV_REPORT_TYPE_FORMAT.WITH_OVERHEAD:

                        break;
                }
                break;
            }

            return created;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Puts every report into one document under a root element whose attribute is "Analyzer",
        /// with one child per report numbered from 1. If the save fails, the error is logged and
        /// created is left unchanged.
        /// </summary>
        private void ExportDataInOneFile(List<ReportData> daListe, string filePath, ReportSettings settings, ref List<String> created)
        {
            // Logged before the guard, so calls that are rejected still leave an entry.
            LogI(string.Format(Resource.RC_XML_I00, daListe?.Count, filePath));

            // Exit without trying to export
            if (daListe == null || daListe.Count == 0 || string.IsNullOrEmpty(filePath))
            {
                LogE(string.Format(Resource.RC_XML_E00, daListe?.Count, filePath));
                return;
            }

            // Keeps the directory and puts a formatted date plus a separator in front of the file
            // name. With one report the date is that report's RecDate; with several it is the
            // current time, since no single record date applies.
            if (settings.ReportAnalyzerTimestamp)
            {
                if (daListe.Count == 1)
                {
                    filePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(filePath), daListe[0].RecDate.ToString(Resource.CM_YYYYMMDDHHMMSS) + Resource.RC_XML_U00 + System.IO.Path.GetFileName(filePath));
                }
                else
                {
                    filePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(filePath), DateTime.Now.ToString(Resource.CM_YYYYMMDDHHMMSS) + Resource.RC_XML_U00 + System.IO.Path.GetFileName(filePath));
                }
            }

            // A failed delete is ignored here; if the file is still locked, Save below throws and
            // the outer catch logs it.
            try
            {
                if (File.Exists(filePath)) File.Delete(filePath);
            }
            catch
            {
            }

            try
            {
                XmlDocument oXdoc = null;
                oXdoc = new XmlDocument();
                XmlNode oXnode = oXdoc.CreateXmlDeclaration(Resource.RC_XML_CI00, Resource.RC_XML_UTF8, null);
                oXdoc.AppendChild(oXnode);
                XmlNode oXnodeP1 = oXdoc.CreateElement(Resource.RC_XML_E01);
                XmlAttribute oXattr = oXdoc.CreateAttribute(Resource.RC_XML_ATT0);
                oXattr.Value = "Analyzer";
                oXnodeP1.Attributes.SetNamedItem(oXattr);
                oXdoc.AppendChild(oXnodeP1);
                for (int i = 0; i < daListe.Count; i++)
                {
                    // The condition does not depend on i, so either every report gets a data
                    // element or none does; with all four flags off, the saved file holds only the
                    // root.
                    if (settings.ReportAnalyzerExportAnalyzerData || settings.ReportAnalyzerExportPlantData || settings.ReportAnalyzerExportSamples || settings.ReportAnalyzerExportPlantMeasures)
                    {
                        XmlNode oXnodeData = oXdoc.CreateElement(Resource.RC_XML_E00);
                        oXattr = oXdoc.CreateAttribute(Resource.RC_XML_ATT1);
                        // 1-based position in the list, so three reports get the values 1, 2 and
                        // 3.
                        oXattr.Value = (i + 1).ToString();
                        oXnodeData.Attributes.SetNamedItem(oXattr);
                        // The order of these calls sets the child order: header rows, then sample
                        // columns, then the plant measures added by XMLReport.
                        AppendHeaderAnalyzerToNodeData(daListe[i], oXdoc, oXnodeData, settings);
                        AppendPlantMeasureToNodeData(daListe[i], oXdoc, oXnodeData, settings);
                        XMLReport.Instance.AddPlantMeasures(daListe[i], oXdoc, oXnodeData);
                        oXnodeP1.AppendChild(oXnodeData);
                    }
                }

                if (oXdoc != null)
                {
                    // The path is added only after Save returns, so created lists only files that
                    // were actually written.
                    oXdoc.Save(filePath);
                    created.Add(filePath);
                }
            }
            catch (Exception e)
            {
                LogE(string.Format(Resource.RC_XML_E01, daListe?.Count, filePath, e));
            }
        }

        /// <summary>
        /// Writes one document per report. Each file name is built from the base path plus an
        /// optional timestamp prefix, an optional strBotch suffix and, when there are several
        /// reports, a RecDate suffix that tells the files apart.
        /// </summary>
        private void ExportDataInMultipleFiles(List<ReportData> daListe, string filePath, ReportSettings settings, ref List<String> created)
        {
            LogI(string.Format(Resource.RC_XML_I02, daListe?.Count, filePath));

            // Exit without trying to export
            if (daListe == null || daListe.Count == 0 || string.IsNullOrEmpty(filePath))
            {
                LogE(string.Format(Resource.RC_XML_E02, daListe?.Count, filePath));
                return;
            }

            String copy_filePath = filePath;

            foreach (ReportData report in daListe)
            {
                // Reset for each report so that prefixes and suffixes from the previous iteration
                // do not build up.
                copy_filePath = filePath;
                string strBotch = "";

                // For a single-sample report with IsAde set, the suffix is a separator followed by
                // the DataMatrix cell at the number row, in the first sample column
                // (MU_COLUMN_INDEX + 1).
                if (report.IsAde && report.GetSamplesCount(settings.ReportExportAvgSample) == 1)
                {
                    strBotch = Resource.RC_XML_U01 + report.DataMatrix[ReportData.DATA_NUMBER_ROW_INDEX, ReportData.MU_COLUMN_INDEX + 1];
                }

                if (settings.ReportAnalyzerTimestamp)
                {
                    if (daListe.Count == 1)
                    {
                        copy_filePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(filePath), daListe[0].RecDate.ToString(Resource.RC_XML_CF00) + Resource.RC_XML_U01 + System.IO.Path.GetFileNameWithoutExtension(filePath) + strBotch + System.IO.Path.GetExtension(filePath));
                    }
                    else
                    {
                        // DateTime.Now is read on each pass, so files from one call can carry
                        // different prefixes if the clock moves between reports.
                        copy_filePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(filePath), DateTime.Now.ToString(Resource.RC_XML_CF00) + Resource.RC_XML_U01 + System.IO.Path.GetFileNameWithoutExtension(filePath) + strBotch + System.IO.Path.GetExtension(filePath));
                    }
                }

                try
                {
                    // Adds the report's RecDate after the name. Two reports whose RecDate formats
                    // to the same text get the same path, and the later one deletes and replaces
                    // the earlier file.
                    if (daListe.Count > 1)
                    {
                        copy_filePath = Path.Combine(Path.GetDirectoryName(copy_filePath), Path.GetFileNameWithoutExtension(copy_filePath) + Resource.RC_XML_U01 + report.RecDate.ToString(Resource.RC_XML_CF00) + System.IO.Path.GetExtension(copy_filePath));
                    }

                    LogI(string.Format(Resource.RC_XML_I00, daListe?.Count, copy_filePath));
                    // Here a failed delete throws into the catch below, so that report is skipped
                    // and the loop goes on to the next one.
                    if (File.Exists(copy_filePath))
                    {
                        LogE(string.Format(Resource.RC_XML_E03, daListe?.Count, copy_filePath));
                        File.Delete(copy_filePath);
                    }

                    XmlDocument oXdoc = null;
                    oXdoc = new XmlDocument();
                    XmlNode oXnode = oXdoc.CreateXmlDeclaration(Resource.RC_XML_CI01, Resource.RC_XML_UTF8000, null);
                    oXdoc.AppendChild(oXnode);
                    XmlNode oXnodeP1 = oXdoc.CreateElement(Resource.RC_XML_E02);
                    XmlAttribute oXattr = oXdoc.CreateAttribute(Resource.RC_XML_ATT00);
                    oXattr.Value = "onAnalyzer";
                    oXnodeP1.Attributes.SetNamedItem(oXattr);
                    oXdoc.AppendChild(oXnodeP1);

                    // Same flag test as the one-file export, but the data element has no index
                    // attribute because each file holds one report.
                    if (settings.ReportAnalyzerExportAnalyzerData || settings.ReportAnalyzerExportPlantData || settings.ReportAnalyzerExportSamples || settings.ReportAnalyzerExportPlantMeasures)
                    {
                        XmlNode oXnodeData = oXdoc.CreateElement(Resource.RC_XML_E03);
                        AppendHeaderAnalyzerToNodeData(report, oXdoc, oXnodeData, settings);
                        AppendPlantMeasureToNodeData(report, oXdoc, oXnodeData, settings);
                        XMLReport.Instance.AddPlantMeasures(report, oXdoc, oXnodeData);
                        oXnodeP1.AppendChild(oXnodeData);
                    }

                    if (oXdoc != null)
                    {
                        oXdoc.Save(copy_filePath);
                        created.Add(copy_filePath);
                    }
                }
                catch (Exception e)
                {
                    // Logs the base filePath rather than the per-report path; the loop then
                    // continues with the next report.
                    LogE(string.Format(Resource.RC_XML_E04, daListe?.Count, filePath, e));
                }
            }
        }

        /// <summary>
        /// Has no guard of its own and relies on ExportDataQr for the null check; an empty list
        /// writes nothing. With base name out.xml and three reports, the files are out.xml, then
        /// out plus separator plus 1, then out plus separator plus 2, each with the .xml extension.
        /// </summary>
        private void ExportDataInMultipleFilesQr(List<ReportData> daListe, string filePath, ReportSettings settings, ref List<String> created)
        {
            for (int j = 0; j < daListe.Count; j++)
            {
                ReportData report = daListe[j];
                string strBotch = "";

                if (j > 0)
                {
                    strBotch = Resource.RC_XML_U02 + j.ToString();
                }

                string copy_filePath;
                // The timestamp prefix uses the current time on each pass, not the report's
                // RecDate.
                if (settings.ReportAnalyzerTimestamp)
                {
                    copy_filePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(filePath), DateTime.Now.ToString(Resource.RC_XML_CF01) + Resource.RC_XML_U02 + System.IO.Path.GetFileNameWithoutExtension(filePath) + strBotch + System.IO.Path.GetExtension(filePath));
                }
                else
                {
                    copy_filePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(filePath), System.IO.Path.GetFileNameWithoutExtension(filePath) + strBotch + System.IO.Path.GetExtension(filePath));
                }

                // Delete errors are swallowed; a locked file makes Save throw below, and that
                // error is logged.
                try
                {
                    if (File.Exists(copy_filePath))
                    {
                        File.Delete(copy_filePath);
                    }
                }
                catch
                {
                }

                try
                {
                    XmlDocument oXdoc = null;
                    oXdoc = new XmlDocument();
                    XmlNode oXnode = oXdoc.CreateXmlDeclaration(Resource.RC_XML_CI02, Resource.RC_XML_UTF8001, null);
                    oXdoc.AppendChild(oXnode);
                    XmlNode oXnodeP1 = oXdoc.CreateElement(Resource.RC_XML_E04);
                    XmlAttribute oXattr = oXdoc.CreateAttribute(Resource.RC_XML_ATT2);
                    oXattr.Value = "onAnalyzer";
                    oXnodeP1.Attributes.SetNamedItem(oXattr);
                    oXdoc.AppendChild(oXnodeP1);

                    // Each section is added only when its matrix is non-null, and both go straight
                    // under the root with the header first.
                    if (report.HeaderMatrix != null)
                    {
                        AppendHeaderQrToNodeData(report, oXdoc, oXnodeP1);
                    }

                    if (report.DataMatrix != null)
                    {
                        AppendDataQrAnalyzerToNodeData(report, oXdoc, oXnodeP1);
                    }

                    if (oXdoc != null)
                    {
                        oXdoc.Save(copy_filePath);
                        created.Add(copy_filePath);
                    }
                }
                catch (Exception e)
                {
                    // Logs through Logger directly, passing the exception object as well, unlike
                    // LogE.
                    Logger.E(Resource.RC_XML_E05, e, Resource.RC_XML_Cat00);
                }
            }
        }

        /// <summary>
        /// Header rows up to and including HEADER_SERIAL_NUMBER_ROW_INDEX are exported when
        /// ReportAnalyzerExportAnalyzerData is set, and later rows when
        /// ReportAnalyzerExportPlantData is set. Each row is read from the column right after
        /// MU_COLUMN_INDEX.
        /// </summary>
        private void AppendHeaderAnalyzerToNodeData(ReportData daRep, XmlDocument daXmlDoc, XmlNode daNode, ReportSettings settings)
        {
            string[,] dataRef = daRep.HeaderMatrix;

            if (dataRef != null && daXmlDoc != null && daNode != null)
            {
                for (int i = 0; i < dataRef.GetLength(0); i++)
                {
                    if ((settings.ReportAnalyzerExportAnalyzerData && i <= (ReportData.HEADER_SERIAL_NUMBER_ROW_INDEX))
                        || (settings.ReportAnalyzerExportPlantData && i > ReportData.HEADER_SERIAL_NUMBER_ROW_INDEX))
                    {
                        try
                        {
                            // Both trailing flags are false here, whereas the sample export below
                            // sets them for its date and time rows.
                            var node = XMLReport.Instance.GetNodeData(Matrix.GetRow(dataRef, i), ReportData.MU_COLUMN_INDEX + 1, daXmlDoc, daRep.IsoCodeComplete, false, false);
                            daNode.AppendChild(node);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when ReportAnalyzerExportSamples is set. With samplesCount 3, the columns
        /// MU_COLUMN_INDEX+1 to MU_COLUMN_INDEX+3 each become one Sample element that holds one
        /// child per DataMatrix row.
        /// </summary>
        private void AppendPlantMeasureToNodeData(ReportData daRep, XmlDocument daXmlDoc, XmlNode daNode, ReportSettings settings)
        {
            var showAnalyzerDescription = settings.ReportAnalyzerExportSamples;

            if (showAnalyzerDescription)
            {
                string[,] dataRef = daRep.DataMatrix;
                if (dataRef != null && daXmlDoc != null && daNode != null)
                {
                    int samplesCount = daRep.GetSamplesCount(settings.ReportExportAvgSample);
                    // A zero or negative count adds nothing, not even an empty AnalyzerData
                    // element.
                    if (samplesCount <= 0)
                    {
                        return;
                    }

                    XmlNode oXnodeData = daXmlDoc.CreateElement("AnalyzerData");
                    for (int col = ReportData.MU_COLUMN_INDEX + 1; col < ReportData.MU_COLUMN_INDEX + 1 + samplesCount; col++)
                    {
                        XmlNode oXnodeSample = daXmlDoc.CreateElement("Sample");
                        for (int i = 0; i < dataRef.GetLength(0); i++)
                        {
                            try
                            {
                                // Only the row at DATA_DATE_ROW_INDEX passes true as the first
                                // flag, and only the row at DATA_TIME_ROW_INDEX passes true as the
                                // second.
                                var node = XMLReport.Instance.GetNodeData(Matrix.GetRow(dataRef, i), col, daXmlDoc, daRep.IsoCodeComplete, i == ReportData.DATA_DATE_ROW_INDEX, i == ReportData.DATA_TIME_ROW_INDEX);
                                oXnodeSample.AppendChild(node);
                            }
                            catch
                            {
                            }
                        }

                        oXnodeData.AppendChild(oXnodeSample);
                    }

                    daNode.AppendChild(oXnodeData);
                }
            }
        }

        /// <summary>
        /// Splits the HeaderMatrix rows at the QR_* index boundaries into client, burner and
        /// operator groups, each a half-open range ending where the next one starts. Each row
        /// becomes an element named by WipeXmlTag of column 0, with columns 1 and 2 joined by a
        /// slash; for example, "A" and "B" give the text A/B.
        /// </summary>
        private void AppendHeaderQrToNodeData(ReportData daRep, XmlDocument daXmlDoc, XmlNode daNode)
        {
            string[,] dataRef = daRep.DataMatrix;

            if (dataRef != null && daXmlDoc != null && daNode != null)
            {
                XmlNode oXnodeHeaderParent = daXmlDoc.CreateElement("entryHeader");
                XmlNode oXnodeHeaderClient = daXmlDoc.CreateElement("entryHeaderClient");
                XmlNode oXnodeHeaderBurner = daXmlDoc.CreateElement("entryHeaderBurner");
                XmlNode oXnodeHeaderOperator = daXmlDoc.CreateElement("entryHeaderOperator");

                for (int i = ReportData.QR_HEADER_CLIENT_START_INDEX; i < ReportData.QR_HEADER_BURNER_START_INDEX; i++)
                {
                    // If the wiped name is not a valid XML name, CreateElement throws, and the
                    // caller's catch logs the error and saves no file for that report.
                    XmlNode oXnodeInfo = daXmlDoc.CreateElement(WipeXmlTag(daRep.HeaderMatrix[i, 0]));
                    oXnodeInfo.AppendChild(daXmlDoc.CreateTextNode(daRep.HeaderMatrix[i, 1] + "/" + daRep.HeaderMatrix[i, 2]));
                    oXnodeHeaderClient.AppendChild(oXnodeInfo);
                }

                for (int i = ReportData.QR_HEADER_BURNER_START_INDEX; i < ReportData.QR_HEADER_OPERATOR_START_INDEX; i++)
                {
                    XmlNode oXnodeInfo = daXmlDoc.CreateElement(WipeXmlTag(daRep.HeaderMatrix[i, 0]));
                    oXnodeInfo.AppendChild(daXmlDoc.CreateTextNode(daRep.HeaderMatrix[i, 1] + "/" + daRep.HeaderMatrix[i, 2]));
                    oXnodeHeaderBurner.AppendChild(oXnodeInfo);
                }

                for (int i = ReportData.QR_HEADER_OPERATOR_START_INDEX; i < ReportData.QR_HEADER_ROWS_LENGTH; i++)
                {
                    XmlNode oXnodeInfo = daXmlDoc.CreateElement(WipeXmlTag(daRep.HeaderMatrix[i, 0]));
                    oXnodeInfo.AppendChild(daXmlDoc.CreateTextNode(daRep.HeaderMatrix[i, 1] + "/" + daRep.HeaderMatrix[i, 2]));
                    oXnodeHeaderOperator.AppendChild(oXnodeInfo);
                }

                // The three groups are always appended in this order, even when a range is empty.
                oXnodeHeaderParent.AppendChild(oXnodeHeaderClient);
                oXnodeHeaderParent.AppendChild(oXnodeHeaderBurner);
                oXnodeHeaderParent.AppendChild(oXnodeHeaderOperator);
                daNode.AppendChild(oXnodeHeaderParent);
            }
        }

        /// <summary>
        /// A row whose value and description are both null or empty becomes an entryTitle holding
        /// column 0; for example, ("Temp", "", "") gives entryTitle text Temp. Every other row
        /// becomes an element named by WipeXmlTag of column 0.
        /// </summary>
        private void AppendDataQrAnalyzerToNodeData(ReportData daRep, XmlDocument daXmlDoc, XmlNode daNode)
        {
            string[,] dataRef = daRep.DataMatrix;

            if (dataRef != null && daXmlDoc != null && daNode != null)
            {
                XmlNode oXnodeData = daXmlDoc.CreateElement("AnalyzerData");
                for (int i = 0; i < dataRef.GetLength(0); i++)
                {
                    string refInfo = daRep.DataMatrix[i, 0];
                    string value = daRep.DataMatrix[i, 1];
                    string desc = daRep.DataMatrix[i, 2];

                    if (string.IsNullOrEmpty(value) && string.IsNullOrEmpty(desc))
                    {
                        XmlNode oXnodeTitle = daXmlDoc.CreateElement("entryTitle");
                        oXnodeTitle.AppendChild(daXmlDoc.CreateTextNode(refInfo));
                        oXnodeData.AppendChild(oXnodeTitle);
                        continue;
                    }

                    XmlNode oXnodeInfo = daXmlDoc.CreateElement(WipeXmlTag(refInfo));
                    // Trim removes only outer whitespace, so the slash stays: value "20" with an
                    // empty description gives the text "20/".
                    oXnodeInfo.AppendChild(daXmlDoc.CreateTextNode((value + "/" + desc).Trim()));
                    oXnodeData.AppendChild(oXnodeInfo);
                }

                daNode.AppendChild(oXnodeData);
            }
        }

        /// <summary>
        /// Turns column-0 labels into element names through Resource-defined replacements. A null
        /// input throws, and the QR callers' catch then skips the file.
        /// </summary>
        private string WipeXmlTag(string daStr)
        {
            daStr = daStr.Replace(Resource.RC_XML_DOLLAR, "");
            daStr = daStr.Replace(Resource.RC_XML_ACCENTUE, "");
            daStr = daStr.Replace(Resource.RC_XML_ACCENTUE2, Resource.RC_XML_E);
            // The trim runs before the RC_XML_ESPACE replacement, so whitespace at either end is
            // dropped before that replacement sees the string.
            daStr = daStr.Trim();
            daStr = daStr.Replace(Resource.RC_XML_ESPACE, Resource.RC_XML_TIRET);

            return daStr;
        }

        /// <summary>
        /// When meth is omitted, the caller's member name fills it, so an entry from
        /// ExportDataInOneFile starts with that method name.
        /// </summary>
        void LogI(String s, [System.Runtime.CompilerServices.CallerMemberName] String meth = "RC_XML_I")
        {
            MITEVEX.Utility.Core.Logger.I(meth + Resource.RC_XML_U03 + s, Resource.RC_XML_N03);
        }

        /// <summary>
        /// Same prefixing as LogI, but written at error level, with no exception object and under a
        /// separate category.
        /// </summary>
        void LogE(String s, [System.Runtime.CompilerServices.CallerMemberName] String meth = "RC_XML_E")
        {
            MITEVEX.Utility.Core.Logger.E(meth + Resource.RC_XML_U04 + s, null, Resource.RC_XML_Cat01);
        }
        #endregion
    }
}
