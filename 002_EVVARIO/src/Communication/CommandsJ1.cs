using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AASW08_Lib.Core.Data.Analyzer;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using mitevex.j1grpc;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;
using static AASW08_Lib.Core.Communication.CommandConstants;

namespace AASW08_Lib.Core.Communication.J1
{
    /// <summary>
    /// The J1 analyzer of a session (SessionService.Analyzer): the handler its commands go through.
    /// </summary>
    public class J1Analyzer
    {
        public J1Analyzer(IVCom vcom)
        {
            Handler = new J1Handler(vcom);
        }

        public J1Handler Handler { get; }
    }

    /// <summary>
    /// The J1 command handler: the gRPC clients of the J1 schema (006) on the channel of the session's VCom (013 VComGrpc), and the
    /// last answer or error of a command (RawBuffer), which the services log.
    /// </summary>
    public class J1Handler
    {
        private readonly IVCom _vcom;

        public J1Handler(IVCom vcom)
        {
            _vcom = vcom;
        }

        /// <summary>
        /// The channel is opened by the VCom's ConnectStart: the clients are taken from it at each command.
        /// </summary>
        private CallInvoker Invoker => (_vcom as Sw.VComGrpc.VComGrpc)?.Channel?.CreateCallInvoker()
            ?? throw new InvalidOperationException($"No J1 gRPC channel on the {_vcom?.Layer} layer");

        public Analyzer.AnalyzerClient AnaClient => new Analyzer.AnalyzerClient(Invoker);
        public Sdk.SdkClient SdkClient => new Sdk.SdkClient(Invoker);
        public DB.DBClient DbClient => new DB.DBClient(Invoker);
        public Printer.PrinterClient PrintClient => new Printer.PrinterClient(Invoker);

        /// <summary>
        /// The last answer (a protobuf message) or error (a string) of a command.
        /// </summary>
        public object RawBuffer { get; private set; }

        /// <summary>
        /// The configuration pages read by AnaConfigGetAsync.
        /// </summary>
        public ExternalConfig ExternalConfig { get; internal set; }
        public AnalysisDataElements MeasuresListAvailable { get; internal set; }
        public AnalysisDataElements ReportsListAvailable { get; internal set; }

        /// <summary>
        /// Runs one J1 command: keeps its answer, or its error (logged) and returns the fallback.
        /// </summary>
        internal async Task<T> Run<T>(string name, Func<Task<T>> command, T fallback = default)
        {
            try
            {
                var result = await command().ConfigureAwait(false);
                RawBuffer = result;
                return result;
            }
            catch (Exception ex)
            {
                RawBuffer = $"{name}: {ex.Message}";
                Logger.E(name, ex, nameof(CommandsJ1));
                return fallback;
            }
        }
    }

    /// <summary>
    /// The J1 commands of the analyzer services, sent as the rpcs of the J1 schema (006) through the session's J1Handler.
    /// </summary>
    public static class CommandsJ1
    {
        public static class Analyzer
        {
            public static Task<bool> AnaStophAsync(J1Handler h, CancellationToken ct)
                => h.Run(nameof(AnaStophAsync), async () => { await h.AnaClient.AnalysisStopSetAsync(new Empty(), cancellationToken: ct); return true; });

            /// <summary>
            /// The J1 answers the SDK ping; the hardware and software versions are those its model details tell.
            /// </summary>
            public static Task<(bool scsRes, string HW_Ver, string SW_Ver)> AnaPingAsync(J1Handler h, CancellationToken ct)
                => h.Run(nameof(AnaPingAsync), async () =>
                {
                    await h.SdkClient.SdkPingGetAsync(new SdkPingRequest(), cancellationToken: ct);
                    var details = await h.AnaClient.InfoServiceModelGetAsync(new Empty(), cancellationToken: ct);
                    string Detail(TipoSystemInfo kind) => details.List.FirstOrDefault(d => d.TipoSystemInfo == (uint)kind)?.Value ?? "";
                    return (true, Detail(TipoSystemInfo.Model), Detail(TipoSystemInfo.FwVersion));
                }, (false, null, null));

            /// <summary>
            /// The configuration page with the measures the J1 offers and prints (as 003's AnalyzerSetExternalConfiguration), kept in the handler.
            /// </summary>
            public static Task<bool> AnaConfigGetAsync(J1Handler h, CancellationToken ct)
                => h.Run(nameof(AnaConfigGetAsync), async () =>
                {
                    h.ExternalConfig = await h.AnaClient.ExternalConfigGetAsync(new Empty(), cancellationToken: ct);
                    h.MeasuresListAvailable = await h.AnaClient.AnalysisMeasureListGetAsync(new Empty(), cancellationToken: ct);
                    h.ReportsListAvailable = await h.PrintClient.PrintMeasureListGetAsync(new Empty(), cancellationToken: ct);
                    return h.ExternalConfig != null;
                });

