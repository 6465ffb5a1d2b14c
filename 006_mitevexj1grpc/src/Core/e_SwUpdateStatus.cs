namespace mitevex.j1grpc.Core
{
    /// <summary>
    /// Where a J1 firmware update stands.
    /// </summary>
    public enum e_SwUpdateStatus
    {
        Idle,
        NotConnected,
        Available,
        Ready,
        LoadedFile,
        UploadingFw,
        UploadSuccessful,
        UploadFailed,
        Rebooting,
        UpdateFailed,
    }
}
