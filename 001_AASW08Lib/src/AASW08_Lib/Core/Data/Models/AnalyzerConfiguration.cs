using System;
using System.Collections.Generic;
using AASW08_Lib.Core.Data.Analyzer;

namespace AASW08_Lib.Core.Data.Models
{
    /// <summary>
    /// User settings to be written to the analyzer configuration pages 4, 5 and 6
    /// (KxSessionManager.StartUpdateConfiguration4/5/6).
    /// </summary>
    public class AnalyzerConfiguration
    {
        public FuelLib Fuel { get; set; }
        public byte? Operator { get; set; }
        public ushort MemorySlotNumber { get; set; }

        public e_DataLoggerModesU DataLoggerMode { get; set; }
        public ushort DataLoggerUNIInterval { get; set; }
        public UNIT_TIME_ENUM DataLoggerTimeUnit { get; set; }
        public ushort DataLoggerSamples { get; set; }

        public ushort PeriodicCycleSamples { get; set; }
        public ushort PeriodicCycleInterval { get; set; }
        public UNIT_TIME_ENUM PeriodicCycleTimeUnit { get; set; }
        public ushort PeriodicRepeats { get; set; }
        public ushort PeriodicAutoZeroMin { get; set; }
        public ushort PeriodicCleanMin { get; set; }
        public bool PeriodicScheduled { get; set; }
        public DateTime PeriodicScheduledTime { get; set; }

        /// <summary>
        /// Engine efficiency (configuration 5), null when not to be changed.
        /// </summary>
        public decimal? EngineEfficiency { get; set; }

        /// <summary>
        /// Analysis list of configuration 6: entry (ANALYSIS_LIST_ENUM) and position.
        /// </summary>
        public List<(byte, short)> AnalysesList { get; set; }

        /// <summary>
        /// Report list of configuration 6: entry (REPORT_LIST_ENUM) and position.
        /// </summary>
        public List<(byte, short)> ReportsList { get; set; }
    }
}
