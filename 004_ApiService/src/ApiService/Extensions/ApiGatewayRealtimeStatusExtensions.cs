/*
 * Converts a gateway's realtime status, in which every value is held as a string under a device
 * id, a device number and an e_ApiId key, into typed per-device structures, and writes a few
 * values back into it. Each To… method looks up one device id in either the measures or the
 * parameters map. It walks every device number under that id that has at least one entry and
 * builds one struct per device number by running each key through a switch that parses the string
 * into the matching field. Text that fails to parse leaves the field at its default, base64 blocks
 * fall back to zero-filled arrays of a fixed size, and keys with no case are logged and dropped.
 * The ForceStatus… methods go the other way: they store the decimal text of a new value under the
 * key that the matching To… method later reads, so the next conversion returns the forced value.
 */
using System;
using System.Collections.Generic;
using MITEVEX.Utility.Core;

namespace ApiService.Extensions
{
    /// <summary>
    /// Holds no state of its own; every method works only on the status instance and the arguments
    /// it is given, so calls can run in any order, and a ForceStatus… call is seen by any To…
    /// conversion made after it.
    /// </summary>
    public static class ApiGatewayRealtimeStatusExtensions
    {
        /// <summary>
        /// Builds one ThermoMeasures per device number found under the given device id in the
        /// measures map. Unlike the other converters, the device id is a parameter, so the same key
        /// set (Timestamp, Temperature, SetPointCurrent, Flags) is applied to whatever id the
        /// caller passes.
        /// </summary>
        public static Dictionary<byte, ApiService.Models.DataStructs.ThermoMeasures> ToWTMeasures(this ApiService.Models.ApiGatewayRealTimeStatus agrts, ApiService.Utility.e_DevId dev)
        {
            // The result starts empty and is returned as is when the device id is absent, so
            // callers get an empty dictionary rather than null.
            Dictionary<byte, ApiService.Models.DataStructs.ThermoMeasures> Res = new Dictionary<byte, ApiService.Models.DataStructs.ThermoMeasures>();
            // The null-conditional chain gives null when the status or its measures map is null,
            // and null compared with true is false, so a missing instance, a missing map and a
            // missing device id all take the same empty-result path.
            if (agrts?.measures?.ContainsKey(dev) == true)
                foreach (byte devnum in agrts.measures[dev].Keys)
                    if (agrts.measures[dev].TryGetValue(devnum, out var Params) && Params.Count > 0)
                    {
                        // DeviceID is stored as the byte value of the enum, while DeviceNumber is
                        // the inner map's key, so each struct carries the same pair it was filed
                        // under.
                        ApiService.Models.DataStructs.ThermoMeasures cur =
                 new ApiService.Models.DataStructs.ThermoMeasures
                 {
                     DeviceID = (byte)dev,
                     DeviceNumber = devnum,
                 };
                        // Keys are visited in the map's own order. Each case sets a different
                        // field, so the order in which keys arrive does not change the finished
                        // struct.
                        foreach (ApiService.Utility.e_ApiId key in Params.Keys)
                        {
                            // A null value is skipped before any parsing, so the field for that
                            // key keeps its default and no parser is ever handed null.
                            if (Params[key] == null)
                                continue;
                            // Inside this switch, continue moves the foreach on to the next key. A
                            // failed TryParse therefore skips the assignment and leaves the field
                            // at its default, exactly as a break after no assignment would.
                            switch (key)
                            {
                                case ApiService.Utility.e_ApiId.Timestamp:
                                    // uint.TryParse accepts only whole numbers from 0 to
                                    // 4294967295. For example "123" stores 123, while "-1" or
                                    // "12.5" fail and leave Timestamp at zero.
                                    if (!uint.TryParse(Params[key], out var timestamp))
                                        continue;
                                    cur.Timestamp = timestamp;
                                    break;
                                case ApiService.Utility.e_ApiId.Temperature:
                                    // Temperature text is converted by the ValueToShort helper
                                    // instead of TryParse, so how unparseable text is treated here
                                    // depends on that helper and not on this method.
                                    cur.TempEnv = Params[key].ValueToShort();
                                    break;
                                case ApiService.Utility.e_ApiId.SetPointCurrent:
                                    cur.SetpointCurrent = Params[key].ValueToShort();
                                    break;
                                case ApiService.Utility.e_ApiId.Flags:
                                    // Flags must fit an unsigned 16-bit value. "65535" parses,
                                    // while "65536" or a negative number fails and leaves Flags
                                    // untouched.
                                    if (!ushort.TryParse(Params[key], out var flags))
                                        continue;
                                    cur.Flags = flags;
                                    break;
                                default:
                                    // Keys with no case here are only logged. The struct is still
                                    // added with every field that did parse, so one unknown key
                                    // never drops the whole device.
                                    Logger.E("_logger.LogError : Missing Measures Parser for key : " + key.ToString());
                                    break;
                            }

                        }

                        // Device numbers come from the keys of one map, so each appears once and
                        // Add cannot meet a duplicate in this loop.
                        Res.Add(devnum, cur);
                    }
            return Res;
        }

