using System;
using ApiService.Models;
using MITEVEX.Lang.Core;

namespace ApiService.Extensions
{
    public static class AwsMaintenanceExtensions
    {
        /// <returns>True if there is no message yet, or an error is reported and the polling timer has elapsed</returns>
        public static bool ToRefreshStatus( this AwsMaintenanceMessageHandler handler )
        {
            if ( handler?.AwsMessage == null )
            {
                //  means the singleton has been created, we're probably calling it for the first time

                return true;
            }

            if ( handler.AwsMessage.error > 0 )     // means error has occurred
            {
                return handler.PollingTimerElapsed();
            }

            return false;
        }

        public static bool PollingTimerElapsed( this AwsMaintenanceMessageHandler handler )
        {
            return handler.LastRead < DateTime.Now.AddSeconds( -Math.Max( 120, handler.AwsMessage.timer_polling_s ) );
        }

        public static bool ToErrorBlockingStatus( this AwsMaintenanceMessageHandler handler )
        {
            if ( handler?.AwsMessage == null )
                return false;

            if ( handler.AwsMessage.error > 0 )
                return handler.AwsMessage.block_user;

            return false;
        }

        public static string ToErrorBlockingMessage( this AwsMaintenanceMessageHandler handler, e_Languages language )
        {
            try
            {
                return handler.AwsMessage.message[(int)language+""];
            }
            catch
            {
                try
                {
                    return handler.AwsMessage.message["6"];
                }
                catch
                {
                    return "";
                }
            }
        }
    }
}
