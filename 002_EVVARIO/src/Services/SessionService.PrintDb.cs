/*
 * Implements the database print started by PrintDbStart, along with small messaging and gRPC
 * helpers. DownloadUploadPrintAsync first loads a stored customer with its samples and rejects
 * unsupported or empty records. For non-J1 analyzers it then clears the analyzer's print record.
 * Next it uploads the customer to the analyzer and asks it to print. It then waits for the
 * analyzer to return, deletes a J1 copy if the upload made one, and finally maps the print status.
 * Progress goes 10, 15, 25, 41 and always ends with 100 and a non-awaited Prepare call.
 */
using EVVARIO.Functions;
using EVVARIO.Models;
using MvvmCross.Plugin.Messenger;
using SW.ACL;
using MITEVEX.J1Comm;
using MITEVEX.Lang.Core;
using MITEVEX.VCom;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static AASW08_Lib.Core.Communication.CommandConstants;
using AASW08_Lib.Core.Data.Analyzer;

namespace EVVARIO.Services
{
	public sealed partial class SessionService : ISessionService
	{
		private async Task<bool> DownloadUploadPrintAsync(uint tabId, uint? key, uint? printFor, ICollection rows)
		{
			try
			{
				// Only whether key has a value is logged, not the key itself.
				LogInfo(string.Format("Will download the customer tab id:{0} key:{1}",
					tabId, (key.HasValue)), PrintLog);
				// If this returns null, the dereference of customer.Family below throws and the
				// catch block publishes the generic failure message.
				TabCustomer customer = await _memoriesService.GetMemoryAndSamples(
					tabId).ConfigureAwait(false);
				LogInfo(string.Format("EVVARIO_1 customer for tab:{0} has {1} samples and family:{2}",
					tabId, customer?.Samples?.Count, customer?.Family), PrintLog);

				string headline;
				if (customer.Family == e_AnalyzerType.Cl200)
				{
					LogError(string.Format(
						"Function not yet implemented for {0}", customer?.Family), null, PrintLog);

					headline = LanguageManager.Instance[3506];
					// A customer with a QR sample gets two extra translated lines appended to the
					// headline.
					if (customer.HasQrSample)
					{
						headline += "\n\n" + LanguageManager.Instance[30] + " " + LanguageManager.Instance[3358];
					}

					_messenger.Publish(new MessageTranslation(
						this, headline));
					return false;
				}
				else if (customer.Family != e_AnalyzerType.J1)
				{
					// The negated comparison is also true when customer or Samples is null, so a
					// missing list counts as empty.
					if (!(customer?.Samples?.Count > 0))
					{
						LogError(string.Format(
							"EVVARIO_2 customer downloaded has {0} samples", customer?.Samples?.Count), null, PrintLog);
						_messenger.Publish(new MessageTranslation(
							this, LanguageManager.Instance[3506]));
						return false;
					}
				}
				else if (!(customer?.J1SamplesCount > 0))
				{
					LogError(string.Format(
						"EVVARIO_2 customer downloaded has {0} samples", customer?.J1SamplesCount), null, PrintLog);
					_messenger.Publish(new MessageTranslation(
						this, LanguageManager.Instance[3506]));
					return false;
				}
				_messenger.Publish(new MessageProgressPrinting(
					this, 10, tabId, key, printFor));
				// J1 analyzers skip the record deletion and the 15 percent step.
				if (!AnaSrv.J1)
				{
					if (!await DeleteChemistRecordAsync(
						PrintIdMasterCartridgeForDelete, 1).ConfigureAwait(false))
					{
						_messenger.Publish(new MessageTranslation(
							this, LanguageManager.Instance[3145]));
						return false;
					}
					_messenger.Publish(new MessageProgressPrinting(
						this, 15, tabId, key, printFor));
				}
				// Uploads just this one customer; printFor selects the sample, and the
				// surname-first preference defaults to true when unset.
				AnalyzerService.UploadReturn upload = await AnaSrv.MemoriesUpload(
					new List<TabCustomer> { customer }, printFor, null, true,
					_prefs.Get<Prefs.APP_SURNAME_FIRST>(true),
					key, false, _analysisCts.Token).ConfigureAwait(false);
				LogInfo(string.Format("EVVARIO_4 customer upload() {0} toPrint:{1} j1CustInDbDelAfterPrint:{2}",
					upload.Success, upload.ToPrint, upload.J1CustomerTabIdToDeleteAfterPrint), PrintLog);
				// Both flags are needed because ToPrint is the analyzer record number passed on to
				// AnaPrintDb.
				if (!upload.Success || !upload.ToPrint.HasValue)
				{
					LogError(PrintNoAddToPrint, null, PrintLog);
					_messenger.Publish(new MessageTranslation(
						this, LanguageManager.Instance[2917]));
					return false;
				}
				_messenger.Publish(new MessageProgressPrinting(
					this, 25, tabId, key, printFor));
				uint toPrint = upload.ToPrint.Value;
				// printFor set gives message 3203 plus the sample number; a key with exactly one
				// row gives 3203 alone; anything else, including null rows, gives 3202.
				if (!printFor.HasValue)
				{
					bool allRows = true;
					if (key.HasValue && rows?.Count == 1)
					{
						allRows = false;
						_messenger.Publish(new MessageTranslation(
							this, LanguageManager.Instance[3203]));
					}
					if (allRows)
					{
						_messenger.Publish(new MessageTranslation(
							this, LanguageManager.Instance[3202]));
					}
				}
				else
				{
					_messenger.Publish(new MessageTranslation(
						this, LanguageManager.Instance[3203] + " " + printFor.ToString()));
				}
				e_PrintStatus printStatus = await AnaSrv.AnaPrintDb(
					toPrint, printFor, _analysisCts.Token).ConfigureAwait(false);
				_messenger.Publish(new MessageProgressPrinting(
					this, 41, tabId, key, printFor));
				LogInfo(string.Concat("EVVARIO_6 customer printed, return=", printStatus.ToString()), PrintLog);
				bool printed = true;
				// For a wired printer, a BleGenericForComputer layer or USB, the method waits
				// through SessionForcedTimeoutLog and printed stays true; otherwise Bootstrap must
				// succeed.
				if (!AnaSrv.PrinterIsBle || AnaSrv.LibComm.Layer == e_VComLayer.BleGenericForComputer || AnaSrv.LibComm.Layer == e_VComLayer.Usb)
				{
					await SessionForcedTimeoutLog(
						tabId, key, printFor).ConfigureAwait(false);
				}
				else
				{
					printed = await Bootstrap(
						tabId, key, printFor).ConfigureAwait(false);
				}
				if (!printed)
				{
					LogError("EVVARIO_12 customer cannot continue with export", null, PrintLog);
					_messenger.Publish(new MessageTranslation(
						this, LanguageManager.Instance[3165]));
					return false;
				}
				LogInfo("EVVARIO_7 customer exporting after print", PrintLog);
				// The delete result is only logged and never changes the return value.
				uint? j1TabId = upload.J1CustomerTabIdToDeleteAfterPrint;
				if (j1TabId.HasValue)
				{
					uint storageId = j1TabId.GetValueOrDefault();
					LogInfo(string.Format("EVVARIO_8 customer blenaStorageId:{0}",
						storageId), PrintLog);
					bool deleted = await AnaSrv.AnaJ1PrintDbDeleteAfter(
						storageId, _analysisCts.Token).ConfigureAwait(false);
					LogInfo(string.Format("EVVARIO_9 customer {0} export result={1}", storageId, deleted), PrintLog);
				}
				// check if print was successful or not.
				if (printStatus == e_PrintStatus.NoServiceInPrinter)
				{
					// Status checks come after the J1 delete, so the copy is removed even when the
					// printer failed.
					_messenger.Publish(new MessageTranslation(
						this, LanguageManager.Instance[3182]));
					return false;
				}
				if (printStatus == e_PrintStatus.PinterError)
				{
					_messenger.Publish(new MessageTranslation(
						this, LanguageManager.Instance[3165]));
					return false;
				}
				if (!AnaSrv.PrinterIsBle)
				{
					LogInfo("EVVARIO_10 customer send print rows and print return true", PrintLog);
				}
				else
				{
					LogInfo("EVVARIO_11 BLE-printer customer real print return was sent", PrintLog);
				}

				return true;
			}
			catch (Exception ex)
			{
				LogError("EVVARIO_13 download,upload,print exception",
					ex, PrintLog);
				_messenger.Publish(new MessageTranslation(
					this, LanguageManager.Instance[3165]));
				return false;
			}
			finally
			{
				_messenger.Publish(new MessageProgressPrinting(
					this, 100, tabId, key, printFor));
				// Runs on every path, so the session goes back to pinging after success, rejection
				// or exception.
				_ = Prepare(); // the print is over: the session pings the analyzer again
			}
		}