            /// <summary>
            /// The measures of the analysis: the first state of the J1's analysis data stream; the error text when it fails.
            /// </summary>
            public static async Task<object> AnaSnapAsync(J1Handler h, CancellationToken ct)
            {
                object res = await h.Run<object>(nameof(AnaSnapAsync), async () =>
                {
                    using var call = h.AnaClient.AnalysisDataGet(new Empty(), cancellationToken: ct);
                    if (await call.ResponseStream.MoveNext(ct))
                        return call.ResponseStream.Current;
                    return "AnaSnapAsync: no analysis data";
                });
                return res ?? h.RawBuffer;
            }

            public static Task<AnalysisPlayStatus> AnaSnapStatusAsync(J1Handler h, CancellationToken ct)
                => h.Run(nameof(AnaSnapStatusAsync), async () => await h.AnaClient.AnalysisPlayStatusGetNoSideEffectsAsync(new Empty(), cancellationToken: ct));

            /// <summary>
            /// The analyses the J1 holds unsaved are dropped.
            /// </summary>
            public static Task<bool> AnaClearUnsavedAnalysesAsync(J1Handler h, CancellationToken ct)
                => h.Run(nameof(AnaClearUnsavedAnalysesAsync), async () => { await h.AnaClient.AnalysisDeleteAllAsync(new Empty(), cancellationToken: ct); return true; });

            /// <summary>
            /// Starts the autozero (with the cleaning when asked), keeping the J1's durations.
            /// </summary>
            public static Task<bool> AnaAutoZeroStartAsync(J1Handler h, bool cleaning, CancellationToken ct)
                => h.Run(nameof(AnaAutoZeroStartAsync), async () =>
                {
                    var state = await h.AnaClient.AutozeroGetAsync(new Empty(), cancellationToken: ct);
                    state.Autozero = 1;
                    state.Cleaning = cleaning ? 1U : 0U;
                    await h.AnaClient.AutozeroSetAsync(state, cancellationToken: ct);
                    return true;
                });

            public static Task<bool> AnaPumpAsync(J1Handler h, bool on, CancellationToken ct)
                => h.Run(nameof(AnaPumpAsync), async () => (await h.AnaClient.PumpGasSetAsync(new PumpGasState { Enabled = on }, cancellationToken: ct)).Enabled == on);

            /// <summary>
            /// The maintenance reminder: enabled, year (from 2000), month, day; the J1 keeps no notice.
            /// </summary>
            public static Task<(bool, byte, byte, byte, byte)> AnaReadNotifyMaintenance(J1Handler h, CancellationToken ct)
                => h.Run(nameof(AnaReadNotifyMaintenance), async () =>
                {
                    var enabled = await h.AnaClient.ReminderIsEnableAsync(new Empty(), cancellationToken: ct);
                    var date = await h.AnaClient.InfoReminderGetAsync(new Empty(), cancellationToken: ct);
                    return (enabled.Enable, (byte)(date.Year % 100), (byte)date.Month, (byte)date.Day, (byte)0);
                });

            /// <summary>
            /// Sets the reminder date; a disabled reminder is written as the J1's empty date (as 003's WriteOrClearTaxTime).
            /// </summary>
            public static Task<bool> AnaSetNotifyMaintenance(J1Handler h, bool enable, byte year, byte month, byte day, byte notice, CancellationToken ct)
                => h.Run(nameof(AnaSetNotifyMaintenance), async () =>
                {
                    var state = enable ? new ConfigDateState { Year = 2000U + year, Month = month, Day = day } : new ConfigDateState { Year = 65535, Month = 255, Day = 255 };
                    await h.AnaClient.InfoReminderSetAsync(state, cancellationToken: ct);
                    return true;
                });

            public static Task<(bool, Operatori)> AnaOperatorsGetAsync(J1Handler h, CancellationToken ct)
                => h.Run(nameof(AnaOperatorsGetAsync), async () => (true, await h.DbClient.ListOperatoreAsync(new OperatoreQuery { Query = "" }, cancellationToken: ct)), (false, null));

            /// <summary>
            /// Writes the operators list: new ones (Id 0) created, known ones renamed, the ones no longer listed deleted
            /// (as 003's UpdateAnalizzatoreOperatoriAsync). Returns the J1's list after the writing.
            /// </summary>
            public static Task<(bool, Operatori)> AnaSetOperatorsAsync(J1Handler h, ObservableCollection<Operator> ops, CancellationToken ct)
                => h.Run(nameof(AnaSetOperatorsAsync), async () =>
                {
                    var db = h.DbClient;
                    var existing = await db.ListOperatoreAsync(new OperatoreQuery { Query = "" }, cancellationToken: ct);
                    for (var i = 0; i < ops.Count; i++)
                    {
                        var op = ops[i];
                        var known = existing.Operatori_.FirstOrDefault(o => o.OperatoreId == op.Id);
                        if (op.Id == 0 || known == null)
                        {
                            var created = await db.CreateOperatoreAsync(new Operatore { Attivo = true, Nome = op.Name ?? "", Ordine = op.Order > 0 ? op.Order : i + 1, Avatar = op.Avatar ?? "" }, cancellationToken: ct);
                            op.Id = created.OperatoreId;
                            op.Order = created.Ordine;
                        }
                        else if (known.Nome != op.Name)
                        {
                            known.Nome = op.Name ?? "";
                            await db.UpdateOperatoreAsync(known, cancellationToken: ct);
                        }
                    }
                    foreach (var gone in existing.Operatori_.Where(o => !ops.Any(op => op.Id == o.OperatoreId)).ToList())
                        await db.DeleteOperatoreAsync(gone, cancellationToken: ct);
                    return (true, await db.ListOperatoreAsync(new OperatoreQuery { Query = "" }, cancellationToken: ct));
                }, (false, null));

