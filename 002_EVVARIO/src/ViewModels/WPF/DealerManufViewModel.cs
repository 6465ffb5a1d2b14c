/*
 * Backs a WPF screen where a retailer edits the analyzer's configuration and info text. The
 * constructor keeps the analyzer's Configuration0 as the reference for what the hardware supports.
 * Under a Retailer license it also takes Copy() results of Configuration2 and the info service,
 * which all editing properties read and write. Most option setters refuse to switch on anything
 * Configuration0 lacks, and each ...Enabled property reports that support. Choosing a trademark
 * rebuilds the dealer list. SaveCommand writes trademark and dealer into Configuration2.Type,
 * passes both objects to the session service and closes the view when the update succeeds.
 */
using System;
using System.Collections.Generic;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K2.Data.Analyzer;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Services;
using SW.ACL;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;

namespace EVVARIO.ViewModels.WPF
{
    public class DealerManufViewModel : BaseContentViewModel
    {
        /// <summary>
        /// Set by SaveCommandAction for the duration of a save; SetProperty raises the change
        /// notification.
        /// </summary>
        private bool _isBusy;
        /// <summary>
        /// Only read in this class, to decide which options may be switched on.
        /// </summary>
        private Configuration02 _configuration0;
        /// <summary>
        /// Target of every edit on this screen; stays null unless the license is Retailer.
        /// </summary>
        private Configuration02 _configuration2;
        private InfoService _infoService;

        public DealerManufViewModel(ILoggerFactory logP, IUtilInfo util,
            IMvxMessenger messenger, IPrefService prefs, IUIDialog dialog, IMvxNavigationService navigation,
            IVComService vcomService) : base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
        {
            // Taken directly, without Copy(), unlike the two objects assigned under the Retailer
            // check.
            _configuration0 = AnalyzerDataProvider.AnalyzerData.Configuration0;
            // Trademarks keeps these two entries, while the Dealers list below is replaced as soon
            // as Trademark takes a new value.
            _trademarks = new List<EnumTrans<TRADEMARK_ENUM>>
            {
                new EnumTrans<TRADEMARK_ENUM> {Enum = TRADEMARK_ENUM.SWITZERLAND, Trans = "m250"},
                new EnumTrans<TRADEMARK_ENUM> {Enum = TRADEMARK_ENUM.GERMANY, Trans = "m251"}
            };

            _dealers = new List<EnumTrans<DEALER_ENUM>>
            {
                new EnumTrans<DEALER_ENUM> {Enum = DEALER_ENUM.MANUFACTURER, Trans = "m250"},
                new EnumTrans<DEALER_ENUM> {Enum = DEALER_ENUM.ZENTEVIK_RETAILER, Trans = "m294"},
                new EnumTrans<DEALER_ENUM> {Enum = DEALER_ENUM.IXDALIN_RETAILER, Trans = "m308"},
                new EnumTrans<DEALER_ENUM> {Enum = DEALER_ENUM.GENERIC_RETAILER, Trans = "m307"}
            };

            // Only this license yields the Copy() objects; under any other license _configuration2
            // and _infoService stay null.
            if (LicenseLevelManager.Instance.License == LicenseType.Retailer)
            {
                _configuration2 = AnalyzerDataProvider.AnalyzerData.Configuration2.Copy();
                _infoService = AnalyzerDataProvider.AnalyzerData.InfoService.Copy();
            }

            if (_configuration2 != null)
            {
                // Order matters: setting Trademark through its property rebuilds Dealers and sets
                // DealerSelected to the first entry, and the next line then overwrites the field
                // with the stored dealer, without notification. Example: stored GERMANY and
                // GENERIC_RETAILER give the IXDALIN/GENERIC list, DealerSelected briefly
                // IXDALIN_RETAILER, then GENERIC_RETAILER. If the stored trademark equals the
                // field's current value, SetProperty reports no change and the four-entry list
                // stays.
                Trademark = (TRADEMARK_ENUM)_configuration2.Type.trademark;
                _dealerSelected = (DEALER_ENUM)_configuration2.Type.dealer;
            }
        }

        public bool Retailer => LicenseLevelManager.Instance.IsRetailerOrMore;

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public string ModelName
        {
            get => _configuration2.Model;
            set => _configuration2.Model = value;
        }

