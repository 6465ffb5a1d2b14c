using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Repositories;
using EVVARIO.Services;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Plugin.Messenger;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The K analyzer jobs of the session: SessionService + KAnalyzerService + VComSerial against the analyzer stand-in on a pty.
    /// </summary>
    [Collection("AnalyzerDataProvider")]
    public class KJobTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "KJobTests_" + Guid.NewGuid().ToString("N"));
        private readonly SessionDoubles.TestPrefs _prefs = new SessionDoubles.TestPrefs();
        private readonly IMvxMessenger _messenger = new MvxMessengerHub();
        private readonly List<IDisposable> _open = new List<IDisposable>();
        private TransportTests.PtyPair _pty;
        private AnalyzerDevice.SerialAnalyzer _device;
        private SessionService _session;

        public KJobTests()
        {
            var ioc = MvxIoCProvider.Initialize();
            ioc.RegisterSingleton<IMvxMessenger>(_messenger);
            ioc.RegisterSingleton<IPrefService>(_prefs);
            ioc.RegisterSingleton<IUtilInfo>(new SessionDoubles.TestUtilInfo());
            ioc.RegisterSingleton<IMemoriesService>(new MemoriesService(new MemoriesRepository(new SessionDoubles.TestSave(_dir)), _prefs));
        }

        /// <summary>
        /// The device falls silent first, so that no frame reaches the serial port while the session closes it.
        /// </summary>
        public void Dispose()
        {
            _device?.Stop();
            Thread.Sleep(300);
            _session?.Stop("test", false);
            _device?.Dispose();
            _pty?.Dispose();
            try { Directory.Delete(_dir, true); } catch { }
        }

        /// <summary>
        /// A stand-in of <paramref name="family"/> on a pty, paired through the session as the program does; returns once the
        /// bootstrap's follow-up (fuels and service information, DownloadAllFuels) is over, since 001 runs one flow at a time.
        /// </summary>
        private async Task<SessionService> Paired(e_AnalyzerType family = e_AnalyzerType.K2)
        {
            _pty = new TransportTests.PtyPair();
            _device = new AnalyzerDevice.SerialAnalyzer(family);
            _device.Start(_pty.Device);
            return await Connect();
        }

        private async Task<SessionService> Connect()
        {
            _session?.Stop("test", false);
            var vcomService = new SessionDoubles.SerialVComService();
            _session = new SessionService(_messenger, Mvx.IoCProvider.Resolve<IMemoriesService>(), _prefs, new SessionDoubles.TestUtilInfo(), new SessionDoubles.TestDialog(), vcomService, vcomService);
            var (booted, connected) = await _session.Bootstrap(Device.CreateFromScanInfo(_pty.Program), false, true);
            Assert.True(booted && connected);
            await Until(() => _session.AnaSrv.Infoservice != null);
            return _session;
        }

        private static async Task Until(Func<bool> condition, int timeoutMs = 10000)
        {
            for (int waited = 0; !condition() && waited < timeoutMs; waited += 50)
                await Task.Delay(50);
            Assert.True(condition(), "timed out");
        }

        /// <summary>
        /// The first message of type <typeparamref name="T"/> published while <paramref name="action"/> runs (or after it).
        /// </summary>
        private async Task<T> Published<T>(Action action, Func<T, bool> which = null) where T : MvxMessage
        {
            var got = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            var token = _messenger.Subscribe<T>(m => { if (which?.Invoke(m) != false) got.TrySetResult(m); }, MvxReference.Strong);
            action();
            var done = await Task.WhenAny(got.Task, Task.Delay(15000));
            token.Dispose();
            Assert.True(done == got.Task, typeof(T).Name + " not published");
            return got.Task.Result;
        }

        [Fact]
        public async Task Snapshot_GivesTheLiveMeasuresOfTheDevice()
        {
            var session = await Paired(e_AnalyzerType.K6);
            lock (_device.Analyzer.Lock)
                _device.Analyzer.Live = new AnalyzerDevice.Measures { O2 = 7.1m, CO = 55m, NO = 12m, Tflue = 140m, Tair = 19m };

            var snap = await session.AnaSrv.AnaSnap(CancellationToken.None);

            var k6 = Assert.IsType<AASW08_Lib.Core.K6.Data.Analyzer.K6DataOutput>(snap);
            Assert.Equal(7.1m, k6.Analysis.GetM64Gas(0).ToDecimal());
        }

        [Fact]
        public async Task DownloadAllMemories_StoresEachInTheDatabase()
        {
            var session = await Paired();

            var downloaded = await Published<MessageRecordsDownloaded>(() => session.AnalysisDownloadAll(false));
            Assert.True(downloaded.Success);
            Assert.Equal(new[] { 1, 2 }, downloaded.MemorySlots.Select(m => (int)m.Number));
            foreach (var slot in downloaded.MemorySlots)
                Assert.True(await session.AnalysisDownloadChemistBySlotId(1, (ushort)slot.Number));

            var memories = Mvx.IoCProvider.Resolve<IMemoriesService>();
            var stored = (await memories.GetAllMemories()).OrderBy(m => m.Date).ToList();
            Assert.Equal(new[] { "ACME Ltd", "Smith house" }, stored.Select(m => m.Name));
            Assert.Equal(3, (await memories.GetMemoryAndSamples(stored[0].Id.Value)).Samples.Count);
        }

        [Fact]
        public async Task ConfigurationWrite_IsReadBackByTheNextSession()
        {
            var session = await Paired();
            var fuel = session.AnaSrv.FuelsValid.First(f => f.Number != session.AnaSrv.FuelCurrent.Number);

            Assert.True(await session.UpdateConfiguration(new AnalyzerConfiguration
            {
                Fuel = fuel, Operator = 1, MemorySlotNumber = 3, DataLoggerMode = e_DataLoggerModesU.DATA_LOGGER_MANUAL,
                DataLoggerUNIInterval = 30, DataLoggerTimeUnit = UNIT_TIME_ENUM.UNIT_TIME_s, DataLoggerSamples = 5,
            }));

            session = await Connect();
            Assert.Equal(fuel.Number, session.AnaSrv.FuelCurrent.Number);
            Assert.Equal((byte)1, session.AnaSrv.OperatorCurrentIndex);
        }
    }
}
