using System;
using AASW08_Lib.Core.Data.Analyzer;
using static AASW08_Lib.Core.Communication.CommunicationEnums;

namespace AASW08_Lib.Core.Communication
{
    /// <summary>
    /// The frames the program's K analyzer service sends besides those of the session managers: the datalogger, a manual save,
    /// the print, the receipt headers, the maintenance reminder, the statistics, the operators, the user fuels and the memory writes.
    /// </summary>
    public static partial class CommandConstants
    {
        public const byte MAINTENANCE_FUNCTION = 0x17;
        public const byte HEADERS_FUNCTION = 0x18;
        public const byte DATA_STATS_FUNCTION = 0x19;
        public const byte WRITE_RECORD_FUNCTION = 0x22;
        public const byte WRITE_SAMPLE_FUNCTION = 0x23;
        public const byte WRITE_FUELS_FUNCTION = 0x2B;
        public const byte DATA_LOGGER_FUNCTION = 0x3A;
        public const byte SAVE_SAMPLE_FUNCTION = 0x3B;
        public const byte PRINT_FUNCTION = 0x3C;

        /// <summary>
        /// Argument 2 of a configuration write that carries the operators (argument 1 its half, 1 or 2).
        /// </summary>
        public const byte WRITE_OPERATORS_CODE = 12;

        /// <summary>
        /// Argument 2 of a fuel write: a user fuel (argument 1 its number among the user fuels, 1-based).
        /// </summary>
        public const byte USER_FUEL = 1;

        /// <summary>
        /// Where the printer state (two bytes, little endian) stands in the print answer.
        /// </summary>
        public const int PRINT_RESPONSE_STATUS_POSITION = HEADER_LENGTH;

        public static byte[] MAINTENANCE_REQ => Frame(MAINTENANCE_FUNCTION);
        public static byte[] MAINTENANCE_WRITE(byte[] maintenance) => Frame(MAINTENANCE_FUNCTION, 1, 0, maintenance, e_CommandPrivilege.DEALER);

        public static byte[] SCONTRIONHEADERS_ALL_REQ => Frame(HEADERS_FUNCTION);

        /// <summary>
        /// Writes the receipt headers (512 bytes) in two halves: <paramref name="firstHalf"/> the first 256 bytes, else the rest.
        /// </summary>
        public static byte[] SCONTRINOHEADERS_WRITE(byte[] headers, bool firstHalf)
            => Frame(HEADERS_FUNCTION, 1, (byte)(firstHalf ? 1 : 2), headers.SubArray(firstHalf ? 0 : 256, Math.Min(256, headers.Length - (firstHalf ? 0 : 256))), e_CommandPrivilege.OPERATOR);

        public static byte[] DATA_STATS => Frame(DATA_STATS_FUNCTION);

        /// <summary>
        /// Starts, pauses, resumes or stops the datalogger of the analysis in progress.
        /// </summary>
        public static byte[] DATA_LOGGER_StartStopPause(e_AnalysisDataloggerCmd command) => Frame(DATA_LOGGER_FUNCTION, (byte)command);

        /// <summary>
        /// Saves the current analysis once, as sample <paramref name="count"/>.
        /// </summary>
        public static byte[] SAVE_SAMPLE(e_CommandPrivilege privilege, byte count) => Frame(SAVE_SAMPLE_FUNCTION, count, privilege: privilege);

        /// <summary>
        /// A print: the step, two arguments (a memory and its sample, or a logo) and what to print.
        /// </summary>
        public static byte[] PRINT(ushort step, ushort first, ushort second, e_PrintTicket ticket)
        {
            byte[] payload = new byte[6];
            BitConverter.GetBytes(step).CopyTo(payload, 0);
            BitConverter.GetBytes(first).CopyTo(payload, 2);
            BitConverter.GetBytes(second).CopyTo(payload, 4);
            return Frame(PRINT_FUNCTION, (byte)ticket, 0, payload);
        }

        /// <summary>
        /// Writes part <paramref name="part"/> (0 the record, 1 its check) of memory <paramref name="record"/>.
        /// </summary>
        public static byte[] WRITE_RECORD(e_CommandPrivilege privilege, ushort record, byte part, byte[] data)
            => Frame(WRITE_RECORD_FUNCTION, (byte)(record & 0xFF), (byte)(record >> 8), new[] { part }.Concat(data), privilege);

        /// <summary>
        /// Writes part <paramref name="part"/> of a sample of memory <paramref name="record"/>.
        /// </summary>
        public static byte[] WRITE_SAMPLE(e_CommandPrivilege privilege, ushort record, byte part, byte[] data)
            => Frame(WRITE_SAMPLE_FUNCTION, (byte)(record & 0xFF), (byte)(record >> 8), new[] { part }.Concat(data), privilege);
    }
}
