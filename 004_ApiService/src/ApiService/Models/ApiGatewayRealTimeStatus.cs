/*
 * Holds a gateway's real-time status snapshot as nested dictionaries of measure and parameter
 * strings per device id and device number. It uses that snapshot to decide whether a device's data
 * is complete, what its latest timestamp is and whether it counts as online. ApiComplete gates
 * both per-device timestamp lookups, which convert the dictionaries through the
 * ApiGatewayRealtimeStatusExtensions helpers. TimestampLatestUTCSeconds combines the measure and
 * parameter results, and ToUtcNow and DeviceCloudCheck build on it. Exceptions in these lookups
 * are logged and turned into a false result with zeroed outputs.
 */
using ApiService.estensions;
using ApiService.Utility;
using static ApiService.Models.DataStructs;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json.Serialization;

namespace ApiService.Models {
    public class ApiGatewayRealTimeStatus {

        //SOLO nel caso il cloud mandi la richiesta via timer
        private string _volatile_gwMac;
        /// <summary>
        /// Ignored by both System.Text.Json and Newtonsoft.Json, so it lives only in memory;
        /// DeviceCloudCheck prefixes its log lines with it.
        /// </summary>
        [JsonIgnore, Newtonsoft.Json.JsonIgnore]
        public string VolatileGatewayMac {
            get { return _volatile_gwMac; }
            set { _volatile_gwMac = value; }
        }

        //SOLO nel caso il cloud mandi la richiesta via timer
        private e_DevId _volatile_deviceId;
        /// <summary>
        /// Like the gateway MAC, this value is left out of the output of both JSON serializers.
        /// </summary>
        [JsonIgnore, Newtonsoft.Json.JsonIgnore]
        public e_DevId VolatileDeviceId {
            get { return _volatile_deviceId; }
            set { _volatile_deviceId = value; }
        }

        //SOLO nel caso il cloud mandi la richiesta via timer
        private byte _volatile_deviceNumber;
        [JsonIgnore, Newtonsoft.Json.JsonIgnore]
        public byte VolatileDeviceNumber {
            get { return _volatile_deviceNumber; }
            set { _volatile_deviceNumber = value; }
        }

        //SOLO nel caso il cloud mandi la richiesta via timer
        private e_UserServer _volatile_deviceCloud;
        [JsonIgnore, Newtonsoft.Json.JsonIgnore]
        public e_UserServer VolatileDeviceCloud {
            get { return _volatile_deviceCloud; }
            set { _volatile_deviceCloud = value; }
        }

        // DeviceId, DeviceNumber, BindId, PollingElementValue
        public Dictionary<e_DevId, Dictionary<byte, Dictionary<e_ControlId, string>>> measures;
        /// <summary>
        /// Same shape as measures; every device type that ApiComplete accepts needs a non-empty
        /// entry here.
        /// </summary>
        public Dictionary<e_DevId, Dictionary<byte, Dictionary<e_ControlId, string>>> parameters;

        /// <summary>
        /// The null-conditional plus GetValueOrDefault yields false when measures is null, and the
        /// short-circuit &amp;&amp; stops before indexing a missing device id or number.
        /// </summary>
        public bool HasMeasures(e_DevId devId, byte devN) =>
            (measures?.ContainsKey(devId)).GetValueOrDefault() && measures[devId].ContainsKey(devN) && measures[devId][devN].Count > 0;

