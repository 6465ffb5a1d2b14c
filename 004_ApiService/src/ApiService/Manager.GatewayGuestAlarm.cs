/*
 * Sends authenticated V2 requests to the Galrelia root for gateway history, parameter publishing,
 * gateway registration, guest invitations and alarm lists. Every method first checks idToken with
 * JwtUtility. When it is not valid, the method swaps in the token that RefreshTokenAsyncV2 returns
 * for refreshToken. The URL is built from API_ROOT_GALRELIA and a V2 path from ApiConstants, then
 * sent through _httpClient as a GET or POST. Most methods copy the token they used onto the
 * result's IdToken, so the caller can keep a refreshed token for the next call.
 */
using System;
using System.Threading.Tasks;
using ApiService.Models;
using ApiService.Services;
using ApiService.Utility;

namespace ApiService
{
    public partial class Manager
    {
        #region History

        /// <summary>
        /// History is the only request here that carries query parameters, and serialNumber is
        /// appended directly to the end of the V2 history path.
        /// </summary>
        public async Task<ApiGatewayHistoryStatus> GetGatewayHistoryStatus(string idToken, string refreshToken, string serialNumber, byte maxCount, byte idx)
        {
            // check token
            if (!JwtUtility.Instance.JwtIsValid(idToken))
                idToken = await RefreshTokenAsyncV2(refreshToken, idToken);

            // The inner BuildQuery adds maxCount first and the outer one adds idx, with nameof
            // supplying the keys. So maxCount 10 and idx 0 give the pairs maxCount=10 and then
            // idx=0.
            string query = ApiUtility.BuildQuery(
                ApiUtility.BuildQuery(new UriBuilder(ApiConstants.API_ROOT_GALRELIA)
                {
                    Path = $"{ApiConstants.API_THERMO_HISTORY_STATUS(ApiConstants.API_V2)}{serialNumber}"
                }, $"{nameof(maxCount)}={maxCount}"), $"{nameof(idx)}={idx}").ToString();
            ApiGatewayHistoryStatus result = await _httpClient.GetAsync<ApiGatewayHistoryStatus>(query, idToken);
            // Stamping the token that was used onto the result lets the caller store it when the
            // refresh above has replaced the one passed in.
            result.IdToken = idToken;
            return result;
        }

        #endregion

        #region Gateway params

        /// <summary>
        /// Despite the Get in its name, this posts device to the V2 publish-params path. The result
        /// is returned without its IdToken set, so a refreshed token is not handed back.
        /// </summary>
        public async Task<ApiGatewayParameters> GetThermoPublishParams(string idToken, string refreshToken, ApiGatewayParameters device)
        {
            // check token
            if (!JwtUtility.Instance.JwtIsValid(idToken))
                idToken = await RefreshTokenAsyncV2(refreshToken, idToken);

            string requestUrl = new UriBuilder(ApiConstants.API_ROOT_GALRELIA)
            {
                Path = ApiConstants.API_THERMO_PUBLISH_PARAMS(ApiConstants.API_V2)
            }.ToString();
            return await _httpClient.PostAsync<ApiGatewayParameters>(requestUrl, device, idToken, true);
        }

        #endregion

        #region gateway Registery

        public async Task<ApiGateway> RegisterGateway(string idToken, string refreshToken, ApiGateway device)
        {
            // check token
            if (!JwtUtility.Instance.JwtIsValid(idToken))
                idToken = await RefreshTokenAsyncV2(refreshToken, idToken);

            string requestUrl = new UriBuilder(ApiConstants.API_ROOT_GALRELIA)
            {
                Path = ApiConstants.API_THERMO_REGISTRY(ApiConstants.API_V2)
            }.ToString();
            // Reassigning device changes only the local parameter, so the caller's object stays as
            // it was. The server's ApiGateway is what comes back, again without IdToken set.
            ApiGateway result = await _httpClient.PostAsync<ApiGateway>(requestUrl, device, idToken, true);
            device = result;
            return device;
        }

        #endregion

        #region Guest

