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
                Log($@"Try change strategy from {azb} to {strategy}, force {force}");
                if (LibConstants.K1WhiteList(PrefProvider.Instance.DealerLast, ayw?.Family == e_AnalyzerType.K1))
                {
                    Warn($@"K1 whitelist {azb} → {PrefProvider.Instance.DealerLast}");
                    return true;
                }

                if (!strategy && !force && Constants.f())
                {
                    Warn($@"ChangeStrategy skipped! {azb} → {PrefProvider.Instance.DealerLast}");
                    return true;
                }

                var result = await AnaSrv.AnaPump(strategy, ayp.Token);
                if (result)
                {
                    azb=strategy;
                    Log($@"C-a-s-h {azb}");
                    ayf.Publish(new MessagePumpResponse(this, azb));  
                }
                else
                {
                    Error($@"C-R-a-s-h {azb}");  
                    ayf.Publish(new MessagePumpResponse(this, azb));  
                }
                return result;
            }
            catch (Exception ex)
            {
                Error($@"ChangeStrategy", ex);
            }
            return false;
        }
        

        private async Task K1ManagedReboot()
        {
            try
            {
                Log($@"Try");
                ayf.Publish(new MessageSettingsSaving(this, $@"Sto cancellando le impostazioni..."));
                var r =Request.NewAsync(REBOOT, "", e_DeviceFamily.K1); 
                if(await AnaSrv.h.AddRequestAsync(r,ayp.Token))
                {
                    Unpair();
                }
                else
                {
                    Error($@"C-R-a-s-h ");  
                    ayf.Publish(new MessagePrefsChanged(this, e_PrefStatus.Error,$@"La cancellazione delle impostazioni non è riuscita!"));
                }              
            }
            catch (Exception ex)
            {
                Error($@"K1ManagedReboot", ex);
            }
        }

        private async Task BootstrapSignal(int thread)
        {            
            try
            {
                Log($@"Signal received. Thread {thread}, Stage {Stage}, Token ? {ayp?.IsCancellationRequested}");

                ayr=true;
                ayq=0;
                Thread.Sleep(5000);
                while(ayr && ayp?.IsCancellationRequested==false && Stage != e_SessionStage.FatalBlockingError)
                {                                                                
                    await Task.Delay(4000,ayp.Token);

                    if (ayr && ayp?.IsCancellationRequested==false)
                    {
                        if (ayk.VCom!=null && (AnaSrv.IsAlive == false && 
                                  (Stage == e_SessionStage.BootStrap || Stage == e_SessionStage.Print) == false))
                        {
                            Warn($@"[{Stage}-{ayk.VCom?.Status}-{AnaSrv?.IsAlive}]");

                            ayq++;
                            if (ayq>=50)
                            {
                                Error($@"[{ayq}] CapriTCP error! Forced bootstrap failed");
                                Stage = e_SessionStage.FatalBlockingError;
                                continue;
                            }

                            Error($@"[{ayq}] CapriTCP error! Forced bootstrap failed→{Stage}");

                            AnaSrv?.Stop($@"{nameof(SessionService)}.{nameof(BootstrapSignal)}");
                            await Task.Delay(500);

                            var (j, k) = await Bootstrap(ayw, false, true).ConfigureAwait(false);
                            if (j && k)
                            {
                                Log($@"[{ayq}] Forced bootstrap success! Reset counter");
                                ayq=0;
                            }
                            else
                            {
                                Warn($@"[{ayq}] Forced bootstrap failed! Counter");
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                Log($@"Signal terminated. Stage {Stage}, Token ? {ayp?.IsCancellationRequested}, Cycle {ayr}");
            }
            catch (Exception ex)
            {
                Error($@"BootstrapSignal", ex);
            }
            finally
            {
                if(ayr==true) ayr=false;
            }
        }

        private async Task<bool> K1ScontrinoChanged(Headers h)
        { 
            try
            {
                return await AnaSrv.AnaScontrinoHeadersSet(h,ayp.Token);

            }
            catch (Exception ex)
            {
                Error($@"K1ScontrinoChanged", ex);
            }

            return false;
        }
    }
}