        //perché gli SWITCH possono avere una lista vuota per BTN
        public bool ApiComplete(e_DevId devId, byte devN) {
            // CHRONO and THERMO need both non-empty measures and non-empty parameters for the
            // device number; if any part fails, no other branch matches those ids, so the result
            // is false.
            if ((devId == e_DevId.GIW01MR_CHRONO || devId == e_DevId.DTD_THERMO)
                && measures != null && measures.ContainsKey(devId) && measures[devId].ContainsKey(devN) && measures[devId][devN].Count > 0
                && parameters != null && parameters.ContainsKey(devId) && parameters[devId].ContainsKey(devN)) {
                return parameters[devId][devN].Count > 0;
            } else if (devId == e_DevId.GS001M_SWITCH || devId == e_DevId.GS001M_RELE) {
                if (parameters != null && parameters.ContainsKey(devId) && parameters[devId].ContainsKey(devN))
                    return parameters[devId][devN].Count > 0;
            } else if (devId == e_DevId.GG0315_CONTROLLER) {
                if (parameters != null && parameters.ContainsKey(devId) && parameters[devId].ContainsKey(devN))
                    return parameters[devId][devN].Count > 0;
            } else if (devId == e_DevId.GDMBX1R_BEAGLE) {
                if (parameters != null && parameters.ContainsKey(devId) && parameters[devId].ContainsKey(devN))
                    return parameters[devId][devN].Count > 0;
            }

            // Reached by any unlisted device id and by any listed id whose parameter entry is
            // missing.
            return false;
        }

        /// <summary>
        /// Same null-safe, short-circuit check as HasMeasures, applied to parameters.
        /// </summary>
        public bool HasParams(e_DevId devId, byte devN) => (parameters?.ContainsKey(devId)).GetValueOrDefault() && parameters[devId].ContainsKey(devN) && parameters[devId][devN].Count > 0;

        private string _result;
        private string _error;

        /// <summary>
        /// Plain pass-through properties; unlike the volatile ones they carry no JsonIgnore, so
        /// they take part in serialization.
        /// </summary>
        public string result { get => _result; set => _result = value; }
        public string error { get => _error; set => _error = value; }

        /// <summary>
        /// Converts the combined latest timestamp with DateTimeFromSNTP, passing 0 as its second
        /// argument; DateTime.MinValue signals either no timestamp or a logged exception.
        /// </summary>
        public DateTime ToUtcNow(e_DevId devId, byte devNum) {
            try {
                if (TimestampLatestUTCSeconds(devId, devNum, out var timestamp)) {
                    return MITEVEX.Utility.Core.Utility.DateTimeFromSNTP(timestamp, 0);
                }
            } catch(Exception ex) { Logger.E(Assembly.GetCallingAssembly().FullName, ex, base.GetType().FullName); }
            return DateTime.MinValue;
        }

        public bool TimestampLatestUTCSeconds(e_DevId devId, byte devNum, out uint timestamp) {
            return TimestampLatestUTCSeconds(devId, devNum, out timestamp, out _);
        }

        /// <summary>
        /// Succeeds only when both the parameter and the measure lookups succeed, and takes the
        /// later timestamp: measures 1000 and parameters 1200 give 1200. For switch, relay,
        /// controller and beagle the measure timestamp is 0, so the parameter one wins. The
        /// timezone offset always comes from parameters.
        /// </summary>
        public bool TimestampLatestUTCSeconds(e_DevId devId, byte devNum, out uint timestamp, out int timezoneOffset) {
            try {
                if (TimestampLatestParametersUTCSeconds(devId, devNum, out var _timestampParameters, out var _timezoneOffsetParameters, out var _lastCommandIdParameters)) {
                    if (TimestampLatestMeasuresUTCSeconds(devId, devNum, out var _timestampMeasures)) {
                        timestamp = _timestampMeasures > _timestampParameters ? _timestampMeasures : _timestampParameters;
                        timezoneOffset = _timezoneOffsetParameters;
                        return true;
                    }
                }
            } catch(Exception ex) { Logger.E(Assembly.GetCallingAssembly().FullName, ex, base.GetType().FullName); }
            // Reached on a failed lookup or a caught exception; both outputs are zeroed.
            timestamp = 0;
            timezoneOffset = 0;
            return false;
        }

