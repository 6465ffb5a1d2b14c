/*
 * Extension methods on raw byte arrays that frame, read and answer protocol commands. Outgoing
 * data gets a two-byte CRC appended and is then COBS-encoded. Incoming buffers go the reverse way:
 * they are COBS-decoded, CRC-checked and stripped before their header fields are read. Fields such
 * as data length, remaining frames and privilege sit at indexes that CommunicationUtils picks from
 * the device family and VCom layer, and PM-family devices are routed to the Pm* extensions. The
 * ACK and NACK builders make a raw reply and run it through the same CRC and COBS step, so both
 * ends must use the same addon string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using static AASW08_Lib.Core.Communication.CommunicationEnums;
using AASW08_Lib.Core.Communication.PM;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;

namespace AASW08_Lib.Core.Communication
{
    public static class CommandExtensions
    {
        #region CG00

        /// <summary>
        /// Makes a copy through Array.Clone, which for a byte array holds its own copy of every
        /// value; a null array throws NullReferenceException.
        /// </summary>
        public static byte[] Clona(this byte[] original)
        {
            return original.Clone() as byte[];
        }

        public static byte[] AppendCRCAndEncodeCOBS(this byte[] command, string addon = "")
        {
            // The CRC covers the command and the addon string and is split by BitConverter in host
            // byte order, so crc[0] is the low byte on little-endian hosts; DecodeCOBSAndCheckCRC
            // reads it back in the same order.
            byte[] crc = BitConverter.GetBytes(CommunicationUtils.CalcCRC(command, addon));

            byte[] cmdCrc = new byte[command.Length + 2];
            Array.Copy(command, 0, cmdCrc, 0, command.Length);
            cmdCrc[cmdCrc.Length - 2] = crc[0];
            cmdCrc[cmdCrc.Length - 1] = crc[1];

            byte[] encoded = CommunicationUtils.EncodeCOBS(cmdCrc, true);

            return encoded;
        }

        /// <summary>
        /// Reverses AppendCRCAndEncodeCOBS. It returns an empty array when the buffer is null or
        /// empty, when decoding throws, when fewer than three bytes remain or when the CRC does not
        /// match, so callers only need to test for length zero.
        /// </summary>
        public static byte[] DecodeCOBSAndCheckCRC(this byte[] buffer, string addon)
        {
            if (buffer != null)
            {
                if (buffer.Length > 0)
                {
                    byte[] temp = new byte[] { };

                    try
                    {
                        temp = CommunicationUtils.DecodeCOBS(buffer, 2);
                    }
                    catch (Exception ex)
                    {
                        Logger.E("AppendCRCAndEncodeCOBS", ex, "{2F584DC6-ECEB-4a49-9E17-A383015BA937}");
                    }

                    // At least one payload byte must come before the two CRC bytes; e.g. 5 decoded
                    // bytes give a 3-byte command with the CRC at indexes 3 and 4. A failed decode
                    // leaves temp empty, which also stops here.
                    if (temp.Length > 2)
                    {
                        ushort crc = 0;

                        try { crc = BitConverter.ToUInt16(temp, temp.Length - 2); }
                        catch (Exception ex)
                        {
                            Logger.E("AppendCRCAndEncodeCOBS", ex, "{2F584DC6-ECEB-4a49-9E17-A383015BA937}");
                        }

                        byte[] decoded = new byte[temp.Length - 2];
                        Array.Copy(temp, 0, decoded, 0, temp.Length - 2);
                        Array.Resize(ref temp, 0);
                        temp = null;

                        if (CommunicationUtils.CheckCRC(decoded, addon, crc, false))
                        {
                            return decoded;
                        }
                    }
                }
            }

            return new byte[0];
        }

        /// <summary>
        /// PM devices use their own layout, and VCom-protocol frames carry the level as one byte at
        /// PRIVILEGES_LEVEL_INDEX; any other family is treated as the lowest level, OPERATOR.
        /// </summary>
        public static e_CommandPrivilege GetPrivilege(this byte[] command, e_DeviceFamily family, e_VComLayer layer)
        {
            if (CommunicationUtils.IsPmFamily(family))
                return command.PmGetPrivilege();

            if (CommunicationUtils.VComProtocol(family, layer))
                return (e_CommandPrivilege)command[CommandConstants.PRIVILEGES_LEVEL_INDEX];

            return e_CommandPrivilege.OPERATOR;
        }

        /// <summary>
        /// A family that is neither PM nor VCom-protocol leaves the command unchanged.
        /// </summary>
        public static void SetPrivilege(this byte[] command, e_CommandPrivilege privilege, e_DeviceFamily family, e_VComLayer layer)
        {
            if (CommunicationUtils.IsPmFamily(family))
                command.PmSetFlag(1, privilege);
            
            else if (CommunicationUtils.VComProtocol(family, layer))
                command[CommandConstants.PRIVILEGES_LEVEL_INDEX] = (byte)privilege;
        }

        #endregion

        #region CD00

        public static ushort GetDataLength(this byte[] frame, e_DeviceFamily family, e_VComLayer layer)
        {
            return frame.GetPartLength(CommunicationUtils.ProtocolPartLengthIndex(family, layer));
        }

        /// <summary>
        /// Reads a 16-bit value from two consecutive bytes in host byte order. Both bytes must be
        /// in range (index 4 needs at least 6 bytes), otherwise 0 is returned. E.g. bytes 0x10,
        /// 0x02 read as 0x0210 = 528 on a little-endian host.
        /// </summary>
        public static ushort GetPartLength(this byte[] data, int lengthLowIndex)
        {
            ushort result = 0;

            if (data.Length > lengthLowIndex + 1)
            {
                byte[] part = new byte[2];
                Array.Copy(data, lengthLowIndex, part, 0, part.Length);

                try
                {
                    result = BitConverter.ToUInt16(part, 0);
                }
                catch { }

                Array.Resize(ref part, 0);
            }

            return result;
        }

        /// <summary>
        /// Mirrors GetPartLength and does nothing when the two bytes do not fit, so the frame must
        /// already have its full size.
        /// </summary>
        public static void SetPartLength(this byte[] data, int lengthLowIndex, ushort partLength)
        {
            if (data.Length > lengthLowIndex + 1)
            {
                byte[] lengths = BitConverter.GetBytes(partLength);
                data[lengthLowIndex] = lengths[0];
                data[lengthLowIndex + 1] = lengths[1];
            }
        }

        #endregion

        #region CF00

        public static ushort GetRemainingFrames(this byte[] frame, e_DeviceFamily family, e_VComLayer layer)
        {
            return frame.GetPartNumber(CommunicationUtils.ProtocolPartNumberIndex(family, layer));
        }

        /// <summary>
        /// Uses the same two-byte read as GetPartLength, here for the remaining-frames field.
        /// </summary>
        public static ushort GetPartNumber(this byte[] data, int partLowIndex)
        {
            ushort result = 0;

            if (data.Length > partLowIndex + 1)
            {
                byte[] part = new byte[2];
                Array.Copy(data, partLowIndex, part, 0, part.Length);

                try
                {
                    result = BitConverter.ToUInt16(part, 0);
                }
                catch { }

                Array.Resize(ref part, 0);
            }

            return result;
        }

        public static void SetPartNumber(this byte[] data, int partLowIndex, ushort partNumber)
        {
            if (data.Length > partLowIndex + 1)
            {
                byte[] lengths = BitConverter.GetBytes(partNumber);
                data[partLowIndex] = lengths[0];
                data[partLowIndex + 1] = lengths[1];
            }
        }

        #endregion

        #region CI00

        /// <summary>
        /// Only PM families are handled; any other family throws NotImplementedException, so
        /// callers must check the family first.
        /// </summary>
        public static List<byte[]> BuildFrames(this byte[] lastRequest, byte[] payload, e_DeviceFamily family, e_VComLayer layer)
        {
            if (CommunicationUtils.IsPmFamily(family))
                return lastRequest.PmBuildFrames(null, payload);

            throw new NotImplementedException("CommandExtensions => BuildFrames()");
        }

        public static ushort? GetPayloadLength(this byte[] response, e_DeviceFamily family, e_VComLayer layer)
        {
            return response.GetPayloadLength(CommunicationUtils.ProtocolHeaderLength(family, layer), CommunicationUtils.ProtocolPartLengthIndex(family, layer));
        }

        /// <summary>
        /// Returns the length field only if at least that many bytes follow the header, otherwise
        /// null. E.g. with a header of 6 and a 10-byte response, a field of 4 returns 4 and a field
        /// of 5 returns null. A length field that is out of range reads as 0.
        /// </summary>
        public static ushort? GetPayloadLength(this byte[] response, int headerLength, int lengthLow)
        {
            try
            {
                ushort length = response.GetPartLength(lengthLow);
                if (response.Length - headerLength >= length)
                    return length;
                else
                    return null;
            }
            catch (Exception ex)
            {
                Logger.ES($"CommandExtensions GetPayloadLength() Response Length {response.Length.ToString()}", response, ex, "{EF20207F-2C8C-40d1-8BC4-781A1B1CD90A}");
                return null;
            }
        }

        /// <summary>
        /// Copies the payload that starts right after the header; an incomplete response gives an
        /// empty array rather than null.
        /// </summary>
        public static byte[] GetPayload(this byte[] response, int headerLength, int lengthLow)
        {
            byte[] result = new byte[0];
            try
            {
                ushort? length = response.GetPayloadLength(headerLength, lengthLow);
                if (length != null)
                {
                    ushort notNullableLength = length ?? 0;
                    Array.Resize(ref result, notNullableLength);
                    Array.Copy(response, headerLength, result, 0, notNullableLength);
                }

                // The clone is returned before the finally block shrinks the local array, so the
                // caller's copy keeps its bytes.
                return result.Clona();
            }
            catch (Exception ex)
            {
                Logger.ES($"CommandExtensions GetPayload() Response Length {response.Length.ToString()}", response, ex, "{CB8488C1-3160-4678-8A13-BB5511E40327}");
                return new byte[0];
            }
            finally
            {
                Array.Resize(ref result, 0);
            }
        }

        #endregion

        #region DG00

        /// <summary>
        /// Only PM families produce an ACK; other families get an empty array, which the COBS
        /// builders pass through without encoding.
        /// </summary>
        public static byte[] BuildACK(this byte[] request, e_DeviceFamily family, e_VComLayer layer)
        {
            if (CommunicationUtils.IsPmFamily(family))
                return request.PmBuildACK();

            return new byte[0];
        }

        /// <summary>
        /// The out parameter holds the raw ACK before the CRC and COBS step, while the return value
        /// is the encoded form to send; any exception gives an empty return value.
        /// </summary>
        public static byte[] BuildCOBSACK(this byte[] request, string addon, e_DeviceFamily family, e_VComLayer layer, out byte[] ack)
        {
            ack = new byte[0];

            try
            {
                ack = request.BuildACK(family, layer);

                if (ack.Length > 0)
                    return ack.AppendCRCAndEncodeCOBS(addon).Clona();
                else
                    return ack;
            }
            catch { return new byte[0]; }
        }

        public static byte[] BuildNACK(this byte[] request, e_CommandResult error, e_DeviceFamily family, e_VComLayer layer)
        {
            if (CommunicationUtils.IsPmFamily(family))
                return request.PmBuildNACK(error);

            return new byte[0];
        }

        /// <summary>
        /// Follows the same pattern as BuildCOBSACK but does not expose the raw NACK; the error
        /// code is passed on to BuildNACK.
        /// </summary>
        public static byte[] BuildCOBSNACK(this byte[] request, e_CommandResult error, string addon, e_DeviceFamily family, e_VComLayer layer)
        {
            byte[] result = new byte[0];

            try
            {
                result = request.BuildNACK(error, family, layer);

                if (result.Length > 0)
                    return result.AppendCRCAndEncodeCOBS(addon).Clona();
                else
                    return result;
            }
            catch { return new byte[0]; }
            finally
            {
                Array.Resize(ref result, 0);
                result = null;
            }
        }

        #endregion
    }
}
