/*
 * Fixed English texts for the K1 session manager's logs and failures, kept as internal constants
 * so that only this assembly can use them.
 */
namespace AASW08_Lib.Core.K1.Data.Analyzer
{
    /// <summary>
    /// Log and failure texts of the K1 session manager (its resource was not shipped); a detail follows most of them.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// The five action failure texts each end with ": " as the separator before the detail that
        /// goes after them.
        /// </summary>
        internal const string RQ_ACTNFAIL = "Request action failed: ";
        internal const string RS_ACTNFAIL = "Response action failed: ";
        internal const string RF_ACTNFAIL = "Fuel response action failed: ";
        internal const string CFR_ACTNFAIL = "Fuel request action failed: ";
        internal const string SF_ACTNFAIL = "Snapshot request action failed: ";
        /// <summary>
        /// NO_RESPONSE_DATA, BOOTSTRAP_MODULE_INFO, CONFIGURATION and both configuration-update
        /// texts have no trailing separator, unlike the others.
        /// </summary>
        internal const string NO_RESPONSE_DATA = "No response data";
        internal const string INVALID_RESPONSE_DATA = "Invalid response data: ";
        internal const string INVALID_VERSION_RESPONSE = "Invalid version response: ";
        internal const string INVALID_REC_FRM_INDEX = "Invalid record frame index: ";
        internal const string ANALYZER_PRIVILEGE_ERROR = "Analyzer not served for dealer ";
        internal const string BOOTSTRAP_SERIAL = "Serial number: ";
        internal const string BOOTSTRAP_MODULE_INFO = "K1 bootstrap";
        internal const string CONFIGURATION = "Configuration";
        internal const string UPDT_CONFIG_NIMPL = "Configuration update not implemented for K1";
        /// <summary>
        /// J1469_UPDT_CONFIG_NIMPL holds the same text as UPDT_CONFIG_NIMPL, so messages built from
        /// either read alike.
        /// </summary>
        internal const string J1469_UPDT_CONFIG_NIMPL = "Configuration update not implemented for K1";
    }
}
