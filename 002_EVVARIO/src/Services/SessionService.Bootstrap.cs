/*
 * Connects the session to an analyzer and deletes records stored on it. Bootstrap resets the
 * per-connection state, chooses the fast serial-number path or the full bootstrap path, updates
 * the connection layer and asks the analyzer service to boot the device, falling back to PowerOff
 * or Idle when that fails. DeleteRecords sends a record-delete command on the cancellation source
 * Bootstrap creates, and is skipped for J1 analyzers and white-listed K1 dealers.
 */
using AASW08_Lib.Core.Data.Analyzer;
using EVVARIO.Functions;
using EVVARIO.Models;
using EVVARIO.ViewModels;
using ApiService.Models;
using ApiService.Utility;
using Microsoft.AppCenter.Crashes;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using MITEVEX.Lang;
using MITEVEX.VCom;
using System;
using System.Globalization;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace EVVARIO.Services
{
	public sealed partial class SessionService : ISessionService
	{
		private async Task<bool> DeleteRecords(uint records, string src)
		{
			// J1 analyzers and white-listed K1 dealers report success without any command being
			// sent.
			if (this.AnaSrv?.J1 ?? false) {
				this.LogInfo(global::f.a("", 59836), global::f.a("", 59637));
				return true;
			}
			if (AASW08_Lib.Core.LibConstants.K1WhiteList(PrefProvider.Instance.DealerLast, _pairedDevice?.Family == AASW08_Lib.Core.Data.Analyzer.e_AnalyzerType.K1)) {
				this.LogInfo(global::f.a("", 60740) + PrefProvider.Instance.DealerLast.ToString(), global::f.a("", 59637));
				return true;
			}
			bool deleted;
			try
			{
				this.LogInfo(string.Format(global::f.a("", 62129), records, src), global::f.a("", 59637));
				// The count is cast to ushort, so a value above 65535 wraps; the request then
				// waits up to 8000 ms.
				AASW08_Lib.Core.Communication.Request request = AASW08_Lib.Core.Communication.Request.NewAsync(AASW08_Lib.Core.Communication.CommandConstants.DELETE_RECORDS(AASW08_Lib.Core.Communication.CommunicationEnums.e_CommandPrivilege.OPERATOR, (ushort)records), "");
				request.TimeoutMs = 8000;
				deleted = await this.AnaSrv.LibComm.AddRequestAsync(request, _analysisCts.Token, false, null);
				ValueTuple<bool, byte> valueTuple = request.Success(this.AnaSrv.LibComm.Family, this.AnaSrv.LibComm.Layer);
				this.LogInfo(global::f.a("", 62558) + deleted.ToString() + global::f.a("", 59687) + valueTuple.Item2.ToString(), global::f.a("", 59637));
				// Status byte 35 or 163 counts as deleted even when the request itself returned
				// false.
				if (valueTuple.Item2 == 35 || valueTuple.Item2 == 163)
				{
					deleted = true;
				}
			}
			catch (Exception ex)
			{
				this.LogError(global::f.a("", 63647), ex, global::f.a("", 59637));
				deleted = false;
			}
			return deleted;
		}

		public async Task<ValueTuple<bool, bool>> Bootstrap(Device analyzer, bool pairModeFast, bool skip_wd_task)
		{
			try
			{
				if (analyzer == null)
				{
					this.LogInfo(string.Format(global::f.a("", 60786), pairModeFast), global::f.a("", 60030));
					return new ValueTuple<bool, bool>(false, false);
				}
				// Refused while a fast pairing is in progress, or while a full bootstrap runs
				// unless the caller skips the watchdog task.
				if (this.Stage == e_SessionStage.SerialNumber || (this.Stage == e_SessionStage.BootStrap && !skip_wd_task))
				{
					this.LogInfo(string.Format(global::f.a("", 61600), this.Stage), global::f.a("", 60030));
					return new ValueTuple<bool, bool>(false, false);
				}
				// A fresh source for this connection; the session's later analyzer calls take
				// their token from _analysisCts.
				_analysisCts = new CancellationTokenSource();
				Busy = false; // a fuel download of an earlier connection ends with it
				_candidateDevice = null;
				_pairedDevice = null;
				// Fast mode only keeps the device as a candidate; the full path pairs it, leaves a
				// Print stage as it is and starts the signal task unless a watchdog is active or
				// skipped.
				if (pairModeFast)
				{
					_candidateDevice = analyzer;
					this.Stage = e_SessionStage.SerialNumber;
				}
				else
				{
					_pairedDevice = analyzer;
					if (this.Stage != e_SessionStage.Print)
					{
						this.Stage = e_SessionStage.BootStrap;
					}
					if (!_watchDogActive && !skip_wd_task)
					{
						_bootstrapTask = Task.Run(() => this.BootstrapSignal(Environment.CurrentManagedThreadId));
					}
				}
				await this.UpdateConnectionLayer(global::f.a("", 60030), analyzer.ConnectionId).ConfigureAwait(false);
				bool analyzerBooted = false;
				if (this.AnaSrv != null)
				{
					this.AnaSrv.MemorySlotsDownloaded = false;
					// With no analyzer service the result stays false; the timeout comes from
					// OperationTimeMS with pairModeFast.
					analyzerBooted = await this.AnaSrv.Bootstrap(analyzer, this.OperationTimeMS(pairModeFast, analyzer.ConnectionId), pairModeFast, _analysisCts.Token).ConfigureAwait(false);
				}
				if (!analyzerBooted)
				{
					// A failed boot falls to PowerOff when the virtual port reports power off,
					// else Idle; Print is kept.
					if (this.Stage != e_SessionStage.Print)
					{
						IVCom vcom = _vcomService.VCom;
						bool poweredOff;
						if (vcom == null)
						{
							poweredOff = false;
						}
						else
						{
							poweredOff = (vcom.Status == e_VComStatus.PowerOff);
						}
						if (poweredOff)
						{
							this.Stage = e_SessionStage.PowerOff;
						}
						else
						{
							this.Stage = e_SessionStage.Idle;
						}
					}
					this.LogInfo(string.Format(global::f.a("", 63546), this.Stage), global::f.a("", 60030));
				}
				// First item means the request was accepted, second that the analyzer booted; a
				// failed boot still returns true first.
				return new ValueTuple<bool, bool>(true, analyzerBooted);
			}
			catch (Exception ex)
			{
				this.LogError(global::f.a("", 58088), ex, global::f.a("", 60030));
			}
			return new ValueTuple<bool, bool>(false, false);
		}
	}
}
