/*
 * Wraps one stored K6 recording: a RECORD structure parsed from raw bytes holds the version bytes
 * and the plant block, and each property reads or writes a field of that structure directly, with
 * text fields passed through HexUtils. Because ToRawByte serializes the same structure, changes
 * made through the setters appear in the next serialization, which Copy relies on. Samples are
 * held in the inherited Samples list and Copy duplicates them separately. Equals, EqualsDB and
 * Compatible apply three different matching rules: full identity of a recording, identity of plant
 * data only, and format compatibility by family and version bytes.
 */
using AASW08_Lib.Core.Data.Analyzer;
using static AASW08_Lib.Core.Data.Analyzer.DataStructs;
using AASW08_Lib.Core.Data.Utils;
using System;

namespace AASW08_Lib.Core.K6.Data.Analyzer
{
    public class K6Record : Record
    {
        public static readonly int MAX_RECORD_NUMBER = 2000;

        /// <summary>
        /// Length limit passed to every HexUtils string setter in this class.
        /// </summary>
        private const int MAX_PLANT_STR = 255;

        /// <summary>
        /// Backing structure for all properties; the private constructor leaves it at its default
        /// value.
        /// </summary>
        K6DataStructs.RECORD data;

        private K6Record() : base(e_AnalyzerType.K6){}

        public K6Record(byte[] rawData) : base(e_AnalyzerType.K6)
        {
            // Only the record structure comes from rawData; samples are added to Samples
            // afterwards, as Copy does.
            data = FromRawByte<K6DataStructs.RECORD>(rawData);
        }

        public override uint Number
        {
            get { return data.plant.number; }
            set { data.plant.number = (UInt16)value; }
        }

        public override string Client
        {
            get { return HexUtils.GetString4Class(data.plant.client_name); }
            set { HexUtils.SetString4Class(value, data.plant.client_name, MAX_PLANT_STR); }
        }

        public override string Burner
        {
            get { return HexUtils.GetString4Class(data.plant.burner_model); }
            set { HexUtils.SetString4Class(value, data.plant.burner_model, MAX_PLANT_STR); }
        }

        public override string Operator
        {
            get { return HexUtils.GetString4Class(data.plant.operator_name); }
            set { HexUtils.SetString4Class(value, data.plant.operator_name, MAX_PLANT_STR); }
        }

        public override float Altitude
        {
            get { return data.plant.altitude; }
            set
            {
                // Values outside 0 to 65535 are ignored and the old altitude is kept, so -5 or
                // 70000 change nothing; accepted values lose their fraction through the cast, so
                // 123.7 is stored as 123.
                if (value >= 0 && value <= UInt16.MaxValue)
                    data.plant.altitude = (UInt16)value;
            }
        }

        public override uint RHAir
        {
            get 
            {
                // Stored humidity above 100 reads as 0, so a raw 150 yields 0 while 55 yields 55;
                // the setter has no such check, so an out-of-range value can be written and then
                // read back as 0.
                if (data.plant.rh_air >= 0 && data.plant.rh_air <= 100)
                    return data.plant.rh_air;
                return 0;
            }
            set { data.plant.rh_air = (byte)value; }
        }

        public override string ClientAddr1
        {
            get { return HexUtils.GetString4Class(data.plant.client_addr1); }
            set { HexUtils.SetString4Class(value, data.plant.client_addr1, MAX_PLANT_STR); }
        }

        public override string ClientAddr2
        {
            get { return HexUtils.GetString4Class(data.plant.client_addr2); }
            set { HexUtils.SetString4Class(value, data.plant.client_addr2, MAX_PLANT_STR); }
        }

        public override string ClientAddr3
        {
            get { return HexUtils.GetString4Class(data.plant.client_addr3); }
            set { HexUtils.SetString4Class(value, data.plant.client_addr3, MAX_PLANT_STR); }
        }

        public override string ClientTel
        {
            get { return HexUtils.GetString4Class(data.plant.client_tel); }
            set { HexUtils.SetString4Class(value, data.plant.client_tel, MAX_PLANT_STR); }
        }

        public override string BurnerAddr1
        {
            get { return HexUtils.GetString4Class(data.plant.burner_addr1); }
            set { HexUtils.SetString4Class(value, data.plant.burner_addr1, MAX_PLANT_STR); }
        }

        public override string BurnerAddr2
        {
            get { return HexUtils.GetString4Class(data.plant.burner_addr2); }
            set { HexUtils.SetString4Class(value, data.plant.burner_addr2, MAX_PLANT_STR); }
        }

        public override string BurnerAddr3
        {
            get { return HexUtils.GetString4Class(data.plant.burner_addr3); }
            set { HexUtils.SetString4Class(value, data.plant.burner_addr3, MAX_PLANT_STR); }
        }

        public override string BurnerTel
        {
            get { return HexUtils.GetString4Class(data.plant.burner_tel); }
            set { HexUtils.SetString4Class(value, data.plant.burner_tel, MAX_PLANT_STR); }
        }

        public override byte Version
        {
            get { return data.version; }
            set { data.version = value; }
        }

        public override byte VersionPlant
        {
            get { return data.plant.version; }
            set { data.plant.version = value; }
        }

        public override string Meter0
        {
            get { return HexUtils.GetString4Class(data.plant.meter_0); }
            set { HexUtils.SetString4Class(value, data.plant.meter_0, MAX_PLANT_STR); }
        }

        public override string Meter1
        {
            get { return HexUtils.GetString4Class(data.plant.meter_1); }
            set { HexUtils.SetString4Class(value, data.plant.meter_1, MAX_PLANT_STR); }
        }

