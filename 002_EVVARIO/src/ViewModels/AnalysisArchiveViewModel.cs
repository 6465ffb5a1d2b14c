/*
 * Backs the archive screen that lists stored analysis memories and lets the user filter, order,
 * open, delete, print, share and upload them to a connected analyzer. ViewAppeared loads every
 * memory into a private master list. ReloadItems then rebuilds the bound Analyses collection from
 * that list, using the search term and sort order. Messenger subscriptions made in ViewAppearing
 * route progress, download and translation messages back into the view model. Uploads and slot
 * downloads are driven by two slot-id fields and the _MemoriesUploaded list, so
 * ChemistDownloadedAction and RecordsDownloadedAction can tell which request a reply belongs to.
 */
using EVVARIO.Extensions;
using EVVARIO.Functions;
using static EVVARIO.Functions.Prefs;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Report;
using EVVARIO.Services;
using EVVARIO.ViewModels.J1;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Report;
using AASW08_Lib.Core.Utils;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using MITEVEX.Lang.Core;
using e_ProgressType = EVVARIO.Functions.e_ProgressType;

namespace EVVARIO.ViewModels
{
    /// <summary>
    /// Screen model for the memory archive; it relies on the base class for Busy, Progress,
    /// Connected, J1, dialogs, navigation and the shared session service.
    /// </summary>
    public class AnalysisArchiveViewModel : BaseContentViewModel
    {
        //#############################################################################################################################
        #region Fields
        //-----------------------------------------------------------------------------------------------------------------------------
        readonly IMemoriesService _MemoriesService;
        /// <summary>
        /// Sends built reports out of the app; ShareMemories reads the integer it returns to pick
        /// the user feedback.
        /// </summary>
        readonly IShareService _ShareService;
        /// <summary>
        /// Kept alive while a share runs on non-Windows platforms, and re-initialised with the
        /// session on iOS whenever the view appears or disappears.
        /// </summary>
        readonly IAppLifecycle _AppLifecycle;

        /// <summary>
        /// Unfiltered master list of all memories; Analyses is only a filtered and ordered copy of
        /// it, so additions and removals must happen here and then be followed by ReloadItems.
        /// </summary>
        List<TabCustomer> _MemoriesList;
        /// <summary>
        /// Last tapped memory; assigning a new non-null value here navigates to its edit page.
        /// </summary>
        TabCustomer _MemorySelected;
        /// <summary>
        /// Multi-selection used by the bulk delete, share and upload commands; its
        /// CollectionChanged event keeps the count-dependent properties in step.
        /// </summary>
        ObservableCollection<TabCustomer> _MemoriesSelected;
        /// <summary>
        /// Collection bound to the list view (exposed as Analyses), cleared and refilled on every
        /// ReloadItems call.
        /// </summary>
        ObservableCollection<TabCustomer> _MemoriesCollection;
        /// <summary>
        /// Current sort order; AscDesc reads its parity, so odd enum values show "Des" and even
        /// values "Asc".
        /// </summary>
        e_AnalysisArchiveOrder _ItemsOrder;
        /// <summary>
        /// Filter text passed to ToOrderedItems on each reload.
        /// </summary>
        string _SearchTerm;
        /// <summary>
        /// Null until ExecUploadSelectedMemories first runs; RecordsDownloadedAction does nothing
        /// while it is still null.
        /// </summary>
        List<TabCustomer> _MemoriesUploaded;
        /// <summary>
        /// Non-zero only while an import-by-slot request is pending; it takes precedence over
        /// _MemDownloadBySlotId in ChemistDownloadedAction.
        /// </summary>
        ushort _ChemistDownloadBySlotId;
        /// <summary>
        /// Non-zero only while an upload-to-slot request is pending; it is reset to zero by
        /// DownloadChemistBySlot so the two flows never both look active.
        /// </summary>
        ushort _MemDownloadBySlotId;
        //-----------------------------------------------------------------------------------------------------------------------------
        #endregion Fields
        //#############################################################################################################################

        //#############################################################################################################################
        #region Constructor & Lifecycle
        //-----------------------------------------------------------------------------------------------------------------------------
        public AnalysisArchiveViewModel(ILoggerFactory logP, IUtilInfo util, IMvxNavigationService navigation, IMvxMessenger messenger,
            IMemoriesService memoriesService, IShareService shareService, IAppLifecycle appLifecycle, IPrefService prefs, IUIDialog dialog, IVComService vcomService) : 
            base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
        {
            // Keep the injected services; every other dependency goes to the base constructor.
            _MemoriesService = memoriesService;
            _ShareService = shareService;
            _AppLifecycle = appLifecycle;

            // Start empty so ReloadItems and the message handlers can run before ViewAppeared has
            // loaded any data.
            _MemoriesList = new List<TabCustomer>();

            // Created once and never replaced, because the view binds to this instance through
            // Analyses.
            _MemoriesCollection = new ObservableCollection<TabCustomer>();
            _MemoriesSelected = new ObservableCollection<TabCustomer>();

            // Selection changes must refresh SomethingSelected, AnalysesSelectedCount and
            // ConnectedAndSomethingSelected, which are computed and not stored.
            MemoriesSelected.CollectionChanged += MemoriesSelectedChanged;

            // Header text comes from the customization utility rather than a fixed language
            // string.
            HeaderText = EVVARIO.Functions.CustomizationUtility.GetArchiveTranslation(Nortadex, false);
            // The archive screen shows no footer.
            FooterVisibled = false;
        }

        //-----------------------------------------------------------------------------------------------------------------------------
        public override void ViewAppearing()
        {
            // Lifecycle callbacks swallow and log exceptions, so a failure here never reaches the
            // navigation framework.
            try
            {
                // The base call runs first, before this screen's own subscriptions are added.
                base.ViewAppearing();

                //Subscribe your events here
                SubscribeOnMainThread<MessageProgressPrinting>(PrintingProgressPopup, this.GetType().Name);
                // Each subscription is keyed by this type's name, so the base class can remove the
                // whole group when the view disappears.
                SubscribeOnMainThread<MessageTranslation>(TranslationPrintingProgressPopup, this.GetType().Name);

                // RecordsDownloadedAction runs the second half of an upload after the analyzer
                // reports its records.
                SubscribeOnMainThread<MessageRecordsDownloaded>(RecordsDownloadedAction, this.GetType().Name);
                // Upload progress drives the shared Progress bar, apart from during full printing
                // and download-type progress.
                SubscribeOnMainThread<MessageProgressMemory>(MemoryUploadProgressPopup, this.GetType().Name);

                // Reply to a slot lookup started by DownloadChemistBySlot or DownloadMemoryBySlot.
                SubscribeOnMainThread<MessageDownloadedChemistBySlot>(ChemistDownloadedAction, this.GetType().Name);
                
                // Clearing the selection means that tapping the same memory again after coming
                // back counts as a change and navigates once more.
                MemorySelected = null;
            }
            catch (Exception exc)
            {
                // Logged only, so the page still opens when a subscription fails.
                Logger_E("ViewAppearing", exc);
            }
        }

