/*
 * Runs the K2 session manager of AASW08_Lib over a VComSerial link to a SerialAnalyzer at the
 * other end of a pseudo-terminal pair. It checks that bootstrap, memory download and snapshot
 * bring the device's values into AnalyzerDataProvider.AnalyzerData. K2Line.Open builds the chain
 * in a fixed order: the device starts on one end, the communication manager connects on the other,
 * then the session manager is created and a fresh K2AnalyzerData is set. Session calls that report
 * through callbacks become awaitable through TaskCompletionSource and Within.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AASW08_Lib.Core;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using AASW08_Lib.Core.K2.Data.Analyzer;
using AnalyzerDevice;
using MITEVEX.VComSerial;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 001's K2 session over 015's serial layer on a socat pty pair, against the analyzer stand-in (stubs/AnalyzerDevice).
    /// The session managers work on the static AnalyzerDataProvider.AnalyzerData: tests that use it share this collection.
    /// </summary>
    [Collection("AnalyzerDataProvider")]
    public class AnalyzerDeviceTests
    {
        /// <summary>
        /// Bootstrap gets 20 s, twice the 10 s default that Within gives the other session calls.
        /// </summary>
        private const int BOOTSTRAP_TIMEOUT_MS = 20000;

        /// <summary>
        /// The program's side as it joins it: LibCommunicationManager over VComSerial, the K2 session manager, K2 analyzer data.
        /// </summary>
        private sealed class K2Line : IDisposable
        {
            /// <summary>
            /// The pair's Device end goes to the analyzer and its Program end to the communication
            /// manager.
            /// </summary>
            public readonly TransportTests.PtyPair Pty = new TransportTests.PtyPair();
            public readonly SerialAnalyzer Device = new SerialAnalyzer(e_AnalyzerType.K2);
            public LibCommunicationManager Comm;
            public K2LibSessionManager Session;

            public static async Task<K2Line> Open()
            {
                var line = new K2Line();
                line.Device.Start(line.Pty.Device);
                line.Comm = new LibCommunicationManager(new VComSerial(dtr: false, rts: false), CommunicationEnums.e_DeviceFamily.Analyzer);
                // Connect must return 0. The numeric arguments are passed exactly as written.
                Assert.Equal(0, await line.Comm.Connect(line.Pty.Program, 0, 1000, 1000, 2, 3000));
                line.Session = new K2LibSessionManager(line.Comm);
                // Replaces the shared static data in each test, so values left by earlier tests of
                // the collection cannot satisfy the assertions.
                AnalyzerDataProvider.AnalyzerData = new K2AnalyzerData();
                return line;
            }

            public async Task Bootstrap()
            {
                // The session's Status goes into the failure message.
                Assert.True(await Session.StartBootstrap(BOOTSTRAP_TIMEOUT_MS, false, null, CancellationToken.None), "bootstrap: " + Session.Status);
            }

            public void Dispose()
            {
                // Tears down in reverse order of building: communication manager, then device,
                // then the pty pair.
                Comm?.Stop();
                Device.Stop();
                Pty.Dispose();
            }
        }

        private static async Task<T> Within<T>(TaskCompletionSource<T> done, int ms = 10000)
        {
            // Races the completion against a delay. If the delay wins, the test fails with the
            // wait time in the message. Otherwise Result reads an already finished task and does
            // not block.
            Assert.True(await Task.WhenAny(done.Task, Task.Delay(ms)) == done.Task, "no answer in " + ms + " ms");
            return done.Task.Result;
        }

        /// <summary>
        /// Turns a comma decimal separator into a dot, so culture-formatted values compare with
        /// strings such as "9.3".
        /// </summary>
        private static string Dot(string s) => s?.Replace(',', '.');

        [Fact]
        public async Task K2Bootstrap_ReadsVersionConfigurationAndFuelsFromTheDevice()
        {
            using K2Line line = await K2Line.Open();
            await line.Bootstrap();

            AnalyzerData data = AnalyzerDataProvider.AnalyzerData;
            Assert.Equal(DEALER_ENUM.DEALER_GALRELIA, data.VComVersionDataT.Dealer);
            Assert.Equal("K2 stand-in", data.Model);
            Assert.Equal(line.Device.Analyzer.SerialNumber, data.SerialNumber);
            Assert.Equal(MEAS_TYPE_ENUM.TYPE_CO, data.Configuration5.GetTypeGas(1));
            Assert.Equal("Natural gas", data.FuelCurrent.Name);
            Assert.Contains(data.FuelsAll, f => f.Number == 3 && f.Name == "Light oil");
            // Bootstrap must leave the device's pump off.
            Assert.False(line.Device.Analyzer.PumpOn);
        }

        [Fact]
        public async Task K2DownloadAllMemories_GivesTheRecordsWithTheirSamplesAndCalculations()
        {
            using K2Line line = await K2Line.Open();
            var done = new TaskCompletionSource<LibSessionManager.ExitCode>();
            // The download reports through its callback, and only the exit code is kept.
            line.Session.StartDownloadRecordsAll(false, (code, req, registryOnly) => done.TrySetResult(code), null);
            Assert.Equal(LibSessionManager.ExitCode.Success, await Within(done));

            var records = AnalyzerDataProvider.AnalyzerData.MemorySlots;
            // Record numbers must match the device's memories one for one and in the same order.
            Assert.Equal(line.Device.Analyzer.Memories.Select(m => (uint)m.Number), records.Select(r => r.Number));
            Assert.Equal("ACME Ltd", records[0].Client);
            Assert.Equal(new[] { 3, 2 }, records.Select(r => r.Samples.Count));
            var sample = (Sample)records[0].Samples[1];
            Assert.Equal(4.3m, sample.Analysis.GetM64Gas(0).ToDecimal());
            // CO2 computed by the device for natural gas: 11.7 * (20.9 - 4.3) / 20.9.
            Assert.Equal("9.3", Dot(sample.Calculation.GasCO2));
        }

        [Fact]
        public async Task K2Snapshot_GivesTheLiveValuesOfTheDevice()
        {
            using K2Line line = await K2Line.Open();
            await line.Bootstrap();
            // Set under the analyzer's Lock, after bootstrap, so the snapshot that follows reads
            // these values.
            lock (line.Device.Analyzer.Lock)
                line.Device.Analyzer.Live = new Measures { O2 = 5.5m, CO = 80m, NO = 20m, Tflue = 150m, Tair = 20m };

            var done = new TaskCompletionSource<(LibSessionManager.ExitCode, Request)>();
            line.Session.StartSnap((code, stats, req) => done.TrySetResult((code, req)));
            var (code, request) = await Within(done);

            // The request's error text becomes the failure message. The ?. allows for a null
            // request.
            Assert.True(LibSessionManager.ExitCode.Success == code, request?.Error);
            // The snapshot arrives as the request's UserState and must be a K2DataOutput.
            var snap = Assert.IsType<K2DataOutput>(request.UserState);
            Assert.Equal(5.5m, snap.Analysis.GetM64Gas(0).ToDecimal());
            Assert.Equal(80m, snap.Analysis.GetM64Gas(1).ToDecimal());
            // The CO2 follows the same device formula as in the download test: 11.7 * (20.9 - 5.5)
            // / 20.9 ≈ 8.62, shown as 8.6.
            Assert.Equal("8.6", Dot(snap.Calculation.GasCO2));
            Assert.NotNull(snap.PrintReportData);
        }
    }
}
