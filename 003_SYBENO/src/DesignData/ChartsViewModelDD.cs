/*
 * Holds fixed sample data for a charts screen. The constructor fills one list of printable
 * measurements and one list of chart series settings. The properties hand out those lists along
 * with constant flags and texts looked up by numeric key from the language manager. Nothing in the
 * class changes the lists after construction, and the only writable state is the print-busy flag.
 */
using AASW08_Lib.Core.Data.Measurements;
using AASW08_Lib.Core.Data.Models;
using EVVARIO.Models.Charts;
using MITEVEX.Lang.Core;
using System.Collections.ObjectModel;
using System.Drawing;

namespace SYBENO.DesignData
{
    public class ChartsViewModelDD
    {
        #region Vars

        /// <summary>
        /// Fourteen sample measurements, filled in the constructor and exposed as Measures; each
        /// value is stored as a display string, not a number.
        /// </summary>
        private ObservableCollection<PrintMeasure> _measures;
        /// <summary>
        /// Twenty-five series settings, one per chart line, exposed as ChartLinesConfig.
        /// </summary>
        private ObservableCollection<ChartSeriesConfig> _chartLinesConfig;
        /// <summary>
        /// Backing field for PrintButtonBusy; it starts false.
        /// </summary>
        private bool _printButtonBusy;

        #endregion

        #region Constructor

        public ChartsViewModelDD()
        {
            // Entries repeat names such as NOx and SO₂, so the list is not keyed by name and
            // readers must allow duplicates.
            _measures = new ObservableCollection<PrintMeasure>();
            _measures.Add(new PrintMeasure { Name = "SO₂", Description = "SO₂", Unit = "ppm", Value = "59.0" });
            _measures.Add(new PrintMeasure { Name = "CO", Description = "CO", Unit = "ppm", Value = "1625.0" });
            // The NO₂ unit comes from MeasurementNO2.NoEDescription instead of a literal, so it
            // follows whatever that member holds.
            _measures.Add(new PrintMeasure { Name = "NO₂", Description = "NO₂", Unit = MeasurementNO2.NoEDescription, Value = "0.0" });
            _measures.Add(new PrintMeasure { Name = "NOx", Description = "NOx", Unit = "ppm", Value = "1513.0" });
            _measures.Add(new PrintMeasure { Name = "NOx", Description = "NOx", Unit = "ppm", Value = "1513.0" });
            _measures.Add(new PrintMeasure { Name = "NOx", Description = "NOx", Unit = "ppm", Value = "1513.0" });
            _measures.Add(new PrintMeasure { Name = "NOx", Description = "NOx", Unit = "ppm", Value = "1513.0" });
            _measures.Add(new PrintMeasure { Name = "NOx", Description = "NOx", Unit = "ppm", Value = "1513.0" });
            _measures.Add(new PrintMeasure { Name = "NO₂", Description = "NO₂", Unit = MeasurementNO2.NoEDescription, Value = "0.0" });
            _measures.Add(new PrintMeasure { Name = "NOx", Description = "NOx", Unit = "ppm", Value = "1513.0" });
            _measures.Add(new PrintMeasure { Name = "NOx", Description = "NOx", Unit = "ppm", Value = "1513.0" });
            _measures.Add(new PrintMeasure { Name = "NOx", Description = "NOx", Unit = "ppm", Value = "1513.0" });
            _measures.Add(new PrintMeasure { Name = "NOx", Description = "NOx", Unit = "ppm", Value = "1513.0" });
            _measures.Add(new PrintMeasure { Name = "SO₂", Description = "SO₂", Unit = "ppm", Value = "59.0" });

            // Each series gets name, description and unit through the constructor; the initializer
            // runs afterwards, so ForeColorUser and MeasUnit end with these values whatever the
            // constructor assigned.
            _chartLinesConfig = new ObservableCollection<ChartSeriesConfig>();
            _chartLinesConfig.Add(new ChartSeriesConfig("SO₂", "SO₂", "ppm") { ForeColorUser = Color.Red, MeasUnit = "ppm" });
            // MeasUnit for this series is whatever MeasurementC3H8.GetUnitString returns for 0.
            _chartLinesConfig.Add(new ChartSeriesConfig("C₃H₈", "C₃H₈", "ppm") { ForeColorUser = Color.Green, MeasUnit = MeasurementC3H8.GetUnitString(0) });
            _chartLinesConfig.Add(new ChartSeriesConfig("CO", "CO", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "C₃H₈" });
            _chartLinesConfig.Add(new ChartSeriesConfig("CO", "CO", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "C₃H₈" });
            _chartLinesConfig.Add(new ChartSeriesConfig("CO", "CO", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "C₃H₈" });
            _chartLinesConfig.Add(new ChartSeriesConfig("CO", "CO", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "C₃H₈" });
            _chartLinesConfig.Add(new ChartSeriesConfig("CO", "CO", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "C₃H₈" });
            _chartLinesConfig.Add(new ChartSeriesConfig("CO", "CO", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "C₃H₈" });
            _chartLinesConfig.Add(new ChartSeriesConfig("CO", "CO", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "C₃H₈" });
            _chartLinesConfig.Add(new ChartSeriesConfig("CO", "CO", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "C₃H₈" });
            _chartLinesConfig.Add(new ChartSeriesConfig("CO", "CO", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "C₃H₈" });
            _chartLinesConfig.Add(new ChartSeriesConfig("CO", "CO", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "C₃H₈" });
            _chartLinesConfig.Add(new ChartSeriesConfig("CO", "CO", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "C₃H₈" });
            _chartLinesConfig.Add(new ChartSeriesConfig("CO", "CO", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "C₃H₈" });
            _chartLinesConfig.Add(new ChartSeriesConfig("CO", "CO", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "C₃H₈" });
            _chartLinesConfig.Add(new ChartSeriesConfig("CO", "CO", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "C₃H₈" });
            _chartLinesConfig.Add(new ChartSeriesConfig("CO", "CO", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "C₃H₈" });
            _chartLinesConfig.Add(new ChartSeriesConfig("CO", "CO", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "C₃H₈" });
            _chartLinesConfig.Add(new ChartSeriesConfig("CO", "CO", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "C₃H₈" });
            _chartLinesConfig.Add(new ChartSeriesConfig("CO", "CO", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "C₃H₈" });
            _chartLinesConfig.Add(new ChartSeriesConfig("CO", "CO", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "C₃H₈" });
            _chartLinesConfig.Add(new ChartSeriesConfig("CO", "CO", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "C₃H₈" });
            _chartLinesConfig.Add(new ChartSeriesConfig("CO", "CO", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "C₃H₈" });
            _chartLinesConfig.Add(new ChartSeriesConfig("CO", "CO", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "C₃H₈" });
            _chartLinesConfig.Add(new ChartSeriesConfig("CO", "CO", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "C₃H₈" });
            
        }

