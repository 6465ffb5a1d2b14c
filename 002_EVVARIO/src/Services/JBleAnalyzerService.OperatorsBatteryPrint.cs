/*
 * Sends operator edits, battery queries and ticket prints to the J1 through the communication
 * service's request queue. Each packet is a command header built from a CommandConstants code, in
 * some cases followed by a serialized protobuf payload. Every exchange follows the same path:
 * build the packet, queue a Request, require a successful and parsable response, then parse the
 * payload into the expected message. PushCustomData compares the edited operators with
 * _originalOperators to decide between update, save and delete. Each method catches its own
 * failures and turns them into false, an empty result or an error status instead of throwing.
 */
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Communication.J1;
using AASW08_Lib.Core.Data;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Utils;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Grpc.Core;
using Microsoft.AppCenter.Crashes;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using mitevex.j1grpc;
using MITEVEX.Lang;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Operator = AASW08_Lib.Core.Data.Analyzer.Operator;
using Timer = System.Timers.Timer;

namespace EVVARIO.Services
{
    public sealed partial class JBleAnalyzerService : JAnalyzerService
    {
        public async Task<bool> PushCustomData(ObservableCollection<Operator> operators, CancellationToken cancellationToken)
        {
            var result = true;

            try
            {
                // Operators with an Id above zero already exist on the device and may be updated;
                // all others are new and get saved.
                for (var index = 0; index < operators.Count; index++)
                {
                    var item = operators[index];

                    if (item.Id > 0)
                    {
                        // Matched by id against the last list read from the device. An existing
                        // operator missing from that list is skipped with no command.
                        var original = _originalOperators?.Operatori_?.Where(o => o.OperatoreId == item.Id).FirstOrDefault();

                        // Only a changed name triggers an update; the other fields of an existing
                        // operator are not compared.
                        if (original != null && original.Nome != item.Name)
                        {
                            // The stored original record is changed in place and sent whole, so
                            // fields the user did not touch go back unchanged.
                            original.Nome = item.Name ?? "";
                            var updatePacket = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader(CommandConstants.J1_UPDATE_OPERATOR_CUSTOM_DATA), original.ToByteArray());
                            Request updateRequest = Request.NewAsync(updatePacket, "", CommunicationEnums.e_DeviceFamily.ARSW08);
                            var updateParse = await _communicationService.AddRequestAsync(updateRequest, cancellationToken).ConfigureAwait(false);

                            // A failed queue call or an unparsable response throws. That skips
                            // every remaining operator and all deletions, and the method returns
                            // false.
                            if (!updateParse || !IsValidResponseAndParsable(updateRequest))
                            {
                                throw new Exception($"{updateRequest?.Error} - response count: {updateRequest?.Responses?.Count}");
                            }

                            original = mitevex.j1grpc.Operatore.Parser.ParseFrom(J1CommandsExtensions.J1GetPayload(updateRequest.Responses));
                            AS_D($"Updated payload=[{original?.OperatoreId}:{original?.Ordine}]", nameof(PushCustomData));

                            if (original == null)
                            {
                                result = false;
                            }
                        }

                        continue;
                    }

                    // New operators are always active. Their order is the given one or, when that
                    // is zero or less, the 1-based list position; for example, the third item with
                    // Order 0 gets 3.
                    var operatore = new mitevex.j1grpc.Operatore()
                    {
                        Attivo = true,
                        Nome = item.Name ?? "",
                        Ordine = item.Order > 0 ? item.Order : index + 1,
                        Avatar = item.Avatar ?? ""
                    };
                    var packet = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader(CommandConstants.J1_SAVE_OPERATOR_CUSTOM_DATA), operatore.ToByteArray());
                    Request request = Request.NewAsync(packet, "", CommunicationEnums.e_DeviceFamily.ARSW08);
                    var parse = await _communicationService.AddRequestAsync(request, cancellationToken).ConfigureAwait(false);

                    if (!parse || !IsValidResponseAndParsable(request))
                    {
                        throw new Exception($"{request?.Error} - response count: {request?.Responses?.Count}");
                    }

                    operatore = mitevex.j1grpc.Operatore.Parser.ParseFrom(J1CommandsExtensions.J1GetPayload(request.Responses));
                    AS_D($"Payload=[{operatore?.OperatoreId}:{operatore?.Ordine}]", nameof(PushCustomData));

                    // The device's answer supplies the id and order written back to the edited
                    // item, so a later push treats it as an existing operator.
                    if (operatore != null)
                    {
                        item.Id = operatore.OperatoreId;
                        item.Order = operatore.Ordine;
                    }
                    else
                    {
                        result = false;
                    }
                }

                // Removed operators are the originals whose id no longer appears among the edited
                // operators.
                var removedOperators = _originalOperators?.Operatori_?.Where(o => !operators.Any(x => x.Id == o.OperatoreId));

