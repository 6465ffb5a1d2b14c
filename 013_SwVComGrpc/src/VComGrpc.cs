/*
 * Wraps a gRPC channel to a J1 device behind the IVCom connection interface. ScanStart sets the
 * status to FINDING_DEVICES, arms a one-shot timer and runs FindDevicesStart in the background.
 * That loop lists addresses of enabled network adapters whose WMI description contains "NDIS",
 * rewrites each one with ExtractIpPart and probes it with GrpcPingTest until a device answers.
 * Status is the shared state: the timer, ScanStop and a found device all end the loop by setting
 * it to IDLE. ConnectStart then builds the channel and its four service clients, and ConnectStop
 * shuts the channel down.
 */
using mitevex.j1grpc;
using static mitevex.j1grpc.Analyzer;
using static mitevex.j1grpc.DB;
using static mitevex.j1grpc.Printer;
using static mitevex.j1grpc.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Grpc.Core;
using Google.Protobuf.WellKnownTypes;
using MITEVEX.VCom;
using MITEVEX.Utility.Core;
using System.Threading;
using System.Management;

namespace Sw.VComGrpc
{
	public class VComGrpc : IVCom
	{
		/// <summary>
		/// Pause after each pass over the adapters, so a scan retries about once a second until the
		/// timeout.
		/// </summary>
		private const int DELAY_BETWEEN_SCANS_IN_MILLIS = 1000;
		/// <summary>
		/// Used separately for the channel connect and for the first stream reply, so one probe can
		/// take about six seconds.
		/// </summary>
		private const int CONNECT_TIMEOUT_IN_SECONDS = 3;
		/// <summary>
		/// Substring matched against the WMI adapter Description in GetAllRNDISIps.
		/// </summary>
		private const string GRPC_NETWORK_ADAPTER_NAME = "NDIS";

		/// <summary>
		/// Port of the J1 gRPC server (the J1's own port; a test points it at a stand-in).
		/// </summary>
		public static int Port { get; set; } = mitevex.j1grpc.Core.Constants.J1_PORT;

		/// <summary>
		/// Checked in ScanStart so that a second call while the loop is still running does not
		/// start another loop.
		/// </summary>
		private Task _FindDevicesTask;
		private Timer m_Timer;

		#region Interfaces

		/// <summary>
		/// Null until ConnectStart runs; IsOpen reads its state.
		/// </summary>
		public Channel Channel { get; private set; } = default;
		public AnalyzerClient AnaClient { get; private set; } = default;
		public SdkClient SdkClient { get; private set; } = default;
		public DBClient DbClient { get; private set; } = default;
		public PrinterClient PrintClient { get; private set; } = default;

		public VComGrpc()
		{
			status = e_VComStatus.IDLE;
			CurrentDevice = "";
		}

		public void DisposeDelegate()
		{
		}

		public string Version { get => System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(); }

		public e_VComLayer Layer { get; } = e_VComLayer.COM2LAYER;

		private e_VComStatus status;
		/// <summary>
		/// The setter fires StatusChanged only on a real change, so repeated IDLE writes from
		/// ScanStop, the timer and the scan loop raise at most one event.
		/// </summary>
		public e_VComStatus Status
		{
			get => status;
			set
			{
				//Prevent multiple triggers of event
				if (status != value)
				{
					status = value;
					StatusChanged?.Invoke(status);
				}
			}
		}

		private e_VComErrors errors = default;
		public e_VComErrors Errors
		{
			get => errors;
			// Any nonzero error also forces Status to ERROR, which fires StatusChanged through
			// that setter.
			protected set
			{
				//Prevent multiple triggers of event
				if (errors != value)
				{
					errors = value;
					if (errors != 0)
						Status = e_VComStatus.ERROR;
				}
			}
		}

		public Action<string> DeviceFound
		{
			get;
			set;
		}
		public string CurrentDevice
		{
			get;
			private set;
		}
		public Action<e_VComStatus> StatusChanged { get; set; }
		/// <summary>
		/// A Grpc.Core channel connects lazily, so this can still be false right after ConnectStart
		/// reports CONNECTED.
		/// </summary>
		public bool IsOpen { get => Channel?.State == ChannelState.Ready; }
		public bool IsAlive { get => true; }
		public bool IsPingable { get => true; }

		/// <summary>
		/// Returns 256 for a nonpositive timeout and 0 otherwise. When the timer fires, the
		/// callback calls ScanStop only if the scan is still running, so a scan that has already
		/// found a device stays untouched.
		/// </summary>
		public int ScanStart(int timeoutMs)
		{
			var self = this;
			void timerCallback(object state)
			{
				if (self.Status == e_VComStatus.FINDING_DEVICES)
				{
					LogV(true, $"Stopped finding devices after {timeoutMs} ms timeout");
					ScanStop();
				}
			}
			if (timeoutMs <= 0)
			{
				LogV(true, $"Timeout <= 0 not possible");
				return 256;
			}
			Status = e_VComStatus.FINDING_DEVICES;
			// The due time is timeoutMs and the period is Infinite, so the timer fires once.
			m_Timer = new Timer(timerCallback, null, timeoutMs, Timeout.Infinite);
			// If the old loop is still running, the status set above keeps it scanning, so it is
			// reused rather than replaced.
			if (_FindDevicesTask == null || _FindDevicesTask.IsCompleted)
				_FindDevicesTask = Task.Run(FindDevicesStart);
			else
				LogD(true, "Finding devices already in progress");

			return 0;
		}

