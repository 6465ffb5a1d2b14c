/*
 * Exposes the J1 analyzer's state to the rest of the program from the fields declared here.
 * Country, model, datalogger settings, sensors, fuels, operators, measure and report lists and
 * memory slots are read from the configuration and system-info objects, with zero, null or empty
 * defaults while those objects are null. The database members walk the J1's hierarchy of
 * customers, sites, interventions and analyses through the AnaJ1* calls. They either read that
 * hierarchy into TabCustomer memories or write memories back, storing the J1 ids the device
 * returns into them so that a later upload updates records instead of duplicating them.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using EVVARIO.Functions;
using EVVARIO.Models;
using EVVARIO.Models.J1;
using MITEVEX.J1Comm.Data;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using mitevex.j1grpc;

namespace EVVARIO.Services
{
    /// <summary>
    /// The fields the JAnalyzerService files (and 003's JGrpcAnalyzerService) use, declared once, and the members of AnalyzerService
    /// common to the J1 services, read from the J1's configuration pages (KAnalyzerService.cs reads its own from the session managers).
    /// </summary>
    public abstract partial class JAnalyzerService
    {
        protected JAnalyzerService(SessionService sessionService, LibCommunicationManager libComm) : base(sessionService, libComm)
        {
        }

        /// <summary>
        /// Most overrides below read from _configExt and tolerate its being null, returning 0, null
        /// or an empty sequence until it is set.
        /// </summary>
        protected ExternalConfig _configExt;
        protected AnalysisDataElements _MeasuresListAvailable;
        protected AnalysisDataElements _ReportsListAvailable;
        protected Operatori _originalOperators;
        protected OperatorsLib _operators;
        /// <summary>
        /// Returned unchanged by OperatorCurrentIndex, so a null value passes straight through to
        /// callers.
        /// </summary>
        protected byte? _operatorCurrentIndex;
        protected InfoService _infoService;
        protected Data _ReminderDate;
        protected SdkSysInfo _sysInfo;
        /// <summary>
        /// The sensor, fuel and memory-slot lists are readonly and handed out by reference, so
        /// callers see later changes. AnalysisDownloadAll refills _memorySlots in place rather than
        /// replacing it.
        /// </summary>
        protected readonly List<SensorLib> _sensors = new List<SensorLib>();
        protected readonly List<FuelLib> _fuels = new List<FuelLib>();
        protected readonly List<MemorySlotLib> _memorySlots = new List<MemorySlotLib>();
        protected readonly Stopwatch _snapWatch = new Stopwatch();
        protected Headers _headers;

        public override e_AnalyzerType Family => e_AnalyzerType.J1;
        public override bool H20020 => false;
        public override bool H20010 => false;
        public override bool H20021 => false;
        public override bool H2AnyKind => false;
        public override bool J1 => true;
        /// <summary>
        /// CountryIndex is cast straight to the enum; with no configuration or no country, the
        /// value 0 is used.
        /// </summary>
        public override J1Country J1Country => (J1Country)(_configExt?.CountryId?.CountryIndex ?? 0);
        /// <summary>
        /// Values from the system info take precedence over the configuration, and both may leave
        /// the result null.
        /// </summary>
        public override string Model => _sysInfo?.Model ?? _configExt?.Model;
        public override string SerialNumber => _sysInfo?.SerialNumber ?? _configExt?.Serialnumber;

        public override e_DataLoggerModesU DataLoggerMode => (e_DataLoggerModesU)(_configExt?.Datalogger?.Mode ?? 0);
        public override bool AnalysisIsDataLogger => DataLoggerMode == e_DataLoggerModesU.DATA_LOGGER_DATALOGGER;
        /// <summary>
        /// The J1 keeps its datalogger interval in seconds.
        /// </summary>
        public override UNIT_TIME_ENUM DataLoggerIntervalUnit => UNIT_TIME_ENUM.UNIT_TIME_s;
        public override ushort DataLoggerIntervalMax(UNIT_TIME_ENUM timeEnum) => ushort.MaxValue;
        public override ushort DataLoggerSamplesMax => ushort.MaxValue;
        /// <summary>
        /// Interval and sample count are cast to ushort, keeping only the low 16 bits of larger
        /// configured values. Both read 0 without a datalogger configuration.
        /// </summary>
        public override ushort DataLoggerInterval => (ushort)(_configExt?.Datalogger?.Interval ?? 0);
        public override ushort DataLoggerSamples => (ushort)(_configExt?.Datalogger?.Samples ?? 0);
        public override ushort MemoryPositionKx => 0;

        public override List<SensorLib> Sensors => _sensors;
        /// <summary>
        /// Valid and all fuels are the same list, so no fuel is filtered out as invalid.
        /// </summary>
        public override List<FuelLib> FuelsValid => _fuels;
        public override List<FuelLib> FuelsAll => _fuels;
        /// <summary>
        /// With no configuration, the fuel number is compared with uint.MaxValue, so normally no
        /// fuel matches and the result is null.
        /// </summary>
        public override FuelLib FuelCurrent => _fuels.FirstOrDefault(f => f.Number == (_configExt?.Fuel ?? uint.MaxValue));
        /// <summary>
        /// When operators are not loaded, a new empty list is returned on each read, so items added
        /// to it are not kept.
        /// </summary>
        public override List<Operator> Operators => _operators?.List ?? new List<Operator>();
        public override byte? OperatorCurrentIndex => _operatorCurrentIndex;

        public override IEnumerable<AnalysisDataElement> J1MeasuresListAvailable => _MeasuresListAvailable?.List ?? Enumerable.Empty<AnalysisDataElement>();
        public override IEnumerable<AnalysisDataElement> J1MeasuresListSelected => _configExt?.AnalysisList ?? Enumerable.Empty<AnalysisDataElement>();
        public override IEnumerable<AnalysisDataElement> J1ReportsListAvailable => _ReportsListAvailable?.List ?? Enumerable.Empty<AnalysisDataElement>();
        public override IEnumerable<AnalysisDataElement> J1ReportsListSelected => _configExt?.PrintingList ?? Enumerable.Empty<AnalysisDataElement>();
        /// <summary>
        /// The byte lists cast each Id to byte, keeping its low eight bits: an Id of 300 would
        /// appear as 44.
        /// </summary>
        public override List<byte> MeasuresListAvailable => J1MeasuresListAvailable.Select(d => (byte)d.Id).ToList();
        public override List<byte> MeasuresListSelected => J1MeasuresListSelected.Select(d => (byte)d.Id).ToList();
        public override List<byte> ReportsListAvailable => J1ReportsListAvailable.Select(d => (byte)d.Id).ToList();
        public override List<byte> ReportsListSelected => J1ReportsListSelected.Select(d => (byte)d.Id).ToList();

        public override byte AltitudeMU => 0;
        public override float Altitude => _configExt?.Altitude ?? 0;
        public override uint RhAir => _configExt?.RHair ?? 0;
        public override int SnapElapsedMs => (int)_snapWatch.ElapsedMilliseconds;
        public override bool MemorySlotsDownloaded { get; set; }
        public override List<MemorySlotLib> MemorySlots => _memorySlots;
        public override Headers ReportHeaders => _headers;
        public override InfoService Infoservice => _infoService;
        /// <summary>
        /// The J1 prints on its own printer.
        /// </summary>
        public override bool PrinterIsBle => false;

        #region J1 database and memories (both J1 services, over their AnaJ1* members)
        /// <summary>
        /// The customers of the J1 with their sites and interventions, as the program's memories (J1DTOExtensions).
        /// </summary>
        public override async Task<List<TabCustomer>> AnaJ1DownloadClientiFull(List<Cliente> clientiLight, CancellationToken cancelToken)
        {
            var ret = new List<TabCustomer>();
            foreach (var light in clientiLight)
            {
                // The full record is fetched by id; if that returns null, the light record from
                // the input is converted instead, so every input customer yields one TabCustomer.
                var cliente = await AnaJ1ClienteGet(light.ClienteId, cancelToken) ?? light;
                var tabCust = cliente.ToTabCustomer(DateTime.Now, Model, SerialNumber, Sensors, FuelsAll, AltitudeMU, J1MeasuresListSelected);
                // A null site or intervention download is treated as empty. The customer or site
                // is then left without children rather than failing the whole download.
                foreach (var sito in (await AnaJ1DownloadSiti(cliente.ClienteId, null, cancelToken))?.Siti_ ?? Enumerable.Empty<Sito>())
                {
                    var tabSito = sito.ToTabSito();
                    foreach (var intervento in (await AnaJ1DownloadInterventi(sito.SitoId, null, cancelToken))?.Interventi_ ?? Enumerable.Empty<Intervento>())
                        tabSito.Interventi.Add(intervento.ToTabIntervento(AltitudeMU));
                    tabCust.Sites.Add(tabSito);
                }
                ret.Add(tabCust);
                // One progress message is published per customer once it is fully built, so
                // listeners can count the queue down.
                Messenger.Publish(new MessageProgressMemory(this, e_ProgressType.Analyzer_Synch_Clients_Queue));
            }
            return ret;
        }

        /// <summary>
        /// A customer with no J1 id (0, or a null customer) is reported absent without contacting
        /// the J1. Otherwise it exists when the J1 returns a record for that id.
        /// </summary>
        public override async Task<bool> AnaJ1MemoriesExists(TabCustomer customerToUpload, CancellationToken cancelToken)
            => customerToUpload?.J1IdCliente > 0 && await AnaJ1ClienteGet(customerToUpload.J1IdCliente, cancelToken) != null;

        /// <summary>
        /// The customers of the J1 as memory slots (as AnalysisMemoriesAll3Async in JAnalyzerService.Level3Memories.cs).
        /// </summary>
        public override async Task<bool> AnalysisDownloadAll(bool registryOnly, CancellationToken cancelToken)
        {
            var clienti = await AnaJ1DownloadClientiLight(cancelToken);
            // On a failed download, the previous memory slots are kept and MemorySlotsDownloaded
            // is left as it was.
            if (clienti == null) return false;
            _memorySlots.Clear();
            // Each customer becomes one J1Record slot stamped with the current time, and the slot
            // list is rebuilt from scratch on each call.
            foreach (var cliente in clienti.Clienti_)
                _memorySlots.Add(new J1Record((byte)1, 1, DateTime.Now, FuelsValid, AltitudeMU) { Customer = cliente });
            MemorySlotsDownloaded = true;
            return true;
        }

        /// <summary>
        /// Writes the memories into the J1's database: customers, sites, interventions and (unless registryOnly) their analyses,
        /// created or updated (as the MemoriesUpload of another version in JAnalyzerService.OtherMemoriesUpload.cs).
        /// </summary>
        public override async Task<UploadReturn> MemoriesUpload(IEnumerable<TabCustomer> memories, uint? sampleOrNullForAverage, uint? chemistUploadPositionOrNullForFirstFree, bool uploadForPrinting, bool surnameFirst, uint? j1InterventoId, bool registryOnly, CancellationToken cancelToken)
        {
            // analysisId keeps the first analysis created; customerId ends as the id of the last
            // customer written successfully.
            uint? analysisId = null, customerId = null;
            var failed = 0;
            foreach (var customer in memories)
            {
                var cliente = customer.ToCliente();
                // A positive J1 id means the record is already on the J1, so it is updated; 0
                // creates it. Sites and interventions below follow the same rule.
                cliente = customer.J1IdCliente > 0 ? await AnaJ1ClienteUpdate(cliente, cancelToken) : await AnaJ1ClienteCreate(cliente, cancelToken);
                // A failed write is counted and its children are skipped, since they would need
                // the missing parent id.
                if (cliente == null) { failed++; continue; }
                // The id the J1 returns is written back into the memory, so later uploads update
                // this record instead of creating another.
                customerId = customer.J1IdCliente = cliente.ClienteId;
                foreach (var site in customer.Sites)
                {
                    var sito = site.ToSito(cliente.ClienteId);
                    sito = site.J1IdSito > 0 ? await AnaJ1SitoUpdate(sito, cancelToken) : await AnaJ1SitoCreate(sito, cancelToken);
                    if (sito == null) { failed++; continue; }
                    site.J1IdSito = sito.SitoId;
                    // With j1InterventoId set, only the intervention carrying that J1 id is
                    // written; with null, all of them are.
                    foreach (var work in site.Interventi.Where(w => j1InterventoId == null || w.J1IdIntervento == j1InterventoId))
                    {
                        var intervento = work.ToIntervento(sito.SitoId);
                        intervento = work.J1IdIntervento > 0 ? await AnaJ1InterventoUpdate(intervento, cancelToken) : await AnaJ1InterventoCreate(intervento, cancelToken);
                        if (intervento == null) { failed++; continue; }
                        work.J1IdIntervento = intervento.InterventoId;
                        // registryOnly stops at the intervention, so no analyses are created.
                        if (registryOnly) continue;
                        // With sampleOrNullForAverage null, every sample is uploaded; otherwise
                        // only samples whose Number equals it are sent, e.g. 2 uploads just sample
                        // 2.
                        foreach (var sample in work.Samples.Where(x => sampleOrNullForAverage == null || x.Number == (sampleOrNullForAverage ?? 0)))
                        {
                            sample.J1IdIntervento = intervento.InterventoId;
                            var a = await AnaJ1AnalysisCreate(sample.ToSample(), cancelToken);
                            if (a == null) { failed++; continue; }
                            sample.J1IdAnalysis = a.AnalysisId;
                            analysisId ??= a.AnalysisId;
                        }
                    }
                }
            }
            // Success means no customer, site, intervention or analysis write failed. The ids are
            // returned even after a partial failure.
            return new UploadReturn(failed == 0, analysisId, customerId);
        }
        #endregion
    }
}
