/*
 * Dialog that edits one ChartSeriesConfig. Loading calls ToUI to copy the series settings into the
 * controls. OK calls ConfigFromUI to write them back into _config and then closes the window.
 * DialogResult is set to true before saving, so a failure in ConfigFromUI shows an error, yet the
 * window still closes with a true result and _config partly updated.
 */
using EVVARIO.Models.Charts;
using MITEVEX.Lang.Core;
using MITEVEX.WPF.UI;
using System;
using System.Collections.Generic;
using System.Windows;
using DV = System.Windows.Forms.DataVisualization.Charting;

namespace SYBENO.Charts.UI
{
    public partial class frmChartSeriesConfig : Window
    {
        private ChartSeriesConfig _config;

        public frmChartSeriesConfig(ChartSeriesConfig config)
        {
            InitializeComponent();
            _config = config;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ToUI();
            }
            catch (Exception ex)
            {
                frmPrompt.DisplayError($"{nameof(Window_Loaded)}", ex, $"{nameof(frmChartSeriesConfig)} initialization failed", true);
            }
        }

        private void cmdOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            try
            {
                ConfigFromUI();
            }
            catch (Exception ex)
            {

                frmPrompt.DisplayError($"{nameof(cmdOk_Click)}", ex, $"{nameof(frmChartSeriesConfig)} OK attempt failed", true);
            }
            finally
            {
                Close();
            }
        }
        private void ToUI()
        {
            chkEnabled.IsChecked = _config.Enabled;
            txtName.Text = _config.Description;
            // A user-chosen colour takes precedence over the automatic one. If both are null, the
            // picker keeps its default.
            var color = _config.ForeColorUser ?? _config.ForeColorAuto;
            if (color != null)
                txtColor.SelectedColor = ChartUtils.ColorToMediaColor(color.Value);
            chkMin.IsChecked = _config.Min;
            chkMax.IsChecked = _config.Max;
            // The combo offers only the eight types from GetChartTypes, so a stored type that
            // parses but is not in that list leaves no item selected.
            cmbLine.ItemsSource = GetChartTypes();
            if (Enum.TryParse(_config.ChartTypeString, out DV.SeriesChartType chartType))
                cmbLine.SelectedItem = chartType;
            numLineThickness.Value = _config.LineThickness;
            chkSecondaryYAxe.IsChecked = _config.SecondaryYAxe;
        }

        private void ConfigFromUI()
        {
            _config.Enabled = chkEnabled.IsChecked == true;
            _config.Description = txtName.Text;
            
            // Only a picked colour is stored, and always as ForeColorUser. An empty picker leaves
            // both colour fields unchanged, while picking records a user colour even when it
            // equals the automatic one.
            if (txtColor.SelectedColor != null)
                _config.ForeColorUser = ChartUtils.ColorFromMediaColor(txtColor.SelectedColor.Value);
            _config.Min = chkMin.IsChecked == true;
            _config.Max = chkMax.IsChecked == true;
            // The type test also rejects a null selection, leaving ChartTypeString unchanged.
            if(cmbLine.SelectedItem is DV.SeriesChartType)
                _config.ChartTypeString = ((DV.SeriesChartType)cmbLine.SelectedItem).ToString();
            _config.LineThickness = (int)numLineThickness.Value;
            _config.SecondaryYAxe = chkSecondaryYAxe.IsChecked == true;
        }

        /// <summary>
        /// Builds a new list on each call, fixing which chart types the series combo offers.
        /// </summary>
        private List<DV.SeriesChartType> GetChartTypes()
        {
            return new List<DV.SeriesChartType>()
            {
                DV.SeriesChartType.FastLine,
                DV.SeriesChartType.Point,
                DV.SeriesChartType.FastPoint,
                DV.SeriesChartType.Line,
                DV.SeriesChartType.Spline,
                DV.SeriesChartType.StepLine,
                DV.SeriesChartType.Column,
                DV.SeriesChartType.Stock
            };
        }
    }
}
