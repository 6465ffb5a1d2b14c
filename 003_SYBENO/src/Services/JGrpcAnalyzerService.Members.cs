using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AASW08_Lib.Core.Communication.J1;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using EVVARIO.Functions;
using EVVARIO.Models;
using EVVARIO.Models.J1;
using EVVARIO.Services;
using mitevex.j1grpc;
using MITEVEX.J1Comm.Data;
using Analysis = mitevex.j1grpc.Analysis;

namespace SYBENO.Services
{
    /// <summary>
    /// Members of AnalyzerService that no JGrpcAnalyzerService file of this version holds, written from their callers, the steps of
    /// JAnalyzerService.5's BootstrapSession and the J1 service beside it (JBleAnalyzerService.Members), on the members of this class.
    /// </summary>
    public sealed partial class JGrpcAnalyzerService
    {
        private const string TAG = nameof(JGrpcAnalyzerService);
        private const string CLASSNAME = nameof(JGrpcAnalyzerService);

        /// <summary>
        /// The J1 command layer (CommandsJ1) on this service's VComGrpc.
        /// </summary>
        private J1Handler _handler;
        private J1Handler Handler => _handler ??= new J1Handler(vcom);

        #region Bootstrap and session
        /// <summary>
        /// Connects, stops the pump, reads versions, configuration, current fuel, operators and sensors (JAnalyzerService.5's BootstrapSession).
        /// </summary>
        public override async Task<bool> Bootstrap(Device analyzer, int timeoutMs, bool pairModeFast, CancellationToken cancelToken)
        {
            var error = new MessageErrors(this, MessageErrors.e_ErrorStage.BootstrapFailed, MessageErrors.e_ErrorLevel.Error, 61);
            try
            {
                ProgressChanged(e_ProgressType.Bootstrap, 5, "", nameof(JGrpcAnalyzerService));
                var retint = await Connect(analyzer, timeoutMs, cancelToken);
                if (retint != 0) throw new Exception($"Connecting (timeout {timeoutMs} [ms]) returned {retint} !");
                Stage = e_AnaServiceStage.Connected;
                if (!await AnaPump(false, cancelToken)) throw new Exception("Stop PUMP failed");
                ProgressChanged(e_ProgressType.Bootstrap, 40, "", nameof(JGrpcAnalyzerService));
                if (await AnaVersionSystem(cancelToken) == null || Model == null || SerialNumber == null) throw new Exception("Getting sysinfo returned incomplete values !");
                if (!await AnaConfigGet(cancelToken)) throw new Exception("Getting system configuration failed");
                ProgressChanged(e_ProgressType.Bootstrap, 60, "", nameof(JGrpcAnalyzerService));
                if (!await AnaDownloadFuelCurrent(cancelToken)) throw new Exception("Getting fuel consumption failed");
                if (!await AnaOperators(cancelToken)) throw new Exception("Querying operators values failed");
                if (!await AnaSensors(cancelToken)) throw new Exception("Querying sensors values failed");
                ProgressChanged(e_ProgressType.Bootstrap, 100, "", nameof(JGrpcAnalyzerService));
                analyzer.FillDataFromPairing(Model ?? "", Family, false, false, SerialNumber ?? "", _sysInfo?.VersionFw ?? "", "");
                return true;
            }
            catch (Exception ex)
            {
                AS_E("Bootstrap failed", ex);
                Messenger.Publish(error);
                return false;
            }
        }

        public override void Stop(string caller)
        {
            AS_I($"Stop.{caller}");
            mk?.ConnectStop();
        }

        protected override void ProgressChanged(e_ProgressType type, int progress, string message, string description)
            => Messenger.Publish(new MessageProgress(this, type, progress, message, description));

        /// <summary>
        /// The J1 runs the analysis on its own: starting it is the play command.
        /// </summary>
        public override void AnalysisStart(string caller, CancellationToken cancelToken)
        {
            AS_I($"AnalysisStart.{caller}");
            _ = AnaAnalysisToggle(e_AnalysisDataloggerCmd.Start, cancelToken);
        }
        #endregion

        #region Analyzer
        public override async Task<DataOutput> AnaSnap(CancellationToken cancelToken)
        {
            _snapWatch.Restart();
            var ade = await AnaJ1Snap(cancelToken);
            _snapWatch.Stop();
            return ade == null ? null : new AASW08_Lib.Core.J1.J1DataOutput { PrintReportData = null };
        }

        /// <summary>
        /// A J1 keeps its configuration as its pages: the K configuration objects do not apply.
        /// </summary>
        public override Task<bool> ConfigSet(AnalyzerConfiguration config, CancellationToken cancelToken) => AnaConfigSet(cancelToken);
        public override Task<bool> ConfigMeasListSet(AnalyzerConfiguration config, CancellationToken cancelToken) => AnaConfigMeasListSet(cancelToken);

        public override Task<bool> UpdateAlarms(byte[] rawAlarmsKx) => Task.FromResult(false);

        public override Task<bool> AnaScontrinoHeadersGet(CancellationToken cancelToken) => AnaInfoservice(cancelToken);

        public override Task<bool> AnaScontrinoHeadersSet(Headers headers, CancellationToken cancelToken) => Task.FromResult(false);
        #endregion

