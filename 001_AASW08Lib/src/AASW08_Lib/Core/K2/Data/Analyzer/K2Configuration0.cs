/*
 * Holds one analyzer configuration block in a K2DataStructs.CONFIGURATION_0 struct and exposes its
 * fields as Configuration02 properties. The block comes from one of three places: defaults filled
 * in by the empty constructor, decoded device bytes, or serialization info that carries those same
 * bytes. ToRawByte encodes the struct back into bytes, and Copy goes through that round trip. Text
 * fields live in fixed byte buffers that are read and written through HexUtils, and the serial
 * number is converted between that text and a UInt32. Two correction blocks sit behind a single
 * CO2 linear-correction flag, and both can be reset to empty 16-entry tables.
 */
using AASW08_Lib.Core.Data;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Utils;
using System;
using System.Runtime.Serialization;

namespace AASW08_Lib.Core.K2.Data.Analyzer
{
    /// <summary>
    /// Because the class implements ISerializable, deserialization goes through the
    /// (SerializationInfo, StreamingContext) constructor rather than copying fields.
    /// </summary>
    [Serializable]
    public class K2Configuration0 : Configuration02, ISerializable
    {
        /// <summary>
        /// Every property reads and writes this struct. The raw-data and serialization constructors
        /// replace it wholesale, so only the empty constructor builds on this default value.
        /// </summary>
        private K2DataStructs.CONFIGURATION_0 _conf0 = new K2DataStructs.CONFIGURATION_0();


        //****************************************************************
        //  Constructors
        //****************************************************************

