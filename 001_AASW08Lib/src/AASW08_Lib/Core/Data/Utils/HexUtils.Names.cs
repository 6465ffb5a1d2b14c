using System;
using System.Linq;

namespace AASW08_Lib.Core.Data.Utils
{
    public static partial class HexUtils
    {
        /// <summary>
        /// The customer name as a record keeps it, in one field: "surname name" or "name surname".
        /// <paramref name="failed"/> is true when both are empty.
        /// </summary>
        public static string MapNameSurname(bool surnameFirst, string name, string surname, out bool failed)
        {
            string first = (surnameFirst ? surname : name)?.Trim();
            string second = (surnameFirst ? name : surname)?.Trim();
            string joined = string.Join(" ", new[] { first, second }.Where(s => !string.IsNullOrEmpty(s)));
            failed = joined.Length == 0;
            return joined;
        }

        /// <summary>
        /// An address split into the three address lines of a record, one line each; lines after the third go into the third.
        /// <paramref name="failed"/> is true when the address has more than three lines.
        /// </summary>
        public static string[] SplitAddress(string address, out bool failed)
        {
            string[] lines = (address ?? "").Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None).Select(l => l.Trim()).ToArray();
            failed = lines.Length > 3;
            string[] addr = new string[3] { "", "", "" };
            for (int i = 0; i < lines.Length; i++)
                addr[Math.Min(i, 2)] = i < 3 ? lines[i] : addr[2] + " " + lines[i];
            return addr;
        }
    }
}
