/*
 * Uploads the analyzer statistics to the API at most once per calendar day. It requires a network
 * connection and compares the stored last-upload date with today. It then asks AnaSrv.AnaDataStats
 * for the raw statistics, passing a filter for K1 only, and sends them with the current tokens. On
 * an accepted result it stores today's date and any new IdToken. It returns true when an upload
 * succeeded or was already done today; every other path returns false.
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
	/// <summary>
	/// InitClient of SessionService.Bootstrap.cs (daily upload of the analyzer statistics): nothing calls it, and
	/// GetStatsFilter, BaseViewModel and BaseContentViewModel.LogoutToRefreshSession are written nowhere; kept apart, out of the build.
	/// </summary>
	public sealed partial class SessionService
	{
		private async Task<bool> InitClient()
		{
			bool b = false;
			try
			{
				if (!_uiDialog.CheckNetworkConnection()) {
					this.LogInfo(global::f.a("", 61908), global::f.a("", 57822));
					return false;
				}
				DateTime d;
				// A missing or malformed stored date leaves d at DateTime.MinValue. That date is
				// never today, so the upload goes ahead.
				DateTime.TryParseExact(_prefs.Get<Prefs.API_LAST_UPLOAD>("", true), global::f.a("", 58789), CultureInfo.InvariantCulture, DateTimeStyles.None, out d);
				this.LogInfo(global::f.a("", 58130) + d.ToString(global::f.a("", 58789)) + global::f.a("", 62464) + (d.Date != DateTime.Now.Date).ToString(), global::f.a("", 57822));
				if (d.Date == DateTime.Now.Date)
				{
					return true;
				}
				string filter = "";
				if (this.AnaSrv.Family == AASW08_Lib.Core.Data.Analyzer.e_AnalyzerType.K1)
				{
					filter = this.GetStatsFilter();
				}
				ValueTuple<bool, string> valueTuple = await this.AnaSrv.AnaDataStats(filter, _analysisCts.Token);
				bool item = valueTuple.Item1;
				string item2 = valueTuple.Item2;
				// A failed read and an empty payload both return false without touching the stored
				// date.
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
					// Any other result throws a plain Exception, which the last catch below
					// handles. The date is then not stored, and the next call tries again.
					if (apiAnalyzerStatistics?.result != global::f.a("", 61696))
					{
						throw new Exception(global::f.a("", 59032) + apiAnalyzerStatistics?.result + global::f.a("", 62033));
					}
					_prefs.Set<Prefs.API_LAST_UPLOAD>(DateTime.Now.Date.ToString(global::f.a("", 58789)));
					if (!string.IsNullOrEmpty(apiAnalyzerStatistics?.IdToken))
					{
						this.IdToken = apiAnalyzerStatistics.IdToken;
					}
					this.LogInfo(global::f.a("", 58401) + apiAnalyzerStatistics.result + global::f.a("", 58461) + _prefs.Get<Prefs.API_LAST_UPLOAD>("", true), global::f.a("", 57822));
					return true;
				}
				catch (SessionException ex)
				{
					this.LogError(global::f.a("", 59763), ex, global::f.a("", 57822));
					BaseContentViewModel baseContentViewModel;
					// After a session error is logged, the current content view model, if it is
					// one, logs out to refresh the session, and the method returns false.
					if ((baseContentViewModel = (this.BaseViewModel as BaseContentViewModel)) != null)
					{
						await baseContentViewModel.LogoutToRefreshSession(ex.Message, false);
					}
				}
				catch (ApiException ex2)
				{
					this.LogError(global::f.a("", 59978), ex2, global::f.a("", 57822));
				}
				catch (Exception ex3)
				{
					this.LogError(global::f.a("", 61940), ex3, global::f.a("", 57822));
				}
				return false;
			}
			catch (Exception ex4)
			{
				this.LogError(global::f.a("", 60049), ex4, global::f.a("", 57822));
			}
			return b;
		}
	}
}
