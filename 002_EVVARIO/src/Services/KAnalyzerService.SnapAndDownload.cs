/*
 * Runs session-driven jobs on KxSession: a snapshot, a download of one record or of all records,
 * and a direct stop command. Snap and single download share a handshake through the fields
 * exitCode, pendingRequest and commandLock. They reset the fields, create commandLock with no free
 * slot, start the session job with a callback, and await the lock. Once it is released, the
 * outcome is read from exitCode and pendingRequest.UserState. The all-records download instead
 * hands its result to SessionSrv.AnalysisMemoriesAllResponse and returns as soon as the job has
 * started.
 */
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using AASW08_Lib.Core.Data.Utils;
using static AASW08_Lib.Core.LibSessionManager;
using AASW08_Lib.Core.Utils;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using Newtonsoft.Json.Linq;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using MITEVEX.VCom;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace EVVARIO.Services
{
	public sealed partial class KAnalyzerService : AnalyzerService
	{

		/// <summary>
		/// Returns null when there is no session or the job did not end in Success. Cancelling the
		/// token throws out of the wait into the catch, which also gives null.
		/// </summary>
		public override async Task<DataOutput> AnaSnap(CancellationToken cancellationToken)
		{
			DataOutput dataOutput;

			try
			{
				// Both fields are reset before the job starts so that a Success or UserState left
				// by an earlier call cannot be read as this call's outcome.
				exitCode = ExitCode.Undefined;
				pendingRequest = null;

				// Initial count 0 and maximum 1 mean WaitAsync blocks until one Release. A second
				// Release before the wait completes would throw SemaphoreFullException.
				commandLock = new SemaphoreSlim(0, 1);

				if (KxSession == null) return null;
				KxSession.StartSnap(AlarmMessageDataCb);

				await commandLock.WaitAsync(cancellationToken);

				// Any exit code other than Success returns null, including the Undefined set above
				// when no outcome was stored.
				if (exitCode != ExitCode.Success) return null;

				// A Success whose UserState is not a DataOutput throws with the actual type name
				// in the message, and the catch turns that into null.
				if (pendingRequest?.UserState is DataOutput output)
				{
					return output;
				}
				else
				{
#pragma warning disable CA2201 // Non sollevare tipi di eccezione riservati
					throw new Exception("GETTING_DATAOUTPUT_OBJECT " +
					                    pendingRequest?.UserState?.GetType());
#pragma warning restore CA2201 // Non sollevare tipi di eccezione riservati
				}
			}
			catch (Exception e)
			{
				this.AS_E("GetDataOutput",
				          e,
				          "analyzerrrrrr");

				dataOutput = null;
			}

			return dataOutput;
		}

		/// <summary>
		/// Downloads memory slot memNum and, on Success with a Record in UserState, stores it
		/// through MemoriesService.AddNewRecord. The second tuple item is always null. A missing
		/// session, a failed job, another UserState type and any exception all give (null, null).
		/// </summary>
		public override async Task<(TabCustomer, TabIntervento)> AnalysisDownloadSingleRecord(ushort memNum,
		Dictionary<uint, string> dictSensors, TabCustomer j1CustomerToAttach, TabSito j1SiteToAttach, CancellationToken cancellationToken)
		{
			const string logRegion = "EcgTrace";

			try
			{

				exitCode = ExitCode.Undefined;
				pendingRequest = null;

				// Same handshake as AnaSnap, with GenericCb as the callback and progress reported
				// to LibProgressChanged.
				commandLock = new SemaphoreSlim(0, 1);

				if (KxSession != null)
				{
					KxSession.StartDownloadRecordSingle(memNum, GenericCb, this.LibProgressChanged);
				}
				else
				{
					return (null, null);
				}

				await commandLock.WaitAsync(cancellationToken);

				// Text 739 is formatted with the slot number, the exit code and the user state, in
				// that order.
				this.AS_I(string.Format(LanguageManager.Instance[739, false], memNum, exitCode, pendingRequest?.UserState), logRegion);

				if (exitCode != ExitCode.Success)
				{
					return (null, null);
				}
				else
				{
					if (pendingRequest?.UserState is Record record)
					{
						string customer = record.Client;

						// A record without a client name is stored under text 262 followed by " -
						// " and the slot number, so slot 5 ends in " - 5".
						if (string.IsNullOrWhiteSpace(customer))
						{
							customer = LanguageManager.Instance[262, false] + " - " + memNum;
						}

						// The customer and burner addresses are each assembled from three parts by
						// HexUtils.AddressToMemory. The record, the analyzer data, the sensor
						// dictionary and this service's Sensors are passed along with them.
						TabCustomer tabCustomer = await MemoriesService.AddNewRecord(this.Family,
						                           this.SessionSrv.PairedDevice.Model,
						                           this.SessionSrv.PairedDevice.Serial,
						                           "",
						                           customer,
						                           "",
						                           HexUtils.AddressToMemory(record.ClientAddr1, record.ClientAddr2, record.ClientAddr3),
						                           record.ClientTel,
						                           "",
						                           record.Burner,
						                           HexUtils.AddressToMemory(record.BurnerAddr1, record.BurnerAddr2, record.BurnerAddr3),
						                           record.BurnerTel,
						                           "",
						                           record.Operator,
						                           "",
						                           "",
						                           "",
						                           null,
						                           record,
						                           AnalyzerDataProvider.AnalyzerData,
						                           dictSensors,
						                           this.Sensors);

						return (tabCustomer, null);
					}
					else
					{
						return (null, null);
					}
				}
			}
			catch (Exception e)
			{
				this.AS_E("StartGetRecordBySlot", e, "EcgTrace");
			}

			return (null, null);
		}

		/// <summary>
		/// Starts the download of all records and returns true at once. Results go to
		/// SessionSrv.AnalysisMemoriesAllResponse and progress to LibProgressChanged. A null
		/// KxSession throws here and yields false, and the token is not passed to the session.
		/// </summary>
		public override async Task<bool> AnalysisDownloadAll(bool registryOnly, CancellationToken cancellationToken)
		{
			try
			{
				this.AS_I("GetMemoriesSlots", "EcgTrace");
				KxSession.StartDownloadRecordsAll(registryOnly,
				                               this.SessionSrv.AnalysisMemoriesAllResponse,
				                               this.LibProgressChanged);

				// Task.FromResult is already complete, so this await never waits for the download.
				return await Task.FromResult(true);


			}
			catch (Exception e)
			{
				this.AS_E("StartGetRecordsAll", e, "EcgTrace");
			}

			return false;
		}

		/// <summary>
		/// Sends STOP_EXECUTION with the command-from-machine privilege on the current layer,
		/// continuing without the captured context. A failed exchange becomes an exception carrying
		/// the error and the first response, so both failure paths are logged with text 715 and
		/// return false.
		/// </summary>
		public override async Task<bool> AnaStop(CancellationToken cancellationToken)
		{
			try
			{
				Request cmd = Request.NewAsync(CommandConstants.STOP_EXECUTION,
				                               "",
				                               CommunicationEnums.e_DeviceFamily.Analyzer)
				                     .SetPrivilege(CommunicationEnums.e_CommandPrivilege.COMMAND_FROM_MACHINE,
				                                   CommunicationEnums.e_DeviceFamily.Analyzer,
				                                   LibComm.Layer);

				if (!await LibComm.AddRequestAsync(cmd, cancellationToken, false, null).ConfigureAwait(false))
				{
					throw new Exception(LanguageManager.Instance[713] +
					                    cmd?.Error +
					                    LanguageManager.Instance[712] +
					                    Utility.Stringify(cmd?.FirstResponse));
				}

				this.AS_I(LanguageManager.Instance[714] + Utility.Stringify(cmd.FirstResponse), "AASWSharedLib");

				return true;
			}
			catch (Exception e)
			{
				this.AS_E(LanguageManager.Instance[715], e, "AASWSharedLib");
			}

			return false;
		}



        #region Snap

        /// <summary>
        /// Runs the snap handshake again but without resetting exitCode or pendingRequest and
        /// without a result. It only logs START, waits for the lock, and logs STOP.
        /// </summary>
        private async Task RetrieveSnapAsync(CancellationToken cancellationToken)
		{
			this.AS_I("START", "EcgTrace");

			commandLock = new SemaphoreSlim(0, 1);

			KxSession.StartSnap(AlarmMessageDataCb);
			await commandLock.WaitAsync(cancellationToken);

			this.AS_I("STOP", "EcgTrace");
        }
		#endregion

		#region helper

		/// <summary>
		/// Logs the device and the registryOnly flag, then starts the same all-records download as
		/// AnalysisDownloadAll. The device is used only for the log.
		/// </summary>
		private async Task<bool> StartRecordDownloadAllAsync(EVVARIO.Models.Device device,
		                                     bool registryOnly,
		                                     CancellationToken cancellationToken)
		{
			const string logRegion = "EcgTrace";

			try
			{
				this.AS_I(LanguageManager.Instance[594], logRegion);

				this.AS_I(device?.ToString(), logRegion);
				this.AS_I("retrieveSensors: " + registryOnly, logRegion);

				KxSession.StartDownloadRecordsAll(registryOnly,
				                               this.SessionSrv.AnalysisMemoriesAllResponse,
				                               this.LibProgressChanged);

				return await Task.FromResult(true);
			}
			catch (Exception e)
			{
				AS_E(LanguageManager.Instance[740], e, logRegion);
			}

			return false;
		}

		#endregion
	}
}
