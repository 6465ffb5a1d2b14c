/*
 * Extension methods that build outgoing J1 command frames and join the data from incoming response
 * frames. A string name is turned into a one-byte code by ParseJ1ExternalJ2Command, and
 * J1BuildHeader writes that code into byte 0 of J1Commands.HEADER. J1BuildPayload then appends a
 * protobuf body to that header and writes the body length into bytes 3 and 4. J1GetPayload goes
 * the other way: it takes the data from each response frame and joins it in list order. Every
 * public method catches its own exceptions, logs them through J1ERROR and returns an empty array.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MITEVEX.Utility.Core;

namespace AASW08_Lib.Core.Communication.J1
{
    public static class J1CommandsExtensions
    {
        /// <summary>
        /// Builds the header.
        /// </summary>
        /// <param name="rpc">The RPC name.</param>
        public static byte[] J1BuildHeader(this string rpc)
        {
            // Starts empty so that the catch block can log a valid array even when the failure
            // happens before HEADER is read.
            var commandArray = new byte[0];//Build command array
            try
            {
                commandArray = J1Commands.HEADER.Clona();
                // An unknown name does not throw here: ParseJ1ExternalJ2Command logs it and
                // returns 0, so the header goes out with 0 in byte 0. An empty HEADER makes this
                // index throw, and the catch then returns an empty array.
                commandArray[0] = ParseJ1ExternalJ2Command(rpc);
                return commandArray;
            }
            catch (Exception ex)
            {
                // The first argument is the message and the fourth is the caller tag; the tag is
                // passed explicitly, so it replaces the name that CallerMemberName would supply.
                J1ERROR($"{PublicStrings.ReadString(63155)}{rpc}", commandArray, ex, PublicStrings.ReadString(57566));
                // Callers can test for failure by checking for a zero-length result.
                return new byte[0];
            }
            finally { Array.Resize(ref commandArray, 0); }
        }

        /// <summary>
        /// Builds the payload.
        /// </summary>
        /// <param name="header">The header.</param>
        /// <param name="protobuf">The protobuf.</param>
        public static byte[] J1BuildPayload(this byte[] header, byte[] protobuf)
        {
            // Holds the assembled frame; it stays empty when the protobuf is empty.
            byte[] commandArray = new byte[0];//Build command array
            try
            {
                #region [ - - - Build payload - - - ]
                // A null protobuf throws here and ends in the catch block, which returns an empty
                // array.
                if (protobuf.Length != 0)
                {
                    // The frame is header plus body, with no extra bytes for the length, because
                    // the length goes into existing header bytes 3 and 4. This only works when the
                    // total is at least 5 bytes; otherwise the writes below throw.
                    Array.Resize(ref commandArray, header.Length + protobuf.Length);
                    //Build command data without protocol length bytes
                    Array.Copy(header, 0, commandArray, 0, header.Length);
                    //Insert protobuf
                    Array.Copy(protobuf, 0, commandArray, header.Length, protobuf.Length);
                    //Add payload length
                    byte[] length = BitConverter.GetBytes(unchecked((ushort)protobuf.Length));
                    // BitConverter uses the host byte order, so on little-endian machines byte 3
                    // is the low byte. For example, a 300-byte body (0x012C) gives 0x2C in byte 3
                    // and 0x01 in byte 4. The unchecked cast keeps only the low 16 bits, so a
                    // 70000-byte body is written as 4464.
                    commandArray[3] = length[0];
                    // Only the copy in commandArray is changed; the caller's header array is not
                    // written to.
                    commandArray[4] = length[1];
                    return commandArray.Clona();
                }
                // With an empty body, bytes 3 and 4 are left exactly as they were in the header.
                return header.Clona();
                #endregion
            }
            catch (Exception ex)
            {
                // The header is logged as the data argument so the frame being built shows up in
                // the error log.
                J1ERROR(PublicStrings.ReadString(63156), header, ex, PublicStrings.ReadString(60598));
                return new byte[0];
            }
            finally { Array.Resize(ref commandArray, 0); }
        }

        /// <summary>
        /// Gets the payload.
        /// </summary>
        /// <param name="responses">The responses.</param>
        public static byte[] J1GetPayload(this List<byte[]> responses)
        {
            // Grows one response at a time; an empty or null list returns an empty array.
            byte[] result = new byte[0];
            try
            {
                // Responses are joined in list order, not in order of their part numbers. For
                // example, payloads of 10 and 6 bytes give a 16-byte result with the second
                // payload starting at offset 10.
                for (int i = 0; i < responses.Count; i++)
                {
                    // Responses whose data comes back empty are skipped completely and are not
                    // logged.
                    byte[] payload = responses[i].GetPayload(J1Commands.HEADER_LEN, 3);
                    if (payload.Length != 0)
                    {
                        // The part number is read only for responses that have data. It is logged
                        // before the filter below is applied.
                        ushort partNum = responses[i].GetPartNumber(5);
                        J1DEBUG($"{PublicStrings.ReadString(61360)}{partNum}{PublicStrings.ReadString(60272)}{payload.Length}", PublicStrings.ReadString(58507));
                        // A part number of 65535 is logged but its data is left out of the result.
                        if (partNum != 65535)
                        {
                            int longLen = result.Length;
                            // Each new payload resizes the array by its own length, so the whole
                            // result is reallocated once for every part that is kept.
                            Array.Resize(ref result, longLen + payload.Length);
                            // The data goes at the old length, so earlier parts are never
                            // overwritten.
                            Array.Copy(payload, 0, result, longLen, payload.Length);
                        }
                    }
                }
                return result.Clona();
            }
            catch (Exception ex)
            {
                // A null list fails at responses.Count; the null-conditional here keeps the log
                // call itself from throwing. A null element also throws, and then data from parts
                // already joined is discarded.
                J1ERROR($"{PublicStrings.ReadString(63062)}{responses?.Count}", null, ex, PublicStrings.ReadString(58507));
                return new byte[0];
            }
            finally { Array.Resize(ref result, 0); }
        }

        #region [ - - - J1 command parser from string to byte - - - ]
        /// <summary>
        /// Parses the j1 extension command.
        /// </summary>
        /// <param name="re">The RPC name.</param>
        internal static byte ParseJ1ExternalJ2Command(string re)
        {
            // Returns 0 for any name that is not listed. No case below returns 0, so callers can
            // treat 0 as "not found".
            try
            {
                // The guards are tested from top to bottom and the first match wins. Many codes
                // are reached by two different names, so the map is many-to-one. String ==
                // compares by ordinal value and is case-sensitive, and a null name matches
                // nothing.
                switch (re)
                {
                    // Each guard calls ReadString again when it is reached, so a name near the
                    // end, or one that is missing, goes through every earlier lookup.
                    case var _ when re == PublicStrings.ReadString(61667): return 1;
                    case var _ when re == PublicStrings.ReadString(58778): return 2;

                    case var _ when re == PublicStrings.ReadString(60061): return 16;
                    case var _ when re == PublicStrings.ReadString(62958): return 16;
                    case var _ when re == PublicStrings.ReadString(59650): return 17;
                    case var _ when re == PublicStrings.ReadString(57919): return 17;
                    case var _ when re == PublicStrings.ReadString(59571): return 18;
                    case var _ when re == PublicStrings.ReadString(61835): return 18;
                    case var _ when re == PublicStrings.ReadString(63439): return 19;
                    case var _ when re == PublicStrings.ReadString(58549): return 19;
                    case var _ when re == PublicStrings.ReadString(58690): return 20;
                    case var _ when re == PublicStrings.ReadString(62088): return 20;
                    case var _ when re == PublicStrings.ReadString(62896): return 21;
                    case var _ when re == PublicStrings.ReadString(60453): return 22;
                    case var _ when re == PublicStrings.ReadString(62286): return 23;
                    case var _ when re == PublicStrings.ReadString(63195): return 24;
                    case var _ when re == PublicStrings.ReadString(61445): return 24;
                    case var _ when re == PublicStrings.ReadString(63714): return 25;
                    case var _ when re == PublicStrings.ReadString(59891): return 25;
                    case var _ when re == PublicStrings.ReadString(63591): return 26;
                    case var _ when re == PublicStrings.ReadString(61976): return 39;
                    case var _ when re == PublicStrings.ReadString(60107): return 40;
                    case var _ when re == PublicStrings.ReadString(60705): return 41;

                    case var _ when re == PublicStrings.ReadString(59935): return 27;
                    case var _ when re == PublicStrings.ReadString(60129): return 27;
                    case var _ when re == PublicStrings.ReadString(59583): return 34;
                    case var _ when re == PublicStrings.ReadString(62782): return 34;
                    case var _ when re == PublicStrings.ReadString(63409): return 35;
                    case var _ when re == PublicStrings.ReadString(62406): return 35;
                    case var _ when re == PublicStrings.ReadString(60727): return 36;
                    case var _ when re == PublicStrings.ReadString(58356): return 36;
                    case var _ when re == PublicStrings.ReadString(59423): return 37;
                    case var _ when re == PublicStrings.ReadString(62705): return 37;
                    case var _ when re == PublicStrings.ReadString(61458): return 38;
                    case var _ when re == PublicStrings.ReadString(59452): return 38;

                    case var _ when re == PublicStrings.ReadString(58522): return 28;
                    case var _ when re == PublicStrings.ReadString(57586): return 28;

                    case var _ when re == PublicStrings.ReadString(60519): return 29;
                    case var _ when re == PublicStrings.ReadString(60840): return 29;

                    case var _ when re == PublicStrings.ReadString(61829): return 30;
                    case var _ when re == PublicStrings.ReadString(57478): return 30;

                    case var _ when re == PublicStrings.ReadString(58236): return 31;
                    case var _ when re == PublicStrings.ReadString(62332): return 31;

                    case var _ when re == PublicStrings.ReadString(58537): return 32;
                    case var _ when re == PublicStrings.ReadString(60850): return 32;
                    case var _ when re == PublicStrings.ReadString(63236): return 33;

                    case var _ when re == PublicStrings.ReadString(59454): return 48;
                    case var _ when re == PublicStrings.ReadString(63190): return 48;
                    case var _ when re == PublicStrings.ReadString(60377): return 49;
                    case var _ when re == PublicStrings.ReadString(59642): return 49;
                    case var _ when re == PublicStrings.ReadString(59381): return 50;
                    case var _ when re == PublicStrings.ReadString(60228): return 50;
                    case var _ when re == PublicStrings.ReadString(58252): return 51;

                    case var _ when re == PublicStrings.ReadString(63039): return 71;
                    case var _ when re == PublicStrings.ReadString(60237): return 71;
                    case var _ when re == PublicStrings.ReadString(59479): return 72;
                    case var _ when re == PublicStrings.ReadString(63166): return 72;
                    case var _ when re == PublicStrings.ReadString(61675): return 73;
                    case var _ when re == PublicStrings.ReadString(60941): return 74;

                    case var _ when re == PublicStrings.ReadString(60561): return 52;
                    case var _ when re == PublicStrings.ReadString(61919): return 52;
                    case var _ when re == PublicStrings.ReadString(61470): return 53;
                    case var _ when re == PublicStrings.ReadString(61991): return 53;
                    case var _ when re == PublicStrings.ReadString(59269): return 54;
                    case var _ when re == PublicStrings.ReadString(62848): return 55;
                    case var _ when re == PublicStrings.ReadString(61725): return 56;
                    case var _ when re == PublicStrings.ReadString(63006): return 56;
                    case var _ when re == PublicStrings.ReadString(59548): return 57;
                    case var _ when re == PublicStrings.ReadString(61962): return 58;
                    case var _ when re == PublicStrings.ReadString(59143): return 59;
                    case var _ when re == PublicStrings.ReadString(63489): return 59;
                    case var _ when re == PublicStrings.ReadString(61457): return 60;
                    case var _ when re == PublicStrings.ReadString(61726): return 61;
                    case var _ when re == PublicStrings.ReadString(59443): return 61;
                    case var _ when re == PublicStrings.ReadString(60281): return 62;
                    case var _ when re == PublicStrings.ReadString(59007): return 62;
                    case var _ when re == PublicStrings.ReadString(60498): return 63;
                    case var _ when re == PublicStrings.ReadString(62515): return 63;
                    case var _ when re == PublicStrings.ReadString(58409): return 64;
                    case var _ when re == PublicStrings.ReadString(63660): return 64;
                    case var _ when re == PublicStrings.ReadString(62273): return 65;
                    case var _ when re == PublicStrings.ReadString(58445): return 65;
                    case var _ when re == PublicStrings.ReadString(58901): return 66;
                    case var _ when re == PublicStrings.ReadString(63664): return 67;
                    case var _ when re == PublicStrings.ReadString(63445): return 67;
                    case var _ when re == PublicStrings.ReadString(60273): return 68;
                    case var _ when re == PublicStrings.ReadString(60502): return 68;
                    case var _ when re == PublicStrings.ReadString(57699): return 69;
                    case var _ when re == PublicStrings.ReadString(63206): return 69;
                    case var _ when re == PublicStrings.ReadString(62000): return 70;

                    case var _ when re == PublicStrings.ReadString(61370): return 81;
                    case var _ when re == PublicStrings.ReadString(63015): return 81;
                    case var _ when re == PublicStrings.ReadString(58213): return 82;
                    case var _ when re == PublicStrings.ReadString(59402): return 82;
                    case var _ when re == PublicStrings.ReadString(61915): return 83;
                    case var _ when re == PublicStrings.ReadString(62653): return 83;
                    case var _ when re == PublicStrings.ReadString(58918): return 84;
                    case var _ when re == PublicStrings.ReadString(63363): return 85;

                    default:
                        // Thrown only to reach the local catch, which logs it together with the
                        // rejected name.
                        throw new Exception($"{PublicStrings.ReadString(58482)}{re}{PublicStrings.ReadString(58850)}");
                }
            }
            catch (Exception ex)
            {
                // The error is logged without the byte data, because no frame exists yet at this
                // point.
                Logger.E(PublicStrings.ReadString(58263), ex, PublicStrings.ReadString(60478));
                return 0;
            }
        }
        #endregion

        /// <summary>
        /// Writes a debug log entry with no data and no length. If a call leaves out caller, the
        /// compiler fills in the calling member's name. The shown call passes a string explicitly
        /// instead.
        /// </summary>
        private static void J1DEBUG(string message, [CallerMemberName] string caller = "J1EXT_I")
        {
            Logger.DS(message, default(byte[]), default(int?), caller);
        }

        /// <summary>
        /// Writes an error log entry with an optional frame and exception. As in J1DEBUG, an
        /// explicit caller argument replaces the member name the compiler would supply, and every
        /// shown call passes one.
        /// </summary>
        private static void J1ERROR(string message, byte[] data = null, Exception ex = null, [CallerMemberName] string caller = "J1EXT_E")
        {
            Logger.ES(message, data, ex, caller);
        }
    }
}
