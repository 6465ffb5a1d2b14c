/*
 * Converts strings to and from reversed byte buffers: each encoder fills a buffer and then mirrors
 * it end to end, and each decoder reverses a copy before reading, so an encoder and its decoder
 * undo each other's reversal.
 */
using AASW08_Lib.Core.Data.Utils;
using System;
using System.Text;

namespace AASW08_Lib.Extensions
{
    public static class ASCIIUtils
    {
        public static byte[] GetASCIIBytes(this string input, int bytesLength)
        {
            byte[] buf = new byte[bytesLength];

            input.SetString4Class(buf);

            Array.Reverse(buf);

            return buf;
        }


        public static string GetASCIIString(this byte[] buf)
        {
            var rev = StructUtils.ReverseClone(buf);
            return rev.GetString4Class();
        }

        public static byte[] GetASCIIBytesForSerial(this string input)
        {
            byte[] buf = new byte[16];

            // At most 16 characters are copied and the rest stays zero, so "ABC" ends as C, B, A
            // in bytes 13 to 15 with zeros before it.
            Encoding.ASCII.GetBytes(input, 0, Math.Min(input.Length, 16), buf, 0);

            Array.Reverse(buf);

            return buf;
        }


        public static string GetASCIIStringForSerial(this byte[] buf)
        {
            if (buf == null) return "";
            // The reversal works on a copy, so the caller's buffer keeps its order.
            var rev = StructUtils.ReverseClone(buf);
            return Encoding.ASCII.GetString(rev);
        }
    }
}
