using System;
using System.IO;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace mitevex.j1grpc.Core
{
    /// <summary>
    /// The update itself (002 J1SoftwareUpdateViewModel drives it): find the analyzer, reboot it into update mode, post the package to URL_UPLOAD, follow the
    /// install on the status WebSocket (URL_STATUS) until the analyzer closes it to reboot.
    /// </summary>
    public partial class AnalyzerSoftwareUpdate
    {
        /// <summary>
        /// Finds the analyzer on the network: its address and whether it answers (the session sets it).
        /// </summary>
        public Func<Task<(string ip, bool connected)>> FindAnalyzerAsync { get; set; }

        /// <summary>
        /// Reboots the analyzer at the address into update mode, where it takes the package (the session sets it).
        /// </summary>
        public Func<string, Task<bool>> RebootIntoUpdateModeAsync { get; set; }

        public string Ip { get; private set; }

        /// <summary>
        /// FwFile is a copy of the chosen package: deleted once the update ends.
        /// </summary>
        public bool FwFileDeleteOnExit { get; set; }

        /// <summary>
        /// 0-100, of the install the analyzer reports.
        /// </summary>
        public int FwUploadingProgress { get; private set; }

        public void StartCheckIPForSwUpdate() => _ = CheckIpAsync();

        public void StartSwUpdate() => _ = UpdateAsync();

        private void SetStatus(e_SwUpdateStatus status)
        {
            Status = status;
            _log?.Invoke($"{nameof(AnalyzerSoftwareUpdate)} {status} {Ip} {FwUploadingProgress}%");
            _changed?.Invoke(this);
        }

        private async Task CheckIpAsync()
        {
            try
            {
                var found = FindAnalyzerAsync == null ? (null, false) : await FindAnalyzerAsync().ConfigureAwait(false);
                Ip = found.ip;
                SetStatus(found.connected ? e_SwUpdateStatus.Idle : e_SwUpdateStatus.NotConnected);
            }
            catch (Exception ex)
            {
                _log?.Invoke($"{nameof(CheckIpAsync)} {ex.Message}");
                SetStatus(e_SwUpdateStatus.NotConnected);
            }
        }

        private async Task UpdateAsync()
        {
            string package = null;
            try
            {
                package = await _getPackageAsync().ConfigureAwait(false);
                if (string.IsNullOrEmpty(Ip) || !File.Exists(package) || !await RebootIntoUpdateModeAsync(Ip).ConfigureAwait(false))
                {
                    SetStatus(e_SwUpdateStatus.UploadFailed);
                    return;
                }
                FwUploadingProgress = 0;
                SetStatus(e_SwUpdateStatus.LoadedFile);

                using (var webSocket = new ClientWebSocket())
                {
                    await webSocket.ConnectAsync(new Uri(Constants.URL_STATUS(Ip)), CancellationToken.None).ConfigureAwait(false);

                    SetStatus(e_SwUpdateStatus.UploadingFw);
                    using (var fileStream = new FileStream(package, FileMode.Open, FileAccess.Read))
                    using (var httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(200) })
                    using (var content = new MultipartFormDataContent())
                    {
                        content.Add(new StreamContent(fileStream), "file", Path.GetFileName(package));
                        var response = await httpClient.PostAsync(new Uri(Constants.URL_UPLOAD(Ip)), content).ConfigureAwait(false);
                        if (!response.IsSuccessStatusCode)
                        {
                            SetStatus(e_SwUpdateStatus.UploadFailed);
                            return;
                        }
                    }
                    SetStatus(e_SwUpdateStatus.UploadSuccessful);

                    try
                    {
                        var buffer = new byte[512];
                        while (webSocket.State == WebSocketState.Open)
                        {
                            var result = await webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).ConfigureAwait(false);
                            if (result.MessageType == WebSocketMessageType.Close)
                                break;
                            var status = JsonSerializer.Deserialize<WebSocketStatus>(Encoding.UTF8.GetString(buffer, 0, result.Count));
                            if (status?.type == "step" && status.step > 0 && (int)status.percent > FwUploadingProgress)
                            {
                                FwUploadingProgress = Math.Min(100, (int)status.percent);
                                SetStatus(e_SwUpdateStatus.UploadSuccessful);
                            }
                        }
                    }
                    catch (WebSocketException)
                    {
                        // the analyzer drops the status link when it reboots into the new firmware
                    }
                    SetStatus(FwUploadingProgress >= 100 ? e_SwUpdateStatus.Rebooting : e_SwUpdateStatus.UpdateFailed);
                }
            }
            catch (Exception ex)
            {
                _log?.Invoke($"{nameof(UpdateAsync)} {ex.Message}");
                SetStatus(Status == e_SwUpdateStatus.UploadSuccessful ? e_SwUpdateStatus.UpdateFailed : e_SwUpdateStatus.UploadFailed);
            }
            finally
            {
                if (FwFileDeleteOnExit && package != null)
                {
                    try { File.Delete(package); } catch { }
                    FwFileDeleteOnExit = false;
                }
            }
        }
    }
}
