/*
 * Wraps a K0 analyzer record held as a raw K0DataStructs.RECORD struct, which is parsed from bytes
 * in the constructor and serialized back by ToRawByte. Every plant property reads or writes a
 * field of recordStruct.plant directly, and text fields go through HexUtils string helpers, so the
 * struct stays the single source of truth. Copy, Equals and EqualsDB build on those properties.
 * Compatible decides from the analyzer family and the two version bytes whether a record layout
 * matches.
 */
using System;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Utils;
using static AASW08_Lib.Core.Data.Analyzer.DataStructs;

namespace AASW08_Lib.Core.K0.Data.Analyzer
{
    public class K0Record : Record
    {
        /// <summary>
        /// Upper bound on record numbers for this analyzer family, exposed for callers that
        /// allocate or check record slots.
        /// </summary>
        public static readonly int MAX_RECORD_NUMBER = 1000;

        /// <summary>
        /// Holds all persisted record data; the properties below and ToRawByte both read this one
        /// struct, so a change made through a setter shows up in the next serialization.
        /// </summary>
        private K0DataStructs.RECORD recordStruct;

        private K0Record() : base(e_AnalyzerType.K0)
        {

        }

        /// <summary>
        /// Parses rawData straight into the record struct; samples are not read here and start in
        /// the base class's Samples collection.
        /// </summary>
        public K0Record(byte[] rawData) : base(e_AnalyzerType.K0)
        {
            recordStruct = FromRawByte<K0DataStructs.RECORD>(rawData);
        }

        public override uint Number
        {
            get { return recordStruct.plant.number; }
            // The cast keeps only the low 16 bits, so for example 70000 is stored as 4464.
            set { recordStruct.plant.number = (UInt16)value; }
        }

        public override string Client
        {
            get { return HexUtils.GetString4Class(recordStruct.plant.client_name); }
            // Writes the text into the existing client_name field using a limit of 255; the getter
            // decodes the same field, so a set followed by a get goes through both helpers.
            set { HexUtils.SetString4Class(value, recordStruct.plant.client_name, 255); }
        }

        public override string Burner
        {
            get { return HexUtils.GetString4Class(recordStruct.plant.burner_model); }
            set { HexUtils.SetString4Class(value, recordStruct.plant.burner_model, 255); }
        }

        public override string Operator
        {
            get { return HexUtils.GetString4Class(recordStruct.plant.operator_name); }
            set { HexUtils.SetString4Class(value, recordStruct.plant.operator_name, 255); }
        }

        public override float Altitude
        {
            get { return recordStruct.plant.altitude; }
            // Only values from 0 to 65535 are stored, so the UInt16 cast cannot wrap; any value
            // outside that range, such as -1, is silently ignored and the previous altitude
            // remains.
            set
            {
                if (value >= 0 && value <= 65535)
                {
                    recordStruct.plant.altitude = (UInt16)value;
                }
            }
        }

        public override uint RHAir
        {
            // Values above 100 are reported as 0, so a raw byte of 150 reads back as 0 while 45
            // reads back as 45.
            get
            {
                if (recordStruct.plant.rh_air <= 100)
                {
                    return recordStruct.plant.rh_air;
                }
                return 0;
            }
            // The byte cast keeps the low 8 bits, and the getter then applies the 0 to 100 check
            // to whatever was stored.
            set { recordStruct.plant.rh_air = (byte)value; }
        }

        public override string ClientAddr1
        {
            get { return HexUtils.GetString4Class(recordStruct.plant.client_addr1); }
            set { HexUtils.SetString4Class(value, recordStruct.plant.client_addr1, 255); }
        }

        public override string ClientAddr2
        {
            get { return HexUtils.GetString4Class(recordStruct.plant.client_addr2); }
            set { HexUtils.SetString4Class(value, recordStruct.plant.client_addr2, 255); }
        }

        public override string ClientAddr3
        {
            get { return HexUtils.GetString4Class(recordStruct.plant.client_addr3); }
            set { HexUtils.SetString4Class(value, recordStruct.plant.client_addr3, 255); }
        }

        public override string ClientTel
        {
            get { return HexUtils.GetString4Class(recordStruct.plant.client_tel); }
            set { HexUtils.SetString4Class(value, recordStruct.plant.client_tel, 255); }
        }

        public override string BurnerAddr1
        {
            get { return HexUtils.GetString4Class(recordStruct.plant.burner_addr1); }
            set { HexUtils.SetString4Class(value, recordStruct.plant.burner_addr1, 255); }
        }

        public override string BurnerAddr2
        {
            get { return HexUtils.GetString4Class(recordStruct.plant.burner_addr2); }
            set { HexUtils.SetString4Class(value, recordStruct.plant.burner_addr2, 255); }
        }

        public override string BurnerAddr3
        {
            get { return HexUtils.GetString4Class(recordStruct.plant.burner_addr3); }
            set { HexUtils.SetString4Class(value, recordStruct.plant.burner_addr3, 255); }
        }

        public override string BurnerTel
        {
            get { return HexUtils.GetString4Class(recordStruct.plant.burner_tel); }
            set { HexUtils.SetString4Class(value, recordStruct.plant.burner_tel, 255); }
        }

