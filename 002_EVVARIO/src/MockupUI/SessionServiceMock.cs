/*
 * Stands in for the analyzer session service by giving canned results instead of talking to a
 * device. The Stage property is the shared state: changing it publishes
 * MessageSessionStageChanged, and the snap loop keeps running only while it is Snap. Bootstrap
 * fills AnalyzerDataProvider.AnalyzerData with fixed K0 configuration, fuel and version data after
 * a two-second delay. AnalysisStart then starts a background loop that publishes
 * MessageSnapResponse about once a second until AnalysisStop or another stage change ends it. Pair
 * only works after a fast-mode Bootstrap, because only that path sets the device it stores in
 * preferences.
 */
using EVVARIO.Functions;
using EVVARIO.Models;
using EVVARIO.Services;
using EVVARIO.ViewModels;
using AASW08_Lib.Core;
using AASW08_Lib.Core.Common;
using AASW08_Lib.Core.Communication.Commands;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Analyzer.Alarm;
using AASW08_Lib.Core.Data.Analyzer.DataStructs;
using AASW08_Lib.Core.Data.K0.Errors;
using AASW08_Lib.Core.Exceptions;
using AASW08_Lib.Core.K0.Data.Analyzer;
using AASW08_Lib.Core.Logic.Calculations.Corrections;
using AASW08_Lib.Core.Logic.Calculations.Emissions;
using AASW08_Lib.Core.Logic.Calculations.Limits;
using AASW08_Lib.Core.Models.Alarm;
using AASW08_Lib.Core.Protocol;
using AASW08_Lib.Core.Report;
using AASW08_Lib.Core.Data.Utils;
using AASW08_Lib.Core.Logic.Calculations.Efficiency;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using AASW08_Lib.Core.Data.Models;

namespace EVVARIO.MockupUI
{
    public class SessionServiceMock : ISessionService
    {
        IMvxMessenger mMessenger;
        IPrefService mPrefService;
        Device deviceToBootstrap;
        Device devicePaired;
        /// <summary>
        /// Backing field for Stage; assign through the property so that listeners are notified.
        /// </summary>
        e_SessionStage stage;
        public bool PumpStatus { get; set; }
        public e_SessionStage Stage
        {
            get
            {
                return stage;
            }
            private set
            {
                // The new value is stored before the early return, so the published message reads
                // the new stage, and setting the same stage again publishes nothing.
                bool hasChange = value != stage;
                stage = value;
                if (!hasChange) return;
                // The constructor sets Stage before mMessenger is assigned, so the
                // null-conditional call keeps that first assignment from throwing.
                mMessenger?.Publish(new MessageSessionStageChanged(this, Stage, PairedDevice));
            }
        }
        /// <summary>
        /// True only between a non-fast Bootstrap, which sets devicePaired, and the next Unpair or
        /// Bootstrap.
        /// </summary>
        public bool IsPaired => devicePaired != null;

        public bool CsvRealTime => throw new NotImplementedException();

        /// <summary>
        /// Value for the third column of some snap data rows: "CE" under the it-IT culture and "TM"
        /// for any other culture, chosen once in the constructor.
        /// </summary>
        string m_PRINTER_SIGN_CODE = "CE";
        public SessionServiceMock(IMvxMessenger messenger, IPrefService prefs)
        {
            Stage = e_SessionStage.Idle;
            mMessenger = messenger;
            mPrefService = prefs;
            // The culture is read only here, so a later language change does not switch the sign
            // code.
            if (LanguageManager.Instance.Culture.Name != "it-IT")
            {
                m_PRINTER_SIGN_CODE = "TM";
            }
        }

        /// <summary>
        /// Always reports a pairing, with the fixed RFM300 name as the BLE id and an empty COM id.
        /// </summary>
        public bool IsPairedPrefs(out string ble, out string com)
        {
            ble = AASW08_Lib.Core.UartConnectionML.DEV_RFM300_NAME;
            com = "";
            return true;
        }

