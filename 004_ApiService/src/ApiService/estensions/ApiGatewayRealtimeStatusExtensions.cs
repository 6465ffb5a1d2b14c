/*
 * Converts the gateway's real-time status, which holds string values in nested tables keyed by
 * device type, then device number, then control id, into typed per-device measure and parameter
 * objects, and also writes single control values back into those tables. Each To… extension reads
 * one device type from either the measures table or the parameters table and returns a new
 * dictionary keyed by device number, with each string parsed into the matching field. The
 * ForceStatus… extensions work the other way: they store a value as text under the control id that
 * the matching To… method reads, so a later conversion of the same status object returns the
 * forced value. The class has no fields, so the status object passed in is the only state the two
 * directions share.
 */
using ApiService.Models;
using static ApiService.Models.DataStructs;
using ApiService.Utility;
using Newtonsoft.Json;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;

namespace ApiService.estensions
{
    /// <summary>
    /// Every converter follows one pattern: guard the source table, loop over device numbers, skip
    /// numbers with no controls, and build one object per number through a switch on the control
    /// id. A value that is null or fails to parse is skipped, and its field keeps the value the new
    /// object started with. A control id the switch does not handle is logged and skipped, and the
    /// rest of that device is still converted.
    /// </summary>
    public static class ApiGatewayRealtimeStatusExtensions
    {
        /// <summary>
        /// Builds chrono thermostat measures from the measures table, one ThermoMeasures per device
        /// number, filling the timestamp, temperature, current setpoint and flags.
        /// </summary>
        public static Dictionary<byte, ThermoMeasures> ToGIWMeasures(this ApiGatewayRealTimeStatus agrts)
        {
            // The result is never null; the caller gets an empty dictionary whenever there is
            // nothing to convert.
            Dictionary<byte, ThermoMeasures> ret = new Dictionary<byte, ThermoMeasures>();
            // Comparing with true folds three cases into one early return: a null status, a null
            // measures table, or a table with no chrono entry. Each of these yields the empty
            // dictionary.
            if (agrts?.measures?.ContainsKey(e_DevId.GIW01MR_CHRONO) != true)
                return ret;

            // наполняем
            foreach (byte b in agrts.measures[e_DevId.GIW01MR_CHRONO].Keys)
            {
                // The key always exists here because it comes from the same table's key set. The
                // Count check means a device number with no controls gets no entry at all, so to a
                // caller it looks the same as an absent device.
                if (
                    agrts.measures[e_DevId.GIW01MR_CHRONO].TryGetValue(b, out var vs)
                    && vs.Count > 0)
                {
                    // Fields with no matching control in the table keep whatever this new object
                    // starts with.
                    ThermoMeasures th = new ThermoMeasures();
                    // The enum is stored as its byte value here, while the switch converters below
                    // assign the enum itself.
                    th.DeviceID = (byte)e_DevId.GIW01MR_CHRONO;
                    th.DeviceNumber = b;
                    foreach (var item in vs.Keys)
                    {
                        var o = vs[item];
                        // A null value is skipped before the switch, so none of the parse branches
                        // below can receive null.
                        if (o == null) continue;
                        switch (item)
                        {
                            case e_ControlId.Timestamp:
                                // In this loop, continue only moves on to the next control, just
                                // as break does. An unparsable timestamp such as "-5" or "abc"
                                // therefore leaves Timestamp unset and does not skip the device.
                                if (!uint.TryParse(o, out uint ts)) continue;
                                th.Timestamp = ts;
                                break;
                            case e_ControlId.Temperature:
                                // No parse guard is applied here, so how text that is not a number
                                // is handled depends on ValueToShort.
                                th.TempEnv = MITEVEX.Utility.Core.Utility.ValueToShort(o);
                                break;
                            case e_ControlId.SetPointCurrent:
                                th.SetpointCurrent = MITEVEX.Utility.Core.Utility.ValueToShort(o);
                                break;
                            case e_ControlId.Flags:
                                // ushort.TryParse accepts only 0 to 65535. For example, "70000"
                                // fails, and Flags keeps its initial value.
                                if (!ushort.TryParse(o, out ushort fl)) continue;
                                th.Flags = fl;
                                break;
                            default:
                                // An unexpected control is logged as an error and conversion goes
                                // on with the next control, so one stray entry does not drop the
                                // device.
                                Logger.E(
                                    "not realized action: " + item.ToString(),
                                    null,
                                    "");
                                break;
                        };
                    }
                    // Add cannot hit a duplicate key, because each device number appears once in
                    // the source key set being iterated.
                    ret.Add(b, th);
                }
            }

            return ret;
        }

