/*
 * Drives the screen from which a device scan is started. When the view appears, it unpairs and
 * stops the current session. The find command stores the chosen scan type in preferences, turns it
 * into a communication layer and navigates to ScanViewModel with both the layer and the raw
 * choice. The home command hands navigation to the session service's Main.
 */
using AASW08_Lib.Core.Data.Analyzer;
using static EVVARIO.Functions.Prefs;
using EVVARIO.Models;
using EVVARIO.Services;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Microsoft.Extensions.Logging;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using MITEVEX.VCom;

using EVVARIO.Functions;
using EVVARIO.Extensions;
using EVVARIO.Interfaces;
using MITEVEX.BLE.Core;
using System.Windows.Input;

namespace EVVARIO.ViewModels.WPF
{
    public class FindViewModel : BaseContentViewModel
    {

        public FindViewModel(ILoggerFactory logP, IUtilInfo util, IMvxNavigationService navigation, IMvxMessenger messenger, IPrefService prefs, IUIDialog dialog, IVComService vcomService)
            : base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
        {
            HeaderText = LanguageManager.Instance[3103];
            FooterVisibled = true;
        }

        public override void ViewAppearing()
        {
            try
            {
                // Unpair runs before Stop, and both run before base.ViewAppearing. If either call
                // throws, base.ViewAppearing is skipped and the exception is only logged.
                _SessionService.Unpair();
                _SessionService.Stop("FindView back", true);

                base.ViewAppearing();
            }
            catch (Exception ex)
            {
                Logger.E("FindView ViewAppearing()", ex, "Session Find ViewAppearing");
            }
        }

        #region Commands

        /// <summary>
        /// Each read of this property builds a new command instance.
        /// </summary>
        public ICommand FindCommand => new MvxCommand<string>(v =>
        {
            try
            {
                // A null parameter is stored as an empty string, which then falls through to the
                // default arm below.
                _Prefs.Set<APP_PC_SCAN_TYPE>(v ?? "");
                // Only "_blluetooth" and "_usb" select a fixed layer. Any other value, such as "",
                // keeps the current VCom layer, or uses Usb when the service or its VCom is null.
                var type = v switch
                {
                    "_blluetooth" => e_VComLayer.BleTIO,
                    "_usb" => e_VComLayer.Usb,
                    _ => _VComService?.VCom?.Layer ?? e_VComLayer.Usb
                };

                NavigationService.Navigate<ScanViewModel, ScanParameter>(
                    new ScanParameter(type, v)
                );
            }
            catch (Exception ex)
            { Logger.E("FindView FindCommand", ex, "Session FindCommand"); }
        });


        public ICommand HomeCommand => new MvxCommand(() =>
        {
            try
            {
                ((SessionService)_SessionService).Main(NavigationService, null);
            }
            catch (Exception ex)
            { Logger.E("FindView HomeCommand", ex, "Session HomeCommand"); }
        });
        #endregion
    }
}
