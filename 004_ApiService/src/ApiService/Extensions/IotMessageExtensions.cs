/*
 * Builds a device identifier from the message's Mac and its first two payload entries, so the
 * payload must hold at least two.
 */
using ApiService.Models;
using ApiService.Utility;

namespace ApiService.Extensions
{
    public static class IotMessageExtensions
    {
        public static string ToDmac( this IotMessageData msg )
        {
            return ApiUtility.GetGMAC(msg.Mac, msg.Message[0], msg.Message[1]);
        }
    }
}
