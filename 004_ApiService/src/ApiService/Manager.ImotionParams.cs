/*
 * Publishes Imotion device parameters and registers devices against V1 endpoints, choosing between
 * API_ROOT and API_ROOT_GALRELIA. The boolean publish overload collects three control values in a
 * dictionary and encodes them with ApiUtility.ToControl. It then sends them through the parameter
 * overloads, which end in the four-argument overload that picks root and token and posts through
 * restClient. The Galrelia entry points validate jwt and refresh it with RefreshTokenAsyncV1
 * before calling on. History lookups follow the same split, forwarding to a six-argument
 * GetHistory.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using d = MITEVEX.Lang.Language;
using MITEVEX.Utility.Core;
using Newtonsoft.Json;
using ApiService.Utility;
using ApiService.Models;
using System.Net.Http;

using ApiService.Services;

namespace ApiService
{
	public partial class Manager
	{
		public async Task<ApiGatewayHistoryStatus> GetHistory(string ProductId, byte devid, byte period, string jwt = null)
		{
			// false selects the non-Galrelia path, with jwt in the plain-token slot and null for
			// the Galrelia token.
			return await GetHistory(false, ProductId, devid, period, jwt, null);
		}

		public async Task<ApiGatewayHistoryStatus> GetGalreliaHistory(string ProductId, byte devid, byte period, string refreshToken, string jwt = null)
		{
			string token;
			if (!JwtUtility.Instance.JwtIsValid(jwt))
			{
				token = await RefreshTokenAsyncV1(refreshToken, jwt);
			}
			else
				token = jwt;

			// The roles swap here: null goes in the plain-token slot and the checked token goes
			// last. That same token is then stamped onto the result.
			var status = await GetHistory(true, ProductId, devid, period, null, token);
			status.IdToken = token;
			return status;
		}

		public async Task<bool> PublishImotionParamsAsyncV1(bool isMobileDevice, e_DevId devid, short devtype, bool power, bool trigger, bool alarm, bool overload, byte action, string mac_addr_str, string jwt = null)
		{
			var jsonBytes = new Dictionary<byte, byte[]>();

			// Each key comes from devid.GetControlsId with a name looked up through d.f.
			// Dictionary.Add throws ArgumentException if two lookups give the same key.
			jsonBytes.Add(devid.GetControlsId(d.f(nameof(ApiConstants.API_THERMO_REQUEST_DEVTYPE))), BitConverter.GetBytes(devtype));

			// Each true argument contributes its flag bit. With power and alarm true and the rest
			// false, the value is POWER | ALARM; with all four false it is 0.
			var bool_state =
				((power ? DataStructs.BOOL_FLAGS.POWER : 0) |
				(trigger ? DataStructs.BOOL_FLAGS.TRIGGER : 0) |
				(alarm ? DataStructs.BOOL_FLAGS.ALARM : 0) |
				(overload ? DataStructs.BOOL_FLAGS.OVERLOAD : 0));

			// The combined flags are narrowed to ushort, so the value is sent as two bytes.
			jsonBytes.Add(devid.GetControlsId(d.f(nameof(ApiConstants.API_THERMO_REQUEST_FLAGS))), BitConverter.GetBytes((ushort)bool_state));

			var HEARTBEAT_CMD = (ushort)1;
			// The heartbeat entry is always 1, sent as two bytes like the other entries.
			jsonBytes.Add(devid.GetControlsId(d.f(nameof(ApiConstants.API_THERMO_HEARTBEAT))), BitConverter.GetBytes((ushort)HEARTBEAT_CMD));

			string strData;
			// action goes in the argument position where SetOnOffAsync passes a device address.
			ApiUtility.ToControl((byte)devid, action, jsonBytes, out strData);

			// The two-argument overload forwards isGalrelia false, so jwt is sent with API_ROOT.
			var inputBase64Encoded = await Manager.Instance.PublishImotionParamsAsyncV1(new ApiGatewayParameters()
			{
				mac_address = mac_addr_str,
				data = strData
			}, jwt);

			if (inputBase64Encoded == null || string.IsNullOrEmpty(inputBase64Encoded.result) || inputBase64Encoded.result != ApiConstants.API_RES_SUCCESS)
			{
				// The log decodes strData from Base64, so the raw control bytes appear next to the
				// encoded string.
				Logger.E($"{d.f(nameof(ApiConstants.API_E_PARAMS_SUCCESS))}\n" +
					$"API={devtype}\n" +
					$"macAddr={mac_addr_str}\n" +
					$"devid={devid}\n" +
					$"controlId={action}\n" +
					$"jsonStr={strData}\n" +
					$"jsonStrAsByte[]={MITEVEX.Utility.Core.Utility.Stringify(Convert.FromBase64String(strData), null, false)}\n" +
					$"ApiGatewayParameter={inputBase64Encoded?.ToString()}", null, d.f(nameof(ApiConstants.API_E_PARAMS_SUCCESS)));

				return false;
			}

			Logger.D($"{d.f(nameof(ApiConstants.API_D_PARAMS_SUCCESS))}\n" +
				$"API={devtype}\n" +
				$"macAddr={mac_addr_str}\n" +
				$"devid={devid}\n" +
				$"controlId={action}\n" +
				$"jsonStr={strData}\n" +
				$"jsonStrAsByte={MITEVEX.Utility.Core.Utility.Stringify(Convert.FromBase64String(strData), null, false)}\n" +
				$"ApiGatewayParameter={inputBase64Encoded?.ToString()}", d.f(nameof(ApiConstants.API_D_PARAMS_SUCCESS)));

			return true;
		}
		public async Task<ApiGatewayParameters> PublishImotionParamsAsyncV1(ApiGatewayParameters parameters, string jwt = null)
		{
			return await PublishImotionParamsAsyncV1(false, parameters, jwt, null);
		}
		public async Task<ApiGatewayParameters> PublishGalreliaImotionParamsAsyncV1(ApiGatewayParameters parameters, string refreshToken, string jwt = null)
		{
			string token;
			if (!JwtUtility.Instance.JwtIsValid(jwt))
			{
				token = await RefreshTokenAsyncV1(refreshToken, jwt);
			}
			else
				token = jwt;

			return await PublishImotionParamsAsyncV1(true, parameters, null, token);
		}

		/// <summary>
		/// isGalrelia decides both the root and which token argument is used. True sends jwt to
		/// API_ROOT_GALRELIA, and false sends IdToken to API_ROOT, so a call with false, p, A, B
		/// posts with A.
		/// </summary>
		public async Task<ApiGatewayParameters> PublishImotionParamsAsyncV1(bool isGalrelia, ApiGatewayParameters parameters, string IdToken, string jwt = null)
		{
			string uri;
			if (isGalrelia)
			{
				uri = ApiConstants.API_ROOT_GALRELIA;
			}
			else
			{
				uri = ApiConstants.API_ROOT;
			}

			string token;
			if (isGalrelia)
			{
				token = jwt;
			}
			else
			{
				token = IdToken;
			}
			var u = new UriBuilder(uri)
			{
				Path = ApiConstants.API_THERMO_PUBLISH_PARAMS(ApiConstants.API_V1)
			};

			// The result is returned as is, with no IdToken set.
			var result = await restClient.PostAsync<ApiGatewayParameters>(u.ToString(), parameters, token);

			return result;
		}
		public async Task<ApiGateway> RegisterDevice(ApiGateway register, string refreshToken, string jwt = null)
		{
			// jwt is replaced in place when invalid, so the refreshed token is the one the request
			// is posted with.
			if (!JwtUtility.Instance.JwtIsValid(jwt))
			{
				jwt = await RefreshTokenAsyncV1(refreshToken, jwt);
			}

			var u = new UriBuilder(ApiConstants.API_ROOT_GALRELIA)
			{
				Path = ApiConstants.API_THERMO_REGISTRY(ApiConstants.API_V1)
			};

			var result = await restClient.PostAsync<ApiGateway>(u.ToString(), register, jwt);

			// Reassigning register affects only the local parameter, so the caller receives the
			// server's ApiGateway.
			register = result;
			return register;
		}


	}
}
