/*
 * Brings a J1 analyzer session up on a VCD8 device through a fixed sequence of steps: connect,
 * start the pump, read and check system and firmware info, then fetch configuration, fuel
 * consumption, operators and sensors. Each step reports progress through Messenger and throws on
 * failure, so the first failing step ends the sequence in the single catch. A shared
 * BootstrapFlags value carries the stopwatch, the timeout, the fuel-only flag and the error to
 * report. Over Wifi, with backups enabled, a full archive backup may follow. The finally block
 * always stops the watchdog timer and hands the outcome to Error.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Utils;
using EVVARIO.Functions;
using EVVARIO.ViewModels;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MITEVEX.Lang.Core;
using MITEVEX.VCom;
using mitevex.j1grpc;
using EVVARIO.Models;

namespace EVVARIO.Services
{
    public abstract partial class JAnalyzerService : AnalyzerService
    {
        /* PUBLIC FUNCTIONS ---------------------------------------------------------------------------------------------*/
        public async override Task<bool> BootstrapSession(DealerItemViewModel? Dealer, J1CountrySelectorItemViewModel? j1Country, VCD8 VCDev,
                                                            int Timeout = 5000, bool OnlyForReset = false, bool FuelConsumptionMessage = false)
        {
            // The default error is BootstrapFailed with code 61, so any exception reports it
            // unless a firmware check has replaced fl.error first.
            BootstrapFlags fl = new()
            {
                sw = new System.Diagnostics.Stopwatch(), timeout = Timeout,
                e = FuelConsumptionMessage, error = new MessageErrors(this, MessageErrors.e_ErrorStage.BootstrapFailed, MessageErrors.e_ErrorLevel.Error, 61)
            }; fl.sw.Start();
            // Set to true only after every step has passed; finally and the return both rely on
            // it.
            bool retv = false;
            // Only meaningful inside the backup branch, where a recent enough archive clears it
            // again.
            bool backup_required = false;
            SdkSysInfo? Sysinfo = null;

            try
            {
                // A period of -1 makes the timer fire once, calling fl.Do_Timeout after fl.timeout
                // milliseconds unless finally disables it first.
                BootstrapTimer = new System.Threading.Timer(fl.Do_Timeout, null, fl.timeout, -1);
                AS_I($"START Bootstrap : Elapsed={fl.sw.ElapsedMilliseconds} [ms], VCDev={VCDev}, Timeout={fl.timeout} [ms], FuelConsumptionMessage={fl.e}", cT);

                Messenger.Publish(new MessageProgress(this, e_ProgressType.Value, 5, LanguageManager.Instance[3115], cTm));
                // Any nonzero result from Connect is treated as failure and aborts the sequence.
                int retint = await Connect(VCDev, fl.timeout, j1Country); if (retint != 0) { throw new Exception($"Connecting (timeout {fl.timeout} [ms]) returned {retint} !"); }
                Stage = e_AnaServiceStage.Connected;

                Messenger.Publish(new MessageProgress(this, e_ProgressType.Value, 20, LanguageManager.Instance[3116], cTm));
                await Task.Delay(200);
                Messenger.Publish(new MessageProgress(this, e_ProgressType.Value, 30, LanguageManager.Instance[3129], cTm));

                AS_I($"Bootstrap : PUMP started, Timeout={fl.sw.ElapsedMilliseconds} [ms]", cT);
                if (!await AnaPump(false, j1Country)) { throw new Exception("Start PUMP timeouted"); }
                // Recorded only after AnaPump has reported success.
                SessionSrv.PumpStopped = false;

                Messenger.Publish(new MessageProgress(this, e_ProgressType.Value, 40, LanguageManager.Instance[533], cTm));
                AS_I($"Bootstrap : Querying Version system, Timeout={fl.sw.ElapsedMilliseconds} [ms]", cT);
                SdkSysInfo sysinfo = await AnaVersionSystem(j1Country); Sysinfo = sysinfo;
                Model = Sysinfo.Model; J1Serial = Sysinfo.SerialNumber;
                // Model and J1Serial are checked here, so the null fallbacks used when filling the
                // pairing data never apply on the success path.
                if ( (Model == null) || (J1Serial == null) || (Sysinfo?.VersionFw == null) ) { throw new Exception("Getting sysinfo returned incomplete values !"); }
                // A device SDK newer than the supported constant is rejected with error code 3719
                // instead of the default.
                if (Sysinfo.VersionSdk > Constants.J1_SDK_VER)
                {
                    fl.error = new MessageErrors(this, MessageErrors.e_ErrorStage.FirmwareIncompatible, MessageErrors.e_ErrorLevel.Error, 3719);
                    throw new Exception("firmware");
                }
                // An older firmware is rejected with code 3199. A version string that does not
                // parse skips this check entirely.
                if ( (System.Version.TryParse(Sysinfo.VersionFw,out Version v)) && (v < System.Version.Parse(Constants.J1_MIN_FW_VER)) )
                {
                    AS_E($"The J1 CAN dongle \"{VCDev}\" uses a layer {VComLink?.Layer} with an outdated fw.: {Sysinfo.VersionFw}.<{Constants.J1_MIN_FW_VER}", null, cT);
                    fl.error = new MessageErrors(this, MessageErrors.e_ErrorStage.FirmwareIncompatible, MessageErrors.e_ErrorLevel.Error, 3199);
                    throw new Exception("firmware");
                }

                Messenger.Publish(new MessageProgress(this, e_ProgressType.Value, 50, LanguageManager.Instance[4168], cTm));
                AS_I($"Bootstrap : Querying References, Timeout={fl.sw.ElapsedMilliseconds} [ms]", cT);
                if (!await AnaConfigGet(j1Country)) { throw new Exception("Getting system configuration failed"); }

                Messenger.Publish(new MessageProgress(this, e_ProgressType.Value, 60, LanguageManager.Instance[264], cTm));
                await Task.Delay(500);
                AS_I($"Bootstrap : Download finish, Get Timeout={fl.sw.ElapsedMilliseconds} [ms]", cT);
                if (!await AnaDownloadFuelCurrent(j1Country)) { throw new Exception("Getting fuel consumption failed"); }

                Messenger.Publish(new MessageProgress(this, e_ProgressType.Value, 75, LanguageManager.Instance[532], cTm));
                AS_I($"Bootstrap : Query operators, Timeout={fl.sw.ElapsedMilliseconds} [ms]", cT);
                if (!await AnaOperators(j1Country)) { throw new Exception("Querying operators values failed"); }

                Messenger.Publish(new MessageProgress(this, e_ProgressType.Value, 90, LanguageManager.Instance[21], cTm));
                AS_I($"Bootstrap : Query sensors, Timeout={fl.sw.ElapsedMilliseconds} [ms]", cT);
                if (!await AnaSensors(j1Country)) { throw new Exception("Querying sensors values failed"); }

                PrefProvider.Instance.DealerLastSet(e_AnalyzerType.J1, default(DEALER_ENUM));
                PrefProvider.Instance.J1CountryLastRemember = J1Country;
                // Skipped when FuelConsumptionMessage is set, when the link is not Wifi, or when
                // backups are disabled in preferences.
                if ( (!fl.e) && (VComLink.Layer == e_VComLayer.Wifi) && (PrefProvider.Instance.BackupEnabled) )
                {
                    backup_required = true;

                    // A failed listing leaves backup_required true, so a full backup is still
                    // attempted.
                    var (banerr, baniblast) = await BackupArchiveList(PrefProvider.Instance.BackupFullPath, j1Country);
                    if (banerr == BackupArchiveErrors.OK)
                    {
                        // Ordering by Date and taking the first element picks the newest archive.
                        // An empty list yields null and forces the backup.
                        BackupItem? baniLast = baniblast.OrderByDescending(x=>x.Date).FirstOrDefault();
                        if (baniLast != null)
                        {
                            SessionSrv.LastBackup = baniLast;
                            AS_I($"Bootstrap : BackupArchiveList last backup found is {baniLast.Date}, {baniLast.ElementsCount} elements, {baniLast.File}.", cT);

                            // The comparison is on calendar days and strictly greater. With
                            // BackupDays = 7, a backup from 6 days ago skips the new backup, but
                            // one from exactly 7 days ago does not.
                            if (baniLast.Date.Date > DateTime.Now.AddDays(-PrefProvider.Instance.BackupDays).Date)
                            {
                                AS_I($"Bootstrap : Backup will not be performed, last backup {baniLast.Date} is closer than {PrefProvider.Instance.BackupDays} days", cT);
                                backup_required = false;
                            }
                        }
                    }
                    if (backup_required)
                    {
                        // fl.Bootstrap_SetProgress is passed as the progress callback for the
                        // archive transfer.
                        var barerr = await BackupArchiveFull(PrefProvider.Instance.BackupFullPath, fl.Bootstrap_SetProgress, j1Country);
                        // A failed backup only publishes a warning carrying the numeric error
                        // code. The bootstrap still succeeds.
                        if (barerr != BackupArchiveErrors.OK)
                        {
                            MessageErrors me = new MessageErrors(this, MessageErrors.e_ErrorStage.BackupFailed,
                                MessageErrors.e_ErrorLevel.Warning, LanguageManager.Instance[2830] + " : " + ((int)barerr).ToString());
                            Messenger.Publish(me);
                        }
                    }
                }
                AS_I("END Bootstrap" + (fl.e ? " (for Fuel reset only)" : "")
                                + ".", cT);
                // Writes the model, family, serial and firmware version that were just read back
                // into the device's pairing data.
                VCDev.FillDataFromPairing(Model??"", Family, false, false, J1Serial??"", 
                                             Sysinfo.VersionFw??"", "");
                retv = true;
                // Clearing the local copy means the catch and finally blocks never see the system
                // info after success.
                Sysinfo = null;
            }
            catch (Exception ex) { AS_E($"Bootstrap failed, Timeout={fl.sw.ElapsedMilliseconds} [ms]", ex, cT); }
            finally
            {
                if (retv) { AS_I($"Bootstrap DONE, Timeout={fl.sw.ElapsedMilliseconds} [ms]", cT); }
                else { AS_W($"Bootstrap NOT DONE, Timeout={fl.sw.ElapsedMilliseconds} [ms]", cT); }
                // Disabling the timer here keeps the timeout callback from firing after the
                // session has finished, whether it succeeded or failed.
                fl.sw.Stop(); BootstrapTimer?.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                // Error is called on both outcomes. It receives fl.error, the fuel-only flag and
                // retv, so it can tell success from failure.
                Error(fl.error, "Bootstrap", fl.e, retv);
            }
            return retv;
        }
    }
}
