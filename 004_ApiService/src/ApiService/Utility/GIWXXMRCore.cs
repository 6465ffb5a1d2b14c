/*
 * Steps a short setpoint up or down within limits given by the caller, and checks a temperature
 * against a fixed range. Each step method first pulls an out-of-range setpoint to the nearer
 * limit. It then tries the fast step when fastMode is set, and otherwise or on overshoot the slow
 * step. True comes back with the new value. False means neither step fits, and the setpoint comes
 * back as clamped.
 */
namespace ApiService.Utility
{
    public static class GIWXXMRCore
    {
        public static bool RaiseSetpoint(bool fastMode, short setpoint, out short setpointUpdated, short minTempLimit, short maxTempLimit)
        {
            // A setpoint below the minimum is lifted to it first, so the step starts from the
            // minimum.
            if (setpoint < minTempLimit)
            {
                setpoint = minTempLimit;
            }

            // At or above the maximum, the result is pinned to the maximum and still reported as a
            // success.
            if (setpoint >= maxTempLimit)
            {
                setpointUpdated = maxTempLimit;
                return true;
            }

            // A fast step that would pass the maximum does not fail here. Control falls through to
            // try the slower step.
            if (fastMode && setpoint + GIWXXMRConstants.TEMP_VALUE_FAST_STEP <= maxTempLimit)
            {
                setpointUpdated = (short)(setpoint + GIWXXMRConstants.TEMP_VALUE_FAST_STEP);
                return true;
            }

            if (setpoint + GIWXXMRConstants.TEMP_VALUE_SLOW_STEP <= maxTempLimit)
            {
                setpointUpdated = (short)(setpoint + GIWXXMRConstants.TEMP_VALUE_SLOW_STEP);
                return true;
            }

            // Neither step fits under the maximum, so the setpoint is returned unchanged except
            // for any clamping to the minimum.
            setpointUpdated = setpoint;
            return false;
        }

        /// <summary>
        /// Mirrors RaiseSetpoint. It tests the minimum first, then clamps a value above the
        /// maximum, then tries the fast and slow steps downward.
        /// </summary>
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

            if (fastMode && setpoint - GIWXXMRConstants.TEMP_VALUE_FAST_STEP >= minTempLimit)
            {
                setpointUpdated = (short)(setpoint - GIWXXMRConstants.TEMP_VALUE_FAST_STEP);
                return true;
            }

            if (setpoint - GIWXXMRConstants.TEMP_VALUE_SLOW_STEP >= minTempLimit)
            {
                setpointUpdated = (short)(setpoint - GIWXXMRConstants.TEMP_VALUE_SLOW_STEP);
                return true;
            }

            setpointUpdated = setpoint;
            return false;
        }

        /// <summary>
        /// The check is inclusive from TEMP_DEFROST_DEF to TEMP_VALUE_MAX. It ignores the per-call
        /// limits that the step methods take.
        /// </summary>
        public static bool ValidTemperature(short temperature) => temperature >= GIWXXMRConstants.TEMP_DEFROST_DEF && temperature <= GIWXXMRConstants.TEMP_VALUE_MAX;
    }
}
