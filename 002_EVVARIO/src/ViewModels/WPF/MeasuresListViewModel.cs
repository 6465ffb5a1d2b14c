/*
 * An abstract view model for editing two ordered lists of measures (analyses and report entries)
 * and a Scontrino header, then saving them through the session service. Initialize reads the
 * header from the instrument when the session lacks it and keeps a working object in _Scontrino.
 * The bound Scontrino properties edit that object and compare it with the session's header to
 * decide whether IsChanged should be set. The add, move and delete commands edit LoadedMeasures
 * and LoadedMeasuresReport, and any change to either collection sets IsChanged. Save writes the
 * header only if it differs, sends both lists built by the derived class, and closes the view;
 * ViewDisappearing offers Save while IsChanged is set.
 */
#region Using Directives

using AASW08_Lib.Core.Data.Analyzer;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Services;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using SS = AASW08_Lib.Core.Data.Models;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

#endregion

namespace EVVARIO.ViewModels.WPF
{
  /// <summary>
  /// Derived classes supply the capacity limits, the lists the user picks from, and the conversion
  /// of the loaded lists into (byte, short) pairs for the analyzer configuration.
  /// </summary>
  public abstract class MeasuresListViewModel : BaseContentViewModel
  {
    #region Protected Fields

    /// <summary>
    /// Written directly only in the constructor; everywhere else the change state goes through the
    /// inherited IsChanged property.
    /// </summary>
    protected bool _IsChanged;
    protected ObservableCollection<object> _LoadedMeasures;
    protected ObservableCollection<object> _LoadedMeasuresReport;
    protected object _AvailableMeasureSelected;
    protected object _AvailableMeasureReportSelected;
    protected object _LoadedMeasureSelected;
    protected object _LoadedMeasureReportSelected;

    #endregion

    #region Private fields

    /// <summary>
    /// The working Scontrino header. It stays null until Initialize finds a session header, and
    /// while it is null every Scontrino getter returns "" and the setters leave nothing to edit.
    /// </summary>
    AASW08_Lib.Core.Data.Analyzer.Headers _Scontrino;
    bool _ScontrinoBusy;

    #endregion

    #region Constructors

    public MeasuresListViewModel(ILoggerFactory logP, IUtilInfo util, IMvxMessenger messenger, IPrefService prefs, IUIDialog dialog, IMvxNavigationService navigation, IVComService vcomService) : base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
    {
      _IsChanged = false;
      _LoadedMeasures = new ObservableCollection<object>();
      _LoadedMeasuresReport = new ObservableCollection<object>();

      // Both lists share one handler, so any Add, RemoveAt or Insert in either list marks the
      // screen as changed; only Save clears the flag again.
      this._LoadedMeasures.CollectionChanged += LoadedCollectionChanged;
      this._LoadedMeasuresReport.CollectionChanged += LoadedCollectionChanged;
    }

    #endregion

    #region Events

    /// <summary>
    /// The change kind is never inspected, so moving an item up and then back down still leaves
    /// IsChanged true.
    /// </summary>
    void LoadedCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      IsChanged = true;
    }

    #endregion

    #region Functions

    /// <summary>
    /// Checks whether the Scontrino in the ViewModel differs from the one read from the instrument and
    /// only then sets the IsChanged flag to true. 
    /// </summary>
    /// <returns>Whether the Scontrino in the ViewModel differs from the one read from the instrument.</returns>
    private bool ScontrinoCheckIfHasChanged()
    {
      // The check only ever sets IsChanged and never clears it, and it reports no change when
      // either header is missing.
      if (_Scontrino == null)
        return false;

      if (BaseContentViewModel._SessionService.AnaSrv?.ReportHeaders == null)
        return false;

      // J1 selects the comparison: when true, the FullHeader strings are compared; otherwise the
      // ToRawByte results are compared byte by byte.
      if (J1)
      {
        if (_Scontrino.FullHeader != BaseContentViewModel._SessionService.AnaSrv.ReportHeaders.FullHeader)
        {
          IsChanged = true;
          return true;
        }
      }
      else
      {
        if (!DataStructsFunctions.ByteArrayCompare(_Scontrino.ToRawByte(), BaseContentViewModel._SessionService.AnaSrv.ReportHeaders.ToRawByte()))
        {
          IsChanged = true;
          return true;
        }
      }

      return false;
    }

