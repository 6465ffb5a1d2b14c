using System;
using System.Threading.Tasks;

namespace mitevex.j1grpc.Core
{
    /// <summary>
    /// What the program's session gives the update: where to log, whom to tell of a change, where the package
    /// comes from and who confirms the update; and the firmware file chosen for it.
    /// </summary>
    public partial class AnalyzerSoftwareUpdate
    {
        private readonly Action<string> _log;
        private readonly Action<AnalyzerSoftwareUpdate> _changed;
        private readonly Func<Task<string>> _getPackageAsync;
        private readonly Func<string, Task<bool>> _confirmAsync;

        public AnalyzerSoftwareUpdate(Action<string> log, Action<AnalyzerSoftwareUpdate> changed, Func<Task<string>> getPackageAsync, Func<string, Task<bool>> confirmAsync)
        {
            _log = log;
            _changed = changed;
            _getPackageAsync = getPackageAsync;
            _confirmAsync = confirmAsync;
        }

        public string FwFile { get; set; }

        public e_SwUpdateStatus Status { get; private set; }
    }
}
