using System;
using System.Collections.Generic;
using System.ComponentModel;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using AASW08_Lib.Core.K0.Data.Analyzer;
using AASW08_Lib.Core.K2.Data.Analyzer;
using AASW08_Lib.Core.K6.Data.Analyzer;
using AASW08_Lib.Core.Utils;
using EVVARIO.Functions;
using SQLite;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.J1Comm.Data;

namespace EVVARIO.Models
{
    [SQLite.Table("MemorySlotSample")]
    public class TabSample : INotifyPropertyChanged
    {
        #region Properties

        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }

        /// <summary>
        /// Record version 
        /// </summary>
        public int VersionDB { get; set; }

        // riferimento ad un cliente in particolare
        [Indexed]
        public uint? MemoryId { get; set; }

        public uint? InterventoId { get; set; }

        public uint Number { get; set; }

        public string NumberForUI => Globalization.AuxiliaryMeasureTitle(Number, Type);

        public DateTime Date { get; set; }

        /// <summary>
        /// Viene utilizzato solo per creare la stringa da mettere nel titolo della pagina 'Samples'
        /// </summary>
        [Ignore]
        public string DateFormatted => DateTimeUtils.ToDateTimeString(Date, LanguageManager.Instance.Culture.Name);

        /// <summary>
        /// Viene utilizzato solo per creare la stringa da mettere nel titolo della pagina 'Samples'
        /// </summary>
        [Ignore]
        public string DateOnlyFormatted => DateTimeUtils.ToDateString(Date, LanguageManager.Instance.Culture.Name);

        // corrisponde a quella del modello di tabcustomer
        private e_AnalyzerType fam;
        public e_AnalyzerType Family
        {
            get => fam;
            set
            {
                fam = value;

                // se i dati grezzi sono stati assegnati prima della famiglia, vengono riconvertiti
                if (RawData != null && SampleLib == null)
                    RawData = RawData;

                if (RawDataCalc != null && SampleLib != null && SampleLib.Calculation == null)
                    RawDataCalc = RawDataCalc;
            }
        }

        /// <summary>
        /// Stampe "volatili" utilizzate per la stampa dell'analisi appena fatta,
        /// se vengono richiamate attraverso il libretto possono essere recuperate dalla memorysample
        /// La lista vitne utilizzata nei vari viewmodel per aggiornare la stampa successiva alle modifiche effettuate dopo l'invio al plc
        /// </summary>
        private List<PrintMeasure> _volatilePrintMeasures;

        public List<PrintMeasure> VolatilePrintMeasures()
        {
            return _volatilePrintMeasures;
        }

        [Ignore]
        public Sample SampleLib { get; private set; }

        private byte[] _rawSample;
        public byte[] RawData
        {
            get
            {
                // ritorna la libreria salvata per la sample, se non c'è la classe libreria ritorna la versione non convertita
                if (SampleLib != null)
                    return SampleLib.ToRawByte();

                return _rawSample;
            }
            set
            {
                switch (Family)
                {
                    case e_AnalyzerType.K0:
                        SampleLib = new K0Sample(value);
                        return;
                    case e_AnalyzerType.K2:
                        SampleLib = new K2Sample(value);
                        return;
                    case e_AnalyzerType.K6:
                        SampleLib = new K6Sample(value);
                        return;
                    default:
                        SampleLib = null;
                        break;
                }

                _rawSample = value;
            }
        }

        private byte[] _rawCalc;
        public byte[] RawDataCalc
        {
            get
            {
                var calc = SampleLib?.Calculation;

                if (calc == null) return _rawCalc;

                return SampleLib.Calculation.ToRawByte();
            }
            set
            {
                switch (Family)

                {
                    case e_AnalyzerType.K0:
                        SampleLib.Calculation = new K0Calculation(value);
                        return;
                    case e_AnalyzerType.K2:
                        SampleLib.Calculation = new K2Calculation(value);
                        return;
                    case e_AnalyzerType.K6:
                        SampleLib.Calculation = new K6Calculation(value);
                        return;
                    default:
                        if (SampleLib != null)
                            SampleLib.Calculation = null;

                        break;
                }

                _rawCalc = value;
            }
        }

        public byte VersionSample { get; set; }

        public byte VersionCalculation { get; set; }

        /// <summary>
        /// Utilizzato per suddividere le analisi ricavate dalla memoryslot da quelle ricavate dalla comunicazione con il QR
        /// </summary>
        public bool IsQrSample { get; set; }

