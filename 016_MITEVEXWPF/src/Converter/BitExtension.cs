/*
 * Extension methods that isolate one bit of a uint or ushort register; each BitIsOn simply tests
 * whether the matching Bit result is non-zero.
 */
using System;

namespace MITEVEX.WPF.Converter
{
    public static class BitExtension
    {
        public static long Bit(this uint register, byte index0based)
        {
            // Returns the bit's weight, not 0 or 1: index 3 on register 10 gives 8.
            return register & (1 << index0based);
        }

        public static bool BitIsOn(this uint register, byte index0based)
        {
            return register.Bit(index0based) != 0;
        }

        public static long Bit(this ushort register, byte index0based)
        {
            return register & (1 << index0based);
        }

        public static bool BitIsOn(this ushort register, byte index0based)
        {
            return register.Bit(index0based) != 0;
        }

    }
}
