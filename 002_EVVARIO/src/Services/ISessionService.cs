using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using static AASW08_Lib.Core.Data.Analyzer.DataStructs;
using AASW08_Lib.Core.Data.Models;
using EVVARIO.Models;
using mitevex.j1grpc.Core;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using EVVARIO.ViewModels;

namespace EVVARIO.Services {
  /// <summary>
  /// Flags, so several failure codes can be combined in the ulong returned by AnalysisStart; zero
  /// means success.
  /// </summary>
  [Flags]
  public enum e_SSReturnCodes : ulong {
    Success = 0,
    AnalysisStartWrongStage = 1 << 0,
    AnalysisStartException = 1 << 1
  }

  /// <summary>
  /// Stages of the analyzer session, from power off through connection steps to snap and print.
  /// </summary>
  public enum e_SessionStage {
    PowerOff,
    Idle,
    Connecting,
    SerialNumber,
    BootStrap,
    Pinging,
    Snap,
    Print,
    FatalBlockingError,
    FileSnap,
    SettingLogging,
    StoppingLogging,
    PrintInterrupted
  }

  /// <summary>
  /// Implementation: SessionService
  /// </summary>
  public interface ISessionService {
    /// <summary>
    /// See <see cref="e_SessionStage"/>
    /// </summary>
    e_SessionStage Stage { get; }

    /// <summary>
    /// 0-100, based on Stage
    /// </summary>
    int Progress { get; }

    /// <summary>
    /// Instance of the executing service
    /// </summary>
    AnalyzerService AnaSrv { get; }

    /// <summary>
    /// Called to update the connection layer.
    /// Does not return null!
    /// </summary>
    Task<int> UpdateConnectionLayer(string caller, string deviceName);

    /// <summary>
    /// Start the whole protocol in a safely manner (ACL vs VCom)
    /// </summary>
    /// <returns>
    /// The first bool is about boot:
    ///   true->booted can analyze
    ///   false->has not booted yet can not analyze
    /// The second bool is about login:
    ///   true->logged in
    ///   false->has not logged in you need to login
    /// </returns>
    Task<(bool booted, bool loggedCorrectly)> Bootstrap(EVVARIO.Models.Device analyzer, bool pairModeFast, bool forceBootstrapFromRecap);

    /// <summary>
    /// Stop the whole protocol
    /// </summary>
    bool Stop(string caller, bool unpaired);

    /// <summary>
    /// Pair and Unpair act on the device held as PairedDevice.
    /// </summary>
    void Pair();

    /// <summary>
    /// Unpair current
    /// </summary>
    void Unpair();

    /// <summary>
    /// Tokens of the J1 cloud login that IsLogged depends on.
    /// </summary>
    string IdToken { get; set; }
    string RefreshToken { get; set; }
    /// <summary>
    /// J1 logged in
    /// </summary>
    bool IsLogged { get; }
    /// <summary>
    /// By default logging out also unpairs the analyzer.
    /// </summary>
    void Logout(bool unpairing = true);

    EVVARIO.Models.Device PairedDevice { get; }
    bool IsPaired { get; }
    /// <summary>
    /// Reports pairing as stored in preferences and returns the stored scan name.
    /// </summary>
    bool IsPairedPrefs(out string scanName);

    /// <summary>
    /// Used for displaying current soft/fw version available on J1
    /// </summary>
    AnalyzerSoftwareUpdate SoftwareUpdate { get; }

    /// <summary>
    /// Start analysis.
    /// </summary>
    Task<ulong> AnalysisStart(string caller, bool recovering, AnalysisViewModelParameter anParam);

    Task AnalysisStop();

    /// <summary>
    /// The record number defaults to 1.
    /// </summary>
    Task<bool> DeleteChemistRecordAsync(string caller, uint record = 1);

    Task<bool> AnalysisSaveManual();

    /// <summary>
    /// One entry point for start, pause and stop of automatic datalogger saving, chosen by ssp.
    /// </summary>
    Task<bool> AnalysisSaveAutomaticStartPauseStop(e_AnalysisDataloggerCmd ssp);

