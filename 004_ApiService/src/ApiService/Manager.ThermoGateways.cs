/*
 * Sends add, get and edit requests for gateways (ApiGateway) and a list request, each in a V1 and
 * a V2 form. Each of add, get and edit has one private worker that takes an isGalrelia flag. That
 * flag picks the root (API_ROOT_GALRELIA or API_ROOT) and which of its two token arguments is
 * sent, while the path always uses ApiConstants.API_V1. The V1 wrappers call the worker with false
 * and the caller's idToken, and return the response untouched. The V2 wrappers renew
 * galreliaSession through RefreshTokenAsyncV1 when JwtUtility rejects it, send the request on the
 * Galrelia root, and copy the token they used into IdToken for the caller to keep.
 */
using ApiService.Models;
using ApiService.Services;
using ApiService.Utility;
using System;
using System.Threading.Tasks;

namespace ApiService
{
    public partial class Manager
    {
        #region 魔方抓取
        /// <summary>
        /// 获取魔方列表
        /// </summary>
        /// <param name="galreliaSession"></param>
        /// <param name="refreshToken"></param>
        /// <returns></returns>
        public async Task<ApiGatewayList> ThermoListAsyncV2(string galreliaSession, string refreshToken)
        {
            // A valid session is used as is; otherwise the refresh result replaces it for every
            // later step. All V2 methods in this group renew through RefreshTokenAsyncV1, not the
            // V2 refresh.
            var token = JwtUtility.Instance.JwtIsValid(galreliaSession, null)
                ? galreliaSession
                : await RefreshTokenAsyncV1(refreshToken, galreliaSession);
            // The list goes through GetThermoGatewaysAsync rather than a worker of this file, with
            // the chosen token as its third argument.
            var response = await GetThermoGatewaysAsync(true, null, token);
            // IdToken is set whether or not a refresh happened, so the caller can store it
            // unconditionally.
            response.IdToken = token;
            return response;
        }

        /// <summary>
        /// 添加魔方
        /// </summary>
        /// <param name="isGalrelia"></param>
        /// <param name="gateway"></param>
        /// <param name="idToken"></param>
        /// <param name="galreliaSession"></param>
        /// <returns></returns>
        private async Task<ApiGateway> ThermoAddAsync(bool isGalrelia, ApiGateway gateway, string idToken, string galreliaSession)
        {
            // The same flag picks the token below, so the Galrelia root is only sent with
            // galreliaSession and the other root only with idToken.
            var builder = new UriBuilder(isGalrelia ? ApiConstants.API_ROOT_GALRELIA : ApiConstants.API_ROOT)
            {
                Path = ApiConstants.API_THERMO_ADD(ApiConstants.API_V1)
            };
            // Only one of idToken and galreliaSession is read, so the unused one may be null, as
            // the wrappers pass it.
            return await _provider.PostAsync<ApiGateway>(builder.ToString(), gateway, (isGalrelia ? galreliaSession : idToken), true, false);
        }

        /// <summary>
        /// 添加魔方
        /// </summary>
        /// <param name="gateway"></param>
        /// <param name="idToken"></param>
        /// <returns></returns>
        public async Task<ApiGateway> ThermoAddAsyncV1(ApiGateway gateway, string idToken)
        {
            // With the flag false, idToken is sent to API_ROOT, and the response's IdToken is left
            // as the service returned it.
            return await ThermoAddAsync(false, gateway, idToken, null);
        }

        /// <summary>
        /// 添加魔方
        /// </summary>
        /// <param name="galreliaSession"></param>
        /// <param name="refreshToken"></param>
        /// <param name="gateway"></param>
        /// <returns></returns>
        public async Task<ApiGateway> ThermoAddAsyncV2(string galreliaSession, string refreshToken, ApiGateway gateway)
        {
            var token = JwtUtility.Instance.JwtIsValid(galreliaSession, null)
                ? galreliaSession
                : await RefreshTokenAsyncV1(refreshToken, galreliaSession);
            // The token goes in the galreliaSession slot because the true flag reads that argument
            // and ignores the null idToken.
            var response = await ThermoAddAsync(true, gateway, null, token);
            response.IdToken = token;
            return response;
        }

