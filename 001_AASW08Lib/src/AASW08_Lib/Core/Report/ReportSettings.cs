/*
 * Defines the enums that name report export modes and file layouts, and ReportSettings, a holder
 * for report file settings. Each enum adds extra names as aliases of its values, so any of these
 * names compares equal to the value it aliases. The ReportSettings constructor takes every value
 * and does not mark the object changed. Each property setter goes through Set, which raises
 * IsChanged only when the new value differs. Nothing in the class clears IsChanged, so it shows
 * whether any edit happened since construction.
 */
using MITEVEX.Lang;
using System;
using System.Collections.Generic;

namespace AASW08_Lib.Core.Report
{
    /// <summary>
    /// Export mode of a report file, and the CSV layout chosen in the settings (<see cref="ReportSettings.CsvReportFlow"/>).
    /// </summary>
    public enum CSV_REPORT_TYPE_FORMAT
    {
        /// <summary>One line per sample, appended (real-time CSV); as flow: the measures as columns.</summary>
        PC = 0,
        /// <summary>Header, then one line per measure with the samples as columns; as flow: the measures as rows.</summary>
        MS_EXCEL = 1,
        /// <summary>Report with the overhead rows (not written by the CSV/XML creators).</summary>
        WITH_OVERHEAD = 2,

        /// <summary>
        /// Aliases carry the value they name: MODELS_AS_COLS is PC (0), while MODELS_AS_ROWS,
        /// Standard and DEFAULT are MS_EXCEL (1). Because of this, a switch cannot list both an
        /// alias and its target as separate cases.
        /// </summary>
        MODELS_AS_COLS = PC,
        MODELS_AS_ROWS = MS_EXCEL,
        Standard = MS_EXCEL,
        /// <summary>
        /// DEFAULT is the default of IReportCreator's csvMode parameter, so a three-argument call
        /// exports as MS_EXCEL.
        /// </summary>
        DEFAULT = MS_EXCEL,
    }

    /// <summary>
    /// How the reports of several memories are laid in files.
    /// </summary>
    public enum AnalyzerReportFileCreationType
    {
        /// <summary>One file per memory (instrument record).</summary>
        MultipleFiles = 0,
        /// <summary>All the memories one after the other in one file.</summary>
        SingleFile = 1,

        /// <summary>
        /// ByInstrument equals MultipleFiles (0), and the other four names equal SingleFile (1).
        /// ToString on such a value may return any of the names that share it.
        /// </summary>
        ByInstrument = MultipleFiles,
        OneForAll = SingleFile,
        ONE_FILE = SingleFile,
        SINGLE = SingleFile,
        SPLIT_REPORT = SingleFile,
    }

    /// <summary>
    /// Settings of the report files: header, company data, CSV layout, real-time CSV timing.
    /// </summary>
    public class ReportSettings
    {
        /// <summary>
        /// A new list is built on every get. Its Trans text comes from ToString, which can give an
        /// alias name because the enum values are shared.
        /// </summary>
        public static List<EnumTrans<AnalyzerReportFileCreationType>> FileCreationModes => new List<EnumTrans<AnalyzerReportFileCreationType>>
        {
            new EnumTrans<AnalyzerReportFileCreationType>() { Enum = AnalyzerReportFileCreationType.MultipleFiles, Trans = AnalyzerReportFileCreationType.MultipleFiles.ToString() },
            new EnumTrans<AnalyzerReportFileCreationType>() { Enum = AnalyzerReportFileCreationType.SingleFile, Trans = AnalyzerReportFileCreationType.SingleFile.ToString() },
        };

        /// <summary>
        /// After construction these fields change only through Set, so every edit passes the
        /// IsChanged check. Values are stored as given, with no range or order check.
        /// </summary>
        private string bannerFilePath;
        private int samplesPerFile;
        private int tickTimeSeconds;
        private string reportDataSeparator;
        private DateTime? startDate;
        private DateTime? endDate;
        private bool printCompanyData;
        private string company;
        private string companyAddress1;
        private string companyAddress2;
        private string companyAddress3;
        private string companyPhone;
        private AnalyzerReportFileCreationType fileSplitStrategy;
        private bool reportAnalyzerTimestamp;
        private bool reportAnalyzerExportAnalyzerData;
        private bool reportAnalyzerExportPlantData;
        private bool reportAnalyzerExportSamples;
        private bool reportAnalyzerExportPlantMeasures;
        private bool reportExportAvgSample;
        private CSV_REPORT_TYPE_FORMAT csvReportFlow;
        private bool h2AutoZeroSkip;

