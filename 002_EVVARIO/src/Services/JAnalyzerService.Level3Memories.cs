/*
 * Serves the J1 side of the memory levels. It lists customers as placeholder records and checks
 * which archived customers, sites and interventions still exist on the analyzer. It also picks an
 * archived intervention that matches an analysis of a site, and turns a snapshot plus its play
 * status into data-logger output. Each method overrides a base step and reaches the J1 through the
 * AnaJ1 calls. _memorySlots, _retryCount and timeRemoteLast keep state from one call to the next.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.J1;
using static AASW08_Lib.Core.LibSessionManager;
using AASW08_Lib.Core.Report;
using AASW08_Lib.Core.Utils;
using EVVARIO.Functions;
using EVVARIO.Models;
using Grpc.Core;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using mitevex.j1grpc;
using MITEVEX.J1Comm.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
#pragma warning disable 1591

namespace EVVARIO.Services
{
	public abstract partial class JAnalyzerService : AnalyzerService
	{
		/// <summary>
		/// Async. Level 3 - Get cache memories.
		/// </summary>
		protected override async Task<bool> AnalysisMemoriesAll3Async(CancellationToken cancellationToken, bool reset)
		{
			// Reset
			AwiMemoriesAllProgress = null;

			// Progress
			Messenger.Publish(new MessageProgressMemory(this, e_ProgressType.Query, 1, LanguageManager.Instance[252], $"GetAnalyses_t"));

			// Clear
			_memorySlots.Clear();

			// Request
			var clienti = await AnaJ1DownloadClientiLight(cancellationToken);
			// Each light customer becomes a placeholder J1Record dated now and holding only that
			// customer, so _memorySlots ends with one slot per customer. The session is then told
			// the list is ready.
			AS_I($"{clienti.Clienti_.Count} clienti");
			foreach (var clienti_ in clienti.Clienti_)
			{
				AS_D($"Cliente: '{clienti_.ClienteId}' '{clienti_.Ragionesociale}'");
				J1Record memorySlot = new J1Record((byte)1, 1, DateTime.Now, FuelsValid, AltitudeMU);
				memorySlot.Customer = clienti_;
				_memorySlots.Add(memorySlot);
			}

			// Notify
			SessionSrv.AnalysisMemoriesAllResponse(ExitCode.Ok, null, reset);

			// Ok
			return true;
		}

		/// <summary>
		/// Async. Level 3 - Is the memory consistent (known custome/site/test).
		/// </summary>
		protected override async Task<bool> IsMemoryParconfirmAsyncL3(TabCustomer tabCustomer, CancellationToken cancellationToken)
		{
			// Customer
			Cliente cliente = null;
			// The two ifs nest. Only a customer whose AnalyserSN matches the paired analyzer's
			// serial and whose J1 id is positive is checked; every other customer is left
			// untouched, and the method still returns true.
			if (tabCustomer.AnalyserSN == SessionSrv.PairedDevice.Serial)
			if (tabCustomer.J1IdCliente > 0)
			{
				try
				{
					AS_D($"AnaJ1ClienteGet: Id={tabCustomer.J1IdCliente} Name='{tabCustomer.Name}'");
					cliente = await base.AnaJ1ClienteGet(tabCustomer.J1IdCliente, cancellationToken);
					AS_I($"AnaJ1ClienteGet: Id={cliente?.ClienteId} Name='{cliente?.Ragionesociale}'");
				}
				catch (RpcException ex)
				{
					// An RPC failure leaves cliente null, so StillExists receives null, the same
					// as when the call returns nothing.
					AS_W($"AnaJ1ClienteGet: Id={tabCustomer.J1IdCliente} Service {ex.StatusCode} '{ex.Message}'");
				}
				tabCustomer.StillExists = cliente;

				// Sites
				foreach (TabSito tabSito in tabCustomer.Sites)
				if (tabSito.J1IdSito > 0)
				{
					// Sites, and then their interventions, repeat the same check for each positive
					// J1 id, and any RPC failure leaves that item's StillExists null.
					Sito sito = null;
					try
					{
						AS_D($"AnaJ1SitoGet: Id={tabSito.J1IdSito} ClienteId={tabCustomer.J1IdCliente}");
						sito = await base.AnaJ1SitoGet(tabSito.J1IdSito, cancellationToken);
						AS_I($"AnaJ1SitoGet: Id={sito?.SitoId} ClienteId={tabCustomer.J1IdCliente}");
					}
					catch (RpcException ex)
					{
						AS_E($"AnaJ1SitoGet: Id={tabSito.J1IdSito} Service {ex.StatusCode} '{ex.Message}'");
					}
					tabSito.StillExists = sito;

					// Interventis
					foreach (var tabIntervento in tabSito.Interventi)
					if (tabIntervento.J1IdIntervento > 0)
					{
						Intervento intervento = null;
						try
						{
							AS_D($"AnaJ1InterventoGet: Id={tabIntervento.J1IdIntervento} ClienteId={tabCustomer.J1IdCliente}");
							intervento = await base.AnaJ1InterventoGet(tabIntervento.J1IdIntervento, cancellationToken);
							AS_I($"AnaJ1InterventoGet: Id={intervento?.InterventoId} ClienteId={tabCustomer.J1IdCliente} CombustibileId={intervento?.CombustibileId}");
						}
						catch (RpcException ex)
						{
							AS_E($"AnaJ1InterventoGet: Id={tabIntervento?.J1IdIntervento} Service {ex.StatusCode} '{ex.Message}'");
						}
						tabIntervento.StillExists = intervento;
					}
				}
			}

			// Ok
			return true;
		}

		/// <summary>
		/// Async. Level.
		/// </summary>
		protected override async Task<(TabCustomer clienteTab, TabIntervento intervento)> AssociateL3Async(TabCustomer clienteTab, TabSito sitoTab, Dictionary<uint, string> combustibili, CancellationToken cancellationToken)
		{
			try
			{
				AS_D($"AnaJ1Analyses: Id={sitoTab.J1IdSito}");
				var analyses = await AnaJ1AnalysesGet(sitoTab.J1IdSito, cancellationToken);
				AS_I($"AnaJ1Analyses: '{analyses?.Analyses?.Count}'");

				// Candidates
				foreach (Analysis analysis in analyses.Analyses)
				{
					// Candidates as already existing customer/site/intervento
					var interventoId = analysis.InterventoId;
					// An analysis whose fuel id is not among the given fuels and is not zero is
					// announced in a message box and skipped. Fuel id zero passes on without a
					// name.
					if (!combustibili.TryGetValue(analysis.CombustibileId, out string combustibileAlfa))
						if (analysis.CombustibileId != 0)
						{
							// Combustibili su DB non presenti nell'analizzatore
							AS_W($"AnaJ1Analyses: CombustibileId={analysis.CombustibileId}");
							Messenger.Publish(new MessageBox(this, LanguageManager.Instance[67], $"{LanguageManager.Instance[204]}: {combustibileAlfa}"));
							continue;
						}

					// Candidate
					TabIntervento interventoTab = clienteTab.Sites.FirstOrDefault(s => s.J1IdSito == sitoTab.J1IdSito).Interventi.FirstOrDefault(i => i.J1IdIntervento == interventoId);
					// The first analysis whose intervention is in the archive under this site and
					// was recorded by this testbench (AwiStatus.Identity.Id) decides the result.
					// If no analysis matches, the intervention comes back null.
					if (interventoTab == null)
						continue;

					// Testbench
					if (interventoTab.IdTestbench != AwiStatus.Identity.Id)
						continue;

					// Ok
					return (clienteTab, interventoTab);
				}

				// Fail

				// Ok
				return (clienteTab, null);
			}
			catch (RpcException ex)
			{
				// RPC and other failures end in the same result as no match: the customer with a
				// null intervention.
				AS_E($"AnaJ1Analyses: '{ex.Message}'");
			}
			catch (Exception ex)
			{
				AS_E($"L1", ex);
			}

			// Error
			return (clienteTab, null);
		}

		/// <summary>
		/// Async. Internal method
		/// </summary>
		protected override async Task<DataOutput> AwiDataOutputAnalysisAsync(SessionManager sesman, E_Analisi analisi, CancellationToken cancellationToken)
		{
			try
			{
				AS_D($"AnaJ1Snap");
				Debug?.Restart();

				// Request
				AnalysisDataElements ade = await AnaJ1Snap(cancellationToken);
				if (ade == null)
				{
					AS_W($"No measures.");
					return null;
				}

				// Answer
				AS_D($"AnalysisDataElements: '{ade.List?.Count}'");
				// The snapshot becomes a one-sample J1Record, so the report manager can build
				// report data from it with the selected measures.
				J1Record memorySlot = new J1Record((byte)1, 1, DateTime.Now, FuelsValid, AltitudeMU);
				J1Sample sample = SampleGetFromSnap(ade);
				memorySlot.Samples.Add(sample);

				// Play
				var ansta = new AnalysisPlayStatus()
				{
					Complete = true,
					Timer = 0,
				};
				// The play status is asked for only outside Timer mode. In Timer mode the default
				// status counts as complete with timer zero, so the state comes out Idle.
				if (DataLoggerMode != e_DataLoggerModesU.Timer)
					ansta = await AnaJ1SnapStatus(cancellationToken);

				// Data Logger Props
				var dataOutput = new J1DataOutput();
				dataOutput.PrintReportData = new ReportData(LanguageManager.Instance.Culture.Name, memorySlot.Datetime, memorySlot.Number, e_AnalyzerType.J1_Computersoft, memorySlot.IsAdE);
				dataOutput.PrintReportData = _ReportManager.GetReportData(memorySlot, this.J1MeasuresListSelected.Select(d => (byte)d.ElementType).ToArray<byte>(), this.Base, this.AWI, this.Sensors, null, this.FuelCurrent, this.AltitudeMU, default(ANALYSIS_AVAIL_ENUM), false, null, null, null, this.J1MeasuresListSelected);

				DataOutput.e_DataLoggerSimplifiedState stremote = 0;
				// A complete run, or one with MaxElapsed zero, is Idle and resets _retryCount. A
				// running logger whose timer has not changed since the last call raises
				// _retryCount, and more than three unchanged reads give Error. For example, timers
				// 10,10,10,10,10 give counts 0,1,2,3,4, so the fifth call reports Error.
				if (ansta.Complete || ansta.MaxElapsed == 0)
				{
					stremote = DataOutput.e_DataLoggerSimplifiedState.Idle;
					_retryCount = 0;
				}
				else
				{
					stremote = DataOutput.e_DataLoggerSimplifiedState.Run;
					if (timeRemoteLast == ansta.Timer)
						_retryCount++;
					else
						_retryCount = 0;
					if (_retryCount > 3)
						stremote = DataOutput.e_DataLoggerSimplifiedState.Error;
				}
				timeRemoteLast = ansta.Timer;
				// When complete, the logger shows all configured samples and a zero timer.
				// Otherwise it shows the analyzer's current sample and timer, in both cases
				// against the configured sample count and interval.
				dataOutput.SetDataLoggerProps(
					stremote,
					// Sample/Timer
					ansta.Complete ? _configExt.Datalogger.Samples : ansta.Sample,
					_configExt.Datalogger.Samples,
					ansta.Complete ? 0U : ansta.Timer,
					_configExt.Datalogger.Interval
					);

				// Ok
				return dataOutput;
			}
			catch (Exception ex)
			{
				// Any failure returns null, the same result as a snapshot with no measures.
				AS_E($"1", ex);

				// Error
				return null;
			}
		}
	}
}
