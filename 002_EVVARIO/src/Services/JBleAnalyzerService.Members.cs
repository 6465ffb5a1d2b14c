/*
 * Carries out the J1 analyzer operations of the service by passing them to the analyzer's J1
 * handler. Most calls go through Handler.Run with the handler's analysis or database gRPC clients,
 * and some go through the CommandsJ1 helpers. Connect opens the link, and Bootstrap then runs a
 * fixed order of reads: pump off, system info, configuration, fuels, operators and sensors. These
 * reads fill shared state such as _sysInfo, _fuels and _sensors, which later calls read. The
 * database members send protobuf records to the device and return its answers as they are, and the
 * backup archive members report the feature as unavailable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Communication.J1;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Utils;
using EVVARIO.Functions;
using EVVARIO.Models;
using EVVARIO.Models.J1;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using mitevex.j1grpc;
using MITEVEX.J1Comm.Data;
using Analysis = mitevex.j1grpc.Analysis;
using Fuel = mitevex.j1grpc.Fuel;

namespace EVVARIO.Services
{
    /// <summary>
    /// Members of AnalyzerService that no kept JBleAnalyzerService file holds (their bodies in JBleAnalyzerService.UnresolvedOtherProduct.cs and the
    /// files of other versions talk through layers written nowhere), written from their callers, the J1 rpcs of 003's JGrpcAnalyzerService
    /// and the K files beside them, through the J1 command layer (CommandsJ1) the kept bodies use.
    /// </summary>
    public sealed partial class JBleAnalyzerService
    {
        /// <summary>
        /// Handler is an expression-bodied property, so it is evaluated on each access and always
        /// follows the analyzer the session service holds at that moment, not one captured earlier.
        /// </summary>
        private SessionService _sessionService => SessionSrv;
        private J1Handler Handler => _sessionService.Analyzer.Handler;

        /// <summary>
        /// It only logs the raw value under the J1COMM tag and returns a finished task, so callers
        /// can discard the task without losing anything.
        /// </summary>
        private Task ProcessJ1Log(object raw)
        {
            AS_D($"J1: {raw}", "J1COMM");
            return Task.CompletedTask;
        }
        private void ERROR(string message) => AS_E(message, null, "J1COMM");
        private void DEBUG(object message) => AS_D($"{message}", "J1COMM");

        /// <summary>
        /// Shared wrapper for single database rpcs: the lambda gets the handler's database client
        /// and runs through Handler.Run under the given name, which keeps each database member to
        /// one line.
        /// </summary>
        private Task<T> Db<T>(string name, Func<DB.DBClient, Grpc.Core.AsyncUnaryCall<T>> call) => Handler.Run(name, async () => await call(Handler.DbClient));

        #region Connect and bootstrap
        /// <summary>
        /// Returns the communication layer's code, where 0 means connected, as Bootstrap checks.
        /// Any exception is logged and turned into 513, so callers only ever see an integer.
        /// </summary>
        public override async Task<int> Connect(Device analyzer, int timeoutMs, CancellationToken cancelToken)
        {
            try
            {
                return await LibComm.Connect(analyzer.ConnectionId, MITEVEX.VCom.LayerUtility.ScanTimeoutMS(LibComm.Layer), timeoutMs, 1000, 3, 3000, cancelToken);
            }
            catch (Exception e)
            {
                AS_E("Connect failed", e);
                return 513;
            }
        }

        /// <summary>
        /// Connects, stops the pump, reads versions, configuration, fuels, operators and sensors (the steps of the BootstrapSession in JAnalyzerService.OtherBootstrapSession.cs).
        /// </summary>
        public override async Task<bool> Bootstrap(Device analyzer, int timeoutMs, bool pairModeFast, CancellationToken cancelToken)
        {
            // The error is built before any step runs, so the catch can publish it whichever step
            // failed.
            var error = new MessageErrors(this, MessageErrors.e_ErrorStage.BootstrapFailed, MessageErrors.e_ErrorLevel.Error, 61);
            try
            {
                // Progress is reported as 5, 40, 60 and 100 as the stages pass; a failure leaves
                // it at the last value sent.
                ProgressChanged(EVVARIO.Functions.e_ProgressType.Bootstrap, 5, "", nameof(JBleAnalyzerService));
                var retint = await Connect(analyzer, timeoutMs, cancelToken);
                // Any nonzero code ends the bootstrap through the catch below.
                if (retint != 0) throw new Exception($"Connecting (timeout {timeoutMs} [ms]) returned {retint} !");
                // Stage is set right after connecting and the catch does not change it, so it
                // stays Connected even if a later step fails.
                Stage = e_AnaServiceStage.Connected;
                if (!await AnaPump(false, cancelToken)) throw new Exception("Stop PUMP failed");
                ProgressChanged(EVVARIO.Functions.e_ProgressType.Bootstrap, 40, "", nameof(JBleAnalyzerService));
                // Besides a non-null result, Model and SerialNumber must be set at this point,
                // because FillDataFromPairing uses them at the end.
                if (await AnaVersionSystem(cancelToken) == null || Model == null || SerialNumber == null) throw new Exception("Getting sysinfo returned incomplete values !");
                if (!await AnaConfigGet(cancelToken)) throw new Exception("Getting system configuration failed");
                ProgressChanged(EVVARIO.Functions.e_ProgressType.Bootstrap, 60, "", nameof(JBleAnalyzerService));
                // Fuels, operators and sensors are read in this order. The first one that fails
                // ends the bootstrap, and the state filled by earlier reads stays in place.
                if (!await AnaDownloadFuelsAll(cancelToken)) throw new Exception("Getting fuels failed");
                if (!await AnaOperators(cancelToken)) throw new Exception("Querying operators values failed");
                if (!await AnaSensors(cancelToken)) throw new Exception("Querying sensors values failed");
                ProgressChanged(EVVARIO.Functions.e_ProgressType.Bootstrap, 100, "", nameof(JBleAnalyzerService));
                // A null model or serial falls back to an empty string, and the firmware version
                // comes from the _sysInfo stored by AnaVersionSystem.
                analyzer.FillDataFromPairing(Model ?? "", Family, false, false, SerialNumber ?? "", _sysInfo?.VersionFw ?? "", "");
                return true;
            }
            catch (Exception ex)
            {
                AS_E("Bootstrap failed", ex);
                // A failure goes both to the log and, as the prepared error, to the messenger; the
                // caller only gets false.
                Messenger.Publish(error);
                return false;
            }
        }

        public override void Stop(string caller)
        {
            AS_I($"Stop.{caller}");
            // Uses the null-conditional operator, so Stop can be called before a link exists.
            LibComm?.Stop(true);
        }

        /// <summary>
        /// Progress is published as a messenger message rather than through a direct callback, so
        /// any subscriber can follow the bootstrap.
        /// </summary>
        protected override void ProgressChanged(EVVARIO.Functions.e_ProgressType type, int progress, string message, string description)
            => Messenger.Publish(new MessageProgress(this, type, progress, message, description));

        /// <summary>
        /// The J1 runs the analysis on its own: starting it is the play command.
        /// </summary>
        public override void AnalysisStart(string caller, CancellationToken cancelToken)
        {
            AS_I($"AnalysisStart.{caller}");
            // The toggle task is discarded: the method returns at once, and a failed start is not
            // reported to the caller.
            _ = AnaAnalysisToggle(e_AnalysisDataloggerCmd.Start, cancelToken);
        }
        #endregion

        #region Analyzer
        public override Task<bool> AnaPump(bool on, CancellationToken cancelToken) => CommandsJ1.Analyzer.AnaPumpAsync(Handler, on, cancelToken);

        public override async Task<SdkSysInfo> AnaVersionSystem(CancellationToken cancelToken)
        {
            // Only a non-null answer is converted and stored in _sysInfo, which Bootstrap later
            // reads for the firmware version; a null answer returns null and leaves _sysInfo
            // unchanged.
            var details = await Handler.Run(nameof(AnaVersionSystem), async () => await Handler.AnaClient.InfoServiceModelGetAsync(new Empty(), cancellationToken: cancelToken));
            return details == null ? null : _sysInfo = SdkInfoVersionGet(details);
        }

        public override async Task<bool> AnaInfoservice(CancellationToken cancelToken)
        {
            var address = await Handler.Run(nameof(AnaInfoservice), async () => await Handler.AnaClient.InfoServiceAddressGetAsync(new Empty(), cancellationToken: cancelToken));
            // With no address, InfoserviceGet is not called and the read counts as failed.
            if (address == null) return false;
            InfoserviceGet(address);
            return true;
        }

        public override Task<bool> AnaConfigSet(CancellationToken cancelToken)
            => _configExt == null ? Task.FromResult(false) : Handler.Run(nameof(AnaConfigSet), async () => { await Handler.AnaClient.ExternalConfigSetAsync(_configExt, cancellationToken: cancelToken); return true; });

        public override Task<bool> AnaConfigMeasListSet(CancellationToken cancelToken)
            => Handler.Run(nameof(AnaConfigMeasListSet), async () =>
            {
                // The selected measures are copied into a new list message on every call, so the
                // device always receives the whole current selection.
                var list = new AnalysisDataElements();
                list.List.AddRange(J1MeasuresListSelected);
                await Handler.AnaClient.AnalysisMeasureListSetAsync(list, cancellationToken: cancelToken);
                return true;
            });

        /// <summary>
        /// A J1 keeps its configuration as its pages: the K configuration objects do not apply.
        /// </summary>
        public override Task<bool> ConfigSet(AASW08_Lib.Core.Data.Models.AnalyzerConfiguration config, CancellationToken cancelToken) => AnaConfigSet(cancelToken);
        /// <summary>
        /// Like ConfigSet, this ignores the configuration argument and sends the J1 measure
        /// selection the service already holds.
        /// </summary>
        public override Task<bool> ConfigMeasListSet(AASW08_Lib.Core.Data.Models.AnalyzerConfiguration config, CancellationToken cancelToken) => AnaConfigMeasListSet(cancelToken);

        public override async Task<bool> AnaOperators(CancellationToken cancelToken)
        {
            // The command returns a success flag and the operator list. The raw buffer left on the
            // handler is logged, and the result is true only if both the command and
            // AnaOperatorsGet succeed.
            var result = await CommandsJ1.Analyzer.AnaOperatorsGetAsync(Handler, cancelToken);
            _ = ProcessJ1Log(Handler.RawBuffer);
            return result.Item1 && AnaOperatorsGet(result.Item2);
        }

        public override async Task<bool> AnaSensors(CancellationToken cancelToken)
        {
            var result = await CommandsJ1.Analyzer.AnaGetAllSensorsAsync(Handler, cancelToken);
            // Item2 may be null here; the null-conditional prints an empty count instead of
            // throwing.
            AS_I($"{result.Item2?.Count} sensors");
            if (result.Item1)
            {
                // as JGrpcAnalyzerService.GetMeasuringSensorList: a J1 sensor is built from its element's bytes
                _sensors.Clear();
                // Each sensor is wrapped alone in a DiaSensorElements message and serialized. When
                // the command fails, _sensors keeps its previous content.
                _sensors.AddRange(result.Item2.Select(s => new J1Sensor(new DiaSensorElements { List = { s.sensor } }.ToByteArray())));
            }
            return result.Item1;
        }

        /// <summary>
        /// The fuels of the J1: the indexes it lists, each record read (as 003's fuel reading).
        /// </summary>
        public override Task<bool> AnaDownloadFuelsAll(CancellationToken cancelToken)
            => Handler.Run(nameof(AnaDownloadFuelsAll), async () =>
            {
                var db = Handler.DbClient;
                // The device first lists the fuel indexes, then each record is read with its own
                // rpc, one after another. N fuels therefore cost N+1 calls; for example, 3 indexes
                // give 4 rpcs.
                var indexes = await db.FuelDataGetAsync(new Empty(), cancellationToken: cancelToken);
                // The list is cleared only after the index list has arrived, then refilled in
                // index order.
                _fuels.Clear();
                foreach (var item in indexes.List)
                    _fuels.Add(new J1Fuel(await db.FuelGetRecordAsync(new FuelQuery { FuelId = item.Index }, cancellationToken: cancelToken)));
                return true;
            });

        /// <summary>
        /// This parses as FuelCurrent != null || (await AnaDownloadFuelsAll &amp;&amp; FuelCurrent
        /// != null). If a current fuel is already known, the download is skipped; otherwise the
        /// full list is fetched, and the result says whether a current fuel now exists.
        /// </summary>
        public override async Task<bool> AnaDownloadFuelCurrent(CancellationToken cancelToken)
            => (FuelCurrent != null) || await AnaDownloadFuelsAll(cancelToken) && FuelCurrent != null;

        public override async Task<DataOutput> AnaSnap(CancellationToken cancelToken)
        {
            // _snapWatch measures only the snapshot request itself.
            _snapWatch.Restart();
            var ade = await AnaJ1Snap(cancelToken);
            _snapWatch.Stop();
            // If the snapshot returns nothing, the result is null.
            if (ade == null) return null;
            var memorySlot = new J1Record((byte)1, 1, DateTime.Now, FuelsValid, AltitudeMU);
            memorySlot.Samples.Add(SampleGetFromSnap(ade));
            return new AASW08_Lib.Core.J1.J1DataOutput { PrintReportData = null };
        }

        public override Task<bool> AnaAnalysisToggle(e_AnalysisDataloggerCmd cmd, CancellationToken cancelToken)
            => Handler.Run(nameof(AnaAnalysisToggle), async () =>
            {
                var ana = Handler.AnaClient;
                // Start maps to play, Pause to pause and Resume to clearing the pause; every other
                // command, BeginOrStopAndSave included, sends stop.
                switch (cmd)
                {
                    case e_AnalysisDataloggerCmd.Start: await ana.AnalysisPlaySetAsync(new Empty(), cancellationToken: cancelToken); break;
                    case e_AnalysisDataloggerCmd.Pause: await ana.AnalysisPauseSetAsync(new Empty(), cancellationToken: cancelToken); break;
                    case e_AnalysisDataloggerCmd.Resume: await ana.AnalysisPauseResetSetAsync(new Empty(), cancellationToken: cancelToken); break;
                    default: await ana.AnalysisStopSetAsync(new Empty(), cancellationToken: cancelToken); break;
                }
                return true;
            });

        /// <summary>
        /// BeginOrStopAndSave falls into the toggle's default branch, so a manual save is sent as
        /// the stop command.
        /// </summary>
        public override Task<bool> AnaAnalysisSaveManual(CancellationToken cancelToken) => AnaAnalysisToggle(e_AnalysisDataloggerCmd.BeginOrStopAndSave, cancelToken);

        /// <summary>
        /// Sends the done-exit command and reports true once the call returns.
        /// </summary>
        public override Task<bool> AnaJ1AnalysisDone(CancellationToken cancelToken)
            => Handler.Run(nameof(AnaJ1AnalysisDone), async () => { await Handler.AnaClient.AnalysisDoneExitAsync(new Empty(), cancellationToken: cancelToken); return true; });

        /// <summary>
        /// Nothing is sent to the device; the result is always false.
        /// </summary>
        public override Task<bool> UpdateAlarms(byte[] rawAlarmsKx) => Task.FromResult(false);

        /// <summary>
        /// Reading the headers is done by reading the info service address.
        /// </summary>
        public override Task<bool> AnaScontrinoHeadersGet(CancellationToken cancelToken) => AnaInfoservice(cancelToken);

        /// <summary>
        /// Setting headers makes no call and always returns false.
        /// </summary>
        public override Task<bool> AnaScontrinoHeadersSet(Headers headers, CancellationToken cancelToken) => Task.FromResult(false);
        #endregion

        #region J1 database
        /// <summary>
        /// Listing and customer creation go through CommandsJ1, while the single-record calls below
        /// use Db.
        /// </summary>
        public override Task<Clienti> AnaJ1DownloadClientiLight(CancellationToken cancelToken) => CommandsJ1.Database.AnaPrintClientiAsync(Handler, cancelToken);
        public override Task<Siti> AnaJ1DownloadSiti(uint clienteId, Action<int> progressDelegate, CancellationToken cancelToken) => CommandsJ1.Database.AnaPrintSitiAsync(Handler, clienteId, cancelToken);
        public override Task<Interventi> AnaJ1DownloadInterventi(uint sitoId, Action<int> progressDelegate, CancellationToken cancelToken) => CommandsJ1.Database.AnaPrintInterventiAsync(Handler, sitoId, cancelToken);
        public override Task<Analyses> AnaJ1DownloadAnalisi(uint interventoId, Action<int> progressDelegate, CancellationToken cancelToken) => CommandsJ1.Database.AnaPrintAnalysesAsync(Handler, interventoId, cancelToken);
        public override Task<Cliente> AnaJ1ClienteCreate(Cliente c, CancellationToken cancelToken) => CommandsJ1.Database.AnaEditClienteCreateAsync(Handler, c, cancelToken);
        /// <summary>
        /// Get requests send a record that carries only the id.
        /// </summary>
        public override Task<Sito> AnaJ1SitoGet(uint id, CancellationToken cancelToken) => Db(nameof(AnaJ1SitoGet), db => db.GetSitoAsync(new Sito { SitoId = id }, cancellationToken: cancelToken));
        public override Task<Sito> AnaJ1SitoUpdate(Sito s, CancellationToken cancelToken) => Db(nameof(AnaJ1SitoUpdate), db => db.UpdateSitoAsync(s, cancellationToken: cancelToken));
        public override Task<Sito> AnaJ1SitoCreate(Sito s, CancellationToken cancelToken) => Db(nameof(AnaJ1SitoCreate), db => db.CreateSitoAsync(s, cancellationToken: cancelToken));
        public override Task<Intervento> AnaJ1InterventoGet(uint id, CancellationToken cancelToken) => Db(nameof(AnaJ1InterventoGet), db => db.GetInterventoAsync(new Intervento { InterventoId = id }, cancellationToken: cancelToken));
        public override Task<Intervento> AnaJ1InterventoUpdate(Intervento i, CancellationToken cancelToken) => Db(nameof(AnaJ1InterventoUpdate), db => db.UpdateInterventoAsync(i, cancellationToken: cancelToken));
        public override Task<Intervento> AnaJ1InterventoCreate(Intervento i, CancellationToken cancelToken) => Db(nameof(AnaJ1InterventoCreate), db => db.CreateInterventoAsync(i, cancellationToken: cancelToken));
        public override Task<Analysis> AnaJ1AnalysisCreate(Analysis a, CancellationToken cancelToken) => Db(nameof(AnaJ1AnalysisCreate), db => db.CreateAnalysisAsync(a, cancellationToken: cancelToken));
        public override Task<Analysis> AnaJ1AnalysisUpdate(Analysis a, CancellationToken cancelToken) => Db(nameof(AnaJ1AnalysisUpdate), db => db.UpdateAnalysisAsync(a, cancellationToken: cancelToken));
        public override Task<Fuel> AnaJ1FuelCreate(Fuel f, CancellationToken cancelToken) => Db(nameof(AnaJ1FuelCreate), db => db.FuelCreateAsync(f, cancellationToken: cancelToken));
        public override Task<Fuel> AnaJ1FuelUpdate(Fuel f, CancellationToken cancelToken) => Db(nameof(AnaJ1FuelUpdate), db => db.FuelUpdateAsync(f, cancellationToken: cancelToken));
        /// <summary>
        /// Deletion also sends a Fuel carrying only its id, and returns whatever the device
        /// answers.
        /// </summary>
        public override Task<Fuel> AnaJ1FuelDelete(uint id, CancellationToken cancelToken) => Db(nameof(AnaJ1FuelDelete), db => db.FuelDeleteAsync(new Fuel { FuelId = id }, cancellationToken: cancelToken));

        /// <summary>
        /// Deletes the analyses of the customer from the J1 (after printing them): its sites, their interventions, their analyses.
        /// </summary>
        public override Task<bool> AnaJ1PrintDbDeleteAfter(uint clienteId, CancellationToken cancelToken)
            => Handler.Run(nameof(AnaJ1PrintDbDeleteAfter), async () =>
            {
                var db = Handler.DbClient;
                // Walks from the customer to its sites, their interventions and their analyses,
                // one after another, with one list rpc per parent and one delete per analysis.
                // Only analysis records are deleted; the sites and interventions remain. For
                // example, 2 sites with 3 interventions each and 1 analysis apiece cost 1+2+6 list
                // calls and 6 deletes.
                foreach (var sito in (await db.ListSitoAsync(new SitoQuery { ClienteId = clienteId }, cancellationToken: cancelToken)).Siti_)
                    foreach (var intervento in (await db.ListInterventoAsync(new InterventoQuery { SitoId = sito.SitoId }, cancellationToken: cancelToken)).Interventi_)
                        foreach (var analysis in (await db.ListAnalysisAsync(new AnalysisQuery { InterventoId = intervento.InterventoId }, cancellationToken: cancelToken)).Analyses_)
                            await db.DeleteAnalysisAsync(analysis, cancellationToken: cancelToken);
                return true;
            });


        #endregion

        #region Memories

        /// <summary>
        /// One analysis of the J1's database (its id as the memory number) as an intervention of the given customer and site.
        /// </summary>
        public override async Task<(TabCustomer, TabIntervento)> AnalysisDownloadSingleRecord(ushort memorySlotNumber, Dictionary<uint, string> sampleNotes1Based, TabCustomer j1CustomerToAttach, TabSito j1SiteToAttach, CancellationToken cancelToken)
        {
            // The memory number is used directly as the analysis id in the database.
            var analysis = await Db(nameof(AnalysisDownloadSingleRecord), db => db.GetAnalysisAsync(new Analysis { AnalysisId = memorySlotNumber }, cancellationToken: cancelToken));
            // If there is no analysis, both items of the result are null.
            if (analysis == null) return (null, null);
            // The intervention is rebuilt from only the analysis's intervention id and date, then
            // converted using the altitude unit.
            var tabIntervento = new Intervento { InterventoId = analysis.InterventoId, Dataora = analysis.Dataora }.ToTabIntervento(AltitudeMU);
            var sample = analysis.ToTabSample();
            // Notes are looked up by the sample's number. A null dictionary or a missing key
            // leaves the sample's notes unchanged.
            if (sampleNotes1Based?.TryGetValue(sample.Number, out var note) ?? false) sample.Notes = note;
            tabIntervento.Samples.Add(sample);
            // The intervention is added to the site only when a site is passed, and the customer
            // is returned as given, not read from the device.
            j1SiteToAttach?.Interventi.Add(tabIntervento);
            return (j1CustomerToAttach, tabIntervento);
        }

        #endregion

        #region BackupArchive (as JBleAnalyzerService.DatabaseRequests.cs: a J1 over BLE keeps no backup archive)
        /// <summary>
        /// Each archive member answers FunctionNotAvailable without contacting the device; the list
        /// call also returns an empty list, never null.
        /// </summary>
        public override Task<BackupArchiveErrors> BackupArchiveFull(string backupFolder, Action<int> progressDelegate, CancellationToken cancelToken)
        {
            return Task.FromResult(BackupArchiveErrors.FunctionNotAvailable);
        }

        public override Task<(BackupArchiveErrors, List<BackupItem>)> BackupArchiveList(string backupFolder, CancellationToken cancelToken)
        {
            return Task.FromResult((BackupArchiveErrors.FunctionNotAvailable, new List<BackupItem>()));
        }

        public override Task<BackupArchiveErrors> BackupArchiveRestore(string backupFullPath, Action<int> progressDelegate, CancellationToken cancelToken)
        {
            return Task.FromResult(BackupArchiveErrors.FunctionNotAvailable);
        }
        #endregion
    }
}
