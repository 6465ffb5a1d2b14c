/*
 * Extension helpers for J1 Modbus data structures. Each CreateBlankFrom00 ignores its receiver and
 * returns a new struct parsed from a zero-filled buffer of a fixed size. Only the CALPARAM variant
 * then changes a field. Init and ForceCOForAJS018 set calibration fields on a CALDATA value.
 * GetCommercialName turns an instrument code into a fixed-length ASCII name.
 */
using mitevex.j1grpc;
using mitevex.j1grpc.Core;
using System;
using MITEVEX.Lang;
using EllaLio.Extensions;
using MITEVEX.Utility.Core;
using mitevex.j1grpc.Extensions;

namespace EllaLio.Core.J1
{
    public static class DataStructExtensions
    {
        public static ModbusDataStructs.ID CreateBlankFrom00(this ModbusDataStructs.ID id)
        {
            // The buffer length must match the byte size that Utility.FromRawByte expects for ID.
            byte[] buffer = new byte[180];
            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[i] = 0x00;
            }
            return Utility.FromRawByte<ModbusDataStructs.ID>(buffer);
        }

        public static ModbusDataStructs.CALPARAM CreateBlankFrom00(this ModbusDataStructs.CALPARAM cp)
        {
            byte[] buffer = new byte[276];
            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[i] = 0x00;
            }
            // After parsing, bumpStatus is set to 0xFF, so a blank CALPARAM differs from an
            // all-zero buffer in this one field.
            ModbusDataStructs.CALPARAM cp2 = Utility.FromRawByte<ModbusDataStructs.CALPARAM>(buffer);
            cp2.bumpStatus = 0xFF;
            return cp2;
        }

        public static ModbusDataStructs.CALDATA CreateBlankFrom00(this ModbusDataStructs.CALDATA cd)
        {
            byte[] buffer = new byte[146];
            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[i] = 0x00;
            }
            return Utility.FromRawByte<ModbusDataStructs.CALDATA>(buffer);
        }


        /// <summary>
        /// CALDATA is received by value, so callers must use the returned struct for the new values
        /// to take effect. Status starts as 0xFFFF. When manufGasInterf1 is given, the sense value
        /// and the interference concentration are written at GasInterf1SenseIndexReversed. The
        /// status is then ANDed with GasInterf1Status, which can only clear bits.
        /// </summary>
        public static ModbusDataStructs.CALDATA Init(this ModbusDataStructs.CALDATA cd, float? manufGasInterf1)
        {
            cd.status = (UInt16)0xFFFF;
            cd.initialized = (UInt16)0x005A;  // 90 initialized

            cd.AcmtKenable = 1;
            if (manufGasInterf1 != null)
            {
                cd.Sense[Constants.GasInterf1SenseIndexReversed] = (float)manufGasInterf1;
                cd.CalCncGas1[Constants.GasInterf1SenseIndexReversed] = Constants.GasInterf1Cnc;
                cd.status &= Constants.GasInterf1Status;
            }
            return cd;
        }

        /// <summary>
        /// Performs the same three writes as the optional branch of Init without resetting status
        /// first, so any bits already cleared stay cleared. As with Init, the caller must use the
        /// returned value.
        /// </summary>
        public static ModbusDataStructs.CALDATA ForceCOForAJS018(this ModbusDataStructs.CALDATA cd, float senseCO)
        {
            cd.Sense[Constants.GasInterf1SenseIndexReversed] = senseCO;
            cd.CalCncGas1[Constants.GasInterf1SenseIndexReversed] = Constants.GasInterf1Cnc;
            cd.status &= Constants.GasInterf1Status;
            return cd;
        }

        public static ModbusDataStructs.CALPROG CreateBlankFrom00(this ModbusDataStructs.CALPROG cp)
        {
            byte[] buffer = new byte[54];
            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[i] = 0x00;
            }
            return Utility.FromRawByte<ModbusDataStructs.CALPROG>(buffer);
        }

        /// <summary>
        /// Maps each listed code to a fixed name string, with several codes sharing the same
        /// string. Codes not listed go to the default branch. The chosen string is passed to
        /// ASCIIUtils.GetASCIIBytes with a length of 16.
        /// </summary>
        public static byte[] GetCommercialName(this e_CODEf codeGalrelia)
        {
            string welmefenCode;
            switch (codeGalrelia)
            {
                case e_CODEf.AJS_1:
                    welmefenCode = "AN10111";
                    break;
                case e_CODEf.AJS_2:
                    welmefenCode = "AN20111";
                    break;
                case e_CODEf.AJS_4:
                    welmefenCode = "AN40111"; break;
                case e_CODEf.AJS_5:
                    welmefenCode = "AN50111"; break;
                case e_CODEf.AJS_6:
                    welmefenCode = "AN50111"; break;
                case e_CODEf.AJS_7:
                    welmefenCode = "AN50111"; break;
                case e_CODEf.AJS_10:
                    welmefenCode = "AN10111"; break;
                case e_CODEf.AJS_11:
                    welmefenCode = "AN20111"; break;
                case e_CODEf.AJS_13:
                    welmefenCode = "AN10111"; break;
                case e_CODEf.AJS_15:
                    welmefenCode = "AN40111"; break;
                case e_CODEf.AJS_8:
                    welmefenCode = "AN10111"; break;
                case e_CODEf.AJS_16:
                    welmefenCode = "AN20111"; break;
                case e_CODEf.AJS_17:
                    welmefenCode = "AN50111"; break;
                case e_CODEf.AJS_18:
                    welmefenCode = "AN40111"; break;
                case e_CODEf.AJS_19:
                    welmefenCode = "AN10111"; break;
                case e_CODEf.AJS_20:
                    welmefenCode = "AN50111"; break;
                case e_CODEf.AJS_21:
                    welmefenCode = "AN40111"; break;
                case e_CODEf.AJS_22:
                    welmefenCode = "AN40111"; break;
                case e_CODEf.AJS_24:
                    welmefenCode = "AN10111"; break;
                case e_CODEf.AJS_25:
                    welmefenCode = "AN40111"; break;
                case e_CODEf.AJS_26:
                    welmefenCode = "AN20111"; break;
                case e_CODEf.AJS_27:
                    welmefenCode = "AN50111"; break;
                default:
                    // For ACMT codes, the enum name is uppercased and everything from index 6
                    // onward is removed, so a name like abcdefgh becomes ABCDEF. Remove(6) throws
                    // ArgumentOutOfRangeException for a name shorter than 6 characters. Codes that
                    // are neither listed nor ACMT throw NotImplementedException.
                    if (MeasuresExtensions.IsACMT(codeGalrelia))
                    {
                        welmefenCode = codeGalrelia.ToString().ToUpperInvariant().Remove(6);
                    }
                    else
                        throw new NotImplementedException(string.Format("Unknown instrument: {0}.", codeGalrelia));
                    break;
            }
            return ASCIIUtils.GetASCIIBytes(welmefenCode, 16);
        }
    }
}
