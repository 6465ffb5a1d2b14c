/*
 * Stands in for the real request provider: it answers gateway API calls from in-memory test
 * devices instead of the network, and hands account, public IP and guest-invite calls, plus the
 * ingress-typed posts, to a real RequestProvider. The constructor fills static lists and
 * dictionaries that every instance shares, so it must run before any GetAsync or PostAsync call
 * reads them. Each answer is built as a model, logged, serialized to JSON and then deserialized
 * into TResult, so callers get the same kind of object a real response would give. Real-time reads
 * change the stored status on each call so polled values drift, and parameter posts decode a
 * binary payload into that same stored status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ApiService.Models;
using static ApiService.Models.DataStructs;
using ApiService.Utility;
using ApiService.estensions;

using MITEVEX.Utility.Core;
using Microsoft.Extensions.Logging;



#nullable enable

namespace ApiService.Services
{
    /// <summary>
    /// Mock IRequestProvider whose data lives in static fields, so all instances read and change
    /// one shared set of test devices.
    /// </summary>
    public class RequestProviderRandom : IRequestProvider
    {
        /// <summary>
        /// Real provider used for every request this class does not simulate; it is created again
        /// by each constructor call.
        /// </summary>
        private static RequestProvider? request;
        /// <summary>
        /// Fixed test devices built once by the static constructor. Several share a MAC: the
        /// gateway and the three thermos use one, and the switch and both relays use another.
        /// </summary>
        private static ApiGateway? ChronoTest, TestGgGtw, TestGgDTD1, TestGgDTD2, TestGgDTD3, TestSWSt, TestSWRl1, TestSWRl2, TestBeagle;
        /// <summary>
        /// Device list served by gateway-list requests and changed by add, edit and delete posts.
        /// It may be the very list passed to the constructor.
        /// </summary>
        private static List<ApiGateway> ClusterTestData;
        /// <summary>
        /// Live status per gateway. Sub-devices such as thermos and relays have no key of their
        /// own; their values sit inside their gateway's entry.
        /// </summary>
        private static Dictionary<ApiGateway, ApiGatewayRealTimeStatus> ClusterTestRtStatusData;
        /// <summary>
        /// History per device, filled only for the chrono device.
        /// </summary>
        private static Dictionary<ApiGateway, ApiGatewayHistoryStatus> ClusterTestHistoryStatusData;

        /// <summary>
        /// When on, each simulated call awaits Random.Next(DELAY_MS_MIN, DELAY_MS_MAX), which gives
        /// 500 to 1499 ms because the upper bound is exclusive.
        /// </summary>
        private static readonly Boolean ENABLED_DELAY = false;           // Default: false - If true, simulate delay response from Thermos
        private static readonly Int32 DELAY_MS_MIN = 500;               // Default: 500 - Min delay response from Thermos
        private static readonly Int32 DELAY_MS_MAX = 1500;              // Default: 1500 - Max delay response from Thermos

        private static readonly Boolean ENABLED_ERROR = false;           // Default: false - If true, simulate http error response from THermos

        /// <summary>
        /// Written into every TimeZoneOffset field and timezone control this class builds; 7200
        /// seconds is two hours.
        /// </summary>
        private static readonly Int32 TIMEZONE_OFFSET_s = 7200; // Default: 7200 -               Set local time offset from GMT, in seconds

        /// <summary>
        /// Added to every timestamp this class writes, in seconds, so test clocks can be shifted
        /// away from real time.
        /// </summary>
        private static readonly Int32 TIMESTAMP_OFFSET_SEC = 0;          // Default: 0 - Offset in seconds of timestamp of the test Thermo devices

        /// <summary>
        /// Runs once before first use of the type, so the device objects are shared by all
        /// instances and each constructor only puts references to them into a new list.
        /// </summary>
        static RequestProviderRandom()
        {
            ChronoTest = new ApiGateway() { id = "test-device-01", mac_address = "0A0000000001", name = "Chrono Test", group = "TestGroup", subgroup = "TestSubgroup1", type = e_DevId.GIW01MR_CHRONO, number = 1, timezone = "UTC" };
            TestGgGtw = new ApiGateway() { id = "test-device-02", mac_address = "0A0000000002", name = "Gateway Test", group = "TestGroup", subgroup = "TestSubgroup1", type = e_DevId.GG0315_CONTROLLER, number = 1, timezone = "UTC" };
            TestGgDTD1 = new ApiGateway() { id = "test-device-03", mac_address = "0A0000000002", name = "Thermo Test 1", group = "TestGroup", subgroup = "TestSubgroup1", type = e_DevId.DTD_THERMO, number = 1, timezone = "UTC" };
            TestGgDTD2 = new ApiGateway() { id = "test-device-04", mac_address = "0A0000000002", name = "Thermo Test 2", group = "TestGroup", subgroup = "TestSubgroup1", type = e_DevId.DTD_THERMO, number = 2, timezone = "UTC" };
            TestGgDTD3 = new ApiGateway() { id = "test-device-05", mac_address = "0A0000000002", name = "Thermo Test 3", group = "TestGroup", subgroup = "TestSubgroup1", type = e_DevId.DTD_THERMO, number = 3, timezone = "UTC" };
            TestSWSt = new ApiGateway() { id = "test-device-06", mac_address = "0A0000000003", name = "Switch Test", group = "TestGroup", subgroup = "TestSubgroup2", type = e_DevId.GS001M_SWITCH, number = 1, timezone = "UTC" };
            TestSWRl1 = new ApiGateway() { id = "test-device-07", mac_address = "0A0000000003", name = "Relay Test 1", group = "TestGroup", subgroup = "TestSubgroup2", type = e_DevId.GS001M_RELE, number = 1, timezone = "UTC" };
            TestSWRl2 = new ApiGateway() { id = "test-device-08", mac_address = "0A0000000003", name = "Relay Test 2", group = "TestGroup", subgroup = "TestSubgroup2", type = e_DevId.GS001M_RELE, number = 2, timezone = "UTC" };
            TestBeagle = new ApiGateway() { id = "test-device-09", mac_address = "0A0000000004", name = "Alarm Test", group = "TestGroup", subgroup = "TestSubgroup3", type = e_DevId.GDMBX1R_BEAGLE, number = 1, timezone = "UTC" };
        }

        /// <summary>
        /// Passing gws serves that list as the device set; Add and Remove in PostAsync then change
        /// the caller's own list. Each call replaces all static state, so data changed by an
        /// earlier instance is discarded.
        /// </summary>
        public RequestProviderRandom(List<ApiGateway>? gws = null)
        {
            request = new RequestProvider();
            // ClusterTestData must be set before the loop below, because
            // RandomizeRealTimeParameterAPI scans it for sub-devices to embed.
            ClusterTestData = gws ?? new List<ApiGateway>() { ChronoTest!, TestGgGtw!, TestGgDTD1!, TestGgDTD2!, TestGgDTD3!, TestSWSt!, TestSWRl1!, TestSWRl2!, TestBeagle!, };
            ClusterTestRtStatusData = new Dictionary<ApiGateway, ApiGatewayRealTimeStatus>();
            ClusterTestHistoryStatusData = new Dictionary<ApiGateway, ApiGatewayHistoryStatus>();
            // Builds starting status for each device. Thermo and relay sub-devices are skipped
            // here because their gateway's entry already holds them.
            foreach (var gw in ClusterTestData)
            {
                try
                {
                    // Only chrono, switch, controller and alarm devices get a live status entry.
                    if (gw.DevId == e_DevId.GIW01MR_CHRONO || gw.DevId == e_DevId.GS001M_SWITCH || gw.DevId == e_DevId.GG0315_CONTROLLER || gw.DevId == e_DevId.GDMBX1R_BEAGLE)
                        ClusterTestRtStatusData.Add(gw, RandomizeRealTimeParameterAPI(gw.DevId, gw.DevNum));
                    // History is made only for the chrono device, which is why the null-forgiving
                    // operator is used on the result.
                    if (gw.DevId == e_DevId.GIW01MR_CHRONO)
                        ClusterTestHistoryStatusData.Add(gw, RandomizeHistoryStatus(gw.DevId, gw.DevNum)!);
                }
                catch (Exception ex)
                {
                    // A failure for one device, such as a duplicate key in a Dictionary.Add, is
                    // logged and the loop goes on, so that device just has no status entry.
                    Logger.E(ex, "");
                }
            }
        }

        /// <summary>
        /// Simulated GET. It picks a branch by the requested type and, for per-device calls, by the
        /// MAC cut from the URI. It then logs the JSON and deserializes it into TResult.
        /// </summary>
        public async Task<TResult> GetAsync<TResult>(string uri, string token = "", bool toApiException = true, bool log = true)
        {
            // Holds the JSON of the chosen answer; branches that find nothing leave it empty or
            // null and throw.
            var s = "";
            // These types are always served by the real provider, before any delay or error
            // simulation.
            if (typeof(TResult) == typeof(ApiAccount)
                || typeof(TResult) == typeof(ApiGuestInviteList)
                || typeof(TResult) == typeof(ApiPublicIP))
                return await request!.GetAsync<TResult>(uri, token, toApiException, log);
            else
                s = "";

            // The delay and error simulation below apply only to calls that were not forwarded.
            if (ENABLED_DELAY)
                await Task.Delay(new Random().Next(DELAY_MS_MIN, DELAY_MS_MAX));

            if (ENABLED_ERROR && new Random().Next(1, 10) == 0)
                throw new ApiException(HttpStatusCode.RequestTimeout, "48");

            // Gateway list: the current device list, including devices added or edited through
            // PostAsync.
            if (typeof(TResult) == typeof(ApiGatewayList))
            {
                // The wrapper holds a reference to the shared list, so it serializes whatever that
                // list holds now.
                ApiGatewayList _apiModel = new ApiGatewayList() { list = ClusterTestData };
                s = MITEVEX.Utility.Core.Utility.SerializeObject(_apiModel);
            }
            else if (typeof(TResult) == typeof(ApiGateway) && uri.Contains(ApiConstants.API_THERMO_GET(ApiConstants.API_V2)))
            {
                // Cuts the MAC out of the URI: it takes the text from where the route starts,
                // removes the route text and keeps the next 12 characters. For
                // "…/<route>0A0000000001/x" this gives "0A0000000001". Fewer than 12 characters
                // after the route makes Substring throw.
                var _mac = uri.Substring(uri.IndexOf(ApiConstants.API_THERMO_GET(ApiConstants.API_V2))).Replace(ApiConstants.API_THERMO_GET(ApiConstants.API_V2), "");
                _mac = _mac.Substring(0, 12);

                // The first match in list order wins. With the default devices, MAC 0A0000000002
                // finds the gateway and not the thermos that share it.
                var thermo = ClusterTestData.FirstOrDefault(du => du.mac_address == _mac);
                if (thermo != null)
                {
                    s = MITEVEX.Utility.Core.Utility.SerializeObject(thermo);
                }
                else
                {
                    // An unknown MAC is reported as an ApiException, as a failed real call would
                    // be.
                    throw new ApiException(HttpStatusCode.RequestTimeout, "FAIL");
                }
            }
            else if (typeof(TResult) == typeof(ApiGatewayRealTimeStatus))
            {
                // Same MAC cut as for the device read, but using the live-status route. If the
                // route text is absent, IndexOf gives -1 and Substring throws.
                var _mac = uri.Substring(uri.IndexOf(ApiConstants.API_THERMO_RT_STATUS(ApiConstants.API_V2))).Replace(ApiConstants.API_THERMO_RT_STATUS(ApiConstants.API_V2), "");
                _mac = _mac.Substring(0, 12);
                // Changes the stored status before serializing it, so each poll of the same MAC
                // returns updated values.
                RandomizeRealTime(_mac, out s);
                // RandomizeRealTime sets the output to null when no entry has this MAC, which
                // IsNullOrEmpty catches.
                if (String.IsNullOrEmpty(s)) throw new ApiException(HttpStatusCode.RequestTimeout, "HOUBS CLUSTER NOT FOUND!");
            }
            else if (typeof(TResult) == typeof(ApiGatewayHistoryStatus))
            {
                // Same MAC cut, using the history route.
                var _mac = uri.Substring(uri.IndexOf(ApiConstants.API_THERMO_HISTORY_STATUS(ApiConstants.API_V2))).Replace(ApiConstants.API_THERMO_HISTORY_STATUS(ApiConstants.API_V2), "");
                _mac = _mac.Substring(0, 12);
                // The first entry whose key has this MAC is serialized; in the default set only
                // the chrono device has history.
                foreach (var gw in ClusterTestHistoryStatusData)
                {
                    if (gw.Key.mac_address == _mac)
                    {
                        s = MITEVEX.Utility.Core.Utility.SerializeObject(gw.Value);
                        break;
                    }
                }
                if (String.IsNullOrEmpty(s)) throw new ApiException(HttpStatusCode.RequestTimeout, "HOUBS CLUSTER HISTORY NOT FOUND!");
            }
            else if (typeof(TResult) == typeof(ApiGuestInviteList))
            {
                var list = new ApiGuestInviteList() { invites = new List<ApiGuestInvite>() };
                s = MITEVEX.Utility.Core.Utility.SerializeObject(list);
            }

            // Logs the JSON under the name of the calling method, via CallerMemberName.
            PrintGeneratedResponseFromMockServer(s, uri);

            // Deserializing on a pool thread hands back a fresh TResult built from the JSON, not
            // the stored model itself. ConfigureAwait(false) means the continuation does not
            // return to the captured context.
            return await Task.Run(() => MITEVEX.Utility.Core.Utility.DeserializeObject<TResult>(s)).ConfigureAwait(false);
        }

        /// <summary>
        /// Finds the first live-status entry whose key has the given MAC, moves its values forward
        /// and returns the stored instance itself. Later changes to that instance therefore show up
        /// in every later read.
        /// </summary>
        public ApiGatewayRealTimeStatus? RandomizeRealTime(String mac_address, out String serialized)
        {
            foreach (var gw in ClusterTestRtStatusData!)
            {
                if (gw.Key.mac_address == mac_address)
                {
                    SetThermoRtMeasures(gw.Key.DevId, gw.Value);
                    serialized = MITEVEX.Utility.Core.Utility.SerializeObject(gw.Value);
                    return gw.Value;
                }
            }
            // No match gives a null result and null serialized text; GetAsync turns that into an
            // ApiException.
            serialized = null!;
            return null!;
        }

        /// <summary>
        /// Simulated POST. It picks a branch by the runtime type of data: a gateway is added,
        /// edited or deleted by GMAC, gateway parameters are applied to live status, and an alarm
        /// list is filled and echoed back. Any other type leaves the JSON empty.
        /// </summary>
        public async Task<TResult> PostAsync<TResult>(string uri, TResult data, string token = "", bool toApiException = true, bool log = true)
        {
            var s = "";
            // These types are forwarded to the real provider before any simulation.
            if (typeof(TResult) == typeof(ApiAccount) || typeof(TResult) == typeof(ApiPublicIP) || typeof(TResult) == typeof(ApiGuestInvite))
                return await request!.PostAsync(uri, data, token, toApiException, log);
            else
                s = "";

            if (ENABLED_DELAY)
                await Task.Delay(new Random().Next(DELAY_MS_MIN, DELAY_MS_MAX));

            // With error simulation on, Next(0, 10) returns 0 for about one call in ten, which
            // throws a timeout.
            if (ENABLED_ERROR && new Random().Next(0, 10) == 0)
                throw new ApiException(HttpStatusCode.RequestTimeout, "48");

            var gw = data as ApiGateway;
            if (gw != null)
            {
                if (uri.Contains(ApiConstants.API_THERMO_ADD(ApiConstants.API_V2)))
                {
                    // Adding a device whose GMAC is already listed is refused.
                    if (ClusterTestData.FirstOrDefault(du => du.GMAC == gw.GMAC) != null)
                    {
                        throw new ApiException(HttpStatusCode.RequestTimeout, "FAIL");
                    }
                    else
                    {
                        // Only the device list grows. No live status or history entry is made, so
                        // status reads for a new MAC fail unless an existing device already has
                        // it.
                        ClusterTestData.Add(gw);

                        s = MITEVEX.Utility.Core.Utility.SerializeObject(gw);
                    }
                }
                else if (uri.Contains(ApiConstants.API_THERMO_EDIT(ApiConstants.API_V2)))
                {
                    var thermo = ClusterTestData.FirstOrDefault(du => du.GMAC == gw.GMAC);
                    if (thermo != null)
                    {
                        // Edit swaps in the posted object by removing the old one and appending
                        // the new one, which moves the device to the end of the list. That changes
                        // which device a later MAC lookup with FirstOrDefault finds first.
                        ClusterTestData.Remove(thermo);
                        ClusterTestData.Add(gw);

                        s = MITEVEX.Utility.Core.Utility.SerializeObject(gw);
                    }
                    else
                    {
                        throw new ApiException(HttpStatusCode.RequestTimeout, "FAIL");
                    }
                }
                else if (uri.Contains(ApiConstants.API_THERMO_DELETE(ApiConstants.API_V2)) || uri.Contains(ApiConstants.API_THERMO_DISASSOC(ApiConstants.API_V2)))
                {
                    // Delete and disassociate act the same way.
                    var thermo = ClusterTestData.FirstOrDefault(du => du.GMAC == gw.GMAC);
                    if (thermo != null)
                    {
                        // Only the list entry goes; status and history entries keyed by the old
                        // object stay, so status reads by MAC still succeed.
                        ClusterTestData.Remove(thermo);

                        // The answer is the stored device that was removed, not the posted object.
                        s = MITEVEX.Utility.Core.Utility.SerializeObject(thermo);
                    }
                    else
                    {
                        throw new ApiException(HttpStatusCode.RequestTimeout, "FAIL");
                    }
                }
            }
            else
            {
                var p = data as ApiGatewayParameters;
                if (p != null)
                {
                    // There is no break, so every live-status entry whose key has this MAC gets
                    // the parameters, and each match writes the same success answer.
                    foreach (var gw2 in ClusterTestRtStatusData!)
                    {
                        if (gw2.Key.mac_address == p.mac_address)
                        {
                            // Decodes the posted payload and writes its values into the stored
                            // status that later GetAsync reads return.
                            SetThermoParameters(p, gw2.Value);

                            // The answer carries only the success result, not the values that were
                            // applied.
                            var new_parameters = new ApiGatewayParameters() { result = ApiConstants.API_RES_SUCCESS };
                            s = MITEVEX.Utility.Core.Utility.SerializeObject(new_parameters);
                        }
                    }
                    // If no entry had the MAC, the JSON is still empty and a not-found
                    // ApiException is thrown.
                    if (String.IsNullOrEmpty(s)) throw new ApiException(HttpStatusCode.RequestTimeout, "HOUBS CLUSTER NOT FOUND!");
                }
                else
                {
                    var p2 = data as ApiBeagleAlarmList;
                    if (p2 != null)
                    {
                        if (uri.Contains(ApiConstants.API_ALARM_LIST(ApiConstants.API_V2)))
                        {
                            var enable_alarms = false;
                            if (!enable_alarms)
                            {
                                // The posted alarms are replaced by three fixed entries that carry
                                // only fixed timestamps.
                                p2.alarms = new List<ApiBeagleAlarm>()
                                {
                                    new ApiBeagleAlarm(){timestamp = 1616079801, },
                                    new ApiBeagleAlarm(){timestamp = 1616073941, },
                                    new ApiBeagleAlarm(){timestamp = 1616066401, },
                                };
                            }
                            else
                            {
                                p2.alarms = new List<ApiBeagleAlarm>();
                            }
                        }
                        // The result is set and the posted object echoed back for any alarm-list
                        // post, whether or not the URI is the alarm-list route.
                        p2.result = ApiConstants.API_RES_SUCCESS;
                        s = MITEVEX.Utility.Core.Utility.SerializeObject(p2);
                    }
                }
            }

            PrintGeneratedResponseFromMockServer(s, uri);
            return await Task.Run(() => MITEVEX.Utility.Core.Utility.DeserializeObject<TResult>(s)).ConfigureAwait(false);
        }

        /// <summary>
        /// Ingress-typed posts are never simulated; they go straight to the real provider.
        /// </summary>
        public Task<TResult> PostAsync<TResult, TIngress>(string uri, TIngress data, string token = "", bool toApiException = true, bool log = true)
        {
            return request!.PostAsync<TResult, TIngress>(uri, data, token, toApiException, log);
        }

        /// <summary>
        /// Posts that return raw text are always forwarded to the real provider.
        /// </summary>
        public Task<string> PostAsyncToString<TIngress>(string uri, TIngress data, string token = "", string mediaType = "application/json", bool toApiException = true, bool log = true)
        {
            return request!.PostAsyncToString(uri, data, token, mediaType, toApiException, log);
        }

        /// <summary>
        /// Builds the first live status for one gateway as nested dictionaries: device type, then
        /// device number, then control id, then string value. The parameter part holds the gateway
        /// and its sub-devices; the measure part exists only for the chrono and controller devices.
        /// </summary>
        private static ApiGatewayRealTimeStatus RandomizeRealTimeParameterAPI(e_DevId devid, byte devnum)
        {
            var gw = new ApiGatewayRealTimeStatus();
            switch (devid)
            {
                case e_DevId.GIW01MR_CHRONO:
                    {
                        gw.parameters = new Dictionary<e_DevId, Dictionary<byte, Dictionary<e_ControlId, String>>>();
                        gw.parameters.Add(e_DevId.GIW01MR_CHRONO,
                            new Dictionary<byte, Dictionary<e_ControlId, string>>());
                        gw.parameters![e_DevId.GIW01MR_CHRONO].Add(devnum, RandomizeGIWParameters(e_DevId.GIW01MR_CHRONO));
                    }
                    break;
                // A switch gets its own parameters plus one entry for every relay in the whole
                // device list, keyed by relay number, whatever that relay's MAC.
                case e_DevId.GS001M_SWITCH:
                    {
                        gw.parameters = new Dictionary<e_DevId, Dictionary<byte, Dictionary<e_ControlId, String>>>();
                        gw.parameters.Add(e_DevId.GS001M_SWITCH,
                            new Dictionary<byte, Dictionary<e_ControlId, string>>());
                        gw.parameters.Add(e_DevId.GS001M_RELE,
                            new Dictionary<byte, Dictionary<e_ControlId, string>>());
                        gw.parameters![e_DevId.GS001M_SWITCH].Add(devnum, RandomizeGIWParameters(e_DevId.GS001M_SWITCH));
                        // Two relays with the same number would make Add throw; the constructor's
                        // catch then leaves the switch without status.
                        foreach (var gw_ in ClusterTestData)
                        {
                            if (gw_.DevId == e_DevId.GS001M_RELE)
                                gw.parameters![e_DevId.GS001M_RELE].Add(gw_.DevNum, RandomizeGIWParameters(e_DevId.GS001M_RELE));
                        }
                    }
                    break;
                // A controller gets its own parameters plus one entry per thermo in the device
                // list; the defaults give thermo keys 1, 2 and 3.
                case e_DevId.GG0315_CONTROLLER:
                    {
                        gw.parameters = new Dictionary<e_DevId, Dictionary<byte, Dictionary<e_ControlId, String>>>();
                        gw.parameters.Add(e_DevId.GG0315_CONTROLLER,
                            new Dictionary<byte, Dictionary<e_ControlId, string>>());
                        gw.parameters.Add(e_DevId.DTD_THERMO,
                            new Dictionary<byte, Dictionary<e_ControlId, string>>());
                        gw.parameters![e_DevId.GG0315_CONTROLLER].Add(devnum, RandomizeGIWParameters(e_DevId.GG0315_CONTROLLER));
                        foreach (var gw_ in ClusterTestData)
                        {
                            if (gw_.DevId == e_DevId.DTD_THERMO)
                                gw.parameters![e_DevId.DTD_THERMO].Add(gw_.DevNum, RandomizeGIWParameters(e_DevId.DTD_THERMO));
                        }
                    }
                    break;
                case e_DevId.GDMBX1R_BEAGLE:
                    {
                        gw.parameters = new Dictionary<e_DevId, Dictionary<byte, Dictionary<e_ControlId, String>>>();
                        gw.parameters.Add(e_DevId.GDMBX1R_BEAGLE,
                            new Dictionary<byte, Dictionary<e_ControlId, string>>());
                        gw.parameters![e_DevId.GDMBX1R_BEAGLE].Add(devnum, RandomizeGIWParameters(e_DevId.GDMBX1R_BEAGLE));
                    }
                    break;
                default:
                    break;
            }
            // Measures are built only for the chrono device and the controller. Other types keep
            // whatever default the measures member has.
            switch (devid)
            {
                case e_DevId.GIW01MR_CHRONO:
                    gw.measures = new Dictionary<e_DevId, Dictionary<byte, Dictionary<e_ControlId, string>>>();
                    gw.measures.Add(e_DevId.GIW01MR_CHRONO,
                        new Dictionary<byte, Dictionary<e_ControlId, string>>());
                    gw.measures![e_DevId.GIW01MR_CHRONO].Add(devnum, RandomizeGIWMeasures(e_DevId.GIW01MR_CHRONO));
                    break;
                case e_DevId.GG0315_CONTROLLER:
                    // Controller measures hold only a thermo key, one entry per thermo, and no
                    // entry for the controller itself.
                    gw.measures = new Dictionary<e_DevId, Dictionary<byte, Dictionary<e_ControlId, string>>>();
                    gw.measures.Add(e_DevId.DTD_THERMO,
                        new Dictionary<byte, Dictionary<e_ControlId, string>>());
                    foreach (var gw_ in ClusterTestData)
                    {
                        if (gw_.DevId == e_DevId.DTD_THERMO)
                            gw.measures![e_DevId.DTD_THERMO].Add(gw_.DevNum, RandomizeGIWMeasures(e_DevId.DTD_THERMO));
                    }
                    break;
                default:
                    break;
            }

            return gw;
        }

        /// <summary>
        /// Moves a stored status forward in place on each read: chrono measures drift and get a
        /// fresh timestamp, and alarm state may flip. Other device types are left as they are.
        /// </summary>
        private static void SetThermoRtMeasures(e_DevId devid, ApiGatewayRealTimeStatus gw)
        {
            switch (devid)
            {
                case e_DevId.GIW01MR_CHRONO:
                    // Chrono: runs only when both measures and parameters already have entries.
                    if (gw?.measures?.Count > 0 && gw?.parameters?.Count > 0)
                    {
                        var parameters = gw.ToGIWParameters();
                        var measures = gw.ToGIWMeasures();
                        if (measures?.Count > 0)
                        {
                            // The device counts as off when its SummerWinter parameter equals the
                            // Off state. Entry 1 is read, and all writes below go to device number
                            // 1.
                            var OnOFF = (((ThermoParameters)parameters![1]).SummerWinter == (ushort)e_ThermoState.Off);
                            // Temperature moves by at most 2 per call; see
                            // RandomizeEnvTemperature.
                            var t_env = RandomizeEnvTemperature(((ThermoMeasures)measures[1]).TempEnv);
                            // The current setpoint is worked out from the stored measures and
                            // parameters at the present UTC time.
                            var t_set = ApiUtility.GetCurrentThermostatSetpoint((ThermoMeasures)measures[1], (ThermoParameters)parameters![1], DateTime.UtcNow);
                            gw.measures[devid][1][e_ControlId.Timestamp] = Convert.ToString(MITEVEX.Utility.Core.Utility.DateTimeToSNTP(DateTime.UtcNow) + TIMESTAMP_OFFSET_SEC);
                            gw.measures![devid][1][e_ControlId.Temperature] = Convert.ToString(t_env);
                            gw.measures![devid][1][e_ControlId.SetPointCurrent] = Convert.ToString(t_set);
                            // Uses the same flag options as the first measures, so only bit 0
                            // changes. For example, off, setpoint 200 and temperature 190 gives
                            // 4097.
                            gw.measures![devid][1][e_ControlId.Flags] = Convert.ToString(CalculateFlags((bool)OnOFF!, (short)t_set!, (short)t_env!, true, false, true, false));
                        }
                        // The parameter timestamp is refreshed as well, so both parts look freshly
                        // reported.
                        if (parameters?.Count > 0)
                            gw.parameters[devid][1][e_ControlId.Timestamp] = Convert.ToString(MITEVEX.Utility.Core.Utility.DateTimeToSNTP(DateTime.UtcNow) + TIMESTAMP_OFFSET_SEC);
                    }
                    break;
                case e_DevId.GDMBX1R_BEAGLE:
                    // Alarm device: runs only when the raw parameters exist and ToBeagleParameters
                    // gives a non-empty result.
                    if (gw?.parameters?.Count > 0 && gw?.ToBeagleParameters()?.Count > 0)
                    {
                        Random rd = new Random();
                        // Next(0, 4) is 0 in about one read out of four, and only then are the
                        // alarm bits chosen again.
                        Boolean state = rd.Next(0, 4) == 0;
                        // A value that does not parse leaves the status or alarm at 0.
                        byte.TryParse(gw.parameters![e_DevId.GDMBX1R_BEAGLE][1][e_ControlId.Beagle_Status], out var s);
                        byte.TryParse(gw.parameters![e_DevId.GDMBX1R_BEAGLE][1][e_ControlId.Beagle_Alarm], out var a);
                        if (state)
                        {
                            // Bit 0 and bit 1 are each chosen by a coin flip. Flips of 1 and 1
                            // give 1 | 2 = 3.
                            a = (byte)((byte)(rd.Next(0, 2) & 0b1) | ((byte)(rd.Next(0, 2) << 1) & 0b10));
                        }
                        // Whenever alarm bit 0 is set, the status is forced to 0.
                        if ((a & 0b1) == 1)
                        {
                            s = (byte)(0);
                        }
                        gw.parameters![e_DevId.GDMBX1R_BEAGLE][1][e_ControlId.Timestamp] = Convert.ToString(MITEVEX.Utility.Core.Utility.DateTimeToSNTP(DateTime.UtcNow) + TIMESTAMP_OFFSET_SEC);
                        gw.parameters![e_DevId.GDMBX1R_BEAGLE][1][e_ControlId.Beagle_Status] = Convert.ToString(s);
                        gw.parameters![e_DevId.GDMBX1R_BEAGLE][1][e_ControlId.Beagle_Alarm] = Convert.ToString(a);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Decodes a base64 parameter payload into stored status. Byte 0 is the device type, byte 1
        /// the device number, and bytes 2–5 are skipped. After that come records of one control id
        /// byte and its value. The stored status must already have the decoded type and number, or
        /// the dictionary indexer throws KeyNotFoundException.
        /// </summary>
        private static void SetThermoParameters(ApiGatewayParameters p, ApiGatewayRealTimeStatus gw)
        {
            var byteArray = Convert.FromBase64String(p.data!);
            // A payload of 10 bytes or fewer changes nothing.
            if (byteArray.Length <= 10) return;
            var devid = (e_DevId)byteArray[0];
            var devnum = byteArray[1];
            // Each branch moves i past its own record: 3 for a 16-bit value, 169 for a 168-byte
            // schedule, 2 for a one-byte value. The final byte is never read as a control id.
            // Example: bytes 6–8 being [SetpointManual id, 0xCD, 0x00] store "205" on a
            // little-endian machine and move i from 6 to 9.
            for (int i = 6; i < byteArray.Length - 1;)
            {
                var ControlsID = byteArray[i];
                // A zero id is logged and ends decoding; fields decoded before it stay written.
                if (ControlsID == 0)
                {
                    PrintGeneratedResponseFromMockServer("Unknown control id: " + ControlsID.ToString(), byteArray);
                    return;
                }
                // Ids are looked up by field name for the decoded device type, and the value is
                // stored under that type's API id for the same field.
                if (ControlsID == DataStructs.GetControlsId(devid, "Thermostat_Parameters_OnOff"))
                {
                    // BitConverter reads two bytes in the machine's byte order. Some fields here
                    // are read as unsigned and others, such as the manual and warm setpoints, as
                    // signed.
                    gw.parameters[devid][devnum][DataStructs.GetApiId(devid, "Thermostat_Parameters_OnOff")] = BitConverter.ToUInt16(byteArray, i + 1).ToString();
                    i += 3;
                }
                else if (ControlsID == DataStructs.GetControlsId(devid, "Thermostat_Parameters_Functioning"))
                {
                    gw.parameters[devid][devnum][DataStructs.GetApiId(devid, "Thermostat_Parameters_Functioning")] = BitConverter.ToUInt16(byteArray, i + 1).ToString();
                    i += 3;
                }
                else if (ControlsID == DataStructs.GetControlsId(devid, "Thermostat_Parameters_SummerWinter"))
                {
                    gw.parameters[devid][devnum][DataStructs.GetApiId(devid, "Thermostat_Parameters_SummerWinter")] = BitConverter.ToUInt16(byteArray, i + 1).ToString();
                    i += 3;
                }
                else if (ControlsID == DataStructs.GetControlsId(devid, "Thermostat_Parameters_Boost"))
                {
                    gw.parameters[devid][devnum][DataStructs.GetApiId(devid, "Thermostat_Parameters_Boost")] = BitConverter.ToUInt16(byteArray, i + 1).ToString();
                    i += 3;
                }
                else if (ControlsID == DataStructs.GetControlsId(devid, "Thermostat_Parameters_SetpointManual"))
                {
                    gw.parameters[devid][devnum][DataStructs.GetApiId(devid, "Thermostat_Parameters_SetpointManual")] = BitConverter.ToInt16(byteArray, i + 1).ToString();
                    i += 3;
                }
                else if (ControlsID == DataStructs.GetControlsId(devid, "Thermostat_Parameters_ScheduleWinter"))
                {
                    var scheduleWinter = new Byte[168];
                    // Copies the 168 schedule bytes, one per hour of 24 × 7, and stores them as
                    // base64. Array.Copy throws if fewer than 168 bytes follow the id.
                    Array.Copy(byteArray, i + 1, scheduleWinter, 0, 168);
                    gw.parameters[devid][devnum][DataStructs.GetApiId(devid, "Thermostat_Parameters_ScheduleWinter")] = Convert.ToBase64String(scheduleWinter);
                    i += 169;
                }
                else if (ControlsID == DataStructs.GetControlsId(devid, "Thermostat_Parameters_ScheduleSummer"))
                {
                    var scheduleSummer = new Byte[168];
                    Array.Copy(byteArray, i + 1, scheduleSummer, 0, 168);
                    gw.parameters[devid][devnum][DataStructs.GetApiId(devid, "Thermostat_Parameters_ScheduleSummer")] = Convert.ToBase64String(scheduleSummer);
                    i += 169;
                }
                else if (ControlsID == DataStructs.GetControlsId(devid, "Thermostat_Parameters_SetpointWarmDefrost"))
                {
                    gw.parameters[devid][devnum][DataStructs.GetApiId(devid, "Thermostat_Parameters_SetpointWarmDefrost")] = BitConverter.ToInt16(byteArray, i + 1).ToString();
                    i += 3;
                }
                else if (ControlsID == DataStructs.GetControlsId(devid, "Thermostat_Parameters_SetpointWarmEconomy"))
                {
                    gw.parameters[devid][devnum][DataStructs.GetApiId(devid, "Thermostat_Parameters_SetpointWarmEconomy")] = BitConverter.ToInt16(byteArray, i + 1).ToString();
                    i += 3;
                }
                else if (ControlsID == DataStructs.GetControlsId(devid, "Thermostat_Parameters_SetpointWarmComfort"))
                {
                    gw.parameters[devid][devnum][DataStructs.GetApiId(devid, "Thermostat_Parameters_SetpointWarmComfort")] = BitConverter.ToInt16(byteArray, i + 1).ToString();
                    i += 3;
                }
                else if (ControlsID == DataStructs.GetControlsId(devid, "Thermostat_Parameters_SetpointCoolEconomy"))
                {
                    gw.parameters[devid][devnum][DataStructs.GetApiId(devid, "Thermostat_Parameters_SetpointCoolEconomy")] = BitConverter.ToInt16(byteArray, i + 1).ToString();
                    i += 3;
                }
                else if (ControlsID == DataStructs.GetControlsId(devid, "Thermostat_Parameters_SetpointCoolComfort"))
                {
                    gw.parameters[devid][devnum][DataStructs.GetApiId(devid, "Thermostat_Parameters_SetpointCoolComfort")] = BitConverter.ToUInt16(byteArray, i + 1).ToString();
                    i += 3;
                }
                else if (ControlsID == DataStructs.GetControlsId(devid, "Thermostat_Parameters_SetpointCoolManual"))
                {
                    gw.parameters[devid][devnum][DataStructs.GetApiId(devid, "Thermostat_Parameters_SetpointCoolManual")] = BitConverter.ToUInt16(byteArray, i + 1).ToString();
                    i += 3;
                }
                else if (ControlsID == DataStructs.GetControlsId(devid, "Thermostat_Parameters_Schedule"))
                {
                    var schedule = new Byte[168];
                    Array.Copy(byteArray, i + 1, schedule, 0, 168);
                    gw.parameters[devid][devnum][DataStructs.GetApiId(devid, "Thermostat_Parameters_Schedule")] = Convert.ToBase64String(schedule);
                    i += 169;
                }
                else if (ControlsID == DataStructs.GetControlsId(devid, "Thermostat_Parameters_SetpointWarmManual"))
                {
                    gw.parameters[devid][devnum][DataStructs.GetApiId(devid, "Thermostat_Parameters_SetpointWarmManual")] = BitConverter.ToUInt16(byteArray, i + 1).ToString();
                    i += 3;
                }
                else if (ControlsID == DataStructs.GetControlsId(devid, "Thermostat_Parameters_GTimezone"))
                {
                    // The timezone is a single byte, so its record is two bytes long.
                    gw.parameters[devid][devnum][DataStructs.GetApiId(devid, "Thermostat_Parameters_GTimezone")] = byteArray[i + 1].ToString();
                    i += 2;
                }
                else
                {
                    // An id that matches no known field is logged and ends decoding, because its
                    // length is unknown and the records after it cannot be found.
                    PrintGeneratedResponseFromMockServer("Unknown control id: " + ControlsID.ToString(), byteArray);
                    return;
                }
            }
        }

        /// <summary>
        /// Gives null for any type but the chrono device. Otherwise it returns an empty history
        /// keyed by device type (as a byte), then device number, with no samples.
        /// </summary>
        private static ApiGatewayHistoryStatus? RandomizeHistoryStatus(e_DevId devid, byte devnum)
        {
            if (devid != e_DevId.GIW01MR_CHRONO)
                return null;
            var history = new Dictionary<byte, Dictionary<uint, Dictionary<uint, ushort>>>() { { devnum, new Dictionary<uint, Dictionary<uint, ushort>>() } };
            return new ApiGatewayHistoryStatus() { measures = new Dictionary<byte, Dictionary<byte, Dictionary<uint, Dictionary<uint, ushort>>>>() { { (byte)devid, history } } };
        }

        /// <summary>
        /// Writes a debug log of the caller's name, the URI and the JSON. A byte-array argument is
        /// logged through its ToString, which gives its type name, not its bytes.
        /// </summary>
        private static void PrintGeneratedResponseFromMockServer(string data, object? uri, [CallerMemberName] string func = "RANDOM_REQ_PROV")
        {
            Logger.D(func + " \nURL: '" + (uri != null ? uri.ToString() : null) + "'\nJson generated by mock server:\n" + data, "");
        }
        #region Random definition
        /// <summary>
        /// Builds switch main parameters for device number 1. The timestamp is set only when the
        /// SNTP provider returns the current time; otherwise it keeps its default.
        /// </summary>
        public static SwitchMainParameters RandomSwitchMainParameter()
        {
            var devid = e_DevId.GS001M_SWITCH;
            var devnum = (byte)1;
            var mainParameter = new SwitchMainParameters()
            {
                DeviceID = devid,
                DeviceNumber = devnum,
            };
            if (SNTPProvider.SNTPCurrentTimestampUnixSeconds(out var timestamp))
                mainParameter.Timestamp = (uint)(timestamp + TIMESTAMP_OFFSET_SEC);
            mainParameter.TimeZoneOffset = TIMEZONE_OFFSET_s;
            return mainParameter;
        }

        /// <summary>
        /// Builds relay parameters for the given number. A null switchOn or scheduleOn is first
        /// chosen by a coin flip, so the if/else pairs always run one branch.
        /// </summary>
        public static SwitchReleParameters RandomSwitchReleParameter(byte devnum, bool? switchOn = null, bool? scheduleOn = null)
        {
            var devid = e_DevId.GS001M_RELE;
            var releParameter = new SwitchReleParameters()
            {
                DeviceID = devid,
                DeviceNumber = devnum,
            };
            if (SNTPProvider.SNTPCurrentTimestampUnixSeconds(out var timestamp))
            {
                releParameter.Timestamp = (uint)(timestamp + TIMESTAMP_OFFSET_SEC);
            }
            if (switchOn == null)
            {
                // Next(0, 2) returns 0 or 1, so true and false are about equally likely.
                switchOn = new Random().Next(0, 1+1) ==1;
            }
            if (scheduleOn == null)
            {
                scheduleOn = new Random().Next(0, 1 + 1) == 1;
            }
            if (switchOn == true)
            {
                releParameter.SetReleOn();
            }
            else if (switchOn == false)
            {
                releParameter.SetReleOff();
            }
            if (scheduleOn == true)
            {
                releParameter.SetScheduleOn();
            }
            else if (scheduleOn == false)
            {
                releParameter.SetScheduleOff();
            }
            return releParameter;
        }

        /// <summary>
        /// Random chrono measures for device 1: setpoint 180–219, temperature 120–319 and flags 0
        /// or 1, as Random.Next's upper bound is exclusive.
        /// </summary>
        public static ThermoMeasures RandomGIWMeasures()
        {
            var devid = e_DevId.GIW01MR_CHRONO;
            var devnum = (byte)1;
            Random rd = new Random();
            var meas = new ThermoMeasures()
            {
                DeviceID = (Byte)devid,
                DeviceNumber = devnum,
            };
            if (SNTPProvider.SNTPCurrentTimestampUnixSeconds(out var timestamp))
                meas.Timestamp = (uint)(timestamp + TIMESTAMP_OFFSET_SEC);
            meas.SetpointCurrent = (Int16)rd.Next(180, 220);
            meas.TempEnv = (Int16)rd.Next(120, 320);
            meas.Flags = (UInt16)rd.Next(2);

            return meas;
        }

        /// <summary>
        /// Random chrono parameters for device 1. Each setpoint is drawn from 180–219, each
        /// switch-like field is 0 or 1, and boost is 0–89 minutes.
        /// </summary>
        public static ThermoParameters RandomGIWParameters()
        {
            var devid = e_DevId.GIW01MR_CHRONO;
            var devnum = (byte)1;
            Random rd = new Random();
            var param = new ThermoParameters()
            {
                DeviceID = (Byte)devid,
                DeviceNumber = devnum,
            };
            if (SNTPProvider.SNTPCurrentTimestampUnixSeconds(out var timestamp))
                param.Timestamp = (uint)(timestamp + TIMESTAMP_OFFSET_SEC);
            param.TimeZoneOffset = TIMEZONE_OFFSET_s;
            param.OnOff = (UInt16)rd.Next(2);
            param.Functioning = (UInt16)rd.Next(2);
            param.SummerWinter = (UInt16)rd.Next(2);
            param.SetpointWarmDefrost = (Int16)rd.Next(180, 220);
            param.SetpointManual = (Int16)rd.Next(180, 220);
            param.SetpointWarmComfort = (Int16)rd.Next(180, 220);
            param.SetpointWarmRedux = (Int16)rd.Next(180, 220);
            param.SetpointWarmMiddle = (Int16)rd.Next(180, 220);
            param.SetpointCoolComfort = (Int16)rd.Next(180, 220);
            param.SetpointCoolRedux = (Int16)rd.Next(180, 220);
            param.SetpointCoolMiddle = (Int16)rd.Next(180, 220);
            // The schedules are 168 random bytes each, one per hour of a week, filled by
            // NextBytes.
            param.ScheduleWeekSummer = new Byte[168];
            rd.NextBytes(param.ScheduleWeekSummer);
            param.ScheduleWeekWinter = new Byte[168];
            rd.NextBytes(param.ScheduleWeekWinter);
            param.BoostCountdownMinutes = (UInt16)rd.Next(0, 90);
            // ThermostatParams is left as 16 zero bytes.
            param.ThermostatParams = new Byte[16];

            return param;
        }

        /// <summary>
        /// Thermo measures for the given number. A null setpoint or temperature is replaced by a
        /// random one in the same ranges as the chrono measures.
        /// </summary>
        public static GGDTDMeasures RandomDTDMeasures(byte dev_num, Int16? setpoint, Int16? tEnv)
        {
            var devid = e_DevId.DTD_THERMO;
            Random rd = new Random();
            var meas = new GGDTDMeasures()
            {
                DeviceID = (Byte)devid,
                DeviceNumber = dev_num,
            };
            if (SNTPProvider.SNTPCurrentTimestampUnixSeconds(out var timestamp))
                meas.Timestamp = (uint)(timestamp + TIMESTAMP_OFFSET_SEC);
            meas.SetpointCurrent = setpoint ?? (Int16)rd.Next(180, 220);
            meas.TempEnv = tEnv ?? (Int16)rd.Next(120, 320);

            return meas;
        }

        /// <summary>
        /// Random starting temperature, 180 to 239.
        /// </summary>
        private static Int16 RandomizeEnv()
        {
            var rd = new Random();
            return (Int16)rd.Next(180, 240);
        }
        /// <summary>
        /// Makes the temperature drift. Next(1, 5) picks 1 to 4, and only 1 changes the value, so
        /// about one call in four. Below 250 the value rises when it is at or below 180 and
        /// otherwise has an even chance to rise; from 250 up it falls. Each step is 1 or 2, so 180
        /// becomes 181 or 182, and 250 becomes 248 or 249.
        /// </summary>
        private static Int16 RandomizeEnvTemperature(Int16 tempEnv)
        {
            var rd = new Random();
            switch (rd.Next(1, 5))
            {
                case 1:
                    if (tempEnv < 250 && (tempEnv <= 180 || rd.Next(0, 2) == 0))
                        return tempEnv += (Int16)rd.Next(1, 3);
                    else
                        return tempEnv -= (Int16)rd.Next(1, 3);
                default:
                    break;
            }
            return tempEnv;
        }

        /// <summary>
        /// First measure maps. The chrono and thermo types get a random temperature and a fixed
        /// setpoint of 182; any other type gets an empty map.
        /// </summary>
        private static Dictionary<e_ControlId, String> RandomizeGIWMeasures(e_DevId devid)
        {
            var map = new Dictionary<e_ControlId, String>();
            switch (devid)
            {
                case e_DevId.GIW01MR_CHRONO:
                    {
                        var tempEnv = RandomizeEnv();
                        map.Add(e_ControlId.Timestamp, Convert.ToString(MITEVEX.Utility.Core.Utility.DateTimeToSNTP(DateTime.UtcNow) + TIMESTAMP_OFFSET_SEC));
                        map.Add(e_ControlId.Temperature, Convert.ToString(tempEnv));
                        map.Add(e_ControlId.SetPointCurrent, Convert.ToString(182));
                        // With these arguments: 20 > 21 is false, so bit 0 is clear;
                        // enable_rel_cold sets bit 12; disable_rel_warm blocks the combined bits.
                        // The flags are therefore 4096.
                        map.Add(e_ControlId.Flags, Convert.ToString(CalculateFlags(false, 20, 21, true, false, true, false)));
                        break;
                    }
                case e_DevId.DTD_THERMO:
                    {
                        // The thermo map uses the GG_ control ids, not the chrono ones, with fixed
                        // flags, signal and output values.
                        var tempEnv = RandomizeEnv();
                        map.Add(e_ControlId.Timestamp, Convert.ToString(MITEVEX.Utility.Core.Utility.DateTimeToSNTP(DateTime.UtcNow) + TIMESTAMP_OFFSET_SEC));
                        map.Add(e_ControlId.GG_SetPointCurrent, Convert.ToString(182));
                        map.Add(e_ControlId.GG_Temperature, Convert.ToString(tempEnv));
                        map.Add(e_ControlId.GG_Flags, Convert.ToString(0));
                        map.Add(e_ControlId.GG_RSSI_LQI, Convert.ToString(-14));
                        map.Add(e_ControlId.GG_OutProporzionale, Convert.ToString(250));
                        break;
                    }
                default:
                    break;
            }

            return map;
        }

        /// <summary>
        /// Default parameter maps for each device type: a fresh timestamp, the shared timezone
        /// offset and fixed values. Any type not handled gets an empty map.
        /// </summary>
        private static Dictionary<e_ControlId, String> RandomizeGIWParameters(e_DevId devid)
        {
            var map = new Dictionary<e_ControlId, String>();
            switch (devid)
            {
                case e_DevId.GIW01MR_CHRONO:
                    {
                        // Schedule bytes are at day * 24 + hour. Days 5 and 6 are 0b0101_0101 at
                        // every hour. On days 0–4, hours 0–6 and 22–23 are 0, hours 7 and 21 are
                        // 0xFF, and hours 8–20 are 0b0101_0101.
                        var scheduleWeekSummer = new Byte[24 * 7];
                        var scheduleWeekWinter = new Byte[24 * 7];
                        for (var day = 0; day < 7; day++)
                        {
                            for (var hour = 0; hour < 24; hour++)
                            {
                                if (day >= 5)
                                {
                                    scheduleWeekSummer[day * 24 + hour] = 0b0101_0101;
                                    scheduleWeekWinter[day * 24 + hour] = 0b0101_0101;
                                }
                                else if (hour < 7 || hour > 21)
                                {
                                    scheduleWeekSummer[day * 24 + hour] = 0b0000_0000;
                                    scheduleWeekWinter[day * 24 + hour] = 0b0000_0000;
                                }
                                else if (hour == 7 || hour == 21)
                                {
                                    scheduleWeekSummer[day * 24 + hour] = 0b1111_1111;
                                    scheduleWeekWinter[day * 24 + hour] = 0b1111_1111;
                                }
                                else
                                {
                                    scheduleWeekSummer[day * 24 + hour] = 0b0101_0101;
                                    scheduleWeekWinter[day * 24 + hour] = 0b0101_0101;
                                }
                            }
                        }
                        map.Add(e_ControlId.Timestamp, Convert.ToString(MITEVEX.Utility.Core.Utility.DateTimeToSNTP(DateTime.UtcNow) + TIMESTAMP_OFFSET_SEC));
                        map.Add(e_ControlId.Timezone, Convert.ToString(TIMEZONE_OFFSET_s));
                        map.Add(e_ControlId.OnOff, Convert.ToString((UInt16)1));
                        map.Add(e_ControlId.Functioning, Convert.ToString((UInt16)1));
                        map.Add(e_ControlId.SummerWinter, Convert.ToString((UInt16)1));
                        map.Add(e_ControlId.Boost, Convert.ToString((UInt16)0));
                        map.Add(e_ControlId.SetpointManual, Convert.ToString((Int16)182));
                        map.Add(e_ControlId.ScheduleSummer, Convert.ToBase64String(scheduleWeekSummer));
                        map.Add(e_ControlId.ScheduleWinter, Convert.ToBase64String(scheduleWeekWinter));
                        map.Add(e_ControlId.SetpointWarmDefrost, Convert.ToString((Int16)50));
                        map.Add(e_ControlId.SetpointWarmEconomy, Convert.ToString((Int16)160));
                        map.Add(e_ControlId.SetpointWarmComfort, Convert.ToString((Int16)200));
                        map.Add(e_ControlId.SetpointCoolEconomy, Convert.ToString((Int16)280));
                        map.Add(e_ControlId.SetpointCoolComfort, Convert.ToString((Int16)240));
                        map.Add(e_ControlId.Language, Convert.ToString((UInt16)0));
                        // Both firmware-update controls hold a fixed JSON object, not a number.
                        map.Add(e_ControlId.ThermoFwUpdate, "{\"status\":0,\"percentage\":0}");
                        map.Add(e_ControlId.Esp32FwUpdate, "{\"status\":0,\"percentage\":0}");
                        break;
                    }
                case e_DevId.GG0315_CONTROLLER:
                    {
                        map.Add(e_ControlId.Timestamp, Convert.ToString(MITEVEX.Utility.Core.Utility.DateTimeToSNTP(DateTime.UtcNow) + TIMESTAMP_OFFSET_SEC));
                        map.Add(e_ControlId.GG_GTimezone, Convert.ToString(TIMEZONE_OFFSET_s));
                        map.Add(e_ControlId.GG_G_Esp32_FwVer, Convert.ToString((Int16)1));
                        map.Add(e_ControlId.GG_G_GG_FwVer, Convert.ToString((Int16)2));
                        map.Add(e_ControlId.GG_G_DTD_FwVer, Convert.ToString((Int16)3));
                        map.Add(e_ControlId.GG_G_DRR_FwVer, Convert.ToString((Int16)4));
                        map.Add(e_ControlId.GG_GLastCommandId, Convert.ToString((Int16)0));
                        // The active-thermo value ORs three thermo flags, so the controller
                        // reports three thermos as active.
                        map.Add(e_ControlId.GG_GActiveDTDs, Convert.ToString((Int16)DataStructs.GG_GDTDs.GDTD_1 | (Int16)DataStructs.GG_GDTDs.GDTD_2 | (Int16)DataStructs.GG_GDTDs.GDTD_3));
                        map.Add(e_ControlId.GG_GVersionStruct, Convert.ToString((Int16)5));
                        break;
                    }
                case e_DevId.DTD_THERMO:
                    {
                        // Same weekly byte grid as the chrono schedules, stored under the thermo's
                        // GG_ ids.
                        var scheduleWeekSummer = new Byte[24 * 7];
                        var scheduleWeekWinter = new Byte[24 * 7];
                        for (var day = 0; day < 7; day++)
                        {
                            for (var hour = 0; hour < 24; hour++)
                            {
                                if (day >= 5)
                                {
                                    scheduleWeekSummer[day * 24 + hour] = 0b0101_0101;
                                    scheduleWeekWinter[day * 24 + hour] = 0b0101_0101;
                                }
                                else if (hour < 7 || hour > 21)
                                {
                                    scheduleWeekSummer[day * 24 + hour] = 0b0000_0000;
                                    scheduleWeekWinter[day * 24 + hour] = 0b0000_0000;
                                }
                                else if (hour == 7 || hour == 21)
                                {
                                    scheduleWeekSummer[day * 24 + hour] = 0b1111_1111;
                                    scheduleWeekWinter[day * 24 + hour] = 0b1111_1111;
                                }
                                else
                                {
                                    scheduleWeekSummer[day * 24 + hour] = 0b0101_0101;
                                    scheduleWeekWinter[day * 24 + hour] = 0b0101_0101;
                                }
                            }
                        }
                        map.Add(e_ControlId.Timestamp, Convert.ToString(MITEVEX.Utility.Core.Utility.DateTimeToSNTP(DateTime.UtcNow) + TIMESTAMP_OFFSET_SEC));
                        map.Add(e_ControlId.GG_OnOff, Convert.ToString((Int16)1));
                        map.Add(e_ControlId.GG_Functioning, Convert.ToString((Int16)e_ThermoFunction.Compressor_Enabled));
                        map.Add(e_ControlId.GG_SummerWinter, Convert.ToString((Int16)1));
                        map.Add(e_ControlId.GG_SetpointWarmDefrost, Convert.ToString((Int16)5));
                        map.Add(e_ControlId.GG_SetpointWarmComfort, Convert.ToString((Int16)236));
                        map.Add(e_ControlId.GG_SetpointWarmEconomy, Convert.ToString((Int16)205));
                        map.Add(e_ControlId.GG_SetpointWarmManual, Convert.ToString((Int16)251));
                        map.Add(e_ControlId.GG_SetpointCoolComfort, Convert.ToString((Int16)200));
                        map.Add(e_ControlId.GG_SetpointCoolEconomy, Convert.ToString((Int16)260));
                        map.Add(e_ControlId.GG_SetpointCoolManual, Convert.ToString((Int16)230));
                        map.Add(e_ControlId.GG_ScheduleWinter, Convert.ToBase64String(scheduleWeekWinter));
                        map.Add(e_ControlId.GG_ScheduleSummer, Convert.ToBase64String(scheduleWeekSummer));
                        map.Add(e_ControlId.GG_Boost, Convert.ToString((Int16)0));
                        map.Add(e_ControlId.GG_TxInterval, Convert.ToString((Int16)10));
                        map.Add(e_ControlId.GG_Params, Convert.ToString((Int16)e_HNFC2Params.Termostato));
                        map.Add(e_ControlId.GG_FwVer, Convert.ToString((Int16)e_HNFC2fw.FC2000Base01));
                        map.Add(e_ControlId.GG_LastCommandId, Convert.ToString((Int16)0));
                        break;
                    }
                case e_DevId.GS001M_SWITCH:
                    {
                        map.Add(e_ControlId.Timestamp, Convert.ToString(MITEVEX.Utility.Core.Utility.DateTimeToSNTP(DateTime.UtcNow) + TIMESTAMP_OFFSET_SEC));
                        map.Add(e_ControlId.SW_Timezone, Convert.ToString(TIMEZONE_OFFSET_s));
                        map.Add(e_ControlId.SW_Esp32FwVer, "{\"status\":0,\"percentage\":0}");
                        map.Add(e_ControlId.SW_LastCommandId, Convert.ToString((Int16)0));
                        break;
                    }
                case e_DevId.GS001M_RELE:
                    {
                        // Relay schedule: hours 0–6 and 23 of each day are 0xAA, and hours 7–22
                        // are 0x55.
                        var scheduleWeek = new Byte[24 * 7];
                        for (int day = 0; day < 7; day++)
                        {
                            for (int hour = 0; hour < 24; hour++)
                            {
                                if (hour < 7 || hour > 22)
                                {
                                    scheduleWeek[day * 24 + hour] = 0xaa;
                                }
                                else
                                {
                                    scheduleWeek[day * 24 + hour] = 0x55;
                                }
                            }
                        }
                        map.Add(e_ControlId.Timestamp, Convert.ToString(MITEVEX.Utility.Core.Utility.DateTimeToSNTP(DateTime.UtcNow) + TIMESTAMP_OFFSET_SEC));
                        map.Add(e_ControlId.SW_Schedule, Convert.ToBase64String(scheduleWeek));
                        // The status value has only bit 8 set, which is 256.
                        map.Add(e_ControlId.SW_Status, Convert.ToString((Int16)0b1_0000_0000));
                        map.Add(e_ControlId.SW_DeviceParams, Convert.ToString((Int16)0));
                        break;
                    }
                case e_DevId.GDMBX1R_BEAGLE:
                    {
                        map.Add(e_ControlId.Timestamp, Convert.ToString(MITEVEX.Utility.Core.Utility.DateTimeToSNTP(DateTime.UtcNow) + TIMESTAMP_OFFSET_SEC));
                        map.Add(e_ControlId.Beagle_Timezone, Convert.ToString(TIMEZONE_OFFSET_s));
                        map.Add(e_ControlId.Beagle_Status, Convert.ToString((Int16)e_State.On));
                        map.Add(e_ControlId.Beagle_Alarm, Convert.ToString((Int16)e_State.Off));
                        map.Add(e_ControlId.Beagle_ReleActive, Convert.ToString(1));
                        map.Add(e_ControlId.Beagle_ReleStatus, Convert.ToString(30));
                        // The two paired MAC addresses are fixed six-byte values, stored as
                        // base64.
                        map.Add(e_ControlId.Beagle_Gs1MacAdd, Convert.ToBase64String(new byte[] { 0xaa, 0xbb, 0xcc, 0xdd, 0xee, 0xff }));
                        map.Add(e_ControlId.Beagle_Gs2MacAdd, Convert.ToBase64String(new byte[] { 0x00, 0x11, 0x22, 0x33, 0x44, 0x55 }));
                        map.Add(e_ControlId.Beagle_Temperature, Convert.ToString((Int16)30583));
                        map.Add(e_ControlId.Beagle_Humidity, Convert.ToString((Int16)30583));
                        map.Add(e_ControlId.Beagle_Esp32FwVer, Convert.ToString((Int16)1));
                        map.Add(e_ControlId.Beagle_LastCommandId, Convert.ToString((Int16)0));
                        break;
                    }
                default:
                    break;
            }

            return map;
        }
        #endregion
        #region Random definition API
        /// <summary>
        /// Controller parameters for device 1 with the current SNTP timestamp, when one is
        /// available, and the shared timezone offset.
        /// </summary>
        public static GGGatewayParameters RandomGGParameter()
        {
            var devid = e_DevId.GG0315_CONTROLLER;
            var devnum = (byte)1;
            var apiModel = new GGGatewayParameters()
            {
                DeviceID = devid,
                DeviceNumber = devnum,
            };
            if (SNTPProvider.SNTPCurrentTimestampUnixSeconds(out var timestamp))
                apiModel.Timestamp = (uint)(timestamp + TIMESTAMP_OFFSET_SEC);
            apiModel.TimeZoneOffset = TIMEZONE_OFFSET_s;
            return apiModel;
        }

        /// <summary>
        /// Thermo parameters in schedule or manual mode. The mode helpers return the model, which
        /// is assigned back, and their out values are not used. A given manual setpoint goes to the
        /// cool field in summer and to the warm field otherwise.
        /// </summary>
        public static GGDTDParameters RandomDTDParameter(byte devnum, Boolean schedule, Boolean summer, Int16? spManual)
        {
            var devid = e_DevId.DTD_THERMO;
            var apiModel = new GGDTDParameters()
            {
                DeviceID = (Byte)devid,
                DeviceNumber = devnum,
            };

            if (SNTPProvider.SNTPCurrentTimestampUnixSeconds(out var timestamp))
                apiModel.Timestamp = (uint)(timestamp + TIMESTAMP_OFFSET_SEC);
            if (schedule)
                apiModel = apiModel.SetScheduleTo(out var temp);
            else
                apiModel = apiModel.SetManualTo(false, out var temp, out var sp);
            // Summer or winter is stored as the numeric value of the thermo state.
            apiModel.SummerWinter = (UInt16)(summer ? e_ThermoState.Summer : e_ThermoState.Winter);
            if (spManual.HasValue)
            {
                var sp = spManual.Value;
                if (summer)
                    apiModel.SetpointCoolManual = sp;
                else
                    apiModel.SetpointWarmManual = sp;
            }
            return apiModel;
        }

        /// <summary>
        /// Alarm-device parameters for device 1 with fixed relay, MAC, sensor and firmware values.
        /// Status is reversed: releClosed_ON true stores Off. Alarm bit 0 is the alarm and bit 1
        /// the error, so alarm and error both true give 3. Convert.ToUInt32 throws
        /// OverflowException if the shifted timestamp is out of range.
        /// </summary>
        public static BeagleParameters RandomBeagleParameter(Boolean releClosed_ON, Boolean alarm, Boolean error)
        {
            var devtype = (byte)e_DevId.GDMBX1R_BEAGLE;
            var devnum = (byte)1;
            var mod = new BeagleParameters()
            {
                DeviceID = devtype,
                DeviceNumber = devnum,
                Timestamp = Convert.ToUInt32(MITEVEX.Utility.Core.Utility.DateTimeToSNTP(DateTime.UtcNow) + TIMESTAMP_OFFSET_SEC),
                TimeZoneOffset = TIMEZONE_OFFSET_s,
                BeagleStatus = (byte)(releClosed_ON ? e_State.Off : e_State.On),
                BeagleAlarm = (byte)((alarm ? 0b1 : 0b00) | (error ? 0b10 : 0b00)),
                ReleActive = 1,
                ReleStatus = 30,
                Gs1MacAddress = new byte[] { 0xaa, 0xbb, 0xcc, 0xdd, 0xee, 0xff },
                Gs2MacAddress = new byte[] { 0x00, 0x11, 0x22, 0x33, 0x44, 0x55 },
                BeagleTemperature = (Int16)30583,
                BeagleHumidity = (Int16)30583,
                FwEsp32Version = (byte)e_BeagleFw.Beagle_Fw01,
                LastCommandId = 0,
            };
            return mod;
        }
        #endregion
        /// <summary>
        /// Builds a 16-bit flags word. Bit 0 is set when the setpoint is positive and below the
        /// temperature (rele true) or above it (rele false). enable_rel_cold sets bit 12 and
        /// rel_cold_forced sets bit 13. enable_rel_cold together with disable_rel_warm false also
        /// sets bits 12 and 13 together (4096 + 8192). rel_cold_forced without rel_warm_forced sets
        /// bit 14.
        /// </summary>
        private static UInt16 CalculateFlags(Boolean rele, Int16 SetpointCurrent, Int16 TempEnv, Boolean enable_rel_cold = false, Boolean rel_cold_forced = false, Boolean disable_rel_warm = false, Boolean rel_warm_forced = false)
        {
            var FLAG_OMEO_DRELECOLD = (1 << 12);
            var FLAG_OMEO_DRELEWARM = (1 << 13);
            var FC_MALF_TOUT_OPT = (1 << 14);
            // Example: rele false, setpoint 200, temperature 190 sets bit 0, since 200 > 190.
            UInt16 FLAG_V = (UInt16)((SetpointCurrent > 0 && (rele ? SetpointCurrent < TempEnv : SetpointCurrent > TempEnv)) ? (1 << 0) : 0);
            if (enable_rel_cold)
                FLAG_V |= (UInt16)FLAG_OMEO_DRELECOLD;
            if (rel_cold_forced)
                FLAG_V |= (UInt16)FLAG_OMEO_DRELEWARM;
            if (enable_rel_cold)
            {
                // The two masks share no bits, so adding them equals ORing them: 12288.
                if (!disable_rel_warm) FLAG_V |= (UInt16)(FLAG_OMEO_DRELECOLD + FLAG_OMEO_DRELEWARM);
            }
            if (rel_cold_forced && !rel_warm_forced)
                FLAG_V |= (UInt16)FC_MALF_TOUT_OPT;
            return FLAG_V;
        }
    }
}