    #region MessageLogging

    /// <summary>
    /// CallerMemberName fills in the calling method, so MEAS_I("x") called from Save logs "Save: x"
    /// under this class's name.
    /// </summary>
    protected void MEAS_I(string message,
      [CallerMemberName] string caller = "MEAS_I")
      => Logger.I($"{caller}: {message}", nameof(MeasuresListViewModel));

    protected void MEAS_E(string message,
      Exception ex = null,
      [CallerMemberName] string caller = "MEAS_E")
      => Logger.E($"{caller}: {message}", ex, nameof(MeasuresListViewModel));

    #endregion MessageLogging

    #endregion

    #region Abstract properties

    /// <summary>
    /// AddMeasure silently ignores the selection once LoadedMeasures holds this many items; for
    /// example, with a limit of 8 and 8 loaded, nothing is added.
    /// </summary>
    public abstract int MaxSizeMeasures { get; }

    public abstract int MaxSizeReport { get; }

    public abstract List<object> AvailableMeasures { get; }

    public abstract List<object> AvailableMeasuresReport { get; }

    #endregion

    #region Protected Functions

    /// <summary>
    /// Called by Save to turn the current loaded lists into the AnalysesList and ReportsList of the
    /// configuration that is sent.
    /// </summary>
    protected abstract List<(byte, short)> GetAnalysesList();

    protected abstract List<(byte, short)> GetReportsList();

    #endregion

    #region Bindings

    #region Flags

    /// <summary>
    /// These flags follow the selection properties, which raise a notification for them only when
    /// SetProperty reports a real change.
    /// </summary>
    public bool AvailableMeasureIsSelected => AvailableMeasureSelected != null;

    public bool AvailableMeasureReportIsSelected => AvailableMeasureReportSelected != null;

    public bool LoadedMeasureIsSelected => LoadedMeasureSelected != null;

    public bool LoadedMeasureReportIsSelected => LoadedMeasureReportSelected != null;

    #endregion

    #region Collections

    public ObservableCollection<object> LoadedMeasures => _LoadedMeasures;

    public ObservableCollection<object> LoadedMeasuresReport => _LoadedMeasuresReport;

    #endregion

    #region Selected Measures

    public object AvailableMeasureSelected
    {
      get => _AvailableMeasureSelected;
      set
      {
        if (SetProperty(ref _AvailableMeasureSelected, value))
          RaisePropertyChanged(() => AvailableMeasureIsSelected);
      }
    }

    public object AvailableMeasureReportSelected
    {
      get => _AvailableMeasureReportSelected;
      set
      {
        if (SetProperty(ref _AvailableMeasureReportSelected, value))
          RaisePropertyChanged(() => AvailableMeasureReportIsSelected);
      }
    }

    public object LoadedMeasureSelected
    {
      get => _LoadedMeasureSelected;
      set
      {
        if (SetProperty(ref _LoadedMeasureSelected, value))
          RaisePropertyChanged(() => LoadedMeasureIsSelected);
      }
    }

    public object LoadedMeasureReportSelected
    {
      get => _LoadedMeasureReportSelected;
      set
      {
        if (SetProperty(ref _LoadedMeasureReportSelected, value))
          RaisePropertyChanged(() => LoadedMeasureReportIsSelected);
      }
    }

    #endregion

    #region Scontrino

    public bool ScontrinoBusy
    {
      get => _ScontrinoBusy;
      set => SetProperty(ref _ScontrinoBusy, value);
    }

    /// <summary>
    /// Exposed for binding only; none of the setters here shorten a value to this length.
    /// </summary>
    public int MaxLengthScontrino => 24;

    /// <summary>
    /// Used when J1 is true. The change check runs only when a working header exists, while the row
    /// setters below call it even when _Scontrino is null, where it returns false at once.
    /// </summary>
    public string ScontrinoFull
    {
      get => _Scontrino?.FullHeader ?? "";
      set
      {
        if (_Scontrino != null)
        {
          _Scontrino.FullHeader = value;
          ScontrinoCheckIfHasChanged();
        }
      }
    }

