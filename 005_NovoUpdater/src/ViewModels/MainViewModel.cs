/*
 * Drives a firmware update of a device reached over an RNDIS network link, from a WPF window.
 * Start, run by StartCommand, finds the device address; if the device answers a gRPC ping, Start
 * backs up its settings, copies patch scripts over SCP, runs them over SSH, can update the
 * sensors, and reboots the device into update mode. It then retries a status websocket connection.
 * Once that is open, ExtractFile unpacks and checks the embedded update image, UploadTask posts it
 * over HTTP in parallel, and websocket status messages drive Progress. UploadTask reports failure
 * only by cancelling _ErrorCanceler, which the receive loop watches, while SetState turns each
 * outcome into bound properties; ViewClosing cancels _CancelToken to stop a run.
 */
using CommunityToolkit.Mvvm.Input;
using NovoUpdater.Properties;
using NovoUpdater.Utils;
using NovoUpdater.Utils.Exceptions;
using Renci.SshNet;
using mitevex.j1grpc;
using mitevex.j1grpc.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GrpcConstants = mitevex.j1grpc.Core.Constants;

namespace NovoUpdater.ViewModels
{
    /// <summary>
    /// View model behind the updater window. Its properties are bound to the view, and its async
    /// Start method runs the whole update sequence on the UI thread, awaiting each network step.
    /// </summary>
    public class MainViewModel : BaseViewModel
    {
        /// <summary>
        /// Path of the temporary update image. Start creates it with GetTempFileName, and
        /// ExtractFile deletes that file and reuses the path with a .swu extension. It is deleted
        /// and reset to "" when Start ends or the view closes, so an empty value means there is
        /// nothing to clean up.
        /// </summary>
        String _TempSWU;
        /// <summary>
        /// Device address found by Start. ssh_exec, ssh_copy and ssh_download all connect to it, so
        /// they only work after Start has set it.
        /// </summary>
        String _Ip;



        public MainViewModel()
        {

            Title = "NoVO updater FW V " + V + Constants.ReleaseCandidateVersion;


            // StartCan returns !Busy. Start sets Busy at its beginning and clears it in its outer
            // finally, so a second run can't begin while one is in progress.
            StartCommand = new AsyncRelayCommand<string>(Start, StartCan);
            // Sets the starting look of the view: no progress, no message, success panel hidden
            // and Uploaded true.
            SetState(e_UpdaterState.Idle, null, null);


            // Sample values so the designer shows the error panel with a long wrapping text and an
            // image.
            if (DesignMode)
            {
                Uploaded = true;
                ErrorShow = true;
                Errors = "Esempio di errore molto lungo co immagine a seguito. E anche dvrebbe andare a capo prima o poiin modo da vedere le'efetto sulla capo.\r\nAncora più a capo";
                ErrorImg = "./Assets/rndis.png";
            }
        }



        #region COMMAND
        private bool StartCan(string obj)
        {
            return !Busy;

        }
        public IAsyncRelayCommand<string> StartCommand { get; }

        /// <summary>
        /// States understood by SetState. Error and Uploaded are always built on top of Idle.
        /// </summary>
        internal enum e_UpdaterState
        {
            Idle,
            Error,
            Uploaded,
        }

        /// <summary>
        /// Runs when the window closes: it removes the temporary image and then cancels any run in
        /// progress.
        /// </summary>
        public override void ViewClosing(CancelEventArgs e)
        {
            try
            {

                // A missing or locked file must not stop the window from closing, so the empty
                // catch below swallows delete errors.
                if (!String.IsNullOrEmpty(_TempSWU))
                {
                    Logger.I($"Main.Deleting " + _TempSWU, "ViewClosing");
                    File.Delete(_TempSWU);
                    _TempSWU = "";
                }
            }
            catch
            {
            }
            // Placed after the try so the cancel happens even if the delete fails. Start checks
            // this token between steps, and also passes it to the ping, backup, reboot, websocket
            // connect and POST calls.
            _CancelToken.Cancel();

        }

        public override void ViewLoaded()
        {
            // Puts the welcome text in Errors, so it shows where error messages appear until the
            // first run changes it.
            Errors = Lang.T("SLG_WELCOME");
        }

