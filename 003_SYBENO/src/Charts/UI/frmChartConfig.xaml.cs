/*
 * Dialog that edits a ChartConfig together with a real-time frame length in minutes. On load it
 * fills the colour pickers, the hatch-pattern combo, the time-frame box and the settings for both
 * Y axes from _customConfig. While the dialog is open, the min/max handlers keep each axis minimum
 * at or below its maximum. On OK, ConfigFromUI writes the controls back into _customConfig, and
 * the result is exposed through Config and RealTimeFrameMinutes.
 */
using EVVARIO.Models.Charts;
using MITEVEX.Lang.Core;
using MITEVEX.WPF.Controls;
using MITEVEX.WPF.UI;
using System;
using System.Windows;

namespace SYBENO.Charts.UI
{
    public partial class frmChartConfig : Window
    {
        private ChartConfig _customConfig;
        
        /// <summary>
        /// Assigned only in cmdOk_Click, so it stays unset unless the user confirms with OK.
        /// </summary>
        public ChartConfig Config;

        /// <summary>
        /// Holds the constructor argument until OK, when ConfigFromUI replaces it with the
        /// time-frame box value; otherwise the caller reads back what it passed in.
        /// </summary>
        public int RealTimeFrameMinutes { get; private set; }

        public frmChartConfig(ChartConfig config, int realTimeFrameMinutes)
        {
            InitializeComponent();
            _customConfig = config;

            RealTimeFrameMinutes = realTimeFrameMinutes;
        }

        /// <summary>
        /// Forwards to Window_Loaded, so either handler name wired in the markup runs the same
        /// initialisation.
        /// </summary>
        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            Window_Loaded(sender, e);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The controls are filled one by one, so an exception shows an error and leaves every
            // control after the failing line at its default.
            try
            {
                txtColorBack.SelectedColor = ChartUtils.ColorToMediaColor(_customConfig.BackColor);
                txtColorPattern.SelectedColor = ChartUtils.ColorToMediaColor(_customConfig.PatternColor);
                txtGridColor.SelectedColor = ChartUtils.ColorToMediaColor(_customConfig.GridColor);
                // The combo lists every ChartHatchStyle value. If PatternString does not parse to
                // one of them, no item is selected.
                cmbPatternStyles.ItemsSource = Enum.GetValues(typeof(System.Windows.Forms.DataVisualization.Charting.ChartHatchStyle));
                if (Enum.TryParse(_customConfig.PatternString, out System.Windows.Forms.DataVisualization.Charting.ChartHatchStyle patternStyle))
                    cmbPatternStyles.SelectedItem = patternStyle;
                numTimeFrame.Value = RealTimeFrameMinutes;
                numMajorInterval.Value = _customConfig.YAxisConfig.Interval;
                numMin.Value = _customConfig.YAxisConfig.Minimum;
                numMax.Value = _customConfig.YAxisConfig.Maximum;
                chkMinorGrid.IsChecked = _customConfig.YAxisConfig.MinorGridEnabled;
                numSecondaryInterval.Value = _customConfig.YAxisConfig.MinorGridInterval;
                numMajorInterval2.Value = _customConfig.YAxisConfig2.Interval;
                numMin2.Value = _customConfig.YAxisConfig2.Minimum;
                numMax2.Value = _customConfig.YAxisConfig2.Maximum;
                chkMinorGrid2.IsChecked = _customConfig.YAxisConfig2.MinorGridEnabled;
                numSecondaryInterval2.Value = _customConfig.YAxisConfig2.MinorGridInterval;
            }
            catch (Exception ex)
            {
                frmPrompt.DisplayError($"{nameof(Window_Loaded)}", ex, $"{nameof(frmChartConfig)} initialization failed", true);
            }
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Pushes the maximum one step above a larger minimum. For example, min 10 and max 5 gives
        /// max 11; if that raises numMax_NumChanged, its check passes because 11 is not below 10.
        /// </summary>
        private void numMin_NumChanged(object sender, EventArgs e)
        {
            if (numMin.Value > numMax.Value)
            {
                numMax.Value = numMin.Value + 1;
            }
        }

        /// <summary>
        /// Mirror of numMin_NumChanged: a maximum of 3 below a minimum of 8 sets the minimum to 2.
        /// </summary>
        private void numMax_NumChanged(object sender, EventArgs e)
        {
            if (numMax.Value < numMin.Value)
            {
                numMin.Value = numMax.Value - 1;
            }
        }

        /// <summary>
        /// Same rule as numMin_NumChanged, applied to the second Y axis.
        /// </summary>
        private void numMin2_NumChanged(object sender, EventArgs e)
        {
            if (numMin2.Value > numMax2.Value)
            {
                numMax2.Value = numMin2.Value + 1;
            }
        }

        /// <summary>
        /// Same rule as numMax_NumChanged, applied to the second Y axis.
        /// </summary>
        private void numMax2_NumChanged(object sender, EventArgs e)
        {
            if (numMax2.Value < numMin2.Value)
            {
                numMin2.Value = numMax2.Value - 1;
            }
        }

        private void cmdOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;

            ConfigFromUI();

            // Config is assigned after ConfigFromUI, so it carries the values just read from the
            // controls.
            Config = _customConfig;

            Close();
        }

        /// <summary>
        /// Colours and pattern are overwritten only when their control has a selection; otherwise
        /// the loaded value is kept. Every numeric and checkbox field is always overwritten.
        /// </summary>
        private void ConfigFromUI()
        {
            if (txtColorBack.SelectedColor != null)
                _customConfig.BackColor = ChartUtils.ColorFromMediaColor(txtColorBack.SelectedColor.Value);
            if (txtColorPattern.SelectedColor != null)
                _customConfig.PatternColor = ChartUtils.ColorFromMediaColor(txtColorPattern.SelectedColor.Value);
            if (txtGridColor.SelectedColor != null)
                _customConfig.GridColor = ChartUtils.ColorFromMediaColor(txtGridColor.SelectedColor.Value);
            if (cmbPatternStyles.SelectedItem != null)
                _customConfig.PatternString = cmbPatternStyles.SelectedItem.ToString();
            RealTimeFrameMinutes = (int)numTimeFrame.Value;
            _customConfig.YAxisConfig.Interval = numMajorInterval.Value;
            _customConfig.YAxisConfig.Minimum = numMin.Value;
            _customConfig.YAxisConfig.Maximum = numMax.Value;
            // IsChecked is nullable, so an indeterminate state counts as false.
            _customConfig.YAxisConfig.MinorGridEnabled = chkMinorGrid.IsChecked == true;
            _customConfig.YAxisConfig.MinorGridInterval = numSecondaryInterval.Value;
            _customConfig.YAxisConfig2.Interval = numMajorInterval2.Value;
            _customConfig.YAxisConfig2.Minimum = numMin2.Value;
            _customConfig.YAxisConfig2.Maximum = numMax2.Value;
            _customConfig.YAxisConfig2.MinorGridEnabled = chkMinorGrid2.IsChecked == true;
            _customConfig.YAxisConfig2.MinorGridInterval = numSecondaryInterval2.Value;
        }

        /// <summary>
        /// The minor-grid interval box is editable only while its checkbox is checked; null counts
        /// as unchecked.
        /// </summary>
        private void chkMinorGrid_Checked(object sender, RoutedEventArgs e)
        {
            numSecondaryInterval.IsEnabled = (chkMinorGrid.IsChecked == true);
        }

        private void chkMinorGrid2_Checked(object sender, RoutedEventArgs e)
        {
            numSecondaryInterval2.IsEnabled = (chkMinorGrid2.IsChecked == true);
        }
    }
}
