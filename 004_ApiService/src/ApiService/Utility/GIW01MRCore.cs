namespace ApiService.Utility
{
    /// <summary>
    /// Funzioni statiche di utilità base per gesione dispositivo GIW01MR
    /// </summary>
    public class GIW01MRCore
    {
        /// <summary>
        /// Verifica la validita del valore di temperatura 'temperature'
        /// </summary>
        /// <param name="temperature"></param>
        /// <returns></returns>
        public static bool ValidTemperature(short temperature)
        {
            return (temperature >= GIW01MRConstants.TEMP_DEFROST_DEF) && (temperature <= GIW01MRConstants.TEMP_VALUE_MAX);
        }
    }
}
