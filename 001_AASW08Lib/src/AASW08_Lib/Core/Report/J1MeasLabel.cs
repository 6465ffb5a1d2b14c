using mitevex.j1grpc;
using MITEVEX.Lang;

namespace AASW08_Lib.Core.Report
{
    /// <summary>
    /// Class that contains information about measures, such as: measure type, value and it's unit of measurement.
    /// </summary>
    public class J1MeasLabel
    {
        private int _position;
        /// <summary>
        /// Position in the screen.
        /// </summary>
        public int Position
        {
            get { return _position; }
            set { _position = value; }
        }
        private mitevex.j1grpc.MeasureType _measure;
        /// <summary>
        /// Value of the measure.
        /// </summary>
        public mitevex.j1grpc.MeasureType Measure
        {
            get { return _measure; }
            set { _measure = value; }
        }

        private mitevex.j1grpc.MeasureUnitType _mu;
        /// <summary>
        /// Measure unit.
        /// </summary>
        public mitevex.j1grpc.MeasureUnitType MU
        {
            get { return _mu; }
            set { _mu = value; }
        }
        private string _suffix;
        /// <summary>
        /// Additional information suffix.
        /// </summary>
        public string Suffix
        {
            get { return _suffix; }
            set { _suffix = value; }
        }
        private int? _incrementalCounter;
        /// <summary>
        /// Count of this measure parameter
        /// </summary>
        public int? IncrementalCounter
        {
            get { return _incrementalCounter; }
            set { _incrementalCounter = value; }
        }
    }
}
