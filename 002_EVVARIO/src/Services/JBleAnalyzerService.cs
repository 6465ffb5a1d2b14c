/*
 * Runs analyzer commands over a J1 link by passing each request to a CommandsJ1 helper together
 * with the Handler of the session's J1Analyzer, and returns or reshapes that helper's answer. The
 * constructor builds both the base class's communication manager and the session's analyzer on the
 * same IVCom, so it must run before any command, because every method reads the handler from the
 * session. After many of the commands, the handler's RawBuffer is handed to ProcessJ1Log without
 * awaiting, so log processing keeps running after the method returns. Reading the configuration
 * also copies handler state into inherited fields.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using AASW08_Lib.Core.Communication;
using static AASW08_Lib.Core.Communication.CommandConstants;
using AASW08_Lib.Core.Communication.J1;
using AASW08_Lib.Core.Data.Analyzer;
using MvvmCross;
using MITEVEX.VCom;
using Newtonsoft.Json;
using mitevex.j1grpc;
using System.Linq;

namespace EVVARIO.Services
{
    public sealed partial class JBleAnalyzerService : JAnalyzerService
    {
        #region Properties and Objects

        private int? TotalFrames;
        private Action<int> ProgressDelegate;
        #endregion

        #region Inizializza
        /// <summary>
        /// The base class gets an Analyzer-family manager on vcom, and the session's Analyzer is
        /// replaced with a J1Analyzer on that same vcom; if something later reassigns
        /// sessionService.Analyzer, these methods follow the new handler.
        /// </summary>
        public JBleAnalyzerService(SessionService sessionService, IVCom vcom) :
        base(sessionService, new LibCommunicationManager(vcom, CommunicationEnums.e_DeviceFamily.Analyzer))
        {
            sessionService.Analyzer = new J1Analyzer(vcom);
        }

        #endregion

        #region Analisi e Memorie
        /// <summary>
        /// The helper's task is returned directly, so no log processing follows the stop command.
        /// </summary>
        public override Task<bool> AnaStop(CancellationToken cancelToken)
        {
            return CommandsJ1.Analyzer.AnaStophAsync(_sessionService.Analyzer.Handler, cancelToken);
        }

        public override async Task<(bool, string, string)> AnaPing(CancellationToken cancelToken)
        {
            // The helper's result fields scsRes, HW_Ver and SW_Ver become the success flag and two
            // version strings of the returned tuple.
            var result = await CommandsJ1.Analyzer.AnaPingAsync(_sessionService.Analyzer.Handler, cancelToken);
            return (result.scsRes, result.HW_Ver, result.SW_Ver);
        }
        public override async Task<bool> AnaConfigGet(CancellationToken cancelToken)
        {
            var result = await CommandsJ1.Analyzer.AnaConfigGetAsync(_sessionService.Analyzer.Handler, cancelToken);
            (_configExt, _MeasuresListAvailable, _ReportsListAvailable) = (_sessionService.Analyzer.Handler.ExternalConfig, _sessionService.Analyzer.Handler.MeasuresListAvailable, _sessionService.Analyzer.Handler.ReportsListAvailable);
            // The discard starts log processing without waiting, so its exceptions are not
            // observed here and the result returns before it ends.
            _ = ProcessJ1Log(_sessionService.Analyzer.Handler.RawBuffer);
            return result;
        }

        public override async Task<AnalysisDataElements> AnaJ1Snap(CancellationToken cancelToken)
        {
            var res = await CommandsJ1.Analyzer.AnaSnapAsync(_sessionService.Analyzer.Handler, cancelToken);
            ERROR("AnaJ1Snap#AnaJ1ClienteUpdate#AnaJ1ClienteGet#MaccCPC#tok");
            // The helper answers with either a string or analysis data; a string counts as
            // failure, so callers must handle a null return.
            if (res.GetType() == typeof(string))
            {
                DEBUG(res);
                // On failure the string itself, not the handler's RawBuffer, goes to log
                // processing.
                _ = ProcessJ1Log(res);
                return null;
            }

            ERROR("AnaJ1Snap#AnaJ1ClienteUpdate#AnaJ1ClienteGet#MaccCPC#note");

            // Any non-string result is cast directly, so an unexpected type throws here instead of
            // returning null.
            var anaData = ((AnalysisDataElements)res);

            _ = ProcessJ1Log(_sessionService.Analyzer.Handler.RawBuffer);

            return anaData;
        }

        public override async Task<AnalysisPlayStatus> AnaJ1SnapStatus(CancellationToken cancelToken)
        {
            var res = await CommandsJ1.Analyzer.AnaSnapStatusAsync(_sessionService.Analyzer.Handler, cancelToken);
            _ = ProcessJ1Log(_sessionService.Analyzer.Handler.RawBuffer);
            return res;
        }

        public override async Task<bool> AnaClearUnsavedAnalyses(CancellationToken cancelToken)
        {
            var res = await CommandsJ1.Analyzer.AnaClearUnsavedAnalysesAsync(_sessionService.Analyzer.Handler, cancelToken);
            _ = ProcessJ1Log(_sessionService.Analyzer.Handler.RawBuffer);
            return res;
        }


        public override async Task<bool> AnaAutoZeroStart(CancellationToken cancelToken)
        {
            var res = await CommandsJ1.Analyzer.AnaAutoZeroStartAsync(_sessionService.Analyzer.Handler, false, cancelToken);
            _ = ProcessJ1Log(_sessionService.Analyzer.Handler.RawBuffer);
            return res;
        }

        #endregion //Analisi e Memorie

        #region MAINTENANCE

        public override async Task<(bool, byte, byte, byte, byte)> MaintenanceReminderRead(CancellationToken cancelToken)
        {
            // The helper's five-value tuple is returned unchanged.
            var res = await CommandsJ1.Analyzer.AnaReadNotifyMaintenance(_sessionService.Analyzer.Handler, cancelToken);
            _ = ProcessJ1Log(_sessionService.Analyzer.Handler.RawBuffer);
            return res;
        }

        public override async Task<bool> MaintenanceReminderWrite(bool enable, byte year, byte month, byte day, byte notice,
            CancellationToken cancelToken)
        {
            // The five values are forwarded in the order given, and the helper's success flag is
            // returned.
            var res = await CommandsJ1.Analyzer.AnaSetNotifyMaintenance(_sessionService.Analyzer.Handler, enable, year, month, day, notice, cancelToken);
            _ = ProcessJ1Log(_sessionService.Analyzer.Handler.RawBuffer);
            return res;
        }
        #endregion

        #region Uploads

        #endregion

        #region CLIENTI E SITI E INTERVENTI

        /// <summary>
        /// Only Item1 of the helper's result is returned, and any exception is logged by its
        /// message and becomes false, so a thrown error and a refused write look the same to the
        /// caller.
        /// </summary>
        public override async Task<bool> AnaOperatorsSet(ObservableCollection<Operator> ops, CancellationToken cancelToken)
        {
            try
            {
                var res = await CommandsJ1.Analyzer.AnaSetOperatorsAsync(_sessionService.Analyzer.Handler, ops, cancelToken);
                return res.Item1;
            }
            catch (Exception e)
            {
                ERROR(e.Message);
                return false;
            }
        }

        #endregion

        public override async Task<CommandConstants.e_PrintStatus> AnaPrintCurrent(CommandConstants.e_PrintTicket mode,
            CancellationToken cancelToken)
        {
            return await CommandsJ1.Printer.AnaPrintCurrentAnalysis(_sessionService.Analyzer.Handler,
                    mode,
                    cancelToken);
        }
        /// <summary>
        /// A null sample is forwarded as is to the helper.
        /// </summary>
        public override async Task<CommandConstants.e_PrintStatus> AnaPrintDb(uint memorySlotId, uint? sampleOrNullForAverage,
            CancellationToken cancelToken)
        {
            return await CommandsJ1.Printer.AnaPrintDbMemoryAnalysis(_sessionService.Analyzer.Handler,
            memorySlotId,
            sampleOrNullForAverage,
            cancelToken);
        }

        public override async Task<Cliente> AnaJ1ClienteGet(uint id, CancellationToken cancelToken)
        {
            return await CommandsJ1.Database.AnaPrintClienteGetAsync(_sessionService.Analyzer.Handler, id, cancelToken);
        }

        /// <summary>
        /// The Cliente returned comes from the helper, not the object passed in, so callers should
        /// use the returned instance.
        /// </summary>
        public override async Task<Cliente> AnaJ1ClienteUpdate(Cliente c, CancellationToken cancelToken)
        {
            ERROR("AnaJ1ClienteGet#MaccCPC#tok");
            var result = await CommandsJ1.Database.AnaEditClienteUpdateAsync(_sessionService.Analyzer.Handler, c, cancelToken);
            ERROR("AnaJ1ClienteGet#MaccCPC#note");
            return result;
        }
    }
}
