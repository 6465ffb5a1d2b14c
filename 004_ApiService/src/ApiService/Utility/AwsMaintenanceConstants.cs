/*
 * Holds the Amazon S3 bucket name and object key of the XML file that stores the API maintenance
 * mode.
 */
namespace ApiService.Utility
{
    public static class AwsMaintenanceConstants
    {
        public static string AWSS3_BUCKET_NAME = "sw-fota-info-bucket";
        public static string AWSS3_OBJECT_KEY = "api-maintenance-mode.xml";
    }
}
