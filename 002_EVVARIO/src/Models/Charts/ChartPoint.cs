/*
 * Pairs a dictionary of measures with the local time at which the point was built.
 */
namespace EVVARIO.Models.Charts
{
    using AASW08_Lib.Core.Data.Models;
    using System;
    using System.Collections.Generic;

    public class ChartPoint
    {
        readonly DateTime _date;
        public DateTime Date { get { return _date; } }
        readonly Dictionary<string, PrintMeasure> _measures;
        public Dictionary<string, PrintMeasure> Measures { get { return _measures; } }
        public ChartPoint(Dictionary<string, PrintMeasure> measures)
        {
            // The timestamp is the moment of construction, not a time carried by the measures.
            _date = DateTime.Now;
            // The dictionary reference is stored as passed, so later caller edits show through
            // Measures.
            _measures = measures;
        }
    }
}
