using System;
using System.Threading.Tasks;
using AASW08_Lib;
using AASW08_Lib.Core.Communication;
using ApiService;
using EVVARIO.Functions;
using EVVARIO.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using MITEVEX.Lang.Core;
using MITEVEX.Utility;
using MITEVEX.VCom;

namespace EVVARIO.Services
{
    public sealed partial class SessionService : ISessionService
    {
        private async Task<bool> PrintCurrent(uint customerId)
        {
            try
            {
                Messenger.Publish(new MessageTranslation(this, LanguageManager.Instance[3203]));
                Messenger.Publish(new MessageProgressPrinting(this, 25));
                var status = await AnaSrv.AnaPrintCurrent(customerId, CancellationTokenSrc.Token).ConfigureAwait(false);
                Messenger.Publish(new MessageProgressPrinting(this, 41));
                LogInfo($"AnaPrintCurrent = {status}", nameof(SessionService));
                
                var performed = true;
                if (AnaSrv.PrinterIsBle &&  AnaSrv.h.Layer != e_VComLayer.J1939 && AnaSrv.h.Layer != e_VComLayer.Integra) 
                    performed = await CheckPrinter().ConfigureAwait(false);
                
                if (performed)
                {
                    if (status == CommandConstants.e_PrintStatus.PrinterBusy)
                    {
                        Messenger.Publish(new MessageTranslation(this, LanguageManager.Instance[3182]));
                        return false;
                    }

                    if (status == CommandConstants.e_PrintStatus.PrintFailed)
                    {
                        Messenger.Publish(new MessageTranslation(this, LanguageManager.Instance[3165]));
                        return false;
                    }
                    
                    if (AnaSrv.PrinterIsBle)
                        LogInfo("PrintCurrent-Command was sent!", nameof(SessionService));
                    else
                        LogInfo("PrintCurrent-Command was confirmed!", nameof(SessionService));
                    
                    return true;
                }
                LogEx("Can't print current, no valid confirmation received", null, nameof(SessionService));
                Messenger.Publish(new MessageTranslation(this, LanguageManager.Instance[3165]));
                return false;
            }
            catch (Exception e)
            {
                LogEx("PrintCurrent failed", e, nameof(SessionService));
                Messenger.Publish(new MessageTranslation(this, LanguageManager.Instance[3165]));
                return false;
            }
            finally
            {
                Messenger.Publish(new MessageProgressPrinting(this, 100));
                DisconnectAnalyzer(nameof(SessionService));
            }
        }
    }
}
