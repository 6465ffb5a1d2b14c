/*
 * Wraps single gRPC calls to the analyzer, through vcom's DbClient for records and AnaClient for
 * device state. Most methods pass the reply to helpers defined elsewhere (InfoserviceGet,
 * AnaOperatorsGet, SdkInfoVersionGet) or store it in FuelsValid or cached fields. Those methods
 * log any exception and turn it into false, null or a zeroed tuple, so callers must check the
 * result rather than catch. ClientsGetAsync is the exception: its errors reach the caller.
 */
using EVVARIO;
using EVVARIO.Models;
using EVVARIO.Services;
using EVVARIO.ViewModels;
using SYBENO.Services;
using AASW08_Lib.Core;
using AASW08_Lib.Core.Data;
using AASW08_Lib.Core.Data.Analyzer;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using System;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;

namespace SYBENO.Services
{
    /// <summary>
    /// GRPC
    /// </summary>
    public sealed partial class JGrpcAnalyzerService : JAnalyzerService
    {
        public async Task<bool> UpdateFuelAtAnalyzerAsync()
        {
            try
            {
                // The list is cleared before the read, so a failed read leaves it empty as well as
                // returning false.
                FuelsValid.Clear();

                AS_D($"Read fuel for Id: {this._configExt.Fuel}", nameof(JGrpcAnalyzerService));

                // Only the fuel whose id is in _configExt.Fuel is asked for. On success FuelsValid
                // holds exactly that one wrapped record.
                var fuel =  await vcom.DbClient.FuelGetRecordAsync(new mitevex.j1grpc.FuelQuery() { FuelId = this._configExt.Fuel});

                AS_D($"==> Name: {fuel.Nome} Id: {fuel.FuelId}", nameof(JGrpcAnalyzerService));

                FuelsValid.Add(new MITEVEX.J1Comm.Data.J1Fuel(fuel));

                return true;
            }
            catch (Exception exc)
            {
                AS_E($"{nameof(UpdateFuelAtAnalyzerAsync)}", exc, nameof(JGrpcAnalyzerService));

                return false;
            }
        }



        /// <summary>
        /// PumpGasUpdateAsync
        /// </summary>
        public async Task<bool> PumpGasUpdateAsync(bool enable, CancellationToken cancellation)
        {
            try
            {
                // The token is forwarded, so a cancelled call ends in the catch and yields false.
                var pumpState = await vcom.AnaClient.PumpGasSetAsync(new mitevex.j1grpc.PumpGasState() { Enabled = enable }, cancellationToken: cancellation);

                AS_I($"Response: {pumpState?.Enabled}", nameof(JGrpcAnalyzerService));

                // True only when the state the analyzer reports back equals the one requested. For
                // example, asking to enable and getting Enabled = false back returns false.
                return (pumpState.Enabled == enable);
            }
            catch (Exception exc)
            {
                AS_E($"{nameof(AnalyzerService)}.{nameof(PumpGasUpdateAsync)}", exc, nameof(JGrpcAnalyzerService));

                return false;
            }
        }

        /// <summary>
        /// Update analyzer service address
        /// </summary>
        public async Task<bool> ServiceAddressUpdateAsync()
        {
            try
            {
                var address = await vcom.AnaClient.InfoServiceAddressGetAsync(new Empty());
                // The reply goes to the helper, which keeps the address. This method returns true
                // whenever the call completes, and the log only records whether a reply object
                // came back.
                InfoserviceGet(address);
                AS_I($"ok {address != null}", nameof(JGrpcAnalyzerService));
                return true;
            }
            catch (Exception exc)
            {
                AS_E($"{nameof(ServiceAddressUpdateAsync)}", exc, nameof(JGrpcAnalyzerService));
                return false;
            }
        }



        /// <summary>
        /// PutAnalysisDonenAsync
        /// </summary>
        public async Task<bool> PutAnalysisDonenAsync()
        {
            try
            {
                // No reply content is used; completing the call is the success condition.
                await vcom.AnaClient.AnalysisDoneExitAsync(new Empty());
                AS_I("done!!", nameof(JGrpcAnalyzerService));
                return true;
            }
            catch (Exception exc)
            {
                AS_E($"{nameof(PutAnalysisDonenAsync)}", exc, nameof(JGrpcAnalyzerService));
                return false;
            }
        }


        /// <summary>
        /// GetOperatorsAsync
        /// </summary>
        public async Task<bool> GetOperatorsAsync()
        {
            try
            {
                // This uses the empty query string, as the full backup does for its complete
                // lists.
                var lisOperatore = await vcom.DbClient.ListOperatoreAsync(new mitevex.j1grpc.OperatoreQuery() { Query = "" });

                // The helper's own result, not just a completed call, decides the return value.
                var ok = AnaOperatorsGet(lisOperatore);

                AS_I($"rsp: {ok} oper: {lisOperatore?.Operatori_?.Count}", nameof(JGrpcAnalyzerService));

                return ok;
            }
            catch (Exception exc)
            {
                AS_E($"{nameof(AnaOperatorsGet)}", exc, nameof(JGrpcAnalyzerService));
                return false;
            }
        }

        /// <summary>
        /// SdkInfoVersionGetAsync
        /// </summary>
        public async Task<mitevex.j1grpc.SdkSysInfo> SdkInfoVersionGetAsync()
        {
            try
            {
                var details = await vcom.AnaClient.InfoServiceModelGetAsync(new Empty());

                // Null is returned on failure, so callers must test for it before reading the
                // version data.
                return SdkInfoVersionGet(details);
            }
            catch (Exception exc)
            {
                AS_E($"{nameof(AnaOperatorsGet)}", exc, nameof(JGrpcAnalyzerService));
                return null;
            }
        }


        /// <summary>
        /// ReminderDateGetAsync
        /// </summary>
        public async Task<(bool ok, byte anno, byte mese, byte giorno, byte ora)> ReminderDateGetAsync()
        {
            try
            {
                // A cached reminder date is returned without contacting the analyzer. In both
                // paths the hour element is always 0, and the date parts are narrowed to bytes.
                if (this._ReminderDate != null)
                {
                    AS_I("In cache", nameof(JGrpcAnalyzerService));
                    return (true, (byte)this._ReminderDate.Year, (byte)this._ReminderDate.Month, (byte)this._ReminderDate.Day, 0);
                }

                var date = await vcom.AnaClient.InfoReminderGetAsync(new Empty());

                return (true, (byte)date.Year, (byte)date.Month, (byte)date.Day, 0);
            }
            catch (Exception exc)
            {
                AS_E($"{nameof(ReminderDateGetAsync)}", exc, nameof(JGrpcAnalyzerService));
                // The ok flag is false and all date parts are zero, so callers must test ok before
                // using them.
                return (false, 0, 0, 0, 0);
            }
        }


        /// <summary>
        /// ClientsGetAsync
        /// </summary>
        public async Task<mitevex.j1grpc.Clienti> ClientsGetAsync()
        {
            // There is no try here: gRPC failures propagate to the caller instead of being logged.
            return await vcom.DbClient.ListClienteAsync(new mitevex.j1grpc.ClienteQuery() { Query = "" });
        }
    }
}
