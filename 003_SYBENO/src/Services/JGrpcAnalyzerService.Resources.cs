namespace aasw
{
    /// <summary>
    /// The log texts JGrpcAnalyzerService.BackupRestore reads as aasw.Resources (a resource class shipped nowhere), written from their names and
    /// the arguments the callers format into them.
    /// </summary>
    internal static class Resources
    {
        internal const string BackupArchiveProcessAsync_info = "Restoring backup ";
        internal const string BackupArchiveProcessAsync_counts = "{0} records to restore, read in {1} ms";
        internal const string BackupArchiveProcessAsync_client_read_id = "Client read: id {0} {1}";
        internal const string BackupArchiveProcessAsync_client_inserted = "Client {0} {1} inserted as {2} {3}";
        internal const string BackupArchiveProcessAsync_client_insertions = "{0} clients inserted in {1} ms";
        internal const string BackupArchiveProcessAsync_site_insertions = "{0} sites inserted in {1} ms";
        internal const string BackupArchiveProcessAsync_intervention_insertions = "{0} interventions and analyses inserted in {1} ms";
        internal const string BackupArchiveProcessAsync_last_info = "Backup restored: {0} clients";
        internal const string BackupArchiveProcessAsync_canceled = "Restore cancelled: ";
        internal const string BackupArchiveProcessAsync_general_error = "Restore failed: ";
        internal const string CONNECT_DEVICE_E = "Connecting the device failed";
    }
}
