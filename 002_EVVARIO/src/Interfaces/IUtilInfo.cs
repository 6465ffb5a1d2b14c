namespace EVVARIO.Interfaces {
  public enum e_RuntimePlatform {
    Android,
    iOS,
    Windows,
    // the Windows (WPF) program's names of the same platform
    WINDOWS = Windows,
    WPF = Windows,
  }

  /// <summary>
  /// Device and runtime facts the shared code cannot obtain itself.
  /// </summary>
  public interface IUtilInfo
  {
    string GetVersionNumber();

    string GetBuildNumber();

    int NavigationBarHeight { get; }

    e_RuntimePlatform RuntimePlatform { get; }

    string RuntimePlatformVersion { get; }

    bool Windows7TLSBug { get; }
  }
}
