/*
 * Wraps a COMBUSTIBLE record parsed from a byte buffer and exposes its name, number and phase
 * through the FuelLib contract. The constructor parses the bytes into the private record. The
 * property getters and setters read and write that record, and ToRawByte serializes it back, so
 * Copy and ToRawByte carry forward any edits made through the properties. The remaining FuelLib
 * members throw NotSupportedException for this type.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Utils;
using System;
using static AASW08_Lib.Core.K1.K1DataStructs;

namespace AASW08_Lib.Core.K1.Data.Analyzer
{
    public class K1Combustible : FuelLib
    {
        /// <summary>
        /// Single backing record: every supported property reads or writes it, and ToRawByte
        /// serializes it.
        /// </summary>
        private COMBUSTIBLE _Instance;
        public COMBUSTIBLE Instance {
            get {
                return _Instance;
            }
        }
        public override string Name
        {
            get => _Instance.name.GetString4Class();
            // Writes into the existing name field through the string helper, passing 255 as the
            // limit.
            set => value.SetString4Class(_Instance.name, 255);
        }
        public override uint Number
        {
            // The setter narrows the uint to the byte field, so a value such as 300 does not
            // survive as given; in an unchecked context it becomes 44.
            get => _Instance.number; set => _Instance.number = (byte)value;
        }

        public override COMB_PHASE_ENUM Phase
        {
            get => _Instance.phase; set => _Instance.phase = value;
        }

        /// <summary>
        /// From here down, every member throws NotSupportedException on access, including Editable
        /// and IsEmpty, so code handling FuelLib generically must not touch them on a
        /// K1Combustible.
        /// </summary>
        public override decimal A1 { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override bool Editable => throw new NotSupportedException();

        public override bool IsEmpty => throw new NotSupportedException();

        public override byte Pattern { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override decimal A2 { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override decimal B { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override decimal CO2t { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override decimal LHV { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override decimal HHV { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override decimal MAir { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override decimal MH2O { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override decimal VgasDry { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override decimal Rho { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override byte Version { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public K1Combustible(byte[] rawData)
        {
            _Instance = FromRawByte<COMBUSTIBLE>(rawData);
        }

        public static K1Combustible FromEmpty(byte number)
        {
            // A zero-filled 128-byte buffer is parsed like real data, so the record's fields start
            // from zero bytes.
            byte[] empty = new byte[128];

            // The object initializer runs after the constructor, so the given number overwrites
            // the parsed value.
            return new K1Combustible(empty) { Number = number };
        }

        public override byte[] ToRawByte()
        {
            return ToRawByte(_Instance);
        }

        public override FuelLib Copy()
        {
            // Built by serializing the current record and parsing those bytes again, so the copy
            // reflects any property edits made so far.
            return new K1Combustible(ToRawByte());
        }
    }
}
