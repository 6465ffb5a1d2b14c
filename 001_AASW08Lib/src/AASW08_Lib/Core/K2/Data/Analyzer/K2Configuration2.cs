/*
 * Holds one analyzer configuration block in a K2DataStructs.CONFIGURATION_2 struct and exposes its
 * fields as Configuration02 properties. The struct is filled with defaults, decoded from device
 * bytes, or rebuilt from serialization info holding those bytes. ToRawByte encodes it back, and
 * Copy round-trips through those bytes. Text fields are fixed byte buffers handled by HexUtils,
 * and the serial number is converted between text and UInt32. Separate HC and CO linear-correction
 * blocks each have their own flag and their own 16-entry table, which the matching reset method
 * clears.
 */
using AASW08_Lib.Core.Data;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Utils;
using System;
using System.Runtime.Serialization;

namespace AASW08_Lib.Core.K2.Data.Analyzer
{
    /// <summary>
    /// Deserialization calls the (SerializationInfo, StreamingContext) constructor, as
    /// ISerializable requires.
    /// </summary>
    [Serializable]
    public class K2Configuration2 : Configuration02, ISerializable
    {
        /// <summary>
        /// This one struct backs every property. Only the empty constructor keeps and fills this
        /// default value; the other constructors overwrite it.
        /// </summary>
        private K2DataStructs.CONFIGURATION_2 _conf2 = new K2DataStructs.CONFIGURATION_2();


        //****************************************************************
        //  Constructors
        //****************************************************************

