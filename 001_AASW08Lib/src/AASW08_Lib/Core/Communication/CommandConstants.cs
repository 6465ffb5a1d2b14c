using System;
using static AASW08_Lib.Core.Communication.CommunicationEnums;

namespace AASW08_Lib.Core.Communication
{
    /// <summary>
    /// Frames of the analyzer (VCom) protocol. A frame is a 12 byte header and its payload:
    /// <code>
    ///  0      frame start (1)
    ///  1      function code (the answer repeats it)
    ///  2      privilege level (e_CommandPrivilege)
    ///  3, 4   protocol version minor, major
    ///  5, 6   remaining frames after this one, little endian
    ///  7, 8   payload length, little endian
    ///  9, 10  arguments of the function
    ///  11     reserved
    /// </code>
    /// The getters build a new frame on each call, so a request may change its copy.
    /// </summary>
    public static partial class CommandConstants
    {
        #region Header

        public const int FRAME_START_INDEX = 0;
        public const byte FRAME_START = 0x01;
        public const int COMMAND_ID_INDEX = 1;
        public const int WRITE_FUNCTION_CODE_INDEX = COMMAND_ID_INDEX;
        public const int PRIVILEGES_LEVEL_INDEX = 2;
        public const int PROTOCOL_MINOR_INDEX = 3;
        public const int PROTOCOL_MAJOR_INDEX = 4;
        public const int PART_NUMBER_INDEX = 5;
        public const int PAYLOAD_LENGTH_INDEX = 7;
        public const int WRITE_ARG1_INDEX = 9;
        public const int WRITE_ARG2_INDEX = 10;
        public const int HEADER_LENGTH = 12;
        public const int WRITE_HEADER_LENGTH = HEADER_LENGTH;

        /// <summary>
        /// Header bytes after the function code, all zero: copied at VOID_INDEX before the fields are set.
        /// </summary>
        public const int VOID_INDEX = PRIVILEGES_LEVEL_INDEX;
        public static byte[] VOID_HEADER => new byte[HEADER_LENGTH - VOID_INDEX];

        public const byte PROTOCOL_MINOR = 0x01;
        public const byte PROTOCOL_MAJOR = 0x02;

        /// <summary>
        /// Argument of the sensor request: 1-based sensor number.
        /// </summary>
        public const int SENSOR_NUMBER_INDEX = WRITE_ARG1_INDEX;

        /// <summary>
        /// Records download answer: the node data start after the header.
        /// </summary>
        public const int DOWNLOAD_RECORDS_DATA_INDEX = HEADER_LENGTH;

        /// <summary>
        /// Calculation write (GetCalculationOperation): offset and length take the places of remaining frames and
        /// payload length; record and part number follow the header.
        /// </summary>
        public const int EDIT_RECORD_OFFSET_OFFSET = PART_NUMBER_INDEX;
        public const int EDIT_RECORD_LENGTH_OFFSET = PAYLOAD_LENGTH_INDEX;
        public const int EDIT_RECORD_RECORD_OFFSET = HEADER_LENGTH;
        public const int EDIT_RECORD_PART_NO_OFFSET = HEADER_LENGTH + 2;
        public const int GET_CALCULATION_HEADER_LENGTH = HEADER_LENGTH + 4;

        #endregion

        #region Function codes