        //-----------------------------------------------------------------------------------------------------------------------------
        public override async void ViewAppeared()
        {
            // async void is used because this overrides a lifecycle callback; everything is inside
            // try/finally so Busy is always cleared.
            try
            {
                // Base handling runs before the data load.
                base.ViewAppeared();

                // Busy stays on for the whole load and is turned off in finally, even after an
                // exception.
                Busy = true;

                // Loads every stored memory; the list is replaced on each appearance, so edits
                // made on other pages show up on return.
                var memories = await _MemoriesService.GetAllMemories();

                // Clear then AddRange keeps the same list instance, so references to _MemoriesList
                // held elsewhere stay valid.
                _MemoriesList.Clear();
                _MemoriesList.AddRange(memories);

                // memories?.Count only guards the log line, since AddRange above has already run
                // on the result.
                Logger_I($"Memories loaded: { memories?.Count }");

                // Report settings are loaded only on Windows; on other platforms ShareMemories
                // passes whatever _ReportSettings already holds.
                if (_UtilInfo.RuntimePlatform == e_RuntimePlatform.Windows)
                {
                    // The printing-support flag depends on these settings, so its binding is
                    // refreshed right after they are loaded.
                    _ReportSettings = EVVARIO.Functions.PrefProvider.Instance.ReportSettings(_UtilInfo);
                    RaisePropertyChanged(() => PrintSupportedByAna);
                }

                // The field is written directly to skip the ItemsOrder setter, so the single
                // reload below already uses newest-first order instead of reloading twice.
                _ItemsOrder = e_AnalysisArchiveOrder.DateDes;
                // SearchTerm's setter always calls ReloadItems, even when the value is already
                // empty, so this line fills Analyses from the freshly loaded list.
                SearchTerm = "";

                // iOS only: lifecycle tracking is bound to the current session.
                if (_UtilInfo.RuntimePlatform == e_RuntimePlatform.iOS)
                    _AppLifecycle.Init(_SessionService);
            }
            catch (Exception exc)
            {
                // A failed load leaves the previous list contents in place and only logs.
                Logger_E("ViewAppeared", exc);
            }
            finally
            {
                // Always resets the busy indicator, whether the load succeeded or not.
                Busy = false;
            }
        }

        //-----------------------------------------------------------------------------------------------------------------------------
        public override void ViewDisappearing()
        {
            // Errors during teardown are logged, not rethrown.
            try
            {
                //Release active popup
                _Dialog?.ClosePopup();

                //Unsubscribe your events here
                base.ViewDisappearing();

                // iOS repeats the lifecycle init on disappearing, as it does when the view
                // appears.
                if (_UtilInfo.RuntimePlatform == e_RuntimePlatform.iOS)
                {
                    _AppLifecycle.Init(_SessionService);
                }
            }
            catch (Exception exc)
            {
                // Logged so a failure during teardown does not break navigation.
                Logger_E("ViewDisappearing", exc);
            }
        }
        //-----------------------------------------------------------------------------------------------------------------------------
        protected override void SessionChangedBase(MessageSessionStageChanged m)
        {
            // Session stage changes may change Connected, which the properties raised below depend
            // on.
            try
            {
                // Base handling updates the connection state before the dependent properties are
                // raised.
                base.SessionChangedBase(m);

                // Analyses is raised again so item templates that depend on the session
                // re-evaluate.
                RaisePropertyChanged(() => Analyses);

                // Connected may have changed without any change to the selection.
                RaisePropertyChanged(() => ConnectedAndSomethingSelected);
            }
            catch (Exception exc)
            {
                // Logged only; other handlers keep receiving session messages.
                Logger_E("SessionChangedBase", exc);
            }
        }

        //-----------------------------------------------------------------------------------------------------------------------------
        #endregion Constructor & Lifecycle
        //#############################################################################################################################

        //#############################################################################################################################
        #region Properties
        //-----------------------------------------------------------------------------------------------------------------------------
        public bool QrAndDataloggerMode => Constants.QrAndDataloggerMode || (_SessionService?.AnaSrv?.AnalysisIsDataLogger ?? false);

        /// <summary>
        /// The bound list exposes the private collection itself, not a copy.
        /// </summary>
        public ObservableCollection<TabCustomer> Analyses => _MemoriesCollection;

        /// <summary>
        /// Changing the order through this setter re-sorts the list right away; assigning the
        /// current value again does nothing.
        /// </summary>
        public e_AnalysisArchiveOrder ItemsOrder
        {
            // Reads the same backing field as ItemsOrderWPF.
            get { return _ItemsOrder; }
            // SetProperty returns true only when the value actually changed.
            set { 
                // Reload only when the value actually changed.
                if (SetProperty(ref _ItemsOrder, value, "ItemsOrder"))
                    ReloadItems();
            }
        }

        // only to WPF version
        public e_AnalysisArchiveOrder ItemsOrderWPF
        {
            // Shares _ItemsOrder with ItemsOrder.
            get { return _ItemsOrder; }
            // Unlike ItemsOrder, this setter raises only its own notification and does not call
            // ReloadItems.
            set { SetProperty(ref _ItemsOrder, value, "ItemsOrderWPF"); }
        }

        /// <summary>
        /// Filter text for the archive list.
        /// </summary>
        public string SearchTerm
        {
            // Read by ReloadItems when it filters the list.
            get { return _SearchTerm; }
            // ReloadItems runs on every assignment, whether or not the text changed, which
            // ViewAppeared relies on for its first fill.
            set { SetProperty(ref _SearchTerm, value, "SearchTerm"); ReloadItems(); }
        }

        /// <summary>
        /// Opens the edit page for the memory the user taps; the family decides which page.
        /// </summary>
        public TabCustomer MemorySelected
        {
            // Reset to null in ViewAppearing.
            get { return _MemorySelected; }
            set
            {
                // Navigation errors are logged instead of being passed to the binding that set the
                // value.
                try
                {
                    // Navigation happens only on a real change to a non-null item, so setting null
                    // (as ViewAppearing does) never navigates.
                    bool NotifyMultipleProperties = SetProperty(ref _MemorySelected, value, "MemorySelected");
                
                    // A real change to a non-null memory is required before navigating.
                    if ((NotifyMultipleProperties) && (_MemorySelected != null))
                    {
                        // J1 memories open the J1 customer editor; every other family opens the
                        // analysis editor, both by the memory's Id.
                        if (_MemorySelected.Family == e_AnalyzerType.J1)
                            NavigateTo<CustomerEditViewModel, CustomerEditInfo>(new CustomerEditInfo(_MemorySelected.Id, null, null, true, false, false, false));
                        else
                            NavigateTo<AnalysisEditViewModel, AnalysisEditInfo>(new AnalysisEditInfo(_MemorySelected.Id, true, false, false));
                    }
                }
                catch (Exception exc)
                {
                    // The caller name is passed explicitly here instead of relying on
                    // CallerMemberName.
                    Logger_E("MemoriesSelected", exc, "MemorySelected");
                }
            }
        }

        /// <summary>
        /// Read-only property; the collection itself is changed by the view and by the upload
        /// commands.
        /// </summary>
        public ObservableCollection<TabCustomer> MemoriesSelected
        {
            // Always the same instance, so the CollectionChanged handler attached in the
            // constructor stays in effect.
            get { return _MemoriesSelected; }
        }

        /// <summary>
        /// Raised from MemoriesSelectedChanged, because it is computed and not stored.
        /// </summary>
        public bool SomethingSelected => MemoriesSelected.Count > 0; 
        /// <summary>
        /// Raised both on selection changes and on session stage changes.
        /// </summary>
        public bool ConnectedAndSomethingSelected => Connected && SomethingSelected;

