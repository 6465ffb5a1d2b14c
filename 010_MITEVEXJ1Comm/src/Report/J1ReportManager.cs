/*
 * Turns one stored J1 record into the ReportData grids used for a report. The header matrix holds
 * customer, site, visit and fuel details, and the data matrix has one column per combustion
 * sample. BindReportData narrows the measure list, sizes both matrices, lets initMatrixValues fill
 * the labels, then writes values one column at a time. AdE records go through AdeFilter first, and
 * the shared strings manager's AdE flag is set to match before any values are read from it.
 */
using AASW08_Lib.Core.K1.Data.Analyzer;
using MITEVEX.J1Comm.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Report;
using mitevex.j1grpc;
using MITEVEX.J1Comm.Extensions;
using MITEVEX.Lang.Core;
using Google.Protobuf.Collections;

namespace MITEVEX.J1Comm.Report
{
    public class J1ReportManager : ReportManager
    {
        /// <summary>
        /// The strings manager is built for the given country, and BindReportData reads values,
        /// tags and the AdE flag from it.
        /// </summary>
        public J1ReportManager(J1Country country) : base(default(DEALER_ENUM), e_AnalyzerType.J1)
        {
            reportStringsManager = new J1ReportStringsManager(country);
        }

        protected override ReportData BindReportData(MemorySlotLib record, byte[] analysesListAvailable, String model, String serialNum, List<SensorLib> sensors, Configuration5 bogus, FuelLib fuel, byte altitudeMu, ANALYSIS_AVAIL_ENUM fraAnalysisAvailable, bool bogusH2, K1AnalyzerData bogusK1, string notesForRecord, Dictionary<uint, string> notes1based, IEnumerable<AnalysisDataElement> j1MeasList)
        {
            // A record that is not a J1Record is logged and yields null, so callers must handle a
            // null report.
            var j1Record = record as J1Record;
            if (j1Record == null)
            {
                RPTMAN_E($"Can't convert {record} to record {j1Record}", "BindReportData");
                return null;
            }

            var result = new ReportData(LanguageManager.Instance.Culture.Name, record.Datetime, record.Number, family, record.IsAdE);

            var j1MeasAvailable = j1Record.FilterMeasuresAndMUsReallyPresent(j1MeasList);

            // Columns are the label columns up to MU_COLUMN_INDEX plus one per combustion sample.
            // If MU_COLUMN_INDEX were 2, three combustion samples would give 6 columns.
            int columnsCount = ReportData.MU_COLUMN_INDEX + 1 + record.Samples.Count(s => Record.IsCombustion(s.Type));
            int headerRows = 0;
            // The four fixed rows are sample number, date and time at the top and the notes row at
            // the bottom, so five measures give nine rows.
            int fixedRows = 4;
            int dataMatrixRows = fixedRows + j1MeasAvailable.Count;

            if (j1Record.IsAdE)
            {
                // The row count is recomputed after filtering so the matrix holds only the kept
                // AdE measures. The AdE flag is set in both branches because the same strings
                // manager is reused for every record.
                j1MeasAvailable = AdeFilter(j1MeasAvailable);
                dataMatrixRows = fixedRows + j1MeasAvailable.Count;
                reportStringsManager.AdE = true;
            }
            else
            {
                reportStringsManager.AdE = false;
            }

            result.DataMatrix = new string[dataMatrixRows, columnsCount];
            result.HeaderMatrix = new string[ReportData.HEADER_ROWS_TOTAL, ReportData.MU_COLUMN_INDEX + 2];
            initMatrixValues(result.HeaderMatrix, result.DataMatrix, j1MeasAvailable.Select(m => (byte)m.Measure).ToArray(), dataMatrixRows - fixedRows, sensors, null, DataStructsFunctions.AltitudeUnitS(altitudeMu), false, null, j1MeasAvailable);

            // Header values fill column MU_COLUMN_INDEX + 1 starting at row 0, and the order of
            // these assignments sets each value's row.
            result.HeaderMatrix[headerRows++, ReportData.MU_COLUMN_INDEX + 1] = record.Number.ToString();
            result.HeaderMatrix[headerRows++, ReportData.MU_COLUMN_INDEX + 1] = model;
            result.HeaderMatrix[headerRows++, ReportData.MU_COLUMN_INDEX + 1] = serialNum;
            result.HeaderMatrix[headerRows++, ReportData.MU_COLUMN_INDEX + 1] = j1Record.Customer.Ragionesociale;
            result.HeaderMatrix[headerRows++, ReportData.MU_COLUMN_INDEX + 1] = j1Record.Customer.Referente;
            result.HeaderMatrix[headerRows++, ReportData.MU_COLUMN_INDEX + 1] = j1Record.Customer.Telefono;
            result.HeaderMatrix[headerRows++, ReportData.MU_COLUMN_INDEX + 1] = j1Record.Customer.Email;
            result.HeaderMatrix[headerRows++, ReportData.MU_COLUMN_INDEX + 1] = j1Record.Customer.Note;
            result.HeaderMatrix[headerRows++, ReportData.MU_COLUMN_INDEX + 1] = j1Record.Site.Nomegeneratore;
            result.HeaderMatrix[headerRows++, ReportData.MU_COLUMN_INDEX + 1] = j1Record.Site.ManufacturerEquip;
            result.HeaderMatrix[headerRows++, ReportData.MU_COLUMN_INDEX + 1] = j1Record.Site.ModelEquip;
            result.HeaderMatrix[headerRows++, ReportData.MU_COLUMN_INDEX + 1] = j1Record.Site.SerialEquip;
            result.HeaderMatrix[headerRows++, ReportData.MU_COLUMN_INDEX + 1] = j1Record.Site.Note;
            result.HeaderMatrix[headerRows++, ReportData.MU_COLUMN_INDEX + 1] = j1Record.Intervento.Nomeoperatore;
            // Altitude is converted to the unit chosen by altitudeMu before it is turned into
            // text. This is the same unit that is passed to initMatrixValues above.
            result.HeaderMatrix[headerRows++, ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_Altitude((float)j1Record.Intervento.Altitude, altitudeMu).ToString();
            result.HeaderMatrix[headerRows++, ReportData.MU_COLUMN_INDEX + 1] = j1Record.Intervento.Rhair.ToString();
            result.HeaderMatrix[headerRows++, ReportData.MU_COLUMN_INDEX + 1] = fuel.Name ?? LangConsts.DEFAULT_VALUE;
            result.HeaderMatrix[headerRows++, ReportData.MU_COLUMN_INDEX + 1] = j1Record.Intervento.Note;
            result.HeaderMatrix[headerRows++, ReportData.MU_COLUMN_INDEX + 1] = ((byte)fuel.Phase).ToString() ?? ((byte)3).ToString();
            result.HeaderMatrix[headerRows++, ReportData.MU_COLUMN_INDEX + 1] = j1Record.Customer.ToAddress();

            // Any header cell that is still null or empty gets the translation for key "1000", so
            // no header value is left blank.
            for (int i = 0; i < ReportData.HEADER_ROWS_TOTAL; i++)
            {
                if (string.IsNullOrEmpty(result.HeaderMatrix[i, ReportData.MU_COLUMN_INDEX + 1]))
                {
                    result.HeaderMatrix[i, ReportData.MU_COLUMN_INDEX + 1] = LanguageManager.Instance.GetTranslation("1000");
                }
            }

            int recordColumnIndex = ReportData.MU_COLUMN_INDEX + 1;

            foreach (var sample in record.Samples.Where(s => Record.IsCombustion(s.Type)))
            {
                int rowIdx = 0;
                // Average samples show translation 1132 instead of their sample number.
                result.DataMatrix[rowIdx++, recordColumnIndex] = sample.IsAverage ? LanguageManager.Instance[1132, false] : sample.Number.ToString();
                result.DataMatrix[rowIdx++, recordColumnIndex] = sample.Date;
                result.DataMatrix[rowIdx++, recordColumnIndex] = sample.Time;
                // The loop stops one row short of the end so the last row stays free for the note
                // written after it.
                for (int i = 0; i < j1MeasAvailable.Count && rowIdx < result.DataMatrix.GetLength(0) - 1; i++)
                {
                    // For an AdE sample that fails validation, every measure row is left empty and
                    // an error is logged once per row.
                    if (record.IsAdE && !record.IsAdEValid(sample.Number))
                    {
                        RPTMAN_E($"Invalid ADE record #{record?.Number}: '{record?.Client}'", "BindReportData");
                        result.DataMatrix[rowIdx, recordColumnIndex] = "";
                        rowIdx++;
                    }
                    else
                    {
                        try
                        {
                            // rowIdx is advanced before GetValue runs. If GetValue throws, the
                            // cell stays null and the next measure still lands on its own row.
                            result.DataMatrix[rowIdx++, recordColumnIndex] = reportStringsManager.GetValue((byte)j1MeasAvailable[i].Measure, sample, fuel, null, j1MeasAvailable[i], out bool alarmSet);
                            // TryAdd leaves an existing tag unchanged, so each tag keeps the alarm
                            // state from the first sample that reached it.
                            result.AlarmsVolatile.TryAdd(reportStringsManager.GetTag((byte)j1MeasAvailable[i].Measure, j1MeasAvailable[i]), alarmSet);
                        }
                        catch (Exception e)
                        {
                            RPTMAN_E("Sample error " + e, "BindReportData");
                        }
                    }
                }
                // The notes row shows the note stored under the sample number. It is an empty
                // string when notes are null, the number is missing or its note is null.
                result.DataMatrix[rowIdx++, recordColumnIndex] = notes1based?.ContainsKey(sample.Number) == true ? notes1based[sample.Number] ?? "" : "";
                recordColumnIndex++;
            }

            return result;
        }

        /// <summary>
        /// Returns at most one entry for each of the four measures Flw, Hdp, Eg and Voc, in that
        /// order whatever the input order. The first match of each is taken, missing ones are
        /// skipped, and an empty input gives an empty list.
        /// </summary>
        private List<J1MeasLabel> AdeFilter(List<J1MeasLabel> j1MeasList)
        {
            var ADEmeasureTypes = new List<J1MeasLabel>();
            //Flw 
            for (int i = 0; i < j1MeasList.Count; i++)
            {
                if (j1MeasList[i].Measure == MeasureType.MeasCombustionFlw)
                {
                    ADEmeasureTypes.Add(j1MeasList[i]);
                    break;
                }
            }
            //He
            for (int i = 0; i < j1MeasList.Count; i++)
            {
                if (j1MeasList[i].Measure == MeasureType.MeasCombustionHdp)
                {
                    ADEmeasureTypes.Add(j1MeasList[i]);
                    break;
                }
            }
            //EffGrs
            for (int i = 0; i < j1MeasList.Count; i++)
            {
                if (j1MeasList[i].Measure == MeasureType.MeasCombustionEg)
                {
                    ADEmeasureTypes.Add(j1MeasList[i]);
                    break;
                }
            }
            //VOC
            for (int i = 0; i < j1MeasList.Count; i++)
            { 
                if (j1MeasList[i].Measure == MeasureType.MeasCombustionVoc)
                {
                    ADEmeasureTypes.Add(j1MeasList[i]);
                    break;
                }
            }
        
            return ADEmeasureTypes;
        }
    }
}
