/*
 * Exercises the library's serial and BLE transports: splitting received bytes into frames that end
 * with two zeros, chunking writes by MTU, credit-based flow control and picking a layer from a
 * device name. Serial tests connect VComSerial to one end of a pty pair made by socat and act as
 * the device on the other end. BLE tests give VComOverBLE or VComTIOOverBLE a TestBle that records
 * every write and lets the test call its callbacks directly, so incoming data arrives on the
 * test's thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MITEVEX.BLE.Core;
using MITEVEX.VCom;
using MITEVEX.VComOverBle;
using MITEVEX.VComSerial;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The transports the analyzer library talks through: serial (over a socat pty pair) and BLE
    /// (over a BLE manager of the test, since WinRT does not run here).
    /// </summary>
    public class TransportTests
    {
        // SERIAL ---------------------------------------------------------------------------------
        /// <summary>
        /// A linked pair of pseudo-terminals: the program opens one end, the test plays the device on the other.
        /// </summary>
        internal sealed class PtyPair : IDisposable
        {
            /// <summary>
            /// The socat process that keeps the pair alive; Dispose kills it.
            /// </summary>
            private readonly Process _socat;
            /// <summary>
            /// Program and Device are symlink paths that socat creates through its link= option.
            /// </summary>
            public string Program { get; }
            public string Device { get; }

            public PtyPair()
            {
                var dir = Directory.CreateTempSubdirectory("pty").FullName;
                Program = Path.Combine(dir, "program");
                Device = Path.Combine(dir, "device");
                // raw,echo=0 stops the terminal layer from echoing or translating bytes, so frames
                // pass through unchanged.
                _socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={Program} pty,raw,echo=0,link={Device}") { UseShellExecute = false });
                var sw = Stopwatch.StartNew();
                // Polls every 20 ms for up to 5 s until both links exist.
                while (!(File.Exists(Program) && File.Exists(Device)) && sw.ElapsedMilliseconds < 5000)
                    Thread.Sleep(20);
                // On timeout the missing Device link fails the test here.
                Assert.True(File.Exists(Device), "socat gave no pty pair");
            }

            public void Dispose()
            {
                // Kill can throw if socat has already exited; that is ignored.
                try { _socat.Kill(); } catch { }
            }
        }

        [Fact]
        public async Task SerialWritesAFrameAndDeliversAReceivedOneOnlyWhenItEndsWithTwoZeros()
        {
            using var pty = new PtyPair();
            var vcom = new VComSerial(dtr: false, rts: false); // a pty has no modem lines
            var received = new List<byte[]>();
            // Each frame is cloned since the buffer passed in may be reused after the callback
            // returns.
            vcom.ReceivedData = b => { lock (received) received.Add((byte[])b.Clone()); };
            // 0 is taken as success; 1000 is the connect timeout passed through.
            Assert.Equal(0, vcom.ConnectStart(pty.Program, 0, 0, 1000));
            Assert.Equal(e_VComStatus.Connected, vcom.Status);
            try
            {
                // A one-byte buffer and synchronous access make reads and writes go straight to
                // the pty.
                using var device = new FileStream(pty.Device, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1, false);
                await vcom.WriteData(new byte[] { 0x01, 0x02, 0x00, 0x00 });
                var sent = new byte[4];
                int read = 0;
                // Read may return fewer bytes than asked, so it loops until all 4 are in.
                while (read < 4)
                    read += device.Read(sent, read, 4 - read);
                Assert.Equal(new byte[] { 0x01, 0x02, 0x00, 0x00 }, sent);

                // Three bytes ending with a single zero are not yet a frame, so nothing should be
                // delivered within 300 ms.
                device.Write(new byte[] { 0x05, 0x06, 0x00 });
                device.Flush();
                Thread.Sleep(300);
                lock (received) Assert.Empty(received);

                // This byte completes the two-zero end, and the whole 4-byte frame is expected
                // once.
                device.Write(new byte[] { 0x00 });
                device.Flush();
                var sw = Stopwatch.StartNew();
                // Polls for up to 3 s; Count is read without the lock, and the result is then
                // checked under it.
                while (sw.ElapsedMilliseconds < 3000 && received.Count == 0)
                    Thread.Sleep(20);
                lock (received) Assert.Equal(new byte[] { 0x05, 0x06, 0x00, 0x00 }, Assert.Single(received));
            }
            finally
            {
                // Closing in finally frees the port even when an assertion above fails.
                vcom.ConnectStop();
            }
            Assert.False(vcom.IsOpen);
        }

        [Fact]
        public void SerialConnectToAMissingPortFails()
        {
            var vcom = new VComSerial();
            // A missing port throws instead of returning an error code, and the port is left
            // closed.
            Assert.ThrowsAny<Exception>(() => vcom.ConnectStart("/dev/no-such-analyzer", 0, 0, 1000));
            Assert.False(vcom.IsOpen);
        }

        [Fact]
        public void LayerIsDetectedFromTheDeviceName()
        {
            // Null or a COM name gives Usb, a Strings.Address or Strings.Devices prefix gives
            // BleSPP or GrpcOverBle, a URL gives Grpc and a bare name gives BleTIO.
            Assert.Equal(e_VComLayer.Usb, LayerUtility.Detect(null));
            Assert.Equal(e_VComLayer.Usb, LayerUtility.Detect("com7"));
            Assert.Equal(e_VComLayer.BleSPP, LayerUtility.Detect(Strings.Address + "00:11:22"));
            Assert.Equal(e_VComLayer.Grpc, LayerUtility.Detect("https://analyzer"));
            Assert.Equal(e_VComLayer.GrpcOverBle, LayerUtility.Detect(Strings.Devices + "0042"));
            Assert.Equal(e_VComLayer.BleTIO, LayerUtility.Detect("K2 ANALYZER"));
        }

        // BLE ---------------------------------------------------------------------------------
        /// <summary>
        /// A BLE module of the test: records what is written, grants what the test says.
        /// </summary>
        private sealed class TestBle : IBleTIOManager
        {
            /// <summary>
            /// Every chunk handed to WriteData is appended here in order, under a lock.
            /// </summary>
            public readonly List<byte[]> Written = new List<byte[]>();
            /// <summary>
            /// MTU is settable so each test picks the chunk size the transport splits by.
            /// </summary>
            public int MTU { get; set; } = 4;
            /// <summary>
            /// Left settable so the TIO transport can count credits down; the test reads what
            /// remains after a write.
            /// </summary>
            public byte CreditForSend { get; set; }
            public Action<byte> CreditsForSendReceived { get; set; }
            public Action<int> MtuReceived { get; set; }
            public Action<byte[]> ReceivedData { get; set; }
            public Action<e_BLEStatus> StatusChanged { get; set; }
            public Action<string> DeviceFound { get; set; }
            public string Version => "test";
            public e_BLEStatus Status => e_BLEStatus.Connected;
            public e_BLEErrors Errors => e_BLEErrors.None;
            public string CurrentDevice => "K2";
            public e_BleFeatureSupport Features => e_BleFeatureSupport.None;

            /// <summary>
            /// Completes at once and reports the whole chunk as sent.
            /// </summary>
            public Task<int> WriteData(byte[] data, int timeout = 500)
            {
                lock (Written) Written.Add(data);
                return Task.FromResult(data.Length);
            }

            public int WriteCredits(byte creditsForReceive) => 0;
            public int WriteMTU(int mtu) => 0;
            public void DisposeDelegate() { }
            public int ScanStart(int scanTimeoutMs) => 0;
            public void ScanStop() { }
            public int ConnectStart(string deviceName, int scanTimeoutMs, int connectTimeoutMs) => 0;
            public void ConnectStop() { }
            public Task<byte> ModbusAddressRead(int timeout = 500) => Task.FromResult((byte)0);
        }

        [Fact]
        public async Task BleWriteIsChunkedByMtuAndFramesAreJoinedUntilTwoZeros()
        {
            var ble = new TestBle { MTU = 4 };
            var vcom = new VComOverBLE(ble);
            var frames = new List<byte[]>();
            vcom.ReceivedData = f => frames.Add((byte[])f.Clone());

            // 10 bytes with an MTU of 4 go out as chunks of 4, 4 and 2, and the full 10 is
            // reported.
            Assert.Equal(10, await vcom.WriteData(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }));
            Assert.Equal(new[] { 4, 4, 2 }, ble.Written.ConvertAll(c => c.Length));

            // The bytes 7, 8 have no ending yet, so they are held and no frame comes out.
            ble.ReceivedData(new byte[] { 7, 8 });
            Assert.Empty(frames);
            // The leading 0, 0 closes the frame 7, 8, 0, 0, and the rest, 9, 0, 0, is a second
            // frame in the same packet.
            ble.ReceivedData(new byte[] { 0, 0, 9, 0, 0 });
            Assert.Equal(2, frames.Count);
            Assert.Equal(new byte[] { 7, 8, 0, 0 }, frames[0]);
            Assert.Equal(new byte[] { 9, 0, 0 }, frames[1]);
        }

        [Fact]
        public async Task TioWriteWaitsForCreditsAndSpendsOnePerPacket()
        {
            // With an MTU of 2 the 4-byte write needs two packets.
            var ble = new TestBle { MTU = 2 };
            var vcom = new VComTIOOverBLE(ble);

            // Run on another thread because the write waits for credits that only arrive later.
            var write = Task.Run(() => vcom.WriteData(new byte[] { 1, 2, 3, 4 }));
            // After 200 ms without credits nothing has been written.
            Thread.Sleep(200);
            Assert.Empty(ble.Written);
            // Three credits are granted; the two packets spend one each, which leaves the 1
            // checked below.
            ble.CreditsForSendReceived(3);

            Assert.Equal(4, await write);
            Assert.Equal(2, ble.Written.Count);
            Assert.Equal(1, ble.CreditForSend);
        }

        [Fact]
        public async Task TioWriteWithoutCreditsFails()
        {
            var vcom = new VComTIOOverBLE(new TestBle { MTU = 2 });
            // With no credit ever granted the write ends in an exception rather than sending.
            await Assert.ThrowsAnyAsync<Exception>(() => vcom.WriteData(new byte[] { 1 }));
        }
    }
}
