/*
 * Checks a version record from the analyzer against the K2 protocol, configuration patterns and
 * data-structure versions, returning the first mismatch found in a fixed order. It also exposes
 * two product-code strings and builds copies by reserialization.
 */
using AASW08_Lib.Core.Data.Analyzer;
using System;

namespace AASW08_Lib.Core.K2.Data.Analyzer
{
    public class K2VComVersionDataT : VComVersionDataT
    {
        public static string PRODUCT_CODE
        {
            get
            {
                return "#712225";
            }
        }

        public static string PRODUCT_CODE_LORVATOR
        {
            get
            {
                return "#600077";
            }
        }

        public K2VComVersionDataT(byte[] rawData) : base(rawData) { }

        public override e_VersionDataValidation Validation
        {
            get
            {
                // The protocol is checked first, and major and minor must both match exactly, so a
                // different minor version alone yields PROTOCOL_VERSION before any other check
                // runs.
                if (
                    instance.vcom_protocol_version_major != Communication.CommandConstants.PROTOCOL_MAJOR ||
                    instance.vcom_protocol_version_minor != Communication.CommandConstants.PROTOCOL_MINOR
                    )
                    return e_VersionDataValidation.PROTOCOL_VERSION;

                // The manufacturer configuration needs the K2 pattern and a type listed in
                // ACCEPTED_CONFS; Array.IndexOf returns -1 when the type is absent.
                if (instance.cfg_manuf_pattern != K2Constants.PATTERN || Array.IndexOf(LibConstants.ACCEPTED_CONFS, instance.cfg_type_manuf) == -1)
                    return e_VersionDataValidation.MANUFACTURER;

                // The dealer configuration is checked the same way, but only after the
                // manufacturer passes.
                if (instance.cfg_deal_pattern != K2Constants.PATTERN || Array.IndexOf(LibConstants.ACCEPTED_CONFS, instance.cfg_type_deal) == -1)
                    return e_VersionDataValidation.DEALER;

                // All eleven structure versions must equal their K2 constants; a single
                // difference, such as the sample version alone, returns VERSION.
                if ((instance.cfg_user_version == K2Constants.USER_CFG_VERSION) &&
                    (instance.alarm_version == K2Constants.ALARM_VERSION) &&
                    (instance.maintenance_version == K2Constants.MAINTENANCE_VERSION) &&
                    (instance.combustible_version == K2Constants.COMB_VERSION) &&
                    (instance.calibration_version == K2Constants.CALIB_VERSION) &&
                    (instance.plant_version == K2Constants.PLANT_VERSION) &&
                    (instance.analysis_version == K2Constants.ANALYSIS_VERSION) &&
                    (instance.calculation_version == K2Constants.CALCULATION_VERSION) &&
                    (instance.dataout_version == K2Constants.DATA_OUTPUT_VERSION) &&
                    (instance.record_version == K2Constants.RECORD_VERSION) &&
                    (instance.sample_version == K2Constants.SAMPLE_VERSION)
                    )
                    return e_VersionDataValidation.NO_ERROR;
                else
                    return e_VersionDataValidation.VERSION;
            }
        }

        public override VComVersionDataT Copy()
        {
            // Builds the copy by passing this instance's serialized bytes back through the
            // raw-data constructor.
            return new K2VComVersionDataT(ToRawByte());
        }
    }
}
