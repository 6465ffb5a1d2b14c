/*
 * Wraps one instrument configuration record of type CONFIGURATION_2 and maps every Configuration02
 * override onto its fields. The record comes from fixed defaults, from raw bytes, or from a
 * serialization entry named CONFIGURATION holding those raw bytes, decoded by FromRawByte. String
 * properties go through HexUtils with 0xFF as the fill byte, and Sernum and SerNumSet convert the
 * serial buffer to and from a uint through DataStructsFunctions. ToRawByte turns the record back
 * into bytes, and Copy round-trips through ToRawByte and the byte-array constructor.
 */
using System.Runtime.Serialization;

namespace AASW08_Lib.Core.K0.Data.Analyzer
{
    /// <summary>
    /// Configurazione dello strumento.
    /// </summary>
    [System.Serializable]
    public class K0Configuration2 : Core.Data.Analyzer.Configuration02, ISerializable
    {
        /// <summary>
        /// This is the single source of state: getters read from it, setters write into it, and
        /// ToRawByte encodes it.
        /// </summary>
        private K0DataStructs.CONFIGURATION_2 CONFIGURATION;
        /// <summary>
        /// Crea una configurazione di default.
        /// </summary>
        public K0Configuration2()
        {
            // The default record leaves type and int_printer_off unassigned here; the text buffers
            // below are filled with 0xFF and closed by a 0x00.
            CONFIGURATION.pattern = 0xAA;
            // Four 0xFF bytes then 0x00; writes through PasswordCalibStandard pass the same 0xFF
            // to SetString4Class.
            CONFIGURATION.password_calib_standard = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0x00 };
            CONFIGURATION.password_calib_gas = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0x00 };
            // Eight 0xFF bytes then 0x00; Sernum decodes this buffer through GetString4Class and
            // TracciabilitàPatchToDecimal.
            CONFIGURATION.sernum = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00 };
            CONFIGURATION.model = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00 };
            // The chained assignment sets each of these option bytes to zero, since an assignment
            // evaluates to its assigned value.
            CONFIGURATION.standard = CONFIGURATION.dilutor = CONFIGURATION.evalv_flue = CONFIGURATION.evalv_press = CONFIGURATION.bluetooth = 0x00;
            CONFIGURATION.gas_position = 0;
            // The remaining single-byte options likewise start at zero.
            CONFIGURATION.PlowInt = CONFIGURATION.PlowExt = CONFIGURATION.Iion = CONFIGURATION.std_type = CONFIGURATION.pitot = 0x00;
            // The spare area free_2 is a zero-filled array of 171 bytes.
            CONFIGURATION.free_2 = new byte[171];
        }

        /// <summary>
        /// Crea una copia di configurazione.
        /// </summary>
        /// <param name="rawData">Configurazione.</param>
        public K0Configuration2(byte[] rawData)
        {
            // Replaces the whole record with the decoded bytes; Copy calls this with the output of
            // ToRawByte.
            CONFIGURATION = FromRawByte<K0DataStructs.CONFIGURATION_2>(rawData);
        }

        /// <inheritdoc/>
        public K0Configuration2(SerializationInfo info, StreamingContext ctxt)
        {
            // SerializationInfo.GetValue throws SerializationException if the CONFIGURATION entry
            // is absent, so the entry name must match the one used when storing.
            byte[] rawData = (byte[])info.GetValue("CONFIGURATION", typeof(byte[]));
            // This shares its decoding path with the byte-array constructor, so both produce the
            // same record from the same bytes.
            CONFIGURATION = FromRawByte<K0DataStructs.CONFIGURATION_2>(rawData);
        }

        /// <inheritdoc/>
        public override byte Pattern { get => CONFIGURATION.pattern; set => CONFIGURATION.pattern = value; }
        /// <inheritdoc/>
        public override Core.Data.Analyzer.DataStructs.CONFIGURATION_TYPE Type { get => CONFIGURATION.type; set => CONFIGURATION.type = value; }
        /// <inheritdoc/>
        public override string PasswordCalibStandard { get => Core.Data.Utils.HexUtils.GetString4Class(CONFIGURATION.password_calib_standard); set => Core.Data.Utils.HexUtils.SetString4Class(value, CONFIGURATION.password_calib_standard, 0xFF); }
        /// <inheritdoc/>
        public override string PasswordCalibGas { get => Core.Data.Utils.HexUtils.GetString4Class(CONFIGURATION.password_calib_gas); set => Core.Data.Utils.HexUtils.SetString4Class(value, CONFIGURATION.password_calib_gas, 0xFF); }
        /// <inheritdoc/>
        public override uint Sernum => Core.Data.Analyzer.DataStructsFunctions.TracciabilitàPatchToDecimal(Core.Data.Utils.HexUtils.GetString4Class(CONFIGURATION.sernum));
        /// <inheritdoc/>
        public override void SerNumSet(uint value) => Core.Data.Utils.HexUtils.SetString4Class(Core.Data.Analyzer.DataStructsFunctions.TracciabilitàPatchToString8(value), CONFIGURATION.sernum, 0xFF);

        /// <inheritdoc/>
        public override string Model { get => Core.Data.Utils.HexUtils.GetString4Class(CONFIGURATION.model); set => Core.Data.Utils.HexUtils.SetString4Class(value, CONFIGURATION.model, 0xFF); }
        /// <inheritdoc/>
        public override ushort GasPosition { get => CONFIGURATION.gas_position; set => CONFIGURATION.gas_position = value; }
        /// <inheritdoc/>
        public override byte Standard { get => CONFIGURATION.standard; set => CONFIGURATION.standard = value; }
        /// <inheritdoc/>
        public override byte Dilutor { get => CONFIGURATION.dilutor; set => CONFIGURATION.dilutor = value; }
        /// <inheritdoc/>
        public override byte EvalvFlue { get => CONFIGURATION.evalv_flue; set => CONFIGURATION.evalv_flue = value; }
        /// <inheritdoc/>
        public override byte EvalvPress { get => CONFIGURATION.evalv_press; set => CONFIGURATION.evalv_press = value; }
        /// <inheritdoc/>
        public override byte Bluetooth { get => CONFIGURATION.bluetooth; set => CONFIGURATION.bluetooth = value; }
        /// <inheritdoc/>
        public override byte PlowInt { get => CONFIGURATION.PlowInt; set => CONFIGURATION.PlowInt = value; }
        /// <inheritdoc/>
        public override byte PlowExt { get => CONFIGURATION.PlowExt; set => CONFIGURATION.PlowExt = value; }
        /// <inheritdoc/>
        public override byte Iion { get => CONFIGURATION.Iion; set => CONFIGURATION.Iion = value; }
        /// <inheritdoc/>
        public override byte StdType { get => CONFIGURATION.std_type; set => CONFIGURATION.std_type = value; }
        /// <inheritdoc/>
        public override byte Pitot { get => CONFIGURATION.pitot; set => CONFIGURATION.pitot = value; }

        /// <inheritdoc/>
        public byte InternalPrinterOff { get => CONFIGURATION.int_printer_off; set => CONFIGURATION.int_printer_off = value; }

        /// <inheritdoc/>
        public override byte[] ToRawByte() => ToRawByte<K0DataStructs.CONFIGURATION_2>(CONFIGURATION);

        /// <inheritdoc/>
        public override Core.Data.Analyzer.Configuration02 Copy() => new K0Configuration2(ToRawByte());
    }
}
