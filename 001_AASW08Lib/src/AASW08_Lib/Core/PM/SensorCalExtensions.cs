/*
 * Edits SENSOR_CAL structs in place through ref extensions and builds blank ones from raw bytes.
 * FillSensorFromJsonTemplate calls SetSn, copies the template's configuration fields over the
 * target and, if asked, ends with ResetCalibration. DumpCalibrationInfo and DumpCalibrationPoint
 * render the calibration state as text. Calibrated looks only at the parameter status flag.
 */
using System;
using MITEVEX.Utility.Core;

namespace AASW08_Lib.Core.PM
{
    public static class SensorCalExtensions
    {
        /// <summary>
        /// Input that does not parse as an unsigned 64-bit integer stores 0. This covers null,
        /// empty, negative or non-digit strings. For example, "123" gives 123 and "A12" gives 0.
        /// </summary>
        public static void SetSn(this ref DataStructs.SENSOR_CAL sensorCal, string sn)
        {
            if (ulong.TryParse(sn, out ulong sn64))
            {
                sensorCal.sn = sn64;
            }
            else
            {
                sensorCal.sn = 0;
            }
        }

        public static void SetCodeName(this ref DataStructs.SENSOR_CAL sensorCal, string cn)
        {
            // Uses the same size arguments, 16 and 15, that BlankFrom uses for the empty name.
            sensorCal.codeNameFamily = TextUtils.ToUTF8Bytes(cn, 16, 15);
        }


        public static DataStructs.SENSOR_CAL FromRawByte(byte[] raw)
        {
            return Utility.FromRawByte<DataStructs.SENSOR_CAL>(raw);
        }

        /// <summary>
        /// Every byte of the 355-byte buffer starts as ee. Only the serial number and the code name
        /// are then cleared, so all other fields keep the fill pattern.
        /// </summary>
        public static DataStructs.SENSOR_CAL BlankFrom(byte ee)
        {
            byte[] raw = new byte[355];
            for (int i = 0; i < raw.Length; i++)
            {
                raw[i] = ee;
            }

            DataStructs.SENSOR_CAL result = FromRawByte(raw);
            result.sn = 0;
            result.codeNameFamily = TextUtils.ToUTF8Bytes("", 16, 15);
            return result;
        }
        /// <summary>
        /// Fields not copied keep the target's current values, including the ADC calibration points
        /// and paramCal, unless resetCalibration clears them. The codeNameFamily array is assigned
        /// by reference, so the target and the template end up sharing one array.
        /// </summary>
        public static void FillSensorFromJsonTemplate(this ref DataStructs.SENSOR_CAL sensorFromFF, string sn, DataStructs.SENSOR_CAL templateFromJson, e_SENSOR sensorVirtualPosition0Based, bool resetCalibration, bool fakeCalibration)
        {
            string SN = sn;
            sensorFromFF.SetSn(SN);
            byte[] codeNameFamily = templateFromJson.codeNameFamily;
            uint lifeManuf = templateFromJson.lifeManuf;
            e_MEASURE_TYPE gas = templateFromJson.gas;
            e_SENSOR_CODE code = templateFromJson.code;
            sensorFromFF.senVirtualPos0Based = sensorVirtualPosition0Based;
            sensorFromFF.algorithm = templateFromJson.algorithm;
            sensorFromFF.rangeCncPpm = templateFromJson.rangeCncPpm;
            sensorFromFF.rangeSense = templateFromJson.rangeSense;
            sensorFromFF.rangeOffset = templateFromJson.rangeOffset;
            sensorFromFF.compSensitivity = templateFromJson.compSensitivity;
            sensorFromFF.compOffset = templateFromJson.compOffset;
            sensorFromFF.gain = templateFromJson.gain;
            // Only points 0 and 1 are copied, so both senCal arrays need at least two entries.
            // Each stored concentration is seeded from the template's user-configured value, not
            // from the template's stored value.
            sensorFromFF.senCal[0].cncCalPoint.cncPpmUsrCfg = templateFromJson.senCal[0].cncCalPoint.cncPpmUsrCfg;
            sensorFromFF.senCal[0].cncCalPoint.cncPpmStored = templateFromJson.senCal[0].cncCalPoint.cncPpmUsrCfg;
            sensorFromFF.senCal[1].cncCalPoint.cncPpmUsrCfg = templateFromJson.senCal[1].cncCalPoint.cncPpmUsrCfg;
            sensorFromFF.senCal[1].cncCalPoint.cncPpmStored = templateFromJson.senCal[1].cncCalPoint.cncPpmUsrCfg;
            sensorFromFF.bumpTest.cncCylinderPpm = templateFromJson.bumpTest.cncCylinderPpm;
            sensorFromFF.bumpTest.timeout_s = templateFromJson.bumpTest.timeout_s;
            sensorFromFF.codeNameFamily = codeNameFamily;
            sensorFromFF.lifeManuf = lifeManuf;
            sensorFromFF.gas = gas;
            sensorFromFF.code = code;
            // The reset runs after the copy, so it overrides any calibration state the target
            // already had.
            if (resetCalibration)
            {
                sensorFromFF.ResetCalibration();
            }
        }

