/*
 * Builds analyzer reports and delegates the family-specific work to subclasses. Factory and
 * QrFactory choose the concrete manager. GetReportData runs the subclass's BindReportData,
 * substitutes an empty ReportData when that returns null, and otherwise lets reportStringsManager
 * attach auxiliary measures using J1 labels taken from the optional measurement list.
 * initMatrixValues is a shared helper that fills a header matrix and a data matrix row by row with
 * tags, localized labels and units. GetReportData and ConvertSnapToMemory both use
 * reportStringsManager, which this class never assigns, so it must hold an instance before they
 * run; Dispose clears it.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K1.Data.Analyzer;
using AASW08_Lib.Core.J1;
using mitevex.j1grpc;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace AASW08_Lib.Core.Report
{
    /// <summary>
    /// Report manager abstract class.
    /// </summary>
    public abstract class ReportManager : IDisposable
    {
        /// <summary>
        /// The dealer.
        /// </summary>
        protected DEALER_ENUM? dealer;
        /// <summary>
        /// The analyzer family.
        /// </summary>
        protected e_AnalyzerType family;
        /// <summary>
        /// The report strings manager.
        /// </summary>
        protected ReportStringsManager reportStringsManager;

        /// <summary>
        /// Binds the report data.
        /// </summary>
        /// <param name="record">The record.</param>
        /// <param name="analysesList">The analyses list.</param>
        /// <param name="model">The model.</param>
        /// <param name="serialNum">The serial number.</param>
        /// <param name="sensors">The sensors.</param>
        /// <param name="cfg5">The cfg5.</param>
        /// <param name="fuel">The fuel.</param>
        /// <param name="fraAnalysisAvailable">The FRA analysis available.</param>
        /// <param name="H2">if set to <c>true</c> [h2].</param>
        /// <param name="k1Adata">The k1Adata.</param>
        /// <param name="recordNotes">The record notes.</param>
        /// <param name="notes1based">The notes1based: K1 notes ids come 1-based</param>
        /// <param name="j1MeasList">The J1 (optional) measurements list.</param>
        /// <returns>ReportData.</returns>
        protected abstract ReportData BindReportData(MemorySlotLib record, byte[] analysesList,
            string model, string serialNum, List<SensorLib> sensors, Configuration5 cfg5,
            FuelLib fuel, byte altitudeMu, ANALYSIS_AVAIL_ENUM fraAnalysisAvailable, bool H2,
            K1AnalyzerData k1Adata, string recordNotes,
            Dictionary<uint, string> notes1based, IEnumerable<AnalysisDataElement> j1MeasList = null);

        /// <summary>
        /// Factory method for ReportManager.
        /// </summary>
        /// <param name="family">The produt family.</param>
        /// <param name="dealer">The dealer.</param>
        /// <returns>ReportManager.</returns>
        public static ReportManager Factory(e_AnalyzerType family, DEALER_ENUM? dealer)
        {
            // Only the four families below have a manager. Any other e_AnalyzerType value falls
            // through to the null return, so callers must check the result.
            switch (family)
            {
                case e_AnalyzerType.K0: return new K0.Report.K0ReportManager(dealer);
                case e_AnalyzerType.K2: return new K2.Report.K2ReportManager(dealer);
                case e_AnalyzerType.K6: return new K6.Report.K6ReportManager(dealer);
                case e_AnalyzerType.K1: return new K1.Report.K1ReportManager(dealer);
            }

            // This is reached for any family without a case above. Callers get null rather than an
            // exception.
            return null;
        }

        /// <summary>
        /// Factory method for QrReportManager.
        /// </summary>
        /// <param name="dealer">The dealer.</param>
        /// <returns>ReportManager.</returns>
        public static ReportManager QrFactory(DEALER_ENUM? dealer)
        {
            // The family argument is not taken here, so every call returns a QrReportManager no
            // matter which analyzer produced the data.
            return new QrReportManager(dealer);
        }

        /// <summary>
        /// Only the dealer and family are stored. reportStringsManager is left unset, so whatever
        /// builds the concrete manager must assign it before GetReportData or ConvertSnapToMemory
        /// is called.
        /// </summary>
        public ReportManager(DEALER_ENUM? dealer, e_AnalyzerType family)
        {
            this.dealer = dealer;
            this.family = family;
        }

        /// <summary>
        /// Get report data
        /// Report is an assembly of 1 or more ReportRows.
        /// A ReportRow is an assembly of 1 or more ReportFields.
        /// </summary>
        /// <param name="record">The MemorySlotLib CGR record retrieved from local DB.</param>
        /// <param name="analysesList">The analyses list.</param>
        /// <param name="model">The model.</param>
        /// <param name="serialNum">The serial number.</param>
        /// <param name="sensors">The sensors.</param>
        /// <param name="cfg5">The cfg5.</param>
        /// <param name="fuel">The fuel.</param>
        /// <param name="fraAnalysisAvailable">The FRA analysis available.</param>
        /// <param name="H2">if set to <c>true</c> [h2].</param>
        /// <param name="k1Adata">The k1Adata.</param>
        /// <param name="recordNotes">The record notes.</param>
        /// <param name="j1MeasList">The J1 (optional) measurements list.</param>
        /// <returns>ReportData.</returns>
        public ReportData GetReportData(
            MemorySlotLib record, byte[] analysesList, string model, string serialNum,
            List<SensorLib> sensors, Configuration5 cfg5, FuelLib fuel,
            byte altitudeMu, ANALYSIS_AVAIL_ENUM fraAnalysisAvailable,
            bool H2 = false, K1AnalyzerData k1Adata = null, string recordNotes = null,
            Dictionary<uint, string> notes1based = null,
            IEnumerable<AnalysisDataElement> j1MeasList = null
            )
        {
            // All arguments go to the subclass unchanged, including the optional ones left at
            // their defaults. notes1based keys are 1-based as documented on BindReportData, so no
            // index shift happens here.
            ReportData data = BindReportData(
                record, analysesList, model, serialNum, sensors, cfg5, fuel,
                altitudeMu, fraAnalysisAvailable, H2, k1Adata, recordNotes, notes1based,
                j1MeasList);

            // The fallback ReportData is built from the current UI culture name, the current time
            // and this manager's family. It returns before BindAuxiliaryMeasures, so a failed bind
            // never reaches reportStringsManager.
            if (data == null)
            {
                RPTMAN_E($"Report data is null for model: {model} and serial number: {serialNum}");
                return new ReportData(
                    LanguageManager.Instance.Culture.Name,
                    DateTime.Now,
                    0,
                    family,
                    false
                );
            }
            // The null-conditional keeps analysesForJ1 null when no J1 list is passed, and
            // downstream code reads null as non-J1 mode. ToList converts each element once, so a
            // lazy sequence is not enumerated again later.
            var analysesForJ1 = j1MeasList?.Select(i => i.ToMeasLabel()).ToList();
            // This runs only after the null check, so BindAuxiliaryMeasures always receives a
            // non-null data object built by the subclass.
            reportStringsManager.BindAuxiliaryMeasures(record, data, cfg5, fraAnalysisAvailable, altitudeMu, analysesForJ1);
            return data;
        }

        /// <summary>
        /// Convert an analyzer data snapshot into a compact memory using K0 style coding.
        /// </summary>
        /// <param name="dt">The dt.</param>
        /// <param name="sampleDate">The sample date.</param>
        /// <param name="sampleNumber">The sample number.</param>
        /// <param name="aData">Data Helper object.</param>
        /// <returns>MemorySlotLib.</returns>
        public MemorySlotLib ConvertSnapToMemory(DataOutput dt, DateTime sampleDate, ushort? sampleNumber, AnalyzerData aData)
        {

            // This is a straight pass-through, so its behaviour on null or partial snapshots is
            // whatever reportStringsManager implements.
            return reportStringsManager.ConvertSnapToMemory(dt, sampleDate, sampleNumber, aData);
        }

        /// <summary>
        /// Initializes the matrix definition for the provided report data.
        /// </summary>
        /// <param name="headerMatrix">The header matrix.</param>
        /// <param name="dataMatrix">The data matrix.</param>
        /// <param name="reportList">The report list.</param>
        /// <param name="reportListCount">The report list count.</param>
        /// <param name="sensors">The sensors.</param>
        /// <param name="cfg5">The CFG5.</param>
        /// <param name="altitudeUnitS">The altitude unit string.</param>
        /// <param name="H2">if set to <c>true</c> [h2].</param>
        /// <param name="k1Adata">The k1Adata.</param>
        /// <param name="analysesForJ1">The analyses for J1.</param>
        protected void initMatrixValues(string[,] headerMatrix, string[,] dataMatrix, byte[] reportList,
            int reportListCount, List<SensorLib> sensors, Configuration5 cfg5, string altitudeUnitS, bool H2, K1AnalyzerData k1Adata,
            List<J1MeasLabel> analysesForJ1 = null)
        {
            // A null matrix or report list makes the method return without writing anything, and
            // no error is logged. reportListCount is not checked against reportList.Length, so the
            // caller must keep it within the array.
            if (headerMatrix == null || dataMatrix == null || reportList == null)
                return;

            // J1 mode depends only on whether a label list was supplied, even an empty one. In J1
            // mode several header rows get different labels, and rows that are otherwise blank get
            // a label.
            bool isJ1 = analysesForJ1 != null;
            int homeRow = 0;
            headerMatrix[homeRow, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_NUMBER;
            headerMatrix[homeRow, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangConsts.SERIAL_NUMBER];
            // Each header row ends by writing the default value into the column after the unit
            // column and then advancing homeRow. headerMatrix therefore needs at least
            // MU_COLUMN_INDEX + 2 columns and, with the 20 rows written below, at least 20 rows.
            headerMatrix[homeRow++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;
            headerMatrix[homeRow, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_MODEL;
            headerMatrix[homeRow, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangConsts.ANALYZER_MODEL];
            headerMatrix[homeRow++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;
            headerMatrix[homeRow, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_SERIAL_NUMBER;
            headerMatrix[homeRow, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangConsts.SERIAL];
            headerMatrix[homeRow++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;
            headerMatrix[homeRow, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_CLIENT;
            headerMatrix[homeRow, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangConsts.CLIENT];
            headerMatrix[homeRow++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;
            headerMatrix[homeRow, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_CLIENT_ADDRESS_1;
            // From here, client and burner rows choose their label by isJ1. Where the non-J1
            // branch is an empty string, that row shows no label outside J1 mode.
            headerMatrix[homeRow, ReportData.LABEL_COLUMN_INDEX] = isJ1 ? LanguageManager.Instance[3703] : LanguageManager.Instance[LangConsts.ADDRESS_1];
            headerMatrix[homeRow++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;
            headerMatrix[homeRow, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_CLIENT_ADDRESS_2;
            headerMatrix[homeRow, ReportData.LABEL_COLUMN_INDEX] = isJ1 ? LanguageManager.Instance[LangConsts.ADDRESS_3] : "";
            headerMatrix[homeRow++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;
            headerMatrix[homeRow, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_CLIENT_ADDRESS_3;
            headerMatrix[homeRow, ReportData.LABEL_COLUMN_INDEX] = isJ1 ? LanguageManager.Instance[3150] : "";
            headerMatrix[homeRow++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;
            headerMatrix[homeRow, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_CLIENT_PHONE;
            headerMatrix[homeRow, ReportData.LABEL_COLUMN_INDEX] = isJ1 ? LanguageManager.Instance[LangConsts.TYPE] : LanguageManager.Instance[LangConsts.PHONE];
            headerMatrix[homeRow++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;
            headerMatrix[homeRow, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_BURNER;
            // The burner labels depend on the dealer, cast to a nullable byte, so a null dealer is
            // passed on as null.
            headerMatrix[homeRow, ReportData.LABEL_COLUMN_INDEX] = isJ1 ? LanguageManager.Instance[263] : LangConsts.Burner((byte?)dealer);
            headerMatrix[homeRow++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;
            headerMatrix[homeRow, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_BURNER_ADDRESS_1;
            headerMatrix[homeRow, ReportData.LABEL_COLUMN_INDEX] = isJ1 ? LanguageManager.Instance[657] : LangConsts.BurnerAddress((byte?)dealer);
            headerMatrix[homeRow++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;
            headerMatrix[homeRow, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_BURNER_ADDRESS_2;
            headerMatrix[homeRow, ReportData.LABEL_COLUMN_INDEX] = isJ1 ? LanguageManager.Instance[655] : "";
            headerMatrix[homeRow++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;
            headerMatrix[homeRow, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_BURNER_ADDRESS_3;
            headerMatrix[homeRow, ReportData.LABEL_COLUMN_INDEX] = isJ1 ? LanguageManager.Instance[LangConsts.SERIAL] : "";
            headerMatrix[homeRow++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;
            headerMatrix[homeRow, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_EMAIL;
            headerMatrix[homeRow, ReportData.LABEL_COLUMN_INDEX] = isJ1 ? LanguageManager.Instance[LangConsts.TYPE] : LanguageManager.Instance[LangConsts.ADDRESS_3];
            headerMatrix[homeRow++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;
            headerMatrix[homeRow, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_OPERATOR;
            headerMatrix[homeRow, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangConsts.OPERATOR];
            headerMatrix[homeRow++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;
            headerMatrix[homeRow, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_ALTITUDE;
            headerMatrix[homeRow, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangConsts.ALTITUDE];
            // Altitude is the only header row whose unit comes from the caller, through
            // altitudeUnitS. Earlier rows leave the unit column untouched.
            headerMatrix[homeRow, ReportData.MU_COLUMN_INDEX] = altitudeUnitS;
            headerMatrix[homeRow++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;
            headerMatrix[homeRow, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_COMAIR;
            headerMatrix[homeRow, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangConsts.COMAIR];
            // The unit cell of the COMAIR row holds the TAG_H2O string rather than a localized
            // unit.
            headerMatrix[homeRow, ReportData.MU_COLUMN_INDEX] = ReportStringsManager.TAG_H2O;
            headerMatrix[homeRow++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;
            headerMatrix[homeRow, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_FUEL;
            headerMatrix[homeRow, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangConsts.FUEL];
            // The three fuel rows clear the unit column explicitly. Their values are filled in
            // later, against the tags set here.
            headerMatrix[homeRow, ReportData.MU_COLUMN_INDEX] = "";
            headerMatrix[homeRow++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;
            headerMatrix[homeRow, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_FUEL_TYPE;
            headerMatrix[homeRow, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangConsts.TYPE];
            headerMatrix[homeRow, ReportData.MU_COLUMN_INDEX] = "";
            headerMatrix[homeRow++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;
            headerMatrix[homeRow, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_FUEL_PHASE;
            headerMatrix[homeRow, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangConsts.FLUID_PHASE_E_F];
            headerMatrix[homeRow, ReportData.MU_COLUMN_INDEX] = "";
            headerMatrix[homeRow++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;
            // The twentieth and last header row always uses the dealer's burner-address label,
            // whatever isJ1 is. It is also the only row whose default-value column is set to an
            // empty string instead of DEFAULT_VALUE.
            headerMatrix[homeRow, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_ADE_ADDRESS_FOR_J1;
            headerMatrix[homeRow, ReportData.LABEL_COLUMN_INDEX] = LangConsts.BurnerAddress((byte?)dealer);
            headerMatrix[homeRow, ReportData.MU_COLUMN_INDEX] = "";
            headerMatrix[homeRow++, ReportData.MU_COLUMN_INDEX + 1] = "";


            // The data matrix starts again at row 0. It only writes the tag, label and unit
            // columns, so it needs MU_COLUMN_INDEX + 1 columns.
            homeRow = 0;
            dataMatrix[homeRow, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_NUMBER;
            dataMatrix[homeRow, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangConsts.RECORD];
            dataMatrix[homeRow++, ReportData.MU_COLUMN_INDEX] = "";
            dataMatrix[homeRow, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_DATE;
            dataMatrix[homeRow, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangConsts.DATE];
            dataMatrix[homeRow++, ReportData.MU_COLUMN_INDEX] = "";
            dataMatrix[homeRow, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_NOTE;
            dataMatrix[homeRow, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangConsts.NOTE];
            dataMatrix[homeRow++, ReportData.MU_COLUMN_INDEX] = "";

            // The data matrix needs 3 + reportListCount + (H2 ? 1 : 0) + 1 rows. For example, with
            // reportListCount = 5 and H2 true, rows 0–2 are record, date and note, rows 3–7 are
            // the analyses, row 8 is water mix and row 9 is type, which makes 10 rows.
            for (int i = 0; i < reportListCount; i++)
            {
                // J1 labels are paired with report entries by position. If there are 3 labels and
                // reportListCount is 5, entries 0–2 get labels and entries 3 and 4 get null, so
                // they are resolved as non-J1 rows.
                J1MeasLabel measRow = analysesForJ1?.Count > i? analysesForJ1[i] : null;
                dataMatrix[homeRow, ReportData.TAG_COLUMN_INDEX] = reportStringsManager.GetTag(reportList[i], measRow);
                dataMatrix[homeRow, ReportData.LABEL_COLUMN_INDEX] = reportStringsManager.GetLabel(reportList[i], cfg5, sensors, k1Adata, measRow);
                // Without a J1 label the unit selector passed on is 0. With one, the label's MU is
                // cast to byte, so values above 255 would be truncated by the cast.
                dataMatrix[homeRow++, ReportData.MU_COLUMN_INDEX] = reportStringsManager.GetMU(reportList[i], cfg5, (byte)(measRow != null ? analysesForJ1[i].MU : 0), k1Adata);
            }

            // The water-mix row is inserted only for H2, which moves the final TYPE row down by
            // one.
            if (H2)
            {
                dataMatrix[homeRow, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_H2O;
                dataMatrix[homeRow, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangConsts.WATERMIX];
                dataMatrix[homeRow++, ReportData.MU_COLUMN_INDEX] = "";
            }
            // The last data row has an empty unit because, as the trailing comment notes, its
            // values already carry localized units.
            dataMatrix[homeRow, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_FTP;
            dataMatrix[homeRow, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangConsts.TYPE];
            dataMatrix[homeRow++, ReportData.MU_COLUMN_INDEX] = "";// units are already localized into model vars(T,P, Mass, Vol, SG)
        }

        /// <summary>
        /// This only drops the reference; it does not dispose reportStringsManager. A later
        /// GetReportData would still run BindReportData and then fail when it reaches
        /// reportStringsManager, so the manager must not be used after Dispose.
        /// </summary>
        public void Dispose()
        {
            reportStringsManager = null;
        }

        /// <summary>
        /// Logs an information message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caller">The caller.</param>
        protected void RPTMAN_I(string message, [CallerMemberName] string caller = "RPTMAN_I")
        {
            // The caller name is filled in by CallerMemberName, so messages are prefixed with the
            // calling method's name and logged under the REPO_ANLS category.
            Logger.I($"{caller}: {message}", "REPO_ANLS");
        }

        /// <summary>
        /// Logs an error message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caller">The caller.</param>
        protected void RPTMAN_E(string message, [CallerMemberName] string caller = "RPTMAN_E")
        {
            // This mirrors RPTMAN_I, but it logs at error level, passes null as the second
            // Logger.E argument and uses a semicolon after the caller name.
            Logger.E($"{caller}; {message}", null, "REPO_ANLS");
        }


    }


}
