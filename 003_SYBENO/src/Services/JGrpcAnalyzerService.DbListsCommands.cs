/*
 * Thin wrappers over the device's gRPC database, analysis and print clients. They cover list
 * queries by parent id (analyses of an intervention, interventions of a site, sites of a
 * customer), datalogger commands, the check reminder date and measure-list printing. The list
 * readers return the reply as received and let exceptions propagate. The command, reminder and
 * print methods turn replies into a bool or an e_PrintStatus.
 */
using AASW08_Lib;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using EVVARIO.Services;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using MITEVEX.VCom;
using mitevex.j1grpc;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static AASW08_Lib.Core.Communication.CommandConstants;

namespace SYBENO.Services
{
    public sealed partial class JGrpcAnalyzerService : JAnalyzerService
    {
        /// <summary>
        /// Lettura misure
        /// </summary>
        /// <param name="interventoId"></param>
        /// <returns></returns>
        async Task<Analyses> ReadAnalysisListAsync(uint interventoId)
        {
            var analyses = await vcom.DbClient.ListAnalysisAsync(new AnalysisQuery
            {
                InterventoId = interventoId
            });
            // The count uses a null-conditional on Analyses_ but not on analyses itself, so the
            // reply is expected to be non-null.
            AS_D($"ReadAnalysisListAsync: {analyses.Analyses_?.Count} from InterventoId: {interventoId}", nameof(ReadAnalysisListAsync));
            return analyses;
        }
        /// <summary>
        /// Elenco interventi
        /// </summary>
        /// <returns></returns>
        async Task<Interventi> ReadInterventiListAsync(uint sitoId)
        {
            return await vcom.DbClient.ListInterventoAsync(new InterventoQuery
            {
                SitoId = sitoId
            });
        }
        /// <summary>
        /// Elenco siti
        /// </summary>
        /// <returns></returns>
        async Task<Siti> ReadSitiListAsync(uint clienteId)
        {
            return await vcom.DbClient.ListSitoAsync(new SitoQuery
            {
                ClienteId = clienteId
            });
        }
        /// <summary>
        /// Invio comando al datalogger
        /// </summary>
        /// <returns></returns>
        async Task<bool> CmdWorkerAsync(e_AnalysisDataloggerCmd cmd)
        {
            // Each command maps to one unary call, and Freeze sends the pause-reset call. A value
            // outside the four cases sends nothing but still returns true. Exceptions from the
            // calls are not caught.
            switch (cmd)
            {
                case e_AnalysisDataloggerCmd.Start:
                    await vcom.AnaClient.AnalysisPlaySetAsync(new Empty());
                    break;
                case e_AnalysisDataloggerCmd.Pause:
                    await vcom.AnaClient.AnalysisPauseSetAsync(new Empty());
                    break;
                case e_AnalysisDataloggerCmd.Freeze:
                    await vcom.AnaClient.AnalysisPauseResetSetAsync(new Empty());
                    break;
                case e_AnalysisDataloggerCmd.Stop:
                    await vcom.AnaClient.AnalysisStopSetAsync(new Empty());
                    break;
            }
            AS_I("Comando eseguito");
            return true;
        }
        /// <summary>
        /// Impostazione data promemoria verifica
        /// </summary>
        async Task<bool> SetReminderAsync(byte year, byte month, byte day)
        {
            try
            {
                // Year, month and day are passed as single bytes, exactly as the caller gives
                // them; nothing here checks their range.
                var state = new ConfigDateState
                {
                    Year = year,
                    Month = month,
                    Day = day,
                };
                var reply = await vcom.AnaClient.InfoReminderSetAsync(state);
                if (reply != null)
                {
                    // Only a non-null reply replaces _ReminderDate, so the cached date is the one
                    // the device sent back. On failure the previous value stays and false is
                    // returned.
                    _ReminderDate = reply;
                    AS_I($"Impostato nuovo promemoria remoto: {state}");
                    return true;
                }
            }
            catch (Exception ex) { AS_E("Non è stato possibile impostare il nuovo promemoria", ex); }
            return false;
        }
        /// <summary>
        /// Stampa
        /// </summary>
        /// <returns></returns>
        async Task<e_PrintStatus> PrintStatusAsync(e_PrintTicket ticket, CancellationToken ct)
        {
            // Starting is still the result if the stream ends without a message, the first status
            // is neither 0 nor 1, or the call throws.
            var status = e_PrintStatus.Starting;
            try
            {
                switch (ticket)
                {
                    case e_PrintTicket.MeasureList:
                        using (var stream = vcom.PrintClient.PrintMeasureList(new Empty(), cancellationToken: ct))
                        {
                            // Only the first stream element is read, and status 0 or 1 maps to
                            // Printing.
                            if (await stream.ResponseStream.MoveNext(ct))
                            {
                                var st = stream.ResponseStream.Current;
                                AS_I($"PrintStatus: {st?.Status}");
                                if (st?.Status == 0u ||
                                    st?.Status == 1u)
                                {
                                    status = e_PrintStatus.Printing;
                                }
                            }
                        }
                        break;
                    default:
                        // Any ticket other than MeasureList returns NoFile without contacting the
                        // device.
                        status = e_PrintStatus.NoFile;
                        break;
                }
            }
            catch (Exception ex) { AS_E($"PrintStatusAsync [{ticket}]", ex); }
            return status;
        }        
    }
}
