/*
 * Provides the K analyzer's device calls for downloading fuels and info-service data, uploading
 * the operator list, reading statistics and pinging the battery state. The two download methods
 * start a session operation and then wait on the shared commandLock semaphore. They return only
 * once that semaphore is released elsewhere, the token is cancelled, or an exception occurs. The
 * operator, statistics and ping methods instead queue requests through LibComm.AddRequestAsync and
 * read the results straight from the request object. Every failure is logged and turned into a
 * false result rather than thrown.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using AASW08_Lib.Core.Data;
using static AASW08_Lib.Core.Communication.CommandConstants;
using static AASW08_Lib.Core.Communication.CommunicationEnums;
using AASW08_Lib.Core.Communication;
using MITEVEX.VCom;
using static AASW08_Lib.Core.LibSessionManager;
using AASW08_Lib.Core.Data.Analyzer;
using MITEVEX.BLE.Core;
using System.Threading;
using EVVARIO.Functions;
using static EVVARIO.Functions.MessagePrefsChanged;
using static MITEVEX.Utility.Core.Utility;
using Encoding = System.Text.Encoding;
using EVVARIO.Extensions;
using System.Linq;
using AASW08_Lib.Core;
using MITEVEX.Utility.Core;

namespace EVVARIO.Services
{
    public sealed partial class KAnalyzerService : AnalyzerService
    {
        public override async Task<bool> AnaDownloadFuelsAll(CancellationToken ct)
        {
            try
            {
                if (KxSession == null)
                    return false;
                // A semaphore with initial count 0 and maximum 1 makes the WaitAsync below block
                // until exactly one Release happens; a second Release before the wait is consumed
                // throws SemaphoreFullException.
                commandLock = new SemaphoreSlim(0, 1);
                KxSession.StartDownloadFuels(GenericCb, LibProgressChanged);
                // Cancellation makes WaitAsync throw OperationCanceledException, which the catch
                // below turns into a false result.
                await commandLock.WaitAsync(ct);

                return true;
            }
            catch (Exception e)
            {
                AS_E("ExceptionDownloadAnalyzerData", e, "GroupKAnalyzerService");
                return false;
            }
        }

        public override async Task<bool> AnaInfoservice(CancellationToken ct)
        {
            try
            {
                AS_I("DownloadAnalyzerData", "GroupKAnalyzerService");

                // exitCode is reset to an error before the request, so success is reported only if
                // it gets set to Success while this method is waiting.
                exitCode = ExitCode.GenericError;
                pendingRequest = null;
                if (KxSession == null)
                    return false;
                KxSession.StartDownloadInfoService(GenericCb);

                // Waits on the semaphore instance currently held in commandLock; this method does
                // not create a new one.
                await commandLock.WaitAsync(ct);

                if (exitCode != ExitCode.Success)
                    return false;
                else
                    return true;
            }
            catch (Exception e)
            {
                AS_E("ExceptionInfoServiceResponse", e, "GroupKAnalyzerService");
            }

            return false;
        }

        public override async Task<bool> AnaOperatorsSet(System.Collections.ObjectModel.ObservableCollection<Operator> operators, CancellationToken ct)
        {
            var current = CurrentData?.Operators as Operators;
            // the screen edits the list's own operators: the names are taken first, and the places past the last left empty
            var names = operators.Select(o => o.Name).ToList();
            // The loop runs over the slots of the current list, not over the incoming collection:
            // with 10 slots and 3 names, slots 0 to 2 get the names with Order 0 to 2 and slots 3
            // to 9 get empty names, while names beyond the slot count are dropped.
            for (int i = 0; i < current?.List.Count; i++)
                current.List[i] = new Operator { Order = i, Name = i < names.Count ? names[i] : "" };
            // The serialized list is sent in two fixed 256-byte sections, bytes 0 to 255 as
            // section 1 and bytes 256 to 511 as section 2.
            var operatorsJson = current.ToRawByte();

            var request = Request.NewAsync(new UploadOperation(
                Upload.OPERATORS_001,
                CommunicationUtils.SubArray(operatorsJson, 0, 256),
                WRITE_CONFIGURATION_FUNCTION,
                1,
                WRITE_OPERATORS_CODE,
                e_CommandPrivilege.MANAGER).GetWriteCommand());
            // Section 2 is only sent after section 1 has been accepted, so a failure here leaves
            // section 2 untouched on the device.
            bool requestResult = await LibComm.AddRequestAsync(request, ct, false).ConfigureAwait(false);

            if (requestResult)
            {
                AS_I($"{"UploadOperators"} {"UploadOperatorsSection2"}", "GroupAnalyzerService");
                request = Request.NewAsync(new UploadOperation(
                        Upload.OPERATORS_002,
                        CommunicationUtils.SubArray(operatorsJson, 256, 256),
                        WRITE_CONFIGURATION_FUNCTION,
                        2,
                        WRITE_OPERATORS_CODE,
                        e_CommandPrivilege.MANAGER).GetWriteCommand());
                requestResult = await LibComm.AddRequestAsync(request, ct, false).ConfigureAwait(false);

                if (requestResult)
                {
                    AS_I($"{"UploadOperators"} {"UploadOperatorsWrite"}", "GroupAnalyzerService");
                    // The preferences-changed message is published only after both sections have
                    // been written.
                    Messenger.Publish(new MessagePrefsChanged(this, e_PrefStatus.OperatorsUpdated, "OperatorUodateSuccessfull"));
                    return true;
                }
            }

            // Reached when either section fails; requestResult is false at this point.
            AS_E($"{"UploadOperators"} {"UploadOperatorsNotWrite"}", null, "GroupAnalyzerService");
            return requestResult;
        }

        public override async Task<(bool, string)> AnaDataStats(string password, CancellationToken ct)
        {
            try
            {
                // An analyzer of unknown family is queried with SERVICE privilege, any known
                // family with MANAGER.
                var privilege = Family == e_AnalyzerType.UNKNOWN ? e_CommandPrivilege.SERVICE : e_CommandPrivilege.MANAGER;
                var request = Request.NewAsync(DATA_STATS, password).SetPrivilege(privilege);

                var bRequestResult = await LibComm.AddRequestAsync(request, ct, false);

                if (!bRequestResult)
                {
                    AS_E("Statistics request failed", null, "GroupKAnalyzerService");
                    return (false, null);
                }

                if (!string.IsNullOrEmpty(request.Error))
                {
                    AS_E(string.Concat("Statistics request error: ", request.Error), null, "GroupKAnalyzerService");
                    return (false, null);
                }

                if (request.Responses?.Count == 0)
                {
                    AS_E("Statistics request returned no responses", null, "GroupKAnalyzerService");
                    return (false, null);
                }

                AS_I($"Statistics responses: {request.Responses?.Count}", "GroupKAnalyzerService");

                // The 1024-byte buffer holds the concatenated response payloads at the front and a
                // fixed trailer at the end: firmware version from byte 1014, a 4-byte serial
                // number from byte 1019, and the family in byte 1023.
                byte[] psBytes = new byte[1024];
                int offset = 0;
                foreach (var response in request.Responses)
                {
                    ushort length = CommandExtensions.GetDataLength(response, LibComm.Family, LibComm.Layer);
                    // The payload must stay below the buffer end: at offset 1000 a response of
                    // length 24 gives 1024 and throws, while length 23 is accepted.
                    if (offset + length >= psBytes.Length)
                        throw new Exception("Statistics data exceeds buffer size");

                    // Each response's payload starts after the HEADER_LENGTH header bytes, so
                    // headers are stripped and payloads are packed back to back.
                    Array.Copy(response, HEADER_LENGTH, psBytes, offset, length);
                    offset += length;
                }

                var analyzerData = AnalyzerDataProvider.AnalyzerData;
                // Statistics is built before the trailer is written into the buffer.
                analyzerData.Statistics = new Statistics(psBytes);

                var firmwareVersion = analyzerData.VComVersionSystemT.Firmware.version;
                Array.Copy(firmwareVersion, 0, psBytes, 1014, firmwareVersion.Length);

                // A serial number held as a uint is written with BitConverter in the machine's
                // byte order; otherwise four zero bytes fill its place.
                var serialBytes = analyzerData.SerialNumber is uint serialNumber
                    ? BitConverter.GetBytes(serialNumber)
                    : new byte[4];
                Array.Copy(serialBytes, 0, psBytes, 1019, serialBytes.Length);

                psBytes[1023] = (byte)analyzerData.Family;

                // The whole 1024-byte buffer, trailer included, is returned as one Base64 string.
                var base64 = Convert.ToBase64String(psBytes);
                AS_I("Statistics read successfully", "GroupKAnalyzerService");

                return (true, base64);
            }
            catch (Exception e)
            {
                AS_E("ExceptionGetBatteryStatus", e, "GroupKAnalyzerService");
                return (false, null);
            }
        }

        public override async Task<(bool, string, string)> AnaPing(CancellationToken ct)
        {
            try
            {
                var request = Request.NewAsync(BATTERY_INFO(LibComm.BLE_BLAST_INTERPACKET_SLEEP_TIME_MS)).SetPrivilege(e_CommandPrivilege.MANAGER);
                // A 1000 ms timeout keeps this ping short compared with the other requests.
                request.TimeoutMs = 1000;
                var bRequestResult = await LibComm.AddRequestAsync(request, ct, false).ConfigureAwait(false);

                // A failed request is thrown so that the catch below returns its message as the
                // third tuple item.
                if (!bRequestResult)
                    throw new Exception(string.Concat("ExceptionGetBatteryStatus", request?.Error, "\nRy payLoad : ", Utility.Stringify(request?.FirstResponse)));

                string result = "BatteryStatus";
                // Byte 12 equal to 1 means charging and yields "BatteryStatusCharging". Otherwise
                // byte 13 in the range 0 to 5 is appended as a digit, so a value of 4 yields
                // "BatteryStatus4". Any other value leaves just "BatteryStatus".
                if (request.FirstResponse[12] == 1)
                    result+= "Charging";
                else
                if ((request.FirstResponse[13] >= 0) && (request.FirstResponse[13] <= 5))
                    result += request.FirstResponse[13].ToString();

                return (true, result, "");
            }
            catch (Exception e)
            {
                AS_E("ExceptionGetBatteryStatus", e, "GroupAnalyzerService");
                return (false, "", e.Message);
            }
        }
    }
}
