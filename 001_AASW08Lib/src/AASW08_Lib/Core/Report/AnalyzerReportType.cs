namespace AASW08_Lib.Core.Report
{
    /// <summary>
    /// Format of a report file the program writes (its lower-case name is the file extension, "Default" stands for PDF).
    /// </summary>
    public enum AnalyzerReportType
    {
        /// <summary>Printable report made by the platform's <see cref="IReportCreator"/> (PDF).</summary>
        Hrf = 0,
        Csv = 1,
        Xml = 2,
        /// <summary>Maintenance attestation (AdE) document.</summary>
        Ade = 3,
        /// <summary>H2 test report.</summary>
        H2 = 4,
        /// <summary>Shown by the program, no file.</summary>
        NOT_WRITTEN_TO_FILE = 5,

        // The names the program's files give the same formats.
        Default = Hrf, PDF = Hrf, DETAILED = Hrf, TXT = Hrf,
        CSV = Csv, XML = Xml, ADE = Ade, AdE = Ade,
    }
}
