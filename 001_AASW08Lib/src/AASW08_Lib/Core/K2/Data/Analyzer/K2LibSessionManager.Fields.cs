using System;
using System.Diagnostics;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;

namespace AASW08_Lib.Core.K2.Data.Analyzer
{
    /// <summary>
    /// State of the H2 periodic test and of the H2 PC data logger that the other parts of the class use
    /// (declared once here), and the data logger step between the clean and the autozero.
    /// </summary>
    public partial class K2LibSessionManager
    {
        #region H2 periodic settings (minutes, except the sampling interval in seconds)

        private ushort autozeroTimeMinutes;
        private ushort autozeroPhaseMinutes;
        private ushort idleMinutes;
        private GAS_LINE_ENUM gasLineMode;
        private ushort gasLineOneTime;
        private ushort gasLineTwoTime;
        private ushort cleanMinutes;
        private ushort pauseMinutes;
        private ushort m_h2PeriodicSensoryElapsedTime;

        #endregion

        #region H2 periodic / PC data logger state

        private Stopwatch sampleStopwatch;
        private Stopwatch dlSwAllsteps;
        private int m_autoZeroNext;
        private bool dlDataloggerStopRequest;
        private bool skipAutozero;

        /// <summary>
        /// Called when the H2 periodic test is done.
        /// </summary>
        public Action Closure_h2Done { get; set; }

        #endregion

        /// <summary>
        /// Function codes of the answers the H2 PC data logger steps wait for.
        /// </summary>
        private enum e_AnswerCommand : byte
        {
            H2_CS = CommandConstants.H2_WRITE_CONFIGURATION_RAM_FUNCTION,
            H2_CF = CommandConstants.CLEAN_FUNCTION,
            H2_AZ_SET = CommandConstants.AUTOZERO_FUNCTION,
        }

        private static class Literal
        {
            public const string MISSING_CAN_DATA = "Calculation data missing";
            public const string PEAK_COUNT_IS_0_INVALID = "Invalid calculation data length";
            public const string REQUEST_FAILED = "Request failed: ";
            public const string STOP_REQUESTED_BY_USER = "Stop requested by the user";
            public const string INTERNAL_ERROR_CLEAN_SET_FAIL = "Internal error: clean set fail";
            public const string indicates_autozero_success = "autozero started";
        }

        /// <summary>
        /// H2 PC data logger: once the clean is done the autozero is started, till then the snapshot is read again.
        /// </summary>
        private void checkH2DataLoggerPCStart(K2DataOutput snap, Request callerRequest)
        {
            try
            {
                if (dlDataloggerStopRequest)
                    throw new Exception(Literal.STOP_REQUESTED_BY_USER);

                if (snap != null && snap.DataloggerSample.CleanDone())
                {
                    Request r = Request.New(CommandConstants.AUTOZERO_SET(false), "", callerRequest.SessionPath);
                    r.Action = k2H2AZSHandlerResp;
                    r.ActionFail = protocolActionFailed;
                    AddRequest(r);
                    return;
                }

                System.Threading.Thread.Sleep(500);
                DownloadSnap(callerRequest.SessionPath);
            }
            catch (Exception ex)
            {
                protocolActionFailed(Literal.REQUEST_FAILED + ex.Message, callerRequest, ex, periodicStats);
            }
        }
    }
}
