using ApiService.Customers;
using ApiService.Models;
using ApiService.Services;
using ApiService.Utility;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace ApiService
{
    public partial class Manager
    {
        #region API IoT Interface V1

        #region API IoT Interface V1 - "Users"
        /// <summary>
        /// Uses the caller's token when it is still a valid JWT and otherwise refreshes it with the
        /// api key first, so the update never goes out with an expired token.
        /// </summary>
        public async Task<ApiAccount> UserUpdateAsync(string idToken, string apiKey, ApiAccount userData)
        {
            string refreshToken;
            if (JwtUtility.Instance.JwtIsValid(idToken))
                refreshToken = idToken;
            else
            {
                refreshToken = await RefreshTokenAsyncV1(apiKey, idToken);
            }

            var ret = await PutUserUpdateAsync(true, userData, null, refreshToken);
            // Hands the token that was used back to the caller, so a refreshed token replaces the
            // expired one on the caller's side.
            ret.idToken = refreshToken;
            return ret;
        }

        public async Task<ApiAccount> UserDeleteAsync(string idToken, string apiKey, bool isGalreliaApi)
        {
            string refreshToken;
            if (JwtUtility.Instance.JwtIsValid(idToken))
                refreshToken = idToken;
            else
            {
                refreshToken = await RefreshTokenAsyncV1(apiKey, idToken);
            }

            // The isGalreliaApi flag is passed on unchanged, so the caller picks the root of the
            // delete call.
            var ret = await DeleteUserAsync(isGalreliaApi, true, null, refreshToken);
            ret.idToken = refreshToken;
            return ret;
        }

        /// <summary>
        /// V1 recovery always uses the Galrelia customer and passes false, so the request goes to
        /// API_ROOT. V2 passes true and goes to API_ROOT_GALRELIA.
        /// </summary>
        public async Task<ApiAccount> UserPwdRecoveryAsync(ApiAccount user)
        {
            var ret = await VerifyUserWithPwdAsync(CustomersConstants.Galrelia, false, user);
            return ret;
        }

        /// <summary>
        /// Exchanges a refresh token for a new token on the Galrelia root. The refresh token travels
        /// in the body and the api key authenticates the call.
        /// </summary>
        public async Task<string> TokenAsync(string apiKey, string token)
        {
            string ret;

            UriBuilder uri = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            uri.Path = ApiConstants.API_USER_EXCHANGE_TOKEN(ApiConstants.API_V1);

            ret = await _provider.PostAsync<string, FireAccount>(uri.ToString(), new FireAccount()
            {
                refreshToken = token
            }, apiKey, true, false);

            return ret;
        }

        private async Task<ApiAccount> VerifyUserWithPwdAsync(string customer, bool isGalreliaApi, ApiAccount user)
        {
            ApiAccount ret;

            UriBuilder uri = new UriBuilder(isGalreliaApi ? ApiConstants.API_ROOT_GALRELIA : ApiConstants.API_ROOT);
            uri.Path = ApiConstants.API_USER_PWD_RECOVERY(ApiConstants.API_V1, customer);

            // Sent without an id token or api key, because the user recovering a password is not
            // logged in.
            ret = await _provider.PostAsync<ApiAccount>(uri.ToString(), user, "", true, false);

            return ret;
        }
        #endregion

        #region API IoT Interface V1 - "Users/FCM tokens"
        public async Task<PhoneInfo> PostFcmTokenAsync(string idToken, string apiKey, PhoneInfo phone)
        {

            string refreshToken;
            if (JwtUtility.Instance.JwtIsValid(idToken))
                refreshToken = idToken;
            else
            {
                refreshToken = await RefreshTokenAsyncV1(apiKey, idToken);
            }

            UriBuilder uri = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            uri.Path = ApiConstants.API_USER_SET_FCM_TOKEN(ApiConstants.API_V1);

            var response = await _provider.PostAsync<PhoneInfo>(uri.ToString(), phone, refreshToken, true, false);
            // As with the user calls, the token that was used is returned so the caller can store
            // a refreshed one.
            response.IdToken = refreshToken;

            return response;
        }
        #endregion

        #region API IoT Interface V1 - "Gateways"
        private async Task<ApiGatewayList> GetThermoGatewaysAsync(bool isGalreliaApi, string idToken, string apiKey)
        {
            ApiGatewayList ret;

            string baseUri = isGalreliaApi ? ApiConstants.API_ROOT_GALRELIA : ApiConstants.API_ROOT;
            // The Galrelia root authenticates with the api key and the other root with the id token.
            // V2 passes false, so its null apiKey is never used.
            string token = isGalreliaApi ? apiKey : idToken;

            UriBuilder uri = new UriBuilder(baseUri);
            uri.Path = ApiConstants.API_THERMO_LIST(ApiConstants.API_V1);

            ret = await _provider.GetAsync<ApiGatewayList>(uri.ToString(), token, true, false);

            return ret;
        }
        #endregion

        #region API IoT Interface V1 - "Users/Profiles"
        private async Task<ApiAccount> PutUserUpdateAsync(bool isGalreliaApi, ApiAccount user, string uid, string idToken)
        {
            ApiAccount ret;

            UriBuilder uri = new UriBuilder(isGalreliaApi ? ApiConstants.API_ROOT_GALRELIA : ApiConstants.API_ROOT);
            // The Galrelia root authenticates with the id token and the other root with the uid. V1
            // passes a null uid and V2 a null idToken, so only the argument for the chosen root
            // must be set.
            string userToken;
            if (isGalreliaApi)
            {
                userToken = idToken;
            }
            else
            {
                userToken = uid;
            }
            uri.Path = ApiConstants.API_USER_EDIT(ApiConstants.API_V1);

            ret = await _provider.PostAsync<ApiAccount>(uri.ToString(), user, userToken, true, false);

            return ret;
        }

        /// <summary>
        /// Deletes the signed-in user; like the edit, the Galrelia root authenticates with the id
        /// token and the other root with the uid.
        /// </summary>
        private async Task<ApiAccount> DeleteUserAsync(bool isGalreliaApi, bool toApiException, string uid, string idToken)
        {
            UriBuilder uri = new UriBuilder(isGalreliaApi ? ApiConstants.API_ROOT_GALRELIA : ApiConstants.API_ROOT);
            string userToken = isGalreliaApi ? idToken : uid;
            uri.Path = ApiConstants.API_USER_DELETE(ApiConstants.API_V1);

            return await _provider.PostAsync<ApiAccount>(uri.ToString(), new ApiAccount() { localid = uid }, userToken, toApiException, false);
        }
        #endregion
        #endregion






        #region API IoT Interface V2

        #region API IoT Interface V2 - "Users"
        public async Task<ApiAccount> UserUpdateAsync(string uid, ApiAccount userData)
        {
            var ret = await PutUserUpdateAsync(false, userData, uid, null);
            return ret;
        }

        public async Task<ApiAccount> UserPwdRecoveryAsync(string customer, ApiAccount user)
        {
            var ret = await VerifyUserWithPwdAsync(customer, true, user);
            return ret;
        }
        #endregion

        #region API IoT Interface V2 - "Gateways"
        public async Task<ApiGatewayList> GetThermoGatewaysAsync(string idToken)
        {
            var ret = await GetThermoGatewaysAsync(false, idToken, null);
            return ret;
        }
        #endregion
        #endregion
    }
}