        public override string Meter2
        {
            get { return HexUtils.GetString4Class(data.plant.meter_2); }
            set { HexUtils.SetString4Class(value, data.plant.meter_2, MAX_PLANT_STR); }
        }

        public override string Meter3
        {
            get { return HexUtils.GetString4Class(data.plant.meter_3); }
            set { HexUtils.SetString4Class(value, data.plant.meter_3, MAX_PLANT_STR); }
        }

        public override byte FuelIndex
        {
            get { return data.plant.combustible; }
            set { data.plant.combustible = value; }
        }

        public override DateTime Datetime
        {
            // Derived on every read from the stored DATE, so setting RecordingDate also changes
            // this value.
            get { return data.plant.date.ToDateTime(); }
        }
        public override DATE RecordingDate
        {
            get { return data.plant.date; }
            set { data.plant.date = value; }
        }

        public override byte[] ToRawByte()
        {
            // Serializes the current structure, so edits made through the setters are included.
            return ToRawByte(data);
        }

        public override MemorySlotLib Copy()
        {
            // Round-tripping through the raw bytes gives the new record a structure with the same
            // plant data and version bytes.
            K6Record newRecord = new K6Record(ToRawByte());

            // Every item in Samples must be a K6Sample; the cast throws InvalidCastException for
            // any other sample type.
            foreach (Sample sample in Samples)
                newRecord.Samples.Add((K6Sample) sample.Copy());

            return newRecord;
        }

        public override bool Equals(object obj)
        {
            if(obj != null)
            {
                if (obj is Record compareTo)
                {
                    if (this != null)
                    {
                        if(compareTo != null)
                        {
                            // Only another K6Record can be equal: any other Record subtype returns
                            // false here.
                            K6Record compare = obj as K6Record;
                            if (compare == null) return false;
                            // A match needs the same number, altitude, date, time, fuel index,
                            // analysis count without averages and all client, burner and operator
                            // text; meter strings are not compared. String CompareTo uses
                            // current-culture comparison, so equality follows culture rules rather
                            // than exact characters.
                            if ((Number == compare.Number) && (Altitude == compare.Altitude) &&
                                (Date.CompareTo(compare.Date) == 0) &&
                                (Time.CompareTo(compare.Time) == 0) &&
                                (FuelIndex.CompareTo(compare.FuelIndex) == 0) &&
                                (AnalysesCountWithoutAverage == compare.AnalysesCountWithoutAverage) &&
                                (Client.CompareTo(compare.Client) == 0) &&
                                (ClientAddr1.CompareTo(compare.ClientAddr1) == 0) &&
                                (ClientAddr2.CompareTo(compare.ClientAddr2) == 0) &&
                                (ClientAddr3.CompareTo(compare.ClientAddr3) == 0) &&
                                (ClientTel.CompareTo(compare.ClientTel) == 0) &&
                                (Burner.CompareTo(compare.Burner) == 0) &&
                                (BurnerAddr1.CompareTo(compare.BurnerAddr1) == 0) &&
                                (BurnerAddr2.CompareTo(compare.BurnerAddr2) == 0) &&
                                (BurnerAddr3.CompareTo(compare.BurnerAddr3) == 0) &&
                                (BurnerTel.CompareTo(compare.BurnerTel) == 0) &&
                                (Operator.CompareTo(compare.Operator) == 0)) return true;

                            return false;
                        }            
                    }
                    return false;
                }
            }            
            
            return false;
        }

        /// <summary>
        /// Matches plant data only, against any Record subtype: altitude, fuel index, client,
        /// burner, operator and the four meter strings must agree, while number, date, time and
        /// analyses are ignored, so two recordings with the same plant data but different numbers
        /// or times compare equal.
        /// </summary>
        public override bool EqualsDB(Record compare)
        {
            if (compare != null)
            {
                if (this != null)
                {
                    if ((Altitude == compare.Altitude) &&
                        ( FuelIndex.CompareTo(compare.FuelIndex) == 0 ) &&                        
                        (Client.CompareTo(compare.Client) == 0) &&
                        (ClientAddr1.CompareTo(compare.ClientAddr1) == 0) &&
                        (ClientAddr2.CompareTo(compare.ClientAddr2) == 0) &&
                        (ClientAddr3.CompareTo(compare.ClientAddr3) == 0) &&
                        (ClientTel.CompareTo(compare.ClientTel) == 0) &&
                        (Burner.CompareTo(compare.Burner) == 0) &&
                        (BurnerAddr1.CompareTo(compare.BurnerAddr1) == 0) &&
                        (BurnerAddr2.CompareTo(compare.BurnerAddr2) == 0) &&
                        (BurnerAddr3.CompareTo(compare.BurnerAddr3) == 0) &&
                        (BurnerTel.CompareTo(compare.BurnerTel) == 0) &&
                        (Operator.CompareTo(compare.Operator) == 0) &&
                        (Meter0.CompareTo(compare.Meter0) == 0) &&
                        (Meter1.CompareTo(compare.Meter1) == 0) &&
                        (Meter2.CompareTo(compare.Meter2) == 0) &&
                        (Meter3.CompareTo(compare.Meter3) == 0)) return true;

                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// True only when the family is K6 and both the record and plant version bytes equal this
        /// record's stored ones; for example, a K6 record with version 3 checked against
        /// recordVersion 4 gives false.
        /// </summary>
        public override bool Compatible(e_AnalyzerType family, byte recordVersion, byte plantVersion)
        {
            if( ( family == e_AnalyzerType.K6 ) &&
                (Version == recordVersion) &&
                (VersionPlant == plantVersion))
                return true;

            return false;
        }
    }
}
