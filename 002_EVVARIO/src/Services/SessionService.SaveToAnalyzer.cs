/*
 * Writes settings from the app to the connected analyzer: the connection layer, two configuration
 * blocks, the operator list and fuel definitions. Each configuration save builds a K026 write
 * request with a privilege and block number and attaches the add-on CRCs. It then queues the
 * request on LibComm with the analysis token and copies the object into the AnalyzerDataProvider
 * cache only on success. Failures publish a MessagePrefsChanged error. Every save method catches
 * exceptions, traces them and returns false.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Timers;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K2.Data.Analyzer;
using static AASW08_Lib.Core.LibSessionManager;
using EVVARIO.Functions;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using MITEVEX.Lang.Core;
using MITEVEX.VCom;

namespace EVVARIO.Services
{
    /// <summary>
    ///     High level class for a session with an analyzer
    /// </summary>
    public sealed partial class SessionService : ISessionService
    {
        /// <summary>
        /// The layer is derived from the port name alone; the factory's result is returned
        /// unchanged to the caller.
        /// </summary>
        public async Task<int> UpdateConnectionLayer(string caller, string portName)
        {
            Trace.WriteLine(caller + $"Detect layer for port {portName}", "EVVARIO");

            var vcomLayer = LayerUtility.Detect(portName);
            var ret = await _vcomService.AnalyzerServiceFactory(vcomLayer, _vcomFactory, this);

            // The StatusChanged handler is attached only when the new analyzer service reports
            // itself alive.
            if(AnaSrv.IsAlive)
                _vcomService.VCom.StatusChanged += VCom_OnWilLoseConnection;
            
            Trace.WriteLine(string.Format("{0} Connection result : {1} {2}", caller, _vcomService.VCom?.Layer,
                ret), "EVVARIO");

            return ret;
        }
        #region Analyzer Configuration

        public async Task<bool> SaveConfiguration(K2Configuration0 config00)
        {
            try
            {
                Trace.WriteLine("Saving configuration0", "EVVARIO");
                _messenger.Publish(new MessageSettingsSaving(this));
                // Block number 1 is written with MANUF privilege.
                var request = Request.NewAsync(
                    CommandConstants.K026WriteConfiguration(
                    CommunicationEnums.e_CommandPrivilege.MANUF, config00.ToRawByte(), 1));
                request.CRCAddon = GetAddOnCrcs();
                var addResult = await AnaSrv.LibComm.AddRequestAsync(request, _analysisCts.Token);
                // The cache is updated only after the analyzer accepts the write, so it never
                // holds an unsaved configuration.
                if (addResult)
                    AnalyzerDataProvider.AnalyzerData.Configuration0 = config00;
                else
                {
                    Trace.TraceWarning("Error saving configuration0");
                    _messenger.Publish(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Error
                        , "Save configuration0 error"));
                }

                return addResult;
            }
            catch (Exception ex)
            {
                Trace.TraceError($"{ex} SaveConfiguration");
                return false;
            }
        }


        public async Task<bool> SaveConfiguration(Configuration02 config2x, InfoService infoService)
        {
            try
            {
                Trace.WriteLine("Saving configuration2", "EVVARIO");
                _messenger.Publish(new MessageSettingsSaving(this, EVVARIO.Functions.MessageSettingsSaving.e_Page.Configuration));
                // Block number 3 is written with OPERATOR privilege.
                var request = Request.NewAsync(
                    CommandConstants.K026WriteConfiguration(
                                                            CommunicationEnums.e_CommandPrivilege.OPERATOR
                                                          , config2x.ToRawByte()
                                                          , 3));
                request.CRCAddon = GetAddOnCrcs(); 

                var addResult = await AnaSrv.LibComm.AddRequestAsync(request, _analysisCts.Token);
                if (addResult)
                {
                    AnalyzerDataProvider.AnalyzerData.Configuration2 = config2x;
                    if (infoService != null)
                    {
                        Trace.WriteLine("Restarting InfoService", "EVVARIO");
                        // The info service restarts with newly computed add-on CRCs, matching the
                        // configuration just written.
                        AnaSrv.KxSession.StartUpdateInfoService(infoService, UpdatePreferenceCallback1_EXTRA, GetAddOnCrcs());
                    }
                }
                else
                {
                    Trace.TraceWarning("Error saving Configuration2");
                    _messenger.Publish(new
                        MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Error, "Error saving configuration2"));
                }

                return addResult;
            }
            catch (Exception ex)
            {
                Trace.TraceError($"{ex} SaveConfiguration");
                return false;
            }
        }


        public async Task<bool> SaveOperators(ObservableCollection<Operator> operators)
        {
            try
            {
                Trace.WriteLine("Saving Operators", "EVVARIO");

                // After a successful set, the operators are read back from the analyzer and that
                // read decides the result; a failed set returns false and keeps the local list.
                var backup = await AnaSrv.AnaOperatorsSet(operators, _analysisCts.Token);
                if (backup)
                {
                    return await AnaSrv.AnaOperators(_analysisCts.Token);
                }
                else
                    Trace.TraceWarning("Can't save Operators... using local version");
                return false;
            }
            catch (Exception ex)
            {
                Trace.TraceError($"{ex} SaveOperators");
                return false;
            }
        }
        #endregion Analyzer Configuration

        #region Fuel

        public async Task<bool> SaveFuel(FuelLib fuel
                                       , byte pattern = 255) // 255 selet current pattern always
        {
            bool bRet = false;
            try
            {
                Trace.WriteLine($"Update Fuel {fuel.Number} - {fuel.Name}", "EVVARIO");

                var result = await AnaSrv.FuelSet(fuel, _analysisCts.Token);
                // A null result from FuelSet skips the user update, so bRet stays false.
                if (result != null)
                {
                    // Only 255 overrides the pattern; any other value leaves the pattern returned
                    // by FuelSet unchanged.
                    if (pattern == 255)
                        result.Pattern = 255;

                    Trace.WriteLine($"Update Fuel {result.Number} - {result.Name} - {result.Pattern} - Display: ", "EVVARIO");

                    bRet = await AnaSrv.FuelUpdateUser(result);
                }
                // The FuelUpdated message is published only when both FuelSet and FuelUpdateUser
                // succeeded.
                if (bRet)
                {
                    Trace.WriteLine($"Update Fuel {fuel.Number} - {fuel.Name}", "EVVARIO");
                    _messenger.Publish(new MessagePrefsChanged(this
                                                                 , MessagePrefsChanged.e_PrefStatus.FuelUpdated
                                                                 , "Confirm fuel changes"));
                }
                else
                {
                    Trace.WriteLine($"Confirm fuel {fuel.Number} - {fuel.Name} failed:", "EVVARIO");
                }

                return bRet;
            }
            catch (Exception e)
            {
                Trace.TraceError($"{e} Confirm fuel changes");
                return false;
            }
        }
        #endregion Fuel
    }

    
}