        /// <summary>
        /// 获取魔方
        /// </summary>
        /// <param name="isGalrelia"></param>
        /// <param name="userid"></param>
        /// <param name="page"></param>
        /// <param name="pagesize"></param>
        /// <param name="idToken"></param>
        /// <param name="galreliaSession"></param>
        /// <returns></returns>
        private async Task<ApiGateway> ThermoGetAsync(bool isGalrelia, string userid, byte page, byte pagesize, string idToken, string galreliaSession)
        {
            // userid is appended straight after the API_THERMO_GET path, with no separator added
            // here.
            var builder = new UriBuilder(isGalrelia ? ApiConstants.API_ROOT_GALRELIA : ApiConstants.API_ROOT)
            {
                Path = ApiConstants.API_THERMO_GET(ApiConstants.API_V1) + userid
            };
            // ApiUtility.BuildQuery sets the query to the first pair while it is empty and adds
            // later pairs after '&', so page comes before page size. For example, page 2 and
            // pagesize 20 give PAGE+"2"&PAGE_SIZE+"20". Both values are bytes, so neither can
            // exceed 255.
            var url = builder
                .BuildQuery(ApiConstants.PAGE + page)
                .BuildQuery(ApiConstants.PAGE_SIZE + pagesize)
                .ToString();
            return await _provider.GetAsync<ApiGateway>(url, (isGalrelia ? galreliaSession : idToken), true, false);
        }

        /// <summary>
        /// 获取魔方
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="page"></param>
        /// <param name="pagesize"></param>
        /// <param name="idToken"></param>
        /// <returns></returns>
        public async Task<ApiGateway> ThermoGetAsyncV1(string userid, byte page, byte pagesize, string idToken)
        {
            // The flag is false and no session is given, so idToken is sent to API_ROOT.
            return await ThermoGetAsync(false, userid, page, pagesize, idToken, null);
        }

        /// <summary>
        /// 获取魔方
        /// </summary>
        /// <param name="galreliaSession"></param>
        /// <param name="refreshToken"></param>
        /// <param name="userid"></param>
        /// <param name="page"></param>
        /// <param name="pagesize"></param>
        /// <returns></returns>
        public async Task<ApiGateway> ThermoGetAsyncV2(string galreliaSession, string refreshToken, string userid, byte page, byte pagesize)
        {
            var token = JwtUtility.Instance.JwtIsValid(galreliaSession, null)
                ? galreliaSession
                : await RefreshTokenAsyncV1(refreshToken, galreliaSession);
            // The renewed or original session is passed as galreliaSession, and idToken stays
            // null.
            var response = await ThermoGetAsync(true, userid, page, pagesize, null, token);
            response.IdToken = token;
            return response;
        }

        /// <summary>
        /// 编辑添加魔方
        /// </summary>
        /// <param name="isGalrelia"></param>
        /// <param name="gateway"></param>
        /// <param name="idToken"></param>
        /// <param name="galreliaSession"></param>
        /// <returns></returns>
        private async Task<ApiGateway> ThermoEditAsync(bool isGalrelia, ApiGateway gateway, string idToken, string galreliaSession)
        {
            // The root and token choice is the same as in ThermoAddAsync; only the path differs,
            // using API_THERMO_EDIT.
            var builder = new UriBuilder(isGalrelia ? ApiConstants.API_ROOT_GALRELIA : ApiConstants.API_ROOT)
            {
                Path = ApiConstants.API_THERMO_EDIT(ApiConstants.API_V1)
            };
            return await _provider.PostAsync<ApiGateway>(builder.ToString(), gateway, (isGalrelia ? galreliaSession : idToken), true, false);
        }

        /// <summary>
        /// 编辑魔方
        /// </summary>
        /// <param name="gateway"></param>
        /// <param name="idToken"></param>
        /// <returns></returns>
        public async Task<ApiGateway> ThermoEditAsyncV1(ApiGateway gateway, string idToken)
        {
            return await ThermoEditAsync(false, gateway, idToken, null);
        }

        /// <summary>
        /// 编辑魔方
        /// </summary>
        /// <param name="galreliaSession"></param>
        /// <param name="refreshToken"></param>
        /// <param name="gateway"></param>
        /// <returns></returns>
        public async Task<ApiGateway> ThermoEditAsyncV2(string galreliaSession, string refreshToken, ApiGateway gateway)
        {
            var token = JwtUtility.Instance.JwtIsValid(galreliaSession, null)
                ? galreliaSession
                : await RefreshTokenAsyncV1(refreshToken, galreliaSession);
            // Mirrors ThermoAddAsyncV2; the token reaches the worker in the galreliaSession slot.
            var response = await ThermoEditAsync(true, gateway, null, token);
            response.IdToken = token;
            return response;
        }
        #endregion
    }
}
