/*
 * Handles the analyzer library's callbacks for a running session and offers a few analyzer
 * settings calls. The snap callback publishes each snap result, feeds the real-time CSV report,
 * stops that report once its end date has passed, starts an H2 periodic run when due, and
 * otherwise schedules the next snap, so snapping runs as a loop of start and callback. The beep
 * callback launches the first snap or the H2 data-logger routine. The preference and configuration
 * callbacks store the analyzer's reply in the shared analyzer data and publish whether the update
 * succeeded. Calls to the analyzer use the shared _analysisCts token, and log lines carry the
 * caller name and current stage.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Plugin.Messenger;
using static AASW08_Lib.Core.Communication.CommandConstants;
using AASW08_Lib.Core.K2.Data.Analyzer;
using static AASW08_Lib.Core.LibSessionManager;
using MITEVEX.VCom;
using MITEVEX.VComOverBle;
using EVVARIO.Functions;
using static EVVARIO.Functions.Prefs;
using EVVARIO.Messages;
using Microsoft.Extensions.Logging;
using mitevex.j1grpc.Core;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using static EVVARIO.Functions.MessageErrors;
using static EVVARIO.Functions.MessagePrefsChanged;

namespace EVVARIO.Services
{
	public sealed partial class SessionService: ISessionService
	{
		///<summary>Process the callback at the end of snap cycle to produce extra for next snap/tlq</summary>
		internal void SnapResponseCallback_EXTRA(ExitCode exitCode, AASW08_Lib.Core.Data.Models.H2PeriodicStats h2Stats, AASW08_Lib.Core.Communication.Request rq)
		{
			try
			{
				LogD($"exitCode:{exitCode}");

				// Retrieve App Preference H2PeriodicEnabled Status
				// Don't make an H2Periodic if any H2 Types is enabled and Bypass is not enabled
				var bH2Periodic = PrefProvider.Instance.H2Periodic(AnaSrv?.H2AnyKind == true);

				var endDateExpired = false;
				EVVARIO.Models.H2PeriodicCalculator h2Periodic = null;
				// The end-date check applies only outside periodic mode: once the CSV report runs
				// past EndDate it stops, and the expiry flag travels with this snap's message.
				if ( ! bH2Periodic)
				{
					try
					{
						if (_reportSettings?.EndDate is DateTime endDate)
						{
							if (CsvRealTime && DateTime.Now > endDate)
							{
								_realTimeReport?.StopCsv();
								endDateExpired = true;
								LogW($"(H2Periodic_Report) Deactivate CSV real-time report, DateEnd expired: {endDate}");
								// Stop Deactivate ReportCsv
								_messenger.Publish(new MessageErrors(this,
															e_ErrorStage      .SessionService,
															e_ErrorLevel      .Info,
															LanguageManager.Instance[242]/* Session is completed */ + " " +
															Environment.NewLine + _realTimeReport?.CsvReportPath +
															Environment.NewLine + LanguageManager.Instance[3262] /* H2-Periodic CSV real-time report is paused without restart because 'Stop Periodic' is expired */ + ": " + endDate));
							}
						}
					}
					catch (Exception ex)
					{
						LogE($"EndDate check exception", ex);
					}
				}

				string nextTest = "";
				if (bH2Periodic)
				{
					h2Periodic = EVVARIO.Models.H2PeriodicCalculator.Load(_prefs.Get<APP_H2_PERIODIC>(), null);

						// A future start date with CSV on yields a next-test text with the minutes
						// left, otherwise an empty text.
						if (h2Periodic.StartDateEnabled && h2Periodic.StartDate > DateTime.Now && CsvRealTime)
							nextTest = LanguageManager.Instance[1663]/* Next Test will start at: */ + ": " + MITEVEX.Lang.DateTimeUtils.TimeSpanMinutesToString((h2Periodic.StartDate.Value - DateTime.Now).TotalMinutes);
						else nextTest = "";
				}

				if ( exitCode == ExitCode.Success )
				{
					// Only a successful request carrying DataOutput is published; other exit codes
					// go straight to scheduling.
					if (rq?.UserState is AASW08_Lib.Core.Data.Analyzer.DataOutput dataOut)
					{
						_messenger.Publish(new MessageSnapResponse(this, dataOut, endDateExpired, h2Stats, nextTest));

						if (bH2Periodic && h2Stats != null)
						{
							// In periodic mode a row is enqueued once per step change, tagged with
							// the step name.
							if (_h2Step != h2Stats.CurrentStep)
							{
								_h2Step = h2Stats.CurrentStep;
								_realTimeReport.EnqueueRealtimeResponse(dataOut, _h2Step.ToString());
							}
						}

						// If Periodic in CSV Realtime... depending upon Save/NOSave
						if ( bH2Periodic == false ||
							 h2Stats?.SaveToCSV == true && h2Stats != null &&
							 h2Stats.CurrentStep == K2LibSessionManager.H2Steps.Done)
						{
							// Reached outside periodic mode, or in periodic mode with SaveToCSV at
							// the Done step; a pending trigger start in plain H2 mode tags the row
							// with a localized text.
							if (_triggerStart && AnaSrv.H2AnyKind && bH2Periodic == false)
							{
								LogI("_triggerStart = false");
								_realTimeReport?.EnqueueRealtimeResponse(dataOut, LanguageManager.Instance[1657]
																				/* H2-Periodic CSV real-time report is paused without restart because Start Periodic is expired */);
							}
							else
								_realTimeReport?.EnqueueRealtimeResponse(dataOut);
						}
					}
				}

				// ONLY IF Snapping
				if ( Stage == e_SessionStage.Snap )
				{
					// In periodic mode a session that is not a K2LibSessionManager gives null,
					// which is not equal to false, so nothing more happens unless a K2 session has
					// no periodic run active.
					if (bH2Periodic == false || ((AnaSrv.KxSession as K2LibSessionManager)?.H2PeriodicRunning) == false)
					{
						if (bH2Periodic && CsvRealTime)
						{
							// The run starts when none is active and the start date is disabled or
							// already past; a future start date falls through to an ordinary snap.
							if (((AnaSrv.KxSession as K2LibSessionManager)?.H2PeriodicRunning != true &&
								 (h2Periodic.StartDateEnabled == false || (h2Periodic.StartDate != null && h2Periodic.StartDate < DateTime.Now))))
							{
								LogI($"(H2Periodic_Report) Start H2 Periodic with CSV: {_realTimeReport?.CsvReportPath}");

								if (AnaSrv.KxSession is K2LibSessionManager kls)
								{
									// Start H2 Periodic Phase_1 with Save To CSV file
									kls.StartH2Periodic(SnapResponseCallback_EXTRA,
														autoZeroMinutes: h2Periodic.AutoZeroMinutes,
														inputMode: h2Periodic.InputMode,
														autoZeroIntervalSec: h2Periodic.FrequencySec,
														l1Duration: h2Periodic.L1TestLengthMinutes,	l1LeakDuration: (ushort)(h2Periodic.L1L2Clean ? h2Periodic.CleanMinutes : 0), 
														l2Duration: h2Periodic.L2TestLengthMinutes,	l2LeakDuration: h2Periodic.CleanMinutes,
														inactivityTimeoutMin: h2Periodic.PauseMinutes,
														cycleNumber: h2Periodic.Cycles, csvFilePath: _realTimeReport.CsvReportPath);
								}
								// Returns without scheduling a snap, since this method is passed
								// to StartH2Periodic as its callback.
								return;
							}
						}
						// Keeps snap starts about 500 ms apart: a snap of 320 ms waits 180 ms, one
						// of 700 ms waits 0.
						int startNewSnapIn_ms = Math.Max(0, 500 - AnaSrv.SnapElapsedMs);
						// START NEW SNAP
						System.Threading.Tasks.Task.Run(()=>
						{
							LogD($"START NEW SNAP startNewSnapIn_ms={startNewSnapIn_ms}");
							// Stage is read again after the wait because it may change meanwhile;
							// only Snap and FileSnap restart analysis.
							if ( Stage != e_SessionStage.Idle )
							{
								LogD($"startNewSnapIn_ms:{startNewSnapIn_ms}");
								Thread.Sleep(startNewSnapIn_ms);
								switch (Stage)
								{
									case e_SessionStage.Snap:
										LogD(nameof(Stage) + "== e_SessionStage.Snap");
										AnaSrv?.AnalysisStart(nameof(SnapResponseCallback_EXTRA), _analysisCts.Token);
										break;
									case e_SessionStage.FileSnap:
										LogD(nameof(Stage) + " == e_SessionStage.FileSnap");
										AnaSrv?.AnalysisStart(nameof(SnapResponseCallback_EXTRA), _analysisCts.Token);
										break;
									default:
										LogD(nameof(Stage) + $" == default ({(uint)Stage})");
										break;
								}
							}
						});
					}
				}
			}
			catch (Exception ex)
			{
				LogE($"CallBack_EXTRA_EXCEPTION", ex);
			}
		}
		///<summary>Process the callback beep start</summary>
		private void BeepCallback_EXTRA(int beepStatus, bool triggerStart)
		{
			LogD("beepStatus = " + beepStatus);

			// A positive status is a wait in milliseconds before acting.
			if (beepStatus > 0)
				Thread.Sleep(beepStatus);

			// Ignored unless still snapping; an unpaired session drops to Idle.
			if (Stage != e_SessionStage.Snap)
				return;

			if ( ! IsPaired )
			{
				LogE($"BEEP CALLBACK: IsPaired = false");
				Stage = e_SessionStage.Idle;
				return;
			}
			else if (_triggerStart && AnaSrv.H2AnyKind && !triggerStart)
			{
				// A pending trigger start in H2 mode is used once, when this beep does not carry
				// triggerStart: the H2 data-logger routine starts instead of a snap.
				_triggerStart = false;
				LogI($"BEEP CALLBACK: _triggerStart = false, start H2 datalogger PC");

				_beepStatus = 3;

				((K2LibSessionManager)AnaSrv.KxSession).StartH2DataloggerPC(false, OnH2DataloggerPCReady, StopRealTimeReport);
				return;
			}

			AnaSrv.AnalysisStart(nameof(BeepCallback_EXTRA), _analysisCts.Token);
		}
		///<summary>Process the callback update preferences</summary>
		private void UpdatePreferenceCallback1_EXTRA(AASW08_Lib.Core.LibSessionManager.ExitCode exitCode, AASW08_Lib.Core.Communication.Request rq)
		{
			switch (exitCode)
			{
				case ExitCode.Success:
					// The as-cast stores null if UserState holds another type; the message is
					// published on success and failure alike.
					AASW08_Lib.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData.InfoService = rq.UserState as AASW08_Lib.Core.Data.Analyzer.InfoService;
					break;

				default:
					break;
			}
			_messenger.Publish(new MessagePrefsChanged(this, exitCode == ExitCode.Success
																	? EVVARIO.Functions.MessagePrefsChanged.e_PrefStatus.Completed
																	: EVVARIO.Functions.MessagePrefsChanged.e_PrefStatus.OnError, LanguageManager.Instance[1358]/* Preferences updated */));
		}
		///<summary>Process the callback update configuration</summary>
		private void UpdatePreferenceCallback2_EXTRA(AASW08_Lib.Core.LibSessionManager.ExitCode exitCode, AASW08_Lib.Core.Communication.Request rq)
		{
			switch (exitCode)
			{
				case ExitCode.Success:
					AASW08_Lib.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData.Configuration4 = rq.UserState as AASW08_Lib.Core.Data.Analyzer.Configuration4;
					// Success publishes nothing here and moves on to the calibration
					// configuration; only failure publishes, always as OnError.
					UpdateConfiguration6(_h2Configuration);
					break;

				default:
					_messenger.Publish(new MessagePrefsChanged(this, exitCode == ExitCode.Success
																	? EVVARIO.Functions.MessagePrefsChanged.e_PrefStatus.Completed
																	: EVVARIO.Functions.MessagePrefsChanged.e_PrefStatus.OnError, LanguageManager.Instance[2169]/* Configuration updated */));
					break;
			}
		}
		
		private void Configuration6Callback_EXTRA(AASW08_Lib.Core.LibSessionManager.ExitCode exitCode, AASW08_Lib.Core.Communication.Request rq)
		{
			switch (exitCode)
			{
				case ExitCode.Success:
					// Same pattern as the preferences callback: store on success, publish either
					// way.
					AASW08_Lib.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData.Configuration6 = rq.UserState as AASW08_Lib.Core.Data.Analyzer.Configuration6;
					break;

				default:
					break;
			}
			_messenger.Publish(
				new MessagePrefsChanged(
					this,
					exitCode == ExitCode.Success
						? EVVARIO.Functions.MessagePrefsChanged.e_PrefStatus.Completed
						: EVVARIO.Functions.MessagePrefsChanged.e_PrefStatus.OnError,
					LanguageManager.Instance[1356]/* Calibration configuration updated */
				)
			);
		}

		private async Task<bool> EXTRA_ThenPerform( bool bypassExtra, bool readOnly )
		{
			return false;
		}


		#region Accessories
		/// <summary>
		/// Configure timeout for the operations based on selected communication layer
		/// and if the software is involved
		/// </summary>
		/// <param name="isSoftwareInvolved">
		/// true if the operation will begin with a software download phase
		/// </param>
		/// <returns>Timeout in MS</returns>
		private int OperationTimeMS(bool isSoftwareInvolved,string layerName)
		{
			// A layer connect timeout of 4000 ms gives 7000 when software is involved and 9000
			// otherwise.
			return LayerUtility.ConnectTimeoutMS(LayerUtility.Detect(layerName)) +(isSoftwareInvolved ? 3000 : 5000);
		}

		private bool IsUpdatePossible()
		{
			// analyzer is in app mode
			bool analIsInApp = AnaSrv?.Family == AASW08_Lib.Core.Data.Analyzer.e_AnalyzerType.K2;
            
			// we can proceed only when status is either UpdateAvailable or Ready
			bool updateAvailable = _softwareUpdate?.Status == e_SwUpdateStatus.Available;
			bool updateNotReady = _softwareUpdate?.Status != e_SwUpdateStatus.Ready;

			if(analIsInApp && !updateAvailable && !updateNotReady)
			{
				// we are in app mode and update is not available but ready
				return true;
			}

			// True only for a K2 analyzer whose update status is Available or Ready.
			return (analIsInApp && 
					analIsInApp && 
					(_softwareUpdate?.Status == e_SwUpdateStatus.Available || _softwareUpdate?.Status == e_SwUpdateStatus.Ready)
					);
		}
		#endregion


		public async Task<(bool success, ushort year, byte month, byte day, byte noticeDayBeforeToExpire)> MaintenanceReminderRead()
		{
			// The analyzer keeps the year as an offset from 2000, so 24 becomes 2024; a failed
			// read returns 2000 with zeros, and exceptions reach the caller.
			var reminder = await AnaSrv.MaintenanceReminderRead(_analysisCts.Token);
			if (reminder.Item1)
			{
				return (reminder.Item1, (ushort)(reminder.Item2 + 2000), reminder.Item3,
						reminder.Item4,   reminder.Item5);
			}
			else return (false, 2000, 0, 0, 0);
		}

		public Task<bool> MaintenanceReminderWrite(bool enable, ushort year, byte month, byte day, byte noticeDayBeforeToExpire)
		{
			try
			{
				// Reverse of the read: 2031 is sent as 31; only years 2000 to 2255 fit, others
				// keep the low byte. The catch sees only exceptions thrown before the task is
				// returned.
				return AnaSrv.MaintenanceReminderWrite(enable, (byte)(year - 2000), month, day, noticeDayBeforeToExpire, _analysisCts.Token);
			}
			catch (Exception ex)
			{
				LogE(nameof(MaintenanceReminderWrite) + " exception", ex);
				return Task.FromResult(false);
			}
		}

		public Task<bool> ScontrinoHeaderRead()
		{
			try
			{
				// The service's task is returned unawaited, so a fault inside it reaches the
				// caller rather than this catch.
				return AnaSrv.AnaScontrinoHeadersGet(_analysisCts.Token);
			}
			catch (Exception ex)
			{
				LogE(nameof(ScontrinoHeaderRead) + " exception", ex);
				return Task.FromResult(false);
			}
		}

		public async Task<bool> ScontrinoHeaderWrite(AASW08_Lib.Core.Data.Analyzer.Headers headers)
		{
			if(!await AnaSrv.AnaScontrinoHeadersSet(headers, _analysisCts.Token))
			{
				return false;
			}
			return true;
		}

		#region Logging
		/// <summary>
		/// CallerMemberName fills caller with the calling method's name; each line is prefixed with
		/// it, the instance id and the current stage.
		/// </summary>
		private void LogD(string str, [System.Runtime.CompilerServices.CallerMemberName] string caller = "SESS_D") => Logger.D($"{caller}:{_instanceId}_{Stage}: {str}", nameof(SessionService));
		private void LogI(string str, [System.Runtime.CompilerServices.CallerMemberName] string caller = "SESS_I") => Logger.I($"{caller}:{_instanceId}_{Stage}: {str}", nameof(SessionService));
		private void LogW(string str, [System.Runtime.CompilerServices.CallerMemberName] string caller = "SESS_W") => Logger.W($"{caller}:{_instanceId}_{Stage}: {str}", nameof(SessionService));
		private void LogE(string str, Exception ex = default, [System.Runtime.CompilerServices.CallerMemberName] string caller = "SESS_E") => Logger.E($"{caller}:{_instanceId}_{Stage}: {str}", ex, nameof(SessionService));
		#endregion
	}
}
