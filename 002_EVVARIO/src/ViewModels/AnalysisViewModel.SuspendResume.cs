/*
 * Winds down the running analysis when the app tries to suspend or resume while the analysis page
 * is open, and hides the notes button in the navigation bar. AppOnTrySuspendOrResume marks the
 * page parameter as disappearing. It returns early when the session has no analyzer service or,
 * off Windows, when the session is still sleeping after a half-second wait. Otherwise it may
 * prompt the user and run ImportAnalysisCommand, then starts the automatic data-logger save and
 * stops the analysis. RemoveDirtyButton runs on every path that ends without an exception.
 */
using static AASW08_Lib.Core.Data.Analyzer.DataOutput;
using EVVARIO.Extensions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using MITEVEX.Lang.Core;
using AASW08_Lib.Core.Data.Analyzer;
using ApiService;
using Microsoft.Extensions.Logging;
using EVVARIO.Services;
using System.ComponentModel;
using MvvmCross;
using MITEVEX.J1Comm;

namespace EVVARIO.ViewModels
{
    public partial class AnalysisViewModel : BaseContentViewModel<AnalysisViewModelParameter>
    {
		/// <summary>
		/// Hides the notes (dirty) button of the navigation bar.
		/// </summary>
		private void RemoveDirtyButton()
		{
			// All three are cleared together, so the notes feature and the bar entry go away in
			// one step; IsSampleNotesAvailable can turn SampleNotesEnabled back on later from
			// SampleNotesAllowed.
			SampleNotesEnabled = false;
			NavBarIcon = null;
			NavBarText = null;
		}

		/// <summary>
		/// This is async void because it is an event handler, so the raiser does not wait for the
		/// awaits below, and the try/catch keeps any exception inside the handler.
		/// </summary>
		private async void AppOnTrySuspendOrResume(object sender, CancelEventArgs e)
		{
			try
			{
				I($"AnalysisViewModel.AppOnTrySuspendOrResume called! {OBJECTID}", nameof(AnalysisViewModel));
				// It is set before any check, so every path, the early returns included, leaves
				// the parameter marked as disappearing, as OnViewDisappearing also does.
				_parameter.Disappearing = true;
				if (BaseContentViewModel._SessionService?.AnaSrv == null)
				{
					DLW($"AppOnTrySuspendOrResume no analyze!!! {OBJECTID}", nameof(AnalysisViewModel));
					RemoveDirtyButton();
					DLW($"AppOnTrySuspendOrResume isIn Analyze change = no analyze... {OBJECTID}", nameof(AnalysisViewModel));
					return;
				}
				//Hotplug문제(윈도가 100ms가 걸리는 문제)때문에...0.5초 그냥 기다리는 시간을 추가한다.
				if (_UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows)
				{
					DL($"AppOnTrySuspendOrResume is Sleeping = {BaseContentViewModel._SessionService?.Sleeping}... ({OBJECTID})", nameof(AnalysisViewModel));
					// Off Windows only: Sleeping is read again after 500 ms; if it is true by
					// then, the method sets Recovering and stops here without calling
					// AnalysisStop.
					await Task.Delay(500);
					DL($"AppOnTrySuspendOrResume is Sleeping = {BaseContentViewModel._SessionService?.Sleeping}... ({OBJECTID})", nameof(AnalysisViewModel));
					if (BaseContentViewModel._SessionService?.Sleeping == true)
					{
						_parameter.Recovering = true;
						DL($"AppOnTrySuspendOrResume 별도 Thread에서 들어온 경우 계속 진행을 허용... {OBJECTID}", nameof(AnalysisViewModel));
						RemoveDirtyButton();
						DL($"AppOnTrySuspendOrResume isIn Analyze change = sleeping... {OBJECTID}", nameof(AnalysisViewModel));
						return;
					}
				}
				I($"AppOnTrySuspendOrResume isIn Analyze change = ok... {OBJECTID}", nameof(AnalysisViewModel));
				// A real-time CSV session only gets an information prompt, whose answer changes
				// nothing that follows, and the save-or-import branch is skipped.
				if (BaseContentViewModel._SessionService.CsvRealTime)
				{
					DL($"CsvRealTime Analyzer.SaveStage = {BaseContentViewModel._SessionService?.Stage}...", nameof(AnalysisViewModel));
					bool result = await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900, false], $"{LanguageManager.Instance[242, false]}:{Environment.NewLine}{BaseContentViewModel._SessionService.CsvRealTime}", LanguageManager.Instance[180, false], false));
				}
				else if (_parameter.Saving == false && _parameter.Saved == false)
				{
					// This is reached only when TapToSaveAnalysis is neither saving nor done; the
					// prompt appears only once an automatic analysis has finished or a manual one
					// was saved.
					if (_parameter.AutomaticAnalysisFinished == false && _parameter.ManualAnalysisSaved == false)
					{
						// do nothing
					}
					else
					{
						DL($"Analyzer.SaveStage = {BaseContentViewModel._SessionService?.Stage}... ({OBJECTID})", nameof(AnalysisViewModel));
						bool result = await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900, false], LanguageManager.Instance[3231, false], LanguageManager.Instance[47, false], LanguageManager.Instance[3142, false], false));
						DL($"AnalysisViewModel.import Analysis Stage = {BaseContentViewModel._SessionService?.Stage}, Answer = {result}...", nameof(AnalysisViewModel));
						if (result)
						{
							ImportAnalysisCommand.Execute(null);
							DL($"AnalysisViewModel.import ImportAnalysisCommand fired !!! {OBJECTID}", nameof(AnalysisViewModel));
						}
					}
				}
				//analyzer 자동 분석 시작 지시.
				if (_dataLoggerState != (e_DataLoggerSimplifiedState?)e_DataLoggerSimplifiedState.Running)
				{
					DL($"AppOnTrySuspendOrResume DataLoggerExecCmd start ... {OBJECTID}", nameof(AnalysisViewModel));
					// This runs when the cached data-logger state is anything but Running, null
					// included, so the automatic save is started before AnalysisStop below.
					bool result = await (BaseContentViewModel._SessionService?.AnalysisSaveAutomaticStartPauseStop(e_AnalysisDataloggerCmd.Start));
					DL($"AppOnTrySuspendOrResume AnalysisSaveAutomaticStartPauseStop = {result}, ({OBJECTID})", nameof(AnalysisViewModel));
				}
				DL($"AppOnTrySuspendOrResume AnalysisStop  ... {OBJECTID}", nameof(AnalysisViewModel));
				// The stop is awaited before RemoveDirtyButton, so the button is hidden only once
				// the analysis has stopped.
				await (BaseContentViewModel._SessionService?.AnalysisStop());
				I($"AppOnTrySuspendOrResume AnalysisStop  complete {OBJECTID}", nameof(AnalysisViewModel));
				RemoveDirtyButton();
				DL($"AppOnTrySuspendOrResume isIn Analyze change = complete... {OBJECTID}", nameof(AnalysisViewModel));
			}
			catch (Exception ex)
			{
				// Failures are only logged, and the notes button stays as it was.
				DL_E($"AnalysisViewModel.AppOnTrySuspendOrResume error: {OBJECTID}", ex, nameof(AnalysisViewModel));
			}
		}
    }
}
