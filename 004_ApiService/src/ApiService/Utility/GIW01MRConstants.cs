using Newtonsoft.Json;

namespace ApiService.Utility
{
    /// <summary>
    /// Classe statica per le costanti del dispositivo GIW01M
    /// </summary>
    public class GIW01MRConstants
    {
        /// <summary>
        /// Temperatura di default per la modalità DFROST
        /// </summary>
        public const short TEMP_DEFROST_DEF = 50;

        /// <summary>
        /// Temperatura di default per la modalità ECONOMY in Heat
        /// </summary>
        public const short TEMP_HEAT_ECONOMY_DEF = 160;

        /// <summary>
        /// Temperatura di default per la modalità COMFORT in Heat
        /// </summary>
        public const short TEMP_HEAT_COMFORT_DEF = 200;

        /// <summary>
        /// Temperatura di default per la modalità ECONOMY in Cool
        /// </summary>
        public const short TEMP_COOL_ECONOMY_DEF = 280;

        /// <summary>
        /// Temperatura di default per la modalità COMFORT in Cool
        /// </summary>
        public const short TEMP_COOL_COMFORT_DEF = 240;

        /// <summary>
        /// Temperatura massima per passo veloce
        /// </summary>
        public const short TEMP_VALUE_MAX = 400;

        /// <summary>
        /// Temperatura di step veloce
        /// </summary>
        public const short TEMP_VALUE_FAST_STEP = 10;

        /// <summary>
        /// Temperatura di step lento
        /// </summary>
        public const short TEMP_VALUE_SLOW_STEP = 1;
        
        /// <summary>
        /// Modalità di temperatura DFROST
        /// </summary>
        public const byte TEMP_DEFROST_MODE = 0;

        /// <summary>
        /// Modalità di temperatura ECONOMY
        /// </summary>
        public const byte TEMP_ECONOMY_MODE = 1;

        /// <summary>
        /// Modalità di temperatura MIDDLE
        /// </summary>
        public const byte TEMP_MIDDLE_MODE = 2;

        /// <summary>
        /// Modalità di temperatura COMFORT
        /// </summary>
        public const byte TEMP_COMFORT_MODE = 3;

        /// <summary>
        /// Temperatura di Boost 30
        /// </summary>
        public const ushort TEMP_BOOST_30 = 30;

        /// <summary>
        /// Temperatura di Boost 60
        /// </summary>
        public const ushort TEMP_BOOST_60 = 60;

        /// <summary>
        /// Temperatura di Boost 90
        /// </summary>
        public const ushort TEMP_BOOST_90 = 90;
        
        /// <summary>
        /// Costante unità per il boost temperatura
        /// </summary>
        public const char TEMP_BOOST_MINS_UNIT = '\'';
    }
}
