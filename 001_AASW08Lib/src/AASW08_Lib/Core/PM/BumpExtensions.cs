/*
 * Flags a bump-test record as missing when its last-OK timestamp is invalid or its last status is
 * not OK.
 */
namespace AASW08_Lib.Core.PM
{
    /// <summary>
    /// 震动数据的扩展
    /// </summary>
    public static class BumpExtensions
    {
        public static bool Missing(this DataStructs.SENSOR_BUMPTEST bump) {
            if (!bump.rtcLastOk.RtcIsValid())
            { return true; }
            else if (bump.statusLast != DataStructs.e_MEASURE_STATUS.BUMP_STATUS_OK)
            { return true; }
            // Reached only when the timestamp is valid and the last status is OK.
            return false;
        }
    }
}
