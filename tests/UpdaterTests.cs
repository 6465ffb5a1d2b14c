using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using NovoUpdater.Utils;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The J1 steps of the firmware updater (005 IPUtils, the updater's own file) against the J1 stand-in
    /// on 127.0.0.1 at the J1 port the updater uses.
    /// </summary>
    public sealed class UpdaterTests : IAsyncLifetime
    {
        private WebApplication _j1;
        private readonly string _appData = Directory.CreateTempSubdirectory("appdata").FullName;

        public async Task InitializeAsync()
        {
            // On Linux, .NET resolves the application data folder from XDG_CONFIG_HOME, so this
            // has to be set before the updater builds its paths.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _appData);
            _j1 = J1Device.Program.Build("127.0.0.1", J1Device.Program.DEFAULT_PORT);
            await _j1.StartAsync();
        }

        public async Task DisposeAsync() => await _j1.StopAsync();

        [Fact]
        public async Task PingThenBackupTheConfigurationAndReadItBack()
        {
            Assert.True(await IPUtils.GrpcPingTest("127.0.0.1", CancellationToken.None));

            // BackupSettings returns a success flag and two file paths; only the external path is
            // checked.
            var (ok, extPath, intPath) = await IPUtils.BackupSettings("127.0.0.1", CancellationToken.None);
            Assert.True(ok);
            Assert.StartsWith(Path.Combine(_appData, "NovoUpdater", "Backup"), extPath);
            // The file name carries the serial numbers that the device application reports.
            Assert.Contains("_SNJ1000001_BOARDB000001", extPath);

            // The extension is dropped so RestoreSettings gets the base path and returns both
            // configurations.
            var (read, intCfg, extCfg) = await IPUtils.RestoreSettings(Path.ChangeExtension(extPath, null), CancellationToken.None);
            Assert.True(read);
            Assert.Equal("J1000001", extCfg.Serialnumber);
            Assert.Equal("B000001", intCfg.Serialnumberboard);
        }

        [Fact]
        public async Task RebootIntoUpdateMode()
        {
            Assert.True(await IPUtils.RebootInUpdateMode("127.0.0.1", CancellationToken.None));
            // J1State is read from the application's services to see the reboot's effect on the
            // device side.
            var state = _j1.Services.GetRequiredService<J1Device.J1State>();
            Assert.True(state.UpdateMode);
        }

        [Fact]
        public async Task NoAnalyzerListeningGivesNoPingAndNoBackup()
        {
            // the stand-in listens on 127.0.0.1 only
            Assert.False(await IPUtils.GrpcPingTest("127.0.0.2", CancellationToken.None));
            // Only the ok element of the returned tuple is checked.
            Assert.False((await IPUtils.BackupSettings("127.0.0.2", CancellationToken.None)).ok);
        }
    }
}
