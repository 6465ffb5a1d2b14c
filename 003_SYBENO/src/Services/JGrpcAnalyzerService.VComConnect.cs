/*
 * Sets up the gRPC connection and initializes the device side. ConnectCore opens the control link
 * and runs the autozero call on the current vcom. It then replaces vcom with a new VComGrpc on the
 * data URL and runs three steps on it in order: delete all stored analyses, write back the measure
 * and report lists, then write back the external configuration and the current operator. Each step
 * catches its own exceptions and returns a bool, so one failure does not stop the later steps, and
 * ConnectCore folds their results into Error. The remaining methods are single device reads.
 */
using AASW08_Lib.Core.Data.Analyzer;
using EVVARIO.Services;
using SYBENO.Interfaces;
using Acl.Broker;
using Acl.Connection;
using Acl.Functions.Broadcast;
using Acl.Functions.Functional;
using Acl.Messages;
using Acl.Messages.Analyzer;
using Acl.Messages.Device;
using Acl.Messages.Measure;
using Acl.Messages.Parameter;
using Acl.Messages.Print;
using Acl.Messages.Result;
using Acl.RuleEngine;
using Acl.RuleEngine.Workflows;
using Acl.Utils.Common;
using Acl.Utils.Common.Container;
using Acl.Utils.Common.Extensions;
using Acl.Utils.Common.Messaging;
using Acl.Utils.Common.Storages.Files.Configuration;
using Acl.Utils.Common.Storages.Objects;
using Acl.Utils.Measure;
using SW.Log.W10;
using SW.MvvmCross.ViewModels;
using MITEVEX.Utility.Core;
using mitevex.j1grpc;
using Sw.J1Comm.UpperInterface.ProtocolVersion3;
using Sw.Vom.DataClasses.Engine.Data.Commands.Requests;
using Sw.Vom.DataClasses.Engine.Data.Commands.Responses;
using Sw.Vom.HAL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Google.Protobuf;
using Grpc.Core;

using AS08 = AASW08_Lib.Core.Data.Analyzer;

namespace SYBENO.Services
{
    public sealed partial class JGrpcAnalyzerService : JAnalyzerService
    {
        public override void Stop(string caller)
        {
            try
            {
                // A null vcom is skipped. Exceptions from ConnectStop are logged here and not
                // rethrown.
                AS_I(caller + AS08.Strings.ServiceStop, Strings.TAG);
                this.vcom?.ConnectStop();
            }
            catch (Exception ex)
            {
                AS_E(Strings.Service, ex, Strings.TAG);
            }
        }


        private async Task<bool> fVcomSetAction_Connect_Ble()
        {
            try
            {
                // This runs on whichever vcom is current. In ConnectCore that is before the
                // data-URL client is created.
                var ret=await this.vcom.AnaClient.DiluitionCalibAutozeroAsync(new Google.Protobuf.WellKnownTypes.Empty());
                AS_D(AS08.Strings.AgDiluitionStat, Strings.TAG);
                return true;
            }
            catch (Exception ex)
            {
                AS_E(AS08.Strings.ConnectionBle, ex, Strings.TAG);
                return false;
            }
        }
        private async Task<bool> fVcomSetAction_Connect_Request_MeasuredItem_ref()
        {
            try
            {
                // This deletes all analyses stored on the device, and it does so on every
                // ConnectCore run.
                var ret = await this.vcom.AnaClient.AnalysisDeleteAllAsync(new Google.Protobuf.WellKnownTypes.Empty());
                AS_I(AS08.Strings.ViewModelAddCode, Strings.TAG);
                return true;
            }
            catch (Exception ex)
            {
                AS_E(Strings.Service_Lanc, ex, Strings.TAG);
                return false;
            }
        }
        