        /// <summary>
        /// Builds one ThermoParameters per device number under the given device id in the
        /// parameters map. It covers state flags, setpoints, firmware and protocol numbers, the two
        /// weekly schedules and a raw parameter block. The OnOff, SummerWinter and Functioning keys
        /// it reads are the ones the ForceStatus… methods write for the two chrono ids.
        /// </summary>
        public static Dictionary<byte, ApiService.Models.DataStructs.ThermoParameters> ToWTParameters(this ApiService.Models.ApiGatewayRealTimeStatus agrts, ApiService.Utility.e_DevId dev)
        {
            Dictionary<byte, ApiService.Models.DataStructs.ThermoParameters> Res = new Dictionary<byte, ApiService.Models.DataStructs.ThermoParameters>();
            // The same null-safe guard as the measures converter: a null status, a null parameters
            // map or an absent device id all return an empty dictionary.
            if (agrts?.parameters?.ContainsKey(dev) == true)
                foreach (byte devnum in agrts.parameters[dev].Keys)
                    if (agrts.parameters[dev].TryGetValue(devnum, out var Params) && Params.Count > 0)
                    {
                        // Only the two identity fields are set up front. Every other field stays
                        // at its type default unless a key below fills it.
                        ApiService.Models.DataStructs.ThermoParameters cur =
                 new ApiService.Models.DataStructs.ThermoParameters
                 {
                     DeviceID = (byte)dev,
                     DeviceNumber = devnum
                 };
                        // Every field is optional: a struct is built from whichever subset of keys
                        // the map contains.
                        foreach (ApiService.Utility.e_ApiId key in Params.Keys)
                        {
                            // Skipping null values means a null and a missing key look the same in
                            // the result.
                            if (Params[key] == null)
                                continue;

                            switch (key)
                            {
                                case ApiService.Utility.e_ApiId.Timestamp:
                                    // A timestamp that does not parse as uint leaves Timestamp at
                                    // zero; the other keys of the same device are still processed.
                                    if (!uint.TryParse(Params[key], out var timestamp))
                                        continue;
                                    cur.Timestamp = timestamp;
                                    break;
                                case ApiService.Utility.e_ApiId.Timezone:
                                    // The offset is parsed as a signed int, so negative offsets
                                    // such as "-60" are kept, unlike the unsigned fields around
                                    // it.
                                    if (!int.TryParse(Params[key], out var timeZone))
                                        continue;
                                    cur.TimeZoneOffset = timeZone;
                                    break;
                                case ApiService.Utility.e_ApiId.OnOff:
                                    // OnOff is read as ushort; the decimal text that
                                    // ForceStatusForGoogleReportState stores under this key for
                                    // the chrono ids parses back here unchanged.
                                    if (!ushort.TryParse(Params[key], out var onOff))
                                        continue;
                                    cur.OnOff = onOff;
                                    break;
                                case ApiService.Utility.e_ApiId.SummerWinter:
                                    // SummerWinter is read as ushort; the forced value is written
                                    // as the byte value of the mode enum, so it lies in the 0 to
                                    // 255 range and always parses here.
                                    if (!ushort.TryParse(Params[key], out var summerWinter))
                                        continue;
                                    cur.SummerWinter = summerWinter;
                                    break;
                                case ApiService.Utility.e_ApiId.Functioning:
                                    // Functioning is read as ushort;
                                    // ForceStatusForGoogleReportStateFunctioning writes its ushort
                                    // argument under this key for the chrono ids, so any forced
                                    // value round-trips.
                                    if (!ushort.TryParse(Params[key], out var functioning))
                                        continue;
                                    cur.Functioning = functioning;
                                    break;
                                case ApiService.Utility.e_ApiId.SetpointWarmDefrost:
                                    // All setpoints in this method go through ValueToShort rather
                                    // than TryParse, so no continue path exists for them; the
                                    // helper's own result is assigned directly.
                                    cur.SetpointWarmDefrost = Params[key].ValueToShort();
                                    break;
                                case ApiService.Utility.e_ApiId.SetpointManual:
                                    cur.SetpointManual = Params[key].ValueToShort();
                                    break;
                                case ApiService.Utility.e_ApiId.SetpointWarmComfort:
                                    cur.SetpointWarmComfort = Params[key].ValueToShort();
                                    break;
                                case ApiService.Utility.e_ApiId.SetpointWarmEconomy:
                                    // The Economy key fills the field named SetpointWarmRedux; the
                                    // key and field names differ, so a search by one name will not
                                    // find the other.
                                    cur.SetpointWarmRedux = Params[key].ValueToShort();
                                    break;
                                case ApiService.Utility.e_ApiId.SetpointWarmMiddle:
                                    cur.SetpointWarmMiddle = Params[key].ValueToShort();
                                    break;
                                case ApiService.Utility.e_ApiId.SetpointCoolComfort:
                                    cur.SetpointCoolComfort = Params[key].ValueToShort();
                                    break;
                                case ApiService.Utility.e_ApiId.SetpointCoolEconomy:
                                    // Same naming split for cooling: the CoolEconomy key fills
                                    // SetpointCoolRedux.
                                    cur.SetpointCoolRedux = Params[key].ValueToShort();
                                    break;
                                case ApiService.Utility.e_ApiId.SetpointCoolMiddle:
                                    cur.SetpointCoolMiddle = Params[key].ValueToShort();
                                    break;
                                case ApiService.Utility.e_ApiId.Esp32FwUpdate:
                                    // The Esp32FwUpdate key fills FwEsp32Version as an unsigned
                                    // 16-bit number; text outside 0 to 65535 leaves the field at
                                    // zero.
                                    if (!ushort.TryParse(Params[key], out var fwEsp32))
                                        continue;
                                    cur.FwEsp32Version = fwEsp32;
                                    break;
                                case ApiService.Utility.e_ApiId.Language:
                                    if (!ushort.TryParse(Params[key], out var language))
                                        continue;
                                    cur.Language = language;
                                    break;
                                case ApiService.Utility.e_ApiId.ThermoFwUpdate:
                                    // The ThermoFwUpdate key fills FwThermVersion, parsed the same
                                    // way as the ESP32 version.
                                    if (!ushort.TryParse(Params[key], out var fw))
                                        continue;
                                    cur.FwThermVersion = fw;
                                    break;
                                case ApiService.Utility.e_ApiId.ThermoFwType:
                                    if (!ushort.TryParse(Params[key], out var fwtype))
                                        continue;
                                    // The ThermoFwType key fills the field FwThermTypeTBD.
                                    cur.FwThermTypeTBD = fwtype;
                                    break;
                                case ApiService.Utility.e_ApiId.ProtocolVerion:
                                    // ProtocolVerion is the key's own spelling in e_ApiId; the
                                    // value fills Version.
                                    if (!ushort.TryParse(Params[key], out var version))
                                        continue;
                                    cur.Version = version;
                                    break;
                                case ApiService.Utility.e_ApiId.LastCommandId:
                                    // LastCommandId fills LastCommandIdParam; a value that does
                                    // not parse leaves it at zero.
                                    if (!ushort.TryParse(Params[key], out var lstCmdId))
                                        continue;
                                    cur.LastCommandIdParam = lstCmdId;
                                    break;
                                case ApiService.Utility.e_ApiId.ScheduleSummer:
                                    // The array is created before decoding so that, when decoding
                                    // throws, this zero-filled 168-byte array is what remains and
                                    // gets stored.
                                    byte[] scheduleSummer = new byte[168]; //24/7 -> 7*24 = 168
                                    try
                                    {
                                        // FromBase64String throws on text that is not valid
                                        // base64; the bare catch below absorbs that and any other
                                        // exception, so a bad schedule never stops the rest of the
                                        // conversion.
                                        scheduleSummer = Convert.FromBase64String(Params[key]);
                                    }
                                    catch 
                                    {
                                        //leave empty default conf
                                    }
                                    finally
                                    {
                                        // The finally block runs both after a successful decode
                                        // and after a caught exception. Only a decode that
                                        // succeeds with the wrong size reaches the branch, because
                                        // the failure path still holds the preallocated 168-byte
                                        // array.
                                        if (scheduleSummer == null || scheduleSummer.Length != 168)
                                        {
                                            // The warning logs only the decoded length. For
                                            // example, text decoding to 84 bytes logs "C:84" and
                                            // is then replaced by 168 zero bytes.
                                            Logger.W("C:" + (scheduleSummer?.Length).ToString());
                                            // Replacing the array guarantees that
                                            // ScheduleWeekSummer is always exactly 168 bytes
                                            // whenever this key is present and non-null.
                                            scheduleSummer = new byte[168];
                                        }
                                    }
                                    // When the key is absent or null, this assignment never runs
                                    // and the field keeps whatever default the struct gives it,
                                    // which may differ from a zero-filled array.
                                    cur.ScheduleWeekSummer = scheduleSummer;
                                    break;
                                case ApiService.Utility.e_ApiId.ScheduleWinter:
                                    // The winter schedule follows the same steps as the summer
                                    // one: preallocate 168 zero bytes, try to decode, then force
                                    // the size in finally.
                                    byte[] scheduleWinter = new byte[168]; //24/7 -> 7*24 = 168
                                    try
                                    {
                                        scheduleWinter = Convert.FromBase64String(Params[key]);
                                    }
                                    catch 
                                    {
                                        //leave empty default conf
                                    }
                                    finally
                                    {
                                        // Wrong-sized decodes are logged with the same "C:" prefix
                                        // as the summer schedule, so the log line alone does not
                                        // say which of the two schedules it came from.
                                        if (scheduleWinter == null || scheduleWinter.Length != 168)
                                        {
                                            Logger.W("C:" + (scheduleWinter?.Length).ToString());
                                            scheduleWinter = new byte[168];
                                        }
                                    }

                                    // After the size check the winter array is always 168 bytes,
                                    // matching the summer one.
                                    cur.ScheduleWeekWinter = scheduleWinter;
                                    break;
                                case ApiService.Utility.e_ApiId.Boost:
                                    // The boost value is read as an unsigned 16-bit count into
                                    // BoostCountdownMinutes; "-5" or "70000" leave it at zero.
                                    if (!ushort.TryParse(Params[key], out var boostCdTimer))
                                        continue;
                                    cur.BoostCountdownMinutes = boostCdTimer;
                                    break;
                                case ApiService.Utility.e_ApiId.ViewParams:
                                    // ViewParams is a plain ushort copy, with the usual skip on
                                    // unparseable text.
                                    if (!ushort.TryParse(Params[key], out var viewParams))
                                        continue;
                                    cur.ViewParams = viewParams;
                                    break;
                                case ApiService.Utility.e_ApiId.ThermoParams:
                                    // A 16-byte zero array is preallocated so that a failed decode
                                    // still leaves a 16-byte block to store.
                                    byte[] thermoParams = new byte[16]; //Do tema params are always 16 bytes
                                    try
                                    {
                                        // A decode that throws is swallowed by the bare catch;
                                        // there is no finally block here, so the stored array is
                                        // the decoded result or, on failure, the 16 zero bytes.
                                        thermoParams = Convert.FromBase64String(Params[key]);
                                    }
                                    catch
                                    {
                                        //leave empty default conf
                                    }
                                    // ThermostatParams is only assigned when the key is present
                                    // and non-null; otherwise the field keeps its default.
                                    cur.ThermostatParams = thermoParams;
                                    break;
                                default:
                                    // Unknown keys are logged with a "Parameters" label so they
                                    // can be told apart from the measures converter's messages.
                                    Logger.E("_logger.LogError : Missing Parameters Parser for key : " + key.ToString());
                                    break;
                            }
                        }
                        // Each device number that had at least one key gets exactly one entry,
                        // keyed by that number.
                        Res.Add(devnum, cur);
                    }
            return Res;
        }

        /// <summary>
        /// Builds SwitchMainParameters for every device number under the fixed GS001M_SWITCH id in
        /// the parameters map. It reads only the timestamp, time zone, device parameters, ESP32
        /// firmware version and last command id; status and schedule keys are logged and ignored.
        /// </summary>
        public static Dictionary<byte, ApiService.Models.DataStructs.SwitchMainParameters> ToGSMainParameters(this ApiService.Models.ApiGatewayRealTimeStatus agrts)
        {
            Dictionary<byte, ApiService.Models.DataStructs.SwitchMainParameters> Res = new Dictionary<byte, ApiService.Models.DataStructs.SwitchMainParameters>();
            // The device id is fixed, so this converter ignores anything filed under other ids,
            // including GS001M_RELE, which has its own converter.
            if (agrts?.parameters?.ContainsKey(ApiService.Utility.e_DevId.GS001M_SWITCH) == true)
                foreach (byte devnum in agrts.parameters[ApiService.Utility.e_DevId.GS001M_SWITCH].Keys)
                    if (agrts.parameters[ApiService.Utility.e_DevId.GS001M_SWITCH].TryGetValue(devnum, out var Params) && Params.Count > 0)
                    {
                        // Here DeviceID is assigned the enum itself rather than its byte value, so
                        // this struct's DeviceID field takes the enum type, unlike the thermostat
                        // structs.
                        ApiService.Models.DataStructs.SwitchMainParameters cur =
                 new ApiService.Models.DataStructs.SwitchMainParameters
                 {
                     DeviceID = ApiService.Utility.e_DevId.GS001M_SWITCH,
                     DeviceNumber = devnum
                 };
                        foreach (ApiService.Utility.e_ApiId key in Params.Keys)
                        {
                            if (Params[key] == null)
                                continue;

                            switch (key)
                            {
                                case ApiService.Utility.e_ApiId.Timestamp:
                                    if (!uint.TryParse(Params[key], out var timestamp))
                                        continue;
                                    cur.Timestamp = timestamp;
                                    break;
                                case ApiService.Utility.e_ApiId.SW_Timezone:
                                    // The switch uses its own SW_Timezone key rather than the
                                    // thermostat Timezone key; a thermostat key arriving here
                                    // falls to the default case.
                                    if (!int.TryParse(Params[key], out var timeZone))
                                        continue;
                                    cur.TimeZoneOffset = timeZone;
                                    break;
                                case ApiService.Utility.e_ApiId.SW_DeviceParams:
                                    // SW_DeviceParams is parsed as a full 32-bit unsigned value
                                    // here, so "70000" is accepted; the relay converter parses the
                                    // same key as ushort and would reject it.
                                    if (!uint.TryParse(Params[key], out var par))
                                        continue;
                                    cur.DeviceParams = par;
                                    break;
                                case ApiService.Utility.e_ApiId.SW_Esp32FwVer:
                                    if (!ushort.TryParse(Params[key], out var esp32))
                                        continue;
                                    cur.FwEsp32Version = esp32;
                                    break;
                                case ApiService.Utility.e_ApiId.SW_LastCommandId:
                                    // The last command id is stored only when it parses as ushort.
                                    if (!ushort.TryParse(Params[key], out var cmdId))
                                        continue;
                                    cur.LastCommandIdParam = cmdId;
                                    break;
                                case ApiService.Utility.e_ApiId.SW_Status:
                                // SW_Status and SW_Schedule are grouped with default on purpose:
                                // for this device id they are logged as having no parser and their
                                // values are dropped, while ToGSReleParameters does parse both
                                // keys for GS001M_RELE.
                                case ApiService.Utility.e_ApiId.SW_Schedule:
                                default:
                                    Logger.E("_logger.LogError : Missing Switch Parser for key : " + key.ToString() + " zero di default");
                                    break;
                            }
                        }
                        // The entry is added even when every key fell through to the log, as long
                        // as the map was non-empty.
                        Res.Add(devnum, cur);
                    }
            return Res;
        }

