using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using static AASW08_Lib.Core.PM.DataStructs;

namespace AASW08_Lib.Core.PM
{
    public static class DataStructExtensions
    {
        public static byte[] ToRawByte(this SENSOR_DATA sensor) { return Utility.ToRawByte(sensor); }
        public static byte[] ToRawByte(this SENSOR_CAL    sensor) { return Utility.ToRawByte(sensor); }
        public static byte[] ToRawByte(this MEMORY_INSTRUMENT_CONFIG config) { return Utility.ToRawByte(config);  }
        
        /// <summary>
        /// Converts a C# DateTime format in its structure PM equivalent, that uses arrays as directly compatible to
        /// the device structure.
        /// </summary>
        /// <param name="dt">the C# DateTime UTC date time to convert</param>
        public static RTC_DATETIME DateTimeToRtc(this DateTime dt)
        {
            return new RTC_DATETIME((ushort)dt.Year, (byte)dt.Month, (byte)dt.Day, (byte)dt.Hour, (byte)dt.Minute, (byte)dt.Second);
        }
        
        /// <summary>
        /// Converts a C# DateTimeOffset format in its structure PM equivalent, that uses arrays as directly compatible to the device structure.
        /// </summary>
        /// <param name="dto">The C# Date and time to convert to RTC structure</param>
        public static RTC_DATETIME DateTimeOffsetToRtc(this DateTimeOffset dto)
        {
            return new RTC_DATETIME((ushort)dto.Year, (byte)dto.Month, (byte)dto.Day, (byte)dto.Hour, (byte)dto.Minute, (byte)dto.Second);
        }
        
        /// <summary>
        /// Test if a DataStruct.RTC_DATETYPE might have been corrupted.
        /// A possible implication is a serious problem on the fact that the battery might be dead, and while
        /// the time was initialized and configured, it got lost completely.
        /// </summary>
        /// <param name="rtc">The PM Instrument RTC</param>
        public static bool RtcIsValid(this RTC_DATETIME rtc) { return rtc.RtcIsValidDate() && rtc.RtcIsValidTime(); }
        
        /// <summary>
        /// Test if a DataStruct.RTC_DATETYPE might have been corrupted.
        /// A possible implication is a serious problem on the fact that the battery might be dead, and while
        /// the time was initialized and configured, it got lost completely.
        /// </summary>
        /// <param name="rtc">The PM Instrument RTC</param>
        public static bool RtcIsValidDate(this RTC_DATETIME rtc)
        {
            if (rtc.year <= 0) return false;
            if (rtc.year >= 9999) return false;
            if (rtc.month <= 0) return false;
            if (rtc.month > 12) return false;
            if (rtc.day <= 0) return false;
            return rtc.day <= DateTime.DaysInMonth(rtc.year, rtc.month);
        }
        
        /// <summary>
        /// Test if a DataStruct.RTC_DATETYPE might have been corrupted.
        /// A possible implication is a serious problem on the fact that the battery might be dead, and while
        /// the time was initialized and configured, it got lost completely.
        /// </summary>
        /// <param name="rtc">The PM Instrument RTC</param>
        public static bool RtcIsValidTime(this RTC_DATETIME rtc)
        {
            if (rtc.hour > 23) return false;
            if (rtc.minute > 59) return false;
            if (rtc.second > 59) return false;
            return true;
        }
        
        /// <summary>
        /// Converts from the standardized PM time format to C#'s DateTime format
        /// </summary>
        /// <param name="rtc">Reference to the RTC_DATETIME struct id</param>
        /// <returns></returns>
        public static DateTime RtcToDateTime(this RTC_DATETIME rtc) 
        {   
            return rtc.RtcIsValid() ? new DateTime(rtc.year, rtc.month, rtc.day, rtc.hour, rtc.minute, rtc.second) : new DateTime(Configuration.RtcMinDate.Year, Configuration.RtcMinDate.Month, Configuration.RtcMinDate.Day, 0, 0, 0);
        }
        
