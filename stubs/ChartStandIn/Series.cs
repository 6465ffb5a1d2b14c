// Stand-in for System.Windows.Forms.DataVisualization.Charting.Series, DataPoint and DataPointCollection (WinForms
// MSChart, not served for .NET 10 here): a series keeps its points and its look (type, colour, axis, labels) as set;
// nothing is drawn. X values given as DateTime are kept as OLE Automation dates, as in the real control.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class Series : ChartNamedElement
    {
        private readonly Dictionary<string, string> _customProperties = new Dictionary<string, string>();

        public Series(string name) : base(name)
        {
        }

        public object Tag { get; set; }

        public bool Enabled { get; set; } = true;

        public SeriesChartType ChartType { get; set; } = SeriesChartType.Column;

        public ChartValueType XValueType { get; set; } = ChartValueType.Auto;

        public AxisType YAxisType { get; set; } = AxisType.Primary;

        public Color Color { get; set; } = Color.Empty;

        public int BorderWidth { get; set; } = 1;

        public MarkerStyle MarkerStyle { get; set; } = MarkerStyle.None;

        public bool IsValueShownAsLabel { get; set; }

        public Color LabelForeColor { get; set; } = Color.Black;

        public Color LabelBackColor { get; set; } = Color.Empty;

        public Color LabelBorderColor { get; set; } = Color.Empty;

        public int LabelBorderWidth { get; set; } = 1;

        public SmartLabelStyle SmartLabelStyle { get; } = new SmartLabelStyle();

        public DataPointCollection Points { get; } = new DataPointCollection();

        /// <summary>A custom property of the series (e.g. "PieDrawingStyle"); null when not set.</summary>
        public string this[string name]
        {
            get { return _customProperties.TryGetValue(name, out string value) ? value : null; }
            set { _customProperties[name] = value; }
        }
    }

    public class SmartLabelStyle
    {
        public bool Enabled { get; set; } = true;
    }

    public class DataPoint
    {
        public DataPoint(double xValue, double yValue)
        {
            XValue = xValue;
            YValues = new[] { yValue };
        }

        public double XValue { get; set; }

        public double[] YValues { get; set; }
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        internal DataPointCollection()
        {
        }

        /// <summary>Adds a point from an X value and its Y values (numbers or DateTime); returns its index.</summary>
        public int AddXY(object xValue, params object[] yValue)
        {
            var point = new DataPoint(ToDouble(xValue), yValue.Length > 0 ? ToDouble(yValue[0]) : 0.0);
            if (yValue.Length > 1)
            {
                point.YValues = Array.ConvertAll(yValue, ToDouble);
            }
            Add(point);
            return Count - 1;
        }

        private static double ToDouble(object value)
        {
            if (value is DateTime date)
            {
                return date.ToOADate();
            }
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
    }
}
