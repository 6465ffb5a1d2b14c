/*
 * Stores one saved analysis session (customer, operator, boiler and analyzer details) as a SQLite
 * table row and turns it back into analyzer records and printable report data. Objects marked
 * Ignore (Record, Config5, Fuels, Sensors, the J1 analysis elements) are not columns themselves;
 * each is saved and restored through a byte-array or string property that serializes it according
 * to Family. Two device families are handled differently: J1 data is carried as protobuf messages,
 * while the K0, K2 and K6 families use fixed-size binary blocks. The print methods build report
 * data from the restored objects, and the progress properties raise PropertyChanged for UI
 * binding.
 */
namespace EVVARIO.Models
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using AASW08_Lib.Core.Data.Analyzer;
    using AASW08_Lib.Core.Data.Utils;
    using AASW08_Lib.Core.K0.Data.Analyzer;
    using AASW08_Lib.Core.K1.Data.Analyzer;
    using AASW08_Lib.Core.K2.Data.Analyzer;
    using AASW08_Lib.Core.K6.Data.Analyzer;
    using AASW08_Lib.Core.Report;
    using EVVARIO.Functions;
    using EVVARIO.Models.J1;
    using Google.Protobuf;
    using SQLite;
    using MITEVEX.Lang;
    using MITEVEX.Lang.Core;
    using MITEVEX.J1Comm.Data;
    using MITEVEX.J1Comm.Report;
    using MITEVEX.Utility.Core;

    [Table("MemorySlot")]
    public class TabCustomer : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the J1 analysis element list; it is filled by ToJ1Populate or
        /// J1AnalysisElementListRaw and passed to every report builder, which receive null when it
        /// was never set.
        /// </summary>
        private mitevex.j1grpc.AnalysisDataElements j1AnalysisElements;

        private bool progressVisible;

        private int progressCurr;

        /// <summary>
        /// Nullable auto-increment key, so a row that has not been inserted yet has no Id;
        /// FriendlyName and ToFileName then append an empty Id text.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public uint? Id { get; set; }

        /// <summary>
        /// Set to the current schema constant by the parameterless constructor;
        /// PrintGenerationChemist treats values below 3 as rows that only carry the old JSON report
        /// data.
        /// </summary>
        public int VersionDB { get; set; }

        public DateTime Date { get; set; }

        public e_AnalyzerType Family { get; set; }

        [MaxLength(48)]
        public string AnalyserModel { get; set; }

        [MaxLength(48)]
        public string AnalyserSN { get; set; }

        [MaxLength(48)]
        public string Operator { get; set; }

        [MaxLength(146)]
        public string OperatorAddress { get; set; }

        [MaxLength(48)]
        public string OperatorPhone { get; set; }

        [MaxLength(48)]
        public string OperatorEmail { get; set; }

        [MaxLength(48)]
        public string Name { get; set; }

        [Ignore]
        public string NameUI => !string.IsNullOrWhiteSpace(Name) ? Name : "";

        [MaxLength(40)]
        public string Contact { get; set; }

        [Ignore]
        public string ContactUI => !string.IsNullOrWhiteSpace(Contact) ? Contact : "";

        [MaxLength(12)]
        public string Zip { get; set; }

        [MaxLength(40)]
        public string City { get; set; }

        [MaxLength(40)]
        public string StateProvince { get; set; }

        [MaxLength(40)]
        public string Country { get; set; }

        [MaxLength(48)]
        public string Surname { get; set; }

        /// <summary>
        /// Blank for J1 rows, where only Name is shown; for other families a whitespace-only
        /// surname also shows as blank.
        /// </summary>
        [Ignore]
        public string SurnameUI => this.Family != e_AnalyzerType.J1 ? (!string.IsNullOrWhiteSpace(this.Surname) ? this.Surname : "") : "";

        [MaxLength(146)]
        public string Address { get; set; }

        /// <summary>
        /// Non-J1 addresses are passed through Utility.RowPad with 3, matching the three address
        /// lines that SplitAddress produces for device records.
        /// </summary>
        [Ignore]
        public string AddressPadded => this.Family != e_AnalyzerType.J1 ? Utility.RowPad(this.Address, 3) : this.Address;

        [MaxLength(48)]
        public string Phone { get; set; }

        [MaxLength(48)]
        public string Email { get; set; }

        [MaxLength(48)]
        public string SiteName { get; set; }

        [MaxLength(48)]
        public string Boiler { get; set; }

        [Ignore]
        public string BoilerUI => this.Family != e_AnalyzerType.J1 ? this.Boiler : "";

        [MaxLength(146)]
        public string BoilerAddress { get; set; }

        [MaxLength(48)]
        public string BoilerPhone { get; set; }

        public byte[] PhotoRaw { get; set; }

        [MaxLength(128)]
        public string Notes { get; set; }

        /// <summary>
        /// Falls back to a localized placeholder text when the notes are empty or whitespace.
        /// </summary>
        [Ignore]
        public string NotesUI => !string.IsNullOrWhiteSpace(this.Notes) ? this.Notes.Trim() : LanguageManager.Instance[277] + "";

        /// <summary>
        /// Keeps the notes on one line by replacing each newline with a space; null notes stay
        /// null.
        /// </summary>
        [Ignore]
        public string NotesComplete => this.Notes?.Replace(Environment.NewLine, " ");

        [Ignore]
        public string LabelName => LangConsts.Name;

        [Ignore]
        public string LabelSurname => LangConsts.Surname;

        /// <summary>
        /// Copies operator, client and burner details into a device record, splitting each address
        /// into three lines; the result is the inverse of the out flag of the last SplitAddress
        /// call, on the boiler address, because each call overwrites res. A null record returns
        /// false without changes.
        /// </summary>
        internal bool SetCustomerInfo(Record record, bool isFront)
        {
            if (record == null)
                return false;

            bool res;
            record.Operator = this.Operator;
            // isFront decides whether the surname or the name comes first in the combined client
            // field.
            record.Client = HexUtils.MapNameSurname(isFront, this.Name, this.Surname, out res);
            var addr = HexUtils.SplitAddress(this.Address, out res);
            record.ClientAddr1 = addr[0];
            record.ClientAddr2 = addr[1];
            record.ClientAddr3 = addr[2];
            record.ClientTel = this.Phone;
            record.Burner = this.Boiler;
            var addrB = HexUtils.SplitAddress(this.BoilerAddress, out res);
            record.BurnerAddr1 = addrB[0];
            record.BurnerAddr2 = addrB[1];
            record.BurnerAddr3 = addrB[2];
            record.BurnerTel = this.BoilerPhone;

            return !res;
        }

        /// <summary>
        /// Builds a device record ready to upload into slot destRecordNumber, or returns null for
        /// J1 data or, when checkCompatibility is true, for a stored record the target cannot
        /// accept.
        /// </summary>
        public MemorySlotLib ToKRecordForUpload(ushort destRecordNumber, e_AnalyzerType anaFamily,
            byte recordVersion, byte plantVersion, byte fuelCurrentIndex, bool surnameFirst, bool checkCompatibility)
        {
            // A row whose Family is still the default value takes the family of the target
            // analyzer instead.
            var family = this.Family != default(e_AnalyzerType) ? this.Family : anaFamily;
            if (family == e_AnalyzerType.J1)
                return null;

            // Works on a copy so the stored Record is not changed by the fuel index, number and
            // samples set below.
            Record res = (Record)this.Record?.Copy();
            if (res == null || !res.Compatible(anaFamily, recordVersion, plantVersion))
            {
                // With checkCompatibility false a missing or incompatible record is not rejected;
                // an empty record for the target family is built instead and only the customer
                // details carry over.
                if (checkCompatibility)
                    // compatibility failure
                    return null;

                switch (anaFamily)
                {
                    case e_AnalyzerType.K0:
                    case e_AnalyzerType.K2:
                    case e_AnalyzerType.K6:
                        res = Record.FromEmpty(anaFamily);
                        this.SetCustomerInfo(res, surnameFirst);
                        break;
                    default:
                        // Any other target family throws, so callers must only pass K0, K2 or K6
                        // here when a rebuild can happen.
                        throw new NotImplementedException(anaFamily + " NOT YET SUPPORTED");
                }
            }

            res.FuelIndex = fuelCurrentIndex;
            res.Number = destRecordNumber;
            // Samples are appended to any already in the copied record; a sample whose copy is not
            // a Sample is skipped.
            foreach (var item in this.Samples)
            {
                if (item.SampleLib?.Copy() is Sample s)
                    res.Samples.Add(s);
            }

            return res;
        }

        /// <summary>
        /// Fills the analyzer identity and J1 data for a J1 row; fuels and sensors are appended to
        /// the current lists, while the analysis element list is replaced with a new one.
        /// </summary>
        public void ToJ1Populate(string analyzerModel, string analyzerSerialNum,
            List<SensorLib> sensors, List<FuelLib> fuels, byte altitudeMU, IEnumerable<mitevex.j1grpc.AnalysisDataElement> analysesList)
        {
            this.AnalyserModel = analyzerModel;
            this.AnalyserSN = analyzerSerialNum;
            this.Fuels.AddRange(fuels);
            this.AltitudeUnit = altitudeMU;
            this.j1AnalysisElements = new mitevex.j1grpc.AnalysisDataElements();
            this.j1AnalysisElements.List.AddRange(analysesList);
            this.Sensors.AddRange(sensors);
        }

        /// <summary>
        /// Column that persists Record; the setter picks the record type from Family, so Family
        /// must already hold the right value when it runs, and unknown families leave Record null.
        /// </summary>
        public byte[] RawData
        {
            get => this.Record?.ToRawByte();
            set
            {
                switch (this.Family)
                {
                    case e_AnalyzerType.K0:
                        this.Record = new K0Record(value);
                        break;
                    case e_AnalyzerType.K2:
                        this.Record = new K2Record(value);
                        break;
                    case e_AnalyzerType.K6:
                        this.Record = new K6Record(value);
                        break;
                    case e_AnalyzerType.K1:
                        // A K1 blob cannot be loaded and throws here, unlike RawDataConfig5, which
                        // just leaves its object null for K1.
                        throw new NotImplementedException("K1 Record not implemented");
                    default:
                        this.Record = null;
                        break;
                }
            }
        }

        /// <summary>
        /// Column that persists Config5, chosen by Family like RawData; K1, J1 and any other family
        /// give a null configuration.
        /// </summary>
        public byte[] RawDataConfig5
        {
            get => this.Config5?.ToRawByte();
            set
            {
                switch (this.Family)
                {
                    case e_AnalyzerType.K0:
                        this.Config5 = new K0Configuration5(value);
                        break;
                    case e_AnalyzerType.K2:
                        this.Config5 = new K2Configuration5(value);
                        break;
                    case e_AnalyzerType.K6:
                        this.Config5 = new K6Configuration5(value);
                        break;
                    case e_AnalyzerType.K1:
                    default:
                        this.Config5 = null;
                        break;
                }
            }
        }
        /// <summary>
        /// Column that persists Fuels: J1 fuels as one protobuf Fuels message, other families as
        /// consecutive 256-byte blocks, and an empty list as null.
        /// </summary>
        public byte[] RawDataFuels
        {
            get
            {
                bool noNull = this.Fuels != null;
                if (noNull)
                    noNull = this.Fuels.Count > 0;
                if (noNull)
                {
                    if (this.Family == e_AnalyzerType.J1)
                    {
                        mitevex.j1grpc.Fuels fuels = new mitevex.j1grpc.Fuels();
                        // Each entry is cast to J1Fuel, so a J1 row is expected to hold only J1
                        // fuels.
                        fuels.List.AddRange(this.Fuels.Select(f => (f as MITEVEX.J1Comm.Data.J1Fuel).GrpcFuel));

                        return fuels.ToByteArray();
                    }
                    // One 256-byte block per fuel, e.g. three fuels give 768 bytes with fuel i
                    // starting at i * 256.
                    byte[] data = new byte[256 * this.Fuels.Count];
                    for (int i = 0; i < this.Fuels.Count; i++)
                        Array.Copy(this.Fuels[i].ToRawByte(), 0, data, i * 256, 256);
                    return data;
                }
                return null;
            }
            set
            {
                // The list is always replaced, so a null or empty value leaves an empty list
                // rather than null.
                this.Fuels = new List<FuelLib>();
                switch (this.Family)
                {
                    case e_AnalyzerType.J1:
                        {
                            if (value?.Length > 0)
                            {
                                var ff = mitevex.j1grpc.Fuels.Parser.ParseFrom(value);
                                this.Fuels.AddRange(ff.List.Select(f => new MITEVEX.J1Comm.Data.J1Fuel(f)));
                            }
                        }
                        break;
                    default:
                        // Integer division drops any trailing partial block, e.g. 700 bytes give
                        // two fuels and the last 188 bytes are ignored.
                        int fuelNum = (value?.Length ?? 0) / 256;
                        for (int i = 0; i < fuelNum; i++)
                        {
                            byte[] data = new byte[256];
                            Array.Copy(value, i * 256, data, 0, 256);
                            this.Fuels.Add(new Fuel(data));
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Report data kept from the older storage format, restored only through ReportDataJson.
        /// </summary>
        [Ignore]
        public ReportData PrintReportDataObsolete { get; private set; }

        /// <summary>
        /// Column holding the old report data as JSON; null when there is none, and a null value on
        /// set keeps the current object.
        /// </summary>
        public string ReportDataJson
        {
            // primitive dictionaries SOMETIMES do not support threads
            // while running database operation
            // dictionaries unserializable of custom objects are OK
            get
            {
                if (this.PrintReportDataObsolete == null)
                    return null;

                // The alarms dictionary is saved before SerializationInit and handed back to
                // SerializationPost afterwards, so the object is left as it was after serializing.
                ConcurrentDictionary<string, bool> oldDictionary = this.PrintReportDataObsolete.AlarmsVolatile;
                this.PrintReportDataObsolete.SerializationInit();

                var ret = Utility.SerializeObject(this.PrintReportDataObsolete, false, false);

                this.PrintReportDataObsolete.SerializationPost(oldDictionary);
                return ret;
            }
            set
            {
                if (value != null)
                    this.PrintReportDataObsolete = Utility.DeserializeObject<ReportData>(value);
            }
        }

        /// <summary>
        /// Column that persists Sensors: J1 sensors as one protobuf SwSensors message built from
        /// each sensor's own bytes, other families as consecutive 204-byte blocks, and an empty
        /// list as null.
        /// </summary>
        public byte[] RawDataSensors
        {
            get
            {
                bool noNull = this.Sensors != null;
                if (noNull)
                    noNull = this.Sensors.Count > 0;
                if (noNull)
                {
                    if (this.Family == e_AnalyzerType.J1)
                    {
                        mitevex.j1grpc.SwSensors ss = new mitevex.j1grpc.SwSensors();
                        foreach (var sensor in this.Sensors)
                            ss.List.Add(mitevex.j1grpc.DiaSensorElements.Parser.ParseFrom(sensor.ToRawByte()));

                        return ss.ToByteArray();
                    }
                    // One 204-byte block per sensor, e.g. two sensors give 408 bytes with sensor i
                    // at offset i * 204.
                    byte[] data = new byte[204 * this.Sensors.Count];
                    for (int i = 0; i < this.Sensors.Count; i++)
                        Array.Copy(this.Sensors[i].ToRawByte(), 0, data, i * 204, 204);
                    return data;
                }
                return null;
            }
            set
            {
                this.Sensors = new List<SensorLib>();
                switch (Family)
                {
                    case e_AnalyzerType.J1:
                        {
                            if (value?.Length > 0)
                            {
                                // Any parse failure is swallowed, so bad J1 data yields whatever
                                // sensors were added before the failure, possibly none.
                                try
                                {
                                    var ss = mitevex.j1grpc.SwSensors.Parser.ParseFrom(value);
                                    foreach (var anaSensor in ss.List)
                                        this.Sensors.Add(new MITEVEX.J1Comm.Data.J1Sensor(anaSensor.ToByteArray()));
                                }
                                catch { }
                            }
                        }
                        break;
                    default:
                        // As with fuels, a trailing partial block is ignored, e.g. 500 bytes give
                        // two sensors.
                        int sensorNum = (value?.Length ?? 0) / 204;
                        for (int i = 0; i < sensorNum; i++)
                        {
                            byte[] data = new byte[204];
                            Array.Copy(value, i * 204, data, 0, 204);
                            this.Sensors.Add(new Sensor(data));
                        }
                        break;
                }
            }
        }

        public byte AltitudeUnit { get; set; }

        public byte VersionRecord { get; set; }

        public byte VersionPlant { get; set; }

        public byte[] AnalysesList { get; set; }

        public ANALYSIS_AVAIL_ENUM AnalysesAvailable { get; set; }

        public uint J1IdCliente { get; set; }

        /// <summary>
        /// Column that persists the J1 analysis element list as a protobuf message; a null value on
        /// set keeps the current list.
        /// </summary>
        public byte[] J1AnalysisElementListRaw
        {
            get => this.j1AnalysisElements?.ToByteArray();
            set
            {
                if (value != null)
                    this.j1AnalysisElements = mitevex.j1grpc.AnalysisDataElements.Parser.ParseFrom(value);
            }
        }

        /// <summary>
        /// True for every family except J1; FriendlyName and ToFileName use it to choose their
        /// format.
        /// </summary>
        [Ignore]
        public bool ChemistFamily => this.Family != e_AnalyzerType.J1;

        [Ignore]
        public Record Record { get; private set; }

        [Ignore]
        public Configuration5 Config5 { get; private set; }

        [Ignore]
        public List<FuelLib> Fuels { get; private set; }

        [Ignore]
        public List<SensorLib> Sensors { get; private set; }

        [Ignore]
        public List<TabSample> Samples { get; set; }

        [Ignore]
        public List<TabSito> Sites { get; set; }

        [Ignore]
        public bool ProgressVisible
        {
            get => this.progressVisible;
            set
            {
                if (this.progressVisible != value)
                {
                    this.progressVisible = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ProgressVisible"));
                }
            }
        }

        /// <summary>
        /// Values outside 0 to 100 only hide the progress indicator and keep the previous value; a
        /// stored value below 100 shows it and 100 hides it, e.g. 40 shows it, 100 hides it, and
        /// 150 hides it with the value unchanged.
        /// </summary>
        [Ignore]
        public int Progress
        {
            get => this.progressCurr;
            set
            {
                // Setting the same value again does nothing, so no event is raised.
                if (this.progressCurr != value)
                {
                    if (value < 0 || value > 100)
                    {
                        this.ProgressVisible = false;
                        return;
                    }
                    this.progressCurr = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Progress"));
                    this.ProgressVisible = value < 100;
                }
            }
        }

        [Ignore]
        public string DateFormatted => DateTimeUtils.ToDateTimeString(this.Date, LanguageManager.Instance.Culture.Name);

        /// <summary>
        /// Order of name and surname follows the user preference at the moment the property is
        /// read.
        /// </summary>
        [Ignore]
        public string NameSurname => this._NameSurname(PrefProvider.Instance.SurnameFirst);

        private string _NameSurname(bool isFront) => this.FriendlyName(surnameFirstForChemist: isFront);

        /// <summary>
        /// False when Samples is null or holds no QR sample.
        /// </summary>
        [Ignore]
        public bool HasQrSample => this.Samples?.Where(s => s.IsQrSample)?.FirstOrDefault() != null;

        /// <summary>
        /// Starts every list empty so the Raw getters, print methods and counters can iterate
        /// without null checks on a new row.
        /// </summary>
        public TabCustomer()
        {
            this.Date = DateTime.Now;
            this.VersionDB = Constants.VERSION_DB_SCHEMA;
            this.Samples = new List<TabSample>();
            this.Sites = new List<TabSito>();
            this.Fuels = new List<FuelLib>();
            this.Sensors = new List<SensorLib>();
            this.ProgressVisible = false;
        }

        public TabCustomer(DateTime date)
            : this()
        {
            this.Date = date;
        }

        /// <summary>
        /// Creates a row from a device record and analyzer data; the date comes from the record, or
        /// the current time when there is none.
        /// </summary>
        public TabCustomer(e_AnalyzerType family, string model, string serialNum,
            string site, string name, string surname, string address, string phone, string email, string burner, string burnerAddress,
            string burnerPhone, string notes, string operatorName, string operatorAddress, string operatorPhone, string operatorEmail,
            byte[] analysisPhoto, Record record, AnalyzerData aData, List<SensorLib> sensors)
            : this(record?.Datetime ?? DateTime.Now)
        {
            this.Record = record;
            this.Family = family;
            this.AnalyserModel = model;
            this.AnalyserSN = serialNum;
            this.SiteName = site;
            this.Name = name;
            this.Surname = surname;
            this.Address = address;
            this.Phone = phone;
            this.Email = email;
            this.Boiler = burner;
            this.BoilerAddress = burnerAddress;
            this.BoilerPhone = burnerPhone;
            this.Notes = notes;
            this.Operator = operatorName;
            this.OperatorAddress = operatorAddress;
            this.OperatorPhone = operatorPhone;
            this.OperatorEmail = operatorEmail;
            this.PhotoRaw = analysisPhoto;
            // Operator is assigned twice; when a record is given its operator wins over
            // operatorName.
            this.Operator = record != null ? record.Operator : operatorName;
            this.VersionRecord = record?.Version ?? 0;
            this.VersionPlant = record?.VersionPlant ?? 0;
            // Without analyzer data, or for a family other than K0, K2 or K6, fuels and sensors
            // stay the empty lists from the default constructor and Config5 stays null.
            if (aData != null)

                switch (family)
                {
                    case e_AnalyzerType.K0:
                    case e_AnalyzerType.K2:
                    case e_AnalyzerType.K6:
                        this.Fuels = new List<FuelLib>();
                        foreach (var item in aData.FuelsAll)
                            this.Fuels.Add((Fuel) item.Copy());
                        this.Config5 = aData.Configuration5.Copy();
                        this.AltitudeUnit = aData.Configuration4.AltitudeUnit;
                        this.AnalysesList = aData.Configuration6.AnalysisList;
                        this.Sensors = new List<SensorLib>();
                        // Sensors are copied only in this branch, and sensors must not be null
                        // whenever aData is given for these families.
                        foreach (var item in sensors)
                            this.Sensors.Add(item.Copy());
                        this.AnalysesAvailable = aData.Configuration2.Analysis;
                        break;
                }
        }

        /// <summary>
        /// Creates a customer-only row with the default family, so ToKRecordForUpload later takes
        /// the family of the target analyzer.
        /// </summary>
        public TabCustomer(string site, string name, string surname, string address,
            string phone, string email, string burner, string burnerAddress,
            string burnerPhone, string notes, string operatorName, string operatorAddress,
            string operatorPhone, string operatorEmail)
            : this(DateTime.Now)
        {
            this.Family = default(e_AnalyzerType);
            this.SiteName = site;
            this.Name = name;
            this.Surname = surname;
            this.Address = address;
            this.Phone = phone;
            this.Email = email;
            this.Boiler = burner;
            this.BoilerAddress = burnerAddress;
            this.BoilerPhone = burnerPhone;
            this.Notes = notes;
            this.Operator = operatorName;
            this.OperatorAddress = operatorAddress;
            this.OperatorPhone = operatorPhone;
            this.OperatorEmail = operatorEmail;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Wraps the Progress setter and swallows any exception from it or its change handlers.
        /// </summary>
        public void ProgressUpdate(int progress)
        {
            try
            {
                this.Progress = progress;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the report data for a non-J1 row: the stored old report for schema versions
        /// below 3, a single QR report when a QR sample exists and rm is a QrReportManager, and
        /// otherwise one report per built record.
        /// </summary>
        public List<ReportData> PrintGenerationChemist(ReportManager rm)
        {
            // The list may hold a single null entry when no old report data was stored.
            if (this.VersionDB < 3)
                return new List<ReportData>()
                    {this.PrintReportDataObsolete};

            List<ReportData> res = new List<ReportData>();
            bool multi = this.HasQrSample;

            if (multi)
            {
                if (rm is QrReportManager qrm)
                {
                    TabSample smpQr = this.Samples?.Where(s => s.IsQrSample)?.FirstOrDefault();
                    var rd = qrm.GetReportData(this.SiteName,
                              this.Name, this.Surname, this.Address,
                              this.Phone, this.Email, this.Boiler, this.BoilerAddress,
                              this.BoilerPhone, this.Operator, this.OperatorAddress,
                              this.OperatorPhone, this.OperatorEmail, smpQr.QrRaw);
                    res.Add(rd);
                    return res;
                }
            }

            // A row with a QR sample never falls through to the normal path, so with another
            // manager type it yields an empty list.
            if (multi)
                return res;

            // All four restored objects are needed to build reports; if any is missing the result
            // is empty.
            if (this.Record == null || this.Fuels == null || this.Sensors == null || this.Config5 == null)
                return res;

            List<MemorySlotLib> ls = new List<MemorySlotLib>();
            var r = (Record)this.Record.Copy();
            // For ADE rows each sample gets its own copy of the record and the loop stops at the
            // first averaged sample; otherwise all samples go into one record. E.g. ADE samples A,
            // B, average give two records with one sample each, while three normal samples give
            // one record with three.
            foreach (var item in this.Samples)
            {
                if (this.IsAde)
                {
                    if (Record.IsAverage(item.Type))
                        break;

                    r = (Record)this.Record.Copy();
                }

                var sa = item.SampleLib.Copy() as Sample;
                r.Samples.Add(sa);
                if (this.IsAde)
                    ls.Add(r);
            }

            if (!this.IsAde)
                ls.Add(r);

            FuelLib f;
            // The fuel is looked up from the last record built and used for every report; when it
            // is not found a warning is logged and f is still passed on.
            if (!FuelLib.FuelByNumber(r.FuelIndex, this.Fuels, out f))
                MITEVEX.Utility.Core.Logger.W($@"Fuel Not found for, analysis number: {
                    r?.Number}, and fuel index: {
                    r?.FuelIndex}", "TabCustomer");

            foreach (var item in ls)
            {
                var rd = rm?.GetReportData(item, this.AnalysesList, this.AnalyserModel,
                    this.AnalyserSN, this.Sensors, this.Config5, f, this.AltitudeUnit,
                    this.AnalysesAvailable, false, null, this.Notes, GetSamplesNotesDictionary(this.Samples),
                    this.j1AnalysisElements?.List);
                res.Add(rd);
            }

            return res;
        }

        /// <summary>
        /// Builds one J1 report for the chosen site, intervention and samples, using the remembered
        /// J1 country setting and the fuel stored in the intervention.
        /// </summary>
        public List<ReportData> PrintGenerationJ1(TabSito site, TabIntervento interSelected,
            List<TabSample> samples)
        {
            J1ReportManager rm = new J1ReportManager(PrefProvider.Instance.J1CountryLastRemember);
            var f = new MITEVEX.J1Comm.Data.J1Fuel(interSelected.FuelRaw);

            var j1r = this.GetJ1Record(site, interSelected, f, samples);
            var rd = rm?.GetReportData(j1r,
                this.AnalysesList,
                this.AnalyserModel, this.AnalyserSN, this.Sensors, null, f, this.AltitudeUnit,
                this.AnalysesAvailable, false, null, null, GetSamplesNotesDictionary(samples),
                this.j1AnalysisElements?.List);
            return new List<ReportData>() { rd};
        }

        /// <summary>
        /// Wraps the customer, site and intervention in a J1 record, linking the site to this
        /// customer's J1 id and the intervention to the site's J1 id.
        /// </summary>
        private MITEVEX.J1Comm.Data.J1Record GetJ1Record(
            TabSito site, TabIntervento inter, MITEVEX.J1Comm.Data.J1Fuel f, List<TabSample> ls)
        {
            var mRecord = new MITEVEX.J1Comm.Data.J1Record(1,
                this.ToCliente(), site.ToSito(this.J1IdCliente), inter.ToIntervento(site.J1IdSito));

            foreach (var item in ls)
            {
                // Samples without raw data are left out of the record.
                if (item.RawData == null)
                    continue;

                var sa = new MITEVEX.J1Comm.Data.J1Sample(item.Number, item.J1IdAnalysis, item.Date, (int)item.VersionSample,
                    item.J1Type, item.RawData, item.J1Report);
                mRecord.Samples.Add(sa);
            }

            return mRecord;
        }

        /// <summary>
        /// True when any sample is a combustion ADE analysis; Samples must not be null here.
        /// </summary>
        public bool IsAde => this.Samples.Any(it => it.Type == mitevex.j1grpc.AnalysisType.CombustionAde);

        /// <summary>
        /// Joins trimmed surname and name with the date and a .pdf extension; a space is always
        /// added before the date, e.g. surname S and name N give "S N  &lt;date&gt;.pdf" with two
        /// spaces, and both empty give " &lt;date&gt;.pdf".
        /// </summary>
        public string ShareTitle =>
            this.Surname?.Trim() + (string.IsNullOrWhiteSpace(this.Surname) ? "" : " ") +
            this.Name?.Trim() + (string.IsNullOrWhiteSpace(this.Name) ? "" : " ") + " " +
            DateTimeUtils.ToDateString(this.Date, LanguageManager.Instance.Culture.Name, omitDow: true) + ".pdf";

        [Ignore]
        public mitevex.j1grpc.Cliente StillExists { get; internal set; }

        /// <summary>
        /// Counts samples across all sites and their interventions, taking only interventions that
        /// are TabIntervento.
        /// </summary>
        [Ignore]
        public int J1SamplesCount => this.Sites.Sum(x => x.Interventi.OfType<TabIntervento>().Sum(x2 => x2.Samples.Count()));

        /// <summary>
        /// Counts sites, interventions and samples together, e.g. two sites each with one
        /// intervention of three samples give 2 + 2 + 6 = 10.
        /// </summary>
        [Ignore]
        public int J1ElementsCount
        {
            get
            {
                int ret = 0;
                foreach (var item in this.Sites)
                {
                    ret++;
                    foreach (var interv in item.Interventi)
                    {
                        ret++;
                        foreach (var elem in interv.Samples)
                            ret++;
                    }
                }
                return ret;
            }
        }

        public override string ToString()
        {
            return LanguageManager.Instance[180];
        }

        /// <summary>
        /// Non-J1 rows give "name, surname" or the reverse, trimmed, so a missing surname leaves a
        /// trailing comma, e.g. "N,"; J1 rows give the name, or a localized label plus the Id, with
        /// the contact in brackets when asked for and present.
        /// </summary>
        public string FriendlyName(bool addContactForJ1 = true, bool surnameFirstForChemist = false)
        {
            string ret;
            if (this.ChemistFamily)
            {
                var name = this.Name?.Trim() ?? "";
                var su = this.Surname?.Trim() ?? "";

                ret = surnameFirstForChemist ? su + ", " + name : name + ", " + su;
                ret = ret.Trim();
            }
            else
            {
                ret = this.Name?.Trim() ?? "";
                if (string.IsNullOrWhiteSpace(ret))
                {
                    ret += LanguageManager.Instance[262] + " " + this.Id.ToString();
                }

                if (addContactForJ1)
                    if (!string.IsNullOrWhiteSpace(this.Contact))
                        ret += " [" + this.Contact.Trim() + "]";
            }

            return ret;
        }

        /// <summary>
        /// Builds a sharing file name, appending " QR" when a QR sample exists, and passes the
        /// result through Utility.SafeFileName.
        /// </summary>
        public string ToFileName(TabSito sitoForJ1 = null, TabIntervento interventoForJ1 = null)
        {
            string fileName = "";
            if (this.ChemistFamily)
            {
                fileName = this.Name?.Trim() ?? "";
                if (string.IsNullOrWhiteSpace(fileName))
                {
                    fileName += LanguageManager.Instance[229];
                }

                var s2 = this.Surname?.Trim() ?? "";
                if (!string.IsNullOrWhiteSpace(s2))
                    fileName += " " + s2;
            }
            else
            {
                fileName = this.Name?.Trim() ?? "";
                if (string.IsNullOrWhiteSpace(fileName))
                {
                    // Unlike FriendlyName, no space is put between the localized label and the Id
                    // here.
                    fileName += LanguageManager.Instance[262] + this.Id.ToString();
                }
                if (!string.IsNullOrWhiteSpace(sitoForJ1?.Tag)) // not for coverage
                    fileName += " " + sitoForJ1.Tag; // not for coverage
                if (!string.IsNullOrWhiteSpace(interventoForJ1?.DateFormattedForSharing))
                    fileName += " " + interventoForJ1.DateFormattedForSharing;
            }
            if (this.HasQrSample)
                fileName += " QR";
            return Utility.SafeFileName(fileName);
        }

        /// <summary>
        /// Maps sample number to notes for sample-type entries with a positive number; for a
        /// repeated number the later sample's notes replace the earlier ones.
        /// </summary>
        private static Dictionary<uint, string> GetSamplesNotesDictionary(List<TabSample> Samples)
        {
            Dictionary<uint, string> notes = new Dictionary<uint, string>();
            if (Samples != null && Samples.Count > 0)
            {
                foreach (var item in Samples)
                {
                    if (!AASW08_Lib.Core.Data.Analyzer.Record.IsSample(item.Type))
                        continue;

                    if (item.Number <= 0)
                        continue;

                    notes[item.Number] = item.Notes;
                }
            }

            return notes;
        }
    }
}
