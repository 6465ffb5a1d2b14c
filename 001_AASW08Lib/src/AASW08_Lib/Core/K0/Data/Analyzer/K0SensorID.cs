/*
 * Gives the shared SensorID interface access to a K0 sensor ID record. The constructor takes the
 * record by reference and stores it in a field. Each property override then reads or writes one
 * field of that stored record, with no conversion or checks.
 */
using AASW08_Lib.Core.Data.Analyzer;
using System;
using static AASW08_Lib.Core.K0.Data.Analyzer.K0DataStructs;

namespace AASW08_Lib.Core.K0.Data.Analyzer
{
    public class K0SensorID : SensorID
    {
        SENSOR_ID data;


        public K0SensorID(ref SENSOR_ID i)
        {
            data = i;
        }


        /// <summary>
        /// The getter returns the stored array itself, so changes made to it alter this record. The
        /// setter keeps the given array reference and does not check its length.
        /// </summary>
        public override byte[] Firm
        {
            get { return data.firm; }
            set { data.firm = value; }
        }



        public override SENS_NAME_ENUM SensorName
        {
            get { return data.sensor_name; }
            set { data.sensor_name = value; }
        }


        public override byte SensorRevision
        {
            get { return data.sensor_revision; }
            set { data.sensor_revision = value; }
        }


        /// <summary>
        /// DateCode is a field of its own, separate from Day, Month and Year below, and setting one
        /// does not update the others.
        /// </summary>
        public override ushort DateCode
        {
            get { return data.date_code; }
            set { data.date_code = value; }
        }


        public override byte HWRevision
        {
            get { return data.hw_revision; }
            set { data.hw_revision = value; }
        }


        public override SENS_TABLE_TYPE_ENUM TableType
        {
            get { return data.table_type; }
            set { data.table_type = value; }
        }


        /// <summary>
        /// This is one of two separate serial number fields; SernumGalrelia further down is the
        /// other.
        /// </summary>
        public override UInt32 SernumManufact
        {
            get { return data.sernumManuf; }
            set { data.sernumManuf = value; }
        }


        public override byte Day
        {
            get { return data.day; }
            set { data.day = value; }
        }


        public override byte Month
        {
            get { return data.month; }
            set { data.month = value; }
        }


        public override byte Year
        {
            get { return data.year; }
            set { data.year = value; }
        }


        public override SENS_GAS_TYPE_ENUM Gas
        {
            get { return data.gas; }
            set { data.gas = value; }
        }


        /// <summary>
        /// The zero and span ADC values for the sensor and auxiliary channels are four independent
        /// fields, and each one is set on its own.
        /// </summary>
        public override uint AdcSenZero
        {
            get { return data.AdcSenZero; }
            set { data.AdcSenZero = value; }
        }


        public override uint AdcSenSpan
        {
            get { return data.AdcSenSpan; }
            set { data.AdcSenSpan = value; }
        }


        public override uint AdcAuxZero
        {
            get { return data.AdcAuxZero; }
            set { data.AdcAuxZero = value; }
        }


        public override uint AdcAuxSpan
        {
            get { return data.AdcAuxSpan; }
            set { data.AdcAuxSpan = value; }
        }


        public override uint SernumGalrelia
        {
            get { return data.sernumGalrelia; }
            set { data.sernumGalrelia = value; }
        }


        public override SENS_TABLE_ENUM TableIndex
        {
            get { return data.table; }
            set { data.table = value; }
        }


        /// <summary>
        /// The value is stored as given, and no property here recomputes it when another field
        /// changes.
        /// </summary>
        public override UInt16 Crc16
        {
            get { return data.crc16; }
            set { data.crc16 = value; }
        }
    }
}