        public string SerialNumber
        {
            // The serial is kept in a numeric form in the configuration; the getter formats it
            // through the helper, and the setter parses the text back and stores it via SerNumSet.
            get => DataStructsFunctions.TracciabilitàPatchToString8(_configuration2.Sernum);
            set => _configuration2.SerNumSet(DataStructsFunctions.TracciabilitàPatchToDecimal(value));
        }

        /// <summary>
        /// Turns a gas bit on only if the same bit is set in Configuration0; any other request
        /// clears it. Example: Configuration0 has 5 (bits 1 and 4); GasSet(4, true) sets bit 4, but
        /// GasSet(2, true) clears bit 2.
        /// </summary>
        private void GasSet(ushort gas, bool bValue)
        {
            if (bValue && (_configuration0.GasPosition & gas) != 0)
                _configuration2.GasPosition |= gas;
            else
                _configuration2.GasPosition &= (ushort) ~gas;
        }

        /// <summary>
        /// Gas1 to Gas9 map to bits 1 through 256, and the NDIR CO2, CO and HC flags to 512, 1024
        /// and 2048; each ...Enabled reads the bit from Configuration0, the value property from
        /// Configuration2.
        /// </summary>
        public bool Gas1Enabled => (_configuration0.GasPosition & 1) != 0;

        public bool Gas1
        {
            get => (_configuration2.GasPosition & 1) != 0;
            set => GasSet(1, value);
        }

        public bool Gas2Enabled => (_configuration0.GasPosition & 2) != 0;

        public bool Gas2
        {
            get => (_configuration2.GasPosition & 2) != 0;
            set => GasSet(2, value);
        }

        public bool Gas3Enabled => (_configuration0.GasPosition & 4) != 0;

        public bool Gas3
        {
            get => (_configuration2.GasPosition & 4) != 0;
            set => GasSet(4, value);
        }

        public bool Gas4Enabled => (_configuration0.GasPosition & 8) != 0;

        public bool Gas4
        {
            get => (_configuration2.GasPosition & 8) != 0;
            set => GasSet(8, value);
        }

        public bool Gas5Enabled => (_configuration0.GasPosition & 16) != 0;

        public bool Gas5
        {
            get => (_configuration2.GasPosition & 16) != 0;
            set => GasSet(16, value);
        }

        public bool Gas6Enabled => (_configuration0.GasPosition & 32) != 0;

        public bool Gas6
        {
            get => (_configuration2.GasPosition & 32) != 0;
            set => GasSet(32, value);
        }

        public bool Gas7Enabled => (_configuration0.GasPosition & 64) != 0;

        public bool Gas7
        {
            get => (_configuration2.GasPosition & 64) != 0;
            set => GasSet(64, value);
        }

        public bool Gas8Enabled => (_configuration0.GasPosition & 128) != 0;

        public bool Gas8
        {
            get => (_configuration2.GasPosition & 128) != 0;
            set => GasSet(128, value);
        }

        public bool Gas9Enabled => (_configuration0.GasPosition & 256) != 0;

        public bool Gas9
        {
            get => (_configuration2.GasPosition & 256) != 0;
            set => GasSet(256, value);
        }

        public bool GasNDIRCO2Enabled => (_configuration0.GasPosition & 512) != 0;

        public bool GasNDIRCO2
        {
            get => (_configuration2.GasPosition & 512) != 0;
            set => GasSet(512, value);
        }

        public bool GasNDIRCOEnabled => (_configuration0.GasPosition & 1024) != 0;

        public bool GasNDIRCO
        {
            get => (_configuration2.GasPosition & 1024) != 0;
            set => GasSet(1024, value);
        }

        public bool GasNDIRHCEnabled => (_configuration0.GasPosition & 2048) != 0;

        public bool GasNDIRHC
        {
            get => (_configuration2.GasPosition & 2048) != 0;
            set => GasSet(2048, value);
        }

        /// <summary>
        /// Option bytes count as on when non-zero.
        /// </summary>
        public bool PrintStandardEnabled => _configuration0.Standard != 0;

