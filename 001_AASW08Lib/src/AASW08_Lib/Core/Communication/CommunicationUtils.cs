using System;
using System.Collections.Generic;
using System.Text;
using AASW08_Lib.Core.Communication.PM;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;
using static AASW08_Lib.Core.Communication.CommunicationEnums;

namespace AASW08_Lib.Core.Communication
{
    /// <summary>
    /// Frame helpers of the analyzer and PM protocols: CRC16, COBS, frame splitting and the header layout per family.
    /// A frame on the line is COBS(payload + CRC16 little endian) followed by a 0x00 delimiter.
    /// </summary>
    public static class CommunicationUtils
    {
        #region CRC addons

        /// <summary>
        /// CRC addon of the blocks kept in the device flash (fuels, logo).
        /// </summary>
        public static readonly string CRC_FLASH_DATA = string.Empty;

        /// <summary>
        /// CRC addon of the sensor calibration tables.
        /// </summary>
        public static readonly string FLEX_CAL_PSW = string.Empty;

        /// <summary>
        /// CRC addon of the sensor identification blocks.
        /// </summary>
        public static readonly string FLEX_ID_PSW = string.Empty;

        #endregion

        #region CRC16

        /// <summary>
        /// CRC-16/CCITT (polynomial 0x1021, initial value 0xFFFF) of <paramref name="data"/> followed by the ASCII bytes of <paramref name="addon"/>.
        /// </summary>
        public static ushort CalcCRC(byte[] data, string addon)
        {
            ushort crc = 0xFFFF;
            crc = Crc16(crc, data ?? new byte[0]);
            if (!string.IsNullOrEmpty(addon))
                crc = Crc16(crc, Encoding.ASCII.GetBytes(addon));
            return crc;
        }

        /// <summary>
        /// Computes the CRC of a block whose last two bytes hold its CRC, and writes it there
        /// (or, with <paramref name="append"/>, adds it after the block).
        /// </summary>
        public static void CalcCRC(string addon, ref byte[] rawData, bool append)
        {
            if (rawData == null)
                return;

            if (append)
            {
                ushort crc = CalcCRC(rawData, addon);
                Array.Resize(ref rawData, rawData.Length + 2);
                rawData[rawData.Length - 2] = (byte)(crc & 0xFF);
                rawData[rawData.Length - 1] = (byte)(crc >> 8);
            }
            else if (rawData.Length >= 2)
            {
                byte[] block = new byte[rawData.Length - 2];
                Array.Copy(rawData, block, block.Length);
                ushort crc = CalcCRC(block, addon);
                rawData[rawData.Length - 2] = (byte)(crc & 0xFF);
                rawData[rawData.Length - 1] = (byte)(crc >> 8);
            }
        }

        public static bool CheckCRC(byte[] data, string addon, ushort crc, bool logMismatch)
        {
            ushort calc = CalcCRC(data, addon);
            if (calc != crc && logMismatch)
                Logger.WS($"CRC mismatch: received {crc:X4}, computed {calc:X4}", data);
            return calc == crc;
        }

        public static bool CheckCRC(byte[] data, string addon, ushort crc, e_DeviceFamily family, e_VComLayer layer)
        {
            return CheckCRC(data, addon, crc, true);
        }

        /// <summary>
        /// The frames with their CRC16 (little endian) appended.
        /// </summary>
        public static List<byte[]> AppendCRC(List<byte[]> frames, string addon, e_DeviceFamily family, e_VComLayer layer)
        {
            List<byte[]> result = new List<byte[]>();
            foreach (byte[] frame in frames)
            {
                byte[] withCrc = (byte[])frame.Clone();
                CalcCRC(addon, ref withCrc, true);
                result.Add(withCrc);
            }
            return result;
        }

        private static ushort Crc16(ushort crc, byte[] data)
        {
            foreach (byte b in data)
            {
                crc ^= (ushort)(b << 8);
                for (int i = 0; i < 8; i++)
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
            }
            return crc;
        }

        #endregion

        #region COBS

        /// <summary>
        /// Consistent Overhead Byte Stuffing: the result holds no 0x00, so 0x00 can end the frame.
        /// </summary>
        /// <param name="appendDelimiter">add the 0x00 frame end</param>
        public static byte[] EncodeCOBS(byte[] data, bool appendDelimiter)
        {
            List<byte> output = new List<byte>(data.Length + data.Length / 254 + 2);
            int codeIndex = 0;
            byte code = 1;
            output.Add(0);

            foreach (byte b in data)
            {
                if (b == 0)
                {
                    output[codeIndex] = code;
                    codeIndex = output.Count;
                    output.Add(0);
                    code = 1;
                }
                else
                {
                    output.Add(b);
                    code++;
                    if (code == 0xFF)
                    {
                        output[codeIndex] = code;
                        codeIndex = output.Count;
                        output.Add(0);
                        code = 1;
                    }
                }
            }

            output[codeIndex] = code;
            if (appendDelimiter)
                output.Add(0);
            return output.ToArray();
        }

        public static List<byte[]> EncodeCOBS(List<byte[]> frames, bool appendDelimiter)
        {
            List<byte[]> result = new List<byte[]>();
            foreach (byte[] frame in frames)
                result.Add(EncodeCOBS(frame, appendDelimiter));
            return result;
        }

