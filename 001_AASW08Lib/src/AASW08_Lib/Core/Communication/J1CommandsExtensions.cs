/*
 * Builds and takes apart framed command messages. An outgoing message starts as a header from
 * BuildHeader, whose first byte is the command code that CommandIndex maps from a message type
 * name. BuildPayload then appends the protobuf body and writes its length into bytes 3 and 4.
 * AppendCRCAndEncodeCOBS adds a checksum, COBS-encodes the frame and ends it with two zero bytes.
 * Incoming frames go the other way: DecodeCOBSAndCheckCRC undoes the encoding and checks the
 * checksum, GetPayload cuts the body out using the length field, and the list overload joins the
 * bodies of several parts; the class holds no state and most failures are logged and turned into
 * empty arrays.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using MITEVEX.Utility.Core;

namespace AASW08_Lib.Core.Communication
{
    /// <summary>
    /// Every member is an extension method on string, byte[] or List&lt;byte[]&gt;, so the build
    /// steps can be chained, as in rpc.BuildHeader().BuildPayload(body).AppendCRCAndEncodeCOBS().
    /// </summary>
    public static class J1CommandsExtensions
    {
        #region Methods

        /// <summary>
        /// Starts from the array Clona returns for J1Commands.HEADER and overwrites byte 0 with the
        /// code for rpc, e.g. "aa_api.AACmdPingRequest" puts J1Commands.CMD_PING_REQUEST there. An
        /// unknown name does not fail here: CommandIndex logs it and returns 0, so the header
        /// carries code 0. The finally block's Array.Resize only points the local variable at a new
        /// empty array; the array already handed back by return keeps its contents.
        /// </summary>
        public static byte[] BuildHeader(this string rpc)
        {
            var header = new byte[0];
            try
            {
                header = J1Commands.HEADER.Clona();
                header[0] = CommandIndex(rpc);
                return header;
            }
            catch (Exception ex)
            {
                E("Damn! Something gone wrong while building command: " + rpc, header, ex);
            }
            finally
            {
                Array.Resize(ref header, 0);
            }
            // Reached only after an exception in the try block has been caught and logged.
            return new byte[0];
        }


        /// <summary>
        /// Joins header and protobuf into one new array and records the body length in bytes 3 and
        /// 4, low byte first. The header must be at least five bytes long; a shorter one throws on
        /// those index writes, and that exception, like one from a null protobuf, is caught, logged
        /// and turned into an empty result.
        /// </summary>
        public static byte[] BuildPayload(this byte[] header, byte[] protobuf)
        {
            var command = new byte[0];
            try
            {
                // With an empty body the header is returned as it is, so its length field keeps
                // whatever the header already holds.
                if (protobuf.Length != 0)
                {
                    Array.Resize(ref command, header.Length + protobuf.Length);
                    Array.Copy(header, 0, command, 0, header.Length);
                    Array.Copy(protobuf, 0, command, header.Length, protobuf.Length);

                    // The cast keeps only the low 16 bits: a 300-byte body (0x012C) gives byte 3 =
                    // 0x2C and byte 4 = 0x01, while a 65,536-byte body would be recorded as 0.
                    var tmpVal = (ushort)protobuf.Length;
                    var firstPartLengthByte = (byte) (tmpVal & 0xFF);
                    var secondPartLengthByte = (byte) ((tmpVal >> 8) & 0xFF);

                    command[3] = firstPartLengthByte;
                    command[4] = secondPartLengthByte;
                    return command.Clona();
                }
                return header.Clona();
            }
            catch (Exception ex)
            {
                E("Damn! Something gone wrong while building command: ", header, ex);
            }
            finally
            {
                // As in BuildHeader, this replaces only the local reference; the array already
                // returned is not affected.
                Array.Resize(ref command, 0);
            }
            return new byte[0];
        }


        /// <summary>
        /// Reads the 16-bit body length that BuildPayload stores at offsets 3 and 4. BitConverter
        /// uses the host byte order, which matches that low-byte-first layout on little-endian
        /// hosts. Data of four bytes or fewer returns 0xFFFF instead of a length, and a null array
        /// throws because the length check sits outside the try block.
        /// </summary>
        public static ushort GetPartLength(this byte[] data)
        {
            var result = 0xFFFF;
            if (data.Length > 4)
            {
                var partLengthBytes = new byte[2];
                Array.Copy(data, 3, partLengthBytes, 0, partLengthBytes.Length);
                try
                {
                    result = BitConverter.ToUInt16(partLengthBytes, 0);
                }
                catch
                {
                    // ignored
                }
                Array.Resize(ref partLengthBytes, 0);
            }
            return (ushort)result;
        }

        /// <summary>
        /// Reads a 16-bit part number from offsets 5 and 6 in host byte order. Data of six bytes or
        /// fewer returns 0xFFFF, the value the list overload of GetPayload uses to skip a part.
        /// </summary>
        public static ushort GetPartNumber(this byte[] data)
        {
            var result = 0xFFFF;
            if (data.Length > 6)
            {
                var partNumberBytes = new byte[2];
                Array.Copy(data, 5, partNumberBytes, 0, partNumberBytes.Length);
                try
                {
                    result = BitConverter.ToUInt16(partNumberBytes, 0);
                }
                catch
                {
                    // ignored
                }
                Array.Resize(ref partNumberBytes, 0);
            }
            return (ushort)result;
        }


        /// <summary>
        /// Returns the bytes that follow the first J1Commands.HEADER_LEN bytes, but only when their
        /// count equals the length field read by GetPartLength; any mismatch gives an empty array.
        /// For example, a response of HEADER_LEN + 10 bytes whose length field is 10 yields those
        /// 10 bytes, while a single extra trailing byte makes the result empty.
        /// </summary>
        public static byte[] GetPayload(this byte[] response)
        {
            var protobuf = new byte[0];
            try
            {
                var tmpLength = response.GetPartLength();
                // A response shorter than the header gives a negative difference, which never
                // equals the unsigned length, so protobuf stays empty.
                if (response.Length - J1Commands.HEADER_LEN == tmpLength)
                {
                    Array.Resize(ref protobuf, tmpLength);
                    Array.Copy(response, J1Commands.HEADER_LEN, protobuf, 0, tmpLength);
                }
                return protobuf.Clona();
            }
            catch (Exception ex)
            {
                E("Damn! Something gone wrong while getting protobufs from response. Response length: " + response.Length, response, ex);
            }
            finally
            {
                Array.Resize(ref protobuf, 0);
            }
            return new byte[0];
        }

        /// <summary>
        /// Concatenates the bodies of the responses in list order; parts are not reordered by their
        /// part number. A response adds nothing when its own GetPayload is empty or its part number
        /// reads as 65535, the value GetPartNumber returns for short data. A null list throws on
        /// Count, and the catch block logs it and returns an empty array.
        /// </summary>
        public static byte[] GetPayload(this List<byte[]> responses)
        {
            var protobuf = new byte[0];
            try
            {
                for (var i = 0; i < responses.Count; i++)
                {
                    var tmp = responses[i].GetPayload();
                    if (tmp.Length != 0)
                    {
                        var currentPartNumber = responses[i].GetPartNumber();
                        I("Current part number: " + currentPartNumber + ". Length: " + tmp.Length);
                        if (currentPartNumber != 65535)
                        {
                            // Each accepted part grows the result by its own length and is copied
                            // in right after the bytes already collected.
                            var tmpLen = protobuf.Length;
                            Array.Resize(ref protobuf, tmpLen + tmp.Length);
                            Array.Copy(tmp, 0, protobuf, tmpLen, tmp.Length);
                        }
                    }
                }

                return protobuf.Clona();
            }
            catch (Exception ex)
            {
                E("Damn! Something gone wrong while getting protobufs from response. Responses length: " + responses?.Count, null, ex);
            }
            finally
            {
                Array.Resize(ref protobuf, 0);
            }
            return new byte[0];
        }

        /// <summary>
        /// Maps a fully qualified message type name in the "aa_api." form to its one-byte code in
        /// J1Commands. Matching is exact and case-sensitive. A name that is not listed, or null,
        /// reaches the default branch, whose exception is caught and logged before 0 is returned,
        /// so an unknown name and a command whose code is 0 give the same result.
        /// </summary>
        internal static byte CommandIndex(string text)
        {
            try
            {
                switch (text)
                {
                    case "aa_api.AACmdConnectionRequest":
                        return J1Commands.CMD_CONNECT_REQUEST;
                    case "aa_api.AACmdConnectionConfiguration":
                        return J1Commands.CMD_CONNECT_REQUEST_CONFIG;
                    case "aa_api.AACmdPingRequest":
                        return J1Commands.CMD_PING_REQUEST;
                    case "aa_api.AACmdPingResponse":
                        return J1Commands.CMD_PING_RESPONSE;
                    case "aa_api.AACmdShutdownRequest":
                        return J1Commands.CMD_SHUTDOWN_REQUEST;
                    case "aa_api.AACmdStartRequest":
                        return J1Commands.CMD_START_REQUEST;
                    case "aa_api.AACmdInformation":
                        return J1Commands.CMD_INFORMATION;
                    case "aa_api.AACmdStop":
                        return J1Commands.CMD_STOP;
                    case "aa_api.AACmdAccStatusRequest":
                        return J1Commands.CMD_ACC_STATUS_REQUEST;
                    case "aa_api.AACmdAccStatusResponse":
                        return J1Commands.CMD_ACC_STATUS_RESPONSE;
                    case "aa_api.AACmdAccStartRequest":
                        return J1Commands.CMD_ACC_START_REQUEST;
                    case "aa_api.AACmdAccTwoStepStartData":
                        return J1Commands.CMD_ACC_TWO_STEPS_START_DATA;
                    case "aa_api.AACmdAccStop":
                        return J1Commands.CMD_ACC_STOP;
                    case "aa_api.AACmdAccAutoSteer":
                        return J1Commands.CMD_ACC_AUTOSTEER;
                    case "aa_api.AACmdAccErrorReleaseRequest":
                        return J1Commands.CMD_ACC_RELEASE_ERROR_REQUEST;
                    case "aa_api.AACmdAccConfiguration":
                        return J1Commands.CMD_ACC_CONFIGURATION;
                    case "aa_api.AACmdAccHmiUserInput":
                        return J1Commands.CMD_ACC_HMI_USER_INPUT;
                    case "aa_api.AACmdAccHmiRequest":
                        return J1Commands.CMD_ACC_HMI_REQUEST;
                    case "aa_api.AACmdAccHmiInformation":
                        return J1Commands.CMD_ACC_HMI_INFORMATION;
                    case "aa_api.AACmdTarget":
                        return J1Commands.CMD_TARGET;
                    case "aa_api.AACmdKombiDisplayStatus":
                        return J1Commands.CMD_KDISPLAY_STATUS;
                    case "aa_api.AACmdKombiDisplayContainerClient":
                        return J1Commands.CMD_KDISPLAY_CONTAINER_CLIENT;
                    case "aa_api.AACmdKombiDisplayClearImageQueue":
                        return J1Commands.CMD_KDISPLAY_CLEAR_IMAGE_QUEUE;
                    case "aa_api.AACmdAccDepartureConfiguration":
                        return J1Commands.CMD_ACC_DEPARTURE_CONFIGURATION;
                    case "aa_api.AACmdAccStopAndGoConfiguration":
                        return J1Commands.CMD_ACC_STOP_AND_GO_CONFIGURATION;
                    case "aa_api.AACmdLdwConfiguration":
                        return J1Commands.CMD_LDW_CONFIGURATION;
                    case "aa_api.AACmdLccConfiguration":
                        return J1Commands.CMD_LCC_CONFIGURATION;
                    case "aa_api.AACmdVdcConfiguration":
                        return J1Commands.CMD_VDC_CONFIGURATION;
                    case "aa_api.AACmdAebConfiguration":
                        return J1Commands.CMD_AEB_CONFIGURATION;
                    case "aa_api.AACmdAppaConfiguration":
                        return J1Commands.CMD_APPA_CONFIGURATION;
                    case "aa_api.AACmdBswConfiguration":
                        return J1Commands.CMD_BSW_CONFIGURATION;
                    case "aa_api.AACmdRearCrossTrafficWarningConfiguration":
                        return J1Commands.CMD_RCTW_CONFIGURATION;
                    case "aa_api.AACmdTjaConfiguration":
                        return J1Commands.CMD_TJA_CONFIGURATION;
                    case "aa_api.AACmdHmiDisplayMode":
                        return J1Commands.CMD_HMI_DISPLAY_MODE;
                    case "aa_api.AACmdAccDepartureCommand":
                        return J1Commands.CMD_ACC_DEPARTURE_COMMAND;
                    case "aa_api.AACmdLdwCommand":
                        return J1Commands.CMD_LDW_COMMAND;
                    case "aa_api.AACmdLccCommand":
                        return J1Commands.CMD_LCC_COMMAND;
                    case "aa_api.AACmdVdcCommand":
                        return J1Commands.CMD_VDC_COMMAND;
                    case "aa_api.AACmdAebCommand":
                        return J1Commands.CMD_AEB_COMMAND;
                    case "aa_api.AACmdAppaCommand":
                        return J1Commands.CMD_APPA_COMMAND;
                    case "aa_api.AACmdBswCommand":
                        return J1Commands.CMD_BSW_COMMAND;
                    case "aa_api.AACmdRearCrossTrafficWarningCommand":
                        return J1Commands.CMD_RCTW_COMMAND;
                    case "aa_api.AACmdTjaCommand":
                        return J1Commands.CMD_TJA_COMMAND;
                    case "aa_api.AACmdAccAksLearnControl":
                        return J1Commands.CMD_ACC_AKS_LEARN_CONTROL;
                    case "aa_api.AACmdAccAksLearnStatus":
                        return J1Commands.CMD_ACC_AKS_LEARN_STATUS;
                    case "aa_api.AACmdAccAksDefaultResetCommand":
                        return J1Commands.CMD_ACC_DEFAULT_RESET_COMMAND;
                    case "aa_api.AACmdAccAksInitData":
                        return J1Commands.CMD_ACC_AKS_INIT_DATA;
                    case "aa_api.AACmdAccHmiOnOffButtonState":
                        return J1Commands.CMD_ACC_HMI_ON_OFF_BUTTON_STATE;
                    case "aa_api.AACmdLccHmiOnOffButtonState":
                        return J1Commands.CMD_LCC_HMI_ON_OFF_BUTTON_STATE;
                    case "aa_api.AACmdAccAksCalibrationControl":
                        return J1Commands.CMD_ACC_AKS_CALIBRATION_CONTROL;
                    case "aa_api.AACmdAccAksSAProductionLastDriveByte":
                        return J1Commands.CMD_ACC_AKS_SA_PRODUCTION_LAST_DRIVE_BYTE;
                    case "aa_api.AACmdOffsetCalibration":
                        return J1Commands.CMD_OFFSET_CALIBRATION;
                    case "aa_api.AACmdOffsetCalibrationData":
                        return J1Commands.CMD_OFFSET_CALIBRATION_DATA;
                    case "aa_api.AACmdOffsetCalibrationAck":
                        return J1Commands.CMD_OFFSET_CALIBRATION_ACK;
                    case "aa_api.AACmdBswHmiOnOffButtonState":
                        return J1Commands.CMD_BSW_HMI_ON_OFF_BUTTON_STATE;
                    case "aa_api.AACmdRearCrossTrafficWarningHmiOnOffButtonState":
                        return J1Commands.CMD_RCTW_HMI_ON_OFF_BUTTON_STATE;
                    case "aa_api.AACmdIno":
                        return J1Commands.CMD_INO;
                    case "aa_api.AACmdGetCodingRequest":
                        return J1Commands.CMD_GET_CODING_REQUEST;
                    case "aa_api.AACmdGetCoding":
                        return J1Commands.CMD_GET_CODING;
                    case "aa_api.AACmdHmiKombiBarDisplayStatus":
                        return J1Commands.CMD_HMI_KOMBIBAR_DISPLAY_STATUS;
                    case "aa_api.AACmdOdometryData":
                        return J1Commands.CMD_ODOMETRY_DATA;
                    case "aa_api.AACmdOdometryCorrelationIndefiniteInit":
                        return J1Commands.CMD_ODOMETRY_CORRELATION_INDEFINITE_INIT;
                    case "aa_api.AACmdOdometryCorrelationIndefiniteDistanceStatus":
                        return J1Commands.CMD_ODOMETRY_CORRELATION_INDEFINITE_DISTANCE_STATUS;
                    case "aa_api.AACmdLccHmiSliderBarDisplayStatus":
                        return J1Commands.CMD_HMI_LCC_STATUS;
                    case "aa_api.AACmdSetDisplaySettings":
                        return J1Commands.CMD_SET_DISPLAY_SETTINGS;
                    case "aa_api.AACmdLongProfileRaw":
                        return J1Commands.CMD_LONG_PROFILE_RAW;
                    case "aa_api.AACmdDataRequestMask":
                        return J1Commands.CMD_DATA_REQUEST_MASK;
                    case "aa_api.AACmdLongCustomBrakeSettings":
                        return J1Commands.CMD_CUSTOM_BRAKE_SETTINGS;
                    case "aa_api.AACmdLongControlDynamicParameters":
                        return J1Commands.CMD_LONG_CONTROL_DYNAMIC_PARAMETERS;
                    case "aa_api.AACmdAccAksActiveLoad":
                        return J1Commands.CMD_ACC_AKS_ACTIVE_LOAD;
                    case "aa_api.AACmdAccAksLoadAdaptationControl":
                        return J1Commands.CMD_ACC_AKS_LOAD_ADAPTATION_CONTROL;
                    default:
                        throw new Exception("Unknown command response: " + text + ". Sorry, need to implement.");
                }
            }
            catch (Exception ex)
            {
                Logger.E("J1Commands:\n", ex);
            }
            return 0;
        }

        /// <summary>
        /// Produces the frame to send. CalcCRC runs over command with addon and 0 as its further
        /// arguments, and the 16-bit result is appended low byte first. Command plus checksum is
        /// then COBS-encoded, which leaves no zero bytes in the data, so the two zero bytes added
        /// after it can mark the end of the frame. For a 5-byte command, EncodeCOBS receives 7
        /// bytes and the final frame is the encoded length plus 2.
        /// </summary>
        public static byte[] AppendCRCAndEncodeCOBS(this byte[] command, string addon = "")
        {
            var crc = CommunicationUtils.CalcCRC(command, addon, 0);
            var firstPartCRCByte = (byte)(crc & 0xFF);
            var secondPartCRCByte = (byte)((crc >> 8) & 0xFF);

            var result = new byte[command.Length + 2];
            Array.Copy(command, 0, result, 0, command.Length);
            result[result.Length - 2] = firstPartCRCByte;
            result[result.Length - 1] = secondPartCRCByte;
            var encoded = CommunicationUtils.EncodeCOBS(result);
            result = new byte[encoded.Length + 2];
            Array.Copy(encoded, 0, result, 0, encoded.Length);
            result[result.Length - 2] = 0;
            result[result.Length - 1] = 0;
            // The encoded array is only a local; resizing and nulling it drop this method's
            // reference and leave result untouched.
            Array.Resize(ref encoded, 0);
            encoded = null;
            return result;
        }

        /// <summary>
        /// Reverses AppendCRCAndEncodeCOBS. DecodeCOBS is called with 2 as passed, the last two
        /// decoded bytes are read as the checksum, and the remaining bytes are returned only when
        /// CheckCRC accepts them together with addon. Null, empty or undecodable input, a decoded
        /// result of two bytes or fewer, and a failed check all give an empty array. For example,
        /// the decoded bytes A B C 0x34 0x12 give the checksum 0x1234 on a little-endian host and,
        /// if it checks out, the output A B C.
        /// </summary>
        public static byte[] DecodeCOBSAndCheckCRC(this byte[] buffer, string addon)
        {
            if (buffer != null && buffer.Length != 0)
            {
                byte[] decoded = new byte[0];
                try
                {
                    // If decoding throws, decoded keeps its empty value, so the length test below
                    // fails and the method returns an empty array.
                    decoded = CommunicationUtils.DecodeCOBS(buffer, 2);
                }
                catch (Exception ex)
                {
                    Logger.E("DecodeCOBSAndCheckCRC: \n", ex);
                }

                if (decoded.Length > 2)
                {
                    ushort FCS = 0;
                    try
                    {
                        // BitConverter reads in host byte order, which on little-endian hosts
                        // matches the low-byte-first checksum that AppendCRCAndEncodeCOBS writes.
                        FCS = BitConverter.ToUInt16(decoded, decoded.Length - 2);
                    }
                    catch (Exception ex)
                    {
                        Logger.E("DecodeCOBSAndCheckCRC: \n", ex);
                    }

                    // The result is the decoded data without its last two bytes, so the checksum
                    // is checked over exactly what was covered when the frame was built.
                    var outPut = new byte[decoded.Length - 2];
                    Array.Copy(decoded, 0, outPut, 0, decoded.Length - 2);

                    Array.Resize(ref decoded, 0);
                    decoded = null;
                    if (CommunicationUtils.CheckCRC(outPut, addon, FCS, false) == true)
                        return outPut;
                }
            }
            return new byte[0];
        }


        #endregion Methods

        
        #region Debug

        /// <summary>
        /// Logging helpers: CallerMemberName fills tag with the name of the calling method, such as
        /// GetPayload, so log lines carry that name in place of the default tag.
        /// </summary>
        private static void I(string message, [CallerMemberName]string tag = "J1EXT_I") => Logger.I(message, tag);
        private static void W(string message, byte[] response = null, [CallerMemberName]string tag = "J1EXT_W") => Logger.WS(message, response, null, tag);
        /// <summary>
        /// E passes the bytes being processed and the exception on to Logger.ES, so failure logs
        /// show the frame involved; the list overload passes null because no single frame applies.
        /// </summary>
        private static void E(string message, byte[] response = null, Exception exception = null, [CallerMemberName]string tag = "J1EXT_E") => Logger.ES(message, response, exception, tag);

        #endregion Debug
    }
}
