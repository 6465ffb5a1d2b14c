/*
 * Edits one alarm handed in through Prepare. Every property reads and writes straight through to
 * that Alarm, and the option lists for measures, modes, units and relays are built from the
 * current analyzer data. Changing the measure clears the unit and re-raises the lists and enable
 * flags that depend on it. Save puts the edited alarm into a copy of the analyzer's alarm set,
 * sends it through the session service and closes the view, keeping the save button disabled while
 * this runs.
 */
using AASW08_Lib.Core.Data.Analyzer;
using MvvmCross.Commands;
using MITEVEX.Lang;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using EVVARIO.Interfaces;
using MvvmCross.Plugin.Messenger;
using EVVARIO.Services;
using System;
using MITEVEX.Lang.Core;
using EVVARIO.Models;
using MvvmCross.Navigation;
using MITEVEX.Utility.Core;

namespace EVVARIO.ViewModels.WPF
{
	public class AlarmEditViewModel : BaseContentViewModel<Alarm>
	{
		private Alarm _alarm;

		public AlarmEditViewModel(ILoggerFactory logP,
								  IUtilInfo util,
								  IMvxMessenger messenger,
								  IPrefService prefs,
								  IUIDialog dialog,
								  IMvxNavigationService navigation,
								  IVComService vcomService)
			: base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
		{
			// The button starts enabled, and Save disables it only while it runs.
			_saveButtonEnabled = true;
		}

		public override void Prepare(Alarm alarm)
		{
			// Prepare must run before any property is read, since every property goes through
			// _alarm.
			_alarm = alarm;

			// A measure of 0 means none is chosen, so a new alarm defaults to the entry at index 1
			// of the measure list; that list must then hold at least two entries.
			if (Measure == 0)
				Measure = Measures[1].Enum;
		}

		#region ########## Properties

		public bool EditingEnabled
		{
			get { return Measure != 0; }
		}

		/// <summary>
		/// This is also off when the selected measure's alarm is of the on/off kind.
		/// </summary>
		public bool EditingEnabledKindOnOff
		{
			get { return EditingEnabled && !AnalyzerDataProvider.AnalyzerData.AlarmIsOfKindOnOff(Measure); }
		}

		public byte Measure
		{
			get { return _alarm.Type; }
			set
			{
				_alarm.Type = value;

				RaisePropertyChanged(() => EditingEnabled);
				RaisePropertyChanged(() => EditingEnabledKindOnOff);
				RaisePropertyChanged(() => Modes);
				RaisePropertyChanged(() => Mus);
				// The unit list is rebuilt for the new measure, so the previous unit is cleared to
				// 0 rather than kept.
				Mu = 0;
				RaisePropertyChanged(() => Mu);
			}
		}

		public int Number { get { return _alarm.ID; } set { _alarm.ID = value; } }

		public List<EnumTrans<byte>> Measures
		{
			get { return Alarms.Measures(AnalyzerDataProvider.AnalyzerData); }
		}

		public ALARM_MODE_ENUM Mode { get { return _alarm.Mode; } set { _alarm.Mode = value; } }

		public List<EnumTrans<ALARM_MODE_ENUM>> Modes
		{
			get { return Alarms.Modes(AnalyzerDataProvider.AnalyzerData.AlarmIsOfKindOnOff(Measure)); }
		}

		public decimal ThresholdForHumans { get { return _alarm.ThresholdForHumans; } set { _alarm.ThresholdForHumans = value; } }

		public List<EnumTrans<byte>> Mus
		{
			get { return Alarms.Mus(AnalyzerDataProvider.AnalyzerData, Measure); }
		}

		public byte Mu { get { return _alarm.Unit; } set { _alarm.Unit = value; } }

		public RELAY_ENUM Relay { get { return _alarm.VolatileRelay; } set { _alarm.VolatileRelay = value; } }

		public List<EnumTrans<RELAY_ENUM>> Relays { get { return Alarms.RelaysCombo; } }

