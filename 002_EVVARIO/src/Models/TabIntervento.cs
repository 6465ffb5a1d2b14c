/*
 * Maps one row of the SQLite table "intervento". Columns carry the date, operator, raw fuel bytes,
 * logger mode, altitude and humidity. The [Ignore] members exist only in memory and build UI text
 * from those columns and from the Samples list, which starts empty and is not stored. Progress and
 * ProgressVisible raise PropertyChanged for data binding. FakeForAddNew turns the labels into an
 * add-new placeholder text.
 */
namespace EVVARIO.Models
{
    using AASW08_Lib.Core.Data.Analyzer;
    using SQLite;
    using MITEVEX.J1Comm.Data;
    using mitevex.j1grpc;
    using MITEVEX.Lang;
    using MITEVEX.Lang.Core;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using MITEVEX.Utility.Core;

    [Table("intervento")]
    public class TabIntervento : INotifyPropertyChanged
    {
        /// <summary>
        /// Nullable, so an instance can exist without a key value.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public uint? Id { get; set; }

        [Column("sito")]
        public uint Site { get; set; }

        [Column("dataora")]
        public DateTime Date { get; set; }
        [Ignore]
        public string DateFormatted { get { return DateTimeUtils.ToDateTimeString(Date, LanguageManager.Instance.Culture.Name); } }
        [Ignore]
        public string DateOnlyFormatted { get { return DateTimeUtils.ToDateString(Date, LanguageManager.Instance.Culture.Name, default, true); } }
        /// <summary>
        /// Takes the localized date-time text and strips spaces and colons, so text shaped like
        /// "d/m/y hh:mm" becomes "d/m/yhhmm"; any slashes remain.
        /// </summary>
        [Ignore]
        public string DateFormattedForSharing { get { return DateTimeUtils.ToDateTimeString(Date, LanguageManager.Instance.Culture.Name).Replace(" ", "").Replace(":", ""); } }

        [Column("nomeoperatore")]
        [MaxLength(40)]
        public string Operator { get; set; }
        /// <summary>
        /// Null or blank gives an empty string; otherwise the name is prefixed with " - " so it can
        /// be appended to another label.
        /// </summary>
        [Ignore]
        public string OperatorUI { get { return (String.IsNullOrWhiteSpace(Operator) ? "" : $" - {Operator}"); } }

        [Column("combustibile")]
        public byte[] FuelRaw { get; set; }
        /// <summary>
        /// A null or empty FuelRaw gives an empty string, and any exception while J1Fuel parses the
        /// bytes gives "?".
        /// </summary>
        public string FuelName()
        {
            try
            {
                if (FuelRaw != null && FuelRaw.Length != 0)
                    return new J1Fuel(FuelRaw).Name;
                return "";
            }
            catch
            {
                return $"?";
            }
        }

        [Column("modalita")]
        public DataloggerMode DataloggerMode { get; set; }

        [Column("altitude")]
        public double Altitude { get; set; }

        [Column("altitudemu")]
        public int AltitudeMU { get; set; }

        [Ignore]
        public string InterAltitude
        {
            // The double altitude is narrowed to float and AltitudeMU to byte before conversion,
            // and the unit label follows after a space.
            get { return $"{DataStructsFunctions.UnitConv_Altitude((float)Altitude, (byte)AltitudeMU)} " + $"{DataStructsFunctions.AltitudeUnitS((byte)AltitudeMU)}"; }
        }

        [Column("rhair")]
        public int RhAir { get; set; }

        [Column("note")]
        [MaxLength(40)]
        public string Notes { get; set; }

        public uint J1IdIntervento { get; set; }

        [Ignore]
        public List<TabSample> Samples { get; set; }
        /// <summary>
        /// Reads Samples directly, so setting Samples to null makes this throw.
        /// </summary>
        [Ignore]
        public int SamplesCount { get { return Samples.Count; } }
        /// <summary>
        /// Leaves out every sample whose Type Record.IsAverage reports as an average.
        /// </summary>
        [Ignore]
        public int SamplesCountWithoutAvg { get { return Samples.Count(uw => !Record.IsAverage(uw.Type)); } }
        [Ignore]
        public string SamplesCountUI { get { return $" {SamplesCount} {LanguageManager.Instance[LangIndex.SYS_SAMPLE]}"; } }
        [Ignore]
        public string SamplesCountWithoutAvgUI { get { return $" {SamplesCountWithoutAvg} {LanguageManager.Instance[LangIndex.SYS_SAMPLE]}"; } }

