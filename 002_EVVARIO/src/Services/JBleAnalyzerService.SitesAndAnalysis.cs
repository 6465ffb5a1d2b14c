/*
 * Gets and sets Sito records, loads the operator list, and reads analysis playback status and data
 * elements, each through one request to _ble. Commands are chosen by CommandId values cast to
 * byte, not by the route strings used for similar records elsewhere in the class. A reply is
 * accepted only when the send returns true and HasResponsesJ1(request) is true; otherwise an
 * exception is thrown inside the try, and the catch logs it under CrashCategories.BluetoothControl
 * and returns null or false. Results are parsed from request.Responses.J1GetPayload() into the
 * matching protobuf type.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

using Google.Protobuf;
using Grpc.Core;

using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Communication.J1;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Utilities;

using mitevex.j1grpc;




using Newtonsoft.Json;


using MITEVEX.Lang;

using MITEVEX.Utility.Core;

namespace EVVARIO.Services {
	public sealed partial class JBleAnalyzerService : JAnalyzerService {
		#region public stuff

		public async Task<Sito> SitoGetAsync(uint sitoId, CancellationToken ct) {
			try {
				// The request body is a Sito with only SitoId set.
				var request = Request.NewAsync(
					J1CommandsExtensions.J1BuildPayload(
						J1CommandsExtensions.J1BuildHeader((byte)CommandId.XAnaSitoGet),
						new Sito { SitoId = sitoId }.ToByteArray()),
					"");

				// ConfigureAwait(false) is applied before the await below, so the rest of the
				// method may resume off the calling thread.
				var task = _ble.AddRequestAsync(request, ct).ConfigureAwait(false);
				if (!await task || !HasResponsesJ1(request))
					throw new Exception(
						string.Format("JAnalyzerService.JBleAnalyzerService.SitoGetAsync.Err01",
							request?.Error,
							request?.Responses?.Count));

				var sito = Sito.Parser.ParseFrom(
					request.Responses.J1GetPayload()
				);

				AS_D(
					string.Format("JAnalyzerService.JBleAnalyzerService.SitoGetAsync.Info01", sito.SitoId),
					CrashCategories.BluetoothControl);

				return sito;
			}
			catch (Exception e) {
				AS_E(
					"JAnalyzerService.JBleAnalyzerService.SitoGetAsync.Err02",
					e,
					CrashCategories.BluetoothControl);
				return null;
			}
		}


		public async Task<Sito> SitoSetAsync(Sito sito, CancellationToken ct) {
			try {
				var request = Request.NewAsync(
					J1CommandsExtensions.J1BuildPayload(
						J1CommandsExtensions.J1BuildHeader((byte)CommandId.XAnaSitoSet),
						sito.ToByteArray()),
					"");
				// progressUpload is attached as the request Action for this upload.
				request.Action = progressUpload;

				var task = _ble.AddRequestAsync(request, ct).ConfigureAwait(false);
				if (!await task || !HasResponsesJ1(request))
					throw new Exception(
						string.Format("JAnalyzerService.JBleAnalyzerService.SitoSetAsync.Err01",
							request?.Error,
							request?.Responses?.Count));

				// The reply is parsed into a new Sito, which is returned instead of the argument.
				var result = Sito.Parser.ParseFrom(
					request.Responses.J1GetPayload()
				);

				AS_D(
					string.Format("JAnalyzerService.JBleAnalyzerService.SitoSetAsync.Info01", result.SitoId),
					CrashCategories.BluetoothControl);

				return result;
			}
			catch (Exception e) {
				AS_E(
					"JAnalyzerService.JBleAnalyzerService.SitoSetAsync.Err02",
					e,
					CrashCategories.BluetoothControl);
				return null;
			}
		}


		public async Task<bool> AnalysisOperatorsGetAsync(CancellationToken ct)
		{
			try
			{
				var request = Request.NewAsync(
					J1CommandsExtensions.J1BuildPayload(
						J1CommandsExtensions.J1BuildHeader((byte)CommandId.XAnaOperatorsGet),
						new OperatoreQuery { Query = "" }.ToByteArray()),
					"");

				var task = _ble.AddRequestAsync(request, ct).ConfigureAwait(false);
				if (!await task || !HasResponsesJ1(request))
					throw new Exception(
						string.Format("JAnalyzerService.JBleAnalyzerService.AnalysisOperatorsGetAsync.Err01",
							request?.Error,
							request?.Responses?.Count));

				var operators = Operatori.Parser.ParseFrom(
					request.Responses.J1GetPayload()
				);
				// AnaOperatorsGet consumes the parsed list, and its bool result is what the method
				// returns; the log line appends the operator count.
				var result = AnaOperatorsGet(operators);

				AS_I(
					string.Format("JAnalyzerService.JBleAnalyzerService.AnalysisOperatorsGetAsync.Info01", result)
					+ operators?.Operatori_?.Count.ToString(),
					CrashCategories.BluetoothControl);

				return result;
			}
			catch (Exception e)
			{
				AS_E(
					"JAnalyzerService.JBleAnalyzerService.AnalysisOperatorsGetAsync.Err02",
					e,
					CrashCategories.BluetoothControl);
				return false;
			}
		}

		#endregion


		#region private stuff

		private async Task<AnalysisPlayStatus> AnalysisPlayStatusGetAsync(CancellationToken ct) {
			try {
				var request = Request.NewAsync(
					J1CommandsExtensions.J1BuildHeader((byte)CommandId.XAnaPlayStatusGet),
					"");

				var task = _ble.AddRequestAsync(request, ct).ConfigureAwait(false);
				if (!await task || !HasResponsesJ1(request)) {
					throw new Exception(
						string.Format("JAnalyzerService.JBleAnalyzerService.AnalysisPlayStatusGetAsync.Err01",
							request?.Error,
							request?.Responses?.Count));
				}

				var playStatus = AnalysisPlayStatus.Parser.ParseFrom(
					request.Responses.J1GetPayload()
				);

				// The log line mixes device values from the play status (Complete, Sample,
				// MaxElapsed, Timer) with the Datalogger Mode and Samples held in _configExt.
				string status = string.Format("JAnalyzerService.JBleAnalyzerService.AnalysisPlayStatusGetAsync.Info011", _configExt.Datalogger.Mode);
				status += string.Format("JAnalyzerService.JBleAnalyzerService.AnalysisPlayStatusGetAsync.Info012"
										  , playStatus.Complete
										  , playStatus.Sample
										  , _configExt.Datalogger.Samples
										  , playStatus.MaxElapsed);
				status += string.Format("JAnalyzerService.JBleAnalyzerService.AnalysisPlayStatusGetAsync.Info013", playStatus.Timer);

				AS_I(status, CrashCategories.BluetoothControl);
				return playStatus;
			}
			catch (Exception e) {
				AS_E(
					"JAnalyzerService.JBleAnalyzerService.AnalysisPlayStatusGetAsync.Err02",
					e,
					CrashCategories.BluetoothControl);
				return null;
			}
		}


		public async Task<AnalysisDataElements> AnalysisDataElementsGetAsync(CancellationToken ct) {

			try {
				var request = Request.NewAsync(
					J1CommandsExtensions.J1BuildHeader((byte)CommandId.XAnaDataElementsGet),
					"");

				var task = _ble.AddRequestAsync(request, ct).ConfigureAwait(false);
				if (!await task || !HasResponsesJ1(request))
					throw new Exception(
						string.Format("JAnalyzerService.JBleAnalyzerService.AnalysisDataElementsGetAsync.Error01",
							request?.Error,
							request?.Responses?.Count));

				return AnalysisDataElements.Parser.ParseFrom(
					request.Responses.J1GetPayload()
				);
			}
			catch (Exception e) {
				AS_E(
					"JAnalyzerService.JBleAnalyzerService.AnalysisDataElementsGetAsync.Error02",
					e,
					CrashCategories.BluetoothControl);
			}
			// Reached only after the catch, so both a failed exchange and an unparsable payload
			// return null.
			return null;
		}

		#endregion
	}
}
