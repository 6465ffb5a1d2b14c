using System;
using AASW08_Lib.Core.Report;
using EVVARIO.Interfaces;
using EVVARIO.Services;
using Microsoft.Extensions.Logging;
using MITEVEX.Utility.Core;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace EVVARIO.ViewModels
{
    /// <summary>
    /// Reads a QR code through the platform's scanner while the page shows; the text read opens the QR result.
    /// </summary>
    public class QrScanViewModel : BaseContentViewModel
    {
        public QrScanViewModel(ILoggerFactory logP, IUtilInfo util, IMvxNavigationService navigation, IMvxMessenger messenger, IPrefService prefs, IUIDialog dialog, IVComService vcomService)
            : base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
        {
            FooterVisibled = true;
            QrMode = true;
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            _Dialog.QrScanStart();
        }

        public override void ViewDisappearing()
        {
            _Dialog.QrScanStop();
            base.ViewDisappearing();
        }

        /// <summary>
        /// The platform's scanner hands over the text it read.
        /// </summary>
        public IMvxCommand<string> QrScannedCommand => new MvxCommand<string>(async raw =>
        {
            try
            {
                if (string.IsNullOrEmpty(raw))
                    return;
                await NavigateTo<QrResultViewModel, QrReportInfo>(new QrReportInfo(true) { Report = new QrReport(raw) });
            }
            catch (Exception ex)
            {
                Logger.E(nameof(QrScannedCommand), ex, nameof(QrScanViewModel));
            }
        });
    }
}