		public string RelayString
		{
			get
			{
				Logger.E(string.Format("Alarm {0} {1}: relay {2} -> {3}", _alarm.ID, _alarm.TypeS, Relay, Relays[(int)Relay].Trans), null);
				// The relay's numeric value indexes RelaysCombo directly, so the list order must
				// match the enum, with RELAY_2 at index (int)RELAY_2.
				return Relays[(int)Relay].Trans;
			}
		}

		/// <summary>
		/// Falls ein RELAY 3 od. 4 angewählt wird, soll ein Fehler beim Hersteller auftreten.
		/// Darum hier auch die Relais 3 u. 4 ausgeblendet werden, falls die Gasleiten-Umschaltung im Hersteller gewählt wird.
		/// Siehe cfgy.cfgk2.gas_switching.ein_23_4 und chk_changeover.
		/// </summary>
		public bool GasSwitchOnHide34
		{
			get
			{
				// Only NONE, RELAY_2 and RELAY_3 check the gas line mode, and they return true
				// when the configuration has a mode other than GAS_LINE_OFF; missing analyzer data
				// or configuration gives false.
				switch (Relay)
				{
					case RELAY_ENUM.NONE:
					case RELAY_ENUM.RELAY_2:
					case RELAY_ENUM.RELAY_3:
						var gasLineSwitchMode = AnalyzerDataProvider.AnalyzerData?.Configuration4K2?.GasLineSwitchMode;

						return gasLineSwitchMode != null && gasLineSwitchMode != AASW08_Lib.Core.Data.Analyzer.GAS_LINE_ENUM.GAS_LINE_OFF;

					default:
						return false;
				}
			}
		}

		public bool RelayShow
		{
			get
			{
				// Alarm 4 shows its relay whenever H20020 is set, and alarms above 4 never do. For
				// alarms 1 to 4, H20010 or H20021 must hold and gas switching must not hide the
				// relay: alarm 3 with H20010 and gas line off is shown.
				if (Number == 4 && H20020)
					return true;

				if (Number > 4)
					return false;

				if (H20010 || H20021)
					return !GasSwitchOnHide34;

				return false;
			}
		}

		private bool _saveButtonEnabled;
		public bool SaveButtonEnabled
		{
			get { return _saveButtonEnabled; }
			set { SetProperty(ref _saveButtonEnabled, value); }
		}

		#endregion  ########## Properties


		#region ########## Commands

		public IMvxCommand SaveCommand => new MvxCommand(Save);

		private async void Save()
		{
			try
			{
				SaveButtonEnabled = false;

				// An unchanged alarm just closes the view, with no update sent.
				if (_alarm.IsChanged)
				{
					var alarmsOld = AnalyzerDataProvider.AnalyzerData.AlarmsToList;
					// The entry with the matching ID is replaced, and then a copy of the whole
					// alarm set is renumbered from the list and sent. On success the change flag
					// is reset and the view closes.
					for (int i = 0; i < alarmsOld.Count; i++)
					{
						if (alarmsOld[i].ID == _alarm.ID)
						{
							alarmsOld[i] = _alarm;
							var ad = AnalyzerDataProvider.AnalyzerData.Alarms.Copy();
							ad.NumberSet(alarmsOld);

							var ok = await _SessionService.UpdateAlarms(ad);
							if (ok)
							{
								_alarm.ResetIsChanged();
								await NavigationService.Close(this);
								return;
							}
						}
					}

					// This point is reached when no entry matches the ID or the update reports
					// failure; the alert is shown and the view still closes, with the alarm left
					// marked as changed.
					alarmsOld = null;

					await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[LangCore.TOAST_CAP_ACTION_ERROR], LanguageManager.Instance[61], LanguageManager.Instance[LangCore.BTN_CLOSE], false));
					await NavigationService.Close(this);
				}
				else
					await NavigationService.Close(this);
			}
			catch (Exception ex)
			{
				// An exception shows its message but leaves the view open, and the finally block
				// re-enables the button.
				await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[LangCore.TOAST_CAP_ACTION_ERROR], ex.Message, LanguageManager.Instance[LangCore.BTN_CLOSE], false));
			}
			finally
			{
				SaveButtonEnabled = true;
			}
		}

		#endregion ########## Commands

	}
}
