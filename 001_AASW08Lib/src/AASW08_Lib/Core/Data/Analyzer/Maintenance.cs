/*
 * Wraps a maintenance record for binding: the constructor decodes a byte array into a
 * DataStructs.MAINTENANCE value held in one private field, and every property reads or writes a
 * member of that value directly. ToRawByte encodes the field back into bytes as it stands at the
 * call. Copy reuses that round trip to build a second instance. Setters only change the field, and
 * nothing in this class raises change notifications.
 */
using System;

namespace AASW08_Lib.Core.Data.Analyzer
{
    /// <summary>
    /// Observable and <see cref="Core.Data.DataStructs.MAINTENANCE"/> compatible.
    /// </summary>
    public class Maintenance : VComBindable
    {
        #region Data members

        /// <summary>
        /// Every property reads and writes this value, and it changes only through those setters,
        /// so ToRawByte always reflects the last assignments.
        /// </summary>
        private DataStructs.MAINTENANCE raw;

        #endregion

        #region Member constructors

        public Maintenance(byte[] rawData)
        {
            // The field has to be filled here because every property reads it. The decoding itself
            // is left to the base class helper.
            raw = FromRawByte<DataStructs.MAINTENANCE>(rawData);
        }

        #endregion

        #region Properties

        public byte Pattern
        {
            get => raw.pattern;
            set => raw.pattern = value;
        }

        public byte Version
        {
            get => raw.version;
            set => raw.version = value;
        }

        public ushort MemoryOK
        {
            get => raw.memory_ok;
            set => raw.memory_ok = value;
        }

        public int WorkTime
        {
            get => raw.work_time;
            set => raw.work_time = value;
        }

        /// <summary>
        /// Exposes the printer_step member under a different name, with no conversion or scaling
        /// applied.
        /// </summary>
        public int PrinterRows
        {
            get => raw.printer_step;
            set => raw.printer_step = value;
        }

        public ushort WdtForm
        {
            get => raw.wdt_form;
            set => raw.wdt_form = value;
        }

        public ushort WdtCmd
        {
            get => raw.wdt_cmd;
            set => raw.wdt_cmd = value;
        }

        public byte WdtState
        {
            get => raw.wdt_state;
            set => raw.wdt_state = value;
        }

        public DataStructs.DATE Date
        {
            get => raw.date;
            set => raw.date = value;
        }

        public byte Reminder
        {
            get => raw.reminder;
            set => raw.reminder = value;
        }

        public byte Notice
        {
            get => raw.notice;
            set => raw.notice = value;
        }

        /// <summary>
        /// Day, Month and Year alias members of the same date that Date returns, so setting Day
        /// changes what Date reads next.
        /// </summary>
        public byte Day
        {
            get => raw.date.day;
            set => raw.date.day = value;
        }

        public byte Month
        {
            get => raw.date.mth;
            set => raw.date.mth = value;
        }

        public byte Year
        {
            get => raw.date.yer;
            set => raw.date.yer = value;
        }

        public DataStructs.IDN_ZIV_CODE ZIV
        {
            get => raw.ziv_code;
            set => raw.ziv_code = value;
        }

        public string IDNumberManufacturer
        {
            get => Utils.HexUtils.GetString4Class(raw.ziv_code.idn_manuf);
            // SetString4Class is called as a statement with the struct's array itself, so the text
            // has to be written into that array in place. The array reference held by the struct
            // stays the same.
            set => Utils.HexUtils.SetString4Class(value, raw.ziv_code.idn_manuf, 255);
        }

        public string IDNumberProdCode
        {
            get => Utils.HexUtils.GetString4Class(raw.ziv_code.idn_prod_code);
            set => Utils.HexUtils.SetString4Class(value, raw.ziv_code.idn_prod_code, 255);
        }

        public string IDNumberSerial
        {
            get => Utils.HexUtils.GetString4Class(raw.ziv_code.idn_sernum);
            set => Utils.HexUtils.SetString4Class(value, raw.ziv_code.idn_sernum, 255);
        }

        public int WorkTimePartial
        {
            get => raw.work_time_partial;
            set => raw.work_time_partial = value;
        }

        #endregion

        #region Observable List backing

        public byte[] ToRawByte()
        {
            return ToRawByte<DataStructs.MAINTENANCE>(raw);
        }

        /// <summary>
        /// The new instance is decoded from freshly encoded bytes rather than being handed this
        /// instance's field.
        /// </summary>
        public Maintenance Copy()
        {
            return new Maintenance(ToRawByte());
        }

        #endregion
    }
}
