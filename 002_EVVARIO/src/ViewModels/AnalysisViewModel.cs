/*
 * Holds the state an analysis screen binds to: chart settings read from preferences, a concurrent
 * buffer of chart points, alarm and status texts, H2 values, and flags that decide which buttons
 * are shown or enabled. The constructor parses the stored chart config and chosen series and falls
 * back to new empty objects when parsing yields null. An exception there is logged rather than
 * rethrown. One of the Prepare overloads must run before any getter that dereferences _parameter.
 * Most button getters combine the session stage with _paused and the parameter's saved or finished
 * flags, and setters use SetProperty so bindings are notified only on real changes.
 */
using AASW08_Lib.Core;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using AASW08_Lib.Core.K2.Data.Analyzer;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Models.Charts;
using EVVARIO.Services;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MITEVEX.Lang.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using static AASW08_Lib.Core.Data.Analyzer.DataOutput;

namespace EVVARIO.ViewModels;

public partial class AnalysisViewModel : BaseContentViewModel<AnalysisViewModelParameter>
{
    #region private variables
    /// <summary>
    /// Prepare(parameter) stores whatever it receives, null included. The parameterless Prepare
    /// creates a default instance only when this is still null, so a value given earlier is kept.
    /// </summary>
    private AnalysisViewModelParameter _parameter;

    /// <summary>
    /// True means charts are shown. The stored preference holds the inverse, textual mode, so the
    /// constructor and the Charts setter both negate it.
    /// </summary>
    private bool _charts;

    private bool _chartsRealTimeEnabled;

    private ChartConfig _chartConfig;

    private ObservableCollection<ChartSeriesConfig> _chartLinesChoosen;

    private ObservableCollection<ChartSeriesConfig> _chartLinesAll;

    /// <summary>
    /// Concurrent queue of chart points. ChartBuffer hands out a ToArray copy, so readers never
    /// enumerate the live queue.
    /// </summary>
    private ConcurrentQueue<ChartPoint> _chartBuffer;

    private ChartPoint _chartBufferLast;

    private bool _pumpButtonBusy;

    private bool _paused;
    private bool _alarmed;

    private string _alarmDescription;

    private string _alarmTag;
    private ConcurrentDictionary<string, AlarmTriggered> _alarmsTriggered;
    private string _statusL1L2;

    private string _aZeroCleanIcon;

    private string _aZeroCleanTooltip;

    private string _h2TotalTime;

    private string _h2Stage;

    private string _h2Cycles;

    private string _h2PeriodicStartDateCountdown;

    private K2LibSessionManager.H2Steps _h2Step;

    private bool _backgroundTaskActive;

    private bool _forceAutozeroEnabled;

    private bool _sampleNotesSaving;

    private uint _lastRecordIndex = 65535u;

    private CancellationTokenSource _cancellation;

    private DateTime _lastUpdate;

    private uint _sampleCount;

    private Task _backgroundTask;

    private DataOutput _dataOutput;

    private e_DataLoggerSimplifiedState? _dataLoggerState;

    private uint _samplePeriodSeconds;

    private bool _autoZeroFailed;

    private bool _AnalysisStartPending;

    private string _dataLoggerStatistics;
    #endregion

    #region fields/logic
    /// <summary>
    /// True only when the session, its analyzer service and a FIND_MAX data logger mode all exist.
    /// A missing session or analyzer leaves mode null, which compares unequal, so the result is
    /// false.
    /// </summary>
    private bool IsUltraLightMode
    {
        get
        {
            EVVARIO.Services.ISessionService session = _SessionService;
            e_DataLoggerModesU? mode;
            if (session == null)
                mode = null;
            else
            {
                EVVARIO.Services.AnalyzerService analyzer = session.AnaSrv;
                mode = analyzer?.DataLoggerMode;
            }
            return mode == e_DataLoggerModesU.FIND_MAX;
        }
    }

    private readonly ObservableCollection<PrintMeasure> _measures = new();

