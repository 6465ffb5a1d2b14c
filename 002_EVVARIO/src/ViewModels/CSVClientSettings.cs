namespace EVVARIO.ViewModels
{
    /// <summary>
    /// What the analysis page's CSV dialog gives the start of a real-time CSV recording: the file and the notes written in it.
    /// </summary>
    public class CSVClientSettings
    {
        public string CompletePath { get; set; }

        public string Notes { get; set; }
    }
}
