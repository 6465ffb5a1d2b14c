using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K2.Data.Analyzer;
using EVVARIO.Functions;
using EVVARIO.Services;
using Newtonsoft.Json;
using MITEVEX.Lang;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace EVVARIO.Models
{
    /// <summary>
    /// Holds the state of the H2 calculator for an App session making generator calcs
    /// </summary>  
    public class H2PeriodicCalculator : INotifyPropertyChanged
    {
        /// <summary>
        /// Returns true if the App State has changed since last calc load/save
        /// </summary>
        [JsonIgnore] // dont save this member
        public bool IsChanged
        {
            get => isChanged;
            private set {
                if(isChanged!=value) {
                    isChanged = value;
                    OnPropertyChanged();
                }
            }
        }
        private bool isChanged = false;

        /// <summary> The App Properties available to the Calculator View Model </summary>

        /// <summary>
        /// The available H2 input mode languages. Generated from the contents of K2DataStructs.InputModesLangs(),
        /// but that will be overwritten with the actual language stuff during class creation
        /// </summary> 
        [JsonIgnore]
        public List<EnumTrans<GAS_LINE_ENUM>> InputModes => inputModes;
        private readonly List<EnumTrans<GAS_LINE_ENUM>> inputModes = K2DataStructs.InputModesLangs();

        /// <summary>
        /// Is the Level2 node visible per the current inputMode specified?
        /// </summary>
        public bool L2Visible => InputMode == GAS_LINE_ENUM.NO_SAMPLE;

        /// <summary>
        /// Computed string of the line mode
        /// </summary>
        public string LineMode
        {
            get
            {
                switch(InputMode)
                {
                    case GAS_LINE_ENUM.LINE_2:
                    case GAS_LINE_ENUM.NO_SAMPLE: return AppTextControl.Txt_101;
                    case GAS_LINE_ENUM.LINE_1: return AppTextControl.Txt_100;
                    default: return "";
                }
            }
        }

        /// <summary>
        /// Computed property of total duration of a single duty cycle
        /// </summary>
        public ushort DutyCycleMinutes => (ushort)(
            AutoZeroMinutes                                                             // Z0
            + L1TestLengthMinutes                                                       // L1
            + ((InputMode == GAS_LINE_ENUM.NO_SAMPLE) ?                                 // ifL2
                ((L1L2Clean?CleanMinutes:0) + L2TestLengthMinutes)                      //  CL1 + L2
                : 0)                                                                    //  0
            + CleanMinutes                                                              // CL2
            + PauseMinutes                                                              // Z3
        );

        /// <summary>
        /// Friendly date time string of the duty cycle duration
        /// </summary>
        public string DutyCycleStats => DateTimeUtils.TimeSpanMinutesToString(DutyCycleMinutes);

        /// <summary>
        /// Computed property of total duration of running all cycles
        /// </summary>
        public string CyclesTotalDuration => DateTimeUtils.TimeSpanMinutesToString((double)DutyCycleMinutes * Cycles);


        /// <summary>Friendly name of the {AutoZeroMinutes} minimum length</summary>
        public ushort AutoZeroMinutesMin => 1;
        /// <summary>Friendly name of the {AutoZeroMinutes} maximum length</summary>
        public ushort AutoZeroMinutesMax => (ushort)System.Math.Min(10, ushort.MaxValue - (DutyCycleMinutes - AutoZeroMinutes));


        /// <summary>Friendly name of the {L1TestLengthMinutes} minimum length</summary>
        public ushort L1TestLengthMinutesMin => 1;
        /// <summary>Friendly name of the {L1TestLengthMinutes} maximum length</summary>
        public ushort L1TestLengthMinutesMax => (ushort)(ushort.MaxValue - (DutyCycleMinutes - L1TestLengthMinutes));


        /// <summary>Friendly name of the {L2TestLengthMinutes} minimum length</summary>
        public ushort L2TestLengthMinutesMin => 1;
        /// <summary>Friendly name of the {L2TestLengthMinutes} maximum length</summary>
        public ushort L2TestLengthMinutesMax => (ushort)(ushort.MaxValue - (DutyCycleMinutes - L2TestLengthMinutes));

        /// <summary>Friendly name of the {CleanMinutes} minimum length</summary>
        public ushort CleanMinutesMin => 0;
        /// <summary>Friendly name of the {CleanMinutes} maximum length</summary>
        public ushort CleanMinutesMax => (ushort)(ushort.MaxValue - (DutyCycleMinutes - CleanMinutes));


        /// <summary>Friendly name of the {PauseMinutes} minimum length</summary>
        public ushort PauseMinutesMin => 0;



        /// <summary>Friendly name of the {PauseMinutes} maximum length</summary>
        public ushort PauseMinutesMax => (ushort)(ushort.MaxValue - (DutyCycleMinutes - PauseMinutes));

        /// <summary>Friendly name of the {Cycles} minimum length</summary>
        public ushort CyclesMin => 1;
        /// <summary>Friendly name of the {Cycles} maximum length</summary>
        public ushort CyclesMax => ushort.MaxValue;

        /// <summary>Backing store for {AutoZeroMinutes}</summary>
        private ushort autoZeroMinutes;
        /// <summary>How long in minutes to wait for the gasflows to settle before starting the test</summary>
        public ushort AutoZeroMinutes
        {
            get => autoZeroMinutes;
            set
            {
                if(value < AutoZeroMinutesMin) value = AutoZeroMinutesMin;
                else if(value > AutoZeroMinutesMax) value = AutoZeroMinutesMax;

                if(autoZeroMinutes != value)
                {
                    autoZeroMinutes = value;
                    IsChanged = true;
                    OnPropertyChanged();
                    computeMST();
                }
            }
        }

        /// <summary>Backing store for {InputMode}</summary>
        private GAS_LINE_ENUM inputMode;
        /// <summary>Hydrogen Gas input mode selection</summary>
        public GAS_LINE_ENUM InputMode
        {
            get => inputMode;
            set {
                if (inputMode != value) {
                    inputMode = value;
                    IsChanged = true;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(L2Visible));
                    OnPropertyChanged(nameof(LineMode));
                    computeMST();
                }
            }
        }

        /// <summary>Backing store for {FrequencySec}</summary>
        private ushort frequencySec;
        /// <summary>
        /// Sets the how often (each xxx seconds) will a measurement be taken
        /// </summary>
        public ushort FrequencySec
        {
            get => frequencySec;
            set
            {
                if (frequencySec != value) {
                    frequencySec = value;
                    IsChanged = true;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(CSVFilesGeneratedStatistic));
                    OnPropertyChanged(nameof(CSVSamplesGeneratedStatistic));
                }
            }
        }

        /// <summary>Backing store for {L1TestLengthMinutes}</summary>
        private ushort l1TestLengthMinutes;
        /// <summary>Length of time in minutes a LEVEL 1 test should run before it moves on</summary>
        public ushort L1TestLengthMinutes
        {
            get => l1TestLengthMinutes;
            set
            {
                if(value < L1TestLengthMinutesMin) value = L1TestLengthMinutesMin;
                else if(value > L1TestLengthMinutesMax) value = L1TestLengthMinutesMax;

                if(l1TestLengthMinutes != value)
                {
                    l1TestLengthMinutes = value;
                    IsChanged = true;
                    OnPropertyChanged();
                    computeMST();
                }
            }
        }

        /// <summary>Backing store for {L1L2Clean}</summary>
        private bool l1L2Clean;
        /// <summary>Clean the system after a Level 1 Test?</summary>
        public bool L1L2Clean
        {
            get => l1L2Clean;
            set
            {
                if (l1L2Clean != value) {
                    l1L2Clean = value;
                    IsChanged = true;
                    OnPropertyChanged();
                    computeMST();
                }
            }
        }

        /// <summary>Backing store for {L2TestLengthMinutes}</summary>
        private ushort l2TestLengthMinutes;
        /// <summary>Length of time in minutes a LEVEL 2 test should run before it moves on</summary>
        public ushort L2TestLengthMinutes
        {
            get => l2TestLengthMinutes;
            set
            {
                if(value < L2TestLengthMinutesMin) value = L2TestLengthMinutesMin;
                else if(value > L2TestLengthMinutesMax) value = L2TestLengthMinutesMax;

                if(l2TestLengthMinutes != value)
                {
                    l2TestLengthMinutes = value;
                    IsChanged = true;
                    OnPropertyChanged();
                    computeMST();
                }
            }
        }

        /// <summary>Backing store for {CleanMinutes}</summary>
        private ushort cleanMinutes;
        /// <summary>Length of time in minutes a cleaning should run before it moves on</summary>
        public ushort CleanMinutes
        {
            get => cleanMinutes;
            set
            {
                if(value < CleanMinutesMin) value = CleanMinutesMin;
                else if(value > CleanMinutesMax) value = CleanMinutesMax;

                if(cleanMinutes != value)
                {
                    cleanMinutes = value;
                    IsChanged = true;
                    OnPropertyChanged();
                    computeMST();
                }
            }
        }

        /// <summary>Backing store for {PauseMinutes}</summary>
        private ushort pauseMinutes;
        /// <summary>Length of time in minutes a pause (like a zero purge test) is at the end of each duty cycle</summary>
        public ushort PauseMinutes
        {
            get => pauseMinutes;
            set
            {

                if(pauseMinutes != value)
                {
                    pauseMinutes = value;
                    IsChanged = true;
                    OnPropertyChanged();
                    computeMST();
                }
            }
        }

        /// <summary>Backing store for {Cycles}</summary>
        private ushort cycles;
        /// <summary>Number of duty cycles to run</summary>
        public ushort Cycles
        {
            get => cycles;
            set {
                if(value <= 0) value = 1;
                else if(value >= ushort.MaxValue) value = ushort.MaxValue;

                if(value != cycles) {
                    cycles = value;
                    IsChanged = true;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(CyclesTotalDuration));
                    OnPropertyChanged(nameof(CSVFilesGeneratedStatistic));
                    OnPropertyChanged(nameof(CSVSamplesGeneratedStatistic));
                }

            }
        }

        /// <summary>Backing store for {StartDate}</summary>
        private DateTime? startDate;
        /// <summary>Nullable DateTime for when a generator should start. Null means it should run (re)start as soon as possible</summary>
        public DateTime? StartDate
        {
            get => startDate;
            set
            {
                if(startDate != value)
                {
                    startDate = value;
                    IsChanged = true;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(StartDateEnabled));
                }
            }
        }
        /// <summary>Indicates if the {StartDate} is set</summary>
        [JsonIgnore]
        public bool StartDateEnabled
        {
            get => StartDate.HasValue;
            set
            {
                if(value) StartDate = DateTime.Now;
                else StartDate = null;
                OnPropertyChanged();
            }
        }

        /// <summary>Backing store for {CSVSamplesPerFile}</summary>
        private int csvSamplesPerFile;
        /// <summary>How many CSV samples should be placed in the CSV output file ?</summary>
        public int CSVSamplesPerFile
        {
            get => csvSamplesPerFile;
            set
            {
                if(value <= 1) value = 1;
                else if(value >= int.MaxValue) value = int.MaxValue;

                if(value != csvSamplesPerFile)
                {
                    csvSamplesPerFile = value;
                    IsChanged = true;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(CSVFilesGeneratedStatistic));
                }
            }
        }

        /// <summary>Backing store for {CSVSeparator}</summary>
        private string csvSeparator;
        /// <summary>Character to place between each output CVS reading</summary>
        public string CSVSeparator
        {
            get => csvSeparator;
            set
            {
                if(value != csvSeparator)
                {
                    csvSeparator = value;
                    IsChanged = true;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>How many csv files did we basically compute we might generate for all cycles</summary>
        public int CSVFilesGeneratedStatistic => 
            (CSVSamplesPerFile == 0) ? 0 : (int)System.Math.Ceiling((decimal)CSVSamplesGeneratedStatistic / CSVSamplesPerFile);

        /// <summary>How many csv samples will be generated based on the generator properties</summary>
        public int CSVSamplesGeneratedStatistic => 
            (FrequencySec == 0) ? 0 :
            Cycles * ((L1TestLengthMinutes + ((InputMode == GAS_LINE_ENUM.NO_SAMPLE) ? L2TestLengthMinutes : 0))) * 60 / (int)FrequencySec;

        /// <summary>First Constructor</summary>
        public H2PeriodicCalculator(ushort az, GAS_LINE_ENUM im, ushort fq,
            ushort l1tl, bool l1l2c, ushort l2tl, ushort cl, ushort p, ushort c,
            int spf, string cs)
        {
            isChanged = false;
            autoZeroMinutes = az;
            inputMode = im;
            frequencySec = fq;
            l1TestLengthMinutes = l1tl;
            l1L2Clean = l1l2c;
            l2TestLengthMinutes = l2tl;
            cleanMinutes = cl;
            pauseMinutes = p;
            cycles = c;
            csvSamplesPerFile = spf;
            csvSeparator = cs;
        }

        /// <summary> Loads a H2 Calc from default preferences, binds to the ViewModel </summary>
        public static H2PeriodicCalculator Load(string settings, PropertyChangedEventHandler propertyChanged)
        {
            H2PeriodicCalculator h2 = null;
            try {
                h2 = Utility.DeserializeObject<H2PeriodicCalculator>(settings);
            } catch (Exception ex) {
                Logger.E("T-Missing Startup H2 Periodics:"+settings, ex, nameof(H2PeriodicCalculator));
            }
            if (h2 == null) {
                h2 = new H2PeriodicCalculator(
                    1,
                    GAS_LINE_ENUM.NO_SAMPLE,
                    10,
                    5,
                    true,
                    5,
                    1,
                    10,
                    10,
                    PrefProvider.Instance.GeneralCSVSamplesPerFile,
                    PrefProvider.Instance.GeneralCSVSeparator
                    );
            }
            h2.PropertyChanged += propertyChanged;
            h2.IsChanged = false;

            return h2;
        }

        /// <summary>
        /// Saves the calc to the preferences file
        /// </summary>
        /// <param name="prefs">The service to push to</param>
        public void Save(IPrefService prefs)
        {
            prefs.Set<Prefs.APP_H2_PERIODIC>(Utility.SerializeObject(this));
            IsChanged = false;
        }

        /// <summary>
        /// Recalculates the readonly properties
        /// </summary>
        private void computeMST()
        {
            OnPropertyChanged(nameof(AutoZeroMinutesMin));
            OnPropertyChanged(nameof(AutoZeroMinutesMax));

            OnPropertyChanged(nameof(L1TestLengthMinutesMax));

            OnPropertyChanged(nameof(L2TestLengthMinutesMax));

            OnPropertyChanged(nameof(CleanMinutesMax));

            OnPropertyChanged(nameof(PauseMinutesMax));

            OnPropertyChanged(nameof(DutyCycleStats));
            OnPropertyChanged(nameof(DutyCycleMinutes));
            OnPropertyChanged(nameof(CyclesTotalDuration));

            OnPropertyChanged(nameof(CSVFilesGeneratedStatistic));
            OnPropertyChanged(nameof(CSVSamplesGeneratedStatistic));
        }

        #region INotifyPropertyChanged Support

        /// <summary>event hook</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Fire a property was changed
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string ud = "")
        {
            if (!string.IsNullOrWhiteSpace(ud)) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(ud)); }
        }
        #endregion
    }
}
