/*
 * Controls the analyzer's pump strategy, a managed reboot and receipt headers, and keeps the
 * connection alive through a ping loop and a watchdog. The watchdog in BootstrapSignal polls every
 * 4 s and re-runs Bootstrap when the analyzer stops answering, until it succeeds, the session is
 * cancelled, _watchDogActive is cleared, or 50 failed attempts set FatalBlockingError. AnaPing
 * keeps pinging while the stage stays Pinging and the last result succeeded, and copies the
 * battery icon into the paired device. All of them share _analysisCts, Stage and _pairedDevice
 * with the rest of the session.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using AASW08_Lib.Core;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using EVVARIO.Functions;
using static AASW08_Lib.Core.Communication.CommandConstants;
using static AASW08_Lib.Core.Communication.CommunicationEnums;
using static EVVARIO.Functions.MessagePrefsChanged;

namespace EVVARIO.Services
{
    public sealed partial class SessionService : ISessionService
    {
        private async Task<bool> ChangeStrategy(bool strategy, bool force)
        {            
            try
            {
                LogI($@"Try change strategy from {_pumpStatus} to {strategy}, force {force}");
                // Whitelisted K1 dealers return true without sending anything, and _pumpStatus is
                // left unchanged.
                if (LibConstants.K1WhiteList(PrefProvider.Instance.DealerLast, _pairedDevice?.Family == e_AnalyzerType.K1))
                {
                    LogW($@"K1 whitelist {_pumpStatus} → {PrefProvider.Instance.DealerLast}");
                    return true;
                }

                // Turning the pump off without force is skipped while the reserved flag is set,
                // yet still reported as success.
                if (!strategy && !force && Constants.ReservedFlag())
                {
                    LogW($@"ChangeStrategy skipped! {_pumpStatus} → {PrefProvider.Instance.DealerLast}");
                    return true;
                }

                var result = await AnaSrv.AnaPump(strategy, _analysisCts.Token);
                if (result)
                {
                    // _pumpStatus changes only when the analyzer accepts the command; the response
                    // message is published in both cases, so on failure it carries the unchanged
                    // status.
                    _pumpStatus=strategy;
                    LogI($@"C-a-s-h {_pumpStatus}");
                    _messenger.Publish(new MessagePumpResponse(this, _pumpStatus));  
                }
                else
                {
                    LogE($@"C-R-a-s-h {_pumpStatus}");  
                    _messenger.Publish(new MessagePumpResponse(this, _pumpStatus));  
                }
                return result;
            }
            catch (Exception ex)
            {
                LogE($@"ChangeStrategy", ex);
            }
            return false;
        }
        

        private async Task K1ManagedReboot()
        {
            try
            {
                LogI($@"Try");
                _messenger.Publish(new MessageSettingsSaving(this, $@"Sto cancellando le impostazioni..."));
                // The REBOOT request goes to the analyzer family, and the device is unpaired only
                // after the analyzer accepts it.
                var r =Request.NewAsync(REBOOT, "", e_DeviceFamily.Analyzer); 
                if(await AnaSrv.LibComm.AddRequestAsync(r,_analysisCts.Token))
                {
                    Unpair();
                }
                else
                {
                    LogE($@"C-R-a-s-h ");  
                    _messenger.Publish(new MessagePrefsChanged(this, e_PrefStatus.Error,$@"La cancellazione delle impostazioni non è riuscita!"));
                }              
            }
            catch (Exception ex)
            {
                LogE($@"K1ManagedReboot", ex);
            }
        }

        private async Task BootstrapSignal(int thread)
        {            
            try
            {
                LogI($@"Signal received. Thread {thread}, Stage {Stage}, Token ? {_analysisCts?.IsCancellationRequested}");

                // Resets the attempt counter at each start; clearing _watchDogActive from
                // elsewhere ends the loop at its next check.
                _watchDogActive=true;
                _bootstrapAttempts=0;
                // Thread.Sleep blocks the current thread for 5 s before the first check.
                Thread.Sleep(5000);
                while(_watchDogActive && _analysisCts?.IsCancellationRequested==false && Stage != e_SessionStage.FatalBlockingError)
                {                                                                
                    // Cancelling _analysisCts during this delay throws, ending the watchdog
                    // through the catch and the finally.
                    await Task.Delay(4000,_analysisCts.Token);

                    if (_watchDogActive && _analysisCts?.IsCancellationRequested==false)
                    {
                        // Recovery starts only when a VCom exists, the analyzer is not alive, and
                        // the session is neither bootstrapping nor printing.
                        if (_vcomService.VCom!=null && (AnaSrv.IsAlive == false && 
                                  (Stage == e_SessionStage.BootStrap || Stage == e_SessionStage.Print) == false))
                        {
                            LogW($@"[{Stage}-{_vcomService.VCom?.Status}-{AnaSrv?.IsAlive}]");

                            _bootstrapAttempts++;
                            // Each failed cycle takes at least 4 s of delay plus 0.5 s after Stop,
                            // so 50 attempts take at least 225 s before the session is marked
                            // fatal. The continue then ends the loop because the while condition
                            // excludes FatalBlockingError.
                            if (_bootstrapAttempts>=50)
                            {
                                LogE($@"[{_bootstrapAttempts}] CapriTCP error! Forced bootstrap failed");
                                Stage = e_SessionStage.FatalBlockingError;
                                continue;
                            }

                            LogE($@"[{_bootstrapAttempts}] CapriTCP error! Forced bootstrap failed→{Stage}");

                            AnaSrv?.Stop($@"{nameof(SessionService)}.{nameof(BootstrapSignal)}");
                            await Task.Delay(500);

                            // Both flags must be true for the counter to reset; a partial success
                            // still counts toward the 50-attempt limit.
                            var (booted, loggedCorrectly) = await Bootstrap(_pairedDevice, false, true).ConfigureAwait(false);
                            if (booted && loggedCorrectly)
                            {
                                LogI($@"[{_bootstrapAttempts}] Forced bootstrap success! Reset counter");
                                _bootstrapAttempts=0;
                            }
                            else
                            {
                                LogW($@"[{_bootstrapAttempts}] Forced bootstrap failed! Counter");
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                LogI($@"Signal terminated. Stage {Stage}, Token ? {_analysisCts?.IsCancellationRequested}, Cycle {_watchDogActive}");
            }
            catch (Exception ex)
            {
                LogE($@"BootstrapSignal", ex);
            }
            finally
            {
                // Leaves the watchdog marked inactive however the loop ended, so a later signal
                // can start it again.
                if(_watchDogActive==true) _watchDogActive=false;
            }
        }

        private async Task<bool> AnaPing()
        {
            try
            {
                bool l_IsPingable = false;

                // The first pass always pings; afterwards the loop keeps going every 1.5 s while
                // pings succeed and the stage is still Pinging, and stops at the first failure or
                // stage change. If the stage is not Pinging on entry, the previous _lastError
                // result is returned without pinging.
                while ((!l_IsPingable || _lastError.Item1) && Stage == e_SessionStage.Pinging)
                {
                    // After the first pass, a new ping is sent only while AnaSrv reports it is
                    // pingable; otherwise the last result is reused.
                    if (!l_IsPingable || (AnaSrv?.IsPingable ?? false))
                    {
                        l_IsPingable = true;

                        LogD($"{nameof(AnaPing)}() - Start");

                        _lastError = await AnaSrv.AnaPing(_analysisCts.Token).ConfigureAwait(false);

                        LogI($"{_lastError.Item1} - {_lastError.Item2}/{_lastError.Item3}");
                    }

                    if (_lastError.Item1)
                    {
                        if (_pairedDevice != null)
                        {
                            // The stage-changed message is published only when the battery icon
                            // actually changes, not on every successful ping.
                            if (_pairedDevice.BatteryIcon != _lastError.Item2)
                            {
                                _pairedDevice.BatteryIcon = _lastError.Item2;

                                LogD($"BatteryIcon: Updated to {_pairedDevice?.BatteryIcon}");

                                _messenger.Publish(new MessageSessionStageChanged(this, Stage, PairedDevice, Stage));
                            }
                        }
                    }

                    await Task.Delay(1500);
                }

                if (!_lastError.Item1) LogE($"{nameof(AnaPing)}() - FAILED/{_lastError.Item3}");

                return _lastError.Item1;
            }
            catch (Exception ex) { LogE($"{nameof(AnaPing)}() - {_lastError}", ex); }

            return false;
        }

        private async Task<bool> K1ScontrinoChanged(Headers h)
        { 
            try
            {
                // Forwards the receipt headers to the analyzer; any exception is logged and
                // returns false.
                return await AnaSrv.AnaScontrinoHeadersSet(h,_analysisCts.Token);

            }
            catch (Exception ex)
            {
                LogE($@"K1ScontrinoChanged", ex);
            }

            return false;
        }
    }
}