        /// <summary>
        /// Builds SwitchReleParameters for every device number under the fixed GS001M_RELE id. It
        /// reads a timestamp, a status word, a parameter word and an 84-byte schedule; SW_Status is
        /// the key that ForceStatusForGoogleReportState writes for this id.
        /// </summary>
        public static Dictionary<byte, ApiService.Models.DataStructs.SwitchReleParameters> ToGSReleParameters(this ApiService.Models.ApiGatewayRealTimeStatus agrts)
        {
            Dictionary<byte, ApiService.Models.DataStructs.SwitchReleParameters> Res = new Dictionary<byte, ApiService.Models.DataStructs.SwitchReleParameters>();
            // A null status, a null parameters map or a missing relay id yields an empty
            // dictionary.
            if (agrts?.parameters?.ContainsKey(ApiService.Utility.e_DevId.GS001M_RELE) == true)
                foreach (byte devnum in agrts.parameters[ApiService.Utility.e_DevId.GS001M_RELE].Keys)
                    if (agrts.parameters[ApiService.Utility.e_DevId.GS001M_RELE].TryGetValue(devnum, out var Params) && Params.Count > 0)
                    {
                        ApiService.Models.DataStructs.SwitchReleParameters cur =
                 new ApiService.Models.DataStructs.SwitchReleParameters
                 {
                     DeviceID = ApiService.Utility.e_DevId.GS001M_RELE,
                     DeviceNumber = devnum
                 };
                        foreach (ApiService.Utility.e_ApiId key in Params.Keys)
                        {
                            if (Params[key] == null)
                                continue;

                            switch (key)
                            {
                                case ApiService.Utility.e_ApiId.Timestamp:
                                    if (!uint.TryParse(Params[key], out var timestamp))
                                        continue;
                                    cur.Timestamp = timestamp;
                                    break;
                                case ApiService.Utility.e_ApiId.SW_Status:
                                    // Status is parsed as ushort, so the decimal text forced by
                                    // ForceStatusForGoogleReportState for this id always parses
                                    // back.
                                    if (!ushort.TryParse(Params[key], out var status))
                                        continue;
                                    cur.Status = status;
                                    break;
                                case ApiService.Utility.e_ApiId.SW_DeviceParams:
                                    // Parameters is 16 bits here, against 32 bits for the same key
                                    // in the main-switch converter; a value above 65535 is skipped
                                    // and leaves Parameters at zero.
                                    if (!ushort.TryParse(Params[key], out var par))
                                        continue;
                                    cur.Parameters = par;
                                    break;
                                case ApiService.Utility.e_ApiId.SW_Schedule:
                                    // The relay schedule is 84 bytes, and the preallocated zero
                                    // array is what is kept when decoding throws.
                                    byte[] schedule = new byte[84];
                                    try
                                    {
                                        schedule = Convert.FromBase64String(Params[key]);
                                    }
                                    catch
                                    {
                                        //leave empty default conf
                                    }
                                    finally
                                    {
                                        // As with the thermostat schedules, only a successful
                                        // decode of the wrong size reaches this branch; decode
                                        // failures already hold the 84-byte default.
                                        if (schedule == null || schedule.Length != 84)
                                        {
                                            // The "S:" prefix and the decoded length identify a
                                            // wrong-sized relay schedule; for example, a 168-byte
                                            // block logs "S:168" and is replaced.
                                            Logger.W("S:" + (schedule?.Length).ToString());
                                            schedule = new byte[84];
                                        }
                                    }
                                    // Schedule is always 84 bytes once this key has been seen with
                                    // a non-null value.
                                    cur.Schedule = schedule;
                                    break;
                                default:
                                    Logger.E("_logger.LogError : Missing Switch Parser for key : " + key.ToString() + " zero di default");
                                    break;
                            }
                        }
                        Res.Add(devnum, cur);
                    }
            return Res;
        }


        /// <summary>
        /// Builds GGGatewayParameters for every device number under GG0315_CONTROLLER in the
        /// parameters map. It reads a timestamp, time zone, several firmware versions, the
        /// active-DTD word, a version and the last command id, each under its own GG_G key.
        /// </summary>
        public static Dictionary<byte, ApiService.Models.DataStructs.GGGatewayParameters> ToGGParameters(this ApiService.Models.ApiGatewayRealTimeStatus agrts)
        {
            Dictionary<byte, ApiService.Models.DataStructs.GGGatewayParameters> Res = new Dictionary<byte, ApiService.Models.DataStructs.GGGatewayParameters>();
            // Only the controller id is read; DTD thermostats under the same gateway are converted
            // by ToDTDMeasures and ToDTDParameters.
            if (agrts?.parameters?.ContainsKey(ApiService.Utility.e_DevId.GG0315_CONTROLLER) == true)
                foreach (byte devnum in agrts.parameters[ApiService.Utility.e_DevId.GG0315_CONTROLLER].Keys)
                    if (agrts.parameters[ApiService.Utility.e_DevId.GG0315_CONTROLLER].TryGetValue(devnum, out var Params) && Params.Count > 0)
                    {
                        ApiService.Models.DataStructs.GGGatewayParameters cur =
                 new ApiService.Models.DataStructs.GGGatewayParameters
                 {
                     DeviceID = ApiService.Utility.e_DevId.GG0315_CONTROLLER,
                     DeviceNumber = devnum
                 };
                        foreach (ApiService.Utility.e_ApiId key in Params.Keys)
                        {
                            if (Params[key] == null)
                                continue;

                            switch (key)
                            {
                                case ApiService.Utility.e_ApiId.Timestamp:
                                    if (!uint.TryParse(Params[key], out var timestamp))
                                        continue;
                                    cur.Timestamp = timestamp;
                                    break;
                                case ApiService.Utility.e_ApiId.GG_GTimezone:
                                    // The offset is a signed int, so negative values are kept.
                                    if (!int.TryParse(Params[key], out var timeZone))
                                        continue;
                                    cur.TimeZoneOffset = timeZone;
                                    break;
                                case ApiService.Utility.e_ApiId.GG_G_Esp32_FwVer:
                                    if (!ushort.TryParse(Params[key], out var fwEsp32))
                                        continue;
                                    cur.FwEsp32Version = fwEsp32;
                                    break;
                                case ApiService.Utility.e_ApiId.GG_G_GG_FwVer:
                                    if (!ushort.TryParse(Params[key], out var fwGateway))
                                        continue;
                                    cur.FwGGVersion = fwGateway;
                                    break;
                                // Each firmware version (ESP32, GG, DTD, DRR) is parsed
                                // independently, so one bad value leaves only its own field at
                                // zero.
                                case ApiService.Utility.e_ApiId.GG_G_DTD_FwVer:
                                    if (!ushort.TryParse(Params[key], out var fwDTD))
                                        continue;
                                    cur.FwDTDVersion = fwDTD;
                                    break;
                                case ApiService.Utility.e_ApiId.GG_G_DRR_FwVer:
                                    if (!ushort.TryParse(Params[key], out var fwDRR))
                                        continue;
                                    cur.FwDRRVersion = fwDRR;
                                    break;
                                case ApiService.Utility.e_ApiId.GG_GActiveDTDs:
                                    // ActiveDTDs is parsed as a 64-bit unsigned value, the widest
                                    // type in this file, so any whole number from 0 to
                                    // 18446744073709551615 is accepted.
                                    if (!ulong.TryParse(Params[key], out var dtdActive))
                                        continue;
                                    cur.ActiveDTDs = dtdActive;
                                    break;
                                case ApiService.Utility.e_ApiId.GG_GVersionStruct:
                                    // The GG_GVersionStruct key fills Version.
                                    if (!ushort.TryParse(Params[key], out var fw))
                                        continue;
                                    cur.Version = fw;
                                    break;
                                case ApiService.Utility.e_ApiId.GG_GLastCommandId:
                                    if (!ushort.TryParse(Params[key], out var cmdId))
                                        continue;
                                    cur.LastCommandIdParam = cmdId;
                                    break;
                                default:
                                    // Keys without a case are logged and dropped; the rest of the
                                    // device's keys still fill the struct.
                                    Logger.E("_logger.LogError : Missing Gateway Parser for key : " + key.ToString() + " zero di default");
                                    break;
                            }
                        }
                        Res.Add(devnum, cur);
                    }
            return Res;
        }

        /// <summary>
        /// Builds GGDTDMeasures for every device number under DTD_THERMO in the measures map. It
        /// reads timestamp, setpoint, temperature, flags, the RSSI/LQI value and the proportional
        /// output; the GG_SetPointCurrent key it reads is the one
        /// ForceStatusForGoogleReportStateSetPoint writes for this id.
        /// </summary>
        public static Dictionary<byte, ApiService.Models.DataStructs.GGDTDMeasures> ToDTDMeasures(this ApiService.Models.ApiGatewayRealTimeStatus agrts)
        {
            Dictionary<byte, ApiService.Models.DataStructs.GGDTDMeasures> Res = new Dictionary<byte, ApiService.Models.DataStructs.GGDTDMeasures>();
            // A missing status, measures map or DTD entry gives an empty dictionary.
            if (agrts?.measures?.ContainsKey(ApiService.Utility.e_DevId.DTD_THERMO) == true)
                foreach (byte devnum in agrts.measures[ApiService.Utility.e_DevId.DTD_THERMO].Keys)
                    if (agrts.measures[ApiService.Utility.e_DevId.DTD_THERMO].TryGetValue(devnum, out var Params) && Params.Count > 0)
                    {
                        // DeviceID is stored as the byte value of DTD_THERMO, as in the other
                        // measure structs.
                        ApiService.Models.DataStructs.GGDTDMeasures cur =
                 new ApiService.Models.DataStructs.GGDTDMeasures
                 {
                     DeviceID = (byte)ApiService.Utility.e_DevId.DTD_THERMO,
                     DeviceNumber = devnum
                 };
                        foreach (ApiService.Utility.e_ApiId key in Params.Keys)
                        {
                            if (Params[key] == null)
                                continue;

                            switch (key)
                            {
                                case ApiService.Utility.e_ApiId.Timestamp:
                                    if (!uint.TryParse(Params[key], out var timestamp))
                                        continue;
                                    cur.Timestamp = timestamp;
                                    break;
                                case ApiService.Utility.e_ApiId.GG_SetPointCurrent:
                                    // The setpoint goes through ValueToShort, as in the thermostat
                                    // measures, so a setpoint forced as the decimal text of a
                                    // short is read by the same helper.
                                    cur.SetpointCurrent = Params[key].ValueToShort();
                                    break;
                                case ApiService.Utility.e_ApiId.GG_Temperature:
                                    // The temperature is also converted by ValueToShort rather
                                    // than TryParse.
                                    cur.TempEnv = Params[key].ValueToShort();
                                    break;
                                case ApiService.Utility.e_ApiId.GG_Flags:
                                    if (!ushort.TryParse(Params[key], out var flags))
                                        continue;
                                    cur.Flags = flags;
                                    break;
                                case ApiService.Utility.e_ApiId.GG_RSSI_LQI:
                                    // The RSSI/LQI value is parsed as a signed 16-bit number, so
                                    // negative readings such as "-70" are kept; text outside
                                    // -32768 to 32767 leaves RSSIodLQI at zero.
                                    if (!short.TryParse(Params[key], out var rssiLqi))
                                        continue;
                                    cur.RSSIodLQI = rssiLqi;
                                    break;
                                case ApiService.Utility.e_ApiId.GG_OutProporzionale:
                                    // The proportional output is unsigned 16-bit; a negative or
                                    // fractional value is skipped.
                                    if (!ushort.TryParse(Params[key], out var proporzionale))
                                        continue;
                                    cur.OutProporzionale = proporzionale;
                                    break;
                                default:
                                    // The log text for unknown keys names DTD measures so it can
                                    // be told apart from the DTD parameters converter.
                                    Logger.E("_logger.LogError : Missing DTD Measures Parser for key : " + key.ToString() + " zero di default");
                                    break;
                            }
                        }
                        Res.Add(devnum, cur);
                    }
            return Res;
        }

