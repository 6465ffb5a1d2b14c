namespace AASW08_Lib.Core.PMCLONE
{
    /*
     * Unità di misura della temperatura
     */
    public enum e_TemperatureUnit : byte
    {
        Celsius = 0,          // Gradi Centigradi
        Fahrenheit = 0x01           // Gradi Fahrenheit
    }
}
