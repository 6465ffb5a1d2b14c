/*
 * Supplies the current Unix time in seconds from an SNTP server by caching one server reading in
 * the static _utc and _utc_cached pair and adding the time elapsed on that Stopwatch since it was
 * taken. The public method runs its cache check through SafeLocker on _lock with 1000 as the
 * limit, calling SNTP when nothing is cached or the reading is at least 60 seconds old. It then
 * computes the result from the cached pair outside that call. Exceptions that reach its catch are
 * passed to E.
 */
using System;
using System.Diagnostics;

namespace ApiService.Utility
{
    public class SNTPProvider
    {
        /// <summary>
        /// Provides the current timestamp in seconds since 1970 UTC from an atomic time server using the SNTP protocol
        /// </summary>
        /// <param name="secondsOut">Returns the current time timestamp</param>
        /// <param name="I">Write service log information to this function</param>
        /// <param name="E">Write service log error messages to this function</param>
        /// <returns>TRUE - setting was received OR has been cached - FALSE - not received or unsuccessful</returns>
        public static bool SNTPCurrentTimestampUnixSeconds(out uint secondsOut, Action<string>? I = null, Action<string>? E = null)
        {
            bool locked = false;
            try
            {
                locked = MITEVEX.Utility.Core.Utility.SafeLocker(_lock, 1000, () =>
                 {
                     I?.Invoke("SNTP: Time Requested - checking cache status.");
                     // Refresh when no reading exists or the stopwatch shows 60000 ms or more, so
                     // a reading 75 s old is fetched again.
                     if ((((_utc == 0) || (_utc_cached?.ElapsedMilliseconds >= 60000)) || _utc_cached == null))
                     {
                         SNTP(I);
                     }
                     else
                     {
                         I?.Invoke(string.Format("SNTP: actual time since 1970 UTC {0} and dated since startup of cache {1}", _utc, (uint)(_utc_cached.ElapsedMilliseconds / 1000)));
                     }
                 });
            }
            catch (Exception ex)
            {
                E?.Invoke("SNTP ERROR: Error on instancing: " + ex.Message);
            }
            // This runs even after a failed lock or query, so an earlier stale reading still
            // yields true. For example, _utc 1000000 with 42900 ms elapsed gives 1000042, because
            // milliseconds are integer-divided by 1000.
            if ((_utc > 0) && (_utc_cached != null))
            {
                secondsOut = (_utc + (uint)(_utc_cached.ElapsedMilliseconds / 1000));
                I?.Invoke(string.Format("NTP QUERY: _utc set to {0} and startup elapsed in seconds at this number {1}", _utc, (uint)(_utc_cached.ElapsedMilliseconds / 1000)));
                return true;
            }
            else
            {
                E?.Invoke("SNTP ERROR: being unable to obtain NTP server timestamp value. ERR_Status" + locked.ToString() + "Timestamps: " + _utc.ToString() + "| cache:" + _utc_cached?.ToString());
            }

            // Zero with false is returned only when no reading has been stored.
            secondsOut = 0;
            return false;
        }
        #region PRIVATE
        private static readonly object _lock = new object();
        static uint _utc = 0;
        private static Stopwatch? _utc_cached;

        /// <summary>
        /// Connect the SNTP server
        /// </summary>
        private static void SNTP(Action<string>? I)
        {
            // This is a 48-byte SNTP packet, and first byte 0x1B encodes leap indicator 0, version
            // 3 and mode 3 (client).
            byte[] data = new byte[48];
            data[0] = 0x1B;
            using (var socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork,
                                                       System.Net.Sockets.SocketType.Dgram,
                                                       System.Net.Sockets.ProtocolType.Udp))
            {
                // Uses the first resolved address on UDP port 123. The 3000 ms timeout applies to
                // Receive, which overwrites the request buffer with the reply.
                socket.Connect(new
                               System.Net.IPEndPoint(System.Net.Dns.GetHostEntry("ntp.timehost.example").AddressList[0],
                                                     123));
                socket.ReceiveTimeout = 3000;
                socket.Send(data);
                socket.Receive(data);
                socket.Close();
            }
            // Bytes 40 to 43 hold the seconds of the server's transmit timestamp in network byte
            // order, and SwapEndianness reverses the little-endian read.
            ulong intpart = BitConverter.ToUInt32(data, 40);
            if (intpart == 0) throw new Exception("SNTP_ERROR: Server send 0!" + intpart.ToString());
            ulong seconds = SwapEndianness(intpart);
            DateTime start1900 = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            ulong unix1970starttime =
                (ulong)(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc) - start1900).TotalSeconds;
            // Subtracts 2208988800, the number of seconds from 1900 to 1970.
            var unixtimestamp_seconds = (seconds - unix1970starttime);

            _utc = ((uint)unixtimestamp_seconds);
            _utc_cached = Stopwatch.StartNew();

            I?.Invoke(string.Format("SNTP: server seconds since 1900 {0}, seconds from 1900 to 1970 {1}, unix seconds {2}, cached as {3}", seconds, unix1970starttime, unixtimestamp_seconds, _utc));
            return;
        }

        /// <summary>
        /// Reverses the four low bytes and drops any higher ones, so 0x11223344 becomes 0x44332211.
        /// </summary>
        private static uint SwapEndianness(ulong ct)
        {
            return
                (uint)
                ((((ct) & 0xff) << 24) +
                  (((ct) & 0xff00) << 8) +
                  (((ct) & 0xff0000) >> 8) +
                  (((ct) & 0xff000000) >> 24));
        }

        #endregion
    }
}
