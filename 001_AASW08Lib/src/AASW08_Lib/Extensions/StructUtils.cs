/*
 * Extension helpers for comparing structs, reversing byte arrays and cutting register arrays into
 * size-limited blocks; the reversal and split helpers build new arrays rather than changing their
 * input.
 */
using MITEVEX.Utility.Core;
using AASW08_Lib.Core.Data.Analyzer;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace AASW08_Lib.Extensions
{
    public static class StructUtils
    {
        public static bool CompareStructRaw<T>(this T input, T second) where T : struct
        {
            // GetFields returns only public fields, so private fields take no part in the null
            // check.
            FieldInfo[] all = input.GetType().GetFields();

            foreach (FieldInfo info in all)
            {
                // A field that is null on one side and set on the other decides the result before
                // any serialization, so the raw byte comparison runs only when null-ness matches
                // field by field.
                if (info.GetValue(input) == null && info.GetValue(second) != null || info.GetValue(input) != null && info.GetValue(second) == null)
                {
                    return false;
                }
            }

            var inputRaw = Utility.ToRawByte(input, 0, 0);

            var secondRaw = Utility.ToRawByte(second, 0, 0);

            return DataStructsFunctions.ByteArrayCompare(inputRaw, secondRaw);
        }

        public static byte[] ReverseClone(this byte[] original)
        {
            if (original == null)
            {
                return null;
            }

            byte[] reversed = new byte[original.Length];
            // Element i takes original[Length - 1 - i], so {1, 2, 3} becomes {3, 2, 1}; an empty
            // input gives an empty array.
            for (int i = reversed.Length - 1; i >= 0; i--)
            {
                reversed[i] = original[reversed.Length - i - 1];
            }

            return reversed;
        }

        public static List<ushort[]> SplitToMaxModbus(this ushort[] original, int modbusMaxSize)
        {
            List<ushort[]> newList = new List<ushort[]>();

            // A null or empty input, or a limit of zero or less, returns an empty list.
            if (original != null && original.Length != 0 && modbusMaxSize > 0)
            {
                int remainder = original.Length % modbusMaxSize;

                int integer = original.Length / modbusMaxSize;

                // One block per full chunk plus one for any remainder: 250 values with a limit of
                // 123 give integer 2 and remainder 4, so blocks of 123, 123 and 4.
                for (int jump = 0; jump < integer + (remainder != 0 ? 1 : 0); jump++)
                {
                    int copyLength = Math.Min(modbusMaxSize, original.Length - jump * modbusMaxSize);
                    ushort[] newBytes = new ushort[copyLength];

                    Array.Copy(original, jump * modbusMaxSize, newBytes, 0, newBytes.Length);

                    newList.Add(newBytes);
                }
            }

            return newList;
        }
    }
}
