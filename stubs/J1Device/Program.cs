// Stand-in for a J1 analyzer (reached by the program over gRPC, 013 VComGrpc): a plain gRPC server on
// 127.0.0.1:50051 (address and port from the arguments) that answers the rpcs of the J1 schema (006) from its own state;
// rebooted into update mode it also serves the firmware upload on port 8080 of the address (UpdateMode).
using System;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace J1Device
{
	public static class Program
	{
		public const string DEFAULT_ADDRESS = "127.0.0.1";
		public const int DEFAULT_PORT = 50051;

		/// <summary>
		/// dotnet run --project stubs/J1Device [-- address [port]]
		/// </summary>
		public static void Main(string[] args)
		{
			var app = Build(args.Length > 0 ? args[0] : DEFAULT_ADDRESS, args.Length > 1 ? int.Parse(args[1]) : DEFAULT_PORT);
			app.Start();
			Console.WriteLine($"J1 stand-in listening on {string.Join(", ", app.Urls)}");
			app.WaitForShutdown();
		}

		/// <summary>
		/// Builds the J1 stand-in listening on the given address and port (0: a free port, see Urls once started).
		/// </summary>
		public static WebApplication Build(string address, int port)
		{
			var builder = WebApplication.CreateBuilder(Array.Empty<string>());
			builder.Logging.SetMinimumLevel(LogLevel.Warning);
			// The J1 speaks gRPC in clear text: HTTP/2 without TLS.
			builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Parse(address), port, o => o.Protocols = HttpProtocols.Http2));
			builder.Services.AddGrpc();
			builder.Services.AddSingleton<J1State>();
			builder.Services.AddSingleton(s => new UpdateMode(s.GetRequiredService<J1State>(), address));
			builder.Services.AddHostedService(s => s.GetRequiredService<UpdateMode>());

			var app = builder.Build();
			app.MapGrpcService<AnalyzerService>();
			app.MapGrpcService<SdkService>();
			app.MapGrpcService<DbService>();
			app.MapGrpcService<PrinterService>();
			return app;
		}
	}
}
