/*
 * Sends print-archive and gas-pump commands to the analyzer through _comm as J1 requests and reads
 * the protobuf replies. Each method builds a request with a header from a RESOURCE name and, where
 * needed, a serialized protobuf payload, then awaits AddRequestAsync. A false result or HasError
 * counts as failure; otherwise the response payload is parsed. The print methods map a reply
 * Status of 0 or 1 to STATUS_READY, while the pump method compares the echoed Enabled flag with
 * the requested one. Each method catches its own exceptions and passes them to AS_E, so callers
 * get a status value or false instead of an exception.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using mitevex.j1grpc;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Communication.J1;
using CommunicationEnums = AASW08_Lib.Core.Communication.CommunicationEnums;
using CommandConstants = AASW08_Lib.Core.Communication.CommandConstants;

namespace EVVARIO.Services
{
    public sealed partial class JBleAnalyzerService : JAnalyzerService
    {
        public async Task<CommandConstants.e_PrintStatus> L4GP_T0M_21103(
            CommandConstants.e_PrintTicket ticket,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Starts as STATUS_ERROR so that a thrown exception, a failed request or a Status
            // other than 0 or 1 all reach the return with this value; only the default branch sets
            // STATUS_UNKNOWN.
            CommandConstants.e_PrintStatus rStat = CommandConstants.e_PrintStatus.STATUS_ERROR;
            try
            {
                switch (ticket)
                {
                    case CommandConstants.e_PrintTicket.STATUS_REQUEST:
                        // By C# scoping, r is visible in the whole switch block, so the later
                        // cases assign it again instead of declaring their own; each case must
                        // assign it before use.
                        var r = Request.NewAsync(RESOURCE.NAME.J1BuildHeader(), contentType: JObject.JME_NONE);
                        // A request that could not be queued and one flagged by HasError are
                        // treated alike. The throw jumps to the catch below and leaves rStat at
                        // STATUS_ERROR.
                        if (!await _comm.AddRequestAsync(r, cancellationToken).ConfigureAwait(false) || HasError(r))
                        {
                            throw new Exception(string.Format(RESOURCE.S_F_ERROR_BLE_won17, r?.Error, r?.Responses?.Count));
                        }
                        // A payload that protobuf cannot parse throws here and also ends in the
                        // catch.
                        var StStat = PrintStatus.Parser.ParseFrom(r.Responses.J1GetPayload());
                        AS_I(RESOURCE.B_2_STATUS_zU0 + StStat?.Status, RESOURCE.B_SENSOR_9v2);
                        // Status 0 and 1 both count as ready. For example, a reply Status of 2
                        // returns STATUS_ERROR even though the request itself succeeded.
                        if (StStat != null && (StStat.Status == 0 || StStat.Status == 1))
                        {
                            rStat = CommandConstants.e_PrintStatus.STATUS_READY;
                        }
                        break;
                    case CommandConstants.e_PrintTicket.DELETE_ARCHIVE:
                        // The archive element is sent with AnalysisId set to zero; no
                        // caller-supplied id is used in this case.
                        var payload = new PrintArchiveElement()
                        {
                            AnalysisId = 0
                        };
                        r = Request.NewAsync(RESOURCE.NAME_DELETE_ARCHIVE.J1BuildHeader()
                            .J1BuildPayload(payload.ToByteArray()), contentType: JObject.JME_NONE);
                        if (!await _comm.AddRequestAsync(r, cancellationToken).ConfigureAwait(false) || HasError(r))
                        {
                            throw new Exception(string.Format(RESOURCE.S_F_ERROR_BLE_won17, r?.Error, r?.Responses?.Count));
                        }
                        var DeStat = PrintStatus.Parser.ParseFrom(r.Responses.J1GetPayload());
                        AS_I(RESOURCE.B_2_STATUS_gt4 + DeStat?.Status, RESOURCE.B_SENSOR_9v2);
                        if (DeStat != null && (DeStat.Status == 0 || DeStat.Status == 1))
                        {
                            rStat = CommandConstants.e_PrintStatus.STATUS_READY;
                        }
                        break;
                    case CommandConstants.e_PrintTicket.READ_PRINTER:
                        // Builds the same header-only request from RESOURCE.NAME as the
                        // STATUS_REQUEST case and reads the reply the same way.
                        r = Request.NewAsync(RESOURCE.NAME.J1BuildHeader(), contentType: JObject.JME_NONE);
                        if (!await _comm.AddRequestAsync(r, cancellationToken).ConfigureAwait(false) || HasError(r))
                        {
                            throw new Exception(string.Format(RESOURCE.S_F_ERROR_BLE_won17, r?.Error, r?.Responses?.Count));
                        }
                        var R_PrStat = PrintStatus.Parser.ParseFrom(r.Responses.J1GetPayload());
                        AS_I(RESOURCE.B_2_STATUS_zU0 + R_PrStat?.Status, RESOURCE.B_SENSOR_9v2);
                        if (R_PrStat != null && (R_PrStat.Status == 0 || R_PrStat.Status == 1))
                        {
                            rStat = CommandConstants.e_PrintStatus.STATUS_READY;
                        }

                        break;
                    default:
                        // Any other ticket sends nothing and returns STATUS_UNKNOWN rather than
                        // STATUS_ERROR.
                        rStat = CommandConstants.e_PrintStatus.STATUS_UNKNOWN;
                        break;
                }
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, and the ticket value is formatted into the
                // message.
                AS_E(string.Format(RESOURCE.S_F_ERROR_BLE_7ce, ticket), ex, RESOURCE.B_SENSOR_9v2);
            }
            return rStat;
        }

        /// <summary>
        /// Sends a print-archive request for AnalysisId. It returns STATUS_READY only when the
        /// reply Status is 0 or 1, and STATUS_ERROR otherwise. SampleId is never sent; it only
        /// appears in the error message.
        /// </summary>
        public async Task<CommandConstants.e_PrintStatus> L4GS_T6W_20897(
            uint AnalysisId,
            CancellationToken cancellationToken = default(CancellationToken),
            uint? SampleId = null)
        {
            CommandConstants.e_PrintStatus rStat = CommandConstants.e_PrintStatus.STATUS_ERROR;
            try
            {
                AS_I(string.Format(RESOURCE.S_F_ERROR_BLE_kpb, AnalysisId),RESOURCE.B_SENSOR_jtE);
                var payload = new PrintArchiveElement()
                {
                    AnalysisId = AnalysisId
                };
                #region Add Request1
                // The serialized PrintArchiveElement is appended after the header as the request
                // payload.
                Request r = Request.NewAsync(RESOURCE.NAME_PRINT_ARCHIVE.J1BuildHeader()
                    .J1BuildPayload(payload.ToByteArray()), contentType: JObject.JME_NONE);
                if (!await _comm.AddRequestAsync(r, cancellationToken).ConfigureAwait(false) || HasError(r))
                {
                    throw new Exception(string.Format(RESOURCE.S_F_ERROR_BLE_print, r?.Error, r?.Responses?.Count));
                }
                PrintStatus Print_Status = PrintStatus.Parser.ParseFrom(r.Responses.J1GetPayload());
                AS_I(RESOURCE.B_2_STATUS_cDw + Print_Status?.Status, RESOURCE.B_SENSOR_jtE);
                if (Print_Status != null && (Print_Status.Status == 0 || Print_Status.Status == 1))
                {
                    rStat = CommandConstants.e_PrintStatus.STATUS_READY;
                }
                #endregion
            }
            catch (Exception ex1)
            {
                AS_E(string.Format(RESOURCE.S_F_ERROR_BLE_7cu, AnalysisId, SampleId), ex1, RESOURCE.B_SENSOR_jtE);
            }

            return rStat;
        }

        /// <summary>
        /// Sets the pump gas state to status. It returns true only when the analyzer echoes back
        /// the same Enabled value.
        /// </summary>
        public async Task<bool> L7GP_T9D_22491(
            bool status, 
            CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                var pumpGas = new PumpGasState() { Enabled = status };
                var args = RESOURCE.NAME_PUMP_GAS.J1BuildHeader().J1BuildPayload(pumpGas.ToByteArray());
                var r = Request.NewAsync(args, contentType: JObject.JME_NONE);
                AS_I($"{RESOURCE.MSG_VALVE_PUMP}{pumpGas?.ToString()}", RESOURCE.LblBleAnalyzerService);
                if (!await _comm.AddRequestAsync(r, cancellationToken).ConfigureAwait(false) || HasError(r))
                {
                    throw new Exception(string.Format(RESOURCE.S_F_ERROR_BLE_46p, r?.Error, r?.Responses?.Count));
                }

                PumpGasState stat = PumpGasState.Parser.ParseFrom(r.Responses.J1GetPayload());
                AS_I($"{RESOURCE.MSG_PUMP_STATUS}{stat?.ToString()}", RESOURCE.LblBleAnalyzerService);
                // If stat is null, stat?.Enabled is null and the comparison yields false.
                // Likewise, requesting true and receiving Enabled false returns false.
                return stat?.Enabled == status;
            }
            catch (Exception ex)
            {
                AS_E( RESOURCE.MSG_ERRO_VALVE_PUMP, ex, RESOURCE.LblBleAnalyzerService);
                // Any failure, such as a rejected request or a parse error, returns false, which
                // callers cannot tell apart from a state mismatch.
                return false;
            }
        }
    }
}
