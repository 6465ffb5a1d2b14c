using System;
using System.Text;
using System.Threading.Tasks;
using AASW08_Lib.Core.Data;
using static AASW08_Lib.Core.Communication.CommandConstants;
using static AASW08_Lib.Core.Communication.CommunicationEnums;
using AASW08_Lib.Core.Communication;
using MITEVEX.VCom;
using AASW08_Lib.Core.LibSessionManager;
using MITEVEX.BLE.Core.Device;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.ErrorManager;
using MITEVEX.BLE.Core;
using System.Threading;
using EVVARIO.Functions;
using static EVVARIO.Functions.MessagePrefsChanged;
using static EVVARIO.Functions.MessageFleetUpdated;
using EVVARIO.Attributes;
using EVVARIO.Resources.Strings;
using static MITEVEX.Utility.Core.Utility;
using Encoding = System.Text.Encoding;
using EVVARIO.Core.Interfaces;
using EVVARIO.Extensions;
using System.Linq;
using AASW08_Lib.Core;
using EVVARIO.Core.Architecture.Settings;
using static Microformats.Enumerations;
using Microformats;
using static Microformats.Data.EDD_3_0_3.Export.Inspection;
using static Microformats.Data.EDD_3_0_3.Export.Message;
using static Microformats.Data.EDD_3_0_3.Export.Event;
using Microformats.Data.EDD_3_0_3.Export;
using static AASW08_Lib.Manager.E_EDDManager;
using AASW08_Lib.ERd.Erd;
using MITEVEX.Utility.Core;
using static EVVARIO.App;
using AASW08_Lib.Manager;
using AASW08_Lib.Erd.Erd;
using AASW08_Lib.Core.Communication.Analyzer.Commands;

namespace EVVARIO.Services
{
    public sealed partial class KAnalyzerService : AnalyzerService
    {
        private async Task<bool> GetAnalyzerDataAsync(CancellationToken ct)
        {
            try
            {
                SemaphoreSlim = new SemaphoreSlim(0, 1);
                Service?.StartDownloadFuels(ExitCallback, ProgressChanged);
                await SemaphoreSlim.WaitAsync(ct);

                return true;
            }
            catch (Exception e)
            {
                AS_E(L.ExceptionDownloadAnalyzerData, e, L.GroupKAnalyzerService);
                return false;
            }
        }

        private async Task<bool> GetLatestFirmwareAsync(CancellationToken ct)
        {
            try
            {
                AS_I(L.DownloadAnalyzerData, L.GroupKAnalyzerService);

                ExitStatus = ExitCode.ERROR;
                ExitRequest = null;
                Service?.StartDownloadInfoService(InfoServiceCallback);

                await SemaphoreSlim.WaitAsync(ct);

                if (ExitStatus != ExitCode.OK)
                    return false;
                else
                    return true;
            }
            catch (Exception e)
            {
                AS_E(L.ExceptionInfoServiceResponse, e, L.GroupKAnalyzerService);
            }

            return false;
        }

        public override async Task<bool> UploadOperatorsAsync(CancellationToken ct)
        {
            var operatorsJson = (e_?.Operators as Operators).ToRawByte();

            var request = Request.NewAsync(new UploadOperation(
                Upload.OPERATORS_001,
                CommunicationUtils.SubArray(operatorsJson, 0, 256),
                WRITE_CONFIGURATION_FUNCTION,
                1,
                WRITE_OPERATORS_CODE,
                e_CommandPrivilege.MANAGER).GetWriteCommand());
            bool requestResult = await CommunicationManager.AddRequestAsync(request, ct, askStatus: false).ConfigureAwait(false);

            if (requestResult)
            {
                AS_I($"{L.UploadOperators} {L.UploadOperatorsSection2}", L.GroupAnalyzerService);
                request = Request.NewAsync(new UploadOperation(
                        Upload.OPERATORS_002,
                        CommunicationUtils.SubArray(operatorsJson, 256, 256),
                        WRITE_CONFIGURATION_FUNCTION,
                        2,
                        WRITE_OPERATORS_CODE,
                        e_CommandPrivilege.MANAGER).GetWriteCommand());
                requestResult = await CommunicationManager.AddRequestAsync(request, ct, askStatus: false).ConfigureAwait(false);

                if (requestResult)
                {
                    AS_I($"{L.UploadOperators} {L.UploadOperatorsWrite}", L.GroupAnalyzerService);
                    Messenger.Publish(new MessagePrefsChanged(this, e_PrefStatus.OperatorsUpdated, L.OperatorUodateSuccessfull));
                    return true;
                }
            }

            AS_E($"{L.UploadOperators} {L.UploadOperatorsNotWrite}", null, L.GroupAnalyzerService);
            return requestResult;
        }