        /// <summary>
        /// Builds GGDTDParameters for every device number under DTD_THERMO in the parameters map.
        /// It mirrors ToWTParameters with GG_-prefixed keys: state flags, setpoints, two 168-byte
        /// schedules, boost, transmit interval, a 32-bit parameter word, firmware and last command
        /// id. Its GG_OnOff, GG_SummerWinter and GG_Functioning keys are the ones the ForceStatus…
        /// methods write for DTD_THERMO.
        /// </summary>
        public static Dictionary<byte, ApiService.Models.DataStructs.GGDTDParameters> ToDTDParameters(this ApiService.Models.ApiGatewayRealTimeStatus agrts)
        {
            Dictionary<byte, ApiService.Models.DataStructs.GGDTDParameters> Res = new Dictionary<byte, ApiService.Models.DataStructs.GGDTDParameters>();
            // Same null-safe guard: any missing level returns an empty dictionary.
            if (agrts?.parameters?.ContainsKey(ApiService.Utility.e_DevId.DTD_THERMO) == true)
                foreach (byte devnum in agrts.parameters[ApiService.Utility.e_DevId.DTD_THERMO].Keys)
                    if (agrts.parameters[ApiService.Utility.e_DevId.DTD_THERMO].TryGetValue(devnum, out var Params) && Params.Count > 0)
                    {
                        ApiService.Models.DataStructs.GGDTDParameters cur =
                 new ApiService.Models.DataStructs.GGDTDParameters
                 {
                     DeviceID = (byte)ApiService.Utility.e_DevId.DTD_THERMO,
                     DeviceNumber = devnum
                 };
                        foreach (ApiService.Utility.e_ApiId key in Params.Keys)
                        {
                            if (Params[key] == null)
                                continue;

                            switch (key)
                            {
                                case ApiService.Utility.e_ApiId.Timestamp:
                                    if (!uint.TryParse(Params[key], out var timestamp))
                                        continue;
                                    cur.Timestamp = timestamp;
                                    break;
                                case ApiService.Utility.e_ApiId.GG_OnOff:
                                    // GG_OnOff is read as ushort, so a value forced by
                                    // ForceStatusForGoogleReportState for DTD_THERMO parses back.
                                    if (!ushort.TryParse(Params[key], out var onOff))
                                        continue;
                                    cur.OnOff = onOff;
                                    break;
                                case ApiService.Utility.e_ApiId.GG_Functioning:
                                    if (!ushort.TryParse(Params[key], out var functioning))
                                        continue;
                                    cur.Functioning = functioning;
                                    break;
                                case ApiService.Utility.e_ApiId.GG_SummerWinter:
                                    if (!ushort.TryParse(Params[key], out var summerWinter))
                                        continue;
                                    cur.SummerWinter = summerWinter;
                                    break;
                                case ApiService.Utility.e_ApiId.GG_SetpointWarmDefrost:
                                    // Every DTD setpoint is converted by ValueToShort, with no
                                    // skip path of its own.
                                    cur.SetpointWarmDefrost = Params[key].ValueToShort();
                                    break;
                                case ApiService.Utility.e_ApiId.GG_SetpointWarmComfort:
                                    cur.SetpointWarmComfort = Params[key].ValueToShort();
                                    break;
                                case ApiService.Utility.e_ApiId.GG_SetpointWarmEconomy:
                                    // The GG Economy setpoints fill the Redux fields, matching the
                                    // naming split in ToWTParameters.
                                    cur.SetpointWarmRedux = Params[key].ValueToShort();
                                    break;
                                case ApiService.Utility.e_ApiId.GG_SetpointWarmManual:
                                    // Unlike ToWTParameters, which has one SetpointManual, DTD
                                    // parameters keep separate warm and cool manual setpoints.
                                    cur.SetpointWarmManual = Params[key].ValueToShort();
                                    break;
                                case ApiService.Utility.e_ApiId.GG_SetpointCoolComfort:
                                    cur.SetpointCoolComfort = Params[key].ValueToShort();
                                    break;
                                case ApiService.Utility.e_ApiId.GG_SetpointCoolEconomy:
                                    cur.SetpointCoolRedux = Params[key].ValueToShort();
                                    break;
                                case ApiService.Utility.e_ApiId.GG_SetpointCoolManual:
                                    cur.SetpointCoolManual = Params[key].ValueToShort();
                                    break;
                                case ApiService.Utility.e_ApiId.GG_ScheduleSummer:
                                    // The summer schedule is preallocated as 168 zero bytes so a
                                    // failed decode still stores a full-size block.
                                    byte[] scheduleSummer = new byte[168]; //24/7 -> 7*24 = 168
                                    try
                                    {
                                        scheduleSummer = Convert.FromBase64String(Params[key]);
                                    }
                                    catch 
                                    {
                                        //leave empty default conf
                                    }
                                    finally
                                    {
                                        // A decode that succeeds with any size other than 168 is
                                        // logged and replaced; failures skip this branch because
                                        // the preallocated array is already the right size.
                                        if (scheduleSummer == null || scheduleSummer.Length != 168)
                                        {
                                            Logger.W("C:" + (scheduleSummer?.Length).ToString());
                                            scheduleSummer = new byte[168];
                                        }
                                    }
                                    cur.ScheduleWeekSummer = scheduleSummer;
                                    break;
                                case ApiService.Utility.e_ApiId.GG_ScheduleWinter:
                                    byte[] scheduleWinter = new byte[168]; //24/7 -> 7*24 = 168
                                    try
                                    {
                                        scheduleWinter = Convert.FromBase64String(Params[key]);
                                    }
                                    catch 
                                    {
                                        //leave empty default conf
                                    }
                                    finally
                                    {
                                        if (scheduleWinter == null || scheduleWinter.Length != 168)
                                        {
                                            Logger.W("C:" + (scheduleWinter?.Length).ToString());
                                            scheduleWinter = new byte[168];
                                        }
                                    }

                                    // After the size check the winter schedule is always 168 bytes
                                    // whenever the key was present and non-null.
                                    cur.ScheduleWeekWinter = scheduleWinter;
                                    break;
                                case ApiService.Utility.e_ApiId.GG_Boost:
                                    if (!ushort.TryParse(Params[key], out var boostCdTimer))
                                        continue;
                                    cur.BoostCountdownMinutes = boostCdTimer;
                                    break;
                                case ApiService.Utility.e_ApiId.GG_TxInterval:
                                    // The transmit interval is parsed as ushort into TxInterval.
                                    if (!ushort.TryParse(Params[key], out var txInterval))
                                        continue;
                                    cur.TxInterval = txInterval;
                                    break;
                                case ApiService.Utility.e_ApiId.GG_Params:
                                    // Here the parameter block is a 32-bit number rather than
                                    // base64 bytes as in ToWTParameters, so this field has no
                                    // decoding or size check.
                                    if (!uint.TryParse(Params[key], out var thermParams))
                                        continue;
                                    cur.ThermostatParams = thermParams;
                                    break;
                                case ApiService.Utility.e_ApiId.GG_FwVer:
                                    if (!ushort.TryParse(Params[key], out var fw))
                                        continue;
                                    // The GG_FwVer key fills FwThermVersion.
                                    cur.FwThermVersion = fw;
                                    break;
                                case ApiService.Utility.e_ApiId.GG_LastCommandId:
                                    if (!ushort.TryParse(Params[key], out var cmdId))
                                        continue;
                                    cur.LastCommandIdParam = cmdId;
                                    break;
                                default:
                                    // Unknown keys are logged with a DTD Parameters label; the
                                    // text is appended with no space before "zero".
                                    Logger.E("_logger.LogError : Missing DTD Parameters Parser for key : " + key.ToString() + "zero di default");
                                    break;
                            }
                        }
                        Res.Add(devnum, cur);
                    }
            return Res;
        }