    private bool _sampleNotesEnabled;

    private bool _printButtonBusy;
    #endregion

    public AnalysisViewModel(ILoggerFactory logP, IMvxNavigationService navigation, IUtilInfo util, IMvxMessenger messenger, IPrefService prefs, IUIDialog dialog, EVVARIO.Services.IVComService vcomService)
            : base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
    {
        DL("Creating analysis view model");
        try
        {
            HeaderText = LanguageManager.Instance[500, false];
            FooterVisibled = false;
            MultiPurposeHeaderIcon = "﬈";
            // The preference defaults to true (textual), so with nothing stored the screen starts
            // with charts off.
            _charts = !_Prefs.Get<Prefs.APP_ANALYSIS_TEXTUAL>(true);
            _chartsRealTimeEnabled = true;
            _paused = false;
            ObservableCollection<ChartSeriesConfig> loadedSeries;
            ObservableCollection<ChartSeriesConfig> series;
            // An empty string is passed as the default when nothing is stored. A null parse result
            // is replaced so ChartConfig is an object afterwards, unless an earlier step threw.
            _chartConfig = Prefs.APP_CHART_CONFIG.ConfigFromString(_Prefs.Get<Prefs.APP_CHART_CONFIG>(""));
            if (_chartConfig == null)
                _chartConfig = new ChartConfig();
            // Same fallback for the chosen series: a null parse gives an empty collection instead
            // of a null ChartLinesChoosen.
            loadedSeries = Prefs.APP_CHART_SERIES.SeriesFromString(_Prefs.Get<Prefs.APP_CHART_SERIES>(""));
            if (loadedSeries == null)
                series = new ObservableCollection<ChartSeriesConfig>();
            else
                series = loadedSeries;
            _chartLinesChoosen = series;
            _chartBuffer = new ConcurrentQueue<ChartPoint>();
            _alarmsTriggered = new ConcurrentDictionary<string, AlarmTriggered>();
            // Set through the property so bindings start from an empty string rather than null.
            DataLoggerStatistics = "";
        }
        catch (Exception ex)
        {
            // Construction continues after a failure, and any field after the failing step keeps
            // its default, possibly null.
            DL_E($"{nameof(AnalysisViewModel)} error while initializing", ex);
        }
    }

    public override void Prepare()
    {
        if (_parameter == null)
        {
            DL("Prepare called without data. Assume single analysis mode");
            _parameter = new AnalysisViewModelParameter();
        }
    }

    public override void Prepare(AnalysisViewModelParameter parameter)
    {
        // The null-conditionals only protect this log line, and a null parameter is still stored
        // below.
        I($"Prepare called with data for C{parameter?.Customer?.Id}, S{parameter?.Sito?.Id}");
        _parameter = parameter;
    }

    #region Properties
    public bool IsPc { get => _Prefs.Get<EVVARIO.Functions.Prefs.APP_DATALOGGER_PC>(false); }

    public bool H2Periodic => PrefProvider.Instance.H2Periodic(H2AnyKind);

    public bool H2DataLoggerPC
    {
        get
        {
            // True for any H2 kind that is not periodic, and false whenever H2AnyKind is false.
            return H2AnyKind && !H2Periodic;
        }
    }
    public H2PeriodicCalculator H2PeriodicCalc
    {
        get
        {
            // Each read parses the stored preference string again and returns the result of a new
            // Load call.
            return H2PeriodicCalculator.Load(_Prefs.Get<EVVARIO.Functions.Prefs.APP_H2_PERIODIC>(""), null);
        }
    }

