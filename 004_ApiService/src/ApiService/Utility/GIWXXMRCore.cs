namespace ApiService.Utility
{
    public static class GIWXXMRCore
    {
        public static bool RaiseSetpoint(bool fastMode, short setpoint, out short setpointUpdated, short minTempLimit, short maxTempLimit)
        {
            if (setpoint < minTempLimit)
            {
                setpoint = minTempLimit;
            }

            if (setpoint >= maxTempLimit)
            {
                setpointUpdated = maxTempLimit;
                return true;
            }

            if (fastMode && setpoint + 10 <= 400)
            {
                setpointUpdated = (short)(setpoint + 10);
                return true;
            }

            if (setpoint + 1 <= 400)
            {
                setpointUpdated = (short)(setpoint + 1);
                return true;
            }

            setpointUpdated = setpoint;
            return false;
        }

        public static bool LowerSetpoint(bool fastMode, short setpoint, out short setpointUpdated, short minTempLimit, short maxTempLimit)
        {
            if (setpoint <= minTempLimit)
            {
                setpointUpdated = minTempLimit;
                return true;
            }

            if (setpoint > maxTempLimit)
            {
                setpoint = maxTempLimit;
            }

            if (fastMode && setpoint - 10 >= minTempLimit)
            {
                setpointUpdated = (short)(setpoint - 10);
                return true;
            }

            if (setpoint - 1 >= minTempLimit)
            {
                setpointUpdated = (short)(setpoint - 1);
                return true;
            }

            setpointUpdated = setpoint;
            return false;
        }

        public static bool ValidTemperature(short temperature) => temperature >= 50 && temperature <= 400;
    }
}
