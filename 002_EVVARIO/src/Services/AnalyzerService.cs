/*
 * Abstract base for the services that drive one analyzer over a LibCommunicationManager link.
 * Subclasses supply the device data and the async operations: connection, configuration, fuels,
 * operators, snapshots, printing, backups, memory transfer and the calls whose names begin with
 * AnaJ1. The base holds the shared state: the session service, the communication manager, the
 * runtime platform read once at construction, and a Stage value. WaitStage polls Stage to step
 * through a sequence of stages. The messenger and memories service are looked up in the MvvmCross
 * IoC container on every access. Disposal stops the communication manager and releases it, after
 * which the liveness checks report false.
 */
using AASW08_Lib.Core.Communication;
using static AASW08_Lib.Core.Communication.CommandConstants;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using AASW08_Lib.Core.Utils;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using MvvmCross;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace EVVARIO.Services
{
    /// <summary>
    /// Holds the state every analyzer kind shares and declares the members each kind must
    /// implement; instances own their LibCommunicationManager and stop it on Dispose.
    /// </summary>
    public abstract class AnalyzerService : IDisposable
    {
        /// <summary>
        /// Result codes for the backup archive operations BackupArchiveFull, BackupArchiveList and
        /// BackupArchiveRestore.
        /// </summary>
        [Flags]
        public enum BackupArchiveErrors
        {
            None = 0,
            GeneralException = 1,
            CancelledByUser = 2,
            GeneralRestoreException = 3,
            FunctionNotAvailable = 4,
            WrongPath = 5
        }
        public abstract AASW08_Lib.Core.Data.Analyzer.e_AnalyzerType Family { get; }
        public abstract bool H20020 { get; }
        public abstract bool H20010 { get; }
        public abstract bool H20021 { get; }
        public abstract bool H2AnyKind { get; }
        public abstract bool J1 { get; }
        public abstract mitevex.j1grpc.J1Country J1Country { get; }
        public abstract string Model { get; }
        public abstract string SerialNumber { get; }
        public abstract e_DataLoggerModesU DataLoggerMode { get; }
        public abstract bool AnalysisIsDataLogger { get; }
        public abstract UNIT_TIME_ENUM DataLoggerIntervalUnit { get; }
        /// <summary>
        /// Unlike the surrounding getters, this takes the time unit as an argument, so the upper
        /// bound is asked for per unit rather than read as one fixed value.
        /// </summary>
        public abstract ushort DataLoggerIntervalMax(UNIT_TIME_ENUM timeEnum);
        public abstract ushort DataLoggerSamplesMax { get; }
        public abstract ushort DataLoggerInterval { get; }
        public abstract ushort DataLoggerSamples { get; }
        public abstract ushort MemoryPositionKx { get; }
        public abstract List<SensorLib> Sensors { get; }
        public abstract List<FuelLib> FuelsValid { get; }
        public abstract List<FuelLib> FuelsAll { get; }
        public abstract FuelLib FuelCurrent { get; }
        public abstract List<Operator> Operators { get; }
        public abstract byte? OperatorCurrentIndex { get; }
        public abstract List<byte> MeasuresListSelected { get; }
        public abstract List<byte> MeasuresListAvailable { get; }
        public abstract List<byte> ReportsListSelected { get; }
        public abstract IEnumerable<mitevex.j1grpc.AnalysisDataElement> J1MeasuresListAvailable { get; }
        public abstract IEnumerable<mitevex.j1grpc.AnalysisDataElement> J1MeasuresListSelected { get; }
        public abstract IEnumerable<mitevex.j1grpc.AnalysisDataElement> J1ReportsListAvailable { get; }
        public abstract IEnumerable<mitevex.j1grpc.AnalysisDataElement> J1ReportsListSelected { get; }
        public abstract List<byte> ReportsListAvailable { get; }
        public abstract byte AltitudeMU { get; }
        public abstract float Altitude { get; }
        public abstract uint RhAir { get; }
        public abstract int SnapElapsedMs { get; }
        /// <summary>
        /// Settable, unlike the properties around it, so callers can mark the memory slot list as
        /// fetched or invalidate it.
        /// </summary>
        public abstract bool MemorySlotsDownloaded { get; set; }
        public abstract List<MemorySlotLib> MemorySlots { get; }
        public abstract Headers ReportHeaders { get; }

        private e_RuntimePlatform? runtimePlatform;
        private SessionService sessionService;
        private LibCommunicationManager libComm;
        protected bool _Disposed;
        /// <summary>
        /// Falls back to false when LibComm is null, as it is after Dispose, so callers can query
        /// liveness at any time without a null check.
        /// </summary>
        public virtual bool IsAlive { get { return this.LibComm?.IsAlive ?? false; } }
        public virtual bool IsPingable { get { return this.LibComm?.IsPingable ?? false; } }
        private KxSessionManager kxSession;
        /// <summary>
        /// Plain pass-through to kxSession with no validation; assigning null is accepted.
        /// </summary>
        internal KxSessionManager KxSession
        {
            get { return this.kxSession; }
            set { this.kxSession = value; }
        }

        private e_AnaServiceStage stage;
        /// <summary>
        /// Unsynchronized get/set; WaitStage polls this value in a loop while other code moves it
        /// between stages.
        /// </summary>
        public e_AnaServiceStage Stage { get { return this.stage; } set { this.stage = value; } }


        /// <summary>
        /// Looks the number up in the FuelsAll list through FuelLib.FuelByNumber and returns
        /// whatever that call puts in its out parameter, so the result depends on what the subclass
        /// currently holds in FuelsAll.
        /// </summary>
        public FuelLib FuelByNumber(uint n)
        {
            FuelLib.FuelByNumber(n, this.FuelsAll, out var f);
            return f;
        }

        #region Messenger
        /// <summary>
        /// Resolves the messenger from the IoC container on every get instead of caching it, so
        /// each use sees the instance registered at that moment.
        /// </summary>
        private MvvmCross.Plugin.Messenger.IMvxMessenger ResolvedMessenger
        {
            get { return Mvx.IoCProvider.Resolve<MvvmCross.Plugin.Messenger.IMvxMessenger>(); }
        }
        #endregion
        #region MemoriesService
        private IMemoriesService ResolvedMemoriesService { get { return Mvx.IoCProvider.Resolve<IMemoriesService>(); } }
        #endregion

        /// <summary>
        /// Subclasses pass in the session and communication objects; the runtime platform is read
        /// once here and stays null if the resolved IUtilInfo is null.
        /// </summary>
        protected AnalyzerService(SessionService sessionService, LibCommunicationManager libComm)
        {
            this.sessionService = sessionService;
            this.libComm = libComm;
            this.runtimePlatform = Mvx.IoCProvider.Resolve<Interfaces.IUtilInfo>()?.RuntimePlatform;
            AS_I("AnalyzerService ctor", "AnalyzerService");
        }

        /// <summary>
        /// Standard dispose pattern: managed cleanup runs through Dispose(true), then finalization
        /// is suppressed because nothing is left for the finalizer to do.
        /// </summary>
        public void Dispose()
        {
            string message = "Dispose"; string caller = "AnalyzerService";
            AS_D(message, caller);
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Guarded by _Disposed so repeated calls do nothing; when called from the finalizer
        /// (disposing false) the communication manager is left alone and only the flag is set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this._Disposed) { return; }
            if (disposing)
            {
                try
                {
                    AS_D("", "");
                    // Stop(true) runs before the field is cleared; if Stop throws, the exception
                    // is logged and swallowed, libComm keeps its reference, and _Disposed is still
                    // set below, so no later call will retry the stop.
                    this.libComm?.Stop(true);
                    this.libComm = null;
                }
                catch (Exception ex)
                {
                    AS_E("null excep", ex, "");
                }
            }
            _Disposed = true;
        }

        /// <summary>
        /// Finalizer path, reached only if Dispose() was never called, because Dispose() suppresses
        /// finalization.
        /// </summary>
        ~AnalyzerService()
        {
            Dispose(false);
        }

        #region Protected properties
        /// <summary>
        /// Protected and internal views of the private state, so subclasses and the assembly can
        /// read but not replace it.
        /// </summary>
        protected e_RuntimePlatform? RuntimePlatform => this.runtimePlatform;
        internal LibCommunicationManager LibComm => this.libComm;
        /// <summary>
        /// Each read goes through ResolvedMessenger and hits the IoC container again.
        /// </summary>
        protected MvvmCross.Plugin.Messenger.IMvxMessenger Messenger => this.ResolvedMessenger;
        protected IMemoriesService MemoriesService => this.ResolvedMemoriesService;
        protected SessionService SessionSrv => this.sessionService;
        public abstract AASW08_Lib.Core.Data.Analyzer.InfoService Infoservice { get; }
        /// <summary>
        /// If the link reports BLE printing support, printing is allowed whatever the printer type.
        /// Otherwise it is allowed only for a printer that is not BLE. With LibComm null the
        /// comparison is false, so for example a BLE printer gives CanPrint false.
        /// </summary>
        internal bool CanPrint => this.LibComm?.PrintBleSupported == true ? true : !this.PrinterIsBle;
        public abstract bool PrinterIsBle { get; }
        #endregion
        #region Stop & anaservices
        public abstract Task<bool> AnaStop(CancellationToken cancelToken);

        public abstract Task<bool> AnaDownloadFuelsAll(CancellationToken cancelToken);

        public abstract Task<bool> AnaDownloadFuelCurrent(CancellationToken cancelToken);

        public abstract Task<FuelLib> FuelSet(FuelLib editOrNewFuel, CancellationToken cancelToken);

        /// <summary>
        /// Returns a success flag with two strings whose meaning the implementing class defines.
        /// </summary>
        public abstract Task<(bool, string, string)> AnaPing(CancellationToken cancelToken);

        public abstract Task<bool> AnaPump(bool on, CancellationToken cancelToken);

        public abstract Task<bool> AnaConfigGet(CancellationToken cancelToken);

        public abstract Task<bool> AnaConfigSet(CancellationToken cancelToken);

        public abstract Task<bool> AnaConfigMeasListSet(CancellationToken cancelToken);

        public abstract Task<bool> AnaOperators(CancellationToken cancelToken);

        public abstract Task<bool> AnaSensors(CancellationToken cancelToken);

        public abstract Task<DataOutput> AnaSnap(CancellationToken cancelToken);

        public abstract Task<bool> AnaClearUnsavedAnalyses(CancellationToken cancelToken);

        public abstract Task<bool> AnaAnalysisToggle(e_AnalysisDataloggerCmd desiredStatus, CancellationToken cancelToken);

        public abstract Task<bool> AnaAutoZeroStart(CancellationToken cancelToken);

        /// <summary>
        /// Returns a success flag followed by four bytes that presumably mirror the enable, year,
        /// month, day and notice values written by MaintenanceReminderWrite, in that order.
        /// </summary>
        public abstract Task<(bool, byte, byte, byte, byte)> MaintenanceReminderRead(CancellationToken cancelToken);

        public abstract Task<bool> MaintenanceReminderWrite(bool enable, byte year, byte month, byte day, byte notice, CancellationToken cancelToken);

        /// <summary>
        /// Esegui un backup di tutti i dati row (copiali nella cartella scelta)
        /// </summary>
        /// <param name="backupFolder"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        public abstract Task<BackupArchiveErrors> BackupArchiveFull(string backupFolder, Action<int> progressDelegate, CancellationToken cancelToken);

        /// <summary>
        /// Dato il *percorso del backup* ritorna la lista dei contenuti
        /// </summary>
        /// <param name="backupFolder"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        public abstract Task<(BackupArchiveErrors, List<BackupItem>)> BackupArchiveList(string backupFolder, CancellationToken cancelToken);

        /// <summary>
        /// Dato il *percorso del backup* ripristina l'archivio dati
        /// Una volta azionato questo comando bisogna riavviare l'app
        /// </summary>
        /// <param name="backupFullPath"></param>
        /// <param name="progressDelegate"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        public abstract Task<BackupArchiveErrors> BackupArchiveRestore(string backupFullPath, Action<int> progressDelegate, CancellationToken cancelToken);

        public abstract Task<mitevex.j1grpc.Clienti> AnaJ1DownloadClientiLight(CancellationToken cancelToken);

        public abstract Task<List<TabCustomer>> AnaJ1DownloadClientiFull(List<mitevex.j1grpc.Cliente> clientiLight, CancellationToken cancelToken);

        public abstract Task<mitevex.j1grpc.Siti> AnaJ1DownloadSiti(uint clienteId, Action<int> progressDelegate, CancellationToken cancelToken);

        public abstract Task<mitevex.j1grpc.Interventi> AnaJ1DownloadInterventi(uint sitoId, Action<int> progressDelegate, CancellationToken cancelToken);

        public abstract Task<mitevex.j1grpc.Analyses> AnaJ1DownloadAnalisi(uint interventoId, Action<int> progressDelegate, CancellationToken cancelToken);

        public abstract Task<mitevex.j1grpc.AnalysisDataElements> AnaJ1Snap(CancellationToken cancelToken);

        public abstract Task<mitevex.j1grpc.AnalysisPlayStatus> AnaJ1SnapStatus(CancellationToken cancelToken);

        public abstract Task<bool> AnaAnalysisSaveManual(CancellationToken cancelToken);

        public abstract Task<bool> AnaJ1AnalysisDone(CancellationToken cancelToken);

        /// <summary>
        /// Carica sull'analizzatore TUTTE le storiche
        /// </summary>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        public abstract Task<bool> AnalysisDownloadAll(bool registryOnly, CancellationToken cancelToken);

        public abstract Task<bool> AnaJ1MemoriesExists(TabCustomer customerToUpload, CancellationToken cancelToken);

        public abstract Task<bool> AnaScontrinoHeadersGet(CancellationToken cancelToken);

        public abstract Task<bool> AnaScontrinoHeadersSet(Headers headers, CancellationToken cancelToken);

        public abstract Task<bool> AnaOperatorsSet(ObservableCollection<Operator> ops, CancellationToken cancelToken);

        public abstract Task<e_PrintStatus> AnaPrintCurrent(e_PrintTicket mode, CancellationToken cancelToken);

        /// <summary>
        /// The first argument is a memory slot id or a J1 analysis id depending on the analyzer
        /// kind; passing null for the sample selects the average rather than a single sample.
        /// </summary>
        public abstract Task<e_PrintStatus> AnaPrintDb(uint memorySlotIdOrJ1AnalysisId, uint? sampleNumOrNullForAVG, CancellationToken cancelToken);
        #region 1. REQUEST / LET'S GO
        // 1. This is the initial guy that send the clean command and all memories
        /// <summary>
        /// Invia tutte le memorie contenute dentro l'analizzatore, se sample == null carica la media!
        /// </summary>
        /// <param name="memories"></param>
        /// <returns></returns>
        public abstract Task<UploadReturn> MemoriesUpload(IEnumerable<TabCustomer> memories, uint? sampleOrNullForAverage, uint? chemistUploadPositionOrNullForFirstFree, bool uploadForPrinting, bool surnameFirst, uint? j1InterventoId, bool registryOnly, CancellationToken cancelToken);
        /// <summary>
        /// Result of MemoriesUpload: success, plus optional ids that the caller uses to print the
        /// uploaded station and then remove the J1 customer record.
        /// </summary>
        public class UploadReturn
        {
            /// <summary>
            /// Success
            /// </summary>
            public bool Success { get; set; }
            /// <summary>
            /// InMemory station id to print, used for printing observations
            /// </summary>
            public uint? ToPrint { get; set; }
            /// <summary>
            /// J1: TabCustomerId to delete after print
            /// </summary>
            public uint? J1CustomerTabIdToDeleteAfterPrint { get; set; }

            /// <summary>
            /// Plain constructor; the nullable ids stay null when nothing has to be printed or
            /// deleted.
            /// </summary>
            public UploadReturn(bool success, uint? idToPrint, uint? j1CustomerTabToDeleteAfterPrint)
            {
                Success = success; ToPrint = idToPrint; J1CustomerTabIdToDeleteAfterPrint = j1CustomerTabToDeleteAfterPrint;
            }
        }
        #endregion
        public abstract Task<bool> ConfigSet(AnalyzerConfiguration config, CancellationToken cancelToken);
        public abstract Task<bool> ConfigMeasListSet(AnalyzerConfiguration config, CancellationToken cancelToken);

        /// <summary>
        /// Invia qualsiasi comando di aggiornamento legato alla mutazione del carburante
        /// </summary>
        /// <param name="userFuel"></param>
        /// <returns></returns>
        public abstract Task<bool> FuelUpdateUser(FuelLib userFuel);

        /// <summary>
        /// Downloads one memory slot and converts it into a customer and intervention pair; the
        /// note dictionary is keyed by 1-based sample number, and the optional J1 customer and site
        /// are attached to the result.
        /// </summary>
        public abstract Task<(EVVARIO.Models.TabCustomer, EVVARIO.Models.TabIntervento)> AnalysisDownloadSingleRecord(ushort memorySlotNumber, Dictionary<uint, string> sampleNotes1Based, EVVARIO.Models.TabCustomer j1CustomerToAttach, EVVARIO.Models.TabSito j1SiteToAttach, CancellationToken cancelToken);

        public abstract Task<mitevex.j1grpc.Cliente> AnaJ1ClienteGet(uint id, CancellationToken cancelToken);

        public abstract Task<mitevex.j1grpc.Cliente> AnaJ1ClienteUpdate(mitevex.j1grpc.Cliente c, CancellationToken cancelToken);

        public abstract Task<mitevex.j1grpc.Cliente> AnaJ1ClienteCreate(mitevex.j1grpc.Cliente c, CancellationToken cancelToken);

        public abstract Task<mitevex.j1grpc.Sito> AnaJ1SitoGet(uint id, CancellationToken cancelToken);

        public abstract Task<mitevex.j1grpc.Sito> AnaJ1SitoUpdate(mitevex.j1grpc.Sito s, CancellationToken cancelToken);

        public abstract Task<mitevex.j1grpc.Sito> AnaJ1SitoCreate(mitevex.j1grpc.Sito s, CancellationToken cancelToken);

        public abstract Task<mitevex.j1grpc.Intervento> AnaJ1InterventoGet(uint id, CancellationToken cancelToken);

        public abstract Task<mitevex.j1grpc.Intervento> AnaJ1InterventoUpdate(mitevex.j1grpc.Intervento i, CancellationToken cancelToken);

        /// <summary>
        /// Mantiene valorizzata col nuovo id la propietà i.Id
        /// </summary>
        /// <param name="i"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        public abstract Task<mitevex.j1grpc.Intervento> AnaJ1InterventoCreate(mitevex.j1grpc.Intervento i, CancellationToken cancelToken);

        public abstract Task<mitevex.j1grpc.Analysis> AnaJ1AnalysisCreate(mitevex.j1grpc.Analysis a, CancellationToken cancelToken);

        public abstract Task<mitevex.j1grpc.Analysis> AnaJ1AnalysisUpdate(mitevex.j1grpc.Analysis a, CancellationToken cancelToken);

        public abstract Task<mitevex.j1grpc.Fuel> AnaJ1FuelCreate(mitevex.j1grpc.Fuel f, CancellationToken cancelToken);

        public abstract Task<mitevex.j1grpc.Fuel> AnaJ1FuelUpdate(mitevex.j1grpc.Fuel f, CancellationToken cancelToken);

        public abstract Task<mitevex.j1grpc.Fuel> AnaJ1FuelDelete(uint id, CancellationToken cancelToken);

        public abstract Task<bool> AnaJ1PrintDbDeleteAfter(uint clienteId, CancellationToken cancelToken);

        /// <summary>
        /// Returns the system info message from the J1 gRPC contract.
        /// </summary>
        public abstract Task<mitevex.j1grpc.SdkSysInfo> AnaVersionSystem(CancellationToken cancelToken);

        public abstract Task<bool> AnaInfoservice(CancellationToken cancelToken);
        /// <summary>
        /// Takes a string that is combined into the CRC computation and returns a success flag with
        /// a string result.
        /// </summary>
        public abstract Task<(bool, string)> AnaDataStats(string crcAddon, CancellationToken cancelToken);
        #endregion

        #region Connect && pairing
        /// <summary>
        /// Update extension method, fai una connessione seriale/ble o ble+scan
        /// </summary>
        /// <param name="analyzer"></param>
        /// <param name="timeoutMs"></param>
        /// <returns>true if force connection fallback {=0, succeeded ConnectRetry} {=1, failed} {=2, succeeded with renew}, {=3, connection cancelled}</returns>
        public abstract Task<int> Connect(Device analyzer, int timeoutMs, CancellationToken cancelToken);

        /// <summary>
        /// Like Connect, takes a device and timeout; pairModeFast chooses the pairing variant and
        /// the bool reports the outcome.
        /// </summary>
        public abstract Task<bool> Bootstrap(Device analyzer, int timeoutMs, bool pairModeFast, CancellationToken cancelToken);

        /// <summary>
        /// Invia il comand di stop indipendentemente se sia in corso una analisi
        /// Lanciare questa procedura prima di una analisi in modo da porre l'analizzatore in modalità command!
        /// Questa procedura ci porta nello stage stage 2
        /// </summary>
        public abstract void Stop(string caller);

        /// <summary>
        /// Hook that subclasses implement to report progress of long operations by type, percentage
        /// and text.
        /// </summary>
        protected abstract void ProgressChanged(EVVARIO.Functions.e_ProgressType type, int progress, string message, string description);

        /// <summary>
        /// Va invocata dopo la connessione fabbricato, preconfigurazioni. Non importa se connessione seriale o spp
        /// </summary>
        /// <param name="caller"></param>
        public abstract void AnalysisStart(string caller, CancellationToken cancelToken);
        #endregion

        /// <summary>
        /// Logging helpers: CallerMemberName fills caller with the calling member's name unless one
        /// is passed, and every entry is written as "caller: message" under the AnalyzerService
        /// tag.
        /// </summary>
        protected void AS_D(string message, [CallerMemberName] string caller = "AS_D") => Logger.D($"{caller}: {message}", "AnalyzerService");
        protected void AS_I(string message, [CallerMemberName] string caller = "AS_I") => Logger.I($"{caller}: {message}", "AnalyzerService");
        protected void AS_W(string message, [CallerMemberName] string caller = "AS_W") => Logger.W($"{caller}: {message}", "AnalyzerService");
        /// <summary>
        /// The exception is optional and handed to Logger.E together with the formatted message.
        /// </summary>
        protected void AS_E(string message, Exception ex = null, [CallerMemberName] string caller = "AS_E") => Logger.E($"{caller}: {message}", ex, "AnalyzerService");

        #region Waiting services
        /// <summary>
        /// Waits until Stage equals targetStage, then sets it to nextStage and returns the stage it
        /// matched; throws if the target never appears within the timeout.
        /// </summary>
        internal async Task<e_AnaServiceStage> WaitStage(e_AnaServiceStage targetStage, e_AnaServiceStage nextStage, int timeoutMs = 5000)
        {
            var waitFor = targetStage;
            var next = nextStage;
            var timeout = timeoutMs;
            // Polls every 10 ms, so the attempt count is timeoutMs / 10: the default 5000 ms gives
            // 500 attempts. Each Task.Delay can last longer than 10 ms, so the real wait may
            // exceed timeoutMs. A timeout below 10 ms gives 0 attempts, and the stage is checked
            // only once, without waiting.
            var step = 10;
            var timeoutAttempts = timeout / step;
            // The loop ends early as soon as the target is seen; ConfigureAwait(false) lets the
            // continuations run without returning to the caller's synchronization context.
            while (timeoutAttempts-- > 0 && this.Stage != waitFor) { await Task.Delay(step).ConfigureAwait(false); }
            // On timeout Stage is left unchanged and the message names both the awaited and the
            // intended next stage.
            if (this.Stage != waitFor) { throw new Exception($"Failed waiting for {waitFor} after {timeout}ms, abort at {next}"); }
            // Read after the successful check, so this normally equals targetStage unless another
            // thread changed Stage between the two reads.
            var previous = this.Stage;
            this.Stage = next;
            return previous;
        }
        #endregion

        /// <summary>
        /// Passes the raw alarm bytes to the subclass, which decodes and applies them.
        /// </summary>
        public abstract Task<bool> UpdateAlarms(byte[] rawAlarmsKx);
    }
}