    public bool Charts
    {
        get
        {
            return _charts;
        }
        set
        {
            // SetProperty returns true only when the value changes. Only then is the inverse
            // persisted and ShowChartsForAlarm, which derives from Charts, re-raised.
            if (SetProperty(ref _charts, value))
            {
                _Prefs?.Set<EVVARIO.Functions.Prefs.APP_ANALYSIS_TEXTUAL>(!_charts);
                RaisePropertyChanged(() => ShowChartsForAlarm);
            }
        }
    }
    /// <summary>
    /// Charts stay hidden while an alarm is active. The Alarmed setter also re-raises this
    /// property.
    /// </summary>
    public bool ShowChartsForAlarm => Charts && !Alarmed;

    public ObservableCollection<PrintMeasure> Measures => _measures;
    public bool PauseButtonVisible
    {
        get
        {
            // Visible only in the Snap stage and while not paused. A null session gives a null
            // stage, so the result is false.
            if (_SessionService?.Stage == e_SessionStage.Snap)
                return !_paused;
            return false;
        }
    }
    public bool StartButtonVisible
    {
        get
        {
            return !PrefProvider.Instance.H2Periodic(H2AnyKind);
        }
    }
    public bool ImportButtonEnabled
    {
        get
        {
            // In Snap, import is always allowed once the automatic analysis finished, and before
            // that only if the manual analysis was saved. Outside Snap it is false.
            if (_SessionService?.Stage == e_SessionStage.Snap)
            {
                if (!_parameter.AutomaticAnalysisFinished)
                    return _parameter.ManualAnalysisSaved;
                else
                    return true;
            }
            else
                return false;
        }
    }
    public string StartPauseAnalysisIcon
    {
        get
        {
            // Precedence is PC mode first, driven by CsvRealTime alone, then data logger analyses,
            // driven by the running state and ultra-light mode, then a fixed fallback.
            if (IsPc)
            {
                return _SessionService?.CsvRealTime == true ? "ëêðî" : "";
            }
            else if (BaseContentViewModel._SessionService.AnaSrv.AnalysisIsDataLogger)
            {
                if (_dataLoggerState == e_DataLoggerSimplifiedState.Running)
                    return IsUltraLightMode ? "ëêðî" : "";
                else
                    return "";
            }
            else
                return "";
        }
    }

    /// <summary>
    /// Same branching as the icon. For example, a running logger in FIND_MAX mode gets entry 204, a
    /// running logger in any other mode gets 203, and a logger not running gets 3287.
    /// </summary>
    public string StartPauseAnalysisText
    {
        get
        {
            if (IsPc)
            {
                return _SessionService?.CsvRealTime == true
                    ? LanguageManager.Instance[204, false]
                    : LanguageManager.Instance[3287, false];
            }
            else if (BaseContentViewModel._SessionService.AnaSrv.AnalysisIsDataLogger)
            {
                if (_dataLoggerState == e_DataLoggerSimplifiedState.Running)
                    return IsUltraLightMode ? LanguageManager.Instance[204, false] : LanguageManager.Instance[203, false];
                else
                    return LanguageManager.Instance[3287, false];
            }
            else
                return LanguageManager.Instance[3201, false];
        }
    }
    public string SampleNotesCommandText
    {
        get
        {
            return LanguageManager.Instance[3368, false];
        }
    }

    public string SampleNotesCurrent
    {
        get
        {
            if (!_parameter.ManualAnalysisSaved)
                return LanguageManager.Instance[1132, false];
            // If SampleNotes1Based is null, the null count concatenates as an empty string, so the
            // result is just "n.".
            return "n." + (_parameter.SampleNotes1Based?.Count);
        }
    }

    public bool SampleNotesSaving
    {
        get { return _sampleNotesSaving; }
        set { SetProperty(ref _sampleNotesSaving, value); }
    }

    public string SampleNotes
    {
        set
        {
            // Once the manual analysis is saved, the key is the current note count cast to uint.
            // Otherwise the key comes from Sample.GetAVGNumber(Family).
            if (_parameter.ManualAnalysisSaved)
                _parameter.SampleNotes1Based[(uint)_parameter.SampleNotes1Based.Count] = value;
            else
                _parameter.SampleNotes1Based[Sample.GetAVGNumber(Family)] = value;
        }
        get
        {
            // A null collection makes the comparison false, so both null and empty yield "".
            // Otherwise the value of the collection's last entry in enumeration order is returned.
            if (_parameter.SampleNotes1Based?.Count > 0)
            {
                return _parameter.SampleNotes1Based?.Last().Value;
            }
            return "";
        }
    }

