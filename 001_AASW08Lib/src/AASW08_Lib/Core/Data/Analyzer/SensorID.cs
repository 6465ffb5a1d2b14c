/*
 * Holds one SENSOR_ID record and exposes each field through a get/set property with no checks or
 * conversion. Sensor builds it from the id section of its decoded data and reads the name,
 * serials, dates and revisions through it, applying its own sentinels and ranges.
 */
using System;

namespace AASW08_Lib.Core.Data.Analyzer
{
    /// <summary>
    /// Wrapper
    /// </summary>
    public class SensorID
    {
        DataStructs.SENSOR_ID _id;

        /// <summary>
        /// Takes the record by reference and keeps it in _id; every property below reads and writes
        /// _id.
        /// </summary>
        public SensorID(ref DataStructs.SENSOR_ID i)
        {
            _id = i;
        }

        /// <summary>
        /// Returns the stored array itself, so changing its elements changes the record's firm
        /// bytes; the setter replaces the array.
        /// </summary>
        public byte[] Firm
        {
            get { return _id.firm; }
            set { _id.firm = value; }
        }

        /// <summary>
        /// Sensor uses the byte value of this name as the index into its range and unit tables and
        /// to decide IR.
        /// </summary>
        public SENS_NAME_ENUM SensorName 
        { 
            get { return _id.sensor_name; }
            set { _id.sensor_name = value; }
        }

        /// <summary>
        /// Sensor treats 255 as unset.
        /// </summary>
        public byte SensorRevision 
        { 
            get { return _id.sensor_revision; }
            set { _id.sensor_revision = value; }
        }

        public ushort DateCode 
        { 
            get { return _id.date_code; }
            set { _id.date_code = value; }
        }

        public byte HWRevision 
        { 
            get { return _id.hw_revision; }
            set { _id.hw_revision = value; }
        }

        public SENS_TABLE_TYPE_ENUM TableType 
        { 
            get { return _id.table_type; }
            set { _id.table_type = value; }
        }

        public uint SernumManufact 
        { 
            get { return _id.serNumManuf; }
            set { _id.serNumManuf = value; }
        }

        public byte Day 
        {
            get { return _id.day; }
            set { _id.day = value; }
        }

        public byte Month 
        { 
            get { return _id.month; }
            set { _id.month = value; }
        }

        /// <summary>
        /// Stored as an offset that Sensor adds 2000 to; nothing checks the range here.
        /// </summary>
        public byte Year 
        {
            get { return _id.year; }
            set { _id.year = value; }
        }

        public SENS_GAS_TYPE_ENUM Gas
        {
            get { return _id.gas; }
            set { _id.gas = value; }
        }

        public UInt32 AdcSenZero { get { return _id.AdcSenZero; } set { _id.AdcSenZero = value; } }
        public UInt32 AdcSenSpan { get { return _id.AdcSenSpan; } set { _id.AdcSenSpan = value; } }

        public UInt32 AdcAuxZero { get { return _id.AdcAuxZero; } set { _id.AdcAuxZero = value; } }
        public UInt32 AdcAuxSpan { get { return _id.AdcAuxSpan; } set { _id.AdcAuxSpan = value; } }

        /// <summary>
        /// Sensor prefers this, when it decodes to a non-blank string, over SernumManufact.
        /// </summary>
        public byte[] NdirSernum 
        { 
            get { return _id.ndir_sernum; }
            set { _id.ndir_sernum = value; }
        }

        public byte[] NdirHWRev 
        { 
            get { return _id.ndir_hw_rev; }
            set { _id.ndir_hw_rev = value; }
        }

        /// <summary>
        /// Sensor shows only values from 1 to 2147483646 as a real serial.
        /// </summary>
        public uint SernumGalrelia
        {
            get { return _id.serNumGalrelia; }
            set { _id.serNumGalrelia = value; }
        }

        public SENS_TABLE_ENUM TableIndex 
        {
            get { return _id.table; }
            set { _id.table = value; }
        }

        public ushort Crc16 
        { 
            get { return _id.crc16; }
            set { _id.crc16 = value; }
        }
    }
}
