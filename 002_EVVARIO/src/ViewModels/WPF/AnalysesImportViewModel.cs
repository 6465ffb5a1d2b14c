/*
 * Lists the memory slots downloaded from the paired analyzer, lets the user filter and select
 * them, and imports the selection into the local memories store. On appearing, the view model
 * shows the session's cached slots, or starts a full download and rebuilds its lists when a
 * MessageRecordsDownloaded message arrives. ImportCommand then takes one of two paths. J1
 * selections fetch full customer trees and save customer, sites, interventions and samples in
 * parent-to-child order. Other selections add one customer per Record. Prepare must run first,
 * because its FromArchive flag decides where navigation goes once the import finishes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Input;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Utils;
using AASW08_Lib.Core.Utils;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Services;
using Microsoft.AppCenter.Analytics;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MITEVEX.Utility.Core;
using sw.j1comm.Data;

namespace EVVARIO.ViewModels.WPF
{
    public class AnalysesImportViewModel : BaseContentViewModel<AnalysesImportInfo>
    {
        // ---------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Gestione Memorie Scaricate dalle Centraline
        /// Archivio gestione memorie
        /// </summary>
        // ---------------------------------------------------------------------------------------------------------------------
        private IMemoriesService _memoriesService;
        /// <summary>
        /// Displayed list, bound through Recs; Handle_SearchTerm rebuilds it from _RecsOC_ORI each
        /// time the search term changes.
        /// </summary>
        private ObservableCollection<MemorySlotLib> _RecsOC;
        /// <summary>
        /// Full unfiltered copy of the slots, refilled together with _RecsOC whenever the slots are
        /// reloaded, so filtering can always be undone.
        /// </summary>
        private ObservableCollection<MemorySlotLib> _RecsOC_ORI;
        /// <summary>
        /// Current selection used by ImportCommand; its CollectionChanged handler keeps
        /// SomethingSelected and AnalysesSelectedCount up to date.
        /// </summary>
        private ObservableCollection<MemorySlotLib> _MemorySelected;
        private string _SearchTerm;
        /// <summary>
        /// Backing field of the single-item MemorySelected property; the setter mirrors it into
        /// _MemorySelected.
        /// </summary>
        private MemorySlotLib _mMemorySelected;
        /// <summary>
        /// Set in Prepare; when true, a finished import reopens the analysis archive after closing
        /// this view.
        /// </summary>
        private bool _fromArchive;
        /// <summary>
        /// Token for the J1 customer download; ImportCommand replaces it on each run and
        /// ViewDisappeared cancels it.
        /// </summary>
        private CancellationTokenSource _cts;

        public AnalysesImportViewModel(
            IMvxLogProvider logP,
            IUtilInfo util,
            IMvxMessenger messenger,
            IPrefService prefs,
            IUIDialog dialog,
            IMvxNavigationService navigation,
            IMemoriesService memoriesService,
            IVComService vcomService)
            : base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
        {
            HeaderText = MITEVEX.Lang.Core.LanguageManager.Instance[3314];

            _memoriesService = memoriesService;

            // Both slot lists start empty, so the view and the filter work before any download has
            // completed.
            _RecsOC = new ObservableCollection<MemorySlotLib>();
            _RecsOC_ORI = new ObservableCollection<MemorySlotLib>();
            _MemorySelected = new ObservableCollection<MemorySlotLib>();
            // Subscribed once here, so every Clear or Add on the selection, including those made
            // by the MemorySelected setter, updates the two selection properties.
            _MemorySelected.CollectionChanged += _Memories_CollectionChanged;
            // Created up front so the first ImportCommand run has a source to cancel before making
            // a new one.
            _cts = new CancellationTokenSource();
        }

        public override void ViewAppearing()
        {
            try
            {
                base.ViewAppearing();
                
                // Alla riapertura mi risottoscrivo ai messaggi
                SubscribeOnMainThread<MessageRecordsDownloaded>(Handle_MessageRecordsDownloaded);
                SubscribeOnMainThread<MessageProgress>(Handle_MessageProgress);
                // Subscriptions are made on each appearance, and their handlers are marshalled to
                // the main thread because they change bound collections and properties.
                SubscribeOnMainThread<MessageSessionStageChanged>(Handle_MessageSessionStageChanged, this.ToString());

                // The null-conditional makes a null slot list compare as not greater than zero, so
                // a missing cache takes the download branch just like an empty one.
                if (_SessionService.AnaSrv.MemorySlots?.Count > 0)
                {
                    // Both lists are cleared before refilling, so reappearing never duplicates
                    // slots; each slot is cast to MemorySlotLib as it is copied.
                    _RecsOC.Clear();
                    _RecsOC_ORI.Clear();
                    foreach (var r in _SessionService.AnaSrv.MemorySlots)
                    {
                        I(I_V_ACTION + " - MemoriesViewModel() " + r);
                        _RecsOC.Add((MemorySlotLib)r);
                        _RecsOC_ORI.Add((MemorySlotLib)r);
                    }
                }
                else // Non ci sono record nel cache di sessione - il cache è nullo perché il file non esiste OPPURE è stato generato da una versione precedente
                {
                    // The results come back asynchronously through
                    // Handle_MessageRecordsDownloaded, which refills the lists and clears Busy.
                    LoadCommand.Execute();
                }
            }
            catch (Exception ex)
            {
                E(E_V_EXCEPTION + ex);
            }
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            // Cancelling here stops a J1 customer download that may still be running in
            // ImportCommand after the view is gone.
            _cts?.Cancel();
        }

        public ObservableCollection<MemorySlotLib> Recs => _RecsOC;
        public ObservableCollection<MemorySlotLib> MemoriesSelected => _MemorySelected;
        public MemorySlotLib MemorySelected
        {
            get => _mMemorySelected;
            set
            {
                // SetProperty returns false when the same slot is set again, so re-selecting it
                // leaves _MemorySelected and its notifications untouched.
                if (SetProperty(ref _mMemorySelected, value))
                {
                    // Selection through this property is single: the collection is emptied and
                    // then holds only the new slot, or stays empty when null is assigned.
                    _MemorySelected.Clear();
                    if (value != null)
                    {
                        _MemorySelected.Add(value);
                    }
                }
            }
        }
        public bool SomethingSelected => _MemorySelected.Count > 0;
        public int AnalysesSelectedCount => _MemorySelected.Count;
        public string Kx => Constants.Kx;
        public string SearchTerm
        {
            get => _SearchTerm;
            set
            {
                SetProperty(ref _SearchTerm, value);
                // Filtering runs on every assignment, even when the value is unchanged, since the
                // call does not depend on SetProperty's result.
                Handle_SearchTerm();
            }
        }

        private void Handle_SearchTerm()
        {
            try
            {
                // The term is trimmed and upper-cased, and each field is upper-cased before
                // Contains, so matching ignores case; for example " rossi " becomes "ROSSI" and
                // matches a client "Rossi Srl".
                string term = SearchTerm?.Trim()?.ToUpperInvariant(); ;
                // The displayed list is emptied first and then refilled from the full copy, so
                // every keystroke filters the complete set, not the previous result.
                _RecsOC.Clear();

                // Restore all
                if (string.IsNullOrWhiteSpace(term))
                {
                    foreach (var r in _RecsOC_ORI)
                    {
                        _RecsOC.Add(r);
                    }
                }
                else // Filter
                {
                    // Only one slot type is filtered: if any Record is present, J1Record entries
                    // are never searched, and other slot types are dropped from the filtered list.
                    if (_RecsOC_ORI.Any(s => s is Record))
                    {
                        foreach (Record r in _RecsOC_ORI.Where(s => s is Record))
                        {
                            // A Record matches on client or burner name, or on either address
                            // rebuilt from its three parts by HexUtils.AddressToMemory.
                            if (r.Client.ToUpperInvariant().Contains(term) ||
                                r.Burner.ToUpperInvariant().Contains(term) ||
                                HexUtils.AddressToMemory(r.BurnerAddr1, r.BurnerAddr2, r.BurnerAddr3).ToUpperInvariant().Contains(term) ||
                                HexUtils.AddressToMemory(r.ClientAddr1, r.ClientAddr2, r.ClientAddr3).ToUpperInvariant().Contains(term))
                            {
                                _RecsOC.Add(r);
                            }
                        }
                    }
                    else if (_RecsOC_ORI.Any(s => s is J1Record)) // J1
                    {
                        foreach (J1Record r in _RecsOC_ORI.Where(s => s is J1Record))
                        {
                            // Each J1 customer field is null-checked and compared with == true, so
                            // a missing customer or field simply does not match.
                            if ((r.Customer?.Ragionesociale?.ToUpperInvariant()?.Contains(term) == true) ||
                                (r.Customer?.Address?.ToUpperInvariant()?.Contains(term)        == true) ||
                                (r.Customer?.Referente?.ToUpperInvariant()?.Contains(term)      == true) ||
                                (r.Customer?.Email?.ToUpperInvariant()?.Contains(term)          == true) ||
                                (r.Customer?.City?.ToUpperInvariant()?.Contains(term)           == true))
                            {
                                _RecsOC.Add(r);
                            }
                        }
                    }
                    else
                    {
                        // With neither type present, the term is cleared; this re-enters the
                        // setter and the empty term restores the full list.
                        SearchTerm = "";
                    }
                }

            }
            catch (Exception ex)
            {
                E(E_HANDLING_EXC, ex);
            }
        }

        // ---------------------------------------------------------------------------------------------------------------------
        public IMvxCommand LoadCommand => new MvxCommand(() =>
        {
            try
            {
                Progress = 0;
                Busy = true;
                I(I_COMMAND + "OpenJ1Command()");
                // Only the request is made here; the slots arrive later through
                // MessageRecordsDownloaded.
                _SessionService.AnalysisDownloadAll(1);
            }
            catch (Exception ex)
            {
                E(E_COMMAND, ex);
            }
        });

        /// <summary>
        /// Replaces the selection with the given slot and reuses ImportCommand; since that
        /// command's body is async, Execute returns before the import ends and failures inside it
        /// are reported by its own catch.
        /// </summary>
        public ICommand ImportSingleCommand => new MvxCommand<MemorySlotLib>(async (MemorySlotLib mem) =>
        {
            try
            {
                I(I_COMMAND + string.Format("OpenMemorySingleCommand({0}) {1}", mem.Number, mem.DateAndTime));
                MemorySelected = mem;
                ImportCommand.Execute();
            }
            catch (Exception ex)
            {
                E(E_COMMAND, ex);
                await PromptDisplayOnMainThread(AlertMessage.ErrorNotice(ex.Message));
            }
        });

        public IMvxCommand ImportCommand => new MvxCommand(async () =>
        {
            try
            {
                Busy = true;
                Progress = 0;
                // Any previous J1 download is cancelled before a fresh token is made, so only the
                // latest import can be cancelled by ViewDisappeared.
                _cts.Cancel();
                _cts = new CancellationTokenSource();
                Progress = 0;

                // With nothing selected the command shows a toast and returns, and the finally
                // block still clears Busy and closes the progress bar.
                if (_MemorySelected.Count <= 0)
                {
                    _Dialog.PromptToast((int)MITEVEX.Lang.Core.LanguageIndex.IDX_CENTRALINE_ALREADY_IMPORTED);
                    return;
                }

                // The selection is copied into a plain list, so later changes to _MemorySelected
                // do not affect the loops below.
                List<MemorySlotLib> recs = new List<MemorySlotLib>();
                for (int i = 0; i < _MemorySelected.Count; i++)
                {
                    recs.Add(_MemorySelected[i]);
                }

                I(I_HANDLING + string.Format("Importing data... {0} {1}", recs.Count, _SessionService.AnaSrv?.DataLoggerMode));
                if (J1)
                {
                    // Preliminari
                    List<mitevex.j1grpc.Cliente> clienti = recs.Select(q => (q as J1Record)?.Customer).ToList();
                    List<TabCustomer> tabs = await _SessionService.AnaSrv.AnaJ1DownloadClientiFull(clienti, _cts.Token);

                    foreach (TabCustomer tabc in tabs)
                    {
                        // Assegnazione cliente "ragione sociale" da anagrafica DATAMATE di analisi
                        if (string.IsNullOrWhiteSpace(tabc.Name))
                        {
                            tabc.Name = MITEVEX.Lang.Core.LanguageManager.Instance[(int)MITEVEX.Lang.Core.LanguageIndex.IDX_CUSTOMER_SINGULAR] + "-J1_ID:" + tabc.J1IdCliente; // In realtà non dovrebbe mai capitare, però se non c'è ragione sociale metto il nome SQL del cliente con J1 ID
                        }

                        // Salvataggio memoria corrente con siti
                        I(I_HANDLING + string.Format("Current Memory: {0} {1} {2}",
                            tabc.Id, tabc.Name, tabc.Sites.Count));
                        // Saves run parent first, and each child's link (Customer, Site,
                        // InterventoId) is read from the parent only after the parent's save has
                        // been awaited.
                        await _memoriesService.SaveMemory(tabc);

                        foreach (var site in tabc.Sites)
                        {
                            site.Customer = (uint)tabc.Id;
                            await _memoriesService.SaveSito(site);

                            foreach (var intervento in site.Interventi)
                            {
                                intervento.Site = (uint)site.Id;
                                await _memoriesService.SaveIntervento(intervento);

                                foreach (var sample in intervento.Samples)
                                {
                                    // MemoryId is set to null so the sample is tied only to its
                                    // intervention.
                                    sample.MemoryId = null;
                                    sample.InterventoId = intervento.Id;
                                    await _memoriesService.SaveSample(sample);
                                }
                            }
                        }
                    }
                }
                else
                {
                    int count = 0;
                    // Each selected slot is cast to Record here; a slot of another type throws and
                    // is reported by the catch.
                    foreach (Record rec in recs)
                    {
                        I(I_HANDLING + string.Format("Tab: {0} of {1} - Mode: {2} - {3}", count++, recs.Count, _SessionService.AnaSrv?.DataLoggerMode, rec) +
                            string.Format(" ACNOAV: {0}", rec.AnalysesCountWithoutAverage));
                        
                        // count has already been incremented in the log call above, so progress
                        // reaches 100 on the last record; with 3 records integer division gives
                        // 33, 66, 100.
                        Progress = 100 * count / recs.Count;
                        var cliente = rec.Client;
                        if (string.IsNullOrWhiteSpace(cliente))
                        {
                            // An empty client name is replaced by a localized label plus " #" and
                            // the record number, so every imported customer has a name.
                            cliente = MITEVEX.Lang.Core.LanguageManager.Instance[260]/*Generico*/ + " #" + rec.Number;
                        }

                        // Creates one customer for this Record from the paired device's model and
                        // serial, the client and burner details with their rebuilt addresses, the
                        // record itself, the analyzer data and the session sensors; the returned
                        // Id is only logged.
                        TabCustomer tabc = await _memoriesService.AddNewRecord(
                                _SessionService.AnaSrv.Family,
                                _SessionService.PairedDevice.Model,
                                _SessionService.PairedDevice.Serial, "",
                                cliente, "",
                                HexUtils.AddressToMemory(rec.ClientAddr1, rec.ClientAddr2, rec.ClientAddr3), rec.ClientTel, "",
                                rec.Burner, HexUtils.AddressToMemory(rec.BurnerAddr1, rec.BurnerAddr2, rec.BurnerAddr3), rec.BurnerTel, "",
                                rec.Operator, "", "", "", null, rec, AnalyzerDataProvider.AnalyzerData, null, _SessionService?.AnaSrv?.Sensors);
                        I(I_HANDLING + string.Format("Setting cliente {0}. SQL ID: {1}", cliente, tabc.Id));
                    }
                    
                    if (recs.Count > 0)
                    {
                        // Send App Center analytics event
                        string eventName = "Downloaded Analysis CUSTOMERS";
                        var properties = new Dictionary<string, string> { { "Analysis count", recs.Count.ToString() } };
                        // One analytics event is sent per import, with the number of imported
                        // analyses as its only property.
                        Analytics.TrackEvent(eventName, properties);
                    }
                }

                // The view is closed in both cases; only an import that started from the archive
                // navigates back to AnalysisArchiveViewModel.
                await NavigationService.Close(this);
                if (_fromArchive)
                {
                    await NavigateTo<AnalysisArchiveViewModel>(); // Doppio giro di close e goto per tornare all'archivio analisi in attesa dei dati CUSTOMERS precedentemente estratti
                }
                else
                {
                    I(I_HANDLING + "Return to " + _fromArchive.ToString());
                }

            }
            catch (Exception ex)
            {
                E(E_COMMAND + ex);
                await PromptDisplayOnMainThread(AlertMessage.ErrorNotice(ex.Message));
            }
            finally
            {
                Busy = false;
                // The progress bar is closed on every path, including early return and failure.
                _Messenger.Publish(new MessageProgress(this, e_ProgressType.DOWNLOADING_OFF, 100));
                I("--------");
            }
        });

        /// <summary>
        /// Raised for any change to the selection, including the Clear and Add in the
        /// MemorySelected setter.
        /// </summary>
        private void _Memories_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                RaisePropertyChanged(()     => SomethingSelected);
                RaisePropertyChanged(()     => AnalysesSelectedCount);
            }
            catch (Exception ex)
            {
                E(E_VM_PROPERTY, ex);
            }
        }

        /// <summary>
        /// Progress bar quando esegue il test, loading e ok
        /// </summary>
        private void Handle_MessageProgress(MessageProgress m)
        {
            try
            {
                // Only the running progress types update Progress; others, such as
                // DOWNLOADING_OFF, are ignored, so the value shown is kept.
                if (m?.ProgressType == e_ProgressType.VALUTO_RUNNING || m?.ProgressType == e_ProgressType.PREMOD_RUNNING || m?.ProgressType == e_ProgressType.POSTMOD_RUNNING || m?.ProgressType == e_ProgressType.DOWNLOADING_ON)
                {
                    Progress = m.Progress;
                }
            }
            catch (Exception ex)
            {
                E(E_VM_METHOD_EXCEPTION + "Handle_MessageProgress {VM}" + ex);
            }
        }

        private void Handle_MessageRecordsDownloaded(MessageRecordsDownloaded m)
        {
            try
            {
                I("##### Handle_MessageRecordsDownloaded " + (_SessionService.AnaSrv?.MemorySlots?.Count) + " " + m.Success + " " + !m.Record1);
                // The lists are rebuilt only when the download succeeded and Record1 is true;
                // otherwise an invalid-file alert is shown and the current lists are kept.
                if (m.Success && m.Record1)
                {
                    UISafe(Handle_MessageRecordsDownloadedMethod, true);
                }
                else
                {
                    PromptDisplayOnMainThread(AlertMessage.ErrorNotice(MITEVEX.Lang.Core.LanguageManager.Instance[(int)MITEVEX.Lang.Core.LanguageIndex.IDX_V3_INVALID_FILE]));
                }
            }
            catch (Exception ex)
            {
                E(E_VM_METHOD_EXCEPTION + "Handle_MessageRecordsDownloaded {VM}" + ex);
                PromptDisplayOnMainThread(new AlertMessage(MITEVEX.Lang.Core.LanguageManager.Instance[702], MITEVEX.Lang.Core.LanguageManager.Instance[61] + ex.Message, MITEVEX.Lang.Core.LanguageManager.Instance[180], false));
            }
            finally
            {
                // Nota bene: talvolta la progress bar non viene chiusa dai messaggi che arrivano da VCOM, quindi la chiudo forzatamente, visto che comunque chi l'ha aperta è questo VM
                _Messenger.Publish(new MessageProgress(this, e_ProgressType.DOWNLOADING_OFF, 100));
                // Busy is cleared here whatever the outcome, which ends the wait started by
                // LoadCommand.
                Busy = false;
                I(I_LIFE_END + "Handle_MessageRecordsDownloaded");
            }
        }

        /// <summary>
        /// Rebuilds both lists from the session's memory slots, and leaves them empty when the
        /// session has none; it is invoked through UISafe because it changes bound collections.
        /// </summary>
        private void Handle_MessageRecordsDownloadedMethod()
        {
            _RecsOC.Clear();
            _RecsOC_ORI.Clear();
            if (_SessionService.AnaSrv.MemorySlots != null)
            {
                foreach (var r in _SessionService.AnaSrv.MemorySlots)
                {
                    I(I_V_ACTION + " - Handle_MessageRecordsDownloadedMethod() " + r?.ToString());
                    _RecsOC.Add(r);
                    _RecsOC_ORI.Add(r);
                }
            }
        }

        private void Handle_MessageSessionStageChanged(MessageSessionStageChanged m)
        {
            try
            {
                I(I_VM_HANDLE_MSG + nameof(AnalysesImportViewModel) + m.Stage);
                // Only the Pinging stage clears Busy; every other stage sets it, so the view stays
                // busy while a connection is being made.
                if (m?.Stage == e_SessionStage.Pinging)
                {
                    Busy = false;
                }
                else // BLE_Connecting, BLE_Connecting, VcomConnecting...
                {
                    Busy = true;
                }
            }
            catch (Exception ex)
            {
                E(E_VM_METHOD_EXCEPTION + "Handle_MessageSessionStageChanged {VM}", ex);
            }
        }
        
        // ---------------------------------------------------------------------------------------------------------------------
        private void I(string message, [CallerMemberName] string memberName = "IMP_I")
        {
            Logger.I(memberName + E_VM_ORIGIN + message, E_ORIGIN);
        }
        /// <summary>
        /// Same prefixing as I, with an optional exception handed to the logger.
        /// </summary>
        private void E(string message, Exception ex = null, [CallerMemberName] string memberName = "IMP_E")
        {
            Logger.E(memberName + E_VM_ORIGIN + message, ex, E_ORIGIN);
        }

        // ---------------------------------------------------------------------------------------------------------------------
        // Routine eseguite all'avvio da parte di VcomService
        // Per quanto riguarda l'acquisizione dell'elenco memorie non esiste alcun metodo di gestione perché se ci sono dati
        // nuovi in memoria la logica è "tutti in una volta non al volo"
        // ---------------------------------------------------------------------------------------------------------------------
        public override void Prepare(AnalysesImportInfo parameter)
        {
            // Stored for ImportCommand, which reads it once the import has finished.
            _fromArchive = parameter.FromArchive;
            I(string.Format(E_LIFE_START + "Importing analyses - from archive: {0}", _fromArchive));
        }
    }
}