        /// <summary>
        /// Builds BeagleParameters for every device number under BEAGLE001S_LOGGER in the
        /// parameters map. It reads timestamp, time zone, one-byte status and relay values, two
        /// 6-byte MAC blocks, temperature, humidity, firmware and last command id.
        /// </summary>
        public static Dictionary<byte, ApiService.Models.DataStructs.BeagleParameters> ToBeagleParameters(this ApiService.Models.ApiGatewayRealTimeStatus agrts)
        {
            Dictionary<byte, ApiService.Models.DataStructs.BeagleParameters> Res = new Dictionary<byte, ApiService.Models.DataStructs.BeagleParameters>();
            // A null status, a null parameters map or a missing logger id gives an empty
            // dictionary.
            if (agrts?.parameters?.ContainsKey(ApiService.Utility.e_DevId.BEAGLE001S_LOGGER) == true)
                foreach (byte devnum in agrts.parameters[ApiService.Utility.e_DevId.BEAGLE001S_LOGGER].Keys)
                    if (agrts.parameters[ApiService.Utility.e_DevId.BEAGLE001S_LOGGER].TryGetValue(devnum, out var Params) && Params.Count > 0)
                    {
                        ApiService.Models.DataStructs.BeagleParameters cur =
                 new ApiService.Models.DataStructs.BeagleParameters
                 {
                     DeviceID = (byte)ApiService.Utility.e_DevId.BEAGLE001S_LOGGER,
                     DeviceNumber = devnum
                 };
                        foreach (ApiService.Utility.e_ApiId key in Params.Keys)
                        {
                            if (Params[key] == null)
                                continue;

                            switch (key)
                            {
                                case ApiService.Utility.e_ApiId.Timestamp:
                                    if (!uint.TryParse(Params[key], out var timestamp))
                                        continue;
                                    cur.Timestamp = timestamp;
                                    break;
                                case ApiService.Utility.e_ApiId.Beagle_Timezone:
                                    if (!int.TryParse(Params[key], out var timeZone))
                                        continue;
                                    cur.TimeZoneOffset = timeZone;
                                    break;
                                case ApiService.Utility.e_ApiId.Beagle_Status:
                                    // The status values are parsed as byte, so only 0 to 255 is
                                    // accepted; for example "300" leaves BeagleStatus at zero.
                                    if (!byte.TryParse(Params[key], out var lastState))
                                        continue;
                                    cur.BeagleStatus = lastState;
                                    break;
                                case ApiService.Utility.e_ApiId.Beagle_Alarm:
                                    if (!byte.TryParse(Params[key], out var alarmState))
                                        continue;
                                    cur.BeagleAlarm = alarmState;
                                    break;
                                case ApiService.Utility.e_ApiId.Beagle_ReleActive:
                                    // The relay values use the same byte range check as the status
                                    // and alarm values.
                                    if (!byte.TryParse(Params[key], out var releActiveState))
                                        continue;
                                    cur.ReleActive = releActiveState;
                                    break;
                                case ApiService.Utility.e_ApiId.Beagle_ReleStatus:
                                    if (!byte.TryParse(Params[key], out var releState))
                                        continue;
                                    cur.ReleStatus = releState;
                                    break;
                                case ApiService.Utility.e_ApiId.Beagle_Gs1MacAdd:
                                    // A 6-byte zero array is the fallback when the MAC text cannot
                                    // be decoded.
                                    byte[] gs1Mac = new byte[6]; //Mac is a 6 byte sequence
                                    try
                                    {
                                        // A decode that throws is absorbed by the bare catch,
                                        // leaving the 6 zero bytes in place.
                                        gs1Mac = Convert.FromBase64String(Params[key]);
                                    }
                                    catch 
                                    {
                                        //leave empty default conf
                                    }
                                    finally
                                    {
                                        // A successful decode of any other size is replaced with 6
                                        // zero bytes, so Gs1MacAddress is always 6 bytes once set.
                                        if (gs1Mac == null || gs1Mac.Length != 6)
                                        {
                                            // The "G:" prefix is shared by both MAC blocks, so the
                                            // warning gives the wrong length but not which of the
                                            // two blocks it belongs to.
                                            Logger.W("G:" + (gs1Mac?.Length).ToString());
                                            gs1Mac = new byte[6];
                                        }
                                    }
                                    cur.Gs1MacAddress = gs1Mac;
                                    break;
                                case ApiService.Utility.e_ApiId.Beagle_Gs2MacAdd:
                                    byte[] gs2Mac = new byte[6]; //Mac is a 6 byte sequence
                                    try
                                    {
                                        // The second MAC block is decoded and checked exactly like
                                        // the first.
                                        gs2Mac = Convert.FromBase64String(Params[key]);
                                    }
                                    catch 
                                    {
                                        //leave empty default conf
                                    }
                                    finally
                                    {
                                        if (gs2Mac == null || gs2Mac.Length != 6)
                                        {
                                            Logger.W("G:" + (gs2Mac?.Length).ToString());
                                            gs2Mac = new byte[6];
                                        }
                                    }
                                    // Gs2MacAddress is always 6 bytes whenever the key was present
                                    // and non-null.
                                    cur.Gs2MacAddress = gs2Mac;
                                    break;
                                case ApiService.Utility.e_ApiId.Beagle_Temperature:
                                    // Temperature is read with short.TryParse here rather than
                                    // ValueToShort, so text that is not a whole 16-bit number,
                                    // such as "21.5", leaves BeagleTemperature at zero.
                                    if (!short.TryParse(Params[key], out var temperature))
                                        continue;
                                    cur.BeagleTemperature = temperature;
                                    break;
                                case ApiService.Utility.e_ApiId.Beagle_Humidity:
                                    // Humidity is parsed the same way as a signed 16-bit whole
                                    // number.
                                    if (!short.TryParse(Params[key], out var humidity))
                                        continue;
                                    cur.BeagleHumidity = humidity;
                                    break;
                                case ApiService.Utility.e_ApiId.Beagle_Esp32FwVer:
                                    if (!ushort.TryParse(Params[key], out var esp32))
                                        continue;
                                    cur.FwEsp32Version = esp32;
                                    break;
                                case ApiService.Utility.e_ApiId.Beagle_LastCommandId:
                                    if (!ushort.TryParse(Params[key], out var cmdId))
                                        continue;
                                    cur.LastCommandIdParam = cmdId;
                                    break;
                                default:
                                    // Keys without a case are logged with a Beagle label and
                                    // dropped.
                                    Logger.E("_logger.LogError : Missing Beagle Parser for key : " + key.ToString() + "zero di default");
                                    break;
                            }
                        }
                        Res.Add(devnum, cur);
                    }
            return Res;
        }

        /// <summary>
        /// Builds GFWMeasures for every device number under GFW01XZ in the measures map. It reads
        /// timestamp, temperature, setpoint, water temperature, the output/alarm state, RSSI and
        /// version. GFW_Meas_SetPointCurr is the measures key that
        /// ForceStatusForGoogleReportStateSetPoint writes for this id.
        /// </summary>
        public static Dictionary<byte, ApiService.Models.DataStructs.GFWMeasures> ToGFWMeasures(this ApiService.Models.ApiGatewayRealTimeStatus agrts)
        {
            Dictionary<byte, ApiService.Models.DataStructs.GFWMeasures> Res = new Dictionary<byte, ApiService.Models.DataStructs.GFWMeasures>();

            // This converter returns early instead of wrapping the loop in an if; a null status, a
            // null measures map and a missing GFW01XZ entry all end here with an empty dictionary.
            if (agrts?.measures?.ContainsKey(ApiService.Utility.e_DevId.GFW01XZ) != true) return Res;
            foreach (byte devnum in agrts.measures[ApiService.Utility.e_DevId.GFW01XZ].Keys)
                if (agrts.measures[ApiService.Utility.e_DevId.GFW01XZ].TryGetValue(devnum, out var Params) && Params.Count > 0)
                {
                    // DeviceID is stored as the byte value of GFW01XZ.
                    ApiService.Models.DataStructs.GFWMeasures cur = new ApiService.Models.DataStructs.GFWMeasures
                    {
                        DeviceID = (byte)ApiService.Utility.e_DevId.GFW01XZ,
                        DeviceNumber = devnum,
                    };
                    foreach (ApiService.Utility.e_ApiId key in Params.Keys)
                    {
                        if (Params[key] == null)
                            continue;
                        switch (key)
                        {
                            //MEASURES
                            case ApiService.Utility.e_ApiId.Timestamp:
                                // The parse is guarded with a positive if rather than a negated
                                // continue; the result is the same, and a failed parse leaves
                                // Timestamp at zero.
                                if (uint.TryParse(Params[key], out var timestamp))
                                    cur.Timestamp = timestamp;
                                break;
                            case ApiService.Utility.e_ApiId.GFW_Meas_Temperature:
                                // Temperature, setpoint and water temperature all go through
                                // ValueToShort.
                                cur.TempEnv = Params[key].ValueToShort();
                                break;
                            case ApiService.Utility.e_ApiId.GFW_Meas_SetPointCurr:
                                cur.SetpointCurrent = Params[key].ValueToShort();
                                break;
                            case ApiService.Utility.e_ApiId.GFW_Meas_TWater:
                                cur.T_Wat = Params[key].ValueToShort();
                                break;
                            case ApiService.Utility.e_ApiId.GFW_Meas_OutputState:
                                if (ushort.TryParse(Params[key], out var outputState))
                                    cur.OutputsAlarmsState = (ApiService.Utility.e_GFWOutputsAlarmsState)outputState;
                                break;
                            case ApiService.Utility.e_ApiId.GFW_Meas_RSSI:
                                // RSSI is parsed as byte, so only 0 to 255 is kept; a negative
                                // reading fails and leaves RSSI at zero.
                                if (byte.TryParse(Params[key], out var rssi))
                                    cur.RSSI = rssi;
                                break;
                            case ApiService.Utility.e_ApiId.GFW_Meas_Version:
                                // Version must also fit a byte.
                                if (byte.TryParse(Params[key], out var version))
                                    cur.Version = version;
                                break;
                            default:
                                // Unknown keys are logged with the Thermoregulation label also
                                // used by ToGFWParameters, so the log line alone does not say
                                // which converter it came from.
                                Logger.E("_logger.LogError : Missing Thermoregulation Parser for key : " + key.ToString());
                                break;
                        }
                    }
                    // Each GFW device number with at least one measure gets exactly one entry.
                    Res.Add(devnum, cur);
                }

            return Res;
        }