        /// <summary>
        /// Converts the RTC (instrument) time format to its respective string
        /// </summary>
        /// <param name="rtc">Reference to the RTC_DATETIME struct id</param>
        /// <param name="dateF">Date format to apply to the conversion</param>
        /// <param name="timeF">Time format to apply to the conversion</param>
        public static string RtcToStringUI(this RTC_DATETIME rtc, e_DateFormat dateF, e_TimeFormat timeF) 
        {
            try
            {
                if (rtc.RtcIsValid())
                {
                    return new DateTime(rtc.year, rtc.month, rtc.day, rtc.hour, rtc.minute, rtc.second).ToDateTimeString(dateF, timeF);
                }
            }
            catch
            {
                // ignored
            }
            return LanguageManager.Instance[(int)e_Lang.ID.LANG_NOT_ACQUIRED];
        }
        
        /// <summary>
        /// Converts the RTC (instrument) time format to its respective string
        /// </summary>
        /// <param name="rtc">Reference to the RTC_DATETIME struct id</param>
        /// <param name="usaDateFormat">If true, will output the Date portion in MDY format. Otherwise, DMY</param>
        /// <param name="showTime">If true, will output the time as well, otherwise only date will be shown</param>
        /// <param name="time12h">If true, will output the time in 12h format. Ignored if showTime is false.</param>
        public static string RtcToStringUI(this RTC_DATETIME rtc, bool usaDateFormat, bool showTime = false, bool time12h = false) 
        {
            var dateF = usaDateFormat ? e_DateFormat.MONTH_DAY_YEAR : e_DateFormat.DAY_MONTH_YEAR;
            var timeF = showTime ? (time12h ? e_TimeFormat.HOUR_MIN_SEC_12H : e_TimeFormat.HOUR_MIN_SEC) : e_TimeFormat.NONE;
            return rtc.RtcToStringUI(dateF, timeF);
        }
        
        /// <summary>
        /// Converts the date portion of RTC_DATETIME to its C# length equivalent property, that is,
        /// a DataTimeOffset that only refers to its Date portion, and has its two daily parts initialized
        /// to zero (e.g 30/01/2012 00:00:00.
        /// </summary>
        /// <param name="rtc">Reference to the RTC_DATETIME struct id</param>
        /// <returns></returns>
        public static DateTimeOffset RtcToDate(this RTC_DATETIME rtc) 
        {
            return rtc.RtcIsValid() ? new DateTimeOffset(new DateTime(rtc.year, rtc.month, rtc.day)) : Configuration.RtcMinDate;
        }
        
        /// <summary>
        /// Determines if a RTC_DATETIME instance is equivalent to a C# DateTimeOffset
        /// </summary>
        /// <param name="rtc"></param>
        /// <param name="dto"></param>
        public static bool RtcToDateCompare(this RTC_DATETIME rtc, DateTimeOffset dto) 
        {
            if (dto.Year != rtc.year) return false;
            if (dto.Month != rtc.month) return false;
            return dto.Day == rtc.day;
        }
        
        /// <summary>
        /// Converts the time portion of an RTC_DATETIME to its C# equivalent, that is,
        /// a TimeSpan holding the hour, minute and second of the RTC_DATETIME.
        /// </summary>
        /// <param name="rtc">Reference to the RTC_DATETIME struct id</param>
        /// <returns></returns>
        public static TimeSpan RtcToTime(this RTC_DATETIME rtc) 
        {
            return new TimeSpan(rtc.hour, rtc.minute, rtc.second);
        }
        
        public static bool RtcToTimeCompare(this RTC_DATETIME rtc, TimeSpan ts) 
        {
            if (ts.Hours != rtc.hour) return false;
            if (ts.Minutes != rtc.minute) return false;
            return ts.Seconds == rtc.second;
        }
        
        /// <summary>
        /// Converts the date portion of this RTC_DATETIME to its 16-bit index version. That is, only the date
        /// information.
        /// </summary>
        /// <param name="rtc"></param>
        public static ushort RtcToIndexFormat(this RTC_DATETIME rtc)
        {
            ushort    r = (ushort) ((rtc.year-2000) << 9);
            ushort    m = (ushort) ((rtc.month)     << 5);
            ushort    d = rtc.day;
            return (ushort) (r | m | d);
        }
        
