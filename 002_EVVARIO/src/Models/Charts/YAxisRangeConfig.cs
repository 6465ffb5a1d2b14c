using System.Drawing;

namespace EVVARIO.Models.Charts
{
    public class YAxisRangeConfig
    {
        /// <summary>
        /// Y axis lines interval  value.
        /// </summary>
        public decimal Interval
        {
            get { return _interval; }
            set { _interval = value; }
        }
        private decimal _interval;

        /// <summary>
        /// Y axis lower interval limit.
        /// </summary>
        public decimal Minimum
        {
            get { return _minimum; }
            set { _minimum = value; }
        }
        private decimal _minimum;

        /// <summary>
        /// Y axis upper interval limit.
        /// </summary>
        public decimal Maximum
        {
            get { return _maximum; }
            set { _maximum = value; }
        }
        private decimal _maximum;

        /// <summary>
        /// Y axis grid lines enabled.
        /// </summary>
        public bool MinorGridEnabled
        {
            get { return _minorGridEnabled; }
            set { _minorGridEnabled = value; }
        }
        private bool _minorGridEnabled;

        /// <summary>
        /// Y axis grid lines interval value.
        /// </summary>
        public decimal MinorGridInterval
        {
            get { return _minorGridInterval; }
            set { _minorGridInterval = value; }
        }
        private decimal _minorGridInterval;

        /// <summary>
        /// Y axis grid lines color.
        /// </summary>
        public Color MinorGridColor
        {
            get { return Color.LightGray;}
        }
    }
}
