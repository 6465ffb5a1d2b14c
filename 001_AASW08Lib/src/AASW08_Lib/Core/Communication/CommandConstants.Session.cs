using System;
using static AASW08_Lib.Core.Communication.CommunicationEnums;

namespace AASW08_Lib.Core.Communication
{
    /// <summary>
    /// The frames the program's session service sends besides those of the session managers: restart, delete the
    /// memories, the alarms page, the sensor correction (linearisation) block.
    /// </summary>
    public static partial class CommandConstants
    {
        public const byte REBOOT_FUNCTION = 0x04;
        public const byte DELETE_RECORDS_FUNCTION = 0x21;
        public const byte PRODUCTION_FLEX_READ_FUNCTION = 0x40;
        public const byte PRODUCTION_FLEX_WRITE_FUNCTION = 0x41;

        /// <summary>
        /// Argument 2 of a configuration write that carries the alarms (argument 1 its half, 1 or 2).
        /// </summary>
        public const byte WRITE_ALARMS_CODE = 11;

        public static byte[] REBOOT => Frame(REBOOT_FUNCTION);

        /// <summary>
        /// Deletes the memories from <paramref name="records"/> (1-based) on.
        /// </summary>
        public static byte[] DELETE_RECORDS(e_CommandPrivilege privilege, ushort records)
            => Frame(DELETE_RECORDS_FUNCTION, (byte)(records & 0xFF), (byte)(records >> 8), privilege: privilege);

        /// <summary>
        /// Reads <paramref name="length"/> bytes from <paramref name="offset"/> of the production block of a sensor (1-based).
        /// </summary>
        public static byte[] PRODUCTION_K2_FLEX_READ(byte sensor1Based, ushort offset, ushort length)
            => Frame(PRODUCTION_FLEX_READ_FUNCTION, sensor1Based, 0, BitConverter.GetBytes(offset).Concat(BitConverter.GetBytes(length)), e_CommandPrivilege.MANUF);

        /// <summary>
        /// Writes <paramref name="data"/> at <paramref name="offset"/> of the production block of a sensor (1-based).
        /// </summary>
        public static byte[] PRODUCTION_K2_FLEX_WRITE(byte sensor1Based, ushort offset, byte[] data)
            => Frame(PRODUCTION_FLEX_WRITE_FUNCTION, sensor1Based, 0, BitConverter.GetBytes(offset).Concat(data), e_CommandPrivilege.MANUF);

        private static byte[] Concat(this byte[] a, byte[] b)
        {
            byte[] all = new byte[a.Length + b.Length];
            Array.Copy(a, all, a.Length);
            Array.Copy(b, 0, all, a.Length, b.Length);
            return all;
        }
    }
}
