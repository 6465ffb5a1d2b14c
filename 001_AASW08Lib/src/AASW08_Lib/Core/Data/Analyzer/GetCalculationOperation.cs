/*
 * Builds the byte frame sent for a GET_CALCULATION upload: a fixed-size header followed by the
 * payload passed to the constructor. The header holds the frame start byte, the write function
 * code, a void block, protocol minor and major bytes, a zero offset and three 16-bit fields
 * (payload length, record number, part number), each written low byte first. The base
 * UploadOperation receives the upload kind, the payload and the function code; this class only
 * adds the record and part numbers to the header.
 */
using AASW08_Lib.Core.Communication;
using System;

namespace AASW08_Lib.Core.Data.Analyzer
{
    public class GetCalculationOperation : UploadOperation
    {
        private uint recordNum;
        private int partNum;

        /// <summary>
        /// recordNum and partNum are stored only to be written into the header by GetWriteCommand.
        /// </summary>
        public GetCalculationOperation(uint recordNum, int partNum, byte[] rawData) : base(Upload.GET_CALCULATION, rawData, CommandConstants.GET_CALCULATION_FUNCTION)
        {
            this.recordNum = recordNum;
            this.partNum = partNum;
        }

        public override byte[] GetWriteCommand()
        {
            // The frame is the header length plus the payload length; the payload starts right
            // after the header.
            var ret = new byte[Data.Length + CommandConstants.GET_CALCULATION_HEADER_LENGTH];

            ret[CommandConstants.FRAME_START_INDEX] = CommandConstants.FRAME_START;
            ret[CommandConstants.WRITE_FUNCTION_CODE_INDEX] = WriteFunction;

            Array.Copy(CommandConstants.VOID_HEADER, 0, ret, CommandConstants.VOID_INDEX, CommandConstants.VOID_HEADER.Length);
            ret[CommandConstants.PROTOCOL_MINOR_INDEX] = CommandConstants.PROTOCOL_MINOR;
            ret[CommandConstants.PROTOCOL_MAJOR_INDEX] = CommandConstants.PROTOCOL_MAJOR;
            // The offset field is always written as two zero bytes.
            ret[CommandConstants.EDIT_RECORD_OFFSET_OFFSET] = 0x00;
            ret[CommandConstants.EDIT_RECORD_OFFSET_OFFSET + 1] = 0x00;

            // The value is split into bytes through its four-digit hex text: a payload of 300
            // bytes gives "012C", so hi is 0x01 and lo is 0x2C; if parsing throws, the empty catch
            // leaves both bytes at zero.
            var hex = (Data.Length.ToString("X4"));

            byte lo = 0x00;
            byte hi = 0x00;

            try
            {
                hi = byte.Parse(hex[0].ToString() + hex[1], System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                lo = byte.Parse(hex[2].ToString() + hex[3], System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch { }

            // Low byte goes first, so 300 appears in the frame as 0x2C followed by 0x01.
            ret[CommandConstants.EDIT_RECORD_LENGTH_OFFSET] = lo;
            ret[CommandConstants.EDIT_RECORD_LENGTH_OFFSET + 1] = hi;


            // Record number is split the same way: record 5 gives "0005" and is written as 0x05
            // then 0x00.
            hex = recordNum.ToString("X4");

            lo = hi = 0x00;

            try
            {
                hi = byte.Parse(hex[0].ToString() + hex[1], System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                lo = byte.Parse(hex[2].ToString() + hex[3], System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch { }

            ret[CommandConstants.EDIT_RECORD_RECORD_OFFSET] = lo;
            ret[CommandConstants.EDIT_RECORD_RECORD_OFFSET+1] = hi;


            // Part number uses the same hex split and low-byte-first order as the length and
            // record fields.
            hex = partNum.ToString("X4");

            lo = hi = 0x00;

            try
            {
                hi = byte.Parse(hex[0].ToString() + hex[1], System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                lo = byte.Parse(hex[2].ToString() + hex[3], System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch { }

            ret[CommandConstants.EDIT_RECORD_PART_NO_OFFSET] = lo;
            ret[CommandConstants.EDIT_RECORD_PART_NO_OFFSET+1] = hi;

            Array.Copy(Data, 0, ret, CommandConstants.GET_CALCULATION_HEADER_LENGTH, Data.Length);

            return ret;
        }
    }

}
