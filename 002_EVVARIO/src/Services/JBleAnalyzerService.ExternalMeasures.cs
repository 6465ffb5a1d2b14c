/*
 * Sends header-driven commands through _requestQueue, all with family DeviceFamilyV3 and an empty
 * string argument: cancel, stop, reading the external configuration and lists, and storing
 * external measures. ExternalConfigAsync fills _configExt, _MeasuresListAvailable and
 * _ReportsListAvailable, which the configuration downloads later serialize and send back. The
 * command and config methods report failure as false after AS_E. The three store methods pass the
 * exception to AS_E and then rethrow it, so their callers must handle errors.
 */
namespace EVVARIO.Services
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Google.Protobuf;
    using AASW08_Lib.Core.Communication;
    using AASW08_Lib.Core.Communication.J1;

    public sealed partial class JBleAnalyzerService : JAnalyzerService
    {
        /// <summary>
        /// Sends the cancel message id with no payload. The result is true only when
        /// AddRequestAsync returns true; a refused request or any exception gives false.
        /// </summary>
        public async override Task<bool> CancelCommandAsync(System.Threading.CancellationToken ct)
        {            
            try
            {
                var request = Request.NewAsync(J1CommandsExtensions.J1BuildHeader(mitevex.j1grpc.MessageId.MiCmdCancelReq), string.Empty, CommunicationEnums.e_DeviceFamily.DeviceFamilyV3);
                var isSuccessful = await _requestQueue.AddRequestAsync(request, ct).ConfigureAwait(false);
                if (!isSuccessful)
                    throw new Exception($"{R.Strings.DialogErrorSending}: {request?.Error} ({request?.Responses?.Count})");

                AS_I($"BluetoothService|CancelCommandAsync:RESULTOK", R.Strings.LogJAnalyzerService);
                return isSuccessful;

            }
            catch (Exception ex)
            {
                AS_E("BluetoothService|CancelCommandAsync:ERROR", ex, R.Strings.LogJAnalyzerService);
                return false;
            }
        }

        /// <summary>
        /// Same shape as CancelCommandAsync, but with the stop message id.
        /// </summary>
        public async override Task<bool> StopNetworkDropAsync(System.Threading.CancellationToken ct)
        {
            try
            {
                var request = Request.NewAsync(J1CommandsExtensions.J1BuildHeader(mitevex.j1grpc.MessageId.MiCmdStopReq), string.Empty, CommunicationEnums.e_DeviceFamily.DeviceFamilyV3);
                var isSuccessful = await _requestQueue.AddRequestAsync(request, ct).ConfigureAwait(false);
                if (!isSuccessful)
                    throw new Exception($"{R.Strings.DialogErrorSending}: {request?.Error} ({request?.Responses?.Count})");

                AS_I($"BluetoothService|StopNetworkDropAsync:RESULTOK", R.Strings.LogJAnalyzerService);
                return isSuccessful;
            }
            catch (Exception ex)
            {
                AS_E("BluetoothService|StopNetworkDropAsync:ERROR", ex, R.Strings.LogJAnalyzerService);
                return false;
            }
        }

        /// <summary>
        /// Reads three items in order, each with a header-only request followed by a 200 ms pause:
        /// the external config, then the available measures list, then the available reports list.
        /// A step fails if AddRequestAsync returns false or HasErrorResponse flags the reply, and
        /// the first failure stops the remaining steps.
        /// </summary>
        public async override Task<bool> ExternalConfigAsync(System.Threading.CancellationToken ct)
        {
            try
            {
                var request = Request.NewAsync(J1CommandsExtensions.J1BuildHeader(mitevex.j1grpc.MessageId.MiCmdGetExtAnalysisConfigReq), string.Empty, CommunicationEnums.e_DeviceFamily.DeviceFamilyV3);
                if (!await _requestQueue.AddRequestAsync(request, ct).ConfigureAwait(false) || HasErrorResponse(request))
                    throw new Exception($"{R.Strings.DialogErrorSending}: {request?.Error} ({request?.Responses?.Count})");

                // Each field is assigned as soon as its step succeeds. A failure at a later step
                // therefore leaves the earlier fields already replaced, while the later fields
                // keep their previous values.
                _configExt = mitevex.j1grpc.ExternalConfig.Parser.ParseFrom(J1CommandsExtensions.J1GetPayload(request.Responses));
                AS_I($"BluetoothService|ExternalConfigAsync: {(_configExt != null)}", R.Strings.LogJAnalyzerService);

                await Task.Delay(200);

                request = Request.NewAsync(J1CommandsExtensions.J1BuildHeader(mitevex.j1grpc.MessageId.MiCmdGetExtMeasuresListAvReq), string.Empty, CommunicationEnums.e_DeviceFamily.DeviceFamilyV3);
                if (!await _requestQueue.AddRequestAsync(request, ct).ConfigureAwait(false) || HasErrorResponse(request))
                    throw new Exception($"{R.Strings.DialogErrorSending}: {request?.Error} ({request?.Responses?.Count})");

                _MeasuresListAvailable = mitevex.j1grpc.AnalysisDataElements.Parser.ParseFrom(J1CommandsExtensions.J1GetPayload(request.Responses));
                AS_I($"BluetoothService|ExternalConfigAsync: {_MeasuresListAvailable?.List?.Count}", R.Strings.LogJAnalyzerService);

                await Task.Delay(200);

                request = Request.NewAsync(J1CommandsExtensions.J1BuildHeader(mitevex.j1grpc.MessageId.MiCmdGetExtReportsListAvReq), string.Empty, CommunicationEnums.e_DeviceFamily.DeviceFamilyV3);
                if (!await _requestQueue.AddRequestAsync(request, ct).ConfigureAwait(false) || HasErrorResponse(request))
                    throw new Exception($"{R.Strings.DialogErrorSending}: {request?.Error} ({request?.Responses?.Count})");

                _ReportsListAvailable = mitevex.j1grpc.AnalysisDataElements.Parser.ParseFrom(J1CommandsExtensions.J1GetPayload(request.Responses));
                AS_I($"BluetoothService|ExternalConfigAsync: {_ReportsListAvailable?.List?.Count}", R.Strings.LogJAnalyzerService);

                // The result depends only on _configExt, so empty measures or reports lists still
                // return true.
                return _configExt!=null;
            }
            catch (Exception ex)
            {
                AS_E("BluetoothService|ExternalConfigAsync:ERROR", ex, R.Strings.LogJAnalyzerService);
                return false;
            }
        }

        /// <summary>
        /// Wraps fno, feqIds and the already encoded measures ByteString in an ExternalMeasures
        /// message. J1BuildRequest places that message after the header instead of sending a header
        /// alone.
        /// </summary>
        public async override Task<bool> ExternalMeasuresStoreAsync(string fno, string feqIds, ByteString externalMeasures, System.Threading.CancellationToken ct)
        {
            try
            {
                var ms = new mitevex.j1grpc.ExternalMeasures
                {
                    Feqid = feqIds,
                    Fno = fno,
                    Dataelements = externalMeasures
                };

                var request = Request.NewAsync(J1CommandsExtensions.J1BuildRequest(mitevex.j1grpc.MessageId.MiCmdSetExtMeasuresReq, ms), string.Empty, CommunicationEnums.e_DeviceFamily.DeviceFamilyV3);
                // The bool returned by AddRequestAsync is not used. Success is judged afterwards
                // from request.IsSuccessful and HasErrorResponse, as in the start and end calls.
                await _requestQueue.AddRequestAsync(request, ct).ConfigureAwait(false);
                if (!request.IsSuccessful || HasErrorResponse(request))
                    throw new Exception($"{R.Strings.DialogErrorSending}: {request.Error} ({request.Responses?.Count})");

                return true;
            }
            catch (Exception ex)
            {
                AS_E("BluetoothService|ExternalMeasuresStoreAsync:ERROR", ex, R.Strings.LogJAnalyzerService);
                // The exception is rethrown after AS_E, so this method never returns false: it
                // either returns true or throws.
                throw;
            }
        }

        /// <summary>
        /// Header-only start command for external measure storage. It uses the same success check
        /// and rethrow as ExternalMeasuresStoreAsync.
        /// </summary>
        public async override Task<bool> ExternalMeasuresStoreStartAsync(System.Threading.CancellationToken ct)
        {
            try
            {
                var request = Request.NewAsync(J1CommandsExtensions.J1BuildHeader(mitevex.j1grpc.MessageId.MiCmdStartExtMeasuresStoreReq), string.Empty, CommunicationEnums.e_DeviceFamily.DeviceFamilyV3);
                await _requestQueue.AddRequestAsync(request, ct).ConfigureAwait(false);

                if (!request.IsSuccessful || HasErrorResponse(request))
                    throw new Exception($"{R.Strings.DialogErrorSending}: {request.Error} ({request.Responses?.Count})");

                return true;
            }
            catch (Exception ex)
            {
                AS_E("BluetoothService|ExternalMeasuresStoreStartAsync:ERROR", ex, R.Strings.LogJAnalyzerService);
                throw;
            }
        }

        /// <summary>
        /// Header-only end command. Any failure is rethrown to the caller rather than turned into
        /// false.
        /// </summary>
        public async override Task<bool> ExternalMeasuresStoreEndAsync(System.Threading.CancellationToken ct)
        {
            try
            {
                var request = Request.NewAsync(J1CommandsExtensions.J1BuildHeader(mitevex.j1grpc.MessageId.MiCmdStopExtMeasuresStoreReq), string.Empty, CommunicationEnums.e_DeviceFamily.DeviceFamilyV3);
                await _requestQueue.AddRequestAsync(request, ct).ConfigureAwait(false);

                if (!request.IsSuccessful || HasErrorResponse(request))
                    throw new Exception($"{R.Strings.DialogErrorSending}: {request.Error} ({request.Responses?.Count})");

                return true;
            }
            catch (Exception ex)
            {
                AS_E("BluetoothService|ExternalMeasuresStoreEndAsync:ERROR", ex, R.Strings.LogJAnalyzerService);
                throw;
            }
        }
    }
}