        public bool PrintStandard
        {
            get => _configuration2.Standard != 0;
            // Writes 1 only when the option is both supported and requested, otherwise 0, so
            // asking for an unsupported option clears it.
            set => _configuration2.Standard = PrintStandardEnabled && value ? (byte) 1 : (byte) 0;
        }

        public bool DilutorEnabled => _configuration0.Dilutor != 0;

        public bool Dilutor
        {
            get => _configuration2.Dilutor != 0;
            set => _configuration2.Dilutor = DilutorEnabled && value ? (byte) 1 : (byte) 0;
        }

        /// <summary>
        /// Peltier exists only on K2Configuration2; for any other configuration type both
        /// properties read false and the setter does nothing.
        /// </summary>
        public bool PeltierEnabled => _configuration0 is K2Configuration2 config && config.Peltier != 0;

        public bool Peltier
        {
            get => _configuration2 is K2Configuration2 config && config.Peltier != 0;
            set
            {
                if (_configuration2 is K2Configuration2 config)
                    config.Peltier = PeltierEnabled && value ? (byte) 1 : (byte) 0;
            }
        }

        public bool BTEnabled => _configuration0.Bluetooth != 0;

        public bool BT
        {
            get => _configuration2.Bluetooth != 0;
            set => _configuration2.Bluetooth = BTEnabled && value ? (byte) 1 : (byte) 0;
        }

        public bool EvalveEnabled => _configuration0.EvalvFlue != 0;

        public bool Evalve
        {
            get => _configuration2.EvalvFlue != 0;
            set => _configuration2.EvalvFlue = EvalveEnabled && value ? (byte) 1 : (byte) 0;
        }

        public bool ExtPlowEnabled => _configuration0.PlowExt != 0;

        public bool ExtPlow
        {
            get => _configuration2.PlowExt != 0;
            set => _configuration2.PlowExt = ExtPlowEnabled && value ? (byte) 1 : (byte) 0;
        }

        public bool IionEnabled => _configuration0.Iion != 0;

        public bool Iion
        {
            get => _configuration2.Iion != 0;
            set => _configuration2.Iion = IionEnabled && value ? (byte) 1 : (byte) 0;
        }

        public bool TightnessEnabled => _configuration0.Tightness != 0;

        /// <summary>
        /// Options come from static lists on Configuration02; the Tightness setter stores the enum
        /// as a byte without checking TightnessEnabled.
        /// </summary>
        public List<EnumTrans<TIGHTNESS_AVAIL_ENUM>> Tightnesses => Configuration02.Tightnesses;

        public TIGHTNESS_AVAIL_ENUM Tightness
        {
            get => (TIGHTNESS_AVAIL_ENUM) _configuration2.Tightness;
            set => _configuration2.Tightness = (byte) value;
        }

        public List<EnumTrans<ANALYSIS_AVAIL_ENUM>> Analyses => Configuration02.Analyses;

        public ANALYSIS_AVAIL_ENUM Analysis
        {
            // Stored as the enum itself, with no availability check against Configuration0.
            get => _configuration2.Analysis;
            set => _configuration2.Analysis = value;
        }

        public bool PitotEnabled => _configuration0.Pitot != 0;

        public bool Pitot
        {
            get => _configuration2.Pitot != 0;
            set => _configuration2.Pitot = PitotEnabled && value ? (byte) 1 : (byte) 0;
        }
        
        public string Row0
        {
            // The six rows pass straight through to the info service object and raise no change
            // notification.
            get => _infoService.Row0;
            set => _infoService.Row0 = value;
        }

        public string Row1
        {
            get => _infoService.Row1;
            set => _infoService.Row1 = value;
        }

        public string Row2
        {
            get => _infoService.Row2;
            set => _infoService.Row2 = value;
        }

        public string Row3
        {
            get => _infoService.Row3;
            set => _infoService.Row3 = value;
        }
        
        public string Row4
        {
            get => _infoService.Row4;
            set => _infoService.Row4 = value;
        }

        public string Row5
        {
            get => _infoService.Row5;
            set => _infoService.Row5 = value;
        }

        public bool EJ => Constants.CustomEJ;

        private List<EnumTrans<TRADEMARK_ENUM>> _trademarks;

        public List<EnumTrans<TRADEMARK_ENUM>> Trademarks
        {
            get => _trademarks;
            set => SetProperty(ref _trademarks, value);
        }

