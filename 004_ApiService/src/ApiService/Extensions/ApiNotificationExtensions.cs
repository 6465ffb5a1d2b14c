/*
 * Posts an alarm notification as JSON to the version 2 alarm path, either on a given host or on a
 * fixed default root, and returns the server's reply deserialized into the same model. A
 * non-success status yields null instead of an exception, while failures thrown by the HTTP call
 * itself reach the caller.
 */
using System.Threading.Tasks;
using System.Net.Http.Headers;
using System.Net.Http;
using ApiService.Utility;
using MITEVEX.Utility.Core;

namespace ApiService.Extensions
{
    public static class ApiNotificationExtensions
    {
        /// <summary>
        ///     Extension method that exploits the api/v2/notification/alarm
        /// </summary>
        /// <param name="notification"></param>
        /// <param name="uri"></param>
        /// <param name="bearerToken"></param>
        /// <returns></returns>
        public static async Task<Models.ApiNotification> SendAlarm( this Models.ApiNotification notification, string uri, string bearerToken )
        {
            // A new client is created and disposed on every call, so the authorization header set
            // next applies to this request only.
            using ( var c = new HttpClient() )
            {
                c.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue( GalreliaUser.AUTH_PREAMBLE, bearerToken );

                // Scheme, host and port of the given uri are kept; any path in it is replaced by
                // the alarm endpoint.
                var retUri = new System.UriBuilder( uri );

                retUri.Path = $"{ApiConstants.API_NOTIFICATION_ALARM(ApiConstants.API_V2)}";

                // StringContent starts as text/plain, so the content type is switched to JSON
                // before sending.
                var json = new StringContent( notification.SerializeObject() );

                json.Headers.ContentType = new MediaTypeHeaderValue( "application/json" );

                using ( var r = await c.PostAsync( retUri.ToString(), json ) )
                {
                    // On success the body is parsed as the same notification type; otherwise
                    // control leaves both using blocks and reaches the null return.
                    if ( r.IsSuccessStatusCode == true )
                    {
                        return (await r.Content.ReadAsStringAsync()).DeserializeObject<Models.ApiNotification>();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Overload for <see cref="SendAlarm(Models.ApiNotification, string, string)"/> using <see cref="ApiConstants.API_ROOT_GALRELIA"/>
        /// </summary>
        /// <param name="notification"></param>
        /// <param name="bearerToken"></param>
        /// <returns></returns>
        public static async Task<Models.ApiNotification> SendAlarm( this Models.ApiNotification notification, string bearerToken )
        {
            // Forwards to the uri overload with the default root; the positional token after the
            // named argument is allowed because it stays in its own position.
            return await notification.SendAlarm( uri: ApiConstants.API_ROOT_GALRELIA, bearerToken );
        }
    }

}
