/*
 * A view model for a page that edits one stored customer memory and its samples. Prepare stores
 * the navigation parameter and sets the header. Initialize then loads the customer and its samples
 * through the memories service, and ViewAppearing copies the entity's fields into the Slot
 * properties and fills Samples. Edits stay in the Slot fields until SaveAsync copies them back
 * with WriteFields. Before the page is left, or a sample is printed, edited or deleted,
 * CheckStatus offers to save pending changes. Messenger subscriptions feed print and upload
 * progress into the bound progress properties.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Report;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Services;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MITEVEX.J1Comm.Report;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;

namespace EVVARIO.ViewModels
{
    public class AnalysisEditViewModel : BaseContentViewModel<AnalysisEditInfo>
    {
        #region Members

        /// <summary>
        /// Compared with the customer's Family cast to int in EditSampleAsync; when they are equal,
        /// a J1ReportManager is built instead of going through ReportManager.Factory.
        /// </summary>
        private const int J1AnalyzerFamily = 7;

        private readonly IMemoriesService _memoriesService;
        /// <summary>
        /// Bound sample list, refilled by LoadSamples; it holds only the samples that pass its
        /// filter, not every sample of the customer.
        /// </summary>
        private readonly ObservableCollection<TabSample> _samples = new ObservableCollection<TabSample>();
        /// <summary>
        /// Navigation parameter from Prepare; later methods read MemoryId, ShowNext, ShowBack,
        /// GotoArchive and CreatingNewEmptyCustomer from it without a null check.
        /// </summary>
        private AnalysisEditInfo _parameter;
        /// <summary>
        /// Loaded entity, or an empty one when no MemoryId was given; until Initialize runs it is
        /// null, and the Slot setters then never set IsChanged.
        /// </summary>
        private TabCustomer _customer;

        // Fields
        private bool _showFields;

        /// <summary>
        /// Editable copies of the entity's text fields; the entity itself only changes when
        /// WriteFields runs during a save.
        /// </summary>
        private string _slotName;
        private string _slotSurname;
        private string _slotAddress;
        private string _slotPhone;
        private string _slotBoiler;
        private string _slotBoilerAddress;
        private string _slotBoilerPhone;
        private string _slotNotes;
        private string _slotOperator;
        private string _slotOperatorAddress;
        private string _slotOperatorPhone;
        private string _slotOperatorEmail;
        private string _slotSiteName;
        private string _slotEmail;
        /// <summary>
        /// Upload percentage, always kept in the 0–100 range by the UploadProgress setter.
        /// </summary>
        private int _uploadProgress;

        #endregion Members

        #region Constructor

        public AnalysisEditViewModel(ILoggerFactory logP, IUtilInfo util, IMvxNavigationService navigation,
                                     IMvxMessenger messenger, IMemoriesService memoriesService, IPrefService prefs,
                                     IUIDialog dialog, IVComService vcomService) : base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
        {
            _memoriesService = memoriesService;
            // Report settings are read once here; LoadSamples uses them to decide whether average
            // samples are listed.
            _ReportSettings = PrefProvider.Instance.ReportSettings(_UtilInfo);
            FooterVisibled = false;
            _showFields = true;
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Runs before Initialize, so _customer is not yet loaded here; it only stores the
        /// parameter and picks the header text.
        /// </summary>
        public override void Prepare(AnalysisEditInfo parameter)
        {
            LogI(
                 $"{parameter?.MemoryId}");

            _parameter = parameter;

            // A new empty customer takes its header from the parameter; otherwise the header is a
            // localized string, with a second localized string appended when IsQrMemory is true.
            if (_parameter.CreatingNewEmptyCustomer)
                HeaderText = parameter.PageHeaderText;
            else
                HeaderText = $"{LanguageManager.Instance[500]}" +
                             $"{(IsQrMemory ? $" {LanguageManager.Instance[3358]}" : string.Empty)}";
        }

        /// <summary>
        /// Inizializzazione della view, effettua il fetch del record(temporaneo o da effettuare).
        /// </summary>
        public override async Task Initialize()
        {
            try
            {
                await base.Initialize();

                LogI($"Loading memory: {_parameter.MemoryId}");
                Busy = true;

                // With a MemoryId the stored record and its samples are fetched; without one an
                // empty TabCustomer is used, so later code can dereference _customer.
                if (_parameter.MemoryId != null)
                {
                    _customer = await _memoriesService.GetMemoryAndSamples((uint)_parameter.MemoryId);
                    SetCustomerData(_customer, true);
                    LogI(
                         $"Loaded {nameof(TabCustomer)} -Id:{_customer?.Id}");
                }
                else
                {
                    LogI("No customer to load ( request from RecentsList? )");
                    _customer = new TabCustomer();
                }
            }
            catch (Exception ex)
            {
                LogE("Initialize error", ex);
            }
            finally
            {
                // Busy is cleared in finally, so a failed load cannot leave the page stuck in the
                // busy state.
                Busy = false;
            }
        }

        public override void ViewAppearing()
        {
            try
            {
                LogI(
                     $"{this}" +
                     $" -Id:{_customer?.Id}" +
                     $", -HasMemoryId:{_parameter.MemoryId != null}" +
                     $", -ShowNext:{_parameter.ShowNext}");

                base.ViewAppearing();

                // IsChanged is assigned before SetCustomerData. The Slot setters can then only
                // turn it on, never back off.
                IsChanged = _parameter.MemoryId != null && _parameter.ShowNext;
                
                RaisePropertyChanged(() => IsChanged);

                // Slot values are reloaded from the entity each time the page appears, so edits
                // that were not saved before leaving are replaced. An address holding a newline or
                // surrounding blanks differs after normalising, so it also sets IsChanged.
                SetCustomerData(_customer);

                // Subscriptions use ToString() as their key and are made on every appearance.
                // Print progress, translation toasts and memory progress reach the handlers below
                // on the main thread.
                SubscribeOnMainThread<MessageProgressPrinting>(OnProgressPrinting, ToString(), false);
                SubscribeOnMainThread<MessageTranslation>(OnTranslation, ToString(), false);
                SubscribeOnMainThread<MessageProgressMemory>(OnProgressMemory, ToString(), false);
            }
            catch (Exception ex)
            {
                LogE(
                     $"{nameof(ViewAppearing)} =>" +
                     $" TabCustomer: {_customer}" +
                     $", HasMemoryId: {_parameter.MemoryId != null}" +
                     $", ShowNext: {_parameter.ShowNext}",
                     ex);
            }
        }

        /// <summary>
        /// This is async void, so the base call runs first and any save prompt from CheckStatus
        /// completes after the view has begun disappearing.
        /// </summary>
        public override async void ViewDisappearing()
        {
            try
            {
                base.ViewDisappearing();

                LogI(
                     $"'{_customer?.Id}' " +
                     $"{nameof(IsChanged)}={IsChanged}");

                
                await CheckStatus();
            }
            catch (Exception ex)
            {
                LogE($"{nameof(ViewAppearing)}", ex);
            }
        }

        public bool ShowBack => _parameter.ShowBack;

        /// <summary>
        /// False while no customer is loaded.
        /// </summary>
        public bool IsQrMemory => _customer?.HasQrSample ?? false;

        public bool CustomerListButtonVisible => J1;

        #region BINDING PROPERTIES

        public string SlotDate => _customer?.DateFormatted ?? "";

        public string SlotAnalyserSN => _customer?.AnalyserSN ?? "";

        /// <summary>
        /// Each Slot setter follows the same rule: IsChanged becomes true only for a non-null value
        /// on a loaded customer that differs from the entity's field. Setting a value back to the
        /// original never resets the flag.
        /// </summary>
        public string SlotSiteName
        {
            get => _slotSiteName;
            set
            {
                if (value != null && _customer != null && value != _customer.SiteName) IsChanged = true;
                SetProperty(ref _slotSiteName, value);
            }
        }

        public string SlotName
        {
            get => _slotName;
            set
            {
                if (value != null && _customer != null && value != _customer.Name) IsChanged = true;
                SetProperty(ref _slotName, value);
            }
        }

        public string SlotSurname
        {
            get => _slotSurname;
            set
            {
                if (value != null && _customer != null && value != _customer.Surname) IsChanged = true;
                SetProperty(ref _slotSurname, value);
            }
        }

        public string SlotAddress
        {
            get => _slotAddress;
            set
            {
                if (value != null && _customer != null && value != _customer.Address) IsChanged = true;
                SetProperty(ref _slotAddress, value);
            }
        }

        public string SlotPhone
        {
            get => _slotPhone;
            set
            {
                if (value != null && _customer != null && value != _customer.Phone) IsChanged = true;
                SetProperty(ref _slotPhone, value);
            }
        }

        public string SlotEmail
        {
            get => _slotEmail;
            set
            {
                if (value != null && _customer != null && value != _customer.Email) IsChanged = true;
                SetProperty(ref _slotEmail, value);
            }
        }

        public string SlotBoiler
        {
            get => _slotBoiler;
            set
            {
                if (value != null && _customer != null && value != _customer.Boiler) IsChanged = true;
                SetProperty(ref _slotBoiler, value);
            }
        }

        public string SlotBoilerAddress
        {
            get => _slotBoilerAddress;
            set
            {
                if (value != null && _customer != null && value != _customer.BoilerAddress) IsChanged = true;
                SetProperty(ref _slotBoilerAddress, value);
            }
        }

        public string SlotBoilerPhone
        {
            get => _slotBoilerPhone;
            set
            {
                if (value != null && _customer != null && value != _customer.BoilerPhone) IsChanged = true;
                SetProperty(ref _slotBoilerPhone, value);
            }
        }

        public string SlotNotes
        {
            get => _slotNotes;
            set
            {
                if (value != null && _customer != null && value != _customer.Notes) IsChanged = true;
                SetProperty(ref _slotNotes, value);
            }
        }

        public string SlotOperator
        {
            get => _slotOperator;
            set
            {
                if (value != null && _customer != null && value != _customer.Operator) IsChanged = true;
                SetProperty(ref _slotOperator, value);
            }
        }

        public string SlotOperatorAddress
        {
            get => _slotOperatorAddress;
            set
            {
                if (value != null && _customer != null && value != _customer.OperatorAddress) IsChanged = true;
                SetProperty(ref _slotOperatorAddress, value);
            }
        }

        public string SlotOperatorPhone
        {
            get => _slotOperatorPhone;
            set
            {
                if (value != null && _customer != null && value != _customer.OperatorPhone) IsChanged = true;
                SetProperty(ref _slotOperatorPhone, value);
            }
        }

        public string SlotOperatorEmail
        {
            get => _slotOperatorEmail;
            set
            {
                if (value != null && _customer != null && value != _customer.OperatorEmail) IsChanged = true;
                SetProperty(ref _slotOperatorEmail, value);
            }
        }

        public ObservableCollection<TabSample> Samples => _samples;

        /// <summary>
        /// Recomputed only when LoadSamples raises SamplesAreVisible; the null-conditional
        /// comparison yields false for an empty list.
        /// </summary>
        public bool SamplesAreVisible => Samples?.Count > 0;

        public bool SampleProgressVisible => _customer?.ProgressVisible ?? false;

        public int SampleProgressValue => _customer?.Progress ?? 0;

        /// <summary>
        /// Fixed input limits for the bound entry fields: 48 characters for most fields, 146 for
        /// address fields and 128 for notes.
        /// </summary>
        public int MaxLengthName => 48;

        public int MaxLengthAnalyserModel => 48;

        public int MaxLengthAnalyserSN => 48;

        public int MaxLengthOperator => 48;

        public int MaxLengthSurname => 48;

        public int MaxLengthAddress => 146;

        public int MaxLengthPhone => 48;

        public int MaxLengthBoiler => 48;

        public int MaxLengthBoilerAddress => 146;

        public int MaxLengthBoilerPhone => 48;

        public int MaxLengthNotes => 128;

        public int MaxLengthEmail => 48;

        public int MaxLengthSiteName => 48;

        public int MaxLengthOperatorAddress => 146;

        public int MaxLengthOperatorPhone => 48;

        public int MaxLengthOperatorEmail => 48;

        #endregion BINDING PROPERTIES

        #region NUOVO PHOENIX

        /// <summary>
        /// SaveAsync sets this to false after a successful save.
        /// </summary>
        [Obsolete("Come gestire il back multiplo")]
        public bool ShowFields { get => _showFields; set => SetProperty(ref _showFields, value); }

        /// <summary>
        /// The burner labels vary with DealerOrLocale, which is passed as a nullable byte.
        /// </summary>
        public string LabelBurner => LangConsts.Burner((byte?)DealerOrLocale);

        public string LabelBurnerAddress => LangConsts.BurnerAddress((byte?)DealerOrLocale);

        public string LabelName => LangConsts.Name;

        public string LabelSurname => LangConsts.Surname;

        public int UploadProgress
        {
            get => _uploadProgress;
            set
            {
                // Out-of-range values are clamped rather than rejected; for example 130 is stored
                // as 100 and -5 as 0.
                if (value < 0) value = 0;
                if (value > 100) value = 100;

                SetProperty(ref _uploadProgress, value);
            }
        }

        public string ArchiveToString => CustomizationUtility.GetArchiveTranslation(Nortadex, false);

        #endregion NUOVO PHOENIX

        #region COMMANDS

        /// <summary>
        /// Each getter builds a new command instance; SaveCommand is also invoked directly by
        /// CheckStatus with true.
        /// </summary>
        public IMvxCommand<TabSample> PrintCommand => new MvxCommand<TabSample>(OnPrintSample);

        public IMvxAsyncCommand<bool> SaveCommand => new MvxAsyncCommand<bool>(SaveAsync);

        public IMvxAsyncCommand<TabSample> EditSampleCommand => new MvxAsyncCommand<TabSample>(EditSampleAsync);

        public override IMvxCommand<int?> GoBackContentPageCommand => new MvxCommand<int?>(GoBackContentPage);

        public IMvxCommand<TabSample> DeleteSampleCommand => new MvxCommand<TabSample>(DeleteSample);

        #endregion COMMANDS

        /// <summary>
        /// Does nothing unless IsChanged is set. On confirmation it saves through SaveCommand with
        /// fromStatusCheck true, so SaveAsync stays on the page instead of navigating.
        /// </summary>
        private async Task CheckStatus()
        {
            if (IsChanged)
            {
                LogI($"Checking status for id: {_customer.Id}");
                // Confirmation dialog made of localized title, message and button texts; an
                // affirmative answer leads to a save.
                if (await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900],
                                                                     $"{string.Format(LanguageManager.Instance[3716], LanguageManager.Instance[30])}",
                                                                     $"{LanguageManager.Instance[47]}",
                                                                     $"{LanguageManager.Instance[3143]}",
                                                                     false)))
                {
                    LogI("Saving ");
                    await SaveCommand.ExecuteAsync(true);

                    LogI("Saved page");
                }
                else
                {
                    LogW("No need to save");
                }
            }
        }

        /// <summary>
        /// Pushes the value into the entity, then raises both progress properties, which read their
        /// values from _customer.
        /// </summary>
        private void UpdateProgress(int progress)
        {
            try
            {
                _customer.ProgressUpdate(progress);
                RaisePropertyChanged(() => SampleProgressVisible);
                RaisePropertyChanged(() => SampleProgressValue);
            }
            catch (Exception ex)
            {
                LogE("ProgressUpdater error", ex);
            }
        }

        private void OnProgressPrinting(MessageProgressPrinting message)
        {
            try
            {
                LogI("=> " + message + " session stage: " + _SessionService.Stage);

                // Progress is accepted when the session is in the Print stage and the value lies
                // between 0 and 100. A value of exactly 100 is accepted in any stage. For example,
                // 50 outside Print is ignored, while 100 outside Print goes through.
                if (((_SessionService.Stage == e_SessionStage.Print)
                     && (message.Progress >= 0)
                     && (message.Progress <= 100))
                    || (message.Progress == 100))
                {
                    ProgressUpdater(message.Progress, message.MemoryDatabaseId);
                }
            }
            catch (Exception ex)
            {
                LogE("ProgressPrinting Error", ex);
            }
        }

        /// <summary>
        /// Public entry point for progress. Updates from another memory, or with a null id, are
        /// dropped, and any exception is silently swallowed.
        /// </summary>
        public void ProgressUpdater(int progress, uint? memorySlotId)
        {
            try
            {
                if (memorySlotId != null && memorySlotId == _customer?.Id)
                    UpdateProgress(progress);
            }
            catch { }
        }

        #region INITIAL SET DATA PROPERTIES

        /// <summary>
        /// Funzione per settare le proprietà a seguito del prepare.
        /// </summary>
        private void SetCustomerData(TabCustomer customer, bool fromInitialize = false)
        {
            // Copies every entity field into the Slot properties through their setters, then
            // raises the read-only properties that read _customer directly.
            if (customer == null) return;

            SlotSiteName = customer.SiteName;
            SlotName = customer.Name;
            SlotSurname = customer.Surname;
            // Address fields are flattened to one line and trimmed; for example "Via A\nRoma "
            // becomes "Via A Roma". On save, WriteFields stores this normalised text back.
            SlotAddress = customer.Address?.Replace('\n', ' ')?.Trim();
            SlotPhone = customer.Phone;
            SlotEmail = customer.Email;
            SlotBoiler = customer.Boiler;
            SlotBoilerAddress = customer.BoilerAddress?.Replace('\n', ' ')?.Trim();
            SlotBoilerPhone = customer.BoilerPhone;
            SlotNotes = customer.Notes;
            SlotOperator = customer.Operator;
            SlotOperatorAddress = customer.OperatorAddress?.Replace('\n', ' ')?.Trim();
            SlotOperatorPhone = customer.OperatorPhone;
            SlotOperatorEmail = customer.OperatorEmail;
            RaisePropertyChanged(() => IsQrMemory);
            RaisePropertyChanged(() => SlotDate);
            RaisePropertyChanged(() => SlotAnalyserSN);
            RaisePropertyChanged(() => SampleProgressVisible);

            // Samples are reloaded here, so calling SetCustomerData after a delete refreshes the
            // list.
            LoadSamples(customer);
        }

        /// <summary>
        /// Setta la collezione dei sample.
        /// </summary>
        private void LoadSamples(TabCustomer customer)
        {
            if (customer == null) return;

            Samples.Clear();

            // The list stays empty when the page was opened for the archive or for a new empty
            // customer, or when the customer has no samples.
            if (!_parameter.GotoArchive && !_parameter.CreatingNewEmptyCustomer
                && (customer.Samples != null) && (customer.Samples.Count > 0))
            {
                foreach (var sam in customer.Samples)
                {
                    // Average samples are listed only when the report settings enable exporting
                    // them; other sample types are always listed.
                    if (!Record.IsAverage(sam.Type) || _ReportSettings.ReportExportAvgSample)
                    {
                        Samples.Add(sam);
                    }
                }
            }

            // Raised even when the list stays empty, so the sample area hides after a clear.
            RaisePropertyChanged(() => SamplesAreVisible);
        }

        /// <summary>
        /// Funzione per scrittura delle properietes contenenti i valori dei campi sull'entity.
        /// </summary>
        private void WriteFields(ref TabCustomer customer)
        {
            customer.SiteName = SlotSiteName;
            customer.Name = SlotName;
            customer.Surname = SlotSurname;
            customer.Address = SlotAddress;
            customer.Phone = SlotPhone;
            customer.Email = SlotEmail;
            customer.Boiler = SlotBoiler;
            customer.BoilerAddress = SlotBoilerAddress;
            customer.BoilerPhone = SlotBoilerPhone;
            customer.Notes = SlotNotes;
            customer.Operator = SlotOperator;
            customer.OperatorAddress = SlotOperatorAddress;
            customer.OperatorPhone = SlotOperatorPhone;
            customer.OperatorEmail = SlotOperatorEmail;
        }

        #endregion INITIAL SET DATA PROPERTIES

        private void OnProgressMemory(MessageProgressMemory message)
        {
            try
            {
                // Only message types 3, 4 and 5 drive UploadProgress; any other type is ignored.
                switch ((int)message.Type)
                {
                    case 3:
                    case 4:
                    case 5:
                        UploadProgress = message.Progress;
                        break;
                }
            }
            catch (Exception ex)
            {
                LogE("MessageProgressMemory internal error.", ex);
            }
        }

        /// <summary>
        /// CallerMemberName fills caller with the calling method's name, so the default text
        /// appears only when a name is passed explicitly.
        /// </summary>
        private void LogI(string message, [CallerMemberName]string caller = "EDT_I")
        {
            Logger.I($"{caller} {message}", $"{GetType().Name}");
        }

        private void LogW(string message, [CallerMemberName]string caller = "EDT_W")
        {
            Logger.I($"{caller} {message}", $"{GetType().Name}");
        }

        private void LogE(string message, Exception exception = null, [CallerMemberName]string caller = "EDT_E")
        {
            Logger.E($"{caller} {message}", exception, $"{GetType().Name}");
        }

        private void OnTranslation(MessageTranslation message)
        {
            PromptToast(message.MessageStr);
        }

        #region Commands

        /// <summary>
        /// CheckStatus runs first so pending edits can be saved before printing starts.
        /// </summary>
        private async void OnPrintSample(TabSample sample)
        {
            try
            {
                await CheckStatus();

                // An average sample is sent to PrintDbStart with a null sample number instead of
                // its own number.
                uint? sampleNumber = sample.Number;
                if (Record.IsAverage(sample.Type))
                    sampleNumber = null;

                LogI($"Got tap for printing (Customer ID={_customer?.Id}, Sample number={sampleNumber})");

                // Id.Value throws when the customer has no Id; the catch below logs this and shows
                // an error toast. A false return is only logged.
                if (!_SessionService.PrintDbStart(_customer.Id.Value, null, sampleNumber, null))
                    LogE("Printing error");
            }
            catch (Exception ex)
            {
                LogE("Printing error", ex);
                PromptToast(LanguageManager.Instance[3165]);
            }
        }

        /// <summary>
        /// Writes the Slot values into the entity, saves it, clears IsChanged and shows a toast,
        /// then navigates according to how the save was requested. Any failure shows an error
        /// toast, and Busy is cleared in finally.
        /// </summary>
        private async Task SaveAsync(bool fromStatusCheck)
        {
            try
            {
                Busy = true;

                WriteFields(ref _customer);
                await _memoriesService.SaveCustomer(_customer);

                LogI($"Saved customer ID={_customer.Id} fromStatusCheck={fromStatusCheck}");

                // IsChanged is cleared only after a successful save, so a failed save keeps the
                // page marked as changed.
                ShowFields = false;
                IsChanged = false;
                PromptToast(string.Format(LanguageManager.Instance[3717], LanguageManager.Instance[30]));

                // Saves requested by CheckStatus stay on the page; the caller continues with its
                // own action.
                if (fromStatusCheck)
                {
                    LogI($"Customer ID={_customer.Id} saved, no navigation");
                }
                else if (_parameter.GotoArchive)
                {
                    // For the archive flow, a customer with a QR sample on an unpaired session
                    // goes to the summary. Otherwise the session's main navigation runs with the
                    // paired device. Either way, the archive page is opened afterwards.
                    if (_customer.HasQrSample && !_SessionService.IsPaired)
                        await RootViewModel.GoToSummary();
                    else
                        await ((SessionService)_SessionService).Main(NavigationService, _SessionService.PairedDevice);

                    await NavigateTo<AnalysisArchiveViewModel>();
                }
                else
                {
                    // Without the archive flag, a normal save closes this page.
                    NavigationService.Close(this);
                }
            }
            catch (Exception ex)
            {
                LogE("Saving error", ex);
                PromptToast(LanguageManager.Instance[3359]);
            }
            finally
            {
                Busy = false;
            }
        }

        /// <summary>
        /// QR samples open the QR result page from their raw data. Other samples are matched to a
        /// generated report so their measures can be attached before the sample edit page opens.
        /// </summary>
        private async Task EditSampleAsync(TabSample sample)
        {
            try
            {
                LogI($"Editing sample ID={sample?.Id}");

                await CheckStatus();

                if (sample.IsQrSample)
                {
                    var navigated = await NavigateTo<QrResultViewModel, QrReportInfo>(new QrReportInfo(false) { Report = new QrReport(sample.QrRaw) });
                    LogI($"QR result navigation: {navigated}");
                    return;
                }

                ReportManager reportManager;
                // The report manager depends on the analyzer family, seeded from the remembered J1
                // country or the remembered dealer.
                if ((int)_customer.Family == J1AnalyzerFamily)
                    reportManager = new J1ReportManager(PrefProvider.Instance.J1CountryLastRemember);
                else
                    reportManager = ReportManager.Factory(_customer.Family, PrefProvider.Instance.DealerLastRemember);

                var reports = _customer.PrintGenerationChemist(reportManager);
                ReportData report = null;

                // A single report is used directly. Otherwise the report whose first row, in the
                // column after MU_COLUMN_INDEX, parses to the sample's number is chosen. For
                // example, a cell holding "2" matches sample number 2.
                if (reports.Count == 1)
                {
                    report = reports[0];
                }
                else
                {
                    foreach (var item in reports)
                    {
                        if (int.TryParse(item.DataMatrix[0, ReportData.MU_COLUMN_INDEX + 1], out int number) && number == sample.Number)
                        {
                            report = item;
                            break;
                        }
                    }
                }

                // When no report matched, including when none were generated, no volatile measures
                // are set, but navigation still happens.
                if (report != null)
                {
                    // Average samples are looked up by a localized label instead of their number.
                    sample.SetVolatileMeasures(report.GetValidPrintMeasuresForSampleNumber(
                        Record.IsAverage(sample.Type) ? LanguageManager.Instance[1132] : sample.Number.ToString(),
                        sample.Type));
                }

                NavigateTo<AnalysisEditSampleViewModel, AnalysisEditSampleViewModelParameter>(
                    new AnalysisEditSampleViewModelParameter(_customer, sample, _parameter.ShowNext));
            }
            catch (Exception ex)
            {
                LogE($"Editing sample ID={sample?.Id}", ex);
                PromptToast(LanguageManager.Instance[61]);
            }
        }

        /// <summary>
        /// Gives CheckStatus the chance to save before the base back command runs with the same
        /// operation type.
        /// </summary>
        private async void GoBackContentPage(int? backOperationType)
        {
            try
            {
                LogI(
                     $"CustomerId:{_customer?.Id} backOperationType:{backOperationType}");

                await CheckStatus();

                base.GoBackContentPageCommand.Execute(backOperationType);
            }
            catch (Exception ex)
            {
                LogE("GoBack error", ex);
            }
        }

        private async void DeleteSample(TabSample sample)
        {
            try
            {
                LogI($"Deleting sample ID={sample?.Id}");
                Busy = true;

                // QR samples cannot be deleted here; the early return still passes through
                // finally, which clears Busy.
                if (sample.IsQrSample)
                    return;

                // Pending field edits are settled before the delete confirmation is shown.
                await CheckStatus();

                // Cancelling the confirmation leaves both the entity and the list unchanged.
                if (!await PromptDisplayOnMainThread(AlertMessage.YesCancelQuestion($"{LanguageManager.Instance[2931]}\r\n{LanguageManager.Instance[2824]}")))
                {
                    LogW($"Deleting sample SKIPPED ID={sample?.Id}");
                    return;
                }

                // The service deletes the sample and handles the related average; SetCustomerData
                // then reloads the fields and the filtered sample list from the updated entity.
                await _memoriesService.DeleteSampleAndAverageChemist(_customer, sample);

                SetCustomerData(_customer);

                LogI($"DELETED SAMPLE ID={sample?.Id} from CUSTOMER ID={_customer?.Id}");
            }
            catch (Exception ex)
            {
                LogE($"Deleting sample ID={sample?.Id}", ex);
                PromptToast(LanguageManager.Instance[61]);
            }
            finally
            {
                Busy = false;
            }
        }

        #endregion Commands

        #endregion Methods
    }
}
