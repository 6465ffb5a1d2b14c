/*
 * Lets the user edit an H2 analyzer's configuration and save it. The constructor copies the live
 * configuration 4 and 6 values into an AnalyzerConfigurationH2 working object (_cL2). It also
 * holds one configuration object that is only read, to decide which dealer options may be switched
 * on, and an editable copy of configuration 2 for those options. The bound properties read and
 * write these objects, turning 0/1 bytes into booleans, and raise IsChanged. SaveCommand first
 * writes the dealer options with UpdateRetailer, then the working object with
 * UpdateConfiguration4, and then closes the view. ViewDisappearing asks the user what to do when
 * the view closes with unsaved edits.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using AASW08_Lib.Core.K2.Data.Analyzer;
using AASW08_Lib.Core.K2.Report;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Services;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace EVVARIO.ViewModels.WPF.H2
{
    public class H2ConfigViewModel : BaseContentViewModel
    {
        #region Private 
        /// <summary>
        /// The caller's member name is put in front of the message, and the class name is passed as
        /// the log tag.
        /// </summary>
        private void LogI(string s, [CallerMemberName] string p = "H2S_I")
            => Logger.I($"{p} {s}", nameof(H2ConfigViewModel));

        /// <summary>
        /// Same prefixing as LogI; the optional exception is passed on to the error log.
        /// </summary>
        private void LogE(string s, Exception ex = null, [CallerMemberName] string p = "H2S_E")
            => Logger.E($"{p} {s}", ex, nameof(H2ConfigViewModel));

        /// <summary>
        /// The working copy behind every setting in the Gas Line, Modbus and DAT-DAC regions. Its
        /// own IsChanged flag is one half of this view model's IsChanged.
        /// </summary>
        private AnalyzerConfigurationH2 _cL2;
        /// <summary>
        /// Only read, never written. Its Dilutor, EvalvFlue and (for K2Configuration2) Peltier
        /// values decide whether the matching dealer options may be set to 1.
        /// </summary>
        private Configuration02 _cRdealer;
        /// <summary>
        /// The editable dealer options that UpdateRetailer sends. DealerPartsChanged compares this
        /// object with the live Configuration2, so edits only show up while the two are separate
        /// objects.
        /// </summary>
        private Configuration02 _cR;
        /// <summary>
        /// Read by SaveCommand, which refuses to save while it is true. No property-changed event
        /// is raised for it.
        /// </summary>
        private bool _isBusy;

        private readonly List<EnumTrans<GAS_LINE_ENUM>> _pSwitchProbeTrans;
        private readonly List<EnumTrans<UNIT_TEMP_ENUM>> _pHeatedProbeMUTrans;

        /// <summary>
        /// These bounds are picked once, from the temperature unit in effect when the view model is
        /// built.
        /// </summary>
        private readonly int _pHeatedProbeTMin;
        private readonly int _pHeatedProbeTMax;
        #endregion

        public H2ConfigViewModel(ILoggerFactory logP, IUtilInfo util, IMvxNavigationService navigation, IMvxMessenger messenger, IPrefService prefs, IUIDialog dialog, IVComService vcomService)
            : base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
        {
            HeaderText = LanguageManager.Instance[17];
            FooterVisibled = false;
            IsBusy = false;

            // The switch-mode and temperature-unit translation lists are kept for the bound
            // pickers.
            _pSwitchProbeTrans = K2DataStructs.InputModesLangs();
            _pHeatedProbeMUTrans = Configuration5.TemperatureUnits;
            // The Fahrenheit bounds are used only for UNIT_TEMP_F; every other unit value gets the
            // Celsius bounds.
            if (AnalyzerDataProvider.AnalyzerData.Configuration5.UnitT == UNIT_TEMP_ENUM.UNIT_TEMP_F)
            {
                _pHeatedProbeTMin = Configuration5.MIN_F;
                _pHeatedProbeTMax = Configuration5.MAX_F;
            }
            else
            {
                _pHeatedProbeTMin = Configuration5.MIN_C;
                _pHeatedProbeTMax = Configuration5.MAX_C;
            }

            // The arguments are positional and mix the Configuration4K2 and Configuration6K2
            // blocks. Their order must match the constructor's parameter list, or values end up in
            // the wrong fields.
            _cL2 = new AnalyzerConfigurationH2(
                AnalyzerDataProvider.AnalyzerData.Configuration4K2.GasLineSwitchMode,
                AnalyzerDataProvider.AnalyzerData.Configuration4K2.GasLineSwitchTimeMin,
                AnalyzerDataProvider.AnalyzerData.Configuration4K2.PeltierOn,
                AnalyzerDataProvider.AnalyzerData.Configuration4K2.HeatedProbeOn,
                AnalyzerDataProvider.AnalyzerData.Configuration4K2.HeatedProbeT,
                AnalyzerDataProvider.AnalyzerData.Configuration4K2.AutozeroAuto,
                AnalyzerDataProvider.AnalyzerData.Configuration4K2.AutozeroAutoCycleMin,
                AnalyzerDataProvider.AnalyzerData.Configuration4K2.ModbusSpeed,
                AnalyzerDataProvider.AnalyzerData.Configuration4K2.ModbusAddress,
                AnalyzerDataProvider.AnalyzerData.Configuration4K2.ModbusDelay,
                AnalyzerDataProvider.AnalyzerData.Configuration6K2.Out_4_20mA,
                AnalyzerDataProvider.AnalyzerData.Configuration6K2.Out_4_20mA_list2,
                AnalyzerDataProvider.AnalyzerData.Configuration4K2.AutoZeroAfterStandBy,
                AnalyzerDataProvider.AnalyzerData.Configuration4K2.InputStandByH2,
                AnalyzerDataProvider.AnalyzerData.Configuration4K2.AlarmsDuringStandBy,
                AnalyzerDataProvider.AnalyzerData.Configuration4K2.DilutionPumpForO2Autozero,
                AnalyzerDataProvider.AnalyzerData.Configuration4K2.AutozeroAtStartup,
                AnalyzerDataProvider.AnalyzerData.Configuration4K2.AutozeroInstant);

            // Kept as a reference, used only for the *Enabled checks.
            _cRdealer = AnalyzerDataProvider.AnalyzerData.Configuration0;
            // The dealer setters change this object, not the live Configuration2.
            _cR = AnalyzerDataProvider.AnalyzerData.Configuration2.Copy();

            LogI("ini");
        }

        #region ViewModel Propertys & Functions
        /// <summary>
        /// This is an async void override, so every failure is caught and logged here because no
        /// caller can observe it. When there are pending edits and the prompt returns true,
        /// SaveCommand runs; it saves whatever changed and then closes.
        /// </summary>
        public override async void ViewDisappearing()
        {
            try
            {
                base.ViewDisappearing();
                if (IsChanged)
                {
                    // Salir sin guardar?
                    if (await PromptDisplayOnMainThread(new AlertMessage(
                      LanguageManager.Instance[TKeys.LOCAL_PREFERENCES_CLOSE_W_CHANGES_H],
                      LanguageManager.Instance[TKeys.LOCAL_PREFERENCES_CLOSE_W_CHANGES_M],
                      LanguageManager.Instance[TKeys.EXIT_WITHOUT_CHANGES],
                      LanguageManager.Instance[TKeys.CANCEL])))
                        SaveCommand.Execute(false);
                }
            }
            catch (Exception ex)
            {
                LogE("ViewDisappearing error", ex);
            }
        }
        public bool IsBusy { get { return _isBusy; } set { _isBusy = value; } }

        /// <summary>
        /// True only when some H2 kind is active and the H2Periodic preference is off for it.
        /// </summary>
        public bool H2CsvMode
        {
            get { return H2AnyKind && !PrefProvider.Instance.H2Periodic(H2AnyKind); }
        }
        /// <summary>
        /// Needs model H20021 or H20010, and also needs the H2Periodic preference off.
        /// </summary>
        public bool L1L2
        {
            get { return (H20021 || H20010) && !PrefProvider.Instance.H2Periodic(H2AnyKind); }
        }
        /// <summary>
        /// A missing Configuration2K2 counts as 0, so the property is false instead of throwing.
        /// </summary>
        public bool Peltier
        {
            get { return (AnalyzerDataProvider.AnalyzerData.Configuration2K2?.Peltier ?? 0) == 1; }
        }
        /// <summary>
        /// The setters below raise this after every edit, so bound controls see both working-copy
        /// changes and dealer-option changes.
        /// </summary>
        public override bool IsChanged
        {
            get { return _cL2.IsChanged || DealerPartsChanged; }
        }
        #region Gas Line Switch
        public bool AutoZeroAfterStandBy
        {
            // The setting is stored as a byte. Only 1 reads as true, and the setter writes exactly
            // 0 or 1; the other byte-backed flags work the same way.
            get { return _cL2.AutoZeroAfterStandBy == 1; }
            set
            {
                _cL2.AutoZeroAfterStandBy = value ? (byte)1 : (byte)0;
                this.RaisePropertyChanged(() => AutoZeroAfterStandBy);
                this.RaisePropertyChanged(() => IsChanged);
            }
        }
        /// <summary>
        /// Only models H20020 and H20021 report an input relay.
        /// </summary>
        public bool InputRelePresent { get { return H20020 || H20021; } }
        public bool InputStandBy
        {
            // Backed by the working object's InpuStandBy member, spelled as it is there.
            get { return _cL2.InpuStandBy == 1; }
            set
            {
                _cL2.InpuStandBy = value ? (byte)1 : (byte)0;
                this.RaisePropertyChanged(() => InputStandBy);
                this.RaisePropertyChanged(() => IsChanged);
            }
        }
        public bool AlarmsDuringStandBy
        {
            get { return _cL2.AlarmsDuringStandBy == 1; }
            set
            {
                _cL2.AlarmsDuringStandBy = value ? (byte)1 : (byte)0;
                this.RaisePropertyChanged(() => AlarmsDuringStandBy);
                this.RaisePropertyChanged(() => IsChanged);
            }
        }
        public bool AutozeroO2WithDilutor
        {
            get { return _cL2.AutozeroO2WithDilutor == 1; }
            set
            {
                _cL2.AutozeroO2WithDilutor = value ? (byte)1 : (byte)0;
                this.RaisePropertyChanged(() => AutozeroO2WithDilutor);
                this.RaisePropertyChanged(() => IsChanged);
            }
        }
        public bool AutozeroAtStartup
        {
            // Unlike the flags around it, this one is a bool on the working object, so no byte
            // mapping is needed.
            get { return _cL2.AutozeroAtStartup; }
            set
            {
                _cL2.AutozeroAtStartup = value;
                this.RaisePropertyChanged(() => AutozeroAtStartup);
                this.RaisePropertyChanged(() => IsChanged);
            }
        }
        public bool AutozeroInstant
        {
            get { return _cL2.AutozeroInstant == 1; }
            set
            {
                _cL2.AutozeroInstant = value ? (byte)1 : (byte)0;
                this.RaisePropertyChanged(() => AutozeroInstant);
                this.RaisePropertyChanged(() => IsChanged);
            }
        }
        #endregion
        #region Gas Line Switch + Reduction Line
        public List<EnumTrans<GAS_LINE_ENUM>> SwitchProbes { get { return _pSwitchProbeTrans; } }
        /// <summary>
        /// Also raises SwitchProbeTimeVisible, because whether the time field shows depends on the
        /// selected mode.
        /// </summary>
        public GAS_LINE_ENUM SwitchProbeSelected
        {
            get { return _cL2.ProbeSwitchMode; }
            set
            {
                _cL2.ProbeSwitchMode = value;
                this.RaisePropertyChanged(() => SwitchProbeSelected);
                this.RaisePropertyChanged(() => SwitchProbeTimeVisible);
                this.RaisePropertyChanged(() => IsChanged);
            }
        }
        /// <summary>
        /// The switch interval in minutes. It is stored as given, with none of the rounding used
        /// for the autozero cycle.
        /// </summary>
        public UInt16 SwitchProbeTimeMin
        {
            get { return _cL2.ProbeSwitchTimeMin; }
            set
            {
                _cL2.ProbeSwitchTimeMin = value;
                this.RaisePropertyChanged(() => SwitchProbeTimeMin);
                this.RaisePropertyChanged(() => IsChanged);
            }
        }
        /// <summary>
        /// The switch time only matters in GAS_LINE_ALTERNATE mode; any other mode hides it.
        /// </summary>
        public bool SwitchProbeTimeVisible { get { return SwitchProbeSelected == GAS_LINE_ENUM.GAS_LINE_ALTERNATE; } }
        public bool PeltierOn
        {
            get { return _cL2.PeltierOn == 1; }
            set
            {
                _cL2.PeltierOn = value ? (byte)1 : (byte)0;
                this.RaisePropertyChanged(() => PeltierOn);
                this.RaisePropertyChanged(() => IsChanged);
            }
        }
        public bool HeatedProbeOn
        {
            get { return _cL2.HeatedProbeOn == 1; }
            set
            {
                _cL2.HeatedProbeOn = value ? (byte)1 : (byte)0;
                this.RaisePropertyChanged(() => HeatedProbeOn);
                this.RaisePropertyChanged(() => IsChanged);
            }
        }
        #region HeatedProbeT Min max y calculos.
        public List<EnumTrans<UNIT_TEMP_ENUM>> HeatedProbeMUs { get { return _pHeatedProbeMUTrans; } }
        /// <summary>
        /// Indexes the translation list by the numeric value of the current unit, so the list order
        /// must match the enum order.
        /// </summary>
        public string HeatedProbeMU { get { return HeatedProbeMUs[(int)AnalyzerDataProvider.AnalyzerData.Configuration5.UnitT].Trans; } }
        public int HeatedProbeTMin { get { return _pHeatedProbeTMin; } }
        public int HeatedProbeTMax { get { return _pHeatedProbeTMax; } }
        /// <summary>
        /// The stored value is converted only when the unit is Fahrenheit, using the convA1 factor
        /// and convA0 offset for that unit. Otherwise it is used as it is. The display value is
        /// always a multiple of 5.
        /// </summary>
        public UInt16 HeatedProbeT
        {
            get
            {
                UInt16 t = _cL2.HeatedProbeT;
                if (AnalyzerDataProvider.AnalyzerData.Configuration5.UnitT == UNIT_TEMP_ENUM.UNIT_TEMP_F)
                {
                    t = (UInt16)(_cL2.HeatedProbeT * Conversions.Unit_T.convA1[(int)AnalyzerDataProvider.AnalyzerData.Configuration5.UnitT] + Conversions.Unit_T.convA0[(int)AnalyzerDataProvider.AnalyzerData.Configuration5.UnitT]);
                }
                // Rounds to the nearest multiple of 5. For example, 62 gives 62/5 = 12.4, which
                // rounds to 12 and yields 60, while 63 gives 12.6, which rounds to 13 and yields
                // 65.
                t = (UInt16)(Math.Round(t / 5d) * 5);
                return t;
            }
            set
            {
                if (AnalyzerDataProvider.AnalyzerData.Configuration5.UnitT == UNIT_TEMP_ENUM.UNIT_TEMP_F)
                {
                    // Reverses the getter's conversion: subtract convA0, then divide by convA1.
                    // The ushort cast drops any fraction before rounding.
                    value = (UInt16)((value - Conversions.Unit_T.convA0[(int)AnalyzerDataProvider.AnalyzerData.Configuration5.UnitT]) / Conversions.Unit_T.convA1[(int)AnalyzerDataProvider.AnalyzerData.Configuration5.UnitT]);
                }
                // The setter rounds in stored units. A Fahrenheit entry is therefore rounded once
                // here and again, after conversion, when it is read back.
                value = (UInt16)(Math.Round(value / 5d) * 5);
                _cL2.HeatedProbeT = value;
                this.RaisePropertyChanged(() => HeatedProbeT);
                this.RaisePropertyChanged(() => IsChanged);
            }
        }
        #endregion
        public bool AutoAutozeroOn
        {
            get { return _cL2.AutoAutozeroOn; }
            set
            {
                _cL2.AutoAutozeroOn = value;
                this.RaisePropertyChanged(() => AutoAutozeroOn);
                this.RaisePropertyChanged(() => IsChanged);
            }
        }

        public UInt16 AutoAutozeroMin
        {
            get
            {
                // Shows the cycle as the nearest multiple of 5 minutes. A stored 17 gives 3.4,
                // then 3, then 15; a stored 18 gives 3.6, then 4, then 20.
                double m = Math.Round(_cL2.AutoAutozeroCycleMin / 5d) * 5;
                return (UInt16)m;
            }
            set
            {
                // Rounds to a multiple of 5 before storing, so the working object never holds
                // values such as 17.
                value = (UInt16)(Math.Round(value / 5d) * 5);
                _cL2.AutoAutozeroCycleMin = value;
                this.RaisePropertyChanged(() => AutoAutozeroMin);
                this.RaisePropertyChanged(() => IsChanged);
            }
        }
        #endregion
        #region Modbus
        /// <summary>
        /// A new list on each read. It offers four speeds as plain digits, with no separators.
        /// </summary>
        public List<string> ModbusSpeeds
        {
            get { return new List<string>() { "9600", "28800", "57600", "115200" }; }
        }
        public string ModbusSpeed
        {
            get
            {
                // Returns dot-grouped text such as "9.600", and covers 2400 and 4800 as well. Any
                // other enum value gives an empty string.
                switch (_cL2.ModbusSpeed)
                {
                    case MODBUS_BAUD_ENUM.id_2400: return "2.400";
                    case MODBUS_BAUD_ENUM.id_4800: return "4.800";
                    case MODBUS_BAUD_ENUM.id_9600: return "9.600";
                    case MODBUS_BAUD_ENUM.id_28800: return "28.800";
                    case MODBUS_BAUD_ENUM.id_57600: return "57.600";
                    case MODBUS_BAUD_ENUM.id_115200: return "115.200";
                    default: return "";
                }
            }
            set
            {
                // Only the four plain-digit strings from ModbusSpeeds are recognised. Any other
                // text, including the getter's dot-grouped form, stores id_28800.
                switch (value)
                {
                    case "9600": _cL2.ModbusSpeed = MODBUS_BAUD_ENUM.id_9600; break;
                    case "28800": _cL2.ModbusSpeed = MODBUS_BAUD_ENUM.id_28800; break;
                    case "57600": _cL2.ModbusSpeed = MODBUS_BAUD_ENUM.id_57600; break;
                    case "115200": _cL2.ModbusSpeed = MODBUS_BAUD_ENUM.id_115200; break;
                    default:
                        _cL2.ModbusSpeed = MODBUS_BAUD_ENUM.id_28800; break;
                }
                this.RaisePropertyChanged(() => ModbusSpeed);
                this.RaisePropertyChanged(() => IsChanged);
            }
        }
        public byte ModbusAddress
        {
            get { return _cL2.ModbusAddress; }
            set
            {
                _cL2.ModbusAddress = value;
                this.RaisePropertyChanged(() => ModbusAddress);
                this.RaisePropertyChanged(() => IsChanged);
            }
        }
        public UInt16 ModbusDelay
        {
            get { return _cL2.ModbusDelay; }
            set
            {
                _cL2.ModbusDelay = value;
                this.RaisePropertyChanged(() => ModbusDelay);
                this.RaisePropertyChanged(() => IsChanged);
            }
        }
        #endregion
        #region DAT-DAC
        /// <summary>
        /// Rebuilt on each read from the current dealer preference and analyzer data, restricted by
        /// H2AnyKind. It is cast to object for the picker binding.
        /// </summary>
        public List<object> AvailableMeasures
        {
            get
            {
                return K2Configuration6.AnalysisListTrans(PrefProvider.Instance.DealerLastRemember,
                    new K2ReportStringsManager(PrefProvider.Instance.DealerLastRemember),
                    AnalyzerDataProvider.AnalyzerData, true, true, H2AnyKind)
                    .Cast<object>().ToList();
            }
        }

        /// <summary>
        /// Each of the eight Out420_n properties maps to the working object's Out_4_20mA_n entry
        /// and raises IsChanged when set.
        /// </summary>
        public ANALYSIS_LIST_ENUM Out420_1
        {
            get { return _cL2.Out_4_20mA_1; }
            set
            {
                _cL2.Out_4_20mA_1 = value;
                this.RaisePropertyChanged(() => Out420_1);
                this.RaisePropertyChanged(() => IsChanged);
            }
        }

        public ANALYSIS_LIST_ENUM Out420_2
        {
            get { return _cL2.Out_4_20mA_2; }
            set
            {
                _cL2.Out_4_20mA_2 = value;
                this.RaisePropertyChanged(() => Out420_2);
                this.RaisePropertyChanged(() => IsChanged);
            }
        }

        public ANALYSIS_LIST_ENUM Out420_3
        {
            get { return _cL2.Out_4_20mA_3; }
            set
            {
                _cL2.Out_4_20mA_3 = value;
                this.RaisePropertyChanged(() => Out420_3);
                this.RaisePropertyChanged(() => IsChanged);
            }
        }

        public ANALYSIS_LIST_ENUM Out420_4
        {
            get { return _cL2.Out_4_20mA_4; }
            set
            {
                _cL2.Out_4_20mA_4 = value;
                this.RaisePropertyChanged(() => Out420_4);
                this.RaisePropertyChanged(() => IsChanged);
            }
        }

        public ANALYSIS_LIST_ENUM Out420_5
        {
            get { return _cL2.Out_4_20mA_5; }
            set
            {
                _cL2.Out_4_20mA_5 = value;
                this.RaisePropertyChanged(() => Out420_5);
                this.RaisePropertyChanged(() => IsChanged);
            }
        }

        public ANALYSIS_LIST_ENUM Out420_6
        {
            get { return _cL2.Out_4_20mA_6; }
            set
            {
                _cL2.Out_4_20mA_6 = value;
                this.RaisePropertyChanged(() => Out420_6);
                this.RaisePropertyChanged(() => IsChanged);
            }
        }

        public ANALYSIS_LIST_ENUM Out420_7
        {
            get { return _cL2.Out_4_20mA_7; }
            set
            {
                _cL2.Out_4_20mA_7 = value;
                this.RaisePropertyChanged(() => Out420_7);
                this.RaisePropertyChanged(() => IsChanged);
            }
        }

        public ANALYSIS_LIST_ENUM Out420_8
        {
            get { return _cL2.Out_4_20mA_8; }
            set
            {
                _cL2.Out_4_20mA_8 = value;
                this.RaisePropertyChanged(() => Out420_8);
                this.RaisePropertyChanged(() => IsChanged);
            }
        }
        #endregion
        #region Dealer
        public bool AZDisableable
        {
            // Autozero can be disabled only on firmware 1.35 or later.
            get { return _SessionService.FirmwareVersion >= 1.35f; }
        }
        public bool AZInstanteable
        {
            // The instant autozero option needs firmware 1.38 or later.
            get { return _SessionService.FirmwareVersion >= 1.38f; }
        }
        public bool DilutorEnabled
        {
            // Dilutor can be switched on only when the dealer reference has a nonzero Dilutor.
            get { return _cRdealer.Dilutor != 0; }
        }
        public bool Dilutor
        {
            get { return _cR.Dilutor != 0; }
            // When DilutorEnabled is false the setter stores 0, whatever the value passed in.
            set { _cR.Dilutor = DilutorEnabled && value ? (byte)1 : (byte)0; RaisePropertyChanged(() => Dilutor); }
        }
        public bool PeltierEnabled
        {
            // Only K2Configuration2 has a Peltier field; any other configuration type reports it
            // as unavailable.
            get { return _cRdealer is K2Configuration2 s ? (s.Peltier != 0) : false; }
        }
        public bool PeltierDealer
        {
            get { return _cR is K2Configuration2 s ? (s.Peltier != 0) : false; }
            // When _cR is not a K2Configuration2 nothing is stored, but the change notification is
            // still raised.
            set { if (_cR is K2Configuration2 s) s.Peltier = PeltierEnabled && value ? (byte)1 : (byte)0; RaisePropertyChanged(() => PeltierDealer); }
        }
        public bool EvalveEnabled
        {
            get { return _cRdealer.EvalvFlue != 0; }
        }
        public bool Evalve
        {
            get { return _cR.EvalvFlue != 0; }
            // Same rule as Dilutor: the value can become 1 only when EvalveEnabled is true.
            set { _cR.EvalvFlue = EvalveEnabled && value ? (byte)1 : (byte)0; RaisePropertyChanged(() => Evalve); }
        }
        public bool DealerPartsChanged
        {
            get
            {
                // Compares each edited option with the live Configuration2, where only the value 1
                // counts as on. A live configuration that is not K2Configuration2 counts as
                // Peltier off.
                return
                Dilutor != (AnalyzerDataProvider.AnalyzerData.Configuration2.Dilutor == 1)
                || Evalve != (AnalyzerDataProvider.AnalyzerData.Configuration2.EvalvFlue == 1)
                || PeltierDealer != (AnalyzerDataProvider.AnalyzerData.Configuration2 is K2Configuration2 s && s.Peltier == 1);
            }
        }
        #endregion
        #region Commands
        /// <summary>
        /// Returns a new command on every read. The order matters: when the dealer update fails it
        /// throws, so UpdateConfiguration4 is skipped and the view stays open.
        /// </summary>
        public IMvxCommand SaveCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    try
                    {
                        // While busy, a Saved status is published and nothing is saved or closed.
                        if (IsBusy)
                        {
                            LogE("Busy");
                            _Messenger.Publish(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Saved, "H2C S Busy"));
                            return;
                        }

                        // Si el Dealer ha cambiado lo guardamos
                        if (DealerPartsChanged)
                        {
                            LogI(LanguageManager.Instance[TKeys.LOCAL_PREFERENCES_SAVE]);
                            // A false result throws, which sends control to the catch block. There
                            // the message is shown and the view stays open.
                            bool rD = await _SessionService.UpdateRetailer(_cR, null).ConfigureAwait(true);
                            LogI(String.Format(LanguageManager.Instance[TKeys.LOCAL_PREFERENCES_SAVE_COUNT], rD));
                            if (!rD) throw new Exception("Updating the dealer configuration failed");
                        }
                        // Si ha cambiado lo guardamos
                        if (IsChanged)
                        {
                            LogI(LanguageManager.Instance[TKeys.LOCAL_PREFERENCES_SAVE]);
                            _Messenger.Publish(new MessageSettingsSaving(this, "H2Config IsChanged:" + IsChanged + ", save work"));

                            // The whole working object is passed, not only the fields that
                            // changed.
                            _SessionService.UpdateConfiguration4(_cL2);

                        }
                        else
                        {
                            LogI(LanguageManager.Instance[TKeys.LOCAL_PREFERENCES_EXIT]);
                            _Messenger.Publish(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Saved, "Saved Not Changed"));
                        }

                        // Cleared before closing so that ViewDisappearing, which the close
                        // triggers, does not treat the working object as edited again.
                        _cL2.IsChanged = false;
                        await NavigationService.Close(this).ConfigureAwait(true);
                    }
                    catch (Exception e)
                    {
                        // The error text of whichever step failed is shown. Then a Saved status
                        // tagged as an error is published, and no navigation takes place.
                        await PromptDisplayOnMainThread(new AlertMessage(
                            LanguageManager.Instance[TKeys.ERROR],
                            e.Message,
                            LanguageManager.Instance[TKeys.ACCEPT],
                            false))
                            .ConfigureAwait(true);

                        _Messenger?.Publish(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Saved, "H2C S Error"));
                    }
                });
            }
        }
        #endregion
        #endregion
    }
}
