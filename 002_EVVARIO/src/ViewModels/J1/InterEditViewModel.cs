/*
 * View model for one intervento: it shows its header fields and editable notes, lists its samples,
 * and lets the user edit, print or delete a sample. Prepare stores the InterEditInfo; Initialize
 * copies the notes and fills the sample list; ViewAppearing refills the list and subscribes to
 * translation and print-progress messages; ViewDisappearing asks whether to save. IsChanged is the
 * shared dirty flag: the notes setter and ShowNext raise it, SaveAsync clears it, and CheckForSave
 * reads it before each sample action and on leaving. Print progress messages from the printer
 * update the matching sample's progress.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Report;
using AASW08_Lib.Extensions;
using EVVARIO.Extensions;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using MITEVEX.Lang.Core;
using Microsoft.Extensions.Logging;
using MITEVEX.Utility.Core;
using System.Runtime.CompilerServices;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace EVVARIO.ViewModels.J1
{
    public class InterEditViewModel : BaseContentViewModel<InterEditInfo>
    {
        private readonly IMemoriesService _memoriesService;

        /// <summary>
        /// Read once in the constructor, so the ReportExportAvgSample choice used by LoadSamples
        /// stays fixed for the life of this view model.
        /// </summary>
        private readonly ReportSettings _reportSettings;

        private InterEditInfo _info;
        /// <summary>
        /// Edited notes are kept here, apart from Intervento.Notes, until SaveAsync writes them
        /// back through UpdateFields.
        /// </summary>
        private string _interNotes;

        /// <summary>
        /// Readonly instance bound by the view; LoadSamples clears and refills its contents, and
        /// UpdateSampleProgress looks samples up in it.
        /// </summary>
        private readonly ObservableCollection<TabSample> _samples = new ObservableCollection<TabSample>();

        public InterEditViewModel(ILoggerFactory logP, IMvxNavigationService navigation, IUtilInfo util, IMvxMessenger messenger, IPrefService prefs, IUIDialog dialog, IVComService vcomService, IMemoriesService memoriesService) : base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
        {
            _memoriesService = memoriesService;

            // Impostazioni Report
            _reportSettings = PrefProvider.Instance.ReportSettings(_UtilInfo);

            // Phrase 3710 is also the argument formatted into the save prompt and the saved toast.
            HeaderText = LanguageManager.Instance[3710];

            FooterVisibled = false;
        }

        public override void Prepare(InterEditInfo parameter)
        {
            try
            {
                LogInfo($"DB MemoryIntervento Id:{parameter.Intervento?.Id}", "[I] Prepare");

                // Only stores the parameter; notes and samples are loaded in Initialize.
                _info = parameter;
            }
            catch (Exception ex)
            {
                LogError("ERRORE: Durante il caricamento dei dati", ex, "[I] Prepare");
            }
        }

        public override async Task Initialize()
        {
            try
            {
                await BaseInitialize();

                LogInfo($"DB MemoryIntervento Id:{_info.Intervento?.Id}", "[I]");

                Busy = true;

                // Setting InterNotes here to the stored notes does not raise IsChanged, because
                // the setter only flags a value that differs from Intervento.Notes.
                LoadIntervento(_info.Intervento);
            }
            catch (Exception ex)
            {
                LogError("ERRORE: Durante il caricamento dei dati", ex, "[I]");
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

                LogInfo($"DB MemoryIntervento Id:{_info.Intervento?.Id}", "[V S]");

                // Reloads on every appearing, so a sample changed or deleted on another page is
                // shown fresh when the user comes back.
                LoadSamples(_info.Intervento);

                // Overwrites whatever IsChanged held, so a view opened with ShowNext true counts
                // as changed and will ask to save on leaving even with no edit.
                IsChanged = _info.ShowNext;
                RaisePropertyChanged(() => IsChanged);

                // It's a "publish-subscribe" Mechanism
                SubscribeOnMainThread<MessageTranslation>(OnTranslation, ToString());

                SubscribeOnMainThread<MessageProgressPrinting>(OnProgressPrinting, "EIVM_VA");
            }
            catch (Exception ex)
            {
                LogError("ERRORE: viewAppearing", ex, "[V S]");
            }
        }

        public override async void ViewDisappearing()
        {
            try
            {
                BaseViewDisappearing();

                LogInfo($"DB MemoryIntervento Id:{_info.Intervento?.Id}, ischanged:{IsChanged}", "[V S D]");

                // Runs after the base disappearing logic; the save prompt can still show because
                // CheckForSave displays it on the main thread.
                await CheckForSave();
            }
            catch (Exception ex)
            {
                LogError("ERRORE: viewDisappearing", ex, "[V S D]");
            }
        }

        // <summary>
        // aggiorna lo stato del campione se presente nella lista dei campioni che
        // interessano il controllo corrente.
        // (Calcolo misure ricevuto dalla stampante 
        // serve per evitare il polling)
        // </summary>
        private void OnProgressPrinting(MessageProgressPrinting message)
        {
            try
            {
                // Drops messages meant for another memory database, compared against the customer
                // id.
                if (message.MemoryDatabaseId != _info?.Customer?.Id)
                {
                    return;
                }

                LogInfo($"MSG_MANAGER: {message} | Session:{_SessionService.Stage}", "MSG_MANAGER");

                // -- solo nella fase di stampa o a progresso completato --
                if ((_SessionService.Stage != e_SessionStage.Print || message.Progress < 0 || message.Progress > 100) && message.Progress != 100)
                {
                    return;
                }

                UpdateSampleProgress(message.Progress, message.SampleId);
            }
            catch (Exception ex)
            {
                LogError("ERRORE: updateProgressPrinting", ex, "MSG_MANAGER");
            }
        }

        private void UpdateSampleProgress(int progress, uint? sampleNumber)
        {
            try
            {
                if (!(Samples?.Count > 0))
                {
                    return;
                }

                TabSample sample = null;
                // With no sample number the progress goes to the first average sample, or to the
                // first listed sample when there is none; PrintSample likewise sends no number for
                // an average sample.
                if (!sampleNumber.HasValue)
                {
                    sample = Samples.FirstOrDefault(item => Record.IsAverage(item.Type));

                    if (sample == null)
                    {
                        sample = Samples.First();
                    }
                }
                else
                {
                    // A number not in the shown list, for example an average hidden by the report
                    // settings, leaves sample null and only logs a warning.
                    sample = Samples.FirstOrDefault(item => item.Number == sampleNumber.Value);
                }

                if (sample == null)
                {
                    LogWarning($"Si è verificato un errore progresso:{progress}% in stampa (number:{sampleNumber}---stage:{_SessionService.Stage}) sul campione non trovato", "[V PP]");

                    return;
                }

                LogInfo($"Aggiornamento progresso stampa:{progress}% sul campione:{sample.Id} - numero campione:{sample.Number} - stage:{_SessionService.Stage}", "[V PP]");
                // Aggiornamento progresso misura in stampa
                sample.ProgressUpdate(progress);
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Falls back to a generic phrase when the customer name is blank, and passes the text to
        /// Logger.Trim with a limit of 15.
        /// </summary>
        public string SlotCustomerNav => Logger.Trim(string.IsNullOrWhiteSpace(_info.Customer?.Name) ? LanguageManager.Instance[LanguagePhrases.Memory] : _info.Customer?.Name, 15);

        public string SiteTagNav => Logger.Trim(string.IsNullOrWhiteSpace(_info.Sito?.Tag) ? LanguageManager.Instance[263] : _info.Sito?.Tag, 15);

        public string InterDate => _info.Intervento?.DateFormatted ?? "";

        public string InterDateOnly => _info.Intervento?.DateOnlyFormatted ?? "";

        public string InterOperator => _info.Intervento?.Operator ?? "";

        /// <summary>
        /// Translation failures of the mode are reported through OnModeTranslationError rather than
        /// thrown.
        /// </summary>
        public string InterMode => _info.Intervento?.DataloggerMode.ToTrans(Constants.J1Americas, OnModeTranslationError) ?? "";

        public string InterFuel => _info.Intervento?.FuelName() ?? "";

        public string InterAltitude => _info.Intervento?.InterAltitude ?? "";

        /// <summary>
        /// With no intervento this yields "- %".
        /// </summary>
        public string InterRhAir => (_info.Intervento?.RhAir.ToString() ?? "-") + " %";

        public string InterNotes
        {
            get => _interNotes;
            set
            {
                // A null value or an unchanged text leaves IsChanged as it is; the field is set in
                // every case.
                if (value != null && _info.Intervento != null && _info.Intervento.Notes != value)
                {
                    IsChanged = true;
                }

                SetProperty(ref _interNotes, value);
            }
        }

        public int MaxLengthNotes => 40;

        public ObservableCollection<TabSample> Samples => _samples;

        public bool SamplesAreVisibles => Samples?.Count > 0;

        /// <summary>
        /// Each read builds a new command around the same method, so the command holds no state of
        /// its own.
        /// </summary>
        public IMvxAsyncCommand<bool> SaveCommand => new MvxAsyncCommand<bool>(SaveAsync);

        public IMvxAsyncCommand<TabSample> EditSampleCommand => new MvxAsyncCommand<TabSample>(EditSampleAsync);

        /// <summary>
        /// Replaces the base back command so that GoBack can pick the archive route; the base
        /// command stays reachable through BaseGoBackContentPageCommand.
        /// </summary>
        public override IMvxCommand<int?> GoBackContentPageCommand => new MvxCommand<int?>(GoBack);

        public IMvxCommand<TabSample> PrintCommand => new MvxCommand<TabSample>(PrintSample);

        public IMvxCommand<TabSample> DeleteSampleCommand => new MvxCommand<TabSample>(DeleteSample);

        private void LoadIntervento(TabIntervento intervento)
        {
            if (intervento == null)
            {
                return;
            }

            InterNotes = intervento.Notes;

            LoadSamples(intervento);
        }

        private void LoadSamples(TabIntervento intervento)
        {
            if (intervento == null)
            {
                return;
            }

            // Clearing first keeps the repeated calls from Initialize, ViewAppearing and
            // DeleteSample from adding a sample twice.
            Samples.Clear();
            // When the view was opened from the archive flow the list stays empty, and
            // SamplesAreVisibles becomes false.
            if (!_info.GotoArchive && intervento.Samples?.Count > 0)
            {
                List<TabSample> tabSamples = intervento.Samples;
                for (int i = 0; i < tabSamples.Count; i++)
                {
                    TabSample tabSample = tabSamples[i];
                    // Ordinary samples are always shown; average samples only when the report
                    // settings export averages. Every shown sample is set to 100 so it starts as
                    // complete.
                    if (!Record.IsAverage(tabSample.Type))
                    {
                        tabSample.ProgressUpdate(100);
                        Samples.Add(tabSample);
                    }
                    else if (_reportSettings.ReportExportAvgSample)
                    {
                        tabSample.ProgressUpdate(100);
                        Samples.Add(tabSample);
                    }
                }
            }

            // SamplesAreVisibles is computed from the collection, so it must be raised by hand
            // after the list changes.
            RaisePropertyChanged(() => SamplesAreVisibles);
        }

        private async Task CheckForSave()
        {
            if (IsChanged)
            {
                LogInfo($"Si prova a salvare ID:{_info.Intervento.Id}", "[CheckForSave]");

                // Phrase 3716 is formatted with phrase 3710; the answer is true for Save and false
                // for Discard.
                var confirmed = await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[LanguagePhrases.Attention], string.Format(LanguageManager.Instance[3716], LanguageManager.Instance[3710]), LanguageManager.Instance[LanguagePhrases.Save], LanguageManager.Instance[LanguagePhrases.Discard], false));

                if (confirmed)
                {
                    LogInfo("RISPOSTA: SI", "[CheckForSave]");

                    // Passing true makes SaveAsync only log instead of navigating or closing, so
                    // the action that called CheckForSave goes on from this page.
                    await SaveCommand.ExecuteAsync(true);

                    LogInfo("DONE - salvato", "[CheckForSave]");
                }
                else
                {
                    // Discarding leaves IsChanged set, so the same prompt comes back at the next
                    // check.
                    LogWarning($"RISPOSTA: NO", "[CheckForSave]");
                }
            }
        }

        /// <summary>
        /// The explicit tags passed by callers replace the member name; a call without one, such as
        /// in OnModeTranslationError, gets the calling member's name, not "INT_E".
        /// </summary>
        private void LogInfo(string message, [CallerMemberName] string caller = "INT_I") => Logger.I($"{caller} - {message}", "#aasw");

        private void LogWarning(string message, [CallerMemberName] string caller = "INT_W") => Logger.W($"{caller} - ** ATTENZIONE ** - {message}", "#aasw");

        private void LogError(string message, Exception exception = null, [CallerMemberName] string caller = "INT_E") => Logger.E($"{caller} - ** ERRORE ** - {message}", exception, "#aasw");

        /// <summary>
        /// Forwards to the base implementation so the override can await it.
        /// </summary>
        [DebuggerHidden]
        private Task BaseInitialize() => base.Initialize();

        private void OnTranslation(MessageTranslation message) => PromptToast(message.MessageStr);

        [DebuggerHidden]
        private void BaseViewDisappearing() => base.ViewDisappearing();

        private void OnModeTranslationError(string message) => LogError(message);

        private async Task SaveAsync(bool gotoArchive)
        {
            try
            {
                Busy = true;

                // Copies the edited notes into the intervento before it is written to storage.
                _info.Intervento.UpdateFields(InterNotes);

                await _memoriesService.SaveIntervento(_info.Intervento);

                LogInfo($"DB MemoryIntervento Id:{_info.Intervento.Id}", "[V S]");

                IsChanged = false;

                PromptToast(string.Format(LanguageManager.Instance[3717], LanguageManager.Instance[3710]));

                // True comes only from CheckForSave, and then nothing else happens. From the Save
                // button, the archive flow resets the session to its main state before opening the
                // archive; otherwise this page closes.
                if (gotoArchive)
                {
                    LogInfo($"^GotoArchive--id:{_info.Intervento.Id}^", "[V S]");
                }
                else if (_info.GotoArchive)
                {
                    await ((SessionService)_SessionService).Main(NavigationService, _SessionService.PairedDevice);

                    await NavigateTo<AnalysisArchiveViewModel>();
                }
                else
                {
                    NavigationService.Close(this);
                }
            }
            catch (Exception ex)
            {
                LogError("ERRORE: Durante il salvataggio", ex, "[V S]");

                // On failure IsChanged stays set, so the next check offers the save again.
                PromptToast(LanguageManager.Instance[LanguagePhrases.FailedToSaveMemories]);
            }
            finally
            {
                Busy = false;
            }
        }

        private async Task EditSampleAsync(TabSample sample)
        {
            try
            {
                LogInfo($"DB: {sample?.Id}", "[ES]");

                // Saves pending note edits first, because the navigation below leaves this page.
                await CheckForSave();

                // Report data is generated for this single sample only; the first result is used.
                ReportData reportData = _info.Customer.PrintGenerationJ1(_info.Sito, _info.Intervento, new List<TabSample> { sample }).FirstOrDefault();

                if (reportData == null)
                {
                    LogError("ERRORE: Sample print generation failed (null)", null, "[ES]");
                    PromptToast(LanguageManager.Instance[61]);
                    return;
                }

                // Aggiorno campione utilizzato nella visualizzazione
                sample.SetVolatileMeasures(reportData.GetValidPrintMeasuresForSampleNumber(Record.IsAverage(sample.Type) ? LanguageManager.Instance[1132] : sample.Number.ToString(), sample.Type));

                // Navigation is started and not awaited, so faults after it starts are not caught
                // below.
                _ = NavigateTo<AnalysisEditSampleViewModel, AnalysisEditSampleViewModelParameter>(new AnalysisEditSampleViewModelParameter(_info.Customer, _info.Sito, _info.Intervento, sample, false));
            }
            catch (Exception ex)
            {
                LogError($"ERRORE: Durante la modifica del campione, DB: {sample?.Id}", ex, "[ES]");

                PromptToast(LanguageManager.Instance[61]);
            }
        }

        private async void GoBack(int? option)
        {
            try
            {
                LogInfo($"DB MemoryIntervento Id:{_info.Intervento?.Id} opz:{option}", "[CGB]");

                // Only option 3 in the archive flow resets the session and opens the archive;
                // every other option and flow uses the base back command.
                if (option == 3 && _info.GotoArchive)
                {
                    await ((SessionService)_SessionService).Main(NavigationService, _SessionService.PairedDevice);

                    await NavigateTo<AnalysisArchiveViewModel>();
                }
                else
                {
                    BaseGoBackContentPageCommand().Execute(option);
                }
            }
            catch (Exception ex)
            {
                LogError("ERRORE: Durante lo scaricamento pagina dati", ex, "[CGB]");
            }
        }

        private async void PrintSample(TabSample sample)
        {
            try
            {
                LogInfo($"DB-S:{sample?.Id}", "[CC]");

                await CheckForSave();

                // Id non rilevante in caso di media
                uint? number = sample.Number;
                if (Record.IsAverage(sample.Type))
                {
                    number = null;
                }

                LogInfo($"Vado a recuperare il campione id:{_info.Customer?.Id} - sito id:{_info.Sito?.Id} - intervento id:{_info.Intervento?.Id} - numero:{number}", "[CC]");

                // The ids of all the intervento's samples are sent, including any average not
                // shown in the list. A false result is turned into an exception so the catch shows
                // the unavailable-device toast; later progress arrives through OnProgressPrinting.
                if (!_SessionService.PrintDbStart(_info.Customer.Id.Value, _info.Intervento.Id, number, _info.Intervento.Samples.Select(item => item.Id).ToList()))
                {
                    throw new Exception("Apparecchio non disponibile, riprova tra qualche minuto (PDS!)!");
                }
            }
            catch (Exception ex)
            {
                LogError("ERRORE: Durante la stampa del campione", ex, "[CC]");
                PromptToast(LanguageManager.Instance[3165]);
            }
        }

        private async void DeleteSample(TabSample sample)
        {
            try
            {
                LogInfo($"DB(t){_info.Customer?.Id}/{_info.Intervento?.Id}/{sample?.Id}", "[DS]");

                // Busy is set before the save prompt and the confirmation, and is cleared in
                // finally even when the user answers No.
                Busy = true;

                await CheckForSave();

                var confirmed = await _Dialog.PromptDisplayOnMainThread(AlertMessage.YesCancelQuestion(LanguageManager.Instance[2931] + Environment.NewLine + LanguageManager.Instance[2824]));

                if (!confirmed)
                {
                    LogWarning($"DB: {sample?.Id} RISPOSTA - NO", "[DS]");

                    return;
                }

                // The service call's name shows it also deletes an average sample; the list is
                // reloaded from the intervento afterwards.
                await _memoriesService.DeleteSampleAndAverage(_info.Intervento, sample);

                LoadSamples(_info.Intervento);

                LogInfo($"DB: {sample?.Id} RISPOSTA - SI, cancellato correttamente s.id:{_info.Intervento.Id})", "[DS]");
            }
            catch (Exception ex)
            {
                LogError($"ERRORE: Durante la cancellazione - db:{sample?.Id}", ex, "[DS]");

                PromptToast(LanguageManager.Instance[61]);
            }
            finally
            {
                Busy = false;
            }
        }

        [DebuggerHidden]
        private IMvxCommand<int?> BaseGoBackContentPageCommand() => base.GoBackContentPageCommand;
    }
}