        private async Task<(bool, string)> SetAnalyzerDataAsync(CancellationToken ct, string password)
        {
            try
            {
                var privilege = Family == e_AnalyzerType.KAnalyzer ? e_CommandPrivilege.SERVICE : e_CommandPrivilege.MANAGER;
                var request = Request.NewAsync(DATA_STATS, password).SetPrivilege(privilege);

                var bRequestResult = await CommunicationManager.AddRequestAsync(request, ct, askStatus: false);

                if (!bRequestResult)
                {
                    AS_E("Statistics request failed", null, L.GroupKAnalyzerService);
                    return (false, null);
                }

                if (!string.IsNullOrEmpty(request.Error))
                {
                    AS_E(string.Concat("Statistics request error: ", request.Error), null, L.GroupKAnalyzerService);
                    return (false, null);
                }

                if (request.Responses?.Count == 0)
                {
                    AS_E("Statistics request returned no responses", null, L.GroupKAnalyzerService);
                    return (false, null);
                }

                AS_I($"Statistics responses: {request.Responses?.Count}", L.GroupKAnalyzerService);

                byte[] psBytes = new byte[1024];
                int offset = 0;
                foreach (var response in request.Responses)
                {
                    ushort length = CommandExtensions.GetDataLength(response, CommunicationManager.Family, CommunicationManager.Layer);
                    if (offset + length >= psBytes.Length)
                        throw new Exception("Statistics data exceeds buffer size");

                    Array.Copy(response, HEADER_LENGTH, psBytes, offset, length);
                    offset += length;
                }

                var analyzerData = AnalyzerDataProvider.AnalyzerData;
                analyzerData.Statistics = new Statistics(psBytes);

                var firmwareVersion = analyzerData.VComVersionSystemT.Firmware.version;
                Array.Copy(firmwareVersion, 0, psBytes, 1014, firmwareVersion.Length);

                var serialBytes = int.TryParse(analyzerData.SerialNumber, out var serialNumber)
                    ? BitConverter.GetBytes(serialNumber)
                    : new byte[4];
                Array.Copy(serialBytes, 0, psBytes, 1019, serialBytes.Length);

                psBytes[1023] = (byte)analyzerData.Family;

                var base64 = Convert.ToBase64String(psBytes);
                AS_I("Statistics read successfully", L.GroupKAnalyzerService);

                return (true, base64);
            }
            catch (Exception e)
            {
                AS_E(L.ExceptionGetBatteryStatus, e, L.GroupKAnalyzerService);
                return (false, null);
            }
        }

        private async Task<(bool, string, string)> CheckBatteryStatus(CancellationToken ct)
        {
            try
            {
                var request = Request.NewAsync(BATTERY_INFO(CommunicationManager.BLE_BLAST_INTERPACKET_SLEEP_TIME_MS)).SetPrivilege(e_CommandPrivilege.MANAGER);
                request.TimeoutMs = 1000;
                var bRequestResult = await CommunicationManager.AddRequestAsync(request, ct, askStatus: false).ConfigureAwait(false);

                if (!bRequestResult)
                    throw new Exception(string.Concat(L.ExceptionGetBatteryStatus, request?.Error, "\nRy payLoad : ", request?.FirstResponse.Stringify()));

                string result = L.BatteryStatus;
                if (request.FirstResponse[12] == 1)
                    result+= L.Charging;
                else
                if ((request.FirstResponse[13] >= 0) && (request.FirstResponse[13] <= 5))
                    result += request.FirstResponse[13].ToString();

                return (true, result, "");
            }
            catch (Exception e)
            {
                AS_E(L.ExceptionGetBatteryStatus, e, L.GroupAnalyzerService);
                return (false, "", e.Message);
            }
        }
    }
}
