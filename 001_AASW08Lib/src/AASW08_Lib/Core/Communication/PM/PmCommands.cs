/*
 * Defines the constants of the PM protocol: command ids, argument and result enums, header byte
 * positions, a payload size limit and a six-byte header template. HEADER returns a new all-zero
 * array on each read; callers set its bytes through the CMD_HEADER_* positions, and the payload
 * starts right after, at CMD_PAYLOAD_LOW. Unlike the J1 header, this header has no version byte,
 * and CMD_VERSION is not written into it.
 */
using System;

namespace AASW08_Lib.Core.Communication.PM
{
    public class PmCommands
    {
        /// <summary>
        /// Log tag of the PM frames.
        /// </summary>
        public const string MODULE_TAG = "PM";

        /// <summary>
        /// Byte-backed ids fall into ranges 0x01–0x07, 0x20–0x25, 0x30–0x33 and 0x40–0x41; a byte
        /// outside these, once cast, has no named member.
        /// </summary>
        public enum e_PmCommandId : byte
        {
            PING = 0x01,
            READ_INSTRUMENT_CONFIG = 0x02,
            WRITE_INSTRUMENT_CONFIG = 0x03,
            BUMP_TEST = 0x04,
            ZERO = 0x05,
            READ_RTC = 0x06,
            WRITE_RTC = 0x07,
            READ_MEASURE = 0x20,
            READ_FLASH_INDEX = 0x21,
            READ_FLASH = 0x22,
            RESET_FLASH_DATALOGGER = 0x23,
            RESET_FLASH_EVENTS = 0x24,
            WRITE_EVENT = 0x25,
            READ_SENSOR_DATA = 0x30,
            WRITE_SENSOR_DATA = 0x31,
            CALIBRATE_SENSOR = 0x32,
            DIAGNOSTIC = 0x33,
            FW_UPDATE = 0x40,
            TEST_DEVICE = 0x41,
        }

        /// <summary>
        /// Backed by int, unlike the byte enums around it; None = 0 is the default value of an
        /// unassigned field of this type.
        /// </summary>
        public enum e_FlashType : int
        {
            None = 0,
            Datalogger = 1,
            EventSystem = 2
        }

        /// <summary>
        /// With no explicit values after the first, these count up from 0, so EVENTS_INDEX_SHORT is
        /// 3; reordering the members changes the bytes they stand for.
        /// </summary>
        public enum e_FlashIndexReadMode : byte
        {
            DATALOGGER_INDEX_FULL = 0,
            DATALOGGER_INDEX_SHORT,
            EVENTS_INDEX_FULL,
            EVENTS_INDEX_SHORT,
        }
        public enum e_RWInstrumentConfig : byte
        {
            INSTR_CFG = 0,
            ERROR_CFG = 1,
            HW_OFFSET_ADC_ACQUISISITION = 2
        }

        /// <summary>
        /// Because of [Flags], values combine by OR: Reboot | EESensorWhitening is 0x09 and prints
        /// as "Reboot, EESensorWhitening"; TESTSECONDBYTE sets bit 8, so this enum needs both bytes
        /// of the ushort.
        /// </summary>
        [Flags]
        public enum e_DiagnosticCmd : ushort
        {
            Reboot = 0x01,
            EEMicroWhitening = 0x02,
            EECPUWhitening = 0x04,
            EESensorWhitening = 0x08,
            TESTSECONDBYTE = 0x0100
        }

        public enum e_RWSensorConfig : byte
        {
            SENSOR_CAL_0 = 0,
            SENSOR_CAL_1 = 1,
            SENSOR_CAL_2 = 2,
            SENSOR_CAL_3 = 3,
            SENSOR_CAL_4 = 4,
            /// <summary>
            /// SENSOR_CAL_0 to SENSOR_CAL_4 take 0 to 4, then the values jump to 15 and 16, and
            /// 0xFF selects all, as MEASURE_ALL does in e_RMeasureStatus.
            /// </summary>
            SENSOR_DATA_CONFIG = 15,
            CALIB_HISTORY = 16,
            SENSOR_DATA_ALL = 0xFF
        }

        public enum e_RMeasureStatus : byte
        {
            MEASURE_0 = 0,
            MEASURE_1 = 1,
            MEASURE_2 = 2,
            MEASURE_3 = 3,
            MEASURE_4 = 4,
            MEASURE_ALL = 0xFF
        }

