namespace EVVARIO.Interfaces {
  /// <summary>
  /// Platform-specific storage locations used by the shared code for the database, logs and
  /// shareable files.
  /// </summary>
  public interface ISave {
    string ShareablePath();
    /// <summary>
    /// Full path for Sql-Database
    /// </summary>
    string DatabasePath { get; }
    /// <summary>
    /// Folder to store logs in.
    /// </summary>
    string LogDirectory { get; }
  }
}
