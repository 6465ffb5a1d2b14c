using AASW08_Lib.Core.Data.Analyzer.DataOutput;
using EVVARIO.Enums;
using EVVARIO.Extensions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Models.VCom;
using EVVARIO.Models.VCom.OverBle;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core.Abstractions1;
using AASW08_Lib.Analysis;
using AASW08_Lib.Core.Data.Analyzer;
using ApiService;
using AASW08_Lib.Core.Converter.Dockedserver;
using AASW08_Lib.Core.Data.Hotplug;
using Microsoft.Extensions.Logging;
using EVVARIO.Services;
using System.ComponentModel;
using MvvmCross;
using MITEVEX.VCom.Interfaces;
using AASW08_Lib.Core.Data.Packet;
using MITEVEX.BLE.Core.Interface;
using MITEVEX.J1Comm.IO.Packets;
using MITEVEX.J1Comm;
using MITEVEX.J1Comm.IO.Protocols;
using MITEVEX.J1Comm.Request;

namespace EVVARIO.ViewModels
{
    public partial class AnalysisViewModel : BaseContentViewModel<AnalysisViewModelParameter>
    {
		private async void AppOnTrySuspendOrResume(object sender, CancelEventArgs e)
		{
			try
			{
				LogInformationMessage($"AnalysisViewModel.AppOnTrySuspendOrResume called! {_instanceTag}", _logSource);
				_analysisState.Disappearing = true;
				if (BaseContentViewModel._SessionService?.AnaSrv == null)
				{
					LogWarningMessage($"AppOnTrySuspendOrResume no analyze!!! {_instanceTag}", _logSource);
					RemoveDirtyButton();
					LogWarningMessage($"AppOnTrySuspendOrResume isIn Analyze change = no analyze... {_instanceTag}", _logSource);
					return;
				}
				//Hotplug문제(윈도가 100ms가 걸리는 문제)때문에...0.5초 그냥 기다리는 시간을 추가한다.
				if (_UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows)
				{
					LogDebugMessage($"AppOnTrySuspendOrResume is Sleeping = {BaseContentViewModel._SessionService?.Sleeping}... ({_instanceTag})", _logSource);
					await Task.Delay(500);
					LogDebugMessage($"AppOnTrySuspendOrResume is Sleeping = {BaseContentViewModel._SessionService?.Sleeping}... ({_instanceTag})", _logSource);
					if (BaseContentViewModel._SessionService?.Sleeping == true)
					{
						_analysisState.Recovering = true;
						LogDebugMessage($"AppOnTrySuspendOrResume 별도 Thread에서 들어온 경우 계속 진행을 허용... {_instanceTag}", _logSource);
						RemoveDirtyButton();
						LogDebugMessage($"AppOnTrySuspendOrResume isIn Analyze change = sleeping... {_instanceTag}", _logSource);
						return;
					}
				}
				LogInformationMessage($"AppOnTrySuspendOrResume isIn Analyze change = ok... {_instanceTag}", _logSource);
				if (BaseContentViewModel._SessionService.CsvRealTime)
				{
					LogDebugMessage($"CsvRealTime Analyzer.SaveStage = {BaseContentViewModel._SessionService?.Stage}...", _logSource);
					bool result = await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900, false], $"{LanguageManager.Instance[242, false]}:{Environment.NewLine}{BaseContentViewModel._SessionService.CsvRealTime}", LanguageManager.Instance[180, false], false));
				}
				else if (_analysisState.Saving == false && _analysisState.Saved == false)
				{
					if (_analysisState.AutomaticAnalysisFinished == false && _analysisState.ManualAnalysisSaved == false)
					{
						// do nothing
					}
					else
					{
						LogDebugMessage($"Analyzer.SaveStage = {BaseContentViewModel._SessionService?.Stage}... ({_instanceTag})", _logSource);
						bool result = await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900, false], LanguageManager.Instance[3231, false], LanguageManager.Instance[47, false], LanguageManager.Instance[3142, false], false));
						LogDebugMessage($"AnalysisViewModel.import Analysis Stage = {BaseContentViewModel._SessionService?.Stage}, Answer = {result}...", _logSource);
						if (result)
						{
							ImportAnalysisCommand.Execute(null);
							LogDebugMessage($"AnalysisViewModel.import ImportAnalysisCommand fired !!! {_instanceTag}", _logSource);
						}
					}
				}
				//analyzer 자동 분석 시작 지시.
				if (_dataLoggerSimplifiedState != (e_DataLoggerSimplifiedState?)e_DataLoggerSimplifiedState.Analyze)
				{
					LogDebugMessage($"AppOnTrySuspendOrResume DataLoggerExecCmd start ... {_instanceTag}", _logSource);
					bool result = await (BaseContentViewModel._SessionService?.AnalysisSaveAutomaticStartPauseStop(e_AnalysisDataloggerCmd.Start));
					LogDebugMessage($"AppOnTrySuspendOrResume AnalysisSaveAutomaticStartPauseStop = {result}, ({_instanceTag})", _logSource);
				}
				LogDebugMessage($"AppOnTrySuspendOrResume AnalysisStop  ... {_instanceTag}", _logSource);
				await (BaseContentViewModel._SessionService?.AnalysisStop());
				LogInformationMessage($"AppOnTrySuspendOrResume AnalysisStop  complete {_instanceTag}", _logSource);
				RemoveDirtyButton();
				LogDebugMessage($"AppOnTrySuspendOrResume isIn Analyze change = complete... {_instanceTag}", _logSource);
			}
			catch (Exception ex)
			{
				LogErrorMessage($"AnalysisViewModel.AppOnTrySuspendOrResume error: {_instanceTag}", ex, _logSource);
			}
		}
    }
}
