// Stand-in for a J1 analyzer rebooted into firmware update mode (RebootSet with update): it serves port 8080 of the J1's
// address, where 006 Constants.URL_UPLOAD / URL_STATUS point. /upload keeps the posted package (an empty one is refused and the
// J1 reboots with its current firmware); the status web socket /ws reports the install in the messages 006 AnalyzerSoftwareUpdate
// and 005 read ({"type":"step","step":n,"percent":p}) and closes as the J1 reboots. Out of update mode both answer 503.
using System;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace J1Device
{
	internal sealed class UpdateMode : IHostedService
	{
		public const int PORT = 8080;
		private const int STEPS = 4;

		private readonly J1State _state;
		private readonly string _address;
		private WebApplication _host;
		private TaskCompletionSource<bool> _upload;

		public UpdateMode(J1State state, string address)
		{
			_state = state;
			_address = address;
		}

		/// <summary>
		/// The J1 comes up in update mode: its upload and status addresses listen (from the first time on, while the stand-in runs).
		/// </summary>
		public async Task EnterAsync()
		{
			_upload = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
			if (_host != null)
				return;
			var builder = WebApplication.CreateBuilder(Array.Empty<string>());
			builder.Logging.SetMinimumLevel(LogLevel.Warning);
			builder.WebHost.ConfigureKestrel(k => { k.Listen(IPAddress.Parse(_address), PORT); k.Limits.MaxRequestBodySize = null; });
			var host = builder.Build();
			host.UseWebSockets();
			host.MapPost("/upload", UploadAsync);
			host.Map("/ws", StatusAsync);
			try
			{
				await host.StartAsync();
				_host = host;
			}
			catch (IOException ex)
			{
				// another program holds the port: the J1 reboots but takes no package
				Console.WriteLine($"J1 stand-in: update mode cannot listen on {_address}:{PORT}: {ex.Message}");
				await host.DisposeAsync();
			}
		}

		private async Task<IResult> UploadAsync(HttpRequest request)
		{
			if (!_state.UpdateMode)
				return Results.StatusCode(StatusCodes.Status503ServiceUnavailable);
			var file = request.HasFormContentType ? (await request.ReadFormAsync()).Files.GetFile("file") : null;
			if (file == null || file.Length == 0)
			{
				_state.Reboot(false, 0);
				_upload.TrySetResult(false);
				return Results.BadRequest();
			}
			using (var package = new MemoryStream())
			{
				await file.CopyToAsync(package);
				_state.Package = package.ToArray();
			}
			_upload.TrySetResult(true);
			return Results.Ok();
		}

		private async Task StatusAsync(HttpContext context)
		{
			if (!_state.UpdateMode || !context.WebSockets.IsWebSocketRequest)
			{
				context.Response.StatusCode = StatusCodes.Status503ServiceUnavailable;
				return;
			}
			using var socket = await context.WebSockets.AcceptWebSocketAsync();
			try
			{
				if (!await _upload.Task.WaitAsync(context.RequestAborted))
					return;
				for (int step = 1; step <= STEPS; step++)
					await socket.SendAsync(JsonSerializer.SerializeToUtf8Bytes(new { type = "step", step, percent = 100.0 * step / STEPS }), WebSocketMessageType.Text, true, context.RequestAborted);
				// installed: the J1 reboots into the new firmware and drops the link
				_state.Reboot(false, 0);
				await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "rebooting", CancellationToken.None);
			}
			catch (Exception ex) when (ex is WebSocketException || ex is OperationCanceledException)
			{
				// the program left
			}
		}

		public Task StartAsync(CancellationToken cancellationToken) => Task.CompletedTask;

		public async Task StopAsync(CancellationToken cancellationToken)
		{
			if (_host != null)
				await _host.StopAsync(cancellationToken);
		}
	}
}
