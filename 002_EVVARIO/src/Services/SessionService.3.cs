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
        public async Task<bool> UpdateManuf(K2Configuration0 config0)
        {
            return (bool)AnaSrv.i.m(config0);
        }

        public async Task<bool> UpdateRetailer(Configuration02 config2, InfoService infoservice)
        {
            return (bool)AnaSrv.i.n(config2, infoservice);
        }

        public async Task Reboot()
        {
            AnaSrv.i.d(true);
        }

        public bool PrintSupportedByAna => AnaSrv?.j ?? false;

        public async Task<SENSOR_CORRECTION> SensorLinearizationRead(byte sensorPos1Based)
        {
            return ((SENSOR_CORRECTION)AnaSrv.i.k(sensorPos1Based));
        }

        public async Task<bool> SensorLinearizationWrite(byte sensorPos1Based, SENSOR_CORRECTION seneCorr)
        {
            AnaSrv.i.o(sensorPos1Based, seneCorr);
            return true;
        }

        private async Task<bool> AnaMemoryEraseAsync(uint? allCustomerId_or_reg, uint? j1InterventoId_or_reg, uint? sampleNumberOrNullForAverage_or_reg)
        {
            return (bool)AnaSrv.i.u(allCustomerId_or_reg, j1InterventoId_or_reg, sampleNumberOrNullForAverage_or_reg);
        }

        private async Task AnaMemoryWriteSelectionAsync(uint? allCustomerId_or_reg, uint? j1InterventoId_or_reg, uint? sampleNumberOrNullForAverage_or_reg)
        {
            AnaSrv.i.v(allCustomerId_or_reg, j1InterventoId_or_reg, sampleNumberOrNullForAverage_or_reg);
        }

        public bool PrintCurrentStart(e_PrintTicket ticket)
        {
            if(Stage == e_SessionStage.Print)
            {
                ayf.Publish(new MessageTranslation(this, LanguageManager.Instance[3182, false]));
                return false;
            }
            else if (Stage != e_SessionStage.Pinging && Stage != e_SessionStage.Snap)
            {
                ayf.Publish(new MessageTranslation(this, LanguageManager.Instance[3115, false]));
                return false;
            }
            LogI($"{"sessionservice:printcurrent start"}Printer is ble:{AnaSrv?.PrinterIsBle}", nameof(PrintCurrentStart));
            ayf.Publish<MessageProgressPrinting>(
                new MessageProgressPrinting(this, 1));
            Stage = e_SessionStage.Print;
            ayt = Task.Run(async () =>
            {
                
                return true;
            });
            return true;
        }

        /// <returns>False when another print is running or the session is not ready to print, else true</returns>
        public bool PrintDbStart(uint customerId, uint? j1InterventoId = null,
            uint? sampleNumberOrNullForAverage = null,
            List<int?> j1SampleIds = null)
        {
            if (Stage == e_SessionStage.Print)
            {
                ayf.Publish(new MessageTranslation(this, LanguageManager.Instance[3182, false]));
                return false;
            }
            else if (Stage != e_SessionStage.Pinging)
            {
                ayf.Publish(new MessageTranslation(this, LanguageManager.Instance[3115, false]));
                return false;
            }
            LogI(string.Format("PrintDbStart start:Pinging:{0} LoginfoAccessPoint:cid {1} LoginfoAccessPoint:interv{2} LoginfoAccessPoint:sample{3} LoginfoAccessPoint {4}",
                new object[] { AnaSrv?.PrinterIsBle, customerId, j1InterventoId, sampleNumberOrNullForAverage, j1SampleIds?.Count }),
                nameof(PrintDbStart));
            ayf.Publish<MessageProgressPrinting>(
                new MessageProgressPrinting(this, 
                    1, 
                    customerId, 
                    j1InterventoId,
                    sampleNumberOrNullForAverage
                ));
            Stage = e_SessionStage.Print;
            ayt = Task.Run(async () =>
            {

                return true;
            });
            return true;
        }

        public async Task<bool> DeleteChemistRecordAsync(string caller, uint record = 1)
        {
            try
            {
                int customerID = 999999;
                AnaSrv.i.x(caller, customerID, record);
                return true;
            }
            catch(Exception ex)
            {
                LogE("Deleting the chemist record failed", ex, nameof(DeleteChemistRecordAsync));
                return false;
            }
        }


        public void StoreTopStackedViewModel(object viewModel)
        {
            try
            {
                azc = viewModel;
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
                if (ayi.RuntimePlatform == e_RuntimePlatform.Android)
                {
                    var vm = azc as BaseContentViewModel;
                    if (vm != null)
                    {
                        LogD("ViewDisappearing", nameof(DisappearCurrentViewModel));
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
                if (ayi.RuntimePlatform == e_RuntimePlatform.Android)
                {
                    var vm = azc as BaseContentViewModel;
                    if (vm != null)
                    {
                        LogD("ViewAppearing", nameof(AppearCurrentViewModel));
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

        public Task<bool> PumpStart(bool userButton)
        {
            return ChangeStrategy(true, userButton);
        }

        public Task<bool> PumpStop(bool userButton)
        {
            return ChangeStrategy(false, userButton);
        }

        public bool PumpStatus => azb;

        public bool CsvRealTime => azk?.CsvWriting ?? false;

        public string CsvPath => azk?.CsvReportPath;
        public bool Sleeping
        {
            get { return ap; }
            private set { ap = value; }
        }
        
        /// <summary>
        /// Toggle required for the visual state of the button.
        /// </summary>
        public void CsvRealTimeToggle(string path, string notes)
        {
            try
            {
                if (azk?.CsvWriting == true)
                    azk.StopCsv();
                else
                {
                    if (azk?.StartCSVWriting(path, notes) != true)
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
                if (azk?.CsvWriting == true)
                {
                    LogW("Stopping the periodic H2 writing", nameof(H2PeriodicToggle));
                    azk?.StopCsv();
                    (AnaSrv.i as K2LibSessionManager)?.StopH2Periodic();
                }
                else
                {
                    LogI(string.Concat("Starting the periodic H2 writing to ", completePath, "."), nameof(H2PeriodicToggle));
                    if (azk?.StartCSVWriting(completePath, notes) != true)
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
            return (bool)AnaSrv.i.aa(customerToUpload);
        }

        public bool MemoriesUploadAllowed(bool registryOnly)
        {
            if (AnaSrv != null)
            {
                if (AnaSrv.J1)
                    return true;
                if (AnaSrv.MemorySlotsDownloaded)
                    return AnaSrv.MemorySlotsDownloaded;
                else
                    AnalysisDownloadAll(registryOnly, 1);
            }
            return false;
        }

        public void AutozeroH2ForcedStart()
        {
            azi = true;
        }

        /// <summary>
        /// https://docs.microsoft.com/en-us/app-center/sdk/analytics/xamarin-ios
        /// </summary>
        public void AppCenterOneTimeEventTrack()
        {
            if (!azj)
            {
                var tmpData = new System.Collections.Generic.Dictionary<string, string>();

                tmpData.Add("GooglePlayServicesStatus", ayj.GetGooglePlayServicesStatus().ToString());

                EVVARIO.Functions.AppCenterUtils.TrackEvent("Servicio google play", tmpData);
                azj = true;
            }
        }

        internal async Task CycleSleepAsync(int ro)
        {
            AnaSrv.i.t(ro);
        }
    }
}
