/*
 * Exposes the analyzer's database records (clients, sites, interventions, analyses and fuels) plus
 * version, infoservice, datalogger and stop calls, most of them sent through h. The record methods
 * share one path: a Create/Get/Update helper builds a JRemoteRequest, Va0Talker.SendJ1Request
 * sends it, and IsFailed checks the reply. The bytes of the first response's ResponseUnwrap are
 * then parsed into the matching protobuf type. Most of these methods catch every exception, pass
 * it to AS_E and return null, so callers must test for null. AnaJ1ClienteCreate, AnaJ1SitoUpdate
 * and AnaJ1InterventoUpdate have no catch and let their exceptions reach the caller. The backup
 * operations report FunctionNotAvailable without sending anything.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Communication.J1;
using AASW08_Lib.Core.Data;
using AASW08_Lib.Core.Data.Analyzer;
using EVVARIO.Models;
using Google.Protobuf;
using Grpc.Core;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using mitevex.j1grpc;
using MITEVEX.BLE.Core;
using MITEVEX.J1Comm;
using MITEVEX.VCom;
using MITEVEX.VComOverBle;
using static System.String;

using Analysis = mitevex.j1grpc.Analysis;
using Fuel = mitevex.j1grpc.Fuel;

namespace EVVARIO.Services
{
    public sealed partial class JBleAnalyzerService : JAnalyzerService
    {
        /// <summary>
        /// Creates a client and requires the reply to carry an id. If h is not a Va0Talker, the ?.
        /// yields a null task and awaiting it throws NullReferenceException. This method has no
        /// catch, so that exception and every check below reach the caller, each message formatted
        /// with the client's Nome.
        /// </summary>
        public override async Task<Cliente> AnaJ1ClienteCreate(Cliente c, CancellationToken cancelToken)
        {
            var j1Response = await (h as Va0Talker)?.SendJ1Request(this.CreateClienteRequest(c) as JRemoteRequest, cancelToken);
            if (j1Response == null)
                throw new Exception(Format(Localization.ErrService_j1Response_Null, c.Nome));

            // j1Response is cast to Request only for this check. A reply that is not a Request
            // makes the cast null, and IsFailed treats null as failed.
            if (this.IsFailed(j1Response as Request))
                throw new Exception(Format(Localization.ErrService_j1Response_Error, j1Response?.DumpRequest(), c.Nome, j1Response?.GetCmdResponseError()));

            // The content is read through JClienteResponse. A reply of another type yields null
            // and raises the same null-response error.
            var resp = (j1Response as JClienteResponse)?.Content();
            if (resp == null)
                throw new Exception(Format(Localization.ErrService_j1Response_Null, c.Nome));

            // HasId separates an absent id from a zero one, so a reply without the id field is
            // rejected even though it parsed.
            if (!resp.ClienteFields.HasId)
                throw new Exception(Format(Localization.ErrService_j1Response_ClienteId_Null, c.Nome));

            return resp;
        }

        /// <summary>
        /// Fetches one site by id. Any failure, including the checks thrown below, ends in AS_E and
        /// a null result rather than an exception.
        /// </summary>
        public override async Task<Sito> AnaJ1SitoGet(uint id, CancellationToken cancelToken)
        {
            try
            {
                var response = await (h as Va0Talker)?.SendJ1Request(this.CreateSitoGetRequest(id) as JRemoteRequest, cancelToken) as Request;
                if (response == null)
                    throw new Exception(Format(Localization.ErrService_j1Response_Null, id));

                if (this.IsFailed(response))
                    throw new Exception(Format(Localization.ErrService_j1Response_Error, response.DumpRequest(), id, response.GetCmdResponseError()));

                // Only the first response is read. An empty Responses list would throw here and
                // end in the catch with null.
                var respJ1 = Sito.Parser.ParseFrom(response.Responses[0].ResponseUnwrap);
                if (respJ1 == null)
                    throw new Exception(Format(Localization.ErrService_j1Response_Null, id));

                return respJ1;
            }
            catch (Exception e)
            {
                AS_E(Localization.ErrService_get_Site, e);
                return null;
            }
        }

        /// <summary>
        /// Follows the same path as AnaJ1SitoGet but has no catch. A null reply, a failed reply or
        /// a parse error reaches the caller as an exception, with the site id in each message.
        /// </summary>
        public override async Task<Sito> AnaJ1SitoUpdate(Sito s, CancellationToken cancelToken)
        {
            var j1Response = await (h as Va0Talker)?.SendJ1Request(this.CreateSitoUpdateRequest(s) as JRemoteRequest, cancelToken) as Request;
            if (j1Response == null)
                throw new Exception(Format(Localization.ErrService_j1Response_Null, s.SitoFields.Id));

            if (this.IsFailed(j1Response))
                throw new Exception(Format(Localization.ErrService_j1Response_Error, j1Response.DumpRequest(), s.SitoFields.Id, j1Response.GetCmdResponseError()));

            return Sito.Parser.ParseFrom(j1Response.Responses[0].ResponseUnwrap);
        }

        /// <summary>
        /// Inserts a site and returns the record parsed from the reply, not the argument. Errors
        /// give null after AS_E.
        /// </summary>
        public override async Task<Sito> AnaJ1SitoCreate(Sito s, CancellationToken cancelToken)
        {
            try
            {
                var response = await (h as Va0Talker)?.SendJ1Request(this.CreateSitoInsertRequest(s) as JRemoteRequest, cancelToken) as Request;
                if (response == null)
                    throw new Exception(Format(Localization.ErrService_j1Response_Null, s.SitoFields.Id));

                if (this.IsFailed(response))
                    throw new Exception(Format(Localization.ErrService_j1Response_Error, response.DumpRequest(), s.SitoFields.Id, response.GetCmdResponseError()));

                var respJ1 = Sito.Parser.ParseFrom(response.Responses[0].ResponseUnwrap);
                if (respJ1 == null)
                    throw new Exception(Format(Localization.ErrService_j1Response_Null, s.SitoFields.Id));

                return respJ1;
            }
            catch (Exception e)
            {
                AS_E(Localization.ErrService_create_Site, e);
                return null;
            }
        }

        /// <summary>
        /// Returns the intervention parsed from the first response. Failures, including a failed
        /// reply, go to AS_E and give null.
        /// </summary>
        public override async Task<Intervento> AnaJ1InterventoGet(uint id, CancellationToken cancelToken)
        {
            try
            {
                var j1Response = await (h as Va0Talker)?.SendJ1Request(this.CreateInterventoGetRequest(id) as JRemoteRequest, cancelToken) as Request;
                if (j1Response == null)
                    throw new Exception(Format(Localization.ErrService_j1Response_Null, id));

                if (this.IsFailed(j1Response))
                    throw new Exception(Format(Localization.ErrService_j1Response_Error, j1Response.DumpRequest(), id, j1Response.GetCmdResponseError()));

                return Intervento.Parser.ParseFrom(j1Response.Responses[0].ResponseUnwrap);
            }
            catch (Exception e)
            {
                AS_E(Localization.ErrService_get_Intervento, e);
                return null;
            }
        }

        /// <summary>
        /// Has no catch, so unlike the create and get variants it throws on a null or failed reply.
        /// The intervention id appears in each message.
        /// </summary>
        public override async Task<Intervento> AnaJ1InterventoUpdate(Intervento i, CancellationToken cancelToken)
        {
            var response = await (h as Va0Talker)?.SendJ1Request(this.CreateInterventoUpdateRequest(i) as JRemoteRequest, cancelToken) as Request;
            if (response == null)
                throw new Exception(Format(Localization.ErrService_j1Response_Null, i.InterventoFields.Id));

            if (this.IsFailed(response))
                throw new Exception(Format(Localization.ErrService_j1Response_Error, response.DumpRequest(), i.InterventoFields.Id, response.GetCmdResponseError()));

            return Intervento.Parser.ParseFrom(response.Responses[0].ResponseUnwrap);
        }

        /// <summary>
        /// Inserts an intervention and returns the record parsed from the reply. Any exception
        /// becomes null after AS_E.
        /// </summary>
        public override async Task<Intervento> AnaJ1InterventoCreate(Intervento i, CancellationToken cancelToken)
        {
            try
            {
                var response = await (h as Va0Talker)?.SendJ1Request(this.CreateInterventoInsertRequest(i) as JRemoteRequest, cancelToken) as Request;
                if (response == null)
                    throw new Exception(Format(Localization.ErrService_j1Response_Null, i.InterventoFields.Id));

                if (this.IsFailed(response))
                    throw new Exception(Format(Localization.ErrService_j1Response_Error, response.DumpRequest(), i.InterventoFields.Id, response.GetCmdResponseError()));

                var respJ1 = Intervento.Parser.ParseFrom(response.Responses[0].ResponseUnwrap);
                if (respJ1 == null)
                    throw new Exception(Format(Localization.ErrService_j1Response_Null, i.InterventoFields.Id));

                return respJ1;
            }
            catch (Exception e)
            {
                AS_E(Localization.ErrService_create_Intervento, e);
                return null;
            }
        }

        /// <summary>
        /// Downloads all analyses of one intervention as a single Analyses message. This method
        /// does not use IsFailed; instead the reply must hold exactly one response, so zero or
        /// several responses are rejected with the error message.
        /// </summary>
        public override async Task<Analyses> AnaJ1DownloadAnalisi(uint interventoId, Action<int> progressDelegate, CancellationToken cancelToken)
        {
            try
            {
                var j1Response = await (h as Va0Talker)?.SendJ1Request(this.CreateInterventoDownload(interventoId) as JRemoteRequest, cancelToken);
                if (j1Response is null)
                    throw new Exception(Format(Localization.ErrService_j1Response_Null, interventoId));

                // The reply from SendJ1Request may not be a Request. The as-cast then gives null,
                // which is rejected like a missing reply.
                var rx = j1Response as Request;

                if (rx is null)
                    throw new Exception(Format(Localization.ErrService_j1Response_Null, interventoId));

                if (rx.Responses.Count != 1)
                    throw new Exception(Format(Localization.ErrService_j1Response_Error, rx.DumpRequest(), interventoId, rx.GetCmdResponseError()));

                var res = Analyses.Parser.ParseFrom(rx.Responses[0].ResponseUnwrap);
                if (res is null)
                    throw new Exception(Localization.ErrService_j1Response_AnalisisContent_Null);

                return res;
            }
            catch (Exception e)
            {
                // The text passed to AS_E comes from e.AppBaseMessage(), not from a fixed
                // localized string as in the other methods.
                AS_E(e.AppBaseMessage(), e);
                return null;
            }
        }

        /// <summary>
        /// Creates an analysis and returns the record parsed from the reply. Here the argument's
        /// AnalysisFields.Id appears only in the error messages.
        /// </summary>
        public override async Task<Analysis> AnaJ1AnalysisCreate(Analysis a, CancellationToken cancelToken)
        {
            try
            {
                var response = await (h as Va0Talker)?.SendJ1Request(this.CreateAnalysisCreate(a) as JRemoteRequest, cancelToken) as Request;
                if (response is null)
                    throw new Exception(Format(Localization.ErrService_j1Response_Null, a.AnalysisFields.Id));

                if (this.IsFailed(response))
                    throw new Exception(Format(Localization.ErrService_j1Response_Error, response.DumpRequest(), a.AnalysisFields.Id, response.GetCmdResponseError()));

                var respJ1 = Analysis.Parser.ParseFrom(response.Responses[0].ResponseUnwrap);
                if (respJ1 is null)
                    throw new Exception(Format(Localization.ErrService_j1Response_Null, a.AnalysisFields.Id));

                return respJ1;
            }
            catch (Exception e)
            {
                AS_E(Localization.ErrService_create_Analysis, e);
                return null;
            }
        }

        /// <summary>
        /// Builds its request with CreateAnalisiUpdate; otherwise it makes the same checks as
        /// AnaJ1AnalysisCreate and returns null on error.
        /// </summary>
        public override async Task<Analysis> AnaJ1AnalysisUpdate(Analysis a, CancellationToken cancelToken)
        {
            try
            {
                var response = await (h as Va0Talker)?.SendJ1Request(this.CreateAnalisiUpdate(a) as JRemoteRequest, cancelToken) as Request;
                if (response is null)
                    throw new Exception(Format(Localization.ErrService_j1Response_Null, a.AnalysisFields.Id));

                if (this.IsFailed(response))
                    throw new Exception(Format(Localization.ErrService_j1Response_Error, response.DumpRequest(), a.AnalysisFields.Id, response.GetCmdResponseError()));

                var respJ1 = Analysis.Parser.ParseFrom(response.Responses[0].ResponseUnwrap);

                if (respJ1 is null)
                    throw new Exception(Format(Localization.ErrService_j1Response_Null, a.AnalysisFields.Id));

                return respJ1;
            }
            catch (Exception e)
            {
                AS_E(Localization.ErrService_update_Analysis, e);
                return null;
            }
        }

        /// <summary>
        /// Fuel create, update and delete share one shape. A null or failed reply throws inside the
        /// try, and the catch turns it into AS_E plus null, with a different localized message for
        /// each operation.
        /// </summary>
        public override async Task<Fuel> AnaJ1FuelCreate(Fuel f, CancellationToken cancelToken)
        {
            try
            {
                var response = await (h as Va0Talker)?.SendJ1Request(this.CreateFuelCreate(f) as JRemoteRequest, cancelToken) as Request;
                if (response is null)
                    throw new Exception(Format(Localization.ErrService_j1Response_Null, f.FuelFields.Id));

                if (this.IsFailed(response))
                    throw new Exception(Format(Localization.ErrService_j1Response_Error, response.DumpRequest(), f.FuelFields.Id, response.GetCmdResponseError()));

                var respJ1 = Fuel.Parser.ParseFrom(response.Responses[0].ResponseUnwrap);
                if (respJ1 is null)
                    throw new Exception(Format(Localization.ErrService_j1Response_Null, f.FuelFields.Id));

                return respJ1;
            }
            catch (Exception e)
            {
                AS_E(Localization.ErrService_create_Fuel, e);
                return null;
            }
        }

        public override async Task<Fuel> AnaJ1FuelUpdate(Fuel f, CancellationToken cancelToken)
        {
            try
            {
                var response = await (h as Va0Talker)?.SendJ1Request(this.CreateFuelUpdate(f) as JRemoteRequest, cancelToken) as Request;
                if (response is null)
                    throw new Exception(Format(Localization.ErrService_j1Response_Null, f.FuelFields.Id));

                if (this.IsFailed(response))
                    throw new Exception(Format(Localization.ErrService_j1Response_Error, response.DumpRequest(), f.FuelFields.Id, response.GetCmdResponseError()));

                var respJ1 = Fuel.Parser.ParseFrom(response.Responses[0].ResponseUnwrap);
                if (respJ1 is null)
                    throw new Exception(Format(Localization.ErrService_j1Response_Null, f.FuelFields.Id));

                return respJ1;
            }
            catch (Exception e)
            {
                AS_E(Localization.ErrService_update_Fuel, e);
                return null;
            }
        }

        /// <summary>
        /// Delete takes only the id, yet still parses the reply as a Fuel, and that Fuel is what it
        /// returns.
        /// </summary>
        public override async Task<Fuel> AnaJ1FuelDelete(uint id, CancellationToken cancelToken)
        {
            try
            {
                var response = await (h as Va0Talker)?.SendJ1Request(this.CreateFuelDelete(id) as JRemoteRequest, cancelToken) as Request;
                if (response is null)
                    throw new Exception(Format(Localization.ErrService_j1Response_Null, id));

                if (this.IsFailed(response))
                    throw new Exception(Format(Localization.ErrService_j1Response_Error, response.DumpRequest(), id, response.GetCmdResponseError()));

                var respJ1 = Fuel.Parser.ParseFrom(response.Responses[0].ResponseUnwrap);
                if (respJ1 is null)
                    throw new Exception(Format(Localization.ErrService_j1Response_Null, id));

                return respJ1;
            }
            catch (Exception e)
            {
                AS_E(Localization.ErrService_delete_Fuel, e);
                return null;
            }
        }

        /// <summary>
        /// Returns the system info from Va0Talker.GetSdkSysInfo. It returns null when the call
        /// throws, and also when h is not a Va0Talker, because awaiting the resulting null task
        /// throws into the catch.
        /// </summary>
        public override async Task<SdkSysInfo> AnaVersionSystem(CancellationToken cancelToken)
        {
            try
            {
                return await ((h as Va0Talker)?.GetSdkSysInfo(cancelToken));
            }
            catch (Exception e)
            {
                AS_E(Localization.ErrService_get_VersionSystem, e);
                return null;
            }
        }

        /// <summary>
        /// Reads the analyzer's version and device id, then sends them together with fixed
        /// connection variables to the infoservice endpoint. The client is built and
        /// RunNotifyImmediately is called inside Task.Run, so that work runs on the thread pool and
        /// its bool result is returned. Any exception, including a failed read from the analyzer,
        /// gives false.
        /// </summary>
        public override async Task<bool> AnaInfoservice(CancellationToken cancelToken)
        {
            try
            {
                var version = await ((h as Va0Talker)?.GetSdkSysInfo(cancelToken));

                // GetLastDeviceId is called only when the SDK info reports a device id; otherwise
                // idJ1 is uint.MinValue, which is 0.
                var idJ1 = version.Device.HasDeviceid
                    ? await ((h as Va0Talker)?.GetLastDeviceId(cancelToken))
                    : uint.MinValue; // DeviceId could be emprty. In this case it will be assigned a new when post

                return await Task.Run(() =>
                {
                    var service = new InfoserviceClient(Constants.InfoserviceEndpoint)
                                .AddVariable(Constants.InfoserviceVariableVcomHost, InfoserviceClient.ValueSource.Literal, false, Constants.InfoserviceVariableVcomHostLit)
                                .AddVariable(Constants.InfoserviceVariableVcomPort, InfoserviceClient.ValueSource.Literal, Constants.InfoserviceVariableVcomPortLit, Constants.InfoserviceVariableVcomPortLit)
                                .AddVariable(Constants.InfoserviceVariableVcomEnabled, InfoserviceClient.ValueSource.Literal, true, Constants.InfoserviceVariableVcomEnabledLit)
                                .AddVariable(Constants.InfoserviceVariableJ1ClsId, InfoserviceClient.ValueSource.Literal, Constants.InfoserviceVariableJ1ClsIdLit, Constants.InfoserviceVariableJ1ClsIdLit)
                                .AddVariable(Constants.InfoserviceVariableService, InfoserviceClient.ValueSource.Service, "EVVARIO")
                                .AddVariable(Constants.InfoserviceVariableProcess, InfoserviceClient.ValueSource.Service, "EVVARIO")
                                .AddVariable(Constants.InfoserviceVariableProperties, InfoserviceClient.ValueSource.Literal, new JObject {
                                    { Constants.InfoserviceVariableJ1IdInterv, sw.gas.Engine.Db.Get(sw.gas.Engine.Db.Var.IdIntervento) },
                                    { Constants.InfoserviceVariableAnalyzerVersion, version.Sdk.HasVersion ? version.Sdk.Version : "" },
                                    { Constants.InfoserviceVariableAnalyzerSerialNr, uint.Parse(version.Sdk.HasSerialnr ? version.Sdk.Serialnr : "0")},
                                    { Constants.InfoserviceVariableDeviceidId, idJ1 ?? uint.MinValue},
                                }, 1);

                    service.LocalServerDisable(g.gcfg.get(UserVars.Ssw15InfoserviceLocalEmubled, false));

                    // IsServiceBuild selects the notification task constant, which differs between
                    // a service build and an app build.
                    return service.RunNotifyImmediately(sw.gas.App.Singleton.IsServiceBuild ? Constants.InfoserviceTaskSdkNotificationService : Constants.InfoserviceTaskSdkNotificationApp);
                });
            }
            catch (Exception e)
            {
                AS_E(Localization.ErrService_ServerCommunication, e);
                return false;
            }
        }


        /// <summary>
        /// Sends one datalogger command as a bare J1 header with no payload. Each of the four
        /// commands maps to its own header string. Any other enum value throws and returns false,
        /// the same as a rejected request.
        /// </summary>
        public override async Task<bool> AnaAnalysisToggle(e_AnalysisDataloggerCmd cmd, CancellationToken cancelToken)
        {
            try
            {
                byte[] newRequest;

                switch (cmd)
                {
                    case e_AnalysisDataloggerCmd.Start:
                        newRequest = J1CommandsExtensions.J1BuildHeader("qd4");
                        break;
                    case e_AnalysisDataloggerCmd.Resume:
                        newRequest = J1CommandsExtensions.J1BuildHeader("qd8");
                        break;
                    case e_AnalysisDataloggerCmd.Pause:
                        newRequest = J1CommandsExtensions.J1BuildHeader("qd5");
                        break;
                    case e_AnalysisDataloggerCmd.Stop:
                        newRequest = J1CommandsExtensions.J1BuildHeader("qd2");
                        break;
                    default:
                        throw new Exception($"AAS15.AnaAnalysisToggle. Command [{cmd}] not available");
                }

                var request = Request.NewAsync(newRequest, "", e_DeviceFamily.J1);
                var success = await this.h.AddRequestAsync(request, cancelToken).ConfigureAwait(false);

                if (!success)
                    throw new Exception($"AAS15.AnaAnalysisToggle.Error Request: [{request?.Error}] Responses{request?.Responses?.Count}");

                this.AS_I(Localization.TalkCmdEnableToggle + cmd.ToString());
                // At this point success is always true, since a false result has already thrown.
                return success;
            }
            catch (Exception e)
            {
                this.AS_E(Localization.TalkCmdEnableTypeFailed, e);
                return false;
            }
        }

        /// <summary>
        /// Passes the caller name and h's Status to AS_I, then calls h.Stop(true); when h is null,
        /// only the log call runs. Exceptions from these steps go to AS_E instead of reaching the
        /// caller.
        /// </summary>
        public override void Stop(string caller)
        {
            try
            {
                this.AS_I($"AS.Stop.{caller}: [Stopped={this.h?.Status}]");

                this.h?.Stop(true);
            }
            catch (Exception e)
            {
                this.AS_E(Localization.ErrService_WhileStop, e);
            }
        }

        /// <summary>
        /// A null request counts as failed: the ?. makes the left side null, and null != true.
        /// Otherwise the request's Success check runs against h's Family and Layer, and only a true
        /// success passes.
        /// </summary>
        private bool IsFailed(Request qc) => qc?.Success(this.h.Family, this.h.Layer).success != true;

        #region BackupArchive
        /// <summary>
        /// None of the three backup methods sends anything. Each completes at once with
        /// FunctionNotAvailable, and the list variant also returns an empty list.
        /// </summary>
        public override Task<BackupArchiveErrors> BackupArchiveFull(string backupFolder, Action<int> progressDelegate, CancellationToken cancelToken)
        {
            return Task.FromResult(BackupArchiveErrors.FunctionNotAvailable);
        }

        public override Task<(BackupArchiveErrors result, List<BackupItem> items)> BackupArchiveList(string backupFolder, CancellationToken cancelToken)
        {
            return Task.FromResult((BackupArchiveErrors.FunctionNotAvailable, new List<BackupItem>()));
        }

        public override Task<BackupArchiveErrors> BackupArchiveRestore(string backupFullPath, Action<int> progressDelegate, CancellationToken cancelToken)
        {
            return Task.FromResult(BackupArchiveErrors.FunctionNotAvailable);
        }
        #endregion BackupArchive
    }
}