        /// <summary>
        /// Assigns the fields directly, bypassing Set, so a new object starts with IsChanged false.
        /// </summary>
        public ReportSettings(string bannerFilePath, int samplesPerFile, int tickTimeSeconds, string reportDataSeparator,
            DateTime? startDate, DateTime? endDate,
            bool printCompanyData, string company, string companyAddress1, string companyAddress2, string companyAddress3, string companyPhone,
            AnalyzerReportFileCreationType fileSplitStrategy, bool reportAnalyzerTimestamp,
            bool reportAnalyzerExportAnalyzerData, bool reportAnalyzerExportPlantData, bool reportAnalyzerExportSamples,
            bool reportAnalyzerExportPlantMeasures, bool reportExportAvgSample,
            CSV_REPORT_TYPE_FORMAT csvReportFlow, bool h2AutoZeroSkip)
        {
            this.bannerFilePath = bannerFilePath;
            this.samplesPerFile = samplesPerFile;
            this.tickTimeSeconds = tickTimeSeconds;
            this.reportDataSeparator = reportDataSeparator;
            this.startDate = startDate;
            this.endDate = endDate;
            this.printCompanyData = printCompanyData;
            this.company = company;
            this.companyAddress1 = companyAddress1;
            this.companyAddress2 = companyAddress2;
            this.companyAddress3 = companyAddress3;
            this.companyPhone = companyPhone;
            this.fileSplitStrategy = fileSplitStrategy;
            this.reportAnalyzerTimestamp = reportAnalyzerTimestamp;
            this.reportAnalyzerExportAnalyzerData = reportAnalyzerExportAnalyzerData;
            this.reportAnalyzerExportPlantData = reportAnalyzerExportPlantData;
            this.reportAnalyzerExportSamples = reportAnalyzerExportSamples;
            this.reportAnalyzerExportPlantMeasures = reportAnalyzerExportPlantMeasures;
            this.reportExportAvgSample = reportExportAvgSample;
            this.csvReportFlow = csvReportFlow;
            this.h2AutoZeroSkip = h2AutoZeroSkip;
        }

        /// <summary>
        /// True once a setting was given another value than it had.
        /// </summary>
        public bool IsChanged { get; private set; }

        /// <summary>
        /// True when the real-time CSV lines carry the column names (first sample of a file).
        /// </summary>
        public bool VolatileColumnsNameCSV { get; set; }

        /// <summary>
        /// Setting a value equal to the current one, such as a string with the same content, leaves
        /// IsChanged as it was.
        /// </summary>
        public string BannerFilePath { get => bannerFilePath; set => Set(ref bannerFilePath, value); }
        public int SamplesPerFile { get => samplesPerFile; set => Set(ref samplesPerFile, value); }
        public int TickTimeSeconds { get => tickTimeSeconds; set => Set(ref tickTimeSeconds, value); }
        public string ReportDataSeparator { get => reportDataSeparator; set => Set(ref reportDataSeparator, value); }
        /// <summary>
        /// For the nullable dates, null to a date or a date to null counts as a change, while null
        /// to null does not.
        /// </summary>
        public DateTime? StartDate { get => startDate; set => Set(ref startDate, value); }
        public DateTime? EndDate { get => endDate; set => Set(ref endDate, value); }
        public bool PrintCompanyData { get => printCompanyData; set => Set(ref printCompanyData, value); }
        public string Company { get => company; set => Set(ref company, value); }
        public string CompanyAddress1 { get => companyAddress1; set => Set(ref companyAddress1, value); }
        public string CompanyAddress2 { get => companyAddress2; set => Set(ref companyAddress2, value); }
        public string CompanyAddress3 { get => companyAddress3; set => Set(ref companyAddress3, value); }
        public string CompanyPhone { get => companyPhone; set => Set(ref companyPhone, value); }
        public AnalyzerReportFileCreationType FileSplitStrategy { get => fileSplitStrategy; set => Set(ref fileSplitStrategy, value); }
        public bool ReportAnalyzerTimestamp { get => reportAnalyzerTimestamp; set => Set(ref reportAnalyzerTimestamp, value); }
        public bool ReportAnalyzerExportAnalyzerData { get => reportAnalyzerExportAnalyzerData; set => Set(ref reportAnalyzerExportAnalyzerData, value); }
        public bool ReportAnalyzerExportPlantData { get => reportAnalyzerExportPlantData; set => Set(ref reportAnalyzerExportPlantData, value); }
        public bool ReportAnalyzerExportSamples { get => reportAnalyzerExportSamples; set => Set(ref reportAnalyzerExportSamples, value); }
        public bool ReportAnalyzerExportPlantMeasures { get => reportAnalyzerExportPlantMeasures; set => Set(ref reportAnalyzerExportPlantMeasures, value); }
        public bool ReportExportAvgSample { get => reportExportAvgSample; set => Set(ref reportExportAvgSample, value); }
        public CSV_REPORT_TYPE_FORMAT CsvReportFlow { get => csvReportFlow; set => Set(ref csvReportFlow, value); }
        public bool H2AutoZeroSkip { get => h2AutoZeroSkip; set => Set(ref h2AutoZeroSkip, value); }

        /// <summary>
        /// Generic so that one method serves every property type; ref lets it write the backing
        /// field itself.
        /// </summary>
        private void Set<T>(ref T field, T value)
        {
            // EqualityComparer<T>.Default compares strings, enums and nullable dates by value, so
            // an equal value is not counted as a change.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            // IsChanged only ever becomes true here; nothing in the class resets it.
            IsChanged = true;
        }
    }
}
