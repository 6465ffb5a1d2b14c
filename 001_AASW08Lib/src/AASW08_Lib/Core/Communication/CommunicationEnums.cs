/*
 * Enumerations shared by the communication code. The device family chooses the protocol path in
 * CommandExtensions, privilege values are cast to and from a single frame byte, and result codes
 * are passed when NACK replies are built.
 */
namespace AASW08_Lib.Core.Communication
{
    public class CommunicationEnums
    {
        #region Enums
        public enum e_DeviceFamily : byte
        {
            UNKNOWN = 0x00,
            Analyzer = 0x01,
            PM = 0x02,
        }

        /// <summary>
        /// Values are cast straight to and from the byte at PRIVILEGES_LEVEL_INDEX, so a received
        /// byte above 2 becomes an unnamed value.
        /// </summary>
        public enum e_CommandPrivilege : byte
        {
            OPERATOR = 0x00,
            DEALER = 0x01,
            MANUF = 0x02,

            // The names other callers give the lowest level.
            Basic = OPERATOR,
            VIEWER = OPERATOR,
            /// <summary>
            /// Each alias shares its base value, so it compares equal to that level, and ToString
            /// on such a value may print any of the names.
            /// </summary>
            Operator = OPERATOR, Analysis = OPERATOR, REMOTE_DEVICE = OPERATOR, COMMAND_FROM_MACHINE = OPERATOR, MANAGER = DEALER, Manufacturer = MANUF, SERVICE = MANUF,
        }

        public enum e_AnalyzerSessionPath
        {
            Xml,
            SerialNumber,
            Bootstrap,
            DownloadSingleRecord,
            DownloadAllRecords,
            Snap,
            UpdateConfig,
            Fuels,
            InfoService,
            H2PeriodicCleanWaiting,
            H2Periodic,
            H2DataLoggerPC,
            H2DataLoggerPCAZWaiting,

            // The names the K6 session manager gives the same paths.
            DownloadMemories = Bootstrap,
            DownloadRecords = DownloadSingleRecord,
        }

        public enum e_CommandResult : byte
        {
            OK = 0x00,
            UNKNOWN = 0x01,
            COMMAND_ID_ERROR = 0x02,
            CRC16_ERROR = 0x03,
            PROTOCOL_VERSION_ERROR = 0x04,
            DATA_ERROR = 0x05,
            PRIVILEGE_ERROR = 0x06,
            NO_CONNECTION = 0x07
        }

        public enum CommunicationFailureReason
        {
            CommandFailed,
            FailedToStop,
        }
        #endregion
    }
}
