/*
 * Writes a reminder date to the device and, when the reply parses, caches the date that was sent
 * in _ReminderDate, which ReadReminderDate then returns without another device read.
 */
using System;
using System.Threading.Tasks;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Communication.J1;
using ApiService.Services;
using Google.Protobuf;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.Logging;
using MvvmCross.IoC;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using SW.ACL;
using MITEVEX.Lang;
using MITEVEX.J1Comm;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;
using mitevex.j1grpc;
using Newtonsoft.Json.Linq;
using EVVARIO.ViewModels;
using System.Threading;
using MITEVEX.BLE.Core;
using System.Runtime.Serialization.Json;

namespace EVVARIO.Services
{
	public sealed partial class JBleAnalyzerService : JAnalyzerService
	{
		public async Task<bool> SetReminderDateAsync(byte year, byte month, byte day, CancellationToken ct)
		{
			try
			{
				var req_obj = new ConfigDateState()
				{
					Year = (uint)year,
					Month = (uint)month,
					Day = (uint)day
				};

				#region set req_obj to response state
				var cmd_ba =
					"".J1BuildHeader()
						.J1BuildPayload(
						req_obj.ToByteArray())
					;
				var req = Request.NewAsync(cmd_ba);
				#endregion

				var res =
					await _Sm.AddRequestAsync(req, ct)
						.ConfigureAwait(false)
					;

				// A false send result or a true _HasError result is thrown here and logged in the
				// catch, giving false.
				if (!res
					|| _HasError(req))
				{
					throw new Exception(
						string.Format(
							"error occured, code={0}, responses={1}",
							req?.Error,
							req?.Responses?.Count
							));
				}

				var final = mitevex.j1grpc.Data.Parser.ParseFrom(
					req.Responses.J1GetPayload()
					);
				if (final != null)
				{
					#region Success
					// The cached value is the request object that was sent, not fields from the
					// reply, and zero components are stored as given, with none of the clear
					// substitution that WriteOrClearTaxTime applies.
					_ReminderDate = req_obj;
					AS_I(string.Format("SetReminderDateAsync ({0})", req_obj), _TAG);
					return true;
					#endregion
				}
				return false;
			}
			catch (Exception ex)
			{
				AS_E("SetReminderDateAsync", ex, _TAG);

				return false;
			}
		}
	}
}
