/*
 * Supplies fixed sample content. The constructor fills two observable collections once with
 * hard-coded measure rows and chart series. After that, every property returns one of those
 * collections, a literal, or a localized string looked up by numeric key. Only ChartButtonEnabled
 * and ShowChartsForAlarm are derived, from Measures and Charts respectively. Only PrintButtonBusy
 * keeps a value assigned after construction, since the SampleNotes setter discards its input, and
 * the class itself raises no property-change events.
 */
using AASW08_Lib.Core.Data.Models;
using MITEVEX.Lang.Core;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SYBENO.DesignData
{
    public class AnalysisViewModelDD
    {
        /// <summary>
        /// Built once in the constructor. Measures hands out this same instance rather than a copy,
        /// so a caller that adds or removes items changes what every later read, and
        /// ChartButtonEnabled, sees.
        /// </summary>
        private ObservableCollection<PrintMeasure> measures;
        /// <summary>
        /// Built once in the constructor and returned as the same instance by ChartLinesChoosen, so
        /// changes made through that property persist here.
        /// </summary>
        private ObservableCollection<EVVARIO.Models.Charts.ChartSeriesConfig> chartLinesChoosen;

        public AnalysisViewModelDD()
        {
            measures = new ObservableCollection<PrintMeasure>();
            
            // Only this first row sets Alarmed to true; the other thirteen leave it unset. Names
            // repeat in the list (NO3N appears eight times), so code reading Measures cannot use
            // Name as a unique key.
            measures.Add(new PrintMeasure() { Name = "CODL", Description = "CODL", Unit = "mg/l", Value = "0.0", Alarmed = true });
            measures.Add(new PrintMeasure() { Name = "NH4N", Description = "NH4N", Unit = "mg/a", Value = "0.0" });
            measures.Add(new PrintMeasure() { Name = "PO4P", Description = "Phosphat", Unit = "mg/l", Value = "0.0" });
            measures.Add(new PrintMeasure() { Name = "NO3N", Description = "NO3N", Unit = "mg/l", Value = "0.0" });
            measures.Add(new PrintMeasure() { Name = "NO3N", Description = "NO3N", Unit = "mg/l", Value = "0.0" });
            measures.Add(new PrintMeasure() { Name = "NO3N", Description = "NO3N", Unit = "mg/l", Value = "0.0" });
            measures.Add(new PrintMeasure() { Name = "NO3N", Description = "NO3N", Unit = "mg/l", Value = "0.0" });
            measures.Add(new PrintMeasure() { Name = "TP", Description = "TP", Unit = "mg/l", Value = "0.0" });
            measures.Add(new PrintMeasure() { Name = "PO4P", Description = "Phosphat", Unit = "mg/l", Value = "0.0" });
            measures.Add(new PrintMeasure() { Name = "NO3N", Description = "NO3N", Unit = "mg/l", Value = "0.0" });
            measures.Add(new PrintMeasure() { Name = "NO3N", Description = "NO3N", Unit = "mg/l", Value = "0.0" });
            measures.Add(new PrintMeasure() { Name = "NO3N", Description = "NO3N", Unit = "mg/l", Value = "0.0" });
            measures.Add(new PrintMeasure() { Name = "NO3N", Description = "NO3N", Unit = "mg/l", Value = "0.0" });
            measures.Add(new PrintMeasure() { Name = "CODL", Description = "CODL", Unit = "mg/l", Value = "0.0" });

            // The list ends up with 29 entries. The last 27 are identical TOC series in blue, and
            // only the first series assigns Value.
            chartLinesChoosen = new ObservableCollection<EVVARIO.Models.Charts.ChartSeriesConfig>();
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("CODL", "CODL", "Photometer Real") { ForeColorUser = System.Drawing.Color.Red, MeasUnit = "mg/a", Value = "0.0" });
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("NH4N", "NH4N", "Photometer Real") { ForeColorUser = System.Drawing.Color.Green, MeasUnit = "mg/l" });
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("TOC", "Temperatur Oven", "mg/a") { ForeColorUser = System.Drawing.Color.Blue, MeasUnit = "NH4N" });
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("TOC", "Temperatur Oven", "mg/a") { ForeColorUser = System.Drawing.Color.Blue, MeasUnit = "NH4N" });
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("TOC", "Temperatur Oven", "mg/a") { ForeColorUser = System.Drawing.Color.Blue, MeasUnit = "NH4N" });
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("TOC", "Temperatur Oven", "mg/a") { ForeColorUser = System.Drawing.Color.Blue, MeasUnit = "NH4N" });
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("TOC", "Temperatur Oven", "mg/a") { ForeColorUser = System.Drawing.Color.Blue, MeasUnit = "NH4N" });
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("TOC", "Temperatur Oven", "mg/a") { ForeColorUser = System.Drawing.Color.Blue, MeasUnit = "NH4N" });
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("TOC", "Temperatur Oven", "mg/a") { ForeColorUser = System.Drawing.Color.Blue, MeasUnit = "NH4N" });
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("TOC", "Temperatur Oven", "mg/a") { ForeColorUser = System.Drawing.Color.Blue, MeasUnit = "NH4N" });
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("TOC", "Temperatur Oven", "mg/a") { ForeColorUser = System.Drawing.Color.Blue, MeasUnit = "NH4N" });
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("TOC", "Temperatur Oven", "mg/a") { ForeColorUser = System.Drawing.Color.Blue, MeasUnit = "NH4N" });
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("TOC", "Temperatur Oven", "mg/a") { ForeColorUser = System.Drawing.Color.Blue, MeasUnit = "NH4N" });
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("TOC", "Temperatur Oven", "mg/a") { ForeColorUser = System.Drawing.Color.Blue, MeasUnit = "NH4N" });
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("TOC", "Temperatur Oven", "mg/a") { ForeColorUser = System.Drawing.Color.Blue, MeasUnit = "NH4N" });
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("TOC", "Temperatur Oven", "mg/a") { ForeColorUser = System.Drawing.Color.Blue, MeasUnit = "NH4N" });
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("TOC", "Temperatur Oven", "mg/a") { ForeColorUser = System.Drawing.Color.Blue, MeasUnit = "NH4N" });
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("TOC", "Temperatur Oven", "mg/a") { ForeColorUser = System.Drawing.Color.Blue, MeasUnit = "NH4N" });
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("TOC", "Temperatur Oven", "mg/a") { ForeColorUser = System.Drawing.Color.Blue, MeasUnit = "NH4N" });
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("TOC", "Temperatur Oven", "mg/a") { ForeColorUser = System.Drawing.Color.Blue, MeasUnit = "NH4N" });
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("TOC", "Temperatur Oven", "mg/a") { ForeColorUser = System.Drawing.Color.Blue, MeasUnit = "NH4N" });
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("TOC", "Temperatur Oven", "mg/a") { ForeColorUser = System.Drawing.Color.Blue, MeasUnit = "NH4N" });
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("TOC", "Temperatur Oven", "mg/a") { ForeColorUser = System.Drawing.Color.Blue, MeasUnit = "NH4N" });
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("TOC", "Temperatur Oven", "mg/a") { ForeColorUser = System.Drawing.Color.Blue, MeasUnit = "NH4N" });
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("TOC", "Temperatur Oven", "mg/a") { ForeColorUser = System.Drawing.Color.Blue, MeasUnit = "NH4N" });
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("TOC", "Temperatur Oven", "mg/a") { ForeColorUser = System.Drawing.Color.Blue, MeasUnit = "NH4N" });
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("TOC", "Temperatur Oven", "mg/a") { ForeColorUser = System.Drawing.Color.Blue, MeasUnit = "NH4N" });
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("TOC", "Temperatur Oven", "mg/a") { ForeColorUser = System.Drawing.Color.Blue, MeasUnit = "NH4N" });
            chartLinesChoosen.Add(new EVVARIO.Models.Charts.ChartSeriesConfig("TOC", "Temperatur Oven", "mg/a") { ForeColorUser = System.Drawing.Color.Blue, MeasUnit = "NH4N" });
        }

		public ObservableCollection<PrintMeasure> Measures { get { return measures; } }

		/// <summary>
		/// Fetched anew on every read from LanguageManager.Instance, indexed by a numeric key. This
		/// differs from the plain literal strings returned elsewhere in this class.
		/// </summary>
		public string ChangeViewText { get { return LanguageManager.Instance[3127, false]; } }

		/// <summary>
		/// Constant flags. No state here can change them, so any layout that depends on them always
		/// shows the same combination.
		/// </summary>
		public bool PauseButtonVisible { get { return true; } }

		public bool ImportButtonEnabled { get { return true; } }

		/// <summary>
		/// Always the play icon name; no state exists here that would select a different icon.
		/// </summary>
		public string StartPauseAnalysisIcon { get { return "fa-play"; } }

		public string StartPauseAnalysisText { get { return LanguageManager.Instance[3201, false]; } }

		public string SampleNotesCommandText { get { return LanguageManager.Instance[3368, false]; } }

		/// <summary>
		/// Preformatted text, not a DateTime value, so no culture-specific formatting is applied to
		/// it.
		/// </summary>
		public string SampleNotesCurrent { get { return "24.07.2023 08:02"; } }

		public string PumpButtonText { get { return LanguageManager.Instance[3129, false]; } }

		public bool PumpButtonEnabled { get { return false; } }

		public bool PumpButtonBusy { get { return false; } }

		/// <summary>
		/// The only property in this class whose setter keeps its value. A write is returned by
		/// later reads, unlike the setter of SampleNotes.
		/// </summary>
		public bool PrintButtonBusy { get; set; } = false;

		public bool PrintSupportedByAna { get { return false; } }

		public bool Charts { get { return false; } }

		/// <summary>
		/// Mirrors Charts, so it is false for as long as Charts returns false.
		/// </summary>
		public bool ShowChartsForAlarm { get { return Charts; } }

		public string AZeroCleanIcon { get {
				return "fa-tint";
			} }

		public string StatusL1L2 { get { return "FO03L1L2"; } }

		public bool StatusAZero { get { return true; } }

		public bool StatusClean { get { return false; } }

		public string DataLoggerStatistics { get { return "1/1"; } }

		/// <summary>
		/// Derived rather than fixed. For example, with the fourteen rows the constructor adds,
		/// Count is 14 and the result is true. It turns false only if a caller empties the shared
		/// Measures collection.
		/// </summary>
		public bool ChartButtonEnabled { get { return Measures.Count > 0; } }

		public string CsvIcon { get {
				return "fa-table";
			} }

		/// <summary>
		/// Exposes the field built in the constructor, 29 entries, as the same instance on every
		/// read.
		/// </summary>
		public ObservableCollection<EVVARIO.Models.Charts.ChartSeriesConfig> ChartLinesChoosen { get { return chartLinesChoosen; } }

		public string ChartsRealtimeIcon { get { return "fa-area-chart"; } }

		public bool IsPc { get { return false; } }

		public bool Alarmed { get { return false; } }

		public string AlarmDescription { get {
				return "Alarm Description";
			} }

		/// <summary>
		/// Returns true while H20021 returns false; BaseViewModelDD declares members with the same
		/// names and the opposite values.
		/// </summary>
		public bool H20020 { get { return true; } }

		public bool H20021 { get { return false; } }

		public string H2TotalTime { get { return "TotalTimeValue"; } }

		public string H2Stage { get { return "H2Stage"; } }

		public string H2Cycles { get { return "H2Cycles"; } }

		public string H2PeriodicStartDateCountdown { get { return "H2PeriodicStartDateCountdown"; } }

		public bool SampleNotesSaving { get { return false; } }

		public bool SampleNotesEnabled { get { return false; } }

		public string SampleNotes { get {
				// The text carries HTML tags, so whatever displays it receives markup rather than
				// plain text.
				return "Testdatenanalysen<br/>and some <b>markups</b>";
			} set {
				// The empty statement discards the assigned value, so a read after any write still
				// returns the literal above.
				;
			} }
	}
}
