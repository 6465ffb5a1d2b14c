/*
 * Exposes the session's public entry points for saving analyzer configuration, rebooting, sensor
 * linearization, pump control, the CSV and H2 recording toggles, and printing. Most of these entry
 * points delegate to private SessionService members. The two print starters check Stage: they
 * refuse while a print is running or when the session is not ready, and otherwise set Stage to
 * Print, publish a first progress step and run the print on a background task stored in
 * _printTask. The view-model helpers share _topStackedViewModel, which StoreTopStackedViewModel
 * sets and which only Android uses to replay disappear and appear events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System.Threading.Tasks;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.ViewModels;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Report;
using AASW08_Lib.Core.K2.Data.Analyzer;
using AASW08_Lib.Core.Data.Analyzer;
using static AASW08_Lib.Core.Communication.CommandConstants;
using static AASW08_Lib.Core.Data.Analyzer.DataStructs;
using Google.Protobuf.WellKnownTypes;
using MITEVEX.J1Comm;
using MITEVEX.Lang.Core;
using EVVARIO.Models;
#pragma warning disable XF0002
namespace EVVARIO.Services
{
    public sealed partial class SessionService : ISessionService
    {
        /// <summary>
        /// Goes through the manufacturer-privilege overload of SaveConfiguration, which caches
        /// config0 locally only when the analyzer accepts the write.
        /// </summary>
        public async Task<bool> UpdateManuf(K2Configuration0 config0)
        {
            return await SaveConfiguration(config0);
        }

        /// <summary>
        /// Uses the operator-privilege overload; after a successful write, a non-null infoservice
        /// is restarted with fresh add-on CRCs.
        /// </summary>
        public async Task<bool> UpdateRetailer(Configuration02 config2, InfoService infoservice)
        {
            return await SaveConfiguration(config2, infoservice);
        }

        public async Task Reboot()
        {
            await K1ManagedReboot();
        }

        /// <summary>
        /// Yields false when no analyzer service exists, so callers need no null check of their
        /// own.
        /// </summary>
        public bool PrintSupportedByAna => AnaSrv?.CanPrint ?? false;

        /// <summary>
        /// The position is passed through unchanged; callers count sensors from 1.
        /// </summary>
        public async Task<SENSOR_CORRECTION> SensorLinearizationRead(byte sensorPos1Based)
        {
            return await GetSensorCorrections(sensorPos1Based);
        }

        public async Task<bool> SensorLinearizationWrite(byte sensorPos1Based, SENSOR_CORRECTION seneCorr)
        {
            // SetSensorCorrections takes the correction first and the position second, the reverse
            // of this method's parameters.
            return await SetSensorCorrections(seneCorr, sensorPos1Based);
        }

        public bool PrintCurrentStart(e_PrintTicket ticket)
        {
            // A running print is checked first, so its message wins over the stage message.
            if(Stage == e_SessionStage.Print)
            {
                _messenger.Publish(new MessageTranslation(this, LanguageManager.Instance[3182, false]));
                return false;
            }
            else if (Stage != e_SessionStage.Pinging && Stage != e_SessionStage.Snap)
            {
                // Reached for every stage other than Print, Pinging and Snap.
                _messenger.Publish(new MessageTranslation(this, LanguageManager.Instance[3115, false]));
                return false;
            }
            LogI($"{"sessionservice:printcurrent start"}Printer is ble:{AnaSrv?.PrinterIsBle}", nameof(PrintCurrentStart));
            _messenger.Publish<MessageProgressPrinting>(
                new MessageProgressPrinting(this, 1));
            // Stage is set before the task is queued, so a second call made right away is rejected
            // by the Print check above.
            Stage = e_SessionStage.Print;
            // A true return only means the print was started; PrintCurrent reports the real
            // outcome through translated messages and progress.
            _printTask = Task.Run(async () =>
            {
                return await PrintCurrent(ticket);
            });
            return true;
        }

        /// <returns>False when another print is running or the session is not ready to print, else true</returns>
        public bool PrintDbStart(uint customerId, uint? j1InterventoId = null,
            uint? sampleNumberOrNullForAverage = null,
            List<int?> j1SampleIds = null)
        {
            // Unlike PrintCurrentStart, this accepts only the Pinging stage; Snap is refused here.
            if (Stage == e_SessionStage.Print)
            {
                _messenger.Publish(new MessageTranslation(this, LanguageManager.Instance[3182, false]));
                return false;
            }
            else if (Stage != e_SessionStage.Pinging)
            {
                _messenger.Publish(new MessageTranslation(this, LanguageManager.Instance[3115, false]));
                return false;
            }
            LogI(string.Format("PrintDbStart start:Pinging:{0} LoginfoAccessPoint:cid {1} LoginfoAccessPoint:interv{2} LoginfoAccessPoint:sample{3} LoginfoAccessPoint {4}",
                new object[] { AnaSrv?.PrinterIsBle, customerId, j1InterventoId, sampleNumberOrNullForAverage, j1SampleIds?.Count }),
                nameof(PrintDbStart));
            // The progress message carries the customer, intervention and sample, so listeners can
            // tell which record is printing.
            _messenger.Publish<MessageProgressPrinting>(
                new MessageProgressPrinting(this, 
                    1, 
                    customerId, 
                    j1InterventoId,
                    sampleNumberOrNullForAverage
                ));
            Stage = e_SessionStage.Print;
            _printTask = Task.Run(async () =>
            {
                // Here customerId becomes tabId, j1InterventoId becomes key and the sample number
                // becomes printFor; only the count of j1SampleIds is read later.
                return await DownloadUploadPrintAsync(customerId, j1InterventoId, sampleNumberOrNullForAverage, j1SampleIds);
            });
            return true;
        }

        /// <summary>
        /// Any exception is logged and turned into false; DownloadUploadPrintAsync relies on that
        /// false to abort the print.
        /// </summary>
        public async Task<bool> DeleteChemistRecordAsync(string caller, uint record = 1)
        {
            try
            {
                int customerID = 999999;
                return await DeleteRecords(record, caller);
            }
            catch(Exception ex)
            {
                LogE("Deleting the chemist record failed", ex, nameof(DeleteChemistRecordAsync));
                return false;
            }
        }


        /// <summary>
        /// Keeps the reference that AppearCurrentViewModel and DisappearCurrentViewModel later
        /// replay lifecycle calls on.
        /// </summary>
        public void StoreTopStackedViewModel(object viewModel)
        {
            try
            {
                _topStackedViewModel = viewModel;
            }
            catch(Exception ex)
            {
                LogE("Storing the top view model failed", ex, nameof(StoreTopStackedViewModel));
            }
        }

        private void DisappearCurrentViewModel()
        {
            try
            {
                // On other platforms this does nothing.
                if (_utilInfo.RuntimePlatform == e_RuntimePlatform.Android)
                {
                    // A stored object that is not a BaseContentViewModel is skipped without error.
                    var vm = _topStackedViewModel as BaseContentViewModel;
                    if (vm != null)
                    {
                        LogD("ViewDisappearing", nameof(DisappearCurrentViewModel));
                        // Disappearing and Disappeared are called back to back, in the normal
                        // lifecycle order.
                        vm.ViewDisappearing();
                        vm.ViewDisappeared();
                    }
                }
            }
            catch (Exception ex)
            {
                LogE("Disappearing the current view model failed", ex, nameof(DisappearCurrentViewModel));
            }
        }

        private void AppearCurrentViewModel()
        {
            try
            {
                if (_utilInfo.RuntimePlatform == e_RuntimePlatform.Android)
                {
                    var vm = _topStackedViewModel as BaseContentViewModel;
                    if (vm != null)
                    {
                        LogD("ViewAppearing", nameof(AppearCurrentViewModel));
                        // Appearing is followed by Appeared, mirroring the order used when
                        // disappearing.
                        vm.ViewAppearing();
                        vm.ViewAppeared();
                    }
                }
            }
            catch (Exception ex)
            {
                LogE("Appearing the current view model failed", ex, nameof(AppearCurrentViewModel));
            }
        }

        /// <summary>
        /// Start and stop share ChangeStrategy and differ only in the first argument.
        /// </summary>
        public Task<bool> PumpStart(bool userButton)
        {
            return ChangeStrategy(true, userButton);
        }

        public Task<bool> PumpStop(bool userButton)
        {
            return ChangeStrategy(false, userButton);
        }

        /// <summary>
        /// Returns the stored _pumpStatus flag without querying the analyzer.
        /// </summary>
        public bool PumpStatus => _pumpStatus;

        /// <summary>
        /// False and null when no real-time report object exists.
        /// </summary>
        public bool CsvRealTime => _realTimeReport?.CsvWriting ?? false;

        public string CsvPath => _realTimeReport?.CsvReportPath;
        public bool Sleeping
        {
            get { return _sleeping; }
            private set { _sleeping = value; }
        }
        
        /// <summary>
        /// Toggle required for the visual state of the button.
        /// </summary>
        public void CsvRealTimeToggle(string path, string notes)
        {
            try
            {
                // Chooses by the current CsvWriting flag: a running recording is stopped,
                // otherwise a new one is started.
                if (_realTimeReport?.CsvWriting == true)
                    _realTimeReport.StopCsv();
                else
                {
                    // Comparing with != true treats both a false return and a missing
                    // _realTimeReport as failure; the thrown exception is only logged below.
                    if (_realTimeReport?.StartCSVWriting(path, notes) != true)
                        throw new Exception("CSV writing could not be started");
                }   
            }
            catch(Exception ex)
            {
                LogE("Toggling the CSV writing failed", ex, nameof(CsvRealTimeToggle));
            }
        }
        
        /// <summary>
        /// Toggle required for the visual state of the button.
        /// </summary>
        public void H2PeriodicToggle(string completePath, string notes)
        {
            try
            {
                // Reads the same CsvWriting flag as CsvRealTimeToggle, so both toggles act on one
                // shared recording state.
                if (_realTimeReport?.CsvWriting == true)
                {
                    LogW("Stopping the periodic H2 writing", nameof(H2PeriodicToggle));
                    // When the session is not a K2LibSessionManager, the as-cast yields null and
                    // only the CSV writing is stopped.
                    _realTimeReport?.StopCsv();
                    (AnaSrv.KxSession as K2LibSessionManager)?.StopH2Periodic();
                }
                else
                {
                    LogI(string.Concat("Starting the periodic H2 writing to ", completePath, "."), nameof(H2PeriodicToggle));
                    if (_realTimeReport?.StartCSVWriting(completePath, notes) != true)
                        throw new Exception("Periodic H2 writing could not be started");
                }
            }
            catch (Exception ex)
            {
                LogE("Toggling the periodic H2 writing failed", ex, nameof(H2PeriodicToggle));
            }
        }

        public async Task<bool> MemoriesExistsJ1(TabCustomer customerToUpload)
        {
            // Uses the analysis cancellation token, so cancelling the analysis also cancels this
            // check.
            return await AnaSrv.AnaJ1MemoriesExists(customerToUpload, _analysisCts.Token);
        }

        public bool MemoriesUploadAllowed(bool registryOnly)
        {
            if (AnaSrv != null)
            {
                // J1 analyzers are allowed at once, without any slot download.
                if (AnaSrv.J1)
                    return true;
                // Before the slots are downloaded, this calls AnalysisDownloadAll and returns
                // false, so a caller must ask again later.
                if (AnaSrv.MemorySlotsDownloaded)
                    return AnaSrv.MemorySlotsDownloaded;
                else
                    AnalysisDownloadAll(registryOnly, 1);
            }
            // Also reached when no analyzer service exists.
            return false;
        }

        public void AutozeroH2ForcedStart()
        {
            // Only sets the flag here; the forced H2 autozero itself is handled where
            // _autoZeroH2Forced is read.
            _autoZeroH2Forced = true;
        }

        /// <summary>
        /// https://docs.microsoft.com/en-us/app-center/sdk/analytics/xamarin-ios
        /// </summary>
        public void AppCenterOneTimeEventTrack()
        {
            // Tracks the event at most once per SessionService instance; the flag is set only
            // after TrackEvent returns, so an exception leaves it unset.
            if (!_appCenterOneTimeTracked)
            {
                var tmpData = new System.Collections.Generic.Dictionary<string, string>();

                tmpData.Add("GooglePlayServicesStatus", _uiDialog.GetGooglePlayServicesStatus().ToString());

                EVVARIO.Functions.AppCenterUtils.TrackEvent("Servicio google play", tmpData);
                _appCenterOneTimeTracked = true;
            }
        }
    }
}