        /// <summary>
        /// Builds chrono thermostat parameters from the parameters table rather than the measures
        /// table. It covers modes, setpoints, firmware and protocol numbers, the last command id
        /// and the two weekly schedules.
        /// </summary>
        public static Dictionary<byte, ThermoParameters> ToGIWParameters(this ApiGatewayRealTimeStatus agrts)
        {
            Dictionary<byte, ThermoParameters> ret = new Dictionary<byte, ThermoParameters>();
            // The guard is the same as in the measures converter, but it checks the parameters
            // table, so a chrono present only in measures produces an empty result here.
            if (agrts?.parameters?.ContainsKey(e_DevId.GIW01MR_CHRONO) != true)
                return ret;
            // наполняем
            foreach (byte b in agrts.parameters[e_DevId.GIW01MR_CHRONO].Keys)
            {
                if (
                    agrts.parameters[e_DevId.GIW01MR_CHRONO].TryGetValue(b, out var vs)
                    && vs.Count > 0)
                {
                    ThermoParameters th = new ThermoParameters();
                    th.DeviceID = (byte)e_DevId.GIW01MR_CHRONO;
                    th.DeviceNumber = b;
                    foreach (var item in vs.Keys)
                    {
                        var o = vs[item];
                        if (o == null) continue;
                        switch (item)
                        {
                            case e_ControlId.Timestamp:
                                if (!uint.TryParse(o, out uint ts)) continue;
                                th.Timestamp = ts;
                                break;
                            case e_ControlId.Timezone:
                                // The time zone is parsed as a signed int, so negative offsets
                                // such as "-60" are accepted, unlike the unsigned timestamp.
                                if (!int.TryParse(o, out int timeZone)) continue;
                                th.TimeZoneOffset = timeZone;
                                break;
                            case e_ControlId.OnOff:
                                // This is the control that ForceStatusForGoogleReportState writes
                                // for a chrono, so a forced value of 1 stored as "1" comes back
                                // here as OnOff 1.
                                if (!ushort.TryParse(o, out ushort onOff)) continue;
                                th.OnOff = onOff;
                                break;
                            case e_ControlId.SummerWinter:
                                // ForceStatusForGoogleReportState stores the season as its numeric
                                // byte value in text, and this parse reads that number back.
                                if (!ushort.TryParse(o, out ushort sw)) continue;
                                th.SummerWinter = sw;
                                break;
                            case e_ControlId.Functioning:
                                if (!ushort.TryParse(o, out ushort fnc)) continue;
                                th.Functioning = fnc;
                                break;
                            case e_ControlId.SetpointWarmDefrost:
                                th.SetpointWarmDefrost = MITEVEX.Utility.Core.Utility.ValueToShort(o);
                                break;
                            // The chrono has a single manual setpoint, while the DTD converter
                            // reads separate warm and cool manual setpoints.
                            case e_ControlId.SetpointManual:
                                th.SetpointManual = MITEVEX.Utility.Core.Utility.ValueToShort(o);
                                break;
                            case e_ControlId.SetpointWarmComfort:
                                th.SetpointWarmComfort = MITEVEX.Utility.Core.Utility.ValueToShort(o);
                                break;
                            case e_ControlId.SetpointWarmEconomy:
                                // The Economy control is stored in SetpointWarmRedux; the cool
                                // economy control below is handled the same way.
                                th.SetpointWarmRedux = MITEVEX.Utility.Core.Utility.ValueToShort(o);
                                break;
                            case e_ControlId.SetpointWarmMiddle:
                                th.SetpointWarmMiddle = MITEVEX.Utility.Core.Utility.ValueToShort(o);
                                break;
                            case e_ControlId.SetpointCoolComfort:
                                th.SetpointCoolComfort = MITEVEX.Utility.Core.Utility.ValueToShort(o);
                                break;
                            case e_ControlId.SetpointCoolEconomy:
                                th.SetpointCoolRedux = MITEVEX.Utility.Core.Utility.ValueToShort(o);
                                break;
                            case e_ControlId.SetpointCoolMiddle:
                                th.SetpointCoolMiddle = MITEVEX.Utility.Core.Utility.ValueToShort(o);
                                break;
                            case e_ControlId.Esp32FwUpdate:
                                // The Esp32FwUpdate control fills FwEsp32Version.
                                if (!ushort.TryParse(o, out ushort ESP32FwUpdate)) continue;
                                th.FwEsp32Version = ESP32FwUpdate;
                                break;
                            case e_ControlId.Language:
                                if (!ushort.TryParse(o, out ushort lang)) continue;
                                th.Language = lang;
                                break;
                            case e_ControlId.ThermoFwUpdate:
                                if (!ushort.TryParse(o, out ushort fwu)) continue;
                                th.FwThermVersion = fwu;
                                break;
                            case e_ControlId.ThermoFwType:
                                if (!ushort.TryParse(o, out ushort fwt)) continue;
                                // The ThermoFwType control fills FwThermTypeTBD.
                                th.FwThermTypeTBD = fwt;
                                break;
                            case e_ControlId.ProtocolVerion:
                                if (!ushort.TryParse(o, out ushort pv)) continue;
                                th.Version = pv;
                                break;
                            case e_ControlId.LastCommandId:
                                if (!ushort.TryParse(o, out ushort lstCdId)) continue;
                                th.LastCommandIdParam = lstCdId;
                                break;
                            case e_ControlId.ScheduleSummer:
                                // This zero-filled buffer is the fallback kept when Base64
                                // decoding throws.
                                byte[] ss = new byte[168];
                                try
                                {
                                    // Convert.FromBase64String throws a FormatException on
                                    // malformed text. The empty catch swallows it, so ss still
                                    // holds the zeroed 168-byte buffer.
                                    ss = Convert.FromBase64String(o);
                                }
                                catch
                                {
                                }
                                finally
                                {
                                    // Finally runs on both paths. A successful decode of the wrong
                                    // size, for example 100 bytes, is logged with that length and
                                    // replaced by 168 zero bytes. A malformed string reaches this
                                    // check holding the 168-byte fallback, so no warning is
                                    // written for it.
                                    if (ss == null || ss.Length != 168)
                                    {
                                        Logger.W("Не корректная длина элемента расписания лета: " + ss?.Length, "");
                                        ss = new byte[168];
                                    }
                                }
                                // After the check above, ScheduleWeekSummer is set to exactly 168
                                // bytes.
                                th.ScheduleWeekSummer = ss;
                                break;
                            case e_ControlId.ScheduleWinter:
                                // The winter schedule uses the same fallback, decode and
                                // exact-length rule as the summer schedule.
                                byte[] sw1 = new byte[168];
                                try
                                {
                                    sw1 = Convert.FromBase64String(o);
                                }
                                catch
                                {
                                }
                                finally
                                {
                                    if (sw1 == null || sw1.Length != 168)
                                    {
                                        // A bad decoded length is logged and replaced by 168 zero
                                        // bytes, as for the summer schedule.
                                        Logger.W("Не корректная длина элемента расписания зимы: " + sw1?.Length, "");
                                        sw1 = new byte[168];
                                    }
                                }
                                th.ScheduleWeekWinter = sw1;
                                break;
                            case e_ControlId.Boost:
                                if (!ushort.TryParse(o, out ushort boostCntMinutes)) continue;
                                th.BoostCountdownMinutes = boostCntMinutes;
                                break;
                            case e_ControlId.ViewParams:
                                if (!ushort.TryParse(o, out ushort viewParams)) continue;
                                th.ViewParams = viewParams;
                                break;
                            case e_ControlId.ThermoParams:
                                // The 16 zero bytes are used only when decoding throws.
                                byte[] thermoParams = new byte[16];
                                try
                                {
                                    // No length check follows, so a valid Base64 string of any
                                    // size is kept as is. For example, a 20-byte payload is stored
                                    // as 20 bytes.
                                    thermoParams = Convert.FromBase64String(o);
                                }
                                catch
                                {
                                }
                                th.ThermostatParams = thermoParams;
                                break;
                            default:
                                // Unhandled controls are logged and skipped, as in the measures
                                // converter.
                                Logger.E(
                                    "not realized action: " + item.ToString(),
                                    null,
                                    "");
                                break;
                        };
                    }
                    // Each device number with at least one control gets an entry, even when every
                    // value was null or failed to parse.
                    ret.Add(b, th);
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds the main-control parameters of a switch device from the parameters table. Only
        /// controls with the SW_ prefix listed below are converted; thermostat control ids fall
        /// through to the default log.
        /// </summary>
        public static Dictionary<byte, SwitchMainParameters> ToGSMainParameters(this ApiGatewayRealTimeStatus agrts)
        {
            Dictionary<byte, SwitchMainParameters> ret = new Dictionary<byte, SwitchMainParameters>();
            if (agrts?.parameters?.ContainsKey(e_DevId.GS001M_SWITCH) != true) return ret;
            // наполняем
            foreach (byte b in agrts.parameters[e_DevId.GS001M_SWITCH].Keys)
            {
                if (agrts.parameters[e_DevId.GS001M_SWITCH].TryGetValue(b, out var vs) && vs.Count > 0)
                {
                    SwitchMainParameters th = new SwitchMainParameters();
                    // DeviceID is assigned the enum directly here, with no byte cast.
                    th.DeviceID = e_DevId.GS001M_SWITCH;
                    th.DeviceNumber = b;
                    foreach (var item in vs.Keys)
                    {
                        var o = vs[item];
                        if (o == null) continue;
                        switch (item)
                        {
                            case e_ControlId.Timestamp:
                                if (!uint.TryParse(o, out uint ts)) continue;
                                th.Timestamp = ts;
                                break;
                            case e_ControlId.SW_Timezone:
                                // The signed parse accepts negative time-zone offsets.
                                if (!int.TryParse(o, out int timeZone)) continue;
                                th.TimeZoneOffset = timeZone;
                                break;
                            case e_ControlId.SW_DeviceParams:
                                // The main control reads SW_DeviceParams as a 32-bit unsigned
                                // value, while the relay converter reads the same control id as a
                                // ushort.
                                if (!uint.TryParse(o, out uint devParams)) continue;
                                th.DeviceParams = devParams;
                                break;
                            case e_ControlId.SW_Esp32FwVer:
                                if (!ushort.TryParse(o, out ushort ESP32FwUpdate)) continue;
                                th.FwEsp32Version = ESP32FwUpdate;
                                break;
                            case e_ControlId.SW_LastCommandId:
                                if (!ushort.TryParse(o, out ushort lstCdId)) continue;
                                th.LastCommandIdParam = lstCdId;
                                break;
                            default:
                                // The logged message also says that the control does not belong to
                                // the switch's main control.
                                Logger.E(
                                    "not realized action: " + item.ToString() + " - \"не относится к главному управлению выключателя\"",
                                    null,
                                    "");
                                break;
                        };
                    }
                    ret.Add(b, th);
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds relay parameters for switch devices from the parameters table, filling the
        /// timestamp, status, parameters and a fixed-length schedule.
        /// </summary>
        public static Dictionary<byte, SwitchReleParameters> ToGSReleParameters(this ApiGatewayRealTimeStatus agrts)
        {
            Dictionary<byte, SwitchReleParameters> ret = new Dictionary<byte, SwitchReleParameters>();
            if (agrts?.parameters?.ContainsKey(e_DevId.GS001M_RELE) != true) return ret;

            // наполняем
            foreach (byte b in agrts.parameters[e_DevId.GS001M_RELE].Keys)
            {
                if (agrts.parameters[e_DevId.GS001M_RELE].TryGetValue(b, out var vs) && vs.Count > 0)
                {
                    SwitchReleParameters th = new SwitchReleParameters();
                    th.DeviceID = e_DevId.GS001M_RELE;
                    th.DeviceNumber = b;
                    foreach (var item in vs.Keys)
                    {
                        var o = vs[item];
                        if (o == null) continue;
                        switch (item)
                        {
                            case e_ControlId.Timestamp:
                                if (!uint.TryParse(o, out uint ts)) continue;
                                th.Timestamp = ts;
                                break;
                            case e_ControlId.SW_Status:
                                // SW_Status is the control that ForceStatusForGoogleReportState
                                // writes for relays, so a forced on/off value shows up here as
                                // Status.
                                if (!ushort.TryParse(o, out ushort rlStatus)) continue;
                                th.Status = rlStatus;
                                break;
                            case e_ControlId.SW_DeviceParams:
                                // This is a 16-bit parse of a control that the main converter
                                // reads as 32-bit. A value like "70000" sets DeviceParams there
                                // but is skipped here.
                                if (!ushort.TryParse(o, out ushort devParams)) continue;
                                th.Parameters = devParams;
                                break;
                            case e_ControlId.SW_Schedule:
                                // This zeroed 84-byte buffer survives when decoding throws.
                                byte[] rlSchedule = new byte[84];
                                try
                                {
                                    rlSchedule = Convert.FromBase64String(o);
                                }
                                catch
                                {
                                }
                                finally
                                {
                                    // A decoded schedule that is not exactly 84 bytes is logged
                                    // and replaced by 84 zero bytes, so Schedule is always that
                                    // length.
                                    if (rlSchedule == null || rlSchedule.Length != 84)
                                    {
                                        Logger.W("Не корректная длина элемента расписания: " + rlSchedule?.Length, "");
                                        rlSchedule = new byte[84];
                                    }
                                }
                                th.Schedule = rlSchedule;
                                break;
                            default:
                                // An unexpected control is logged with a note that it does not
                                // belong to the switch relay, and conversion goes on.
                                Logger.E(
                                    "not realized action: " + item.ToString() + " - не относится к реле выключателя к ",
                                    null,
                                    "");
                                break;
                        };
                    }
                    ret.Add(b, th);
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds gateway controller parameters, including time zone, firmware numbers for several
        /// components, the active-DTD value, structure version and last command id.
        /// </summary>
        public static Dictionary<byte, GGGatewayParameters> ToGGParameters(this ApiGatewayRealTimeStatus agrts)
        {
            Dictionary<byte, GGGatewayParameters> ret = new Dictionary<byte, GGGatewayParameters>();
            if (agrts?.parameters?.ContainsKey(e_DevId.GG0315_CONTROLLER) != true) return ret;

            // наполняем
            foreach (byte b in agrts.parameters[e_DevId.GG0315_CONTROLLER].Keys)
            {
                if (agrts.parameters[e_DevId.GG0315_CONTROLLER].TryGetValue(b, out var vs) && vs.Count > 0)
                {
                    GGGatewayParameters th = new GGGatewayParameters();
                    th.DeviceID = e_DevId.GG0315_CONTROLLER;
                    th.DeviceNumber = b;
                    foreach (var item in vs.Keys)
                    {
                        var o = vs[item];
                        if (o == null) continue;
                        switch (item)
                        {
                            case e_ControlId.Timestamp:
                                if (!uint.TryParse(o, out uint ts)) continue;
                                th.Timestamp = ts;
                                break;
                            case e_ControlId.GG_GTimezone:
                                // The time-zone offset is parsed as a signed int.
                                if (!int.TryParse(o, out int timeZone)) continue;
                                th.TimeZoneOffset = timeZone;
                                break;
                            case e_ControlId.GG_G_Esp32_FwVer:
                                if (!ushort.TryParse(o, out ushort ESP32FwUpdate)) continue;
                                th.FwEsp32Version = ESP32FwUpdate;
                                break;
                            case e_ControlId.GG_G_GG_FwVer:
                                if (!ushort.TryParse(o, out ushort FwGGVersion)) continue;
                                th.FwGGVersion = FwGGVersion;
                                break;
                            case e_ControlId.GG_G_DTD_FwVer:
                                if (!ushort.TryParse(o, out ushort FwDTDVersion)) continue;
                                th.FwDTDVersion = FwDTDVersion;
                                break;
                            case e_ControlId.GG_G_DRR_FwVer:
                                if (!ushort.TryParse(o, out ushort FwDRRVersion)) continue;
                                th.FwDRRVersion = FwDRRVersion;
                                break;
                            case e_ControlId.GG_GActiveDTDs:
                                // ActiveDTDs is parsed as a 64-bit unsigned value, so any decimal
                                // text from 0 up to ulong.MaxValue is accepted; negative or larger
                                // text is skipped.
                                if (!ulong.TryParse(o, out ulong ActiveDTDs)) continue;
                                th.ActiveDTDs = ActiveDTDs;
                                break;
                            case e_ControlId.GG_GVersionStruct:
                                // The GG_GVersionStruct control fills Version.
                                if (!ushort.TryParse(o, out ushort version)) continue;
                                th.Version = version;
                                break;
                            case e_ControlId.GG_GLastCommandId:
                                if (!ushort.TryParse(o, out ushort lstCdId)) continue;
                                th.LastCommandIdParam = lstCdId;
                                break;
                            default:
                                Logger.E(
                                    "not realized action: " + item.ToString() + " - Не относится к параметрам шлюза",
                                    null,
                                    "");
                                break;
                        };
                    }
                    ret.Add(b, th);
                }
            }
            return ret;
        }
        
        /// <summary>
        /// Builds DTD thermostat measures from the measures table. It uses the same steps as the
        /// chrono measures, but reads the GG_-prefixed control ids and adds the radio value and
        /// proportional output.
        /// </summary>
        public static Dictionary<byte, GGDTDMeasures> ToDTDMeasures(this ApiGatewayRealTimeStatus agrts)
        {
            Dictionary<byte, GGDTDMeasures> ret = new Dictionary<byte, GGDTDMeasures>();
            if (agrts?.measures?.ContainsKey(e_DevId.DTD_THERMO) != true)
                return ret;

            // наполняем
            foreach (byte b in agrts.measures[e_DevId.DTD_THERMO].Keys)
            {
                if (
                    agrts.measures[e_DevId.DTD_THERMO].TryGetValue(b, out var vs)
                    && vs.Count > 0)
                {
                    GGDTDMeasures th = new GGDTDMeasures();
                    th.DeviceID = (byte)e_DevId.DTD_THERMO;
                    th.DeviceNumber = b;
                    foreach (var item in vs.Keys)
                    {
                        var o = vs[item];
                        if (o == null) continue;
                        switch (item)
                        {
                            case e_ControlId.Timestamp:
                                if (!uint.TryParse(o, out uint ts)) continue;
                                th.Timestamp = ts;
                                break;
                            case e_ControlId.GG_SetPointCurrent:
                                // GG_SetPointCurrent is the measures entry that
                                // ForceStatusForGoogleReportStateSetPoint writes for DTD
                                // thermostats, and it is read back through ValueToShort.
                                th.SetpointCurrent = MITEVEX.Utility.Core.Utility.ValueToShort(o);
                                break;
                            case e_ControlId.GG_Temperature:
                                th.TempEnv = MITEVEX.Utility.Core.Utility.ValueToShort(o);
                                break;
                            case e_ControlId.GG_Flags:
                                if (!ushort.TryParse(o, out ushort fl)) continue;
                                th.Flags = fl;
                                break;
                            case e_ControlId.GG_RSSI_LQI:
                                // The signed 16-bit parse accepts negative readings such as "-70",
                                // which are stored in RSSIodLQI.
                                if (!short.TryParse(o, out short RSSIodLQI)) continue;
                                th.RSSIodLQI = RSSIodLQI;
                                break;
                            case e_ControlId.GG_OutProporzionale:
                                // Text outside 0 to 65535 is skipped, and OutProporzionale keeps
                                // its initial value.
                                if (!ushort.TryParse(o, out ushort OutProporzionale)) continue;
                                th.OutProporzionale = OutProporzionale;
                                break;
                            default:
                                // An unhandled control is logged with a note about DTD thermostat
                                // measures, and the other controls are still converted.
                                Logger.E(
                                    "not realized action: " + item.ToString() + " - к измерениям DTD термостата относится",
                                    null,
                                    "");
                                break;
                        };
                    }
                    ret.Add(b, th);
                }
            }

            return ret;
        }

        /// <summary>
        /// Builds DTD thermostat parameters from the parameters table. The three mode controls here
        /// are the ones the ForceStatus methods write for DTD devices.
        /// </summary>
        public static Dictionary<byte, GGDTDParameters> ToDTDParameters(this ApiGatewayRealTimeStatus agrts)
        {
            Dictionary<byte, GGDTDParameters> ret = new Dictionary<byte, GGDTDParameters>();
            if (agrts?.parameters?.ContainsKey(e_DevId.DTD_THERMO) != true) return ret;
            // наполняем
            foreach (byte b in agrts.parameters[e_DevId.DTD_THERMO].Keys)
            {
                if (agrts.parameters[e_DevId.DTD_THERMO].TryGetValue(b, out var vs) && vs.Count > 0)
                {
                    GGDTDParameters th = new GGDTDParameters();
                    th.DeviceID = (byte)e_DevId.DTD_THERMO;
                    th.DeviceNumber = b;
                    foreach (var item in vs.Keys)
                    {
                        var o = vs[item];
                        if (o == null) continue;
                        switch (item)
                        {
                            case e_ControlId.Timestamp:
                                if (!uint.TryParse(o, out uint ts)) continue;
                                th.Timestamp = ts;
                                break;
                            case e_ControlId.GG_OnOff:
                                // ForceStatusForGoogleReportState writes GG_OnOff for a DTD
                                // device, so its forced value is read here.
                                if (!ushort.TryParse(o, out ushort onOff)) continue;
                                th.OnOff = onOff;
                                break;
                            case e_ControlId.GG_Functioning:
                                // ForceStatusForGoogleReportStateFunctioning writes
                                // GG_Functioning, and this parse reads it back as a ushort.
                                if (!ushort.TryParse(o, out ushort fnc)) continue;
                                th.Functioning = fnc;
                                break;
                            case e_ControlId.GG_SummerWinter:
                                if (!ushort.TryParse(o, out ushort sw)) continue;
                                th.SummerWinter = sw;
                                break;
                            case e_ControlId.GG_SetpointWarmDefrost:
                                th.SetpointWarmDefrost = MITEVEX.Utility.Core.Utility.ValueToShort(o);
                                break;
                            case e_ControlId.GG_SetpointWarmComfort:
                                th.SetpointWarmComfort = MITEVEX.Utility.Core.Utility.ValueToShort(o);
                                break;
                            case e_ControlId.GG_SetpointWarmEconomy:
                                th.SetpointWarmRedux = MITEVEX.Utility.Core.Utility.ValueToShort(o);
                                break;
                            case e_ControlId.GG_SetpointWarmManual:
                                // Unlike the chrono, the DTD has separate warm and cool manual
                                // setpoints.
                                th.SetpointWarmManual = MITEVEX.Utility.Core.Utility.ValueToShort(o);
                                break;
                            case e_ControlId.GG_SetpointCoolComfort:
                                th.SetpointCoolComfort = MITEVEX.Utility.Core.Utility.ValueToShort(o);
                                break;
                            case e_ControlId.GG_SetpointCoolEconomy:
                                th.SetpointCoolRedux = MITEVEX.Utility.Core.Utility.ValueToShort(o);
                                break;
                            case e_ControlId.GG_SetpointCoolManual:
                                th.SetpointCoolManual = MITEVEX.Utility.Core.Utility.ValueToShort(o);
                                break;
                            case e_ControlId.GG_ScheduleSummer:
                                // The zero-filled 168-byte buffer is kept when decoding throws.
                                byte[] ss = new byte[168];
                                try
                                {
                                    ss = Convert.FromBase64String(o);
                                }
                                catch
                                {
                                }
                                finally
                                {
                                    // The length rule matches the chrono schedule: anything other
                                    // than exactly 168 decoded bytes is logged, with DTD context
                                    // in the second argument, and zeroed.
                                    if (ss == null || ss.Length != 168)
                                    {
                                        Logger.W("Не корректная длина элемента расписания лета: " + ss?.Length, " - к дтд термостату относится");
                                        ss = new byte[168];
                                    }
                                }
                                th.ScheduleWeekSummer = ss;
                                break;
                            case e_ControlId.GG_ScheduleWinter:
                                byte[] sw1 = new byte[168];
                                try
                                {
                                    sw1 = Convert.FromBase64String(o);
                                }
                                catch
                                {
                                }
                                finally
                                {
                                    // The winter schedule is checked and replaced the same way.
                                    if (sw1 == null || sw1.Length != 168)
                                    {
                                        Logger.W("Не корректная длина элемента расписания зимы: " + sw1?.Length, " - к дтд термостату относится");
                                        sw1 = new byte[168];
                                    }
                                }
                                th.ScheduleWeekWinter = sw1;
                                break;
                            case e_ControlId.GG_Boost:
                                if (!ushort.TryParse(o, out ushort boostCntMinutes)) continue;
                                th.BoostCountdownMinutes = boostCntMinutes;
                                break;
                            case e_ControlId.GG_TxInterval:
                                // Text outside the ushort range is skipped, and TxInterval keeps
                                // its initial value.
                                if (!ushort.TryParse(o, out ushort TxInterval)) continue;
                                th.TxInterval = TxInterval;
                                break;
                            case e_ControlId.GG_Params:
                                // DTD thermostat parameters arrive as a 32-bit number, while the
                                // chrono's ThermoParams arrive as Base64 bytes.
                                if (!uint.TryParse(o, out uint thermostatParams)) continue;
                                th.ThermostatParams = thermostatParams;
                                break;
                            case e_ControlId.GG_FwVer:
                                if (!ushort.TryParse(o, out ushort FwThermVersion)) continue;
                                th.FwThermVersion = FwThermVersion;
                                break;
                            case e_ControlId.GG_LastCommandId:
                                if (!ushort.TryParse(o, out ushort lstCdId)) continue;
                                th.LastCommandIdParam = lstCdId;
                                break;
                            default:
                                // An unhandled control is logged with a note that it does not
                                // belong to the DTD parameters, and conversion continues.
                                Logger.E(
                                    "not realized action: " + item.ToString() + " - не относится к параметрам DTD термостата",
                                    null,
                                    "");
                                break;
                        };
                    }
                    ret.Add(b, th);
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds parameters for the Beagle device from the parameters table, covering status
        /// bytes, two six-byte addresses, temperature, humidity, firmware and last command id.
        /// </summary>
        public static Dictionary<byte, BeagleParameters> ToBeagleParameters(this ApiGatewayRealTimeStatus agrts)
        {
            Dictionary<byte, BeagleParameters> ret = new Dictionary<byte, BeagleParameters>();
            if (agrts?.parameters?.ContainsKey(e_DevId.DRR_BEAGLE) != true) return ret;

            // наполняем
            foreach (byte b in agrts.parameters[e_DevId.DRR_BEAGLE].Keys)
            {
                if (agrts.parameters[e_DevId.DRR_BEAGLE].TryGetValue(b, out var vs) && vs.Count > 0)
                {
                    BeagleParameters th = new BeagleParameters();
                    th.DeviceID = (byte)e_DevId.DRR_BEAGLE;
                    th.DeviceNumber = b;
                    foreach (var item in vs.Keys)
                    {
                        var o = vs[item];
                        if (o == null) continue;
                        switch (item)
                        {
                            case e_ControlId.Timestamp:
                                if (!uint.TryParse(o, out uint ts)) continue;
                                th.Timestamp = ts;
                                break;
                            case e_ControlId.Beagle_Timezone:
                                if (!int.TryParse(o, out int timeZone)) continue;
                                th.TimeZoneOffset = timeZone;
                                break;
                            case e_ControlId.Beagle_Status:
                                // byte.TryParse allows only 0 to 255. For example, "300" is
                                // skipped and BeagleStatus keeps its initial value; the alarm and
                                // relay bytes below follow the same rule.
                                if (!byte.TryParse(o, out byte BeagleStatus)) continue;
                                th.BeagleStatus = BeagleStatus;
                                break;
                            case e_ControlId.Beagle_Alarm:
                                if (!byte.TryParse(o, out byte BeagleAlarm)) continue;
                                th.BeagleAlarm = BeagleAlarm;
                                break;
                            case e_ControlId.Beagle_ReleActive:
                                if (!byte.TryParse(o, out byte ReleActive)) continue;
                                th.ReleActive = ReleActive;
                                break;
                            case e_ControlId.Beagle_ReleStatus:
                                if (!byte.TryParse(o, out byte ReleStatus)) continue;
                                th.ReleStatus = ReleStatus;
                                break;
                            case e_ControlId.Beagle_Gs1MacAdd:
                                // These six zero bytes are kept when the Base64 text cannot be
                                // decoded.
                                byte[] Gs1MacAddress = new byte[6];
                                try
                                {
                                    Gs1MacAddress = Convert.FromBase64String(o);
                                }
                                catch
                                {
                                }
                                finally
                                {
                                    // A decoded address that is not exactly six bytes is logged
                                    // and replaced by six zero bytes.
                                    if (Gs1MacAddress == null || Gs1MacAddress.Length != 6)
                                    {
                                        Logger.W("Не корректная длина Gs1MacAddress: " + Gs1MacAddress?.Length, "");
                                        Gs1MacAddress = new byte[6];
                                    }
                                }
                                th.Gs1MacAddress = Gs1MacAddress;
                                break;
                            case e_ControlId.Beagle_Gs2MacAdd:
                                byte[] Gs2MacAddress = new byte[6];
                                try
                                {
                                    Gs2MacAddress = Convert.FromBase64String(o);
                                }
                                catch
                                {
                                }
                                finally
                                {
                                    // The second address follows the same six-byte rule as the
                                    // first.
                                    if (Gs2MacAddress == null || Gs2MacAddress.Length != 6)
                                    {
                                        Logger.W("Не корректная длина Gs2MacAddress: " + Gs2MacAddress?.Length, "");
                                        Gs2MacAddress = new byte[6];
                                    }
                                }
                                th.Gs2MacAddress = Gs2MacAddress;
                                break;
                            case e_ControlId.Beagle_Temperature:
                                // Temperature is parsed straight into a short here, while the
                                // thermostat temperatures go through ValueToShort.
                                if (!short.TryParse(o, out short Temperature)) continue;
                                th.BeagleTemperature = Temperature;
                                break;
                            case e_ControlId.Beagle_Humidity:
                                // Humidity is parsed as a signed 16-bit value; anything outside
                                // that range or not numeric is skipped.
                                if (!short.TryParse(o, out short Humidity)) continue;
                                th.BeagleHumidity = Humidity;
                                break;
                            case e_ControlId.Beagle_Esp32FwVer:
                                if (!ushort.TryParse(o, out ushort ESP32FwUpdate)) continue;
                                th.FwEsp32Version = ESP32FwUpdate;
                                break;
                            case e_ControlId.Beagle_LastCommandId:
                                if (!ushort.TryParse(o, out ushort lstCdId)) continue;
                                th.LastCommandIdParam = lstCdId;
                                break;
                            default:
                                // The unknown control is logged and the loop continues with the
                                // next entry.
                                Logger.E(
                                    "not realized action: " + item.ToString() + " - не относится к параметрам DTD термостата",
                                    null,
                                    "");
                                break;
                        };
                    }
                    ret.Add(b, th);
                }
            }
            return ret;
        }

        /// <summary>
        /// force status for google report_state
        /// </summary>
        /// <param name="agrts"></param>
        /// <param name="devId"></param>
        /// <param name="devNum"></param>
        public static void ForceStatusForGoogleReportState(this ApiGatewayRealTimeStatus agrts, e_DevId devId, byte devNum, ushort onoff)
        {
            // The try covers the whole body, so any failure, including a null status or missing
            // table entries, is only logged and swallowed. The caller gets no signal that nothing
            // was written.
            try
            {
                e_ControlId controlId;
                // Each device type is mapped to the control its parameters converter reads as
                // on/off: GG_OnOff for DTD, OnOff for chrono, and SW_Status for relays, which
                // ToGSReleParameters stores as Status.
                switch (devId)
                {
                    case e_DevId.DTD_THERMO:
                        controlId = e_ControlId.GG_OnOff;
                        break;
                    case e_DevId.GIW01MR_CHRONO:
                        controlId = e_ControlId.OnOff;
                        break;
                    case e_DevId.GS001M_RELE:
                        controlId = e_ControlId.SW_Status;
                        break;
                    default:
                        // Any other device type, such as the gateway controller, throws here and
                        // goes straight to the catch below, so only a log entry results.
                        throw new Exception("Непредусмотренное устройство " + devId.ToString() + ", статус: " + onoff.ToString());
                }
                // Both the device-type and device-number lookups must succeed before the control
                // is set. A lookup that throws lands in the catch. For example, chrono number 3
                // with onoff 1 stores "1" under OnOff, and ToGIWParameters then gives OnOff 1 for
                // number 3.
                agrts.parameters[devId][devNum][controlId]
                     = onoff.ToString();
            }
            catch (Exception ex)
            {
                // The logged message names the device type, number and value, so a skipped write
                // can be traced.
                Logger.E(ex, "Ошибка при принудительном заполнении статус репорт на устройстве "
                         + devId.ToString() + " (" + devNum.ToString()
                         + ") статусом " + onoff.ToString());
            }
        }

        public static void ForceStatusForGoogleReportState(this ApiGatewayRealTimeStatus agrts, e_DevId devId, byte devNum, e_SummerWinterMode sumWint)
        {
            // As in the on/off overload, every failure is caught and logged, and nothing reaches
            // the caller.
            try
            {
                e_ControlId controlId;
                // Only the two thermostat types carry a season control, so relays and any other
                // type end in the throw below.
                switch (devId)
                {
                    case e_DevId.DTD_THERMO:
                        controlId = e_ControlId.GG_SummerWinter;
                        break;
                    case e_DevId.GIW01MR_CHRONO:
                        controlId = e_ControlId.SummerWinter;
                        break;
                    default:
                        throw new Exception("Непредусмотренное устройство " + devId.ToString() + ", сезон: " + sumWint.ToString());
                }
                // The enum is written as the decimal text of its byte value, not its name, so the
                // ushort parse in the converters can read it back. A member with value 1 is stored
                // as "1".
                agrts.parameters[devId][devNum][controlId]
                     = ((byte)sumWint).ToString();
            }
            catch (Exception ex)
            {
                // The logged message names the device type, number and season.
                Logger.E(ex, "Ошибка при принудительном заполнении статус репорт на устройстве "
                         + devId.ToString() + " (" + devNum.ToString()
                         + ") сезоном " + sumWint.ToString());
            }
        }

        public static void ForceStatusForGoogleReportStateFunctioning(this ApiGatewayRealTimeStatus agrts, e_DevId devId, byte devNum, ushort funct)
        {
            // Failures are caught and logged here as well, and no exception escapes.
            try
            {
                e_ControlId controlId;
                // Functioning is mapped to GG_Functioning for DTD and Functioning for chrono; the
                // converters parse both as a ushort.
                switch (devId)
                {
                    case e_DevId.DTD_THERMO:
                        controlId = e_ControlId.GG_Functioning;
                        break;
                    case e_DevId.GIW01MR_CHRONO:
                        controlId = e_ControlId.Functioning;
                        break;
                    default:
                        throw new Exception("Непредусмотренное устройство " + devId.ToString() + ", фактора: " + funct.ToString());
                }
                // The value is stored as decimal text in the parameters table. For example, 2
                // becomes "2" and later parses back to Functioning 2.
                agrts.parameters[devId][devNum][controlId]
                     = funct.ToString();
            }
            catch (Exception ex)
            {
                Logger.E(ex, "Ошибка при принудительном заполнении статус репорт на устройстве "
                         + devId.ToString() + " (" + devNum.ToString()
                         + ") фактором " + funct.ToString());
            }
        }

        public static void ForceStatusForGoogleReportStateSetPoint(this ApiGatewayRealTimeStatus agrts, e_DevId devId, byte devNum, short sp)
        {
            // Failures are caught and logged here too, so the caller cannot tell whether the
            // setpoint was stored.
            try
            {
                e_ControlId controlId;
                // The setpoint goes to the current-setpoint control that the measures converters
                // read: GG_SetPointCurrent for DTD and SetPointCurrent for chrono.
                switch (devId)
                {
                    case e_DevId.DTD_THERMO:
                        controlId = e_ControlId.GG_SetPointCurrent;
                        break;
                    case e_DevId.GIW01MR_CHRONO:
                        controlId = e_ControlId.SetPointCurrent;
                        break;
                    default:
                        throw new Exception("Непредусмотренное устройство " + devId.ToString() + ", фактора: " + sp.ToString());
                }
                // Unlike the other ForceStatus methods, this one writes into the measures table,
                // where ToGIWMeasures and ToDTDMeasures read the text through ValueToShort.
                agrts.measures[devId][devNum][controlId]
                     = sp.ToString();
            }
            catch (Exception ex)
            {
                // The logged message names the device type, number and setpoint value.
                Logger.E(ex, "Ошибка при принудительном заполнении статус репорт на устройстве "
                         + devId.ToString() + " (" + devNum.ToString()
                         + ") фактором " + sp.ToString());
            }
        }


    }
}