        /// <summary>
        /// Builds GFWParameters for every device number under GFW01XZ in the parameters map. Most
        /// keys are plain integer parses, several of which are cast to enums; the two 168-byte time
        /// programs and four 512-byte parameter blocks are base64-decoded with a size check.
        /// GFW_Par_ModeOnOff, GFW_Par_HCMaster, GFW_Par_ModeManAuto, GFW_Par_ModeManual and
        /// GFW_Par_SetpointCurrent are the keys the ForceStatus… methods write for this id.
        /// </summary>
        public static Dictionary<byte, ApiService.Models.DataStructs.GFWParameters> ToGFWParameters(this ApiService.Models.ApiGatewayRealTimeStatus agrts)
        {
            Dictionary<byte, ApiService.Models.DataStructs.GFWParameters> Res = new Dictionary<byte, ApiService.Models.DataStructs.GFWParameters>();
            // Any missing level, from the status object down to the GFW01XZ entry, yields an empty
            // dictionary.
            if (agrts?.parameters?.ContainsKey(ApiService.Utility.e_DevId.GFW01XZ) == true)
                foreach (byte devnum in agrts.parameters[ApiService.Utility.e_DevId.GFW01XZ].Keys)
                    if (agrts.parameters[ApiService.Utility.e_DevId.GFW01XZ].TryGetValue(devnum, out var Params) && Params.Count > 0)
                    {
                        // Only DeviceID and DeviceNumber are set at construction; every other
                        // field depends on which keys arrive.
                        ApiService.Models.DataStructs.GFWParameters cur =
                 new ApiService.Models.DataStructs.GFWParameters
                 {
                     DeviceID = (byte)ApiService.Utility.e_DevId.GFW01XZ,
                     DeviceNumber = devnum
                 };
                        foreach (ApiService.Utility.e_ApiId key in Params.Keys)
                        {
                            if (Params[key] == null)
                                continue;
                            // continue inside this switch moves on to the next key, so a failed
                            // parse skips just that field.
                            switch (key)
                            {
                                //PARAMETERS 
                                case ApiService.Utility.e_ApiId.Timestamp:
                                    if (!uint.TryParse(Params[key], out var timestamp))
                                        continue;
                                    cur.Timestamp = timestamp;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_Timezone:
                                    // The time-zone offset is signed, so negative values are kept.
                                    if (!int.TryParse(Params[key], out var timeZone))
                                        continue;
                                    cur.TimeZoneOffset = timeZone;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_Version:
                                    // Version and RSSI are byte-sized here, so values above 255
                                    // are skipped.
                                    if (!byte.TryParse(Params[key], out var version))
                                        continue;
                                    cur.Version = version;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_RSSI:
                                    if (!byte.TryParse(Params[key], out var rssi))
                                        continue;
                                    cur.RSSI = rssi;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_FwEsp32Version:
                                    if (!ushort.TryParse(Params[key], out var fwEsp32))
                                        continue;
                                    cur.FwEsp32Version = fwEsp32;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_IdCliente:
                                    if (!ushort.TryParse(Params[key], out var idCliente))
                                        continue;
                                    // The ushort is cast to e_BleDealer with no check that it
                                    // names a defined member, so an unknown code is stored as a
                                    // bare numeric enum value.
                                    cur.IdCliente = (ApiService.Utility.e_BleDealer)idCliente;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_LastCommandId:
                                    if (!ushort.TryParse(Params[key], out var lstCmdId))
                                        continue;
                                    cur.LastCommandId = lstCmdId;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_SetpointCurrent:
                                    // Setpoints in this method use short.TryParse rather than
                                    // ValueToShort, so a decimal such as "21.5" fails and leaves
                                    // SetpointCurrent at zero; the same text sent to the measures
                                    // converter is handled by ValueToShort instead.
                                    if (!short.TryParse(Params[key], out var spCur))
                                        continue;
                                    cur.SetpointCurrent = spCur;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_FanSetActual:
                                    if (!ushort.TryParse(Params[key], out var fanSetActual))
                                        continue;
                                    cur.FanSetActual = fanSetActual;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_TWater:
                                    if (!short.TryParse(Params[key], out var tWater))
                                        continue;
                                    cur.TWater = tWater;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_TWaterStatus:
                                    if (!ushort.TryParse(Params[key], out var tWatStatus))
                                        continue;
                                    // Every temperature status below is cast to e_GFWStateTempT
                                    // the same way, without validating the value against the
                                    // enum's members.
                                    cur.TWaterStatus = (ApiService.Utility.e_GFWStateTempT)tWatStatus;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_TAmb:
                                    if (!short.TryParse(Params[key], out var tAmb))
                                        continue;
                                    // Each temperature reading is paired with its own status key,
                                    // and the two are parsed independently, so a reading can be
                                    // stored without its status or the other way round.
                                    cur.TAmb = tAmb;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_TAmbStatus:
                                    if (!ushort.TryParse(Params[key], out var tAmbStatus))
                                        continue;
                                    cur.TAmbStatus = (ApiService.Utility.e_GFWStateTempT)tAmbStatus;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_TInt:
                                    if (!short.TryParse(Params[key], out var tInt))
                                        continue;
                                    cur.Tint = tInt;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_TIntStatus:
                                    if (!ushort.TryParse(Params[key], out var tIntStatus))
                                        continue;
                                    cur.TintStatus = (ApiService.Utility.e_GFWStateTempT)tIntStatus;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_TExt:
                                    if (!short.TryParse(Params[key], out var tExt))
                                        continue;
                                    cur.TExt = tExt;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_TExtStatus:
                                    if (!ushort.TryParse(Params[key], out var tExtStatus))
                                        continue;
                                    cur.TExtStatus = (ApiService.Utility.e_GFWStateTempT)tExtStatus;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_TSpare1:
                                    if (!short.TryParse(Params[key], out var tSpare1))
                                        continue;
                                    cur.TSpare1 = tSpare1;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_TSpare1Status:
                                    if (!ushort.TryParse(Params[key], out var tSpare1Status))
                                        continue;
                                    cur.TSpare1Status = (ApiService.Utility.e_GFWStateTempT)tSpare1Status;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_TSpare2:
                                    if (!short.TryParse(Params[key], out var tSpare2))
                                        continue;
                                    cur.TSpare2 = tSpare2;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_TSpare2Status:
                                    if (!ushort.TryParse(Params[key], out var tSpare2Status))
                                        continue;
                                    cur.TSpare2Status = (ApiService.Utility.e_GFWStateTempT)tSpare2Status;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_InputStatus:
                                    if (!ushort.TryParse(Params[key], out var inStatus))
                                        continue;
                                    // The input status is cast to e_GFWStateDigInput without
                                    // validation.
                                    cur.InputStatus = (ApiService.Utility.e_GFWStateDigInput)inStatus;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_RelaysStatus:
                                    if (!ushort.TryParse(Params[key], out var relsStatus))
                                        continue;
                                    // The relay status is cast to e_GFWRelaysData without
                                    // validation.
                                    cur.RelaysStatus = (ApiService.Utility.e_GFWRelaysData)relsStatus;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_FanSpeedActualAC:
                                    if (!ushort.TryParse(Params[key], out var fanSpeedActualAc))
                                        continue;
                                    cur.FanSpeedActualAC = fanSpeedActualAc;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_ValveState:
                                    if (!ushort.TryParse(Params[key], out var valveState))
                                        continue;
                                    cur.ValveState = valveState;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_ElHeaterState:
                                    if (!ushort.TryParse(Params[key], out var eHeaterState))
                                        continue;
                                    cur.ElHeaterState = eHeaterState;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_AnalogOutCool:
                                    if (!ushort.TryParse(Params[key], out var outCool))
                                        continue;
                                    cur.AnalogOutCool = outCool;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_AnalogOutHeat:
                                    if (!ushort.TryParse(Params[key], out var outHeat))
                                        continue;
                                    cur.AnalogOutHeat = outHeat;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_OutputsAlarms:
                                    if (!ushort.TryParse(Params[key], out var outAlarms))
                                        continue;
                                    // The outputs/alarms word uses the same enum type as
                                    // OutputsAlarmsState in the measures converter.
                                    cur.OutputsAlarms = (ApiService.Utility.e_GFWOutputsAlarmsState)outAlarms;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_FanSpeedIcon:
                                    if (!ushort.TryParse(Params[key], out var fanSpeedIcon))
                                        continue;
                                    cur.FanSpeedIcon = fanSpeedIcon;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_OutputIcons:
                                    if (!ushort.TryParse(Params[key], out var outIcons))
                                        continue;
                                    // Icon words are cast to their icon enums; unknown values are
                                    // kept as raw numbers.
                                    cur.OutputIcons = (ApiService.Utility.e_GFWIconOutput)outIcons;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_AlarmIcons:
                                    if (!ushort.TryParse(Params[key], out var alarmIcons))
                                        continue;
                                    cur.AlarmIcons = (ApiService.Utility.e_GFWIconAlarm)alarmIcons;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_ModeTimeprog:
                                    if (!ushort.TryParse(Params[key], out var modeTimeProg))
                                        continue;
                                    // Both the programmed and the actual mode are cast to
                                    // e_GFWFasce.
                                    cur.ModeTimeprog = (ApiService.Utility.e_GFWFasce)modeTimeProg;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_ModeActual:
                                    if (!ushort.TryParse(Params[key], out var modeActual))
                                        continue;
                                    cur.ModeActual = (ApiService.Utility.e_GFWFasce)modeActual;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_HCActual:
                                    if (!ushort.TryParse(Params[key], out var hcActual))
                                        continue;
                                    // HCActual and HCMaster share the e_GFWHCMode type; only
                                    // HCMaster is the key that the summer/winter force method
                                    // writes.
                                    cur.HCActual = (ApiService.Utility.e_GFWHCMode)hcActual;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_RegulationFlags:
                                    if (!ushort.TryParse(Params[key], out var flags))
                                        continue;
                                    // The regulation flags are cast to e_GFWIRFlag without
                                    // validation.
                                    cur.RegulationFlags = (ApiService.Utility.e_GFWIRFlag)flags;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_ValveRegType:
                                    if (!ushort.TryParse(Params[key], out var valveRegType))
                                        continue;
                                    cur.ValveRegType = valveRegType;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_FanRegType:
                                    if (!ushort.TryParse(Params[key], out var fanRegType))
                                        continue;
                                    cur.FanRegType = fanRegType;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_Uptime:
                                    if (!ushort.TryParse(Params[key], out var uptime))
                                        continue;
                                    // Uptime is held as ushort, so text above 65535 fails and
                                    // leaves Uptime at zero.
                                    cur.Uptime = uptime;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_WifiStatus:
                                    if (!ushort.TryParse(Params[key], out var wifiStatus))
                                        continue;
                                    cur.WifiStatus = wifiStatus;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_BluetoothStatus:
                                    if (!ushort.TryParse(Params[key], out var btStatus))
                                        continue;
                                    cur.BluetoothStatus = btStatus;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_ModeTime:
                                    if (!ushort.TryParse(Params[key], out var modeTime))
                                        continue;
                                    cur.ModeTime = modeTime;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_DiagnosticCommands:
                                    if (!ushort.TryParse(Params[key], out var diagCmds))
                                        continue;
                                    cur.DiagnosticCommands = diagCmds;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_SetConfigPar:
                                    // SetConfigPar is the one 32-bit unsigned value among these
                                    // fields; any whole number from 0 to 4294967295 is accepted.
                                    if (!uint.TryParse(Params[key], out var cfgPar))
                                        continue;
                                    cur.SetConfigPar = cfgPar;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_HCMaster:
                                    if (!ushort.TryParse(Params[key], out var hcMaster))
                                        continue;
                                    // HCMaster is where ForceStatusForGoogleReportState stores the
                                    // byte value of the summer/winter mode for GFW01XZ; that text
                                    // always fits ushort, so it always parses back here.
                                    cur.HCMaster = (ApiService.Utility.e_GFWHCMode)hcMaster;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_ModeOnOff:
                                    if (!ushort.TryParse(Params[key], out var modeOnOff))
                                        continue;
                                    // ModeOnOff is where the on/off force method writes for
                                    // GFW01XZ; the ushort is then cast to e_GFWOnOff without
                                    // validation.
                                    cur.ModeOnOff = (ApiService.Utility.e_GFWOnOff)modeOnOff;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_ModeManAuto:
                                    if (!ushort.TryParse(Params[key], out var modeManAuto))
                                        continue;
                                    // ModeManAuto is stored as a plain ushort; the functioning
                                    // force method sets it to "0" for GFW01XZ.
                                    cur.ModeManAuto = modeManAuto;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_ModeManual:
                                    if (!ushort.TryParse(Params[key], out var modeManual))
                                        continue;
                                    // ModeManual receives the functioning value forced for GFW01XZ
                                    // and is cast to e_GFWFasce.
                                    cur.ModeManual = (ApiService.Utility.e_GFWFasce)modeManual;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_SpGlobalComfortH:
                                    if (!short.TryParse(Params[key], out var spGlComH))
                                        continue;
                                    // Global, user and delta setpoints for heat and cool are each
                                    // parsed as signed 16-bit whole numbers, so negative values
                                    // are accepted.
                                    cur.SpGlobalComfortH = spGlComH;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_SpGlobalComfortC:
                                    if (!short.TryParse(Params[key], out var spGlComC))
                                        continue;
                                    cur.SpGlobalComfortC = spGlComC;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_SpGlobalEconomyH:
                                    if (!short.TryParse(Params[key], out var spGlEcoH))
                                        continue;
                                    cur.SpGlobalEconomyH = spGlEcoH;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_SpGlobalEconomyC:
                                    if (!short.TryParse(Params[key], out var spGlEcoC))
                                        continue;
                                    cur.SpGlobalEconomyC = spGlEcoC;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_SpUserComfortH:
                                    if (!short.TryParse(Params[key], out var spUserComH))
                                        continue;
                                    cur.SpUserComfortH = spUserComH;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_SpUserComfortC:
                                    if (!short.TryParse(Params[key], out var spUserComC))
                                        continue;
                                    cur.SpUserComfortC = spUserComC;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_SpUserEconomyH:
                                    if (!short.TryParse(Params[key], out var spUserEcoH))
                                        continue;
                                    cur.SpUserEconomyH = spUserEcoH;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_SpUserEconomyC:
                                    if (!short.TryParse(Params[key], out var spUserEcoC))
                                        continue;
                                    cur.SpUserEconomyC = spUserEcoC;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_SpDeltaComfortH:
                                    if (!short.TryParse(Params[key], out var spDeltaComH))
                                        continue;
                                    cur.SpDeltaComfortH = spDeltaComH;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_SpDeltaComfortC:
                                    if (!short.TryParse(Params[key], out var spDeltaComC))
                                        continue;
                                    cur.SpDeltaComfortC = spDeltaComC;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_SpDeltaEconomyH:
                                    if (!short.TryParse(Params[key], out var spDeltaEcoH))
                                        continue;
                                    cur.SpDeltaEconomyH = spDeltaEcoH;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_SpDeltaEconomyC:
                                    if (!short.TryParse(Params[key], out var spDeltaEcoC))
                                        continue;
                                    cur.SpDeltaEconomyC = spDeltaEcoC;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_FanSetGlobalComfortH:
                                    if (!ushort.TryParse(Params[key], out var fanSetGlComH))
                                        continue;
                                    // Fan settings are unsigned 16-bit values; a negative or
                                    // fractional value leaves the field at zero.
                                    cur.FanSetGlobalComfortH = fanSetGlComH;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_FanSetGlobalComfortC:
                                    if (!ushort.TryParse(Params[key], out var fanSetGlComC))
                                        continue;
                                    cur.FanSetGlobalComfortC = fanSetGlComC;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_FanSetGlobalEconomyH:
                                    if (!ushort.TryParse(Params[key], out var fanSetGlEcoH))
                                        continue;
                                    cur.FanSetGlobalEconomyH = fanSetGlEcoH;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_FanSetGlobalEconomyC:
                                    if (!ushort.TryParse(Params[key], out var fanSetGlEcoC))
                                        continue;
                                    cur.FanSetGlobalEconomyC = fanSetGlEcoC;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_FanSetUserComfortH:
                                    if (!ushort.TryParse(Params[key], out var fanSetUsComH))
                                        continue;
                                    cur.FanSetUserComfortH = fanSetUsComH;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_FanSetUserComfortC:
                                    if (!ushort.TryParse(Params[key], out var fanSetUserComC))
                                        continue;
                                    cur.FanSetUserComfortC = fanSetUserComC;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_FanSetUserEconomyH:
                                    if (!ushort.TryParse(Params[key], out var fanSetUserEcoH))
                                        continue;
                                    cur.FanSetUserEconomyH = fanSetUserEcoH;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_FanSetUserEconomyC:
                                    if (!ushort.TryParse(Params[key], out var fanSetUserEcoC))
                                        continue;
                                    cur.FanSetUserEconomyC = fanSetUserEcoC;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_DisplayMode:
                                    // Display, key lock, parameter-show, clock-format and
                                    // first-day values are plain ushort copies.
                                    if (!ushort.TryParse(Params[key], out var displaymode))
                                        continue;
                                    cur.DisplayMode = displaymode;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_KeyLock:
                                    if (!ushort.TryParse(Params[key], out var keylock))
                                        continue;
                                    cur.KeyLock = keylock;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_ParameterShow:
                                    if (!ushort.TryParse(Params[key], out var parametershow))
                                        continue;
                                    cur.ParameterShow = parametershow;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_Time12_24h:
                                    if (!ushort.TryParse(Params[key], out var time12_24h))
                                        continue;
                                    cur.Time12_24h = time12_24h;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_First_Day_of_Week:
                                    if (!ushort.TryParse(Params[key], out var first_day_of_week))
                                        continue;
                                    cur.FirstDayOfWeek = first_day_of_week;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_TimeprogH:
                                    // The heating time program is preallocated as 168 zero bytes
                                    // so that a decode failure still stores a full-size block.
                                    byte[] timeProgH = new byte[168];
                                    try
                                    {
                                        timeProgH = Convert.FromBase64String(Params[key]);
                                    }
                                    catch 
                                    {
                                        //leave empty default conf
                                    }
                                    finally
                                    {
                                        // Only a successful decode with a length other than 168
                                        // reaches this branch; the warning "TPH:" carries that
                                        // length before the block is zeroed.
                                        if (timeProgH == null || timeProgH.Length != 168)
                                        {
                                            Logger.W("TPH:" + (timeProgH?.Length).ToString());
                                            timeProgH = new byte[168];
                                        }
                                    }
                                    cur.TimeprogH = timeProgH;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_TimeprogC:
                                    // The cooling time program uses the same 168-byte fallback as
                                    // the heating one.
                                    byte[] timeProgC = new byte[168];
                                    try
                                    {
                                        timeProgC = Convert.FromBase64String(Params[key]);
                                    }
                                    catch 
                                    {
                                        //leave empty default conf
                                    }
                                    finally
                                    {
                                        // The "TPC:" prefix separates cooling-program warnings
                                        // from heating ones.
                                        if (timeProgC == null || timeProgC.Length != 168)
                                        {
                                            Logger.W("TPC:" + (timeProgC?.Length).ToString());
                                            timeProgC = new byte[168];
                                        }
                                    }
                                    cur.TimeprogC = timeProgC;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_ParameterU:
                                    // Each of the four parameter blocks is preallocated as 512
                                    // zero bytes, the size every decoded block is forced to.
                                    byte[] prmU = new byte[512];
                                    try
                                    {
                                        prmU = Convert.FromBase64String(Params[key]);
                                    }
                                    catch 
                                    {
                                        //leave empty default conf
                                    }
                                    finally
                                    {
                                        // A successful decode of any other length is logged with
                                        // "PrU:" and its length, then replaced; for example a
                                        // 256-byte block logs "PrU:256" and becomes 512 zero
                                        // bytes.
                                        if (prmU == null || prmU.Length != 512)
                                        {
                                            Logger.W("PrU:" + (prmU?.Length).ToString());
                                            prmU = new byte[512];
                                        }
                                    }
                                    cur.ParameterU = prmU;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_ParameterP:
                                    // The P, C and M blocks follow the same pattern, each with its
                                    // own log prefix.
                                    byte[] prmP = new byte[512];
                                    try
                                    {
                                        prmP = Convert.FromBase64String(Params[key]);
                                    }
                                    catch 
                                    {
                                        //leave empty default conf
                                    }
                                    finally
                                    {
                                        if (prmP == null || prmP.Length != 512)
                                        {
                                            Logger.W("PrP:" + (prmP?.Length).ToString());
                                            prmP = new byte[512];
                                        }
                                    }
                                    cur.ParameterP = prmP;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_ParameterC:
                                    byte[] prmC = new byte[512];
                                    try
                                    {
                                        prmC = Convert.FromBase64String(Params[key]);
                                    }
                                    catch
                                    {
                                        //leave empty default conf
                                    }
                                    finally
                                    {
                                        if (prmC == null || prmC.Length != 512)
                                        {
                                            Logger.W("PrC:" + (prmC?.Length).ToString());
                                            prmC = new byte[512];
                                        }
                                    }
                                    cur.ParameterC = prmC;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_ParameterM:
                                    byte[] prmM = new byte[512];
                                    try
                                    {
                                        prmM = Convert.FromBase64String(Params[key]);
                                    }
                                    catch 
                                    {
                                        //leave empty default conf
                                    }
                                    finally
                                    {
                                        if (prmM == null || prmM.Length != 512)
                                        {
                                            Logger.W("PrM:" + (prmM?.Length).ToString());
                                            prmM = new byte[512];
                                        }
                                    }
                                    cur.ParameterM = prmM;
                                    break;
                                case ApiService.Utility.e_ApiId.GFW_Par_AnalogOutFan:
                                // GFW_Par_AnalogOutFan is grouped with default, so it is logged as
                                // having no parser and its value is never stored.
                                default:
                                    Logger.E("_logger.LogError : Missing Thermoregulation Parser for key : " + key.ToString());
                                    break;
                            }
                        }
                        // The entry is added even if every key hit the default case, as long as
                        // the device's map was non-empty.
                        Res.Add(devnum, cur);
                    }

            return Res;
        }

