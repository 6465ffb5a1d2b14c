/*
 * Shows a searchable list of J1 customers read from stored memories, optionally leaving one
 * customer out, and closes itself returning the id of the customer the user picks. Prepare stores
 * the parameter, then Initialize loads the memories, applies the exclusion and copies the result
 * into customersL. FillEntry rebuilds the bound Customers collection from customersL using the
 * current search term and order, and the SearchTerm setter runs it again on every change. Setting
 * CustomerSelected to a customer with an id closes the view with that id as the result.
 */
using EVVARIO.Extensions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Services;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace EVVARIO.ViewModels.J1
{
    /// <summary>
    /// Input to the list: the id of a customer to leave out, or null to show all of them.
    /// </summary>
    public class CustomerListViewModelParameter
    {
        public CustomerListViewModelParameter(uint? customerId)
        {
            CustomerId = customerId;
        }

        public uint? CustomerId { get; private set; }
    }

    /// <summary>
    /// Result handed back when the list closes, holding the id of the chosen customer.
    /// </summary>
    public class CustomerListViewModelParameterOut
    {
        public CustomerListViewModelParameterOut(uint customerId)
        {
            SelectedCustomerId = customerId;
        }

        public uint SelectedCustomerId { get; private set; }
    }

    public sealed class CustomerListViewModel : BaseContentViewModel<CustomerListViewModelParameter, CustomerListViewModelParameterOut>
    {
        private readonly EVVARIO.Services.IMemoriesService memoriesService;

        /// <summary>
        /// Stays null when no parameter was prepared, and then pars?.CustomerId gives null so no
        /// customer is excluded.
        /// </summary>
        private CustomerListViewModelParameter pars;

        /// <summary>
        /// Set only in the constructor, so every FillEntry call sorts by DateDes.
        /// </summary>
        private e_AnalysisArchiveOrder currOrd;

        private string curSearchTerm;

        /// <summary>
        /// Full loaded list after the exclusion; Customers is the search-filtered copy of it that
        /// the view binds to.
        /// </summary>
        private List<TabCustomer> customersL;

        private TabCustomer customerSelected;

        /// <summary>
        /// Readonly so bindings keep one instance; FillEntry clears and refills it in place.
        /// </summary>
        private readonly ObservableCollection<TabCustomer> customers = new ObservableCollection<TabCustomer>();
        #region Construction

        public CustomerListViewModel(
            Microsoft.Extensions.Logging.ILoggerFactory logP,
            IMvxNavigationService navigation,
            IUtilInfo util,
            IMvxMessenger messenger,
            IPrefService prefs,
            IUIDialog dialog,
            IVComService vcomService,
            EVVARIO.Services.IMemoriesService memoriesService)
            : base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
        {
            this.memoriesService = memoriesService;
            currOrd = e_AnalysisArchiveOrder.DateDes;
            curSearchTerm = "";
            customersL = new List<TabCustomer>();
            HeaderText = string.Format(LanguageManager.Instance[3714],
                                       LanguageManager.Instance[LanguagePhrases.Memory]);
            FooterVisibled = false;
        }
        #endregion Construction

        public override void Prepare(CustomerListViewModelParameter parameter)
        {
            pars = parameter;
        }

        public override async Task Initialize()
        {
            #region Method code rows
            try
            {
                await base.Initialize();
                // The finally block resets Busy even when loading throws.
                Busy = true;

                var l = (await memoriesService.GetAllMemories()).J1Customers();

                var excludedCustomerId = pars?.CustomerId;
                // With a CustomerId of 5, only the customer whose id is 5 is dropped and all
                // others stay.
                if (excludedCustomerId != null)
                    l = l.Where(x => x.Id.Value != excludedCustomerId.Value);

                // Clearing first keeps a repeated Initialize from duplicating entries.
                customersL.Clear();
                customersL.AddRange(l);

                // SearchTerm starts as an empty string, so the first fill uses no typed search.
                FillEntry(SearchTerm, currOrd);
                I(string.Format("Read customers: {0}",
                                customersL.Count));
            } catch (Exception exc) {
                E("Some error in Initialize()", exc);
            } finally {
                Busy = false;
            }
            #endregion Method code rows
        }

        public override void ViewAppearing()
        {
            #region Method code rows
            try
            {
                base.ViewAppearing();

                // Resetting the selection lets a tap on the same customer count as a change again,
                // because SetProperty reports true only when the value differs.
                CustomerSelected = null;
            } catch (Exception exc) {
                E("Some error in ViewAppearing()", exc);
            }
            #endregion Method code rows
        }
        #region Pages


        public string SearchPlaceholder => string.Format(
           LanguageManager.Instance[3713],
           LanguageManager.Instance[LanguagePhrases.Memory]);

        public string SearchTerm
        {
            get { return curSearchTerm; }
            set
            {
                SetProperty(ref curSearchTerm, value);

                // A null term is stored, but the list is not refilled and keeps its previous
                // contents.
                if (value == null)
                    return;
                FillEntry(value, currOrd);
            }
        }

        public ObservableCollection<TabCustomer> Customers => customers;

        private void FillEntry(string searchTerm, e_AnalysisArchiveOrder archiveOrder)
        {
            try
            {
                var l = customersL.ToOrderedItems(searchTerm, archiveOrder);
                Customers.Clear();
                foreach (var p in l)
                {
                    Customers.Add(p);
                }

                // CustomersIsEmpty is computed from Customers, so bindings only see the new value
                // through this explicit notification.
                RaisePropertyChanged(() => CustomersIsEmpty);
            } catch (Exception exc) {
                E("Some error in SearchEntry()", exc);
            }
        }

        public TabCustomer CustomerSelected
        {
            get { return customerSelected; }
            set
            {
                #region Property code rows
                try
                {
                    // Setting null, as ViewAppearing does, still changes the value, but the null
                    // id skips navigation.
                    if (SetProperty(ref customerSelected, value))
                    { 
                        var id = customerSelected?.Id;
                        if (id != null)
                        {
                            // Closing hands the chosen id back as this view model's result.
                            NavigationService.Close(this, 
                                new CustomerListViewModelParameterOut(id.Value));
                        }
                    }
                } catch (Exception exc) {
                    E("Some error in CustomerSelected Set",
                             exc);
                }
                #endregion Property code rows
            }
        }

        public bool CustomersIsEmpty => Customers.Count == 0;

        public string CustomersIsEmptyWarning => string.Format(LanguageManager.Instance[3514],
                                                               LanguageManager.Instance[LanguagePhrases.Memory]) +
                                                                 "!";

        /// <summary>
        /// Each read builds a new command that logs the back press and runs the base command,
        /// catching any exception it throws.
        /// </summary>
        public override IMvxCommand<int?> GoBackContentPageCommand
        {
            get
            {
                return new MvxCommand<int?>(mn =>
                {
                    try
                    {
                        I($"Back pressed {mn}");

                        base.GoBackContentPageCommand.Execute(mn);
                    } catch (Exception exc) {
                        E("Some error in GoBackCommand", exc);
                    }
                });
            }
        }
        #endregion Pages
        #region Private methods

        /// <summary>
        /// The compiler fills memberName with the calling member, so a line from Initialize reads
        /// like "Initialize | Read customers: 3".
        /// </summary>
        private void I(string message, [System.Runtime.CompilerServices.CallerMemberName] string memberName = "CST_LIST_I") =>
            Logger.I(memberName + " | " +
                     message);

        private void W(string message, [System.Runtime.CompilerServices.CallerMemberName] string memberName = "CST_LIST_W") =>
            Logger.W(memberName + " | " +
                     message);

        private void E(string message, Exception exception = null, [System.Runtime.CompilerServices.CallerMemberName] string memberName = "CST_LIST_E") =>
            Logger.E(memberName + " | " +
                     message,
                     exception);
        #endregion Private methods
    }
}
