/*
 * Reads and changes gateway state on the Galrelia root through ApiConstants.API_V2 paths. It
 * covers a list, a real-time status, one gateway, and add, edit, delete and disassociate posts.
 * Every method checks userToken with JwtUtility and, when the check fails, renews it through
 * RefreshTokenAsyncV2 with provider as the first argument. It then sends the request with the
 * resulting token and writes that token into the response's IdToken, so callers keep the returned
 * IdToken for their next call. The try/finally blocks only clear the local token variable, and the
 * reference already copied into IdToken is unaffected.
 */
using ApiService.Models;
using ApiService.Services;
using ApiService.Utility;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace ApiService
{
    public partial class Manager
    {
        #region ThermoStatus
        /// <summary>
        /// provider is used only as the first argument of RefreshTokenAsyncV2.
        /// </summary>
        public async Task<ApiGatewayList> GetThermoStatusListAsync(string provider, string userToken)
        {
            string token = null;
            try
            {
                // The URI is built before the token check; building it sends nothing, so this
                // order does not change the request.
                var uriBuilder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA)
                {
                    Path = ApiConstants.API_THERMO_LIST(ApiConstants.API_V2),
                };

                // When userToken is valid it is sent unchanged, and no refresh call is made.
                if (!JwtUtility.Instance.JwtIsValid(userToken))
                {
                    token = await RefreshTokenAsyncV2(provider, userToken);
                }
                else
                {
                    token = userToken;
                }

                var ret = await _provider.GetAsync<ApiGatewayList>(uriBuilder.ToString(), token, true);
                // IdToken is set on every successful return, renewed or not.
                ret.IdToken = token;
                return ret;
            }
            finally
            {
                // This runs after IdToken is assigned, so the caller still receives the token
                // through the returned object.
                token = null;
            }
        }

        public async Task<ApiGatewayRealTimeStatus> GetThermoRtStatusAsync(string provider, string userToken, string stationId, byte portGroup, byte regIndex)
        {
            string token = null;
            try
            {
                // Two nested BuildQuery calls add the pairs inner first, so portGroup 3 and
                // regIndex 7 give the query portGroup=3&regIndex=7. Because nameof ties the query
                // names to the parameter names, renaming a parameter changes the request.
                var uriBuilder = ApiUtility.BuildQuery(
                    ApiUtility.BuildQuery(
                        new UriBuilder(ApiConstants.API_ROOT_GALRELIA)
                        {
                            Path = ApiConstants.API_THERMO_RT_STATUS(ApiConstants.API_V2) + stationId,
                        }, $"{nameof(portGroup)}={portGroup}"),
                    $"{nameof(regIndex)}={regIndex}");

                // If the refresh or the request throws, the exception leaves through the finally,
                // with no response and no IdToken.
                if (!JwtUtility.Instance.JwtIsValid(userToken))
                {
                    token = await RefreshTokenAsyncV2(provider, userToken);
                }
                else
                {
                    token = userToken;
                }

                var ret = await _provider.GetAsync<ApiGatewayRealTimeStatus>(uriBuilder.ToString(), token, true);
                ret.IdToken = token;
                return ret;
            }
            finally
            {
                token = null;
            }
        }

        public async Task<ApiGateway> GetThermoStatusAsync(string provider, string userToken, string stationId, byte portGroup, byte regIndex)
        {
            string token;

            // Unlike its neighbours, this method checks the token before building the URI and has
            // no try/finally; the request it sends is built the same way.
            if (!JwtUtility.Instance.JwtIsValid(userToken))
            {
                token = await RefreshTokenAsyncV2(provider, userToken);
            }
            else
            {
                token = userToken;
            }

            // This has the same path-plus-query shape as the real-time status, but on
            // API_THERMO_GET: stationId is appended to the path, then portGroup and regIndex.
            var uriBuilder = ApiUtility.BuildQuery(
                ApiUtility.BuildQuery(
                    new UriBuilder(ApiConstants.API_ROOT_GALRELIA)
                    {
                        Path = ApiConstants.API_THERMO_GET(ApiConstants.API_V2) + stationId,
                    }, $"{nameof(portGroup)}={portGroup}"),
                $"{nameof(regIndex)}={regIndex}");

            var ret = await _provider.GetAsync<ApiGateway>(uriBuilder.ToString(), token, true);
            ret.IdToken = token;
            return ret;
        }

        /// <summary>
        /// The four post methods from here on differ only in path and body: ADD, EDIT, DELETE and
        /// DISASSOCIATE from ApiConstants with API_V2.
        /// </summary>
        public async Task<ApiGateway> AddThermoStatusAsync(string provider, string userToken, ApiGateway addParam)
        {
            string token = null;
            try
            {
                var uriBuilder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA)
                {
                    Path = ApiConstants.API_THERMO_ADD(ApiConstants.API_V2),
                };

                if (!JwtUtility.Instance.JwtIsValid(userToken))
                {
                    token = await RefreshTokenAsyncV2(provider, userToken);
                }
                else
                {
                    token = userToken;
                }

                // addParam is the POST body, and the answer is read as an ApiGateway that carries
                // the token back.
                var ret = await _provider.PostAsync<ApiGateway>(uriBuilder.ToString(), addParam, token, true);
                ret.IdToken = token;
                return ret;
            }
            finally
            {
                token = null;
            }
        }

        public async Task<ApiGateway> EditThermoStatusAsync(string provider, string userToken, ApiGateway editParam)
        {
            string token = null;
            try
            {
                var uriBuilder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA)
                {
                    Path = ApiConstants.API_THERMO_EDIT(ApiConstants.API_V2),
                };

                if (!JwtUtility.Instance.JwtIsValid(userToken))
                {
                    token = await RefreshTokenAsyncV2(provider, userToken);
                }
                else
                {
                    token = userToken;
                }

                var ret = await _provider.PostAsync<ApiGateway>(uriBuilder.ToString(), editParam, token, true);
                ret.IdToken = token;
                return ret;
            }
            finally
            {
                token = null;
            }
        }

        public async Task<ApiGateway> DeleteThermoStatusAsync(string provider, string userToken, ApiGateway deleteParam)
        {
            string token = null;
            try
            {
                var uriBuilder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA)
                {
                    Path = ApiConstants.API_THERMO_DELETE(ApiConstants.API_V2),
                };

                if (!JwtUtility.Instance.JwtIsValid(userToken))
                {
                    token = await RefreshTokenAsyncV2(provider, userToken);
                }
                else
                {
                    token = userToken;
                }

                // Delete also answers with an ApiGateway, so the token returns to the caller the
                // same way as for add and edit.
                var ret = await _provider.PostAsync<ApiGateway>(uriBuilder.ToString(), deleteParam, token, true);
                ret.IdToken = token;
                return ret;
            }
            finally
            {
                token = null;
            }
        }

        public async Task<ApiGateway> DisassociateThermoStatusAsync(string provider, string userToken, ApiGateway disassociateParam)
        {
            string token = null;
            try
            {
                var uriBuilder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA)
                {
                    Path = ApiConstants.API_THERMO_DISASSOC(ApiConstants.API_V2),
                };

                if (!JwtUtility.Instance.JwtIsValid(userToken))
                {
                    token = await RefreshTokenAsyncV2(provider, userToken);
                }
                else
                {
                    token = userToken;
                }

                var ret = await _provider.PostAsync<ApiGateway>(uriBuilder.ToString(), disassociateParam, token, true);
                ret.IdToken = token;
                return ret;
            }
            finally
            {
                token = null;
            }
        }
        #endregion
    }
}
