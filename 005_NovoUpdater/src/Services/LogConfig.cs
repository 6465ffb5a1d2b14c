using Serilog.Events;

namespace NovoUpdater.Services
{
    /// <summary>
    /// Lowest level the log files keep; the level switches of SeriloggerW10 filter above it.
    /// </summary>
    public static class LogConfig
    {
        public static int LogFileMinLevel = (int)LogEventLevel.Verbose;
    }
}
