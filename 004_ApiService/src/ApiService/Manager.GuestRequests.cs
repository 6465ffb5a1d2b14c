/*
 * Sends on/off commands and V1 guest-invitation requests. SetOnOffAsync packs a single control
 * value with ApiUtility.ToControl, publishes it through the shared Manager instance and reports
 * success as a bool. Each guest helper takes a useGalrelia flag that picks both the root URL and
 * which of two tokens is sent, then issues the V1 request through _provider. The public Galrelia
 * variants validate idToken, refresh it through RefreshTokenAsyncV1 when needed, and stamp the
 * token they used onto the result.
 */
using ApiService.Models;
using ApiService.Services;
using ApiService.Utility;
using Newtonsoft.Json;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Text;
using Microsoft.Extensions.Logging;

namespace ApiService
{
    public partial class Manager
    {
        /// <summary>
        /// Because the method is static, it publishes through Manager.Instance rather than through
        /// any object it is called on.
        /// </summary>
        public static async Task<bool> SetOnOffAsync(bool on, e_DevId devId, byte address, string macAddress, string token)
        {
            Dictionary<byte, byte[]> controls = new Dictionary<byte, byte[]>();
            // BitConverter uses machine byte order, so on a little-endian machine on gives the two
            // bytes 1, 0 and off gives 0, 0.
            ushort value = on ? (ushort)1 : (ushort)0;
            controls.Add(DataStructs.GetControlsId(devId, ""), BitConverter.GetBytes(value));
            // ToControl writes the encoded command to data. Both log lines below decode data with
            // Convert.FromBase64String.
            ApiUtility.ToControl((byte)devId, address, controls, out string data, null, null, null);

            // This overload takes the non-Galrelia path, so token is sent against API_ROOT.
            ApiGatewayParameters result = await Manager.Instance.PublishImotionParamsAsyncV1(new ApiGatewayParameters { mac_address = macAddress, data = data }, token);
            // A null response, an empty result or any value other than API_RES_SUCCESS counts as
            // failure, and the method returns false after an error log.
            if (result == null || string.IsNullOrEmpty(result.result) || result.result != ApiConstants.API_RES_SUCCESS)
            {
                Logger.E("" + data + "" + MITEVEX.Utility.Core.Utility.Stringify(Convert.FromBase64String(data), null, false) + "" + result?.ToString(), null, "");
                return false;
            }

            Logger.D("" + data + "" + MITEVEX.Utility.Core.Utility.Stringify(Convert.FromBase64String(data), null, false) + "" + result?.ToString(), "");
            return true;
        }

        /// <summary>
        /// Only one of the two tokens is ever sent: galreliaToken with the Galrelia root, and token
        /// otherwise. Callers pass null for the one that is not used.
        /// </summary>
        private async Task<ApiGuestInviteList> GetGuestRequestListAsync(bool useGalrelia, string token, string galreliaToken)
        {
            string root = useGalrelia ? ApiConstants.API_ROOT_GALRELIA : ApiConstants.API_ROOT;
            string authToken = useGalrelia ? galreliaToken : token;
            string url = new UriBuilder(root) { Path = ApiConstants.API_GUEST_REQUEST_LIST(ApiConstants.API_V1) }.ToString();
            return await _provider.GetAsync<ApiGuestInviteList>(url, authToken, true, false);
        }

        public async Task<ApiGuestInviteList> GetGuestRequestListAsyncV1(string token)
        {
            return await GetGuestRequestListAsync(false, token, null);
        }

        /// <summary>
        /// Unlike the V2 methods in the gateway and alarm code, this refresh goes through
        /// RefreshTokenAsyncV1.
        /// </summary>
        public async Task<ApiGuestInviteList> GetGuestRequestListGalreliaAsyncV1(string idToken, string refreshToken)
        {
            string token;
            if (JwtUtility.Instance.JwtIsValid(idToken, null))
                token = idToken;
            else
                token = await RefreshTokenAsyncV1(refreshToken, idToken);

            // null fills the plain-token slot because useGalrelia true sends only the third
            // argument. The list's IdToken then carries the token that was actually used.
            ApiGuestInviteList list = await GetGuestRequestListAsync(true, null, token);
            list.IdToken = token;
            return list;
        }

        /// <summary>
        /// Uses the same root and token selection as the list helper, posting invite as the body to
        /// the V1 guest-request path.
        /// </summary>
        private async Task<ApiGuestInvite> PostGuestRequestAsync(bool useGalrelia, ApiGuestInvite invite, string token, string galreliaToken)
        {
            string root = useGalrelia ? ApiConstants.API_ROOT_GALRELIA : ApiConstants.API_ROOT;
            string authToken = useGalrelia ? galreliaToken : token;
            string url = new UriBuilder(root) { Path = ApiConstants.API_GUEST_REQUEST(ApiConstants.API_V1) }.ToString();
            return await _provider.PostAsync<ApiGuestInvite>(url, invite, authToken, true, false);
        }

        public async Task<ApiGuestInvite> SendGuestRequestAsyncV1(ApiGuestInvite invite, string token)
        {
            return await PostGuestRequestAsync(false, invite, token, null);
        }

        public async Task<ApiGuestInvite> SendGuestRequestGalreliaAsyncV1(ApiGuestInvite invite, string idToken, string refreshToken)
        {
            string token;
            if (JwtUtility.Instance.JwtIsValid(idToken, null))
                token = idToken;
            else
                token = await RefreshTokenAsyncV1(refreshToken, idToken);

            ApiGuestInvite response = await PostGuestRequestAsync(true, invite, null, token);
            response.IdToken = token;
            return response;
        }

        private async Task<ApiGuestInvite> PostGuestResponseAsync(bool useGalrelia, ApiGuestInvite invite, string token, string galreliaToken)
        {
            string root = useGalrelia ? ApiConstants.API_ROOT_GALRELIA : ApiConstants.API_ROOT;
            string authToken = useGalrelia ? galreliaToken : token;
            string url = new UriBuilder(root) { Path = ApiConstants.API_GUEST_RESPONSE(ApiConstants.API_V1) }.ToString();
            return await _provider.PostAsync<ApiGuestInvite>(url, invite, authToken, true, false);
        }

        /// <summary>
        /// Among these V1 methods, guest responses have only this non-Galrelia entry point, which
        /// sends token against API_ROOT.
        /// </summary>
        public async Task<ApiGuestInvite> SendGuestResponseAsyncV1(ApiGuestInvite invite, string token)
        {
            return await PostGuestResponseAsync(false, invite, token, null);
        }
    }
}