		public void ScanStop()
		{
			Status = e_VComStatus.IDLE;
			m_Timer?.Change(Timeout.Infinite, Timeout.Infinite);
		}

		/// <summary>
		/// Returns 256 if either timeout is nonpositive and 0 otherwise.
		/// </summary>
		public int ConnectStart(string ip, int scanTimeoutMs, int connectTimeoutMs)
		{
			if (scanTimeoutMs <= 0 || connectTimeoutMs <= 0)
			{
				LogV(true, $"Timeout <= 0 not possible");
				return 256;
			}
			Status = e_VComStatus.CONNECTING;

			CurrentDevice = ip;

			// All four clients share this channel, and another ConnectStart call replaces all of
			// them.
			Channel = new Channel(ip, Port, ChannelCredentials.Insecure);
			SdkClient = new SdkClient(Channel);
			AnaClient = new AnalyzerClient(Channel);
			DbClient = new DBClient(Channel);
			PrintClient = new PrinterClient(Channel);

			LogD(true, $"Connected to vCom {ip}");
			Status = e_VComStatus.CONNECTED;
			return 0;
		}

		public void ConnectStop()
		{
			try
			{
				// The shutdown is skipped once it has been requested, so repeated calls are
				// harmless. Status becomes IDLE even when the shutdown throws.
				if (Channel != null)
					if (!Channel.ShutdownToken.IsCancellationRequested)
						Channel.ShutdownAsync().GetAwaiter().GetResult();
			}
			catch (Exception e)
			{
				LogE(true, $"Failed to disconnect from device", e);
			}
			finally
			{
				Status = e_VComStatus.IDLE;
			}
		}

		public Task<int> WriteData(byte[] cmd)
		{
			return Task.FromResult(0);
		}

		public Action<byte[]> ReceivedData
		{
			get;
			set;
		}

		public void ClearBuffer()
		{
		}
		#endregion

		#region Static methods

		/// <summary>
		/// Returns the first adapter address that ExtractIpPart can rewrite. It returns null when
		/// no adapter matches or when the WMI query throws.
		/// </summary>
		public static string GetRNDISIPFirstOrDefault()
		{
			try
			{
				var addresses = GetAllRNDISIps();

				foreach (var address in addresses)
				{
					var temp = ExtractIpPart(address);

					if (string.IsNullOrEmpty(temp))
						continue;

					return temp;
				}

				return null;
			}
			catch (Exception e)
			{
				Logger.E("GetRNDISIPFirstOrDefault", e, "vComGrpc");
				return null;
			}
		}

		/// <summary>
		/// Returns true only if the channel is Ready within the connect deadline and the first
		/// HeaderStateGet stream message arrives before its own deadline. Any exception, including
		/// an expired deadline, is logged and gives false.
		/// </summary>
		public static async Task<bool> GrpcPingTest(string ip)
		{
			bool success = false;
			try
			{
				var channel = new Channel(ip, Port, ChannelCredentials.Insecure);

				await channel.ConnectAsync(deadline: DateTime.UtcNow.AddSeconds(CONNECT_TIMEOUT_IN_SECONDS));

				if (channel.State == ChannelState.Ready)
				{
					var cts = new CancellationTokenSource();
					var analyzerClient = new AnalyzerClient(channel);

					using var call = analyzerClient.HeaderStateGet(new Empty(), deadline: DateTime.UtcNow.AddSeconds(CONNECT_TIMEOUT_IN_SECONDS), cancellationToken: cts.Token);

					if (await call.ResponseStream.MoveNext(cts.Token))
					{
						success = call?.ResponseStream?.Current != null;
					}
				}

				// The channel is shut down only on this normal path.
				await channel.ShutdownAsync();
			}
			catch (Exception e)
			{
				Logger.E($"Failed grpc test for {ip}", e, "vComGrpc");
			}

			return success;
		}

