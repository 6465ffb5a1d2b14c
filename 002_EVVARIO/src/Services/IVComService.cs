using AASW08_Lib.Core.Communication;
using System.Threading.Tasks;
using static AASW08_Lib.Core.Communication.CommandConstants;
using MITEVEX.VCom;
using Microsoft.Extensions.Logging;
using EVVARIO.Interfaces;

namespace EVVARIO.Services {
  /// <summary>
  /// Connection state of the analyzer service as seen by the serial layer.
  /// </summary>
  public enum e_AnaServiceStage {
    Connected,
    Writing
  }

  /// <summary>
  /// Intent:
  /// When using just one serial layer, the serial connection is only delivered to the AnalyzerService.
  /// </summary>
  public interface IVComService {
    /// <summary>
    /// unpair also drops the pairing while disposing.
    /// </summary>
    void DisposeDelegate(bool unpair = false);
    Task<int> AnalyzerServiceFactory(e_VComLayer layer, IVComFactory vcomFactory, SessionService sessionService);
    /// <summary>
    /// Optionally waits awaitAfterStopTimeMs after stopping before disposing or unpairing.
    /// </summary>
    Task AnalyzerServiceStop(int awaitAfterStopTimeMs = 0, bool dispose = false, bool unpair = false);
    IVCom VCom { get; }
    AnalyzerService AnalyzerService { get; }
    /// <summary>
    /// Returns the first known J1 analyzer IP, or null or default if none is known.
    /// </summary>
    string GetJ1AnalyzerIPFirstOrDefault();
    Task<bool> J1AnalyzerIsConnectedViaGrpc(string ipJ1);
    Task<bool> J1AnalyzerSoftwareUpdate(string ipJ1);
  }
}
