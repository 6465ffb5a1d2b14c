/*
 * Lets the user edit the application's settings for language, report output, backup and memory
 * upload, working on copies that are written back only on save. The constructor fills these copies
 * from the preference store and from PrefProvider. Each setter changes its copy, calls UpdatePanel
 * to recompute IsChanged by comparing every copy with the stored values, and raises change
 * notifications for the bound view. Save checks the backup path, writes each value back, clears
 * IsChanged and closes the view. When the view disappears with unsaved changes, the user is asked
 * whether to save first.
 */
using System.Linq;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Report;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Services;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace EVVARIO.ViewModels
{
    /// <summary>
    /// Main Settings ViewModel
    /// </summary>
    public class SettingsViewModel : BaseContentViewModel
    {
        /// <summary>
        /// If no service was injected, BugReportSendCommand returns without sending anything.
        /// </summary>
        private readonly IBugReporterService _BugReporterService;

        //Language
        private MITEVEX.Lang.Core.Language _Lang;

        //Report format
        private MITEVEX.Lang.EnumTrans<AASW08_Lib.Core.Report.AnalyzerReportType> _ReportFormat;

        /// <summary>
        /// Built once in the constructor from Constants.ReportTypes using the base class's Dealer
        /// value, so the choices offered depend on it.
        /// </summary>
        private List<MITEVEX.Lang.EnumTrans<AASW08_Lib.Core.Report.AnalyzerReportType>> _ReportFormats;

        /// <summary>
        /// Built once in the constructor; ReportCsvFlow picks the entry whose Enum equals the
        /// CsvReportFlow held in _ReportSettings.
        /// </summary>
        private List<MITEVEX.Lang.EnumTrans<AASW08_Lib.Core.Report.CSV_REPORT_TYPE_FORMAT>> _ReportCsvFlows;

        /// <summary>
        /// Assigned by the field initializer before the constructor body runs; FileCreationMode
        /// looks up the current choice in this list.
        /// </summary>
        private List<MITEVEX.Lang.EnumTrans<AASW08_Lib.Core.Report.AnalyzerReportFileCreationType>> _FileCreationModes = ReportSettings.FileCreationModes;

        //Backup
        private bool _BackupEnabled;

        /// <summary>
        /// Working copy of the backup retention days; UpdatePanel compares it with
        /// PrefProvider.Instance.BackupDays, and only Save writes it back.
        /// </summary>
        private int _BackupDays;

        /// <summary>
        /// Working copy of the backup folder; Save stops when backup is enabled and this is null,
        /// empty or whitespace.
        /// </summary>
        private string _BackupPath;

        // Memory upload
        private List<string> _MemoryUploadRules;

        /// <summary>
        /// The constructor sets this to an entry of _MemoryUploadRules. Save stores its index in
        /// that list, not its text, and saves a value that is not in the list as index 0.
        /// </summary>
        private string _MemoryUploadRuleSelected;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="logP"></param>
        /// <param name="util"></param>
        /// <param name="messenger"></param>
        /// <param name="prefs"></param>
        /// <param name="dialog"></param>
        /// <param name="navigation"></param>
        public SettingsViewModel(ILoggerFactory logP, IUtilInfo util, IMvxMessenger messenger, IPrefService prefs, IUIDialog dialog, IMvxNavigationService navigation, IBugReporterService bugReporter, IVComService vcomService) : base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
        {
            // Both lists are built before _ReportFormat, because the lookup that follows searches
            // ReportFormats.
            _ReportCsvFlows = Constants.ReportCSVFlows();
            _ReportFormats = Constants.ReportTypes(Dealer);
            // Selects the format whose enum name matches the stored preference, with the H2 name
            // as the default when nothing is stored. If no entry in the Dealer-based list matches,
            // _ReportFormat stays null, and Save then writes H2.
            _ReportFormat = ReportFormats.FirstOrDefault(r => r.Enum.ToString() == base._Prefs.Get<Prefs.APP_REPORT_FORMAT>(AnalyzerReportType.H2.ToString(), false));

            //_Lang
            _Lang = null;
            // Finds the language whose ISOCodeComplete equals the stored override; when nothing
            // matches, _Lang stays null. The loop does not break, so if several languages share
            // the code, the last one wins.
            foreach (MITEVEX.Lang.Core.Language lang in MITEVEX.Lang.Core.LanguageManager.Instance.Languages)
            {
                if (lang.ISOCodeComplete == (base._Prefs.Get<Prefs.APP_LANGUAGE_OVERRIDE>("", true)))
                {
                    _Lang = lang;
                }
            }

            // Report settings
            _ReportSettings = PrefProvider.Instance.ReportSettings(_UtilInfo);

            //Bug reporter
            _BugReporterService = bugReporter;

            //Backup
            _BackupEnabled = PrefProvider.Instance.BackupEnabled;
            _BackupDays = PrefProvider.Instance.BackupDays;
            // These backup values are compared with the same PrefProvider properties in
            // UpdatePanel, so the backup section counts as changed only after the user edits it.
            _BackupPath = PrefProvider.Instance.BackupFullPath;

            //Memory upload
            if (util.RuntimePlatform == e_RuntimePlatform.Windows)
            {
                // The three localized entries must stay in the order of the upload rule
                // enumeration, because the rule is stored and restored by position.
                _MemoryUploadRules = new List<string>() { MITEVEX.Lang.Core.LanguageManager.Instance[3862], MITEVEX.Lang.Core.LanguageManager.Instance[3863], MITEVEX.Lang.Core.LanguageManager.Instance[3864] };
            }
            else
            {
                //There is not a global memory folder on iOS. Let's uncheck this option.
                _MemoryUploadRules = new List<string>() { MITEVEX.Lang.Core.LanguageManager.Instance[3862], MITEVEX.Lang.Core.LanguageManager.Instance[3863] };
            }
            // Turns the stored rule into a list index that is always within the list, so the
            // indexer on the next line cannot go out of range.
            int pos = GetArchiveUploadRulePostion();
            // Starts as the entry for the stored rule, so UpdatePanel sees no memory upload change
            // until the user picks another entry.
            _MemoryUploadRuleSelected = _MemoryUploadRules[pos];
        }

        /// <summary>
        /// BugReportVisible and QrAndDataloggerMode only forward Constants flags so the view can
        /// show or hide sections; neither raises change notifications.
        /// </summary>
        public bool BugReportVisible
        {
            get
            {
                return Constants.BugReportEnabled;
            }
        }

        public bool QrAndDataloggerMode
        {
            get
            {
                return Constants.QrAndDataloggerMode;
            }
        }

        #region Language

        /// <summary>
        /// Default languages
        /// </summary>
        public List<MITEVEX.Lang.Core.Language> Languages
        {
            get
            {
                return MITEVEX.Lang.Core.LanguageManager.Instance.Languages;
            }
        }

        /// <summary>
        /// Selected language
        /// </summary>
        public MITEVEX.Lang.Core.Language Language
        {
            get
            {
                return _Lang;
            }
            set
            {
                // SetProperty returns true only when the value actually differs, so UpdatePanel
                // runs only on a real change.
                if (SetProperty(ref _Lang, value))
                {
                    UpdatePanel();
                }
            }
        }

        #endregion Language

        #region Reports

        /// <summary>
        /// Report formats
        /// </summary>
        public List<MITEVEX.Lang.EnumTrans<AnalyzerReportType>> ReportFormats
        {
            get
            {
                return _ReportFormats;
            }
        }

        /// <summary>
        /// Current report format
        /// </summary>
        public MITEVEX.Lang.EnumTrans<AnalyzerReportType> ReportFormat
        {
            get
            {
                return _ReportFormat;
            }
            set
            {
                // UpdatePanel runs only when the selection really changes.
                if (SetProperty(ref _ReportFormat, value))
                {
                    UpdatePanel();
                }
                // These two are raised even when the value did not change, because both are
                // derived from ReportFormat.
                RaisePropertyChanged(() => ReportBannerVisible);
                RaisePropertyChanged(() => CsvSeparatorVisible);
            }
        }

        /// <summary>
        /// Banner visibile per il report H2
        /// </summary>
        public bool ReportBannerVisible
        {
            get
            {
                // True only for the H2 format when the base class's H2AnyKind is false. A null
                // ReportFormat gives false, because the null-conditional result never equals H2.
                return ReportFormat?.Enum == AnalyzerReportType.H2 && !H2AnyKind;
            }
        }

        public bool CsvSeparatorVisible
        {
            get
            {
                return ReportFormat?.Enum == AnalyzerReportType.CSV;
            }
        }

        /// <summary>
        /// Settings per il report H2
        /// </summary>
        public string ReportBannerFile
        {
            get
            {
                return _ReportSettings.BannerFilePath;
            }
            set
            {
                // Writes into the report settings object that the constructor got from
                // PrefProvider; UpdatePanel takes this section's changed state from
                // _ReportSettings.IsChanged.
                _ReportSettings.BannerFilePath = value;
                UpdatePanel();
                RaisePropertyChanged(() => ReportBannerFile);
                // The two derived properties are raised as well, because both read
                // ReportBannerFile.
                RaisePropertyChanged(() => ReportBannerFileIsDefault);
                RaisePropertyChanged(() => ReportBannerFileName);
            }
        }

        public bool ReportBannerFileIsDefault
        {
            get
            {
                // An empty path and the platform default path both count as default, so clearing
                // the field and resetting it look the same to the view.
                return string.IsNullOrEmpty(ReportBannerFile) || ReportBannerFile == EVVARIO.Functions.Prefs.APP_REPORT_BANNER_PATH.PlatformDefault(_UtilInfo);
            }
        }

        public string ReportBannerFileName
        {
            get
            {
                // In the default case the name comes from the platform default path, so an empty
                // ReportBannerFile still shows a file name.
                if (ReportBannerFileIsDefault)
                {
                    return System.IO.Path.GetFileName(EVVARIO.Functions.Prefs.APP_REPORT_BANNER_PATH.PlatformDefault(_UtilInfo));
                }
                else
                {
                    return System.IO.Path.GetFileName(ReportBannerFile);
                }
            }
        }

        public int CSVSamplesPerFile
        {
            get
            {
                return _ReportSettings.SamplesPerFile;
            }
            set
            {
                // Like the other report setters that follow, this writes into _ReportSettings,
                // calls UpdatePanel and only then notifies the view, so IsChanged is recomputed
                // before the binding refreshes.
                _ReportSettings.SamplesPerFile = value;
                UpdatePanel();
                RaisePropertyChanged(() => CSVSamplesPerFile);
            }
        }

        public string CSVSeparator
        {
            get
            {
                return _ReportSettings.ReportDataSeparator;
            }
            set
            {
                _ReportSettings.ReportDataSeparator = value;
                UpdatePanel();
                RaisePropertyChanged(() => CSVSeparator);
            }
        }

        public int CSVTickTime
        {
            get
            {
                return _ReportSettings.TickTimeSeconds;
            }
            set
            {
                _ReportSettings.TickTimeSeconds = value;
                UpdatePanel();
                RaisePropertyChanged(() => CSVTickTime);
            }
        }

        public DateTime? CSVStartDate
        {
            get
            {
                return _ReportSettings.StartDate;
            }
            set
            {
                _ReportSettings.StartDate = value;
                UpdatePanel();
                RaisePropertyChanged(() => CSVStartDate);
                RaisePropertyChanged(() => CSVStartDateEnabled);
            }
        }

        public bool CSVStartDateEnabled
        {
            get
            {
                // Whether a start date exists is the only thing that decides the enabled state; no
                // separate flag is kept.
                return CSVStartDate.HasValue;
            }
            set
            {
                // Switching the option on seeds the current time and switching it off clears the
                // date. The assignment goes through the CSVStartDate setter, which stores the
                // value in _ReportSettings and raises CSVStartDateEnabled.
                if (value == true)
                    CSVStartDate = DateTime.Now;
                else
                    CSVStartDate = null;

                UpdatePanel();
                RaisePropertyChanged(() => CSVStartDate);
            }
        }

        public DateTime? CSVEndDate
        {
            get
            {
                return _ReportSettings.EndDate;
            }
            set
            {
                _ReportSettings.EndDate = value;
                UpdatePanel();
                RaisePropertyChanged(() => CSVEndDate);
                RaisePropertyChanged(() => CSVEndDateEnabled);
            }
        }

        public bool CSVEndDateEnabled
        {
            get
            {
                return CSVEndDate.HasValue;
            }
            set
            {
                // Seeds an end date one hour ahead, so switching on both options at the same
                // moment, for example at 10:00, gives a default range from 10:00 to 11:00.
                if (value == true)
                    CSVEndDate = DateTime.Now.AddHours(1);
                else
                    CSVEndDate = null;
                UpdatePanel();
                RaisePropertyChanged(() => CSVEndDate);
            }
        }

        public bool CSVH2SkipAutozero
        {
            get
            {
                return _ReportSettings.H2AutoZeroSkip;
            }
            set
            {
                _ReportSettings.H2AutoZeroSkip = value;
                UpdatePanel();
                RaisePropertyChanged(() => CSVH2SkipAutozero);
            }
        }

        public bool H2Periodic
        {
            get
            {
                // False whenever H2AnyKind is false, because && stops before PrefProvider is
                // asked; otherwise the PrefProvider result decides.
                return H2AnyKind && PrefProvider.Instance.H2Periodic(H2AnyKind);
            }
        }

        public int MaxLengthCompany
        {
            get
            {
                // Fixed value the view can bind as the length limit for the company text; the
                // Company setter itself accepts any length.
                return 48;
            }
        }

        public bool PrintCompanyData
        {
            get
            {
                return _ReportSettings.PrintCompanyData;
            }
            set
            {
                _ReportSettings.PrintCompanyData = value;
                UpdatePanel();
                RaisePropertyChanged(() => PrintCompanyData);
            }
        }

        public string Company
        {
            get
            {
                return _ReportSettings.Company;
            }
            set
            {
                _ReportSettings.Company = value;
                UpdatePanel();
                RaisePropertyChanged(() => Company);
            }
        }

        public string CompanyPhone
        {
            get
            {
                return _ReportSettings.CompanyPhone;
            }
            set
            {
                _ReportSettings.CompanyPhone = value;
                UpdatePanel();
                RaisePropertyChanged(() => CompanyPhone);
            }
        }

        public string CompanyAddress1
        {
            get
            {
                return _ReportSettings.CompanyAddress1;
            }
            set
            {
                _ReportSettings.CompanyAddress1 = value;
                UpdatePanel();
                RaisePropertyChanged(() => CompanyAddress1);
            }
        }

        public string CompanyAddress2
        {
            get
            {
                return _ReportSettings.CompanyAddress2;
            }
            set
            {
                _ReportSettings.CompanyAddress2 = value;
                UpdatePanel();
                RaisePropertyChanged(() => CompanyAddress2);
            }
        }

        public string CompanyAddress3
        {
            get
            {
                return _ReportSettings.CompanyAddress3;
            }
            set
            {
                _ReportSettings.CompanyAddress3 = value;
                UpdatePanel();
                RaisePropertyChanged(() => CompanyAddress3);
            }
        }

        public List<MITEVEX.Lang.EnumTrans<AnalyzerReportFileCreationType>> FileCreationModes
        {
            get
            {
                return _FileCreationModes;
            }
        }

        public MITEVEX.Lang.EnumTrans<AnalyzerReportFileCreationType> FileCreationMode
        {
            get
            {
                // Maps the stored FileSplitStrategy back to its list entry; gives null if the list
                // has no entry for that value.
                return FileCreationModes.FirstOrDefault(r => r.Enum.Equals(_ReportSettings.FileSplitStrategy));
            }
            set
            {
                // The incoming entry is dereferenced, so this setter expects a non-null selection.
                _ReportSettings.FileSplitStrategy = value.Enum;
                UpdatePanel();
                RaisePropertyChanged(() => FileCreationMode);
            }
        }

        public bool AddTimestamp
        {
            get
            {
                return _ReportSettings.ReportAnalyzerTimestamp;
            }
            set
            {
                _ReportSettings.ReportAnalyzerTimestamp = value;
                UpdatePanel();
                RaisePropertyChanged(() => AddTimestamp);
            }
        }

        public bool ExportAnalyzerData
        {
            get
            {
                return _ReportSettings.ReportAnalyzerExportAnalyzerData;
            }
            set
            {
                _ReportSettings.ReportAnalyzerExportAnalyzerData = value;
                UpdatePanel();
                RaisePropertyChanged(() => ExportAnalyzerData);
            }
        }

        public bool ExportPlantData
        {
            get
            {
                return _ReportSettings.ReportAnalyzerExportPlantData;
            }
            set
            {
                _ReportSettings.ReportAnalyzerExportPlantData = value;
                UpdatePanel();
                RaisePropertyChanged(() => ExportPlantData);
            }
        }

        public bool ExportSamples
        {
            get
            {
                return _ReportSettings.ReportAnalyzerExportSamples;
            }
            set
            {
                _ReportSettings.ReportAnalyzerExportSamples = value;
                UpdatePanel();
                RaisePropertyChanged(() => ExportSamples);
            }
        }

        public bool ExportPlantMeasures
        {
            get
            {
                return _ReportSettings.ReportAnalyzerExportPlantMeasures;
            }
            set
            {
                _ReportSettings.ReportAnalyzerExportPlantMeasures = value;
                UpdatePanel();
                RaisePropertyChanged(() => ExportPlantMeasures);
            }
        }

        /// <summary>
        /// Joins two localized strings with " *" between them, and does so again on every read.
        /// </summary>
        public string LabelExportAvgSample { get { return MITEVEX.Lang.Core.LanguageManager.Instance[30] + " *" + MITEVEX.Lang.Core.LanguageManager.Instance[1302]; } }

        public bool ExportAvgSample
        {
            get
            {
                return _ReportSettings.ReportExportAvgSample;
            }
            set
            {
                _ReportSettings.ReportExportAvgSample = value;
                UpdatePanel();
                RaisePropertyChanged(() => ExportAvgSample);
            }
        }

        public List<MITEVEX.Lang.EnumTrans<CSV_REPORT_TYPE_FORMAT>> ReportCsvFlows
        {
            get
            {
                return _ReportCsvFlows;
            }
        }

        public MITEVEX.Lang.EnumTrans<CSV_REPORT_TYPE_FORMAT> ReportCsvFlow
        {
            get
            {
                // Maps the stored CsvReportFlow back to its list entry; gives null if no entry
                // carries that value.
                return ReportCsvFlows.FirstOrDefault(r => r.Enum.Equals(_ReportSettings.CsvReportFlow));
            }
            set
            {
                // As with FileCreationMode, a null selection cannot be assigned, because
                // value.Enum is read.
                _ReportSettings.CsvReportFlow = value.Enum;
                UpdatePanel();
                RaisePropertyChanged(() => ReportCsvFlow);
            }
        }

        #endregion Reports

        #region Backup

        /// <summary>
        /// Backup abilitato
        /// </summary>
        public bool BackupEnabled
        {
            get
            {
                return _BackupEnabled;
            }
            set
            {
                // Unlike Language and ReportFormat, the backup setters assign and notify even when
                // the value is unchanged.
                _BackupEnabled = value;
                UpdatePanel();
                RaisePropertyChanged(() => BackupEnabled);
            }
        }

        /// <summary>
        /// Giorni da mantenere nello storico
        /// </summary>
        public int BackupDays
        {
            get
            {
                return _BackupDays;
            }
            set
            {
                _BackupDays = value;
                UpdatePanel();
                RaisePropertyChanged(() => BackupDays);
            }
        }

        /// <summary>
        /// Percorso per il backup
        /// </summary>
        public string BackupPath
        {
            get
            {
                return _BackupPath;
            }
            set
            {
                // Not checked here; Save rejects an empty path only while backup is enabled.
                _BackupPath = value;
                UpdatePanel();
                RaisePropertyChanged(() => BackupPath);
            }
        }

        #endregion Backup

        #region Memory upload

        /// <summary>
        /// Fixed for the lifetime of the view model: three entries on Windows and two on other
        /// platforms.
        /// </summary>
        public List<string> MemoryUploadRules { get { return _MemoryUploadRules; } }

        public string MemoryUploadRuleSelected
        {
            get
            {
                return _MemoryUploadRuleSelected;
            }
            set
            {
                // Any string is accepted; UpdatePanel compares it, by text, with the entry at the
                // stored rule's position.
                _MemoryUploadRuleSelected = value;
                UpdatePanel();
                RaisePropertyChanged(() => MemoryUploadRuleSelected);
            }
        }

        #endregion Memory upload

        #region Commands

        public IMvxCommand SaveCommand
        {
            get
            {
                // A new MvxCommand wrapping Save is created on every read; ViewDisappearing
                // executes it directly.
                return new MvxCommand(Save);
            }
        }

        /// <summary>
        /// The order in this collection have to be trhe same of the SW.Backup.Core.Config.FullBackup.e_ArchiveUploadRule enumeration
        /// </summary>
        private int GetArchiveUploadRulePostion()
        {
            // Uses the byte value of the stored rule as the index into whichever list the
            // constructor built for this platform.
            int pos = (byte)PrefProvider.Instance.ArchiveUploadRule;
            // Values past the last entry fall back to 0. For example, a stored value of 2 with the
            // two-entry list gives index 0.
            if (pos >= _MemoryUploadRules.Count)
                pos = 0;
            return pos;
        }

        public ICommand ReportBannerResetCommand
        {
            get
            {
                return new MvxCommand(()=>
                {
                    // Goes through the ReportBannerFile setter, so IsChanged and the three banner
                    // notifications all follow from this one assignment.
                    ReportBannerFile = EVVARIO.Functions.Prefs.APP_REPORT_BANNER_PATH.PlatformDefault(_UtilInfo);
                });
            }
        }

        public ICommand BugReportSendCommand
        {
            get
            {
                // The async lambda runs as an async void action, so no exception can reach the
                // caller. The outer try covers event tracking and the guard, and the inner one
                // covers sending the report.
                return new MvxCommand(async () =>
                {
                    try
                    {
                        // Tracked before the guard, so the event is recorded even when the command
                        // then does nothing.
                        AppCenterUtils.TrackEvent("UsrAction_BugReportSend");

                        // Returns when no service was injected or Busy is already set, so a second
                        // tap while a report is being sent does nothing.
                        if (_BugReporterService == null || Busy)
                            return;

                        try
                        {
                            I("Sending bug report...");
                            Busy = true;
                            // Called with an empty string argument; the boolean result is only
                            // logged and is not shown to the user.
                            bool resp = await _BugReporterService.ReportBug("");
                            I("Bug report has result: " + resp);
                        }
                        catch (Exception ex)
                        {
                            E("Failed to report bug", ex);
                        }
                        finally
                        {
                            // Busy is cleared even when ReportBug throws, so the command can be
                            // used again.
                            Busy = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        E("Failed to report bug", ex);
                    }
                });

            }
        }

        #endregion Commands

        #region Metodi

        /// <summary>
        /// Aggiorna la proprietà IsChanged
        /// </summary>
        private void UpdatePanel()
        {
            // True as soon as any section differs from what is stored: the report format name, the
            // language override (a null language against a non-blank override, or a different ISO
            // code), the report settings' own IsChanged, the three backup values, or the upload
            // rule text at the stored position. A null _ReportFormat gives null on the left side,
            // so it counts as changed whenever the stored name is non-null.
            IsChanged =
                //Report format
                _ReportFormat?.Enum.ToString() != _Prefs.Get<Prefs.APP_REPORT_FORMAT>(AnalyzerReportType.H2.ToString(), true) ||
                //Language
                (_Lang == null && !string.IsNullOrWhiteSpace(_Prefs.Get<Prefs.APP_LANGUAGE_OVERRIDE>("", true))) ||
                (_Lang != null && _Lang.ISOCodeComplete != _Prefs.Get<Prefs.APP_LANGUAGE_OVERRIDE>("", true)) ||
                //Report settings
                _ReportSettings.IsChanged ||
                //Backup
                _BackupEnabled != PrefProvider.Instance.BackupEnabled ||
                _BackupDays != PrefProvider.Instance.BackupDays ||
                _BackupPath != PrefProvider.Instance.BackupFullPath ||
                //Memory upload
                _MemoryUploadRuleSelected != _MemoryUploadRules[GetArchiveUploadRulePostion()];
        }

        /// <summary>
        /// Salva le impostazioni e torna indietro
        /// </summary>
        private void Save()
        {
            try
            {
                int archiveUploadRuleSelection;

                //Busy
                Busy = true;

                // Validation runs before anything is written, so a rejected save leaves every
                // preference untouched; the finally block still clears Busy after this early
                // return.
                if (_BackupEnabled && string.IsNullOrWhiteSpace(_BackupPath))
                {
                    _Dialog.PromptDisplayOnMainThread(Models.AlertMessage.WarningNotice(MITEVEX.Lang.Core.LanguageManager.Instance[2842]));
                    // The view stays open so the user can set a backup path.
                    return;
                }

                //Report format
                if (_ReportFormat != null)
                    _Prefs.Set<Prefs.APP_REPORT_FORMAT>(_ReportFormat.Enum.ToString());
                else
                    base._Prefs.Set<Prefs.APP_REPORT_FORMAT>(AnalyzerReportType.H2.ToString());

                //Lingua
                _Prefs.Set<Prefs.APP_LANGUAGE_OVERRIDE>(_Lang == null ? "" : _Lang.ISOCodeComplete);

                // Each report setting is written to its own preference key, taking the values that
                // the report setters put into _ReportSettings.
                _Prefs.Set<Prefs.APP_REPORT_BANNER_PATH>(_ReportSettings.BannerFilePath);
                _Prefs.Set<Prefs.APP_REPORT_CSV_SAMPLES_PER_FILE>(_ReportSettings.SamplesPerFile);
                _Prefs.Set<Prefs.APP_REPORT_CSV_TICKTIME>(_ReportSettings.TickTimeSeconds);
                _Prefs.Set<Prefs.APP_REPORT_CSV_SEPARATOR>(_ReportSettings.ReportDataSeparator);
                // Start and stop dates are converted to ticks through
                // DataStructsFunctions.DatetimeToTicks before they are stored.
                _Prefs.Set<Prefs.APP_REPORT_CSV_STARTDATE>(DataStructsFunctions.DatetimeToTicks(_ReportSettings.StartDate));
                _Prefs.Set<Prefs.APP_REPORT_CSV_STOPDATE>(DataStructsFunctions.DatetimeToTicks(_ReportSettings.EndDate));
                _Prefs.Set<Prefs.APP_REPORT_COMPANY_ENABLED>(_ReportSettings.PrintCompanyData);
                _Prefs.Set<Prefs.APP_REPORT_COMPANY>(_ReportSettings.Company);
                _Prefs.Set<Prefs.APP_REPORT_COMPANY_ADDRESS1>(_ReportSettings.CompanyAddress1);
                _Prefs.Set<Prefs.APP_REPORT_COMPANY_ADDRESS2>(_ReportSettings.CompanyAddress2);
                _Prefs.Set<Prefs.APP_REPORT_COMPANY_ADDRESS3>(_ReportSettings.CompanyAddress3);
                _Prefs.Set<Prefs.APP_REPORT_COMPANY_PHONE>(_ReportSettings.CompanyPhone);
                // Enum-valued settings, such as the split strategy here and the CSV flow below,
                // are stored as their integer values.
                _Prefs.Set<Prefs.APP_REPORT_SPLIT_STRATEGY>((int)_ReportSettings.FileSplitStrategy);
                _Prefs.Set<Prefs.APP_REPORT_FILENAME_ADD_TIMESTAMP>(_ReportSettings.ReportAnalyzerTimestamp);
                _Prefs.Set<Prefs.APP_REPORT_EXPORT_ANALYZER_DATA>(_ReportSettings.ReportAnalyzerExportAnalyzerData);
                _Prefs.Set<Prefs.APP_REPORT_EXPORT_PLANT_DATA>(_ReportSettings.ReportAnalyzerExportPlantData);
                _Prefs.Set<Prefs.APP_REPORT_EXPORT_SAMPLES>(_ReportSettings.ReportAnalyzerExportSamples);
                _Prefs.Set<Prefs.APP_REPORT_EXPORT_PLANT_MEASURES>(_ReportSettings.ReportAnalyzerExportPlantMeasures);
                _Prefs.Set<Prefs.APP_REPORT_EXPORT_AVG_SAMPLE>(_ReportSettings.ReportExportAvgSample);

                _Prefs.Set<Prefs.APP_REPORT_CSV_FLOW>((int)_ReportSettings.CsvReportFlow);

                _Prefs.Set<Prefs.APP_REPORT_H2_SKIP_AZ>(_ReportSettings.H2AutoZeroSkip);

                //Backup
                PrefProvider.Instance.BackupEnabled = _BackupEnabled;
                // Backup values go to PrefProvider rather than to preference keys, the same place
                // the constructor read them from.
                PrefProvider.Instance.BackupDays = _BackupDays;
                PrefProvider.Instance.BackupFullPath = _BackupPath;

                // Update the selected memory rule
                archiveUploadRuleSelection = _MemoryUploadRules.FindIndex(x => x == _MemoryUploadRuleSelected);
                // FindIndex returns -1 for text that is not in the list, and that case is stored
                // as rule 0. For example, picking the third entry on Windows gives index 2, which
                // is then cast to the enumeration.
                if (archiveUploadRuleSelection < 0)
                    archiveUploadRuleSelection = 0;
                PrefProvider.Instance.ArchiveUploadRule = (EVVARIO.Functions.Prefs.APP_ARCHIVE_UPLOAD_RULE.e_ArchiveUploadRule)archiveUploadRuleSelection;

                //Resetto IsChanged
                IsChanged = false;

                //Torna indietro
                NavigationService.Close(this);
            }
            catch (Exception ex)
            {
                // A failure partway through leaves the keys written so far saved, IsChanged
                // untouched and the view open; the error is only logged.
                E(nameof(SettingsViewModel), ex);
            }
            finally
            {
                //Busy to false
                Busy = false;
            }
        }
        #endregion Metodi

        #region Log

        /// <summary>
        /// Prefixes the message with the calling member's name, supplied through CallerMemberName,
        /// and tags the entry with the class name.
        /// </summary>
        private void I(string msg, [System.Runtime.CompilerServices.CallerMemberName] string calledBy = "SETTINGS_I")
        {
            Logger.I($"{calledBy}: {msg}", "SettingsViewModel");
        }

        /// <summary>
        /// Works like I, but also passes the optional exception on to Logger.E.
        /// </summary>
        private void E(string msg, Exception ex = null, [System.Runtime.CompilerServices.CallerMemberName] string calledBy = "SETTINGS_E")
        {
            Logger.E($"{calledBy}: {msg}", ex, "SettingsViewModel");
        }


        #endregion Log
        #region View over view models

        /// <summary>
        /// Because this override is async void, the base implementation runs only after the prompt
        /// is answered, and exceptions must be caught here since none can reach the caller.
        /// </summary>
        public async override void ViewDisappearing()
        {
            try
            {
                if (IsChanged)
                {
                    // The awaited answer decides whether the settings are saved before the view is
                    // left.
                    var decision = await PromptDisplayOnMainThread(new Models.AlertMessage(MITEVEX.Lang.Core.LanguageManager.Instance[2900], MITEVEX.Lang.Core.LanguageManager.Instance[3243], MITEVEX.Lang.Core.LanguageManager.Instance[47], MITEVEX.Lang.Core.LanguageManager.Instance[3143]));
                    if (decision)
                    {
                        //Saves the setting and quits the view
                        SaveCommand.Execute();
                        // After saving, the method returns without calling base.ViewDisappearing;
                        // Save itself closes the view when it succeeds.
                        return;
                    }
                }

                // Reached when nothing changed or the user declined, so declined edits are never
                // written to the preferences.
                base.ViewDisappearing();
            }
            catch (Exception ex)
            {
                // Any failure, whether from the prompt or from the save command, is logged, and
                // base.ViewDisappearing is then skipped.
                E("Failed to check order", ex);
            }
        }
        #endregion
    }
}
