/*
 * Builds requests for the account, guest-invite, login, password-recovery, phone-info and
 * token-exchange endpoints on the API_ROOT_GALRELIA host, using V2 paths from ApiConstants, and
 * sends them through the shared _provider. Methods that need authorization first settle on an id
 * token. They use the passed refreshToken as is when JwtUtility accepts it, and otherwise exchange
 * it through a RefreshTokenAsync call with the given key. That id token goes with the request and
 * is then written onto the returned object, so the caller can pass it back as refreshToken next
 * time and skip the exchange. The login variants delegate to LoginAsync.
 */
using ApiService.Models;
using ApiService.Services;
using ApiService.Utility;
using MITEVEX.Lang.Core;
using System;
using System.IO;
using System.Threading.Tasks;
using ApiService.Customers;
using Microsoft.Extensions.Logging;

namespace ApiService
{
    public partial class Manager
    {
        #region #V2, #ANA, #THERMO

        /// <summary>
        /// Settles the id token like the other authorized methods, but through RefreshTokenAsyncV1
        /// rather than RefreshTokenAsyncV2.
        /// </summary>
        public async Task<ApiGuestInvite> GuestInviteCreateAsync(bool useUserFire, ApiGuestInvite guestUserCreate, string key, string refreshToken = null)
        {
            string idToken;

            // Example: a refreshToken that JwtUtility accepts is sent directly and no refresh
            // request is made, while one that fails the check is exchanged first using key.
            if (JwtUtility.Instance.JwtIsValid(refreshToken) == false) idToken = await RefreshTokenAsyncV1(
                    key,
                    refreshToken
                    );
            else
                idToken = refreshToken;

            // The argument order is the same as at other call sites of PostGuestInviteAsync, with true and null
            // passed where this method takes useUserFire and an ApiAccount, so the useUserFire
            // parameter has no effect on this call.
            var account = await PostGuestInviteAsync(true, guestUserCreate, null, idToken);

            // The token is stamped after the post, so the caller holds the token that actually
            // authorized the request, whether it was refreshed or not.
            account.IdToken = idToken;

            return account;
        }

        public async Task<ApiAccount> AccountCreateAsync(ApiAccount login, string accountKey, string appKey)
        {
            // Writes accountKey into the caller's own login object, which becomes the request
            // body, while appKey goes only into the path; no token is sent with this request.
            login.key = accountKey;
            var resource = new UriBuilder(
                uri: ApiConstants.API_ROOT_GALRELIA)
            {
                Path = ApiConstants.API_USER_CREATE(
                    apiVersion: ApiConstants.API_V2,
                    customer: appKey
                    )

            }.ToString();

            return await _provider.PostAsync<ApiAccount>(resource, login);
        }

        /// <summary>
        /// Ombro para loginSocialmente
        /// </summary>
        public async Task<ApiAccount> AccountLoginV1ShoulderAsync(ApiAccount login, bool isAna, string key)
        {
            var resource = new UriBuilder(
                uri: ApiConstants.API_ROOT_GALRELIA
                );
            // The ANA login path takes no customer segment, while the THERMO path embeds key; both
            // posts carry the login body without a token.
            if (isAna)
            {
                resource.Path = ApiConstants.API_USER_LOGIN_ANA(
                    apiVersion: ApiConstants.API_V2
                    );
            }
            else
            {
                resource.Path = ApiConstants.API_USER_LOGIN_THERMO(
                apiVersion: ApiConstants.API_V2,
                customer: key);
            }
            return await _provider.PostAsync<ApiAccount>(
                resource.ToString(),
                data: login);
        }

        /// <summary>
        /// Passes both LoginAsync flags as false, whereas LoginV2ShoulderAsync passes true for the
        /// first one; login may be left null.
        /// </summary>
        public async Task<ApiAccount> LoginAnonymousAsync(string key, ApiAccount login = null)
        {
            return await LoginAsync(key, false, false, login);
        }

        public async Task<ApiAccount> LoginV2ShoulderAsync(ApiAccount login)
        {
            // The social login always uses the Galrelia customer key, whatever product the caller
            // is.
            return await LoginAsync(CustomersConstants.Galrelia, true, false, login);
        }