        /// <summary>
        /// Overwrites the on/off value of one device in the parameters map with the decimal text of
        /// onoff, choosing the key by device id, so a later To… conversion of that device reports
        /// the forced state. DTD_THERMO uses GG_OnOff, the two chrono ids use OnOff, GS001M_RELE
        /// uses SW_Status and GFW01XZ uses GFW_Par_ModeOnOff.
        /// </summary>
        public static void ForceStatusForGoogleReportState(this ApiService.Models.ApiGatewayRealTimeStatus agrts, ApiService.Utility.e_DevId devId, byte devNum, ushort onoff)
        {
            // Everything, including the deliberate throw for unsupported ids, is inside one try,
            // so this method never passes an exception to its caller; failures only reach the log.
            try
            {
                ApiService.Utility.e_ApiId TARGET;
                // The switch only picks the key; the write itself happens once after it, so adding
                // a device id means adding a case that sets TARGET.
                switch (devId)
                {
                    case ApiService.Utility.e_DevId.DTD_THERMO:
                        TARGET = ApiService.Utility.e_ApiId.GG_OnOff;
                        break;
                    case ApiService.Utility.e_DevId.GIW01MR_CHRONO:
                    case ApiService.Utility.e_DevId.GCW03MR_CHRONO:
                        TARGET = ApiService.Utility.e_ApiId.OnOff;
                        break;
                    // For the relay, the on/off state is written as SW_Status, the key
                    // ToGSReleParameters reads into Status.
                    case ApiService.Utility.e_DevId.GS001M_RELE:
                        TARGET = ApiService.Utility.e_ApiId.SW_Status;
                        break;
                    // For GFW01XZ, the value lands in GFW_Par_ModeOnOff, which ToGFWParameters
                    // casts to e_GFWOnOff.
                    case ApiService.Utility.e_DevId.GFW01XZ:
                        TARGET = ApiService.Utility.e_ApiId.GFW_Par_ModeOnOff;
                        break;
                    default:
                        // Unsupported device ids throw here only so that the catch below logs them
                        // along with the requested value.
                        throw new Exception("Missing Case of ApiGatewayRealTimeStatusExtensions.ForceStatusForGoogleReportState for devID:" + devId.ToString() + " onoff:" + onoff.ToString());
                }

                // The two outer lookups require the device id and device number to exist already;
                // if either is missing, or the status or its parameters map is null, the exception
                // is caught and logged and nothing is written.
                agrts.parameters[devId][devNum][TARGET] = onoff.ToString();
            }
            catch (Exception e)
            {
                // The log line carries the device id, device number and requested value so a
                // failed force can be traced.
                Logger.E(e, "_logger.LogError : ApiGatewayRealTimeStatusExtensions.ForceStatusForGoogleReportState for devID:" + devId.ToString() + " devNum:" + devNum.ToString() + " onoff:" + onoff.ToString());
            }
        }