        public void AnalysisDownload1(int? pippo)
        {
            // Replaces the current memory slot with an empty K0 record number 1, then reports the
            // download as finished.
            AnalyzerDataProvider.AnalyzerData.MemorySlotCurrent = (MemorySlotLib)Record.FromEmpty(e_AnalyzerType.K0, 1);
            mMessenger.Publish(new MessageRecordsDownloaded(this, true, true));
        }
        public void AnalysisDownloadAll(int? retries) { }
        public Task<bool> AnalysisSaveAutomaticStartPauseStop(byte ssp)
        {
            return Task.FromResult(true);
        }
        public async Task<bool> AnalysisSaveManual()
        {
            await Task.Delay(1000);
            return true;
        }
        public void H2PeriodicToggle(string completePath, string notes)
        {
        }
        /// <summary>
        /// Stage must be Snap before the runner starts, because its loop runs only while Stage is
        /// Snap; the method returns true without waiting for any data.
        /// </summary>
        public bool AnalysisStart()
        {
            Logger.W("Session Service", "Cant Start Analysis ");
            this.Stage = e_SessionStage.Snap;
            Task.Run(() => SnapTaskRunner());
            return true;
        }

        public void AnalysisStop()
        {
            // Leaving Snap makes the runner exit at its next loop check, about one second later at
            // most.
            Stage = e_SessionStage.Pinging;
        }
        /// <summary>
        /// Both devices are cleared first. Fast mode keeps the analyzer as the device to pair and
        /// ends at Idle; the other mode treats it as already paired and ends at Pinging.
        /// </summary>
        public async Task<bool> Bootstrap(Device analyzer, int timeoutMs, bool pairModeFast)
        {
            this.deviceToBootstrap = null;
            this.devicePaired = null;
            if (pairModeFast)
            {
                Stage = e_SessionStage.SerialNumber;
                deviceToBootstrap = analyzer;
            }
            else
            {
                Stage = e_SessionStage.BootStrap;
                devicePaired = analyzer;
            }
            await Task.Delay(2000);
            // A fresh K0AnalyzerData replaces any earlier data, so fuels and memory slots from a
            // previous session are dropped.
            AnalyzerDataProvider.AnalyzerData = new K0AnalyzerData();
            AnalyzerDataProvider.AnalyzerData.Configuration4 = new K0Configuration4();
            AnalyzerDataProvider.AnalyzerData.Configuration4.Record = 1;
            AnalyzerDataProvider.AnalyzerData.Configuration4.Combustible = 1;
            // The fuel is built from a 256-byte buffer and given Number 1, the same value set in
            // Configuration4.Combustible.
            Fuel fuel = new Fuel(new byte[256]) { Number = 1 };
            AnalyzerDataProvider.AnalyzerData.FuelsAddCurrent(fuel);
            AnalyzerDataProvider.AnalyzerData.Configuration4.DataloggerPeriodUNI10389 = 4;
            AnalyzerDataProvider.AnalyzerData.Configuration4.DataloggerMode = DATA_LOGGER_MODE_ENUM.OFF;
            AnalyzerDataProvider.AnalyzerData.Configuration2 = new K0Configuration2();
            AnalyzerDataProvider.AnalyzerData.Configuration2.Sernum = "Serial Number: 00000001";
            AnalyzerDataProvider.AnalyzerData.VComVersionSystemT = new VComVersionSystemT();
            // Firmware is copied to a local, changed and assigned back, so the change reaches the
            // property even if VERSION_FW is a struct.
            VERSION_FW tempfw = AnalyzerDataProvider.AnalyzerData.VComVersionSystemT.Firmware;
            tempfw.version = HexUtils.GetStringsAsByteArray(new List<String> { "1.2.3-feelingr" }, 0xff);
            AnalyzerDataProvider.AnalyzerData.VComVersionSystemT.Firmware = tempfw;
            AnalyzerDataProvider.AnalyzerData.VComVersionSystemT.ProductCode = HexUtils.GetStringsAsByteArray(new List<String> { K0VComVersionDataT.PRODUCT_CODE }, 0xff);
            // Saved tells listeners that the preferences and configuration just filled in can be
            // read.
            mMessenger.Publish(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Saved, ""));
            if (pairModeFast) Stage = e_SessionStage.Idle;
            else
            {
                Stage = e_SessionStage.Pinging;
                mMessenger.Publish(new MessageSessionStageChanged(this, Stage, PairedDevice));
            }
            return true;
        }
        public async Task<bool> DeleteRecord1Async(string cvaller)
        {
            await Task.Delay(1000);
            return true;
        }