        #endregion

        #region Prop

        /// <summary>
        /// Returns the same collection instance on every read, so changes made through it are seen
        /// by later readers.
        /// </summary>
        public ObservableCollection<PrintMeasure> Measures { get { return _measures; } } 

        /// <summary>
        /// The text is fetched from LanguageManager.Instance by numeric key on every read, not
        /// cached here.
        /// </summary>
        public string ChangeViewText => LanguageManager.Instance[3127, false];
        public bool PauseButtonVisible { get { return true; } }
        public bool ImportButtonEnabled { get { return true; } }

        /// <summary>
        /// Empty string, so no icon glyph is supplied.
        /// </summary>
        public string StartPauseAnalysisIcon => "";
        public string StartPauseAnalysisText => LanguageManager.Instance[3201, false];

        public string PumpButtonText { get { return LanguageManager.Instance[3129, false]; } }
        public bool PumpButtonEnabled { get { return false; } }
        public bool PumpButtonBusy { get { return false; } }

        /// <summary>
        /// The setter only stores the value; no other member of this class reads the field.
        /// </summary>
        public bool PrintButtonBusy { get { return _printButtonBusy; } set { _printButtonBusy = value; } }

        public bool PrintSupportedByAna => false;

        public bool Charts { get { return true; } }

        public string DataLoggerStatistics => "";

        /// <summary>
        /// Derived from Measures on every read: true after construction because 14 entries are
        /// added, false only if the list is emptied through Measures.
        /// </summary>
        public bool ChartButtonEnabled { get { return Measures.Count > 0; } }

        /// <summary>
        /// Returns the same collection instance each time, like Measures.
        /// </summary>
        public ObservableCollection<ChartSeriesConfig> ChartLinesConfig { get { return _chartLinesConfig; } }

        #endregion
    }

}