        /// <summary>
        /// QR code da passare al Tab principale per la comunicazione
        /// </summary>
        public string QrRaw { get; set; }

        public string Notes { get; set; }

        #endregion


        #region J1

        /// <summary>
        /// Se J1, indica il tipo dell'analisi proveniente da J1
        /// </summary>
        public mitevex.j1grpc.AnalysisType J1Type { get; set; }

        /// <summary>
        /// Se J1, indica il report J1 dell'analisi
        /// </summary>
        public string J1Report { get; set; }

        /// <summary>
        /// Se J1, indica l' IdAnalisi dell'analisi J1
        /// </summary>
        public uint J1IdAnalysis { get; set; }

        /// <summary>
        /// Se J1, indica l' IdIntervento dell'analisi J1
        /// </summary>
        public uint J1IdIntervento { get; set; }


        /// <summary>
        /// Ritorna il tipo di analisi
        /// Se family j1, ritorna il tipo di analisi J1
        /// Altrimenti, se Sample è valorizzato, ritorna il tipo di analisi di sample
        /// </summary>
        public mitevex.j1grpc.AnalysisType? Type
        {
            get
            {
                switch (Family)
                {
                    case e_AnalyzerType.J1:
                        return J1Type;
                    default:
                        return SampleLib != null
                            ? SampleLib.Type
                            : (mitevex.j1grpc.AnalysisType?)null;
                }
            }
        }

        #endregion

        public TabSample()
        {
            VersionDB = Constants.VERSION_DB_SCHEMA;

            _volatilePrintMeasures = new List<PrintMeasure>();

            VersionCalculation = VersionSample = 0;

            Notes = string.Empty;
        }


        /// <summary>
        /// Analisi effettuata da SERVICE
        /// analisi fatta con memoryslot
        /// </summary>
        public TabSample(TabCustomer parent, MemorySlotSampleLib sample, uint number, DateTime date, byte[] sampleRaw,
            byte sampleVersion, byte[] calculationRaw, byte? calculationVersion, string notes) : this()
        {
            Family = parent.Family;

            // riferimento al cliente
            MemoryId = parent.Id;

            Number = number;

            Date = date;

            #region Used by memoryslot

            RawData = sampleRaw;

            // versione del sample, utile per il rifacimento del parsing se mai in futuro venisse modificato
            VersionSample = sampleVersion;

            // analisi effettuata
            RawDataCalc = calculationRaw;

            if (calculationVersion.HasValue)
                VersionCalculation = calculationVersion.GetValueOrDefault();

            #endregion

            #region QR

            IsQrSample = false;

            // per comunicazione QR
            QrRaw = null;

            #endregion

            Notes = notes;

            #region J1

            if (!(sample is J1Sample j1Sample))
                return;

            J1Type = j1Sample.Type;

            J1IdAnalysis = j1Sample.IdTabAnalysis;

            J1Report = j1Sample.J1ReportStringone;

            #endregion
        }

        /// <summary>
        /// Analisi effettuata da SERVICE 
        /// analisi fatta con qr
        /// </summary>
        public TabSample(TabCustomer parent, uint number, DateTime date, string qrRaw, byte sampleVersion, string notes) : this()
        {
            Family = parent.Family;

            // riferimento al cliente
            MemoryId = parent.Id;

            Number = number;

            Date = date;

            IsQrSample = true;

            #region Used by QR

            QrRaw = qrRaw;

            #endregion

            #region Used by qrlib from analyzer library

            VersionSample = sampleVersion;

            #endregion

            Notes = notes;
        }

        /// <summary>
        /// Utilizzato solo in fase di generazione sample
        /// </summary>
        /// <param name="meas"></param>
        public void SetVolatileMeasures(List<PrintMeasure> meas)
        {
            _volatilePrintMeasures = meas;
        }

        private int _progress;

        [Ignore]
        public int Progress
        {
            get => _progress;
            private set
            {
                // if no variation, okay to exit
                if (_progress == value)
                    return;

                if (value >= 0 && value <= 100)
                {
                    _progress = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Progress)));
                    ProgressVisible = value < 100;
                }
                else
                    ProgressVisible = false;
            }
        }

        private bool _progressVisible;

        [Ignore]
        public bool ProgressVisible
        {
            get => _progressVisible;
            set
            {
                if (_progressVisible == value)
                    return;

                _progressVisible = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProgressVisible)));
            }
        }

        public void ProgressUpdate(int progress)
        {
            try
            {
                Progress = progress;
            }
            catch
            {
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
