/*
 * Edits one memory record: Initialize loads it (or builds an empty one) through the memories
 * service, and its fields are copied into the Slot properties the view binds to. Slot setters
 * raise IsChanged whenever an edited value differs from the record, and MakeDirtyManual turns that
 * flag into a Save/Discard prompt before the page is left or a site action runs. Prepare must come
 * first, since almost every member reads the navigation parameter it stores. The site list mirrors
 * the record's sites plus one add-new placeholder. Saving writes the slots back into the record
 * and, if another memory was picked from the customer list, first moves the previous memory's
 * sites into it and deletes the previous one; it then stays, opens a site, goes to the archive or
 * closes, depending on the flags.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using AASW08_Lib.Core.Utils;
using EVVARIO.Extensions;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Models.J1;
using EVVARIO.Services;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using mitevex.j1grpc;
using MITEVEX.Lang.Core;
using IMvxNavigationService = MvvmCross.Navigation.IMvxNavigationService;
using e_ProgressType = EVVARIO.Functions.e_ProgressType;

#endregion


namespace EVVARIO.ViewModels.J1
{
    /// <summary>
    /// Keeps the working record in _customer and the editable copies in the Slot properties; record
    /// to slots happens only in FillCustomerFromPrepare, and slots to record only through
    /// UpdateFields.
    /// </summary>
    public class CustomerEditViewModel : BaseContentViewModel<CustomerEditInfo>
    {
        #region Fields

        /// <summary>
        /// Every load, save and delete of customers and sites goes through this service.
        /// </summary>
        private readonly IMemoriesService _memoriesService;
        /// <summary>
        /// Readonly so bindings keep the same instance; FillSitesFromCustomerEx clears and refills
        /// it.
        /// </summary>
        private readonly ObservableCollection<TabSito> _sites = new ObservableCollection<TabSito>();
        /// <summary>
        /// Set in Prepare and read by nearly every member, including the Initialize and view
        /// lifecycle methods, so it must be present before they run.
        /// </summary>
        private CustomerEditInfo _prepareInfo;
        private TabCustomer _customer;
        /// <summary>
        /// Set only in Initialize, and only when the customer list button is shown;
        /// SaveContentTapped compares its Id with _customer's to learn whether the user switched to
        /// another memory.
        /// </summary>
        private TabCustomer _oldCustomer;
        /// <summary>
        /// True only while CustomerListTapped waits for the list page; it blocks a second tap and
        /// stops ViewDisappearing from prompting to save when the page is left for the list.
        /// </summary>
        private bool _busyLocked;
        /// <summary>
        /// Backing fields for the values shown in the view; edits stay here until UpdateFields
        /// copies them into _customer.
        /// </summary>
        private string _slotDate;
        private string _slotAnalyserSN;
        private string _slotCustomer;
        private string _slotContact;
        private string _slotZip;
        private string _slotAddress;
        private string _slotCity;
        private string _slotCountry;
        private string _slotStateProvince;
        private string _slotPhone;
        private string _slotNotes;
        private string _slotEmail;

        #endregion

        #region Ctor

        /// <summary>
        /// All dependencies except the memories service go to the base class; the footer is hidden
        /// for this page.
        /// </summary>
        public CustomerEditViewModel(
            ILoggerFactory logP,
            IMvxNavigationService navigation,
            IUtilInfo util,
            IMvxMessenger messenger,
            IPrefService prefs,
            IUIDialog dialog,
            IVComService vcomService, IMemoriesService memoriesService) : base(logP, navigation, util,
            messenger, prefs, dialog, vcomService, true)
        {
            _memoriesService = memoriesService;
            // ReSharper disable once VirtualMemberCallInConstructor since this should be virtual!
            FooterVisibled = false;
        }

        #endregion

        #region Base Overrides

        public override void Prepare(CustomerEditInfo parameter)
        {
            string message = $"Memory {parameter?.MemoryId}";
            string tag = nameof(Prepare);
            
            #region Log
            
            this.I(message, tag);
            
            #endregion


            _prepareInfo = parameter;

            // An existing memory gets the localized Memory phrase as header; a new empty customer
            // uses the header text supplied by the caller.
            if (_prepareInfo.CreatingNewEmptyCustomer == false)
            {
                HeaderText = LanguageManager.Instance[LanguagePhrases.Memory];
            }
            else
            {
                HeaderText = parameter.PageHeaderText;
            }
        }



        /// <summary>
        /// With a MemoryId the memory and its sites are loaded; without one an empty record stamped
        /// with the current time is built. Errors are logged and swallowed, and Busy is cleared in
        /// finally either way, so a failed load leaves _customer unset.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();

            try
            {
                #region Log

                this.I($"Init {_prepareInfo.MemoryId}");

                #endregion

                Busy = true;

                if (_prepareInfo.MemoryId != null)
                {
                    _customer = await _memoriesService.GetMemoryAndSamples(_prepareInfo.MemoryId.Value);

                    #region Log

                    this.I($"Memory loaded {_customer?.Id}, {_customer?.Sites?.Count} sites");

                    #endregion

                    // Every slot is filled from the same record its setter compares against, so
                    // this refill leaves IsChanged unchanged.
                    FillCustomerFromPrepare(_customer, true);

                    // At this point _oldCustomer and _customer are the same object;
                    // CustomerListTapped later either replaces _customer (different Id) or updates
                    // it in place (same Id), and SaveContentTapped tells the two apart by Id.
                    if (CustomerListButtonVisible)
                    {
                        _oldCustomer = _customer;
                    }
                }
                else
                {
                    #region Log

                    this.I($"Creating new empty memory");

                    #endregion

                    // Slots are not filled here; ViewAppearing fills them from this record.
                    Cliente emptyData = new Cliente();
                    _customer = emptyData.ToTabCustomerFromEmtpy(DateTime.Now);
                }
            }
            catch (Exception ex)
            {
                this.E($"Error", ex);
            }
            finally
            {
                Busy = false;
            }
        }

        /// <summary>
        /// Runs each time the view appears, including on return from the site or list page, so
        /// slots and sites are refilled from the current _customer.
        /// </summary>
        public override void ViewAppearing()
        {
            try
            {
                base.ViewAppearing();

                #region Log

                this.I($"View VM {_customer?.Id}");

                #endregion

                FillCustomerFromPrepare(_customer);

                // A new memory counts as changed from the start so leaving prompts to save; an
                // existing one takes ShowNext. Example: MemoryId 5 with ShowNext false gives
                // IsChanged false. This overwrites any flag set by the slot setters during the
                // refill above.
                IsChanged = _prepareInfo.MemoryId == null ? true : _prepareInfo.ShowNext;
                RaisePropertyChanged(() => IsChanged);

                // Translation messages become toasts and memory progress messages update Progress
                // while the page is visible.
                SubscribeOnMainThread<MessageTranslation>(ShowMessageOnPage, ToString(), false);

                SubscribeOnMainThread<MessageProgressMemory>(OnProgressMemory, ToString(), false);
            }
            catch (Exception ex)
            {
                E("Error viewappearing", ex);
            }
        }

        public override async void ViewDisappearing()
        {
            try
            {
                base.ViewDisappearing();

                // Leaving for the customer list page must not trigger the save prompt, because
                // CustomerListTapped already pushed pending edits into the record.
                if (_busyLocked)
                {
                    #region Log

                    this.I($"View VM reentered");

                    #endregion

                    return;
                }

                #region Log

                this.I($"View VM {_customer?.Id}, ischanged {IsChanged}");

                #endregion

                // Prompts to save any pending edits whenever the page goes away.
                await MakeDirtyManual();
            }
            catch (Exception ex)
            {
                E($"Error on view disappearing", ex);
            }
        }

        #endregion

        #region Properties

        public string SlotCustomerNav
        {
            get
            {
                // A blank or whitespace name shows the Memory phrase instead; the result is cut to
                // 15 characters.
                string nav = string.IsNullOrWhiteSpace(SlotCustomer) ? LanguageManager.Instance[LanguagePhrases.Memory] : SlotCustomer; 
                return MITEVEX.Utility.Core.Logger.Trim(nav, 15);
            }
        }

        public bool CustomerListButtonVisible
        {
            get { return _prepareInfo.ShowCustomerListbutton; }
        }

        public string SelectCustomerTitle
        {
            get { return string.Format(LanguageManager.Instance[LanguagePhrases.Select0], LanguageManager.Instance[LanguagePhrases.Memory]); }
        }

        /// <summary>
        /// Shows Next when ShowNext is set, matching the branch in SaveContentTapped that opens the
        /// selected site after saving.
        /// </summary>
        public string SaveCommandText
        {
            get
            {
                if (!_prepareInfo.ShowNext) return LanguageManager.Instance[LanguagePhrases.Save];

                return LanguageManager.Instance[LanguagePhrases.Next];
            }
        }

        public string SlotDate
        {
            get { return _slotDate; }
            set { SetProperty(ref _slotDate, value); }
        }

        public string SlotAnalyserSN
        {
            get { return _slotAnalyserSN; }
            set { SetProperty(ref _slotAnalyserSN, value); }
        }

        public string SlotCustomerTitle
        {
            get { return LanguageManager.Instance[LanguagePhrases.Nome] + " " + LanguageManager.Instance[LanguagePhrases.OfMemory]; }
        }

        /// <summary>
        /// Marks IsChanged when a non-null value differs from the stored record field; it never
        /// clears the flag, and null values or a missing _customer leave it alone. Because the
        /// comparison is with the record, not the previous slot value, typing Name "A" to "AB" and
        /// back to "A" still leaves IsChanged true.
        /// </summary>
        public string SlotCustomer
        {
            get { return _slotCustomer; }
            set
            {
                if (value != null)
                {
                    if (_customer != null)
                    {
                        if (_customer.Name != value)
                        {
                            IsChanged = true;
                        }
                    }
                }

                SetProperty(ref _slotCustomer, value);
            }
        }

        /// <summary>
        /// Same rule as SlotCustomer, compared against Contact.
        /// </summary>
        public string SlotContact
        {
            get { return _slotContact; }
            set
            {
                if (value != null)
                {
                    if (_customer != null)
                    {
                        if (_customer.Contact != value)
                        {
                            IsChanged = true;
                        }
                    }
                }

                SetProperty(ref _slotContact, value);
            }
        }

        /// <summary>
        /// Same rule as SlotCustomer, compared against Zip.
        /// </summary>
        public string SlotZip
        {
            get { return _slotZip; }
            set
            {
                if (value != null)
                {
                    if (_customer != null)
                    {
                        if (_customer.Zip != value)
                        {
                            IsChanged = true;
                        }
                    }
                }

                SetProperty(ref _slotZip, value);
            }
        }

        public string SlotCity
        {
            get { return _slotCity; }
            set
            {
                if (value != null)
                {
                    if (_customer != null)
                    {
                        if (_customer.City != value)
                        {
                            IsChanged = true;
                        }
                    }
                }

                SetProperty(ref _slotCity, value);
            }
        }

        public string SlotStateProvince
        {
            get { return _slotStateProvince; }
            set
            {
                if (value != null)
                {
                    if (_customer != null)
                    {
                        if (_customer.StateProvince != value)
                        {
                            IsChanged = true;
                        }
                    }
                }

                SetProperty(ref _slotStateProvince, value);
            }
        }

        public string SlotCountry
        {
            get { return _slotCountry; }
            set
            {
                if (value != null)
                {
                    if (_customer != null)
                    {
                        if (_customer.Country != value)
                        {
                            IsChanged = true;
                        }
                    }
                }

                SetProperty(ref _slotCountry, value);
            }
        }

        public string SlotAddress
        {
            get { return _slotAddress; }
            set
            {
                if (value != null)
                {
                    if (_customer != null)
                    {
                        if (_customer.Address != value)
                        {
                            IsChanged = true;
                        }
                    }
                }

                SetProperty(ref _slotAddress, value);
            }
        }

        public string SlotPhone
        {
            get { return _slotPhone; }
            set
            {
                if (value != null)
                {
                    if (_customer != null)
                    {
                        if (_customer.Phone != value)
                        {
                            IsChanged = true;
                        }
                    }
                }

                SetProperty(ref _slotPhone, value);
            }
        }

        /// <summary>
        /// Same rule as SlotCustomer, compared against Email.
        /// </summary>
        public string SlotEmail
        {
            get { return _slotEmail; }
            set
            {
                if (value != null)
                {
                    if (_customer != null)
                    {
                        if (_customer.Email != value)
                        {
                            IsChanged = true;
                        }
                    }
                }

                SetProperty(ref _slotEmail, value);
            }
        }

        /// <summary>
        /// Same rule as SlotCustomer, compared against Notes.
        /// </summary>
        public string SlotNotes
        {
            get { return _slotNotes; }
            set
            {
                if (value != null)
                {
                    if (_customer != null)
                    {
                        if (_customer.Notes != value)
                        {
                            IsChanged = true;
                        }
                    }
                }

                SetProperty(ref _slotNotes, value);
            }
        }

        /// <summary>
        /// Fixed input lengths for the view, 40 for every field except Zip at 12; nothing in this
        /// class trims values to them.
        /// </summary>
        public int MaxLengthCustomer => 40;

        public int MaxLengthContact => 40;

        public int MaxLengthAddress => 40;

        public int MaxLengthZip => 12;

        public int MaxLengthCity => 40;

        public int MaxLengthCountry => 40;

        public int MaxLengthStateProvince => 40;

        public int MaxLengthPhone => 40;

        public int MaxLengthNotes => 40;

        public int MaxLengthEmail => 40;


        public ObservableCollection<TabSito> Sites => _sites;

        /// <summary>
        /// False in archive mode or for a new empty customer, where the list stays empty; otherwise
        /// the placeholder keeps it true even with no real sites.
        /// </summary>
        public bool SitesAreVisibles => Sites?.Count > 0;

        #endregion

        #region Commands

        /// <summary>
        /// Each read of a command property builds a new command wrapping its handler.
        /// </summary>
        public IMvxAsyncCommand CustomerListCommand
        {
            get { return new MvxAsyncCommand(CustomerListTapped); }
        }

        /// <summary>
        /// The bool is showNext; MakeDirtyManual passes true so a save from the prompt stays on the
        /// page.
        /// </summary>
        public IMvxAsyncCommand<bool> SaveCommand
        {
            get { return new MvxAsyncCommand<bool>(SaveContentTapped); }
        }

        public IMvxAsyncCommand<TabSito> EditSiteCommand
        {
            get { return new MvxAsyncCommand<TabSito>(EditSiteTapped); }
        }

        /// <summary>
        /// Replaces the base back command so archive mode returns to the archive instead of the
        /// previous page.
        /// </summary>
        public override IMvxCommand<int?> GoBackContentPageCommand
        {
            get { return new MvxCommand<int?>(ContentNavigateBack); }
        }

        public IMvxAsyncCommand<TabSito> DeleteSiteCommand
        {
            get { return new MvxAsyncCommand<TabSito>(DeleteSiteTapped); }
        }
        
        public IMvxAsyncCommand AddSiteCommand
        {
            get { return new MvxAsyncCommand(AddSiteTapped); }
        }

        #endregion

        #region Private

        private void OnProgressMemory(MessageProgressMemory obj)
        {
            try
            {
                // Only MemoryGraph progress updates Progress; other progress types are ignored.
                if (obj.Type == e_ProgressType.MemoryGraph)
                {
                    Progress = obj.Progress;
                }
            }
            catch (Exception ex)
            {
                E("Error message progress memory", ex, "show_prog");
            }
        }

        /// <summary>
        /// A null record returns without touching slots or sites. Every caller passes _customer, so
        /// the setters compare each field with itself.
        /// </summary>
        private void FillCustomerFromPrepare(TabCustomer customer, bool overwrite = false)
        {
            if (customer == null)
            {
                return;
            }

            SlotDate = customer.DateFormatted;
            SlotAnalyserSN = customer.AnalyserSN;
            SlotCustomer = customer.Name;
            SlotContact = customer.Contact;
            SlotAddress = customer.Address;
            SlotCity = customer.City;
            SlotZip = customer.Zip;
            SlotStateProvince = customer.StateProvince;
            SlotCountry = customer.Country;
            SlotPhone = customer.Phone;
            SlotEmail = customer.Email;
            SlotNotes = customer.Notes;

            // The SlotCustomer setter does not notify this derived property, so it is raised here
            // after the name is set.
            RaisePropertyChanged(()=>SlotCustomerNav);

            FillSitesFromCustomerEx(customer);
        }

        #endregion



        /// <summary>
        /// In archive mode or for a new empty customer the list is left empty. Otherwise it holds
        /// the real sites followed by one placeholder marked FakeForAddNew, which EditSiteTapped
        /// treats as an add request; two sites give three entries.
        /// </summary>
        private void FillSitesFromCustomerEx(TabCustomer tabCustomer)
        {
            if (tabCustomer == null)
            {
                return;
            }

            Sites.Clear();

            if (!_prepareInfo.GotoArchive && !_prepareInfo.CreatingNewEmptyCustomer)
            {
                if (tabCustomer.Sites?.Count > 0)
                {
                    foreach (TabSito tabSito in tabCustomer.Sites)
                    {
                        Sites.Add(tabSito);
                    }
                }

                Sites.Add(new TabSito()
                {
                    FakeForAddNew = true
                });
            }

            RaisePropertyChanged(() => SitesAreVisibles);
        }

        /// <summary>
        /// Does nothing when IsChanged is false. Discard does not reset the flag, so the next call
        /// prompts again; Save runs SaveCommand with showNext true, which resets it and stays on
        /// the page.
        /// </summary>
        private async Task MakeDirtyManual()
        {
            if (!IsChanged)
            {
                return;
            }

            #region Log

            this.I($"Memory {_customer?.Id} {_customer?.Name} has unsaved changes");

            #endregion

            bool save = await PromptDisplayOnMainThread(new AlertMessage(
                LanguageManager.Instance[LanguagePhrases.Attention],
                string.Format(LanguageManager.Instance[LanguagePhrases.SaveChangesTo0], LanguageManager.Instance[LanguagePhrases.Memory]),
                LanguageManager.Instance[LanguagePhrases.Save],
                LanguageManager.Instance[LanguagePhrases.Discard],
                false));

            if (save)
            {
                #region Log

                this.I($"Saving changes");

                #endregion

                await SaveCommand.ExecuteAsync(true);

                #region Log

                this.I($"Changes saved");

                #endregion
            }
            else
            {
                #region Log

                this.W($"Changes discarded");

                #endregion
            }
        }

        /// <summary>
        /// CallerMemberName fills the tag with the calling member's name, so a call from Initialize
        /// logs "Initialize: message"; the fixed "CustomerEdit" argument is passed with every line.
        /// </summary>
        private void I(string message, [CallerMemberName] string tag = "CST_I")
        {
            MITEVEX.Utility.Core.Logger.I(tag + ": " + message, "CustomerEdit");
        }

        private void W(string message, [CallerMemberName] string tag = "CST_W")
        {
            MITEVEX.Utility.Core.Logger.W(tag + ": " + message, "CustomerEdit");
        }

        private void E(string message, Exception exception = null, [CallerMemberName] string tag = "CST_E")
        {
            MITEVEX.Utility.Core.Logger.E(tag + ": " + message, exception, "CustomerEdit");
        }

        private void ShowMessageOnPage(MessageTranslation message)
        {
            PromptToast(message.MessageStr);
        }

        /// <summary>
        /// Pending edits are handled before the site is created. The new site is named with the
        /// localized Generator phrase and the next count, so with two sites it ends in 3. It needs
        /// _customer.Id: a null Id throws at .Value, which lands in the catch and shows the error
        /// toast.
        /// </summary>
        private async Task AddSiteTapped()
        {
            try
            {
                #region Log

                this.I($"Adding new site");

                #endregion

                Busy = true;

                await MakeDirtyManual();

                Sito snData = new Sito()
                {
                    Nomegeneratore = $"{LanguageManager.Instance[LanguagePhrases.Generator]} {_customer.Sites.Count + 1}"
                };

                TabSito newSite = snData.ToTabSito();
                newSite.Customer = _customer.Id.Value;

                // The site is stored before it joins the record and the editor opens for it.
                await _memoriesService.SaveSito(newSite);

                _customer.Sites.Add(newSite);

                FillSitesFromCustomerEx(_customer);

                #region Log

                this.I($"Adding edit to new site {newSite?.Id} in customer {_customer.Id}");

                #endregion

                // Opens the site editor on the site just created.
                await EditSiteCommand.ExecuteAsync(newSite);
            }
            catch (Exception ex)
            {
                this.E($"Error adding site", ex);
                PromptToast(LanguageManager.Instance[LanguagePhrases.AnErrorOccured]);

            }
            finally
            {
                Busy = false;
            }
        }

        /// <summary>
        /// Pending edits come first, then confirmation; a cancel returns and finally still clears
        /// Busy.
        /// </summary>
        private async Task DeleteSiteTapped(TabSito tabSito)
        {
            try
            {
                #region Log

                this.I($"Tapped site {tabSito?.Id}");

                #endregion

                Busy = true;

                await MakeDirtyManual();

                bool delete = await _Dialog.PromptDisplayOnMainThread(AlertMessage.YesCancelQuestion(LanguageManager.Instance[LanguagePhrases.AreYouSureToDeleteThisGenerator]));

                if (!delete)
                {
                    #region Log

                    this.W($"Deleting site {tabSito?.Id} cancelled");

                    #endregion

                    return;
                }

                // This method never removes the site from _customer.Sites itself; the rebuilt list
                // shows whatever the service leaves in that collection.
                await _memoriesService.DeleteSito(_customer,tabSito);

                FillSitesFromCustomerEx(_customer);

                #region Log

                this.I($"Deleting site {tabSito?.Id} ended in customer {_customer.Id}");

                #endregion		
            }

            catch (Exception ex)
            {
                this.E($"Error deleting site {tabSito?.Id}", ex);

                PromptToast(LanguageManager.Instance[LanguagePhrases.AnErrorOccured]);
            }
            finally
            {
                Busy = false;
            }
        }

        /// <summary>
        /// Matches by Id against SitoId from the navigation parameter; used after save to pick the
        /// site to open.
        /// </summary>
        private bool IsSelectedSite(TabSito obj)
        {
            return obj.Id.Value == _prepareInfo.SitoId;
        }

        private async Task EditSiteTapped(TabSito site)
        {
            try
            {
                #region Log

                this.I($"Tapping site {site?.Id} FAKE {site?.FakeForAddNew}");

                #endregion

                // A null site does not count as the placeholder and goes to the edit branch.
                if (site?.FakeForAddNew ?? false)
                {
                    await AddSiteCommand.ExecuteAsync(site);
                }
                else
                {
                    await MakeDirtyManual();

                    // Picks the entry matching InterventoId; null when the site has none or none
                    // match.
                    TabIntervento last = site?.Interventi?.FirstOrDefault(IsSelectedIntervento);

                    // Forwards the customer, site, chosen entry and the archive, ShowNext and
                    // list-button flags to the site page.
                    NavigateTo<SiteEditViewModel, SiteEditInfo>(new SiteEditInfo(_customer, site, last, true, _prepareInfo.GotoArchive, _prepareInfo.ShowNext, _prepareInfo.ShowCustomerListbutton));
                }
            }
            catch (Exception ex)
            {
                this.E($"Error editing site {site?.Id}", ex);

                PromptToast(LanguageManager.Instance[LanguagePhrases.AnErrorOccured]);
            }
        }


        private bool IsSelectedIntervento(TabIntervento obj)
        {
            return obj.Id.Value == _prepareInfo.InterventoId;
        }

        /// <summary>
        /// Unsaved changes are not handled here; the prompt comes from ViewDisappearing when the
        /// page goes away.
        /// </summary>
        private async void ContentNavigateBack(int? parameter)
        {
            try
            {
                #region Log

                this.I($"Goback customer {_customer?.Id} param {parameter}");

                #endregion


                if (_prepareInfo.GotoArchive)
                {
                    // Archive mode runs the session's Main with the paired device before showing
                    // the archive page.
                    await ((SessionService)_SessionService).Main(NavigationService, _SessionService.PairedDevice);

                    await NavigateTo<AnalysisArchiveViewModel>();
                }
                else
                {
                    base.GoBackContentPageCommand.Execute(parameter);
                }
            }
            catch (Exception ex)
            {
                this.E($"Error going back", ex);
            }
        }

        /// <summary>
        /// Handle when the user taps the customer list button
        /// </summary>
        /// <returns></returns>
        private async Task CustomerListTapped()
        {
            // A second tap while the list page is open is ignored.
            if (_busyLocked)
            {
                return;
            }

            try
            {
                _busyLocked = true;

                // Pending edits are copied into the record so the refill after the list page shows
                // them instead of the stored values.
                if (IsChanged)
                {
                    _customer?.UpdateFields(SlotCustomer, SlotContact, SlotAddress, SlotPhone, SlotEmail, SlotZip, SlotCity, SlotStateProvince, SlotCountry, SlotNotes);
                }

                // The list page receives the current Id; a null result means nothing was chosen.
                CustomerListViewModelParameterOut result =
                    await NavigateTo<CustomerListViewModel, CustomerListViewModelParameter,
                        CustomerListViewModelParameterOut>(new CustomerListViewModelParameter(_customer?.Id));
                if (result != null)
                {
                    TabCustomer returned = await _memoriesService.GetMemoryAndSamples(result.SelectedCustomerId);

                    // Both Ids must be present; otherwise the selection is only logged and the
                    // page keeps its current record.
                    if (_customer?.Id is uint currentId && returned?.Id is uint returnedId)
                    {
                        #region Log

                        this.I($"Memory selected {returnedId}, returning on Customer {currentId}");

                        #endregion

                        // A different memory replaces _customer while _oldCustomer still points at
                        // the first, which makes the next save move sites; the same memory is
                        // refreshed in place.
                        if (currentId != returnedId)
                        {
                            _customer = returned;
                        }
                        else
                        {
                            _customer.UpdateFields(returned);
                        }

                        FillCustomerFromPrepare(_customer);
                    }
                    else
                    {
                        #region Log

                        this.W($"Returning Archive, selected {result?.SelectedCustomerId} on Customer {_customer?.Id}");

                        #endregion
                    }
                }
                else
                {
                    #region Log

                    this.W($"Returning blanked");

                    #endregion
                }
            }
            catch (Exception ex)
            {
                this.E($"Error on returning memory from navigation", ex);
            }
            finally
            {
                // Cleared in finally so a failed navigation does not leave the list button and the
                // disappearing prompt blocked.
                _busyLocked = false;
            }
        }

        /// <summary>
        /// Handle when the user taps the save button
        /// </summary>
        /// <param name="showNext">True if the page should stay after saving, otherwise false</param>
        private async Task SaveContentTapped(bool showNext)
        {
            try
            {
                // Busy covers the whole save and is cleared in finally on success, early return or
                // error.
                Busy = true;

                // Sites move only when both Ids are known and differ. Example: old 3, new 8: sites
                // of 3 not yet in 8 get Customer 8, are saved and appended, 8 receives the
                // analyser data of 3, and 3 is saved with no sites and deleted.
                if (_oldCustomer?.Id is uint oldId && _customer?.Id is uint newId)
                {
                    if (oldId == newId)
                    {
                        this.I($"Saving mem/ch {newId}");
                    }
                    else
                    {
                        // The placeholder is excluded. The query is deferred and runs again for
                        // Count and for the loop, both before the Clear below.
                        IEnumerable<TabSito> movingSites = _oldCustomer.Sites.Where(site => !site.FakeForAddNew);

                        #region Log

                        this.I($"Moving sites from memory {oldId} to {newId}: {movingSites.Count()}");

                        #endregion

                        foreach (TabSito movingSite in movingSites)
                        {
                            // A site whose Id the new memory already holds is skipped, so it is
                            // not added twice.
                            if (_customer.Sites.Any(site => site.Id.Value == movingSite.Id))
                            {
                                continue;
                            }

                            #region Log

                            this.I($"Memory {oldId} -> {newId}: moving site {movingSite.Id}" + $", customer {movingSite.Customer} -> {_customer.Id}");

                            #endregion

                            movingSite.Customer = _customer.Id.Value;

                            await _memoriesService.SaveSito(movingSite);

                            _customer.Sites.Add(movingSite);
                        }

                        // The old memory's analyser model, serial, sensors, fuels, altitude unit
                        // and parsed analysis element list are passed to the new memory.
                        _customer.ToJ1Populate(_oldCustomer.AnalyserModel, _oldCustomer.AnalyserSN,
                                               _oldCustomer.Sensors, _oldCustomer.Fuels,
                                               _oldCustomer.AltitudeUnit, AnalysisDataElements.Parser.ParseFrom(_oldCustomer.J1AnalysisElementListRaw).List);

                        // The old record is saved without the sites it gave up, then deleted.
                        _oldCustomer.Sites.Clear();

                        await _memoriesService.SaveCustomer(_oldCustomer);

                        await _memoriesService.DeleteCustomer(_oldCustomer);

                        #region Log

                        this.I($"Deleted old memory {_oldCustomer?.Id}");

                        #endregion
                    }
                }
                else
                {
                    this.I($"Saving mem/ch {_customer?.Id}");
                }

                // Slots are written into the record in every path before it is saved.
                _customer.UpdateFields(SlotCustomer, SlotContact, SlotAddress, SlotPhone, SlotEmail, SlotZip, SlotCity, SlotStateProvince, SlotCountry, SlotNotes);

                await _memoriesService.SaveCustomer(_customer);

                #region Log

                this.I($"Saved mem/ch {_customer?.Id}");

                #endregion

                // Reset only after a successful save, so a failure keeps the pending-changes
                // prompt.
                IsChanged = false;

                PromptToast(string.Format(LanguageManager.Instance[LanguagePhrases._0_Saved], LanguageManager.Instance[LanguagePhrases.Memory]));

                // showNext true (as from MakeDirtyManual) stays on the page; otherwise ShowNext
                // opens the selected site, archive mode returns to the archive, and any other case
                // closes the page.
                if (showNext)
                {
                    this.I($"Confirming current memory {_customer?.Id}");

                    return;
                }
                else
                {
                    if (_prepareInfo.ShowNext)
                    {
                        // If no site matches SitoId, EditSiteTapped receives null and opens the
                        // site page with a null site.
                        TabSito selectedsite = _customer?.Sites?.FirstOrDefault(IsSelectedSite);

                        EditSiteCommand.Execute(selectedsite);
                    }
                    else if (_prepareInfo.GotoArchive)
                    {
                        await ((SessionService)_SessionService).Main(NavigationService, _SessionService.PairedDevice);

                        await NavigateTo<AnalysisArchiveViewModel>();
                    }
                    else
                    {
                        NavigationService.Close(this);
                    }
                }
            }
            catch (Exception ex)
            {
                this.E($"Error on save", ex);

                // Any failure shows the save-failed toast, and IsChanged keeps its value.
                PromptToast(LanguageManager.Instance[LanguagePhrases.FailedToSaveMemories]);
            }
            finally
            {
                Busy = false;
            }
        }
    }
}
