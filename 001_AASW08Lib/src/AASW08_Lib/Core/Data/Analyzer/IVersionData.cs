namespace AASW08_Lib.Core.Data.Analyzer
{
    /// <summary>
    /// Version data of a connected analyzer (VComVersionDataT, K1VComVersionDataT).
    /// </summary>
    public interface IVersionData
    {
        e_VersionDataValidation Validation { get; }
        PRODUCT_FAMILY_ENUM FamilyRoot { get; }
        DEALER_ENUM Dealer { get; }
        byte PlantVersion { get; }
        byte RecordVersion { get; }
    }
}