        public const byte VERSION_FUNCTION = 0x01;
        public const byte SYS_INFO_FUNCTION = 0x02;
        public const byte STOP_EXECUTION_FUNCTION = 0x03;
        public const byte READ_CONFIGURATION_FUNCTION = 0x10;
        public const byte SENSOR_FUNCTION = 0x11;
        public const byte ALARMS_FUNCTION = 0x12;
        public const byte OPERATORS_FUNCTION = 0x13;
        public const byte INFOSERVICE_FUNCTION = 0x14;
        public const byte FUEL_FUNCTION = 0x15;
        public const byte K1_CONFIG_FUNCTION = 0x16;
        public const byte DOWNLOAD_RECORDS_FUNCTION = 0x20;
        public const byte WRITE_CONFIGURATION_FUNCTION = 0x28;
        public const byte H2_WRITE_CONFIGURATION_RAM_FUNCTION = 0x29;
        public const byte GET_CALCULATION_FUNCTION = 0x2A;
        public const byte SNAP_FUNCTION = 0x30;
        public const byte SNAP_K1_FUNCTION = 0x31;
        public const byte REMOTE_LOCK_FUNCTION = 0x32;
        public const byte PLOW_EXT_FUNCTION = 0x33;
        public const byte PLOW_INT_FUNCTION = 0x34;
        public const byte PUMP_FUNCTION = 0x35;
        public const byte BATTERY_INFO_FUNCTION = 0x36;
        public const byte AUTOZERO_FUNCTION = 0x37;
        public const byte CLEAN_FUNCTION = 0x38;
        public const byte SWITCH_FUNCTION = 0x39;

        /// <summary>
        /// Block codes of WRITE_CONFIGURATION_FUNCTION (argument 2): configuration page n is n + 1.
        /// </summary>
        public const byte WRITE_INFOSERVICE_CODE = 10;

        /// <summary>
        /// Configuration page that READ_CONFIGURATION_FUNCTION answers with all pages (4 frames of 512 bytes).
        /// </summary>
        public const byte CONFIG_ALL_PAGES = 0xFF;

        #endregion

        #region Frames

        /// <summary>
        /// A request frame: header and payload.
        /// </summary>
        public static byte[] Frame(byte function, byte arg1 = 0, byte arg2 = 0, byte[] payload = null, e_CommandPrivilege privilege = e_CommandPrivilege.OPERATOR)
        {
            int length = payload?.Length ?? 0;
            byte[] frame = new byte[HEADER_LENGTH + length];
            frame[FRAME_START_INDEX] = FRAME_START;
            frame[COMMAND_ID_INDEX] = function;
            frame[PRIVILEGES_LEVEL_INDEX] = (byte)privilege;
            frame[PROTOCOL_MINOR_INDEX] = PROTOCOL_MINOR;
            frame[PROTOCOL_MAJOR_INDEX] = PROTOCOL_MAJOR;
            frame[PAYLOAD_LENGTH_INDEX] = (byte)(length & 0xFF);
            frame[PAYLOAD_LENGTH_INDEX + 1] = (byte)(length >> 8);
            frame[WRITE_ARG1_INDEX] = arg1;
            frame[WRITE_ARG2_INDEX] = arg2;
            if (payload != null)
                Array.Copy(payload, 0, frame, HEADER_LENGTH, length);
            return frame;
        }

        public static byte[] VERSION => Frame(VERSION_FUNCTION);
        public static byte[] SYS_INFO => Frame(SYS_INFO_FUNCTION);
        public static byte[] STOP_EXECUTION => Frame(STOP_EXECUTION_FUNCTION);

        public static byte[] CONFIG_ALL_REQ => Frame(READ_CONFIGURATION_FUNCTION, CONFIG_ALL_PAGES);
        public static byte[] CONFIG_PAGE_2_REQ => Frame(READ_CONFIGURATION_FUNCTION, 2);
        public static byte[] CONFIG_PAGE_4_REQ => Frame(READ_CONFIGURATION_FUNCTION, 4);

        /// <summary>
        /// One sensor; its 1-based number goes at SENSOR_NUMBER_INDEX.
        /// </summary>
        public static byte[] SENSOR_REQ => Frame(SENSOR_FUNCTION);
        public static byte[] ALARMS_ALL_REQ => Frame(ALARMS_FUNCTION);
        public static byte[] OPERATORS_ALL_REQ => Frame(OPERATORS_FUNCTION);
        public static byte[] INFOSERVICE_ALL_REQ(e_CommandPrivilege privilege) => Frame(INFOSERVICE_FUNCTION, privilege: privilege);

