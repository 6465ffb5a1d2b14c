// Stand-in for System.Windows.Forms.DataVisualization.Charting.ChartArea and Cursor (WinForms MSChart, not served
// for .NET 10 here): the plotting area's colours, its four axes and its two cursors, kept as set; nothing is drawn.
using System.Drawing;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class ChartArea : ChartNamedElement
    {
        public ChartArea()
        {
            AxisX = new Axis(this, AxisName.X);
            AxisY = new Axis(this, AxisName.Y);
            AxisX2 = new Axis(this, AxisName.X2);
            AxisY2 = new Axis(this, AxisName.Y2);
        }

        public Color BackColor { get; set; } = Color.Empty;

        public Color BackSecondaryColor { get; set; } = Color.Empty;

        public ChartHatchStyle BackHatchStyle { get; set; } = ChartHatchStyle.None;

        public Axis AxisX { get; }

        public Axis AxisY { get; }

        public Axis AxisX2 { get; }

        public Axis AxisY2 { get; }

        public Cursor CursorX { get; } = new Cursor();

        public Cursor CursorY { get; } = new Cursor();
    }

    /// <summary>A cursor of a chart area: how the user may place it and select a range with it.</summary>
    public class Cursor
    {
        public bool IsUserEnabled { get; set; }

        public bool IsUserSelectionEnabled { get; set; }

        public DateTimeIntervalType IntervalType { get; set; } = DateTimeIntervalType.Auto;

        public double Interval { get; set; } = 1.0;

        public Color LineColor { get; set; } = Color.Red;

        public ChartDashStyle LineDashStyle { get; set; } = ChartDashStyle.Solid;
    }
}
