/*
 * Holds byte codes for the R1 and R2 power states and the allowed impulse duration range in
 * seconds.
 */
namespace ApiService.Utility
{
    /// <summary>
    /// Descrive le constants del dispositivo GS0001M
    /// </summary>
    public class GS0001MConstants
    {
        public const byte R1_POWER_OFF = 0x00;

        public const byte R1_POWER_ON = 0x01;

        public const byte R2_POWER_OFF = 0x00;

        /// <summary>
        /// The on value uses bit 4, apart from R1's bit 0.
        /// </summary>
        public const byte R2_POWER_ON = 0x10;

        public const int IMPULSE_MAX_DURATION_S = 240;

        public const int IMPULSE_MIN_DURATION_S = 1;
    }
}
