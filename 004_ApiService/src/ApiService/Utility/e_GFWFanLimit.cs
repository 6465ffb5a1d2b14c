/*
 * Wraps a ushort code and answers from a fixed table whether each fan level from 0 to 4 is enabled
 * for that code.
 */
namespace ApiService.Utility
{
    public struct e_GFWFanLimit
    {
        public static byte FAN_SETPOINT_OFFSET = 100;

        public ushort val;

        public e_GFWFanLimit(ushort param)
        {
            val = param;
        }

        /// <summary>
        /// For example, val 4 enables levels 0 to 4, while val 9 enables only level 1. Val 0, any
        /// val above 16, or any level above 4 gives false.
        /// </summary>
        public bool IsLevelEnabled(ushort level)
        {
            switch (level)
            {
                case 0:
                    return (val >= 4 && val <= 8) || (val >= 15 && val <= 16);
                case 1:
                    return (val >= 1 && val <= 7) || val == 9 || (val >= 13 && val <= 16);
                case 2:
                    return val == 1 || val == 2 || val == 4 || val == 5 || val == 10 || (val >= 13 && val <= 16);
                case 3:
                    return val == 1 || val == 4 || val == 11 || val == 13 || val == 15;
                case 4:
                    return (val >= 1 && val <= 6) || val == 12;
                default:
                    return false;
            }
        }
    }
}
