// Stand-in for System.Windows.Forms.DataVisualization.Charting.Axis and its parts (grids, tick marks, labels,
// scroll bar, scale view) of the WinForms MSChart, not served for .NET 10 here. Each keeps what the code sets.
// Nothing is drawn, so no range is computed by a layout: an axis whose Minimum/Maximum is not set (NaN, "auto")
// takes the range of the points of the series on it, and the scale view's zoom is kept and clamped to that range.
using System.Collections.Generic;
using System.Drawing;

namespace System.Windows.Forms.DataVisualization.Charting
{
    internal enum AxisName
    {
        X,
        Y,
        X2,
        Y2
    }

    public class Axis
    {
        private readonly ChartArea _area;
        private readonly AxisName _name;

        internal Axis(ChartArea area, AxisName name)
        {
            _area = area;
            _name = name;
            ScaleView = new AxisScaleView(this);
        }

        /// <summary>Lowest value of the axis; NaN: from the data.</summary>
        public double Minimum { get; set; } = double.NaN;

        /// <summary>Highest value of the axis; NaN: from the data.</summary>
        public double Maximum { get; set; } = double.NaN;

        /// <summary>Interval of the labels and major grid lines; 0: automatic.</summary>
        public double Interval { get; set; }

        public bool IsStartedFromZero { get; set; } = true;

        public Color LineColor { get; set; } = Color.Black;

        public Grid MajorGrid { get; } = new Grid(true);

        public Grid MinorGrid { get; } = new Grid(false);

        public TickMark MajorTickMark { get; } = new TickMark(true);

        public TickMark MinorTickMark { get; } = new TickMark(false);

        public LabelStyle LabelStyle { get; } = new LabelStyle();

        public AxisScrollBar ScrollBar { get; } = new AxisScrollBar();

        public AxisScaleView ScaleView { get; }

        internal double ScaleMinimum => double.IsNaN(Minimum) ? DataRange(true) : Minimum;

        internal double ScaleMaximum => double.IsNaN(Maximum) ? DataRange(false) : Maximum;

        // Lowest or highest value of the enabled series on this axis: X values on the X axis, first Y values on the
        // Y axis (primary series) or the Y2 axis (secondary series). NaN when there is none.
        private double DataRange(bool lowest)
        {
            double result = double.NaN;
            Chart chart = _area.Chart;
            if (chart == null || _name == AxisName.X2)
            {
                return result;
            }
            foreach (Series series in chart.Series)
            {
                if (!series.Enabled)
                {
                    continue;
                }
                if ((_name == AxisName.Y && series.YAxisType != AxisType.Primary) || (_name == AxisName.Y2 && series.YAxisType != AxisType.Secondary))
                {
                    continue;
                }
                foreach (DataPoint point in series.Points)
                {
                    double value = _name == AxisName.X ? point.XValue : point.YValues[0];
                    if (double.IsNaN(result) || (lowest ? value < result : value > result))
                    {
                        result = value;
                    }
                }
            }
            return result;
        }
    }

    public class Grid
    {
        internal Grid(bool enabled)
        {
            Enabled = enabled;
        }

        public bool Enabled { get; set; }

        /// <summary>Interval of the lines; NaN: the axis interval.</summary>
        public double Interval { get; set; } = double.NaN;

        public Color LineColor { get; set; } = Color.Black;
    }

    public class TickMark : Grid
    {
        internal TickMark(bool enabled) : base(enabled)
        {
        }
    }

    public class LabelStyle
    {
        public Color ForeColor { get; set; } = Color.Black;

        public Font Font { get; set; }

        public string Format { get; set; } = string.Empty;
    }

    public class AxisScrollBar
    {
        public double Size { get; set; } = 14;

        public ScrollBarButtonStyles ButtonStyle { get; set; } = ScrollBarButtonStyles.All;

        public bool IsPositionedInside { get; set; } = true;

        public bool Enabled { get; set; } = true;
    }

    /// <summary>The visible part of an axis: a zoom keeps its position and size, and the earlier views to go back to.</summary>
    public class AxisScaleView
    {
        private readonly Axis _axis;
        private readonly List<KeyValuePair<double, double>> _history = new List<KeyValuePair<double, double>>();
        private double _position = double.NaN;
        private double _size = double.NaN;

        internal AxisScaleView(Axis axis)
        {
            _axis = axis;
        }

        public bool Zoomable { get; set; } = true;

        public double SmallScrollMinSize { get; set; } = 1.0;

        public bool IsZoomed => !double.IsNaN(_size) && _size != 0.0 && !double.IsNaN(_position);

        public double ViewMinimum
        {
            get
            {
                double minimum = _axis.ScaleMinimum;
                if (!IsZoomed || (!double.IsNaN(minimum) && _position < minimum))
                {
                    return minimum;
                }
                return _position;
            }
        }

        public double ViewMaximum
        {
            get
            {
                double maximum = _axis.ScaleMaximum;
                if (!IsZoomed || (!double.IsNaN(maximum) && _position + _size > maximum))
                {
                    return maximum;
                }
                return _position + _size;
            }
        }

        /// <summary>Shows viewStart..viewEnd; the view shown until now is kept for ZoomReset.</summary>
        public void Zoom(double viewStart, double viewEnd)
        {
            _history.Add(new KeyValuePair<double, double>(_position, _size));
            _position = viewStart;
            _size = viewEnd - viewStart;
        }

        /// <summary>Goes back one view.</summary>
        public void ZoomReset()
        {
            ZoomReset(1);
        }

        /// <summary>Goes back that many views; 0 (or fewer): to the view before the first zoom.</summary>
        public void ZoomReset(int numberOfViews)
        {
            if (_history.Count == 0)
            {
                _position = double.NaN;
                _size = double.NaN;
                return;
            }
            int index = numberOfViews <= 0 ? 0 : Math.Max(0, _history.Count - numberOfViews);
            _position = _history[index].Key;
            _size = _history[index].Value;
            _history.RemoveRange(index, _history.Count - index);
        }
    }
}
