namespace AASW08_Lib.Core.Data.Analyzer
{
    /// <summary>
    /// What the program asks of an analysis in progress: start, pause, resume or stop the saving of samples
    /// (the datalogger), clear what is not saved yet, or save once.
    /// </summary>
    public enum e_AnalysisDataloggerCmd : byte
    {
        Start,
        Pause,
        Resume,
        Stop,
        Clear,
        Freeze,
        SaveMeasuresOnly,
        BeginOrStopAndSave,
        AutomaticStartPauseOrStop,
    }
}
