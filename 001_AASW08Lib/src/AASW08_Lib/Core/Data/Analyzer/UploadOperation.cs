/*
 * Holds one pending write to the device and builds its command frame. The constructor copies the
 * payload into its own array, so later edits to the caller's array do not reach the frame.
 * GetWriteCommand lays out a header at the positions given by CommandConstants, holding the start
 * byte, function code, void header, protocol version, payload length, two arguments and an
 * optional privilege byte. It then appends the payload after that header.
 */
using System;
using System.Globalization;

using AASW08_Lib.Core.Communication;

namespace AASW08_Lib.Core.Data.Analyzer
{
    public class UploadOperation
    {
        protected static readonly int DATA_LENGTH = 4;

        public Upload Type;

        public byte[] Data;

        public byte WriteFunction;

        private byte argument1;

        private byte argument2;

        private CommunicationEnums.e_CommandPrivilege? privilegeLevel;

        public UploadOperation(Upload uploadType, byte[] rawData, byte writeFunctionCode, byte arg1 = 0, byte arg2 = 0, CommunicationEnums.e_CommandPrivilege? privilege = null)
        {
            Type = uploadType;
            // A null rawData leaves Data null, and GetWriteCommand needs Data to be set.
            if (rawData != null)
            {
                Data = new byte[rawData.Length];
                Array.Copy(rawData, Data, rawData.Length);
            }
            WriteFunction = writeFunctionCode;
            argument1 = arg1;
            argument2 = arg2;
            privilegeLevel = privilege;
        }

        public virtual byte[] GetWriteCommand()
		{
			byte[] array = new byte[Data.Length + CommandConstants.WRITE_HEADER_LENGTH];
			array[CommandConstants.FRAME_START_INDEX] = CommandConstants.FRAME_START;
			array[CommandConstants.WRITE_FUNCTION_CODE_INDEX] = WriteFunction;
			Array.Copy(CommandConstants.VOID_HEADER, 0, array, CommandConstants.VOID_INDEX, CommandConstants.VOID_HEADER.Length);
			array[CommandConstants.PROTOCOL_MINOR_INDEX] = CommandConstants.PROTOCOL_MINOR;
			array[CommandConstants.PROTOCOL_MAJOR_INDEX] = CommandConstants.PROTOCOL_MAJOR;
			byte lengthHigh = 0;
			byte lengthLow = 0;
            try
            {
                // The length is formatted as four hex digits and split into two bytes; e.g. 300
                // gives "012C", so lengthHigh is 0x01 and lengthLow is 0x2C.
                string value = Data.Length.ToString("X4");
                lengthHigh = byte.Parse(value[0].ToString() + value[1], NumberStyles.HexNumber);
                lengthLow = byte.Parse(value[2].ToString() + value[3], NumberStyles.HexNumber);
            }
            catch
            {
            }
            // The length is stored low byte first, then high byte.
            array[CommandConstants.PAYLOAD_LENGTH_INDEX] = lengthLow;
			array[CommandConstants.PAYLOAD_LENGTH_INDEX + 1] = lengthHigh;
            array[CommandConstants.WRITE_ARG1_INDEX] = argument1;
            array[CommandConstants.WRITE_ARG2_INDEX] = argument2;
            // The privilege byte is written only when one was supplied; otherwise that header
            // position keeps the zero it got when the array was allocated.
            if (privilegeLevel.HasValue)
            {
                array[CommandConstants.PRIVILEGES_LEVEL_INDEX] = (byte)privilegeLevel.Value;
            }
            // The payload starts right after the header, at WRITE_HEADER_LENGTH.
            Array.Copy(Data, 0, array, CommandConstants.WRITE_HEADER_LENGTH, Data.Length);
			return array;
		}
	}
}
