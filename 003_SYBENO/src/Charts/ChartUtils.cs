/*
 * Static helpers that apply a ChartConfig and WPF font and color values to the first chart area of
 * a Windows Forms Chart, and that drive its zoom. ChartReset is the broad entry point: it calls
 * ChartConfigApply, which hands each Y axis range to ChartConfigApplyYAxis; it then resets the X
 * axis and calls ChartResetY for both Y axes, optionally clears the series, and adds one series
 * styled by ReloadSerieVisualsConfig. ZoomPlus, ZoomMinus, ZoomReset and ResetXYZoomConstraints
 * later act on the same area's scale views and cursors. The class keeps no state of its own, and
 * every method assumes the chart has at least one chart area.
 */
using EVVARIO.Models.Charts;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Input;

namespace SYBENO.Charts
{
    public class ChartUtils
    {
        /// <summary>
        /// Copies the alpha, red, green and blue channels one by one, so transparency is kept.
        /// </summary>
        public static Color ColorFromMediaColor(System.Windows.Media.Color color)
        {
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static System.Windows.Media.Color ColorToMediaColor(Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// WPF sizes are in units of 1/96 inch while a System.Drawing Font defaults to points (1/72
        /// inch), so the size is scaled by 72/96; for example 16 becomes 12. Any weight from Bold
        /// upward maps to Bold, and anything lighter, including SemiBold, maps to Regular.
        /// </summary>
        public static Font FontFromWPF(System.Windows.Media.FontFamily fontFamily, System.Windows.FontWeight fontWeight, double fontSize)
        {
            return new Font(fontFamily.Source, (float)(fontSize * 72 / 96), fontWeight >= System.Windows.FontWeights.Bold ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular);
        }

        /// <summary>
        /// Each value is cast to double and set directly on the axis, replacing its automatic
        /// interval and range and setting the minor grid.
        /// </summary>
        public static void ChartConfigApplyYAxis(YAxisRangeConfig yConfig, Axis axis)
        {

            axis.Interval = (double)yConfig.Interval;
            axis.Minimum = (double)yConfig.Minimum;
            axis.Maximum = (double)yConfig.Maximum;
            axis.MinorGrid.Enabled = yConfig.MinorGridEnabled;
            axis.MinorGrid.Interval = (double)yConfig.MinorGridInterval;
            axis.MinorGrid.LineColor = yConfig.MinorGridColor;
        }

        /// <summary>
        /// Touches only ChartAreas[0]. Grid, tick mark and axis lines all share config.GridColor,
        /// while label text is always white whatever the config holds.
        /// </summary>
        public static void ChartConfigApply(Chart chart, ChartConfig config, System.Windows.Media.FontFamily fontFamily, System.Windows.FontWeight fontWeight, double fontSize)
        {
            chart.ChartAreas[0].BackColor = config.BackColor;
            // The chained assignment gives all sixteen major and minor grid and tick mark line
            // colors of X, X2, Y and Y2 the same color.
            chart.ChartAreas[0].AxisX.MajorGrid.LineColor = chart.ChartAreas[0].AxisX.MinorGrid.LineColor = chart.ChartAreas[0].AxisX2.MajorGrid.LineColor = chart.ChartAreas[0].AxisX2.MinorGrid.LineColor = chart.ChartAreas[0].AxisY.MajorGrid.LineColor =
                    chart.ChartAreas[0].AxisY.MinorGrid.LineColor = chart.ChartAreas[0].AxisY2.MajorGrid.LineColor = chart.ChartAreas[0].AxisY2.MinorGrid.LineColor = chart.ChartAreas[0].AxisX.MajorTickMark.LineColor = chart.ChartAreas[0].AxisX.MinorTickMark.LineColor =
                    chart.ChartAreas[0].AxisX2.MajorTickMark.LineColor = chart.ChartAreas[0].AxisX2.MinorTickMark.LineColor = chart.ChartAreas[0].AxisY.MajorTickMark.LineColor = chart.ChartAreas[0].AxisY.MinorTickMark.LineColor =
                    chart.ChartAreas[0].AxisY2.MajorTickMark.LineColor = chart.ChartAreas[0].AxisY2.MinorTickMark.LineColor = config.GridColor;

            chart.ChartAreas[0].AxisX.LineColor = chart.ChartAreas[0].AxisX2.LineColor = chart.ChartAreas[0].AxisY.LineColor = chart.ChartAreas[0].AxisY2.LineColor = config.GridColor;

            chart.ChartAreas[0].AxisX.LabelStyle.ForeColor = chart.ChartAreas[0].AxisX2.LabelStyle.ForeColor = chart.ChartAreas[0].AxisY.LabelStyle.ForeColor = chart.ChartAreas[0].AxisY2.LabelStyle.ForeColor
                    = System.Drawing.Color.White;

            // The chained assignment calls FontFromWPF once, so all four label styles receive the
            // same Font instance.
            chart.ChartAreas[0].AxisX.LabelStyle.Font = chart.ChartAreas[0].AxisX2.LabelStyle.Font = chart.ChartAreas[0].AxisY.LabelStyle.Font = chart.ChartAreas[0].AxisY2.LabelStyle.Font = FontFromWPF(fontFamily, fontWeight, fontSize);
            // The secondary back color is the second color used to draw the hatch pattern.
            chart.ChartAreas[0].BackSecondaryColor = config.PatternColor;

            // PatternString must parse as a ChartHatchStyle; when it does not, the area keeps
            // whatever hatch style it already had.
            if (Enum.TryParse(config.PatternString, out ChartHatchStyle patternType))
            {
                chart.ChartAreas[0].BackHatchStyle = patternType;
            }


            chart.ChartAreas[0].AxisX.LabelStyle.Format = config.DateFormatX;

            // The primary and secondary Y axes each take their own range config.
            ChartConfigApplyYAxis(config.YAxisConfig, chart.ChartAreas[0].AxisY);
            ChartConfigApplyYAxis(config.YAxisConfig2, chart.ChartAreas[0].AxisY2);
        }




        /// <summary>
        /// Returns the newly added series, or null when sConfig is null. Config is applied first,
        /// and the X and Y axes are then put back to automatic bounds and unzoomed state.
        /// </summary>
        public static Series ChartReset(Chart chart, ChartConfig config, bool clearSeries, double minX, double maxX, ChartSeriesConfig sConfig, System.Windows.Media.FontFamily fontFamily, System.Windows.FontWeight fontWeight, double fontSize)
        {
            ChartConfigApply(chart, config, fontFamily, fontWeight, fontSize);

            chart.ChartAreas[0].AxisX.ScrollBar.Size = 20;
            chart.ChartAreas[0].AxisX.ScrollBar.ButtonStyle = ScrollBarButtonStyles.All;
            chart.ChartAreas[0].AxisX.ScrollBar.IsPositionedInside = false;
            chart.ChartAreas[0].AxisX.ScrollBar.Enabled = true;
            // The zoom is undone before the bounds are cleared so the view is not left inside a
            // stale zoom window.
            if (chart.ChartAreas[0].AxisX.ScaleView.IsZoomed)
            {
                chart.ChartAreas[0].AxisX.ScaleView.ZoomReset();
            }
            chart.ChartAreas[0].AxisX.IsStartedFromZero = false;

            // With DateTime X values stored as day counts, 0.005 is 432 seconds, the smallest step
            // a small scroll moves.
            chart.ChartAreas[0].AxisX.ScaleView.SmallScrollMinSize = 0.005;

            // NaN bounds let the chart scale the X axis from the data.
            chart.ChartAreas[0].AxisX.Minimum = double.NaN;
            chart.ChartAreas[0].AxisX.Maximum = double.NaN;

            // The X cursor snaps to whole seconds and can be dragged to select a range.
            chart.ChartAreas[0].CursorX.IsUserEnabled = true;
            chart.ChartAreas[0].CursorX.IsUserSelectionEnabled = true;
            chart.ChartAreas[0].CursorX.IntervalType = DateTimeIntervalType.Seconds;
            chart.ChartAreas[0].CursorX.Interval = 1.0;
            chart.ChartAreas[0].CursorX.IntervalType = DateTimeIntervalType.Seconds;
            chart.ChartAreas[0].CursorX.LineColor = System.Drawing.Color.DarkGray;
            chart.ChartAreas[0].CursorX.LineDashStyle = ChartDashStyle.Dash;

            ChartResetY(chart.ChartAreas[0].AxisY);
            ChartResetY(chart.ChartAreas[0].AxisY2);

            chart.ChartAreas[0].CursorY.IsUserEnabled = true;
            chart.ChartAreas[0].CursorY.IsUserSelectionEnabled = true;
            // The Y cursor snaps in steps of 0.2 axis units.
            chart.ChartAreas[0].CursorY.Interval = 0.2;
            chart.ChartAreas[0].CursorY.LineColor = System.Drawing.Color.DarkGray;
            chart.ChartAreas[0].CursorY.LineDashStyle = ChartDashStyle.Dash;

            // A zero argument means no bound was given, so the axis stays automatic; because of
            // this an explicit bound of exactly 0 cannot be set here.
            if (minX != 0)
            {
                chart.ChartAreas[0].AxisX.Minimum = minX;
            }
            if (maxX != 0)
            {
                chart.ChartAreas[0].AxisX.Maximum = maxX;
            }

            // When clearSeries is false, existing series stay and the new one is added beside
            // them.
            if (clearSeries)
            {
                chart.Series.Clear();
            }

            if (sConfig != null)
            {
                // The series is named after sConfig.Tag, and ReloadSerieVisualsConfig finds it by
                // that name, so it must be added before that call; Tag keeps the config object on
                // the series.
                Series serie = chart.Series.Add(sConfig.Tag);
                serie.Tag = sConfig;
                serie.XValueType = ChartValueType.DateTime;
                ReloadSerieVisualsConfig(chart, sConfig);

                return serie;
            }
            return null;
        }

        /// <summary>
        /// Clears the label format, shows the scroll bar outside the plot, undoes any zoom, returns
        /// the bounds to automatic and allows zooming again.
        /// </summary>
        public static void ChartResetY(System.Windows.Forms.DataVisualization.Charting.Axis axisY)
        {
            axisY.LabelStyle.Format = "";
            axisY.ScrollBar.Size = 20;
            axisY.ScrollBar.ButtonStyle = ScrollBarButtonStyles.All;
            axisY.ScrollBar.IsPositionedInside = false;
            axisY.ScrollBar.Enabled = true;
            if (axisY.ScaleView.IsZoomed)
            {
                axisY.ScaleView.ZoomReset();
            }
            axisY.IsStartedFromZero = false;

            axisY.Minimum = double.NaN;
            axisY.Maximum = double.NaN;
            axisY.ScaleView.Zoomable = true;
        }

        /// <summary>
        /// Looks the series up by sConfig.Tag and returns without doing anything when no series has
        /// that name. The chart type changes only when ChartTypeString parses. The user color wins
        /// over the automatic color, and when neither holds a Color the series keeps its current
        /// color.
        /// </summary>
        public static void ReloadSerieVisualsConfig(Chart chart, ChartSeriesConfig sConfig)
        {
            Series serie = chart.Series.FindByName(sConfig.Tag);
            if (serie == null)
            {
                return;
            }
            bool yAxisChanged = false;
            serie.Enabled = sConfig.Enabled;
            serie.Name = sConfig.Tag;
            if (System.Enum.TryParse(sConfig.ChartTypeString, out SeriesChartType typeOut))
            {
                serie.ChartType = typeOut;
            }
            serie.BorderWidth = sConfig.LineThickness;
            // Compared before the assignment below so a move between the primary and secondary
            // axis can be detected.
            if (serie.YAxisType != (sConfig.SecondaryYAxe ? AxisType.Secondary : AxisType.Primary))
            {
                yAxisChanged = true;
            }
            serie.YAxisType = sConfig.SecondaryYAxe ? AxisType.Secondary : AxisType.Primary;

            if (sConfig.ForeColorUser is Color)
            {
                serie.Color = (Color)sConfig.ForeColorUser;
            }
            else if (sConfig.ForeColorAuto is Color)
            {
                serie.Color = (Color)sConfig.ForeColorAuto;
            }

            serie.IsValueShownAsLabel = false;

            serie.SmartLabelStyle.Enabled = true;

            // This custom property only affects pie and doughnut chart types.
            serie["PieDrawingStyle"] = "Concave";

            serie.LabelForeColor = Color.Black;
            serie.LabelBackColor = Color.White;
            serie.LabelBorderColor = Color.Gray;
            serie.LabelBorderWidth = 1;
            serie.MarkerStyle = MarkerStyle.None;
            // After an axis switch, one copy of the last point (its X and first Y value) is
            // appended, so each switch grows a non-empty series by one point.
            if (yAxisChanged)
            {
                if (serie.Points.Count > 0)
                {
                    DataPoint point = serie.Points[serie.Points.Count - 1];
                    DataPoint newPoint = new DataPoint(point.XValue, point.YValues[0]);
                    serie.Points.Add(newPoint);
                }

            }

        }


        /// <summary>
        /// X and Y switch zooming and cursor selection separately, with AxisY2 following y. The
        /// returned cursor is Arrow for both, ScrollWE for X only and ScrollNS for Y only; with
        /// neither, the passed cursor comes back unchanged.
        /// </summary>
        public static System.Windows.Input.Cursor ResetXYZoomConstraints(Chart chartOne, bool x, bool y, System.Windows.Input.Cursor cursor)
        {
            chartOne.ChartAreas[0].AxisX.ScaleView.Zoomable = x;
            chartOne.ChartAreas[0].CursorX.IsUserEnabled = x;
            chartOne.ChartAreas[0].CursorX.IsUserSelectionEnabled = x;
            chartOne.ChartAreas[0].AxisY.ScaleView.Zoomable = y;
            chartOne.ChartAreas[0].CursorY.IsUserEnabled = y;
            chartOne.ChartAreas[0].CursorY.IsUserSelectionEnabled = y;
            chartOne.ChartAreas[0].AxisY2.ScaleView.Zoomable = y;

            if (x && y)
            {
                cursor = System.Windows.Input.Cursors.Arrow;
            }
            else if (x)
            {
                cursor = System.Windows.Input.Cursors.ScrollWE;
            }
            else if (y)
            {
                cursor = System.Windows.Input.Cursors.ScrollNS;
            }
            return cursor;
        }

        /// <summary>
        /// ZoomReset(0) undoes every stored zoom level at once; both Y axes then also get automatic
        /// bounds again, while the X bounds are left as they are.
        /// </summary>
        public static void ZoomReset(Chart chartOne)
        {
            chartOne.ChartAreas[0].AxisX.ScaleView.ZoomReset(0);
            chartOne.ChartAreas[0].AxisY.ScaleView.ZoomReset(0);
            chartOne.ChartAreas[0].AxisY2.ScaleView.ZoomReset(0);
            ChartResetY(chartOne.ChartAreas[0].AxisY);
            ChartResetY(chartOne.ChartAreas[0].AxisY2);

        }

        /// <summary>
        /// Trims 10% of the visible span from each side, keeping the middle 80%: a view of 0 to 100
        /// gives factor 10 and becomes 10 to 90. The check skips the zoom unless 0.8 times the span
        /// is positive, that is, for an empty or NaN span.
        /// </summary>
        public static void ZoomPlus(Chart chartOne)
        {
            double factor = (chartOne.ChartAreas[0].AxisX.ScaleView.ViewMaximum - chartOne.ChartAreas[0].AxisX.ScaleView.ViewMinimum) * 0.1;
            if (chartOne.ChartAreas[0].AxisX.ScaleView.ViewMinimum + factor < (chartOne.ChartAreas[0].AxisX.ScaleView.ViewMaximum - factor))
            {
                chartOne.ChartAreas[0].AxisX.ScaleView.Zoom(chartOne.ChartAreas[0].AxisX.ScaleView.ViewMinimum + factor, chartOne.ChartAreas[0].AxisX.ScaleView.ViewMaximum - factor);
            }
            // Only AxisY is zoomed here; AxisY2 keeps its view.
            double factorY = (chartOne.ChartAreas[0].AxisY.ScaleView.ViewMaximum - chartOne.ChartAreas[0].AxisY.ScaleView.ViewMinimum) * 0.1;
            if (chartOne.ChartAreas[0].AxisY.ScaleView.ViewMinimum + factorY < (chartOne.ChartAreas[0].AxisY.ScaleView.ViewMaximum - factorY))
            {
                chartOne.ChartAreas[0].AxisY.ScaleView.Zoom(chartOne.ChartAreas[0].AxisY.ScaleView.ViewMinimum + factorY, chartOne.ChartAreas[0].AxisY.ScaleView.ViewMaximum - factorY);
            }
        }

        /// <summary>
        /// Widens the view by 10% of its span on each side without a check, so it does not undo
        /// ZoomPlus exactly: 10 to 90 gives factor 8 and becomes 2 to 98. AxisY2 is left unchanged
        /// here as well.
        /// </summary>
        public static void ZoomMinus(Chart chartOne)
        {
            double factor = (chartOne.ChartAreas[0].AxisX.ScaleView.ViewMaximum - chartOne.ChartAreas[0].AxisX.ScaleView.ViewMinimum) * 0.1;
            chartOne.ChartAreas[0].AxisX.ScaleView.Zoom(chartOne.ChartAreas[0].AxisX.ScaleView.ViewMinimum - factor, chartOne.ChartAreas[0].AxisX.ScaleView.ViewMaximum + factor);
            double factorY = (chartOne.ChartAreas[0].AxisY.ScaleView.ViewMaximum - chartOne.ChartAreas[0].AxisY.ScaleView.ViewMinimum) * 0.1;
            chartOne.ChartAreas[0].AxisY.ScaleView.Zoom(chartOne.ChartAreas[0].AxisY.ScaleView.ViewMinimum - factorY, chartOne.ChartAreas[0].AxisY.ScaleView.ViewMaximum + factorY);
        }
    }

}
