/*
 * Each method here runs one request and response exchange with the analyzer for client,
 * intervention or analysis data. It builds a J1 header from a command name, adds a
 * protobuf-encoded query or record as the payload, wraps that in a Request and awaits it on the
 * shared _requestQueue. If queuing returns false or HasRequestFailed reports failure, an exception
 * is thrown and caught in the same method, so callers get null instead. On success the payload
 * taken from request.Responses is parsed into the expected protobuf message and returned. Only
 * downloadAnalysis touches the shared progress fields.
 */
using AASW08_Lib;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Communication.J1;
using AASW08_Lib.Extensions;
using Google.Protobuf;
using MvvmCross;
using MvvmCross.Base;
using MITEVEX.J1Comm;
using mitevex.j1grpc;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace EVVARIO.Services
{
	public sealed partial class JBleAnalyzerService: JAnalyzerService
	{
		public async Task<Clienti> downloadAll_clienti(CancellationToken cancellationToken, Action<int> progressAction = null)
		{
			try
			{
				// The header text is the command name. Here it resolves to
				// "JBleAnalyzerService_downloadAll_clienti", so renaming the class or the method
				// changes what is sent.
				var payload = J1CommandsExtensions.J1BuildHeader($"{nameof(JBleAnalyzerService)}_{nameof(downloadAll_clienti)}")
									  .J1BuildPayload(new ClienteQuery { Query = "" }.ToByteArray());
				var request = Request.NewAsync(payload);
				request.Action = progressDownloadAll;
				// A false result from AddRequestAsync and a finished but failed request are
				// treated alike. The exception below exists only to reach the catch block, which
				// turns it into a null result.
				if (!await _requestQueue.AddRequestAsync(request, cancellationToken).ConfigureAwait(false) || HasRequestFailed(request))
					throw new Exception(string.Format("requeston fail {0}, responses {1}", request?.Error, request?.Responses?.Count));
				// ParseFrom can also throw on a malformed payload, and that likewise ends in a
				// null result.
				var clienti = Clienti.Parser.ParseFrom(request.Responses.J1GetPayload());
				AS_I(string.Format("clients {0}, count = {1} from analyzer", clienti != null, clienti?.Clienti_?.Count));
				return clienti;
			}
			catch (Exception ex)
			{
				// Any exception thrown while awaiting the queue, including one raised through
				// cancellationToken, lands here and is passed to AS_E, so callers must check for
				// null.
				AS_E("cannot load clients from Analyzer", ex);
				return null;
			}
		}

		public async Task<Interventi> downloadAll_interventi(uint clienteId, CancellationToken cancellationToken, Action<int> progressAction = null)
		{
			try
			{
				var payload = J1CommandsExtensions.J1BuildHeader($"{nameof(JBleAnalyzerService)}_{nameof(downloadAll_interventi)}")
									  .J1BuildPayload(new byte[] { });
				var request = Request.NewAsync(payload);
				request.Action = progressDownloadAll;
				// This bulk download gets 60000, ten times the 6000 given to downloadAnalysis. The
				// other methods keep the Request's own default.
				request.TimeoutMs = 60000;
				if (!await _requestQueue.AddRequestAsync(request, cancellationToken).ConfigureAwait(false) || HasRequestFailed(request))
					throw new Exception(string.Format("requeston fail {0}, responses {1}", request?.Error, request?.Responses?.Count));
				var interventi = Interventi.Parser.ParseFrom(request.Responses.J1GetPayload());
				AS_D(string.Format("interventi count = {0}", interventi?.Interventi_.Count()));
				return interventi;
			}
			catch (Exception ex)
			{
				AS_E("cannot load the preview analysis (interventi) from the Analyzer", ex);
				return null;
			}
		}

		public async Task<Analyses> downloadAnalysis(uint intervento_analisiId, CancellationToken cancellationToken, Action<int> progressAction = null)
		{
			try
			{
				var payload = J1CommandsExtensions.J1BuildHeader($"{nameof(JBleAnalyzerService)}_{nameof(downloadAnalysis)}");
				payload = payload.J1BuildPayload(new AnalysisQuery { InterventoId = intervento_analisiId }.ToByteArray());
				var request = Request.NewAsync(payload);
				request.Action = progressDownloadAnalysis;
				// The shared progress fields are reset and the caller's callback is stored before
				// queuing. They stay set after success and are cleared only in the catch block.
				_analysisProgress = null;
				_analysisProgressAction = progressAction;
				request.TimeoutMs = 6000;
				if (!await _requestQueue.AddRequestAsync(request, cancellationToken).ConfigureAwait(false) || HasRequestFailed(request))
					throw new Exception(string.Format("requeston fail {0}, responses {1}", request?.Error, request?.Responses?.Count));
				var analysis = Analyses.Parser.ParseFrom(request.Responses.J1GetPayload());
				AS_D(string.Format("downloaded {0} analysis from the Analyzer, intervento_analisiId = {1}", analysis.Analyses_?.Count, intervento_analisiId));
				return analysis;
			}
			catch (Exception ex)
			{
				AS_E("cannot download the complete analysis from the Analyzer", ex);
				_analysisProgress = null;
				_analysisProgressAction = null;
				return null;
			}
		}

		public async Task<Cliente> uploadClient(Cliente _cliente, CancellationToken cancellationToken)
		{
			try
			{
				// The _WithConfirm suffix gives the command name
				// "JBleAnalyzerService_uploadClient_WithConfirm". Callers receive the Cliente
				// parsed from the response, not the _cliente instance they passed in.
				var payload = J1CommandsExtensions.J1BuildHeader($"{nameof(JBleAnalyzerService)}_{nameof(uploadClient)}_WithConfirm")
									  .J1BuildPayload(_cliente.ToByteArray());
				var request = Request.NewAsync(payload);
				request.Action = progressUpload;
				if (!await _requestQueue.AddRequestAsync(request, cancellationToken).ConfigureAwait(false) || HasRequestFailed(request))
					throw new Exception(string.Format("requeston fail {0}, responses {1}", request?.Error, request?.Responses?.Count));
				var cliente = Cliente.Parser.ParseFrom(request.Responses.J1GetPayload());
				AS_D($"new clienteId = {cliente.ClienteId}, ragion sociale = '{cliente.Ragionesociale}'");
				return cliente;
			}
			catch (Exception ex)
			{
				AS_E("cannot upload the client to the Analyzer / confirmation from response", ex);
				return null;
			}
		}

		public async Task<Cliente> uploadClient_noResponse(Cliente _cliente, CancellationToken cancellationToken, int responseTimeout = AASW08_Lib.Core.Communication.J1.J1CommandsExtensions.HeaderExpirationTimeoutSec)
		{
			try
			{
				// nameof(uploadClient) is used here, so the command sent is
				// "JBleAnalyzerService_uploadClient_NoResponse", differing from uploadClient only
				// in its suffix. A response payload is still awaited and parsed below.
				var payload = J1CommandsExtensions.J1BuildHeader($"{nameof(JBleAnalyzerService)}_{nameof(uploadClient)}_NoResponse")
									  .J1BuildPayload(_cliente.ToByteArray());
				var request = Request.NewAsync(payload);
				request.Action = progressUpload;
				if (!await _requestQueue.AddRequestAsync(request, cancellationToken).ConfigureAwait(false) || HasRequestFailed(request))
					throw new Exception(string.Format("requeston fail {0}, responses {1}", request?.Error, request?.Responses?.Count));
				var cliente = Cliente.Parser.ParseFrom(request.Responses.J1GetPayload());
				AS_D($"new clienteId = {cliente.ClienteId}");
				return cliente;
			}
			catch (Exception ex)
			{
				AS_E("cannot upload the client to the Analyzer / confirmation not received", ex);
				return null;
			}
		}

		public async Task<Cliente> downloadClient(uint clienteId, CancellationToken cancellationToken)
		{
			try
			{
				var payload = J1CommandsExtensions.J1BuildHeader($"{nameof(JBleAnalyzerService)}_{nameof(downloadClient)}")
									  .J1BuildPayload(new Cliente { ClienteId = clienteId }.ToByteArray());
				var request = Request.NewAsync(payload);
				// No progress Action is attached to this request, unlike every other method here.
				if (!await _requestQueue.AddRequestAsync(request, cancellationToken).ConfigureAwait(false) || HasRequestFailed(request))
					throw new Exception(string.Format("requeston fail {0}, responses {1}", request?.Error, request?.Responses?.Count));
				var cliente = Cliente.Parser.ParseFrom(request.Responses.J1GetPayload());
				AS_I(string.Format("Received cliente with id = {0}", cliente.ClienteId));
				return cliente;
			}
			catch (Exception ex)
			{
				AS_E("cannot download the client to the Analyzer / confirmation from response", ex);
				return null;
			}
		}
	}
}
