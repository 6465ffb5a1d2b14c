using System;
using System.Threading.Tasks;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Communication.J1;
using AASW08_Lib.Core.Communication.JBle;
using AASW08_Lib.Core.Communication.PRP;
using AASW08_Lib.Core.Devices;
using AASW08_Lib.Core.Devices.Protocol;
using ApiService.Core.Dto;
using ApiService.Protobuf.Communication;
using ApiService.Protobuf.Device;
using ApiService.Protobuf.Update;
using ApiService.Services;
using ApiService.Updates;
using Google.Protobuf;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.Logging;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Plugin.Messenger.Attributes;
using Newtonsoft.Json;
using SW.ACL;
using MITEVEX.Lang;
using MITEVEX.J1Comm;
using MITEVEX.J1Comm.Messages;
using SW.J1GRpc;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;
using MITEVEX.VComOverBle.VPort;
using mitevex.j1grpc;
using mitevex.j1grpc.Extensions;
using AASW08_Lib.Diag.Output;
using ApiService.Proto.Services;
using Newtonsoft.Json.Linq;
using EVVARIO.ViewModels;
using System.Threading;
using ApiService.Gacl;
using static ApiService.Protobuf.Communication.BleCommandResponse;
using EVVARIO.Helpers;
using AASW08_Lib.Diag.RemoteDev.Messages;
using SW.VPort.Transport.Messages;
using ApiService.Protobuf;
using MITEVEX.BLE.Core;
using ApiService.DeviceInfo.Protobuf;
using System.Runtime.Serialization.Json;
using Json.Net;
using ApiService.Protobuf.Device.Storage;

namespace EVVARIO.Services
{
	public sealed class JBleAnalyzerService : JAnalyzerService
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
