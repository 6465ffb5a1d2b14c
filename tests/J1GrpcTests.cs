using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using mitevex.j1grpc;
using MITEVEX.VCom;
using Sw.VComGrpc;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The J1 stand-in (stubs/J1Device), started in this process on a free loopback port.
	/// </summary>
	public sealed class J1DeviceFixture : IAsyncLifetime
	{
		public WebApplication Host { get; private set; }
		public J1Device.J1State State => Host.Services.GetRequiredService<J1Device.J1State>();
		public int Port { get; private set; }

		public async Task InitializeAsync()
		{
			// Port 0 lets the operating system pick a free port.
			Host = J1Device.Program.Build("127.0.0.1", 0);
			await Host.StartAsync();
			// The port actually bound is read back from the first URL the host reports.
			Port = new Uri(Host.Urls.First()).Port;
		}

		public async Task DisposeAsync() => await Host.StopAsync();
	}

	/// <summary>
	/// VComGrpc.Port is static: every test that sets it belongs to this collection.
	/// </summary>
	[CollectionDefinition("J1Device")]
	public class J1DeviceCollection : ICollectionFixture<J1DeviceFixture> { }

	[Collection("J1Device")]
	public class J1GrpcTests
	{
		private readonly J1DeviceFixture _device;

		public J1GrpcTests(J1DeviceFixture device)
		{
			_device = device;
			// This is reset for every test because PingAndUpdateFailCleanlyWhenNothingListens
			// leaves the static port pointing at a closed one.
			VComGrpc.Port = device.Port;
		}

		[Fact]
		public async Task ConnectAndPing()
		{
			IVCom vcom = new VComGrpc();
			Assert.False(vcom.IsOpen);
			Assert.Equal(0, vcom.ConnectStart("127.0.0.1", 1000, 1000));
			Assert.Equal(e_VComStatus.Connected, vcom.Status);

			var state = await ((VComGrpc)vcom).SdkClient.SdkPingGetAsync(new SdkPingRequest());
			Assert.Equal(_device.State.Battery, state.BatteryPercentage);
			Assert.True(await VComGrpc.GrpcPingTest("127.0.0.1"));

			// ConnectStop waits on the channel shutdown synchronously: called off the test's synchronization context.
			await Task.Run(vcom.ConnectStop);
			Assert.Equal(e_VComStatus.Idle, vcom.Status);
		}

		[Fact]
		public async Task SoftwareUpdateWaitsForTheDiluterThenRebootsIntoUpdateMode()
		{
			_device.State.Diluter = true;
			int reboots = _device.State.Reboots;
			// Not awaited yet: the update runs while the test holds the diluter busy.
			var update = VComGrpc.RunSoftwareUpdate("127.0.0.1", new RebootRequest { Update = true, Timeout = 2 });

			await Task.Delay(1500);
			// After 1.5 s with the diluter still busy, the J1 must not have rebooted.
			Assert.Equal(reboots, _device.State.Reboots);
			_device.State.Diluter = false;

			Assert.True(await update);
			Assert.Equal(reboots + 1, _device.State.Reboots);
			Assert.True(_device.State.UpdateMode);
			// The timeout given in the request reaches the J1 unchanged.
			Assert.Equal(2u, _device.State.RebootTimeout);
		}

		[Fact]
		public async Task PingAndUpdateFailCleanlyWhenNothingListens()
		{
			// Binding to port 0 and stopping at once yields a port that nothing listens on.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			VComGrpc.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();

			Assert.False(await VComGrpc.GrpcPingTest("127.0.0.1"));
			Assert.False(await VComGrpc.RunSoftwareUpdate("127.0.0.1", new RebootRequest { Update = true }));
		}
	}
}