        /// <summary>
        /// An SNTP failure is logged but not fatal: the device is then reported Online as long as
        /// it has a timestamp at all.
        /// </summary>
        public e_OnlineCloudStatus DeviceCloudCheck(e_DevId devId, byte devN) {
            bool _sntpAvailable = true;
            if (!SNTPProvider.SNTPCurrentTimestampUnixSeconds(out var current_timestamp)) {
                string _m = VolatileGatewayMac + " - DeviceCloudCheck SNTPCurrentTimestampUnixSeconds failed";
                Exception _e = null;
                string _c = "ApiController";
                Logger.E(_m, _e, _c);
                _sntpAvailable = false;
            }
            // Without a combined timestamp, meaning incomplete data, the result is Offline, and
            // this is checked before the SNTP result is used.
            bool _hasTimestamp = TimestampLatestUTCSeconds(devId, devN, out var _timestamp);
            if (!_hasTimestamp) {
                return e_OnlineCloudStatus.Offline;
            }
            if (!_sntpAvailable) {
                return e_OnlineCloudStatus.Online;
            }
            // A device timestamp equal to or ahead of the current time counts as Online; the
            // subtraction below runs only when the current time is larger, so it cannot go
            // negative.
            if (current_timestamp <= _timestamp) {
                int _diff = 0;
                // The value logged as ApiComplete is _hasTimestamp, which is always true at this
                // point.
                Logger.D(VolatileGatewayMac + $" C: {current_timestamp}, TS: {_timestamp}, D: {_diff}, ApiComplete: {_hasTimestamp}", "ApiController");
                return e_OnlineCloudStatus.Online;
            } else {
                // Example: current 10000 and timestamp 9300 give 700, above 660, so Offline;
                // timestamp 9400 gives 600, so Online; a difference of exactly 660 is still
                // Online.
                uint diff = (uint)(current_timestamp - _timestamp);
                Logger.D(VolatileGatewayMac + $" C: {current_timestamp}, TS: {_timestamp}, D: {diff}, ApiComplete: {_hasTimestamp}", "ApiController");
                if (diff > 660) {
                    return e_OnlineCloudStatus.Offline;
                } else {
                    return e_OnlineCloudStatus.Online;
                }
            }
        }

        /// <summary>
        /// Gated by ApiComplete so the extension conversions only run when the dictionaries hold
        /// data; the converted result is indexed by devNum, and any exception from conversion or
        /// indexing is logged and yields false.
        /// </summary>
        public bool TimestampLatestMeasuresUTCSeconds(e_DevId devId, byte devNum, out uint timestamp) {
            try {
                if (ApiComplete(devId, devNum)) {
                    switch (devId) {
                        case e_DevId.GIW01MR_CHRONO:
                            var _gimGiwMeasures = ((ApiGatewayRealtimeStatusExtensions.ToGIWMeasures(this)));
                            timestamp = _gimGiwMeasures[devNum].Timestamp;
                            return true;
                        case e_DevId.DTD_THERMO:
                            var _dtdMeasures = ((ApiGatewayRealtimeStatusExtensions.ToDTDMeasures(this)));
                            timestamp = _dtdMeasures[devNum].Timestamp;
                            return true;
                        // These ids carry no measure timestamp; returning true with 0 lets
                        // TimestampLatestUTCSeconds fall back to the parameter timestamp.
                        case e_DevId.GS001M_SWITCH:
                        case e_DevId.GS001M_RELE:
                        case e_DevId.GG0315_CONTROLLER:
                        case e_DevId.GDMBX1R_BEAGLE:
                            timestamp = 0;
                            return true;
                    }
                }
            } catch(Exception ex) { Logger.E(Assembly.GetCallingAssembly().FullName, ex, base.GetType().FullName); }
            timestamp = 0;
            return false;
        }