        public override byte Version
        {
            // Version of the whole record layout, checked by Compatible against the expected
            // record version.
            get { return recordStruct.version; }
            set { recordStruct.version = value; }
        }

        public override byte VersionPlant
        {
            // Version of the plant section of the struct, checked separately by Compatible.
            get { return recordStruct.plant.version; }
            set { recordStruct.plant.version = value; }
        }

        public override string Meter0
        {
            get { return HexUtils.GetString4Class(recordStruct.plant.meter_0); }
            set { HexUtils.SetString4Class(value, recordStruct.plant.meter_0, 255); }
        }

        public override string Meter1
        {
            get { return HexUtils.GetString4Class(recordStruct.plant.meter_1); }
            set { HexUtils.SetString4Class(value, recordStruct.plant.meter_1, 255); }
        }

        public override string Meter2
        {
            get { return HexUtils.GetString4Class(recordStruct.plant.meter_2); }
            set { HexUtils.SetString4Class(value, recordStruct.plant.meter_2, 255); }
        }

        public override string Meter3
        {
            get { return HexUtils.GetString4Class(recordStruct.plant.meter_3); }
            set { HexUtils.SetString4Class(value, recordStruct.plant.meter_3, 255); }
        }

        public override byte FuelIndex
        {
            // Index into a fuel table, stored in the struct's combustible byte.
            get { return recordStruct.plant.combustible; }
            set { recordStruct.plant.combustible = value; }
        }

        public override DateTime Datetime
        {
            // Read-only; it is derived on each read from the stored DATE, so it changes only
            // through RecordingDate.
            get { return recordStruct.plant.date.ToDateTime(); }
        }

        public override DATE RecordingDate
        {
            get { return recordStruct.plant.date; }
            set { recordStruct.plant.date = value; }
        }

        public override byte[] ToRawByte()
        {
            return ToRawByte(recordStruct);
        }

        /// <summary>
        /// Rebuilds the record from its own serialized bytes, so the new record's struct comes from
        /// a fresh parse rather than from this instance's field. Then it adds each sample's own
        /// Copy to the new record, because the byte constructor does not carry samples over.
        /// </summary>
        public override MemorySlotLib Copy()
        {
            K0Record other = new K0Record(ToRawByte());
            foreach (Sample item in Samples)
            {
                other.Samples.Add(item.Copy());
            }
            return other;
        }

        /// <summary>
        /// Returns false for null and for any object that is not a K0Record. Otherwise it compares
        /// the record number, altitude, date, time, fuel index, non-average analysis count and
        /// every text field with ordinal-style CompareTo. Samples themselves are not compared, only
        /// their count through AnalysesCountWithoutAverage.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            K0Record o = obj as K0Record;
            if (o == null)
                return false;
            return
                ((Number == o.Number) &&
                (Altitude == o.Altitude) &&
                (Date.CompareTo(o.Date) == 0) &&
                (Time.CompareTo(o.Time) == 0) &&
                (FuelIndex.CompareTo(o.FuelIndex) == 0) &&
                (AnalysesCountWithoutAverage == o.AnalysesCountWithoutAverage) &&
                (Client.CompareTo(o.Client) == 0) &&
                (ClientAddr1.CompareTo(o.ClientAddr1) == 0) &&
                (ClientAddr2.CompareTo(o.ClientAddr2) == 0) &&
                (ClientAddr3.CompareTo(o.ClientAddr3) == 0) &&
                (ClientTel.CompareTo(o.ClientTel) == 0) &&
                (Burner.CompareTo(o.Burner) == 0) &&
                (BurnerAddr1.CompareTo(o.BurnerAddr1) == 0) &&
                (BurnerAddr2.CompareTo(o.BurnerAddr2) == 0) &&
                (BurnerAddr3.CompareTo(o.BurnerAddr3) == 0) &&
                (BurnerTel.CompareTo(o.BurnerTel) == 0) &&
                (Operator.CompareTo(o.Operator) == 0) &&
                (Meter0.CompareTo(o.Meter0) == 0) &&
                (Meter1.CompareTo(o.Meter1) == 0) &&
                (Meter2.CompareTo(o.Meter2) == 0) &&
                (Meter3.CompareTo(o.Meter3) == 0));
        }

        /// <summary>
        /// Looser comparison than Equals. It accepts any Record type and leaves out the number,
        /// date, time and analysis count, so two recordings made at different times for the same
        /// plant data compare equal.
        /// </summary>
        public override bool EqualsDB(Record compare)
        {
            if (compare == null)
                return false;

            return
                (Altitude == compare.Altitude) &&
                (FuelIndex.CompareTo(compare.FuelIndex) == 0) &&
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
                (Meter3.CompareTo(compare.Meter3) == 0);
        }

        /// <summary>
        /// True only when the family is K0 and both the record version and the plant version match.
        /// A K0 record with the right record version but a different plant version still returns
        /// false.
        /// </summary>
        public override bool Compatible(e_AnalyzerType family, byte recordVersion, byte plantVersion)
        {
            if (family == e_AnalyzerType.K0 && Version == recordVersion)
            {
                return VersionPlant == plantVersion;
            }
            return false;
        }
    }
}