        /// <summary>
        /// Numbering is implicit from 0, so SW_NOTIFY_NEW_REPLACEMENTS_FREE_5 is 19, and inserting
        /// a member shifts every later value.
        /// </summary>
        public enum e_WriteEventType : byte
        {
            SW_NOTIFY_NEW_SENSOR = 0,
            SW_NOTIFY_NEW_BATTERY,
            SW_NOTIFY_NEW_DISPLAY,
            SW_NOTIFY_NEW_MOTOR,
            SW_NOTIFY_NEW_FILTER,
            SW_NOTIFY_NEW_SUP_CASING,
            SW_NOTIFY_NEW_CLIP,
            SW_NOTIFY_SET_INSTRUM_FIRSTON,
            SW_NOTIFY_EVENT_RESET,
            SW_NOTIFY_CONFIG_RESET,
            SW_NOTIFY_DATALOGER_RESET,
            SW_NOTIFY_SET_ALARM_CHANGED,
            SW_NOTIFY_SET_MU_CHANGED,
            SW_NOTIFY_NEW_SCREWS,
            SW_NOTIFY_NEW_REPLACEMENTS_FREE_0,
            SW_NOTIFY_NEW_REPLACEMENTS_FREE_1,
            SW_NOTIFY_NEW_REPLACEMENTS_FREE_2,
            SW_NOTIFY_NEW_REPLACEMENTS_FREE_3,
            SW_NOTIFY_NEW_REPLACEMENTS_FREE_4,
            SW_NOTIFY_NEW_REPLACEMENTS_FREE_5
        }
        public enum e_TestDeviceArgs : ushort
        {
            COLLAUDO_ON = 0,
            COLLAUDO_WCLOCK,
            /// <summary>
            /// The COLL_OUT_* values share the low byte 0x02 and differ only in the high byte:
            /// 0x01, 0x02, 0x04 or 0x08, and 0x00 for NONE.
            /// </summary>
            COLL_OUT_RED = 0x0102,
            COLL_OUT_GREEN = 0x0202,
            COLL_OUT_BUZZ = 0x0402,
            COLL_OUT_MOTOR = 0x0802,
            COLL_OUT_NONE = 0x0002,
            /// <summary>
            /// Implicit numbering resumes from COLL_OUT_NONE (0x0002), so COLLAUDO_PB_POWER is
            /// 0x0003 and COLLAUDO_OFF is 0x000A.
            /// </summary>
            COLLAUDO_PB_POWER,
            COLLAUDO_PB_MODE,
            COLLAUDO_DISPLAY,
            COLLAUDO_ADC,
            COLLAUDO_OSHW,
            COLLAUDO_RCLOCK,
            COLLAUDO_ESC,
            COLLAUDO_OFF
        }
        public enum e_TestIndex : byte
        {
            RED_INDEX = 0,
            GREEN_INDEX,
            BUZZER_INDEX,
            MOTOR_INDEX,
            POWER_INDEX,
            MODE_INDEX,
            DISPLAY_INDEX,
            CHANAL_INDEX,
            OFFSETHW_INDEX,
            OROLOGIO_INDEX,
            /// <summary>
            /// TEST_MAX equals 10, the count of the members before it, so it can size an array
            /// indexed by them.
            /// </summary>
            TEST_MAX
        }
        public enum e_TestResult : byte
        {
            OK_RESULT = 0x00,
            FAIL_RESULT = 0x01,
            TOUT_RESULT = 0x02,
            NULL_RESULT = 0x03
        }

        /// <summary>
        /// 512 is 0x0200, which fits in the two length bytes of the header.
        /// </summary>
        public const ushort CMD_PAYLOAD_MAX_LEN = 512;

        /// <summary>
        /// These have the same values as the J1 constants, 1 and 128, but neither is written into
        /// this HEADER.
        /// </summary>
        public const byte CMD_VERSION = 1;
        public const byte CMD_FAIL = 128;      // risposta errata da smart pm

        /// <summary>
        /// Positions within the six-byte header: the length takes indices 2 and 3, and the part
        /// number takes 4 and 5.
        /// </summary>
        public const short CMD_HEADER_ID = 0;
        public const short CMD_HEADER_FLAG = 1;
        public const short CMD_HEADER_LENGTH_LOW = 2;
        public const short CMD_HEADER_LENGTH_HIGH = 3;
        public const short CMD_HEADER_PART_NUM_LOW = 4;
        public const short CMD_HEADER_PART_NUM_HIGH = 5;
        /// <summary>
        /// Index 6 equals HEADER_LEN, so in a frame buffer the payload begins immediately after the
        /// header.
        /// </summary>
        public const short CMD_PAYLOAD_LOW = 6;

        /// <summary>
        /// Allocates a new array on each read, so callers can write their fields without affecting
        /// one another.
        /// </summary>
        public static byte[] HEADER
        {
            get
            {
                byte[] header = new byte[6];
                header[0] = 0; //cmd
                header[1] = 0; //flags
                header[2] = 0;//len low
                header[3] = 0;//len hi
                header[4] = 0;//parte low
                header[5] = 0;//parte hi
                return header;
            }
        }

        /// <summary>
        /// Builds a throwaway header just to measure it; the result is 6, cast to short to match
        /// the type of the position constants.
        /// </summary>
        public static short HEADER_LEN { get { return (short)HEADER.Length; } }
    }
}
