/*
 * Builds the ReportData for one stored K1 memory record. The raw analysis list is first filtered
 * through ReportsListGet. A header matrix and a data matrix are then sized, passed to
 * initMatrixValues and filled, with one data column per sample placed after the unit column.
 * Records that are not K1Memory get a ReportData whose matrices this method leaves unset.
 */
using System.Collections;
using System.Collections.Generic;
using AASW08_Lib.Core;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K1;
using AASW08_Lib.Core.K1.Data.Analyzer;
using AASW08_Lib.Core.Report;
using MITEVEX.Lang.Core;
using mitevex.j1grpc;

namespace AASW08_Lib.Core.K1.Report {
	public class K1ReportManager : ReportManager {
		internal K1ReportManager(DEALER_ENUM? dealer) : base(dealer, e_AnalyzerType.K1) {
			reportStringsManager = new K1ReportStringsManager(dealer);
		}

		protected override ReportData BindReportData(
			MemorySlotLib memorySlot, byte[] analysesListAll, string model, string serialNum, List<SensorLib> bogusens, Configuration5 bogus, FuelLib fuel, byte altitudeMu, ANALYSIS_AVAIL_ENUM fraAnalysisAvail, bool H2,
			K1AnalyzerData k1Adata, string notesForRecord = null, Dictionary<uint, string> notes1based = null, IEnumerable<AnalysisDataElement> j1MeasList = null) {
			byte[] analysesList = K1DataStructsFunctions.ReportsListGet(analysesListAll, out int addnum);

			K1Memory mem = memorySlot as K1Memory;
			ReportData data = new ReportData(LanguageManager.Instance.Culture.Name, memorySlot.Datetime, memorySlot.Number, e_AnalyzerType.K1, false);

			if (mem != null) {
				// The data rows are number, date, time, one row per kept analysis and a note,
				// hence 4 + addnum. The columns run up to the unit column plus one per sample. For
				// example, 2 analyses and 3 samples give a 6 by MU_COLUMN_INDEX + 4 matrix.
				int maxrows = ReportData.MU_COLUMN_INDEX + 1 + mem.Samples.Count;
				data.DataMatrix = new string[4 + addnum, maxrows];

				data.HeaderMatrix = new string[ReportData.HEADER_ROWS_TOTAL, ReportData.MU_COLUMN_INDEX + 2];

				initMatrixValues(data.HeaderMatrix, data.DataMatrix, analysesList, addnum, bogusens, bogus, K1DataStructsFunctions.MU((MeasUnitType)altitudeMu), H2, k1Adata);

				int col = ReportData.MU_COLUMN_INDEX, row = 0;

				// Nineteen values go into consecutive header rows of the value column, so
				// HEADER_ROWS_TOTAL must be at least 19.
				data.HeaderMatrix[row++, col + 1] = mem.Number.ToString();
				data.HeaderMatrix[row++, col + 1] = model;
				data.HeaderMatrix[row++, col + 1] = serialNum;
				data.HeaderMatrix[row++, col + 1] = "";
				data.HeaderMatrix[row++, col + 1] = "";
				data.HeaderMatrix[row++, col + 1] = "";
				data.HeaderMatrix[row++, col + 1] = "";
				data.HeaderMatrix[row++, col + 1] = "";
				data.HeaderMatrix[row++, col + 1] = "";
				data.HeaderMatrix[row++, col + 1] = "";
				data.HeaderMatrix[row++, col + 1] = "";
				data.HeaderMatrix[row++, col + 1] = "";
				data.HeaderMatrix[row++, col + 1] = "";
				data.HeaderMatrix[row++, col + 1] = "";
				data.HeaderMatrix[row++, col + 1] = mem.Conditions.Altitude.ToString();
				data.HeaderMatrix[row++, col + 1] = mem.Conditions.RHair.ToString();
				data.HeaderMatrix[row++, col + 1] = fuel != null ? fuel.Name : LangConsts.DEFAULT_VALUE;
				data.HeaderMatrix[row++, col + 1] = notesForRecord;
				data.HeaderMatrix[row++, col + 1] = ((byte?)fuel?.Phase)?.ToString();

				row = 0;

				// Blank entries are replaced by translation 11-15, such as the fixed empty rows, a
				// null record note or the null phase of a missing fuel.
				while (row < ReportData.HEADER_ROWS_TOTAL) {
					if (string.IsNullOrWhiteSpace(data.HeaderMatrix[row, col + 1])) {
						data.HeaderMatrix[row, col + 1] = LanguageManager.Instance.GetTranslation("11-15");
					}

					row++;
				}

				foreach (K1MemorySample samp in mem.Samples) {
					row = 0;

					if (!samp.IsAverage) {
						data.DataMatrix[row++, col + 1] = samp.Number.ToString();
					} else {
						data.DataMatrix[row++, col + 1] = LanguageManager.Instance.GetTranslation("9-4");
					}

					data.DataMatrix[row++, col + 1] = samp.Date;
					data.DataMatrix[row++, col + 1] = samp.Time;

					// The row guard keeps the last row free for the sample's note.
					for (int k = 0; k < analysesList.Length && row < data.DataMatrix.GetLength(0) - 1; k++) {
						data.DataMatrix[row++, col + 1] = reportStringsManager.GetValue(analysesList[k], samp, null, null, null, out bool isAlarm);
						data.AlarmsVolatile.TryAdd(reportStringsManager.GetTag(analysesList[k]), isAlarm);
					}

					// A null dictionary, a missing sample number or a null note each give an empty
					// note.
					if (notes1based?.ContainsKey(samp.Number) == true) {
						data.DataMatrix[row++, col + 1] = notes1based[samp.Number] ?? "";
					} else {
						data.DataMatrix[row++, col + 1] = "";
					}

					// Each sample moves one column to the right, starting at MU_COLUMN_INDEX + 1.
					col++;
				}
			}

			return data;
		}
	}
}
