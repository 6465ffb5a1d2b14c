    /*
     * Most overrides adapt one analyzer operation to the gRPC connection by wrapping a single call
     * in AnalyzerServiceExecutor<T>.ANATEMPLATE, passing this class and a boolean flag, and
     * returning the task that wrapper produces. Inside the wrapper the work goes to one of three
     * places: the DbClient or AnaClient stubs on vcom, CommandsJ1 routines that take Handler, or
     * helpers such as FuelDataGetAsync and PrintStatusAsync. The constructor gives the same
     * VComGrpc instance both to the base class, through a LibCommunicationManager, and to the vcom
     * field, and Dispose clears that field before the base class cleans up. BackupArchiveList and
     * Connect do their work directly, without the wrapper.
     */
    using EVVARIO.Models;
    using EVVARIO.Services;
	using AASW08_Lib.Core.Communication;
	using mitevex.j1grpc;
	using System;
	using System.Collections.Generic;
	using System.IO;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Security.Cryptography;
    using System.Threading;
    using System.Threading.Tasks;
	using SYBENO.Interfaces;
	using Sw.VComGrpc;
	using AASW08_Lib.Core.Communication.J1;

	namespace SYBENO.Services
    {
        public sealed partial class JGrpcAnalyzerService : JAnalyzerService
        {
			/// <summary>
			/// Shared gRPC connection that supplies the DbClient and AnaClient stubs and the
			/// ConnectStart call; it is null after Dispose, so members that read it must not run
			/// after disposal.
			/// </summary>
			VComGrpc vcom;

			/// <summary>
			/// The same vcomGrpc object is passed to the base class inside a
			/// LibCommunicationManager for the Analyzer device family and is also kept here, so
			/// both layers talk over one connection.
			/// </summary>
			public JGrpcAnalyzerService(SessionService sessionService, VComGrpc vcomGrpc) : base(sessionService, new LibCommunicationManager(vcomGrpc, CommunicationEnums.e_DeviceFamily.Analyzer, 0))
			{
				vcom = vcomGrpc;			
			}

			protected override void Dispose(bool disposing)
			{
				// Once _Disposed is set, the method returns before base.Dispose, so a second call
				// does nothing at either level.
				if (_Disposed) return;
				// Only the explicit dispose path clears vcom; a call with disposing false goes
				// straight to the base class.
				if (disposing)
				{
					if (vcom != null)
					{
						vcom = null;
					}
				}
				base.Dispose(disposing);
			}

			public override async Task<bool> AnaStop(CancellationToken cancelToken)
			{
				// No remote call is made; the zero delay only gives the async method an await, and
				// the result is always true.
				await Task.Delay(0);
				return true;
			}

			public override Task<bool> AnaDownloadFuelsAll(CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					var cr = await FuelDataGetAsync(cancelToken);
					// Awaiting Task.FromResult(cr) just yields cr, so each wrapped lambda in this
					// class returns the helper's or stub's result unchanged.
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<bool> AnaDownloadFuelCurrent(CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					// Unlike AnaDownloadFuelsAll, this helper is called without cancelToken.
					var cr = await UpdateFuelAtAnalyzerAsync();
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Fuel> AnaJ1FuelCreate(Fuel f, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Fuel>.ANATEMPLATE(async () =>
				{
					var cr = await FuelCreateAsyncAwait(f);
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Fuel> AnaJ1FuelUpdate(Fuel f, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Fuel>.ANATEMPLATE(async () =>
				{
					var cr = await FuelUpdateAsyncAwait(f);
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Fuel> AnaJ1FuelDelete(uint id, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Fuel>.ANATEMPLATE(async () =>
				{
					// The request is a Fuel with only FuelId set, so the server identifies the
					// record to delete by id alone; the returned Fuel is whatever the server
					// replies with.
					var cr = await vcom.DbClient.FuelDeleteAsync(new Fuel { FuelId = id }, cancellationToken: cancelToken);
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<(bool, string, string)> AnaPing(CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<(bool ok, string controlMessage, string action)>.ANATEMPLATE(async () =>
				{
					(bool ok, string controlMessage, string action) cr = new(true, "OK", "");
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<bool> AnaPump(bool on, CancellationToken cancelToken)
			{
				 return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					var cr = await PumpGasUpdateAsync(on, cancelToken);
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<bool> AnaConfigGet(CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					var cr = await AnalyzerSetExternalConfiguration(cancelToken);
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<bool> AnaOperators(CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					return await GetOperatorsAsync();
				}, this, false);
			}

			public override Task<bool> AnaOperatorsSet(System.Collections.ObjectModel.ObservableCollection<AASW08_Lib.Core.Data.Analyzer.Operator> ops, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					return await UpdateAnalizzatoreOperatoriAsync(ops);
				}, this, false);
			}

			public override Task<bool> AnaSensors(CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					return await GetMeasuringSensorList(cancelToken);
				}, this, false);
			}

			public override async Task<AnalysisDataElements> AnaJ1Snap(CancellationToken cancelToken)
			{
				return await AnalyzerServiceExecutor<AnalysisDataElements>.ANATEMPLATE(async () =>
				{
					// The as cast yields null if the snapshot result is not an
					// AnalysisDataElements, so callers can receive null rather than an exception.
					return await CommandsJ1.Analyzer.AnaSnapAsync(Handler, cancelToken) as AnalysisDataElements;
				}, this, false); ;
			}

			public override async Task<AnalysisPlayStatus> AnaJ1SnapStatus(CancellationToken cancelToken)
			{
				return await AnalyzerServiceExecutor<AnalysisPlayStatus>.ANATEMPLATE(async () =>
				{
					return await CommandsJ1.Analyzer.AnaSnapStatusAsync(Handler, cancelToken);
				}, this, false);
			}

			public override Task<bool> AnaClearUnsavedAnalyses(CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					// The command's result is discarded; the method reports true whenever this
					// call completes without throwing.
					var cr = await CommandsJ1.Analyzer.AnaClearUnsavedAnalysesAsync(Handler, cancelToken);
					return await Task.FromResult(true);
				}, this, false);
			}

			public override Task<bool> AnaAnalysisToggle(AASW08_Lib.Core.Data.Analyzer.e_AnalysisDataloggerCmd desiredStatus, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					var cr = await CmdWorkerAsync(desiredStatus);
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<bool> AnaJ1AnalysisDone(CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					var cr = await PutAnalysisDonenAsync();
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<bool> AnaAutoZeroStart(CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					var cr = await CommandsJ1.Analyzer.AnaAutoZeroStartAsync(Handler, false, cancelToken);
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<(bool, byte, byte, byte, byte)> MaintenanceReminderRead(CancellationToken cancelToken)
			{
				// This is the only wrapper here that passes true as the last ANATEMPLATE argument;
				// every other wrapper in the class passes false.
				return AnalyzerServiceExecutor<(bool enable, byte year, byte month, byte day, byte notice)>.ANATEMPLATE(async () =>
				{
					var cr = await ReminderDateGetAsync();
					return await Task.FromResult(cr);
				}, this, true);               
			}

			public override Task<bool> MaintenanceReminderWrite(bool enable, byte year, byte month, byte day, byte notice, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					// Only year, month and day reach SetReminderAsync; the enable and notice
					// arguments are not forwarded, and neither is cancelToken.
					var cr = await SetReminderAsync(year, month, day);
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Clienti> AnaJ1DownloadClientiLight(CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Clienti>.ANATEMPLATE(async () =>
				{
					var cr = await ClientsGetAsync();
					return await Task.FromResult(cr);
				}, this, false);
			}

			/// <summary>
			/// progressDelegate and cancelToken are accepted for the signature but not used; the
			/// list is read for clienteId alone.
			/// </summary>
			public override Task<Siti> AnaJ1DownloadSiti(uint clienteId, Action<int> progressDelegate, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Siti>.ANATEMPLATE(async () =>
				{
					var cr = await ReadSitiListAsync(clienteId);
					return await Task.FromResult(cr);
				}, this, false);
			}

			/// <summary>
			/// As with sites, the progress callback and token are not passed on; only sitoId
			/// selects the interventions.
			/// </summary>
			public override Task<Interventi> AnaJ1DownloadInterventi(uint sitoId, Action<int> progressDelegate, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Interventi>.ANATEMPLATE(async () =>
				{
					var cr = await ReadInterventiListAsync(sitoId);
					return await Task.FromResult(cr);
				}, this, false);
			}

			/// <summary>
			/// The analyses list is selected by interventoId only; progressDelegate and cancelToken
			/// are unused here.
			/// </summary>
			public override Task<Analyses> AnaJ1DownloadAnalisi(uint interventoId, Action<int> progressDelegate, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Analyses>.ANATEMPLATE(async () =>
				{
					var cr = await ReadAnalysisListAsync(interventoId);
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<bool> AnaConfigSet(CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					// Sends the current _configExt as it stands; success means the stub returned a
					// non-null reply, not that the device validated the values.
					var cr = await vcom.AnaClient.ExternalConfigSetAsync(_configExt, cancellationToken: cancelToken) != null;
					return await Task.FromResult(cr);
				}, this, false);
			}
			public override Task<bool> AnaConfigMeasListSet(CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					// The selected measures are wrapped in a new AnalysisDataElements via its List
					// initializer, and a non-null reply counts as success.
					var cr = await vcom.AnaClient.AnalysisMeasureListSetAsync(new AnalysisDataElements { List = { J1MeasuresListSelected } }, cancellationToken: cancelToken) != null;
					return await Task.FromResult(cr);
				}, this, false);
			}
			public override Task<bool> AnaAnalysisSaveManual(CancellationToken cancelToken)
			{
				// Manual save reuses the toggle path with BeginOrStopAndSave, so it gets the same
				// wrapper and worker as AnaAnalysisToggle.
				return AnaAnalysisToggle(AASW08_Lib.Core.Data.Analyzer.e_AnalysisDataloggerCmd.BeginOrStopAndSave, cancelToken);
			}
			public override Task<CommandConstants.e_PrintStatus> AnaPrintCurrent(CommandConstants.e_PrintTicket mode, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<CommandConstants.e_PrintStatus>.ANATEMPLATE(async () =>
				{
					var cr = await PrintStatusAsync(mode, cancelToken);
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<CommandConstants.e_PrintStatus> AnaPrintDb(uint j1DbAnalysisId, uint? sampleNumOrNullForAVG, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<CommandConstants.e_PrintStatus>.ANATEMPLATE(async () =>
				{
					// sampleNumOrNullForAVG is forwarded as given; the parameter name marks null
					// as the average case, and the printer routine chooses between the two.
					var cr = await CommandsJ1.Printer.AnaPrintDbMemoryAnalysis(Handler, j1DbAnalysisId, sampleNumOrNullForAVG, cancelToken);
					return await Task.FromResult(cr);
				}, this, false);
			}
			public override async Task<bool> AnaJ1PrintDbDeleteAfter(uint clienteId, CancellationToken cancelToken)
			{
				return await AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					// No remote work is done and clienteId is ignored; the wrapped call always
					// produces true.
					return await Task.FromResult(true);
				}, this, false);
			}

			public override Task<Cliente> AnaJ1ClienteGet(uint id, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Cliente>.ANATEMPLATE(async () =>
				{
					var cr = await vcom.DbClient.GetClienteAsync(new Cliente { ClienteId = id }, cancellationToken: cancelToken);
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Cliente> AnaJ1ClienteCreate(Cliente c, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Cliente>.ANATEMPLATE(async () =>
				{
					var cr = await vcom.DbClient.CreateClienteAsync(c, cancellationToken: cancelToken);
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Cliente> AnaJ1ClienteUpdate(Cliente c, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Cliente>.ANATEMPLATE(async () =>
				{
					var cr = await vcom.DbClient.UpdateClienteAsync(c, cancellationToken: cancelToken);
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Sito> AnaJ1SitoGet(uint id, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Sito>.ANATEMPLATE(async () =>
				{
					var cr = await vcom.DbClient.GetSitoAsync(new Sito { SitoId = id }, cancellationToken: cancelToken);
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Sito> AnaJ1SitoCreate(Sito c, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Sito>.ANATEMPLATE(async () =>
				{
					var cr = await vcom.DbClient.CreateSitoAsync(c, cancellationToken: cancelToken);
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Sito> AnaJ1SitoUpdate(Sito c, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Sito>.ANATEMPLATE(async () =>
				{
					var cr = await vcom.DbClient.UpdateSitoAsync(c, cancellationToken: cancelToken);
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Intervento> AnaJ1InterventoGet(uint id, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Intervento>.ANATEMPLATE(async () =>
				{
					var cr = await vcom.DbClient.GetInterventoAsync(new Intervento { InterventoId = id }, cancellationToken: cancelToken);
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Intervento> AnaJ1InterventoCreate(Intervento c, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Intervento>.ANATEMPLATE(async () =>
				{
					// Creation goes through ProtoInterventoAcceptAsync instead of a DbClient
					// create stub, unlike clients and sites above.
					var cr = await ProtoInterventoAcceptAsync(c);
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Intervento> AnaJ1InterventoUpdate(Intervento c, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Intervento>.ANATEMPLATE(async () =>
				{
					var cr = await ProtoInterventoUpdateAsync(c);
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Analysis> AnaJ1AnalysisCreate(Analysis c, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Analysis>.ANATEMPLATE(async () =>
				{
					// Analyses are created through ProtoAnalysisAcceptAsync, following the same
					// pattern as interventions rather than calling DbClient directly.
					var cr = await ProtoAnalysisAcceptAsync(c);
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Analysis> AnaJ1AnalysisUpdate(Analysis c, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Analysis>.ANATEMPLATE(async () =>
				{
					var cr = await ProtoAnalysisUpdateAsync(c);
					return await Task.FromResult(cr);
				}, this, false);
			}
			public override Task<mitevex.j1grpc.SdkSysInfo> AnaVersionSystem(CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<mitevex.j1grpc.SdkSysInfo>.ANATEMPLATE(async () =>
				{
					// The version info is stored in _sysInfo as well as returned, so later readers
					// of that field see the most recent result.
					var cr = _sysInfo = await SdkInfoVersionGetAsync();
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<bool> AnaInfoservice(CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					return await ServiceAddressUpdateAsync();
				}, this, false);
			}

			/// <summary>
			/// Runs synchronously and returns an already completed task; the list is never null,
			/// and on error it is returned together with GeneralException.
			/// </summary>
			public override Task<(BackupArchiveErrors, List<BackupItem>)> BackupArchiveList(string backupFolder, CancellationToken cancelToken)
			{
				var items = new List<BackupItem>();
				try
				{
					// GetFiles with a pattern searches only the top level of backupFolder; the
					// Select is deferred, so each later enumeration of all builds fresh BackupItem
					// objects.
					var all = Directory.GetFiles(backupFolder, "*.mem").Select(file => new BackupItem(file));
					// Count() enumerates the deferred sequence once just for logging, before
					// filtering enumerates it again.
					AS_I($"({all.Count()}) ({backupFolder})");
					// Only items that FilterValids accepts for this Family and serial number are
					// kept, ordered newest first by file creation time in UTC.
					items.AddRange(
							BackupItem.FilterValids(Family, SerialNumber.ToString(), all)
							.OrderByDescending(item => File.GetCreationTimeUtc(item.File))
							.ToList()
							);
					// ToList finishes before AddRange, so an exception thrown before this point
					// leaves items empty rather than partly filled.
					AS_I($"Filter in ({items.Count}) from ({backupFolder})");
				}
				catch (Exception ex)
				{
					// Any exception, such as a missing folder, is logged and mapped to
					// GeneralException instead of propagating to the caller.
					AS_E($"", ex);
					return Task.FromResult(
						(BackupArchiveErrors.GeneralException, items)
						);
				}
				return Task.FromResult(
					(BackupArchiveErrors.None, items)
					);
			}

			public override async Task<int> Connect(Device analyzer, int timeoutMs, CancellationToken cancelToken)
			{
				int CR_OK = 0;
				int CR_ERR = -1;
				AS_I($"");
				// The scan timeout comes from the connection layer, while timeoutMs is passed on
				// as the connect timeout; cancelToken is not used. A ConnectStart result of 0 maps
				// to 0, and any other value, for example 3, maps to -1.
				var cr = vcom.ConnectStart(analyzer.ConnectionId, MITEVEX.VCom.LayerUtility.ScanTimeoutMS(vcom.Layer), timeoutMs) == 0;
				// The zero delay only gives the async method an await; the connection start above
				// runs synchronously.
				await Task.Delay(0);
				return cr ? CR_OK : CR_ERR;
			}
		}
	}