        #region J1 database and memories
        /// <summary>
        /// The customers of the J1 with their sites and interventions, as the program's memories (J1DTOExtensions).
        /// </summary>
        public override async Task<List<TabCustomer>> AnaJ1DownloadClientiFull(List<Cliente> clientiLight, CancellationToken cancelToken)
        {
            var ret = new List<TabCustomer>();
            foreach (var cliente in clientiLight)
            {
                var tabCust = cliente.ToTabCustomer(DateTime.Now, Model, SerialNumber, Sensors, FuelsAll, AltitudeMU, J1MeasuresListSelected);
                foreach (var sito in (await AnaJ1DownloadSiti(cliente.ClienteId, null, cancelToken))?.Siti_ ?? Enumerable.Empty<Sito>())
                {
                    var tabSito = sito.ToTabSito();
                    foreach (var intervento in (await AnaJ1DownloadInterventi(sito.SitoId, null, cancelToken))?.Interventi_ ?? Enumerable.Empty<Intervento>())
                        tabSito.Interventi.Add(intervento.ToTabIntervento(AltitudeMU));
                    tabCust.Sites.Add(tabSito);
                }
                ret.Add(tabCust);
                Messenger.Publish(new MessageProgressMemory(this, e_ProgressType.Analyzer_Synch_Clients_Queue));
            }
            return ret;
        }

        public override async Task<bool> AnaJ1MemoriesExists(TabCustomer customerToUpload, CancellationToken cancelToken)
            => customerToUpload?.J1IdCliente > 0 && await AnaJ1ClienteGet(customerToUpload.J1IdCliente, cancelToken) != null;

        /// <summary>
        /// The customers of the J1 as memory slots (as JAnalyzerService.3's AnalysisMemoriesAll3Async).
        /// </summary>
        public override async Task<bool> AnalysisDownloadAll(bool registryOnly, CancellationToken cancelToken)
        {
            var clienti = await AnaJ1DownloadClientiLight(cancelToken);
            if (clienti == null) return false;
            _memorySlots.Clear();
            foreach (var cliente in clienti.Clienti_)
                _memorySlots.Add(new J1Record((byte)1, 1, DateTime.Now, FuelsValid, AltitudeMU) { Customer = cliente });
            MemorySlotsDownloaded = true;
            return true;
        }

        /// <summary>
        /// One analysis of the J1's database (its id as the memory number) as an intervention of the given customer and site.
        /// </summary>
        public override async Task<(TabCustomer, TabIntervento)> AnalysisDownloadSingleRecord(ushort memorySlotNumber, Dictionary<uint, string> sampleNotes1Based, TabCustomer j1CustomerToAttach, TabSito j1SiteToAttach, CancellationToken cancelToken)
        {
            Analysis analysis;
            try
            {
                analysis = await mk.DbClient.GetAnalysisAsync(new Analysis { AnalysisId = memorySlotNumber }, cancellationToken: cancelToken);
            }
            catch (Exception ex)
            {
                AS_E(nameof(AnalysisDownloadSingleRecord), ex);
                return (null, null);
            }
            var tabIntervento = new Intervento { InterventoId = analysis.InterventoId, Dataora = analysis.Dataora }.ToTabIntervento(AltitudeMU);
            var sample = analysis.ToTabSample();
            if (sampleNotes1Based?.TryGetValue((uint)sample.Number, out var note) ?? false) sample.Notes = note;
            tabIntervento.Samples.Add(sample);
            j1SiteToAttach?.Interventi.Add(tabIntervento);
            return (j1CustomerToAttach, tabIntervento);
        }

        /// <summary>
        /// Writes the memories into the J1's database: customers, sites, interventions and (unless registryOnly) their analyses.
        /// </summary>
        public override async Task<UploadReturn> MemoriesUpload(IEnumerable<TabCustomer> memories, uint? sampleOrNullForAverage, uint? chemistUploadPositionOrNullForFirstFree, bool uploadForPrinting, bool surnameFirst, uint? j1InterventoId, bool registryOnly, CancellationToken cancelToken)
        {
            uint? analysisId = null, customerId = null;
            var failed = 0;
            foreach (var customer in memories)
            {
                var cliente = customer.ToCliente();
                cliente = customer.J1IdCliente > 0 ? await AnaJ1ClienteUpdate(cliente, cancelToken) : await AnaJ1ClienteCreate(cliente, cancelToken);
                if (cliente == null) { failed++; continue; }
                customerId = customer.J1IdCliente = cliente.ClienteId;
                foreach (var site in customer.Sites)
                {
                    var sito = site.ToSito(cliente.ClienteId);
                    sito = site.J1IdSito > 0 ? await AnaJ1SitoUpdate(sito, cancelToken) : await AnaJ1SitoCreate(sito, cancelToken);
                    if (sito == null) { failed++; continue; }
                    site.J1IdSito = sito.SitoId;
                    foreach (var work in site.Interventi.Where(w => j1InterventoId == null || w.J1IdIntervento == j1InterventoId))
                    {
                        var intervento = work.ToIntervento(sito.SitoId);
                        intervento = work.J1IdIntervento > 0 ? await AnaJ1InterventoUpdate(intervento, cancelToken) : await AnaJ1InterventoCreate(intervento, cancelToken);
                        if (intervento == null) { failed++; continue; }
                        work.J1IdIntervento = intervento.InterventoId;
                        if (registryOnly) continue;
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
            return new UploadReturn(failed == 0, analysisId, customerId);
        }
        #endregion
    }
}
