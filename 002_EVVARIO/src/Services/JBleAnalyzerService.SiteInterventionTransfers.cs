/*
 * Downloads and uploads Intervento, Sito and Cliente records by sending route-named commands such
 * as "app/sito/download" to the device. Each method wraps a protobuf message in a J1 header and
 * payload, queues it on _manager for the A55 device family, treats a false send result or a true
 * isCanceled(request) as failure, and parses the reply payload into the matching type. Errors are
 * logged under the method's own tag and turned into null, or into false for DownloadClienteById,
 * so callers must check the result. The upload methods attach progressUpload as the request
 * Action; the download methods do not.
 */
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Communication.J1;
using Google.Protobuf;
using MvvmCross;
using mitevex.j1grpc;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace EVVARIO.Services
{
	public sealed partial class JBleAnalyzerService : JAnalyzerService
	{
		public async Task<Intervento> DownloadIntervento(uint id, CancellationToken token = default)
		{
			try
			{
				byte[] bytes = J1CommandsExtensions.J1BuildHeader("app/intervento/download");
				// The query carries only InterventoId; the full record comes from the device's
				// reply.
				bytes = J1CommandsExtensions.J1BuildPayload(bytes, (new Intervento() { InterventoId = id }).ToByteArray());
				Request request = Request.NewAsync(bytes, "", CommunicationEnums.e_DeviceFamily.A55);
				// The exception thrown here is caught below, so a failed exchange returns null
				// rather than propagating.
				if (!(await _manager.AddRequestAsync(request, cancellationToken: token).ConfigureAwait(false)) || isCanceled(request))
				{
					throw new Exception($"fail to send by command \r\nDownloadIntervento -> request.Error = {request?.Error} \r\nresponses count = {request?.Responses?.Count}");
				}

				byte[] responsePayload = request.Responses.J1GetPayload();
				Intervento rs = Intervento.Parser.ParseFrom(responsePayload);
				AS_D($"intervento Id={rs.InterventoId}", "DownloadIntervento");
				return rs;
			}
			catch (Exception exp)
			{
				AS_E($"fail to get result -> DownloadIntervento", exp, "DownloadIntervento");
				return null;
			}
		}

		public async Task<Intervento> DownloadInterventoDetails(uint id, CancellationToken token = default)
		{
			try
			{
				// Sends the same route and query as DownloadIntervento; only the log tag differs.
				byte[] bytes = J1CommandsExtensions.J1BuildHeader("app/intervento/download");
				bytes = J1CommandsExtensions.J1BuildPayload(bytes, (new Intervento() { InterventoId = id }).ToByteArray());
				Request request = Request.NewAsync(bytes, "", CommunicationEnums.e_DeviceFamily.A55);
				if (!(await _manager.AddRequestAsync(request, cancellationToken: token).ConfigureAwait(false)) || isCanceled(request))
				{
					throw new Exception($"fail to send by command \r\nDownloadIntervento -> request.Error = {request?.Error} \r\nresponses count = {request?.Responses?.Count}");
				}

				byte[] responsePayload = request.Responses.J1GetPayload();
				Intervento rs = Intervento.Parser.ParseFrom(responsePayload);
				AS_D($"intervento Id={rs.InterventoId}", "DownloadInterventoDetails");
				return rs;
			}
			catch (Exception exp)
			{
				AS_E("fail to get result -> DownloadInterventoDetails", exp, "DownloadInterventoDetails");
				return null;
			}
		}

		public async Task<Sito> DownloadSito(uint id, CancellationToken token = default)
		{
			try
			{

				byte[] request_bytes = J1CommandsExtensions.J1BuildHeader("app/sito/download");
				// Only SitoId is set in the query message.
				request_bytes = J1CommandsExtensions.J1BuildPayload(request_bytes, (new Sito() { SitoId = id }).ToByteArray());
				Request request = Request.NewAsync(request_bytes, "", CommunicationEnums.e_DeviceFamily.A55);
				if (!(await _manager.AddRequestAsync(request, cancellationToken: token).ConfigureAwait(false)) || isCanceled(request))
				{
					throw new Exception($"fail to send by command\r\n DownloadSito -> request.Error = {request?.Error} \r\nresponses count = {request?.Responses?.Count}");
				}

				byte[] resposnse_bytes = request.Responses.J1GetPayload();
				Sito rs = Sito.Parser.ParseFrom(resposnse_bytes);
				AS_D($"sito Id={rs.SitoId}", "DownloadSito");
				return rs;

			}
			catch (Exception exp)
			{
				AS_E("fail to get result -> DownloadSito", exp, "DownloadSito");
				return null;
			}
		}

		public async Task<bool> DownloadClienteById(uint idCliente, CancellationToken token = default)
		{
			try
			{
				// An id of 0 is refused before any traffic, returning false.
				if (idCliente == 0) return false;
				AS_I($"download cliente = {idCliente}", "DownloadClienteById");
				var header = J1CommandsExtensions.J1BuildHeader("app/cliente/download");
				Cliente cmdCliente = new Cliente();
				cmdCliente.ClienteId = idCliente;
				var request = Request.NewAsync(J1CommandsExtensions.J1BuildPayload(header, cmdCliente.ToByteArray()), "", CommunicationEnums.e_DeviceFamily.A55);
				var sendResult = await _manager.AddRequestAsync(request, cancellationToken: token).ConfigureAwait(false);
				if (!sendResult || isCanceled(request))
				{
					throw new Exception($"fail to sen by command\r\n download cliente Id -> request.Error = {request?.Error} \r\nresponses count = {request?.Responses?.Count}");
				}

				var payload = request.Responses.J1GetPayload();
				// The parsed Cliente is used only for the log line; the method reports whether a
				// record came back, not its contents.
				Cliente c = Cliente.Parser.ParseFrom(payload);
				AS_I($"Download cliete Id = {c?.ClienteId}", "DownloadClienteById");
				//trovato cliente
				return true;
			}
			catch (Exception exp)
			{
				AS_E($"fail to get result ->download cliente = {idCliente}", exp, "DownloadClienteById");
			}
			// Reached only from the catch, so a failed send or a parse error both count as not
			// found.
			return false;
		}

		public async Task<Sito> UploadSito(Sito sito, CancellationToken token = default)
		{
			try
			{
				byte[] request_bytes = J1CommandsExtensions.J1BuildHeader("app/sito/upload");
				// The whole Sito is serialized as the payload.
				request_bytes = J1CommandsExtensions.J1BuildPayload(request_bytes, sito.ToByteArray());
				Request request = Request.NewAsync(request_bytes, "", CommunicationEnums.e_DeviceFamily.A55);
				// progressUpload is attached as the request Action for this transfer.
				request.Action = progressUpload;

				if (!(await _manager.AddRequestAsync(request, cancellationToken: token).ConfigureAwait(false)) || isCanceled(request))
				{
					throw new Exception($"fail to send by command \r\nUploadSito -> request.Error = {request?.Error} \r\nresponses count = {request?.Responses?.Count}");
				}

				byte[] response_bytes = request.Responses.J1GetPayload();
				// The method returns the Sito parsed from the reply, a different object from the
				// one passed in.
				Sito rs = Sito.Parser.ParseFrom(response_bytes);
				AS_D($"sito Id={rs.SitoId}", "UploadSito");
				return rs;

			}
			catch (Exception exp)
			{
				AS_E($"fail to get result -> UploadSito", exp, "UploadSito");
				return null;
			}
		}

		public async Task<Intervento> UploadIntervento(Intervento intervento, CancellationToken token = default)
		{
			try
			{
				byte[] bytes = J1CommandsExtensions.J1BuildHeader("app/intervento/upload");
				bytes = J1CommandsExtensions.J1BuildPayload(bytes, intervento.ToByteArray());
				Request request = Request.NewAsync(bytes, "", CommunicationEnums.e_DeviceFamily.A55);
				request.Action = progressUpload;

				// Same send and check as UploadSito; any failure returns null.
				if (!(await _manager.AddRequestAsync(request, cancellationToken: token).ConfigureAwait(false)) || isCanceled(request))
				{
					throw new Exception($"fail to send by command \r\nUploadIntervento -> request.Error = {request?.Error} \r\nresponses count = {request?.Responses?.Count}");
				}

				byte[] response_bytes = request.Responses.J1GetPayload();
				Intervento rs = Intervento.Parser.ParseFrom(response_bytes);
				AS_D($"intervento Id={rs.InterventoId}", "UploadIntervento");
				return rs;

			}
			catch (Exception exp)
			{
				AS_E("fail to get result -> UploadIntervento", exp, "UploadIntervento");
				return null;
			}
		}
	}
}
