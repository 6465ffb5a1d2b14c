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
    /// the BootstrapSession of JAnalyzerService.OtherBootstrapSession.cs and the J1 service beside it (JBleAnalyzerService.Members), on the members of this class.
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
        /// Connects, stops the pump, reads versions, configuration, current fuel, operators and sensors (the BootstrapSession of JAnalyzerService.OtherBootstrapSession.cs).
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
            vcom?.ConnectStop();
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
        /// One analysis of the J1's database (its id as the memory number) as an intervention of the given customer and site.
        /// </summary>
        public override async Task<(TabCustomer, TabIntervento)> AnalysisDownloadSingleRecord(ushort memorySlotNumber, Dictionary<uint, string> sampleNotes1Based, TabCustomer j1CustomerToAttach, TabSito j1SiteToAttach, CancellationToken cancelToken)
        {
            Analysis analysis;
            try
            {
                analysis = await vcom.DbClient.GetAnalysisAsync(new Analysis { AnalysisId = memorySlotNumber }, cancellationToken: cancelToken);
            }
            catch (Exception ex)
            {
                AS_E(nameof(AnalysisDownloadSingleRecord), ex);
                return (null, null);
            }
            var tabIntervento = new Intervento { InterventoId = analysis.InterventoId, Dataora = analysis.Dataora }.ToTabIntervento(AltitudeMU);
            var sample = analysis.ToTabSample();
            if (sampleNotes1Based?.TryGetValue(sample.Number, out var note) ?? false) sample.Notes = note;
            tabIntervento.Samples.Add(sample);
            j1SiteToAttach?.Interventi.Add(tabIntervento);
            return (j1CustomerToAttach, tabIntervento);
        }

        #endregion
    }
}