        public async Task<ApiGuestInviteList> GuestRequestList(string idToken, string refreshToken)
        {
            // check token
            if (!JwtUtility.Instance.JwtIsValid(idToken))
                idToken = await RefreshTokenAsyncV2(refreshToken, idToken);

            string requestUrl = new UriBuilder(ApiConstants.API_ROOT_GALRELIA)
            {
                Path = ApiConstants.API_GUEST_REQUEST_LIST(ApiConstants.API_V2)
            }.ToString();
            // The invite list is fetched with GET and no body, and the token is passed only as an
            // argument to GetAsync.
            ApiGuestInviteList result = await _httpClient.GetAsync<ApiGuestInviteList>(requestUrl, idToken);

            result.IdToken = idToken;
            return result;
        }

        public async Task<ApiGuestInvite> GuestRequest(string idToken, string refreshToken, ApiGuestInvite device)
        {
            // check token
            if (!JwtUtility.Instance.JwtIsValid(idToken))
                idToken = await RefreshTokenAsyncV2(refreshToken, idToken);

            string requestUrl = new UriBuilder(ApiConstants.API_ROOT_GALRELIA)
            {
                Path = ApiConstants.API_GUEST_REQUEST(ApiConstants.API_V2)
            }.ToString();
            // Request and response post the same ApiGuestInvite shape, so only the path constant
            // distinguishes the two calls.
            ApiGuestInvite result = await _httpClient.PostAsync<ApiGuestInvite>(requestUrl, device, idToken, true);

            result.IdToken = idToken;
            return result;
        }

        public async Task<ApiGuestInvite> GuestResponse(string idToken, string refreshToken, ApiGuestInvite device)
        {
            // check token
            if (!JwtUtility.Instance.JwtIsValid(idToken))
                idToken = await RefreshTokenAsyncV2(refreshToken, idToken);

            string requestUrl = new UriBuilder(ApiConstants.API_ROOT_GALRELIA)
            {
                Path = ApiConstants.API_GUEST_RESPONSE(ApiConstants.API_V2)
            }.ToString();
            ApiGuestInvite result = await _httpClient.PostAsync<ApiGuestInvite>(requestUrl, device, idToken, true);

            result.IdToken = idToken;
            return result;
        }

        #endregion

        #region ThermoAlarmList

        public async Task<ApiBeagleAlarmList> GetThermoAlarmList(string idToken, string refreshToken, ApiBeagleAlarmList device)
        {
            // check token
            if (!JwtUtility.Instance.JwtIsValid(idToken))
                idToken = await RefreshTokenAsyncV2(refreshToken, idToken);

            string requestUrl = new UriBuilder(ApiConstants.API_ROOT_GALRELIA)
            {
                Path = ApiConstants.API_ALARM_LIST(ApiConstants.API_V2)
            }.ToString();
            // The alarm-list query is a POST with the ApiBeagleAlarmList itself as the body, and
            // the server's list comes back in its place.
            ApiBeagleAlarmList result = await _httpClient.PostAsync<ApiBeagleAlarmList>(requestUrl, device, idToken, true);

            result.IdToken = idToken;
            return result;
        }

        /// <summary>
        /// Builds exactly the same request as GetThermoAlarmList, to API_ALARM_LIST with API_V2, so
        /// both methods send the same call for the same input.
        /// </summary>
        public async Task<ApiBeagleAlarmList> GetThermoAlarmListV2(string idToken, string refreshToken, ApiBeagleAlarmList device)
        {
            // check token
            if (!JwtUtility.Instance.JwtIsValid(idToken))
                idToken = await RefreshTokenAsyncV2(refreshToken, idToken);

            string requestUrl = new UriBuilder(ApiConstants.API_ROOT_GALRELIA)
            {
                Path = ApiConstants.API_ALARM_LIST(ApiConstants.API_V2)
            }.ToString();
            ApiBeagleAlarmList result = await _httpClient.PostAsync<ApiBeagleAlarmList>(requestUrl, device, idToken, true);

            result.IdToken = idToken;
            return result;
        }

        #endregion
    }
}
