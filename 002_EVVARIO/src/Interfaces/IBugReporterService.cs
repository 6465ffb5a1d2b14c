using System.Threading.Tasks;

namespace EVVARIO.Interfaces {
  /// <summary>
  /// Writes the device facts into the log and sends a bug report with the logs.
  /// </summary>
  public interface IBugReporterService {
    void PrintDeviceInfo();

    Task<bool> ReportBug(string report);
  }
}
