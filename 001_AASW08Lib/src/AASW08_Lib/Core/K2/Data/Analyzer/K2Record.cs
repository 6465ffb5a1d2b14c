using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Utils;
using System;

namespace AASW08_Lib.Core.K2.Data.Analyzer
{
    /// <summary>
    /// Class used to representate K2 Records
    /// </summary>
    public class K2Record : Record
    {
        /// <summary>
        /// Maximum recording number
        /// </summary>
        public static readonly int MAX_RECORD_NUMBER = 8000; //0 to 7999 (0 to 1F3F)

        private K2DataStructs.RECORD data;

        /// <summary>
        /// Class constructor.
        /// </summary>
        private K2Record() : base(e_AnalyzerType.K2) { }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="rawData">Array of bytes received from the K2 analyzer containig the data form the record.</param>
        public K2Record(byte[] rawData) : base(e_AnalyzerType.K2) { data = FromRawByte<K2DataStructs.RECORD>(rawData); }

        /// <summary>
        /// Recording number
        /// </summary>
        public override uint Number { get { return data.plant.number; } set { data.plant.number = (ushort)value; } }

        /// <summary>
        /// Customer
        /// </summary>
        public override string Client
        {
            get
            {
                return HexUtils.GetString4Class(data.plant.client_name);
            }
            set
            {
                HexUtils.SetString4Class(value, data.plant.client_name, 255);
            }
        }

        /// <summary>
        /// Burner
        /// </summary>
        public override string Burner
        {
            get
            {
                return HexUtils.GetString4Class(data.plant.burner_model);
            }
            set
            {
                HexUtils.SetString4Class(value, data.plant.burner_model, 255);
            }
        }

        /// <summary>
        /// Operator
        /// </summary>
        public override string Operator
        {
            get
            {
                return HexUtils.GetString4Class(data.plant.operator_name);
            }
            set
            {
                HexUtils.SetString4Class(value, data.plant.operator_name, 255);
            }
        }

        /// <summary>
        /// Altitude
        /// </summary>
        public override float Altitude
        {
            get
            {
                return data.plant.altitude;
            }
            set
            {
                if (value >= 0 && value <= ushort.MaxValue)
                    data.plant.altitude = (ushort)value;
            }
        }

        /// <summary>
        /// Humidity
        /// </summary>
        public override uint RHAir
        {
            get
            {
                if (data.plant.rh_air >= (int)ushort.MinValue && data.plant.rh_air <= 100)
                    return data.plant.rh_air;
                else
                    return 0;
            }
            set
            {
                data.plant.rh_air = (byte)value;
            }
        }

        /// <summary>
        /// Client address 1
        /// </summary>
        public override string ClientAddr1
        {
            get
            {
                return HexUtils.GetString4Class(data.plant.client_addr1);
            }
            set
            {
                HexUtils.SetString4Class(value, data.plant.client_addr1, 255);
            }
        }

        /// <summary>
        /// Client address 2
        /// </summary>
        public override string ClientAddr2
        {
            get
            {
                return HexUtils.GetString4Class(data.plant.client_addr2);
            }
            set
            {
                HexUtils.SetString4Class(value, data.plant.client_addr2, 255);
            }
        }

        /// <summary>
        /// Client address 3
        /// </summary>
        public override string ClientAddr3
        {
            get
            {
                return HexUtils.GetString4Class(data.plant.client_addr3);
            }
            set
            {
                HexUtils.SetString4Class(value, data.plant.client_addr3, 255);
            }
        }

        /// <summary>
        /// Client telephone 
        /// </summary>
        public override string ClientTel
        {
            get
            {
                return HexUtils.GetString4Class(data.plant.client_tel);
            }
            set
            {
                HexUtils.SetString4Class(value, data.plant.client_tel, 255);
            }
        }

        /// <summary>
        /// Burner address 1
        /// </summary>
        public override string BurnerAddr1
        {
            get
            {
                return HexUtils.GetString4Class(data.plant.burner_addr1);
            }
            set
            {
                HexUtils.SetString4Class(value, data.plant.burner_addr1, 255);
            }
        }

        /// <summary>
        /// Burner address 2
        /// </summary>
        public override string BurnerAddr2
        {
            get
            {
                return HexUtils.GetString4Class(data.plant.burner_addr2);
            }
            set
            {
                HexUtils.SetString4Class(value, data.plant.burner_addr2, 255);
            }
        }

        /// <summary>
        /// Burner address 3
        /// </summary>
        public override string BurnerAddr3
        {
            get
            {
                return HexUtils.GetString4Class(data.plant.burner_addr3);
            }
            set
            {
                HexUtils.SetString4Class(value, data.plant.burner_addr3, 255);
            }
        }

        /// <summary>
        /// Burner telephone
        /// </summary>
        public override string BurnerTel
        {
            get
            {
                return HexUtils.GetString4Class(data.plant.burner_tel);
            }
            set
            {
                HexUtils.SetString4Class(value, data.plant.burner_tel, 255);
            }
        }

        /// <summary>
        /// Record version
        /// </summary>
        public override byte Version { get { return data.version; } set { data.version = value; } }

        /// <summary>
        /// Plant version
        /// </summary>
        public override byte VersionPlant { get { return data.plant.version; } set { data.plant.version = value; } }

        /// <summary>
        /// Temperature value 1
        /// </summary>
        public override string Meter0
        {
            get
            {
                return HexUtils.GetString4Class(data.plant.meter_0);
            }
            set
            {
                HexUtils.SetString4Class(value, data.plant.meter_0, 255);
            }
        }