        /// <summary>
        /// Raised on every selection change.
        /// </summary>
        public int AnalysesSelectedCount =>  MemoriesSelected.Count; 
        /// <summary>
        /// Direction label taken from the parity of the order enum value.
        /// </summary>
        public string AscDesc
        {
            // Recomputed on each read from the current order.
            get
            {
                // For example, order value 3 gives 3 % 2 = 1, so "Des"; value 2 gives "Asc".
                return (int)_ItemsOrder % 2 != 0 ? "Des" : "Asc";
            }
        }

        // Kx name from paired device
        public string Kx => _SessionService?.PairedDevice?.IconCut ?? Constants.Kx;

        /// <summary>
        /// Composite label built from two language entries joined by " / ".
        /// </summary>
        public string LabelImportAnalysis => LanguageManager.Instance[3144] + " / " + LanguageManager.Instance[30];
        /// <summary>
        /// Non-Windows platforms use the mobile variant of the label.
        /// </summary>
        public string LabelName => (_UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows) ? LangConsts.NameMobile : LangConsts.Name;
        /// <summary>
        /// Same platform rule as LabelName.
        /// </summary>
        public string LabelSurname => (_UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows) ? LangConsts.SurnameMobile : LangConsts.Surname;
        
        /// <summary>
        /// One language entry is used as the format string and the other is inserted into it;
        /// CreateMemoryAsync passes the result on as the new page's title.
        /// </summary>
        public string LabelAddCustomer => String.Format(LanguageManager.Instance[3718], LanguageManager.Instance[262]);
        //----------------------------------------------------------------------------------------------------------------------------
        #endregion Properties
        //#############################################################################################################################
         
        //#############################################################################################################################
        #region Commands
        //-----------------------------------------------------------------------------------------------------------------------------
        public IMvxCommand<string> OrderCommand
        {
            // A new command instance is built on every read of the property.
            get
            {
                // The parameter is the order enum value written as a number, as supplied by the
                // view.
                return new MvxCommand<string>(param =>
                {
                    // A bad parameter never throws into the view; it is logged.
                    try
                    {
                        // TryParse leaves result at 0 when the text is not numeric.
                        int result;
                        // Non-numeric text is ignored and the current order is kept.
                        bool isNumeric = int.TryParse(param, out result);

                        // Only a parsed number changes the order.
                        if (isNumeric)
                        {
                            // The cast does not check that the number is a defined member of
                            // e_AnalysisArchiveOrder.
                            var order = (e_AnalysisArchiveOrder)result;

                            // selecting the current order again switches it to the next (descending) one
                            if (order == ItemsOrder)
                                order = ItemsOrder + 1;

                            // Goes through the ItemsOrder setter, so a changed value reloads the
                            // list. For example, with ItemsOrder at 2 and parameter "2", the order
                            // becomes 3 and AscDesc switches to "Des".
                            ItemsOrder = order;
                        }
                    }
                    catch (Exception exc)
                    {
                        Logger_E("OrderCommand", exc, "OrderCommand");
                    }
                }
                );
            }
        }

        /// <summary>
        /// Uses the format stored in preferences; the returned task is discarded because
        /// ShareMemories handles its own errors.
        /// </summary>
        public ICommand ShareCommand => new MvxCommand<TabCustomer>(param => { _ = ShareCommand_Async(param); });
        /// <summary>
        /// Fixed-format variant of ShareCommand, here for PDF.
        /// </summary>
        public ICommand ShareCommandPDF => new MvxCommand<TabCustomer>(param => { _ = ShareCommand_PDF_Async(param); });
        /// <summary>
        /// Fixed-format variant of ShareCommand, here for CSV.
        /// </summary>
        public ICommand ShareCommandCSV => new MvxCommand<TabCustomer>(param => { _ = ShareCommand_CSV_Async(param); });
        /// <summary>
        /// Fixed-format variant of ShareCommand, here for XML.
        /// </summary>
        public ICommand ShareCommandXML => new MvxCommand<TabCustomer>(param => { _ = ShareCommand_XML_Async(param); });
        /// <summary>
        /// In ShareMemories, the AdE format keeps only non-J1 memories flagged IsAde.
        /// </summary>
        public ICommand ShareCommandAdE => new MvxCommand<TabCustomer>(param => { _ = ShareCommand_AdE_Async(param); });
        
        /// <summary>
        /// Reloads each requested memory with its samples, builds the list to report on, shares it
        /// in the requested format and reports the outcome to the user. J1 memories are split into
        /// one entry per intervention.
        /// </summary>
        async Task ShareMemories(List<TabCustomer> l, AnalyzerReportType AnaRepType)
        {
            // Every exception is turned into a log entry and a generic error toast.
            try
            {
                // On mobile platforms the app is kept alive while the share sheet is open.
                if (_UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows)
                    _AppLifecycle.KeepAlive();

                // An empty request returns before Busy is set, so the finally block only clears a
                // flag that was never raised.
                if (l.Count == 0)
                {
                    Logger_E("No memories to share", null, "Sharing");
                    return;
                }

                // Busy is set only after the empty-request check.
                Busy = true;

                // Entries that actually go into the report.
                var memories = new List<TabCustomer>();

                // The argument only supplies Ids; the full data with samples is read from the
                // service again.
                foreach (var memory in l)
                {
                    // memory.Id.Value throws when the Id is null; that exception is caught by the
                    // outer handler.
                    var tabCustomer = await _MemoriesService.GetMemoryAndSamples(memory.Id.Value);

                    // Logs the reloaded memory's Id and family.
                    Logger_I($"Memory Id = { tabCustomer.Id }, Family = { tabCustomer.Family }", "Sharing");

                    // The J1 test reads the family from the original item, not from the reloaded
                    // copy.
                    if (memory.Family == e_AnalyzerType.J1)
                    {
                        // one report for each intervention
                        foreach (var site in tabCustomer.Sites)
                        {
                            // Each intervention of every site produces at most one report entry.
                            foreach (var intervention in site.Interventi)
                            {
                                // A fresh copy is loaded for each intervention because the lines
                                // below trim its Sites and Interventi down to one entry; trimming
                                // one shared instance would remove the data later iterations still
                                // need.
                                var customer = await _MemoriesService.GetMemoryAndSamples(memory.Id.Value);
                                // First throws if the fresh copy lacks the site; the outer catch
                                // then aborts the whole share.
                                var customerSite = customer.Sites.First(s => s.Id == site.Id);
                                var customerIntervention = customerSite.Interventi.First(i => i.Id == intervention.Id);

                                // Logs which customer, site and intervention this entry covers.
                                Logger_I($"Memory Id = { customer.Id }, Site Id = { customerSite.Id }, Intervention Id = { customerIntervention.Id }", "Sharing");

                                // Interventions without samples are skipped with a toast instead
                                // of producing an empty report.
                                if (customerIntervention != null && customerIntervention.Samples?.Count > 0)
                                {
                                    // The copy is reduced to exactly one site holding exactly one
                                    // intervention. For example, a customer with two sites of two
                                    // interventions each gives four entries.
                                    customer.Sites.Clear();
                                    customer.Sites.Add(customerSite);
                                    customerSite.Interventi.Clear();
                                    customerSite.Interventi.Add(customerIntervention);
                                    // The trimmed copy is added as its own report entry.
                                    memories.Add(customer);
                                }
                                else
                                {
                                    // A warning is logged for an intervention with no samples.
                                    Logger_W("Intervention without samples", "Sharing");
                                    // The toast names the customer and the site that were skipped.
                                    PromptToast(LanguageManager.Instance[3507] + ": " + customer.FriendlyName(false, false) + " - " + site.FriendlyName(false) + ".");
                                }
                            }
                        }
                    }
                    else
                    if (tabCustomer != null && tabCustomer.Samples?.Count > 0 && (tabCustomer.IsAde || AnaRepType != AnalyzerReportType.AdE))
                        memories.Add(tabCustomer);
                    else
                        PromptToast(LanguageManager.Instance[3507] + ": " + tabCustomer.FriendlyName(true, false));
                }

                // Everything may have been filtered out above, for example when no intervention
                // had samples.
                if (memories.Count == 0)
                {
                    Logger_E("No memories to share", null, "Sharing");
                    return;
                }

                // The integer result picks the feedback below: 0 records a tracking event, 1 and 2
                // have their own toasts, any other value gets the generic error toast.
                var result = await _ShareService.ShareReportAsync(memories, AnaRepType, _ReportSettings);

                // The result code is logged together with the format.
                Logger_I($"Report { AnaRepType } shared, result = { result }", "Sharing");

                // The list is rebuilt from the master list after sharing.
                ReloadItems();

                // Feedback depends on the result code.
                switch (result)
                {
                    // 0: only an event carrying the format name is recorded.
                    case 0:
                        // Records a tracking event tagged with the format name.
                        AppCenterUtils.TrackEvent("ShareReport", new Dictionary<string, string> { { "Format", AnaRepType.ToString() } });
                        break;
                    // 1: shows its own toast.
                    case 1:
                        // Toast for result code 1.
                        PromptToast(LanguageManager.Instance[3700]);
                        break;
                    // 2: shows its own toast.
                    case 2:
                        // Toast for result code 2.
                        PromptToast(LanguageManager.Instance[3701]);
                        break;
                    // Any other code is treated as a failure.
                    default:
                        // The same generic error toast as the catch block.
                        PromptToast(LanguageManager.Instance[3177]);
                        break;
                }
            }
            catch (Exception exc)
            {
                // Logged under the Sharing tag.
                Logger_E("ShareMemories", exc, "Sharing");
                // The user sees the same toast as for an unknown result code.
                PromptToast(LanguageManager.Instance[3177]);
            }
            finally
            {
                // Always clears the busy indicator.
                Busy = false;
            }
        }
        
