/*
 * A view model for a modal page that edits the notes of one sample. Prepare stores the navigation
 * parameter and works out the customer and site labels, and Initialize then copies the sample's
 * notes into the bindable Notes property, whose setter raises IsChanged when the text differs from
 * the stored sample. Saving writes the notes into the sample through UpdateFields and persists it
 * through the memories service. Leaving the page, either by back navigation or by the view
 * disappearing, goes through ModalClosing, which asks whether to save pending changes and runs the
 * save in autosave mode if the user accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using AASW08_Lib.Core.Data;
using AASW08_Lib.Core.Data.Models;
using EVVARIO.Extensions;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Services;
using static MITEVEX.Lang.Core.LanguageManager;

namespace EVVARIO.ViewModels
{
    public class AnalysisEditSampleViewModel : BaseContentViewModel<AnalysisEditSampleViewModelParameter>
    {
        private const string CTag = nameof(AnalysisEditSampleViewModel);

        /// <summary>
        /// Used only by SaveClicked to persist the edited sample.
        /// </summary>
        private readonly IMemoriesService _memSvc;

        /// <summary>
        /// Assigned in Prepare; nearly every member dereferences it without a null check, so
        /// Prepare must succeed before Initialize and the bindings run.
        /// </summary>
        private AnalysisEditSampleViewModelParameter _parameter;
        private string _notes;
        /// <summary>
        /// True only when the sample's analyzer family is J1; it decides whether a site tag is
        /// built.
        /// </summary>
        private bool _isJ1Sample;
        private string _slotCustomer;
        private string _siteTag;

        /// Constructor
        public AnalysisEditSampleViewModel(ILoggerFactory logP,
                                           IUtilInfo util,
                                           IMvxNavigationService navigation,
                                           IMvxMessenger messenger,
                                           IPrefService prefs,
                                           IUIDialog dialog,
                                           IVComService vcomService,
                                           IMemoriesService memoriesService) : base(logP,
                                                                                    navigation,
                                                                                    util,
                                                                                    messenger,
                                                                                    prefs,
                                                                                    dialog,
                                                                                    vcomService,
                                                                                    true)
        {            
            _memSvc = memoriesService;

            HeaderText = Instance[3127];
            FooterVisibled = false;
        }

        /// Parameters
        public override void Prepare(AnalysisEditSampleViewModelParameter parameter)
        {
            try
            {
                LogInfo($"{nameof(Prepare)} for Sample {parameter.Sample?.Number}.{parameter.Sample?.Id}");
                _parameter = parameter;
                // A null sample or null notes become an empty string, so the bound text starts
                // non-null.
                _notes = parameter.Sample?.Notes??"";
                _isJ1Sample = _parameter.Sample?.Family == AASW08_Lib.Core.Data.Analyzer.e_AnalyzerType.J1;
                // A null, empty or whitespace customer name falls back to a language entry; the
                // result is then passed through Logger.Trim with a limit of 15.
                _slotCustomer = string.IsNullOrWhiteSpace(_parameter.Customer?.Name) ? Instance[262] : _parameter.Customer?.Name;
                _slotCustomer = Logger.Trim(_slotCustomer, 15);
                // Non-J1 samples get an empty site tag.
                _siteTag = _isJ1Sample
                               ? Logger.Trim(_parameter.Sito?.TagUI, 15)
                               : "";
            }
            catch (Exception ex)
            {
                // If parameter is null, the log line above throws before _parameter is assigned,
                // so it stays null and later members will fail.
                LogError(nameof(Prepare), ex);
            }
        }

        /// Called when the View is ready and the ViewModel needs to load its data
        public override async Task Initialize()
        {
            try
            {
                await base.Initialize();
                LogInfo($"{nameof(Initialize)} on Sample Id {_parameter.Sample?.Id}");
                // Busy is cleared in the finally block whether or not loading succeeds.
                Busy = true;

                // Assign properties required for the UI
                LoadData(_parameter.Sample);
            }
            catch (Exception ex)
            {
                LogError(nameof(Initialize), ex);
            }
            finally
            {
                Busy = false;
            }
        }

        /// Called after the dialog has been opened
        public override void ViewAppearing()
        {
            try
            {
                base.ViewAppearing();
                // IsChanged is overwritten from ShowNext on every appearance, so a true ShowNext
                // makes ModalClosing prompt even if the notes were never touched.
                IsChanged = _parameter.ShowNext;
                RaisePropertyChanged(()=>IsChanged);
            }
            catch (Exception ex)
            {
                LogError(nameof(ViewAppearing), ex);
            }
        }

        /// Called after the dialog has been closed.
        public override async void ViewDisappearing()
        {
            try
            {
                base.ViewDisappearing();
                LogInfo($"{nameof(ViewDisappearing)} for Sample {_parameter.Sample?.Number}.{_parameter.Sample?.Id}, IsChanged: {IsChanged}");
                // Because the method is async void, exceptions from the awaited prompt or save are
                // handled only by this try block.
                await ModalClosing();
            }
            catch (Exception ex)
            {
                LogError(nameof(ViewDisappearing), ex);
            }
        }

        #region Binding properties-commands

        // Bindable properties
        public bool J1Sample => _isJ1Sample;
        public string SlotCustomerNav => _slotCustomer;
        public string SiteTagNav => _siteTag;
        public string DateOnlyFormattedNav => _parameter.Sample?.DateOnlyFormatted??"";
        public string NumberForUINav => _parameter.Sample?.NumberForUI??"";
        public string DateFormatted => _parameter.Sample?.DateFormatted??"";
        /// <summary>
        /// VolatilePrintMeasures is called again on each read; without a sample an empty list is
        /// returned.
        /// </summary>
        public IEnumerable<PrintMeasure> Measures => _parameter.Sample?.VolatilePrintMeasures() ?? new List<PrintMeasure>();
        /// <summary>
        /// The UInt16.MaxValue number is shown as a language entry instead of the digits, e.g.
        /// 65535 gives label + ": " + entry 1132, while 12 gives label + ": 12"; with no sample the
        /// comparison is false and the null ToString result concatenates as empty.
        /// </summary>
        public string Number => Instance[3127] + @": " + (_parameter.Sample?.Number == UInt16.MaxValue ? Instance[1132] : _parameter.Sample?.Number.ToString());
        public string Notes { get => _notes;
                              // The flag is only ever set to true here: null values or a missing
                              // sample never raise it, and typing the original text back leaves it
                              // true.
                              set {if (value != null && _parameter.Sample != null && _parameter.Sample.Notes != value) IsChanged = true;
                                   SetProperty(ref _notes, value);
                                  }}
        public int MaxLengthNotes => 128;

        public string ArchiveToString => CustomizationUtility.GetArchiveTranslation(Nortadex, false);

        // Commands
        public IMvxAsyncCommand<bool> SaveCommand => new MvxAsyncCommand<bool>(SaveClicked);
        /// <summary>
        /// A new command is built on each read; it routes through GoBack so the save prompt
        /// finishes before the base navigation runs.
        /// </summary>
        public override IMvxCommand<int?> GoBackContentPageCommand => new MvxCommand<int?>(GoBack);
        #endregion

        #region Utilities

        private void LoadData(TabSample tabSample)
        {
            // With a null sample, Notes keeps the value set in Prepare.
            if (tabSample == null) return;
            Notes = tabSample.Notes;
        }

        /// <summary>
        /// The compiler fills caller with the calling member's name, so callers pass only the
        /// message.
        /// </summary>
        private void LogInfo(string message, [CallerMemberName] string caller = "SAM_I")
        {
            Logger.I(caller + ": " + message, CTag);
        }

        private void LogWarning(string message, [CallerMemberName] string caller = "SAM_W")
        {
            Logger.W(caller + ": " + message, CTag);
        }

        private void LogError(string message, Exception ex = null, [CallerMemberName] string caller = "SAM_E")
        {
            Logger.E(caller + ": " + message, ex, CTag);
        }

        #endregion

        #region Commands' body

        /// <summary>
        /// isAutoSave is true when called from ModalClosing, where the page is already leaving, and
        /// false for the save button, which should close the page.
        /// </summary>
        private async Task SaveClicked(bool isAutoSave)
        {
            try
            {
                Busy = true;
                // Sample is dereferenced without a null check; a null sample throws and ends in
                // the failure toast.
                _parameter.Sample.UpdateFields(Notes);
                await _memSvc.SaveSample(_parameter.Sample);

                LogInfo($"sample.id {_parameter.Sample.Id} is Saved.");
                // Cleared only after a successful save, so a failed save leaves the changes
                // pending for the next prompt.
                IsChanged = false;
                PromptToast(string.Format(Instance[3717], Instance[30]));
                if (isAutoSave)
                {
                    LogInfo($"{nameof(SaveClicked)}: sample.id {_parameter.Sample.Id} is autoSaved, dialog remain in View");
                }
                else
                {
                    // IsChanged was already cleared, so ModalClosing finds nothing pending when
                    // the page closes and does not prompt again.
                    NavigationService.Close(this);
                }
            }
            catch (Exception ex)
            {
                LogError(nameof(SaveClicked), ex);
                PromptToast(Instance[3359]);
            }
            finally
            {
                Busy = false;
            }
        }

        /// <summary>
        /// async void because MvxCommand takes a synchronous action; failures are only logged.
        /// </summary>
        private async void GoBack(int? index)
        {
            try
            {
                LogInfo($"{nameof(GoBack)} sample.id {_parameter.Sample.Id} index={index}");
                await ModalClosing();
                // Runs after the prompt and any save complete, so the save is not cut off by
                // navigation.
                base.GoBackContentPageCommand.Execute(index);
            }
            catch (Exception ex)
            {
                LogError(nameof(GoBack), ex);
            }
        }

        /// Called before closing the Modal Page and upon exit from Page.
        private async Task ModalClosing()
        {
            // Without pending changes the method returns without prompting.
            if (IsChanged)
            {
                LogInfo($"{nameof(ModalClosing)} for Sample {_parameter.Sample?.Number}.{_parameter.Sample?.Id}");
                var userChoice = await PromptDisplayOnMainThread(new AlertMessage( Instance[ 2900],
                                                                                   string.Format(Instance[3716],Instance[30]),
                                                                                   Instance[47],
                                                                                   Instance[3143],
                                                                                   false));
                // A true result from the dialog runs the save; any other answer leaves the sample
                // object untouched, since UpdateFields runs only inside SaveClicked.
                if (userChoice)
                {
                    LogInfo("save sample");
                    // Passing true keeps SaveClicked from closing the page a second time while it
                    // is already closing.
                    await SaveCommand.ExecuteAsync(true);
                    LogInfo("sample saved");
                }
                else
                {
                    LogWarning("changes on sample not saved");
                }
            }
        }
        #endregion
    }
}