        #endregion
        /// <summary>
        ///  Logic
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        async Task Start(String name)
        {
            // The sensor (AJS) path is chosen by holding Left Shift and Left Ctrl together at the
            // moment the command runs. The user must then confirm it in a dialog.
            bool ajs = false;
            try
            {
                ajs = Keyboard.IsKeyDown(Key.LeftShift) && Keyboard.IsKeyDown(Key.LeftCtrl);
                Logger.I($"Main.AJS: shift={Keyboard.IsKeyDown(Key.LeftShift)}, ctrl ={Keyboard.IsKeyDown(Key.LeftCtrl)}, ajs={ajs}", "Start");
                Busy = true;

                // Idle clears progress, message and success panel. It doesn't touch Errors or
                // ErrorImg, so those keep their old values until a new error replaces them.
                SetState(e_UpdaterState.Idle);
                // Both calls create empty temp files. _TempSWU is later replaced by a .swu path in
                // ExtractFile, and hashFile receives the .sha entry. The inner finally deletes
                // both on every exit.
                _TempSWU = Path.GetTempFileName();
                String hashFile = Path.GetTempFileName();
                Logger.I($"Created {_TempSWU} and {hashFile}", "Start");


                try
                {

                    await Reset();

                    ProgressIndeterminate = true;

                    if (ajs)

                    {
                        // Only a Yes answer keeps the sensor update. No and Cancel both just drop
                        // it, and the normal update continues.
                        ajs = MessageBox.Show(Lang.T("SLG_AJS_WARNING_TEXT"), Lang.T("SLG_AJS_WARNING_TITLE"), MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes;
                    }


                    Messages = Lang.T("SLG_FINDING_IP");


                    // A null or blank address stops the run with the RNDIS picture. The return
                    // still passes through both finally blocks, so temp files are deleted and Busy
                    // is cleared.
                    _Ip = IPUtils.GetRNDISIPFirstOrDefault();
                    if (string.IsNullOrWhiteSpace(_Ip))
                    {
                        Logger.E("Main.Reconnect can't find RDNIS");
                        SetState(e_UpdaterState.Error, Lang.T("SLG_RNDIS"), "./Assets/rndis.png");
                        return;
                    }

                    if (_CancelToken.IsCancellationRequested)
                    {
                        return;
                    }

                    String bkError = "";

                    Messages = Lang.T("SLG_CONNECTING");

                    await Task.Delay(500); // race winning ib

                    // If the device answers the gRPC ping, it gets the backup, patch and reboot
                    // steps. If the ping fails, that whole block is skipped and the code goes
                    // straight to the update-mode connection loop.
                    if (await IPUtils.GrpcPingTest(_Ip, _CancelToken.Token))
                    {
                        // reboot established connection
                        if (_CancelToken.IsCancellationRequested)
                        {
                            return;
                        }


                        try
                        {
                            // A failed backup (ok false) is only logged and the update goes on.
                            // Other exceptions besides DataLostException reach the generic catch
                            // at the end and stop the run.
                            var backup = await IPUtils.BackupSettings(_Ip, _CancelToken.Token);

                            if (backup.ok)
                            {
                                Logger.I($"GRPC backup ok for {_Ip}");
                            }
                            else
                            {
                                Logger.E($"GRPC backup failed for {_Ip}");
                            }

                        }
                        catch (DataLostException dle)
                        {
                            // Kept rather than shown now: on success it replaces the normal
                            // success text, so the user still sees that the backup lost data.
                            bkError = $"{String.Format(Lang.T("SLG_PATCH_FAILED"), dle.Message)}";
                        }

                        Messages = Lang.T("SLG_PATCH");

                        await Task.Delay(500); // race winning ib


                        try
                        {
                            // Remote paths in /tmp on the device. The sensor firmware names
                            // include Constants.AJS_VERSION.
                            String file_check = "/tmp/missing-mnt-check.sh";
                            String file_data = "/tmp/missing-mnt-data.tar.gz";
                            String file_resol = "/tmp/missing-mnt-fix.sh";
                            String file_ajs_32 = $"/tmp/{Constants.AJS_VERSION}-32.hex";
                            String file_ajs_48 = $"/tmp/{Constants.AJS_VERSION}-48.hex";
                            String file_ajs = $"/tmp/blhost-linux-armv7l";
                            String file_ajs1 = $"/tmp/bootmode.sh";
                            String file_ajs2 = $"/tmp/hwrev.sh";
                            String file_ajs3 = $"/tmp/fwv.sh";
                            String file_ajs4 = $"/tmp/u.sh";


                            Logger.I($"PATCH:Uploading files...");
                            // Pairs of file content and remote path. The three patch files are
                            // always sent, and the seven sensor files only when ajs is still true.
                            List<(byte[], String)> files = new List<(byte[], string)>();
                            files.Add((Resources.missing_mnt_data_tar, file_data));
                            files.Add((Resources.missing_mnt_check, file_check));
                            files.Add((Resources.missing_mnt_fix, file_resol));
                            if (ajs)
                            {
                                Logger.I($"AJS sensor update uploading");
                                files.Add((Resources._112_32, file_ajs_32));
                                files.Add((Resources._112_48, file_ajs_48));
                                files.Add((Resources.blhost_linux_armv7l, file_ajs));
                                files.Add((Resources.bootmode, file_ajs1));
                                files.Add((Resources.fwv, file_ajs3));
                                files.Add((Resources.hwrev, file_ajs2));
                                files.Add((Resources.u, file_ajs4));


                            }


                            // Uses one SCP connection and uploads in list order. Any failure
                            // throws into the catch below, and the run ends with the patch failed
                            // message.
                            ssh_copy(files);
                            Logger.I($"PATCH:Uploaded files OK. DIAG exec...");
                            // Runs synchronously on the UI thread. Exit code 0 means no patch is
                            // needed; any other code runs the fix script.
                            var diag_res = ssh_exec($"sh {file_check}");
                            Logger.I($"PATCH:{file_check} returned {diag_res}");
                            if (diag_res == 0)
                            {
                                Logger.I($"PATCH: no patch required");
                            }
                            else
                            {
                                Logger.W($"PATCH:Required! Executing {file_resol}");
                                int resol_res = 0;

                                // The fix script runs on a pool thread so the window stays
                                // responsive. resol_res is captured by the lambda and read only
                                // after the await.
                                await Task.Run(() =>
                                {
                                    resol_res = ssh_exec($"sh {file_resol}");
                                });

                                Logger.I($"PATCH:{file_resol} returned from task: {resol_res}");
                                if (resol_res == 0)
                                {
                                    Logger.I($"PATCH:{file_resol} returned {resol_res}. Sleeping 10 secs...");
                                    // After a successful fix, Start waits 10 s before the next
                                    // step.
                                    await Task.Delay(10 * 1000);
                                    Logger.I($"PATCH:{file_resol} returned {resol_res}. Sleeped 10 secs");
                                }
                                else
                                {
                                    Logger.E($"PATCH:{file_resol} returned {resol_res}");
                                    // Caught by the catch below the patch block, so the user sees
                                    // the patch failed text followed by "RESOL:" and the exit
                                    // code.
                                    throw new Exception($"RESOL:{resol_res}");
                                }

                            }
                            if (ajs)
                            {
                                Messages = Lang.T("SLG_AJS");
                                Logger.I($"PATCH:Uploaded AJS files OK. Changing 700...");
                                Int32 ajs_res = 1;
                                // This exit code is overwritten below, so only the update script's
                                // exit code decides the outcome.
                                ajs_res = ssh_exec($"chmod 700 {file_ajs}");
                                Logger.I($"PATCH:Chmod 700 AJS file OK. update exec...");
                                ajs_res = 1;
                                // Passes AJS_VERSION and the literal 4 as arguments to u.sh.
                                var cmd = $"sh {file_ajs4} {Constants.AJS_VERSION} 4";
                                await Task.Run(() =>
                                {
                                    ajs_res = ssh_exec(cmd);
                                });
                                Logger.I($"PATCH:{file_ajs4} returned {ajs_res}");
                                Messages = Lang.T("SLG_AJS_COMPLETED"); ;
                                if (ajs_res == 0)
                                {
                                    // Reads the script's log. ssh_download returns null on any
                                    // error, and then no log check is done. Every line is logged,
                                    // and lines containing "ERROR#" are gathered into one dialog.
                                    var fwLog = ssh_download("/tmp/fw.log");
                                    if (fwLog != null)
                                    {
                                        var notifs = new List<string>();
                                        var lines = fwLog.Split("\n");
                                        foreach (var line in lines)
                                        {
                                            Logger.I(line);
                                            if (line.Contains("ERROR#"))
                                            {
                                                notifs.Add(line);
                                            }
                                        }

                                        if (notifs.Count > 0)
                                        {
                                            MessageBox.Show(String.Join("\n", notifs), Lang.T("SLG_AJS_ERROR"));
                                        }
                                    }

                                }
                                else
                                {
                                    Logger.E($"Error {ajs_res} updating AJS sensors");
                                    MessageBox.Show($"{Lang.T("SLG_AJS_ERROR")} ERR:{ajs_res}");
                                }

                                // After the sensor step, any answer but Yes ends the run in the
                                // Uploaded state with the standard success text. The device is not
                                // rebooted and bkError is not shown.
                                if (MessageBox.Show(Lang.T("SLG_AJS_CONTINUE_TO_NOVO"), "NovoUpdater", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) != MessageBoxResult.Yes)
                                {
                                    Logger.E("PATCH: Stop here");
                                    SetState(e_UpdaterState.Uploaded);
                                    return;
                                }




                            }

                        }
                        catch (Exception ex)
                        {
                            // Catches upload, script and sensor errors from the block above. The
                            // reboot is skipped, and the finally blocks still clean up.
                            Logger.E($"PATCH:Error {ex}");
                            SetState(e_UpdaterState.Error, String.Format(Lang.T("SLG_PATCH_FAILED"), ex.Message));
                            return;
                        }


                        Messages = Lang.T("SLG_CONNECTION_GRPC_OK_REBOOTING");
                        Logger.I($"GRPC ping ok, rebooting in update mode for {_Ip}");

                        // A false result stops the run with the reboot picture, so the user knows
                        // a manual reboot is needed.
                        if (false == await IPUtils.RebootInUpdateMode(_Ip, _CancelToken.Token))
                        {
                            Logger.E("Main.Reconnect can't reboot");
                            SetState(e_UpdaterState.Error, Lang.T("SLG_CANT_REBOOT"), Lang.IMG_REBOOT);
                            return;
                        }
                        else
                        {
                            Logger.I("Main.Reconnect waiting reboot for 30s");
                            Messages = Lang.T("SLG_WAITING_REBOOT");
                            ProgressIndeterminate = false;

                            // Fixed 30 s wait in one-second steps. Progress = i * 3 climbs from 0
                            // to 87, and cancellation is checked after each second.
                            for (int i = 0; i < 30; i++)
                            {
                                Progress = i * 3;
                                await Task.Delay(1000);
                                if (_CancelToken.IsCancellationRequested)
                                {
                                    // user cancelled
                                    return;
                                }
                                Logger.D($"Main.Reconnect waiting reboot {Progress}");
                            }
                        }
                    }

                    if (_CancelToken.IsCancellationRequested)
                    {
                        // user cancelled
                        return;
                    }

                    // Update-mode connection loop. It keeps trying for 10 s of elapsed time from
                    // here, pausing 1 s after each failed attempt. Any exception that escapes an
                    // attempt is swallowed by the empty catch below and the loop retries while
                    // time remains. This includes a failed check in ExtractFile and the
                    // user-cancel rethrow.
                    var sw = Stopwatch.StartNew();
                    int attempt = 0;
                    Messages = Lang.T("SLG_CONNECTING_UPDATE_MODE");
                    ProgressIndeterminate = true;

                    while (sw.ElapsedMilliseconds < 10 * 1000 && !_CancelToken.IsCancellationRequested)
                    {

                        attempt++;
                        try
                        {
                            // using var disposes the socket when the attempt ends, including on
                            // the return statements inside it.
                            using var webSocket = new ClientWebSocket();
                            Logger.I($"Main.Reconnect[{attempt}]websocket trying connection, state={webSocket.State}");
                            await webSocket.ConnectAsync(new Uri(GrpcConstants.URL_STATUS(_Ip)), _CancelToken.Token);
                            Logger.I($"Main.Reconnect[{attempt}]websocket opened, state={webSocket.State}");
                            //  CONNECTED IN UPDATE MODE
                            Messages = Lang.T("SLG_CONNECTION_OK");
                            // Extraction and checks run only after update mode is reached, and
                            // again on every attempt that connects.
                            await ExtractFile(hashFile);
                            ProgressIndeterminate = true;

                            Logger.I($"Main.Up. Starting for {_TempSWU}");
                            // A new source for each upload. UploadTask cancels it on any POST
                            // failure, and the receive loop below both polls it and passes its
                            // token to ReceiveAsync, so a pending receive is aborted too.
                            _ErrorCanceler = new CancellationTokenSource();
                            // Not awaited here: the upload runs in parallel while the loop reads
                            // status messages. It is awaited once the loop ends.
                            var up = UploadTask(_Ip, _TempSWU, _ErrorCanceler, _CancelToken.Token);

                            ProgressIndeterminate = false;
                            // Starts at 1 because status percents are shifted by one below.
                            Progress = 1;
                            // This loop ends only in three ways: a WebSocketException (taken as
                            // the end of the update), a cancelled _ErrorCanceler (error state), or
                            // a user cancel (rethrown). Any other exception is swallowed and the
                            // loop reads again.
                            while (true)
                            {
                                attempt++;
                                try
                                {

                                    byte[] buffer = new byte[512];
                                    var segment = new ArraySegment<byte>(buffer);
                                    if (attempt < 2)
                                    {
                                        await Task.Delay(500);
                                    }

                                    if (_CancelToken.IsCancellationRequested)
                                    {
                                        throw new Exception("Cancelled by user");
                                    }
                                    if (_ErrorCanceler.IsCancellationRequested)
                                    {
                                        throw new Exception("Cancelled by error");
                                    }
                                    Logger.I($"[{attempt}]Trying receiving. ErrorCancelerTriggered={_ErrorCanceler.IsCancellationRequested}");
                                    // If the upload fails, cancelling _ErrorCanceler makes this
                                    // await throw. The general catch below then sees the cancelled
                                    // source and ends in the error state.
                                    var result = await webSocket.ReceiveAsync(segment, _ErrorCanceler.Token);
                                    Logger.I($"[{attempt}]Got {result?.Count} bytes. EOF={result?.EndOfMessage}. ErrorCancelerTriggered={_ErrorCanceler.IsCancellationRequested}");


                                    // Only complete, non-empty messages are decoded. A message
                                    // longer than the 512-byte buffer comes in pieces with
                                    // EndOfMessage false, and those pieces are logged as a warning
                                    // and dropped.
                                    if (result?.EndOfMessage == true && result.Count > 0)
                                    {
                                        try
                                        {
                                            String st = Encoding.UTF8.GetString(segment.Array, segment.Offset, result.Count);
                                            var data = Newtonsoft.Json.JsonConvert.DeserializeObject<AnalyzerSoftwareUpdate.WebSocketStatus>(st);
                                            Logger.I($"status offset={segment.Offset}, count={result.Count}: {st}");
                                            Messages = Lang.T("SLG_UPLOADING");
                                            // Only "step" messages with step > 0 move the bar, and
                                            // it never moves back. Example: Progress 30 and
                                            // percent 42.7 give 43.7 > 30, so Progress becomes 1 +
                                            // 42 = 43; a later percent of 20.0 gives 21, which is
                                            // not above 43, so nothing changes.
                                            if (data?.type == "step" && data.step > 0)
                                            {
                                                if (1 + data.percent > Progress)
                                                {
                                                    Progress = 1 + (int)data.percent;
                                                }
                                                Logger.I($"status offset={segment.Offset}, count{result.Count}: {Progress}%");
                                            }
                                        }
                                        catch (Exception dec)
                                        {
                                            // A malformed status is only logged, and the loop
                                            // keeps receiving.
                                            Logger.E("decoding status error", dec);
                                        }

                                    }
                                    else
                                    {
                                        Logger.W($"[{attempt}]Receiving status error, eom={result?.EndOfMessage}, count={result?.Count}, type={result?.MessageType}");
                                    }

                                    segment = new ArraySegment<byte>();
                                }

                                catch (WebSocketException exx)
                                {
                                    // Any websocket failure here, including the device closing the
                                    // connection, is treated as the end of the status stream. The
                                    // result of the upload task then decides success.
                                    Logger.I($"Main.Upload: status websocket exception, means end: {exx.Message}");
                                    break;
                                }
                                catch (Exception exx)
                                {
                                    // If neither source is cancelled, the exception is ignored and
                                    // the loop receives again.
                                    if (_ErrorCanceler.IsCancellationRequested)
                                    {
                                        Logger.E(exx, $"[{attempt}] Error canceler triggered");
                                        SetState(e_UpdaterState.Error, Lang.T("SLG_NEED_REBOOT"), Lang.IMG_REBOOT);
                                        return;
                                    }
                                    else if (_CancelToken.IsCancellationRequested)
                                    {
                                        Logger.E(exx, $"[{attempt}] User cancel triggered");
                                        throw;
                                    }
                                }
                            }

                            Logger.I($"Main.Upload wait upload task");
                            try
                            {
                                // UploadTask catches its own errors, so this await normally
                                // completes. Failure shows only through _ErrorCanceler, which is
                                // checked next and turned into an exception for the catch below.
                                await up;

                                Logger.I($"Main.Upload upload task: {up.Status}");
                                if (_ErrorCanceler.IsCancellationRequested)
                                {
                                    throw new Exception("ErrorCanceler triggered");
                                }
                            }
                            catch (Exception exp)
                            {
                                SetState(e_UpdaterState.Error, Lang.T("SLG_NEED_REBOOT"), Lang.IMG_REBOOT);
                                Logger.E(exp, "Main.Upload. Upload error");
                                return;
                            }
                            Logger.I("Main.Upload: SUCCESS");
                            // If the backup raised DataLostException, its message replaces the
                            // normal success text in the success panel.
                            SetState(e_UpdaterState.Uploaded, bkError);
                            return;
                        }

                        catch (Exception)
                        {
                        }
                        await Task.Delay(1000);


                    }

                    if (_CancelToken.IsCancellationRequested)
                    {
                        return;
                    }
                    // Reached when 10 s pass without a working update-mode connection and the user
                    // has not cancelled.
                    SetState(e_UpdaterState.Error, Lang.T("SLG_CANT_CONNECT_UPDATE_MODE"), Lang.IMG_REBOOT);
                    Logger.E("Main.Reconnect can't connect update mode");

                }
                catch (UpdateFileException exx)
                {
                    // Shows the exception's own localized key as the error, then deletes the
                    // temporary image.
                    SetState(e_UpdaterState.Error, Lang.T(exx.LangMessage));
                    Logger.E($"LoadFile file error {exx.Reason}");
                    try
                    {
                        if (!String.IsNullOrEmpty(_TempSWU))
                        {
                            File.Delete(_TempSWU);
                            Logger.I($"Main.Load:deleted {_TempSWU}");
                            _TempSWU = "";
                        }

                    }
                    catch
                    {
                    }

                }
                catch (Exception ex)
                {
                    // Any other failure shows the generic error text plus the exception message.
                    SetState(e_UpdaterState.Error, $"{Lang.T("SLG_ERROR")}: {ex.Message}");
                    Logger.E(ex, "Reconnect generic error");
                }
                finally
                {
                    // Runs on every exit, including the early returns. After a cancel it replaces
                    // whatever state was set with the cancellation message.
                    if (_CancelToken.IsCancellationRequested)
                    {
                        Logger.E("Main: cancellation requested");
                        SetState(e_UpdaterState.Error, Lang.T("SLG_CANCELLATION_TOKEN"));
                    }


                    try
                    {
                        // hashFile was made by GetTempFileName, so it exists even if extraction
                        // never ran. Delete errors are ignored.
                        File.Delete(hashFile);
                        Logger.I($"Main.Load: deleted hash {hashFile}");
                    }
                    catch
                    {
                    }
                    try
                    {
                        // Deletes whatever path _TempSWU now holds: the .swu file if extraction
                        // ran, otherwise the original empty temp file.
                        if (!String.IsNullOrEmpty(_TempSWU))
                        {
                            File.Delete(_TempSWU);
                            Logger.I($"Main.Load:deleted {_TempSWU}");
                            _TempSWU = "";
                        }

                    }
                    catch
                    {
                    }

                }
            }
            finally
            {
                // Runs even on early returns, so the Start button is enabled again.
                // InvalidateRequerySuggested asks the WPF CommandManager to re-query CanExecute of
                // the commands that use it.
                Busy = false;
                CommandManager.InvalidateRequerySuggested();

            }
        }


        #region UploadStateMachine
        /// <summary>
        /// Unpacks the update zip embedded in the resources and checks it. A .swu entry goes to
        /// _TempSWU with its extension changed to .swu, and a .sha entry goes to tempHash. The
        /// image must exist, be at least 50,000,000 bytes, and its SHA-256 must match the .sha
        /// text. Each failed check throws UpdateFileException. With one entry of each, Progress
        /// moves 10, 20, 90 during extraction and reaches 100 after the hash matches.
        /// </summary>
        private async Task ExtractFile(String tempHash)
        {
            Logger.I($"Main.Extract: Extracting zip...");
            Messages = Lang.T("SLG_CHECKING_FILE");

            ProgressIndeterminate = false;
            Progress = 10;

            using (var ms = new MemoryStream(Resources.j1fwupdate))
            {
                using (var archive = new ZipArchive(ms, ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        // The extension match ignores case, so "FW.SWU" and "fw.swu" are both
                        // accepted. Every matching entry is extracted to the same path, so the
                        // last one wins.
                        if (Path.GetExtension(entry.FullName).ToUpperInvariant() == ".SWU")
                        {
                            await Task.Delay(100);
                            Logger.I($"Main.Load: Loaded {entry.FullName}");
                            // The delete is needed because ExtractToFile without overwrite throws
                            // if the target exists. That happens on a retry, when _TempSWU already
                            // ends in .swu.
                            File.Delete(_TempSWU);
                            // Example: "...\Temp\tmp1A2B.tmp" becomes "...\Temp\tmp1A2B.swu". The
                            // .tmp file was deleted just above.
                            _TempSWU = Path.ChangeExtension(_TempSWU, "swu");
                            Progress += 70;
                            entry.ExtractToFile(_TempSWU);
                        }
                        else if (Path.GetExtension(entry.FullName).ToUpperInvariant() == ".SHA")
                        {
                            await Task.Delay(100);
                            Logger.I($"Main.Load: Loaded {entry.FullName}");
                            // GetTempFileName already created this file, so it must be removed
                            // before ExtractToFile can write it.
                            File.Delete(tempHash);
                            Progress += 10;
                            entry.ExtractToFile(tempHash);
                        }
                    }
                    if (!File.Exists(_TempSWU))
                    {
                        throw new UpdateFileException(Lang.T("SLG_NO_TMP_FILE"), "Can't temporize", _TempSWU);
                    }
                    var info = new FileInfo(_TempSWU);
                    if (info.Length < 50000000)
                    {
                        throw new UpdateFileException(Lang.T("SLG_WRONG_FILE"), "Bad temp size", "rsx");
                    }
                    var info1 = new FileInfo(tempHash);
                    // If the zip had no .sha entry, tempHash is still the empty temp file, so this
                    // check is the one that fails.
                    if (info1.Length <= 0)
                    {
                        throw new UpdateFileException(Lang.T("SLG_NO_HASH_CONTENT_FILE"), "Null sized hash", tempHash);
                    }
                    Logger.I($"Main.Load: Hashing {_TempSWU}...");
                    Progress = 90;
                    using (var sha = SHA256.Create())
                    {
                        using (var fs = info.Open(FileMode.Open))
                        {
                            fs.Position = 0;
                            var hash = sha.ComputeHash(fs);

                            Logger.I($"Main.Load: Hashed {info?.Name}: {Utility.Stringify(hash, null, false)}");
                            // The computed digest is formatted with Utility.Stringify,
                            // lower-cased, stripped of dots and cut by its first four characters.
                            // The result must equal the whole .sha text.
                            var hstring = Utility.Stringify(hash, null, false).ToLowerInvariant().Replace(".", "");
                            hstring = hstring.Substring(4, hstring.Length - 4);
                            var tmpHash = File.ReadAllText(tempHash);
                            // Plain ordinal comparison with no trimming, so any extra whitespace
                            // or newline in the .sha file counts as a mismatch.
                            if (tmpHash != hstring)
                            {
                                throw new UpdateFileException(Lang.T("SLG_WRONG_HASH_FILE"), "Compute hash mismatch: {originalHash} != {computedHash}", "rsx");
                            }
                            else
                            {
                                Logger.I($"Main.Load: Hash OK={hstring} for {_TempSWU}");
                                Progress = 100;

                            }
                        }
                    }
                }
            };
        }


        /// <summary>
        /// Posts FwFile as one multipart part to the device's upload URL, with a 200 s client
        /// timeout and the user cancel token. A non-OK status, a timeout, a cancel or an I/O error
        /// is caught, logged and reported only by cancelling cancelOnerror. The method itself
        /// doesn't rethrow, so awaiting it never shows the failure.
        /// </summary>
        async Task UploadTask(String ip, String FwFile, CancellationTokenSource cancelOnerror, CancellationToken cancel)
        {
            Logger.I($"UpTask.Starting upload for {FwFile}");

            try
            {
                using (FileStream fileStream = new FileStream(FwFile, FileMode.Open, FileAccess.Read))
                {
                    Logger.I($"UpTask.file={FwFile}, length={fileStream.Length}");
                    using (HttpClient httpClient = new HttpClient())
                    {
                        var timeoutSec = 200;
                        httpClient.Timeout = TimeSpan.FromSeconds(timeoutSec);
                        Logger.I($"UpTask.Starting http uploaded with timeout {timeoutSec}s");
                        using (var content = new MultipartFormDataContent())
                        {
                            content.Add(new StreamContent(fileStream));
                            var response = await httpClient.PostAsync(new Uri(GrpcConstants.URL_UPLOAD(ip)), content, cancel);

                            // Only 200 OK counts as success; any other status is turned into an
                            // exception so it takes the same cancelOnerror path.
                            if (response.StatusCode == System.Net.HttpStatusCode.OK)
                            {
                                Logger.I($"UpTask.post upload result={await response.Content.ReadAsStringAsync()}");
                            }
                            else
                            {
                                throw new Exception("status=" + response.StatusCode.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.E("UpTask.POST error", ex);
                cancelOnerror.Cancel();
            }
            Logger.I("UpTask.Stopping upload task, bye bye");
        }

        #endregion

        #region Bindings
        private bool uploaded;
        public bool Uploaded
        {
            get { return uploaded; }
            set
            {

                SetProperty(ref uploaded, value);

            }
        }

        /// <summary>
        /// Maps a state onto the bound properties. Error and Uploaded first apply Idle through
        /// recursion, and Uploaded then shows error, if non-empty, as the success message. Any
        /// state leaves Uploaded true, and Error with a null error clears Errors.
        /// </summary>
        private void SetState(e_UpdaterState state, String error = null, String errorImg = null)
        {
            switch (state)
            {
                case e_UpdaterState.Idle:
                    {
                        SuccessShow = false;
                        Progress = 0;
                        ProgressIndeterminate = false;
                        Messages = "";
                        Uploaded = true;
                        break;
                    }
                case e_UpdaterState.Error:
                    {
                        SetState(e_UpdaterState.Idle);
                        Messages = "";
                        Errors = error;

                        ErrorImg = errorImg;
                        break;
                    }
                case e_UpdaterState.Uploaded:
                    {
                        SetState(e_UpdaterState.Idle);
                        SuccessShow = true;
                        if (!String.IsNullOrEmpty(error))
                        {
                            Messages = error;
                        }
                        else
                        {
                            Messages = Lang.T("SLG_UPDATE_OK");
                        }
                        break;
                    }

                default:
                    {
                        Logger.W($"State unkonwn: {state}");
                        break;
                    }


            }
        }

        private bool wwwLoaded;
        public bool WwwLoaded
        {
            get { return wwwLoaded; }
            set
            {

                // SuccessShow and SuccessShowOffline are computed from this value, so their change
                // is raised only when the value really changed.
                if (SetProperty(ref wwwLoaded, value))
                {
                    OnPropertyChanged(nameof(SuccessShow));
                    OnPropertyChanged(nameof(SuccessShowOffline));
                }

            }
        }

        private bool successShow;
        public bool SuccessShow
        {
            // True only when a success is flagged and WwwLoaded is true. SuccessShowOffline is the
            // same flag with WwwLoaded false, so at most one of the two is true at a time.
            get { return successShow && WwwLoaded; }
            set
            {

                if (SetProperty(ref successShow, value))
                {
                    OnPropertyChanged(nameof(WwwLoaded));
                    OnPropertyChanged(nameof(SuccessShowOffline));
                }

            }
        }
        public bool SuccessShowOffline
        {
            get { return successShow && WwwLoaded == false; }
        }


        private RelayCommand successCloseCommand;
        public ICommand SuccessCloseCommand
        {
            get
            {
                // Created on first read and then reused.
                return successCloseCommand ?? (successCloseCommand = new RelayCommand(SuccessClose));
            }
        }

        /// <summary>
        /// Resets the view, then ends the whole application.
        /// </summary>
        void SuccessClose()
        {
            SetState(e_UpdaterState.Idle);

            System.Windows.Application.Current.Shutdown();
        }



        public String LoadFileText
        {
            get
            {
                // Looked up again on every read, so it follows the current language.
                return Lang.T("SLG_LOADFILE");

            }
        }

        public String UploadText
        {
            get
            {
                return Lang.T("SLG_UPLOAD");

            }
        }



        private AsyncRelayCommand testCommand;
        public bool Debug
        {
            get
            {
                // Always false.
                return false;
            }
        }
        public System.Windows.Input.ICommand TestCommand
        {
            get
            {
                return testCommand ?? (testCommand = new AsyncRelayCommand(Test));
            }
        }


        String _SerialNumberFilter;
        public String SerialNumberFilter
        {
            get
            {
                return _SerialNumberFilter;
            }
            set
            {
                SetProperty(ref _SerialNumberFilter, value);
            }
        }
        private ulong[] u = new ulong[] { 0UL };
        private ulong[] log = new ulong[] { 0UL, 0UL };
        /// <summary>
        /// Loads each *.ext file in the fixed folder together with its same-named partner through
        /// RestoreSettings, and shows both decoded configurations. Any exception ends the whole
        /// loop with one dialog.
        /// </summary>
        async Task Test()
        {

            // get all files in directory c:\temp\novoupdater with .ext suffix
            try
            {
                MessageBox.Show($"Metti i file *.ext e *.int in c:\\temp\\novoupdater");
                var sn = Directory.GetFiles($"c:\\temp\\novoupdater", "*.ext");
                foreach (var file in sn)
                {
                    var dir = Path.GetDirectoryName(file);
                    var pathNoExt = Path.GetFileNameWithoutExtension(file);

                    // The path is passed without its extension, so the pair is found by base name.
                    var (result, intConfig, extConfig) = await IPUtils.RestoreSettings(Path.Combine(dir, pathNoExt), _CancelToken.Token);
                    if (!result) { MessageBox.Show($"errore su {file}"); continue; } 
                    // With a blank filter every pair is shown. Otherwise a pair is shown when
                    // either the external or the internal serial number equals the filter, both
                    // sides trimmed.
                    if (!string.IsNullOrWhiteSpace(SerialNumberFilter) && extConfig.Serialnumber.Trim() != SerialNumberFilter.Trim() && intConfig.Serialnumberboard.Trim() != SerialNumberFilter.Trim())
                    {

                       
                        Logger.I($"Test:Skipping filtered {SerialNumberFilter}. Ext:{extConfig.Serialnumber} Int:{intConfig.Serialnumberboard}");
                        continue;
                    }
                    Logger.I($"INTERNAL "+intConfig.Serialnumberboard);
                    Logger.I($"Test:" + ObjectDumper.Dump(intConfig,false,true));
                    Logger.I($"EXTERNAL " + extConfig.Serialnumber);
                    Logger.I($"Test:" + ObjectDumper.Dump(extConfig, false, true));




                    MessageBox.Show(ObjectDumper.Dump(intConfig, false, true), "INTERNAL "+intConfig.Serialnumberboard);
                    MessageBox.Show(ObjectDumper.Dump(extConfig, false, true),"EXTERNAL "+extConfig.Serialnumber);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Errore " + ex.ToString());
            }

        }


        /// <summary>
        /// Opens a new SSH connection as root to _Ip for each call, accepting any host key it
        /// receives. It runs the command synchronously and returns its exit status. A failing
        /// command returns its non-zero code, while connection errors throw to the caller.
        /// </summary>
        private int ssh_exec(String command)
        {

            Logger.I($"Ssh[{u}@{_Ip}]: connecting...");
            using var ssh = new SshClient(new ConnectionInfo(_Ip, "root", new PasswordAuthenticationMethod(u.Log(), log.Log())));
            ssh.HostKeyReceived += (object? sender, Renci.SshNet.Common.HostKeyEventArgs e) => { Logger.I($"Ssh[{u}@{_Ip}]: trusting everything..."); e.CanTrust = true; };
            ssh.Connect();
            Logger.I($"Ssh[{u}@{_Ip}]: connected");
            Logger.I($"Ssh[{u}@{_Ip}]: executing {command}...");
            // RunCommand blocks until the remote command finishes, which is why Start wraps the
            // long scripts in Task.Run.
            var res = ssh.RunCommand(command);
            Logger.I($"Ssh[{u}@{_Ip}]: executed {command}: {res.Result}");


            return res.ExitStatus;
        }
        /// <summary>
        /// Uploads each byte array to its remote path over one SCP connection, in list order. The
        /// first failure throws, and files already sent stay on the device.
        /// </summary>
        private void ssh_copy(List<(byte[], String)> files)
        {
            Logger.I($"Scp[{u}@{_Ip}]: connecting...");
            using var scp = new ScpClient(new ConnectionInfo(_Ip, "root", new PasswordAuthenticationMethod(u.Log(), log.Log())));
            scp.HostKeyReceived += (object? sender, Renci.SshNet.Common.HostKeyEventArgs e) => { Logger.I($"Scp[{u}@{_Ip}]: trusting everything..."); e.CanTrust = true; };
            scp.Connect();
            Logger.I($"Scp[{u}@{_Ip}]: connected");
            foreach (var x in files)
            {
                Logger.I($"Scp[{u}@{_Ip}]: uploading '{x.Item2}'...");
                using var ms = new MemoryStream(x.Item1);
                scp.Upload(ms, x.Item2);
                Logger.I($"Scp[{u}@{_Ip}]: upload OK '{x.Item2}'...");
            }
            Logger.I($"Scp[{u}@{_Ip}]: upload ALL OK ");


        }
        /// <summary>
        /// Downloads a remote file into memory and returns it decoded as UTF-8. Any error is logged
        /// and returns null instead of throwing.
        /// </summary>
        private String? ssh_download(String file)
        {
            try
            {
                Logger.I($"Scp[{u}@{_Ip}]: connecting...");
                using var scp = new ScpClient(new ConnectionInfo(_Ip, "root", new PasswordAuthenticationMethod(u.Log(), log.Log())));
                scp.HostKeyReceived += (object? sender, Renci.SshNet.Common.HostKeyEventArgs e) => { Logger.I($"Scp[{u}@{_Ip}]: trusting everything..."); e.CanTrust = true; };
                scp.Connect();
                Logger.I($"Scp[{u}@{_Ip}]: connected");
                Logger.I($"Scp[{u}@{_Ip}]: downloading '{file}'...");

                using (var fs = new MemoryStream())
                {
                    scp.Download(file, fs);
                    Logger.I($"Scp[{u}@{_Ip}]: download OK '{file}'...");
                    var by = fs.ToArray();
                    var dw = Encoding.UTF8.GetString(by);
                    return dw;
                }
            }
            catch (Exception exx)
            {
                Logger.E(exx, $"Scp[{u}@{_Ip}]: downloading '{file}'...");
                return null;
            }


        }
        #endregion
    }
}
