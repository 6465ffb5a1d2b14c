/*
 * Sends a gateway's delete, disassociate and status requests. Each has a private core that uses
 * one flag to pick both the host and the bearer token, plus public overloads around it. The
 * two-argument overloads pass false, so the request goes to API_ROOT with the caller's token. The
 * refresh-aware overloads check the token with JwtUtility and exchange it through
 * RefreshTokenAsyncV1 when the check fails. They then call the core with true (Galrelia root,
 * resulting token) and copy that token into the result's IdToken.
 */
using System;

namespace ApiService
{ 	
	public partial class Manager
	{
		private async System.Threading.Tasks.Task<Models.ApiGateway> Delete(bool isGalreliaAccount, Models.ApiGateway apiGateway, string idToken, string accessTokenGalreliaOrVelrevex) /* GLOBAL */
		{
			bool flag = !isGalreliaAccount;
			// For example, isGalreliaAccount false gives API_ROOT with idToken as bearer, and
			// accessTokenGalreliaOrVelrevex is then ignored; true gives API_ROOT_GALRELIA and the
			// reverse.
			string text = flag ? ApiService.Utility.ApiConstants.API_ROOT : ApiService.Utility.ApiConstants.API_ROOT_GALRELIA;
			string value = isGalreliaAccount ? accessTokenGalreliaOrVelrevex : idToken;
			string url = new UriBuilder(text)
			{
				Path = ApiService.Utility.ApiConstants.API_THERMO_DELETE(ApiService.Utility.ApiConstants.API_V1)
			}.ToString();
			return await this._provider.PostAsync<Models.ApiGateway>(url, apiGateway, value, true, false);
		}
		
		public async System.Threading.Tasks.Task<Models.ApiGateway> Delete(Models.ApiGateway apiGateway, string accessTokenGalreliaOrVelrevex)
		{
			// The caller's token goes into the idToken slot with false, so it is sent as is to
			// API_ROOT, with no validity check or refresh.
			return await this.Delete(false, apiGateway, accessTokenGalreliaOrVelrevex, null);
		}
		
		public async System.Threading.Tasks.Task<Models.ApiGateway> Delete(string accessTokenVelrevex, string refreshToken, Models.ApiGateway apiGateway)
		{
			// Only a token that fails this check is exchanged, so the request always carries
			// either the caller's token or the newly issued one.
			bool _cachedJwtIsValid = ApiService.Utility.JwtUtility.Instance.JwtIsValid(accessTokenVelrevex, null);
			string refreshTokenResult;
			if (!_cachedJwtIsValid)
			{
				// The refresh token is passed first and the rejected access token second.
				refreshTokenResult = await this.RefreshTokenAsyncV1(refreshToken, accessTokenVelrevex);
			}
			else
			{
				refreshTokenResult = accessTokenVelrevex;
			}
			// true routes to the Galrelia root using the resulting token; idToken is null because
			// that slot is not read on this branch.
			Models.ApiGateway result = await this.Delete(true, apiGateway, null, refreshTokenResult);
			// Writing the token back is how the caller learns of a refresh; a null response body
			// makes this line throw a NullReferenceException.
			result.IdToken = refreshTokenResult;
			return result;
		}
		
		private async System.Threading.Tasks.Task<Models.ApiGateway> Disassoc(bool isGalreliaAccount, Models.ApiGateway apiGateway, string idToken, string accessTokenGalreliaOrVelrevex) /* GLOBAL */
		{
			bool flag = !isGalreliaAccount;
			string text = flag ? ApiService.Utility.ApiConstants.API_ROOT : ApiService.Utility.ApiConstants.API_ROOT_GALRELIA;
			string value = isGalreliaAccount ? accessTokenGalreliaOrVelrevex : idToken;
			string url = new UriBuilder(text)
			{
				Path = ApiService.Utility.ApiConstants.API_THERMO_DISASSOC(ApiService.Utility.ApiConstants.API_V1)
			}.ToString();
			return await this._provider.PostAsync<Models.ApiGateway>(url, apiGateway, value, true, false);
		}
		
		public async System.Threading.Tasks.Task<Models.ApiGateway> Disassoc(Models.ApiGateway apiGateway, string accessTokenGalreliaOrVelrevex)
		{
			// Same as the plain Delete overload, but with the disassociate path: no check or
			// refresh, caller's token on API_ROOT.
			return await this.Disassoc(false, apiGateway, accessTokenGalreliaOrVelrevex, null);
		}
		
