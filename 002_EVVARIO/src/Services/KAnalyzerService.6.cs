using AASW08_Lib.Core.Bluetooth;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.AASW;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using AASW08_Lib.Core.Data.Utils;
using AASW08_Lib.Core.LibSessionManager;
using AASW08_Lib.Core.Protocol.Communication;
using AASW08_Lib.Core.Utils;
using EVVARIO.EventArgs.Maintenance;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Utils;
using EVVARIO.ViewModels.Calibrations;
using Newtonsoft.Json.Linq;
using SW.ACL.Api.Models.Base;
using SW.ACL.Api.Models.Enums;
using SW.ACL.Api.Models.Initialization;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace EVVARIO.Services
{
	public sealed partial class KAnalyzerService : AnalyzerService
	{
		public async Task<bool> StartAnalyzerAsync(Device device, CancellationToken cancellationToken)
		{
			const string logRegion = "EcgTrace";

			try
			{
				AS_I(string.Concat(LanguageManager.Instance[ALARM_CAND_FILE_MEMORY, false], device), logRegion);

				if (!await this.SessionSrv.DeviceControllerSrv.CmdStopExecutionAsync(device, cancellationToken, true, 500))
				{
					throw new Exception(AASW08_Lib.Data.Uart.Automation.LibUartFunctionsLanguage.CURRENT_DEVICE_NO_STOPPED);
				}

				bool tReturn = await this.StartRecordDownloadAllAsync(device, true, cancellationToken);

				return tReturn;
			}
            catch (Exception e)
            {
                this.AS_E(LanguageManager.Instance[ALARM_FILE_IS_CORRUPT], e, logRegion);

                return false;
            }
        }

		public async Task<DataOutput> GetDataOutput(CancellationToken cancellationToken)
		{
			DataOutput dataOutput;

			try
			{
				lastExitCode = ExitCode.UNKNOWN;
				lastRequest = null;

				resultSemaphore = new SemaphoreSlim(0, 1);

				this.kxSession?.StartSnap(this.SnapCompleted);

				await resultSemaphore.WaitAsync(cancellationToken);

				if (this.lastExitCode != ExitCode.SUCCESS) return null;

				if (this.lastRequest?.UserState is DataOutput output)
				{
					return output;
				}
				else
				{
#pragma warning disable CA2201 // Non sollevare tipi di eccezione riservati
					throw new Exception(LanguageManager.Instance[GETTING_DATAOUTPUT_OBJECT] +
					                    this.lastRequest?.UserState?.GetType());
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

		public async Task<(TabCustomer customer, TabIntervento intervento)> StartGetRecordBySlot(ushort memNum,
		CancellationToken cancellationToken, Dictionary<uint, string> dictSensors)
		{
			const string logRegion = "EcgTrace";

			try
			{

				lastExitCode = ExitCode.UNKNOWN;
				lastRequest = null;

				resultSemaphore = new SemaphoreSlim(0, 1);

				if (this.kxSession != null)
				{
					this.kxSession.StartDownloadRecordSingle(memNum, this.RecordSingleCompleted, this.ProgressChanged);
				}

				await resultSemaphore.WaitAsync(cancellationToken);

				this.AS_I(string.Format(LanguageManager.Instance[739, false], memNum, this.lastExitCode, this.lastRequest?.UserState), logRegion);

				if (this.lastExitCode != ExitCode.SUCCESS)
				{
					return (null, null);
				}
				else
				{
					if (this.lastRequest?.UserState is Record record)
					{
						string customer = record.Client;

						if (string.IsNullOrWhiteSpace(customer))
						{
							customer = LanguageManager.Instance[262, false] + " - " + memNum;
						}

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

		public async Task<bool> StartGetRecordsAll(CancellationToken cancellationToken, bool retrieveSensors = false)
		{
			try
			{
				this.AS_I("GetMemoriesSlots", "EcgTrace");
				this.kxSession.StartDownloadRecordsAll(retrieveSensors,
				                               this.SessionSrv.AnalysisMemoriesAllResponse,
				                               this.ProgressChanged);

				return await Task.FromResult(true);


			}
			catch (Exception e)
			{
				this.AS_E("StartGetRecordsAll", e, "EcgTrace");
			}

			return false;
		}

		public async Task<bool> StopExecution(CancellationToken cancellationToken)
		{
			try
			{
				Request cmd = Request.NewAsync(CommandConstants.STOP_EXECUTION,
				                               "",
				                               CommunicationEnums.e_DeviceFamily.ANALYZER)
				                     .SetPrivilege(CommunicationEnums.e_CommandPrivilege.COMMAND_FROM_MACHINE,
				                                   CommunicationEnums.e_DeviceFamily.ANALYZER,
				                                   e_VComLayer.BLE);

				if (!await this.deviceController.AddRequestAsync(cmd, cancellationToken, false, null).ConfigureAwait(false))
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

		private async Task<bool> UpdateDateAndTime()
		{
			const string logRegion = "EcgTrace";

			try
			{
				this.AS_I("SetDatePass", logRegion);

				if (!await this.SessionSrv.DeviceControllerSrv.CmdStopExecutionAsync(this.SessionSrv.PairedDevice, default))
				{
					return false;
				}

				return await this.CmdDateTimeSetAsync();
			}
			catch (Exception e)
			{
				this.AS_E("UpdateDateAndTime", e, logRegion);
			}

			return false;
		}


        #region Snap

        private async Task RetrieveSnapAsync(CancellationToken cancellationToken)
		{
			this.AS_I("START", "EcgTrace");

			this.resultSemaphore = new SemaphoreSlim(0, 1);

			this.kxSession.StartSnap(this.SnapCompleted);
			await this.resultSemaphore.WaitAsync(cancellationToken);

			this.AS_I("STOP", "EcgTrace");
        }
		#endregion

		#region helper

		private async Task<bool> StartRecordDownloadAllAsync(EVVARIO.Models.Device device,
		                                     bool getSensors,
		                                     CancellationToken cancellationToken)
		{
			const string logRegion = "EcgTrace";

			try
			{
				this.AS_I(LanguageManager.Instance[594], logRegion);

				this.AS_I(device?.ToString(), logRegion);
				this.AS_I("retrieveSensors: " + getSensors, logRegion);

				this.kxSession.StartDownloadRecordsAll(getSensors,
				                               this.SessionSrv.AnalysisMemoriesAllResponse,
				                               this.ProgressChanged);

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
