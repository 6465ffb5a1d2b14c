/*
 * A SQLite-mapped row for one sample stored in a memory slot; it turns raw sample and calculation
 * bytes into analyzer-specific objects. Family picks the parser: for Analyzer1, Analyzer2 and
 * Analyzer3 the RawData and RawDataCalc setters build K0, K2 or K6 objects into SampleLib, and the
 * getters serialise them back with ToRawByte. For any other family the bytes are kept exactly as
 * given. Setting Family re-runs those setters, so bytes assigned before the family was known are
 * parsed once it is. QR samples keep their payload in QrRaw, and J1 samples keep theirs in the J1
 * properties.
 */
using System;
using System.Collections.Generic;
using AASW08_Lib.Core;
using AASW08_Lib.Core.Data;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using AASW08_Lib.Core.K0.Data.Analyzer;
using AASW08_Lib.Core.K2.Data.Analyzer;
using AASW08_Lib.Core.K6.Data.Analyzer;
using EVVARIO.Functions;
using SQLite;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using static AASW08_Lib.Core.Utils.Globalization;

namespace EVVARIO.Models
{
    public class MemorySlotSample
    {
        #region ListaVolatilePrintMeasures

        /// <summary>
        /// Held only in memory: it is reached through methods rather than a property, so SQLite
        /// does not map it to a column.
        /// </summary>
        private List<PrintMeasure> _volatPrintMeasure;
        public List<PrintMeasure> VolatilePrintMeasures() { return _volatPrintMeasure; }
        public void SetVolatileMeasures(List<PrintMeasure> meas) { _volatPrintMeasure = meas; }

        #endregion
    
        #region Standard

        /// <summary>
        /// Auto-incremented key that SQLite assigns when the row is inserted.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int? Id
        {
            get;
            set;
        }

        public int VersionDB { get; set; }

        private e_AnalyzerType _type;
        
        /// <summary>
        /// Id of the owning MemorySlot, which both constructors copy from parent.Id.
        /// </summary>
        [Indexed]
        public int? MemoryId { get; set; }
           
        private uint _number;

        public uint Number
        {
            get => _number;
            set => _number = value;
        }

        public string NumberForUI
        {
            // Type is null when no parsed sample exists and the family is not J1, and that null is
            // passed on as is.
            get => AuxiliaryMeasureTitle(Number, Type);
        }
        
        private DateTime _date;

        public DateTime Date
        {
            get => _date;
            set => _date = value;
        }
        
        public e_AnalyzerType Family
        {
            get => _type;
            set
            {
                _type = value;
                // If RawData was set while the family was unknown, the bytes sit in _raw and
                // SampleLib is null. Assigning the getter's value back parses them under the new
                // family.
                if (RawData != null && SampleLib == null)
                    RawData = RawData;
                
                // The same applies to calculation bytes, but only once SampleLib exists, because
                // the calculation setter writes into it.
                if (RawDataCalc != null && SampleLib != null && SampleLib.Calculation == null)
                    RawDataCalc = RawDataCalc;
            }
        }
        
        [Ignore]
        public string DateFormatted => DateTimeUtils.ToDateTimeString(Date, LanguageManager.Instance.Culture.Name, "dd/MM/yyyy HH:mm");

        [Ignore]
        public Sample SampleLib
        {
            get; 
            private set;
        }
      
        #region Sample
        
        private byte[] _raw;
        public byte[] RawData
        {
            get => SampleLib != null ? SampleLib.ToRawByte() : _raw;
            set
            {
                // Family must be set before this; otherwise the bytes fall to the default branch
                // and are stored unparsed in _raw.
                switch (Family)
                {
                    case e_AnalyzerType.Analyzer1:
                        SampleLib = new K0Sample(value);
                        break;
                    case e_AnalyzerType.Analyzer2:
                        SampleLib = new K2Sample(value);
                        break;
                    case e_AnalyzerType.Analyzer3:
                        SampleLib = new K6Sample(value);
                        break;
                    default:
                        SampleLib = null;
                        _raw = value;
                        break;
                }
            }
        }