        [Ignore]
        public bool IsChanged { get; set; }
        [Ignore]
        public mitevex.j1grpc.Intervento StillExists { get; internal set; }

        /// <summary>
        /// Only this assembly can set it. When true, TagUI, SWTagUI and SWTagWithoutAvgUI show the
        /// add-new text instead of the date or the counts.
        /// </summary>
        [Ignore]
        public bool FakeForAddNew { get; internal set; } = false;

        [Ignore]
        public string TagUI { get { return FakeForAddNew ? string.Format(LanguageManager.Instance[LangIndex.PTR_ADD_NEW_ITEM_FORMAT], LanguageManager.Instance[LangIndex.PTR_INTERVENTION]) : DateFormatted; } }//ritorno per il ContentView

        [Ignore]
        public string SWTagUI { get { return FakeForAddNew ? string.Format(LanguageManager.Instance[LangIndex.PTR_ADD_NEW_ITEM_FORMAT], LanguageManager.Instance[LangIndex.PTR_INTERVENTION]) : SamplesCount.ToString(); } }//ritorno per la tag giallo

        [Ignore]
        public string SWTagWithoutAvgUI { get { return FakeForAddNew ? string.Format(LanguageManager.Instance[LangIndex.PTR_ADD_NEW_ITEM_FORMAT], LanguageManager.Instance[LangIndex.PTR_INTERVENTION]) : SamplesCountWithoutAvg.ToString(); } }//ritorno per la tag giallo

        /// <summary>
        /// aggiornamento del progress e suo visualizzazione in automatico
        /// </summary>
        [Ignore]
        public int Progress
        {
            get { return _progress; }
            set
            {
                // A value equal to the stored one does nothing. For example, the progress is at 40
                // and 150 arrives, which hides it but leaves 40 stored; a later 40 then matches
                // and the progress stays hidden.
                if (_progress != value)
                {
                    // 0 to 100 are stored and raise the event. The bar stays visible below 100, so
                    // 40 shows it and 100 hides it. Any value outside the range is discarded and
                    // only hides the bar.
                    if(value >=0 && value <= 100)
                    {
                        _progress = value;
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Progress))); ;
                        // The Progress notification is raised before the visibility changes, so
                        // listeners see the new value first.
                        ProgressVisible = value < 100;
                    }
                    else
                    {
                        ProgressVisible = false;
                    }
                }
            }
        }
        int _progress;

        /// <summary>
        /// visibilità del progress
        /// </summary>
        [Ignore]
        public bool ProgressVisible
        {
            get { return _progressVisible; }
            set
            {
                // The event fires only on a real change, so repeated hides raise nothing.
                if (_progressVisible != value)
                {
                    _progressVisible = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProgressVisible))); ;
                }
            }
        }
        bool _progressVisible;

        public void ProgressUpdate(int progress)
        {
            // Any exception thrown inside the setter, for example by a PropertyChanged handler, is
            // swallowed here.
            try
            {
                Progress = progress; //se minore di 0 o maggiore di 100 il set non viene effettuato
            }
            catch { }
        }


        //----------------------------
        //INotifyPropertyChanged
        //----------------------------
        public event PropertyChangedEventHandler PropertyChanged;

        public TabIntervento()
        {
            // Starting with an empty list lets the counts and IsAde work on a fresh instance.
            Samples = new List<TabSample>();
        }

        /// <summary>
        /// Determina se in questo intervento esiste almeno un campione di tipo ADE
        /// </summary>
        public bool IsAde
        {
            get
            {
                // False when Samples is empty.
                return this.Samples.Any(w => w.Type == AnalysisType.CombustionAde);
            }
        }

        /// <summary>
        /// Returns the localized SYS_INTERVENTO text, whatever the field values.
        /// </summary>
        public override string ToString()
        {
            return LanguageManager.Instance[LangIndex.SYS_INTERVENTO];
        }
    }
}