        /// <summary>
        /// Converts the indexed date format to PM format, returning the Date only, with Time equals to zero.
        /// </summary>
        public static RTC_DATETIME RtcFromIndexFormat(this ushort index)
        {
            ushort y = (ushort) ((index >> 9) + 2000);
            
            byte m = (byte) ((index & 0b0000000111100000) >> 5);
            byte d = (byte) ((index & 0b0000000000011111) >> 0);
            
            return new RTC_DATETIME(y, m, d, 0, 0, 0);
        }
        
        public static void RawUTF8BytesClearAndCopy(this byte[] destinationRaw, byte[] sourceRaw)
        {
            if (destinationRaw == null)    return;
            if (destinationRaw.Length > 0) Array.Clear(destinationRaw, 0, destinationRaw.Length);
            if (sourceRaw is not { Length: > 0 }) return;
            Array.Copy(sourceRaw, destinationRaw, Math.Min(sourceRaw.Length, destinationRaw.Length));
        }
        
        public static e_SENSOR_INSTALLED EnableSensorsToBitField(this List<e_SENSOR> enableSensors)
        {
            var bitField = e_SENSOR_INSTALLED.NONE;
            foreach (var sensor in enableSensors)
            {
                if (sensor < e_SENSOR.MAX)   // PID SENSOR DOES NOT COUNT HERE AS THERES A SINGULAR PID SENSOR FOR
                                             // ALL THE FOUR REAL SENSORS. THEY ARE PULSED SEQUENTIALLY INSTEAD OF
                                             // TRUE MULTIPLEXING.
                    bitField |= sensor.ToSensorInstalled();
            }
            return bitField;
        }
        
        public static bool SensorIsEnabled(this ref SENSOR_DATA sensorData, e_SENSOR sensor)
        {
            return (sensorData.config.sensorInstalled & sensor.ToSensorInstalled()) > 0;
        }
        
        public static void SensorEnable(this ref SENSOR_DATA sensorData, e_SENSOR sensor)
        {
            sensorData.config.sensorInstalled |= sensor.ToSensorInstalled();
        }
        public static void SensorDisable(this ref SENSOR_DATA sensorData, e_SENSOR sensor)
        {
            sensorData.config.sensorInstalled &= ~sensor.ToSensorInstalled();
        }
        
        public static bool GasIsValid(this ref SENSOR_DATA sensorData, e_SENSOR sensor)
        {
            return sensorData.SensorIsEnabled(sensor) && (sensorData.sensors[(int)sensor].gas != 0) && (sensorData.sensors[(int)sensor].gas != e_MEASURE_TYPE.TYPE_INVALID);
        }
        public static void SetConfig(this ref SENSOR_DATA sensorData, SENSOR_DATA_CONFIG cfg)
        {
            sensorData.config = cfg;
        }
        
        public static SENSOR_DATA FromRawByte(byte[] raw)
        { 
            return Utility.FromRawByte<SENSOR_DATA>(raw); 
        }
        
        public static SENSOR_DATA InitFrom(byte ee)
        {
            byte[] eeprom = new byte[2048];
            for (int j = 0; j < eeprom.Length; j++) 
                eeprom[j] = ee;
                
            var tArray = Utility.FromRawByte<SENSOR_DATA>(eeprom);
            for (int i = 0; i < tArray.sensors.Length; i++)
                tArray.sensors[i] = SensorCalExtensions.BlankFrom(ee);
            // Must define Version == 1
            tArray.config.version = 1;

            return tArray;
        }
        
