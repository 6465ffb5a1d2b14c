using System.Threading.Tasks;

namespace EVVARIO.Services
{
    /// <summary>
    /// Members of SessionService.PrintAndToggles.cs that nothing calls and whose bodies call obfuscated members of the analyzer
    /// service (AnaSrv.i.u, .v, .t) that stand for nothing written anywhere; kept apart, out of the build.
    /// </summary>
    public sealed partial class SessionService
    {
        private async Task<bool> AnaMemoryEraseAsync(uint? allCustomerId_or_reg, uint? j1InterventoId_or_reg, uint? sampleNumberOrNullForAverage_or_reg)
        {
            return (bool)AnaSrv.i.u(allCustomerId_or_reg, j1InterventoId_or_reg, sampleNumberOrNullForAverage_or_reg);
        }

        private async Task AnaMemoryWriteSelectionAsync(uint? allCustomerId_or_reg, uint? j1InterventoId_or_reg, uint? sampleNumberOrNullForAverage_or_reg)
        {
            AnaSrv.i.v(allCustomerId_or_reg, j1InterventoId_or_reg, sampleNumberOrNullForAverage_or_reg);
        }

        internal async Task CycleSleepAsync(int ro)
        {
            AnaSrv.i.t(ro);
        }
    }
}
