/*
 * Classifies Bluetooth LE modules, as J1 analyzer, gas or printer, by advertised name prefix or
 * service UUID, and supplies the service and characteristic identifiers a scan filters on and a
 * connection looks up. Many methods take shortForIOS, which picks between two identifier forms for
 * the same service or characteristic, so callers must pass the same flag to the list, match and
 * characteristic methods. The class keeps no state, so its methods may be called in any order.
 * Incoming names and UUIDs are upper-cased with the invariant culture before comparison, so a null
 * argument throws a NullReferenceException rather than returning false.
 */
using System.Collections.Generic;

namespace MITEVEX.BLE.Core
{
    public static class ModuleUtility
    {
        /// <summary>
        /// Prefix match after upper-casing both sides, so "meterblej1-0042" and "METERBLEJ1" both
        /// return true, while a name that only contains the prefix later on returns false.
        /// </summary>
        public static bool AnalyzerIsJ1FromName(string bleName)
        {
            return bleName.ToUpperInvariant().StartsWith("MeterBleJ1".ToUpperInvariant());
        }
        /// <summary>
        /// Returns a new list on each call, so callers may modify it freely; the two branches
        /// differ only in the third entry, the ESP32 J1 service identifier.
        /// </summary>
        public static List<string> AnalyzerModuleServicesGet(bool shortForIOS = false) {
            if (shortForIOS)
            {
                return new List<string> { AtwJ1Const.EchoService, TioConst.SERVICE_UUID, Esp32J1Const.SERVICE_UUID }; //advertisement id's
            }
            else
            {
                return new List<string> { AtwJ1Const.EchoService, TioConst.SERVICE_UUID, Esp32J1Const.SERVICE_UUID_AD };//advertisement id's
            }
        }
        /// <summary>
        /// Both sides are upper-cased, so UUID text in any letter case matches.
        /// </summary>
        public static bool AtwJ1ServiceUUID(string serviceUUID)
        {
            return serviceUUID.ToUpperInvariant() == AtwJ1Const.EchoService.ToUpperInvariant();
        }
        public static string AtwJ1ChUUID()
        {
            return AtwJ1Const.EchoData;
        }
        /// <summary>
        /// In the non-iOS branch both sides are upper-cased; in the iOS branch only the argument
        /// is, and it is compared with the constant exactly as stored.
        /// </summary>
        public static bool Esp32AnalyzerServiceUUID(string serviceUUID, bool shortForIOS = false)
        {
            if (shortForIOS)
            {
                return serviceUUID.ToUpperInvariant() == Esp32J1Const.SERVICE_UUID;
            }
            else
            {
                return serviceUUID.ToUpperInvariant() == Esp32J1Const.SERVICE_UUID_AD.ToUpperInvariant();
            }
        }
        public static string Esp32AnalyzerChTxUUID(bool shortForIOS = false)
        {
            if (shortForIOS)
            {
                return Esp32J1Const.CHARX_UUID;
            }
            else
            {
                return Esp32J1Const.CHARX_UUID_AD;
            }
        }
        /// <summary>
        /// The non-iOS branch returns the same identifier the iOS branch of Esp32AnalyzerChTxUUID
        /// returns, so on that path receive and transmit use one characteristic.
        /// </summary>
        public static string Esp32AnalyzerChRxUUID(bool shortForIOS = false)
        {
            if (shortForIOS)
            {
                return Esp32J1Const.CHARXIOS_UUID;
            }
            else
            {
                return Esp32J1Const.CHARX_UUID;
            }
        }
        /// <summary>
        /// Same comparison rule as Esp32AnalyzerServiceUUID: both sides upper-cased only outside
        /// the iOS branch.
        /// </summary>
        public static bool TelitTIOServiceUUID(string serviceUUID, bool shortForIOS = false)
        {
            if (shortForIOS)
            {
                return serviceUUID.ToUpperInvariant() == TioConst.SERVICE_UUID;
            }
            else
            {
                return serviceUUID.ToUpperInvariant() == TioConst.SERVICE_UUID_AD.ToUpperInvariant();
            }
        }
        /// <summary>
        /// The four TIO channel getters take no platform flag and return the same identifier on
        /// every platform.
        /// </summary>
        public static string TelitTIOChDTxUUID()
        {
            return TioConst.UUID_TR_CHNL_ASYNC_DATA_TX;
        }
        public static string TelitTIOChDRxUUID()
        {
            return TioConst.UUID_TR_CHNL_ASYNC_DATA_RX;
        }
        public static string TelitTIOChCTxUUID()
        {
            return TioConst.UUID_TR_CHNL_ASYNC_CTRL_TX;
        }
        public static string TelitTIOChCRxUUID()
        {
            return TioConst.UUID_TR_CHNL_ASYNC_CTRL_RX;
        }

        public static string TelitTIOChMtuTxUUID()
        {
            return TioConst.UUID_MTU_EXCHANGE_CHARACTERISTIC_TX;
        }

        public static string TelitTIOChMtuRxUUID()
        {
            return TioConst.UUID_MTU_EXCHANGE_CHARACTERISTIC_RX;
        }

        /// <summary>
        /// Same case-insensitive prefix rule as AnalyzerIsJ1FromName, with the gas module prefix.
        /// </summary>
        public static bool GasIsSrFromName(string bleName)
        {
            return bleName.ToUpperInvariant().StartsWith("MeterBleSR".ToUpperInvariant());
        }

        public static List<string> GasModuleServicesGet()
        {
            return new List<string> { Esp32GasConst.SERVICE_UUID }; //advertisement id's
        }

        /// <summary>
        /// Compares the upper-cased argument with the constant as stored, with no shortForIOS
        /// choice.
        /// </summary>
        public static bool GasServiceUUID(string serviceUUID)
        {
            return serviceUUID.ToUpperInvariant() == Esp32GasConst.SERVICE_UUID;
        }
        public static string GasChRxTxUUID()
        {
            return Esp32GasConst.CHAR_RX_UUID; // Rx and Tx on same CHARACTERISTIC
        }
        public static string GasChTxModbusAddressUUID()
        {
            return Esp32GasConst.CHAR_MODBUS_ADDRESS_UUID; 
        }

        public static List<string> PrinterModuleServicesGet(bool shortForIOS = false)
        {
            if (shortForIOS)
            {
                return new List<string> { Esp32PrinterConst.SERVICE_UUID }; //advertisement id's
            }
            else
            {
                return new List<string> { Esp32PrinterConst.SERVICE_UUID_AD }; //advertisement id's
            }
        }
        /// <summary>
        /// Both branches upper-case only the argument, so a match depends on the letter case of the
        /// stored constant.
        /// </summary>
        public static bool PrinterServiceUUID(string serviceUUID, bool shortForIOS = false)
        {
            if (shortForIOS)
            {
                return serviceUUID.ToUpperInvariant() == Esp32PrinterConst.SERVICE_UUID;
            }
            else
            {
                return serviceUUID.ToUpperInvariant() == Esp32PrinterConst.SERVICE_UUID_AD;
            }
        }
        public static string PrinterChRxUUID(bool shortForIOS = false)
        {
            if (shortForIOS)
            {
                return Esp32PrinterConst.CHAR_RX_IOS_UUID;
            }
            else
            {
                return Esp32PrinterConst.CHAR_RX_UUID;
            }
        }
    }
}
