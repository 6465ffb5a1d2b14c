/*
 * Backs a screen that lists the memory slots held by the session's analyzer service, filters them
 * by a search term and imports the selected slots into local storage through the memories service.
 * When the view appears, it either starts a full download from the device or copies the cached
 * slots into two collections: _allRecs keeps every slot, and _recs holds the filtered subset
 * exposed as Recs. A download-finished message refills both collections, progress messages drive
 * Progress, and session-stage messages toggle Busy. Import follows one of two paths depending on
 * J1. In one, customer trees are merged into stored customers or added as new ones. In the other,
 * each Record becomes a new customer. Afterwards the screen closes or moves to the archive.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Utils;
using AASW08_Lib.Core.Utils;
using EVVARIO.Extensions;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Services;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using mitevex.j1grpc;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Input;
using Google.Protobuf;
using MITEVEX.J1Comm.Data;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;

using static EVVARIO.Functions.Constants;
using static MITEVEX.Utility.Core.Logger;
using e_ProgressType = EVVARIO.Functions.e_ProgressType;

namespace EVVARIO.ViewModels
{
  public class AnalysesImportViewModel : BaseContentViewModel<AnalysesImportInfo>
  {
    #region Fields

    // ----------- Interface

    private IMemoriesService _memoriesService;


    // ----------- Read-Only

    private ObservableCollection<MemorySlotLib> _recs;
    /// <summary>
    /// Unfiltered copy of the slots. ASearchTerm rebuilds _recs from this collection on every
    /// search change, so both must be filled and cleared together.
    /// </summary>
    private ObservableCollection<MemorySlotLib> _allRecs;

    /// <summary>
    /// Selection driving SomethingSelected, AnalysesSelectedCount and ImportCommand. Its
    /// CollectionChanged event is wired to AHandler in the constructor.
    /// </summary>
    private ObservableCollection<MemorySlotLib> _memoriesSelected;


    // ----------- Normal

    private string _searchTerm;

    /// <summary>
    /// Backing field for MemorySelected. Setting it replaces _memoriesSelected with this single
    /// item.
    /// </summary>
    private MemorySlotLib _memorySelected;

    /// <summary>
    /// Token source for the customer download inside AImportCommand. It is cancelled when the view
    /// disappears, and replaced at the start of each import.
    /// </summary>
    private CancellationTokenSource _cts;

    /// <summary>
    /// Navigation parameter stored by Prepare. It is read for FromArchive and AppJ1Clients, and
    /// every use null-checks it.
    /// </summary>
    private AnalysesImportInfo _importInfo;

    /// <summary>
    /// Prevents ViewAppearing from re-running the download each time the view reappears. It is
    /// reset to false only by Prepare.
    /// </summary>
    private bool _loaded;

    #endregion


    #region Constructor

    public AnalysesImportViewModel (ILoggerFactory logP,
                                    IUtilInfo util,
                                    IMvxMessenger messenger,
                                    IPrefService prefs,
                                    IUIDialog dialog,
                                    IMvxNavigationService navigation,
                                    IMemoriesService memoriesService,
                                    IVComService vcomService) : base (logP, navigation, util, messenger, prefs, dialog, vcomService, true)
    {
      // Header text is two localized strings joined by " - ".
      HeaderText = LanguageManager.Instance[3144] + " - " + LanguageManager.Instance[30];

      _memoriesService = memoriesService;

      _recs = new ObservableCollection<MemorySlotLib>();
      _allRecs = new ObservableCollection<MemorySlotLib>();

      _memoriesSelected = new ObservableCollection<MemorySlotLib>();

      // Both Clear and Add raise this event, so the selection-dependent properties refresh on
      // every change.
      _memoriesSelected.CollectionChanged += AHandler;

      _cts = new CancellationTokenSource();
    }

    #endregion


    #region BaseContentViewModel<AnalysesImportInfo> Overrides

    /// <summary>
    /// Runs before the view appears. It stores the parameter and re-arms the download check in
    /// ViewAppearing.
    /// </summary>
    public override void Prepare (AnalysesImportInfo parameter)
    {
      LogI ($"parameter.FromArchive {parameter.FromArchive}");

      _importInfo = parameter;

      _loaded = false;
    }

    /// <summary>
    /// On each appearance, subscribes to the three messages and then decides whether to download or
    /// reuse slots already in the session.
    /// </summary>
    public override void ViewAppearing ()
    {
      try
      {
        base.ViewAppearing ();

        _ = SubscribeOnMainThread<MessageRecordsDownloaded> (AMessageRecordsDownloaded);
        _ = SubscribeOnMainThread<MessageProgressMemory> (MessageProgressMemory);
        _ = SubscribeOnMainThread<MessageSessionStageChanged> (MessageSessionStageChanged);

        // A download is started in two cases. The first is the first appearance after Prepare when
        // FromArchive is true and J1 is set. The second is when the session has no slots,
        // including a null list. In every other case the cached slots are copied below.
        if ((_importInfo?.FromArchive == true && !_loaded && J1) || !(_SessionService.AnaSrv.MemorySlots?.Count > 0))
        {
          // ALoadCommand only starts the download. The collections are filled later in ARefresh,
          // once MessageRecordsDownloaded arrives.
          LoadCommand.Execute ();
          _loaded = true;
          return;
        }

        // Both collections are cleared first so that slots are not duplicated when the view
        // reappears.
        _recs.Clear ();
        _allRecs.Clear ();

        foreach (var slot in _SessionService.AnaSrv.MemorySlots)
        {
          _recs.Add (slot);
          _allRecs.Add (slot);
        }
      }
      catch (Exception exc)
      {
        LogE ("EXC", exc);
      }
    }

    /// <summary>
    /// Cancels any customer download still running in AImportCommand once the view is gone.
    /// </summary>
    public override void ViewDisappeared ()
    {
      base.ViewDisappeared ();

      // Cancelling leaves the token in a cancelled state. AImportCommand therefore creates a fresh
      // source before using it again.
      _cts?.Cancel ();
    }

    #endregion


    #region Properties

    public ObservableCollection<MemorySlotLib> Recs => _recs;

    public ObservableCollection<MemorySlotLib> MemoriesSelected => _memoriesSelected;

    public MemorySlotLib MemorySelected
    {
      get => _memorySelected;
      // Only a real change resets the selection, so setting the same item twice keeps
      // MemoriesSelected as it is. Setting null leaves the selection empty.
      set
      {
        if (SetProperty (ref _memorySelected, value))
        {
          MemoriesSelected.Clear ();
          if (value != null) MemoriesSelected.Add (value);
        }
      }
    }

    public bool SomethingSelected => MemoriesSelected.Count > 0;

    public int AnalysesSelectedCount => MemoriesSelected.Count;

    /// <summary>
    /// Falls back to Constants.Kx when there is no session, no paired device or no IconCut value.
    /// </summary>
    public string Kx => _SessionService?.PairedDevice?.IconCut ?? Constants.Kx;

    public string SearchTerm
    {
      get => _searchTerm;
      // Every assignment re-filters Recs immediately, even when the value did not change.
      set
      {
        SetProperty (ref _searchTerm, value);
        ASearchTerm ();
      }
    }

    // the J1 analyzer service (JAnalyzerService, out of the build with the J1 services): the one whose J1 is set
    public AnalyzerService JSERVICEDEBUG => (_SessionService.AnaSrv?.J1 ?? false) ? _SessionService.AnaSrv : null;

    #endregion


    #region Commands

    /// <summary>
    /// Each read of these properties builds a new command wrapping the handler below.
    /// </summary>
    public IMvxCommand LoadCommand => new MvxCommand (ALoadCommand);

    public ICommand ImportSingleCommand => new MvxCommand<MemorySlotLib> (AImportSingleCommand);

    public IMvxCommand ImportCommand => new MvxCommand (AImportCommand);

    public ICommand BackupRestoreCommand => new MvxCommand (ABackupRestoreCommand);

    #endregion


    #region Private

    /// <summary>
    /// Rebuilds _recs from _allRecs. The term is trimmed and upper-cased, and matching is a
    /// case-insensitive substring test.
    /// </summary>
    private void ASearchTerm ()
    {
      try
      {
        var term = SearchTerm?.Trim ()?.ToUpperInvariant ();

        _recs.Clear ();

        // An empty or whitespace term restores the full list.
        if (string.IsNullOrWhiteSpace (term))
        {
          foreach (var analysis in _allRecs)
          {
            _recs.Add (analysis);
          }
          return;
        }

        // The first type found in _allRecs picks the search fields. If any Record is present, only
        // Records are searched and J1Record slots are ignored.
        if (_allRecs.Any (a => a is Record))
        {
          foreach (var r in _allRecs.Where (r => r is Record).Cast<Record> ())
          {
            // A Record matches on client name, burner name, or either address formatted by
            // HexUtils.AddressToMemory. For example, the term "ROSSI" keeps a record whose client
            // is "Mario Rossi".
            if (r.Client.ToUpperInvariant ().Contains (term) ||
              r.Burner.ToUpperInvariant ().Contains (term) ||
              HexUtils.AddressToMemory (r.BurnerAddr1, r.BurnerAddr2, r.BurnerAddr3).ToUpperInvariant ().Contains (term) ||
              HexUtils.AddressToMemory (r.ClientAddr1, r.ClientAddr2, r.ClientAddr3).ToUpperInvariant ().Contains (term)
              )
            {
              _recs.Add (r);
            }
          }
        }
        else if (_allRecs.Any (a => a is J1Record))
        {
          foreach (var r in _allRecs.Where (r => r is J1Record).Cast<J1Record> ())
          {
            // J1Record matches use the customer fields. Each field is null-propagated, so a
            // missing customer or field simply does not match.
            if (r.Customer?.Ragionesociale?.ToUpperInvariant ().Contains (term) == true ||
              r.Customer?.Address?.ToUpperInvariant ().Contains (term) == true ||
              r.Customer?.Referente?.ToUpperInvariant ().Contains (term) == true ||
              r.Customer?.Email?.ToUpperInvariant ().Contains (term) == true ||
              r.Customer?.City?.ToUpperInvariant ().Contains (term) == true
              )
            {
              _recs.Add (r);
            }
          }
        }
        else
        {
          // When no slot has a searchable type, the term is cleared. This re-enters ASearchTerm
          // through the setter, takes the empty-term branch and copies every slot back.
          SearchTerm = "";
        }
      }
      catch (Exception exc)
      {
        LogE ("EXC", exc);
      }
    }

    /// <summary>
    /// These logging helpers prefix the message with the calling member's name, which the compiler
    /// supplies, and tag it with this class name.
    /// </summary>
    private void LogI (string message, [CallerMemberName] string caller = "IMP_I")
    {
      MITEVEX.Utility.Core.Logger.I (caller + " - " + message, nameof (AnalysesImportViewModel));
    }

    private void LogW (string message, [CallerMemberName] string caller = "IMP_W")
    {
      MITEVEX.Utility.Core.Logger.W (caller + " - " + message, nameof (AnalysesImportViewModel));
    }

    private void LogE (string message, Exception exc = null, [CallerMemberName] string caller = "IMP_E")
    {
      MITEVEX.Utility.Core.Logger.E (caller + " - " + message, exc, nameof (AnalysesImportViewModel));
    }

    /// <summary>
    /// Shows progress from zero and marks the view busy. Busy stays true until
    /// AMessageRecordsDownloaded clears it in its finally block.
    /// </summary>
    private void ALoadCommand ()
    {
      try
      {
        Progress = 0;
        Busy = true;

        LogI ("ALoadCommand --> Link_Analysis_DownloadAll");

        _SessionService.AnalysisDownloadAll (false);
      }
      catch (Exception exc)
      {
        LogE ("EXC", exc);
      }
    }

    /// <summary>
    /// Raised on every selection change so that bindings on both derived properties re-read the
    /// count.
    /// </summary>
    private void AHandler (object s, NotifyCollectionChangedEventArgs e)
    {
      try
      {
        RaisePropertyChanged (() => SomethingSelected);
        RaisePropertyChanged (() => AnalysesSelectedCount);
      }
      catch (Exception exc)
      {
        LogE ("EXC", exc);
      }
    }

    private void MessageProgressMemory (MessageProgressMemory f)
    {
      try
      {
        // Progress messages of other types are ignored, so progress from unrelated operations does
        // not move this screen's bar.
        if (f.Type == e_ProgressType.Loading || f.Type == e_ProgressType.Memories)
        {
          Progress = f.Progress;
        }
      }
      catch (Exception exc)
      {
        LogE ("EXC", exc);
      }
    }

    /// <summary>
    /// Handles the end of the download started by ALoadCommand.
    /// </summary>
    private void AMessageRecordsDownloaded (MessageRecordsDownloaded g)
    {
      try
      {
        LogI ($"AMessageRecordsDownloaded : {_SessionService.AnaSrv?.MemorySlots?.Count} - {g.Success} - {!g.Record1}");

        // The list is refreshed only on success with Record1 false. Every other outcome shows an
        // error notice and leaves the collections untouched.
        if (g.Success && !g.Record1)
        {
          // UISafe runs the refresh through the base class, because the bound collections are
          // modified.
          UISafe (ARefresh);
        }
        else
        {
          _ = PromptDisplayOnMainThread (AlertMessage.ErrorNotice (LanguageManager.Instance[3313]));
        }
      }
      catch (Exception e)
      {
        LogE ("EXC", e);
        _ = PromptDisplayOnMainThread (new AlertMessage (LanguageManager.Instance[702], LanguageManager.Instance[61], LanguageManager.Instance[180], false));
      }
      finally {
        // Always reports loading at 100 and clears Busy. This happens even after an error, so the
        // screen is never left waiting.
        _Messenger.Publish (new MessageProgressMemory (this, e_ProgressType.Loading, 100));
        Busy = false;
        LogI ("Download completed!");
      }
    }

    private void MessageSessionStageChanged (MessageSessionStageChanged h)
    {
      try
      {
        LogI ("NUOVO STATO - " + h.Stage.ToString ());
        // Busy is false only in the Pinging stage. Every other stage marks the view busy.
        if (h != null && h.Stage == e_SessionStage.Pinging) Busy = false;
        else Busy = true;
      }
      catch (Exception e)
      {
        LogE ("EXC", e);
      }
    }

    /// <summary>
    /// Reuses the bulk import for one row. Setting MemorySelected makes the selection exactly this
    /// memory before ImportCommand runs.
    /// </summary>
    private async void AImportSingleCommand (MemorySlotLib memory)
    {
      try
      {
        LogI (string.Format ("Analysis_BluetoothDatabase_Import_Single Memory {0} - {1}", memory.Number, memory.DateAndTime));
        MemorySelected = memory;
        ImportCommand.Execute ();
      }
      catch (Exception ex)
      {
        LogE ("ACTION", ex);
        await PromptDisplayOnMainThread (AlertMessage.ErrorNotice (ex.Message));
      }
    }

    /// <summary>
    /// Imports every selected slot. It is async void, so the try/catch reports any failure and the
    /// finally block always clears Busy.
    /// </summary>
    private async void AImportCommand ()
    {
      try
      {
        Busy = true;
        Progress = 0;

        // Any token handed to an earlier import is cancelled, and this run gets its own.
        _cts.Cancel ();
        _cts = new CancellationTokenSource ();


        Progress = 0;

        // With nothing selected, a toast is shown and the method returns. The finally block still
        // resets Busy and progress.
        if (_memoriesSelected.Count <= 0)
        {
          _Dialog.PromptToast (LanguageManager.Instance[259]);
          return;
        }

        // Becomes false as soon as any customer or record is written. Only then does the method
        // close the screen or navigate away afterwards.
        var nothingSaved = true;

        // Snapshot of the selection, so later selection changes do not affect the loop.
        var memories = new List<MemorySlotLib> ();
        for (int i = 0; i < _memoriesSelected.Count; i++)
        {
          memories.Add (_memoriesSelected[i]);
        }

        LogI ($"AImportCommand --> foreach (var memory in amf) --> Groesse : {memories.Count}, {_SessionService.AnaSrv?.DataLoggerMode}");

        if (J1)
        {
          IEnumerable<TabCustomer> j1Customers;
          // Stored customers to match against come from the parameter when given. Otherwise they
          // are loaded from all memories, keeping only entries with a non-zero J1IdCliente.
          if (_importInfo?.AppJ1Clients == null)
          {
            var downloadedCustomers = (await _memoriesService.GetAllMemories ()).J1Customers ();
            j1Customers = downloadedCustomers.Where (c => c.J1IdCliente != 0);
          }
          else
          {
            j1Customers = _importInfo.AppJ1Clients;
          }

          // Every selected slot is cast to J1Record here. Its Customer is what the analyzer
          // service downloads in full, together with the cancellation token.
          var clis_i = memories.Select (m => (m as J1Record).Customer).ToList ();
          var importedCustomers = await _SessionService.AnaSrv.AnaJ1DownloadClientiFull (clis_i, _cts.Token);

          foreach (var customer in importedCustomers)
          {
            // A customer without a name is called the localized label plus its J1IdCliente, for
            // example label + " 42".
            if (string.IsNullOrWhiteSpace (customer.Name)) customer.Name = LanguageManager.Instance[262] + " " + customer.J1IdCliente.ToString ();

            LogI ($"AImportCommand --> foreach (var customer in importedCustomers) --> Analysis to import (id: {customer.Id} / name: {customer.Name} / sites: {customer.Sites.Count})");

            // On platforms other than Windows, each customer is confirmed first. Declining skips
            // that customer entirely.
            if (_UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows)
            {
              if (!await PromptDisplayOnMainThread (new AlertMessage (
                LanguageManager.Instance[2900],
                LanguageManager.Instance[3144] + " - " + customer.FriendlyName (true, false) + " ",
                LanguageManager.Instance[180],
                LanguageManager.Instance[3143],
                false
                ))) continue;
            }

            // Stays true unless an existing stored customer is updated in place. When true, the
            // customer is saved as new at the end of the loop.
            var insertRequired = true;

            if (customer.J1IdCliente > 0)
            {
              var dbPossibleCustomers = j1Customers.Where (it => it.J1IdCliente == customer.J1IdCliente).ToList ();
              // Among stored customers with the same J1IdCliente, the first after DateDes ordering
              // is the one that gets updated.
              var dbCustomer = dbPossibleCustomers.ToOrderedItems (null, e_AnalysisArchiveOrder.DateDes).FirstOrDefault ();
              if (dbCustomer != null)
              {
                // The user chooses whether to overwrite. Declining only logs the choice, and
                // insertRequired stays true, so the downloaded customer is still saved as a
                // separate new customer.
                if (await PromptDisplayOnMainThread (new AlertMessage (LanguageManager.Instance[2900], string.Format (LanguageManager.Instance[3513], ">" + customer.FriendlyName (true, false) + ">"), LanguageManager.Instance[957], LanguageManager.Instance[660], false)) == false)
                {
                  LogI ($"AImportCommand --> foreach (var customer in importedCustomers) --> dbCustomer != null - sovrascrittura rifiutata - customer.J1IdCliente: {customer.J1IdCliente}");
                }
                else
                {
                  insertRequired = false;
                  nothingSaved = false;
                  LogI ($"AImportCommand --> foreach (var customer in importedCustomers) --> dbCustomer != null - (dbCustomer.Id: {dbCustomer.Id} / customer.J1IdCliente: {customer.J1IdCliente})");

                  // The full stored customer with its children is loaded before the merge, so the
                  // nested matches below can see its sites.
                  dbCustomer = await _memoriesService.GetMemoryAndSamples (dbCustomer.Id.Value);
                  // ------------- T I P O
                  dbCustomer.UpdateFields (customer);

                  await _memoriesService.SaveCustomer (dbCustomer);

                  // ------------- T I P O

                  foreach (var site in customer.Sites) //TabSito
                  {
                    // Sites are matched by J1IdSito, interventions by J1IdIntervento and samples
                    // by J1IdAnalysis. A match is updated in place; a child with no match is
                    // inserted under the stored parent's id.
                    var dbSite = dbCustomer.Sites.FirstOrDefault (it => it.J1IdSito == site.J1IdSito);
                    if (dbSite != null)
                    {
                      // ------------- T I P O
                      dbSite.UpdateFields (site);

                      await _memoriesService.SaveSito (dbSite);

                      foreach (var int_i in site.Interventi) // TabInter
                      {
                        var dbInt = dbSite.Interventi.FirstOrDefault (it => it.J1IdIntervento == int_i.J1IdIntervento);
                        if (dbInt != null)
                        {
                          // ------------- T I P O
                          dbInt.UpdateFields (int_i.Notes);

                          await _memoriesService.SaveIntervento (dbInt);

                          foreach (var sample in int_i.Samples) //TabSample
                          {
                            var dbSample = dbInt.Samples.FirstOrDefault (it => it.J1IdAnalysis == sample.J1IdAnalysis);
                            if (dbSample != null)
                            {
                              // ------------- T I P O
                              dbSample.UpdateFields (sample.Notes);

                              await _memoriesService.SaveSample (dbSample);
                            }
                            else
                            {
                              // A new sample is attached to the stored intervention instead of a
                              // memory.
                              sample.MemoryId = null;
                              sample.InterventoId = dbInt.Id;
                              await _memoriesService.SaveSample (sample);
                            }
                          }
                        }
                        else
                        {
                          // Per qualsiasi motivo non troviamoi l'intervento, allora forziamo l'inserimento:
                          int_i.Site = dbSite.Id.Value;
                          // The intervention is saved with its samples under the matched site.
                          await _memoriesService.SaveIntervento (int_i, int_i.Samples);
                        }
                      }
                    }
                    else
                    {
                      // Per qualsiasi motivo non troviamo il sito, allora forziamo l'inserimento:
                      site.Customer = dbCustomer.Id.Value;
                      // The site is saved with its interventions under the matched customer.
                      await _memoriesService.SaveSito (site, site.Interventi);
                    }
                  }
                }
              }
            }
            else
            {
              // A customer with J1IdCliente of zero or less cannot be matched, so it is always
              // inserted.
              LogW ($"AImportCommand --> foreach (var customer in importedCustomers) --> cliente non trovato in memorie - J1IdCliente: {customer.J1IdCliente} --> forzo salvataggio");
            }

            if (!insertRequired) continue; // Ciò significa che 'dbCustomer != null'

            nothingSaved = false;

            LogI ($"AImportCommand --> foreach (var customer in importedCustomers) --> vado di seguito - forzo salvataggio - customer.J1IdCliente: {customer.J1IdCliente}");

            // Saves the customer together with its sites as a new entry.
            await _memoriesService.SaveCustomer (customer, customer.Sites);
          }
        }
        else
        {
          var count = 0;
          // Here every selected slot is cast to Record, and each becomes a new customer.
          foreach (var memory in memories.Cast<Record> ())
          {
            nothingSaved = false;

            LogI (string.Format ("AImportCommand --> foreach (var memory in memories.Cast<Record> ()) " + "- Memory to import {0} [{1}/{2}] -> {3} - {4} - {5}", memory.Number, count++, memories.Count, _SessionService.AnaSrv?.DataLoggerMode, memory, memory.AnalysesCountWithoutAverage));
            // count was incremented in the log call above, so progress reaches 100 on the last
            // memory. For example, with three memories it goes 33, 66, 100 through integer
            // division.
            Progress = 100 * count / memories.Count;

            string client = memory.Client;
            // A record without a client name is called the localized label plus its memory number.
            if (string.IsNullOrWhiteSpace (client)) client = LanguageManager.Instance[262] + " " + memory.Number.ToString ();

            // The client and burner addresses are formatted with the same HexUtils.AddressToMemory
            // call that the search uses.
            TabCustomer newCustomer = await _memoriesService.AddNewRecord (_SessionService.AnaSrv.Family, _SessionService.PairedDevice.Model, _SessionService.PairedDevice.Serial, "", client, "", HexUtils.AddressToMemory (memory.ClientAddr1, memory.ClientAddr2, memory.ClientAddr3), memory.ClientTel, "", memory.Burner, HexUtils.AddressToMemory (memory.BurnerAddr1, memory.BurnerAddr2, memory.BurnerAddr3), memory.BurnerTel, "", memory.Operator, "", "", "", null, memory, AnalyzerDataProvider.AnalyzerData, null, _SessionService?.AnaSrv?.Sensors);

            LogI ($"AImportCommand --> foreach (var memory in memories.Cast<Record> ()) - client (name: {client} / id: {newCustomer.Id})");
          }
        }

        // Records an analytics event with the number of memories processed. This happens even when
        // nothing was saved.
        if (memories.Count > 0)
        {
          string eventName = "Dragger Data Import Analysis Complete";
          Dictionary<string, string> properties = new Dictionary<string, string> ();

          properties.Add ("memoryCount", memories.Count.ToString ());

          AppCenterUtils.TrackEvent (eventName, properties);
        }

        if (!nothingSaved)
        {
          // On Windows the screen is closed as soon as something has been saved.
          if (_UtilInfo.RuntimePlatform == e_RuntimePlatform.Windows)
          {
            await NavigationService.Close (this, new CancellationToken ());
          }

          // When the screen was not opened from the archive, it navigates to the archive.
          // Otherwise, on other platforms, it closes the screen, so each platform closes it once.
          if (!(_importInfo?.FromArchive == true))
          {
            _ = NavigateTo<AnalysisArchiveViewModel> ();
          }
          else
          {
            if (_UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows)
            {
              _ = NavigationService.Close (this, new CancellationToken ());
            }
          }
        }
      }
      catch (Exception exc)
      {
        LogE ("ACTION", exc);

        _ = await PromptDisplayOnMainThread (AlertMessage.ErrorNotice (exc.Message));
      }
      finally
      {
        Busy = false;

        // Reports import progress as 100, whatever the outcome.
        _Messenger.Publish (new MessageProgressMemory (this, e_ProgressType.Memories, 100));

        LogI ("AnaSrv --> foreach (var memory in amf)");
      }
    }

    /// <summary>
    /// Opens the backup list. Failures are logged and shown as an error notice.
    /// </summary>
    private async void ABackupRestoreCommand ()
    {
      try
      {
        LogI ("ABackupRestoreCommand --> NavigateTo - BackupListViewModel");
        await NavigateTo<BackupListViewModel> ();
      }
      catch (Exception e)
      {
        LogE ("EXC", e);
        await PromptDisplayOnMainThread (AlertMessage.ErrorNotice (e.Message));
      }
    }

    /// <summary>
    /// Refills both collections from the session's current slots after a download. A null list
    /// leaves them empty.
    /// </summary>
    private void ARefresh ()
    {
      // Clearing first means a repeated download message replaces the list rather than appending
      // to it. The search term is not re-applied here.
      _recs.Clear ();
      _allRecs.Clear ();

      if (_SessionService.AnaSrv.MemorySlots != null)
      {
        foreach (var slot in _SessionService.AnaSrv.MemorySlots)
        {
          LogI ("Slot -> " + $"{slot}");
          _recs.Add (slot);
          _allRecs.Add (slot);
        }
      }
    }

    #endregion
  }
}