        private byte[] _rawCalc;
        public byte[] RawDataCalc
        {
            get => SampleLib?.Calculation != null ? SampleLib.Calculation.ToRawByte() : _rawCalc;
            set
            {
                // For the three parsed families SampleLib must already exist, so RawData has to be
                // assigned first, as the first constructor does.
                switch (Family)
                {
                    case e_AnalyzerType.Analyzer1:
                        SampleLib.Calculation = new K0Calculation(value);
                        break;
                    case e_AnalyzerType.Analyzer2:
                        SampleLib.Calculation = new K2Calculation(value);
                        break;
                    case e_AnalyzerType.Analyzer3:
                        SampleLib.Calculation = new K6Calculation(value);
                        break;
                    default:
                        // Clears any parsed calculation so that the getter falls back to _rawCalc.
                        if (SampleLib != null)
                            SampleLib.Calculation = null;
                        _rawCalc = value;
                        break;
                }
            }
        }

        public byte VersionSample { get; set; }
        public byte VersionCalculation { get; set; }
        
        public bool IsQrSample { get; set; }
        public string QrRaw { get; set; }

        public string Notes { get; set; }

        #endregion
        
        #region Riferimenti su J1

        public mitevex.j1grpc.AnalysisType J1Type { get; set; }

        public mitevex.j1grpc.AnalysisType? Type
        {
            get
            {
                // J1 rows take their type from the stored J1Type, since their RawData goes through
                // the default branch and is never parsed into SampleLib.
                if (this._type == e_AnalyzerType.J1)
                    return J1Type;
                else
                    return SampleLib != null ? SampleLib.Type : (mitevex.j1grpc.AnalysisType?)null;
            } 
        }
        
        public string J1Report { get; set; }

        public uint J1IdAnalysis { get; set; }

        #endregion

        #endregion

        /// <summary>
        /// Excluded from the database mapping, so it is lost when the row is reloaded.
        /// </summary>
        [Ignore]
        public bool IsChanged { get; set; }

        public MemorySlotSample()
        {
            VersionDB = Constants.VERSION_DB_SCHEMA;
            _volatPrintMeasure = new List<PrintMeasure>();
            // Both versions start at 0; the first constructor overwrites VersionCalculation only
            // when a non-null calculation version is passed.
            this.VersionCalculation = this.VersionSample = 0;
        }

        public MemorySlotSample(MemorySlot parent, MemorySlotSampleLib sample, uint number, DateTime date, byte[] sampleRaw, byte sampleVersion, byte[] calculationRaw, byte? calculationVersion, string notes)
            : this()
        {
            // Family goes first so that the RawData and RawDataCalc setters below pick the parser
            // for the parent's family; RawData must also come before RawDataCalc.
            this.Family = parent.Family;
            this.MemoryId = parent.Id;
            this.Number = number;
            this.Date = date;
            this.RawData = sampleRaw;
            this.VersionSample = sampleVersion;
            this.RawDataCalc = calculationRaw;
            if (calculationVersion != null)
                this.VersionCalculation = calculationVersion.GetValueOrDefault();
            this.IsQrSample = false;
            this.QrRaw = null;

            this.Notes = notes;
            
            // The sample argument is used only when it is a J1Sample, to copy its type, analysis
            // id and report string.
            J1Sample j1 = sample as J1Sample;
            if (j1 != null)
            {
                this.J1Type = j1.Type;
                this.J1IdAnalysis = j1.IdTabAnalysis;
                this.J1Report = j1.J1ReportStringone;
            }
        }

        public MemorySlotSample(MemorySlot parent, uint number, DateTime date, string qrRaw, byte sampleVersion, string notes)
            : this()
        {
            // No raw bytes are assigned, so SampleLib stays null and Type is null unless the
            // family is J1.
            this.Family = parent.Family;
            this.MemoryId = parent.Id;
            this.Number = number;
            this.Date = date;
            this.IsQrSample = true;
            this.QrRaw = qrRaw;
            
            this.VersionSample = sampleVersion;
            
            this.Notes = notes;
        }
    }
}
