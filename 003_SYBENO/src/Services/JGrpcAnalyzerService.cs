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

	namespace SYBENO.Services
    {
        public sealed class JGrpcAnalyzerService : JAnalyzerService
        {
			VComGrpc vcom;

			public JGrpcAnalyzerService(SessionService sessionService, VComGrpc vcomGrpc) : base(sessionService, new LibCommunicationManager(vcomGrpc, CommunicationEnums.e_DeviceFamily.J1, 0))
			{
				vcom = vcomGrpc;			
			}

			protected override void Dispose(bool disposing)
			{
				if (_Disposed) return;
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
				var cr = true;
				await Task.Delay(0);
				return cr;
			}

			public override Task<bool> AnaDownloadFuelsAll(CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					var cr = true;
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<bool> AnaDownloadFuelCurrent(CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					var cr = true;
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Fuel> AnaJ1FuelCreate(Fuel f, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Fuel>.ANATEMPLATE(async () =>
				{
					var cr = new mitevex.j1grpc.Fuel();
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Fuel> AnaJ1FuelUpdate(Fuel f, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Fuel>.ANATEMPLATE(async () =>
				{
					var cr = new mitevex.j1grpc.Fuel();
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Fuel> AnaJ1FuelDelete(uint id, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Fuel>.ANATEMPLATE(async () =>
				{
					var cr = new mitevex.j1grpc.Fuel();
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<(bool ok, string controlMessage, string action)> AnaPing(CancellationToken cancelToken)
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
					var cr = await vcom.AnaPump (on);
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<bool> AnaConfigGet(CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					var cr = vcom.ReadConfig();
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<bool> AnaOperators(CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					return await Task.FromResult(true);
				}, this, false);
			}

			public override Task<bool> AnaOperatorsSet(System.Collections.ObjectModel.ObservableCollection<AASW08_Lib.Core.Data.Analyzer.Operator> ops, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					return await Task.FromResult(true);
				}, this, false);
			}

			public override Task<bool> AnaSensors(CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					return await Task.FromResult(true);
				}, this, false);
			}

			public override async Task<AnalysisDataElements> AnaJ1Snap(CancellationToken cancelToken)
			{
				return await AnalyzerServiceExecutor<AnalysisDataElements>.ANATEMPLATE(async () =>
				{
					return await vcom.J1SnapGetPost(CancellationToken.None);
				}, this, false); ;
			}

			public override async Task<AnalysisPlayStatus> AnaJ1SnapStatus(CancellationToken cancelToken)
			{
				return await AnalyzerServiceExecutor<AnalysisPlayStatus>.ANATEMPLATE(async () =>
				{
					return await vcom.GetJ1SnapStatus(CancellationToken.None);
				}, this, false);
			}

			public override Task<bool> AnaClearUnsavedAnalyses(CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					var cr = vcom.ClearUnsendedAnalyses();
					return await Task.FromResult(true);
				}, this, false);
			}

			public override Task<bool> AnaAnalysisToggle(AASW08_Lib.Core.Data.Analyzer.e_AnalysisDataloggerCmd desiredStatus, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					var cr = vcom.AnalysisToggle(desiredStatus );
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<bool> AnaJ1AnalysisDone(CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					var cr = vcom.AnaJ1AnalysisDone();
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<bool> AnaAutoZeroStart(CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					var cr = vcom.AnaAutozero();
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<(
				bool enable, 
				byte year, 
				byte month, 
				byte day, 
				byte notice)> MaintenanceReminderRead(CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<(bool enable, byte year, byte month, byte day, byte notice)>.ANATEMPLATE(async () =>
				{
					var cr = vcom.GetMntWarning();
					return await Task.FromResult(cr);
				}, this, true);               
			}

			public override Task<bool> MaintenanceReminderWrite(bool enable, byte year, byte month, byte day, byte notice, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					var cr = vcom.SetMntWarning(year, month, day);
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Clienti> AnaJ1DownloadClientiLight(CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Clienti>.ANATEMPLATE(async () =>
				{
					var cr = new Clienti();
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Siti> AnaJ1DownloadSiti(uint clienteId, Action<int> progressDelegate, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Siti>.ANATEMPLATE(async () =>
				{
					var cr = new Siti();
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Interventi> AnaJ1DownloadInterventi(uint sitoId, Action<int> progressDelegate, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Interventi>.ANATEMPLATE(async () =>
				{
					var cr = new Interventi();
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Analyses> AnaJ1DownloadAnalisi(uint interventoId, Action<int> progressDelegate, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Analyses>.ANATEMPLATE(async () =>
				{
					var cr = new Analyses();
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<bool> AnaConfigSet(CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					var cr = vcom.SetConfig();
					return await Task.FromResult(cr);
				}, this, false);
			}
			public override Task<bool> AnaConfigMeasListSet(CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					var cr = vcom.SetMeasList();
					return await Task.FromResult(cr);
				}, this, false);
			}
			public override Task<bool> AnaAnalysisSaveManual(CancellationToken cancelToken)
			{
				return AnaAnalysisToggle(AASW08_Lib.Core.Data.Analyzer.e_AnalysisDataloggerCmd.BeginOrStopAndSave, cancelToken);
			}
			public override Task<CommandConstants.e_PrintStatus> AnaPrintCurrent(CommandConstants.e_PrintTicket mode, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<CommandConstants.e_PrintStatus>.ANATEMPLATE(async () =>
				{
					var cr = vcom.AnaPrintCurrent((byte)mode);
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<CommandConstants.e_PrintStatus> AnaPrintDb(uint j1DbAnalysisId, uint? bogus, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<CommandConstants.e_PrintStatus>.ANATEMPLATE(async () =>
				{
					var cr = vcom.AnaPrintDb(j1DbAnalysisId);
					return await Task.FromResult(cr);
				}, this, false);
			}
			public override async Task<bool> AnaJ1PrintDbDeleteAfter(uint clienteId, CancellationToken cancelToken)
			{
				return await AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					var cr = new Intervento();
					return await Task.FromResult(true);
				}, this, false);
			}

			public override Task<Cliente> AnaJ1ClienteGet(uint id, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Cliente>.ANATEMPLATE(async () =>
				{
					var cr = new Cliente();
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Cliente> AnaJ1ClienteCreate(Cliente c, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Cliente>.ANATEMPLATE(async () =>
				{
					var cr = new Cliente();
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Cliente> AnaJ1ClienteUpdate(Cliente c, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Cliente>.ANATEMPLATE(async () =>
				{
					var cr = new Cliente();
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Sito> AnaJ1SitoGet(uint id, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Sito>.ANATEMPLATE(async () =>
				{
					var cr = new Sito();
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Sito> AnaJ1SitoCreate(Sito c, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Sito>.ANATEMPLATE(async () =>
				{
					var cr = new Sito();
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Sito> AnaJ1SitoUpdate(Sito c, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Sito>.ANATEMPLATE(async () =>
				{
					var cr = new Sito();
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Intervento> AnaJ1InterventoGet(uint id, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Intervento>.ANATEMPLATE(async () =>
				{
					var cr = new Intervento();
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Intervento> AnaJ1InterventoCreate(Intervento c, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Intervento>.ANATEMPLATE(async () =>
				{
					var cr = new Intervento();
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Intervento> AnaJ1InterventoUpdate(Intervento c, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Intervento>.ANATEMPLATE(async () =>
				{
					var cr = new Intervento();
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Analysis> AnaJ1AnalysisCreate(Analysis c, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Analysis>.ANATEMPLATE(async () =>
				{
					var cr = new Analysis();
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<Analysis> AnaJ1AnalysisUpdate(Analysis c, CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<Analysis>.ANATEMPLATE(async () =>
				{
					var cr = new Analysis();
					return await Task.FromResult(cr);
				}, this, false);
			}
			public override Task<mitevex.j1grpc.SdkSysInfo> AnaVersionSystem(CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<mitevex.j1grpc.SdkSysInfo>.ANATEMPLATE(async () =>
				{
					var cr = vcom.GetVersionSystem();
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<bool> AnaInfoservice(CancellationToken cancelToken)
			{
				return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				{
					return await Task.FromResult(true);
				}, this, false);
			}

			public override async Task<BackupArchiveErrors> BackupArchiveFull(string backupFolder, Action<int> progressDelegate, CancellationToken cancelToken)
			{
				List<string> packAnalyzerData = [];
				MmcMemGroup mmg = new(SerialNumber);
				try
				{
					packAnalyzerData = mmg.GetMemItemsByModel("Model_Zalbera_P_AAS_04");
					mmg.SetFilenameLast();
				}
				catch (Exception ex)
				{
					AS_E(ex.Message);
				}

				var fileOut = Path.Combine(backupFolder, $"aas30_{SerialNumber}__{Family}_{DateTime.Now.ToFnDateTimeString()}");

				void fnProgress(int percent)
				{
					progressDelegate?.Invoke(percent);
				}
				return await AnalyzerServiceExecutor<BackupArchiveErrors>.ANATEMPLATE(async () =>
				{
					var cr = BackupArchiveErrors.Ok;
					cr = (await vcom.FileGet(fileOut, 0x4430, 64 * 1024, 0, cancelToken, fnProgress)) ? BackupArchiveErrors.Ok : BackupArchiveErrors.FileInvalid;
					return await Task.FromResult(cr);
				}, this, false);
			}

			public override Task<(BackupArchiveErrors err, List<BackupItem> resifles)> BackupArchiveList(string backupFolder, CancellationToken cancelToken)
			{
				var items = new List<BackupItem>();
				try
				{
					var all = Directory.GetFiles(backupFolder, "*.mem").Select(file => new BackupItem(file));
					AS_I($"({all.Count()}) ({backupFolder})");
					items.AddRange(
							BackupItem.FilterValids(Family, SerialNumber.ToString(), all)
							.OrderByDescending(item => item.Info.CreationTimeUtc)
							.ToList()
							);
					AS_I($"Filter in ({items.Count}) from ({backupFolder})");
				}
				catch (Exception ex)
				{
					AS_E($"", ex);
					return Task.FromResult(
						(BackupArchiveErrors.Ko, items)
						);
				}
				return Task.FromResult(
					(BackupArchiveErrors.Ok, items)
					);
			}

			public override async Task<BackupArchiveErrors> BackupArchiveRestore(string backupFullPath, Action<int> progressDelegate, CancellationToken cancelToken)
			{
				void fnProgress(int percent)
				{
					progressDelegate?.Invoke(percent);
				}
				return await AnalyzerServiceExecutor<BackupArchiveErrors>.ANATEMPLATE(async () =>
				{
					var cr = BackupArchiveErrors.Ok;
					cr = (await vcom.FilePut(backupFullPath, 0x4430, 64 * 1024, 0, cancelToken, fnProgress)) ?  BackupArchiveErrors.Ok : BackupArchiveErrors.FileInvalid;
					return await Task.FromResult(cr);
				}, this, false);
			}
			public override async Task<int> Connect(Device analyzer, int timeoutMs, CancellationToken cancelToken)
			{
				int CR_OK = 0;
				int CR_ERR = -1;
				AS_I($"");
				var cr = vcom.Connect(analyzer, true);
				await Task.Delay(0);
				return cr ? CR_OK : CR_ERR;
			}
		}
	}