    public string Scontrino1
    {
      get => _Scontrino == null ? "" : _Scontrino.Row0;
      set
      {
        if (_Scontrino != null)
          _Scontrino.Row0 = value;
        ScontrinoCheckIfHasChanged();
      }
    }

    public string Scontrino2
    {
      get => _Scontrino == null ? "" : _Scontrino.Row1;
      set
      {
        if (_Scontrino != null)
          _Scontrino.Row1 = value;
        ScontrinoCheckIfHasChanged();
      }
    }

    public string Scontrino3
    {
      get => _Scontrino == null ? "" : _Scontrino.Row2;
      set
      {
        if (_Scontrino != null)
          _Scontrino.Row2 = value;
        ScontrinoCheckIfHasChanged();
      }
    }

    public string Scontrino4
    {
      get => _Scontrino == null ? "" : _Scontrino.Row3;
      set
      {
        if (_Scontrino != null)
          _Scontrino.Row3 = value;
        ScontrinoCheckIfHasChanged();
      }
    }

    public string Scontrino5
    {
      get => _Scontrino == null ? "" : _Scontrino.Row4;
      set
      {
        if (_Scontrino != null)
          _Scontrino.Row4 = value;
        ScontrinoCheckIfHasChanged();
      }
    }

    public string Scontrino6
    {
      get => _Scontrino == null ? "" : _Scontrino.Row5;
      set
      {
        if (_Scontrino != null)
          _Scontrino.Row5 = value;
        ScontrinoCheckIfHasChanged();
      }
    }

    #endregion

    #region Buttons

    /// <summary>
    /// Every read of a command property builds a new MvxCommand; Save takes no argument, so the
    /// false passed by ViewDisappearing is not used.
    /// </summary>
    public IMvxCommand SaveCommand => new MvxCommand(Save);

    /// <summary>
    /// Virtual so a derived screen can replace how items are added while keeping the other
    /// commands.
    /// </summary>
    public virtual IMvxCommand AddMeasureCommand => new MvxCommand(AddMeasure);

    public virtual IMvxCommand AddMeasureReportCommand => new MvxCommand(AddMeasureReport);

    public IMvxCommand MoveUpCommand => new MvxCommand(MoveUp);

    public IMvxCommand MoveUpReportCommand => new MvxCommand(MoveUpReport);

    public IMvxCommand MoveDownCommand => new MvxCommand(MoveDown);

    public IMvxCommand MoveDownReportCommand => new MvxCommand(MoveDownReport);

    public IMvxCommand DeleteCommand => new MvxCommand(Delete);

    public IMvxCommand DeleteReportCommand => new MvxCommand(DeleteReport);

    #endregion
    #endregion

    #region Implementation

    #region ViewModelLifecycle

    public override async Task Initialize()
    {
      try
      {
        // A missing session header triggers a read from the instrument, with ScontrinoBusy set for
        // the duration of the read.
        if (BaseContentViewModel._SessionService.AnaSrv.ReportHeaders == null)
        {
          MEAS_E("Requesting Scontrino head.");
          ScontrinoBusy = true;
          var read = await BaseContentViewModel._SessionService.ScontrinoHeaderRead();
          MEAS_E($"Received Scontrino (valid? {read} {BaseContentViewModel._SessionService.AnaSrv?.ReportHeaders?.FullHeader})");
        }

        // Checked again because the read can leave ReportHeaders null, in which case _Scontrino
        // stays null and the Scontrino fields show empty text.
        if (BaseContentViewModel._SessionService.AnaSrv?.ReportHeaders != null)
        {
          // Only the properties bound in the active layout are raised: ScontrinoFull when J1 is
          // true, otherwise the six row properties.
          if (J1)
          {
            _Scontrino = new AASW08_Lib.Core.Data.Analyzer.Headers(BaseContentViewModel._SessionService.AnaSrv.ReportHeaders.FullHeader);
            await RaisePropertyChanged(() => ScontrinoFull);
          }
          else
          {
            _Scontrino = BaseContentViewModel._SessionService.AnaSrv.ReportHeaders.Copy();
            await RaisePropertyChanged(() => Scontrino1);
            await RaisePropertyChanged(() => Scontrino2);
            await RaisePropertyChanged(() => Scontrino3);
            await RaisePropertyChanged(() => Scontrino4);
            await RaisePropertyChanged(() => Scontrino5);
            await RaisePropertyChanged(() => Scontrino6);
          }
        }
      }
      catch (Exception ex)
      {
        // A failure shows a toast and the screen keeps working; the finally block clears
        // ScontrinoBusy, and base.Initialize runs after either path.
        MEAS_E($"Trouble reading the Scontrino from the instrument!", ex);
        PromptToast(LanguageManager.Instance.Forgot3);
      }
      finally
      {
        ScontrinoBusy = false;
      }

      await base.Initialize();
    }