		public async System.Threading.Tasks.Task<Models.ApiGateway> Disassoc(string accessTokenVelrevex, string refreshToken, Models.ApiGateway apiGateway)
		{
			bool _cachedJwtIsValid = ApiService.Utility.JwtUtility.Instance.JwtIsValid(accessTokenVelrevex, null);
			string refreshTokenResult;
			if (!_cachedJwtIsValid)
			{
				refreshTokenResult = await this.RefreshTokenAsyncV1(refreshToken, accessTokenVelrevex);
			}
			else
			{
				refreshTokenResult = accessTokenVelrevex;
			}
			// Same refresh-then-call flow as Delete, and the same null-result exception on the
			// next line.
			Models.ApiGateway result = await this.Disassoc(true, apiGateway, null, refreshTokenResult);
			result.IdToken = refreshTokenResult;
			return result;
		}
		
		private async System.Threading.Tasks.Task<Models.ApiGatewayRealTimeStatus> LastRealTimeStatus(bool isGalreliaAccount, string deviceId, byte dataType, byte index, string idToken, string accessTokenGalreliaOrVelrevex) /* GLOBAL */
		{
			bool flag = !isGalreliaAccount;
			string text = flag ? ApiService.Utility.ApiConstants.API_ROOT : ApiService.Utility.ApiConstants.API_ROOT_GALRELIA;
			string value = isGalreliaAccount ? accessTokenGalreliaOrVelrevex : idToken;
			UriBuilder uri_RT = new UriBuilder(text);
			// deviceId is appended directly to the status path, with no separator added here.
			uri_RT.Path = ApiService.Utility.ApiConstants.API_THERMO_RT_STATUS(ApiService.Utility.ApiConstants.API_V1) + deviceId;
			// BuildQuery is applied twice: the inner call adds a part ending in dataType's decimal
			// text, the outer one a part ending in index's; dataType 3 and index 0 give parts
			// ending in "3" and "0".
			string url = ApiService.Utility.ApiUtility.BuildQuery(ApiService.Utility.ApiUtility.BuildQuery(uri_RT, global::d.a("", 62199) + dataType.ToString()), global::d.a("", 60085) + index.ToString()).ToString();
			return await this._provider.GetAsync<Models.ApiGatewayRealTimeStatus>(url, value, true, false);
		}
		
		public async System.Threading.Tasks.Task<Models.ApiGatewayRealTimeStatus> GetLastRealTimeStatus(string deviceId, string accessTokenGalreliaOrVelrevex, byte dataType, byte index)
		{
			// The caller's token is used without a check on API_ROOT, as in the other two-argument
			// overloads.
			return await this.LastRealTimeStatus(false, deviceId, dataType, index, accessTokenGalreliaOrVelrevex, null);
		}
		
		public async System.Threading.Tasks.Task<Models.ApiGatewayRealTimeStatus> GetLastRealTimeStatus(string accessTokenVelrevex, string refreshToken, string deviceId, byte dataType, byte index)
		{
			bool _cachedJwtIsValid = ApiService.Utility.JwtUtility.Instance.JwtIsValid(accessTokenVelrevex, null);
			string refreshTokenResult;
			if (!_cachedJwtIsValid)
			{
				refreshTokenResult = await this.RefreshTokenAsyncV1(refreshToken, accessTokenVelrevex);
			}
			else
			{
				refreshTokenResult = accessTokenVelrevex;
			}
			// The refreshed or original token is both the bearer and the value copied into IdToken
			// on the next line.
			Models.ApiGatewayRealTimeStatus result = await this.LastRealTimeStatus(true, deviceId, dataType, index, null, refreshTokenResult);
			result.IdToken = refreshTokenResult;
			return result;
		}
		
		private async System.Threading.Tasks.Task<Models.ApiGatewayHistoryStatus> HistoryStatus(bool isGalreliaAccount, string deviceId, byte dataType, byte index, string idToken, string accessTokenGalreliaOrVelrevex) /* GLOBAL */
		{
			bool flag = !isGalreliaAccount;
			string text = flag ? ApiService.Utility.ApiConstants.API_ROOT : ApiService.Utility.ApiConstants.API_ROOT_GALRELIA;
			string value = isGalreliaAccount ? accessTokenGalreliaOrVelrevex : idToken;
			UriBuilder uri_HS = new UriBuilder(text);
			// Builds the URL the same way as the real-time read, but with the history path; the
			// query parts come from the same dataType and index.
			uri_HS.Path = ApiService.Utility.ApiConstants.API_THERMO_HISTORY_STATUS(ApiService.Utility.ApiConstants.API_V1) + deviceId;
			string url = ApiService.Utility.ApiUtility.BuildQuery(ApiService.Utility.ApiUtility.BuildQuery(uri_HS, global::d.a("", 57454) + dataType.ToString()), global::d.a("", 63334) + index.ToString()).ToString();
			return await this._provider.GetAsync<Models.ApiGatewayHistoryStatus>(url, value, true, false);
		}
	}
}
