using System;
using static AASW08_Lib.Core.K2.Data.Analyzer.K2LibSessionManager;

namespace AASW08_Lib.Core.Data.Models
{
    /// <summary>
    /// Progress of the K2 H2 periodic test, handed to the caller on each step.
    /// </summary>
    public class H2PeriodicStats
    {
        public H2Steps CurrentStep { get; set; }
        public ushort CurrentCycle { get; set; }
        public ushort TotalCycles { get; set; }
        public string Minutes { get; set; }
        public string Seconds { get; set; }
        public int Samples { get; set; }
        public bool AutoZeroDone { get; set; }
        public bool CleanDone { get; set; }
        public bool L1 { get; set; }
        public bool L2 { get; set; }
        public string CsvPath { get; set; }

        /// <summary>
        /// The next snapshot is to be saved to the CSV file.
        /// </summary>
        public bool SaveToCSV { get; set; }

        /// <summary>
        /// The user asked to stop the test; the session manager ends it at the next step.
        /// </summary>
        public bool StopRequest { get; set; }

        /// <summary>
        /// Time of the current step, "mm:ss".
        /// </summary>
        public string Time => Minutes + ":" + Seconds;

        public H2PeriodicStats(H2Steps currentStep, ushort currentCycle, ushort totalCycles, string minutes, string seconds, int samples,
            bool autoZeroDone, bool cleanDone, bool l1, bool l2, string csvPath)
        {
            CurrentStep = currentStep;
            CurrentCycle = currentCycle;
            TotalCycles = totalCycles;
            Minutes = minutes;
            Seconds = seconds;
            Samples = samples;
            AutoZeroDone = autoZeroDone;
            CleanDone = cleanDone;
            L1 = l1;
            L2 = l2;
            CsvPath = csvPath;
        }
    }
}