        public void DownloadFuels(int? pippo)
        {
            mMessenger.Publish(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.FuelsLoaded, ""));
        }

        public void DownloadInfoService()
        {
            mMessenger.Publish(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.FuelsLoaded, ""));
        }

        public void StoreTopStackedViewModel(object viewModel) { }
        public Task<bool> Sleep(bool toSleep)
        {
            return Task.FromResult(true);
        }
        public Device PairedDevice => devicePaired;
        /// <summary>
        /// Needs deviceToBootstrap, which only a fast-mode Bootstrap sets and Stop clears; without
        /// it, the property accesses throw NullReferenceException.
        /// </summary>
        public void Pair()
        {
            mPrefService.Set<Prefs.BLE_PAIRED_DEVICE_BLE>(deviceToBootstrap.BleConnectionId);
            mPrefService.Set<Prefs.BLE_PAIRED_DEVICE_COM>(deviceToBootstrap.ComConnectionId);
            mMessenger.Publish(new MessageDevicePairedChanged(this, deviceToBootstrap));
        }
        /// <summary>
        /// The ticket, memory and sample arguments are not used. The stage saved at the start is
        /// restored after two seconds and overwrites any stage set in between. If this is called
        /// during Snap, the runner may see Print and exit, and restoring Snap does not start it
        /// again.
        /// </summary>
        public async Task<bool> PrintStart(e_PrintTicket ticket, int? memoryId = null, ushort sampleStart = 1, ushort samplesCount = 0xFFFF)
        {
            var saveStage = Stage;
            Stage = e_SessionStage.Print;
            await Task.Delay(2000);
            Stage = saveStage;
            return true;
        }
        /// <summary>
        /// PumpStatus changes at once; userButton is not used.
        /// </summary>
        public void PumpStart(bool userButton)
        {
            Task.Delay(1000);
            PumpStatus = true;
        }
        public void PumpStop(bool userButton)
        {
            Task.Delay(1000);
            PumpStatus = false;
        }
        /// <summary>
        /// Clears only the device waiting to be paired; devicePaired stays, so IsPaired does not
        /// change.
        /// </summary>
        public void Stop(string caller)
        {
            deviceToBootstrap = null;
            Stage = e_SessionStage.Idle;
        }

        /// <summary>
        /// Empties both stored connection ids and publishes a null device before returning to Idle.
        /// Stop then also clears the device waiting to be paired.
        /// </summary>
        public void Unpair()
        {
            mPrefService.Set<Prefs.BLE_PAIRED_DEVICE_BLE>("");
            mPrefService.Set<Prefs.BLE_PAIRED_DEVICE_COM>("");
            devicePaired = null;
            mMessenger.Publish(new MessageDevicePairedChanged(this, null));
            Stage = e_SessionStage.Idle;
            Stop("");
        }

        public String IdToken { get; set; }
        public String RefreshToken { get; set; }
        /// <summary>
        /// Always true, so callers never see a logged-out state; Logout changes nothing.
        /// </summary>
        public bool IsLogged
        {
            get
            {
                return true;
            }
        }
        public void Logout()
        {

        }
        /// <summary>
        /// The configuration is not stored; only a Saved notice is published.
        /// </summary>
        public void UpdateConfiguration4(AnalyzerConfiguration config)
        {
            mMessenger.Publish(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Saved, ""));
        }
        public void UpdateConfiguration6(AnalyzerConfiguration config)
        {
            mMessenger.Publish(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Saved, ""));
        }

        public void ChangeConnectionType(string caller)
        {

        }
        public void CsvRealTimeToggle(string path, string notes)
        {
            throw new NotImplementedException();
        }
        public Task<bool> UpdateFuel(Fuel fuelEdited)
        {
            throw new NotImplementedException();
        }

        public Task<bool> UpdateOperators(Operators ops)
        {
            throw new NotImplementedException();
        }

        public Task<bool> UpdateRetailer(Configuration02 config2, InfoService infoservice)
        {
            throw new NotImplementedException();
        }

        public Task<bool> UpdateAlarms(Alarms alarms)
        {
            throw new NotImplementedException();
        }

        public void UpdateConfiguration4(AnalyzerConfigurationH2 configH2)
        {
            throw new NotImplementedException();
        }

        public Task<int> UploadMemoriesMetadata(IEnumerable<MemorySlot> memories, ushort startRecordNumber)
        {
            throw new NotImplementedException();
        }

        public ushort GetNextFreeRecordNumber(ushort startRecordNumber1based, List<MemorySlotLib> adp)
        {
            throw new NotImplementedException();
        }

        public void AnalysisDownloadMobile(int? retries, ushort memNum)
        {
            throw new NotImplementedException();
        }

        public void AutozeroH2ForcedStart()
        {
            throw new NotImplementedException();
        }

        public void AppCenterOneTimeEventTrack()
        {
        }

        public Task MaintenanceRead()
        {
            throw new NotImplementedException();
        }

        public Task<bool> MaintenanceWrite(byte[] maintenanceEditing)
        {
            throw new NotImplementedException();
        }

        public Task ScontrinoHeaderRead()
        {
            throw new NotImplementedException();
        }

        public Task<bool> ScontrinoHeaderWrite(byte[] headersFull)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Waits five seconds, then builds and publishes one fixed report about every second while
        /// Stage is Snap. An exception is swallowed and skips the one-second sleep, so the next
        /// pass starts at once.
        /// </summary>
        private void SnapTaskRunner()
        {
            Thread.Sleep(5000);
            while (Stage == e_SessionStage.Snap)
            {
                try
                {
                    DataOutput output = new K0DataOutput();
                    output.PrintReportData = new ReportData(LanguageManager.Instance.Culture.Name, null);
                    // Each row has four strings: an Italian label, the localized label, a sign or
                    // extra value, and a value. The date and time rows read DateTime.Now on every
                    // pass, formatted for the current culture.
                    output.PrintReportData.DataMatrix = new string[,]
                    {
                        { "Temperatura Aria   °C", LanguageManager.Instance[(int)LanguageConstants.TEMPERATURE_AIR], "", "28.7"},
                        { "Data / Ora", LanguageManager.Instance[(int)LanguageConstants.DATET], "", DateTimeUtils.ToShortDateString(DateTime.Now, LanguageManager.Instance.Culture.Name) },
                        { "Pressione Aria   mbar", LanguageManager.Instance[(int)LanguageConstants.ID_TEST], "", DateTimeUtils.ToLongTimeString(DateTime.Now, LanguageManager.Instance.Culture.Name) },
                        { "Temperatura fumi °C", LanguageManager.Instance[(int)LanguageConstants.TEMPERATURE_FLUE], m_PRINTER_SIGN_CODE, ""},
                        { "Ossigeno (O2)      %", LanguageManager.Instance[(int)LanguageConstants.OXYGEN], m_PRINTER_SIGN_CODE, "13,77"},
                        { "Monossido di carbonio (CO) ppm", LanguageManager.Instance[(int)LanguageConstants.CARBON_MONOXIDE_UNC], "39 (0)", "0 (0)"}
                    };

                    mMessenger.Publish(new MessageSnapResponse(this, output, false, H2PeriodicStats.GetSnapDefault(), "TEST"));
                    Thread.Sleep(1000);
                }
                catch
                {

                }
            }
            Logger.W("aa", "sleep then exit snapping");
        }
    }
}
