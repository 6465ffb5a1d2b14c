/*
 * Holds one sensor record as a K0 SENSOR_DATA value, built from a byte buffer either directly or
 * through .NET serialization, and written back to bytes by ToRawByte. Each constructor parses the
 * bytes first and then builds sensorID over the parsed id. The properties read and write fields of
 * that single record.
 */
using AASW08_Lib.Core.Data.Analyzer;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Permissions;
using MITEVEX.Lang;
using static AASW08_Lib.Core.K0.Data.Analyzer.K0DataStructs;

namespace AASW08_Lib.Core.K0.Data.Analyzer
{
	[Serializable]
	public class K0Sensor : Sensor, ISerializable
	{
        //-------- private variables ---------
        private SENSOR_DATA data;


		public K0Sensor(byte[] rawData)
		{
            // Parsing has to come before the next line, because the ID wrapper is built from
            // data.id.
            data = FromRawByte<SENSOR_DATA>(rawData);
            sensorID = new K0SensorID(ref data.id);
		}


        public K0Sensor(SerializationInfo info, StreamingContext ctxt)
        {
            // GetValue throws if there is no "sensor_data" entry, and the stored value must be a
            // byte array for the cast to succeed.
            byte[] rawData = (byte[])info.GetValue("sensor_data", typeof(byte[]));
            data = FromRawByte<K0DataStructs.SENSOR_DATA>(rawData);
            sensorID = new K0SensorID(ref data.id);
        }


        public override byte[] ToRawByte()
        {
            return ToRawByte<SENSOR_DATA>(data);
        }


        //-------- public properties ---------

        public override DataStructs.SENSOR_CALIB SensorCalib
        {
            // For K0 the shared calibration property is backed by the calib_table_x_gas field.
            get { return data.calib_table_x_gas; }
            set { data.calib_table_x_gas = value; }
        }


        public override DataStructs.SENSITIVITY Param
        {
            get { return data.param; }
            set { data.param = value; }
        }


        /// <summary>
        /// There is no setter, so only loading a new byte buffer changes the status.
        /// </summary>
        public override SENS_STATUS_ENUM Status
        {
            get { return data.status; }
        }


        public override MEAS_TYPE_ENUM Type
        {
            get { return data.type; }
            set { data.type = value; }
        }


        public override SENS_OUTPUT_ENUM Output
        {
            get { return data.output; }
            set { data.output = value; }
        }


        //-------- public methods ---------

        public override Sensor Copy()
        {
            // The copy is rebuilt from the byte form, so it carries exactly what ToRawByte writes
            // out.
            return new K0Sensor(ToRawByte());
        }
    }
}