        /// <summary>
        /// Decodes one COBS frame (without its 0x00 delimiter; a trailing one is ignored).
        /// </summary>
        /// <param name="minLength">shortest decoded frame accepted</param>
        /// <exception cref="FormatException">a 0x00 inside the frame, a block running past its end, or a frame shorter than <paramref name="minLength"/></exception>
        public static byte[] DecodeCOBS(byte[] encoded, int minLength)
        {
            int length = encoded.Length;
            if (length > 0 && encoded[length - 1] == 0)
                length--;

            List<byte> output = new List<byte>(length);
            int index = 0;
            while (index < length)
            {
                byte code = encoded[index];
                if (code == 0 || index + code > length)
                    throw new FormatException("COBS: bad block at " + index);

                for (int i = 1; i < code; i++)
                {
                    if (encoded[index + i] == 0)
                        throw new FormatException("COBS: 0x00 inside the frame at " + (index + i));
                    output.Add(encoded[index + i]);
                }

                index += code;
                if (code != 0xFF && index < length)
                    output.Add(0);
            }

            if (output.Count < minLength)
                throw new FormatException("COBS: frame of " + output.Count + " bytes, at least " + minLength + " expected");

            return output.ToArray();
        }

        #endregion

        #region Frame stream

        /// <summary>
        /// Appends the received chunks to <paramref name="buffer"/>.
        /// </summary>
        public static void GetLinearBuffer(ref byte[] buffer, byte[][] chunks)
        {
            int length = buffer?.Length ?? 0;
            foreach (byte[] chunk in chunks)
                length += chunk?.Length ?? 0;

            byte[] result = new byte[length];
            int offset = 0;
            if (buffer != null)
            {
                Array.Copy(buffer, result, buffer.Length);
                offset = buffer.Length;
            }
            foreach (byte[] chunk in chunks)
            {
                if (chunk == null)
                    continue;
                Array.Copy(chunk, 0, result, offset, chunk.Length);
                offset += chunk.Length;
            }
            buffer = result;
        }

        /// <summary>
        /// Takes the first complete frame (up to its 0x00 delimiter, which is dropped) out of <paramref name="buffer"/>;
        /// null while no delimiter has arrived yet.
        /// </summary>
        public static byte[] RemoveFirstFrame(ref byte[] buffer)
        {
            int end = Array.IndexOf(buffer, (byte)0);
            if (end < 0)
                return null;

            byte[] frame = new byte[end];
            Array.Copy(buffer, frame, end);

            byte[] rest = new byte[buffer.Length - end - 1];
            Array.Copy(buffer, end + 1, rest, 0, rest.Length);
            buffer = rest;

            return frame;
        }

        public static T[] SubArray<T>(this T[] data, int index, int length)
        {
            T[] result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }

        #endregion

        #region Protocol per family and layer

        public static bool IsPmFamily(e_DeviceFamily family)
        {
            return family == e_DeviceFamily.PM;
        }

        /// <summary>
        /// True for the analyzer (VCom) protocol: header with privilege and protocol version (CommandConstants).
        /// </summary>
        public static bool VComProtocol(e_DeviceFamily family, e_VComLayer layer)
        {
            return family == e_DeviceFamily.Analyzer;
        }

        public static bool HasCOBSEncoding(e_DeviceFamily family, e_VComLayer layer)
        {
            return family == e_DeviceFamily.Analyzer || family == e_DeviceFamily.PM;
        }

        /// <summary>
        /// BLE links may lose bytes when the device sends too fast: those can ask it to slow down.
        /// </summary>
        public static bool SupportsSlowDownFrameRate(e_DeviceFamily family, e_VComLayer layer)
        {
            return family == e_DeviceFamily.Analyzer && (layer == e_VComLayer.BleTIO || layer == e_VComLayer.BleSPP);
        }

        public static int ProtocolCommandIdIndex(e_DeviceFamily family, e_VComLayer layer)
        {
            return IsPmFamily(family) ? PmCommands.CMD_HEADER_ID : CommandConstants.COMMAND_ID_INDEX;
        }

        public static int ProtocolPartLengthIndex(e_DeviceFamily family, e_VComLayer layer)
        {
            return IsPmFamily(family) ? PmCommands.CMD_HEADER_LENGTH_LOW : CommandConstants.PAYLOAD_LENGTH_INDEX;
        }

        public static int ProtocolPartNumberIndex(e_DeviceFamily family, e_VComLayer layer)
        {
            return IsPmFamily(family) ? PmCommands.CMD_HEADER_PART_NUM_LOW : CommandConstants.PART_NUMBER_INDEX;
        }

        public static int ProtocolHeaderLength(e_DeviceFamily family, e_VComLayer layer)
        {
            return IsPmFamily(family) ? PmCommands.HEADER_LEN : CommandConstants.HEADER_LENGTH;
        }

        /// <summary>
        /// Pause of the read loop between two decodes, ms.
        /// </summary>
        public static int ProtocolDecodeSleepTime(e_DeviceFamily family, e_VComLayer layer)
        {
            return layer == e_VComLayer.Usb ? 5 : 10;
        }

        /// <summary>
        /// Pause of the write loop after each write, ms.
        /// </summary>
        public static int ProtocolWriteSleepTime(e_DeviceFamily family, e_VComLayer layer)
        {
            return layer == e_VComLayer.Usb ? 5 : 30;
        }

        #endregion
    }
}
