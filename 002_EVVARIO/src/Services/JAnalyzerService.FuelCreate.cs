/*
 * Sends one fuel change to the J1 and returns the analyzer's answer wrapped as a J1Fuel, or null
 * when any step throws.
 */
using AASW08_Lib.Core.Data.Analyzer;
using EVVARIO.Messages;
using EVVARIO.Models;
using MvvmCross.Plugin.Messenger;
using mitevex.j1grpc;
using MITEVEX.J1Comm.Data;
using System;
using System.CodeDom;
using System.Threading;
using System.Threading.Tasks;

namespace EVVARIO.Services
{
    public abstract partial class JAnalyzerService : AnalyzerService
    {
        public async Task<AASW08_Lib.Core.Data.Analyzer.FuelLib> AnaFuelCreateAsync(AASW08_Lib.Core.Data.Analyzer.FuelLib fuel, CancellationToken ct)
        {
            try
            {
                // The fuel must be a J1Fuel: the as-cast yields null otherwise, and reading j1fuel
                // then throws into the catch, which gives null.
                MITEVEX.J1Comm.Data.J1Fuel j1fuel = fuel as MITEVEX.J1Comm.Data.J1Fuel;

                mitevex.j1grpc.Fuel fuelret;
                // An empty name with pattern 255 selects delete, a positive Number selects update
                // of an existing fuel, and anything else creates a new one.
                if (j1fuel.Name == "" && j1fuel.Pattern == 255)
                {
                    fuelret = await this.AnaJ1FuelDelete(j1fuel.GrpcFuel.FuelId, ct);
                }
                else if (j1fuel.Number > 0)
                {
                    fuelret = await this.AnaJ1FuelUpdate(j1fuel.GrpcFuel, ct);
                }
                else
                {
                    fuelret = await this.AnaJ1FuelCreate(j1fuel.GrpcFuel, ct);
                }

                AS_I("processed: " + fuelret?.ToString(), "");

                return new MITEVEX.J1Comm.Data.J1Fuel(fuelret);
            }
            catch(Exception ex)
            {
                AS_E("error", ex, "");
            }

            return null;
        }
    }
}
