/*
 * Shows the rows of a QR report and can save a freshly scanned one. Prepare stores the navigation
 * parameter, and the bound properties read from it. The save command is guarded by the same
 * FromScan flag that shows the button. Saving hands the report's raw text to the memories service
 * and then opens the archive.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AASW08_Lib.Core.Report;
using EVVARIO.Interfaces;
using EVVARIO.Services;
using Microsoft.Extensions.Logging;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace EVVARIO.ViewModels
{
    /// <summary>
    /// The rows of a report read from a QR code; one just scanned can be kept in the archive as a new memory.
    /// </summary>
    public class QrResultViewModel : BaseContentViewModel<QrReportInfo>
    {
        private QrReportInfo _info;

        public QrResultViewModel(ILoggerFactory logP, IUtilInfo util, IMvxNavigationService navigation, IMvxMessenger messenger, IPrefService prefs, IUIDialog dialog, IVComService vcomService)
            : base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
        {
            FooterVisibled = true;
        }

        /// <summary>
        /// The parameter may be null; every reader below uses null-conditional access so the page
        /// still shows.
        /// </summary>
        public override void Prepare(QrReportInfo parameter)
        {
            _info = parameter;
        }

        /// <summary>
        /// Each read with no info or no report yields a new empty list, so bindings never get null.
        /// </summary>
        public List<QrReport.QrReportItem> Items => _info?.Report?.Items ?? new List<QrReport.QrReportItem>();

        /// <summary>
        /// Only a report just scanned is saved: an archived one is there already.
        /// </summary>
        public bool SaveVisible => _info?.FromScan ?? false;

        public IMvxAsyncCommand SaveCommand => new MvxAsyncCommand(SaveAsync);

        private async Task SaveAsync()
        {
            // This repeats SaveVisible because the command can run even when the button is hidden;
            // an archived report, or one with no report object, returns here without saving.
            if (!SaveVisible || _info.Report == null)
                return;
            try
            {
                Busy = true;
                // The service is resolved at save time. It gets the report's RawContent, the text
                // as scanned, rather than the parsed items.
                var memory = await Mvx.IoCProvider.Resolve<IMemoriesService>().AddNewMemoryQR(_info.Report.RawContent);
                // The id part of the log line is empty when the service returns null.
                Logger.I("QR saved as memory " + memory?.Id, nameof(QrResultViewModel));
                await NavigateTo<AnalysisArchiveViewModel>();
            }
            catch (Exception ex)
            {
                // On failure the page stays open and a toast reports it.
                Logger.E(nameof(SaveAsync), ex, nameof(QrResultViewModel));
                PromptToast(LanguageManager.Instance[3359]);
            }
            finally
            {
                // Busy is cleared in finally so a failed save does not leave the page locked.
                Busy = false;
            }
        }
    }
}