		/// <summary>
		/// Reads the header-state stream until a message has Diluter false, waits two seconds and
		/// then sends RebootSet. It returns true after a normal shutdown, including when the
		/// channel never became Ready. An RpcException with detail "Socket closed" also counts as
		/// success, other RPC errors are rethrown, and other exceptions are logged and give false.
		/// </summary>
		public static async Task<bool> RunSoftwareUpdate(string ip, RebootRequest request)
		{
			bool success = false;
			try
			{
				Logger.I(string.Format("vcomgrpc: software update for {0}:{1}", ip, Port), "vComGrpc");
				var channel = new Channel(ip, Port, ChannelCredentials.Insecure);

				var waitUntil = DateTime.UtcNow.AddSeconds(CONNECT_TIMEOUT_IN_SECONDS);
				await channel.ConnectAsync(deadline: waitUntil);
				
				if (channel.State == ChannelState.Ready)
				{
					var analyzerClient = new AnalyzerClient(channel);

					using (var call = analyzerClient.HeaderStateGet(new Empty()))
					{
						// This call has no deadline, so while Diluter stays true the loop reads
						// for as long as the server keeps streaming.
						while (await call.ResponseStream.MoveNext())
						{
							if (call.ResponseStream.Current.Diluter)
							{
								Logger.I($"WAITING 10 SECONDS", "vComGrpc");
							}
							else
							{
								Logger.I($"there is no diluter", "vComGrpc");
								break;
							}
						}
					}
					
					await Task.Delay(2000);
					Logger.I(string.Format("vcomgrpc: UPDATE WAITING OVER {0}:{1} {2}", ip, Port, channel.State), "vComGrpc");
					analyzerClient.RebootSet(request);
				}

				await channel.ShutdownAsync();
				success = true;
			}
			catch (RpcException e)
			{
				// PowerOFF doesn't send an answer, therefore an exception is thrown. This Exception needs to be caught to pass the req to service
				if (e.Status.Detail == "Socket closed")
				{
					return true;
				}
				throw;
			}
			catch (Exception e)
			{
				Logger.E($"Failed software update for {ip}", e, "vComGrpc");
			}
			return success;
		}

		#endregion

		#region private methods

		/// <summary>
		/// Stops at the first address that answers, skipping the rest. Setting IDLE then ends the
		/// outer loop after one more sleep. Errors inside one pass are logged and the loop
		/// continues with the next pass.
		/// </summary>
		private async Task FindDevicesStart()
		{
			try
			{
				LogD(true, "Finding devices started");
				while (Status == e_VComStatus.FINDING_DEVICES)
				{
					try
					{
						var ips = GetAllRNDISIps();

						foreach (var ipBase in ips)
						{
							var ip = ExtractIpPart(ipBase);
							if (string.IsNullOrEmpty(ip))
								continue;

							if (await GrpcPingTest(ip).ConfigureAwait(false))
							{
								DeviceFound?.Invoke(ip);
								Status = e_VComStatus.IDLE;
								break;
							}
							else
							{
								LogV(true, $"Device not found on ip {ip}");
							}
						}
					}
					catch (Exception e)
					{
						LogE(true, $"Error in FindDevicesStart", e);
					}
					Thread.Sleep(DELAY_BETWEEN_SCANS_IN_MILLIS);
				}
			}
			catch (Exception e)
			{
				LogE(true, $"Error while finding devices", e);
			}
		}

		/// <summary>
		/// Queries the WMI Win32_NetworkAdapterConfiguration class and keeps the first entry of
		/// each matching adapter's IPAddress array.
		/// </summary>
		private static List<string> GetAllRNDISIps()
		{
			var iPv4Addresses = new List<string>();
			var managementClass = new ManagementClass("Win32_NetworkAdapterConfiguration");
			var instances = managementClass.GetInstances();

			foreach (ManagementObject instance in instances)
			{
				var ipEnabled = (bool)instance["ipEnabled"];
				if (!ipEnabled)
					continue;

				var serviceName = instance["ServiceName"].ToString();
				var description = instance["Description"].ToString();

				if (!description.Contains(GRPC_NETWORK_ADAPTER_NAME))
					continue;

				var iPv4Address = ((string[])instance["IPAddress"]).FirstOrDefault();
				if (string.IsNullOrWhiteSpace(iPv4Address))
					continue;

				Logger.I($"vComGrpc RNDIS Network with name '{serviceName}' ({description}): {iPv4Address}", "vComGrpc");
				iPv4Addresses.Add(iPv4Address);
			}
			return iPv4Addresses;
		}

		private static string ExtractIpPart(string ip)
		{
			try
			{
				var parts = ip.Split('.');
				if (int.TryParse(parts[3], out int lastPart))
				{
					if (lastPart > 1)
						parts[3] = "2";
				}

				return string.Join(".", parts);
			}
			catch (Exception e)
			{
				Logger.E($"ExtractIpPart Exception", e, "vComGrpc");
				return null;
			}
		}

		/// <summary>
		/// The three helpers differ only in the Logger method they call. With prefixed set, a colon
		/// follows "vComGrpc"; otherwise it is a single space.
		/// </summary>
		private void LogD(bool prefixed, string msg, byte[] data = null) => Logger.IS("vComGrpc" + (prefixed ? ": " : " ") + msg, data, null, "vComGrpc");
		private void LogV(bool prefixed, string msg, byte[] data = null) => Logger.WS("vComGrpc" + (prefixed ? ": " : " ") + msg, data, null, "vComGrpc");
		private void LogE(bool prefixed, string msg, Exception e, byte[] data = null) => Logger.ES("vComGrpc" + (prefixed ? ": " : " ") + msg, data, e, "vComGrpc");

		#endregion
	}
}