        public async Task<ApiAccount> AccountLoadV1ShoulderAsync(ApiAccount account, bool isAna, bool useUserFire, string key, string refreshToken = null)
        {
            string idToken;

            // Uses RefreshTokenAsyncV2 even though this method's name says V1.
            if (JwtUtility.Instance.JwtIsValid(refreshToken) == false) idToken = await RefreshTokenAsyncV2(
                    key,
                    refreshToken
                    );
            else
                idToken = refreshToken;

            var resource = new UriBuilder(
                uri: ApiConstants.API_ROOT_GALRELIA);
            // Only the path differs between ANA and THERMO here, and neither path takes a customer
            // key; the server resolves the account from the token.
            if (isAna)
            {
                resource.Path = ApiConstants.API_USER_LOAD_ANA(
                    apiVersion: ApiConstants.API_V2);
            }
            else
            {
                resource.Path = ApiConstants.API_USER_LOAD_THERMO(
                    apiVersion: ApiConstants.API_V2);
            }

            var result = await _provider.GetAsync<ApiAccount>(
                uri: resource.ToString(),
                token: idToken);

            // The object returned by the server, not the account argument, receives the id token.
            result.idToken = idToken;

            return result;
        }

        public async Task<ApiAccount> AccountEditV2ShoulderAsync(ApiAccount account, string key, string refreshToken)
        {
            string idToken;

            if (JwtUtility.Instance.JwtIsValid(refreshToken) == false) idToken = await RefreshTokenAsyncV2(
                    key,
                    refreshToken
                    );
            else
                idToken = refreshToken;

            var resource = new UriBuilder(
                uri: ApiConstants.API_ROOT_GALRELIA)
            {
                Path = ApiConstants.API_USER_EDIT(
                    apiVersion: ApiConstants.API_V2)

            }.ToString();

            // Sends the edited account as the body together with the id token; as with the load
            // call, the server's response is what the caller gets back.
            var result = await _provider.PostAsync<ApiAccount>(
                uri: resource,
                data: account,

                token: idToken
                );

            result.idToken = idToken;

            return result;
        }

        public async Task<ApiAccount> AccountRecoveryV2ShoulderAsync(ApiAccount login, string key)
        {
            // Recovery is posted without a token, with key in the path, so it works for a caller
            // who cannot log in.
            var resource = new UriBuilder(
                uri: ApiConstants.API_ROOT_GALRELIA)
            {
                Path = ApiConstants.API_USER_PWD_RECOVERY(
                    apiVersion: ApiConstants.API_V2,
                    customer: key
                    )

            }.ToString();

            return await _provider.PostAsync<ApiAccount>(resource, login);
        }

        public async Task<PhoneInfo> PhoneInfoSaveAsync(string refreshToken, PhoneInfo info, string key)
        {
            string idToken;

            if (JwtUtility.Instance.JwtIsValid(refreshToken) == false) idToken = await RefreshTokenAsyncV2(
                    key,
                    refreshToken
                    );
            else
                idToken = refreshToken;

            var resource = new UriBuilder(
                uri: ApiConstants.API_ROOT_GALRELIA)
            {
                Path = ApiConstants.API_USER_SET_FCM_TOKEN(
                    apiVersion: ApiConstants.API_V2
                    )

            }.ToString();

            // Posts the phone info to the FCM-token endpoint under the id token and returns the
            // server's PhoneInfo with IdToken filled in.
            var result = await _provider.PostAsync<PhoneInfo>(resource, info, token: idToken);

            result.IdToken = idToken;

            return result;
        }

        public async Task<string> FromRefreshToken_ExchangeForIdTokenWithClaims_V2_Async(string refreshToken, string expiredTokenId)
        {
            string resource = new UriBuilder(
                uri: ApiConstants.API_ROOT_GALRELIA)
            {
                Path = ApiConstants.API_USER_EXCHANGE_TOKEN(
                        apiVersion: ApiConstants.API_V2)

            }.ToString();

            // The body carries only the refresh token.
            var body = new FireAccount()
            {
                refreshToken = refreshToken
            };

            // Returns the raw token string from the exchange endpoint; expiredTokenId is forwarded to the
            // HTTP helper, and no token check or refresh happens here.
            return await _provider.PostAsync<string, FireAccount>(resource, body, expiredTokenId);
        }

        #endregion #V2, #ANA, #THERMO
    }
}