                if (removedOperators != null && removedOperators.Count() > 0)
                {
                    foreach (var removed in removedOperators)
                    {
                        await Task.Delay(200);

                        var deletePacket = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader(CommandConstants.J1_DELETE_OPERATOR_CUSTOM_DATA), removed.ToByteArray());
                        Request deleteRequest = Request.NewAsync(deletePacket, "", CommunicationEnums.e_DeviceFamily.ARSW08);
                        var deleteParse = await _communicationService.AddRequestAsync(deleteRequest, cancellationToken).ConfigureAwait(false);

                        if (!deleteParse || !IsValidResponseAndParsable(deleteRequest))
                        {
                            throw new Exception($"{deleteRequest?.Error} - response count: {deleteRequest?.Responses?.Count}");
                        }

                        var deleted = mitevex.j1grpc.Operatore.Parser.ParseFrom(J1CommandsExtensions.J1GetPayload(deleteRequest.Responses));

                        // A null parse marks the push as failed, but the loop continues with the
                        // next deletion.
                        if (deleted == null)
                        {
                            AS_E($"Delete failed for operator {removed?.OperatoreId} of {removedOperators.Count()}", null, nameof(PushCustomData));
                            result = false;
                        }
                        else
                        {
                            AS_D($"Deleted payload=[{deleted?.OperatoreId}/{removedOperators.Count()}:{deleted?.Ordine}]", nameof(PushCustomData));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AS_E("PushCustomData: exception in population of the JBLE request", ex, nameof(PushCustomData));
                result = false;
            }

            return result;
        }

        public async Task<(bool, string, string)> GetBattery(CancellationToken cancellationToken)
        {
            var batteryPercentage = string.Empty;

            try
            {
                // The state command is sent as a header only, with no payload.
                var packet = J1CommandsExtensions.J1BuildHeader(CommandConstants.J1_GET_THE_STATE);
                Request request = Request.NewAsync(packet, "", CommunicationEnums.e_DeviceFamily.ARSW08);
                var parse = await _communicationService.AddRequestAsync(request, cancellationToken).ConfigureAwait(false);

                if (!parse || !IsValidResponseAndParsable(request))
                {
                    throw new Exception($"{request?.Error} - response count: {request?.Responses?.Count}");
                }

                var state = mitevex.j1grpc.SdkPingState.Parser.ParseFrom(J1CommandsExtensions.J1GetPayload(request.Responses));
                // The percentage and the charging flag are combined by BatteryIconGet into the
                // string returned as the second item.
                batteryPercentage = BatteryIconGet(state.BatteryPercentage, state.BatteryCharging);
                // On success, the first item is true and the third is empty.
                return (request != null, batteryPercentage, "");
            }
            catch (Exception ex)
            {
                AS_E("GetBattery: exception in population of the JBLE request", ex, nameof(GetBattery));
                // On any failure, the first item is false and the battery string is empty.
                return (false, "", Resources.e_PrinterType_TCP);
            }
        }
        public async Task<CommandConstants.e_PrintStatus> PushPrintTicket(CommandConstants.e_PrintTicket ticket, CancellationToken token)
        {
            CommandConstants.e_PrintStatus status;

            try
            {
                // Only the print header is sent, with no payload; the device answers with a fetch
                // state that is mapped to a print status.
                var packet = J1CommandsExtensions.J1BuildHeader(CommandConstants.J1_PRINT_TICKET);
                Request request = Request.NewAsync(packet, "", CommunicationEnums.e_DeviceFamily.ARSW08);
                var parse = await _communicationService.AddRequestAsync(request, token).ConfigureAwait(false);

                if (!parse || !IsValidResponseAndParsable(request))
                {
                    throw new Exception($"{request?.Error} - response count: {request?.Responses?.Count}");
                }

                var pushState = mitevex.j1grpc.JFetchState.Parser.ParseFrom(J1CommandsExtensions.J1GetPayload(request.Responses));

                // Started, Done and Progress map one to one; Error, None and any other value give
                // Error.
                switch (pushState.Status)
                {
                    case mitevex.j1grpc.JFetchState.Types.e_Status.EStarted:
                        status = CommandConstants.e_PrintStatus.Started;
                        break;
                    case mitevex.j1grpc.JFetchState.Types.e_Status.EDone:
                        status = CommandConstants.e_PrintStatus.Done;
                        break;
                    case mitevex.j1grpc.JFetchState.Types.e_Status.EProgress:
                        status = CommandConstants.e_PrintStatus.InProgress;
                        break;
                    case mitevex.j1grpc.JFetchState.Types.e_Status.EError:
                    case mitevex.j1grpc.JFetchState.Types.e_Status.ENone:
                        status = CommandConstants.e_PrintStatus.Error;
                        break;
                    default:
                        status = CommandConstants.e_PrintStatus.Error;
                        break;
                }
            }
            catch (Exception ex)
            {
                AS_E("PushPrintTicket: exception in population of the JBLE request", ex, nameof(PushPrintTicket));
                // Exceptions, including a failed or unparsable response, also give Error.
                status = CommandConstants.e_PrintStatus.Error;
            }

            return status;
        }
    }
}
