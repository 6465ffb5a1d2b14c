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
		private async Task<bool> InitClient()
		{
			bool b = false;
			try
			{
				if (!this.AndroidCtxSrc.CheckNetworkConnection()) {
					this.Msg(global::f.a("", 61908), global::f.a("", 57822));
					return false;
				}
				DateTime d;
				DateTime.TryParseExact(this.PrefsSrv.Get<Prefs.API_LAST_UPLOAD>("", true), global::f.a("", 58789), CultureInfo.InvariantCulture, DateTimeStyles.None, out d);
				this.Log(global::f.a("", 58130) + d.ToString(global::f.a("", 58789)) + global::f.a("", 62464) + (d.Date != DateTime.Now.Date).ToString(), global::f.a("", 57822));
				if (d.Date == DateTime.Now.Date)
				{
					return true;
				}
				string filter = "";
				if (this.AnaSrv.Family == AASW08_Lib.Core.Data.Analyzer.e_AnalyzerType.GKDat)
				{
					filter = this.GetStatsFilter();
				}
				ValueTuple<bool, string> valueTuple = await this.AnaSrv.AnaDataStats(filter, this.Cts.Token);
				bool item = valueTuple.Item1;
				string item2 = valueTuple.Item2;
				if (!item || string.IsNullOrEmpty(item2))
				{
					return false;
				}
				try
				{
					ApiAnalyzerStatistics apiAnalyzerStatistics = await ApiService.Manager.Instance.UploadStatsAsyncV2(new ApiAnalyzerStatistics
					{
						raw = item2
					}, this.IdToken, this.RefreshToken);
					if (apiAnalyzerStatistics?.result != global::f.a("", 61696))
					{
						throw new Exception(global::f.a("", 59032) + apiAnalyzerStatistics?.result + global::f.a("", 62033));
					}
					this.PrefsSrv.Set<Prefs.API_LAST_UPLOAD>(DateTime.Now.Date.ToString(global::f.a("", 58789)));
					if (!string.IsNullOrEmpty(apiAnalyzerStatistics?.IdToken))
					{
						this.IdToken = apiAnalyzerStatistics.IdToken;
					}
					this.Log(global::f.a("", 58401) + apiAnalyzerStatistics.result + global::f.a("", 58461) + this.PrefsSrv.Get<Prefs.API_LAST_UPLOAD>("", true), global::f.a("", 57822));
					return true;
				}
				catch (SessionException ex)
				{
					this.Msg(global::f.a("", 59763), ex, global::f.a("", 57822));
					BaseContentViewModel baseContentViewModel;
					if ((baseContentViewModel = (this.BaseViewModel as BaseContentViewModel)) != null)
					{
						await baseContentViewModel.LogoutToRefreshSession(ex.Message, false);
					}
				}
				catch (ApiException ex2)
				{
					this.Msg(global::f.a("", 59978), ex2, global::f.a("", 57822));
				}
				catch (Exception ex3)
				{
					this.Msg(global::f.a("", 61940), ex3, global::f.a("", 57822));
				}
				return false;
			}
			catch (Exception ex4)
			{
				this.Msg(global::f.a("", 60049), ex4, global::f.a("", 57822));
			}
			return b;
		}

		private async Task<bool> DeleteRecords(uint records, string src)
		{
			if (this.AnaSrv?.J1 ?? false) {
				this.Msg(global::f.a("", 59836), global::f.a("", 59637));
				return true;
			}
			if (AASW08_Lib.Core.LibConstants.K1WhiteList(PrefProvider.Instance.DealerLast, this.Subject?.Family == AASW08_Lib.Core.Data.Analyzer.e_AnalyzerType.GKDat)) {
				this.Msg(global::f.a("", 60740) + PrefProvider.Instance.DealerLast.ToString(), global::f.a("", 59637));
				return true;
			}
			bool b2;
			try
			{
				this.Log(string.Format(global::f.a("", 62129), records, src), global::f.a("", 59637));
				AASW08_Lib.Core.Communication.Request request = AASW08_Lib.Core.Communication.Request.NewAsync(AASW08_Lib.Core.Communication.CommandConstants.DELETE_RECORDS(AASW08_Lib.Core.Communication.CommunicationEnums.e_CommandPrivilege.User, (ushort)records), "");
				request.TimeoutMs = 8000;
				b2 = await this.AnaSrv.Channel.AddRequestAsync(request, this.Cts.Token, false, null);
				ValueTuple<bool, byte> valueTuple = request.Success(this.AnaSrv.Channel.Family, this.AnaSrv.Channel.Layer);
				this.Msg(global::f.a("", 62558) + b2.ToString() + global::f.a("", 59687) + valueTuple.Item2.ToString(), global::f.a("", 59637));
				if (valueTuple.Item2 == 35 || valueTuple.Item2 == 163)
				{
					b2 = true;
				}
			}
			catch (Exception ex)
			{
				this.Msg(global::f.a("", 63647), ex, global::f.a("", 59637));
				b2 = false;
			}
			return b2;
		}

		public async Task<ValueTuple<bool, bool>> Bootstrap(Device d, bool m, bool skip_wd_task)
		{
			try
			{
				if (d == null)
				{
					this.Msg(string.Format(global::f.a("", 60786), m), global::f.a("", 60030));
					return new ValueTuple<bool, bool>(false, false);
				}
				if (this.Stage == e_SessionStage.SerialNumber || (this.Stage == e_SessionStage.BootStrap && !skip_wd_task))
				{
					this.Msg(string.Format(global::f.a("", 61600), this.Stage), global::f.a("", 60030));
					return new ValueTuple<bool, bool>(false, false);
				}
				this.Cts = new CancellationTokenSource();
				this.SerialDevice = null;
				this.Subject = null;
				if (m)
				{
					this.SerialDevice = d;
					this.Stage = e_SessionStage.SerialNumber;
				}
				else
				{
					this.Subject = d;
					if (this.Stage != e_SessionStage.Print)
					{
						this.Stage = e_SessionStage.BootStrap;
					}
					if (!this.WatchDogActive && !skip_wd_task)
					{
						this.WatchDogTask = Task.Run(() => this.RunWatchDogAsync(m, d));
					}
				}
				await this.UpdateConnectionLayer(global::f.a("", 60030), d.ConnectionId).ConfigureAwait(false);
				bool flag2 = false;
				if (this.AnaSrv != null)
				{
					this.AnaSrv.MemorySlotsDownloaded = false;
					flag2 = await this.AnaSrv.Bootstrap(d, this.GetBootstrapOptions(m, d.ConnectionId), m, this.Cts.Token).ConfigureAwait(false);
				}
				if (!flag2)
				{
					if (this.Stage != e_SessionStage.Print)
					{
						IVCom vcom = this.ConnSrv.VCom;
						bool flag3;
						if (vcom == null)
						{
							flag3 = false;
						}
						else
						{
							flag3 = (vcom.Status == default(e_VComStatus));
						}
						if (flag3)
						{
							this.Stage = e_SessionStage.PowerOff;
						}
						else
						{
							this.Stage = e_SessionStage.Idle;
						}
					}
					this.Msg(string.Format(global::f.a("", 63546), this.Stage), global::f.a("", 60030));
				}
				return new ValueTuple<bool, bool>(true, flag2);
			}
			catch (Exception ex)
			{
				this.Msg(global::f.a("", 58088), ex, global::f.a("", 60030));
			}
			return new ValueTuple<bool, bool>(false, false);
		}
	}
}
