/*
 * Wraps the cloud HTTP endpoints for two gateway brands, Galrelia and Melnonex. It covers gateway
 * get, edit, delete and detach, real-time and history status, parameter publishing, device
 * registration, device commands and guest invite lists. Each endpoint method fills the stage into
 * its URL template with AwsStage and posts or gets through HttpRequestHelper with a token. It then
 * branches on result.Status: an empty status gives null, "AuthorizationError" goes through
 * defaultRefresh into a local retry function, and other statuses are usually deserialized from
 * result.Data. Galrelia retries run inside flowGalreliaRestoreSaveTokenRunning and rerun the same
 * method with the token pair it supplies as ss, while Melnonex retries run inside
 * flowMelnonexToken and rerun with the token captured at the first call. The private flow methods
 * wrap one endpoint call in flowMelnonexToken and unpack its (bool, object) result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using ApiService.Models;
using MITEVEX.Utility.Core;
using ApiService.Utility;
using System.Threading.Tasks;
using ApiService.Services;
using Microsoft.Extensions.Logging;

namespace ApiService
{
    public partial class Manager
    {
        /// <summary>
        /// Dispatches on the gateway subtype: isPost true edits the gateway, false deletes it.
        /// Galrelia calls carry both tokens, Melnonex calls only the id token.
        /// </summary>
        private async Task<ApiGateway> IotDeviceApi(bool isPost, ApiGateway gw, string idToken = null, string refreshToken = null)
        {
            // Type tests run in order: an ApiGalrelia takes the first branch, an ApiMelnonex the
            // second, and both results are cast back to the base ApiGateway.
            if (gw is ApiGalrelia sg)
            {
                return isPost
                    ? (await EditGalreliaGatewayAsyncV1(sg, idToken, refreshToken)) as ApiGateway
                    : (await DeleteGalreliaGatewayAsyncV1(sg, idToken, refreshToken)) as ApiGateway;
            }
            else if (gw is ApiMelnonex ig)
            {
                return isPost
                    ? (await EditMelnonexGatewayAsyncV1(ig, idToken)) as ApiGateway
                    : (await DeleteMelnonexGatewayAsyncV1(ig, idToken)) as ApiGateway;
            }
            else
            {
                return null; // 잘못된 게이트웨이 세부 타입
            }
        }

        /// <summary>
        /// Reads one Galrelia gateway, identified by MAC address, type and number, and returns it
        /// as an ApiGalrelia or null.
        /// </summary>
        public async Task<ApiGateway> GetGalreliaGatewayAsyncV1(string macAddress, byte type, byte number, string idToken, string refreshToken)
        {
            // The three inputs are combined into a ManagementID, and only its device id and device
            // number go into the request body as id and id_number.
            var manID = new ManagementID(macAddress, type, number);
            var reqData = new { id = manID.GetDevID(), id_number = manID.GetDevNum() };

            // The error argument is TypeLog.Debug for the request itself. Status failures handled
            // below log at TypeLog.Error instead.
            var result = await HttpRequestHelper.PostAsync(string.Format(iot_api_get_galrelia_gateway, AwsStage), idToken, reqData, error: TypeLog.Debug);
            // An empty status returns null straight away, with no token refresh and no retry.
            if (result.Status == string.Empty) // error?
            {
                return null;
            }
            if (result.Status != "AuthorizationError") // is valid AWS 토큰인가?
            {
                // Every status other than "AuthorizationError" reaches this line, so the payload
                // is deserialized whatever that status is.
                var user = JsonConvert.DeserializeObject<ApiGalrelia>(result.Data);
                return user;
            }
            else if (result.Status == "AuthorizationError")
            {
                // defaultRefresh(isCheck, deviceRefreshException) yields a callable that is handed
                // the retry, and its result becomes this method's result.
                return await defaultRefresh(isCheck,deviceRefreshException)(() => galreliaflow());
            }
            else
            {
                throwError($"{result.Status}\n{result.Message}", TypeLog.Error);
                return null;
            }

            // Reruns this same read with the refreshed pair ss.idToken and ss.refreshToken, so a
            // second authorization failure goes through the same path again.
            async Task<ApiGateway> galreliaflow()
            {
                return await flowGalreliaRestoreSaveTokenRunning(idToken, refreshToken,
                    (isOk, ss) => GetGalreliaGatewayAsyncV1(macAddress, type, number, ss.idToken, ss.refreshToken));
            }
        }

        /// <summary>
        /// Edits a Melnonex gateway by sending only its MAC address and, when present, its name.
        /// </summary>
        public async Task<ApiGateway> EditMelnonexGatewayAsyncV1(ApiGateway gateway, string iToken)
        {
            // The dictionary keys come from nameof, so they are the property names Mac_Address and
            // Name as written.
            var dic = new Dictionary<string, object> { [nameof(gateway.Mac_Address)] = gateway.Mac_Address };
            // A null Name is left out of the body instead of being sent as a null value.
            if (gateway.Name is not null)
            {
                dic[nameof(gateway.Name)] = gateway.Name;
            }

            // Posts to the same Melnonex gateway endpoint that the delete method uses, but with
            // this reduced dictionary body.
            var result = await HttpRequestHelper.PostAsync(string.Format(iot_api_melnonex_gateway, AwsStage), iToken, dic, error: TypeLog.Debug);
            if (result.Status == string.Empty)
            {
                return null;
            }
            // The empty-status case has already returned above. Any non-authorization status is
            // deserialized as an ApiMelnonex.
            return
                result.Status == string.Empty ? null
                : result.Status != "AuthorizationError" ? JsonConvert.DeserializeObject<ApiMelnonex>(result.Data)
                : result.Status == "AuthorizationError" ? await defaultRefresh(isCheck,deviceRefreshException)(() => imofflow())
                : throwError($"{result.Status}\n{result.Message}", TypeLog.Error) as ApiMelnonex;

            // The retry goes through flowMelnonexToken, which reruns this edit with the captured
            // gateway and iToken. Anything other than a successful flow returning an ApiMelnonex
            // throws InvalidDataException.
            async Task<ApiMelnonex> imofflow()
            {
                // The rerun lambda ignores cb and calls this edit again with the captured gateway
                // and the original iToken.
                var result = await flowMelnonexToken(iToken, eErrorStep.AuthorizationError,
                    funcNameMainTitle: cb => EditMelnonexGatewayAsyncV1(gateway, iToken));
                // The tuple pattern needs both a true flag and an ApiMelnonex payload. Any other
                // shape, including a null payload, throws.
                return result switch
                {
                    (bool bo, object gw) when bo && gw is ApiMelnonex ag => ag,
                    _ => throw new InvalidDataException()
                };
            }
        }

        /// <summary>
        /// Runs IotDeviceApi inside the Melnonex token flow. isPost keeps the same meaning: edit
        /// when true, delete when false. A failed flow throws. A successful one passes its data
        /// through an "as" cast, so a non-gateway result becomes null.
        /// </summary>
        private async Task<ApiGateway> flowIotInfo(bool isPost, ApiGateway gw, string iToken = null, string refreshToken = null)
        {
            // IotDeviceApi dispatches on subtype, so a Galrelia gateway passed here also runs
            // inside the Melnonex token flow. Its inner calls still get refreshToken.
            var result = await flowMelnonexToken(iToken, eErrorStep.AuthorizationError,
                    funcNameMainTitle: cb => IotDeviceApi(isPost, gw, iToken, refreshToken)
                );

            // A true flag with a payload that is not an ApiGateway gives null through the as cast.
            // It does not throw.
            return result switch
            {
                (bool check, object data) when check => data as ApiGateway,
                _ => throw new InvalidDataException()
            };
        }

        /// <summary>
        /// Edits a Galrelia gateway and posts the whole gateway object as the body.
        /// </summary>
        public async Task<ApiGateway> EditGalreliaGatewayAsyncV1(ApiGateway gateway, string idToken, string refreshToken)
        {
            var result = await HttpRequestHelper.PostAsync(string.Format(iot_api_galrelia_gateway, AwsStage), idToken, gateway, error: TypeLog.Debug);
            if (result.Status == string.Empty) // error?
            {
                return null;
            }
            // The first arm takes every status except "AuthorizationError". Deserialization
            // therefore covers success and error statuses alike, and only the authorization case
            // refreshes.
            return result.Status switch
            {
                var z when z != "AuthorizationError" => JsonConvert.DeserializeObject<ApiGalrelia>(result.Data),
                "AuthorizationError" => await defaultRefresh(isCheck, deviceRefreshException)(() => galreliaflow()),
                _ => throwError($"{result.Status}\n{result.Message}", TypeLog.Error) as ApiGalrelia,
            };

            // The refresh flow supplies ss with new tokens, and the edit is replayed with the same
            // gateway object.
            async Task<ApiGateway> galreliaflow()
            {
                return await flowGalreliaRestoreSaveTokenRunning(idToken, refreshToken,
                    (isOk, ss) => EditGalreliaGatewayAsyncV1(gateway, ss.idToken, ss.refreshToken));
            }
        }

        /// <summary>
        /// Delete posts to the same Melnonex gateway endpoint as edit. Here the full gateway object
        /// is the body, not the MAC-and-name dictionary used by edit.
        /// </summary>
        public async Task<ApiGateway> DeleteMelnonexGatewayAsyncV1(ApiGateway gateway, string iToken)
        {
            // Same URL as EditMelnonexGatewayAsyncV1. The two calls differ only in the body sent.
            var result = await HttpRequestHelper.PostAsync(string.Format(iot_api_melnonex_gateway, AwsStage), iToken, gateway, error: TypeLog.Debug);
            if (result.Status == string.Empty)
            {
                return null;
            }
            // Matches on the whole result object with guards on its Status. An empty status never
            // gets here because it returned above.
            return result switch
            {
                var z when z.Status != "AuthorizationError" => JsonConvert.DeserializeObject<ApiMelnonex>(result.Data),
                var z when z.Status == "AuthorizationError" => await defaultRefresh(isCheck,deviceRefreshException)(() => imofflow()),
                _ => throwError($"{result.Status}\n{result.Message}", TypeLog.Error) as ApiMelnonex,
            };

            // Like the edit retry, this replays the delete with the original iToken and accepts
            // only an ApiMelnonex payload.
            async Task<ApiMelnonex> imofflow()
            {
                var result = await flowMelnonexToken(iToken, eErrorStep.AuthorizationError,
                    funcNameMainTitle: cb => DeleteMelnonexGatewayAsyncV1(gateway, iToken));
                return result switch
                {
                    (bool bo, object gw) when bo && gw is ApiMelnonex ag => ag,
                    _ => throw new InvalidDataException()
                };
            }
        }

        /// <summary>
        /// Delete shares the Galrelia gateway endpoint with edit and posts the whole gateway object.
        /// </summary>
        public async Task<ApiGateway> DeleteGalreliaGatewayAsyncV1(ApiGateway gateway, string idToken, string refreshToken)
        {
            // Uses the same Galrelia gateway URL as the edit method. Whether the server treats the
            // call as a delete cannot be seen from the request shape here.
            var result = await HttpRequestHelper.PostAsync(string.Format(iot_api_galrelia_gateway, AwsStage), idToken, gateway, error: TypeLog.Debug);
            if (result.Status == string.Empty) // error?
            {
                return null;
            }
            // Non-authorization statuses are deserialized as ApiGalrelia, and "AuthorizationError"
            // goes to the refresh retry.
            return result.Status switch
            {
                var z when z != "AuthorizationError" => JsonConvert.DeserializeObject<ApiGalrelia>(result.Data),
                "AuthorizationError" => await defaultRefresh(isCheck,deviceRefreshException)(() => galreliaflow()),
                _ => throwError($"{result.Status}\n{result.Message}", TypeLog.Error) as ApiGalrelia,
            };

            // Replays the delete with the refreshed pair from ss and the same gateway object.
            async Task<ApiGateway> galreliaflow()
            {
                return await flowGalreliaRestoreSaveTokenRunning(idToken, refreshToken,
                    (isOk, ss) => DeleteGalreliaGatewayAsyncV1(gateway, ss.idToken, ss.refreshToken));
            }
        }

        /// <summary>
        /// isPost true detaches a Melnonex gateway. isPost false registers the device with both
        /// tokens. Either call runs inside the Melnonex token flow.
        /// </summary>
        private async Task<ApiGateway> flowDeviceUserService(bool isPost, ApiGateway gw, string iToken = null, string refreshToken = null)
        {
            // Register is the only branch given refreshToken. Dissociate uses the Melnonex
            // endpoint with the id token alone.
            var result = await flowMelnonexToken(iToken, eErrorStep.AuthorizationError,
                    funcNameMainTitle: cb =>
                        isPost ? DissociateMelnonexGatewayAsyncV1(gw, iToken)
                               : RegisterDeviceAsyncV1(gw, iToken, refreshToken)
                );

            // Same unpacking as flowIotInfo: a false flag throws, and a true flag with a
            // non-gateway payload yields null.
            return result switch
            {
                (bool check, object data) when check => data as ApiGateway,
                _ => throw new InvalidDataException()
            };
        }

        /// <summary>
        /// Detaches a Melnonex gateway. An empty status yields null, and any status other than
        /// AuthorizationError is deserialized as ApiMelnonex.
        /// </summary>
        public async Task<ApiGateway> DissociateMelnonexGatewayAsyncV1(ApiGateway gateway, string iToken)
        {
            // Posts the full gateway object to the Melnonex dissociate endpoint.
            var result = await HttpRequestHelper.PostAsync(string.Format(iot_api_melnonex_dissociate, AwsStage), iToken, gateway, error: TypeLog.Debug);

            if (result.Status == string.Empty)
            {
                return null;
            }
            // Apart from the endpoint, the branching matches DeleteMelnonexGatewayAsyncV1:
            // non-authorization statuses are deserialized, and authorization failures go to the
            // token flow.
            return result switch
            {
                var z when z.Status != "AuthorizationError" => JsonConvert.DeserializeObject<ApiMelnonex>(result.Data),
                var z when z.Status == "AuthorizationError" => await defaultRefresh(isCheck,deviceRefreshException)(() => imofflow()),
                _ => throwError($"{result.Status}\n{result.Message}", TypeLog.Error) as ApiMelnonex,
            };

            // Reruns the detach through flowMelnonexToken. Only a successful flow with an
            // ApiMelnonex result returns; everything else throws InvalidDataException.
            async Task<ApiMelnonex> imofflow()
            {
                var result = await flowMelnonexToken(iToken, eErrorStep.AuthorizationError,
                    funcNameMainTitle: cb => DissociateMelnonexGatewayAsyncV1(gateway, iToken));
                return result switch
                {
                    (bool bo, object gw) when bo && gw is ApiMelnonex ag => ag,
                    _ => throw new InvalidDataException()
                };
            }
        }

        /// <summary>
        /// Detaches an Galrelia gateway. The authorization retry uses the refreshed token pair from
        /// ss.
        /// </summary>
        public async Task<ApiGateway> DissociateGalreliaGatewayAsyncV1(ApiGateway gateway, string idToken, string refreshToken)
        {
            // Posts the whole gateway to the Galrelia dissociate endpoint with the id token. The
            // refresh token is only needed for the retry.
            var result = await HttpRequestHelper.PostAsync(string.Format(iot_api_galrelia_dissociate, AwsStage), idToken, gateway, error: TypeLog.Debug);

            if (result.Status == string.Empty) // error?
            {
                return null;
            }
            // Only "AuthorizationError" triggers a refresh. Any other non-empty status is parsed
            // as an ApiGalrelia.
            return result.Status switch
            {
                var z when z != "AuthorizationError" => JsonConvert.DeserializeObject<ApiGalrelia>(result.Data),
                "AuthorizationError" => await defaultRefresh(isCheck,deviceRefreshException)(() => galreliaflow()),
                _ => throwError($"{result.Status}\n{result.Message}", TypeLog.Error) as ApiGalrelia,
            };

            // Reruns the detach with the refreshed tokens and the unchanged gateway.
            async Task<ApiGateway> galreliaflow()
            {
                return await flowGalreliaRestoreSaveTokenRunning(idToken, refreshToken,
                    (isOk, ss) => DissociateGalreliaGatewayAsyncV1(gateway, ss.idToken, ss.refreshToken));
            }
        }

        /// <summary>
        /// isMelnonex picks the brand. Unlike the gateway flows, a failed flow yields null here
        /// instead of throwing. A successful flow with anything other than a real-time status
        /// throws InvalidDataException.
        /// </summary>
        private async Task<ApiGatewayRealTimeStatus> flowIotStatus(bool isMelnonex, string macAddress, byte type, byte number, string idToken = null, string refreshToken = null)
        {

            // Both brands run inside flowMelnonexToken here. Galrelia status calls also carry
            // refreshToken, so their own inner retry can still use the Galrelia refresh flow.
            var flow = await flowMelnonexToken(idToken, eErrorStep.AuthorizationError, funcNameMainTitle: cb =>
                    isMelnonex
                      ? GetMelnonexRealTimeStatusAsyncV1(macAddress, type, number, idToken)
                      : GetGalreliaRealTimeStatusAsyncV1(macAddress, type, number, idToken, refreshToken),
                true, // 재확인 재고를 하고 재 실행
                false // 서버 장비 확인은 하지 않는다.
                );
            // A true flag with a wrong payload type throws InvalidDataException, while a false
            // flag returns null.
            return flow switch
            {
                (bool check, object data) when check => data is ApiGatewayRealTimeStatus s ? s : throw new InvalidDataException(),
                _ => null
            };
        }

        /// <summary>
        /// Fetches the live status of one Melnonex device and returns null when the status is
        /// empty.
        /// </summary>
        public async Task<ApiGatewayRealTimeStatus> GetMelnonexRealTimeStatusAsyncV1(string macAddress, byte type, byte number, string iToken)
        {
            // number is used to build the ManagementID, but only GetDevID() is sent, as entity_id.
            var manID = new ManagementID(macAddress, type, number);
            var reqData = new { entity_id = manID.GetDevID() };
            var result = await HttpRequestHelper.PostAsync(string.Format(iot_api_melnonex_status, AwsStage), iToken, reqData, error: TypeLog.Debug);

            // The empty-status check is the first switch arm here rather than an early return.
            // Since switch arms are tried in order, the effect is the same.
            return result.Status switch
            {
                var x when x == string.Empty => null as ApiGatewayRealTimeStatus,
                var x when x != "AuthorizationError" => JsonConvert.DeserializeObject<ApiGatewayRealTimeStatus>(result.Data),
                var x when x == "AuthorizationError" => await defaultRefresh(isCheck,deviceRefreshException)(() => imofflow()),

                _ => throwError($"{result.Status}\n{result.Message}", TypeLog.Error) as ApiGatewayRealTimeStatus,
            };

            // Reruns the status request through flowMelnonexToken with the same two flags as
            // flowIotStatus. A non-status or failed result throws.
            async Task<ApiGatewayRealTimeStatus> imofflow()
            {
                // The same true and false flags as flowIotStatus are passed positionally to
                // flowMelnonexToken. The tuple it returns is matched directly in the switch.
                return await flowMelnonexToken(iToken, eErrorStep.AuthorizationError, (cb) =>
                    GetMelnonexRealTimeStatusAsyncV1(macAddress, type, number, iToken)
                , true, false
                ) switch
                {
                    (bool bo, object data) when bo && data is ApiGatewayRealTimeStatus rs => rs,
                    _ => throw new InvalidDataException()
                };
            }
        }

        /// <summary>
        /// Galrelia twin of the Melnonex status read, with the same entity_id body but a Galrelia
        /// endpoint and a token pair.
        /// </summary>
        public async Task<ApiGatewayRealTimeStatus> GetGalreliaRealTimeStatusAsyncV1(string macAddress, byte type, byte number, string idToken, string refreshToken)
        {
            var manID = new ManagementID(macAddress, type, number);
            var reqData = new { entity_id = manID.GetDevID() };
            var result = await HttpRequestHelper.PostAsync(string.Format(iot_api_galrelia_status, AwsStage), idToken, reqData, error: TypeLog.Debug);

            // Same arm order as the Melnonex version: empty gives null, non-authorization statuses
            // are deserialized, and authorization failures refresh.
            return result.Status switch
            {
                var x when x == string.Empty => null as ApiGatewayRealTimeStatus,
                var x when x != "AuthorizationError" => JsonConvert.DeserializeObject<ApiGatewayRealTimeStatus>(result.Data),
                var x when x == "AuthorizationError" => await defaultRefresh(isCheck,deviceRefreshException)(() => galreliaflow()),

                _ => throwError($"{result.Status}\n{result.Message}", TypeLog.Error) as ApiGatewayRealTimeStatus,
            };

            // Passes true and false on to the Galrelia refresh flow, matching the flags used by
            // flowIotStatus.
            async Task<ApiGatewayRealTimeStatus> galreliaflow()
            {
                // The trailing true and false follow the callback in the call to
                // flowGalreliaRestoreSaveTokenRunning.
                return await flowGalreliaRestoreSaveTokenRunning(idToken, refreshToken,
                    (isOk, ss) => GetGalreliaRealTimeStatusAsyncV1(macAddress, type, number, ss.idToken, ss.refreshToken), true, false);
            }
        }

        /// <summary>
        /// Mirrors flowIotStatus for history reads: isMelnonex picks the brand, passes the same two
        /// flags, and returns null on a failed flow.
        /// </summary>
        private async Task<ApiGatewayHistoryStatus> flowIotHistoryStatus(bool isMelnonex, string macAddress, byte type, byte number, string idToken = null, string refreshToken = null)
        {
            var flow = await flowMelnonexToken(idToken, eErrorStep.AuthorizationError, funcNameMainTitle: cb =>
                    isMelnonex
                      ? GetMelnonexHistoricalStatusAsyncV1(macAddress, type, number, idToken)
                      : GetGalreliaHistoricalStatusAsyncV1(macAddress, type, number, idToken, refreshToken),
                true, // 재확인 재고를 하고 재 실행
                false // 서버 장비 확인은 하지 않는다.
                );
            // A successful flow must carry an ApiGatewayHistoryStatus. Any other payload throws
            // InvalidDataException.
            return flow switch
            {
                (bool check, object data) when check => data is ApiGatewayHistoryStatus s ? s : throw new InvalidDataException(),
                _ => null
            };
        }

        /// <summary>
        /// Requests stored status history for one Melnonex device. The body holds only entity_id,
        /// built from the device id.
        /// </summary>
        public async Task<ApiGatewayHistoryStatus> GetMelnonexHistoricalStatusAsyncV1(string macAddress, byte type, byte number, string iToken)
        {
            var manID = new ManagementID(macAddress, type, number);
            var reqData = new { entity_id = manID.GetDevID() };
            var result = await HttpRequestHelper.PostAsync(string.Format(iot_api_melnonex_status_history, AwsStage), iToken, reqData, error: TypeLog.Debug);

            // Checked in order: empty status gives null, non-authorization statuses are parsed as
            // history, and "AuthorizationError" goes to the token flow.
            return result.Status switch
            {
                var x when x == string.Empty => null as ApiGatewayHistoryStatus,
                var x when x != "AuthorizationError" => JsonConvert.DeserializeObject<ApiGatewayHistoryStatus>(result.Data),
                var x when x == "AuthorizationError" => await defaultRefresh(isCheck,deviceRefreshException)(() => imofflow()),

                _ => throwError($"{result.Status}\n{result.Message}", TypeLog.Error) as ApiGatewayHistoryStatus,
            };

            // Reruns the history request through flowMelnonexToken. Anything other than a
            // successful ApiGatewayHistoryStatus throws.
            async Task<ApiGatewayHistoryStatus> imofflow()
            {
                // Replays the history request with the original iToken and the same true and false
                // flags used elsewhere for status reads.
                return await flowMelnonexToken(iToken, eErrorStep.AuthorizationError, (cb) =>
                    GetMelnonexHistoricalStatusAsyncV1(macAddress, type, number, iToken)
                , true, false
                ) switch
                {
                    (bool bo, object data) when bo && data is ApiGatewayHistoryStatus hs => hs,
                    _ => throw new InvalidDataException()
                };
            }
        }

        /// <summary>
        /// Galrelia history read. It differs from the Melnonex one only in endpoint, token pair and
        /// retry flow.
        /// </summary>
        public async Task<ApiGatewayHistoryStatus> GetGalreliaHistoricalStatusAsyncV1(string macAddress, byte type, byte number, string idToken, string refreshToken)
        {
            var manID = new ManagementID(macAddress, type, number);
            var reqData = new { entity_id = manID.GetDevID() };
            var result = await HttpRequestHelper.PostAsync(string.Format(iot_api_galrelia_status_history, AwsStage), idToken, reqData, error: TypeLog.Debug);

            // An empty status gives null here, before any deserialization or refresh.
            return result.Status switch
            {
                var x when x == string.Empty => null as ApiGatewayHistoryStatus,
                var x when x != "AuthorizationError" => JsonConvert.DeserializeObject<ApiGatewayHistoryStatus>(result.Data),
                var x when x == "AuthorizationError" => await defaultRefresh(isCheck,deviceRefreshException)(() => galreliaflow()),

                _ => throwError($"{result.Status}\n{result.Message}", TypeLog.Error) as ApiGatewayHistoryStatus,
            };

            // Reruns the history request with the refreshed tokens from ss and the true and false
            // flags.
            async Task<ApiGatewayHistoryStatus> galreliaflow()
            {
                return await flowGalreliaRestoreSaveTokenRunning(idToken, refreshToken,
                    (isOk, ss) => GetGalreliaHistoricalStatusAsyncV1(macAddress, type, number, ss.idToken, ss.refreshToken), true, false);
            }
        }

        /// <summary>
        /// Only the Melnonex publish is reachable from here. isGet true substitutes an already
        /// completed task with a null payload.
        /// </summary>
        private async Task<ApiGatewayParameters> flowParameters(bool isGet, ApiGatewayParameters parameters, string iToken = null, string refreshToken = null)
        {
            var flow = await flowMelnonexToken(iToken, eErrorStep.AuthorizationError, funcNameMainTitle: cb =>
                    isGet
                        ? Task.FromResult<ApiGatewayParameters>(null) // 받기는 처리하지 않는다.
                        : PublishMelnonexParamsAsyncV1(parameters, iToken),
                true, false
                );
            // With isGet true, a successful flow whose payload is that null fails the type test
            // and throws InvalidDataException. A failed flow returns null.
            return flow switch
            {
                (bool check, object data) when check => data is ApiGatewayParameters p ? p : throw new InvalidDataException(),
                _ => null
            };
        }

        /// <summary>
        /// Sends a parameter set to a Melnonex gateway and returns the parameters echoed in the
        /// response.
        /// </summary>
        public async Task<ApiGatewayParameters> PublishMelnonexParamsAsyncV1(ApiGatewayParameters parameters, string iToken)
        {
            // The whole parameters object is the body.
            var result = await HttpRequestHelper.PostAsync(string.Format(iot_api_melnonex_publish_parameters, AwsStage), iToken, parameters, error: TypeLog.Debug);
            if (result.Status == string.Empty)
            {
                return null;
            }
            // Non-authorization statuses are parsed as ApiGatewayParameters, and
            // "AuthorizationError" goes to imoflow.
            return result.Status switch
            {
                var z when z != "AuthorizationError" => JsonConvert.DeserializeObject<ApiGatewayParameters>(result.Data),
                "AuthorizationError" => await defaultRefresh(isCheck,deviceRefreshException)(() => imoflow()),
                _ => throwError($"{result.Status}\n{result.Message}", TypeLog.Error) as ApiGatewayParameters,
            };

            async Task<ApiGatewayParameters> imoflow()
            {
                // A null iToken throws at once, before the token flow is entered. Any other token
                // replays the publish with that same token.
                return iToken switch
                {
                    null => throw new InvalidDataException(),
                    var z => await flowMelnonexToken(iToken, eErrorStep.AuthorizationError, funcNameMainTitle: cb => PublishMelnonexParamsAsyncV1(parameters, iToken)) switch
                    {
                        (bool si, object data) when si && data is ApiGatewayParameters sv => sv,
                        _ => throw new InvalidDataException()
                    }
                };
            }
        }

        /// <summary>
        /// Publishes parameters for an Galrelia gateway. The authorization retry reruns it with the
        /// refreshed token pair.
        /// </summary>
        public async Task<ApiGatewayParameters> PublishGalreliaParamsAsyncV1(ApiGatewayParameters parameters, string idToken, string refreshToken)
        {
            // Posts the whole parameters object to the Galrelia publish endpoint with the id
            // token.
            var result = await HttpRequestHelper.PostAsync(string.Format(iot_api_galrelia_publish_parameters, AwsStage), idToken, parameters, error: TypeLog.Debug);
            if (result.Status == string.Empty) // error?
            {
                return null;
            }
            // Matches on the result object with Status guards, in the same way the Melnonex delete
            // does.
            return result switch
            {
                var z when z.Status != "AuthorizationError" => JsonConvert.DeserializeObject<ApiGatewayParameters>(result.Data),
                var z when z.Status == "AuthorizationError" => await defaultRefresh(isCheck,deviceRefreshException)(() => galreliaflow()),
                _ => throwError($"{result.Status}\n{result.Message}", TypeLog.Error) as ApiGatewayParameters,
            };

            // Replays the publish with the refreshed tokens and the original parameters.
            async Task<ApiGatewayParameters> galreliaflow()
            {
                return await flowGalreliaRestoreSaveTokenRunning(idToken, refreshToken,
                    (isOk, ss) => PublishGalreliaParamsAsyncV1(parameters, ss.idToken, ss.refreshToken));
            }
        }

        /// <summary>
        /// Registers a device. Unlike the other endpoints it has no early empty-status return, and
        /// it treats several named statuses specially.
        /// </summary>
        public async Task<ApiGateway> RegisterDeviceAsyncV1(ApiGateway gw, string idToken, string refreshToken)
        {
            // When idToken is null, the refresh token is sent in its place as the request token.
            var result = await HttpRequestHelper.PostAsync(string.Format(iot_api_gateway_device_register, AwsStage), idToken ?? refreshToken, gw, error: TypeLog.Debug);
            // Arms are tried top to bottom, so an empty status is not caught before the final
            // catch-all and goes on to deserialization.
            return result.Status switch
            {
                var z when z == "AuthorizationError" => await defaultRefresh(isCheck,deviceRefreshException)(() => galreliaflow()), // 토큰 체크-다시 실행
                var z when z == "Unknown" => null,  // 처리되지 않은 오류 혹은 API Getway 오류(Serverless Handler 오류)
                var z when z == "ValidationException" => null, // 데이터가 부적합 할 대 여기로 떨어진다.
                "Success" or "Invalid" or _ => JsonConvert.DeserializeObject<ApiGateway>(result.Data),  //  response를 확인 할 필요가 없는경우
            };

            // The authorization retry always uses the Galrelia refresh flow, even when this method
            // is reached from flowDeviceUserService inside the Melnonex flow.
            async Task<ApiGateway> galreliaflow()
            {
                return await flowGalreliaRestoreSaveTokenRunning(idToken, refreshToken,
                    (isOk, ss) => RegisterDeviceAsyncV1(gw, ss.idToken, ss.refreshToken));
            }
        }

        /// <summary>
        /// Sends a manual setpoint command and returns true for the statuses it accepts. It loops
        /// to resend the same body after a token refresh or re-login.
        /// </summary>
        public async Task<bool> CommandManualSetSetpointAsyncV1(short setpointManual,
            bool scheduled, bool manualPermanent, bool tempUnitFahrenheit, bool timeFormat12h,
            e_DevId devId, byte devNum, string macAddress, string token)
        {
            // The anonymous object's property names become the request's field names, and the same
            // object is resent on every pass of the loop.
            var reqData = new
            {
                setback_manual = setpointManual,
                schedule_mode_enable = scheduled,
                setback_manual_permanent = manualPermanent,
                setpoint_unit_fahrenheit = tempUnitFahrenheit,
                time_format_12h = timeFormat12h,
                dev_id = devId,
                dev_num = devNum,
                sn_mac_address = macAddress
            };

            // The loop only ends through a return. continue resends the request with the token as
            // it stands at that point.
            while (true)
            {
                var result = await HttpRequestHelper.PostAsync(string.Format(iot_api_gateway_command, AwsStage), token, reqData, error: TypeLog.Debug);
                switch (result.Status)
                {
                    case var x when x == "AuthorizationError":
                        // flowErroIot(token) runs through defaultRefresh and must produce an
                        // IotErrorUserData. Its idToken replaces token for the next pass, and any
                        // other result throws.
                        var flowwr = await defaultRefresh(isCheck,deviceRefreshException)(() => flowErroIot(token));
                        token = flowwr is IotErrorUserData data ? data.idToken : throw new InvalidDataException();
                        continue;
                    // Although default is written here, C# tests it only after every other case
                    // label. The empty and "Forbidden" cases below are still matched before
                    // default.
                    case var x when x == "Success" || x == "Invalid" || x == "AwsiotException":
                    default:
                        return true;
                    case var x when x == string.Empty:
                        // throwError's result counts as true or false only if it is a bool.
                        // Anything else, including null, becomes false.
                        return throwError($"{result.Status}\n{result.Message}", TypeLog.Error) as bool? ?? false;
                    case var x when x == "Forbidden":
                        // tokens.NeedSync decides between re-login and failure. flowUserRetryLogin
                        // runs before the resend, and the token variable is left unchanged.
                        if (tokens.NeedSync)
                        {
                            await appCommon.flowUserRetryLogin();
                            continue;
                        }
                        break;
                }

                // Reached only by breaking out of the "Forbidden" case when NeedSync is false.
                return throwError($"{result.Status}\n{result.Message}", TypeLog.Error) as bool? ?? false;
            }
        }

        /// <summary>
        /// Sends a power on or off command. It has the same status handling as the setpoint command
        /// but retries by recursion instead of a loop.
        /// </summary>
        public async Task<bool> CommandOnOffAsyncV1(bool powerOn, e_DevId devId, byte devNum, string macAddress, string token)
        {
            var reqData = new
            {
                manual = powerOn,
                dev_id = devId,
                dev_num = devNum,
                sn_mac_address = macAddress
            };
            // Posts to the same command endpoint as the setpoint command. Only the manual field
            // and the device addressing differ.
            var result = await HttpRequestHelper.PostAsync(string.Format(iot_api_gateway_command, AwsStage), token, reqData, error: TypeLog.Debug);
            switch (result.Status)
            {
                case var x when x == "AuthorizationError":
                    var flowwr = await defaultRefresh(isCheck,deviceRefreshException)(() => flowErroIot(token));
                    var menulogin = flowwr is IotErrorUserData data ? data.idToken : throw new InvalidDataException();
                    // The command is resent through a recursive call with the idToken taken from
                    // the refresh result.
                    return await CommandOnOffAsyncV1(powerOn, devId, devNum, macAddress, menulogin);
                case var x when x == "Success" || x == "Invalid" || x == "AwsiotException":
                // As in the setpoint command, default is tried last, so every status not named in
                // a case returns true.
                default:
                    return true;
                case var x when x == string.Empty:
                    return throwError($"{result.Status}\n{result.Message}", TypeLog.Error) as bool? ?? false;
                case var x when x == "Forbidden":
                    if (tokens.NeedSync)
                    {
                        await appCommon.flowUserRetryLogin();
                        // After re-login the recursive call passes the original token, not a
                        // refreshed one.
                        return await CommandOnOffAsyncV1(powerOn, devId, devNum, macAddress, token);
                    }
                    break;
            }

            // Reached only for "Forbidden" without NeedSync, and the result is false unless
            // throwError returns a bool.
            return throwError($"{result.Status}\n{result.Message}", TypeLog.Error) as bool? ?? false;
        }

        /// <summary>
        /// isImosion true takes the Melnonex path through flowMelnonexToken. False goes straight to
        /// the Galrelia refresh flow with both tokens.
        /// </summary>
        private async Task<ApiGuestInviteList> flowDeviceApi(bool isImosion, string idToken = null, string refreshToken = null)
        {
            // Only the true branch goes through flowMelnonexToken and unpacks a tuple. The false
            // branch returns whatever the Galrelia flow produces.
            if (isImosion)
            {
                var status = await flowMelnonexToken(idToken, eErrorStep.AuthorizationError, funcNameMainTitle: cb =>
                    GetMelnonexIotDeviceInvitatioListAsyncV1(idToken)
                 );

                // A false flag throws. A true flag with a payload of another type gives null
                // through the as cast.
                return status switch
                {
                    (bool check, object data) when check => data as ApiGuestInviteList,
                    _ => throw new InvalidDataException()
                };
            }
            else
            {
                // The Galrelia list call gets the token pair ss from the refresh flow from its
                // very first run.
                return await flowGalreliaRestoreSaveTokenRunning(idToken, refreshToken, (isOk, ss) =>
                     GetGalreliaIotDeviceInvitatioListAsyncV1(ss.idToken, ss.refreshToken)
                );

            }
        }

        /// <summary>
        /// Fetches the guest invite list for Melnonex devices with a GET, so no request body is
        /// sent, only the token.
        /// </summary>
        public async Task<ApiGuestInviteList> GetMelnonexIotDeviceInvitatioListAsyncV1(string iToken)
        {
            var result = await HttpRequestHelper.GetAsync(string.Format(iot_api_melnonex_invite_devices, AwsStage), iToken, error: TypeLog.Debug);

            // The authorization check comes before the empty-status check here. Any other status,
            // including an error, is deserialized from Data.
            return result switch
            {
                var z when z.Status == "AuthorizationError" => await defaultRefresh(isCheck,deviceRefreshException)(() => imofflow()),
                var z when z.Status == string.Empty => null,
                var z => JsonConvert.DeserializeObject<ApiGuestInviteList>(z.Data),
            };

            // Reruns the list request through flowMelnonexToken. A failed flow throws, and a
            // successful one returns the data cast to ApiGuestInviteList.
            async Task<ApiGuestInviteList> imofflow()
            {
                // Replays the GET with the original iToken. Success with a non-list payload gives
                // null rather than throwing.
                var flow = await flowMelnonexToken(iToken, eErrorStep.AuthorizationError,
                    funcNameMainTitle: cb => GetMelnonexIotDeviceInvitatioListAsyncV1(iToken));
                return flow switch
                {
                    (bool bo, object data) when bo => data as ApiGuestInviteList,
                    _ => throw new InvalidDataException()
                };
            }
        }

        /// <summary>
        /// Same as the Melnonex list, but the authorization retry uses the refreshed token pair from
        /// ss.
        /// </summary>
        public async Task<ApiGuestInviteList> GetGalreliaIotDeviceInvitatioListAsyncV1(string idToken, string refreshToken)
        {
            // GET against the Galrelia invite endpoint with the id token, used for the first
            // attempt.
            var result = await HttpRequestHelper.GetAsync(string.Format(iot_api_galrelia_invite_devices, AwsStage), idToken, error: TypeLog.Debug);

            // Same order as the Melnonex list: authorization first, then empty status as null,
            // then deserialization.
            return result switch
            {
                var z when z.Status == "AuthorizationError" => await defaultRefresh(isCheck, deviceRefreshException)(() => galreliaflow()),
                var z when z.Status == string.Empty => null,
                var z => JsonConvert.DeserializeObject<ApiGuestInviteList>(z.Data),
            };

            // Each replay passes the newest pair from ss, so repeated authorization failures go
            // through the refresh flow again with fresh tokens.
            async Task<ApiGuestInviteList> galreliaflow()
            {
                return await flowGalreliaRestoreSaveTokenRunning(idToken, refreshToken,
                    (isOk, ss) => GetGalreliaIotDeviceInvitatioListAsyncV1(ss.idToken, ss.refreshToken));
            }
        }
    }
}