        /// <summary>
        /// Overload that forces the summer/winter mode: it stores the byte value of the mode as
        /// decimal text under GG_SummerWinter for DTD_THERMO, SummerWinter for the chrono ids, or
        /// GFW_Par_HCMaster for GFW01XZ. The relay has no case here and is only logged.
        /// </summary>
        public static void ForceStatusForGoogleReportState(this ApiService.Models.ApiGatewayRealTimeStatus agrts, ApiService.Utility.e_DevId devId, byte devNum, ApiService.Utility.e_SummerWinterMode sumWint)
        {
            try
            {
                ApiService.Utility.e_ApiId TARGET;
                switch (devId)
                {
                    case ApiService.Utility.e_DevId.DTD_THERMO:
                        TARGET = ApiService.Utility.e_ApiId.GG_SummerWinter;
                        break;
                    case ApiService.Utility.e_DevId.GIW01MR_CHRONO:
                    case ApiService.Utility.e_DevId.GCW03MR_CHRONO:
                        TARGET = ApiService.Utility.e_ApiId.SummerWinter;
                        break;
                    case ApiService.Utility.e_DevId.GFW01XZ:
                        TARGET = ApiService.Utility.e_ApiId.GFW_Par_HCMaster;
                        break;
                    default:
                        // The exception text reuses the label "onoff" for the mode value.
                        throw new Exception("Missing Case of ApiGatewayRealTimeStatusExtensions.ForceStatusForGoogleReportState for devID:" + devId.ToString() + " onoff:" + sumWint.ToString());
                }
                // The mode is cast to byte before ToString, so the stored text is its number, not
                // its name. For example, a mode whose underlying value is 1 is stored as "1",
                // which the ushort parsers in the parameter converters read back.
                agrts.parameters[devId][devNum][TARGET] = ((byte)sumWint).ToString();
            }
            catch (Exception e)
            {
                // As in the on/off overload, lookup failures and unsupported ids end here and
                // never reach the caller.
                Logger.E(e, "_logger.LogError : ApiGatewayRealTimeStatusExtensions.ForceStatusForGoogleReportState for devID:" + devId.ToString() + " devNum:" + devNum.ToString() + " onoff:" + sumWint.ToString());
            }
        }

        /// <summary>
        /// Forces the functioning value of one device. DTD_THERMO writes GG_Functioning and the
        /// chrono ids write Functioning; GFW01XZ instead writes two keys. The relay has no case and
        /// is only logged.
        /// </summary>
        public static void ForceStatusForGoogleReportStateFunctioning(this ApiService.Models.ApiGatewayRealTimeStatus agrts, ApiService.Utility.e_DevId devId, byte devNum, ushort funct)
        {
            try
            {
                ApiService.Utility.e_ApiId TARGET;
                switch (devId)
                {
                    case ApiService.Utility.e_DevId.DTD_THERMO:
                        TARGET = ApiService.Utility.e_ApiId.GG_Functioning;
                        break;
                    case ApiService.Utility.e_DevId.GIW01MR_CHRONO:
                    case ApiService.Utility.e_DevId.GCW03MR_CHRONO:
                        TARGET = ApiService.Utility.e_ApiId.Functioning;
                        break;
                    // For GFW01XZ the key is set twice within this case: first ModeManAuto is
                    // picked and written with "0", then TARGET is moved to ModeManual so that the
                    // common write below stores funct there. For example, funct 2 leaves
                    // ModeManAuto at "0" and ModeManual at "2".
                    case ApiService.Utility.e_DevId.GFW01XZ: //ManAuto is Off/ModeManual is other (tra off e man si attiva autoregolazione)
                        TARGET = ApiService.Utility.e_ApiId.GFW_Par_ModeManAuto;
                        // This write happens before the shared one, so if the later ModeManual
                        // write throws, ModeManAuto has already been changed to "0".
                        agrts.parameters[devId][devNum][TARGET] = 0.ToString(); //Altro sarebbe errore di caricamento dati (manual mode of operation è inapplicabile )
                        TARGET = ApiService.Utility.e_ApiId.GFW_Par_ModeManual; //0 Off or Automatic mode has seld
                        break;
                    default:
                        throw new Exception("Missing Case of ApiGatewayRealTimeStatusExtensions.ForceStatusForGoogleReportState for devID:" + devId.ToString() + " functioning:" + funct.ToString());
                }
                // The shared write stores the decimal text of funct, which always fits the ushort
                // parsers that read these keys.
                agrts.parameters[devId][devNum][TARGET] = funct.ToString();
            }
            catch (Exception e)
            {
                // Missing device entries, a null status and unsupported ids all end here with the
                // device and requested value logged.
                Logger.E(e, "_logger.LogError : ApiGatewayRealTimeStatusExtensions.ForceStatusForGoogleReportState for devID:" + devId.ToString() + " devNum:" + devNum.ToString() + " functioning:" + funct.ToString());
            }
        }

        /// <summary>
        /// Forces the current setpoint of one device. Unlike the other force methods, it writes
        /// into the measures map: GG_SetPointCurrent for DTD_THERMO, SetPointCurrent for the chrono
        /// ids and GFW_Meas_SetPointCurr for GFW01XZ. For GFW01XZ it also updates
        /// GFW_Par_SetpointCurrent in the parameters map.
        /// </summary>
        public static void ForceStatusForGoogleReportStateSetPoint(this ApiService.Models.ApiGatewayRealTimeStatus agrts, ApiService.Utility.e_DevId devId, byte devNum, short sp)
        {
            try
            {
                ApiService.Utility.e_ApiId TARGET;
                switch (devId)
                {
                    // The DTD key chosen here is the one ToDTDMeasures reads through ValueToShort.
                    case ApiService.Utility.e_DevId.DTD_THERMO:
                        TARGET = ApiService.Utility.e_ApiId.GG_SetPointCurrent;
                        break;
                    case ApiService.Utility.e_DevId.GIW01MR_CHRONO:
                    case ApiService.Utility.e_DevId.GCW03MR_CHRONO:
                        TARGET = ApiService.Utility.e_ApiId.SetPointCurrent;
                        break;
                    case ApiService.Utility.e_DevId.GFW01XZ:
                        // For GFW01XZ the parameters copy is written first, inside the case, so
                        // both ToGFWParameters and ToGFWMeasures see the new setpoint. If the
                        // measures entry for this device is missing, this parameter write has
                        // already happened when the exception reaches the catch.
                        agrts.parameters[devId][devNum][ApiService.Utility.e_ApiId.GFW_Par_SetpointCurrent] = sp.ToString();
                        // TARGET then names the measures key, so the shared write below updates
                        // the GFW measures as well.
                        TARGET = ApiService.Utility.e_ApiId.GFW_Meas_SetPointCurr;

                        break;
                    default:
                        throw new Exception("Missing Case of ApiGatewayRealTimeStatusExtensions.ForceStatusForGoogleReportStateSetPoint for devID:" + devId.ToString() + " SP:" + sp.ToString());
                }
                // This write needs the device id and number to exist in the measures map, which is
                // a separate map from parameters; a device present only in parameters is logged as
                // a failure here.
                agrts.measures[devId][devNum][TARGET] = sp.ToString();
            }
            catch (Exception e)
            {
                // The setpoint text is the short's decimal form, for example -15 is stored as
                // "-15", and it appears in the log if the force fails.
                Logger.E(e, "_logger.LogError : Missing ApiGatewayRealTimeStatusExtensions.ForceStatusForGoogleReportStateSetPoint for devID:" + devId.ToString() + " devNum:" + devNum.ToString() + " SP:" + sp.ToString());
            }
        }



    }

}