    /// <param name="j1CustomerToAttach"></param>
    /// <param name="j1SiteToAttach"></param>
    Task<(Models.TabCustomer j1CustomerSaved, Models.TabIntervento j1InterventoSaved)> AnalysisDownload1(Models.TabCustomer j1CustomerToAttach, Models.TabSito j1SiteToAttach,
      Dictionary<uint, string> sampleNotes1Based);

    /// <summary>
    /// Saves all memories
    /// </summary>
    void AnalysisDownloadAll(bool registryOnly, int? retries = null);

    /// <summary>
    /// Downloads a single memory slot, retrying up to retries times.
    /// </summary>
    Task<bool> AnalysisDownloadChemistBySlotId(int retries, ushort memNum);

    /// <summary>
    /// Toggles periodic H2 logging to the file at completePath.
    /// </summary>
    void H2PeriodicToggle(string completePath, string notes);

    Task<bool> UpdateConfiguration(AnalyzerConfiguration config);

    void UpdateConfiguration4(AnalyzerConfigurationH2 configH2);

    Task<bool> UpdateConfigurationMeasList(AnalyzerConfiguration config);

    void DownloadAllFuels(int? retries);

    Task<bool> DownloadAllSensors();

    Task<bool> DownloadInfoService();

    bool PrintSupportedByAna { get; }
    bool PrintCurrentStart(CommandConstants.e_PrintTicket ticket);
    /// <summary>
    /// Prints from the local database; a null sample id prints the average instead of a single
    /// sample.
    /// </summary>
    bool PrintDbStart(uint customerId, uint? j1InterventoId = null, uint? sampleIdOrNullForAverage = null, List<int?> j1SampleIds = null);
    /// <summary>
    /// Keeps the top view model so the session can return to it after printing.
    /// </summary>
    void StoreTopStackedViewModel(object viewModel);

    Task<bool> Sleep(bool toSleep);

    bool Sleeping { get; }

    /// <summary>
    /// userButton tells whether the user pressed the pump button or the app started the pump.
    /// </summary>
    Task<bool> PumpStart(bool userButton);
    Task<bool> PumpStop(bool userButton);

    bool PumpStatus { get; }

    bool CsvRealTime { get; }
    string CsvPath { get; }

    object LastState { get; set; }

    BackupItem LastBackup { get; set; }

    /// <summary>
    /// Toggles real-time CSV logging; CsvRealTime and CsvPath expose the current state.
    /// </summary>
    void CsvRealTimeToggle(string path, string notes);

    /// <summary>
    /// pattern is passed to the analyzer together with the edited fuel.
    /// </summary>
    Task<bool> UpdateFuel(FuelLib fuelEdited, byte pattern);

    Task<bool> UpdateManuf(AASW08_Lib.Core.K2.Data.Analyzer.K2Configuration0 config0);

    Task<bool> UpdateRetailer(AASW08_Lib.Core.Data.Analyzer.Configuration02 config2, InfoService infoservice);

    Task Reboot();

    Task<bool> UpdateOperators(ObservableCollection<AASW08_Lib.Core.Data.Analyzer.Operator> operators);

    Task<bool> UpdateAlarms(AASW08_Lib.Core.Data.Analyzer.Alarms alarms);

    /// <summary>
    /// Sensor positions are 1-based.
    /// </summary>
    Task<SENSOR_CORRECTION> SensorLinearizationRead(byte sensorPos1Based);

    Task<bool> SensorLinearizationWrite(byte sensorPos1Based, SENSOR_CORRECTION seneCorr);

    Task<bool> MemoriesExistsJ1(TabCustomer customerToUpload);

    bool MemoriesUploadAllowed(bool registryOnly);

    void AutozeroH2ForcedStart();

    void AppCenterOneTimeEventTrack();

    /// <summary>
    /// success is false when the reminder could not be read; the other fields then have no meaning.
    /// </summary>
    Task<(bool success, ushort year, byte month, byte day, byte noticeDayBeforeToExpire)> MaintenanceReminderRead();

    Task<bool> MaintenanceReminderWrite(bool enable, ushort year, byte month, byte day, byte noticeDayBeforeToExpire);

    Task<bool> ScontrinoHeaderRead();

    Task<bool> ScontrinoHeaderWrite(AASW08_Lib.Core.Data.Analyzer.Headers headers);

    float FirmwareVersion { get; }
  }
}