        /// <summary>
        /// Empty constructor
        /// </summary>
        public K2Configuration2()
        {
            // Fill
            _conf2.pattern = 0xAA;
            _conf2.type.product_family = PRODUCT_FAMILY_ENUM.ANALYZER;
            _conf2.type.dealer = (Byte)0xFF;
            _conf2.type.trademark = (Byte)0xFF;
            // Text buffers start as 0xFF bytes ending in one 0x00. Setters write into these arrays
            // without replacing them, so their lengths bound what can be stored.
            _conf2.password_calib_standard = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0x00 };
            _conf2.password_calib_gas = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0x00 };
            // Eight 0xFF bytes and a closing 0x00; Sernum and SerNumSet read and write this buffer
            // as text.
            _conf2.sernum = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00 };
            _conf2.model = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00 };
            _conf2.gas_position = 0;
            // Chained assignment evaluates right to left, so each listed option byte here and on
            // the next lines becomes 0.
            _conf2.standard = _conf2.dilutor = _conf2.evalv_flue = _conf2.evalv_press = _conf2.bluetooth = 0x00;
            _conf2.PlowInt = _conf2.PlowExt = _conf2.Iion = _conf2.std_type = _conf2.pitot = _conf2.peltier = 0x00;
            _conf2.ndir = _conf2.manufactured = 0x00;
            _conf2.pumpGasDisabled = 0x00;
            _conf2.pumpPeristalticDisabled = 0x00;
            // A 36-byte reserved block with every element 0. The HC and CO correction blocks are
            // left untouched here; their reset methods allocate the tables.
            _conf2.free_2 = new byte[36];
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public K2Configuration2(Byte[] rawData)
        {
            // The bytes must follow the CONFIGURATION_2 layout, and the empty constructor's
            // defaults are not applied.
            _conf2 = FromRawByte<K2DataStructs.CONFIGURATION_2>(rawData);
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public K2Configuration2(SerializationInfo info, StreamingContext ctxt)
        {
            // Takes the byte array stored under the name "_conf0" and decodes it as
            // CONFIGURATION_2. GetValue throws SerializationException if the name is absent, and
            // the cast fails if the value is not a byte array.
            byte[] raw = (byte[])info.GetValue("_conf0", typeof(byte[]));
            _conf2 = FromRawByte<K2DataStructs.CONFIGURATION_2>(raw);
        }


        //****************************************************************
        //  Properties
        //****************************************************************

        /// <summary>
        /// Get/Set pattern (equal to 0xAA)
        /// </summary>
        public override Byte Pattern
        {
            get { return _conf2.pattern; }
            set { _conf2.pattern = value; }
        }


        /// <summary>
        /// Get/Set type
        /// </summary>
        public override DataStructs.CONFIGURATION_TYPE Type
        {
            get { return _conf2.type; }
            set { _conf2.type = value; }
        }


        /// <summary>
        /// Get/Set passwordCalibStandard
        /// </summary>
        public override string PasswordCalibStandard
        {
            get { return HexUtils.GetString4Class(_conf2.password_calib_standard); }
            // The buffer is changed in place, so its length stays as decoded or as set by the
            // empty constructor.
            set { HexUtils.SetString4Class(value, _conf2.password_calib_standard, 255); }
        }


        /// <summary>
        /// Get/Set passwordCalib Gas
        /// </summary>
        public override string PasswordCalibGas
        {
            get { return HexUtils.GetString4Class(_conf2.password_calib_gas); }
            set { HexUtils.SetString4Class(value, _conf2.password_calib_gas, 255); }
        }


        /// <summary>
        /// Get sernum
        /// </summary>
        public override UInt32 Sernum
        {
            // Turns the buffer into a string, then into a UInt32. With no setter here, SerNumSet
            // is the way to change it.
            get { return DataStructsFunctions.TracciabilitàPatchToDecimal(HexUtils.GetString4Class(_conf2.sernum)); }
        }


        /// <summary>
        /// Set sernum
        /// </summary>
        public override void SerNumSet(uint value)
        {
            // Formats the number with TracciabilitàPatchToString8 and writes that text into the
            // current sernum buffer.
            HexUtils.SetString4Class(DataStructsFunctions.TracciabilitàPatchToString8(value), _conf2.sernum, 255);
        }


        /// <summary>
        /// Get/Set model
        /// </summary>
        public override String Model
        {
            get { return HexUtils.GetString4Class(_conf2.model); }
            // Like the other text setters, this writes into the existing buffer.
            set { HexUtils.SetString4Class(value, _conf2.model, 255); }
        }


        /// <summary>
        /// Get/Set gasPosition
        /// </summary>
        public override UInt16 GasPosition
        {
            get { return _conf2.gas_position; }
            set { _conf2.gas_position = value; }
        }


        /// <summary>
        /// Get/Set standard
        /// </summary>
        public override Byte Standard
        {
            get { return _conf2.standard; }
            set { _conf2.standard = value; }
        }


        /// <summary>
        /// Get/Set dilutor
        /// </summary>
        public override Byte Dilutor
        {
            get { return _conf2.dilutor; }
            set { _conf2.dilutor = value; }
        }


        /// <summary>
        /// Get/Set valveFlue
        /// </summary>
        public override Byte EvalvFlue
        {
            get { return _conf2.evalv_flue; }
            set { _conf2.evalv_flue = value; }
        }


        /// <summary>
        /// Get/Set evalvPress
        /// </summary>
        public override Byte EvalvPress
        {
            get { return _conf2.evalv_press; }
            set { _conf2.evalv_press = value; }
        }


        /// <summary>
        /// Get/Set bluetooth
        /// </summary>
        public override Byte Bluetooth
        {
            get { return _conf2.bluetooth; }
            set { _conf2.bluetooth = value; }
        }


        /// <summary>
        /// Get/Set PlowInt (lsb)
        /// </summary>
        public override Byte PlowInt
        {
            get { return _conf2.PlowInt; }
            set { _conf2.PlowInt = value; }
        }


        /// <summary>
        /// Get/Set PlowExt (msb)
        /// </summary>
        public override Byte PlowExt
        {
            get { return _conf2.PlowExt; }
            set { _conf2.PlowExt = value; }
        }


        /// <summary>
        /// Get/Set Iion
        /// </summary>
        public override Byte Iion
        {
            get { return _conf2.Iion; }
            set { _conf2.Iion = value; }
        }


        /// <summary>
        /// Get/Set stdType
        /// </summary>
        public override Byte StdType
        {
            get { return _conf2.std_type; }
            set { _conf2.std_type = value; }
        }


        /// <summary>
        /// Get/Set pitot
        /// </summary>
        public override Byte Pitot
        {
            get { return _conf2.pitot; }
            set { _conf2.pitot = value; }
        }


        /// <summary>
        /// Get/Set peltier
        /// </summary>
        public Byte Peltier
        {
            get { return _conf2.peltier; }
            set { _conf2.peltier = value; }
        }


        /// <summary>
        /// Get/Set NDIR
        /// </summary>
        public Byte NDIR
        {
            get { return _conf2.ndir; }
            set { _conf2.ndir = value; }
        }


        /// <summary>
        /// Get/Set manufactured
        /// </summary>
        public Byte Manufactured
        {
            get
            {
                return _conf2.manufactured;
            }
            set { _conf2.manufactured = value; }
        }


        /// <summary>
        /// Get/Set pumpGasDisabled (Legacy)
        /// </summary>
        public Byte PumpGasDisabled
        {
            get { return _conf2.pumpGasDisabled; }
            set { _conf2.pumpGasDisabled = value; }
        }


        /// <summary>
        /// Get/Set pumpPeristalticDisabled (new!)
        /// </summary>
        public Byte PumpPeristalticDisabled
        {
            get
            {
                return _conf2.pumpPeristalticDisabled;
            }
            set { _conf2.pumpPeristalticDisabled = value; }
        }


        /// <summary>
        /// Get/Set IRLinearHCEnabled
        /// </summary>
        public bool IRLinearHCEnabled
        {
            get
            {
                // Only the HC block's flag is read, so this is independent of IRLinearCOEnabled;
                // any nonzero byte counts as enabled.
                return (_conf2.correction_coordsHC.enableCorrection != 0 );
            }
            set
            {
                // Normalises to exactly 1 or 0 whatever the previous byte was.
                _conf2.correction_coordsHC.enableCorrection = value ? (Byte)1 : (Byte)0;
            }
        }


        /// <summary>
        /// Get correction_coordsHC (alloc.ed size 16 for compatibility with old versions)
        /// </summary>
        public DataStructs.CORRECTION_TYPE[] IRLinearHCCoordinates
        {
            // Hands out the struct's own array, so element edits go straight into the encoded
            // configuration. References taken before IRLinearHCCoordinatesReset point to the
            // replaced table.
            get { return _conf2.correction_coordsHC.correctionCoordinates; }
        }


        /// <summary>
        /// IRLinearHCCoordinates reset and disable coordinates
        /// </summary>
        public void IRLinearHCCoordinatesReset()
        {
            //Disable coordinates
            _conf2.correction_coordsHC.enableCorrection = 0;
            // The new table has 16 default-valued entries. Disabling first means the flag never
            // stays set over the emptied table.
            _conf2.correction_coordsHC.correctionCoordinates = new DataStructs.CORRECTION_TYPE[16];
        }


        /// <summary>
        /// Get/Set IRLinearCOEnabled
        /// </summary>
        public bool IRLinearCOEnabled
        {
            get
            {
                // Reads only the CO block's flag; for example, HC enabled with a CO flag of 0
                // still returns false here.
                return (_conf2.correction_coordsCO.enableCorrection != 0);
            }
            set
            {
                // Writes 1 or 0 into the CO block alone, leaving the HC flag unchanged.
                _conf2.correction_coordsCO.enableCorrection = value ? (Byte)1 : (Byte)0;
            }
        }


        /// <summary>
        /// Get IRLinearCOCoordinates (alloc.ed size 16 for compatibility with old versions)
        /// </summary>
        public DataStructs.CORRECTION_TYPE[] IRLinearCOCoordinates
        {
            // The same live array that ToRawByte encodes, not a copy; reassigning it through
            // IRLinearCOCoordinatesReset detaches earlier references.
            get { return _conf2.correction_coordsCO.correctionCoordinates; }
        }


        /// <summary>
        /// IRLinearCOCoordinates reset and disable coordinates
        /// </summary>
        public void IRLinearCOCoordinatesReset()
        {
            //Disable coordinates
            _conf2.correction_coordsCO.enableCorrection = 0;
            // Clears only the CO table and flag; the HC block keeps its coordinates and state.
            _conf2.correction_coordsCO.correctionCoordinates = new DataStructs.CORRECTION_TYPE[16];
        }


        //****************************************************************
        //  Public Methods
        //****************************************************************

        public override Byte[] ToRawByte()
        {
            // Encodes the struct as it stands now, edits through the coordinate arrays included.
            return base.ToRawByte<K2DataStructs.CONFIGURATION_2>(_conf2);
        }


        public override Configuration02 Copy()
        {
            // The copy is decoded from this instance's bytes, so it matches exactly what ToRawByte
            // returns.
            return new K2Configuration2(ToRawByte());
        }
    }
}