        private TRADEMARK_ENUM _trademark;

        public TRADEMARK_ENUM Trademark
        {
            get => _trademark;
            set
            {
                // SetProperty returns false for an unchanged value, so picking the same trademark
                // again keeps the current dealer list and selection.
                var trademarkChanged = SetProperty(ref _trademark, value);
                if (!trademarkChanged)
                    return;
                switch (_trademark)
                {
                    // SWITZERLAND offers MANUFACTURER and ZENTEVIK_RETAILER; any other trademark
                    // offers IXDALIN_RETAILER and GENERIC_RETAILER.
                    case TRADEMARK_ENUM.SWITZERLAND:
                        Dealers = new List<EnumTrans<DEALER_ENUM>>
                        {
                            new EnumTrans<DEALER_ENUM>
                                {Enum = DEALER_ENUM.MANUFACTURER, Trans = "m294"},
                            new EnumTrans<DEALER_ENUM>
                                {Enum = DEALER_ENUM.ZENTEVIK_RETAILER, Trans = "m296"}
                        };
                        // The Dealers setter has already replaced _dealers, so this picks the
                        // first entry of the new list.
                        DealerSelected = _dealers[0].Enum;
                        break;

                    default:
                        Dealers = new List<EnumTrans<DEALER_ENUM>>
                        {
                            new EnumTrans<DEALER_ENUM>
                                {Enum = DEALER_ENUM.IXDALIN_RETAILER, Trans = "m307"},
                            new EnumTrans<DEALER_ENUM>
                                {Enum = DEALER_ENUM.GENERIC_RETAILER, Trans = "m319"},
                        };
                        DealerSelected = _dealers[0].Enum;
                        break;
                }
            }
        }

        private List<EnumTrans<DEALER_ENUM>> _dealers;

        public List<EnumTrans<DEALER_ENUM>> Dealers
        {
            get => _dealers;
            set => SetProperty(ref _dealers, value);
        }

        private DEALER_ENUM _dealerSelected;

        public DEALER_ENUM DealerSelected
        {
            get => _dealerSelected;
            set => SetProperty(ref _dealerSelected, value);
        }

        public IMvxCommand SaveCommand
        {
            // Each read builds a new command with no can-execute predicate.
            get { return new MvxCommand(SaveCommandAction, null); }
        }

        /// <summary>
        /// As async void, no exception can reach the caller, so the body catches all of them and
        /// reports them in an alert.
        /// </summary>
        private async void SaveCommandAction()
        {
            try
            {
                IsBusy = true;
                // Logs the type stored before the change, and the next log line shows the values
                // after it.
                Logger.I(
                    $"Converting product_family = {_configuration2.Type.product_family}, trademark = {(TRADEMARK_ENUM) _configuration2.Type.trademark} to  dealer = {(DEALER_ENUM) _configuration2.Type.dealer}");
                // Keeps product_family and replaces trademark and dealer with the screen
                // selections, cast to bytes.
                _configuration2.Type = new DataStructs.CONFIGURATION_TYPE(_configuration2.Type.product_family, (byte) Trademark, (byte) (_dealerSelected));
                Logger.I($"product_family = {_configuration2.Type.product_family}, trademark = {(TRADEMARK_ENUM) _configuration2.Type.trademark}  dealer = {(DEALER_ENUM) _configuration2.Type.dealer}");
                // A true result closes the view; false only logs and leaves the screen open so the
                // user can retry.
                if (await _SessionService.UpdateRetailer(_configuration2, _infoService))
                    await NavigationService.Close(this);
                else
                    Logger.E(@"Error Update INFO");
            }
            catch (Exception ex)
            {
                Logger.E($"SaveCommandAction", ex);
                // Title and button text are localized strings from LanguageManager, and the body
                // shows the exception's message.
                var exceptionMessageBox = new AlertMessage(
                    LanguageManager.Instance[702,false],
                    ex.Message,
                    LanguageManager.Instance[180,false], false);
                await PromptDisplayOnMainThread(exceptionMessageBox);
            }
            finally
            {
                // Runs on success, failure and exception alike, so the busy flag never stays set
                // after a save attempt.
                IsBusy = false;
            }
        }
    }
}
