/*
 * Maps device-reported time zone names to time zones the host system knows and resolves incoming
 * device time zone IDs. TIMEZONES_V3 pairs each device name with the system ID it should resolve
 * to. TimezonesListFilter matches those targets against the host's zones, and
 * TimezonesListFilteredGet caches the first result in ST. FindTimezone looks up a device name in
 * the table, then searches that cached list for the mapped zone.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ApiService.Utility
{
    public static class TimezoneUtility
    {
        /// <summary>
        /// Item1 is the name a device may send and Item2 is the system ID it resolves to. Several
        /// names map elsewhere, such as "Europe/Dublin" to "Europe/London". Some pairs appear
        /// twice; lookups take the first match.
        /// </summary>
        public static readonly List<(string, string)> TIMEZONES_V3 = new List<(string, string)>()
        {
            ("Asia/Kolkata", "Asia/Kolkata"),
            ("Asia/Tokyo", "Asia/Tokyo"),
            ("Australia/Sydney", "Australia/Sydney"),
            ("Europe/London", "Europe/London"),
            ("Pacific/Auckland", "Pacific/Auckland"),
            ("Atlantic/Azores", "Atlantic/Azores"),
            ("Europe/Berlin", "Europe/Berlin"),
            ("Pacific/Pago_Pago", "Pacific/Pago_Pago"),
            ("Asia/Dubai", "Asia/Dubai"),
            ("America/Phoenix", "America/Phoenix"),
            ("America/St_Johns", "America/St_Johns"),
            ("Europe/Chisinau", "Europe/Chisinau"),
            ("Africa/Cairo", "Africa/Cairo"),
            ("Africa/Lagos", "Africa/Lagos"),
            ("America/Anchorage", "America/Anchorage"),
            ("America/Buenos_Aires", "America/Buenos_Aires"),
            ("America/New_York", "America/New_York"),
            ("Africa/Luanda", "Africa/Luanda"),
            ("America/Asuncion", "America/Asuncion"),
            ("America/Sao_Paulo", "America/Sao_Paulo"),
            ("America/New_York", "America/New_York"),
            ("Africa/Nairobi", "Africa/Nairobi"),
            ("America/Argentina/San_Luis", "America/Argentina/San_Luis"),
            ("America/Caracas", "America/Caracas"),
            ("Asia/Amman", "Asia/Amman"),
            ("America/Argentina/Ushuaia", "America/Argentina/Ushuaia"),
            ("Asia/Bangkok", "Asia/Bangkok"),
            ("Asia/Seoul", "Asia/Seoul"),
            ("Europe/Berlin", "Europe/Berlin"),
            ("America/Puerto_Rico", "America/Puerto_Rico"),
            ("Africa/Johannesburg", "Africa/Johannesburg"),
            ("Pacific/Honolulu", "Pacific/Honolulu"),
            ("Pacific/Auckland", "Pacific/Auckland"),
            ("Asia/Tokyo", "Asia/Tokyo"),
            ("Europe/Moscow", "Europe/Moscow"),
            ("Africa/Luanda", "Africa/Luanda"),
            ("Africa/Relizane", "Africa/Luanda"),
            ("Asia/Dili", "Asia/Tokyo"),
            ("Asia/Muscat", "Asia/Dubai"),
            ("Atlantic/Azores", "Atlantic/Azores"),
            ("Africa/Abidjan", "Africa/Abidjan"),
            ("Atlantic/Cape_Verde", "Atlantic/Cape_Verde"),
            ("Europe/Dublin", "Europe/London"),
            ("America/Montevideo", "America/Buenos_Aires"),
            ("America/Miquelon", "America/Miquelon"),
            ("America/El_Salvador", "America/El_Salvador"),
            ("Atlantic/Bermuda", "Atlantic/Bermuda"),
            ("America/Cayenne", "America/Cayenne"),
            ("America/Maceio", "America/Sao_Paulo"),
            ("Australia/Brisbane", "Australia/Brisbane"),
            ("Pacific/Guam", "Pacific/Guam"),
            ("Africa/Cairo", "Africa/Cairo"),
            ("Asia/Gaza", "Asia/Gaza"),
            ("Pacific/Honolulu", "Pacific/Honolulu"),
            ("Africa/Algiers", "Africa/Algiers"),
            ("America/Havana", "America/New_York")
        };


        /// <summary>
        /// Returns only the device-side names in table order, including repeated entries.
        /// </summary>
        public static List<string> TimezonesV3()
        {
            return TIMEZONES_V3.Select(t => t.Item1).ToList();
        }

        /// <summary>
        /// Stays null until the first TimezonesListFilteredGet call and then holds that call's
        /// result for the life of the process.
        /// </summary>
        private static List<TimeZoneInfo> ST = null;
        /// <summary>
        /// Filters the system timezones based on the candidate timezones.
        /// </summary>
        public static List<TimeZoneInfo> TimezonesListFilter(List<(string, string)> candidateTzs, Action<string> logger)
        {
            // IDs are compared exactly as the host reports them, so which candidates survive
            // depends on the host's ID format.
            var systemTzs = TimeZoneInfo.GetSystemTimeZones().ToList();

            logger?.Invoke($"{systemTzs?.Count} contains {candidateTzs?.Count} candidates");
            // A null or empty candidate list falls through to return every system zone unfiltered.
            if (candidateTzs != null && candidateTzs.Count> 0 )
            {
                var tmpTzs = new List<TimeZoneInfo>();
                foreach ((string, string) candidateTz in candidateTzs)
                {
                    // Matching uses Item2, the mapped target, so "Asia/Muscat" keeps the host's
                    // "Asia/Dubai" zone. A target listed twice is added twice.
                    var systemTz = systemTzs.FirstOrDefault(x => x.Id == candidateTz.Item2);

                    if (systemTz == null)
                    {
                        // Targets the host doesn't know are dropped silently.
                        continue;
                    }
                    logger?.Invoke($"found candidate: {systemTz.Id}-{systemTz.StandardName} with offset {systemTz.BaseUtcOffset}" );
                    tmpTzs.Add(systemTz);
                    

                }
                // The result follows candidate order, not system order.
                return tmpTzs;
            }
            logger?.Invoke("candidates count zero");
            return systemTzs;

        }

        /// <summary>
        /// Filtered by the first call to the function
        /// </summary>
        public static List<TimeZoneInfo> TimezonesListFilteredGet(List<(string, string)> candidateTzs, Action<string> logger)
        {
            // Only the first call's arguments matter. Later calls return the cached list even if
            // given a different candidate list or logger.
            ST = ST ?? TimezonesListFilter(candidateTzs, logger );
            return ST;
        }

        /// <summary>
        /// Uses the list filtered by the first call to TimezonesListFilteredGet
        /// </summary>
        public static TimeZoneInfo FindTimezone(string deviceTimezone, Action<string> logger )
        {
            // An unknown device name yields a default tuple whose Item1 is null, which the next
            // check turns into a null result.
            var candidateTimeZone = TIMEZONES_V3.FirstOrDefault(t => t.Item1 == deviceTimezone);
            if (string.IsNullOrEmpty(candidateTimeZone.Item1))
            {
                return null;

            }
            // If the cache was first filled from a list other than TIMEZONES_V3, the search runs
            // over that list instead. For example, "America/Montevideo" maps to
            // "America/Buenos_Aires" and returns that zone only if the host had it.
            foreach (var tz in TimezonesListFilteredGet(TIMEZONES_V3, logger))
            {
                if (tz.Id == candidateTimeZone.Item2)
                {
                    return tz;
                }
            }
            return null;
        }

        public static string GetLocalId()
        {
            return TimeZoneInfo.Local.Id;
        }

        public static string GetDeviceTimezoneIdOrDefault(string deviceTimezone)
        {
            var idToFind = deviceTimezone;
            // A null, empty or whitespace-only ID falls back to the host's local zone ID.
            if (string.IsNullOrWhiteSpace(idToFind))
            {
                idToFind = GetLocalId();
            }
            // The AppKeys.INVALID_ID sentinel is replaced by AppKeys.UTC_ID; any other value
            // passes through before trimming.
            string deviceTimezoneId = idToFind == AppKeys.INVALID_ID ? AppKeys.UTC_ID : idToFind;
            return deviceTimezoneId?.Trim();
        }

      
    }
}
