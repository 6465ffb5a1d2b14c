/*
 * Holds a device history parsed from JSON, nested as device id, device number, control id and
 * timestamp to raw value, and reads it back for one device number at a time. The emptiness check
 * and the min/max timestamp methods walk the control ids directly. The two ordering methods first
 * build a filtered timestamp-to-short map through ValueToDictionary and then sort it by timestamp.
 * Every public reader catches a missing key or null map, logs it under its own alarm code and
 * returns a fallback instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ApiService.Utility;
using MITEVEX.Utility.Core;

namespace ApiService.Models
{
    public class ApiGatewayHistoryStatus
    {
        /// <remarks>
        /// measures[devid][devNum][controlId][timestamp] = value
        /// </remarks>
        public Dictionary<byte/*e_DevId*/, Dictionary<byte, Dictionary<uint/*e_ControlId*/, Dictionary<uint, ushort>>>> measures;
        public string result;
        public string error;

        public override string ToString()
        {
            // The count is of top-level device ids only; when measures is null the concatenation
            // yields just the prefix.
            return "history values: " + measures?.Count;
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// Returns true if there no measures in every control Id of specifc devNum
        /// </summary>
        /// <param name="devId"></param>
        /// <param name="devN"></param>
        /// <returns>true if has no values</returns>
        public bool IsEmpty(e_DevId devId, byte devN)
        {
            // A missing device id or device number, or a null measures map, throws inside the try
            // and ends in the catch.
            try
            {
                // Each uint control key is explicitly converted to e_ControlId by the foreach,
                // then cast back to uint for the lookup.
                foreach (e_ControlId controlId in measures[(byte)devId][devN].Keys)
                {
                    if (measures[(byte)devId][devN][(uint)controlId].Keys.Count > 0)
                        return false;
                }
                // Reached when no control has a timestamp, including a device number with no
                // controls at all.
                return true;
            }
            catch (Exception ex)
            {
                Logger.E($"Software problem. Json Key dont exist, perhaps Id-{(uint)devId} or {devN}", ex, $"{SYS.SW_alarm.Access_ApiGateway_Json_History_Key}");
                // A missing key counts as empty, so callers cannot tell absent data from an empty
                // history.
                return true; // maybe not exist json "history"
            }
        }
        //------------------------------------------------------------------------
        public IOrderedEnumerable<KeyValuePair<uint, short>> ToOrderedValues(e_DevId devId, byte devNum, e_ControlId controlId)
        {
            try
            {
                // ValueToDictionary runs eagerly here, so key errors are caught by this try, while
                // the sort itself is deferred until enumeration.
                return ValueToDictionary(devId, devNum, controlId).OrderBy(p => p.Key);
            }
            catch (Exception ex)
            {
                Logger.E($"Software problem. Json Key dont exist, perhaps Id-{(uint)devId} or {devNum}", ex, $"{SYS.SW_alarm.Access_ApiGateway_Json_Value_Key}");
                // Callers must null-check; a control id outside the handled cases gives an empty
                // sequence, not null.
                return null; // maybe not exist json "history"
            }
        }
        //------------------------------------------------------------------------
        public IOrderedEnumerable<KeyValuePair<uint, short>> ValuesOrderedInverse(e_DevId devId, byte devNum, e_ControlId controlId)
        {
            try
            {
                // Same as ToOrderedValues but newest timestamp first, e.g. keys 100, 300, 200 come
                // out as 300, 200, 100.
                return ValueToDictionary(devId, devNum, controlId).OrderByDescending(p => p.Key);
            }
            catch (Exception ex)
            {
                Logger.E($"Software problem. Json Key dont exist, perhaps Id-{(uint)devId} or {devNum}", ex, $"{SYS.SW_alarm.Access_ApiGateway_Json_Value_Key}");
                return null; // maybe not exist json "history"
            }
        }
        //------------------------------------------------------------------------
        public Dictionary<e_ControlId, uint> ToMinTimestamp(e_DevId devId, byte devN)
        {
            Dictionary<e_ControlId, uint> result = new Dictionary<e_ControlId, uint>();
            try
            { //Iteracion de alto nivel (controlId)
                // Controls with no entries are left out of the result rather than mapped to zero.
                foreach (uint devCode in measures[(byte)devId][devN].Keys)
                {
                    e_ControlId controlId = (e_ControlId)devCode;
                    if (measures[(byte)devId][devN][(uint)controlId].Values is null ||
                        measures[(byte)devId][devN][(uint)controlId].Values.Count == 0)
                    { // no items -> skip
                        // Keys.Min would throw on an empty set, so the skip keeps one empty
                        // control from discarding the rest.
                        continue;
                    }
                    // For timestamps 300, 100 and 200 this stores 100.
                    result.Add(controlId, measures[(byte)devId][devN][(uint)controlId].Keys.Min());
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.E($"Software problem. Json Key dont exist, perhaps Id-{(uint)devId} or {devN}", ex, $"{SYS.SW_alarm.Access_ApiGateway_Json_TimestampMin_Key}");
                // Any failure discards entries already collected and returns an empty map.
                return new Dictionary<e_ControlId, uint>();
            }
        }
        //------------------------------------------------------------------------
        public Dictionary<e_ControlId, uint> ToMaxTimestamp(e_DevId devId, byte devN)
        {
            Dictionary<e_ControlId, uint> result = new Dictionary<e_ControlId, uint>();
            try
            { //Iteracion de alto nivel (controlId)
                foreach (uint devCode in measures[(byte)devId][devN].Keys)
                {
                    e_ControlId controlId = (e_ControlId)devCode;
                    if (measures[(byte)devId][devN][(uint)controlId].Values is null ||
                        measures[(byte)devId][devN][(uint)controlId].Values.Count == 0)
                    { // no items -> skip
                        continue;
                    }
                    // For timestamps 300, 100 and 200 this stores 300.
                    result.Add(controlId, measures[(byte)devId][devN][(uint)controlId].Keys.Max());
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.E($"Software problem. Json Key dont exist, perhaps Id-{(uint)devId} or {devN}", ex, $"{SYS.SW_alarm.Access_ApiGateway_Json_TimestampMax_Key}");
                return new Dictionary<e_ControlId, uint>();
            }
        }
        //------------------------------------------------------------------------
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public string IdToken { get; set; }
        //------------------------------------------------------------------------
        Dictionary<uint, short> ValueToDictionary(e_DevId devId, byte devNum, e_ControlId controlId)
        {
            // A missing device id, device number or control key throws here and is caught by the
            // calling method.
            Dictionary<uint, short> result = new Dictionary<uint, short>(); // store <Timestamp,Value> with encoded Value

            // Control ids not listed below add nothing, so the result stays empty.
            switch (controlId)
            {
                case e_ControlId.CurrentMeasurements:
                case e_ControlId.GG_CurrentMeasurements:
                    foreach (var _Value in measures[(byte)devId][devNum][(uint)controlId])
                    {
                        short value = _Value.Value.ValueToShort();
                        // Both extremes, -32768 and 32767, are treated as missing samples and
                        // dropped, so only -32767 to 32766 are kept.
                        if (value <= short.MinValue || value >= short.MaxValue) continue; // missing measure
                        result.Add(_Value.Key, value);
                    }
                    break;

                case e_ControlId.SetPointCurrent:
                case e_ControlId.GG_SetPointCurrent:
                    foreach (var _Value in measures[(byte)devId][devNum][(uint)controlId])
                    {
                        short value = _Value.Value.ValueToShort();
                        if (value <= short.MinValue || value >= short.MaxValue) continue; // missing measure
                        result.Add(_Value.Key, value);
                    }
                    break;

                case e_ControlId.Flags:
                case e_ControlId.GG_Flags:
                    foreach (var _Value in measures[(byte)devId][devNum][(uint)controlId])
                    {
                        short value = _Value.Value.ValueToShort();
                        // Only the lowest bit is kept, so 0x0006 becomes 0 and 0x0007 becomes 1;
                        // flag entries skip the missing-sample check.
                        value &= 0x1; // codificacion de TMT
                        result.Add(_Value.Key, value);
                    }
                    break;
            }

            return result;
        }
        //------------------------------------------------------------------------
    }
}
