/*
 * Shows the sites of one customer so the user can pick one, and returns the picked site to the
 * view model that opened this one. The caller's parameter is stored in Prepare, which MvvmCross
 * runs before Initialize. Initialize then loads the customer through the memories service and
 * fills the bound Sites collection. Setting SiteSelected to a site closes this view model with
 * that site as its result, and ViewAppearing clears the selection each time the view is shown.
 */
using EVVARIO.Extensions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace EVVARIO.ViewModels.J1
{
    public class SiteListViewModelParameter
    {
        public SiteListViewModelParameter(uint? customerId, string customerName, uint? siteId)
        {
            CustomerId = customerId;
            CustomerName = customerName;
            SiteId = siteId;
        }

        public uint? CustomerId { get; private set; }
        public string CustomerName { get; private set; }
        public uint? SiteId { get; private set; }
    }

    public sealed class SiteListViewModel : BaseContentViewModel<SiteListViewModelParameter, TabSito>
    {
        #region var
        private readonly IMemoriesService _memoriesService;
        /// <summary>
        /// Set only in Prepare; Initialize and CustomerTagNav read it without a null check.
        /// </summary>
        private SiteListViewModelParameter _parameter;
        private TabSito _siteSelected;
        #endregion

        #region const
        private readonly ObservableCollection<TabSito> _sites = new ObservableCollection<TabSito>();
        #endregion

        #region constructor
        public SiteListViewModel(
            Microsoft.Extensions.Logging.ILoggerFactory logP,
            IMvxNavigationService navigation,
            IUtilInfo util,
            IMvxMessenger messenger,
            IPrefService prefs,
            IUIDialog dialog,
            IVComService vcomService,
            IMemoriesService memoriesService)
            : base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
        {
            _memoriesService = memoriesService;
            HeaderText = string.Format(LanguageManager.Instance[3714], LanguageManager.Instance[263]);
            FooterVisibled = false;
        }
        #endregion

        #region override
        public override void Prepare(SiteListViewModelParameter parameter)
        {
            _parameter = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            try
            {
                Busy = true;

                Sites.Clear();

                // When CustomerId is null no lookup is made, only a warning is logged, and the
                // list stays empty, so the empty-state flag still gets raised below.
                if (_parameter.CustomerId is uint customerId)
                {
                    var customer = await _memoriesService.GetMemoryAndSamples(customerId);

                    foreach (var site in customer.Sites)
                    {
                        // Placeholder entries marked for adding a new site are never listed.
                        if (site.FakeForAddNew)
                            continue;

                        // The site whose Id equals the parameter's SiteId is left out; for
                        // example, with SiteId 5 and sites 3, 5 and 7, only 3 and 7 are listed.
                        if (site.Id != _parameter.SiteId)
                            Sites.Add(site);
                    }

                    Info($"#Sites: {Sites.Count}");
                }
                else Warn($"customerId is null");

                // SitesIsEmpty is computed from Count and is not notified by collection changes,
                // so it has to be raised by hand after filling.
                RaisePropertyChanged(() => SitesIsEmpty);
            }
            catch (Exception e)
            {
                // A failed load is only logged, so Sites may be left partly filled; the finally
                // block still clears Busy.
                Error($"Initialize", e);
            }
            finally
            {
                Busy = false;
            }
        }


        public override void ViewAppearing()
        {
            try
            {
                base.ViewAppearing();

                // SetProperty reports a change only for a new value, so the selection is reset to
                // null here; otherwise picking the same site again would not close the page.
                SiteSelected = null;
            }
            catch (Exception e)
            {
                Error("", e);
            }
        }
        #endregion

        #region property
        /// <summary>
        /// Falls back to the Memory phrase when the customer name is null, empty or whitespace.
        /// </summary>
        public string CustomerTagNav => string.IsNullOrWhiteSpace(_parameter.CustomerName) ? LanguageManager.Instance[LanguagePhrases.Memory].Trim(15) : _parameter.CustomerName.Trim(15);

        public ObservableCollection<TabSito> Sites => _sites;

        public TabSito SiteSelected
        {
            get => _siteSelected;
            set
            {
                try
                {
                    if (SetProperty(ref _siteSelected, value))
                    {
                        // Clearing the selection also counts as a change, so it must return here
                        // rather than close with a null result.
                        if (_siteSelected is null)
                            return;

                        // Closes this view model and hands the selected site back as its result.
                        NavigationService.Close(this, _siteSelected);
                    }
                }
                catch (Exception e)
                {
                    Error($"", e);
                }
            }
        }

        public bool SitesIsEmpty => Sites.Count == 0;

        public string SitesIsEmptyWarning => $"{string.Format(LanguageManager.Instance[3514], LanguageManager.Instance[263])}.";
        #endregion

        #region command
        public override IMvxCommand<int?> GoBackContentPageCommand
        {
            get
            {
                // Each read of the property builds a new command that logs the id and then runs
                // the base command with it.
                return new MvxCommand<int?>(async id =>
                {
                    try
                    {
                        Info($"{id}");

                        base.GoBackContentPageCommand.Execute(id);
                    }
                    catch (Exception e)
                    {
                        Error("", e);
                    }
                });
            }
        }
        #endregion

        #region private
        private void Reorder(string orderbyCol)
        {
            try
            {
                // The ordered items are obtained before Clear so the same collection instance, and
                // its bindings, can be refilled in the new order.
                var sites = Sites.ToOrderedItems(orderbyCol);

                Sites.Clear();

                foreach (var item in sites)
                    Sites.Add(item);

                RaisePropertyChanged(() => SitesIsEmpty);
            }
            catch (Exception e)
            {
                Error($"", e);
            }
        }
        #endregion

        #region logger
        /// <summary>
        /// The compiler fills caller with the calling member's name, so each log line is prefixed
        /// with the member that wrote it.
        /// </summary>
        private void Info(string msg, [CallerMemberName] string caller = "SITO_LIST_I")
        {
            MITEVEX.Utility.Core.Logger.I($"{caller}: {msg}");
        }

        private void Warn(string msg, [CallerMemberName] string caller = "SITO_LIST_W")
        {
            MITEVEX.Utility.Core.Logger.W($"{caller}: {msg}");
        }

        private void Error(string msg, Exception e = null, [CallerMemberName] string caller = "SITO_LIST_E")
        {
            MITEVEX.Utility.Core.Logger.E($"{caller}: {msg}", e);
        }
        #endregion
    }
}
