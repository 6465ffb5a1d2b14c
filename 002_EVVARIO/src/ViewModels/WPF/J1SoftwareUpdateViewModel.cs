/*
 * Drives the analyzer firmware-update screen. It exposes the session's shared software-update
 * object as bindable text, flags and progress, and starts IP checks, reconnects and uploads on it.
 * The state lives on that shared object, and its Status decides which controls are enabled and
 * which warning resource is shown. Each incoming MessageSoftwareUpdate re-raises the bound
 * properties so the view re-reads them. Starting an update first stages the chosen file as a
 * temporary .bin, unpacking a zip and checking an optional SHA-512 when one is present. It then
 * swaps the staged path into the shared object and calls StartSwUpdate.
 */
using EVVARIO.Functions;
using EVVARIO.Models;
using EVVARIO.Services;
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross.Plugin.Messenger;
using MITEVEX.Utility.Core;
using MITEVEX.J1Comm;
using MITEVEX.Lang.Core;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System.Linq;
using EVVARIO.Interfaces;
using System.Linq.Expressions;
using MITEVEX.VCom;
using mitevex.j1grpc;
using mitevex.j1grpc.Core;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace EVVARIO.ViewModels.WPF
{
    public class J1SoftwareUpdateViewModel
    : BaseContentViewModel
    {
        /// <summary>
        /// Created once with the view model and cancelled in ViewDisappearing; it is never
        /// recreated, so after the first disappearance it stays cancelled.
        /// </summary>
        private CancellationTokenSource _updateCancellation = new CancellationTokenSource();

        public J1SoftwareUpdateViewModel(ILoggerFactory logP, IUtilInfo util, IMvxMessenger messenger, IPrefService prefs, IUIDialog dialog, IMvxNavigationService navigation, IVComService vcomService)
        : base(logP, navigation, util, messenger, prefs, dialog, vcomService, true)
        {
        }

        public override void ViewAppearing()
        {
            try
            {
                // The subscription is registered before the IP check starts, so any status message
                // the check publishes arrives after the handler is in place.
                SubscribeOnMainThread<MessageSoftwareUpdate>(OnSoftwareUpdateMessage);
                base.ViewAppearing();
                this.SwUpdate.StartCheckIPForSwUpdate();
            }
            catch (Exception ex) { this.LogError("ERROR: ViewAppearing", ex); }
        }
        public override void ViewDisappearing()
        {
            try
            {
                _updateCancellation?.Cancel();
                base.ViewDisappearing();
            }
            catch (Exception ex) { this.LogError("ERROR: ViewDisappearing  E003", ex); }
        }

        /// <summary>
        /// Only stores the path and delete flag on the shared object without validating them;
        /// checks happen later in ExtractFwFileAsync.
        /// </summary>
        public void LoadFwFile(string file, bool deleteOnExit)
        {
            try
            {
                this.SwUpdate.FwFile = file;
                this.SwUpdate.FwFileDeleteOnExit = deleteOnExit;
            }
            catch (Exception ex)
            {
                // Clearing the path on failure makes FwUploadEnabled false and FwFile show the
                // placeholder text.
                this.LogError("ERROR: LoadFwFile E005", ex);
                this.SwUpdate.FwFile = "";
            };
            return;
        }

        /// <summary>
        /// Read from the static session service on every access, so all instances of this view
        /// model work on the same update object.
        /// </summary>
        private AnalyzerSoftwareUpdate SwUpdate => BaseContentViewModel._SessionService.SoftwareUpdate;
        private e_SwUpdateStatus SwStatus => this.SwUpdate.Status;

        public string FwFile
        {
            get
            {
                // A blank path yields display text instead of a path. ExecuteStartFwUpdate passes
                // this property to extraction, so with no file chosen that text is what
                // File.Exists is asked about.
                if (string.IsNullOrWhiteSpace(this.SwUpdate.FwFile))
                    return ("No file selected");
                // A relative path is resolved against the process's current directory.
                return System.IO.Path.GetFullPath(this.SwUpdate.FwFile);
            }
        }

        public bool FwFileEnabled
        {
            get
            {
                return this.SwStatus == e_SwUpdateStatus.Idle;
            }
        }

        public bool ReconnectEnabled
        {
            get
            {
                // Exactly the negation of FwUploadIsBusy, since both test the same four states.
                return !(this.SwStatus == e_SwUpdateStatus.NotConnected ||
                    this.SwStatus == e_SwUpdateStatus.LoadedFile ||
                    this.SwStatus == e_SwUpdateStatus.UploadingFw ||
                    this.SwStatus == e_SwUpdateStatus.UploadSuccessful);
            }
        }

        public bool FwUploadEnabled
        {
            get
            {
                // Needs both a non-blank path and Idle status; for example, a chosen file while
                // Rebooting gives false.
                return !string.IsNullOrWhiteSpace(this.SwUpdate.FwFile) && this.FwFileEnabled;
            }
        }
                   
        public bool FwUploadIsBusy
        {
            get
            {
                return this.SwStatus == e_SwUpdateStatus.NotConnected ||
                    SwStatus == e_SwUpdateStatus.LoadedFile ||
                    this.SwStatus == e_SwUpdateStatus.UploadingFw ||
                    this.SwStatus == e_SwUpdateStatus.UploadSuccessful;
            }
        }

        public int FwUploadingProgress
        {
            get
            {
                return this.SwUpdate.FwUploadingProgress;
            }
        }      

        public string RebootWarning
        {
            get
            {
                // Checks run in order and the first match wins; any status not listed falls
                // through to the last resource. This case formats its resource with a newline and
                // a fixed English sentence as arguments.
                if (this.SwStatus == e_SwUpdateStatus.UploadFailed)
                    return string.Format(LanguageManager.Instance[3501], Environment.NewLine, " Analyzer will now reboot with current version");
                if (this.SwStatus == e_SwUpdateStatus.Rebooting)
                    return LanguageManager.Instance[3373];
                if (this.SwStatus == e_SwUpdateStatus.UploadSuccessful ||
                    this.SwStatus == e_SwUpdateStatus.UploadingFw ||
                    this.SwStatus == e_SwUpdateStatus.LoadedFile)
                    return LanguageManager.Instance[3372];
                if (this.SwStatus == e_SwUpdateStatus.NotConnected)
                    return LanguageManager.Instance[3115];
                if (this.SwStatus == e_SwUpdateStatus.Idle)
                    return LanguageManager.Instance[3116];
                if (this.SwStatus == e_SwUpdateStatus.UpdateFailed)
                    return LanguageManager.Instance[76];
                return LanguageManager.Instance[3111];
            }
        }

        public ICommand StartFwUpdateCommand
        {
            get
            {
                // A new command instance is built on each get, and no can-execute predicate is
                // passed.
                return new MvxAsyncCommand(this.ExecuteStartFwUpdate);
            }
        }

        public ICommand ReconnectCommand
        {
            get
            {
                return new MvxCommand(this.ExecuteReconnect);
            }
        }

        private void ExecuteReconnect()
        {
            this.SwUpdate.StartCheckIPForSwUpdate();
        }

        /// <summary>
        /// The message's contents are not read; it only triggers the property refresh.
        /// </summary>
        private void OnSoftwareUpdateMessage(MessageSoftwareUpdate message)
        {
            try
            {
                // This synchs the GUI with the new values
                this.RaisePropertyChanged(() => FwFile);
                this.RaisePropertyChanged(() => FwFileEnabled);
                this.RaisePropertyChanged(() => FwUploadEnabled);
                this.RaisePropertyChanged(() => FwUploadIsBusy);
                this.RaisePropertyChanged(() => FwUploadingProgress);
                this.RaisePropertyChanged(() => RebootWarning);
                this.LogError($"DEBUG OnJ1SoftwareUpdateMsgReceived: St: {this.SwStatus.ToString()} RebootWarn:{this.RebootWarning}", null);
                this.RaisePropertyChanged(() => ReconnectEnabled);
            }
            catch (Exception ex) { this.LogError("ERROR: OnJ1SoftwareUpdateMsgReceived E006", ex); }
        }

        private async Task ExecuteStartFwUpdate()
        {
            try
            {
                // Every exit, including the early return on a failed extraction, passes through
                // the finally block that clears Busy.
                this.Busy = true;
                //First of all find out the full filename and check existance
                var tryCatchResult = await this.ExtractFwFileAsync(this.FwFile);
                // Item1 is success; Item2 is the staged .bin path on success and an empty string
                // on failure.
                if (!tryCatchResult.Item1)
                {
                    this.LogError("ERROR: Cannot extract file P:" + this.FwFile + " E:" + tryCatchResult.Item2, null);
                    await _Dialog.PromptDisplayOnMainThread(AlertMessage.ErrorNotice(LanguageManager.Instance[3339]));
                    //reset file
                    this.SwUpdate.FwFile = "";
                    this.SwUpdate.FwFileDeleteOnExit = false;
                    return;
                }
                this.Busy = false;
                // Replaces the user's path with the staged temporary .bin, which FwFile then
                // displays. FwFileDeleteOnExit keeps whatever LoadFwFile set.
                this.SwUpdate.FwFile = tryCatchResult.Item2;
                this.LogInfo($"DEBUG ISWU_I ExecuteStartFwUpdateCommand, LoggedIn: {_SessionService.IsLogged}, IsPaired: {_SessionService.IsPaired}, {this.SwStatus.ToString()}");
                this.SwUpdate.StartSwUpdate();
            }
            catch (Exception ex)
            {
                this.LogError("ERROR: TryCatch #1 in ExecuteStartFwUpdateCommand E009", ex);
                await this._Dialog.PromptDisplayOnMainThread(AlertMessage.ErrorNotice(LanguageManager.Instance[3339]));
            }
            finally
            {
                this.Busy = false;
            }
        }

        private async Task<(bool, string)> ExtractFwFileAsync(string fwFile)
        {
            // GetTempFileName creates a zero-byte file, so both paths exist from the start. An
            // empty shaFile later means no hash was supplied.
            string binFile = Path.GetTempFileName();
            string shaFile = Path.GetTempFileName();
            await Task.Delay(100);
            this.LogInfo($"DEBUG ISWU_I IsValidOfflineFwFile #3: Raw Files P1/{binFile} P2/{shaFile}");

            try
            {
                // Initial checks
                if (!File.Exists(fwFile))
                    throw new Exception("No file found with fullpath: " + fwFile);
                var fileInfo = new FileInfo(fwFile);
                // The minimum is 50,000,000 bytes, applied to the input here and to the staged
                // .bin below; a 49,999,999-byte file is rejected.
                if (fileInfo.Length < 50000000)
                    throw new Exception("File length not reasonable for : " + fwFile);
                // The extension comparison is case-insensitive, so ".zip" and ".Zip" both take the
                // archive path.
                if (Path.GetExtension(fwFile).ToUpperInvariant() == ".ZIP")
                {
                    // Load and locate .bin and .sha512 files
                    using (var zip = ZipFile.OpenRead(fwFile))
                    {
                        foreach (var zipEntry in zip.Entries)
                        {
                            if (Path.GetExtension(zipEntry.FullName).ToUpperInvariant() == ".BIN")
                            {
                                await Task.Delay(100);
                                this.LogInfo("DEBUG ISWU_I IsValidOfflineFwFile: Found zip entry " + zipEntry.FullName);
                                // The .tmp is deleted and its name reused with a .bin extension. A
                                // second .bin entry maps to the same path, so it deletes the
                                // earlier extraction first and the last .bin entry wins.
                                System.IO.File.Delete(binFile);
                                binFile = System.IO.Path.ChangeExtension(binFile, ".bin");
                                this.LogInfo($"DEBUG ISWU_I IsValidOfflineFwFile #4: Extracting zip entry: {zipEntry?.FullName} from {fwFile} to current: {binFile} #5");
                                zipEntry.ExtractToFile(binFile);
                            }
                            else if (Path.GetExtension(zipEntry.FullName).ToUpperInvariant() == ".SHA512")
                            {
                                await Task.Delay(100);
                                this.LogInfo("DEBUG ISWU_I IsValidOfflineFwFile: Found zip entry " + zipEntry.FullName);
                                // ExtractToFile does not overwrite, so the existing temp file must
                                // go first; with several .sha512 entries the last one wins.
                                File.Delete(shaFile);
                                this.LogInfo($"DEBUG ISWU_I IsValidOfflineFwFile #6: Extracting zip: {zipEntry?.FullName} from {fwFile} to current: {shaFile} #7");
                                zipEntry.ExtractToFile(shaFile);
                            }
                        }
                    }
                }
                else
                {
                    await Task.Delay(100);
                    this.LogInfo($"DEBUG ISWU_I IsValidOfflineFwFile #8: Raw File {binFile}");
                    // Only copy the .bin file
                    File.Delete(binFile);
                    // File.Copy does not overwrite either; the deleted .tmp name with a .bin
                    // extension gives the copy its target.
                    binFile = Path.ChangeExtension(binFile, ".bin");
                    this.LogInfo($"DEBUG ISWU_I IsValidOfflineFwFile #9: Existing File extract {fwFile} to current: {binFile}");
                    File.Copy(fwFile, binFile);
                }

                // A zip with no .bin entry leaves binFile as the zero-byte .tmp, which passes this
                // existence check but fails the length check below.
                if (!File.Exists(binFile))
                    throw new Exception("No .bin file found with fullpath: " + binFile);

                var binFileInfo = new FileInfo(binFile);
                if (binFileInfo.Length < 50000000)
                    throw new Exception("No 50M .bin file found with fullpath: " + binFile);

                var shaFileInfo = new FileInfo(shaFile);
                // Verification runs only when a non-empty .sha512 entry was extracted; plain files
                // and zips without one skip it.
                if (shaFileInfo.Length > 0)
                {
                    await Task.Delay(100);
                    this.LogInfo($"DEBUG ISWU_I IsValidOfflineFwFile #10: Verify SHA512, P: {binFile} : start");
                    using (var hash_sha = System.Security.Cryptography.SHA512.Create())
                    {
                        using (var stm = binFileInfo.Open(FileMode.Open))
                        {
                            stm.Position = 0;
                            byte[] calcThisVersionSha512 = hash_sha.ComputeHash(stm);
                            this.LogInfo($"DEBUG ISWU_I IsValidOfflineFwFile #11: TempPath: {binFileInfo?.Name} : {Utility.Stringify(calcThisVersionSha512)}");
                            string convertedThisVersionSha512 = Utility.Stringify(calcThisVersionSha512).ToLowerInvariant().Replace(@"-", "");
                            // Skip the leading characters of the stringified hash
                            convertedThisVersionSha512 = convertedThisVersionSha512.Substring(4, convertedThisVersionSha512.Length - 4);
                            // The whole file text is compared by exact string equality with the
                            // computed lowercase, dash-free digest. Any extra character, such as a
                            // trailing newline, produces a mismatch.
                            string extractedSha512 = File.ReadAllText(shaFile);
                            if (extractedSha512 != convertedThisVersionSha512)
                            {
                                this.LogError("ERROR: IsValidOfflineFwFile Mismatch this .bin file : " + binFile, null);
                                throw new Exception("Mismatch in sha512, c :" + extractedSha512 + " E:" + convertedThisVersionSha512);
                            }
                            this.LogInfo($"DEBUG IsValidOfflineFwFile #12: Accepted OK proc/match b={convertedThisVersionSha512} DownloadedDataToThisClient in {binFile}");
                        }// using stream
                    }// using hash
                }

                // Add a delay to jump to the next thread and wait for the zip entries to close.
                await Task.Delay(100);
                return (true, binFile);
            }
            catch (Exception ex)
            {
                // Reached by every failure above, including a size or hash mismatch, each of which
                // is raised as an exception.
                this.LogError("ERROR: Bad fw due to ex: " + ex.ToString(), null);
                try
                {
                    // Deletes whatever path binFile currently names, either the original .tmp or
                    // the staged .bin; the user's input file is never touched.
                    System.IO.File.Delete(binFile);
                }
                catch
                {
                    // Ignore if it fails
                }
                // The empty path tells ExecuteStartFwUpdate that staging failed.
                return (false, "");
            }
            finally
            {
                // Runs on success and failure, so the hash temp file never outlives the call. On
                // success the .bin is kept for the update.
                if (File.Exists(shaFile))
                {
                    try
                    {
                        File.Delete(shaFile);
                    }
                    catch
                    {
                        // Ignore if it fails
                    }
                }
            }
        }

        /// <summary>
        /// Forwards to LogInfo, so the caller prefix in the log is this method's name.
        /// </summary>
        public void l(string l)
        {
            LogInfo(l);
        }

        /// <summary>
        /// Forwards to LogError with no exception; the caller prefix becomes this method's name.
        /// </summary>
        public void e(string e)
        {
            LogError(e);
        }
        /// <summary>
        /// When the caller argument is omitted, the compiler fills in the calling member's name, so
        /// each line is logged as "Member: message".
        /// </summary>
        private void LogInfo(string message, [CallerMemberName] String caller = "SWU_I")
        {
            Logger.I(caller + ": " + message);
        }
        private void LogWarning(string message, [CallerMemberName] String caller = "SWU_W")
        {
            Logger.W(caller + ": " + message);
        }
        private void LogError(string message, Exception exception = null, [CallerMemberName] String caller = "SWU_E")
        {
            Logger.E(caller + ": " + message, exception);
        }
    }
}
