namespace AASW08_Lib.Core.Data.Analyzer
{
    /// <summary>
    /// What an UploadOperation writes to the device.
    /// </summary>
    public enum Upload
    {
        GET_CALCULATION,
        INFOSERVICE1,
        INFOSERVICE2,
        FUELS,
        OPERATORS_001,
        OPERATORS_002,
        FIRST_SEGMENT,
        LAST_SEGMENT,
    }
}
