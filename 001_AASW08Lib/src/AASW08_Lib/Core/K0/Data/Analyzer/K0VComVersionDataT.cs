/*
 * Interprets version data reported by a K0 device, parsed from raw bytes by the base class into
 * its instance struct. Validation checks the fields in a fixed order: protocol, manufacturer
 * configuration, dealer configuration, then component versions. It returns the category of the
 * first check that fails. Copy makes a new object by serializing and reparsing.
 */
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using System;

namespace AASW08_Lib.Core.K0.Data.Analyzer
{
    public class K0VComVersionDataT : VComVersionDataT
    {
        public static readonly string PRODUCT_CODE = "64314";

        public K0VComVersionDataT(byte[] rawData) : base(rawData) { }

        public override e_VersionDataValidation Validation
        {
            get
            {
                // Both protocol parts must equal the library's constants. A mismatch here is
                // reported before any other problem, so a device with a wrong protocol and wrong
                // component versions yields PROTOCOL_VERSION.
                if (instance.vcom_protocol_version_minor != CommandConstants.PROTOCOL_MINOR ||
                    instance.vcom_protocol_version_major != CommandConstants.PROTOCOL_MAJOR)
                {
                    return e_VersionDataValidation.PROTOCOL_VERSION;
                }
                else if (instance.cfg_manuf_pattern != K0Constants.PATTERN
                    || Array.IndexOf(LibConstants.ACCEPTED_CONFS, instance.cfg_type_manuf) == -1)
                {
                    return e_VersionDataValidation.MANUFACTURER;
                }
                else if (instance.cfg_deal_pattern != K0Constants.PATTERN
                    || Array.IndexOf(LibConstants.ACCEPTED_CONFS, instance.cfg_type_deal) == -1)
                {
                    return e_VersionDataValidation.DEALER;
                }
                else if (instance.cfg_user_version != K0Constants.USER_CFG_VERSION
                        || instance.alarm_version != K0Constants.ALARM_VERSION
                        || instance.maintenance_version != K0Constants.MAINTENANCE_VERSION
                        || instance.combustible_version != K0Constants.COMB_VERSION
                        || instance.calibration_version != K0Constants.CALIB_VERSION
                        || instance.plant_version != K0Constants.PLANT_VERSION
                        || instance.analysis_version != K0Constants.ANALYSIS_VERSION
                        || instance.calculation_version != K0Constants.CALCULATION_VERSION
                        || instance.dataout_version != K0Constants.DATA_OUTPUT_VERSION
                        || instance.record_version != K0Constants.RECORD_VERSION
                        || instance.sample_version != K0Constants.SAMPLE_VERSION
                    )
                {
                    return e_VersionDataValidation.VERSION;
                }
                return e_VersionDataValidation.NO_ERROR;
            }
        }

        public override VComVersionDataT Copy()
        {
            return new K0VComVersionDataT(ToRawByte());
        }
    }
}