        public static bool ResynchNeeded(this SENSOR_DATA sensorData, out List<string> changings)
        {
            changings = new List<string>();
            
            if (sensorData.config.combLel == null || sensorData.config.combLel.Length == 0)
            {
                changings.Add(LanguageManager.Instance[(int)e_Lang.ID.SENSORS_COMB_EMPTY_BECAUSE_MEM]);
                return true;
            }
            
            for (int i = 0; i < sensorData.config.combLel.Length; i++)
            {
                if (float.IsNaN(Configuration.SenseLELs[i].LEL) || sensorData.config.combLel[i]  == Configuration.SenseLELs[i].LEL) continue;
                
                e_MEASURE_TYPE mt = (e_MEASURE_TYPE) (23 + i);
                var mtString = mt.MeasureTypeToString();
                changings.Add(string.Format(LanguageManager.Instance[(int)e_Lang.ID.SENSORS_COMB_CHANGED], mtString, sensorData.config.combLel[i].ToString("F2"), Configuration.SenseLELs[i].LEL.ToString("F2")));
            }
            return changings.Count > 0;
        }
        
        public static SENSOR_DATA ResynchApply(this SENSOR_DATA sensorData)
        {
            sensorData.config.combLel = Configuration.LoadTemplateCombustibleLELs();
            return sensorData;
        }
        public static string MD5(this MEMORY_INSTRUMENT_CONFIG config)
        {
            using var md5 = System.Security.Cryptography.MD5.Create();
            return BitConverter.ToString(md5.ComputeHash(config.ToRawByte())).Replace("-", "").ToLowerInvariant();
        } 
        
        public static string MD5(this SENSOR_DATA sData)
        {
            using var md5 = System.Security.Cryptography.MD5.Create();
            return BitConverter.ToString(md5.ComputeHash(sData.ToRawByte())).Replace("-", "").ToLowerInvariant();
        }
        
        //OffsetHWADC
        public static ushort OffsetHWADC(this MEMORY_INSTRUMENT_CONFIG config, int sensorPos)
        {
            if (config.OffsetHWADC != null && config.OffsetHWADC.Length > sensorPos)
            { return config.OffsetHWADC[sensorPos]; }            
            return 65535;
        }

        // from 221 to 2.21
        public static string ToFirmwareString(this ushort fw) { return NumUtils.Stored(fw / 100f, 2); }

        #region"FactoryReset"
        
        public static void FactoryReset(this ref MEMORY_INSTRUMENT_CONFIG config, ref SENSOR_DATA sensors)
        {
            // Default Value for each sensor - including the ones that are not defined currently.
            for (int i = 0; i < sensors.sensors.Length; i++)
            {
                Logger.I($"Installing Sensor: {i} -> {sensors.sensors[i].code} -> {config.alarm[i].alarmLowPpm}", "FS");
                
                // Initializes sensors from write operation that will be applied to instrument.
                byte pos = (byte) i;
                var type = (e_SENSOR_CODE)sensors.sensors[i].code;
                var sn   = sensors.sensors[i].sn.ToString();

                // Default configuration for sensors that were identified as installed and alive.
                bool unk = false, cal = false, dis = true;
                Configuration.FillDefaultForSensor(ref sensors, ref config , (e_SENSOR)pos, type, sn, unk, cal, dis);
                Logger.I($"After Install: {i} -> {config.alarm[i].alarmLowPpm}", "FS");
            }
            
            // Default Language is English
            config.language = e_LANGUAGE.LANGUAGE_ENGLISH;

            // Default Date Format is day/month/year
            config.RtcStatusSetDateFormat(e_DateFormat.DAY_MONTH_YEAR);
            
            // Default time is 24H.
            config.RtcStatusSetTimeFormat(e_TimeFormat.HOUR_MIN_SEC);
            
            // Autozero time needs to be a sane value.
            config.autozeroTime = 10;

            // Show End Of Life at Stop, Boot and Sleep (Inactivity). (DEPRECATED FUTURE)
            config.StatusSet(e_INSTRUMENT_SETTINGS.SHOW_EOL, true);
            
            // The datalogger is enabled by default.
            config.StatusSet(e_INSTRUMENT_SETTINGS.DATALOGGER_ENABLE, true);
            
            // Resets the password to the default password.
            config.password = Configuration.DefaultPassword;
        }

        public static ushort NumSectorLastInferred(this EVENTS_INDEX_SHORT index)
        {
            return (ushort) (index.numSampleLast / 127u);
        }
        
        
        #endregion"FactoryReset"
    }
}
