/*
 * Builds a report from a memory slot that is a Record. It writes one value column of header data
 * taken from the record, and then one data column per sample, with one row per report entry. The
 * family subclass supplies the entry list through ReportsListGet and the value strings through
 * reportStringsManager. initMatrixValues fills the label and unit columns before this code writes
 * any values. AverageAnalysis gives subclasses an average sample built from the valid measures of
 * the other samples.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K1.Data.Analyzer;
using MITEVEX.Lang.Core;
using mitevex.j1grpc;
using Analysis = AASW08_Lib.Core.Data.Analyzer.Analysis;

namespace AASW08_Lib.Core.Report
{
    /// <summary>
    /// Report of a K0, K2 or K6 record (Record and its Sample nodes), laid out like the K1 one (K1ReportManager):
    /// the header rows of <see cref="ReportManager.initMatrixValues"/> filled from the record, one data column per sample.
    /// The family gives its strings manager and its report list.
    /// </summary>
    public abstract class RecordReportManager : ReportManager
    {
        protected RecordReportManager(DEALER_ENUM? dealer, e_AnalyzerType family) : base(dealer, family)
        {
        }

        /// <summary>
        /// The report list (REPORT_LIST_ENUM values) of the analysis list of the analyzer.
        /// </summary>
        protected abstract byte[] ReportsListGet(byte[] analysesListAll);

        protected override ReportData BindReportData(MemorySlotLib memorySlot, byte[] analysesListAll, string model, string serialNum,
            List<SensorLib> sensors, Configuration5 cfg5, FuelLib fuel, byte altitudeMu, ANALYSIS_AVAIL_ENUM fraAnalysisAvailable, bool H2,
            K1AnalyzerData k1Adata, string recordNotes, Dictionary<uint, string> notes1based, IEnumerable<AnalysisDataElement> j1MeasList = null)
        {
            // Any other kind of memory slot, or a missing analysis list, gives null instead of an
            // empty report.
            Record record = memorySlot as Record;
            if (record == null || analysesListAll == null)
                return null;

            // Dummy and empty entries are removed before the rows are counted, so they take no
            // row.
            byte[] reportList = ReportsListGet(analysesListAll).Where(r => r != (byte)REPORT_LIST_ENUM.REPORT_LIST_DUMMY && r != (byte)REPORT_LIST_ENUM.REPORT_LIST_EMPTY).ToArray();

            ReportData data = new ReportData(LanguageManager.Instance.Culture.Name, record.Datetime, record.Number, family, record.IsAdE);
            // The rows are sample label, date and time (3), one per entry, one for H2 when
            // requested, and a final notes row. For example, 10 entries with H2 give 3 + 10 + 1 +
            // 1 = 15.
            int rows = 3 + reportList.Length + (H2 ? 1 : 0) + 1;
            // Columns up to MU_COLUMN_INDEX hold labels and units, and each sample adds one column
            // after them. The header matrix has a single value column.
            data.DataMatrix = new string[rows, ReportData.MU_COLUMN_INDEX + 1 + record.Samples.Count];
            data.HeaderMatrix = new string[ReportData.HEADER_ROWS_TOTAL, ReportData.MU_COLUMN_INDEX + 2];

            // altitudeMu is clamped to the last MU_ALTITUDE entry, so an out-of-range unit byte
            // picks the last unit instead of throwing.
            initMatrixValues(data.HeaderMatrix, data.DataMatrix, reportList, reportList.Length, sensors, cfg5,
                DataStructs.MU_ALTITUDE[Math.Min(altitudeMu, (byte)(DataStructs.MU_ALTITUDE.Length - 1))], H2, k1Adata, null);

            int col = ReportData.MU_COLUMN_INDEX + 1, row = 0;
            // These 20 values go to header rows 0 to 19 in this order. A null fuel gives null name
            // and phase, and these, like the trailing null, show as DEFAULT_VALUE.
            string[] header =
            {
                record.Number.ToString(), model, serialNum,
                record.Client, record.ClientAddr1, record.ClientAddr2, record.ClientAddr3, record.ClientTel,
                record.Burner, record.BurnerAddr1, record.BurnerAddr2, record.BurnerAddr3, record.BurnerTel,
                record.Operator, record.AltitudeGet(altitudeMu).ToString(), record.RHAir.ToString(),
                fuel?.Name, recordNotes, fuel?.Phase.ToString(), null,
            };
            foreach (string value in header)
                data.HeaderMatrix[row++, col] = string.IsNullOrWhiteSpace(value) ? LangConsts.DEFAULT_VALUE : value;

            // col continues from MU_COLUMN_INDEX + 1, so the first sample shares its column index
            // with the header value column.
            foreach (MemorySlotSampleLib sample in record.Samples)
            {
                row = 0;
                // The average sample is labelled with language string 1132 instead of a number.
                data.DataMatrix[row++, col] = sample.IsAverage ? LanguageManager.Instance[1132] : sample.Number.ToString();
                data.DataMatrix[row++, col] = sample.Date;
                data.DataMatrix[row++, col] = sample.Time;

                foreach (byte rpt in reportList)
                {
                    data.DataMatrix[row++, col] = reportStringsManager.GetValue(rpt, sample, fuel, cfg5, null, out bool isAlarm);
                    // TryAdd keeps the alarm flag from the first sample for each tag; later
                    // samples do not change it.
                    data.AlarmsVolatile.TryAdd(reportStringsManager.GetTag(rpt, null), isAlarm);
                }

                // The H2 row only holds DEFAULT_VALUE for records.
                if (H2)
                    data.DataMatrix[row++, col] = LangConsts.DEFAULT_VALUE;

                string notes = null;
                // A note from notes1based for this sample number takes priority. If the dictionary
                // is null or has no entry, the comparison with true fails and the sample's own
                // Notes is used.
                if (notes1based?.TryGetValue(sample.Number, out notes) != true)
                    notes = sample.Notes;
                // The notes row is the last row, so row is not advanced here.
                data.DataMatrix[row, col] = notes ?? "";
                col++;
            }

            return data;
        }

        /// <summary>
        /// Average of the samples of a record: the analysis of the first sample with each gas, air and flue temperature,
        /// draft and gas pressure set to the mean of the valid (MEAS_OK) values of the samples.
        /// </summary>
        protected static Analysis AverageAnalysis(List<MemorySlotSampleLib> samples)
        {
            // Only Sample objects with an analysis count, and existing averages are left out so an
            // average is never averaged again. Null or no such samples give null.
            List<Analysis> analyses = samples?.OfType<Sample>().Where(s => !s.IsAverage && s.Analysis != null).Select(s => s.Analysis).ToList();
            if (analyses == null || analyses.Count == 0)
                return null;

            Analysis avg = analyses[0].Copy();
            for (int g = 0; g < DataStructs.GAS_NUMBER; g++)
                avg.SetGasValue(g, Average(analyses.Select(a => a.GetGasValue(g))));
            avg.Tair = Average(analyses.Select(a => a.Tair));
            avg.Tflue = Average(analyses.Select(a => a.Tflue));
            avg.Pdraft = Average(analyses.Select(a => a.Pdraft));
            avg.Pgas = Average(analyses.Select(a => a.Pgas));
            avg.Number = 0xFFFF;
            return avg;
        }

        private static DataStructs.M64RAW Average(IEnumerable<DataStructs.M64RAW> values)
        {
            List<m64> all = values.Select(v => new m64(v)).ToList();
            List<m64> ok = all.Where(m => m.Status == MEAS_STATUS_ENUM.MEAS_OK).ToList();
            // values is never empty here because AverageAnalysis passes one value per analysis.
            // With no valid value, the first value is returned as it is, keeping its status.
            if (ok.Count == 0)
                return all[0].ToM64RAW();

            // Example: OK values 3.0 and 4.0 plus one invalid value give (3.0 + 4.0) / 2 = 3.5.
            m64 mean = new m64(ok.Sum(m => m.ToDecimal()) / ok.Count, ok[0]);
            return mean.ToM64RAW();
        }
    }
}