        /// <summary>
        /// Fuels: the standard page (0-31) or the user page (32-63); <paramref name="number1based"/> one fuel of the page, 0 all of it.
        /// </summary>
        public static byte[] FUEL_REQ(e_CommandPrivilege privilege, bool userPage, byte number1based)
            => Frame(FUEL_FUNCTION, (byte)(userPage ? 1 : 0), number1based, privilege: privilege);

        /// <summary>
        /// K1 configuration (version and serial number); <paramref name="serialNumberOnly"/> null reads all of it.
        /// </summary>
        public static byte[] K1_CONFIG_READ_SN(e_CommandPrivilege privilege, bool? serialNumberOnly)
            => Frame(K1_CONFIG_FUNCTION, (byte)(serialNumberOnly == null ? 0xFF : serialNumberOnly.Value ? 1 : 0), privilege: privilege);

        /// <summary>
        /// Memories: one record (1-based position) or all of them (0). The answer is a chain of 512 byte node halves.
        /// </summary>
        public static byte[] DOWNLOAD_RECORDS(e_CommandPrivilege privilege, ushort memoryPosition1based, bool app)
            => Frame(DOWNLOAD_RECORDS_FUNCTION, (byte)(memoryPosition1based & 0xFF), (byte)(memoryPosition1based >> 8), new byte[] { (byte)(app ? 1 : 0) }, privilege);

        /// <summary>
        /// Writes a configuration page (argument 2: page + 1) to the device.
        /// </summary>
        public static byte[] K026WriteConfiguration(e_CommandPrivilege privilege, byte[] data, byte pageCode)
            => Frame(WRITE_CONFIGURATION_FUNCTION, 1, pageCode, data, privilege);

        /// <summary>
        /// Writes a configuration page to the K2 RAM only (the H2 test changes it for its steps).
        /// </summary>
        public static byte[] H2WriteConfigurationRAM(e_CommandPrivilege privilege, byte[] data, byte pageCode)
            => Frame(H2_WRITE_CONFIGURATION_RAM_FUNCTION, 1, pageCode, data, privilege);

        public static byte[] SNAP => Frame(SNAP_FUNCTION);
        public static byte[] SNAP_K1 => Frame(SNAP_K1_FUNCTION);
        public static byte[] REMOTE_LOCK => Frame(REMOTE_LOCK_FUNCTION);
        public static byte[] PLOW_EXT_REQ => Frame(PLOW_EXT_FUNCTION);
        public static byte[] PLOW_INT_REQ => Frame(PLOW_INT_FUNCTION);
        public static byte[] PUMP_ON => Frame(PUMP_FUNCTION, 1);
        public static byte[] PUMP_OFF => Frame(PUMP_FUNCTION, 0);

        /// <summary>
        /// Battery information; also tells the device the pause to keep between BLE packets (ms).
        /// </summary>
        public static byte[] BATTERY_INFO(ushort interpacketDelayMs)
            => Frame(BATTERY_INFO_FUNCTION, (byte)(interpacketDelayMs & 0xFF), (byte)(interpacketDelayMs >> 8));

        /// <summary>
        /// Starts the autozero; <paramref name="readStatus"/> asks its state instead.
        /// </summary>
        public static byte[] AUTOZERO_SET(bool readStatus) => Frame(AUTOZERO_FUNCTION, (byte)(readStatus ? 1 : 0));

        public static byte[] CLEAN_SET() => Frame(CLEAN_FUNCTION);

        /// <summary>
        /// K2 gas line switch (argument 1): no argument switches both lines off (background air), true line 1, false line 2.
        /// </summary>
        public static byte[] SWITCH_LINE() => Frame(SWITCH_FUNCTION, 0);
        public static byte[] SWITCH_LINE(bool line1) => Frame(SWITCH_FUNCTION, (byte)(line1 ? 1 : 2));

        #endregion
    }
}
