using ApiService.Models;
using ApiService.Services;
using ApiService.Utility;
using Microsoft.Extensions.Logging;

using System;
using System.Threading.Tasks;

namespace ApiService
{
    public partial class Manager
    {
        
                #region REFRESH TOKEN
        public async Task<ApiAnalyzerStatistics> UploadStatsAsyncV2(ApiAnalyzerStatistics statistics, string jwt, string refreshToken)
        {
            string token;
            // An invalid or expired jwt is renewed with refreshToken before the request is sent.
            if(JwtUtility.Instance.JwtIsValid(jwt)==false)
            {
                token = await RefreshTokenAsyncV1(refreshToken, jwt);
            }
            else
            {
                token = jwt;
            }
            string fixEndpoint = new UriBuilder(ApiConstants.API_ROOT_GALRELIA)
            {
                Path = ApiConstants.API_UPLOAD(ApiConstants.API_V1)
            }.ToString();

            var apiDeviceResponse = await _provider.PostAsync<ApiAnalyzerStatistics>(fixEndpoint, statistics,token);

            // Reference comparison on strings in C# is value equality, so this is true only when a
            // refresh produced a different token; the caller stores IdToken in that case.
            if (token != jwt)
            {
                
                apiDeviceResponse.IdToken = token;
                
            }
            

            return apiDeviceResponse;
        }

        #endregion

        #region LIST - Minimal
        public async Task<ApiBeagleAlarmList> DeleteBeagleAlarmListTransaction(string jwt, string refreshToken, ApiBeagleAlarmList list)
        {
            string token;
            if (JwtUtility.Instance.JwtIsValid(jwt) == false)
            {
                // This call renews through the V2 refresh path, matching the V2 delete endpoint;
                // the upload above uses V1.
                token = await RefreshTokenAsyncV2(refreshToken, jwt);
            }
            else
            {
                token = jwt;
            }
            string fixEndpoint = new UriBuilder(ApiConstants.API_ROOT_GALRELIA)
            {
                Path =
                    ApiConstants.API_ALARM_DELETE_LIST(ApiConstants.API_V2)
            }.ToString();

            var apiDeviceResponse =
                await _provider.PostAsync<ApiBeagleAlarmList>(fixEndpoint, list, token);

            // Unlike the statistics upload, the token is always returned in IdToken, renewed or
            // not, so the caller can keep it unconditionally.
            apiDeviceResponse.IdToken = token;
           

            return apiDeviceResponse;
        }

        #endregion

        #region API - Minimal

        public async Task<ApiPublicIP> GetPublicIp()
        {
           //jwt is not nessesary because this one of end point is exclude for the jwt and device control process
            string fixEndpoint = new UriBuilder(ApiConstants.API_PUBLIC_IP)
            {
                
            }.ToString();


            // No token is passed because this endpoint is called without authentication.
            return await _provider.GetAsync<ApiPublicIP>(fixEndpoint,"");


        }

        #endregion
    }
}
