/*
 * Keeps a bounded queue of timestamped DataOutput snapshots and, on a periodic timer, appends the
 * newest one to a numbered series of CSV files. Factory builds the subclass for an analyzer
 * family. Update changes the settings, queue limit and timer period. StartCSVWriting and StopCsv
 * switch writing on and off and reset the counters. EnqueueRealtimeResponse is called by
 * producers, while the timer callback runs on thread-pool threads at the same time. The callback
 * writes only for the K2 family, skips a snapshot it has already written, stamps a running sample
 * number, and picks the file through GetCSVFilePath.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Utils;
using AASW08_Lib.Core.K0.Report;
using AASW08_Lib.Core.K1;
using AASW08_Lib.Core.K1.Report;
using AASW08_Lib.Core.K2;
using AASW08_Lib.Core.K2.Report;
using AASW08_Lib.Core.K6.Report;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace AASW08_Lib.Core.Report
{
    public abstract class RealTimeReportManager
    {
        #region members
        /// <summary>
        /// This is set only by Factory; when it is true the callback ignores the StartDate and
        /// EndDate window.
        /// </summary>
        private bool isHPeriodic;
        private bool csvWriting;
        protected ReportStringsManager reportStringsManager;
        protected ReportManager _ReportManager;
        protected FixedSizedQueue<(DateTime, DataOutput, string)> _QueueRealtimeData;
        protected int _CsvSampleCounter;
        protected string _CsvReportPath;
        protected string _Notes;
        protected Timer _TimerCSVFileWriter;
        protected int fileCounter = 0;
        /// <summary>
        /// Timestamp of the last snapshot written, so a tick that finds no newer enqueue writes
        /// nothing.
        /// </summary>
        private DateTime lastSnapshot;
        protected ReportSettings _ReportSettings;
        #endregion
        #region properties
        public abstract e_AnalyzerType Family {get;}

        /// <summary>
        /// A due time of 0 makes the timer fire at once and then every TickTimeSeconds; for
        /// example, 5 gives a 5000 ms period.
        /// </summary>
        public void Update(ReportSettings settings, int samplesLimitMemory, IEnumerable<FuelLib> fuelsAll)
        {
            RealTimeReportManager.D("",  "");

            _ReportSettings = settings;
            _QueueRealtimeData.Limit = samplesLimitMemory;
            _TimerCSVFileWriter.Change(0, settings.TickTimeSeconds * 1000);
        }

        /// <summary>
        /// An unsupported family throws before any state is set; for a supported one, the H2 flag
        /// is stored and any queued data is dropped.
        /// </summary>
        public static RealTimeReportManager Factory(e_AnalyzerType family, DEALER_ENUM? dealer, ReportSettings settings, 
            int samplesLimitMemory, bool h2periodic)
        {
            RealTimeReportManager rt = null;

            switch (family)
            {
                case e_AnalyzerType.K0: rt = new K0RealTimeReportManager(dealer, settings, samplesLimitMemory); break;
                case e_AnalyzerType.K2: rt = new K2RealTimeReportManager(dealer, settings, samplesLimitMemory); break;
                case e_AnalyzerType.K6: rt = new K6RealTimeReportManager(dealer, settings, samplesLimitMemory); break;
                case e_AnalyzerType.K1: rt = new K1RealTimeReportManager(dealer, settings, samplesLimitMemory); break;
                default: throw new NotImplementedException("Family not implemented for RealTimeReport " + family.ToString());
            }

            RealTimeReportManager.D("", "" + rt);

            rt.isHPeriodic = h2periodic;
            rt._QueueRealtimeData?.Clear();

            return rt;
        }

        public bool CsvWriting
        {
            get => csvWriting;
            protected set => csvWriting = value;
        }
        public string CsvReportPath
        {
            get => _CsvReportPath;
        }
        #endregion
        #region constructors
        protected RealTimeReportManager(ReportSettings settings, int samplesLimitMemory)
        {
            _ReportSettings = settings;
            _QueueRealtimeData = new FixedSizedQueue<(DateTime, DataOutput, string)>(samplesLimitMemory);

            int onesecond = 1000;
            // The timer starts immediately from the base constructor, so its first tick can arrive
            // before the derived constructor has finished.
            _TimerCSVFileWriter = new Timer(_TimerCSVFileWriter_ElapsedAsync, null, 0, settings.TickTimeSeconds * onesecond);
        }
        #endregion

        ~RealTimeReportManager()
        {
            _TimerCSVFileWriter?.Dispose();
        }

        /// <summary>
        /// The queue is cleared and the path and notes are stored even when false is returned for a
        /// blank path. If writing is already on, the new path takes effect while the sample and
        /// file counters keep running.
        /// </summary>
        public bool StartCSVWriting(string csvFullPath, string notes)
        {
            RealTimeReportManager.D("", "path " + csvFullPath);
           
            _QueueRealtimeData?.Clear();

            _CsvReportPath = csvFullPath;
            _Notes = notes;

            if (string.IsNullOrWhiteSpace(_CsvReportPath))
                return false;
            
            if (CsvWriting)
                return true;

            fileCounter = 0;
            _CsvSampleCounter = 0;
            CsvWriting = true;
            return true;
        }

        public void StopCsv()
        {
            _CsvSampleCounter = fileCounter = 0;
            CsvWriting = false;
            RealTimeReportManager.D("", "");
        }

        public void Dispose()
        {
            RealTimeReportManager.D("", "");
            _TimerCSVFileWriter.Dispose();
            _QueueRealtimeData?.Clear();
        }

        /// <summary>
        /// For example, "C:\data\run.csv" with fileCounter 2 becomes "C:\data\run_2.csv" in the
        /// same directory.
        /// </summary>
        private string increaseFileName()
        {
            var result = Path.GetFileNameWithoutExtension(_CsvReportPath) + "_" + fileCounter.ToString();
            result += Path.GetExtension(_CsvReportPath);
            result = Path.Combine(Path.GetDirectoryName(_CsvReportPath), result);

            return result;
        }
        /// <summary>
        /// The caller increments _CsvSampleCounter first. With SamplesPerFile 100, sample 1 opens
        /// run_1.csv, samples 2 to 100 reuse it, and sample 101 gives remainder 1 and opens
        /// run_2.csv.
        /// </summary>
        protected string GetCSVFilePath(out bool newFileCreated)
        {
            var mod = _CsvSampleCounter % _ReportSettings.SamplesPerFile;

            if (mod == 1)
            {
                fileCounter++;
                var actualPath = increaseFileName();

                // Delete file if it already exists
                try
                {
                    if (File.Exists(actualPath))
                        File.Delete(actualPath);
                } catch { }

                newFileCreated = true;
                return actualPath;
            }

            newFileCreated = false;

            return increaseFileName();
        }

        public void EnqueueRealtimeResponse(DataOutput dt, string notes = null)
        {
            _QueueRealtimeData?.Enqueue((DateTime.Now, dt, notes));
        }

        private void _TimerCSVFileWriter_ElapsedAsync(object sender)
        {
            try
            {
                if (Family != e_AnalyzerType.K2)
                    return;

                if (!CsvWriting)
                    return;

                if (!isHPeriodic)
                {
                    if (_ReportSettings.StartDate != null)
                        if (DateTime.Now < _ReportSettings.StartDate.Value)
                            return;

                    if (_ReportSettings.EndDate != null)
                        if (DateTime.Now > _ReportSettings.EndDate.Value)
                            return;
                }

                if (_QueueRealtimeData == null)
                    return;

                var node = _QueueRealtimeData.Last();
                var (asOf, snap, notes) = node;
                // An all-default tuple means there is no snapshot to write.
                if ((asOf == default(DateTime)) && (snap == null) && (notes == null))
                    return;

                if (node.Item1 == lastSnapshot)
                    return;

                // This flag on the shared settings is true only for the first sample of a run and
                // false for every later sample.
                if (_CsvSampleCounter > 0)
                    _ReportSettings.VolatileColumnsNameCSV = false;
                else
                    _ReportSettings.VolatileColumnsNameCSV = true;

                lastSnapshot = node.Item1;

                // The sample number goes into the first data row, one column past MU. The ushort
                // cast makes the written text wrap after 65535 while the int counter keeps
                // growing.
                snap.PrintReportData.DataMatrix[0, ReportData.MU_COLUMN_INDEX + 1] = (ushort)(++_CsvSampleCounter) + "";

                var actualPath = GetCSVFilePath(out bool newFileCreated);

                // The first row of each new file carries the session notes, and every other row
                // carries the notes enqueued with its snapshot.
                string notesValue = null;
                if (newFileCreated)
                    notesValue = _Notes;
                else
                    notesValue = node.Item3;

                // A result of 0 means no note row was found, so a note tag in row 0 is never
                // filled.
                var respectiveRow = 0;
                for (int i = 0; i < node.Item2.PrintReportData.DataMatrix.GetLength(0); i++)
                {
                    if (node.Item2.PrintReportData.DataMatrix[i, ReportData.TAG_COLUMN_INDEX] == ReportStringsManager.TAG_NOTE)
                    {
                        respectiveRow = i;
                        break;
                    }
                }

                if (respectiveRow > 0)
                    node.Item2.PrintReportData.DataMatrix[respectiveRow, ReportData.MU_COLUMN_INDEX + 1] = notesValue;

                var lst = new List<ReportData>() { node.Item2.PrintReportData };
                CSVReportCreator.Instance.ExportData(lst, actualPath, _ReportSettings, CSV_REPORT_TYPE_FORMAT.PC);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed so that later ticks keep running.
                E("", "", ex);
            }
        }

        protected static void D(string caller, string message)
        {
            Logger.D("RealTimeReportManager", caller + " " + message);
        }

        protected static void E(string caller, string message, Exception ex = null)
        {
            Logger.E("RealTimeReportManger", ex, caller + " " + message);
        }
    }
}
