/*
 * Handles the end of a J1 channel in one of two ways. It either treats the end as a failure that
 * stops the analysis and publishes an error, or as a normal stop that returns the session to idle
 * or winds it up. The file also holds a fuel check against the extended configuration and two
 * tagged wrappers of AS_E.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Utils;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Models.J1;
using MvvmCross.Plugin.Messenger;
using MITEVEX.Lang.Core;
using mitevex.j1grpc;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;
using System;

namespace EVVARIO.Services
{
    public abstract partial class JAnalyzerService : AnalyzerService
    {

        private void ChannelStopped(MessageErrors msg, string MessageReasonStop, bool PartialExport, bool GoIdle)
        {
            try
            {
                // A null reason becomes empty so the calls below always get a string.
                if (MessageReasonStop == null) { MessageReasonStop = ""; }
                AS_I(MessageReasonStop, LanguageManager.Instance[61301, false]);
                // Without GoIdle the stop is handled as a failure: progress is hidden and, unless
                // the session is already powered off, the analysis is stopped and an error is
                // published.
                if (!GoIdle)
                {
                    Messenger.Publish(new MessageProgress(this, e_ProgressType.Hide, 0, "", "Stopping analysis"));
                    if (SessionSrv.Stage != e_SessionStage.PowerOff)
                    {
                        Stop("Analysis stopped");
                        // A stop during bootstrap powers the session off and replaces any given
                        // error with the bootstrap one. Otherwise a given msg is published
                        // unchanged and leaves the stage as it is; only a missing msg is replaced
                        // by a generic error, with the stage set to Idle.
                        if (LibComm?.Status == e_VComStatus.BootStrap)
                        {
                            SessionSrv.Stage = e_SessionStage.PowerOff;
                            msg = new MessageErrors(this, MessageErrors.e_ErrorStage.BootstrapFailed, MessageErrors.e_ErrorLevel.Error, 3173);
                        }
                        else if ( msg == null)
                        {
                            SessionSrv.Stage = e_SessionStage.Idle;
                            msg = new MessageErrors(this, MessageErrors.e_ErrorStage.BootstrapFailed, MessageErrors.e_ErrorLevel.Error, 61);
                        }
                        Messenger.Publish<MessageErrors>(msg);
                    }
                    return;
                }
                Messenger.Publish(new MessageProgress(this, e_ProgressType.Hide, 100, "", "Stop Analyzer"));
                // A partial export only drops the session back to Idle. A full stop downloads all
                // fuels on Windows, and on other platforms disconnects the device and publishes a
                // saved-preferences message.
                if (PartialExport)
                {
                    SessionSrv.Stage = e_SessionStage.Idle;
                }
                else
                {
                    switch (RuntimePlatform)
                    {
                        case e_RuntimePlatform.Windows:
                            AS_I(LanguageManager.Instance[59281, false], LanguageManager.Instance[61301, false]);
                            SessionSrv.DownloadAllFuels(4);
                            break;
                        default:
                            SessionSrv.DisconnectDevice("Stop analyzer");
                            Messenger.Publish(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Saved, LanguageManager.Instance[61301, false]));
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the steps above are caught here and not rethrown, so the caller
                // carries on.
                AS_E($"CSL: ChannelStopped exception [{MessageReasonStop},{PartialExport},{GoIdle}]", ex, LanguageManager.Instance[61301, false]);
            }
        }

        /// <summary>
        /// True when the fuel's number equals the fuel held in _configExt.
        /// </summary>
        private Boolean isTInformed(FuelLib fl)
        {
            return fl.Number == _configExt.Fuel;
        }


        #region Utility

        private void AS_J1Exchange(string msg)
        {
            AS_E(msg, null, "J1EXCHANGE");
        }

        private void J1Exchange(string msg)
        {
            AS_E(msg, null, "J1COMM");
        }

        #endregion
    }
}
