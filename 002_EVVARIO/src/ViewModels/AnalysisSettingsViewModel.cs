/*
 * Settings screen view model for the analyzer's data-logger mode, interval, time unit, samples,
 * fuel, operator, engine efficiency and periodic-cycle parameters. ViewAppeared loads these from
 * the session's analyzer service, preferences and analyzer data. ViewDisappearing then sends them
 * back as one AnalyzerConfiguration through SaveSettings. Each setter that changes a value calls
 * IsForceChanged, which rebuilds IsChanged by comparing the edited values with the stored ones.
 * IsChanged publishes MessageSettingsChanged whenever it flips. Fuels and operators are refilled
 * by the MessagePrefsChanged handler, and periodic values live in an
 * AnalysisSettingsPeriodicCalculator whose values and limits are re-raised together by
 * UpdatePeriodicCalculator.
 */
using AASW08_Lib.Core.Data.Analyzer;
using static AASW08_Lib.Core.Data.Analyzer.DataStructs;
using AASW08_Lib.Core.Data.Models;
using AASW08_Lib.Core.Utils;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Services;
using EVVARIO.ViewModels.WPF;
using EVVARIO.ViewModels.WPF.H2;
using EVVARIO.ViewModels.WPF.K0;
using EVVARIO.ViewModels.WPF.K2;
using EVVARIO.ViewModels.WPF.K6;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using J1 = EVVARIO.ViewModels.WPF.J1;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace EVVARIO.ViewModels
{
	public class AnalysisSettingsViewModel : BaseContentViewModel
	{
		#region Fields
		/// <summary>
		/// -1 means no operator. ViewAppeared and the OperatorsUpdated handler fall back to it when
		/// the current index is missing or out of range, and SaveSettings then sends a null
		/// Operator.
		/// </summary>
		private int _OperatorSelected = -1;
		/// <summary>
		/// These two flags are kept as complements by their setters. ViewAppeared loads them
		/// straight from the textual-analysis preference, without raising change notifications.
		/// </summary>
		private bool _AnalysisValueData;
		private bool _AnalysisGraphData;
		private readonly ObservableCollection<FuelLib> _Fuels;
		private FuelLib _FuelSelected;
		private ushort _DataLoggerInterval;
		private UNIT_TIME_ENUM _DataLoggerTimeUnit;
		private ushort _DataLoggerSamples;
		/// <summary>
		/// Appearing is set in ViewAppearing and cleared in ViewDisappearing and ViewDisappeared.
		/// Appeared is set only once ViewAppeared has found an analyzer service.
		/// </summary>
		public bool Appeared = false;
		public bool Appearing = false;
		private List<MITEVEX.Lang.EnumTrans<UNIT_TIME_ENUM>> _TimeUnits = Globalization.TimeUnits;
		/// <summary>
		/// 1 acts as the neutral value. ViewAppeared resets to it on every appearance, and
		/// SaveSettings sends an efficiency only when the value differs from 1.
		/// </summary>
		private decimal _EngineEfficiency = 1;
		private List<EnumTransDL> _AnalysisModes;
		private EnumTransDL _AnalysisMode;
		private EnumTransDL _H2AnalysisMode;
		/// <summary>
		/// Stays null until ViewAppeared finds a K2 configuration or AnalysisMode switches to
		/// PERIODIC. While null, every Periodic* getter returns its fallback and every Periodic*
		/// setter only re-raises notifications.
		/// </summary>
		private AnalysisSettingsPeriodicCalculator _PeriodicCalculator;
		private ObservableCollection<Operator> _Operators;
		#endregion

		#region Constructor
		/// <summary>
		/// The fuel collection is created once here and later only cleared and refilled, so
		/// bindings keep the same instance. The H2 mode list is also fixed for the lifetime of the
		/// object.
		/// </summary>
		public AnalysisSettingsViewModel(ILoggerFactory logP, IUtilInfo util, IMvxNavigationService navigation, IMvxMessenger messenger, IPrefService prefs, IUIDialog dialog, IVComService vcomService) : base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
		{
			this.HeaderText = LanguageManager.Instance[3102];
			this.FooterVisibled = false;
			Appeared = false;
			Appearing = false;
			H2AnalysisModes = Constants.DataLoggerModesForH2();
			this.LogI(nameof(H2AnalysisModes) + ": " + string.Join(",", H2AnalysisModes));
			_Fuels = new ObservableCollection<FuelLib>();
			this.LogI($"{nameof(Fuels)} initialized");
		}
		#endregion

		#region Overrides
		/// <summary>
		/// The prefs-changed subscription is keyed by ToString() and delivered on the main thread.
		/// Its handler fills the fuel and operator lists and clears Busy.
		/// </summary>
		public override void ViewAppearing()
		{
			try
			{
				Appearing = true;
				base.ViewAppearing();
				// SUBSCRIPTION ON MAIN THREAD
				this.SubscribeOnMainThread<MessagePrefsChanged>(m_MessagePrefsChanged, ToString());
			}
			catch(Exception e)
			{
				this.LogE($"[{nameof(ViewAppearing)}]:{e.Message}", e);
			}
		}

		/// <summary>
		/// Lets a caller rerun ViewAppeared directly, logging the caller name and some session
		/// state first.
		/// </summary>
		public void ViewAppearedForce(string by)
		{
			try
			{
				this.LogI($"{by}: S: {_SessionService?.AnaSrv?.FuelsValid?.Count}, A: {Appeared}, H2: {H20020}, {H20010}, {H20021}");
				ViewAppeared();
			}
			catch(Exception ex)
			{
				this.LogE($"[{nameof(ViewAppeared)}]:{ex.Message}", ex);
			}
		}

		/// <summary>
		/// Async void, so every failure must be caught inside. The order matters: modes are loaded
		/// before the saved mode is matched, logger values before the platform unit override, and
		/// fuels last because they may arrive later by message.
		/// </summary>
		public override async void ViewAppeared()
		{
			try
			{
				// Without an analyzer service nothing can be loaded, so Appeared stays false.
				if(BaseContentViewModel._SessionService?.AnaSrv == null)
				{
					this.LogE($"[{nameof(BaseContentViewModel._SessionService.AnaSrv) + " NULL"}]");
					return;
				}
				Appeared = true;

				base.ViewAppeared();

				// ANALYSIS MODES
				AnalysisModes = Constants.DataLoggerModesForApps(_UtilInfo.RuntimePlatform == e_RuntimePlatform.Windows, _SessionService.AnaSrv.Family);
				this.LogI($"{nameof(AnalysisModes)}: " + string.Join(",", AnalysisModes));
				// UNSTORE PREFERENCE CHANGE
				IsChanged = false;
				this.LogI($"{nameof(Fuels)}: {_SessionService.AnaSrv.FuelCurrent?.Name}, {_SessionService.AnaSrv.FuelsValid?.Count}");

				// SELECT LAST ANALYSIS MODE
				foreach(EnumTransDL analysisMode in AnalysisModes)
				{
					// DEBUG
					this.LogI($"{nameof(analysisMode)}.{nameof(analysisMode.Enum)}={analysisMode.Enum}; {nameof(analysisMode)}.{nameof(analysisMode.PcMode)}={analysisMode.PcMode}; {nameof(analysisMode)}.{nameof(analysisMode.Trans)}={analysisMode.Trans}, {nameof(_SessionService)}.{nameof(AnalyzerService)}.{nameof(AnalyzerService.DataLoggerMode)}={_SessionService.AnaSrv.DataLoggerMode}, Prefs.{nameof(Prefs.APP_DATALOGGER_PC)}={_Prefs.Get<Prefs.APP_DATALOGGER_PC>(false)}");
					// COINCIDENCE WITH APP MODE
					if (analysisMode.Enum == _SessionService.AnaSrv.DataLoggerMode && analysisMode.PcMode == _Prefs.Get<Prefs.APP_DATALOGGER_PC>(false))
					{
						this.LogI($"{nameof(analysisMode)}: " + analysisMode);
						// Written to the field, so the defaults applied by the AnalysisMode setter
						// are skipped. If several entries match, the last one wins, and the field
						// is not cleared beforehand, so a mode from an earlier appearance survives
						// when nothing matches.
						_AnalysisMode = analysisMode;
					}

				}

				if (_AnalysisMode == null)
				{
					// Goes through the setter, so the mode's defaults are applied and IsChanged is
					// recomputed. For example, manual or datalogger gives 120 SEC and 3 samples.
					// An empty AnalysisModes list throws here, and the catch skips the rest of the
					// method.
					AnalysisMode = AnalysisModes[0];
					this.LogE($"{nameof(AnalysisMode)} NULL. New reading of {nameof(AnalysisModes)} Pos:0: {AnalysisMode}");
				}

				//KX
				if (!H2AnyKind)
				{
					// Setters clamp on the way in, so a stored interval of 0 becomes 1. The unit
					// is assigned after the interval because the unit setter re-applies the
					// interval and clamps it against the new unit's maximum.
					DataLoggerInterval = BaseContentViewModel._SessionService.AnaSrv.DataLoggerInterval;
					DataLoggerTimeUnit = BaseContentViewModel._SessionService.AnaSrv.DataLoggerIntervalUnit;
					DataLoggerSamples = BaseContentViewModel._SessionService.AnaSrv.DataLoggerSamples;
				}
				// Fields are written directly with no change check. The graph flag is simply the
				// complement of the textual preference.
				_AnalysisValueData = _Prefs.Get<Prefs.APP_ANALYSIS_TEXTUAL>(true);
				_AnalysisGraphData = !AnalysisValueData;

				// K2
				_EngineEfficiency = 1;
				if(AnalyzerDataProvider.AnalyzerData?.Configuration4K2 != null)
				{
					// Seeds the calculator with the analyzer's stored periodic values. Autozero
					// and autoclean times are integer-divided by 60 before the ushort cast, so 150
					// becomes 2.
					_PeriodicCalculator = new AnalysisSettingsPeriodicCalculator(
						AnalyzerDataProvider.AnalyzerData.DataLoggerSamples,
						AnalyzerDataProvider.AnalyzerData.DataLoggerInterval,
						AnalyzerDataProvider.AnalyzerData.DataLoggerIntervalUnit,
						AnalyzerDataProvider.AnalyzerData.Configuration4K2.DataloggerNumberCycles,
						AnalyzerDataProvider.AnalyzerData.Configuration4K2.DataloggerPeriodCycles,
						AnalyzerDataProvider.AnalyzerData.Configuration4K2.DataloggerUnitCycles,
						AnalyzerDataProvider.AnalyzerData.Configuration4K2.DataloggerNumberRepeat,
						(ushort)(AnalyzerDataProvider.AnalyzerData.Configuration4K2.DataloggerAutozeroTime / 60), // AutozeroTime
						(ushort)(AnalyzerDataProvider.AnalyzerData.Configuration4K2.DataloggerAutocleanTime / 60), // CleanTime
						AnalyzerDataProvider.AnalyzerData.Configuration4K2.DataloggerStart // bool
					);
					// Assigned through the setter, so IsChanged is recomputed against the same
					// analyzer value.
					EngineEfficiency = AnalyzerDataProvider.AnalyzerData.Configuration5.EngineEfficiency;
				}

				// A missing operator list becomes an empty collection, so later counting never
				// sees null.
				_Operators = new ObservableCollection<Operator>(BaseContentViewModel._SessionService.AnaSrv?.Operators ?? new List<Operator>());
				// Only a non-null byte index inside the list is kept. With 3 operators, index 3
				// falls back to -1.
				if (BaseContentViewModel._SessionService.AnaSrv.OperatorCurrentIndex is byte operatorCurrentIndex && operatorCurrentIndex < (_Operators?.ToList().Count ?? -1))
				{
					_OperatorSelected = operatorCurrentIndex;
				}
				else
				{
					_OperatorSelected = -1;
				}

				// Off Windows only seconds are used. The unit setter re-clamps the interval
				// against MaximumInterval, which is 240 there, so 300 becomes 240.
				if (_UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows)
				{
					DataLoggerTimeUnit = UNIT_TIME_ENUM.SEC;
				}
				if (H2AnyKind)
				{
					// H2 analyzers always store the PC data-logger preference as true.
					_Prefs.Set<Prefs.APP_DATALOGGER_PC>(true);
					int i = _Prefs.Get<Prefs.APP_H2_DATALOGGER_MODE>(0);
					// Picks the mode whose position equals the stored index. An out-of-range index
					// matches nothing and leaves H2AnalysisMode as it was.
					for (int ih2 = 0; ih2 < H2AnalysisModes.Count; ih2++)
					{
						if (i == ih2)
						{
							H2AnalysisMode = H2AnalysisModes[ih2];
						}
					}
					//NO DOWNLOADED, OR WRONG
					if (H2AnalysisMode == null)
					{
						// Falls back to the first H2 mode only when no mode has ever been set.
						H2AnalysisMode = H2AnalysisModes[0];
					}
				}

				//DOWNLOAD FUELS
				if (BaseContentViewModel._SessionService.AnaSrv.FuelsValid?.Count > 1)
				{
					Busy = false;
					m_MessagePrefsChanged(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.FuelsLoaded, $"{nameof(BaseContentViewModel._SessionService.AnaSrv.FuelsValid)} first load"));
					_Messenger.Publish(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.FuelsLoaded, $"{nameof(BaseContentViewModel._SessionService.AnaSrv.FuelsValid)} first load"));
				}
				else
				{
					// Busy makes SaveSettings skip saving until a MessagePrefsChanged arrives,
					// because the handler clears Busy in its FuelsLoaded branch and its fallback
					// branch.
					Busy = true;
					_Messenger.Publish(new MessageSettingsSaving(this, $"{nameof(BaseContentViewModel._SessionService.DownloadAllFuels)}"));
					BaseContentViewModel._SessionService.DownloadAllFuels(4);
				}
				// Raises every property because many fields above were written directly, bypassing
				// change notifications.
				await RaiseAllPropertiesChanged();
			}
			catch(Exception ex)
			{
				this.LogE($"[{nameof(ViewAppeared)}]:{ex.Message}", ex);
			}
		}

		public override void ViewDisappearing()
		{
			try
			{
				base.ViewDisappearing();
				// STORING SETTINGS
				SaveSettings(nameof(ViewDisappearing));
				Appearing = false;
			}
			catch (Exception e)
			{
				this.LogE($"[{nameof(ViewDisappearing)}]:{e.Message}", e);
			}
		}

		public override void ViewDisappeared()
		{
			try
			{
				base.ViewDisappeared();
				Appearing = false;
				Appeared = false;
			}
			catch (Exception e)
			{
				this.LogE($"[{nameof(ViewDisappeared)}]:{e.Message}", e);
			}
		}

		#endregion

		#region Properties

		public ushort MinimumInterval => 1;

		/// <summary>
		/// On Windows the limit comes from the analyzer service for the current unit, or
		/// ushort.MaxValue without a service. Other platforms use a fixed 240.
		/// </summary>
		public ushort MaximumInterval => _UtilInfo.RuntimePlatform == e_RuntimePlatform.Windows ? _SessionService?.AnaSrv?.DataLoggerIntervalMax(DataLoggerTimeUnit) ?? ushort.MaxValue : (ushort)240;

		public ushort MinimumSamples => 1;

		public ushort MaximumSamples => _SessionService?.AnaSrv?.DataLoggerSamplesMax ?? ushort.MaxValue;

		public List<EnumTransDL> H2AnalysisModes { get; private set; }
		
		public EnumTransDL H2AnalysisMode
		{
			// The getter returns the stored field; the setter ignores null.
			get => _H2AnalysisMode;
			set
			{
				if(value == null)
				{
					return;
				}
				if(SetProperty(ref _H2AnalysisMode, value, nameof(H2AnalysisMode)))
				{
					// The preference holds the list position, and it is written only when the
					// position differs from the stored one.
					if (H2AnalysisModes.IndexOf(value) != _Prefs.Get<Prefs.APP_H2_DATALOGGER_MODE>(0))
					{
						this.LogI($"{nameof(H2AnalysisModes)}: " + H2AnalysisModes.IndexOf(value) + ": " + value?.Enum + ": " + value?.Trans);
						_Prefs.Set<Prefs.APP_H2_DATALOGGER_MODE>(H2AnalysisModes.IndexOf(value));
					}
					RaisePropertyChanged(() => H2PeriodicSelected);
					// This view model's own handler also receives this message while subscribed,
					// and its fallback branch clears Busy.
					_Messenger.Publish(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.JustRefresh, "H2AnalysisMode changed"));
				}
			}
		}

		public bool H2PeriodicSelected => H2AnalysisMode?.Enum == e_DataLoggerModesU.PERIODIC;

		public List<EnumTransDL> AnalysisModes
		{
			get => _AnalysisModes;
			private set => SetProperty(ref _AnalysisModes, value, nameof(AnalysisModes));
		}

		public EnumTransDL AnalysisMode
		{
			// The getter returns the stored field; the setter ignores null.
			get => _AnalysisMode;
			set
			{
				if (value == null)
				{
					return;
				}
				if (SetProperty(ref _AnalysisMode, value, nameof(AnalysisMode)))
				{
					// Each change applies fresh defaults. Manual and datalogger reset to 120 SEC
					// and 3 samples. PERIODIC replaces any loaded calculator with fixed values.
					// Other modes keep their current values.
					switch (_AnalysisMode.Enum)
					{
						case e_DataLoggerModesU.DATA_LOGGER_MANUAL:
						case e_DataLoggerModesU.DATA_LOGGER_DATALOGGER:
							DataLoggerInterval = 120;
							DataLoggerTimeUnit = UNIT_TIME_ENUM.SEC;
							DataLoggerSamples = 3;
							break;
						case e_DataLoggerModesU.PERIODIC:
							// By position these match the ViewAppeared call: 3 samples every 120
							// SEC, 10 cycles with a 600 SEC period, 1 repeat, autozero and clean
							// of 3, and a new DATE as the start argument.
							_PeriodicCalculator = new AnalysisSettingsPeriodicCalculator(
								3,
								120,
								UNIT_TIME_ENUM.SEC,
								10,
								600,
								UNIT_TIME_ENUM.SEC,
								1,
								3,
								3,
								new DATE()
							);
							UpdatePeriodicCalculator();
							break;
						default:
							break;
					}
					IsForceChanged(nameof(AnalysisMode));
					RaisePropertyChanged(() => PanelTimesEnable);
					RaisePropertyChanged(() => SettingsSectionTitle);
					RaisePropertyChanged(() => AnalysisModeMobileManual);
					RaisePropertyChanged(() => AnalysisModeMobileAutomatic);
					RaisePropertyChanged(() => AnalysisModePeriodic);
					RaisePropertyChanged(() => AnalysisModePeriodicShow);
					RaisePropertyChanged(() => AnalysisModeAutoShow);
				}
			}
		}

		public bool AnalysisModeMobileAutomatic
		{
			// The manual and automatic pair works like radio buttons over the first two list
			// entries and needs at least two modes. Entries are compared by Enum only, so modes
			// that differ only in PcMode count as selected. Setting false does nothing.
			get => (AnalysisModes?.Count > 1) && (AnalysisMode?.Enum == AnalysisModes?[1].Enum);
			set
			{
				if ((AnalysisModes?.Count > 1) && value && AnalysisMode?.Enum != AnalysisModes?[1].Enum)
				{
					AnalysisMode = AnalysisModes?[1];
				}
			}
		}

		public bool AnalysisModeMobileManual
		{
			get => (AnalysisModes?.Count > 1) && (AnalysisMode?.Enum == AnalysisModes?[0].Enum);
			set
			{
				if ((AnalysisModes?.Count > 1) && value && AnalysisMode?.Enum != AnalysisModes?[0].Enum)
				{
					AnalysisMode = AnalysisModes?[0];
				}
			}
		}

		public bool AnalysisModePeriodic => AnalysisMode?.Enum == e_DataLoggerModesU.PERIODIC;

		public bool AnalysisModePeriodicShow => !H2AnyKind && AnalysisModePeriodic;

		public bool AnalysisModeAutoShow => !H2AnyKind && !AnalysisModePeriodic;

		/// <summary>
		/// Time fields are editable only for an operable mode that is neither SNAPSHOT nor FIND_MAX
		/// and is not a PC mode. A null mode gives false.
		/// </summary>
		public bool PanelTimesEnable => (AnalysisMode?.Operable ?? false) && AnalysisMode?.Enum != e_DataLoggerModesU.SNAPSHOT && AnalysisMode?.Enum != e_DataLoggerModesU.FIND_MAX && !(AnalysisMode?.PcMode ?? true);

		public string SettingsSectionTitle => _AnalysisMode?.Enum == e_DataLoggerModesU.SNAPSHOT || _AnalysisMode?.Enum == e_DataLoggerModesU.DATA_LOGGER_MANUAL ? LanguageManager.Instance[3147] : LanguageManager.Instance[3257];

		public bool AnalysisValueData
		{
			get => _AnalysisValueData; 
			set
			{
				// Setting either flag also writes the other's field and raises its notification,
				// so after a setter the two never agree.
				if(SetProperty(ref _AnalysisValueData, value, nameof(AnalysisValueData)))
				{
					_AnalysisGraphData = !_AnalysisValueData;
					RaisePropertyChanged(() => AnalysisGraphData);
					IsForceChanged($"{nameof(AnalysisValueData)}:{AnalysisValueData}");
				}
			}
		}

		public bool AnalysisGraphData
		{
			get => _AnalysisGraphData;
			set
			{
				if(SetProperty(ref _AnalysisGraphData, value, nameof(AnalysisGraphData)))
				{
					_AnalysisValueData = !_AnalysisGraphData;
					RaisePropertyChanged(() => AnalysisValueData);
					IsForceChanged(nameof(AnalysisGraphData));
				}
			}
		}

		public string FuelHeaderText => LanguageManager.Instance[264];

		public ObservableCollection<FuelLib> Fuels => _Fuels;

		public FuelLib FuelSelected
		{
			get => _FuelSelected;
			set
			{
				// IsForceChanged compares this value with the analyzer service's current fuel.
				// Null is accepted.
				if(SetProperty(ref _FuelSelected, value, nameof(FuelSelected)))
				{
					//Checked on Save selected
					IsForceChanged(nameof(FuelSelected));
				}
			}
		}

		public ushort DataLoggerInterval
		{
			get => _DataLoggerInterval;
			set
			{
				// Values are clamped into [MinimumInterval, MaximumInterval]; off Windows 500
				// becomes 240. The string property is raised even when nothing changed, so an edit
				// box shows the clamped value again.
				if(value < MinimumInterval)
				{
					value = MinimumInterval;
				}
				if(value > MaximumInterval)
				{
					value = MaximumInterval;
				}
				if(SetProperty(ref _DataLoggerInterval, value, nameof(DataLoggerInterval)))
				{
					IsForceChanged(nameof(DataLoggerInterval));
				}
				RaisePropertyChanged(() => DataLoggerIntervalString);
			}
		}
		public string DataLoggerIntervalString => DataLoggerInterval.ToString();

		public List<MITEVEX.Lang.EnumTrans<UNIT_TIME_ENUM>> TimeUnits => _TimeUnits;

		public UNIT_TIME_ENUM DataLoggerTimeUnit
		{
			get => _DataLoggerTimeUnit;
			set
			{
				if(SetProperty(ref _DataLoggerTimeUnit, value, nameof(DataLoggerTimeUnit)))
				{
					IsForceChanged(nameof(DataLoggerTimeUnit));
				}
				// The interval is assigned to itself below so that its clamp runs against the new
				// unit's maximum.
				RaisePropertyChanged(() => MinimumInterval);
				RaisePropertyChanged(() => MaximumInterval);
				// INTERVAL ON RESET
				DataLoggerInterval = DataLoggerInterval;
			}
		}
		public ushort DataLoggerSamples
		{
			get => _DataLoggerSamples;
			set
			{
				// Values are clamped into [MinimumSamples, MaximumSamples]. A missing analyzer
				// service allows up to ushort.MaxValue.
				if(value < MinimumSamples)
				{
					value = MinimumSamples;
				}
				if(value > MaximumSamples)
				{
					value = MaximumSamples;
				}
				if(SetProperty(ref _DataLoggerSamples, value, nameof(DataLoggerSamples)))
				{
					IsForceChanged(nameof(DataLoggerSamples));
				}
				RaisePropertyChanged(() => DataLoggerSamplesString);
			}
		}
		public string DataLoggerSamplesString => DataLoggerSamples.ToString();

		//K2
		public ushort PeriodicSamples
		{
			// Periodic properties pass straight through to the calculator. Without a calculator,
			// getters return fallbacks and setters only re-raise every periodic property through
			// UpdatePeriodicCalculator.
			get => _PeriodicCalculator?.Samples ?? MinimumSamples;
			set
			{
				if(_PeriodicCalculator is AnalysisSettingsPeriodicCalculator calculator)
				{
					calculator.Samples = value;
				}
				UpdatePeriodicCalculator();
			}
		}
		public ushort MaximumPeriodicSamples => _PeriodicCalculator?.MaxSamples ?? ushort.MaxValue;

		public ushort PeriodicSampleInterval
		{
			// The interval is reported in its own unit, converted through DurationConv.
			get => _PeriodicCalculator?.SampleInterval.DurationConv(PeriodicTimeUnit) ?? MinimumInterval;
			set
			{
				_PeriodicCalculator?.SampleIntervalSetInterval(value);
				UpdatePeriodicCalculator();
			}
		}
		public UNIT_TIME_ENUM PeriodicTimeUnit
		{
			get => _PeriodicCalculator?.SampleInterval.MU ?? UNIT_TIME_ENUM.SEC;
			set
			{
				_PeriodicCalculator?.SampleIntervalSetMU(value);
				UpdatePeriodicCalculator();
			}
		}
		public ushort MaximumPeriodicSampleInterval => _PeriodicCalculator?.MaxSampleInterval.DurationConv(PeriodicTimeUnit) ?? ushort.MaxValue;

		public ushort PeriodicCycles
		{
			get => _PeriodicCalculator?.Cycles ?? MinimumSamples;
			set
			{
				if(_PeriodicCalculator is AnalysisSettingsPeriodicCalculator calculator)
				{
					calculator.Cycles = value;
				}
				UpdatePeriodicCalculator();
			}
		}
		public ushort MaximumCycles => _PeriodicCalculator?.MaxCycles ?? ushort.MaxValue;

		public ushort PeriodicCycleInterval
		{
			get => _PeriodicCalculator?.TCycleNext.DurationConv(PeriodicCycleTimeUnit) ?? MinimumInterval;
			set
			{
				_PeriodicCalculator?.TCycleNextSetInterval(value);
				UpdatePeriodicCalculator();
			}
		}
		public UNIT_TIME_ENUM PeriodicCycleTimeUnit
		{
			get => _PeriodicCalculator?.TCycleNext.MU ?? UNIT_TIME_ENUM.SEC;
			set
			{
				_PeriodicCalculator?.TCycleNextSetMU(value);
				UpdatePeriodicCalculator();
			}
		}
		public ushort MaximumCycleInterval => _PeriodicCalculator?.MaxTCycleNext.DurationConv(PeriodicCycleTimeUnit) ?? ushort.MaxValue;
		public ushort MinimumCycleInterval => _PeriodicCalculator?.MinTCycleNext.DurationConv(PeriodicCycleTimeUnit) ?? ushort.MaxValue;

		public ushort PeriodicRepetitions
		{
			// Without a calculator, repetitions, autozero and clean report ushort.MaxValue,
			// whereas samples and cycles fall back to 1.
			get => _PeriodicCalculator?.Repetitions ?? ushort.MaxValue;
			set
			{
				if(_PeriodicCalculator is AnalysisSettingsPeriodicCalculator calculator)
				{
					calculator.Repetitions = value;
				}
				UpdatePeriodicCalculator();
			}
		}
		public ushort MaximumRepetitions => _PeriodicCalculator?.MaxRepetitions ?? ushort.MaxValue;
		public ushort PeriodicAutoZeroMin
		{
			get => _PeriodicCalculator?.Autozero_m ?? ushort.MaxValue;
			set
			{
				if(_PeriodicCalculator is AnalysisSettingsPeriodicCalculator calculator)
				{
					calculator.Autozero_m = value;
				}
				UpdatePeriodicCalculator();
			}
		}

		/// <summary>
		/// The limit is the current autozero plus MaxAutozeroOrPurgeMin, cast to ushort; for
		/// example 3 plus 7 gives 10. A null calculator gives ushort.MaxValue.
		/// </summary>
		public ushort MaximumAutozero => (ushort?)(_PeriodicCalculator?.Autozero_m + _PeriodicCalculator?.MaxAutozeroOrPurgeMin) ?? ushort.MaxValue;
		public ushort PeriodicCleanMin
		{
			get => _PeriodicCalculator?.Clean_m ?? ushort.MaxValue;
			set
			{
				if(_PeriodicCalculator is AnalysisSettingsPeriodicCalculator calculator)
				{
					calculator.Clean_m = value;
				}
				UpdatePeriodicCalculator();
			}
		}
		/// <summary>
		/// Built the same way as MaximumAutozero, starting from the current clean time.
		/// </summary>
		public ushort MaximumClean => (ushort?)(_PeriodicCalculator?.Clean_m + _PeriodicCalculator?.MaxAutozeroOrPurgeMin) ?? ushort.MaxValue;

		public bool PeriodicScheduled
		{
			get => _PeriodicCalculator?.PeriodicScheduled ?? false;
			set
			{
				if(_PeriodicCalculator is AnalysisSettingsPeriodicCalculator calculator)
				{
					calculator.PeriodicScheduled = value;
				}
				UpdatePeriodicCalculator();
			}
		}
		public DateTime PeriodicScheduledTime
		{
			get => _PeriodicCalculator?.PeriodicScheduledTime ?? DateTime.MinValue;
			set
			{
				if(_PeriodicCalculator is AnalysisSettingsPeriodicCalculator calculator)
				{
					calculator.PeriodicScheduledTime = value;
				}
				UpdatePeriodicCalculator();
			}
		}

		/// <summary>
		/// Limits are raised before values. Change detection runs last, so the calculator's own
		/// IsChanged feeds into IsChanged.
		/// </summary>
		private void UpdatePeriodicCalculator()
		{
			RaisePropertyChanged(() => MaximumPeriodicSampleInterval);
			RaisePropertyChanged(() => MaximumPeriodicSamples);
			RaisePropertyChanged(() => MinimumCycleInterval);
			RaisePropertyChanged(() => MaximumCycleInterval);
			RaisePropertyChanged(() => MaximumCycles);
			RaisePropertyChanged(() => MaximumRepetitions);
			RaisePropertyChanged(() => MaximumAutozero);
			RaisePropertyChanged(() => MaximumClean);

			RaisePropertyChanged(() => PeriodicSamples);
			RaisePropertyChanged(() => PeriodicSampleInterval);
			RaisePropertyChanged(() => PeriodicTimeUnit);

			RaisePropertyChanged(() => PeriodicCycles);
			RaisePropertyChanged(() => PeriodicCycleInterval);
			RaisePropertyChanged(() => PeriodicCycleTimeUnit);

			RaisePropertyChanged(() => PeriodicRepetitions);
			RaisePropertyChanged(() => PeriodicAutoZeroMin);
			RaisePropertyChanged(() => PeriodicCleanMin);
			RaisePropertyChanged(() => PeriodicScheduledTime);
			RaisePropertyChanged(() => PeriodicScheduled);

			IsForceChanged(nameof(AnalysisSettingsPeriodicCalculator));
		}

		/// <summary>
		/// Each read of these properties creates a new command instance.
		/// </summary>
		public System.Windows.Input.ICommand ShowMeasuresListCommand => new MvxCommand(showMeasuresList);

		public System.Windows.Input.ICommand ShowOperatorsCommand => new MvxCommand(showOperators);

		public System.Windows.Input.ICommand ShowAlarmsCommand => new MvxCommand(showAlarms);

		public System.Windows.Input.ICommand ShowH2SettingsCommand => new MvxCommand(ShowH2Settings);

		public System.Windows.Input.ICommand H2PeriodicSettingsCommand => new MvxCommand(showH2PeriodicSettings);

		public override bool IsChanged
		{
			get => base.IsChanged;
			set
			{
				// MessageSettingsChanged is published only when the value actually flips, not on
				// every assignment.
				bool old = base.IsChanged;
				if(old != value)
				{
					base.IsChanged = value;
				}
				if(old != value)
				{
					_Messenger.Publish(new MessageSettingsChanged(this, nameof(IsChanged)));
				}
			}
		}

		/// <summary>
		/// Builds a new list of names on every read, in the same order as the indexes used by
		/// OperatorSelected.
		/// </summary>
		public List<string> Operators => _Operators?.ToList().Select(x => x.Name).ToList() ?? new List<string>();

		public int OperatorSelected
		{
			get => _OperatorSelected;
			set
			{
				if(SetProperty(ref _OperatorSelected, value, nameof(OperatorSelected)))
				{
					IsForceChanged(nameof(OperatorSelected));
				}
			}
		}

		public string TranslManualSnapshot => Constants.TranslManualSnapshot;

		public decimal EngineEfficiency
		{
			get => _EngineEfficiency;
			set
			{
				// The old value is captured only for the change log below.
				var old = _EngineEfficiency;
				if(SetProperty(ref _EngineEfficiency, value, nameof(EngineEfficiency)))
				{
					RaisePropertyChanged(nameof(EngineEfficiency));
					IsForceChanged($"{nameof(EngineEfficiency)}: {old}->{_EngineEfficiency}");
				}
			}
		}

		public IMvxCommand<string> AdjustDataLoggerInterval => new MvxCommand<string>( sValue => 
		{
			try
			{
				// Empty, non-numeric or out-of-range text such as "70000" or "-1" is rejected, and
				// the displayed text is reset instead. Accepted values are still clamped by the
				// setter, so "0" becomes 1.
				if(string.IsNullOrWhiteSpace(sValue) == false && ushort.TryParse(sValue, out ushort u16Value) == true)
				{
					DataLoggerInterval = u16Value;
				}
				else
				{
					RaisePropertyChanged(() => DataLoggerIntervalString);
				}
			}
			catch(Exception error)
			{
				this.LogE($"{nameof(AdjustDataLoggerInterval)}:{error.Message}", error);
			}
			} );
		public IMvxCommand<string> AdjustDataLoggerSamples => new MvxCommand<string>( sValue => 
		{
			try
			{
				// Works like AdjustDataLoggerInterval, but for the sample count.
				if(string.IsNullOrWhiteSpace(sValue) == false && ushort.TryParse(sValue, out ushort u16Value) == true)
				{
					DataLoggerSamples = u16Value;
				}
				else
				{
					RaisePropertyChanged(() => DataLoggerSamplesString);
				}
			}
			catch(Exception error)
			{
				this.LogE($"{nameof(AdjustDataLoggerSamples)}:{error.Message}", error);
			}
		} );

		public IMvxAsyncCommand ShowFuelsCommand => new MvxAsyncCommand( async () =>
		{
			try
			{
				AppCenterUtils.TrackEvent(nameof(ShowFuelsCommand));
				// Failures here are swallowed without logging.
				_ = await NavigateTo<FuelsViewModel>();
			}
			catch
			{
			}
		} );

		private async void showMeasuresList()
		{
			try
			{
				AppCenterUtils.TrackEvent(nameof(showMeasuresList));
				// Navigates to the measures list for the analyzer family. K1 does nothing. Any
				// other family, including a missing service, throws, and the catch below logs it.
				switch(BaseContentViewModel._SessionService?.AnaSrv?.Family)
				{
					case e_AnalyzerType.K0:
						_ = await NavigateTo<EVVARIO.ViewModels.WPF.K0.MeasuresListViewModel>();
						break;
					case e_AnalyzerType.K2:
						_ = await NavigateTo<EVVARIO.ViewModels.WPF.K2.MeasuresListViewModel>();
						break;
					case e_AnalyzerType.K6:
						_ = await NavigateTo<EVVARIO.ViewModels.WPF.K6.MeasuresListViewModel>();
						break;
					case e_AnalyzerType.K1:
						break;
					case e_AnalyzerType.J1:
						_ = await NavigateTo<WPF.J1.MeasuresListViewModel>();
						break;
					default:
						throw new Exception(@"UNSUPPORTED FAMILY: " + BaseContentViewModel._SessionService?.AnaSrv?.Family);
				}
			}
			catch(Exception ex)
			{
				this.LogE($"[{nameof(showMeasuresList)}]:{ex.Message}", ex);
			}
		}

		private async void showOperators()
		{
			try
			{
				AppCenterUtils.TrackEvent(nameof(showOperators));
				_ = await NavigateTo<OperatorsViewModel>();
			}
			catch(Exception ex)
			{
				this.LogE($"[{nameof(showOperators)}]:{ex.Message}", ex);
			}
		}

		private async void showAlarms()
		{
			try
			{
				AppCenterUtils.TrackEvent(nameof(showAlarms));
				_ = await NavigateTo<AlarmsViewModel>();
			}
			catch(Exception ex)
			{
				this.LogE($"[{nameof(showAlarms)}]:{ex.Message}", ex);
			}
		}

		private async void ShowH2Settings()
		{
			try
			{
				_ = await NavigateTo<EVVARIO.ViewModels.WPF.H2.H2ConfigViewModel>();
			}
			catch(Exception ex)
			{
				this.LogE($"[{nameof(ShowH2Settings)}]:{ex.Message}", ex);
			}
		}

		private async void showH2PeriodicSettings()
		{
			try
			{
				_ = await NavigateTo<H2PeriodicConfigViewModel>();
			}
			catch(Exception ex)
			{
				this.LogE($"[{nameof(showH2PeriodicSettings)}]:{ex.Message}", ex);
			}
		}
		private async void m_MessagePrefsChanged(MessagePrefsChanged cm)
		{
			try
			{
				// Fuel loading runs through UISafe because it modifies a bound collection.
				if (cm.Status == MessagePrefsChanged.e_PrefStatus.FuelsLoaded)
				{
					UISafe(() => LoadfuelsList() , true);
					Busy = false;
					this.LogI("fuels:" + Fuels?.Count + ",sel:" + FuelSelected + ",c:" + Fuels.Contains(FuelSelected));
				}
				else if (cm.Status == MessagePrefsChanged.e_PrefStatus.OperatorsUpdated)
				{
					// Rebuilds operators with the same range rule as ViewAppeared. It writes the
					// field directly, so IsChanged is not recomputed here.
					_Operators = new ObservableCollection<Operator>(BaseContentViewModel._SessionService.AnaSrv?.Operators ?? new List<Operator>());
					if (BaseContentViewModel._SessionService.AnaSrv.OperatorCurrentIndex is byte operatorCurrentIndex &&
						operatorCurrentIndex < (_Operators?.ToList().Count ?? -1))
					{
						_OperatorSelected = operatorCurrentIndex;
					}
					else
					{
						_OperatorSelected = -1;
					}
					await RaisePropertyChanged(() => Operators);
					await RaisePropertyChanged(() => OperatorSelected);
					this.LogI(nameof(MessagePrefsChanged.e_PrefStatus.OperatorsUpdated));
				}
				else
				{
					// Any other status, including Saved and JustRefresh, ends the busy state.
					Busy = false;
					this.LogI($"{cm.Status}");
				}
				
			}
			catch(Exception ex)
			{
				this.LogE($"[{nameof(m_MessagePrefsChanged)}]:{ex.Message}", ex);
			}
		}

		void LoadfuelsList()
		{
			// New FuelsValid
			Fuels.Clear();
			foreach (FuelLib fuelLib in BaseContentViewModel._SessionService.AnaSrv.FuelsValid)
			{
				Fuels.Add(fuelLib);
			}
			if(BaseContentViewModel._SessionService.AnaSrv.FuelCurrent == null)
			{
				// With no current fuel the user gets a non-blocking prompt, and the selection
				// becomes null.
				_Dialog.PromptDisplayNonBlocking(new AlertMessage(
					LanguageManager.Instance[2900],
					$"{string.Format(LanguageManager.Instance[3515], LanguageManager.Instance[264])}.", LanguageManager.Instance[180], false));
			}
			FuelSelected = BaseContentViewModel._SessionService.AnaSrv.FuelCurrent;
		}

		public async Task SaveSettings(string caller)
		{
			try
			{
				// While Busy, nothing is saved, but Saved is still published. Busy is not cleared
				// in this method; the prefs-changed handler clears it when the next message
				// arrives.
				if(Busy)
				{
					this.LogI($"{nameof(SaveSettings)} {caller}[{nameof(Busy)}]");
					_Messenger.Publish(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Saved, "InneedBusystop"));
					return;
				}
				Busy = true;
				// IsChanged is refreshed first. The analyzer is then updated if something changed
				// or IsAnalyzerUpdateRequired is true.
				IsForceChanged($"{nameof(SaveSettings)} {caller}");
				bool _Pc = IsAnalyzerUpdateRequired();
				if(IsChanged == false && (_Pc) == false)
				{
					this.LogI($"{nameof(SaveSettings)} [{nameof(IsChanged)}==false {caller}");
					_Messenger.Publish(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Saved, "IsChanged==false"));
				}
				else
				{
					this.LogI($"{nameof(SaveSettings)} {caller}[{nameof(IsChanged)}]:{IsChanged} or {nameof(_Pc)}:{_Pc}");
					//APPLICATION
					_Messenger.Publish(new MessageSettingsSaving(this, $"{nameof(IsChanged)}: {IsChanged} ok"));
					_Prefs.Set<Prefs.APP_ANALYSIS_TEXTUAL>(AnalysisValueData);
					// A null AnalysisMode throws here. The catch logs the error and publishes
					// Saved with "E".
					_Prefs.Set<Prefs.APP_DATALOGGER_PC>(AnalysisMode.PcMode);
					//PACK=>SAVE
					AnalyzerConfiguration analyzerConfiguration = new AnalyzerConfiguration
					{
						MemorySlotNumber = Constants.MEMORY_SLOT_BUFFER,
						Fuel = _FuelSelected,
						DataLoggerUNIInterval =
							AnalysisMode.Enum == e_DataLoggerModesU.PERIODIC ? PeriodicSampleInterval : DataLoggerInterval,
						DataLoggerMode = AnalysisMode.Enum,
						DataLoggerSamples = AnalysisMode.Enum == e_DataLoggerModesU.PERIODIC ? PeriodicSamples : DataLoggerSamples,
						DataLoggerTimeUnit = AnalysisMode.Enum == e_DataLoggerModesU.PERIODIC ? PeriodicTimeUnit : DataLoggerTimeUnit,
						PeriodicCycleTimeUnit = PeriodicCycleTimeUnit,
						PeriodicCycleInterval = PeriodicCycleInterval,
						PeriodicCycleSamples = PeriodicCycles,
						PeriodicRepeats = PeriodicRepetitions,
						PeriodicAutoZeroMin = PeriodicAutoZeroMin,
						PeriodicCleanMin = PeriodicCleanMin,
						PeriodicScheduled = PeriodicScheduled,
						PeriodicScheduledTime = PeriodicScheduledTime,
						EngineEfficiency = null
					};
					if(EngineEfficiency != 1)
					{
						analyzerConfiguration.EngineEfficiency = EngineEfficiency;
					}
					if(OperatorSelected >= 0)
					{
						analyzerConfiguration.Operator = (byte)OperatorSelected;
					}
					else
					{
						analyzerConfiguration.Operator = null;
					}
					//UPD
					bool checkResult = await _SessionService.UpdateConfiguration(analyzerConfiguration);
					// The update result is only logged, and IsChanged is cleared whether it
					// succeeded or not.
					if(checkResult)
					{
						this.LogI($"{nameof(SaveSettings)}[{caller}]:{checkResult}");
					}
					else
					{
						this.LogE($"{nameof(SaveSettings)}[{caller}]:{checkResult}");
					}
				}
				IsChanged = false;
			}
			catch(Exception ex)
			{
				this.LogE($"[{nameof(SaveSettings)}]:{ex.Message}", ex);
				_Messenger?.Publish(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Saved, $"E"));
			}
		}

		#endregion
		#region Features

		/// <summary>
		/// Rebuilds the flag from scratch. Any single difference makes it true. With no analyzer
		/// service the early return leaves IsChanged untouched. After an exception, the differences
		/// found so far are still assigned.
		/// </summary>
		private void IsForceChanged(string reason)
		{
			bool forceChanged = false;
			try
			{
				if(BaseContentViewModel._SessionService?.AnaSrv == null)
				{
					return;
				}
				// H2 analyzers skip the checks of mode, interval, unit, samples, calculator and PC
				// preference.
				if(!H2AnyKind && _AnalysisMode?.Enum != BaseContentViewModel._SessionService?.AnaSrv?.DataLoggerMode)
				{
					this.LogI($"[{reason}]:[{forceChanged}] {nameof(AnalysisMode)}[{_AnalysisMode?.Enum}]!={nameof(AnalyzerService.DataLoggerMode)}[{BaseContentViewModel._SessionService?.AnaSrv?.DataLoggerMode}]");
					forceChanged = true;
				}
				if(_FuelSelected != BaseContentViewModel._SessionService?.AnaSrv?.FuelCurrent)
				{
					forceChanged = true;
				}
				// The interval is compared only for operable modes other than PERIODIC and
				// SNAPSHOT. The unit check below applies the same rule and additionally only runs
				// on Windows.
				if(!H2AnyKind && (_AnalysisMode?.Operable ?? false) && _AnalysisMode?.Enum != e_DataLoggerModesU.PERIODIC && _AnalysisMode?.Enum != e_DataLoggerModesU.SNAPSHOT)
				{
					if(_DataLoggerInterval != BaseContentViewModel._SessionService?.AnaSrv?.DataLoggerInterval)
					{
						forceChanged = true;
					}
				}
				if(_Prefs.Get<Prefs.APP_ANALYSIS_TEXTUAL>(true) != AnalysisValueData)
				{
					forceChanged = true;
				}
				if(!H2AnyKind && _AnalysisMode?.Enum != e_DataLoggerModesU.PERIODIC && _AnalysisMode?.Enum != e_DataLoggerModesU.SNAPSHOT
					&& (_AnalysisMode?.Operable ?? false) && _UtilInfo.RuntimePlatform == e_RuntimePlatform.Windows)
				{
					if(DataLoggerTimeUnit != BaseContentViewModel._SessionService?.AnaSrv?.DataLoggerIntervalUnit)
					{
						forceChanged = true;
					}
				}
				if(!H2AnyKind && _AnalysisMode?.Enum != e_DataLoggerModesU.PERIODIC && _AnalysisMode?.Enum != e_DataLoggerModesU.SNAPSHOT
					&& (_AnalysisMode?.Operable ?? false))
				{
					if(_DataLoggerSamples != BaseContentViewModel._SessionService?.AnaSrv?.DataLoggerSamples)
					{
						forceChanged = true;
					}
				}
				if(!H2AnyKind && (_PeriodicCalculator?.IsChanged ?? false))
				{
					forceChanged = true;
				}
				if(!H2AnyKind && _AnalysisMode?.PcMode != _Prefs.Get<Prefs.APP_DATALOGGER_PC>(false))
				{
					forceChanged = true;
				}
				// -1 compared with a null current index counts as a difference.
				if(_OperatorSelected != BaseContentViewModel._SessionService?.AnaSrv?.OperatorCurrentIndex)
				{
					forceChanged = true;
				}
				// EngineEfficiency is compared only when K2 analyzer data exists, the same
				// condition ViewAppeared uses before reading it.
				if(AnalyzerDataProvider.AnalyzerData?.Configuration4K2 != null && _EngineEfficiency != AnalyzerDataProvider.AnalyzerData.Configuration5.EngineEfficiency)
				{
					forceChanged = true;
				}
				this.LogI($"[{reason}]:[{forceChanged}]");
			}
			catch(Exception ex)
			{
				this.LogE($"[{reason}]:{ex.Message}", ex);
			}
			IsChanged = forceChanged;
		}

		/// <summary>
		/// Off Windows, a plain logger mode whose unit differs from the service forces an update;
		/// since ViewAppeared sets SEC there, any other stored unit triggers it. H2 never forces
		/// one. Otherwise an update is needed unless MemoryPositionKx is 1, and a missing value
		/// counts as 0.
		/// </summary>
		private bool IsAnalyzerUpdateRequired()
		{
			if(!H2AnyKind && _AnalysisMode?.Enum != e_DataLoggerModesU.PERIODIC && _AnalysisMode?.Enum != e_DataLoggerModesU.SNAPSHOT)
			{
				if(_UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows && DataLoggerTimeUnit != BaseContentViewModel._SessionService?.AnaSrv?.DataLoggerIntervalUnit)
				{
					return true;
				}
			}
			if(H2AnyKind)
			{
				return false;
			}
			return (BaseContentViewModel._SessionService?.AnaSrv?.MemoryPositionKx ?? 0) != 1;
		}

		private void LogI(string message, [CallerMemberName] string caller = "SETS_I")
		{
			// Each line is prefixed with the calling member name, filled by CallerMemberName, and
			// this object's OBJECTID.
			MITEVEX.Utility.Core.Logger.I(caller + " [" + OBJECTID.ToString() + "] " + message, nameof(AnalysisSettingsViewModel));
		}

		private void LogE(string message, Exception error = null, [CallerMemberName] string caller = "SETS_E")
		{
			MITEVEX.Utility.Core.Logger.E(caller + " [" + OBJECTID.ToString() + "] " + message, error, nameof(AnalysisSettingsViewModel));
		}
		#endregion
	}

}