        private async Task<bool> fVomSetAction_MeasuredItem_Set_Ref()
        {
            try
            {
                // This sends the lists exactly as held in the fields and logs the returned count
                // against the sent count.
                var r0 = await vcom.AnaClient.AnalysisMeasureListSetAsync(this._MeasuresListAvailable);
                AS_D($"{r0?.List?.Count}/{_MeasuresListAvailable?.List?.Count}", Strings.TAG);

                var resultPrnt = await vcom.PrintClient.PrintMeasureListSetAsync(this._ReportsListAvailable);
                return true;
            }
            catch (Exception ex)
            {
                AS_E($"??", ex, Strings.TAG);
                return false;
            }
        }


        private async Task<bool> fVcomSetAction_Operator_Set_Current()
        {
            try
            {
                // The external configuration is written before the operator.
                var resultExt =await vcom.AnaClient.ExternalConfigSetAsync(this._configExt);
                AS_I(AS08.Strings.PrinterPulseConversion, Strings.TAG);
                var op = OperatorGet(OperatorCurrentIndex);
                // If OperatorCurrentIndex does not resolve to an operator, only a warning is
                // logged and the step still returns true.
                if (op != null)
                {
                    // The current operator is sent with OperatorSelected set. The log shows the
                    // first entry marked selected in the returned state.
                    var os = new OperatorElementState() { OperatorId = op.Id, OperatorName = op.Name, OperatorSelected = true };
                    var state = await vcom.DbClient.OperatorCurrentSetAsync(os);
                    AS_D(string.Format(AS08.Strings.DeviceLine, state?.List?.FirstOrDefault(x => x.OperatorSelected == true)), Strings.TAG);
                }
                else
                    AS_W(string.Format("{0} / {1}", OperatorCurrentIndex, _operators?.List?.Count), Strings.TAG);
                return true;
            }
            catch (Exception ex)
            {
                AS_E($"??", ex, Strings.TAG);
                return false;
            }
        }

        private async Task<bool> ConnectCore()
        {
            try
            {
                ConnectStart(Strings.GrpcControlUrl);
                bool ok = await this.fVcomSetAction_Connect_Ble();

                // From this line on, the following steps and any other code using vcom talk to the
                // data URL.
                vcom = new VComGrpc(Strings.GrpcDataUrl);
                // The compound &= evaluates its right side even when ok is already false, so every
                // step runs and any single failure makes the total false.
                ok &= await this.fVcomSetAction_Connect_Request_MeasuredItem_ref();

                ok &= await this.fVomSetAction_MeasuredItem_Set_Ref();

                ok &= await this.fVcomSetAction_Operator_Set_Current();

                AS_I(Strings.DataLink, Strings.TAG);
                // Error is cleared on success. On an exception it holds the error text and
                // ex.Message joined by '|'.
                Error = ok ? null : Strings.InformationObject_Error;
                return ok;
            }
            catch(Exception ex)
            {
                AS_E(Strings.DataLink_Proc, ex, Strings.TAG);
                Error = string.Format("{0}|{1}", Strings.InformationObject_Error, ex.Message);
                return false;
                
            }

        }

        private async Task< Clienti> fVcomDeviceGetversion()
        {
            // The request is an empty Clienti message.
            return await vcom.BaseClient.ClientGetAsync(new Clienti());

        }

        private async Task<bool> fVomSetAction_Parameter_Get()
        {
            try
            {
                // The reply is discarded, so the result only reports whether the call succeeded.
                var td = await vcom.AnaClient.DataOfTheDeviceGetAsync(new Google.Protobuf.WellKnownTypes.Empty());
                return true;
            }
            catch (Exception ex)
            {
                AS_E($"fVomSetAction_Parameter_Get", ex, Strings.TAG);
                return false;
            }

        }

        private async Task<SdkSysInfo> fVomTesto7()
        {
            var sdk = await vcom.BaseClient.SdkSysInfoGetAsync(new Google.Protobuf.WellKnownTypes.Empty());
            return sdk;
        }

        private async Task<(bool, byte, byte, byte, byte)> fVcomSetAction_Request_Status()
        {
            return default((bool, byte, byte, byte, byte));
        }
    }
}
