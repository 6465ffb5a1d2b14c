/*
 * Runs the J1 analyzer service against a J1Device web host started on loopback with port 0, then
 * reads the port the system chose back from the host's URL into VComGrpc.Port. InitializeAsync
 * rebuilds the static MvvmCross IoC with a messenger, preferences and util info, starts the host,
 * connects a VComGrpc and wraps it in a JBleAnalyzerService. DisposeAsync closes that connection
 * and then stops and disposes the host. Tests read and set the host's J1State to see the device
 * side of each command. GrpcVComService lets a SessionService build its own J1 service over the
 * same gRPC layer.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AASW08_Lib.Core.Data.Analyzer;
using EVVARIO.Interfaces;
using EVVARIO.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using MITEVEX.VCom;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Plugin.Messenger;
using Sw.VComGrpc;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 002's J1 service (JBleAnalyzerService, as 003's VComService builds it) joined to a session, its J1 commands (CommandsJ1) sent over
    /// 013's gRPC VCom to the J1 stand-in on 127.0.0.1. Works on the static Mvx IoC: shares the AnalyzerDataProvider collection.
    /// </summary>
    [Collection("AnalyzerDataProvider")]
    public class J1ServiceTests : IAsyncLifetime
    {
        private WebApplication _host;
        private VComGrpc _vcom;
        private JBleAnalyzerService _service;
        /// <summary>
        /// Resolved from the running host's service provider on each access. Tests set values here
        /// before a call and read the effects after it.
        /// </summary>
        private J1Device.J1State State => _host.Services.GetRequiredService<J1Device.J1State>();

        public async Task InitializeAsync()
        {
            // Initialize replaces the static IoC provider, and SessionService resolves from it.
            // The shared collection keeps other classes that use the same static provider from
            // running in parallel with this one.
            var ioc = MvxIoCProvider.Initialize();
            ioc.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            var prefs = new SessionDoubles.TestPrefs();
            ioc.RegisterSingleton<IPrefService>(prefs);
            ioc.RegisterSingleton<IUtilInfo>(new SessionDoubles.TestUtilInfo());
            // Port 0 lets the system choose a free port. Only after StartAsync do the host's Urls
            // hold the real port.
            _host = J1Device.Program.Build("127.0.0.1", 0);
            await _host.StartAsync();
            // Port is static, so every VComGrpc created after this line, including those the
            // session builds, uses this host's port.
            VComGrpc.Port = new Uri(_host.Urls.First()).Port;
            _vcom = new VComGrpc();
            // This session only gives _service its context. Its VCom service and factory are
            // doubles, and _service talks through _vcom directly.
            var session = new SessionService(Mvx.IoCProvider.Resolve<IMvxMessenger>(), null, prefs, new SessionDoubles.TestUtilInfo(), new SessionDoubles.TestDialog(), new SessionDoubles.TestVComService(), new SessionDoubles.TestVComFactory());
            _service = new JBleAnalyzerService(session, _vcom);
            // Any result other than 0 fails the setup, so no test runs on an unconnected VCom.
            Assert.Equal(0, _vcom.ConnectStart("127.0.0.1", 1000, 1000));
        }

        public async Task DisposeAsync()
        {
            // The client connection is closed before the host is stopped and disposed.
            _vcom.ConnectStop();
            await _host.StopAsync();
            await _host.DisposeAsync();
        }

        /// <summary>
        /// The J1 paired through the session as the program does: the session's Bootstrap over a VComService double that builds the
        /// J1 service on 013's gRPC VCom (as 003's VComService for the gRPC layer).
        /// </summary>
        [Fact]
        public async Task Bootstrap_ThroughTheSession_FillsTheJ1sData()
        {
            // One object serves as both the IVComService and the IVComFactory, so the session
            // builds its J1 service through it.
            var vcomService = new GrpcVComService();
            var session = new SessionService(Mvx.IoCProvider.Resolve<IMvxMessenger>(), null, Mvx.IoCProvider.Resolve<IPrefService>(), new SessionDoubles.TestUtilInfo(), new SessionDoubles.TestDialog(), vcomService, vcomService);
            // The scan info is just the loopback address; the bootstrap fills Model, Serial and
            // Family from the J1's answers.
            var analyzer = EVVARIO.Models.Device.CreateFromScanInfo("127.0.0.1");
            // The pump is set on before the bootstrap, so the final assert shows that the
            // bootstrap switched it off.
            State.PumpOn = true;

            var (booted, connected) = await session.Bootstrap(analyzer, false, true);

            Assert.True(booted && connected);
            var j1 = Assert.IsType<JBleAnalyzerService>(session.AnaSrv);
            Assert.Equal(("J1", "J1000001", e_AnalyzerType.J1), (analyzer.Model, analyzer.Serial, analyzer.Family));
            Assert.Equal(new[] { "Metano", "GPL", "Gasolio" }, j1.FuelsValid.Select(f => f.Name));
            Assert.Equal("Metano", j1.FuelCurrent?.Name);
            Assert.Equal("Mario", Assert.Single(j1.Operators).Name);
            Assert.Equal(new[] { "O2", "CO", "NO" }, j1.Sensors.Select(s => s.NameOrDefault));
            Assert.False(State.PumpOn);
            // Disposing here stops the service and the VCom that this session built; these are
            // separate from _vcom, which DisposeAsync closes.
            await vcomService.AnalyzerServiceStop(dispose: true);
        }

        /// <summary>
        /// 003's VComService as it builds the J1 service over the gRPC VCom (to the stand-in's port, VComGrpc.Port); its J1 found at J1Ip
        /// (003 looks it up with WMI, Windows only).
        /// </summary>
        internal sealed class GrpcVComService : IVComService, EVVARIO.Interfaces.IVComFactory
        {
            public IVCom VCom { get; private set; }
            public AnalyzerService AnalyzerService { get; private set; }
            public IVCom BuildVCom(e_VComLayer layer) => new VComGrpc();
            /// <summary>
            /// Both references are left null, so the next AnalyzerServiceFactory call builds a new
            /// VCom and a new service.
            /// </summary>
            public void DisposeDelegate(bool unpair = false) { AnalyzerService?.Dispose(); AnalyzerService = null; (VCom as VComGrpc)?.ConnectStop(); VCom = null; }
            public Task<int> AnalyzerServiceFactory(e_VComLayer layer, EVVARIO.Interfaces.IVComFactory vcomFactory, SessionService sessionService)
            {
                // A VCom and service are built only when one of them is missing, and repeated
                // calls reuse them. The gRPC layer is built whatever layer is asked for.
                if (VCom == null || AnalyzerService == null)
                {
                    VCom = vcomFactory.BuildVCom(e_VComLayer.eVC_Grpc);
                    AnalyzerService = new JBleAnalyzerService(sessionService, VCom);
                }
                return Task.FromResult(0);
            }
            public Task AnalyzerServiceStop(int awaitAfterStopTimeMs = 0, bool dispose = false, bool unpair = false)
            {
                // The service is stopped every time, but disposal happens only when dispose is
                // true.
                AnalyzerService?.Stop(nameof(AnalyzerServiceStop));
                if (dispose) DisposeDelegate(unpair);
                return Task.CompletedTask;
            }
            /// <summary>
            /// Set by the caller and returned as the found J1; it stays null if it was never set.
            /// </summary>
            public string J1Ip { get; set; }
            public string GetJ1AnalyzerIPFirstOrDefault() => J1Ip;
            public Task<bool> J1AnalyzerIsConnectedViaGrpc(string ipJ1) => VComGrpc.GrpcPingTest(ipJ1);
            public Task<bool> J1AnalyzerSoftwareUpdate(string ipJ1) => VComGrpc.RunSoftwareUpdate(ipJ1, new mitevex.j1grpc.RebootRequest { Update = true, Timeout = 2 });
        }

        [Fact]
        public async Task Ping_AndVersion_ReadTheJ1sModel()
        {
            // After both calls the service holds the hardware name from the ping, the firmware
            // version and the serial number.
            var (ok, hw, sw) = await _service.AnaPing(CancellationToken.None);
            var info = await _service.AnaVersionSystem(CancellationToken.None);

            Assert.True(ok);
            Assert.Equal("J1", hw);
            Assert.Equal("1.0", info.VersionFw);
            Assert.Equal("J1000001", _service.SerialNumber);
        }

        [Fact]
        public async Task Configuration_ComesFromTheJ1sPages()
        {
            Assert.True(await _service.AnaConfigGet(CancellationToken.None));
            Assert.Equal(50U, _service.RhAir);
            Assert.Equal(AASW08_Lib.Core.Data.Analyzer.e_AnalyzerType.J1, _service.Family);
        }

        [Fact]
        public async Task Operators_ReadWrittenAndReadBack()
        {
            // The first read fills Operators and sets the current index to the first operator.
            Assert.True(await _service.AnaOperators(CancellationToken.None));
            Assert.Equal("Mario", Assert.Single(_service.Operators).Name);
            Assert.Equal((byte)0, _service.OperatorCurrentIndex);

            // Luigi already has Id 1 and Anna has none. The last assert shows the write gave Anna
            // Id 2 on this very object.
            var ops = new ObservableCollection<Operator> { new Operator { Id = 1, Name = "Luigi", Order = 1 }, new Operator { Name = "Anna" } };
            Assert.True(await _service.AnaOperatorsSet(ops, CancellationToken.None));
            Assert.True(await _service.AnaOperators(CancellationToken.None));

            Assert.Equal(new[] { "Luigi", "Anna" }, _service.Operators.Select(o => o.Name));
            Assert.Equal(2U, ops[1].Id);
        }

        [Fact]
        public async Task Snapshot_GivesTheRunningAnalysisMeasures()
        {
            // Two snapshots in a row. Their different O2 values show that each call fetches a new
            // reading rather than reusing the first.
            var first = await _service.AnaJ1Snap(CancellationToken.None);
            var second = await _service.AnaJ1Snap(CancellationToken.None);

            Assert.Equal(mitevex.j1grpc.MeasureType.O2, Assert.Single(first.List).Id);
            Assert.NotEqual(first.List[0].Value, second.List[0].Value);
        }

        [Fact]
        public async Task Customer_ReadFromTheJ1sDatabase_AnUnknownOneIsNull()
        {
            // Customer 1 exists in the J1 database. An unknown id gives null, not an exception.
            Assert.Equal("Rossi SpA", (await _service.AnaJ1ClienteGet(1, CancellationToken.None)).Ragionesociale);
            Assert.Null(await _service.AnaJ1ClienteGet(99, CancellationToken.None));
        }
    }
}