    /// <summary>
    /// Notes are allowed only in Snap, after a manual save or a finished automatic analysis, and
    /// only while not paused.
    /// </summary>
    private bool SampleNotesAllowed()
    {
        if (_SessionService?.Stage == e_SessionStage.Snap)
        {
            if (_parameter.ManualAnalysisSaved)
                return !_paused;
            else
            if (_parameter.AutomaticAnalysisFinished)
                return !_paused;
            else
                return false;
        }
        else
            return false;
    }
    public bool SampleNotesEnabled
    {
        get
        {
            return _sampleNotesEnabled;
        }
        set
        {
            // Enabling refreshes the nav bar icon and text from SampleNotesCurrent before storing
            // the flag. Disabling leaves the nav bar as it was.
            if (value)
            {
                NavBarIcon = "ﱤ";
                NavBarText = LanguageManager.Instance[30, false] + ":" + SampleNotesCurrent +
                             "N." +
                             SampleNotesCommandText;
            }

            if (SetProperty(ref _sampleNotesEnabled, value))
            {
                RaisePropertyChanged(nameof(SampleNotesEnabled));
            }
        }
    }

    public int MaxLengthNotes
    {
        get { return 128; }
    }

    public string PumpButtonText
    {
        get
        {
            if (_SessionService?.PumpStatus == true)
                return LanguageManager.Instance[3129, false];
            return LanguageManager.Instance[3181, false];
        }
    }
    public bool PumpButtonEnabled
    {
        get
        {
            // Enabled only in Snap with at least one measure. A null Measures compares false.
            if (_SessionService?.Stage == e_SessionStage.Snap)
                return Measures?.Count > 0;
            else
                return false;
        }
    }
    public bool PumpButtonBusy
    {
        get => _pumpButtonBusy;
        set => SetProperty(ref _pumpButtonBusy, value, nameof(PumpButtonBusy));
    }

    public bool PrintButtonBusy
    {
        get { return _printButtonBusy; }
        set
        {
            _printButtonBusy = value;
        }
    }
    /// <summary>
    /// The base class must allow printing first. In Snap, data logger analyses wait for the
    /// automatic analysis to finish, and a busy print or a pause also disables printing.
    /// </summary>
    public override bool PrintSupportedByAna
    {
        get
        {

            if (base.PrintSupportedByAna)
            {
                if (BaseContentViewModel._SessionService.Stage == e_SessionStage.Snap)
                    if (BaseContentViewModel._SessionService.AnaSrv.AnalysisIsDataLogger && !_parameter.AutomaticAnalysisFinished)
                        return false;
                    else if (PrintButtonBusy)
                        return false;
                    else
                        return !_paused;
                else
                    return false;
            }

            return false;
        }
    }
    /// <summary>
    /// _chartLinesAll is not assigned in the constructor, so while it is null the comparison is
    /// false and the button stays disabled.
    /// </summary>
    public bool ChartButtonEnabled => ChartLinesAll?.Count > 0;
    public ChartConfig ChartConfig
    {
        get
        {
            return _chartConfig;
        }
    }
    public ObservableCollection<ChartSeriesConfig> ChartLinesChoosen
    {
        get
        {
            return _chartLinesChoosen;
        }
    }
    public ObservableCollection<ChartSeriesConfig> ChartLinesAll
    {
        get
        {
            return _chartLinesAll;
        }
    }
    public string CsvIcon
    {
        get
        {
            if (_SessionService?.CsvRealTime == true)
                return "󰮔";
            return "";
        }
    }

    public bool CsvOn => _SessionService?.CsvRealTime == true;

