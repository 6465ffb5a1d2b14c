using EVVARIO.Functions;
using EVVARIO.Models;
using MvvmCross.Plugin.Messenger;
using SW.ACL;
using MITEVEX.J1Comm;
using MITEVEX.Lang.Core;
using MITEVEX.VCom;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static AASW08_Lib.Core.Communication.CommandConstants;
using AASW08_Lib.Core.Data.Analyzer;

namespace EVVARIO.Services
{
	public sealed partial class SessionService : ISessionService
	{
		private void GrpcLogDebug(string message)
		{
			LogInfo("GrpcLogDebug (AASW14_34): " + message, nameof(SessionService));
		}

		private static void PublishSoftwareUpdate(IMvxMessenger messenger, mitevex.j1grpc.Core.AnalyzerSoftwareUpdate update)
		{
			messenger.Publish(
				new MessageSoftwareUpdate(update));
		}

		private async Task<(string, bool)> PingFirstIpViaGrpcAsync()
		{
			try
			{
				bool connected = false;
				string ip = _vcomService.GetJ1AnalyzerIPFirstOrDefault();
				if (!string.IsNullOrWhiteSpace(ip))
				{
					connected = await _vcomService.J1AnalyzerIsConnectedViaGrpc(
						ip).ConfigureAwait(false);
				}
				return (ip, connected);
			}
			catch (Exception ex)
			{
				LogError("EVVARIO_15 exception in PingIpFirstOrDefaultViaGrpc()",
					ex, nameof(SessionService));
				return (null, false);
			}
		}

		private void OnMessageProgress(MessageProgress message)
		{
			_progress = message.Progress;
		}
	}
}