        /// <summary>
        /// Printing is started by the session; progress comes back through MessageProgressPrinting.
        /// </summary>
        public ICommand PrintCommand => new MvxCommand<TabCustomer>(PrintCommand_Exec);

        /// <summary>
        /// Chooses the create page from the last remembered family.
        /// </summary>
        public ICommand CreateMemoryCommand => new MvxCommand(() => CreateMemoryAsync());

        /// <summary>
        /// Uploads one memory, either directly (J1) or after asking for a target slot.
        /// </summary>
        public ICommand UploadCommand => new MvxCommand<TabCustomer>(param => { _ = UploadCommand_Async(param); });

        /// <summary>
        /// An async command, so DeleteSelectedMemoriesCommand_Async can await each deletion in
        /// turn.
        /// </summary>
        public IMvxAsyncCommand<TabCustomer> DeleteCommand => new MvxAsyncCommand<TabCustomer>(DeleteCommand_Async);

        /// <summary>
        /// Confirms once and then deletes every selected memory.
        /// </summary>
        public ICommand DeleteSelectedMemoriesCommand => new MvxCommand(() => { _ = DeleteSelectedMemoriesCommand_Async();  });

        /// <summary>
        /// Shares every selected memory in the preferred format.
        /// </summary>
        public ICommand ShareSelectedMemoriesCommand => new MvxCommand(() => { _ = ShareSelectedMemoriesCommand_Async(); });
        
        /// <summary>
        /// Uploads the current selection without a target slot.
        /// </summary>
        public ICommand UploadSelectedMemoriesCommand => new MvxCommand(() => { _ = ExecUploadSelectedMemories(); });

        /// <summary>
        /// J1 opens the import page; other families ask for a slot number.
        /// </summary>
        public ICommand ImportAnalysesPopup => new MvxCommand(() => { _ = ImportAnalysesPopup_Async(); });
        //-----------------------------------------------------------------------------------------------------------------------------
        #endregion Commands
        //#############################################################################################################################

        //#############################################################################################################################
        #region Methods
        //-----------------------------------------------------------------------------------------------------------------------------
        void ReloadItems()
        {
            // Errors while filtering are logged; the list may then stay cleared.
            try
            {
                // ToOrderedItems applies the search term and order to the master list; ToList
                // takes a snapshot before the bound collection is cleared.
                var items =
                    _MemoriesList.ToOrderedItems(SearchTerm, ItemsOrder).ToList();

                // Items are cleared and re-added one by one, so the view receives per-item change
                // notifications.
                _MemoriesCollection.Clear();
                // Adds the filtered, ordered items in order.
                foreach (var i in items)
                    _MemoriesCollection.Add(i);

                // The direction label may follow a new order, so it is raised on every reload.
                RaisePropertyChanged(() => AscDesc);
            }
            catch (Exception exc)
            {
                Logger_E("ReloadItems", exc);
            }
        }

        //-----------------------------------------------------------------------------------------------------------------------------
        async Task DeleteMemory(TabCustomer tabCustomer)
        {
            // Errors are logged and not rethrown, so DeleteCommand_Async still removes the item
            // from the list even when the store delete failed.
            try
            {
                // Logs the Id and name of the memory being removed.
                Logger_I($"MemoryId: {tabCustomer.Id}; Name {tabCustomer.Name}");

                // Deletes only from the store; the in-memory lists are updated by the caller.
                await _MemoriesService.DeleteCustomer(tabCustomer);
            }
            catch (Exception exc)
            {
                Logger_E("DeleteMemory", exc);
            }
        }

        /// <summary>
        /// Forwards print progress to the matching list item.
        /// </summary>
        void PrintingProgressPopup(MessageProgressPrinting message)
        {
            // Guards against failures while reading the session stage.
            try
            {
                // Logs the progress message and the current session stage.
                Logger_I("Progress: " + message + ", Session stage: " + _SessionService.Stage);

                // During the Print stage every value from 0 to 100 is forwarded; in any other
                // stage only 100 is. For example, 40 outside Print is dropped, while 100 always
                // reaches the item.
                if (
                       (_SessionService.Stage == e_SessionStage.Print && message.Progress >= 0 && message.Progress <= 100) // full printing with download first
                    || (message.Progress == 100)
                    )
                    PromptForProgress(message.Progress, message.MemoryDatabaseId);
            }
            catch (Exception exc)
            {
                // Logged only.
                Logger_E("PrintingProgressPopup", exc);
            }
        }

