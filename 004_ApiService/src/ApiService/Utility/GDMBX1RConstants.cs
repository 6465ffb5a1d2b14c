namespace ApiService.Utility
{
    /// <summary>
    /// Descrive i DAC del dispositivo GDMBX1R
    /// </summary>
    public class GDMBX1RConstants
    {
        /// <summary>
        /// Valore letto via device in caso di sensore mancante
        /// </summary>
        public const short MISSING_SENSOR_VALUE = 30583;
    }
}
