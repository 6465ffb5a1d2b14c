using EVVARIO.Services;

namespace EVVARIO.Interfaces {
  /// <summary>
  /// The application's life cycle as the platform sees it: keeps the session while the app is suspended.
  /// </summary>
  public interface IAppLifecycle {
    void Init(ISessionService session);

    void KeepAlive();

    bool KeepScreenOn();
  }
}