        /// <summary>
        /// Passes a progress value to the displayed memory whose Id matches; entries filtered out
        /// of Analyses get no update.
        /// </summary>
        void PromptForProgress(int progress, uint? memoryDatabaseId)
        {
            // Exceptions here are swallowed without logging.
            try
            {
                // Without a database Id there is nothing to match.
                if (memoryDatabaseId.HasValue && _MemoriesCollection != null)
                {
                    // Only the filtered collection is searched, not the master list.
                    foreach (var memory in _MemoriesCollection)
                    {
                        // The nullable Id is compared with the nullable database Id.
                        if (memory.Id == memoryDatabaseId)
                        {
                            // Logs the progress value being applied.
                            Logger_I("Progress update: " + progress);
                            // The list item updates its own progress display.
                            memory.ProgressUpdate(progress);
                            // Stops at the first match.
                            break;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shows memory progress on the shared bar only outside full printing and only for
        /// non-download progress.
        /// </summary>
        void MemoryUploadProgressPopup(MessageProgressMemory message)
        {
            // Guards the stage check.
            try
            {
                // Both conditions must hold before the shared bar is updated.
                if (
                       (_SessionService.Stage != e_SessionStage.Print) // not during full printing with download first
                    && (message.Type != e_ProgressType.Download)
                    )
                    Progress = message.Progress;
            }
            catch (Exception exc)
            {
                // Logged only.
                Logger_E("MemoryUploadProgressPopup", exc);
            }
        }

        /// <summary>
        /// async void because it is a messenger callback; every exception is caught here and shown
        /// as an alert.
        /// </summary>
        async void RecordsDownloadedAction(MessageRecordsDownloaded m)
        {
            // Alerts are shown for errors and unsuccessful results.
            try
            {
                // The record count uses null-conditional access on AnalyzerData only.
                Logger_I($"RecordsDownloadedAction: MemorySlots: { AnalyzerDataProvider.AnalyzerData?.MemorySlots.Count } Success: { m.Success } NotRecord1: { !m.Record1 }", "Executing_Download");

                // Messages that arrive before any upload has been started on this screen are
                // ignored.
                if (_MemoriesUploaded == null)
                {
                    // Logs that the message was ignored.
                    Logger_I("RecordsDownloadedAction: no memories uploaded", "Executing_Download");
                    return;
                }

                // A toast is shown for every message that passes the guard above.
                PromptToast(LanguageManager.Instance[253]);

                // Continues only on success and when Record1 is false; other messages get an error
                // alert.
                if (m.Success && !m.Record1)
                {
                    // Without a selection a warning is shown instead.
                    if (MemoriesSelected?.Count > 0)
                    {
                        // Fresh copies with samples for the upload.
                        var memories = new List<TabCustomer>();

                        // The current selection is re-read, not _MemoriesUploaded.
                        for (int i = 0; i < MemoriesSelected.Count; i++)
                        {
                            // Null entries and null Ids are skipped.
                            var memoryId = MemoriesSelected[i]?.Id;
                            if (memoryId != null)
                                memories.Add(await this._MemoriesService.GetMemoryAndSamples((uint)memoryId));
                        }

                        // m.RegistryOnly comes from the message, not from the archive upload rule
                        // preference.
                        var s = await BaseContentViewModel._SessionService.AnaSrv.MemoriesUpload(memories, null, null, false, _Prefs.Get<APP_SURNAME_FIRST>(true), null, m.RegistryOnly, System.Threading.CancellationToken.None);

                        // Only an explicit false counts as failure.
                        if (s.Success == false)
                        {
                            // Logs the failed upload.
                            Logger_E("Upload unsuccessful", null, "Executing_Download");
                            // Error alert for a failed upload.
                            await PromptDisplayOnMainThread(AlertMessage.ErrorNotice(LanguageManager.Instance[3302]));
                        }
                        else
                        {
                            // Logs the text returned by the upload.
                            Logger_I($"Upload CSV returned: { s.ToPrint }", "Executing_Download");
                            // Success toast.
                            PromptToast(LanguageManager.Instance[3312]);
                        }
                    }
                    else
                    {
                        // Warning shown when nothing is selected.
                        await PromptDisplayOnMainThread(AlertMessage.WarningNotice(LanguageManager.Instance[259]));
                    }
                }
                else
                {
                    // Error shown when the message reports failure or Record1 is true.
                    await PromptDisplayOnMainThread(AlertMessage.ErrorNotice(LanguageManager.Instance[3313]));
                }
            }
            catch (Exception exc)
            {
                // Logged under the download tag.
                Logger_E("RecordsDownloadedAction", exc, "Executing_Download");
                // Generic alert built from three language entries.
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702], LanguageManager.Instance[61], LanguageManager.Instance[180]));
            }
            finally
            {
                // The shared progress bar is always reset.
                Progress = 0;
            }
        }

        /// <summary>
        /// Callback for the slot-number popup opened by ImportAnalysesPopup_Async. It records the
        /// slot and asks the session to look it up; the reply arrives in ChemistDownloadedAction.
        /// </summary>
        void DownloadChemistBySlot(string iDSlotForDownload)
        {
            // Errors are shown as an alert.
            try
            {
                // Both ids are cleared first, so only this request stays pending.
                _ChemistDownloadBySlotId = 0;
                _MemDownloadBySlotId = 0;

                // Logs the slot text as entered.
                Logger_I("DownloadChemistBySlot: " + iDSlotForDownload);

                // Blank input leaves both ids at 0, so a later reply is ignored.
                if (!string.IsNullOrWhiteSpace(iDSlotForDownload))
                {
                    // TryParse writes straight into the field: "12" gives 12, while "abc" or
                    // "70000" (above the ushort range) fail and leave 0.
                    if (ushort.TryParse(iDSlotForDownload, out _ChemistDownloadBySlotId) == true)
                    {
                        // The same session call serves both flows; only the field that holds a
                        // non-zero id differs.
                        BaseContentViewModel._SessionService.AnalysisDownloadChemistBySlotId(3, _ChemistDownloadBySlotId);
                        // Busy is cleared again when ChemistDownloadedAction runs.
                        Busy = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // The returned task is not awaited here.
                PromptDisplayOnMainThread(AlertMessage.ErrorNotice(LanguageManager.Instance[61] + " DownloadChemistBySlot() " + ex.Message));
            }
        }

        /// <summary>
        /// Handles a slot lookup reply. A pending import slot adds the found memory to the list; a
        /// pending upload slot uploads into it, asking before an existing record is replaced.
        /// </summary>
        async void ChemistDownloadedAction(MessageDownloadedChemistBySlot m)
        {
            // Every exception ends in a generic alert.
            try
            {
                // Clears the Busy set by the method that sent the request.
                Busy = false;

                // Logs the returned memory and whether the slot was found.
                Logger_I($"ChemistDownloadedAction: MemoryDownloaded: { m.SelectedChemist } Success: { m.SlotFound }");

                // An import request takes precedence; when neither id is set the message is
                // ignored.
                if (_ChemistDownloadBySlotId > 0)
                {
                    // Both a found slot and a returned memory are required.
                    if (m.SlotFound && m.SelectedChemist != null)
                    {
                        // Added to the master list and then shown through ReloadItems.
                        _MemoriesList.Add(m.SelectedChemist);
                        // Refresh so the new memory appears in Analyses.
                        ReloadItems();
                        // Confirmation toast.
                        PromptToast(LanguageManager.Instance[242]);
                        // Logs the memory that was added.
                        Logger_I($"ChemistDownloadedAction: MemoryDownloaded added { m.SelectedChemist }");
                        // Records a tracking event for an import by slot.
                        AppCenterUtils.TrackEvent("AppDownloadedChemistBySlotId", new Dictionary<string, string> { { "From", "DownloadChemistBySlot" } });
                    }
                    else
                    {
                        // Error alert when nothing usable came back.
                        await PromptDisplayOnMainThread(AlertMessage.ErrorNotice(LanguageManager.Instance[3313]));
                    }
                }
                else
                if (_MemDownloadBySlotId > 0)
                {
                    // An empty slot can take the upload at once.
                    bool upload = !m.SlotFound;

                    // An occupied slot needs the user's confirmation first.
                    if (!upload)
                    {
                        // The slot number is inserted into the prompt text.
                        var r = await _Dialog.PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900],
                            string.Format(LanguageManager.Instance[3510], _MemDownloadBySlotId), LanguageManager.Instance[3226], LanguageManager.Instance[3143], false));

                        // Only a confirmed prompt goes on to the delete.
                        if (r)
                        {
                            // have to check if any analysis exists before, if it was already exported
                            if (await BaseContentViewModel._SessionService.DeleteChemistRecordAsync("Memories", _MemDownloadBySlotId))
                                upload = true;
                            else
                                await PromptDisplayOnMainThread(AlertMessage.WarningNotice(LanguageManager.Instance[3145]));
                        }
                    }

                    // Uploads the current selection into the requested slot.
                    if (upload)
                        await ExecUploadSelectedMemories(_MemDownloadBySlotId);
                }
            }
            catch (Exception exc)
            {
                // Logged first, then an alert.
                Logger_E("ChemistDownloadedAction", exc);
                // Generic alert built from three language entries.
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702], LanguageManager.Instance[61], LanguageManager.Instance[180]));
            }
            finally
            {
                // The shared progress bar is always reset.
                Progress = 0;
            }
        }

        /// <summary>
        /// Callback for the slot popup opened by UploadCommand_Async; it works like
        /// DownloadChemistBySlot but sets the upload-slot id.
        /// </summary>
        void DownloadMemoryBySlot(string iDSlotForDownload)
        {
            // Errors are only logged.
            try
            {
                // Both ids are cleared first, so only the upload request stays pending.
                _MemDownloadBySlotId = 0;
                // Ensures the import branch of ChemistDownloadedAction is skipped.
                _ChemistDownloadBySlotId = 0;

                // Blank input starts no lookup.
                if (!(string.IsNullOrWhiteSpace(iDSlotForDownload)))
                {
                    // A failed parse leaves the id at 0.
                    if (ushort.TryParse(iDSlotForDownload, out _MemDownloadBySlotId) == true)
                    {
                        // Same lookup as the import flow.
                        BaseContentViewModel._SessionService.AnalysisDownloadChemistBySlotId(3, _MemDownloadBySlotId);
                        // Busy is cleared again when ChemistDownloadedAction runs.
                        Busy = true;
                    }
                }
            }
            catch (Exception exc)
            {
                // The slot text is included in the log entry.
                Logger_E($"DownloadMemoryBySlot({iDSlotForDownload})", exc);
            }
        }

        //-----------------------------------------------------------------------------------------------------------------------------
        void CreateMemoryAsync()
        {
            // Navigation errors are only logged.
            try
            {
                // The family last remembered in preferences decides which create page opens.
                if (EVVARIO.Functions.PrefProvider.Instance.FamilyLastRemember == e_AnalyzerType.J1)
                {
                   // J1 family: opens the J1 customer editor.
                   NavigateTo<J1.CustomerEditViewModel, J1.CustomerEditInfo>(new J1.CustomerEditInfo(this.LabelAddCustomer));
                }
                else
                {
                   // Other families open the analysis editor.
                   NavigateTo<AnalysisEditViewModel, AnalysisEditInfo>(new AnalysisEditInfo(this.LabelAddCustomer));
                }
            }
            catch (Exception exc)
            {
                // Logged only.
                Logger_E("CreateMemoryAsync", exc);
            }
        }

        /// <summary>
        /// Shares one memory in the format stored in preferences.
        /// </summary>
        async Task ShareCommand_Async(TabCustomer customer)
        {
            // format from preferences
            var repoType = (AnalyzerReportType)Enum.Parse(typeof(AnalyzerReportType), _Prefs.Get<APP_REPORT_FORMAT>(AnalyzerReportType.PDF.ToString(), true));
            // Shares a one-item list.
            await ShareMemories(new List<TabCustomer>() { customer }, repoType);
        }
        
        /// <summary>
        /// PDF variant.
        /// </summary>
        async Task ShareCommand_PDF_Async(TabCustomer customer)
        {
            // PDF
            await ShareMemories(new List<TabCustomer>() { customer }, AnalyzerReportType.PDF);
        }
        
        /// <summary>
        /// CSV variant.
        /// </summary>
        async Task ShareCommand_CSV_Async(TabCustomer customer)
        {
            // CSV
            await ShareMemories(new List<TabCustomer>() { customer }, AnalyzerReportType.CSV);
        }

        /// <summary>
        /// XML variant.
        /// </summary>
        async Task ShareCommand_XML_Async(TabCustomer customer)
        {
            // XML
            await ShareMemories(new List<TabCustomer>() { customer }, AnalyzerReportType.XML);
        }

        /// <summary>
        /// AdE variant.
        /// </summary>
        async Task ShareCommand_AdE_Async(TabCustomer customer)
        {
            // AdE
            await ShareMemories(new List<TabCustomer>() { customer }, AnalyzerReportType.AdE);
        }

        /// <summary>
        /// Starts printing one memory through the session.
        /// </summary>
        void PrintCommand_Exec(TabCustomer param)
        {
            // A failure to start shows a toast.
            try
            {
                // Logs the print request.
                Logger_I($"PrintCommand executed", "Printing");

                // The cast of the nullable Id throws when the Id is null, which ends in the catch
                // block and its toast.
                if (!_SessionService.PrintDbStart((uint)param.Id)) //It will exec a handler function
                    Logger_E("PrintCommand failed", null, "Printing");
            }
            catch(Exception exc)
            {
                // Logged under the Printing tag.
                Logger_E("PrintCommand failed", exc, "Printing");
                // Print failure toast.
                PromptToast(LanguageManager.Instance[3165]);
            }
        }

        /// <summary>
        /// Uploads a single memory by making it the only selected item.
        /// </summary>
        async Task UploadCommand_Async(TabCustomer customer)
        {
            // Errors are logged and the upload is abandoned.
            try
            {
                // The selection is replaced, so a bulk selection is lost before the upload.
                MemoriesSelected.Clear();

                // When not connected, a non-blocking notice is shown and nothing is uploaded.
                if (!Connected)
                {
                    PromptDisplayNonBlocking(new AlertMessage(LanguageManager.Instance[2900], LanguageManager.Instance[3354] + "\r\n", 
                        LanguageManager.Instance[180], false));
                    return;
                }

                // The upload paths below read this selection.
                MemoriesSelected.Add(customer);

                // Without an analyzer service only a log line is written.
                if (_SessionService.AnaSrv != null)
                {
                    // J1 uploads right away; other families first ask for a target slot and
                    // continue in DownloadMemoryBySlot and ChemistDownloadedAction.
                    if (J1)
                        await ExecUploadSelectedMemories();
                    else
                        _Dialog.OpenMemoryNumberPopup(LanguageManager.Instance[3512], null, DownloadMemoryBySlot);
                }
                else
                    Logger_I($"UploadCommand_Async(): AnaSrv is { _SessionService.AnaSrv != null } J1: { J1 }");
            }
            catch (Exception exc)
            {
               // Logged only.
               Logger_E("UploadCommand_Async() aborted: ", exc);
            }
        }

        /// <summary>
        /// Deletes from the store, removes the matching entries from the master list and refreshes
        /// the view.
        /// </summary>
        async Task DeleteCommand_Async(TabCustomer customer)
        {
            // Errors are logged only.
            try
            {
                // The deletion runs first.
                await DeleteMemory(customer);

                // Removes entries with the same Id from the master list.
                for (int i = 0; i < _MemoriesList.Count; i++)
                    if (_MemoriesList[i].Id == customer.Id)
                        _MemoriesList.RemoveAt(i);

                // Refreshes the bound list.
                ReloadItems();
            }
            catch (Exception exc)
            {
                // Logged only.
                Logger_E("DeleteCommand_Async", exc);
            }
        }

        /// <summary>
        /// Uploads the selected memories; a non-null slot number sends them to that slot and skips
        /// the session's upload-rule check. It also sets _MemoriesUploaded, which
        /// RecordsDownloadedAction checks.
        /// </summary>
        async Task ExecUploadSelectedMemories(uint? memoriesUploadByArchive = null)
        {
            // finally always resets Busy and Progress.
            try
            {
                // Busy stays on until the finally block.
                Busy = true;

                // An empty selection shows a warning.
                if (MemoriesSelected?.Count <= 0)
                {
                    // Warning shown when nothing is selected.
                    await PromptDisplayOnMainThread(AlertMessage.WarningNotice(LanguageManager.Instance[259]));
                    return;
                }

                // No analyzer service means no upload.
                if (_SessionService.AnaSrv == null)
                {
                    // Warning shown without an analyzer service.
                    await PromptDisplayOnMainThread(AlertMessage.WarningNotice(LanguageManager.Instance[3354]));
                    return;
                }

                // The rule preference sets registry-only mode, and the AskToUser rule lets the
                // user choose.
                bool MemoriesUploadRegistryOnly = EVVARIO.Functions.PrefProvider.Instance.ArchiveUploadRule == APP_ARCHIVE_UPLOAD_RULE.e_ArchiveUploadRule.RegistryOnly;

                // AskToUser replaces the rule with the answer to a yes/no prompt.
                if (EVVARIO.Functions.PrefProvider.Instance.ArchiveUploadRule == APP_ARCHIVE_UPLOAD_RULE.e_ArchiveUploadRule.AskToUser)
                {
                    // The prompt's answer becomes the registry-only flag.
                    MemoriesUploadRegistryOnly = await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[120], LanguageManager.Instance[3866], LanguageManager.Instance[3863], LanguageManager.Instance[2841], false));
                }

                // Logs the selection count and the registry-only flag.
                Logger_I($"ExecUploadSelectedMemories() MemoriesSelected.Count = { MemoriesSelected.Count } , MemoriesUploadRegistryOnly = { MemoriesUploadRegistryOnly }");

                // A new list is made on each run, which also opens the gate checked by
                // RecordsDownloadedAction.
                _MemoriesUploaded = new List<TabCustomer>();

                // null means not asked yet; the first answer is reused for every customer, site
                // and intervention in this run.
                bool? MemoriesDbCheck = null;

                // Walks the current selection by index.
                for (int i = 0; i < MemoriesSelected.Count; i++)
                {
                    // Entries with a null Id are skipped.
                    var memoryId = MemoriesSelected[i]?.Id;
                    if (memoryId != null)
                    {
                        // Reloads the memory with its samples.
                        var tabCustomer = await _MemoriesService.GetMemoryAndSamples((uint)memoryId);

                        // Memories with a QR sample are left out of the upload.
                        if (tabCustomer.HasQrSample)
                            continue;

                        // Sets StillExists on the customer, its sites and its interventions.
                        await _SessionService.MemoriesExistsJ1(tabCustomer);

                        // The prompt is needed only when the check set a StillExists value.
                        if (tabCustomer.StillExists != null)
                        {
                            // ask once time only
                            if (MemoriesDbCheck == null)
                                MemoriesDbCheck = await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], LanguageManager.Instance[3503], LanguageManager.Instance[957], LanguageManager.Instance[660], false));

                            // Declining clears the flag, so this entity is not treated as already
                            // existing.
                            if (MemoriesDbCheck == false)
                                tabCustomer.StillExists = null;

                            // Logs the customer ids and the stored answer.
                            Logger_I($"Archive UploadCommand SaveMemory(tabCustomer) Id = {tabCustomer.Id}, J1IdCliente = {tabCustomer.J1IdCliente}, MemoriesDbCheck = { MemoriesDbCheck}");

                            // check for removed sites and interventions
                            foreach (var ts in tabCustomer.Sites)
                            {
                                // Sites are checked only when the customer itself was flagged.
                                if (ts.StillExists != null)
                                {
                                    // ask once time only
                                    if (MemoriesDbCheck == null)
                                        MemoriesDbCheck = await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], LanguageManager.Instance[3503], LanguageManager.Instance[957], LanguageManager.Instance[660], false));

                                    // Declining clears the site's flag.
                                    if (MemoriesDbCheck == false)
                                        ts.StillExists = null;

                                    // Logs the site id and the stored answer.
                                    Logger_I($"Archive UploadCommand ts.Id / IdSite = { ts.Id },  { tabCustomer.J1IdCliente }, MemoriesDbCheck = {MemoriesDbCheck}");

                                    // Interventions are checked only for full uploads of a flagged
                                    // site.
                                    if (!MemoriesUploadRegistryOnly)
                                    {
                                        // Checks each intervention of the site.
                                        foreach (var ti in ts.Interventi)
                                        {
                                            // Only flagged interventions are considered.
                                            if (ti.StillExists != null)
                                            {
                                                // ask once time only
                                                if (MemoriesDbCheck == null)
                                                    MemoriesDbCheck = await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], LanguageManager.Instance[3503], LanguageManager.Instance[957], LanguageManager.Instance[660], false));

                                                // Declining clears the intervention's flag.
                                                if (MemoriesDbCheck == false)
                                                    ti.StillExists = null;

                                                // Logs the intervention id and the stored answer.
                                                Logger_I($"Archive UploadCommand ti.Id / IdIntevention = { ti.Id } { tabCustomer.J1IdCliente }, MemoriesDbCheck = { MemoriesDbCheck }");
                                            }

                                        }
                                    }
                                }
                            }
                        }

                        // Every reloaded memory without a QR sample is added, flagged or not.
                        _MemoriesUploaded.Add(tabCustomer);
                    }
                }

                // When everything was skipped, for example because every memory had a QR sample, a
                // warning is shown.
                if (_MemoriesUploaded.Count > 0)
                {
                    // The session's rule check applies only to uploads without a target slot.
                    if (null == memoriesUploadByArchive && !BaseContentViewModel._SessionService.MemoriesUploadAllowed(MemoriesUploadRegistryOnly)) // don't if upload from search
                    {
                        // Logs that the rule check stopped the upload.
                        Logger_I($"Upload4 CSV WrongRulesConfiguration");
                        return;
                    }

                    // The tracking event carries the number of memories, not their ids.
                    AppCenterUtils.TrackEvent("UploadCommand_Async", new Dictionary<string, string> { { "MemoryIds", (_MemoriesUploaded.Count).ToString() } });

                    // The slot number, if any, is passed to the analyzer service together with the
                    // surname-first preference and the registry-only flag.
                    var t = await _SessionService.AnaSrv.MemoriesUpload(_MemoriesUploaded, null, memoriesUploadByArchive, false, _Prefs.Get<APP_SURNAME_FIRST>(true), null, MemoriesUploadRegistryOnly, System.Threading.CancellationToken.None);

                    // Only an explicit false counts as failure.
                    if (t.Success == false)
                    {
                        // Logs the failed upload.
                        Logger_E("Upload unsuccessful", null);
                        // Error alert for a failed upload.
                        await PromptDisplayOnMainThread(AlertMessage.ErrorNotice(LanguageManager.Instance[2917]));
                    }
                    else
                    {
                        // Logs the text returned by the upload.
                        Logger_I($"UploadCommand_Async returned: { t.ToPrint }");
                        // Success toast.
                        PromptToast(LanguageManager.Instance[3312]);
                    }
                }
                else
                {
                    // Warning shown when nothing was left to upload.
                    await PromptDisplayOnMainThread(AlertMessage.WarningNotice(LanguageManager.Instance[3509]));
                }

            } 
            catch (Exception exc)
                {
                    // Logged, then an error alert.
                    Logger_E("ExecUploadSelectedMemories()", exc);
                    // Error alert for an aborted upload.
                    await PromptDisplayOnMainThread(AlertMessage.ErrorNotice(LanguageManager.Instance[3508]));
                }
                finally
                {
                    // The progress bar is reset.
                    Progress = 0;
                    // The busy indicator is cleared.
                    Busy = false;
                }
        }

        /// <summary>
        /// Deletes the selected memories after one confirmation.
        /// </summary>
        async Task DeleteSelectedMemoriesCommand_Async()
        {
            // Errors are logged only.
            try {
                // The snapshot is taken before any await, so the loop never iterates the live
                // selection while it may change during the deletions.
                var MemoriesSelectedTemp = new List<TabCustomer>();

                // Copies the selection into the snapshot.
                if (MemoriesSelected != null)
                {
                    for (int i = 0; i < MemoriesSelected.Count; i++)
                        MemoriesSelectedTemp.Add(MemoriesSelected[i]);
                }

                // One confirmation covers the whole batch.
                if(await _Dialog.PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], LanguageManager.Instance[2932], LanguageManager.Instance[3226], LanguageManager.Instance[3143], false)))
                {
                    // Logs how many entries will be removed.
                    Logger_I($"DeleteSelectedMemories command: removing {MemoriesSelectedTemp.Count} entries" );

                    // Deletions are awaited one at a time, each reloading the list.
                    foreach (var memory in MemoriesSelectedTemp)
                    {
                        // Runs the same path as the single delete command.
                        await DeleteCommand.ExecuteAsync(memory);
                    }
                }
            } catch(Exception exc)
            {
                // Logged only.
                Logger_E("DeleteSelectedMemoriesCommand_Async ERROR!", exc);
            }
        }

        /// <summary>
        /// Shares every selected memory in the preferred format.
        /// </summary>
        async System.Threading.Tasks.Task ShareSelectedMemoriesCommand_Async()
        {
            // Errors are logged only.
            try
            {
                // Entries handed to ShareMemories.
                var memories = new List<TabCustomer>();

                // Returns quietly when nothing is selected.
                if (!(MemoriesSelected?.Count > 0))
                {
                    return;
                }

                // Reads the preferred format name, with the PDF name as the default argument.
                var shareFormat = _Prefs.Get<APP_REPORT_FORMAT>(AnalyzerReportType.PDF.ToString(), false);
                // Logs the format and the number of entries.
                Logger_I($"ShareSelectedMemories command: format {shareFormat}, " +
                    $"entries {MemoriesSelected?.Count}");

                // Enum.Parse throws when the stored name matches no member; the catch below logs
                // it.
                var repoType = (AnalyzerReportType)Enum.Parse(typeof(AnalyzerReportType), shareFormat);

                // The selection is copied into a list before sharing.
                if (MemoriesSelected != null)
                {
                    // Copies each selected item.
                    for (int i = 0; i < MemoriesSelected.Count; i++)
                        memories.Add(MemoriesSelected[i]);
                }
                
                // Logs how many entries will be shared.
                Logger_I($"Entries to share: {memories.Count}");

                // Shared through the same path as the single-item commands.
                await ShareMemories(memories, repoType);
            }
            catch (Exception exc)
            {
                // Logged only.
                Logger_E("ShareSelectedMemoriesCommand", exc);
            }
        }

        /// <summary>
        /// Starts an import: J1 opens the import page, other families ask for a slot number.
        /// </summary>
        async Task ImportAnalysesPopup_Async()
        {
            // Errors are shown as an alert that includes the exception message.
            try
            {
                // Without an analyzer service only a log line is written.
                if (_SessionService.AnaSrv != null)
                {
                    // Passes only J1 customers whose J1IdCliente is non-zero, and logs the
                    // navigation result.
                    if (J1)
                        Logger_I($"ImportAnalyses command: for J1 results = { await NavigateTo<AnalysesImportViewModel, AnalysesImportInfo>(new AnalysesImportInfo(true, _MemoriesList.J1Customers().Where(f => f.J1IdCliente != 0))) }");
                    else
                        _Dialog.OpenMemoryNumberPopup(LanguageManager.Instance[3511], null, DownloadChemistBySlot);
                }
                else
                    Logger_I($"ImportAnalyses: AnaSrv is { _SessionService.AnaSrv != null } J1: { J1 }");
            }
            catch (Exception exc)
            {
                // Error alert with the exception message.
                await PromptDisplayOnMainThread(AlertMessage.ErrorNotice(LanguageManager.Instance[61] + " ImportAnalyses() " + exc.Message));
            }
        }

        //-----------------------------------------------------------------------------------------------------------------------------
        #region print
        void TranslationPrintingProgressPopup(MessageTranslation m)
        {
            // Shows the message text as a toast.
            PromptToast(m.MessageStr);
        }
        #endregion print
        //-----------------------------------------------------------------------------------------------------------------------------
        #endregion Methods
        //#############################################################################################################################

        //#############################################################################################################################
        #region Events
        //-----------------------------------------------------------------------------------------------------------------------------

        void MemoriesSelectedChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Errors are logged only.
            try
            {
                // The properties below are computed from the selection.
                RaisePropertyChanged(() => SomethingSelected);
                // The selection count shown by the view.
                RaisePropertyChanged(() => AnalysesSelectedCount);
                // Also depends on Connected.
                RaisePropertyChanged(() => ConnectedAndSomethingSelected);
            }
            catch (Exception exc)
            {
                Logger_E("MemoriesSelectedChanged", exc);
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling method's name, so a call from ReloadItems logs
        /// "ReloadItems: text" with the tag "ARCH_I".
        /// </summary>
        void Logger_I(string s, [CallerMemberName] string caller = "ARCH_I")
        {
            // Writes the info entry with the "caller: text" prefix.
            MITEVEX.Utility.Core.Logger.I(caller + (": ") + s, "ARCH_I");
        }
        /// <summary>
        /// Same pattern for warnings, tagged "ARCH_W".
        /// </summary>
        void Logger_W(string s, [CallerMemberName] string caller = "ARCH_W")
        {
            // Writes the warning entry with the same prefix.
            MITEVEX.Utility.Core.Logger.W(caller + (": ") + s, "ARCH_W");
        }
        /// <summary>
        /// The exception is optional; when the caller is given explicitly it replaces the automatic
        /// member name.
        /// </summary>
        void Logger_E(string s, Exception ex = null, [CallerMemberName] string caller = "ARCH_E")
        {
            // Writes the error entry with the prefix and the exception.
            MITEVEX.Utility.Core.Logger.E(caller + (": ") + s, ex, "ARCH_E");
        }
        //-----------------------------------------------------------------------------------------------------------------------------
        #endregion Events
        //#############################################################################################################################
    }
}