        public static string DumpCalibrationInfo(this DataStructs.SENSOR_CAL sc)
        {
            // The "SENSOR_CODE_" prefix is stripped from the code name, and the status flag is
            // printed in hex.
            string str = string.Format("sensor {0}: {1} - {2}", sc.senVirtualPos0Based, TextUtils.ToUTF8String(sc.codeNameFamily, ""), sc.sn) + string.Format("\t\tcode={0} gas={1}", sc.code.ToString().Replace("SENSOR_CODE_", ""), sc.gas) + string.Format("\t\tparamCal: status={0:X} param={1} izero={2} ifull={3}", sc.paramCal.statusFlag, sc.paramCal.paramA, sc.paramCal.IZero, sc.paramCal.ISpan);
            // Exactly two points are dumped, each labelled by casting its index to e_POINT.
            for (int i = 0; i < 2; i++)
            {
                str += string.Format("\n\tCalPoint[{0}] {1}", (e_POINT)(byte)i, DumpCalibrationPoint(sc.senCal[i]));
            }
            return str;
        }

        public static string DumpCalibrationPoint(this DataStructs.CALIB_CNC_ADC cncAdc)
        {
            string str = string.Format("[ppmSaved={0}, adcSaved={1}", cncAdc.cncCalPoint.cncPpmUsrCfg, cncAdc.adcCalPoint.adcStored);
            return str + string.Format(", status {0:X} cal {1}]", cncAdc.adcCalPoint.statusFlag, cncAdc.adcCalPoint.adcStored);
        }

        public static void ResetCalibration(this ref DataStructs.SENSOR_CAL sc)
        {
            sc.paramCal.statusFlag = e_CalibStatus.CALIB_STATUS_NOK;
            sc.paramCal.paramA = 1f;
            // An 8-byte buffer of all 0xFF bytes is parsed into the last and next calibration
            // timestamps.
            byte[] raw = new byte[8];
            for (int k = 0; k < raw.Length; k++)
            {
                raw[k] = 0xFF;
            }

            DataStructs.RTC_DATETIME tmp = Utility.FromRawByte<DataStructs.RTC_DATETIME>(raw);
            sc.paramCal.rtcLast = tmp;
            sc.paramCal.rtcNext = Utility.FromRawByte<DataStructs.RTC_DATETIME>(raw);
            sc.paramCal.IZero = 0f;
            sc.paramCal.ISpan = 0f;
            // Every ADC point is reset to 0 with status NOK. The concentration calibration points
            // are left as they were.
            for (int i = 0; i < sc.senCal.Length; i++)
            {
                sc.senCal[i].adcCalPoint = new DataStructs.SENSOR_ADC(0u, e_CalibStatus.CALIB_STATUS_NOK);
            }
        }

        public static bool Calibrated(this ref DataStructs.SENSOR_CAL sc)
        {
            // Only CALIB_STATUS_OK counts as calibrated. The per-point ADC statuses are ignored.
            if (sc.paramCal.statusFlag != e_CalibStatus.CALIB_STATUS_OK)
            {
                return false;
            }
            return true;
        }
    }
}
