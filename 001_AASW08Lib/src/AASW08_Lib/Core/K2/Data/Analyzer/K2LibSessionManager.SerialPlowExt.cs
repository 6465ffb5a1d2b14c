/*
 * Handles the pump-off answer of an H2 periodic run, the serial-number block and the PlowExt
 * diagnostic word, and sends the request for the PlowExt word. The serial-number answer fills
 * Configuration2 and reports success for its session. The PlowExt answer stores the diagnostic and
 * starts the sensor requests from the first sensor. Also declares the H2Steps enumeration.
 */
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using AASW08_Lib.Core.Data.Utils;
using System;
using static AASW08_Lib.Core.LibSessionManager;

namespace AASW08_Lib.Core.K2.Data.Analyzer
{
    public partial class K2LibSessionManager : KxSessionManager
    {
        protected void H2PeriodicPumpOffResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                V("H2PeriodicPumpOffResponse", Stringify(rawData));

                // A mismatched echo is only logged under END_AUTOMATIC_ACQUISITION; the step still
                // advances.
                if (rawData == null || rawData.Length < 2 || rawData[1] != CommandConstants.PUMP_FUNCTION)
                    E(null, "END_AUTOMATIC_ACQUISITION", Stringify(rawData));

                H2PeriodicNextStep(callerRequest);
            }
            catch (Exception ex)
            {
                protocolActionFailed(
                    "H2PeriodicPumpOffResponse : " + ex.Message,
                    callerRequest, ex, periodicStats);
            }
        }

        protected override void serialNumberResponse(byte[] rawData, Request callerRequest)
        {
            // A cancelled bootstrap ends here with no status or failure report.
            if (_CancelTokenBootstrap.IsCancellationRequested)
                return;

            // The loop body runs at most once: it either breaks on a short answer or returns after
            // success, so a null or short answer falls through to the WrongRequest failure.
            while (rawData != null)
            {
                SSM("SERIAL_PROTOCOL_ANSWER", rawData, "serialNumberResponse");

                byte[] serialNumberRaw = new byte[256];
                // Only the 256 bytes right after the header are used; longer answers are cut and
                // shorter ones are rejected.
                if (rawData.Length < CommandConstants.HEADER_LENGTH + serialNumberRaw.Length)
                    break;
                Array.Copy(rawData, CommandConstants.HEADER_LENGTH, serialNumberRaw, 0, serialNumberRaw.Length);

                AnalyzerDataProvider.AnalyzerData.Configuration2 = new K2Configuration2(serialNumberRaw);

                StatusChanged(ExitCode.Success, callerRequest, callerRequest.SessionPath, null, null);

                return;
            }

            protocolActionFailed("WrongRequest", callerRequest, null, null);
        }

        protected override void PlowExtRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            var req = Request.New(CommandConstants.PLOW_EXT_REQ, string.Empty, sessionPath)
                .SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR,
                    CommunicationEnums.e_DeviceFamily.Analyzer, MITEVEX.VCom.e_VComLayer.Driver);
            req.Action = K2PlowExtResponse;
            req.ActionFail = protocolActionFailed;

            AddRequest(req, false);
        }

        private void K2PlowExtResponse(byte[] rawData, Request callerRequest)
        {
            if (rawData != null)
            {
                var analyzerData = AnalyzerDataProvider.AnalyzerData;
                // Without analyzer data the answer is dropped and no sensor request follows, so
                // the chain stops here.
                if (analyzerData == null)
                    return;
                // Replaces the shared buffer field, which SnapResponse also fills; if the answer
                // is too short for eight bytes after the header, the buffer stays all zero.
                buffer = new byte[8];
                if (rawData.Length >= CommandConstants.HEADER_LENGTH + buffer.Length)
                    Array.Copy(rawData, CommandConstants.HEADER_LENGTH, buffer, 0, buffer.Length);
                AnalyzerDataProvider.AnalyzerData.Diagnostic.PlowExt = new m64(buffer);
                // Sensor requests count from 1, so the counter goes back to the first sensor
                // before sensorRequest is sent.
                _CurrSensorRequest1Based = 1;
                sensorRequest(callerRequest.SessionPath);
            }
        }

        public enum H2Steps
        {
            /// <summary>
            /// Idle is fixed at 0 and the later members take 1 to 9 in declared order, so inserting
            /// or moving one changes the values of all those after it.
            /// </summary>
            Idle = 0,
            autozero1,
            autozero2,
            autozero3,
            Datalogger,
            CleanL1L2,
            L2,
            Clean,
            Pause,
            Done
        }
    }
}
