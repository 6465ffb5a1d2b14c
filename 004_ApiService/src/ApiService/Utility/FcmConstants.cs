/*
 * Defines fixed string keys for a message's title, body and id, and for a device's mac, type and
 * number.
 */
namespace ApiService.Utility
{
    public class FcmConstants
    {
        public const string FcmDataTitle = "title";
        public const string FcmDataBody = "body";
        public const string FcmDataId = "fcmId";
        public const string FcmDeviceMac = "dev_mac";
        public const string FcmDeviceType = "dev_type";
        public const string FcmDeviceNumber = "dev_number";
    }
}