    /// <summary>
    /// async void, so every exception must be caught here; the save prompt appears only while
    /// IsChanged is set, and a confirmation runs Save.
    /// </summary>
    public override async void ViewDisappearing()
    {
      try
      {
        base.ViewDisappearing();
        if (IsChanged && await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance.AlertTitle, LanguageManager.Instance.Quit1, LanguageManager.Instance.Ok2, LanguageManager.Instance.UpdateLater, false)))
        {
          SaveCommand.Execute(false);
        }
      }
      catch (Exception ex)
      {
        Logger.E($"Trouble with the view!", ex);
      }
    }
    #endregion ViewModelLifecycle

    private async void Save()
    {
      try
      {
        // The header is written only when it differs from the session's copy; a failed write shows
        // a toast, but the lists are still saved and the view still closes.
        if (ScontrinoCheckIfHasChanged())
        {
          MEAS_I($"Writing the changed Scontrino head to the instrument.");
          if (!await BaseContentViewModel._SessionService.ScontrinoHeaderWrite(_Scontrino))
          {
            MEAS_E($"Flashing the Scontrino head on the instrument Failed!");
            PromptToast(LanguageManager.Instance.Forgot3);
          }
        }
        _Messenger.Publish(new MessageSettingsSaving(this, "VisibilityChanged"), false);
        // The configuration is built from the lists as they are at save time, through the derived
        // class's converters.
        await _SessionService.UpdateConfigurationMeasList(new SS.AnalyzerConfiguration()
        {
          AnalysesList = GetAnalysesList(),
          ReportsList = GetReportsList()
        });

        await NavigationService.Close(this);

      }
      catch (Exception ex)
      {
        // Any exception from the header write, the configuration update or the close shows an
        // error alert with the exception text; if the exception comes before Close, the view stays
        // open.
        await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance.SaveError, ex.Message, LanguageManager.Instance[180, false], false));
      }
      finally
      {
        // Cleared even after a failed save, so leaving the view afterwards does not prompt again.
        IsChanged = false;
      }
    }

    private void AddMeasure()
    {
      try
      {
        // Nothing prevents adding the same selected object twice; both entries then refer to one
        // object, and IndexOf in the move and delete methods finds the first one.
        if (AvailableMeasureSelected != null)
          if (LoadedMeasures.Count < MaxSizeMeasures)
            LoadedMeasures.Add(AvailableMeasureSelected);
      }
      catch (Exception ex)
      {
        Logger.E($"Trouble adding the new Analysis!", ex);
      }
    }

    private void AddMeasureReport()
    {
      try
      {
        if (AvailableMeasureReportSelected != null)
          if (LoadedMeasuresReport.Count < MaxSizeReport)
            LoadedMeasuresReport.Add(AvailableMeasureReportSelected);
      }
      catch (Exception ex)
      {
        Logger.E($"Trouble adding the new Report!", ex);
      }
    }

    private void MoveUp()
    {
      try
      {
        if (LoadedMeasureSelected == null)
          return;

        // Moving up swaps with the previous item: with [A, B, C] and C selected (index 2), C is
        // removed and inserted at 1, giving [A, C, B], and C is selected again.
        var index = LoadedMeasures.IndexOf(LoadedMeasureSelected);

        // An index of 0 means the item is already at the top, and -1 means the selection is not in
        // the list; both leave the list unchanged.
        if (index <= 0)
          return;

        var item = LoadedMeasures[index];
        LoadedMeasures.RemoveAt(index);
        LoadedMeasures.Insert(index - 1, item);

        LoadedMeasureSelected = item;
      }

      catch (Exception ex)
      {
        Logger.E($"Trouble moving up element {LoadedMeasureSelected}", ex);
      }
    }

    private void MoveUpReport()
    {
      try
      {
        if (LoadedMeasureReportSelected == null)
          return;

        // Same rule as MoveUp, applied to the report list and its own selection.
        var index = LoadedMeasuresReport.IndexOf(LoadedMeasureReportSelected);

        if (index <= 0)
          return;

        var item = LoadedMeasuresReport[index];
        LoadedMeasuresReport.RemoveAt(index);
        LoadedMeasuresReport.Insert(index - 1, item);

        LoadedMeasureReportSelected = item;
      }
      catch (Exception ex)
      {
        Logger.E($"Trouble moving up element {LoadedMeasureReportSelected}", ex);
      }
    }

    private void MoveDown()
    {
      try
      {
        if (LoadedMeasureSelected == null)
          return;

        var index = LoadedMeasures.IndexOf(LoadedMeasureSelected);
        if (index < 0)
          return;
        // The last item cannot move down: with [A, B, C], index 2 is not less than Count - 1 = 2;
        // selecting A instead gives [B, A, C].
        if (index >= LoadedMeasures.Count - 1)
          return;

        var item = LoadedMeasures[index];
        LoadedMeasures.RemoveAt(index);
        LoadedMeasures.Insert(index + 1, item);

        LoadedMeasureSelected = item;
      }
      catch (Exception ex)
      {
        Logger.E($"Trouble moving down element {LoadedMeasureSelected}", ex);
      }
    }

    private void MoveDownReport()
    {
      try
      {
        if (LoadedMeasureReportSelected == null)
          return;

        // Same bounds as MoveDown, applied to the report list.
        var index = LoadedMeasuresReport.IndexOf(LoadedMeasureReportSelected);
        if (index < 0)
          return;
        if (index >= LoadedMeasuresReport.Count - 1)
          return;

        var item = LoadedMeasuresReport[index];
        LoadedMeasuresReport.RemoveAt(index);
        LoadedMeasuresReport.Insert(index + 1, item);

        LoadedMeasureReportSelected = item;
      }
      catch (Exception ex)
      {
        Logger.E($"Trouble moving down element {LoadedMeasureReportSelected}", ex);
      }
    }

    private void Delete()
    {
      try
      {
        if (LoadedMeasureSelected == null)
          return;

        var index = LoadedMeasures.IndexOf(LoadedMeasureSelected);

        if (index < 0)
          return;

        // After the removal, the item that moved into the same index becomes selected, or the
        // previous one if the last item was removed: deleting C from [A, B, C] leaves Count 2, 2 <
        // 2 is false, so B is selected. If the list becomes empty, LoadedMeasureSelected keeps the
        // removed object.
        LoadedMeasures.RemoveAt(index);

        if (LoadedMeasures.Count > 0)
        {
          if (index < LoadedMeasures.Count)
            LoadedMeasureSelected = LoadedMeasures[index];
          else
            LoadedMeasureSelected = LoadedMeasures[index - 1];
        }

      }
      catch (Exception ex)
      {
        Logger.E($"Trouble deleting element {LoadedMeasureSelected}!!", ex);
      }
    }

    private void DeleteReport()
    {
      try
      {
        if (LoadedMeasureReportSelected == null)
          return;

        var index = LoadedMeasuresReport.IndexOf(LoadedMeasureReportSelected);
        if (index < 0)
          return;

        // The selection follows the same next-or-previous rule as Delete.
        LoadedMeasuresReport.RemoveAt(index);

        if (LoadedMeasuresReport.Count > 0)
        {
          if (index < LoadedMeasuresReport.Count)
            LoadedMeasureReportSelected = LoadedMeasuresReport[index];
          else
            LoadedMeasureReportSelected = LoadedMeasuresReport[index - 1];
        }

      }
      catch (Exception ex)
      {
        Logger.E($"Trouble deleting element {LoadedMeasureReportSelected}!!", ex);
      }
    }



    #endregion

  }
}