        /// <summary>
        /// Temperature value 2
        /// </summary>
        public override string Meter1
        {
            get
            {
                return HexUtils.GetString4Class(data.plant.meter_1);
            }
            set
            {
                HexUtils.SetString4Class(value, data.plant.meter_1, 255);
            }
        }

        /// <summary>
        /// Temperature value 3
        /// </summary>
        public override string Meter2
        {
            get
            {
                return HexUtils.GetString4Class(data.plant.meter_2);
            }
            set
            {
                HexUtils.SetString4Class(value, data.plant.meter_2, 255);
            }
        }

        /// <summary>
        /// Temperature value 4
        /// </summary>
        public override string Meter3
        {
            get
            {
                return HexUtils.GetString4Class(data.plant.meter_3);
            }
            set
            {
                HexUtils.SetString4Class(value, data.plant.meter_3, 255);
            }
        }

        /// <summary>
        /// Selected fuel
        /// </summary>
        public override byte FuelIndex { get { return data.plant.combustible; } set { data.plant.combustible = value; } }

        /// <summary>
        /// Date and Time of the record.
        /// </summary>
        public override DateTime Datetime { get { return data.plant.date.ToDateTime(); } }

        /// <summary>
        /// Date and Time of the record.
        /// </summary>
        public override DataStructs.DATE RecordingDate { get { return data.plant.date; } set { data.plant.date = value; } }

        /// <summary>
        /// Conversion method from Class to raw byte
        /// </summary>
        /// <returns>byte array [K2DataStructs.RECORD.size] containing the serialized data</returns>
        public override byte[] ToRawByte() { return ToRawByte<K2DataStructs.RECORD>(data); }

        /// <summary>
        /// Create a deep copy of the current Record instance.
        /// </summary>
        /// <returns>Deep copy of the current Record instance</returns>
        public override MemorySlotLib Copy()
        {
            Record copy = new K2Record(this.ToRawByte());

            foreach (Sample s in this.Samples)
                copy.Samples.Add(s.Copy());

            return copy;
        }

        /// <summary>
        /// Override object.Equals using every record data except analyzer serial, analysis &amp; calculation version
        /// </summary>
        /// <param name="obj">Other record Object</param>
        /// <returns>True if both records are equal</returns>
        public override bool Equals(object obj)
        {
            if (obj is K2Record)
            {
                K2Record compare = (K2Record)obj;
                if (
                    (Number != compare.Number) ||
                    (Altitude != compare.Altitude) ||
                    (Date.CompareTo(compare.Date) != 0) ||
                    (Time.CompareTo(compare.Time) != 0) ||
                    (FuelIndex.CompareTo(compare.FuelIndex) != 0) ||
                    (AnalysesCountWithoutAverage != compare.AnalysesCountWithoutAverage) ||
                    (Client.CompareTo(compare.Client) != 0) ||
                    (ClientAddr1.CompareTo(compare.ClientAddr1) != 0) ||
                    (ClientAddr2.CompareTo(compare.ClientAddr2) != 0) ||
                    (ClientAddr3.CompareTo(compare.ClientAddr3) != 0) ||
                    (ClientTel.CompareTo(compare.ClientTel) != 0) ||
                    (Burner.CompareTo(compare.Burner) != 0) ||
                    (BurnerAddr1.CompareTo(compare.BurnerAddr1) != 0) ||
                    (BurnerAddr2.CompareTo(compare.BurnerAddr2) != 0) ||
                    (BurnerAddr3.CompareTo(compare.BurnerAddr3) != 0) ||
                    (BurnerTel.CompareTo(compare.BurnerTel) != 0) ||
                    (Operator.CompareTo(compare.Operator) != 0)
                    )
                {
                    return false;
                }
                else
                    return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Compare if to K2 records have the same content but without plant time in which record v1 and v2 can differ
        /// </summary>
        /// <param name="compare"></param>
        /// <returns></returns>
        public override bool EqualsDB(Record compare)
        {
            if (compare is Record)
            {
                if (
                    Altitude != compare.Altitude ||
                    (FuelIndex.CompareTo(compare.FuelIndex) != 0) ||
                    (Client.CompareTo(compare.Client) != 0) ||
                    (ClientAddr1.CompareTo(compare.ClientAddr1) != 0) ||
                    (ClientAddr2.CompareTo(compare.ClientAddr2) != 0) ||
                    (ClientAddr3.CompareTo(compare.ClientAddr3) != 0) ||
                    (ClientTel.CompareTo(compare.ClientTel) != 0) ||
                    (Burner.CompareTo(compare.Burner) != 0) ||
                    (BurnerAddr1.CompareTo(compare.BurnerAddr1) != 0) ||
                    (BurnerAddr2.CompareTo(compare.BurnerAddr2) != 0) ||
                    (BurnerAddr3.CompareTo(compare.BurnerAddr3) != 0) ||
                    (BurnerTel.CompareTo(compare.BurnerTel) != 0) ||
                    (Operator.CompareTo(compare.Operator) != 0) ||
                    (Meter0.CompareTo(compare.Meter0) != 0) || 
                    (Meter1.CompareTo(compare.Meter1) != 0) || 
                    (Meter2.CompareTo(compare.Meter2) != 0) || 
                    (Meter3.CompareTo(compare.Meter3) != 0) 
                    )
                {
                    return false;
                }
                else
                    return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Check whether indicated record version and anaylsis version are compatible with the current class.
        /// </summary>
        /// <param name="family">Analyzer family.</param>
        /// <param name="recordVersion">Record version</param>
        /// <param name="plantVersion">Plant version</param>
        /// <returns></returns>
        public override bool Compatible(e_AnalyzerType family, byte recordVersion, byte plantVersion) { return (family == e_AnalyzerType.K2 && Version == recordVersion && VersionPlant == plantVersion); }
    }
}
