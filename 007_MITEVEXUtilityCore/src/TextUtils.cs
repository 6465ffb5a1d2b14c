/*
 * Converts between strings and fixed-size, null-terminated byte buffers. Text is UTF-8 in the
 * public methods, with an ASCII path in the private helpers. Reading stops at the first zero byte.
 * Writing cuts the string to a character limit, then drops trailing characters until the encoded
 * bytes leave room for a terminator.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;


namespace MITEVEX.Utility.Core
{
    public static class TextUtils
    {
        private static void ZeroMemory(byte[] Destination)
        {
            // A null or empty array is left as is.
            for (var i = 0; Destination != null && i < Destination.Length && Destination.Length > 0; i++)
                Destination[i] = 0;
        }
        private static string _ToUTF8String(byte[] buf, bool utf8, string fallback = "")
        {
            if (buf == null)
                return fallback;

            var dataLength = buf.Length;


            // Without a zero byte, the whole array is decoded.
            for (int i = 0; i < buf.Length; i++)
            {
                if (buf[i] == 0)
                {
                    dataLength = i;
                    break;
                }
            }

            // A zero in the first byte, or an empty array, gives the fallback.
            if (dataLength <= 0)
                return fallback;

            if (!utf8)
                return Encoding.ASCII.GetString(buf, 0, dataLength);

            return Encoding.UTF8.GetString(buf, 0, dataLength);
        }

        /// <summary>
        /// The result is always bufferLength bytes long, so a negative bufferLength throws.
        /// </summary>
        private static byte[] _ToUTF8Bytes(string s, int bufferLength, int maxStringLength, bool utf8)
        {
            var buffer = new byte[bufferLength];
            ZeroMemory(buffer);
            if (string.IsNullOrEmpty(s))
                return buffer;
            var stringLength = s.Length;

            if (stringLength > maxStringLength)
                s = s.Substring(0, maxStringLength);

            var nonNullTerminatedBuffer = utf8 ? Encoding.UTF8.GetBytes(s) : Encoding.ASCII.GetBytes(s);

            // Characters are removed one at a time because UTF-8 sizes vary. For example, with
            // bufferLength 6 (5 usable bytes), "héllo" encodes to 6 bytes and is trimmed to
            // "héll", which is 5 bytes.
            while (nonNullTerminatedBuffer.Length > buffer.Length - 1 && !string.IsNullOrEmpty(s))
            {
                s = s.Remove(s.Length - 1 /* Trim(Length-1) is not nice */);
                nonNullTerminatedBuffer = utf8 ? Encoding.UTF8.GetBytes(s) : Encoding.ASCII.GetBytes(s);
            }

            // With bufferLength 0 or 1, nothing fits, so the zeroed buffer is returned.
            if (string.IsNullOrEmpty(s))
                return buffer;
            Array.Copy(nonNullTerminatedBuffer, 0, buffer, 0, nonNullTerminatedBuffer.Length);

            buffer[nonNullTerminatedBuffer.Length] = 0; /* Null-terminate the String */
            return buffer;
        }

        public static string
        ToUTF8String(this byte[] buf, string fallback = "")
        {
            return _ToUTF8String(buf, true, fallback);
        }
        public static byte[]
        ToUTF8Bytes(this string s, int bufferLength, int maxStringLength)
        {
            return _ToUTF8Bytes(s, bufferLength, maxStringLength, true);
        }

        public static void TestGetBytes()
        {
            string str = "";

            var encryptedBytes = new byte[] { 72, 101, 108, 108, 111, 0 };

            // For an empty string, this returns six zero bytes.
            var n = str.ToUTF8Bytes(6, 5);
        }

    }
}

/* End of File */
