/*
 * Sends site, intervention and fuel requests to the analyzer over BLE and turns the replies back
 * into protobuf messages. Each method serializes a query message, wraps it in a J1 header for its
 * command, queues it on _requestQueue and awaits completion, then parses the payload taken from
 * the collected responses. The two site methods also set OnRequestCallback and store the caller's
 * progress delegate in the shared _progressCallback and _lastProgress fields before queueing, so a
 * second concurrent call overwrites the first call's values. Every method catches all exceptions,
 * logs them and returns null instead of throwing.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Communication.J1;
using Google.Protobuf;
using mitevex.j1grpc;

namespace EVVARIO.Services
{
    /// <summary>
    /// Analyzer over BLE with AASW08 commands.
    /// </summary>

    public sealed partial class JBleAnalyzerService : JAnalyzerService
    {
        /// <summary>
        /// Requests the sites of client clienteId; returns null on any failure, cancellation
        /// through ct included, because the catch takes every exception.
        /// </summary>
        public async Task<Siti> ReadSitiAsync(uint clienteId, Action<int> progress, CancellationToken ct)
        {
            try
            {
                AS_I(string.Format(Lang.T.sALG.M_REQUEST_SITE_INFO, clienteId), Lang.T.sALG.M_TAG);

                // The query carries only the client id; the JREAD_SITE_DATA command in the header
                // selects which data the device sends back.
                var payload = new SitoQuery { ClienteId = clienteId }.ToByteArray();
                var buffer = J1CommandsExtensions.J1BuildHeader(
                        J1CommandsExtensions.J1Header.J1Command.JREAD_SITE_DATA)
                    .J1BuildPayload(payload);

                var request = Request.NewAsync(buffer, string.Empty,
                    CommunicationEnums.e_DeviceFamily.DEVICE_FAMILY_MANAGED);
                
                // The callback and progress fields are set before the request is queued, since it
                // may start running as soon as it is added; _lastProgress is reset so no value
                // from an earlier request carries over.
                request.Action = OnRequestCallback;
                _lastProgress = null;
                _progressCallback = progress;

                // A false result from the queue and a request marked failed are handled alike; the
                // exception only carries Error and the response count into the catch below for
                // logging.
                if (!await _requestQueue.AddRequestAsync(request, ct).ConfigureAwait(false) || IsRequestFailed(request))
                {
                    throw new Exception(string.Format(
                        Lang.T.sALG.E_MISSING_RESPONSE,
                        request?.Error, request?.Responses?.Count));
                }

                // The payload is extracted from the whole collected response list, not from a
                // single response, and parsed as one Siti message.
                var siti = Siti.Parser.ParseFrom(J1CommandsExtensions.J1GetPayload(request.Responses));

                AS_I(string.Format(Lang.T.sALG.M_SITE_INFO_RECEIVED_KEYS_COUNT, siti?.Siti_?.Count), Lang.T.sALG.M_TAG_REALTIME);
                return siti;
            }
            catch (Exception ex)
            {
                // Clearing the shared progress fields on failure keeps a later request from
                // reporting through this caller's delegate.
                AS_E(Lang.T.sALG.E_READ_SITEINFO, ex, Lang.T.sALG.M_TAG_REALTIME);
                _lastProgress = null;
                _progressCallback = null;
                return null;
            }
        }

        /// <summary>
        /// Same flow as ReadSitiAsync under JREAD_SITE_INTERVENTIONS; clienteId is accepted but
        /// only sitoId is placed in the query.
        /// </summary>
        public async Task<Interventi> ReadInterventiAsync(uint clienteId, uint sitoId,
            Action<int> progress, CancellationToken ct)
        {
            try
            {
                AS_I(string.Format(Lang.T.sALG.M_REQUEST_INTERVENTI_COUNT, sitoId), Lang.T.sALG.M_TAG);

                var payload = new InterventoQuery { SitoId = sitoId }.ToByteArray();
                var buffer = J1CommandsExtensions.J1BuildHeader(
                        J1CommandsExtensions.J1Header.J1Command.JREAD_SITE_INTERVENTIONS)
                    .J1BuildPayload(payload);

                var request = Request.NewAsync(buffer, string.Empty,
                    CommunicationEnums.e_DeviceFamily.DEVICE_FAMILY_MANAGED);

                request.Action = OnRequestCallback;
                _lastProgress = null;
                _progressCallback = progress;

                if (!await _requestQueue.AddRequestAsync(request, ct).ConfigureAwait(false) || IsRequestFailed(request))
                {
                    throw new Exception(string.Format(
                        Lang.T.sALG.E_MISSING_RESPONSE,
                        request?.Error, request?.Responses?.Count));
                }

                var interventi = Interventi.Parser.ParseFrom(J1CommandsExtensions.J1GetPayload(request.Responses));

                // Logs whether parsing produced a message and how many interventions it holds.
                AS_I(string.Format(Lang.T.sALG.M_INTERVENTI_COMPLETED_SUCCESS, interventi != null, interventi?.Interventi_?.Count), Lang.T.sALG.M_TAG);
                return interventi;
            }
            catch (Exception ex)
            {
                AS_E(Lang.T.sALG.E_READ_INTERVENTI_COUNT, ex, Lang.T.sALG.M_TAG);
                _lastProgress = null;
                _progressCallback = null;
                return null;
            }
        }

        /// <summary>
        /// Sends the caller's Fuel message as it is under JMANAGE_FUELS and returns the device's
        /// reply; unlike the site reads it sets no callback and leaves the progress fields
        /// untouched.
        /// </summary>
        public async Task<Fuel> ReadFuelAsync(Fuel init, CancellationToken ct)
        {
            try
            {
                var payload = init.ToByteArray();
                var buffer = J1CommandsExtensions.J1BuildHeader(J1CommandsExtensions.J1Header.J1Command.JMANAGE_FUELS)
                    .J1BuildPayload(payload);

                var request = Request.NewAsync(buffer, string.Empty,
                    CommunicationEnums.e_DeviceFamily.DEVICE_FAMILY_MANAGED);
                
                if (!await _requestQueue.AddRequestAsync(request, ct).ConfigureAwait(false) || IsRequestFailed(request))
                {
                    throw new Exception(string.Format(
                        Lang.T.sALG.E_MISSING_RESPONSE,
                        request?.Error, request?.Responses?.Count));
                }

                var fuel = Fuel.Parser.ParseFrom(J1CommandsExtensions.J1GetPayload(request.Responses));

                // ParseFrom either returns a message or throws, so fuel is not null here; a
                // malformed payload lands in the catch below.
                AS_D(string.Format(Lang.T.sALG.M_BLE_FUEL_READ_FUELID, fuel.FuelId), Lang.T.sALG.M_TAG_DBG);
                return fuel;
            }
            catch (Exception ex)
            {
                AS_E(Lang.T.sALG.E_MANAGE_FUELS, ex, Lang.T.sALG.M_TAG_DBG);
                return null;
            }
        }

        /// <summary>
        /// Convenience overload that builds a Fuel with only FuelId set, leaving every other field
        /// unset, and sends it under the same JMANAGE_FUELS command.
        /// </summary>
        public async Task<Fuel> ReadFuelAsync(uint fuelId, CancellationToken ct)
        {
            try
            {
                var init = new Fuel { FuelId = fuelId };
                var payload = init.ToByteArray();
                var buffer = J1CommandsExtensions.J1BuildHeader(J1CommandsExtensions.J1Header.J1Command.JMANAGE_FUELS)
                    .J1BuildPayload(payload);

                var request = Request.NewAsync(buffer, string.Empty,
                    CommunicationEnums.e_DeviceFamily.DEVICE_FAMILY_MANAGED);

                if (!await _requestQueue.AddRequestAsync(request, ct).ConfigureAwait(false) || IsRequestFailed(request))
                {
                    throw new Exception(string.Format(
                        Lang.T.sALG.E_MISSING_RESPONSE,
                        request?.Error, request?.Responses?.Count));
                }

                var fuel = Fuel.Parser.ParseFrom(J1CommandsExtensions.J1GetPayload(request.Responses));

                AS_D(string.Format(Lang.T.sALG.M_BLE_FUEL_READ_FUELID, fuel.FuelId), Lang.T.sALG.M_TAG_DBG);
                return fuel;
            }
            catch (Exception ex)
            {
                AS_E(Lang.T.sALG.E_MANAGE_FUELS, ex, Lang.T.sALG.M_TAG_DBG);
                return null;
            }
        }

        /// <summary>
        /// Uses the same JMANAGE_FUELS command and the same steps as ReadFuelAsync(Fuel, ...), so
        /// what the device does with the request depends on the contents of fuelData, not on a
        /// different command.
        /// </summary>
        public async Task<Fuel> SaveFuelAsync(Fuel fuelData, CancellationToken ct)
        {
            try
            {
                var payload = fuelData.ToByteArray();
                var buffer = J1CommandsExtensions.J1BuildHeader(J1CommandsExtensions.J1Header.J1Command.JMANAGE_FUELS)
                    .J1BuildPayload(payload);

                var request = Request.NewAsync(buffer, string.Empty,
                    CommunicationEnums.e_DeviceFamily.DEVICE_FAMILY_MANAGED);

                if (!await _requestQueue.AddRequestAsync(request, ct).ConfigureAwait(false) || IsRequestFailed(request))
                {
                    throw new Exception(string.Format(
                        Lang.T.sALG.E_MISSING_RESPONSE,
                        request?.Error, request?.Responses?.Count));
                }

                var fuel = Fuel.Parser.ParseFrom(J1CommandsExtensions.J1GetPayload(request.Responses));

                AS_D(string.Format(Lang.T.sALG.M_BLE_FUEL_READ_FUELID, fuel.FuelId), Lang.T.sALG.M_TAG_DBG);
                return fuel;
            }
            catch (Exception ex)
            {
                // Any failure, cancellation included, yields null, so callers cannot tell a
                // missing reply from a cancelled request or a parse error.
                AS_E(Lang.T.sALG.E_MANAGE_FUELS, ex, Lang.T.sALG.M_TAG_DBG);
                return null;
            }
        }
    }
}
