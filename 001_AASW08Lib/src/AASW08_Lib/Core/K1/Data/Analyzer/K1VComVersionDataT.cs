/*
 * Decodes the K1 analyzer's version block from raw bytes and checks whether this library can work
 * with it. Validation runs its checks in a fixed order and returns the first failure, or NO_ERROR.
 * The order is protocol version, manufacturer configuration, dealer configuration, then every
 * configuration-record version. For .NET serialization the block travels as its raw bytes under
 * the key "versionData": GetObjectData writes the ToRawByte output and the serialization
 * constructor decodes it back.
 */
using System;
using System.Linq;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;

namespace AASW08_Lib.Core.K1.Data.Analyzer
{
    [Serializable]
    public class K1VComVersionDataT : VComBindable, System.Runtime.Serialization.ISerializable, IVersionData
    {
        public static readonly string PRODUCT_CODE = "K1";
        private K1DataStructs.VERSIONDATA versionData;
        /// <summary>
        /// Combines the manufacturer family, trademark and dealer into one configuration value, so
        /// it can be matched against the accepted list with Contains. It is rebuilt on each read.
        /// </summary>
        private DataStructs.CONFIGURATION_TYPE ManufacturerConfiguration
        {
            get
            {
                return new DataStructs.CONFIGURATION_TYPE(
                    this.versionData.manufSnFamily,
                    (byte)this.versionData.manufTrademark,
                    (byte)this.versionData.manufDealer);
            }
        }
        /// <summary>
        /// Same combination as the manufacturer configuration, but taken from the dealer fields of
        /// the block.
        /// </summary>
        private DataStructs.CONFIGURATION_TYPE DealerConfiguration
        {
            get
            {
                return new DataStructs.CONFIGURATION_TYPE(
                    this.versionData.dealerSnFamily,
                    (byte)this.versionData.dealerTrademark,
                    (byte)this.versionData.dealerDealer);
            }
        }
        public K1VComVersionDataT(byte[] rawData)
        {
            this.versionData = this.FromRawByte<K1DataStructs.VERSIONDATA>(rawData);
        }
        /// <summary>
        /// Used by the formatter during deserialization. The key must match the one written in
        /// GetObjectData.
        /// </summary>
        public K1VComVersionDataT(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {
            var array = (byte[])info.GetValue("versionData", typeof(byte[]));
            this.versionData = this.FromRawByte<K1DataStructs.VERSIONDATA>(array);
        }
        public e_VersionDataValidation Validation
        {
            get
            {
                // The expected value packs the major number in the high byte and the minor in the
                // low byte. For example, major 1 and minor 2 give 0x0102, which is 258. Any other
                // stored value fails.
                if (this.versionData.vcomProtocol != (ushort)((ushort)(CommandConstants.PROTOCOL_MAJOR << 8) + (ushort)CommandConstants.PROTOCOL_MINOR))
                {
                    return e_VersionDataValidation.PROTOCOL_VERSION;
                }
                // Manufacturer is checked before dealer, so a device failing both reports
                // MANUFACTURER.
                if (!LibConstants.ACCEPTED_CONFS.Contains(this.ManufacturerConfiguration))
                {
                    return e_VersionDataValidation.MANUFACTURER;
                }
                if (!LibConstants.ACCEPTED_CONFS.Contains(this.DealerConfiguration))
                {
                    return e_VersionDataValidation.DEALER;
                }
                // All fifteen record versions must equal this library's constants exactly. A
                // device with an older or a newer layout for any single record fails with VERSION.
                if (this.versionData.calibSenId != K1Constants.CALIB_SEN_ID_VERSION || 
                    this.versionData.calibSenCalOnSite != K1Constants.CALIB_SEN_CAL_ON_SITE_VERSION || 
                    this.versionData.calibSenCalib != K1Constants.CALIB_SEN_CALIB_VERSION ||
                   this.versionData.cfgManuf != K1Constants.CFG_MANUF_VERSION || 
                   this.versionData.cfgDealer != K1Constants.CFG_DEALER_VERSION || 
                   this.versionData.cfgInstrument != K1Constants.CFG_INSTRUMENT_VERSION 
                   || this.versionData.cfgAnalysis != K1Constants.CFG_ANALYSIS_VERSION || 
                   this.versionData.cfgPrinter != K1Constants.CFG_PRINTER_VERSION || 
                   this.versionData.cfgTightness != K1Constants.CFG_TIGHTNESS_VERSION || 
                   this.versionData.cfgMemory != K1Constants.CFG_MEMORY_VERSION || 
                   this.versionData.cfgMaintenance != K1Constants.CFG_MAINTENANCE_VERSION || 
                    this.versionData.cfgInfoService != K1Constants.CFG_INFO_SERVICE_VERSION ||
                   this.versionData.cfgPitot != K1Constants.CFG_PITOT_VERSION || 
                   this.versionData.cfgBurnerPwr != K1Constants.CFG_BURNER_PWR_VERSION || 
                   this.versionData.cfgAlarm != K1Constants.CFG_ALARM_VERSION)
                {
                    return e_VersionDataValidation.VERSION;
                }
                return e_VersionDataValidation.NO_ERROR;
            }
        }
        public string VComProtocolVersion
        {
            get
            {
                // Splits the packed protocol word into high and low bytes. For example, 258
                // becomes "1v2".
                return (this.versionData.vcomProtocol >> 8).ToString() + "v" + (this.versionData.vcomProtocol & 255).ToString();
            }
        }
        public byte AnalysisVersion
        {
            get
            {
                // The same cfgAnalysis field that Validation compares against the analysis version
                // constant.
                return this.versionData.cfgAnalysis;
            }
        }
        public byte RecordVersion
        {
            get
            {
                throw new NotImplementedException();
            }
        }
        public byte PlantVersion
        {
            get
            {
                throw new NotImplementedException();
            }
        }
        public byte CalculationVersion
        {
            get
            {
                throw new NotImplementedException();
            }
        }
        public byte[] ToRawByte()
        {
            return this.ToRawByte<K1DataStructs.VERSIONDATA>(this.versionData);
        }
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("versionData", this.ToRawByte());
        }
        /// <summary>
        /// Taken from the manufacturer family, while Dealer below comes from the dealer block's
        /// dealer field.
        /// </summary>
        public PRODUCT_FAMILY_ENUM FamilyRoot
        {
            get
            {
                return this.versionData.manufSnFamily;
            }
        }
        public DEALER_ENUM Dealer
        {
            get
            {
                return this.versionData.dealerDealer;
            }
        }
    }
}
