using AASW08_Lib.Core.Report;

namespace EVVARIO.ViewModels {
    /// <summary>
    /// Navigation parameter of the QR result screen: the report read from a QR code.
    /// </summary>
    public class QrReportInfo {
        private readonly bool fromScan;

        /// <summary>
        /// fromScan: the report was just scanned (not yet in the archive); false: it comes from an archived sample.
        /// </summary>
        public QrReportInfo(bool fromScan) {
            this.fromScan = fromScan;
        }

        public bool FromScan => fromScan;

        public QrReport Report { get; set; }
    }
}
