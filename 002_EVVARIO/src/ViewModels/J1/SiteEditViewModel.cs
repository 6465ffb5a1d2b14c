/*
 * Edits one customer site: Prepare stores the SiteEditInfo parameter, Initialize and ViewAppearing
 * copy the site's fields into editable string properties and rebuild the Interventi list, and the
 * setters raise IsChanged when a typed value differs from the stored site. SiteListCommand lets
 * the user pick another site, and SaveCommand then moves the starting site's analyses to the
 * chosen one, deletes the starting site and saves. AskForSessionPolicyUpdates offers to save
 * pending edits before leaving, editing, sharing or deleting. The share and print commands build
 * reports from the stored data, and print progress messages update the matching analysis in the
 * bound list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using AASW08_Lib.Core.Report;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Services;
using EVVARIO.Report;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using static EVVARIO.Functions.Prefs;
using EVVARIO.Extensions;

namespace EVVARIO.ViewModels.J1
{
    /// <summary>
    /// The property getters dereference _info without null checks, so Prepare must run before any
    /// binding reads them.
    /// </summary>
    public class SiteEditViewModel : BaseContentViewModel<SiteEditInfo>
    {

        #region Fields

        private readonly IMemoriesService _memoriesService;

        private readonly IAppLifecycle _appLifecycle;

        /// <summary>
        /// Bound list that FillSite rebuilds. Outside archive mode it ends with a placeholder item
        /// flagged FakeForAddNew, which EditInterCommand turns into "add analysis".
        /// </summary>
        private readonly ObservableCollection<TabIntervento> _interventi = new ObservableCollection<TabIntervento>();

        private readonly IShareService _shareService;

        /// <summary>
        /// Read once in the constructor; it supplies ShowAvgIsEnabled and is passed to the share
        /// service.
        /// </summary>
        private readonly ReportSettings _reportSettings;
        private SiteEditInfo _info;

        /// <summary>
        /// Set in Prepare only when the site list button is shown. SaveCommand compares its Id with
        /// the current site's Id to decide whether the analyses must move.
        /// </summary>
        private TabSito _originalSite;

        /// <summary>
        /// Blocks a second SiteListCommand run while one is open, and tells ViewDisappearing not to
        /// prompt for saving while the list page covers this one.
        /// </summary>
        private bool _siteListOpening;

        #endregion

        #region Private Fields

        /// <summary>
        /// These backing fields hold the edited values. They reach the TabSito only through
        /// UpdateFields in SiteListCommand or SaveCommand.
        /// </summary>
        private string _slotDate;

        private string _slotAnalyserSN;

        private string _siteTag;

        private string _siteManuf;

        private string _siteModel;

        private string _siteSerial;

        private string _siteNotes;

        #endregion





        #region Properties

        public string SlotCustomerNav
        {
            get
            {
                // Falls back to a localized label when the customer name is blank, then
                // Logger.Trim shortens it to 15 characters for the navigation bar.
                return Logger.Trim(String.IsNullOrWhiteSpace(_info.Customer?.Name) ? LanguageManager.Instance[262, false] : _info.Customer?.Name, 15);
            }
        }

        public string SlotDate
        {
            get
            {
                return _slotDate;
            }

            set
            {
                SetProperty(ref _slotDate, value);
            }
        }

        public string SlotAnalyserSN
        {
            get
            {
                return _slotAnalyserSN;
            }

            set
            {
                SetProperty(ref _slotAnalyserSN, value);
            }
        }

        public string SiteTagNav
        {
            get
            {
                // Same pattern as SlotCustomerNav: the tag, or a localized label when the tag is
                // blank, trimmed to 15 characters.
                return Logger.Trim(String.IsNullOrWhiteSpace(SiteTag) ? LanguageManager.Instance[263, false] : SiteTag, 15);
            }
        }
        public string SiteTag
        {
            get
            {
                return _siteTag;
            }

            set
            {
                // The setter only ever sets IsChanged to true; SaveCommand is what clears it. A
                // null value or a missing site never flags a change. Example: stored tag "A", user
                // types "B", so the flag is raised; typing "A" again leaves it raised.
                // FillForAnalysisId assigns the site's own values, so it does not flag anything.
                if (value != null && _info.Sito != null && _info.Sito.Tag != value)
                {
                    IsChanged = true;
                }

                SetProperty(ref _siteTag, value);
            }
        }

        public string SiteManuf
        {
            get
            {
                return _siteManuf;
            }

            set
            {
                if (value != null && _info.Sito != null && _info.Sito.Manufacturer != value)
                {
                    IsChanged = true;
                }

                SetProperty(ref _siteManuf, value);
            }
        }

        public string SiteModel
        {
            get
            {
                return _siteModel;
            }

            set
            {
                if (value != null && _info.Sito != null && _info.Sito.Model != value)
                {
                    IsChanged = true;
                }

                SetProperty(ref _siteModel, value);
            }
        }

        public bool SiteListButtonVisible
        {
            get
            {
                return _info.ShowSiteListButton;
            }
        }

        public string SelectSiteTitle
        {
            get
            {
                return String.Format(LanguageManager.Instance[3714, false], LanguageManager.Instance[263, false]);
            }
        }

        public bool SiteAddAnalysisEnable
        {
            get
            {
                // New analyses are allowed only with a connected device and outside archive mode.
                // SessionChangedBase re-raises this property because Connected can change.
                return Connected && !_info.GotoArchive;
            }
        }

        public string SiteSerial
        {
            get
            {
                return _siteSerial;
            }

            set
            {
                if (value != null && _info.Sito != null && _info.Sito.SerialNumber != value)
                {
                    IsChanged = true;
                }

                SetProperty(ref _siteSerial, value);
            }
        }

        public string SiteNotes
        {
            get
            {
                return _siteNotes;
            }

            set
            {
                if (value != null && _info.Sito != null && _info.Sito.Notes != value)
                {
                    IsChanged = true;
                }

                SetProperty(ref _siteNotes, value);
            }
        }


        public string SaveCommandText
        {
            get
            {
                // When ShowNext is set, saving continues to the analysis editor, so the button
                // shows a different label.
                if (!_info.ShowNext)
                {
                    return LanguageManager.Instance[47, false];
                }

                return LanguageManager.Instance[3715, false];
            }
        }

        /// <summary>
        /// Fixed 40-character input limits exposed for binding.
        /// </summary>
        public int MaxLengthTag { get => 40; }
        public int MaxLengthManuf { get => 40; }
        public int MaxLengthModel { get => 40; }
        public int MaxLengthSerial { get => 40; }

        public int MaxLengthPower { get => 40; }
        public int MaxLengthType { get => 40; }
        public int MaxLengthNotes { get => 40; }

        public ObservableCollection<TabIntervento> Interventi
        {
            get => _interventi;
        }

        public bool InterventiAreVisibles
        {
            // Outside archive mode FillSite always appends the placeholder item, so this is true
            // there even for a site with no analyses.
            get => (Interventi?.Count > 0);
        }

        public bool ShowAvgIsEnabled
        {
            get => _reportSettings.ReportExportAvgSample;
        }


        public IMvxAsyncCommand SiteListCommand
        {
            // Each access to the getter builds a new command, which is why the re-entry guard
            // lives in a field rather than in the command.
            get => new MvxAsyncCommand(async () =>
            {
                if (_siteListOpening) return;

                _siteListOpening = true;

                try
                {
                    // Copies the unsaved edits into the site object first. Otherwise
                    // FillForAnalysisId below would overwrite the edit fields with the stored
                    // values.
                    if (IsChanged)
                        _info.Sito?.UpdateFields(SiteTag, SiteManuf, SiteModel, SiteSerial, SiteNotes);

                    SiteListViewModelParameter _pnav = new SiteListViewModelParameter(_info.Customer?.Id, _info.Customer?.Name, _info.Sito?.Id);
                    TabSito _nav = await NavigateTo<SiteListViewModel, SiteListViewModelParameter, TabSito>(_pnav);

                    if (_nav != null)
                    {
                        uint? _currentId = _info.Sito?.Id;
                        uint? _navId = _nav?.Id;

                        // Nothing is applied unless both the current and the selected site have an
                        // Id.
                        if (_currentId.HasValue && _navId.HasValue)
                        {
                            LogInfo($"Selected site {_navId}, current site {_currentId}");

                            // A different site replaces _info.Sito and raises IsChanged.
                            // _originalSite keeps the starting site, so SaveCommand later sees the
                            // Ids differ and moves the analyses. Picking the same site only
                            // refreshes its fields from the returned object.
                            if (_currentId.Value != _navId.Value)
                            {
                                _info.Sito = _nav;
                                IsChanged = true;
                            }
                            else
                                _info.Sito.UpdateFields(_nav);

                            // Reloads the edit fields and the list from the now-current site. The
                            // setters compare against that same site, so this adds no change flag.
                            FillForAnalysisId(_info.Customer, _info.Sito);
                        }
                        else
                        {
                            LogWarning($"Selected site {_nav?.Id}, current site {_info.Sito?.Id}");
                        }
                    }
                    else
                    {
                        LogWarning("No site selected");
                    }
                }
                catch (Exception ex)
                {
                    LogError("Site list", ex);
                }
                finally
                {
                    // Reset in finally so a failed navigation does not lock the command or
                    // suppress the save prompt in ViewDisappearing.
                    _siteListOpening = false;
                }
            }
            );
        }

        public IMvxAsyncCommand<bool> SaveCommand
        {
            // fromPrompt is true when AskForSessionPolicyUpdates triggers the save; in that case
            // the method saves and stays on the page.
            get => new MvxAsyncCommand<bool>(async (fromPrompt) =>
            {
                try
                {
                    Busy = true;

                    uint? _originalId = _originalSite?.Id;
                    uint? _currentId = _info.Sito?.Id;

                    // The merge runs only when both Ids exist and differ, which needs
                    // _originalSite to have been set in Prepare and a different site picked from
                    // the list.
                    if (_originalId.HasValue && _currentId.HasValue && _originalId.Value != _currentId.Value)
                    {
                        // Le analisi del sito di partenza passano al sito selezionato
                        IEnumerable<TabIntervento> _toMove = _originalSite.Interventi.Where(x => !x.FakeForAddNew);
                        LogInfo($"Site {_originalId} -> {_currentId}, analyses {_toMove.Count()}");

                        foreach (TabIntervento _intervento in _toMove)
                        {
                            // Analyses whose Id already exists in the target site are skipped.
                            // Each other one gets the target site's Id, is persisted, and is added
                            // to the target's collection.
                            if (!_info.Sito.Interventi.Any(x => x.Id.Value == _intervento.Id))
                            {
                                _intervento.Site = _info.Sito.Id.Value;
                                await _memoriesService.SaveIntervento(_intervento);
                                _info.Sito.Interventi.Add(_intervento);
                            }
                        }

                        // The starting site is emptied and saved before it is deleted, so the
                        // moved analyses no longer belong to it when the delete runs.
                        _originalSite.Interventi.Clear();
                        await _memoriesService.SaveSito(_originalSite);
                        await _memoriesService.DeleteSito(_info.Customer, _originalSite);
                        LogInfo($"Site {_originalSite?.Id} deleted");
                    }
                    else
                    {
                        LogInfo($"Site {_info.Sito?.Id}");
                    }

                    // Runs in both branches: the current site takes the edited strings and is
                    // persisted.
                    _info.Sito.UpdateFields(SiteTag, SiteManuf, SiteModel, SiteSerial, SiteNotes);
                    await _memoriesService.SaveSito(_info.Sito);
                    LogInfo($"Site {_info.Sito.Id} saved");

                    // Clearing the flag here makes later AskForSessionPolicyUpdates calls return
                    // at once.
                    IsChanged = false;
                    PromptToast(string.Format(LanguageManager.Instance[3717, false], LanguageManager.Instance[263, false]));

                    if (fromPrompt)
                    {
                        LogInfo($"Site {_info.Sito.Id}");
                    }
                    else if (_info.ShowNext)
                    {
                        // This goes through EditInterCommand's save prompt, which is skipped
                        // because IsChanged was just cleared.
                        IMvxCommand<TabIntervento> _edit = EditInterCommand;
                        _edit.Execute(_info.Intervento);
                    }
                    else
                    {
                        NavigationService.Close(this);
                    }
                }
                catch (Exception ex)
                {
                    LogError("Save site", ex);
                    PromptToast(LanguageManager.Instance[3359, false]);
                }
                finally
                {
                    Busy = false;
                }
            }
            );
        }



        public IMvxAsyncCommand<TabIntervento> EditInterCommand
        {
            // The placeholder item goes to the add-analysis flow. A real analysis first gets the
            // save prompt, then opens the analysis editor. That navigation is not awaited.
            get => new MvxAsyncCommand<TabIntervento>(async (aIntervento) =>
            {
                try
                {
                    LogInfo($"Intervento Id {aIntervento?.Id} and FakeItem {aIntervento?.FakeForAddNew}");

                    // A null argument counts as not the placeholder and takes the editor branch.
                    if (aIntervento?.FakeForAddNew ?? false)
                    {
                        AddInterventoCommand.Execute(null);
                    }
                    else
                    {
                        await AskForSessionPolicyUpdates();
                        NavigateTo<InterEditViewModel, InterEditInfo>(new InterEditInfo(_info.Customer, _info.Sito, aIntervento, true, _info.GotoArchive, _info.ShowNext));
                    }

                }
                catch (Exception ex)
                {
                    LogError($"Intervento Id {aIntervento?.Id}", ex);
                    PromptToast(LanguageManager.Instance[61, false]);
                }
            }
            );
        }

        public override IMvxCommand<int?> GoBackContentPageCommand
        {
            get => new MvxCommand<int?>(async (result) =>
            {
                try
                {
                    LogInfo($"{result} ({_info.Sito?.Id})");
                    // Result 2 in archive mode returns to the session main page through the
                    // concrete SessionService and then opens the archive. Every other result uses
                    // the base behaviour.
                    if (result == 2 && _info.GotoArchive)
                    {
                        await ((SessionService)_SessionService).Main(NavigationService, _SessionService.PairedDevice);
                        await NavigateTo<AnalysisArchiveViewModel>();
                    }
                    else
                        base.GoBackContentPageCommand.Execute(result);
                }
                catch (Exception ex)
                {
                    LogError("Base GoBackContentPageCommand", ex);
                }
            }
            );
        }

        public ICommand ShareCommand
        {
            get => new MvxCommand<TabIntervento>(async aIntervento =>
            {
                AnalyzerReportType defaultFormat = AnalyzerReportType.XML; // Default
                // The stored preference is parsed into the enum case-insensitively, with XML as
                // the default when nothing is stored.
                AnalyzerReportType reportFormat = (AnalyzerReportType)Enum.Parse(typeof(AnalyzerReportType), _Prefs.Get<APP_REPORT_FORMAT>(defaultFormat.ToString(), true));
                await CreateAndShareReport(new List<TabIntervento> { aIntervento }, reportFormat);
            }
            );
        }
        public ICommand ShareCommandPDF
        {
            get => new MvxCommand<TabIntervento>(async aIntervento =>
            {
                await CreateAndShareReport(new List<TabIntervento> { aIntervento }, AnalyzerReportType.PDF);
            }
            );
        }

        public ICommand ShareCommandCSV
        {
            get => new MvxCommand<TabIntervento>(async aIntervento =>
            {
                await CreateAndShareReport(new List<TabIntervento> { aIntervento }, AnalyzerReportType.CSV);
            }
            );
        }
        public ICommand ShareCommandXML
        {
            get => new MvxCommand<TabIntervento>(async aIntervento =>
            {
                await CreateAndShareReport(new List<TabIntervento> { aIntervento }, AnalyzerReportType.XML);

            }
            );
        }

        public ICommand ShareCommandAdE
        {
            get => new MvxCommand<TabIntervento>(async aIntervento =>
            {
                await CreateAndShareReport(new List<TabIntervento> { aIntervento }, AnalyzerReportType.AdE);
            }
            );
        }

        /// <summary>
        /// For each requested analysis this reloads the customer with samples, reduces it to the
        /// current site and that one analysis, and passes the collected customers to the share
        /// service. The numeric result then picks a tracking event or an error toast.
        /// </summary>
        private async Task CreateAndShareReport(List<TabIntervento> aInterventi, AnalyzerReportType format)
        {
            try
            {
                // The app is kept alive during sharing on every platform except Windows.
                if (_UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows)
                {
                    _appLifecycle.KeepAlive();
                }

                // An empty request returns before Busy is set; the finally block still sets Busy
                // to false.
                if (aInterventi.Count == 0)
                {
                    LogError("Nothing to share");
                    return;
                }

                Busy = true;

                await AskForSessionPolicyUpdates();

                List<TabCustomer> _customers = new List<TabCustomer>();

                foreach (TabIntervento _intervento in aInterventi)
                {
                    // The customer is fetched once per analysis because the Sites and Interventi
                    // collections of the returned object are cut down below.
                    TabCustomer _customer = await _memoriesService.GetMemoryAndSamples(_info.Customer.Id.Value);
                    // First throws InvalidOperationException when no site or analysis matches; the
                    // catch below shows the generic error toast.
                    TabSito _site = _customer.Sites.First(IsCurrentSite);
                    TabIntervento _found = _site.Interventi.First(x => x.Id == _intervento.Id.Value);

                    LogInfo($"Customer {_customer.Id}, site {_site.Id}, analysis {_found.Id}");

                    // Analyses without samples are skipped with a toast naming the customer and
                    // the site.
                    if (!(_found?.Samples?.Count > 0))
                    {
                        LogWarning("No samples");
                        PromptToast(string.Concat(LanguageManager.Instance[3507, false], " ", _customer.FriendlyName(false, false), " - ", _site.FriendlyName(false), ""));
                    }
                    else
                    {
                        // Leaves each queued customer with exactly one site holding exactly one
                        // analysis.
                        _customer.Sites.Clear();
                        _customer.Sites.Add(_site);
                        _site.Interventi.Clear();
                        _site.Interventi.Add(_found);
                        _customers.Add(_customer);
                    }
                }

                if (_customers.Count == 0)
                {
                    LogError("Nothing to share");
                    return;
                }

                int _result = await _shareService.ShareReportAsync(_customers, format, _reportSettings);
                LogInfo($"Format {format}, result {_result}");

                // 0 records a ShareReport event with the format, 1 and 2 show specific messages,
                // and any other code shows the generic failure toast.
                switch (_result)
                {
                    case 0:
                        AppCenterUtils.TrackEvent("ShareReport", new Dictionary<string, string> { { "Format", format.ToString() } });
                        break;
                    case 1:
                        PromptToast(LanguageManager.Instance[3700, false]);
                        break;
                    case 2:
                        PromptToast(LanguageManager.Instance[3701, false]);
                        break;
                    default:
                        PromptToast(LanguageManager.Instance[3177, false]);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogError($"Format {format}", ex);
                PromptToast(LanguageManager.Instance[3177, false]);
            }
            finally
            {
                Busy = false;
            }
        }

        public ICommand PrintCommand
        {
            // Sends the analysis's sample Ids to PrintDbStart. A false return becomes an exception
            // so the catch shows the print-error toast. Progress comes back through
            // OnProgressPrinting.
            get => new MvxCommand<TabIntervento>((intervento) =>
            {
                try
                {
                    // Stampa contestuale all'intervento corrente
                    List<int?> _Ids = intervento.Samples.Select(x => x.Id).ToList();
                    LogInfo($"Intervento {intervento?.Id}, # {_Ids.Count}");

                    if (!_SessionService.PrintDbStart(_info.Customer.Id.Value, intervento.Id, null, _Ids))
                    {
                        throw new Exception("Print not started");
                    }

                }
                catch (Exception ex)
                {
                    LogError("Stampa intervento", ex);
                    PromptToast(LanguageManager.Instance[3165, false]);
                }
            }
            );
        }

        public ICommand DeleteInterventoCommand
        {
            get => new MvxCommand<TabIntervento>(async (aIntervento) =>
            {
                try
                {
                    LogInfo($"Intervento Id {aIntervento?.Id}");
                    Busy = true;

                    await AskForSessionPolicyUpdates();

                    // The pending-edit prompt runs before the delete confirmation. Only a
                    // confirmed delete removes the analysis and rebuilds the list from the site.
                    if (await _Dialog.PromptDisplayOnMainThread(AlertMessage.YesCancelQuestion(LanguageManager.Instance[2931, false])))
                    {
                        await _memoriesService.DeleteIntervento(_info.Sito, aIntervento);
                        FillSite(_info.Sito);
                        LogInfo($"Intervento Id {aIntervento?.Id}: il prossimo click su 'indietro' dovrebbe chiudere la finestra del sito ({_info.Sito.Id})");
                    }
                    else
                    {
                        LogWarning($"Intervento Id {aIntervento?.Id}");
                    }

                }
                catch (Exception ex)
                {
                    LogError($"Intervento Id {aIntervento?.Id}", ex);
                    PromptToast(LanguageManager.Instance[61, false]);
                }
                finally
                {
                    Busy = false;
                }
            }
            );
        }

        public ICommand AddInterventoCommand
        {
            get => new MvxCommand(async () =>
            {
                try
                {
                    LogInfo("New analysis");

                    // Opens the analysis page for the current customer and site. New analyses show
                    // up through FillSite when this page appears again.
                    await NavigateTo<AnalysisViewModel, AnalysisViewModelParameter>(new AnalysisViewModelParameter(_info.Customer, _info.Sito));

                }
                catch (Exception ex)
                {
                    LogError($"Intervento {_info.Intervento?.Id}, Site {_info.Sito?.Id}", ex);
                }
            }
            );
        }





        #endregion

        #region Construction

        /// <summary>
        /// The base constructor receives true as its last argument. The report settings are read
        /// once here, and the header shows the localized site label.
        /// </summary>
        public SiteEditViewModel(
            ILoggerFactory logP,
            IUtilInfo util,
            IMvxNavigationService navigation,
            IMvxMessenger messenger,
            IMemoriesService memoriesService,
            IPrefService prefs,
            IUIDialog dialog,
            IVComService vcomService,
            IAppLifecycle app,
            IShareService shareService
            )
        : base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
        {
            this._memoriesService = memoriesService;
            this._appLifecycle = app;
            this._shareService = shareService;
            this._reportSettings = PrefProvider.Instance.ReportSettings(_UtilInfo);

            HeaderText = LanguageManager.Instance[263, false];
            FooterVisibled = false;
        }
        #endregion

        /// <summary>
        /// Stores the navigation parameter. The starting site is remembered only when the site list
        /// button is shown, so only then can SaveCommand move analyses.
        /// </summary>
        public override void Prepare(SiteEditInfo parameter)
        {
            try
            {
                string _id = String.Format("SITE {0}", parameter.Sito?.Id);
                LogInfo(_id);
                _info = parameter;
                // SiteListButtonVisible reads _info, so this check must follow the assignment
                // above.
                if (SiteListButtonVisible)
                {
                    _originalSite = parameter.Sito;
                }
            }
            catch (Exception ex)
            {
                LogError(String.Format("{0}", "XXX"), ex);
            }

        }

        public async override Task Initialize()
        {
            try
            {
                await base.Initialize();
                LogInfo($"Site {_info.Sito?.Id}");
                Busy = true;

                // Loads the slot and site fields and the analysis list. Busy stays set only for
                // the duration of this call.
                this.FillForAnalysisId(_info.Customer, _info.Sito);


            }
            catch (Exception ex)
            {
                LogError($"Intervento {_info.Intervento?.Id}, Site {_info.Sito?.Id}", ex);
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

                string _id = String.Format("SITE {0}", _info.Sito?.Id);
                LogInfo(_id);

                // The list is rebuilt every time the page appears, so analyses added, edited or
                // deleted on other pages show up on return.
                FillSite(_info.Sito);
                // ShowNext forces IsChanged true, so leaving the page prompts for saving. The
                // explicit notification covers the case where the value did not change.
                IsChanged = IsChanged || _info.ShowNext;
                RaisePropertyChanged(() => IsChanged);

                // Subscribe per messaggi localizzati
                SubscribeOnMainThread<MessageTranslation>(m => PromptToast(m.MessageStr), ToString(), false);

                // Monitorizzazione stampa
                SubscribeOnMainThread<MessageProgressPrinting>(OnProgressPrinting, nameof(MessageProgressPrinting), false);

            }
            catch (Exception ex)
            {
                LogError($"Site {_info.Sito?.Id}", ex);
            }
        }

        /// <summary>
        /// An async void override, so exceptions after the first await are caught only by the
        /// surrounding try. The save prompt is skipped while the site list is opening, because this
        /// page is only being covered.
        /// </summary>
        public async override void ViewDisappearing()
        {
            try
            {
                base.ViewDisappearing();

                if (!_siteListOpening)
                {
                    LogInfo($"Site {_info.Sito?.Id}, data modificati? {IsChanged}");

                    await AskForSessionPolicyUpdates();
                }
                else
                {
                    LogInfo($"Site {_info.Sito?.Id}");
                }

            }
            catch (Exception ex)
            {
                LogError($"Site {_info.Sito?.Id}", ex);
            }

        }

        /// <summary>
        /// Re-raises SiteAddAnalysisEnable because a session stage change can alter Connected.
        /// </summary>
        protected override void SessionChangedBase(MessageSessionStageChanged m)
        {
            try
            {
                base.SessionChangedBase(m);
                RaisePropertyChanged(() => SiteAddAnalysisEnable);
            }
            catch (Exception ex)
            {
                LogError("Session changed", ex);
            }
        }

        private void OnProgressPrinting(MessageProgressPrinting a)
        {
            try
            {
                // Ignores progress for other memory databases by comparing the id with the current
                // customer's Id.
                if (_info?.Customer?.Id != a.MemoryDatabaseId)
                    return;

                LogInfo($"{a}" + _SessionService.Stage.ToString());

                // Progress in the range 0 to 100 is forwarded only during the Print stage, while
                // 100 is forwarded in any stage. Example: 50 outside Print is dropped, 100 outside
                // Print still marks the analysis complete.
                if (((_SessionService.Stage == e_SessionStage.Print) && (a.Progress >= 0) && (a.Progress <= 100)) || (a.Progress == 100))
                    ProgressUpdateOnIntervento(a.Progress, a.J1InterventoId);
            }
            catch (Exception ex)
            {
                LogError("Progress printing", ex);
            }
        }

        /// <summary>
        /// Gives the progress to the first bound analysis whose Id matches and stops there. A miss
        /// is logged, and any exception is swallowed so a progress message cannot break the page.
        /// </summary>
        private void ProgressUpdateOnIntervento(int aProgress, uint? aInterventoId)
        {
            try
            {
                if (!aInterventoId.HasValue)
                    return;

                if (!(Interventi?.Count > 0))
                    return;

                foreach (TabIntervento i in Interventi)
                {
                    if (i.Id == aInterventoId)
                    {
                        LogInfo($"Progress {aProgress} on analysis {aInterventoId}, stage " + _SessionService.Stage.ToString());
                        i.ProgressUpdate(aProgress);
                        return;
                    }
                }

                LogWarning($"Progress {aProgress}: analysis {aInterventoId} not found, stage {_SessionService.Stage}");
            }
            catch
            {
            }
        }


        /// <summary>
        /// Returns when there is no site; otherwise aCustomer is dereferenced and must not be null.
        /// Assigning the properties raises their change notifications for the view.
        /// </summary>
        private void FillForAnalysisId(TabCustomer aCustomer, TabSito aSito)
        {
            if (aSito == null) return;

            SlotDate = aCustomer.DateFormatted;
            SlotAnalyserSN = aCustomer.AnalyserSN;

            SiteTag = aSito.Tag;
            SiteManuf = aSito.Manufacturer;
            SiteModel = aSito.Model;
            SiteSerial = aSito.SerialNumber;
            SiteNotes = aSito.Notes;

            // SelectSiteTitle has no setter, so it is raised by name to refresh its text.
            RaisePropertyChanged("SelectSiteTitle");
            FillSite(aSito);
        }

        private void FillSite(TabSito aSito)
        {
            if (aSito == null) return;

            // The list is cleared in archive mode too, so archive mode shows no analyses and no
            // placeholder.
            Interventi.Clear();

            if (!_info.GotoArchive)
            {
                if (aSito?.Interventi?.Count > 0)
                    foreach (TabIntervento i in aSito.Interventi.ToOrderedItems(e_AnalysisArchiveOrder.DateDes))
                    {
                        i.ProgressUpdate(100);
                        Interventi.Add(i);
                    }
                // Add not usable item
                Interventi.Add(new TabIntervento { FakeForAddNew = true });
            }
            RaisePropertyChanged(() => InterventiAreVisibles);
        }

        /// <summary>
        /// Returns at once when nothing changed. Otherwise it asks the user, and a yes runs
        /// SaveCommand with fromPrompt true so the save does not navigate away.
        /// </summary>
        private async Task AskForSessionPolicyUpdates()
        {
            if (!IsChanged)
                return;

            LogInfo($"[Site: {_info.Sito.Id}]");

            if (await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900, false],
                                      String.Format(LanguageManager.Instance[3716, false], LanguageManager.Instance[263, false]),
                                      LanguageManager.Instance[47, false], LanguageManager.Instance[3143, false], false)))
            {
                LogInfo($"[Site: {_info.Sito.Id}]");
                await SaveCommand.ExecuteAsync(true);
                LogInfo($"[Site: {_info.Sito.Id}]");
            }
            else
            {
                LogWarning($"[Site: {_info.Sito.Id}]");
            }
        }

        private bool IsCurrentSite(TabSito aSito)
        {
            // Used with First in CreateAndShareReport. It needs _info.Sito to have an Id, or Value
            // throws.
            return aSito.Id == _info.Sito.Id.Value;
        }

        /// <summary>
        /// The compiler supplies the calling member's name as the prefix. For the command lambdas
        /// that is the property name. Every entry is tagged "SiteEdit".
        /// </summary>
        private void LogInfo(string aMessage, [CallerMemberName] string aCaller = "SIT_I")
        {
            Logger.I(aCaller + " - " + aMessage, "SiteEdit");
        }

        private void LogWarning(string aMessage, [CallerMemberName] string aCaller = "SIT_W")
        {
            Logger.W(aCaller + " - " + aMessage, "SiteEdit");
        }

        private void LogError(string aMessage, Exception aException = null, [CallerMemberName] string aCaller = "SIT_E")
        {
            Logger.E(aCaller + " - " + aMessage, aException, "SiteEdit");
        }
    }
}