    public bool DataLoggerCsvOn
    {
        get
        {
            // CSV real-time must be on and the H2 kind must not be periodic.
            if (_SessionService?.CsvRealTime == true)
                return !PrefProvider.Instance.H2Periodic(H2AnyKind);
            return false;
        }
    }
    public bool ChartsRealTimeEnabled
    {
        get
        {
            return _chartsRealTimeEnabled;
        }
    }
    public string ChartsRealtimeIcon
    {
        get
        {
            if (!ChartsRealTimeEnabled)
                return "";
            else
                return "ﱤ";
        }
    }
    public string ChartsRealtimeTooltip
    {
        get
        {
            if (!ChartsRealTimeEnabled)
                return LanguageManager.Instance[202, false];
            else
                return LanguageManager.Instance[203, false];
        }
    }
    /// <summary>
    /// Returns a snapshot copy, so later enqueues do not change an array already handed out.
    /// </summary>
    public ChartPoint[] ChartBuffer => _chartBuffer.ToArray();
    public ChartPoint ChartBufferLast => _chartBufferLast;
    public int ChartRealTimeFrameMinutes
    {
        // Defaults to 1 minute when nothing is stored. The setter passes the value boxed as
        // object.
        get => _Prefs.Get<Prefs.APP_CHART_TIME_FRAME_MINUTES>(1);
        set => _Prefs.Set<Prefs.APP_CHART_TIME_FRAME_MINUTES>((object) value);
    }

    public bool Alarmed
    {
        get => _alarmed;
        // Notifies ShowChartsForAlarm only when the alarm state actually changes.
        set
        {
            if (SetProperty(ref _alarmed, value)) RaisePropertyChanged(() => ShowChartsForAlarm);
        }
    }

    public string AlarmDescription
    {
        get => _alarmDescription;
        set => SetProperty(ref _alarmDescription, value);
    }

    public string AlarmTag
    {
        get => _alarmTag;
        set => SetProperty(ref _alarmTag, value);
    }

    public string StatusL1L2
    {
        get => _statusL1L2;
        set => SetProperty(ref _statusL1L2, value);
    }
    public string AZeroCleanIcon
    {
        get => _aZeroCleanIcon;
        set => SetProperty(ref _aZeroCleanIcon, value);
    }
    public string AZeroCleanTooltip
    {
        get => _aZeroCleanTooltip;
        set => SetProperty(ref _aZeroCleanTooltip, value);
    }
    public string H2TotalTime
    {
        get => _h2TotalTime;
        set => SetProperty(ref _h2TotalTime, value);
    }
    public string H2Stage
    {
        get => _h2Stage;
        set => SetProperty(ref _h2Stage, value);
    }
    public string H2Cycles
    {
        get => _h2Cycles;
        set => SetProperty(ref _h2Cycles, value);
    }
    public string H2PeriodicStartDateCountdown
    {
        get => _h2PeriodicStartDateCountdown;
        set => SetProperty(ref _h2PeriodicStartDateCountdown, value);
    }
    public string DataLoggerStatistics
    {
        get => _dataLoggerStatistics;
        set => SetProperty(ref _dataLoggerStatistics, value);
    }
    public bool ForceAutozeroEnabled
    {
        get => _forceAutozeroEnabled;
        set => SetProperty(ref _forceAutozeroEnabled, value);
    }
    #endregion Properties
    #region Commands
    /// <summary>
    /// Each read builds a new command. Both view commands go through the Charts setter, so the
    /// choice is also persisted.
    /// </summary>
    public ICommand SetViewGraphCommand => new MvxCommand(() => Charts = true);

    public ICommand SetViewTextCommand => new MvxCommand(() => Charts = false);

    public ICommand ImportAnalysisCommand => new MvxAsyncCommand(TapToSaveAnalysis);

    public ICommand PrintCommand => new MvxCommand(TapsPrint);
    #endregion Commands
}
