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
        public async Task<int> UpdateConnectionLayer(string startup, string portName)
        {
            Trace.WriteLine(startup + $"Detect layer for port {portName}", "EVVARIO");

            var vcomLayer = LayerUtility.Detect(portName);
            var ret = await AnaSrv?.AnaService?.ConnectAsync(vcomLayer, _cancelAllTaskSource, this);

            if(AnaSrv.IsConnected)
                AnaSrv.AnaService.VCom.OnWilLoseConnection += VCom_OnWilLoseConnection;
            
            Trace.WriteLine(string.Format("{0} Connection result : {1} {2}", startup, AnaSrv?.AnaService?.VCom?.Layer,
                ret), "EVVARIO");

            return ret;
        }
        #region Analyzer Configuration

        public async Task<bool> SaveConfiguration(K2Configuration0 config00)
        {
            try
            {
                Trace.WriteLine("Saving configuration0", "EVVARIO");
                MessageService.Publish(new MessageSettingsSaving(this));
                var request = Request.NewAsync(
                    CommandConstants.K026WriteConfiguration(
                    CommunicationEnums.e_CommandPrivilege.eK_PRIV_FULL, config00.ToRawByte(), 1));
                request.CRCAddon = GetAddOnCrcs();
                var addResult = await AnaSrv.AddRequestAsync(request, AnaSrv.AnaService.ct.Token);
                if (addResult)
                    AnalyzerDataProvider.AnalyzerData.Configuration0 = config00;
                else
                {
                    Trace.TraceWarning("Error saving configuration0");
                    MessageService.Publish(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Error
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
                MessageService.Publish(new MessageSettingsSaving(this, EVVARIO.Functions.MessageSettingsSaving.e_Page.Configuration));
                var request = Request.NewAsync(
                    CommandConstants.K026WriteConfiguration(
                                                            CommunicationEnums.e_CommandPrivilege.eK_PRIV_USER
                                                          , config2x.ToRawByte()
                                                          , 3));
                request.CRCAddon = GetAddOnConfigCrcs(); 

                var addResult = await AnaSrv.AddRequestAsync(request, AnaSrv.AnaService.ct.Token);
                if (addResult)
                {
                    AnalyzerDataProvider.AnalyzerData.Configuration2 = config2x;
                    if (infoService != null)
                    {
                        Trace.WriteLine("Restarting InfoService", "EVVARIO");
                        AnaSrv.StartUpdateInfoService(infoService, OnK2SessionCompleted, GetAddOnCrcs());
                    }
                }
                else
                {
                    Trace.TraceWarning("Error saving Configuration2");
                    MessageService.Publish(new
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

                var backup = await AnaSrv.AnaOperatorsSet(operators, AnaSrv.AnaService.ct.Token);
                if (backup)
                {
                    return await AnaSrv.AnaOperators(AnaSrv.AnaService.ct.Token);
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
                                       , byte pa = 255) // 255 selet current pattern always
        {
            bool bRet = false;
            try
            {
                Trace.WriteLine($"Update Fuel {fuel.Number} - {fuel.Name}", "EVVARIO");

                var result = await AnaSrv.FuelSet(fuel, AnaSrv.AnaService.ct.Token);
                if (result != null)
                {
                    if (pa == 255)
                        result.Pattern = 255;

                    Trace.WriteLine($"Update Fuel {result.Number} - {result.Name} - {result.Pattern} - Display: ", "EVVARIO");

                    bRet = await AnaSrv.FuelUpdateUser(result);
                }
                if (bRet)
                {
                    Trace.WriteLine($"Update Fuel {fuel.Number} - {fuel.Name}", "EVVARIO");
                    MessageService.Publish(new MessagePrefsChanged(this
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
