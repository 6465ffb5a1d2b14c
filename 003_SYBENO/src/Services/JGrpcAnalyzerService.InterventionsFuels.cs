/*
 * Provides create and update pass-throughs for interventions and analyses, LINQ predicates that
 * link sites to customers and interventions to sites, and fuel-table access on the device
 * database. FuelDataGetAsync rebuilds FuelsValid from the device's fuel index list, making one
 * record call per index. The fuel create and update wrappers catch every exception and return
 * null.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using EVVARIO.Services;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using MITEVEX.J1Comm.Data;
using mitevex.j1grpc;

namespace SYBENO.Services
{
    public sealed partial class JGrpcAnalyzerService : JAnalyzerService
    {
        private async Task<Intervento> ProtoInterventoAcceptAsync(Intervento stamp)
        {
            // Passes null headers, no deadline and an uncancellable token. The analysis wrappers
            // below do the same.
            return await this.vcom.DbClient.CreateInterventoAsync(stamp, null, null, default(CancellationToken));
        }

        private async Task<Intervento> ProtoInterventoUpdateAsync(Intervento stamp)
        {
            return await this.vcom.DbClient.UpdateInterventoAsync(stamp, null, null, default(CancellationToken));
        }

        private async Task<Analysis> ProtoAnalysisAcceptAsync(Analysis stamp)
        {
            return await this.vcom.DbClient.CreateAnalysisAsync(stamp, null, null, default(CancellationToken));
        }

        private async Task<Analysis> ProtoAnalysisUpdateAsync(Analysis stamp)
        {
            return await this.vcom.DbClient.UpdateAnalysisAsync(stamp, null, null, default(CancellationToken));
        }

        /// <summary>
        /// Used as Where(SitoOfCliente(c)) to keep the sites whose ClienteId equals c's. The lambda
        /// captures the record and reads it on each evaluation.
        /// </summary>
        private static Func<Sito, bool> SitoOfCliente(Cliente cliente)
        {
            return sito => sito.ClienteId == cliente.ClienteId;
        }

        private static Func<Intervento, bool> InterventoOfSito(Sito sito)
        {
            return intervento => intervento.SitoId == sito.SitoId;
        }

        private async Task<bool> FuelDataGetAsync(CancellationToken token)
        {
            try
            {
                FuelElements fuels = await this.vcom.DbClient.FuelDataGetAsync(new Google.Protobuf.WellKnownTypes.Empty(), cancellationToken: token);

                AS_I(string.Format("Getting {0}  FuelIDX", fuels.List.Count), nameof(JGrpcAnalyzerService));
                // FuelsValid is cleared only after the index list arrives. A failing record call
                // partway through leaves it partly filled and returns false. Only RpcException is
                // caught, so other exceptions propagate.
                FuelsValid.Clear();
                foreach (FuelElement fuel in fuels.List)
                {
                    // One call per index, in list order, without the cancellation token.
                    Fuel fuelCarbon = await this.vcom.DbClient.FuelGetRecordAsync(new FuelQuery { FuelId = fuel.Index });
                    AS_D(string.Format("Adding default FuelID={0} Name={1}", fuel.Index, fuelCarbon.Nome), nameof(JGrpcAnalyzerService));

                    FuelsValid.Add(new J1Fuel(fuelCarbon));
                }

                return true;
            }
            catch (RpcException)
            {
                return false;
            }
        }

        private async Task<Fuel> FuelCreateAsyncAwait(Fuel fuel)
        {
            try
            {
                return await this.vcom.DbClient.FuelCreateAsync(fuel);
            }
            catch (Exception e)
            {
                AS_E("FuelCreateAsyncAwait", e, nameof(JGrpcAnalyzerService));
                return null;
            }
        }

        private async Task<Fuel> FuelUpdateAsyncAwait(Fuel fuel)
        {
            try
            {
                return await this.vcom.DbClient.FuelUpdateAsync(fuel);
            }
            catch (Exception e)
            {
                AS_E("FuelUpdateAsyncAwait", e, nameof(JGrpcAnalyzerService));
                return null;
            }
        }
    }
}
