/*
 * Checks a K6 analyzer's version block against the values this library expects and returns the
 * first category that fails, and copies itself by parsing its own raw bytes again. The checks run
 * in a fixed order: protocol version, manufacturer configuration, dealer configuration, then the
 * eleven data-structure versions.
 */
using System;
using AASW08_Lib.Core.Data;
using AASW08_Lib.Core.Data.Analyzer;
using static AASW08_Lib.Core.Data.Analyzer.DataStructs;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Utils;

namespace AASW08_Lib.Core.K6.Data.Analyzer
{
    public class K6VComVersionDataT : VComVersionDataT
    {
        public static readonly string PRODUCT_CODE = "AASW08.K6";

        public K6VComVersionDataT(byte[] rawData) : base(rawData)	{}

        override public e_VersionDataValidation Validation
        {
            get
            {
                // Order matters because only the first failure is reported: a block with a wrong
                // minor protocol version and a wrong dealer pattern yields PROTOCOL_VERSION, not
                // DEALER.
                if(instance.vcom_protocol_version_minor != CommandConstants.PROTOCOL_MINOR)
                {
                    return e_VersionDataValidation.PROTOCOL_VERSION;
                }
                else if(instance.vcom_protocol_version_major != CommandConstants.PROTOCOL_MAJOR)
                {
                    return e_VersionDataValidation.PROTOCOL_VERSION;
                }
                else if(instance.cfg_manuf_pattern != K6Constants.PATTERN)
                {
                    return e_VersionDataValidation.MANUFACTURER;
                }
                else if(Array.IndexOf(LibConstants.ACCEPTED_CONFS, instance.cfg_type_manuf) == -1)
                {
                    // Reached when Array.IndexOf gives -1, meaning the manufacturer type is not in
                    // ACCEPTED_CONFS; the dealer check below uses the same list.
                    return e_VersionDataValidation.MANUFACTURER;
                }
                else if(instance.cfg_deal_pattern != K6Constants.PATTERN)
                {
                    return e_VersionDataValidation.DEALER;
                }
                else if(Array.IndexOf(LibConstants.ACCEPTED_CONFS, instance.cfg_type_deal) == -1)
                {
                    return e_VersionDataValidation.DEALER;
                }
                else if ((instance.cfg_user_version != K6Constants.USER_CFG_VERSION) ||
                        (instance.alarm_version != K6Constants.ALARM_VERSION) ||
                        (instance.maintenance_version != K6Constants.MAINTENANCE_VERSION) ||
                        (instance.combustible_version != K6Constants.COMB_VERSION) ||
                        (instance.calibration_version != K6Constants.CALIB_VERSION) ||
                        (instance.plant_version != K6Constants.PLANT_VERSION) ||
                        (instance.analysis_version != K6Constants.ANALYSIS_VERSION) ||
                        (instance.calculation_version != K6Constants.CALCULATION_VERSION) ||
                        (instance.dataout_version != K6Constants.DATA_OUTPUT_VERSION) ||
                        (instance.record_version != K6Constants.RECORD_VERSION) ||
                        (instance.sample_version != K6Constants.SAMPLE_VERSION))
                {
                    // A mismatch in any one of the eleven structure versions, for example only the
                    // sample version differing, gives VERSION.
                    return e_VersionDataValidation.VERSION;
                }
                else
                {
                    return e_VersionDataValidation.NO_ERROR;
                }
            }            
        }

        public override VComVersionDataT Copy()
        {
            // Builds the copy from this instance's serialized bytes through the same constructor.
            return new K6VComVersionDataT(ToRawByte());
        }
    }
}
