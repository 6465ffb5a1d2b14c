/*
 * Wraps AnaSrv calls with the cm_CancelToken token and the Debug logging helpers, turning
 * exceptions into logged default results instead of letting them reach the caller. The fuel
 * download retries itself through cm_FuelRetries, and the remaining wrappers return false, or a
 * zeroed tuple, on failure.
 */
using AASW08_Lib.Core.Utils;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using MITEVEX.Lang.Core;
using System;
using System.Threading.Tasks;

namespace EVVARIO.Services
{
    public sealed partial class SessionService : ISessionService
    {
		#region Fields

		/// <summary>
		/// Same countdown as the public fuel download: a value starts cm_FuelRetries, null
		/// continues it, and each failure decrements it and re-runs without awaiting while more
		/// than zero remain. There is no Busy guard here, and a successful info-service download
		/// also calls Notify.
		/// </summary>
		private async void DownloadAllFuels(int? a_AuxCountdown)
		{
			try
			{
				DebugInfo($"{nameof(DownloadAllFuels)}() - [{cm_FuelRetries}]->[{a_AuxCountdown}]");

				if (a_AuxCountdown.HasValue)
				{
					cm_FuelRetries = a_AuxCountdown.Value;
				}

				cm_Messenger.Publish(new MessageProgress(this, e_ProgressType.Marque, 100, LanguageManager.Instance[42], $""));

				var l_Success = await AnaSrv.AnaDownloadFuelsAll(cm_CancelToken.Token);

				if (!l_Success)
				{
					if (--cm_FuelRetries > 0)
					{
						DebugWarn($"{nameof(DownloadAllFuels)}() - RETRIES left = {cm_FuelRetries}");
						DownloadAllFuels(null);
						return;
					}
				}

				if (cm_PlatformInfo.RuntimePlatform == e_RuntimePlatform.Windows)
				{
					DebugInfo($"{nameof(DownloadAllFuels)}() - !! {AnaSrv?.FuelsValid.Count} !!");

					if (l_Success)
					{
						cm_Messenger.Publish(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Saved, $""));

						var l_Success2 = await DownloadInfoService();

						if (l_Success2) { DebugInfo($"Y: Download Info Service!"); Notify($"Serving"); }
						else            { DebugError($"F: Download Info Service"); }
					}
					else
					{
						// Try to continue without failing out on start-up
						DebugError($"F: Download Fuels");
					}
				}
				else
				{
					cm_Messenger.Publish(new MessagePrefsChanged(this, l_Success ? MessagePrefsChanged.e_PrefStatus.Saved : MessagePrefsChanged.e_PrefStatus.NotSavedNoMemory, $""));
				}
			}
			catch (Exception ex) { DebugError($"{nameof(DownloadAllFuels)}()", ex); }
		}

		private async Task<bool> AnaSensorsValid()
		{
			try
			{
				bool l_ValidFound = await AnaSrv.AnaSensors(cm_CancelToken.Token);
				
				DebugInfo($"{l_ValidFound}");

				return l_ValidFound;
			}
			catch (Exception ex) { DebugError($"{nameof(AnaSensorsValid)}()", ex); }

			// Reached only after an exception, which has already been logged.
			return false;
		}

		private async Task<(bool a_IsMessageRead, ushort a_Year, byte a_Month, byte a_Day, byte a_Hour)> MaintenanceReminderRead()
		{
			try
			{
				var l_LastReminderInfo = await AnaSrv.MaintenanceReminderRead(cm_CancelToken.Token);

				// The year from the analyzer is an offset that gets 2000 added to it and is cast
				// to UInt16; month, day and hour are passed on as read.
				return (l_LastReminderInfo.Item1, (UInt16)(2000 + l_LastReminderInfo.Item2), l_LastReminderInfo.Item3, l_LastReminderInfo.Item4, l_LastReminderInfo.Item5);
			}
			catch (Exception ex) { DebugError($"{nameof(MaintenanceReminderRead)}()", ex); }

			// All zeros with a false flag mark a failed read, so callers should check the flag
			// before using the date parts.
			return (false, 0, 0, 0, 0);
		}

		private async Task<bool> AnaJ1TripExists(TabCustomer a_TabCustomer)
		{
			try
			{
				// Asks whether J1 memories exist for the given customer; any exception is logged
				// and counts as none.
				return await AnaSrv.AnaJ1MemoriesExists(a_TabCustomer, cm_CancelToken.Token);
			}
			catch (Exception ex) { DebugError($"{nameof(AnaJ1TripExists)}() - [Error]", ex); }

			return false;
		}

		#endregion Fields
	}
}
