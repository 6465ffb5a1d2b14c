/*
 * Stores one analyzer memory slot as a SQLite row: customer, operator and boiler details, plus
 * analyzer data kept as raw byte columns. The ignored RecordLib, Config5, Fuels and Sensors
 * objects are rebuilt from those bytes by the Raw* setters, which switch on Family, so Family must
 * already hold the right value when they run. The constructors fill a slot from a live record and
 * analyzer data. ToRecordForUpload turns the slot back into a record for the analyzer, and
 * PrintGeneration turns it into report data. Offline Xu (J1) slots are rebuilt through GenerateJ1
 * from dedicated J1 columns rather than from RawData.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Utils;
using AASW08_Lib.Core.K0.Data.Analyzer;
using AASW08_Lib.Core.K1.Data.Analyzer;
using AASW08_Lib.Core.K2.Data.Analyzer;
using AASW08_Lib.Core.K6.Data.Analyzer;
using AASW08_Lib.Core.Report;
using System.ComponentModel;
using Google.Protobuf;
using MITEVEX.Utility.Core;
using MITEVEX.Lang.Core;
using mitevex.j1grpc;
using Report = AASW08_Lib.Core.Report;
using Fuel = AASW08_Lib.Core.Data.Analyzer.Fuel;
using Sensor = AASW08_Lib.Core.Data.Analyzer.Sensor;
using MITEVEX.Lang;
using EVVARIO.Functions;

namespace EVVARIO.Models
{
    /// <summary>
    /// Persisted slot row that also raises PropertyChanged for the progress values a view binds to
    /// during long operations.
    /// </summary>
    public class MemorySlot : INotifyPropertyChanged
    {
        #region database
        /// <summary>
        /// Nullable, so a slot built in memory carries no id; AutoIncrement lets the database
        /// assign one on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }

        /// <summary>
        /// Set to Constants.VERSION_DB_SCHEMA by the constructor; PrintGeneration takes the legacy
        /// JSON report path when this is below 3.
        /// </summary>
        public int VersionDB { get; set; }  // database schema version
        public DateTime Date { get; set; }
        /// <summary>
        /// Drives every family switch: the Raw* setters, ToRecordForUpload, PrintGeneration and
        /// GenerateJ1 all branch on it.
        /// </summary>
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
        [MaxLength(48)]
        public string Surname { get; set; }
        [MaxLength(146)]
        public string Address { get; set; }
        public string AddressPadded { get { return Utility.RowPad(Address, 3); } }
        [MaxLength(48)]
        public string Phone { get; set; }
        [MaxLength(48)]
        public string Email { get; set; }
        [MaxLength(48)]
        public string SiteName { get; set; }
        [MaxLength(48)]
        public string Boiler { get; set; }
        [MaxLength(146)]
        public string BoilerAddress { get; set; }
        [MaxLength(48)]
        public string BoilerPhone { get; set; }
        public byte[] PhotoRaw { get; set; }
        [MaxLength(128)]
        public string Notes { get; set; }
        [Ignore]
        public string NotesComplete { get { return Notes?.Replace(Environment.NewLine, Constants.N_LINE_ALIGN); } }

        [Ignore]
        public string LabelName { get { return LangConsts.Name; } }
        [Ignore]
        public string LabelSurname { get { return LangConsts.Surname; } }
        #endregion

        #region methods

        /// <summary>
        /// Copies operator, client, address and boiler fields into the record's AnalyzerMeta view
        /// and, for J1 records, altitude and air humidity. A record that matches neither type is
        /// left unchanged and the method returns true. Because each helper call reassigns failed,
        /// the result reflects only the last call, the boiler address split.
        /// </summary>
        internal bool J1MapNameAddress(MemorySlotLib r, bool nameSurnameMapping)
        {
            bool failed = false;

            if (r is AnalyzerMeta am)
            {
                am.Operator = Operator; // maps it both for MemorySlot.Operator and rec.Operator

                // The flag chooses the name/surname order; callers pass their surnameFirst
                // preference here.
                am.Client = HexUtils.MapNameSurname(nameSurnameMapping, Name, Surname, out failed);

                // Elements 0 to 2 are read, so the split is expected to yield three address lines.
                string[] addr = HexUtils.SplitAddress(Address, out failed);
                am.ClientAddr1 = addr[0];
                am.ClientAddr2 = addr[1];
                am.ClientAddr3 = addr[2];
                am.ClientTel = Phone;

                am.Burner = Boiler;

                string[] baddr = HexUtils.SplitAddress(BoilerAddress, out failed);
                am.BurnerAddr1 = baddr[0];
                am.BurnerAddr2 = baddr[1];
                am.BurnerAddr3 = baddr[2];
                am.BurnerTel = BoilerPhone;
            }

            if (r is J1Record rj1)
            {
                // Float to ushort drops the fraction (1234.7 becomes 1234), and uint to byte keeps
                // the low 8 bits in an unchecked context (300 becomes 44).
                rj1.Altitude = (ushort)J1Altitude;
                rj1.RHAir = (byte)J1RhAir;
            }

            return !failed;
        }

        /// <summary>
        /// Generates the record that must be uploaded to the analyzer, using fields of the current row in the DB, and the current fuel
        /// </summary>
        /// <param name="destRecordNumber"></param>
        /// <param name="family"></param>
        /// <param name="recordVersion"></param>
        /// <param name="plantVersion"></param>
        /// <param name="fuelCurrentIndex"></param>
        /// <param name="surnameFirst"></param>
        /// <param name="checkCompatibility"></param>
        /// <returns></returns>
        public MemorySlotLib ToRecordForUpload(ushort destRecordNumber, e_AnalyzerType family, byte recordVersion, 
            byte plantVersion, byte fuelCurrentIndex, bool surnameFirst, bool checkCompatibility)
        {
            // Xu slots hold no RecordLib, so the record is rebuilt from the J1 columns. Its Number
            // comes from J1IdIntervento rather than destRecordNumber. A null result, from no
            // stored fuel or a failed Compatible check, returns null whatever checkCompatibility
            // says.
            if (Family == e_AnalyzerType.Xu)
            {
                J1Record r2 = GenerateJ1(surnameFirst);

                if (r2 == null || !r2.Compatible(family, recordVersion, plantVersion))
                    return null;

                r2.Number = J1IdIntervento;

                return r2;
            }

            // Works on RecordLib.Copy() rather than on RecordLib itself, because FuelIndex, Number
            // and Samples are changed below.
            MemorySlotLib recCopy = RecordLib?.Copy();

            // With checkCompatibility false, a missing or incompatible record is replaced by an
            // empty one for Xx, Cx or Cg and filled with the slot's name and address. Any other
            // family, Cm included, throws.
            if (recCopy == null || !recCopy.Compatible(family, recordVersion, plantVersion))
            {
                if (checkCompatibility)
                    return null;

                switch (family)
                {
                    case e_AnalyzerType.Xx:
                    case e_AnalyzerType.Cx:
                    case e_AnalyzerType.Cg:
                        recCopy = (MemorySlotLib)Record.FromEmpty(family, 0);
                        break;
                    default:
                        throw new NotImplementedException(family + " Family not implemented");
                }

                // The mapping result is ignored; a failed name or address split still uploads
                // whatever was mapped.
                J1MapNameAddress(recCopy, surnameFirst);
            }

            // WARNING! This parameter is not updated from MemSlot, but from upload step screen
            recCopy.FuelIndex = fuelCurrentIndex;

            // The record is renumbered to the analyzer memory position chosen by the caller, not
            // the number it was saved with.
            recCopy.Number = destRecordNumber;

            // Samples whose SampleLib is not a MemorySlotSampleLib, or whose Copy() is not a
            // Sample, are skipped without error.
            foreach (var slotSample in Samples)
            {
                var copy = (slotSample.SampleLib as MemorySlotSampleLib)?.Copy() as Sample;
                if (copy != null)
                    recCopy.Samples.Add(copy);
            }

            return recCopy;
        }

        /// <summary>
        /// The getter serializes RecordLib, or returns null when there is none. The setter picks
        /// the record class by Family, so Xu and Neutral slots end up with RecordLib null. Cm is
        /// decoded as a K1Memory with argument 1.
        /// </summary>
        public byte[] RawData
        {
            get { return RecordLib?.ToRawByte(); }
            set
            {
                switch (Family)
                {
                    case e_AnalyzerType.Xx:
                        RecordLib = new K0Record(value);
                        break;
                    case e_AnalyzerType.Cx:
                        RecordLib = new K2Record(value);
                        break;
                    case e_AnalyzerType.Cg:
                        RecordLib = new K6Record(value);
                        break;
                    case e_AnalyzerType.Cm:
                        RecordLib = new K1Memory(value, 1);
                        break;
                    default:
                        RecordLib = null;
                        break;
                }
            }
        }

        /// <summary>
        /// Same family switch as RawData, but with no Cm case, so Cm slots always get Config5 null.
        /// </summary>
        public byte[] RawDataConfig5
        {
            get { return Config5?.ToRawByte(); }
            set
            {
                switch (Family)
                {
                    case e_AnalyzerType.Xx:
                        Config5 = new K0Configuration5(value);
                        break;
                    case e_AnalyzerType.Cx:
                        Config5 = new K2Configuration5(value);
                        break;
                    case e_AnalyzerType.Cg:
                        Config5 = new K6Configuration5(value);
                        break;
                    default:
                        Config5 = null;
                        break;
                }
            }
        }

        /// <summary>
        /// An empty or null fuel list is stored as null. Xu fuels are stored as one protobuf Fuels
        /// message; other families use consecutive 256-byte blocks, so three fuels give 768 bytes
        /// with fuel i at offset i*256.
        /// </summary>
        public byte[] RawDataFuels
        {
            get
            {
                if (Fuels == null || Fuels.Count <= 0) return null;

                if (Family == e_AnalyzerType.Xu)
                {
                    mitevex.j1grpc.Fuels aggregated = new mitevex.j1grpc.Fuels();
                    aggregated.List.AddRange(Fuels.Select(f => (f as J1Fuel).GrpcFuel));
                    return aggregated.ToByteArray();
                }

                byte[] data = new byte[256 * Fuels.Count];
                for (int i = 0; i < Fuels.Count; i++)
                    Array.Copy(Fuels[i].ToRawByte(), 0, data, i * 256, 256);
                return data;
            }
            set
            {
                // The setter always leaves Fuels as a list, empty when value is null or empty.
                Fuels = new List<FuelLib>();

                if (Family == e_AnalyzerType.Xu)
                {
                    if (value != null && value.Length != 0)
                    {
                        // Unlike the sensors setter, this has no catch, so a parse error thrown by
                        // ParseFrom reaches the caller.
                        mitevex.j1grpc.Fuels aggregated = mitevex.j1grpc.Fuels.Parser.ParseFrom(value);
                        Fuels.AddRange(aggregated.List.Select(f => new J1Fuel(f)));
                    }
                }
                else
                {
                    // Integer division drops a trailing partial block: 600 bytes give 2 fuels, and
                    // the last 88 bytes are ignored.
                    int? fuelCount = default(int?);
                    if (value != null)
                        fuelCount = value.Length / 256;

                    if (fuelCount != null)
                    {
                        int nFuels = (int)fuelCount;
                        for (int i = 0; i < nFuels; i++)
                        {
                            byte[] tmp = new byte[256];
                            Array.Copy(value, i * 256, tmp, 0, 256);

                            Fuels.Add(new Fuel(tmp));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Assigned only by the ReportDataJson setter; PrintGeneration returns it for slots saved
        /// with a schema version below 3.
        /// </summary>
        [Ignore]
        public ReportData PrintReportDataObsolete { get; private set; }

        /// <summary>
        /// The getter saves AlarmsVolatile and RecFirst, calls SerializationInit, serializes, then
        /// passes the saved values to SerializationPost. This restores the in-memory report, so the
        /// steps must stay in this order. The setter ignores null and keeps any previous value.
        /// </summary>
        public string ReportDataJson
        {
            get
            {
                if (PrintReportDataObsolete == null) return null;
                ConcurrentDictionary<string, bool> alarms = PrintReportDataObsolete.AlarmsVolatile;
                MemorySlotLib recFirst = PrintReportDataObsolete.RecFirst;
                PrintReportDataObsolete.SerializationInit();
                string json = Utility.SerializeObject(PrintReportDataObsolete);
                PrintReportDataObsolete.SerializationPost(alarms, recFirst);
                return json;
            }
            set { if (value != null) PrintReportDataObsolete = Utility.DeserializeObject<ReportData>(value); }
        }

        /// <summary>
        /// Xu sensors are stored as an SwSensors protobuf message, with each sensor's raw bytes
        /// reparsed as DiaSensorElements. Other families use consecutive 204-byte blocks. An empty
        /// or null list is stored as null.
        /// </summary>
        public byte[] RawDataSensors
        {
            get
            {
                if (Sensors == null || Sensors.Count <= 0) return null;

                if (Family == e_AnalyzerType.Xu)
                {
                    SwSensors es = new SwSensors();

                    foreach (var mSensor in Sensors)
                    {
                        es.List.Add(DiaSensorElements.Parser.ParseFrom(mSensor.ToRawByte()));
                    }
                    return es.ToByteArray();
                    
                }


                byte[] data = new byte[204 * Sensors.Count];
                for (int i = 0; i < Sensors.Count; i++)
                    Array.Copy(Sensors[i].ToRawByte(), 0, data, i * 204, 204);
                return data;
            }
            set
            {
                // Built in a local list and assigned at the end, so Sensors is always a non-null
                // list after the setter.
                List<SensorLib> sensorsTmp = new List<SensorLib>();

                if (Family ==e_AnalyzerType.Xu)
                {
                    if (value != null && value.Length != 0)
                    {
                        // Parse errors are swallowed. If the outer ParseFrom fails the list stays
                        // empty; if a J1Sensor constructor throws, the sensors built before it are
                        // kept.
                        try
                        {
                            SwSensors aggregatedList = SwSensors.Parser.ParseFrom(value);

                            foreach (var elements in aggregatedList.List)
                            {
                                sensorsTmp.Add(new J1Sensor(elements.ToByteArray()));
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                else
                {

                    // Integer division: 420 bytes give 2 sensors, and the remaining 12 bytes are
                    // ignored.
                    int? sensorCount = default(int?);
                    if (value != null)
                        sensorCount = value.Length / 204;
                
                    if (sensorCount != null)
                    {
                        int nSensors = (int)sensorCount;
                        for (int i = 0; i < nSensors; i++)
                        {
                            byte[] tmp = new byte[204];
                            Array.Copy(value, i * 204, tmp, 0, 204);
                            sensorsTmp.Add(new Sensor(tmp));
                        }
                    }
                }

                Sensors = sensorsTmp;
            }
        }

        public byte AltitudeUnit { get; set; }
        public byte VersionRecord { get; set; }
        public byte VersionPlant { get; set; }
        /// <summary>
        /// One byte per analysis; GenerateJ1 casts each byte back to MeasureType.
        /// </summary>
        public byte[] AnalysesList { get; set; }
        /// <summary>
        /// Cast to MeasureUnitType by GenerateJ1 and passed as the hash argument when a J1 report
        /// is printed.
        /// </summary>
        public byte[] J1AnalysesMUs { get; set; }
        public ANALYSIS_AVAIL_ENUM AnalysesAvailable { get; set; }
        /// <summary>
        /// Raw bytes of the J1 current fuel; null marks an empty J1 slot in GenerateJ1 and
        /// PrintGeneration.
        /// </summary>
        public byte[] J1Fuel { get; set; }

        // j1
        public DataloggerMode J1InterventoMode { get; set; }

        public float J1Altitude { get; set; }
        public uint J1RhAir { get; set; }
        public uint J1IdCliente { get; set; }
        public uint J1IdSito { get; set; }
        public uint J1IdIntervento { get; set; }
        #endregion

        #region database ignore
        /// <summary>
        /// Not columns: these are rebuilt from the Raw* properties or set by the constructors,
        /// which is why their setters are private.
        /// </summary>
        [Ignore]
        public MemorySlotLib RecordLib { get; private set; }
        [Ignore]
        public Configuration5 Config5 { get; private set; }
        [Ignore]
        public List<FuelLib> Fuels { get; private set; }
        [Ignore]
        public List<SensorLib> Sensors { get; private set; }
        /// <summary>
        /// Not a column; the parameterless constructor starts it as an empty list.
        /// </summary>
        [Ignore]
        public List<MemorySlotSample> Samples { get; set; }
        /// <summary>
        /// Raises PropertyChanged only when the value actually changes.
        /// </summary>
        [Ignore]
        public bool ProgressVisible
        {
            get { return progressVisible; }
            set
            {
                if (progressVisible != value)
                {
                    progressVisible = value;

                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ProgressVisible"));
                }
            }
        }
        bool progressVisible = false;

        [Ignore]
        public int ProgressValue
        {
            get { return progressValue; }
            set
            {
                if (progressValue != value)
                {
                    // sanity check
                    if (value >= 0 && value <= 100)
                    {
                        progressValue = value;
                    }
                    else
                    {
                        ProgressVisible = false;
                        return;
                    }

                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ProgressValue"));

                    ProgressVisible = ProgressValue < 100;

                }
            }
        }
        int progressValue;

        [Ignore]
        public string DateFormatted { get { return MITEVEX.Lang.DateTimeUtils.ToDateTimeString(Date, LanguageManager.Instance.Culture.Name, "dd.MM.yyyy"); } }
        [Ignore]
        public string NameSurname { get { return SurnameName(PrefProvider.Instance.SurnameFirst); } }
        /// <summary>
        /// Trim removes the separator space when one part is null or empty, so only the other part
        /// remains.
        /// </summary>
        public string SurnameName(bool surnameFirst)
        {
            return (surnameFirst ? Surname + " " + Name : Name + " " + Surname).Trim();
        }
        [Ignore]
        public bool HasQrSample
        {
            // False when Samples is null or holds no QR sample.
            get { return Samples?.Where(s => s.IsQrSample)?.FirstOrDefault() != null; }
        }

        #endregion

        #region ctor
        /// <summary>
        /// The other two constructors chain here, so every slot gets the current schema version and
        /// an empty sample list.
        /// </summary>
        public MemorySlot()
        {
            VersionDB = Constants.VERSION_DB_SCHEMA;
            Samples = new List<MemorySlotSample>();
            ProgressVisible = false;
        }

        /// <summary>
        /// Date comes from the record's timestamp, or the current time when no record is given. The
        /// record type then decides which extra fields are copied, and aData adds fuels,
        /// configuration and sensors for the K-based families.
        /// </summary>
        public MemorySlot(e_AnalyzerType family, string model, string serialNum, string site, string name, string surname, string address, string phone,
                          string email, string burner, string burnerAddress, string burnerPhone, string notes, string operatorName, string operatorAddress,
                          string operatorPhone, string operatorEmail, byte[] analysisPhoto, MemorySlotLib memorySlotLib, AnalyzerData aData, List<SensorLib> sensors) : this()
        {
            Date = memorySlotLib == null ? DateTime.Now : memorySlotLib.Datetime;
            RecordLib = memorySlotLib;
            Family = family;
            AnalyserModel = model;
            AnalyserSN = serialNum;
            SiteName = site;
            Name = name;
            Surname = surname;
            Address = address;
            Phone = phone;
            Email = email;
            Boiler = burner;
            BoilerAddress = burnerAddress;
            BoilerPhone = burnerPhone;
            Notes = notes;
            Operator = operatorName;
            OperatorAddress = operatorAddress;
            OperatorPhone = operatorPhone;
            OperatorEmail = operatorEmail;
            PhotoRaw = analysisPhoto;

            // Minimal data, necessary for database schema 3 and following, because other samples might have no Config (simple record), to speed up sending of record to analyzer
            if (memorySlotLib is Record r)
            {
                // This overwrites the operatorName argument assigned above with the record's own
                // operator.
                Operator = r.Operator;
                VersionRecord = r.Version;
                VersionPlant = r.VersionPlant;
            }
            else if (memorySlotLib is K1Memory)
            {
                throw new NotImplementedException("FamK1 Offline reports not yet supported!");
            }
            else if (memorySlotLib is J1Record jslot0) // j1 record
            {
                Operator = jslot0.Operator;
                VersionRecord = (byte)jslot0.VersionStruct;
                // The J1 branch keeps the record's fuel list and the sensors argument as the same
                // list references, without copying them.
                Fuels = jslot0.Fuels;                           // All available fuel
                AltitudeUnit = (byte)jslot0.AltitudeMu;
                J1Altitude = jslot0.Altitude;
                J1RhAir = jslot0.RHAir;
                J1InterventoMode = jslot0.DataLoggerMode;
                J1Fuel = jslot0.FuelCurrent?.ToRawByte();         // Current fuel
                AnalysesList = jslot0.AnalysesList.Select(x => (byte)x).ToArray();
                J1AnalysesMUs = jslot0.AnalysesMUs.Select(x => (byte)x).ToArray();
                J1IdCliente = jslot0.IdTabCliente;
                J1IdSito = jslot0.IdTabSito;
                J1IdIntervento = jslot0.IdTabIntervento;

                // Attach sensors info
                Sensors = sensors;

                //Not used in j1, because they are always available
                AnalysesAvailable = ANALYSIS_AVAIL_ENUM.NONE;
            }

            // For families other than Cg, Cx and Xx the constructor returns here, so AltitudeUnit,
            // AnalysesList, Sensors and AnalysesAvailable are not taken from aData.
            if (aData != null)
            {
                switch (family)
                {
                    case e_AnalyzerType.Cg:
                    case e_AnalyzerType.Cx:
                    case e_AnalyzerType.Xx:
                        Fuels = new List<FuelLib>();
                        foreach (Fuel fuel in aData.FuelsAll)
                            Fuels.Add(fuel.Copy() as Fuel);
                        Config5 = aData.Configuration5.Copy() as Configuration5;
                        break;
                    default:
                        return;
                }

                AltitudeUnit = aData.Configuration4.AltitudeUnit;
                AnalysesList = aData.Configuration6.AnalysisList;

                Sensors = new List<SensorLib>();
                // Each element is cast to Sensor and stored as its Copy(), so the slot does not
                // hold the caller's sensor objects.
                foreach (Sensor sensor in sensors)
                    Sensors.Add(sensor.Copy());
                AnalysesAvailable = aData.Configuration2.Analysis;
            }
        }

        /// <summary>
        /// Builds a manual slot that is not tied to an analyzer. With Family Neutral, the Raw*
        /// setters leave RecordLib, Config5 and Sensors null and Fuels an empty list.
        /// </summary>
        public MemorySlot(string site, string name, string surname, string address, string phone, string email, string burner, string burnerAddress,
            string burnerPhone, string notes, string operatorName, string operatorAddress, string operatorPhone, string operatorEmail) : this()
        {
            Date = DateTime.Now;
            Family = e_AnalyzerType.Neutral;
            SiteName = site;
            Name = name;
            Surname = surname;
            Address = address;
            Phone = phone;
            Email = email;
            Boiler = burner;
            BoilerAddress = burnerAddress;
            BoilerPhone = burnerPhone;
            Notes = notes;
            Operator = operatorName;
            OperatorAddress = operatorAddress;
            OperatorPhone = operatorPhone;
            OperatorEmail = operatorEmail;
        }
        #endregion

        #region notify
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Any exception raised while setting ProgressValue, including one from a PropertyChanged
        /// handler, is swallowed.
        /// </summary>
        public void ProgressUpdate(int progress)
        {
            try
            {
                ProgressValue = progress;
            }
            catch { }
        }
        #endregion

        #region report printing
        /// <summary>
        /// Generates one or more ReportData depending on sample types, see returns
        /// </summary>
        /// <param name="rm"></param>
        /// <param name="surnameFirst"></param>
        /// <returns>non-ADE records: single ReportData, ADE records: one ReportData for each set of samples AFTER an average</returns>
        public List<ReportData> PrintGeneration(Report.ReportManager rm, bool surnameFirst)
        {
            // This is the generation of prints for only old offline 2 prints, 3 and following will use each sample qr code for update
            if (VersionDB < 3)
                return new List<ReportData> { PrintReportDataObsolete };
            
            // Only one branch below runs. If none applies, the list is returned empty.
            var rep = new List<ReportData>();

            #region print with existing qr code
            // The QR path needs both a QR sample and a QrReportManager; it builds a single report
            // from the first QR sample's raw QR data together with the slot's contact fields.
            if (HasQrSample && rm is Report.QrReportManager qrgen)
            {
                MemorySlotSample firstSample = Samples.Where(s => s.IsQrSample).FirstOrDefault();

                ReportData data = qrgen.GetReportData(SiteName, Name, Surname, Address, Phone, Email, Boiler, BoilerAddress, BoilerPhone,
                    Operator, OperatorAddress, OperatorPhone, OperatorEmail, firstSample.QrRaw);
                rep.Add(data);
            }
            #endregion
            #region print normally after upload (not an old print)
            else if (!HasQrSample && RecordLib != null && Fuels != null && Sensors != null && Config5 != null)
            {
                // For ADE slots the loop stops at the first average sample. Each earlier sample
                // gets its own fresh RecordLib copy, which becomes a separate report: samples S1,
                // S2, Avg, S3 give two records, S1 alone and S2 alone. Non-ADE slots append every
                // sample to one copy.
                var recordLibList = new List<MemorySlotLib>();

                var recLib = RecordLib.Copy();
                foreach (MemorySlotSample sample in Samples)
                {
                    if (IsAde())
                    {
                        if (Record.IsAverage(sample.Type))
                            break;
                        // remove the samples attached when multiple identical records are on the drive
                        // it avoids a copycat situation, where all samples are replicated after each average
                        recLib = RecordLib.Copy();
                    }

                    // closone the sample
                    var sampleLib = (sample.SampleLib as MemorySlotSampleLib).Copy() as Sample;

                    // add to the report sample only the current sample, not every one since it was added the last time
                    recLib.Samples.Add(sampleLib);

                    // Ades have to be expanded together with its records
                    // snippet adapted from ReportDataXx.cs
                    if (IsAde())
                        recordLibList.Add(recLib);
                }
                // normal case
                if (!IsAde())
                    recordLibList.Add(recLib);


                // The fuel is looked up by the last record copy's FuelIndex. A miss only logs a
                // warning, and the reports are still generated with the out value.
                if (!FuelLib.FuelByNumber((uint)recLib.FuelIndex, Fuels, out var fuel))
                {
                    Logger.W(String.Format(LanguageManager.Instance[36], recLib?.Number, recLib?.FuelIndex), @"982fa4f3#278fb571#1c18e17e");
                }

                foreach (var r in recordLibList)
                {
                    var data = rm?.GetReportData(r, AnalysesList, AnalyserModel, AnalyserSN, Sensors, Config5, fuel, AltitudeUnit, AnalysesAvailable,
                        progressUpdate: false, printReportDataLegacy: null, notes: GetNotesDictionary(), hash: null);
                    rep.Add(data);
                }
            }
            #endregion
            #region offline J1
            else if (Family == e_AnalyzerType.Xu)
            {
                // Reached only when the earlier branches do not apply and the family is Xu. No
                // Config5 is passed, and the MU bytes go in as hash.
                if (J1Fuel == null)  // No print if it's an empty slot
                    return rep;

                J1Record r = GenerateJ1(surnameFirst);

                FuelLib fuel = new J1Fuel(J1Fuel);

                ReportData data = rm?.GetReportData(r, AnalysesList, AnalyserModel, AnalyserSN, Sensors, null, fuel, AltitudeUnit, AnalysesAvailable,
                        progressUpdate: false, printReportDataLegacy: null, notes: GetNotesDictionary(), hash: J1AnalysesMUs);
                rep.Add(data);
            }
            #endregion

            return rep;
        }
        /// <summary>
        /// This is a very particular case, where a record is constructed with the intention of viewing an offline J1 report stored
        /// Structure transformation in the very opposite way of Sync step (analyzer to database conversion)
        /// </summary>
        /// <param name="surnameFirst"></param>
        /// <returns></returns>
        private J1Record GenerateJ1(bool surnameFirst)
        {
            // Returns null for any family but Xu, or when no current fuel is stored. AnalysesList
            // and J1AnalysesMUs must be non-null for the Select casts. Samples without RawData are
            // left out of the record.
            J1Record r;

            switch (Family)
            {
                case e_AnalyzerType.Xu:
                    if (J1Fuel == null)
                        return null;
                    FuelLib singleFuel = new J1Fuel(J1Fuel);

                    r = new J1Record(J1IdIntervento, Date, VersionRecord, singleFuel, Fuels, Operator, J1Altitude, AltitudeUnit,
                        J1InterventoMode, J1RhAir, AnalysesList.Select(x => (MeasureType)x).ToArray(), J1AnalysesMUs.Select(x => (MeasureUnitType)x).ToArray())
                    {
                        IdTabCliente = J1IdCliente,
                        IdTabSito = J1IdSito,
                    };

                    J1MapNameAddress(r, surnameFirst);
                    
                    break;
                default:
                    return null;
            }

            foreach (MemorySlotSample mSample in Samples)
            {
                var rawdata = mSample.RawData;

                if (rawdata != null)
                {
                    // Merge data from database ...
                    J1Sample s =
                    new J1Sample(mSample.Number, mSample.J1IdAnalysis, mSample.Date,
                                (int)mSample.VersionSample, mSample.J1Type, mSample.RawData, mSample.J1Report);

                    r.Samples.Add(s);
                }
            }

            return r;
        }

        /// <summary>
        /// True or false is decided by Record.IsAdERecord from the available analyses and the
        /// sample libs; with Samples null, null is passed in their place.
        /// </summary>
        public bool IsAde()
        {
            return Record.IsAdERecord(AnalysesAvailable, Samples?.Select(s => s.SampleLib).ToList());
        }

        public string ShareTitle
        {
            // Surname and name are each followed by a space only when not blank, then fixed text
            // and the date are appended.
            get { return Surname?.Trim() + (string.IsNullOrWhiteSpace(Surname) ? "" : " ") + Name?.Trim() + (string.IsNullOrWhiteSpace(Name) ? "" : " ")
                        + " del " + MITEVEX.Lang.DateTimeUtils.ToDateString(Date, LanguageManager.Instance.Culture.Name, false, false, true) + " alle "; }
        }
        #endregion

        #region misc
        public override string ToString()
        {
            // Returns the same localized text for every slot, whatever its contents.
            return LanguageManager.Instance[180];
        }
        #endregion

        #region utils
        /// <summary>
        /// Construct a dictionary with the current samples notes
        /// </summary>
        /// <returns>dictionary with the notes. key is the number of the average. Value is the notes</returns>
        private Dictionary<uint, string> GetNotesDictionary()
        {
            // Only regular samples numbered above 0 are kept. Duplicate numbers keep the last
            // sample's notes, and null or empty Samples yield an empty dictionary.
            var notes = new Dictionary<uint, string>();
            if (Samples != null && Samples.Count > 0)
                foreach (var sample in Samples)
                    if (Record.IsSample(sample.Type)) // We don't keep the notes of the other kind of samples (ac || eo)
                        if (sample.Number > 0)
                            notes[sample.Number] = sample.Notes;
            
            return notes;
        }
        #endregion
    }
}
