/*
 * Builds default configuration for a PM instrument and answers which models, sensors, units, fuels
 * and languages the configuration tools offer. Sensor defaults come from an embedded JSON template
 * list: FillDefaultForSensor picks a template entry by sensor code, fills a blank SENSOR_CAL from
 * it, and writes it into the sensor data, alarm settings and units of the config structures passed
 * by reference. Combustible sensors also get sensitivity and LEL tables built from a second JSON
 * list, SenseLELs, read in the same order by every method that uses it. SensorsInstallable gives
 * the commercial names a model accepts at each position, and CommercialNameToSensorList turns one
 * such name into sensor codes. The remaining members are fixed lists, blank structures and
 * constant limits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataStructs;
using MITEVEX.VCom.PM;
using MITEVEX.Utility.Core;

namespace AASW08_Lib.Core.PM
{
    /// <summary>
    /// Static class containing functions for configure a PM
    /// </summary>
    public static class Configuration
    {
        /// <summary>
        /// Each read deserializes the embedded JSON again and returns a new list, so changes to the
        /// returned list are not kept. FillDefaultForSensor reads it twice: once for the Any check
        /// and once for the First/Last lookup.
        /// </summary>
        private static List<senJson> _senTemplate => Utility.DeserializeObject<List<senJson>>(json.SensTemplate_1_1);

        /// <summary>
        /// Sense Lels List, to load LELs in the Instrument.
        /// </summary>
        public static List<SenseLELs> SenseLELs
        {
            // Deserialized again on every get, so one method that reads it several times builds
            // several separate lists. All of them come from the same JSON, so their order is the
            // same. LoadTemplateCombustibleLELs and LoadTemplateCombustibleSenses depend on that
            // shared order to produce arrays whose index i refers to the same fuel entry.
            get => Utility.DeserializeObject<List<SenseLELs>>(json.SenseLELs_1_1);
        }

        /// <summary>
        /// Get current Excel version
        /// </summary>
        public static string ExcelVersion
        {
            // Reads the version from the first template entry only. First() throws
            // InvalidOperationException when the template list is empty.
            get => _senTemplate.First().VersionExcel;
        }


        /// <summary>
        /// Fill default structure for specific sensor, if position is virtual the last template of the sensor code is used.
        /// </summary>
        /// <param name="resetCalibration">Will mark calibration values as unavailable</param>
        /// <param name="fakeCalibration">Will mark calibration values as factory present</param>
        public static void FillDefaultForSensor(ref SENSOR_DATA sensor, ref MEMORY_INSTRUMENT_CONFIG config, e_SENSOR sensorId, e_SENSOR_CODE sensorCode, string serialNumber, bool resetCalibration = false, bool fakeCalibration = false, bool factoryReset = false)
        {
            // Codes of 31 or above are rejected before any structure is touched, so sensor and
            // config stay exactly as the caller passed them.
            if ((byte)sensorCode >= 31)
            {
                Logger.E($"Invalid sensor code for instrument {sensorId} ({sensorCode})");
                return;
            }

            // This check guarantees that the First/Last lookup below finds an entry, so val is
            // never null afterwards. Without it, a code missing from the JSON would fail when
            // val.sensor is read.
            if (!_senTemplate.Any(e => e.sensor.code == sensorCode))
            {
                Logger.E($"No sensor in Json for instrument {sensorId} ({sensorCode})");
                return;
            }

#pragma warning disable CS0612 // Type or member is obsolete

            // Several template entries can share one sensor code. A virtual position takes the
            // last matching entry and any other position takes the first. When only one entry
            // matches, both choices give the same entry.
            var val = DataEnumExtensions.PositionIsVirtual(sensorId, sensorCode)
                ? _senTemplate.LastOrDefault(e => e.sensor.code == sensorCode)
                : _senTemplate.FirstOrDefault(e => e.sensor.code == sensorCode);
            // Starts from a fresh blank entry so that nothing from the sensor's current data ends
            // up in load. Everything after this reads its defaults from load or val.
            SENSOR_CAL load = SensorCalExtensions.BlankFrom(255);
            // Fills load from the chosen template's sensor block, the serial number and the
            // position. The two calibration flags are passed through unchanged and decide what
            // calibration state the filled entry gets.
            load.FillSensorFromJsonTemplate(serialNumber, val.sensor, sensorId, resetCalibration, fakeCalibration);

            // Factory reset keeps the existing entry, including its stored calibration, and copies
            // only selected default fields from load. Without factory reset, the whole entry is
            // replaced by load.
            if(factoryReset)
            {
                // Calibration point 0: the user-configured concentration is always reset to the
                // template value. The stored concentration is filled in only when it is NaN, so a
                // value the instrument already stored stays as it is.
                sensor.sensors[(byte)sensorId].senCal[0].cncCalPoint.cncPpmUsrCfg = load.senCal[0].cncCalPoint.cncPpmUsrCfg;
                // Example: if cncPpmStored is NaN and the template's cncPpmUsrCfg is 50, both
                // fields end up 50. If cncPpmStored was 48, it stays 48 while cncPpmUsrCfg becomes
                // 50.
                if (Single.IsNaN(sensor.sensors[(byte)sensorId].senCal[0].cncCalPoint.cncPpmStored))
                    sensor.sensors[(byte)sensorId].senCal[0].cncCalPoint.cncPpmStored = load.senCal[0].cncCalPoint.cncPpmUsrCfg;
                // Calibration point 1 gets the same treatment as point 0: the configured value is
                // always reset, the stored value only when it is NaN.
                sensor.sensors[(byte)sensorId].senCal[1].cncCalPoint.cncPpmUsrCfg = load.senCal[1].cncCalPoint.cncPpmUsrCfg;
                if (Single.IsNaN(sensor.sensors[(byte)sensorId].senCal[1].cncCalPoint.cncPpmStored))
                    sensor.sensors[(byte)sensorId].senCal[1].cncCalPoint.cncPpmStored = load.senCal[1].cncCalPoint.cncPpmUsrCfg;
                // Bump-test cylinder concentration and timeout are reset to the template defaults
                // in the factory-reset path.
                sensor.sensors[(byte)sensorId].bumpTest.cncCylinderPpm = load.bumpTest.cncCylinderPpm;
                sensor.sensors[(byte)sensorId].bumpTest.timeout_s = load.bumpTest.timeout_s;
                // Range offset, range sensitivity, manufacturer life and the two compensation
                // fields are also taken from the template. Any field of the entry not listed here
                // keeps its current value.
                sensor.sensors[(byte)sensorId].rangeOffset = load.rangeOffset;
                sensor.sensors[(byte)sensorId].rangeSense = load.rangeSense;
                sensor.sensors[(byte)sensorId].lifeManuf = load.lifeManuf;
                sensor.sensors[(byte)sensorId].compOffset = load.compOffset;
                sensor.sensors[(byte)sensorId].compSensitivity = load.compSensitivity;
            } else
            {
                // The non-reset path overwrites the whole entry at this position, including any
                // calibration the instrument held.
                sensor.sensors[(byte)sensorId] = load;
            }
            
#pragma warning restore CS0612 // Type or member is obsolete

            // Runs in both paths. For a combustible code, the config-level sensitivity and LEL
            // tables and the combustible measure type are overwritten.
            // LoadTemplateCombustibleSenses throws for combustible codes other than the two it
            // supports, and by then the sensor entry has already been written.
            if (DataEnumExtensions.SensorIsComb(sensorCode))
            {
                // The sensitivity array and the LEL array assigned next are built from the same
                // SenseLELs order, so index i in both refers to the same fuel.
                sensor.config.combSensitivity = LoadTemplateCombustibleSenses(sensorCode);
                // Throws InvalidOperationException when SenseLELs is null or empty. The sensor
                // entry above has already been changed when that happens.
                sensor.config.combLel = LoadTemplateCombustibleLELs();
                sensor.config.comb = e_MEASURE_TYPE.TYPE_COMB_METANO;
            }

            // Clears every alarm-enable flag first, then each alarm whose template value is not
            // NaN adds its mask. A threshold field whose template value is NaN is left with
            // whatever value it had before.
            config.alarm[(byte)sensorId].alarmEnable = default(e_ALARMENABLE);
            //TWA
            if (!Single.IsNaN(val.DefaultAlarmTWA))
            {
                // Example: a template with TWA and STEL NaN, High 50 and Low 25 gives alarmEnable
                // = HIGHMASK | LOWMASK and writes only alarmHighPpm and alarmLowPpm.
                config.alarm[(byte)sensorId].alarmEnable |= e_ALARMENABLE.ALARMENABLE_TWAMASK;
                config.alarm[(byte)sensorId].alarmTwa = val.DefaultAlarmTWA;
            }
            //STEL
            if (!Single.IsNaN(val.DefaultAlarmSTEL))
            {
                // STEL follows the same rule: enabled and written only when the template value is
                // a number.
                config.alarm[(byte)sensorId].alarmEnable |= e_ALARMENABLE.ALARMENABLE_STELMASK;
                config.alarm[(byte)sensorId].alarmStel = val.DefaultAlarmSTEL;
            }
            //High
            if (!Single.IsNaN(val.DefaultAlarmHigh))
            {
                // High alarm: its mask is OR-ed in, so the flags set for TWA and STEL above are
                // kept.
                config.alarm[(byte)sensorId].alarmEnable |= e_ALARMENABLE.ALARMENABLE_HIGHMASK;
                config.alarm[(byte)sensorId].alarmHighPpm = val.DefaultAlarmHigh;
            }
            //Low
            if (!Single.IsNaN(val.DefaultAlarmLow))
            {
                // Low alarm is handled last with the same rule. The final alarmEnable is the OR of
                // every mask whose template value was not NaN.
                config.alarm[(byte)sensorId].alarmEnable |= e_ALARMENABLE.ALARMENABLE_LOWMASK;
                config.alarm[(byte)sensorId].alarmLowPpm = val.DefaultAlarmLow;
            }

            // The unit comes from the gas of the freshly filled load, even in the factory-reset
            // path where load is not written into the sensor entry as a whole.
            config.units[(byte)sensorId] = load.gas.DefaultMeasureUnit();
        }

        /// <summary>
        /// Returns combustibeble sensitivities for get default LEL Tables for supply to PM.
        /// </summary>
        public static float[] LoadTemplateCombustibleLELs()
        {
            // SenseLELs is deserialized separately for the null test, for Count() and for Select.
            // All three lists come from the same JSON.
            if (SenseLELs != null && SenseLELs.Count() > 0)
            {
                // One LEL per SenseLELs entry, in list order. This order is the index the
                // sensitivity arrays from LoadTemplateCombustibleSenses line up with.
                return SenseLELs.Select(e => e.LEL).ToArray();
            }
            // Reached when the deserialized list is null or has no entries. No default table is
            // returned in that case.
            throw new InvalidOperationException("No LEL List found for create Default LEL table");
        }

        /// <summary>
        /// Returns combustibeble sensitivities for get default sensibility you can check this value in your PM.
        /// </summary>
        public static float[] LoadTemplateCombustibleSenses(e_SENSOR_CODE sensorCode)
        {
            // The first check rejects any code that is not combustible. The second rejects
            // combustible codes other than the two whose sensitivity columns are mapped below.
            if (!sensorCode.SensorIsComb())
            {
                throw new InvalidOperationException($"Sensor {sensorCode} is not Combustible.");
            }
            // Only CODE_WSGS4P75 and CODE_WSGSVQ548MP pass. CommercialNameToSensorList maps them
            // to PM_FLAME1 and PM_FLAME0.
            if (sensorCode != e_SENSOR_CODE.CODE_WSGS4P75 && sensorCode != e_SENSOR_CODE.CODE_WSGSVQ548MP)
            {
                throw new InvalidOperationException($"Sensor {sensorCode} is not supported for get LELs.");
            }
            // Same availability rule as LoadTemplateCombustibleLELs: a null or empty list throws
            // instead of returning an empty array.
            if (SenseLELs != null && SenseLELs.Count() > 0)
            {
                // CODE_WSGS4P75 reads the SenseFlame1 column and the other supported code reads
                // SenseFlame0. The array has one value per SenseLELs entry, NaN values included,
                // so it stays index-aligned with the LEL array.
                return SenseLELs.Select(e => sensorCode == e_SENSOR_CODE.CODE_WSGS4P75 ? e.SenseFlame1 : e.SenseFlame0).ToArray();
            }
            throw new InvalidOperationException("No LEL List found for create Default LEL table");
        }

        /// <summary>
        /// Returns a blank array of PM 5 Measures
        /// </summary>
        public static MEASURE[] BuildMeasureStructs()
        {
            // Always exactly five entries, each marked invalid in status, type and unit, so no
            // slot reads as a real measurement until it is filled.
            MEASURE[] measures = new MEASURE[5];
            for (int i = 0; i < measures.Length; i++)
            {
                // Each slot gets its own value built by the constructor with the three invalid
                // enum values.
                measures[i] = new MEASURE(e_MEASURE_STATUS.MEASURE_STATUS_INVALID, e_MEASURE_TYPE.TYPE_INVALID, e_MEASURE_UNIT.UNIT_INVALID);
            }
            return measures;
        }
        /// <summary>
        /// Constructor helper for clear PM Flash
        /// </summary>
        /// <param name="ee">Value to load in all memory positions</param>
        public static EVENTS_FLASH_4MiB InitEmptyEventsFlash4MiB(byte ee = 0xff)
        {
            // 0x400000 bytes is 4,194,304, that is 4 MiB. FromRawByte then maps the buffer onto
            // the events flash structure.
            var data = new byte[0x400000];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = ee;
            }
            // Converts the filled buffer into the structure. Every field starts from bytes equal
            // to ee, 0xFF unless the caller passes another value.
            return data.FromRawByte<EVENTS_FLASH_4MiB>();
        }
        /// <summary>
        /// Constructor helper for clear PM Flash
        /// </summary>
        /// <param name="ee">Value to load in all memory positions</param>
        public static DATALOGGER_FLASH_4MiB InitEmptyDataloggerFlash4MiB(byte ee = 0xff)
        {
            // Same 4 MiB fill as the events flash helper, used here for the datalogger flash
            // structure.
            var data = new byte[0x400000];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = ee;
            }
            // Every byte of the resulting datalogger structure equals ee.
            return data.FromRawByte<DATALOGGER_FLASH_4MiB>();
        }

        /// <summary>
        /// All models tested and in production.
        /// </summary>
        public static List<e_MODEL> ModelList
        {
            get
            {
                // Returns a new list on every get, so callers may change their copy. The order
                // here, PM201 to PM208 and then PM401 to PM408, is also the order of
                // ModelListToString.
                return new List<e_MODEL>()
                {
                    e_MODEL.MODEL_PM201, e_MODEL.MODEL_PM202, e_MODEL.MODEL_PM203, e_MODEL.MODEL_PM204, e_MODEL.MODEL_PM205, e_MODEL.MODEL_PM206, e_MODEL.MODEL_PM207, e_MODEL.MODEL_PM208, e_MODEL.MODEL_PM401, e_MODEL.MODEL_PM402, e_MODEL.MODEL_PM403, e_MODEL.MODEL_PM404, e_MODEL.MODEL_PM405, e_MODEL.MODEL_PM406, e_MODEL.MODEL_PM407, e_MODEL.MODEL_PM408
                };
            }
        }

        /// <summary>
        /// All models tested and in production, as string.
        /// </summary>
        public static List<String> ModelListToString
        {
            get
            {
                List<String> l = new List<string>();
                // Converts each model in ModelList order, so index i of this list names index i of
                // ModelList.
                foreach (e_MODEL m in ModelList)
                {
                    l.Add(m.DeviceModelToString());
                }
                return l;
            }
        }

        /// <summary>
        /// All sensors tested and in production.
        /// </summary>
        public static List<e_SENSOR_CODE> SensorList
        {
            get
            {
                // A new list on each get. Its entries are the codes reachable through
                // CommercialNameToSensorList, in the same grouping order, followed by CODE_INVALID
                // at the end.
                return new List<e_SENSOR_CODE>()
                {
                    e_SENSOR_CODE.CODE_MQ39560M, e_SENSOR_CODE.CODE_MSOWM, e_SENSOR_CODE.CODE_MSOWM_LF,
                    e_SENSOR_CODE.CODE_EC4ME7O2MA, e_SENSOR_CODE.CODE_MQ40367M, e_SENSOR_CODE.CODE_MQ4037651,
                    e_SENSOR_CODE.CODE_NAP503, e_SENSOR_CODE.CODE_NAP515, e_SENSOR_CODE.CODE_NAP505,
                    e_SENSOR_CODE.CODE_DOH2S2PMGS, e_SENSOR_CODE.CODE_DOH2S10GS,
                    e_SENSOR_CODE.CODE_DOSO210140MT, e_SENSOR_CODE.CODE_DOSE4SO2, e_SENSOR_CODE.CODE_DOCO3A50,
                    e_SENSOR_CODE.CODE_DOCO3A1000, e_SENSOR_CODE.CODE_DONO20100MT, e_SENSOR_CODE.CODE_DONO220MT,
                    e_SENSOR_CODE.CODE_DOCNO3A50, e_SENSOR_CODE.CODE_MQ25702050, e_SENSOR_CODE.CODE_WSSNX3LF,
                    e_SENSOR_CODE.CODE_DONH310100LT, e_SENSOR_CODE.CODE_DONH350500LT,
                    e_SENSOR_CODE.CODE_4HCO2H200, e_SENSOR_CODE.CODE_DOC2H2L1000,
                    e_SENSOR_CODE.CODE_4ETO2N20, e_SENSOR_CODE.CODE_DOCL2L500, e_SENSOR_CODE.CODE_MQC37755,
                    e_SENSOR_CODE.CODE_5HCO2H100, e_SENSOR_CODE.CODE_MQC291210M,
                    e_SENSOR_CODE.CODE_WSGS4P75,
                    e_SENSOR_CODE.CODE_WSGSVQ548MP,
                    e_SENSOR_CODE.CODE_INVALID
                };
            }
        }

        /// <summary>
        /// Returns default sensor sensitivities table for a sensor code.
        /// </summary>
        [Obsolete]
        public static SENSOR_COMP SensorSensitivityTempCompensation(e_SENSOR_CODE sensor)
        {
            // The sensor code is not used: every code gets a SENSOR_COMP built only from the
            // SENSOR_COMP_10_21 status.
            return new SENSOR_COMP(f_SENSOR_STATUS.SENSOR_COMP_10_21);
        }

        /// <summary>
        /// Returns default sensor offsets table for a sensor code.
        /// </summary>
        [Obsolete]
        public static SENSOR_COMP SensorOffsetTempCompensation(e_SENSOR_CODE sensor)
        {
            // The gas is found from the code alone, with SENSOR_INVALID_OBSOLETE passed as the
            // position. Only codes that measure O2 get the explicit table.
            if (sensor.SensorMeasuredGas(e_SENSOR.SENSOR_INVALID_OBSOLETE) == e_MEASURE_TYPE.TYPE_GAS_O2)
            {
                // Fixed table of sixteen floats plus the SENSOR_COMP_7 status, returned for every
                // O2 code.
                return new SENSOR_COMP(480.0f,
                                          640.0f,
                                          960.0f,
                                          1840.0f,
                                          3520.0f,
                                          4560.0f,
                                          0.0f,
                                          0.0f,
                                          -20.0f,
                                          -10.0f,
                                          0.0f,
                                          20.0f,
                                          40.0f,
                                          50.0f,
                                          0.0f,
                                          0.0f,
                                          f_SENSOR_STATUS.SENSOR_COMP_7);
            }
            // Any code whose measured gas is not O2 gets the same status-only value that
            // SensorSensitivityTempCompensation returns.
            return new SENSOR_COMP(f_SENSOR_STATUS.SENSOR_COMP_10_21);
        }

        /// <summary>
        /// Return all physical compatible models for a pm and a 0 based physical position.
        /// </summary>
        public static List<string> SensorsInstallable(e_MODEL pmModel, e_SENSOR positionPhysical0Based)
        {
            // The result is a list of commercial-name strings from PMConstants, not sensor codes.
            // An unknown model, or a position not handled for that model, returns this list empty.
            var listSensor = new List<string>();
            // The outer switch picks the model and the inner switch picks the 0-based physical
            // position. Each match appends the names allowed at that slot.
            switch (pmModel)
            {
                // PM2xx models only fill SENSOR_0 and SENSOR_1. SENSOR_2_VIRTUABLE and SENSOR_3
                // fall through to an empty list.
                case e_MODEL.MODEL_PM201:
                    switch (positionPhysical0Based)
                    {
                        //Virtuable
                        case e_SENSOR.SENSOR_2_VIRTUABLE:
                        case e_SENSOR.SENSOR_3:

                            break;
                        case e_SENSOR.SENSOR_0:
                            listSensor.Add(PMConstants.PM_O2LF);
                            break;
                        case e_SENSOR.SENSOR_1:
                            listSensor.Add(PMConstants.PM_FLAME0);
                            listSensor.Add(PMConstants.PM_FLAME1);
                            break;
                        default:
                            break;
                    }
                    break;
                // Example: PM202 at SENSOR_1 returns PM_CO, PM_NO2, PM_SO2, PM_H2S and PM_DUAL. At
                // SENSOR_3 it returns nothing.
                case e_MODEL.MODEL_PM202:
                    switch (positionPhysical0Based)
                    {
                        //Virtuable
                        case e_SENSOR.SENSOR_2_VIRTUABLE:
                        case e_SENSOR.SENSOR_3:
                            break;
                        case e_SENSOR.SENSOR_0:
                            listSensor.Add(PMConstants.PM_O2LF);
                            break;
                        case e_SENSOR.SENSOR_1:
                            listSensor.Add(PMConstants.PM_CO);
                            listSensor.Add(PMConstants.PM_NO2);
                            listSensor.Add(PMConstants.PM_SO2);
                            listSensor.Add(PMConstants.PM_H2S);
                            listSensor.Add(PMConstants.PM_DUAL);
                            break;
                        default:
                            break;
                    }
                    break;
                case e_MODEL.MODEL_PM203:
                    switch (positionPhysical0Based)
                    {
                        //Virtuable
                        case e_SENSOR.SENSOR_2_VIRTUABLE:
                        case e_SENSOR.SENSOR_3:
                            break;
                        case e_SENSOR.SENSOR_0:
                            listSensor.Add(PMConstants.PM_O2LF);
                            break;
                        case e_SENSOR.SENSOR_1:
                            listSensor.Add(PMConstants.PM_NO);
                            break;
                        default:
                            break;
                    }
                    break;
                case e_MODEL.MODEL_PM204:
                    switch (positionPhysical0Based)
                    {
                        //Virtuable
                        case e_SENSOR.SENSOR_2_VIRTUABLE:
                        case e_SENSOR.SENSOR_3:
                            break;
                        case e_SENSOR.SENSOR_0:
                            listSensor.Add(PMConstants.PM_O2Pb);
                            break;
                        case e_SENSOR.SENSOR_1:
                            listSensor.Add(PMConstants.PM_FLAME0);
                            listSensor.Add(PMConstants.PM_FLAME1);
                            break;
                        default:
                            break;
                    }
                    break;
                case e_MODEL.MODEL_PM205:
                    switch (positionPhysical0Based)
                    {
                        //Virtuable
                        case e_SENSOR.SENSOR_2_VIRTUABLE:
                        case e_SENSOR.SENSOR_3:
                            break;
                        case e_SENSOR.SENSOR_0:
                            listSensor.Add(PMConstants.PM_O2Pb);
                            break;
                        case e_SENSOR.SENSOR_1:
                            listSensor.Add(PMConstants.PM_CO);
                            listSensor.Add(PMConstants.PM_NO2);
                            listSensor.Add(PMConstants.PM_SO2);
                            listSensor.Add(PMConstants.PM_H2S);
                            listSensor.Add(PMConstants.PM_DUAL);
                            break;
                        default:
                            break;
                    }
                    break;
                case e_MODEL.MODEL_PM206:
                    switch (positionPhysical0Based)
                    {
                        //Virtuable
                        case e_SENSOR.SENSOR_2_VIRTUABLE:
                        case e_SENSOR.SENSOR_3:
                            break;
                        case e_SENSOR.SENSOR_0:
                            listSensor.Add(PMConstants.PM_O2Pb);
                            break;
                        case e_SENSOR.SENSOR_1:
                            listSensor.Add(PMConstants.PM_NO);
                            break;
                        default:
                            break;
                    }
                    break;
                case e_MODEL.MODEL_PM207:
                    switch (positionPhysical0Based)
                    {
                        //Virtuable
                        case e_SENSOR.SENSOR_2_VIRTUABLE:
                        case e_SENSOR.SENSOR_3:
                            break;
                        case e_SENSOR.SENSOR_0:
                            listSensor.Add(PMConstants.PM_O2Pb);
                            break;
                        case e_SENSOR.SENSOR_1:
                            listSensor.Add(PMConstants.PM_NH3);
                            listSensor.Add(PMConstants.PM_CL2);
                            listSensor.Add(PMConstants.PM_H2);
                            break;
                        default:
                            break;
                    }
                    break;
                case e_MODEL.MODEL_PM208:
                    switch (positionPhysical0Based)
                    {
                        //Virtuable
                        case e_SENSOR.SENSOR_2_VIRTUABLE:
                        case e_SENSOR.SENSOR_3:
                            break;
                        case e_SENSOR.SENSOR_0:
                            listSensor.Add(PMConstants.PM_O2LF);
                            break;
                        case e_SENSOR.SENSOR_1:
                            listSensor.Add(PMConstants.PM_NH3);
                            listSensor.Add(PMConstants.PM_CL2);
                            listSensor.Add(PMConstants.PM_H2);
                            break;
                        default:
                            break;
                    }
                    break;
                // PM4xx models fill all four positions. Across PM401 to PM408, SENSOR_1 always
                // offers PM_FLAME0 and PM_FLAME1, and SENSOR_0 offers one O2 variant.
                case e_MODEL.MODEL_PM401:
                    switch (positionPhysical0Based)
                    {
                        //Virtuable
                        case e_SENSOR.SENSOR_0:
                            listSensor.Add(PMConstants.PM_O2LF);
                            break;
                        case e_SENSOR.SENSOR_1:
                            listSensor.Add(PMConstants.PM_FLAME0);
                            listSensor.Add(PMConstants.PM_FLAME1);
                            break;
                        case e_SENSOR.SENSOR_2_VIRTUABLE:
                            listSensor.Add(PMConstants.PM_NO2);
                            listSensor.Add(PMConstants.PM_SO2);
                            listSensor.Add(PMConstants.PM_CO);
                            listSensor.Add(PMConstants.PM_H2S);
                            break;
                        case e_SENSOR.SENSOR_3:
                            listSensor.Add(PMConstants.PM_NO2);
                            listSensor.Add(PMConstants.PM_SO2);
                            listSensor.Add(PMConstants.PM_CO);
                            listSensor.Add(PMConstants.PM_H2S);
                            listSensor.Add(PMConstants.PM_DUAL);
                            break;
                        default:
                            break;
                    }
                    break;
                case e_MODEL.MODEL_PM402:
                    switch (positionPhysical0Based)
                    {
                        //Virtuable
                        case e_SENSOR.SENSOR_0:
                            listSensor.Add(PMConstants.PM_O2LF);
                            break;
                        case e_SENSOR.SENSOR_1:
                            listSensor.Add(PMConstants.PM_FLAME0);
                            listSensor.Add(PMConstants.PM_FLAME1);
                            break;
                        case e_SENSOR.SENSOR_2_VIRTUABLE:
                            listSensor.Add(PMConstants.PM_NO);
                            break;
                        case e_SENSOR.SENSOR_3:
                            listSensor.Add(PMConstants.PM_NO2);
                            listSensor.Add(PMConstants.PM_SO2);
                            listSensor.Add(PMConstants.PM_CO);
                            listSensor.Add(PMConstants.PM_H2S);
                            listSensor.Add(PMConstants.PM_DUAL);
                            break;
                        default:
                            break;
                    }
                    break;
                case e_MODEL.MODEL_PM403:
                    switch (positionPhysical0Based)
                    {
                        //Virtuable
                        case e_SENSOR.SENSOR_0:
                            listSensor.Add(PMConstants.PM_O2Pb);
                            break;
                        case e_SENSOR.SENSOR_1:
                            listSensor.Add(PMConstants.PM_FLAME0);
                            listSensor.Add(PMConstants.PM_FLAME1);
                            break;
                        case e_SENSOR.SENSOR_2_VIRTUABLE:
                            listSensor.Add(PMConstants.PM_NO2);
                            listSensor.Add(PMConstants.PM_SO2);
                            listSensor.Add(PMConstants.PM_CO);
                            listSensor.Add(PMConstants.PM_H2S);
                            break;
                        case e_SENSOR.SENSOR_3:
                            listSensor.Add(PMConstants.PM_NO2);
                            listSensor.Add(PMConstants.PM_SO2);
                            listSensor.Add(PMConstants.PM_CO);
                            listSensor.Add(PMConstants.PM_H2S);
                            listSensor.Add(PMConstants.PM_DUAL);
                            break;
                        default:
                            break;
                    }
                    break;
                case e_MODEL.MODEL_PM404:
                    switch (positionPhysical0Based)
                    {
                        //Virtuable
                        case e_SENSOR.SENSOR_0:
                            listSensor.Add(PMConstants.PM_O2Pb);
                            break;
                        case e_SENSOR.SENSOR_1:
                            listSensor.Add(PMConstants.PM_FLAME0);
                            listSensor.Add(PMConstants.PM_FLAME1);
                            break;
                        case e_SENSOR.SENSOR_2_VIRTUABLE:
                            listSensor.Add(PMConstants.PM_NO);
                            break;
                        case e_SENSOR.SENSOR_3:
                            listSensor.Add(PMConstants.PM_NO2);
                            listSensor.Add(PMConstants.PM_SO2);
                            listSensor.Add(PMConstants.PM_CO);
                            listSensor.Add(PMConstants.PM_H2S);
                            listSensor.Add(PMConstants.PM_DUAL);
                            break;
                        default:
                            break;
                    }
                    break;
                case e_MODEL.MODEL_PM405:
                    switch (positionPhysical0Based)
                    {
                        //Virtuable
                        case e_SENSOR.SENSOR_0:
                            listSensor.Add(PMConstants.PM_O2LF);
                            break;
                        case e_SENSOR.SENSOR_1:
                            listSensor.Add(PMConstants.PM_FLAME0);
                            listSensor.Add(PMConstants.PM_FLAME1);
                            break;
                        case e_SENSOR.SENSOR_2_VIRTUABLE:
                            listSensor.Add(PMConstants.PM_NH3);
                            listSensor.Add(PMConstants.PM_CL2);
                            listSensor.Add(PMConstants.PM_H2);
                            break;
                        case e_SENSOR.SENSOR_3:
                            listSensor.Add(PMConstants.PM_NO2);
                            listSensor.Add(PMConstants.PM_SO2);
                            listSensor.Add(PMConstants.PM_CO);
                            listSensor.Add(PMConstants.PM_H2S);
                            listSensor.Add(PMConstants.PM_DUAL);
                            break;
                        default:
                            break;
                    }
                    break;
                case e_MODEL.MODEL_PM406:
                    switch (positionPhysical0Based)
                    {
                        //Virtuable
                        case e_SENSOR.SENSOR_0:
                            listSensor.Add(PMConstants.PM_O2LF);
                            break;
                        case e_SENSOR.SENSOR_1:
                            listSensor.Add(PMConstants.PM_FLAME0);
                            listSensor.Add(PMConstants.PM_FLAME1);
                            break;
                        case e_SENSOR.SENSOR_2_VIRTUABLE:
                            listSensor.Add(PMConstants.PM_NO);
                            break;
                        case e_SENSOR.SENSOR_3:
                            listSensor.Add(PMConstants.PM_NH3);
                            listSensor.Add(PMConstants.PM_CL2);
                            listSensor.Add(PMConstants.PM_H2);
                            break;
                        default:
                            break;
                    }
                    break;
                case e_MODEL.MODEL_PM407:
                    switch (positionPhysical0Based)
                    {
                        //Virtuable
                        case e_SENSOR.SENSOR_0:
                            listSensor.Add(PMConstants.PM_O2Pb);
                            break;
                        case e_SENSOR.SENSOR_1:
                            listSensor.Add(PMConstants.PM_FLAME0);
                            listSensor.Add(PMConstants.PM_FLAME1);
                            break;
                        case e_SENSOR.SENSOR_2_VIRTUABLE:
                            listSensor.Add(PMConstants.PM_NH3);
                            listSensor.Add(PMConstants.PM_CL2);
                            listSensor.Add(PMConstants.PM_H2);
                            break;
                        case e_SENSOR.SENSOR_3:
                            listSensor.Add(PMConstants.PM_NO2);
                            listSensor.Add(PMConstants.PM_SO2);
                            listSensor.Add(PMConstants.PM_CO);
                            listSensor.Add(PMConstants.PM_H2S);
                            listSensor.Add(PMConstants.PM_DUAL);
                            break;
                        default:
                            break;
                    }
                    break;
                case e_MODEL.MODEL_PM408:
                    switch (positionPhysical0Based)
                    {
                        //Virtuable
                        case e_SENSOR.SENSOR_2_VIRTUABLE:
                            listSensor.Add(PMConstants.PM_NO);
                            break;
                        case e_SENSOR.SENSOR_3:
                            listSensor.Add(PMConstants.PM_NH3);
                            listSensor.Add(PMConstants.PM_CL2);
                            listSensor.Add(PMConstants.PM_H2);
                            break;
                        case e_SENSOR.SENSOR_0:
                            listSensor.Add(PMConstants.PM_O2Pb);
                            break;
                        case e_SENSOR.SENSOR_1:
                            listSensor.Add(PMConstants.PM_FLAME0);
                            listSensor.Add(PMConstants.PM_FLAME1);
                            break;
                        default:
                            break;
                    }
                    break;
                // Models not listed here, for example any model outside ModelList, give an empty
                // list.
                default:
                    break;
            }
            // Each call builds a new list. Names keep the order in which they were added, which is
            // the order a caller shows them in.
            return listSensor;
        }

        /// <summary>
        /// To select allowed sensors by commercial name and return sensor available.
        /// </summary>
        public static List<e_SENSOR_CODE> CommercialNameToSensorList(string commercialName)
        {
            // Matching compares whole strings exactly, case included. The first PMConstants value
            // that equals the input picks the codes, and any name that matches none returns an
            // empty list.
            var listSensor = new List<e_SENSOR_CODE>();

            // Null and empty names skip all matching and return the empty list.
            if (!string.IsNullOrEmpty(commercialName))
            {
                // Each branch adds its sensor codes in a fixed order. That order follows
                // SensorList, so these lists together cover SensorList apart from CODE_INVALID.
                if (commercialName == PMConstants.PM_O2LF)
                {
                    listSensor.Add(e_SENSOR_CODE.CODE_MQ39560M);
                    listSensor.Add(e_SENSOR_CODE.CODE_MSOWM);
                    listSensor.Add(e_SENSOR_CODE.CODE_MSOWM_LF);
                }
                else if (commercialName == PMConstants.PM_O2Pb)
                {
                    listSensor.Add(e_SENSOR_CODE.CODE_EC4ME7O2MA);
                    listSensor.Add(e_SENSOR_CODE.CODE_MQ40367M);
                    listSensor.Add(e_SENSOR_CODE.CODE_MQ4037651);
                }
                else if (commercialName == PMConstants.PM_CO)
                {
                    listSensor.Add(e_SENSOR_CODE.CODE_NAP503);
                    listSensor.Add(e_SENSOR_CODE.CODE_NAP515);
                    listSensor.Add(e_SENSOR_CODE.CODE_NAP505);
                }
                else if (commercialName == PMConstants.PM_H2S)
                {
                    listSensor.Add(e_SENSOR_CODE.CODE_DOH2S2PMGS);
                    listSensor.Add(e_SENSOR_CODE.CODE_DOH2S10GS);
                }
                else if (commercialName == PMConstants.PM_SO2)
                {
                    listSensor.Add(e_SENSOR_CODE.CODE_DOSO210140MT);
                    listSensor.Add(e_SENSOR_CODE.CODE_DOSE4SO2);
                    listSensor.Add(e_SENSOR_CODE.CODE_DOCO3A50);
                }
                else if (commercialName == PMConstants.PM_NO)
                {
                    listSensor.Add(e_SENSOR_CODE.CODE_DOCO3A1000);
                    listSensor.Add(e_SENSOR_CODE.CODE_DONO20100MT);
                    listSensor.Add(e_SENSOR_CODE.CODE_DONO220MT);
                }
                else if (commercialName == PMConstants.PM_NO2)
                {
                    listSensor.Add(e_SENSOR_CODE.CODE_DOCNO3A50);
                    listSensor.Add(e_SENSOR_CODE.CODE_MQ25702050);
                    listSensor.Add(e_SENSOR_CODE.CODE_WSSNX3LF);
                }
                else if (commercialName == PMConstants.PM_NH3)
                {
                    listSensor.Add(e_SENSOR_CODE.CODE_DONH310100LT);
                    listSensor.Add(e_SENSOR_CODE.CODE_DONH350500LT);
                }
                else if (commercialName == PMConstants.PM_H2)
                {
                    listSensor.Add(e_SENSOR_CODE.CODE_4HCO2H200);
                    listSensor.Add(e_SENSOR_CODE.CODE_DOC2H2L1000);
                }
                else if (commercialName == PMConstants.PM_CL2)
                {
                    listSensor.Add(e_SENSOR_CODE.CODE_4ETO2N20);
                    listSensor.Add(e_SENSOR_CODE.CODE_DOCL2L500);
                    listSensor.Add(e_SENSOR_CODE.CODE_MQC37755);
                }
                else if (commercialName == PMConstants.PM_DUAL)
                {
                    listSensor.Add(e_SENSOR_CODE.CODE_5HCO2H100);
                    listSensor.Add(e_SENSOR_CODE.CODE_MQC291210M);
                }
                else if (commercialName == PMConstants.PM_FLAME1)
                {
                    // PM_FLAME1 maps to CODE_WSGS4P75, the code that LoadTemplateCombustibleSenses
                    // and FuelSupportedListToString pair with the SenseFlame1 column.
                    listSensor.Add(e_SENSOR_CODE.CODE_WSGS4P75);
                }
                else if (commercialName == PMConstants.PM_FLAME0)
                {
                    // PM_FLAME0 maps to CODE_WSGSVQ548MP, which reads the SenseFlame0 column.
                    listSensor.Add(e_SENSOR_CODE.CODE_WSGSVQ548MP);
                }
            }
            // Example: PM_FLAME1 returns [CODE_WSGS4P75], and an unknown name returns [].
            return listSensor;
        }

        /// <summary>
        /// Return a List of MeasureUnit as string, for a sensor, for configure doropdonw list
        /// </summary>
        public static List<String> MeasureUnitSupportedListToString(e_MEASURE_TYPE gas)
        {
            // Units are collected as enum values first and converted to display strings
            // afterwards, so the order of the list sets the dropdown order.
            List<e_MEASURE_UNIT> unitList = new List<e_MEASURE_UNIT>();
            // Every gas type not listed below gets no units, which gives an empty dropdown.
            switch (gas)
            {
                case e_MEASURE_TYPE.TYPE_GAS_O2:
                    unitList.Add(e_MEASURE_UNIT.UNIT_PERCENTAGE);
                    break;
                // TYPE_GAS_MIN offers %LEL first and percentage second.
                case e_MEASURE_TYPE.TYPE_GAS_MIN:
                    unitList.Add(e_MEASURE_UNIT.UNIT_PERCENT_LEL);
                    unitList.Add(e_MEASURE_UNIT.UNIT_PERCENTAGE);
                    break;
                // All of these gases share the same pair: ppm followed by rounded ppm.
                case e_MEASURE_TYPE.TYPE_GAS_CO:
                case e_MEASURE_TYPE.TYPE_GAS_NO:
                case e_MEASURE_TYPE.TYPE_GAS_SO2:
                case e_MEASURE_TYPE.TYPE_GAS_NO2:
                case e_MEASURE_TYPE.TYPE_GAS_H2S:
                case e_MEASURE_TYPE.TYPE_GAS_NH3:
                case e_MEASURE_TYPE.TYPE_GAS_H2:
                case e_MEASURE_TYPE.TYPE_GAS_CL2:
                case e_MEASURE_TYPE.TYPE_GAS_CO_DS:
                case e_MEASURE_TYPE.TYPE_GAS_H2S_DS:
                    unitList.Add(e_MEASURE_UNIT.UNIT_PPM);
                    unitList.Add(e_MEASURE_UNIT.UNIT_PPM_ROUNDED);
                    break;
                // Any other measure type leaves unitList empty, so the method returns an empty
                // string list.
                default:
                    break;
            }
            List<String> l = new List<string>();
            // Each unit is converted in order, so index i of the result names unitList[i].
            foreach (e_MEASURE_UNIT item in unitList)
            {
                l.Add(item.MeasureUnitToString());
            }
            return l;
        }

        /// <summary>
        /// Return a List of available fuels for a sensor type, for configuration.
        /// </summary>
        public static List<String> FuelSupportedListToString(e_SENSOR_CODE combSensorType)
        {
            // Iterates SenseLELs in its JSON order. Entries without a sensitivity for the chosen
            // sensor are skipped, so this list is shorter than, and not index-aligned with, the
            // arrays from LoadTemplateCombustibleLELs.
            List<String> l = new List<string>();
            foreach (SenseLELs item in SenseLELs)
            {
                float sense;
                // CODE_WSGS4P75 uses SenseFlame1. Every other code, combustible or not, uses
                // SenseFlame0; this method does not check the code the way
                // LoadTemplateCombustibleSenses does.
                switch (combSensorType)
                {
                    case e_SENSOR_CODE.CODE_WSGS4P75:
                        sense = item.SenseFlame1;
                        break;
                    default:
                        sense = item.SenseFlame0;
                        break;
                }
                // A NaN sensitivity means the fuel has no value for this sensor column, so the
                // fuel is left out of the list.
                if (Single.IsNaN(sense))
                {
                    //sensor not supported
                    continue;
                }
                // The fuel's measure type is turned into its display string. Two entries with the
                // same fuel would add the same name twice.
                l.Add(item.Fuel.MeasureTypeToString());
            }
            return l;
        }

        /// <summary>
        /// Well tested languages
        /// </summary>
        public static List<e_LANGUAGE> LanguageSupportedList
        {
            get
            {
                // A new list on each get. The order of the five languages here is also the order
                // of LanguageSupportedListToString.
                return new List<e_LANGUAGE>()
                {
                    e_LANGUAGE.LANGUAGE_DE, e_LANGUAGE.LANGUAGE_EN, e_LANGUAGE.LANGUAGE_ES, e_LANGUAGE.LANGUAGE_FR, e_LANGUAGE.LANGUAGE_ZH
                };
            }
        }

        /// <summary>
        /// Well tested languages as strings
        /// </summary>
        public static List<String> LanguageSupportedListToString
        {
            get
            {
                List<String> l = new List<string>();
                // Converts each language in LanguageSupportedList order, so indexes match between
                // the two lists.
                foreach (e_LANGUAGE item in LanguageSupportedList)
                {
                    l.Add(item.LanguageToString());
                }
                return l;
            }
        }

        /// <summary>
        /// Default minimun data for a correct RTC date
        /// </summary>
        public static DateTimeOffset RtcMinDate
        {
            get
            {
                // The DateTime has Kind Unspecified, so DateTimeOffset takes the offset of the
                // local time zone. The value therefore depends on the machine it runs on.
                return new DateTimeOffset(new DateTime(2000, 1, 1));
            }
        }

        /// <summary>
        /// Default maximum data for a correct RTC date
        /// </summary>
        public static DateTimeOffset RtcMaxDate
        {
            get
            {
                // Built the same way as RtcMinDate, with the offset of the local time zone at that
                // date.
                return new DateTimeOffset(new DateTime(2099, 12, 31));
            }
        }

        /// <summary>
        /// Minimum day for a sensor for expiration
        /// </summary>
        public static int CalibExpirationWarningDays { get => 30; }

        /// <summary>
        /// Default password for a new PM
        /// </summary>
        public static ushort DefaultPassword { get => 1973; }
    }
}
