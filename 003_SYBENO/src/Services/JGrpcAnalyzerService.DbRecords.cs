/*
 * Create, read and update pass-throughs for customer, site and intervention records on the device
 * database, plus the request that archives the current analysis's printout on the server. Each
 * wrapper sends either the caller's record as is or a query with only the id set, and returns the
 * server's reply unchanged; exceptions go to the caller. The archive request reads mAnalysis and
 * the vcom.cts_Listen token, so a current analysis and a listening connection must exist before it
 * is called. The documentation-warning suppression covers the whole file and is restored at its
 * end.
 */
#pragma warning disable 1591

using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Configs;
using AASW08_Lib.General;
using EVVARIO.Services;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using MvvmCross;
using MvvmCross.Presenters;
using SW.Appl.Alarms;
using SW.Appl.Certificates;
using SW.Appl.Machines;
using SW.Appl.Patients;
using SW.Appl.Printouts;
using SW.Backup.Core;
using SW.Data.UserManagementServiceAdo;
using SW.Fast.J1Recorder.Views;
using SW.Log.W10;
using MITEVEX.J1Comm.Common;
using MITEVEX.Lang;
using SW.RemoteSoftwareBeatDevice.Core;
using mitevex.j1grpc;
using Serilog;
using SW.Appl.Main.Views;
using SW.Appl.Machines.ViewModels;
using System;
using System.Threading.Tasks;
using Order = mitevex.j1grpc.Order;
using PrintReportTechnical = AASW08_Lib.Core.Printouts.PrintReportTechnical;
using LogLevel = SW.Log.W10.LogLevel;
using MITEVEX.J1Comm.Common.Wrappers.CalibrController;
using MITEVEX.J1Comm.Common.Vinco;
using ServerStateInfo = mitevex.j1grpc.ServerStateInfo;
using SW.Appl.UpdateSoftware;
using MITEVEX.J1Comm.Common.Wrappers.Vacuum;
using MITEVEX.Utility.Core.Instalation;
using System.Windows.Threading;
using Ttt;
using Exception = System.Exception;

namespace SYBENO.Services
{
    /// <summary>
    /// Tcp servis prijemnika
    /// </summary>
    public sealed partial class JGrpcAnalyzerService : JAnalyzerService
    {
        #region Tip rada
        #region DB read

        async Task<mitevex.j1grpc.Cliente> GetClient(uint id)
        {
            // The request message carries only ClienteId, so the server returns its full stored
            // record for that id. The Sito and Intervento getters below work the same way.
            return await vcom.DbClient.GetClienteAsync(new() { ClienteId = id });
        }
        async Task<mitevex.j1grpc.Cliente> CreateClient(mitevex.j1grpc.Cliente Client)
        {
            return await vcom.DbClient.CreateClienteAsync(Client);
        }
        async Task<mitevex.j1grpc.Cliente> UpdateClient(mitevex.j1grpc.Cliente Client)
        {
            return await vcom.DbClient.UpdateClienteAsync(Client);
        }
        async Task<mitevex.j1grpc.Sito> GetFacility(uint id)
        {
            return await vcom.DbClient.GetSitoAsync(new() { SitoId = id });
        }
        async Task<mitevex.j1grpc.Sito> CreateFacility(mitevex.j1grpc.Sito Facility)
        {
            return await vcom.DbClient.CreateSitoAsync(Facility);
        }
        async Task<mitevex.j1grpc.Sito> UpdateFacility(mitevex.j1grpc.Sito Facility)
        {
            return await vcom.DbClient.UpdateSitoAsync(Facility);
        }
        async Task<mitevex.j1grpc.Intervento> GetIntervention(uint id)
        {
            return await vcom.DbClient.GetInterventoAsync(new() { InterventoId = id });
        }
        async Task<mitevex.j1grpc.Intervento> CreateIntervention(mitevex.j1grpc.Intervento Facility)
        {
            return await vcom.DbClient.CreateInterventoAsync(Facility);
        }
        async Task<mitevex.j1grpc.Intervento> UpdateIntervention(mitevex.j1grpc.Intervento Facility)
        {
            return await vcom.DbClient.UpdateInterventoAsync(Facility);
        }

        /// <summary>
        /// Archive printout on a server
        /// </summary>
        /// <returns>CommandConstants.e_PrintStatus</returns>
        public async Task<CommandConstants.e_PrintStatus> ArchiveSpirometryExaminationInDatabase()
        {
            // This check sits outside the try, so a false mbClient reaches the caller as an
            // exception instead of a status.
            if (!vcom.mbClient) throw new Exception("mbClient");
            // e_PrintStatus_None is returned unless a status of 2 or 3 arrives.
            CommandConstants.e_PrintStatus eret = CommandConstants.e_PrintStatus.e_PrintStatus_None;
            try
            {
                AS_I($"Send archive print request to server (A_id: {mAnalysis.AnalysisId})", Constants.LOG_TRACE_TCP_SERVER);
                var pc = vcom.PrintClient;
                var request = new PrintArchiveElement()
                {
                    AnalysisId = mAnalysis.AnalysisId
                };
                using (var call = pc.ArchiveMeasurePrint(request, cancellationToken: vcom.cts_Listen.Token))
                {
                    // The stream is read to its end with the listen token. Any element with status
                    // 2 or 3 sets GOOD, and later elements never reset it: statuses 1, 3, 4 still
                    // give GOOD.
                    while (await call.ResponseStream.MoveNext(vcom.cts_Listen.Token))
                    {
                        var curr_print_id = call.ResponseStream.Current;
                        AS_I("Print stream element received: " + curr_print_id?.Status, Constants.LOG_TRACE_TCP_SERVER);
                        if (curr_print_id != null && (curr_print_id.Status == 3 || curr_print_id.Status == 2))
                        {
                            eret = CommandConstants.e_PrintStatus.e_PrintStatus_GOOD;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Cancellation or a stream error lands here, and the method returns whatever
                // status was set before the failure.
                AS_E($"Error while printing archive analysis (A_id: {mAnalysis.AnalysisId})", e, Constants.LOG_TRACE_TCP_SERVER);
            }
            return eret;
        }
        #endregion
        #endregion
    }
}
#pragma warning restore 1591
