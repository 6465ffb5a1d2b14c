namespace AASW08_Lib.Core.Utils
{
    /// <summary>
    /// Which job a session manager's progress report belongs to.
    /// </summary>
    public enum e_ProgressType
    {
        Bootstrap,
        MemoriesDownloadAll,
        Fuels,
    }
}