            /// <summary>
            /// The J1's sensors (the first state of its diagnostic sensors stream) with their details (as 003's GetMeasuringSensorList).
            /// </summary>
            public static Task<(bool, List<(DiaSensorElement sensor, DiaSensorDetails details)>)> AnaGetAllSensorsAsync(J1Handler h, CancellationToken ct)
                => h.Run(nameof(AnaGetAllSensorsAsync), async () =>
                {
                    var ana = h.AnaClient;
                    var list = new List<(DiaSensorElement, DiaSensorDetails)>();
                    using var call = ana.DiagnosticSensorsGet(new DiaSensorMode { Mode = true }, cancellationToken: ct);
                    if (!await call.ResponseStream.MoveNext(ct))
                        return (false, list);
                    foreach (var item in call.ResponseStream.Current.List)
                    {
                        using var details = ana.DiagnosticSensorIdDetailsGet(new UInt32Value { Value = item.Id }, cancellationToken: ct);
                        if (await details.ResponseStream.MoveNext(ct))
                            list.Add((item, details.ResponseStream.Current));
                    }
                    return (true, list);
                }, (false, null));
        }

        public static class Printer
        {
            /// <summary>
            /// Prints the current analysis: the J1 streams the printing states, the last one is the outcome.
            /// </summary>
            public static Task<e_PrintStatus> AnaPrintCurrentAnalysis(J1Handler h, e_PrintTicket mode, CancellationToken ct)
                => h.Run(nameof(AnaPrintCurrentAnalysis), async () =>
                {
                    var status = e_PrintStatus.PRINT_NOT_AVAIBLE;
                    using var call = h.PrintClient.PrintMeasureList(new Empty(), cancellationToken: ct);
                    while (await call.ResponseStream.MoveNext(ct))
                        status = (e_PrintStatus)call.ResponseStream.Current.Status;
                    return status;
                }, e_PrintStatus.PRINT_NOT_AVAIBLE);

            /// <summary>
            /// The J1 schema has no rpc that prints an analysis of its database: the printer is not available for it.
            /// </summary>
            public static Task<e_PrintStatus> AnaPrintDbMemoryAnalysis(J1Handler h, uint memorySlotId, uint? sampleOrNullForAverage, CancellationToken ct)
                => Task.FromResult(e_PrintStatus.PRINT_NOT_AVAIBLE);
        }

        public static class Database
        {
            public static Task<Cliente> AnaPrintClienteGetAsync(J1Handler h, uint id, CancellationToken ct)
                => h.Run(nameof(AnaPrintClienteGetAsync), async () => await h.DbClient.GetClienteAsync(new Cliente { ClienteId = id }, cancellationToken: ct));

            public static Task<Cliente> AnaEditClienteUpdateAsync(J1Handler h, Cliente c, CancellationToken ct)
                => h.Run(nameof(AnaEditClienteUpdateAsync), async () => await h.DbClient.UpdateClienteAsync(c, cancellationToken: ct));

            public static Task<Cliente> AnaEditClienteCreateAsync(J1Handler h, Cliente c, CancellationToken ct)
                => h.Run(nameof(AnaEditClienteCreateAsync), async () => await h.DbClient.CreateClienteAsync(c, cancellationToken: ct));

            public static Task<Clienti> AnaPrintClientiAsync(J1Handler h, CancellationToken ct)
                => h.Run(nameof(AnaPrintClientiAsync), async () => await h.DbClient.ListClienteAsync(new ClienteQuery { Query = "" }, cancellationToken: ct));

            public static Task<Siti> AnaPrintSitiAsync(J1Handler h, uint clienteId, CancellationToken ct)
                => h.Run(nameof(AnaPrintSitiAsync), async () => await h.DbClient.ListSitoAsync(new SitoQuery { ClienteId = clienteId }, cancellationToken: ct));

            public static Task<Interventi> AnaPrintInterventiAsync(J1Handler h, uint sitoId, CancellationToken ct)
                => h.Run(nameof(AnaPrintInterventiAsync), async () => await h.DbClient.ListInterventoAsync(new InterventoQuery { SitoId = sitoId }, cancellationToken: ct));

            public static Task<Analyses> AnaPrintAnalysesAsync(J1Handler h, uint interventoId, CancellationToken ct)
                => h.Run(nameof(AnaPrintAnalysesAsync), async () => await h.DbClient.ListAnalysisAsync(new AnalysisQuery { InterventoId = interventoId }, cancellationToken: ct));
        }
    }
}
