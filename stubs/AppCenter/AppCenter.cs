// Stand-in for Microsoft.AppCenter (not served here). There is no telemetry service to reach: nothing is sent.
using System;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}
