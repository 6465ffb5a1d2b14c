/*
 * Groups an ApiBeagleAlarm with its FireNotification list, plus result and error strings, in one
 * object.
 */
using ApiService.Models;

namespace ApiService.Models
{
   public class ApiNotificationAlarm
    {
        public ApiBeagleAlarm alarm { get; set; }
        public System.Collections.Generic.List<FireNotification> notifications { get; set; }
        public string result { get; set; }
        public string error { get; set; }
    }
}
