using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EVVARIO.Functions;
using EVVARIO.Services;
using Microsoft.Extensions.DependencyInjection;
using mitevex.j1grpc.Core;
using MvvmCross.Plugin.Messenger;
using Sw.VComGrpc;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The J1 software update as the session builds it (006 AnalyzerSoftwareUpdate, 002 J1SoftwareUpdateViewModel drives it) against
    /// the J1 stand-in on a loopback address of its own: in update mode it serves port 8080 of it (006 Constants.URL_UPLOAD / URL_STATUS).
    /// VComGrpc.Port is set: in the J1Device collection.
    /// </summary>
    [Collection("J1Device")]
    public sealed class J1UpdateTests
    {
        private static Task<e_SwUpdateStatus> Ends(IMvxMessenger messenger, params e_SwUpdateStatus[] ends)
        {
            var ended = new TaskCompletionSource<e_SwUpdateStatus>();
            messenger.Subscribe<MessageSoftwareUpdate>(m => { if (ends.Contains(m.Update.Status)) ended.TrySetResult(m.Update.Status); }, MvxReference.Strong);
            return ended.Task.WaitAsync(TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// The J1 found, the package file chosen and the update started, as the update screen does: how it ended and the J1's state.
        /// </summary>
        private static async Task<(e_SwUpdateStatus, J1Device.J1State)> UpdateAsync(string address, byte[] package)
        {
            var host = J1Device.Program.Build(address, 0);
            await host.StartAsync();
            try
            {
                VComGrpc.Port = new Uri(host.Urls.First()).Port;
                var messenger = new MvxMessengerHub();
                var vcomService = new J1ServiceTests.GrpcVComService { J1Ip = address };
                var update = new SessionService(messenger, null, new SessionDoubles.TestPrefs(), new SessionDoubles.TestUtilInfo(), new SessionDoubles.TestDialog(), vcomService, vcomService).SoftwareUpdate;
                var found = Ends(messenger, e_SwUpdateStatus.Idle, e_SwUpdateStatus.NotConnected);
                update.StartCheckIPForSwUpdate();
                Assert.Equal(e_SwUpdateStatus.Idle, await found);

                update.FwFile = Path.GetTempFileName();
                File.WriteAllBytes(update.FwFile, package);
                update.FwFileDeleteOnExit = true;
                var ended = Ends(messenger, e_SwUpdateStatus.Rebooting, e_SwUpdateStatus.UploadFailed, e_SwUpdateStatus.UpdateFailed);
                update.StartSwUpdate();
                return (await ended, host.Services.GetRequiredService<J1Device.J1State>());
            }
            finally
            {
                await host.StopAsync();
                await host.DisposeAsync();
            }
        }

        [Fact]
        public async Task Update_RebootsTheJ1IntoUpdateMode_UploadsThePackage_EndsRebooting()
        {
            var (status, j1) = await UpdateAsync("127.0.0.2", new byte[] { 1, 2, 3 });

            Assert.Equal(e_SwUpdateStatus.Rebooting, status);
            Assert.Equal(new byte[] { 1, 2, 3 }, j1.Package);
        }

        [Fact]
        public async Task Update_PackageRefusedByTheUploadAddress_EndsUploadFailed()
        {
            // the J1 in update mode refuses an empty package and reboots with its current firmware
            var (status, j1) = await UpdateAsync("127.0.0.3", Array.Empty<byte>());

            Assert.Equal(e_SwUpdateStatus.UploadFailed, status);
        }
    }
}