        /// <summary>
        /// Empty constructor
        /// </summary>
        public K2Configuration0()
        {
            // Fill
            _conf0.pattern = 0xAA;
            _conf0.type.product_family = PRODUCT_FAMILY_ENUM.ANALYZER;
            _conf0.type.dealer = (Byte)0xFF;
            _conf0.type.trademark = (Byte)0xFF;
            // Each text buffer is a run of 0xFF bytes closed by one 0x00. The string setters get
            // the array itself and cannot swap it for another, so the length chosen here is the
            // room they have.
            _conf0.password_calib_standard = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0x00 };
            _conf0.password_calib_gas = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0x00 };
            // The serial-number buffer is eight 0xFF bytes plus a closing 0x00. Sernum and
            // SerNumSet handle it as text.
            _conf0.sernum = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00 };
            _conf0.model = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00 };
            _conf0.gas_position = 0;
            // Chained assignment runs right to left, so every option byte on this and the next
            // lines ends up 0.
            _conf0.standard = _conf0.dilutor = _conf0.evalv_flue = _conf0.evalv_press = _conf0.bluetooth = 0x00;
            _conf0.PlowInt = _conf0.PlowExt = _conf0.Iion = _conf0.std_type = _conf0.pitot = _conf0.peltier = 0x00;
            _conf0.ndir = _conf0.manufactured = 0x00;
            _conf0.pumpGasDisabled = 0x00;
            _conf0.pumpPeristalticDisabled = 0x00;
            // A 36-byte reserved block in which each element starts at 0. The correction blocks
            // are not set here; IRLinearCO2CoordinatesReset is the call in this class that
            // allocates their tables.
            _conf0.free_0 = new byte[36];
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public K2Configuration0(Byte[] rawData)
        {
            // rawData must follow the CONFIGURATION_0 layout, and none of the empty constructor's
            // defaults are applied.
            _conf0 = FromRawByte<K2DataStructs.CONFIGURATION_0>(rawData);
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public K2Configuration0(SerializationInfo info, StreamingContext ctxt)
        {
            // Reads the byte array stored under the name "_conf0" and decodes it like device data.
            // GetValue throws SerializationException if no value has that name.
            byte[] raw = (byte[])info.GetValue("_conf0", typeof(byte[]));
            _conf0 = FromRawByte<K2DataStructs.CONFIGURATION_0>(raw);
        }


        //****************************************************************
        //  Properties
        //****************************************************************

        /// <summary>
        /// Get/Set pattern (equal to 0xAA)
        /// </summary>
        public override Byte Pattern
        {
            get { return _conf0.pattern; }
            set { _conf0.pattern = value; }
        }


        /// <summary>
        /// Get/Set type
        /// </summary>
        public override DataStructs.CONFIGURATION_TYPE Type
        {
            get { return _conf0.type; }
            set { _conf0.type = value; }
        }


        /// <summary>
        /// Get/Set passwordCalibStandard
        /// </summary>
        public override string PasswordCalibStandard
        {
            get { return HexUtils.GetString4Class(_conf0.password_calib_standard); }
            // Writes into the existing buffer in place, so the buffer keeps the length it was
            // decoded or initialised with.
            set { HexUtils.SetString4Class(value, _conf0.password_calib_standard, 255); }
        }


        /// <summary>
        /// Get/Set passwordCalib Gas
        /// </summary>
        public override string PasswordCalibGas
        {
            get { return HexUtils.GetString4Class(_conf0.password_calib_gas); }
            set { HexUtils.SetString4Class(value, _conf0.password_calib_gas, 255); }
        }


        /// <summary>
        /// Get sernum
        /// </summary>
        public override UInt32 Sernum
        {
            // Decodes the buffer to a string with HexUtils, then converts that string to a UInt32.
            // There is no setter, so writes must go through SerNumSet.
            get { return DataStructsFunctions.TracciabilitàPatchToDecimal(HexUtils.GetString4Class(_conf0.sernum)); }
        }


        /// <summary>
        /// Set sernum
        /// </summary>
        public override void SerNumSet(uint value)
        {
            // The reverse of Sernum: the number is formatted with TracciabilitàPatchToString8 and
            // the text is written into the existing sernum buffer.
            HexUtils.SetString4Class(DataStructsFunctions.TracciabilitàPatchToString8(value), _conf0.sernum, 255);
        }


        /// <summary>
        /// Get/Set model
        /// </summary>
        public override String Model
        {
            get { return HexUtils.GetString4Class(_conf0.model); }
            set { HexUtils.SetString4Class(value, _conf0.model, 255); }
        }


        /// <summary>
        /// Get/Set gasPosition
        /// </summary>
        public override UInt16 GasPosition
        {
            get { return _conf0.gas_position; }
            set { _conf0.gas_position = value; }
        }


        /// <summary>
        /// Get/Set standard
        /// </summary>
        public override Byte Standard
        {
            get { return _conf0.standard; }
            set { _conf0.standard = value; }
        }


        /// <summary>
        /// Get/Set dilutor
        /// </summary>
        public override Byte Dilutor
        {
            get { return _conf0.dilutor; }
            set { _conf0.dilutor = value; }
        }


        /// <summary>
        /// Get/Set valveFlue
        /// </summary>
        public override Byte EvalvFlue
        {
            get { return _conf0.evalv_flue; }
            set { _conf0.evalv_flue = value; }
        }


        /// <summary>
        /// Get/Set evalvPress
        /// </summary>
        public override Byte EvalvPress
        {
            get { return _conf0.evalv_press; }
            set { _conf0.evalv_press = value; }
        }


        /// <summary>
        /// Get/Set bluetooth
        /// </summary>
        public override Byte Bluetooth
        {
            get { return _conf0.bluetooth; }
            set { _conf0.bluetooth = value; }
        }


        /// <summary>
        /// Get/Set PlowInt (lsb)
        /// </summary>
        public override Byte PlowInt
        {
            get { return _conf0.PlowInt; }
            set { _conf0.PlowInt = value; }
        }


        /// <summary>
        /// Get/Set PlowExt (msb)
        /// </summary>
        public override Byte PlowExt
        {
            get { return _conf0.PlowExt; }
            set { _conf0.PlowExt = value; }
        }


        /// <summary>
        /// Get/Set Iion
        /// </summary>
        public override Byte Iion
        {
            get { return _conf0.Iion; }
            set { _conf0.Iion = value; }
        }


        /// <summary>
        /// Get/Set stdType
        /// </summary>
        public override Byte StdType
        {
            get { return _conf0.std_type; }
            set { _conf0.std_type = value; }
        }


        /// <summary>
        /// Get/Set pitot
        /// </summary>
        public override Byte Pitot
        {
            get { return _conf0.pitot; }
            set { _conf0.pitot = value; }
        }


        /// <summary>
        /// Get/Set peltier
        /// </summary>
        public Byte Peltier
        {
            get { return _conf0.peltier; }
            set { _conf0.peltier = value; }
        }


        /// <summary>
        /// Get/Set NDIR
        /// </summary>
        public Byte NDIR
        {
            get { return _conf0.ndir; }
            set { _conf0.ndir = value; }
        }


        /// <summary>
        /// Get/Set manufactured
        /// </summary>
        public Byte Manufactured
        {
            get
            {
                return _conf0.manufactured;
            }
            set { _conf0.manufactured = value; }
        }


        /// <summary>
        /// Get/Set pumpGasDisabled (Legacy)
        /// </summary>
        public Byte PumpGasDisabled
        {
            get { return _conf0.pumpGasDisabled; }
            set { _conf0.pumpGasDisabled = value; }
        }


        /// <summary>
        /// Get/Set pumpPeristalticDisabled (new!)
        /// </summary>
        public Byte PumpPeristalticDisabled
        {
            get
            {
                return _conf0.pumpPeristalticDisabled;
            }
            set { _conf0.pumpPeristalticDisabled = value; }
        }


        /// <summary>
        /// Get/Set IRLinearCO2Enabled
        /// </summary>
        public bool IRLinearCO2Enabled
        {
            get
            {
                // True only when both blocks are enabled; flags of 1 and 0 read as false. The
                // setter always writes both flags together, so after any set they agree.
                return (_conf0.correction_coords0015.enableCorrection != 0 && _conf0.correction_coords1631.enableCorrection != 0);
            }
            set
            {
                _conf0.correction_coords0015.enableCorrection = value ? (Byte)1 : (Byte)0;
                _conf0.correction_coords1631.enableCorrection = value ? (Byte)1 : (Byte)0;
            }
        }


        /// <summary>
        /// Get IRLinearCO2Coordinates (alloc.ed size 16 for compatibility with old versions)
        /// </summary>
        public DataStructs.CORRECTION_TYPE[] IRLinearCO2Coordinates0015
        {
            // Returns the array held in the struct, not a copy. Editing its elements changes what
            // ToRawByte later encodes, and a reference taken before IRLinearCO2CoordinatesReset
            // points to the discarded table.
            get { return _conf0.correction_coords0015.correctionCoordinates; }
        }


        /// <summary>
        /// Get PD IRLinearCO2Coordinates (alloc.ed size 16 for compatibility with old versions)
        /// </summary>
        public DataStructs.CORRECTION_TYPE[] IRLinearCO2Coordinates1631
        {
            get { return _conf0.correction_coords1631.correctionCoordinates; }
        }


        /// <summary>
        /// IRLinearCO2Coordinates reset and disable coordinates
        /// </summary>
        public void IRLinearCO2CoordinatesReset()
        {
            //Disable coordinates
            _conf0.correction_coords0015.enableCorrection = 0;
            // Installs a fresh table of 16 default-valued entries.
            _conf0.correction_coords0015.correctionCoordinates = new DataStructs.CORRECTION_TYPE[16];

            // The second block is cleared the same way, so IRLinearCO2Enabled reads false
            // afterwards.
            _conf0.correction_coords1631.enableCorrection = 0;
            _conf0.correction_coords1631.correctionCoordinates = new DataStructs.CORRECTION_TYPE[16];
        }


        //****************************************************************
        //  Public Methods
        //****************************************************************

        public override Byte[] ToRawByte()
        {
            // Encodes the current struct, including edits made through the properties or through
            // the returned coordinate arrays.
            return base.ToRawByte<K2DataStructs.CONFIGURATION_0>(_conf0);
        }


        public override Configuration02 Copy()
        {
            // Copies by encoding to bytes and decoding into a new instance, so the copy holds
            // exactly what ToRawByte produces.
            return new K2Configuration0(ToRawByte());
        }
    }
}