        /// <summary>
        /// Reads timestamp, timezone offset and last command id from the converted parameter set
        /// for devNum; unlisted ids and unmet dependencies fall through to zeroed outputs and
        /// false.
        /// </summary>
        public bool TimestampLatestParametersUTCSeconds(e_DevId devId, byte devNum, out uint timestamp, out int timezoneOffset, out byte lastCommandId) {
            try {
                if (ApiComplete(devId, devNum)) {
                    switch (devId) {
                        case e_DevId.GIW01MR_CHRONO:
                            var _gimGiwParameters = ((ApiGatewayRealtimeStatusExtensions.ToGIWParameters(this)));
                            timestamp = _gimGiwParameters[devNum].Timestamp;
                            timezoneOffset = _gimGiwParameters[devNum].TimeZoneOffset;
                            lastCommandId = _gimGiwParameters[devNum].LastCommandId;
                            return true;
                        case e_DevId.GS001M_SWITCH:
                            var _gimSgMainParameters = ((ApiGatewayRealtimeStatusExtensions.ToGSMainParameters(this)));
                            timestamp = _gimSgMainParameters[devNum].Timestamp;
                            timezoneOffset = _gimSgMainParameters[devNum].TimeZoneOffset;
                            var _g = _gimSgMainParameters[devNum];
                            lastCommandId = _g.LastCommandId;
                            return true;
                        // A relay borrows its timezone offset and last command id from switch
                        // device number 1, which must itself pass ApiComplete; only the timestamp
                        // comes from the relay's own parameters at devNum.
                        case e_DevId.GS001M_RELE:
                            if (ApiComplete(e_DevId.GS001M_SWITCH, 1)) {
                                var _gimSgMainParametersRele = (ApiGatewayRealtimeStatusExtensions.ToGSMainParameters(this));
                                timezoneOffset = _gimSgMainParametersRele[1].TimeZoneOffset;
                                var _grg = _gimSgMainParametersRele[1];
                                lastCommandId = _grg.LastCommandId;
                                var _giwSgReleParameters = ApiGatewayRealtimeStatusExtensions.ToGSReleParameters(this);
                                timestamp = _giwSgReleParameters[devNum].Timestamp;
                                return true;
                            }
                            // Without a complete switch 1, the break leads to the zeroed false
                            // result below.
                            break;
                        case e_DevId.GG0315_CONTROLLER:
                            var _ggGgParameters = ((ApiGatewayRealtimeStatusExtensions.ToGGParameters(this)));
                            timestamp = _ggGgParameters[devNum].Timestamp;
                            timezoneOffset = _ggGgParameters[devNum].TimeZoneOffset;
                            var _l = _ggGgParameters[devNum];
                            lastCommandId = _l.LastCommandId;
                            return true;
                        // A thermo device takes its timezone offset from controller number 1,
                        // which must pass ApiComplete, but its timestamp and last command id from
                        // its own parameters at devNum.
                        case e_DevId.DTD_THERMO:
                            if (ApiComplete(e_DevId.GG0315_CONTROLLER, 1)) {
                                var _ggGgParametersTD = ApiGatewayRealtimeStatusExtensions.ToGGParameters(this);
                                timezoneOffset = _ggGgParametersTD[1].TimeZoneOffset;
                                var _giwDtdParameters = ApiGatewayRealtimeStatusExtensions.ToDTDParameters(this);
                                timestamp = _giwDtdParameters[devNum].Timestamp;
                                var _q = _giwDtdParameters[devNum];
                                lastCommandId = _q.LastCommandId;
                                return true;
                            }
                            // Without a complete controller 1, the break leads to the zeroed false
                            // result.
                            break;
                        case e_DevId.GDMBX1R_BEAGLE:
                            var _gmxR1BeagleParameters = ApiGatewayRealtimeStatusExtensions.ToBeagleParameters(this);
                            timestamp = _gmxR1BeagleParameters[devNum].Timestamp;
                            timezoneOffset = _gmxR1BeagleParameters[devNum].TimeZoneOffset;
                            lastCommandId = _gmxR1BeagleParameters[devNum].LastCommandId;
                            return true;
                    }
                }
            } catch(Exception ex) { Logger.E(Assembly.GetCallingAssembly().FullName, ex, base.GetType().FullName); }
            timestamp = 0;
            timezoneOffset = 0;
            lastCommandId = 0;
            return false;
        }

        /// <summary>
        /// Counts only the outer device-id entries; a null dictionary prints as an empty count,
        /// e.g. "Measures: 2, Params: ".
        /// </summary>
        public override string ToString() => "" + $"Measures: {measures?.Count}" + $", Params: {parameters?.Count}";

        private string _idToken;
        /// <summary>
        /// Left out of both JSON outputs, like the volatile properties.
        /// </summary>
        [JsonIgnore, Newtonsoft.Json.JsonIgnore]
        public string IdToken { get => _idToken; set => _idToken = value; }
    }
}
