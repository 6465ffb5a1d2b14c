/*
 * Runs the current-result print that PrintCurrentStart queues on a background task. It asks the
 * analyzer to print and, for some BLE printers, waits for the analyzer to come back. It then maps
 * the print status to a translated message and a bool. Progress is published at 25, 41 and finally
 * 100. The finally block restarts pinging through Prepare on every path, including after
 * exceptions.
 */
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
        /// <summary>
        /// Shorthand for the same _messenger used elsewhere in the class.
        /// </summary>
        private MvvmCross.Plugin.Messenger.IMvxMessenger Messenger => _messenger;

        private async Task<bool> PrintCurrent(CommandConstants.e_PrintTicket ticket)
        {
            try
            {
                Messenger.Publish(new MessageTranslation(this, LanguageManager.Instance[3203]));
                Messenger.Publish(new MessageProgressPrinting(this, 25));
                // The status is checked only after the reconnection step below, so the link is
                // restored before any failure is reported.
                var status = await AnaSrv.AnaPrintCurrent(ticket, _analysisCts.Token).ConfigureAwait(false);
                Messenger.Publish(new MessageProgressPrinting(this, 41));
                LogInfo($"AnaPrintCurrent = {status}", nameof(SessionService));
                
                var performed = true;
                // Bootstrap runs only for a BLE printer on a layer other than J1939 or Integra; in
                // every other case performed stays true.
                if (AnaSrv.PrinterIsBle &&  AnaSrv.LibComm.Layer != e_VComLayer.J1939 && AnaSrv.LibComm.Layer != e_VComLayer.Integra) 
                    performed = await Bootstrap(null, null, null).ConfigureAwait(false); // waits for the analyzer back from its printer
                
                if (performed)
                {
                    if (status == CommandConstants.e_PrintStatus.NoServiceInPrinter)
                    {
                        Messenger.Publish(new MessageTranslation(this, LanguageManager.Instance[3182]));
                        return false;
                    }

                    if (status == CommandConstants.e_PrintStatus.PinterError)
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
                // Reached only when Bootstrap returned false.
                LogError("Can't print current, no valid confirmation received", null, nameof(SessionService));
                Messenger.Publish(new MessageTranslation(this, LanguageManager.Instance[3165]));
                return false;
            }
            catch (Exception e)
            {
                LogError("PrintCurrent failed", e, nameof(SessionService));
                Messenger.Publish(new MessageTranslation(this, LanguageManager.Instance[3165]));
                return false;
            }
            finally
            {
                Messenger.Publish(new MessageProgressPrinting(this, 100));
                // The returned task is discarded, so exceptions from Prepare are not observed
                // here.
                _ = Prepare(); // the print is over: the session pings the analyzer again
            }
        }
    }
}
