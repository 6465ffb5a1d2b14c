/*
 * Fills in the analyzer service members that a K analyzer answers without a command of its own,
 * with one exception: the measure and report lists and the bootstrap checks read CurrentData, the
 * current-fuel download reuses the all-fuels one, and only the print of a memory sends a request
 * through LibComm. Progress from the library's session managers keeps Bootstrap as Bootstrap, and
 * every other library type becomes Download. Every J1 member returns an empty sequence, false or
 * null, so callers of the shared service get a plain negative answer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using EVVARIO.Functions;
using EVVARIO.Models;
using mitevex.j1grpc;
using Analysis = mitevex.j1grpc.Analysis;

namespace EVVARIO.Services
{
    /// <summary>
    /// Members of AnalyzerService that no KAnalyzerService file holds, written from their callers and the K files beside them.
    /// </summary>
    public sealed partial class KAnalyzerService
    {
        /// <summary>
        /// Each step is null-safe: with no CurrentData or no analyses list the result is a new
        /// empty list, never null, and ToList builds a new list on every read.
        /// </summary>
        public override List<byte> MeasuresListAvailable => CurrentData?.AnalysesListAll?.ToList() ?? new List<byte>();

        /// <summary>
        /// ReportListGet is called with false, with the same fallback to an empty list.
        /// </summary>
        public override List<byte> ReportsListAvailable => CurrentData?.ReportListGet(false)?.ToList() ?? new List<byte>();

        /// <summary>
        /// The configuration, the sensors and the operators come with the bootstrap (KxSessionManager.StartBootstrap): these tell whether they came.
        /// </summary>
        public override Task<bool> AnaConfigGet(CancellationToken cancelToken) => Task.FromResult(CurrentData?.Configuration4 != null);

        /// <summary>
        /// The null-conditional Count gives an int?, and null &gt; 0 is false, so missing data and
        /// an empty sensor list both give false.
        /// </summary>
        public override Task<bool> AnaSensors(CancellationToken cancelToken) => Task.FromResult(CurrentData?.Sensors?.Count > 0);

        /// <summary>
        /// Unlike the sensors, an empty operator list counts as present; only a null list gives
        /// false.
        /// </summary>
        public override Task<bool> AnaOperators(CancellationToken cancelToken) => Task.FromResult(CurrentData?.Operators != null);

        /// <summary>
        /// The current fuel comes with all the fuels.
        /// </summary>
        public override Task<bool> AnaDownloadFuelCurrent(CancellationToken cancelToken) => AnaDownloadFuelsAll(cancelToken);

        /// <summary>
        /// A memory printed by the analyzer: the print frame of AnaPrintCurrent with the memory and its sample (0xFFFF: the average).
        /// </summary>
        public override async Task<CommandConstants.e_PrintStatus> AnaPrintDb(uint memorySlotIdOrJ1AnalysisId, uint? sampleNumOrNullForAVG, CancellationToken cancelToken)
        {
            // Any exception, from building the request or from the link, is logged under "PRINT"
            // and answered with PRINT_NOT_AVAIBLE, so the caller always gets a status.
            try
            {
                // In C#'s default unchecked context the ushort cast keeps only the low 16 bits of
                // the id, e.g. 70000 becomes 4464. A null sample becomes 0xFFFF, the average, and
                // the ticket is the enum's default value.
                var req = Request.NewAsync(CommandConstants.PRINT(0x0001, (ushort)memorySlotIdOrJ1AnalysisId, (ushort)(sampleNumOrNullForAVG ?? 0xffff), default(CommandConstants.e_PrintTicket)));
                // The responses are read only when the request is accepted; otherwise control
                // falls through to the not-available status.
                if (await LibComm.AddRequestAsync(req, cancelToken, false))
                {
                    // Success gives a pair: the first item must be true and the second must equal
                    // PRINT_FUNCTION before the response is trusted.
                    var success = req.Success(LibComm.Family, LibComm.Layer);
                    // The status is the 16-bit unsigned value at PRINT_RESPONSE_STATUS_POSITION in
                    // the first response, read in the machine's byte order by BitConverter and
                    // cast to e_PrintStatus.
                    if (success.Item1 && success.Item2 == CommandConstants.PRINT_FUNCTION)
                        return (CommandConstants.e_PrintStatus)System.BitConverter.ToUInt16(req.Responses.First(), CommandConstants.PRINT_RESPONSE_STATUS_POSITION);
                }
                return CommandConstants.e_PrintStatus.PRINT_NOT_AVAIBLE;
            }
            catch (System.Exception e)
            {
                AS_E("PRINT", e);
                return CommandConstants.e_PrintStatus.PRINT_NOT_AVAIBLE;
            }
        }


        /// <summary>
        /// The session managers' progress, told as the program's progress.
        /// </summary>
        private void LibProgressChanged(AASW08_Lib.Core.Utils.e_ProgressType type, int progress, string message, string description)
            => ProgressChanged(type == AASW08_Lib.Core.Utils.e_ProgressType.Bootstrap ? e_ProgressType.Bootstrap : e_ProgressType.Download, progress, message, description);

        #region J1 only: a K analyzer has none of these (as AnaJ1MemoriesExists in KAnalyzerService.cs)
        /// <summary>
        /// A K analyzer has no J1 element lists, so these four return an empty sequence, never
        /// null, and callers can enumerate them without checks.
        /// </summary>
        public override IEnumerable<AnalysisDataElement> J1MeasuresListAvailable => Enumerable.Empty<AnalysisDataElement>();
        public override IEnumerable<AnalysisDataElement> J1MeasuresListSelected => Enumerable.Empty<AnalysisDataElement>();
        public override IEnumerable<AnalysisDataElement> J1ReportsListAvailable => Enumerable.Empty<AnalysisDataElement>();
        public override IEnumerable<AnalysisDataElement> J1ReportsListSelected => Enumerable.Empty<AnalysisDataElement>();
        /// <summary>
        /// These J1 actions answer false without contacting the analyzer.
        /// </summary>
        public override Task<bool> AnaClearUnsavedAnalyses(CancellationToken cancelToken) => Task.FromResult(false);
        public override Task<bool> AnaJ1AnalysisDone(CancellationToken cancelToken) => Task.FromResult(false);
        public override Task<bool> AnaJ1PrintDbDeleteAfter(uint clienteId, CancellationToken cancelToken) => Task.FromResult(false);
        /// <summary>
        /// Every query, download, create, update and delete below returns a completed task holding
        /// null, so callers must check the result, and the progress delegates are never invoked.
        /// </summary>
        public override Task<SdkSysInfo> AnaVersionSystem(CancellationToken cancelToken) => Task.FromResult<SdkSysInfo>(null);
        public override Task<AnalysisDataElements> AnaJ1Snap(CancellationToken cancelToken) => Task.FromResult<AnalysisDataElements>(null);
        public override Task<AnalysisPlayStatus> AnaJ1SnapStatus(CancellationToken cancelToken) => Task.FromResult<AnalysisPlayStatus>(null);
        public override Task<Clienti> AnaJ1DownloadClientiLight(CancellationToken cancelToken) => Task.FromResult<Clienti>(null);
        /// <summary>
        /// The light customer list is ignored, and the result is null rather than an empty list.
        /// </summary>
        public override Task<List<TabCustomer>> AnaJ1DownloadClientiFull(List<Cliente> clientiLight, CancellationToken cancelToken) => Task.FromResult<List<TabCustomer>>(null);
        public override Task<Siti> AnaJ1DownloadSiti(uint clienteId, System.Action<int> progressDelegate, CancellationToken cancelToken) => Task.FromResult<Siti>(null);
        public override Task<Interventi> AnaJ1DownloadInterventi(uint sitoId, System.Action<int> progressDelegate, CancellationToken cancelToken) => Task.FromResult<Interventi>(null);
        public override Task<Analyses> AnaJ1DownloadAnalisi(uint interventoId, System.Action<int> progressDelegate, CancellationToken cancelToken) => Task.FromResult<Analyses>(null);
        public override Task<Cliente> AnaJ1ClienteGet(uint id, CancellationToken cancelToken) => Task.FromResult<Cliente>(null);
        public override Task<Cliente> AnaJ1ClienteUpdate(Cliente c, CancellationToken cancelToken) => Task.FromResult<Cliente>(null);
        public override Task<Cliente> AnaJ1ClienteCreate(Cliente c, CancellationToken cancelToken) => Task.FromResult<Cliente>(null);
        public override Task<Sito> AnaJ1SitoGet(uint id, CancellationToken cancelToken) => Task.FromResult<Sito>(null);
        public override Task<Sito> AnaJ1SitoUpdate(Sito s, CancellationToken cancelToken) => Task.FromResult<Sito>(null);
        public override Task<Sito> AnaJ1SitoCreate(Sito s, CancellationToken cancelToken) => Task.FromResult<Sito>(null);
        public override Task<Intervento> AnaJ1InterventoGet(uint id, CancellationToken cancelToken) => Task.FromResult<Intervento>(null);
        public override Task<Intervento> AnaJ1InterventoUpdate(Intervento i, CancellationToken cancelToken) => Task.FromResult<Intervento>(null);
        public override Task<Intervento> AnaJ1InterventoCreate(Intervento i, CancellationToken cancelToken) => Task.FromResult<Intervento>(null);
        public override Task<Analysis> AnaJ1AnalysisCreate(Analysis a, CancellationToken cancelToken) => Task.FromResult<Analysis>(null);
        public override Task<Analysis> AnaJ1AnalysisUpdate(Analysis a, CancellationToken cancelToken) => Task.FromResult<Analysis>(null);
        public override Task<mitevex.j1grpc.Fuel> AnaJ1FuelCreate(mitevex.j1grpc.Fuel f, CancellationToken cancelToken) => Task.FromResult<mitevex.j1grpc.Fuel>(null);
        public override Task<mitevex.j1grpc.Fuel> AnaJ1FuelUpdate(mitevex.j1grpc.Fuel f, CancellationToken cancelToken) => Task.FromResult<mitevex.j1grpc.Fuel>(null);
        public override Task<mitevex.j1grpc.Fuel> AnaJ1FuelDelete(uint id, CancellationToken cancelToken) => Task.FromResult<mitevex.j1grpc.Fuel>(null);
        #endregion
    }
}
