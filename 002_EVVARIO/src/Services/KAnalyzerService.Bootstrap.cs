/*
 * Connects to an analyzer and brings it to a usable session. The steps run in this order: connect,
 * stop the running server, read system info to build the session manager, check the dealer or lock
 * remotely, run the session bootstrap, then copy the device details into the `Device`. Progress is
 * published at 5, 20, 25, 30 and 40 percent. Every failure is thrown into one catch that returns
 * false. The `finally` block then publishes the most specific error gathered and resets the
 * session stage, or on success finishes the session setup.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using AASW08_Lib.Core;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K1.Data.Analyzer;
using AASW08_Lib.Core.Utils;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;
using EVVARIO.Models;
using Utility = MITEVEX.Utility.Core.Utility;

using e_ProgressType = EVVARIO.Functions.e_ProgressType;

namespace EVVARIO.Services;
public sealed partial class KAnalyzerService : AnalyzerService
{
    public override async Task<bool> Bootstrap(Device analyzer, int timeoutMs, bool onlyConnect, CancellationToken cancelToken)
    {
        // Cleared first so that a failed run cannot leave a session from an earlier connection;
        // `AnalysisStart` skips its work while this is null.
        KxSession = null;

        // Default error published by `finally` when no later step replaces it with a more specific
        // one.
        MessageErrors lc_Error = new MessageErrors(this, MessageErrors.e_ErrorStage.BootstrapFailed, MessageErrors.e_ErrorLevel.Error, 61);
        // `finally` reads this flag to choose between the failure and success paths; it becomes
        // true only after every step has passed.
        bool lr_Result = false;

        try
        {
            AS_I($"{NAMESPACE}Router: {analyzer}, onlyConnect: {onlyConnect}");

            #region Search the device

            Messenger.Publish(new MessageProgress(this, e_ProgressType.Bootstrap, 5, LanguageManager.Instance[3115], nameof(KAnalyzerService)));

            // A nonzero return is a VCom error code, and it is thrown so the catch and `finally`
            // blocks handle it.
            int li_Return = await Connect(analyzer, timeoutMs, cancelToken);

            if(li_Return != 0)
                throw new Exception($"VComErrorCode: {li_Return}");

            #endregion

            #region Wait for BLE connection

            Messenger.Publish(new MessageProgress(this, e_ProgressType.Bootstrap, 20, LanguageManager.Instance[3116], nameof(KAnalyzerService)));

            // Fixed pause after connecting, before the first command is sent.
            await Task.Delay(500);
            AS_I($"{NAMESPACE}Router: {analyzer} connected");

            #endregion

            #region Stop the server

            // `AnaStop` must succeed before system info is requested; a false result aborts the
            // bootstrap.
            if(await AnaStop(cancelToken) == false)
                throw new Exception("AnaStop");

            #endregion

            #region Get SYS INFO

            Messenger.Publish(new MessageProgress(this, e_ProgressType.Bootstrap, 25, LanguageManager.Instance[120], nameof(KAnalyzerService)));

            // The first response to `SYS_INFO` is the input from which the session manager is
            // built.
            Request lc_Request = Request.NewAsync(CommandConstants.SYS_INFO).SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR);

            // Two separate failures are checked: the request not completing, and a completed
            // request that carries error text.
            if (await LibComm.AddRequestAsync(lc_Request, cancelToken).ConfigureAwait(false) == false)
                throw new Exception($"Request: {Utility.Stringify(lc_Request?.FirstResponse)}");

            if (string.IsNullOrEmpty(lc_Request.Error) == false)
                throw new Exception($"Request error: {lc_Request.Error}");

            AS_I($"{NAMESPACE}{Utility.Stringify(lc_Request.FirstResponse, 14)}");

            // A null session means the firmware is incompatible; the status code from the out
            // parameter becomes the published error.
            KxSession = SessionSrv.InitializeSessionManager(lc_Request.FirstResponse, out int li_VComErrorCodeStatus);

            if(KxSession == null)
            {
                lc_Error = new MessageErrors(this, MessageErrors.e_ErrorStage.FirmwareIncompatible, MessageErrors.e_ErrorLevel.Error, li_VComErrorCodeStatus);
                throw new Exception($"{NAMESPACE}SM_COMPATIBLE_FIRMWARE");
            }

            AS_I($"{NAMESPACE}");

            lc_Request = null;

            #endregion

            #region Check firmware dealer

            Messenger.Publish(new MessageProgress(this, e_ProgressType.Bootstrap, 30, LanguageManager.Instance[4168], nameof(KAnalyzerService)));

            // A whitelisted dealer skips the `REMOTE_LOCK` request and only logs a warning.
            if (LibConstants.K1WhiteList(PrefProvider.Instance.DealerLast, KxSession is K1LibSessionManager))
            {
                AS_W($"{NAMESPACE}User logged in in DEMO dealer {PrefProvider.Instance.DealerLast}");
            }
            else
            {
                // Same request pattern and two-step check as the `SYS_INFO` request.
                lc_Request = Request.NewAsync(CommandConstants.REMOTE_LOCK).SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR);

                if (await LibComm.AddRequestAsync(lc_Request, cancelToken).ConfigureAwait(false) == false)
                    throw new Exception($"Request: {Utility.Stringify(lc_Request?.FirstResponse)}");

                if (string.IsNullOrEmpty(lc_Request.Error) == false)
                    throw new Exception($"Request error: {lc_Request.Error}");

                AS_I($"{NAMESPACE}{Utility.Stringify(lc_Request.FirstResponse, 14)}");

                lc_Request = null;
            }

            #endregion

            #region Bootstrap

            Messenger.Publish(new MessageProgress(this, e_ProgressType.Bootstrap, 40, LanguageManager.Instance[4168], nameof(KAnalyzerService)));

            // `StartBootstrap` reports its own progress through `LibProgressChanged`.
            if(await KxSession.StartBootstrap(timeoutMs, onlyConnect, LibProgressChanged, cancelToken) == false)
            {
                AS_E($"{NAMESPACE}Bootstrap: StartBootstrap return false!{(onlyConnect ? "v" : "")} Status: {KxSession?.Status}",null);

                if (KxSession != null)
                {
                    // Version, privilege and structure errors map to one message, and a dealer
                    // mismatch maps to another; any other status keeps the current `lc_Error`.
                    switch (KxSession.Status)
                    {
                        case LibSessionManager.ExitCode.DataStructsVersionError:
                        case LibSessionManager.ExitCode.AnalyzerPrivilegeError:
                        case LibSessionManager.ExitCode.DataStructsError:
                        case LibSessionManager.ExitCode.ProtocolVersionError:
                            lc_Error = new MessageErrors(this,
                                                       MessageErrors.e_ErrorStage.DeviceNotCompatible,
                                                       MessageErrors.e_ErrorLevel.Error,
                                                       $"{LanguageManager.Instance[3244]}\n\n{LanguageManager.Instance[664]}{nameof(LibSessionManager.ExitCode)}: ({(int)KxSession.Status})");                        
                            break;

                        case LibSessionManager.ExitCode.DataStructsDealerMismatch:
                            lc_Error = new MessageErrors(this,
                                                       MessageErrors.e_ErrorStage.DeviceNotCompatible,
                                                       MessageErrors.e_ErrorLevel.Error,
                                                       $"{LanguageManager.Instance[3199]}\n\n{LanguageManager.Instance[664]}{nameof(LibSessionManager.ExitCode)}: ({(int)KxSession.Status})");  

                            break;

                        default:
                            break;
                    }
                }

                throw new Exception($"{NAMESPACE}NOT CONNECTED, ROUTER: {timeoutMs}");
            }

            // An H2 AnyKind analyzer is accepted only when running on Windows.
            if (RuntimePlatform != e_RuntimePlatform.Windows && H2AnyKind)
            {
                lc_Error = new MessageErrors(this, MessageErrors.e_ErrorStage.DeviceNotCompatible, MessageErrors.e_ErrorLevel.Error, LanguageManager.Instance[3244]);

                throw new Exception($"{NAMESPACE}Can't continue with H2 AnyKind with AA Windows");
            }

            SessionSrv.IsTetheringSupported = false;

            #endregion

            #region Store dealer last

            // When `CurrentData` is null, the default family and a null dealer are stored.
            PrefProvider.Instance.DealerLastSet(CurrentData?.Family ?? default(e_AnalyzerType), CurrentData?.VComVersionDataT?.Dealer);

            AS_I(string.Format("Router: {0} \t DealerLast: {1}\n", (onlyConnect ? "v" : ""), PrefProvider.Instance.DealerLast) +
                 string.Format("Font01: {0} \t Font02: {1} \t Font03: {2}", H20020, H20010, H20021));

            #endregion

            #region Check results

            // Copies the model, family, edition, serial number, firmware and product code from the
            // session data into the `Device`.
            analyzer.FillDataFromPairing(CurrentData.Model, 
                                         CurrentData.Family, 
                                         CurrentData.BeGreenEdition, 
                                         H2AnyKind, 
                                         CurrentData.SerialNumber?.ToString(), 
                                         CurrentData.VComVersionSystemT?.FirmwareS, 
                                         CurrentData.VComVersionSystemT?.ProductCodeS);

            lr_Result = true;

            return lr_Result;

            #endregion
        }
        catch (Exception lc_Ex)
        {
            AS_E($"{NAMESPACE}Exception, NOT CONNECTED", lc_Ex);

            return false;
        }
        finally
        {
            // `finally` also runs after the return above; the failure path does nothing while the
            // stage is `Print`, so printing progress is not reset.
            if(lr_Result == false)
            {
                //  NOTE: Clean all progress on GUI if not in Print, avoid mistaken
                if (SessionSrv.Stage != e_SessionStage.Print)
                {
                    Messenger.Publish(new MessageProgress(this, e_ProgressType.Bootstrap, 0, string.Empty, nameof(KAnalyzerService)));

                    // BLE bonding and characteristic errors take precedence, and in those cases
                    // `lc_Error` is not published.
                    if (LibComm.Errors == e_VComErrors.BleBondDevice)
                    {
                        AS_E($"{NAMESPACE}Communicated state: CHARACTERISTIC_NOT_FOUND_DOWNLOAD: {analyzer}", null);

                        Messenger.Publish(new MessageErrors(this,
                                                            MessageErrors.e_ErrorStage.BluetoothPairedAndroid,
                                                            MessageErrors.e_ErrorLevel.Error,
                                                            string.Format(LanguageManager.Instance[3198], analyzer?.Model)));
                    }
                    else if (LibComm.Errors == e_VComErrors.BleMissingCharacteristic)
                    {
                        AS_E($"{NAMESPACE}Communicated state: CHARACTERISTIC_NOT_FOUND_WRITE: {analyzer}", null);

                        Messenger.Publish(new MessageErrors(this,
                                                           MessageErrors.e_ErrorStage.BluetoothMissingCharacteristic,
                                                           MessageErrors.e_ErrorLevel.Error,
                                                           LanguageManager.Instance[3233]));
                    }
                    else
                    {
                        // An interrupted print replaces any earlier error with message 3173.
                        if (SessionSrv.Stage == e_SessionStage.PrintInterrupted)
                        {
                            lc_Error = new MessageErrors(this, MessageErrors.e_ErrorStage.BootstrapFailed, MessageErrors.e_ErrorLevel.Error, 3173);
                        }

                        if (lc_Error != null)
                        {
                            Messenger.Publish(lc_Error);
                        }
                    }

                    // `Stop` clears the data and stops the link; the status checked afterwards
                    // decides between the `PowerOff` and `Idle` stages.
                    Stop(nameof(KAnalyzerService));

                    if (LibComm.Status == e_VComStatus.PowerOff)
                    {
                        SessionSrv.Stage = e_SessionStage.PowerOff;
                    } 
                    else
                    {
                        SessionSrv.Stage = e_SessionStage.Idle;                        
                    }
                }
            }
            else
            {
                // A connect-only run ends at 100 percent and `Idle` without calling `Prepare`.
                if (onlyConnect)
                {
                    Messenger.Publish(new MessageProgress(this, e_ProgressType.Bootstrap, 100, string.Empty, nameof(KAnalyzerService)));
                
                    SessionSrv.Stage = e_SessionStage.Idle;
                }
                else
                {
                    Messenger.Publish(new MessageProgress(this, e_ProgressType.Bootstrap, 90, string.Empty, nameof(KAnalyzerService)));

                    // `Prepare` is awaited inside `finally`, and its result is only logged, so the
                    // true result returned above does not depend on it.
                    var lr_res = await SessionSrv.Prepare();

                    AS_I($"{NAMESPACE}{nameof(SessionSrv.Prepare)} {lr_res}");

                    Messenger.Publish(new MessageProgress(this, e_ProgressType.Bootstrap, 100, string.Empty, nameof(KAnalyzerService)));
                    
                    if (RuntimePlatform == e_RuntimePlatform.Windows)
                    {
                        AS_I("* * *   Downloading all fuels at bootstrap * * *");

                        // On Windows all fuels are downloaded; on other platforms the
                        // "Preferences" entry is cleared and a saved notice is published instead.
                        SessionSrv.DownloadAllFuels(4);
                    }
                    else
                    {
                        SessionSrv.ClearPreference("Preferences");

                        Messenger.Publish(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Saved, "Preferences"));
                    }
                }
            }

            // Logged on every path, whether the bootstrap succeeded or failed.
            AS_I(NAMESPACE + "Done!");
        }
    }
}
