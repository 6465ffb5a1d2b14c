using System;
using static AASW08_Lib.Core.Communication.CommunicationEnums;

namespace AASW08_Lib.Core.Communication
{
    public static partial class CommandConstants
    {
        /// <summary>
        /// What the analyzer's printer is asked to print (argument of the print frame).
        /// </summary>
        public enum e_PrintTicket : byte
        {
            PRINT_TEST_LOGO = 0x10,
            PRINT_UPDATE_LOGO = 0x11,
            MeasureList = 0x12,
        }

        /// <summary>
        /// State of the analyzer's printer, as the print answer gives it (two bytes, little endian).
        /// </summary>
        public enum e_PrintStatus : ushort
        {
            STATUS_READY = 0x0000,
            NoServiceInPrinter = 0x0001,
            PinterError = 0x0002,
            PRINT_NOT_AVAIBLE = 0xFFFF,
            Starting = 0x0100, Printing = 0x0101, NoFile = 0x0102,
        }
    }
}
