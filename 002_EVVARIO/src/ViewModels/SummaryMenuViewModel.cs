/*
 * A menu screen that offers three destinations: Bluetooth analyzer scanning, QR scanning and the
 * analysis archive. Each command handler navigates to its target and logs any exception under its
 * own code. When the view appears, QR mode stops and unpairs the session in place of the base
 * appearing logic, and permissions are checked in both cases.
 */
using System;
using EVVARIO.Functions;
using EVVARIO.Messages;
using EVVARIO.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Microsoft.Extensions.Logging;
using System.Windows.Input;
using MITEVEX.Utility.Core;

namespace EVVARIO.ViewModels
{
	public class SummaryMenuViewModel : BaseContentViewModel
	{
		public SummaryMenuViewModel(ILoggerFactory logP, Interfaces.IUtilInfo util, IMvxNavigationService navigation, IMvxMessenger messenger,
                                    IPrefService prefs, Interfaces.IUIDialog dialog, IVComService vcomService) : base(logP,  navigation, util, messenger, prefs, dialog, vcomService, true)
		{
            FooterVisibled = true;
		}

        public override void ViewAppearing()
        {
            try
            {
                _Dialog.TopPageHasNoHistorySet(true);
                // In QR mode base.ViewAppearing is skipped entirely, so only the session stop,
                // unpair and log run in this branch.
                if (QrMode)
                {
                    _SessionService.Stop("SSetST0023", true);
                    _SessionService.Unpair();
                    Logger.I(String.Format("QrMode is true in {0}", this.GetType().ToString()), this.GetType().Name);
                }
                else
                { base.ViewAppearing(); }
                // This runs in both branches; the first flag is false only in QR mode.
                _Dialog.CheckPermissions(!QrMode, true, true);
                _SessionService.AppCenterOneTimeEventTrack();
            }
            catch (Exception e)
            {
                // An exception here is logged and swallowed, so any step after the one that threw
                // does not run.
                Logger.E("SSetLO0010", e, nameof(SummaryMenuViewModel));
            }
        }

        public bool SeparatorLineVisible
        {
            // The separator shows only when neither QrMode nor Nortadex is set.
            get { return !QrMode && !Nortadex;}
        }

        public string PairToString
        {
            // This label and the two below come from CustomizationUtility and depend on Nortadex.
            get { return CustomizationUtility.GetPairAnalyzerTranslation(Nortadex); }
        }

        public string ScanToString
        {
            get { return CustomizationUtility.GetQRScanTranslation(Nortadex); }
        }

        public string ArchiveToString
        {
            get { return CustomizationUtility.GetArchiveTranslation(Nortadex, true); }
        }


        #region Commands

        public ICommand BleScanCommand
        {
            // Each read of this property, like the two below, returns a new command instance.
            get { return new MvxCommand(CMDBleScan); }
        }

        public ICommand QrScanCommand
        {
            get { return new MvxCommand(CMDQrScan); }
        }

        public ICommand ArchiveCommand
        {
            get { return new MvxCommand(CMDArchive); }
        }


        private void CMDBleScan()
        {
            try
            {
                // The scan screen receives the BleTIO layer and a null second argument.
                NavigateTo<ScanViewModel, ScanParameter>(new ScanParameter(MITEVEX.VCom.e_VComLayer.BleTIO, null));
            }
            catch (Exception e)
            {
                // The log source names the target view model, as in the other two handlers.
                Logger.E("SSetST0026", e, nameof(ScanViewModel));
            }
        }

        private void CMDQrScan()
        {
            try
            {
                NavigateTo<QrScanViewModel>();
            }
            catch (Exception e)
            {
                Logger.E("SSetST0024", e, nameof(QrScanViewModel));
            }
        }

        private void CMDArchive()
        {
            try
            {
                NavigateTo<AnalysisArchiveViewModel>();
            }
            catch (Exception e)
            {
                Logger.E("SSetST0025", e, nameof(AnalysisArchiveViewModel));
            }
        }
        #endregion
    }
}