		private void GrpcLogDebug(string message)
		{
			LogInfo("GrpcLogDebug (AASW14_34): " + message, nameof(SessionService));
		}

		/// <summary>
		/// Static, so the messenger must be passed in explicitly.
		/// </summary>
		private static void PublishSoftwareUpdate(IMvxMessenger messenger, mitevex.j1grpc.Core.AnalyzerSoftwareUpdate update)
		{
			messenger.Publish(
				new MessageSoftwareUpdate(update));
		}

		/// <summary>
		/// An empty or whitespace IP is not contacted and returns (ip, false); any exception
		/// returns (null, false).
		/// </summary>
		private async Task<(string, bool)> PingFirstIpViaGrpcAsync()
		{
			try
			{
				bool connected = false;
				string ip = _vcomService.GetJ1AnalyzerIPFirstOrDefault();
				if (!string.IsNullOrWhiteSpace(ip))
				{
					connected = await _vcomService.J1AnalyzerIsConnectedViaGrpc(
						ip).ConfigureAwait(false);
				}
				return (ip, connected);
			}
			catch (Exception ex)
			{
				LogError("EVVARIO_15 exception in PingIpFirstOrDefaultViaGrpc()",
					ex, nameof(SessionService));
				return (null, false);
			}
		}

		private void OnMessageProgress(MessageProgress message)
		{
			// Keeps only the latest progress value from the message.
			_progress = message.Progress;
		}
	}
}
