/*
 * Shows the analyzer's sensors and lets the user edit one or change which ones are enabled.
 * LoadData fills the Sensors collection when the view model initializes and again when the session
 * reaches the Pinging stage. J1 sessions take the J1 sensors from the session service. Other
 * sessions take the analyzer's sensors, give each a 1-based position, and keep those whose bit is
 * set in Configuration0.GasPosition. OnSave turns that bit mask back into a value from the enabled
 * flags, writes it through a copy of Configuration2, then reboots the analyzer and closes the
 * page.
 */
using AASW08_Lib.Core.Data.Analyzer;
using EVVARIO.Functions;
using EVVARIO.Models;
using EVVARIO.Services;
using SW.ACL;
using MITEVEX.J1Comm.Data;
using MITEVEX.Utility.Core;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MITEVEX.Lang.Core;
using System.Runtime.CompilerServices;
using EVVARIO.ViewModels.WPF.H2;
using EVVARIO.Interfaces;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;

namespace EVVARIO.ViewModels.WPF
{
	public class SensorsViewModel : BaseContentViewModel
	{
		private ObservableCollection<SensorLib> _sensors;
		private SensorLib _sensorSelected;

		public SensorsViewModel(ILoggerFactory logP, IUtilInfo util, IMvxMessenger messenger, IPrefService prefs, IUIDialog dialog,
			IMvxNavigationService navigation, IVComService vcomService)
			: base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
		{
			try
			{
				HeaderText = LanguageManager.Instance[150];
				_sensors = new ObservableCollection<SensorLib>();
			}
			catch (Exception ex)
			{
				LogE("Initializing page fails", ex);
			}
		}

		public override Task Initialize()
		{
			LoadData();
			return Task.CompletedTask;
		}

		public override void ViewAppearing()
		{
			try
			{
				base.ViewAppearing();
			}
			catch (Exception ex)
			{
				LogE("Error", ex);
			}
		}

		protected override void SessionChangedBase(MessageSessionStageChanged m)
		{
			base.SessionChangedBase(m);

			try
			{
				if (m.Stage == e_SessionStage.Pinging)
				{
					LoadData();
				}
			}
			catch (Exception ex)
			{
				LogE("Error processing read finished message", ex);
			}
		}

		#region COMMANDs PROPERTIEs

		public ObservableCollection<SensorLib> Sensors => _sensors;

		public SensorLib SensorSelected
		{
			get => _sensorSelected;
			set => SetProperty(ref _sensorSelected, value);
		}

		/// <summary>
		/// Linearization is offered only when the session reports firmware 1.35 or newer.
		/// </summary>
		public bool LinearizationAvailable => _SessionService.FirmwareVersion >= 1.35f;

		public bool K2_OR_H2_Dealer => K2_OR_H2 && LicenseLevelManager.Instance.IsRetailerOrMore;

		/// <summary>
		/// A new command object is created each time the property is read.
		/// </summary>
		public IMvxCommand<SensorLib> EditCommand => new MvxCommand<SensorLib>(OnEditSensor);

		public IMvxAsyncCommand<bool> SaveCommand => new MvxAsyncCommand<bool>(async v => await OnSave(v));

		#endregion

		private void LoadData()
		{
			if (_sensors == null)
			{
				return;
			}
			UISafe(() =>
			{
				_sensors.Clear();

				// J1 mode lists only the items that are J1Sensor instances and skips position and
				// statistics handling.
				if (J1)
				{
					foreach (SensorLib sensor in _SessionService.AnaSrv.Sensors)
					{
						if (!(sensor is J1Sensor))
						{
							continue;
						}

						_sensors.Add(sensor);
					}
				}
				else
				{
					if (AnalyzerDataProvider.AnalyzerData?.Sensors?.Count > 0)
					{
						foreach (SensorLib sensor in AnalyzerDataProvider.AnalyzerData.Sensors)
						{
							if (!(sensor is Sensor s))
							{
								continue;
							}
							// The position comes from the sensor's index in the analyzer list,
							// plus one. OnSave relies on this value to set the same bit again.
							s.SetPositionVolatile((byte)(AnalyzerDataProvider.AnalyzerData.Sensors.IndexOf(s) + 1));

							// The shift binds tighter than the &, so this tests the sensor's
							// single bit. For example, position 3 tests bit value 4: with
							// GasPosition 5 (binary 101), 5 & 4 = 4, so the sensor is kept.
							if ((AnalyzerDataProvider.AnalyzerData.Configuration0.GasPosition & 1 << (s.PositionVolatile1Based - 1)) <= 0)
							{
								continue;
							}

							// Statistics are attached only for retailer-level licenses, and only
							// when SensorStatistics reports success.
							if (LicenseLevelManager.Instance.IsRetailerOrMore && AnalyzerDataProvider.AnalyzerData.SensorStatistics(s, out DataStructs.STATISTIC_MEASURE statistics))
							{
								s.StatististicsVolatile = statistics;
							}

							_sensors.Add(s);
						}
					}
				}
			});

			LogI($"Listing {_sensors.Count} sensors");
		}

		private static void LogI(string s, [CallerMemberName] string caller = "SENSORS_I") => Logger.I($"{caller} > {s}");

		private void LogE(string s, Exception e = null, [CallerMemberName] string caller = "SENSORS_E") => Logger.E($"{caller} > {s}", e);

		private async void OnEditSensor(SensorLib s)
		{
			try
			{
				LogI($"Editing sensor {s?.NameOrDefault}");
				await NavigateTo<H2SensorViewModel, H2SensorEditInfo>(new H2SensorEditInfo(s));
			}
			catch (Exception ex)
			{
				LogE("Error", ex);
				await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702], ex.Message, LanguageManager.Instance[180]));
			}
		}

		private async Task OnSave(bool b)
		{
			try
			{
				Busy = true;
				// Cancelling returns early. The finally block still clears Busy.
				if (!await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], LanguageManager.Instance[3869], LanguageManager.Instance[180], LanguageManager.Instance[3143])))
				{
					return;
				}

				// Edits a copy, so the analyzer data held in memory is not changed before the
				// update succeeds.
				Configuration02 configuration02 = AnalyzerDataProvider.AnalyzerData.Configuration2.Copy();

				ushort gasPosition = 0;
				// Rebuilds the mask from the enabled flags. For example, enabled sensors at
				// positions 1 and 3 give 1 | 4 = 5.
				foreach (Sensor i1Sensor in _sensors.Cast<Sensor>())
				{
					if (i1Sensor.Enabled)
					{
						gasPosition |= (ushort)(1 << (i1Sensor.PositionVolatile1Based - 1));
					}
				}

				configuration02.GasPosition = gasPosition;

				// A failed update is turned into an exception, so it ends in the catch block,
				// which logs it and shows a toast. The reboot is skipped.
				if (!await _SessionService.UpdateRetailer(configuration02, null))
				{
					throw new Exception("Updating the sensor configuration failed");
				}

				// The page closes only after the reboot call has completed.
				await _SessionService.Reboot();
				NavigationService.Close(this);
			}
			catch (Exception ex)
			{
				LogE("Error saving sensors", ex);
				PromptToast(LanguageManager.Instance[3359]);
			}
			finally
			{
				Busy = false;
			}
		}
	}
}
