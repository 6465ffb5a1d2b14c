using System;
using System.Linq;
using System.Text;

namespace AASW08_Lib.Core.Data.Utils
{
    /// <summary>
    /// Text fields of the device structs: ASCII, ended by 0x00 or 0xFF, written in place into the struct's fixed array.
    /// </summary>
    public static partial class HexUtils
    {
        public static string GetString4Class(this byte[] data)
        {
            if (data == null)
                return "";

            int length = 0;
            while (length < data.Length && data[length] != 0x00 && data[length] != 0xFF)
                length++;

            return Encoding.ASCII.GetString(data, 0, length).Trim();
        }

        /// <summary>
        /// Writes <paramref name="value"/> into <paramref name="data"/>: the text, a 0x00 end mark, then <paramref name="fill"/>.
        /// The last byte always stays for the end mark.
        /// </summary>
        public static void SetString4Class(this string value, byte[] data, byte fill = 0x00)
        {
            if (data == null || data.Length == 0)
                return;

            byte[] text = Encoding.ASCII.GetBytes(value ?? "");
            int length = Math.Min(text.Length, data.Length - 1);
            Array.Copy(text, data, length);
            data[length] = 0x00;
            for (int i = length + 1; i < data.Length; i++)
                data[i] = fill;
        }

        public static string AddressToMemory(string addr1, string addr2, string addr3)
        {
            return string.Join(" ", new[] { addr1, addr2, addr3 }.Where(a => !string.IsNullOrWhiteSpace(a)).Select(a => a.Trim()));
        }
    }
}
