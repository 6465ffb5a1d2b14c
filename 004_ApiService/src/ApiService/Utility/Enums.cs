/*
 * Defines the byte-, short-, ushort-, int- and uint-based enums shared across the service: device
 * kinds, thermostat settings and bit masks, control ids, pairing steps, acceptance bits, error
 * codes and result codes. Some members carry EnumMember attributes, so serializers that honor them
 * write the string in the attribute instead of the member name. Several enums reserve 0xFF for an
 * undefined or "none" value. Others hold single-bit values meant to be ORed together.
 */
using System.Runtime.Serialization;

namespace ApiService.Utility
{
    /// <summary>
    /// The user has a flag numerical field that contains the result of a bit or (with flags).
    /// </summary>
    public enum e_UserIntegrations : byte
    {
        /// <summary>
        /// Each member is a single bit, so a combined value such as Alexa | Ifttt is 0b_0000_0101
        /// (5). Empty (0) means no integration bit is set.
        /// </summary>
        Empty = 0b_0000_0000,
        Alexa = 0b_0000_0001,
        Google = 0b_0000_0010,
        Ifttt = 0b_0000_0100,
    }

    /// <summary>
    /// Device type identifiers.
    /// </summary>
    public enum e_DevId : byte
    {
        /// <summary>
        /// Each EnumMember string is the member's own numeric value. For example, GDMBX1R_BEAGLE
        /// serializes as "6" rather than by its name.
        /// </summary>
        [EnumMember(Value = "0")]          Tbd0                 = 0x00,
        [EnumMember(Value = "1")]          GG0315_CONTROLLER    = 0x01,
        [EnumMember(Value = "2")]          DTD_THERMO           = 0x02,
        [EnumMember(Value = "3")]          GIW01MR_CHRONO       = 0x03,
        [EnumMember(Value = "4")]          GS001M_SWITCH        = 0x04,
        [EnumMember(Value = "5")]          GS001M_RELE          = 0x05,
        [EnumMember(Value = "6")]          GDMBX1R_BEAGLE       = 0x06,
        [EnumMember(Value = "7")]          GasAnalyzer          = 0x07,
    }

    /// <summary>
    /// Available languages.
    /// </summary>
    public enum e_DeviceLanguage : byte
    {
        Italian = 0x00,
        English = 0x01,
        Spanish = 0x02,
        French = 0x03,
        Czech = 0x04,
        German = 0x05,
    }

    /// <summary>
    /// Temperature unit.
    /// </summary>
    public enum e_TempUnit : byte
    {
        Celsius = 0,
        Fahrenheit = 1,
    }

    /// <summary>
    /// Summer / winter operation of the DTD_THERMO.
    /// </summary>
    public enum e_SummerWinterMode : byte
    {
        Summer = 0x00,
        Winter = 0x01,
    }

    /// <summary>
    /// DTD_THERMO working mode.
    /// </summary>
    public enum e_ThermostatFunctioning : byte
    {
        FunctioningManual = 0x00,
        FunctioningSchedule = 0x01,
    }

    /// <summary>
    /// Manual mode of the DTD_THERMO.
    /// </summary>
    public enum e_ThermostatManualMode : byte
    {
        ManualTemporary = 0x00,
        ManualPermanent = 0x01,
    }

    /// <summary>
    /// DTD_THERMO mask.
    /// </summary>
    public enum e_ThermostatMask : ushort
    {
        /// <summary>
        /// Changes the functioning from manual to scheduled.
        /// </summary>
        FunctioningToScheduled = 1 << 0,

        /// <summary>
        /// Each member sets one bit of the ushort. Bits 2 to 6 and 9 to 11 have no member.
        /// Combining values ORs bits, so FunctioningToScheduled | TempUnitToFahrenheit is 0x0081
        /// (129). RemoteRele2ToConnect is 0x8000, the top bit, which still fits the ushort range.
        /// </summary>
        ManualModeToPermanent = 1 << 1,

        TempUnitToFahrenheit = 1 << 7,
        TimeFormatTo12h = 1 << 8,
        RemoteRele1ToOn = 1 << 12,
        RemoteRele2ToOn = 1 << 13,
        RemoteRele1ToConnect = 1 << 14,
        RemoteRele2ToConnect = 1 << 15,
    }

    /// <summary>
    /// Preferences to be used for sending preference data.
    /// </summary>
    [System.Flags]
    public enum e_DTDPreferences
    {
        /// <summary>
        /// The number at the end of each name matches its bit position. For example,
        /// TempUnitFarhenheit3 | ModeManualPermanent5 is 8 + 32 = 40.
        /// </summary>
        WeekDay0 = 1 << 0,
        WeekDay1 = 1 << 1,
        WeekDay2 = 1 << 2,
        TempUnitFarhenheit3 = 1 << 3,
        TimeFormatUsa4 = 1 << 4,
        ModeManualPermanent5 = 1 << 5,
    }

    public enum e_TimeHourFormat : byte
    {
        /// <summary>
        /// HH:MM.
        /// </summary>
        Format_24h = 0,

        /// <summary>
        /// HH:MM AM/PM
        /// </summary>
        Format_12h = 1, // USA
    }

    public enum e_SetpointLevel : byte
    {
        /// <summary>
        /// Values after WarmDefrost count up implicitly: CoolComfort is 7, WarmManual 8 and
        /// CoolManual 9. That makes Max 10, the number of levels before it.
        /// </summary>
        WarmDefrost = 0,
        WarmEconomy,
        WarmMiddle,
        WarmComfort,
        CoolDefrost,
        CoolEconomy,
        CoolMiddle,
        CoolComfort,
        WarmManual,
        CoolManual,
        Max,
    }

    public enum e_TimeSlot : byte
    {
        /// <summary>
        /// From minute 00 to 14 of an hour.
        /// </summary>
        HOUR_1stQUARTER = 0,

        /// <summary>
        /// From minute 15 to 29 of an hour.
        /// </summary>
        HOUR_2ndQUARTER,

        /// <summary>
        /// From minute 30 to 44 of an hour.
        /// </summary>
        HOUR_3rdQUARTER,

        /// <summary>
        /// From minute 45 to 59 of an hour.
        /// </summary>
        HOUR_4thQUARTER,

        /// <summary>
        /// Takes the implicit value 4, equal to the number of quarter-hour slots before it.
        /// </summary>
        HOUR_SLOTS_MAX,
    }
    public enum e_DayOfWeek : byte
    {
        /// <summary>
        /// Numbering starts at Monday = 0 and ends at Sunday = 6, unlike System.DayOfWeek, where
        /// Sunday is 0. A direct cast between the two shifts every day by one.
        /// </summary>
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,
        Sunday,
    }

    /// <summary>
    /// DTD functioning values.
    /// </summary>
    public enum e_DTDFunctioning : byte
    {
        /// <summary>
        /// Members without an explicit value count up from 0x00: test is 1, off 2, antigelo 3,
        /// comfort 4 and riduzione 5, which leads to the 0x06 and 0x07 noted below.
        /// </summary>
        invalido = 0x00,
        test,
        off,
        antigelo,
        comfort,
        riduzione,
        manuale_fisso,       // 0x06
        manuale_temporaneo,  // 0x07
    }

    /// <summary>
    /// Controller power mode.
    /// </summary>
    public enum e_DevicePower : byte
    {
        PowerOff = 0,
        PowerOn = 1,
        /// <summary>
        /// 0xFF lies outside the on/off pair, so a byte that is neither 0 nor 1 can be marked as
        /// undefined.
        /// </summary>
        Undef = 0xFF
    }

    /// <summary>
    /// Controller measure flag.
    /// </summary>
    public enum e_MeasuresFlag : short
    {
        /// <summary>
        /// The short base type allows the negative value -1 for a disconnected device, next to the
        /// 0/1 boiler states.
        /// </summary>
        DeviceDisconnected = -1,
        BoilerOff = 0x0000,
        BoilerOn = 0x0001,
    }

    /// <summary>
    /// Device access rights.
    /// </summary>
    public enum e_DeviceRight : byte
    {
        [EnumMember(Value = "0")] None = 0x00,
        [EnumMember(Value = "1")] Read = 0x01,
        [EnumMember(Value = "2")] Write = 0x02,
        /// <summary>
        /// Admin is 0xFF but serializes as the string "255". The numeric order runs None &lt; Read
        /// &lt; Write &lt; Admin.
        /// </summary>
        [EnumMember(Value = "255")] Admin = 0xFF,
    }

    /// <summary>
    /// Cloud device status.
    /// </summary>
    public enum e_OnlineCloudStatus : byte
    {
        Offline = 0x00,
        Online = 0x01,
    }
    /// <summary>
    /// Supported control identifiers.
    /// </summary>
    public enum e_ControlId : uint
    {
        /// <summary>
        /// Timestamp is the only member whose EnumMember string ("timestamp") is not its number.
        /// Every other member serializes as its numeric value.
        /// </summary>
        [EnumMember(Value = "timestamp")]  Timestamp = 0,
        [EnumMember(Value = "20")] Temperature = 20,
        [EnumMember(Value = "52")] OnOff = 52,
        [EnumMember(Value = "53")] SummerWinter = 53,
        [EnumMember(Value = "56")] SetPointCurrent = 56,
        [EnumMember(Value = "57")] Timezone = 57,
        [EnumMember(Value = "58")] Functioning = 58,
        [EnumMember(Value = "59")] SetpointWarmDefrost = 59,
        [EnumMember(Value = "64")] SetpointManual = 64,
        [EnumMember(Value = "65")] SetpointWarmComfort = 65,
        [EnumMember(Value = "66")] SetpointWarmEconomy = 66,
        [EnumMember(Value = "67")] SetpointWarmMiddle = 67,
        [EnumMember(Value = "148")] SetpointCoolComfort = 148,
        [EnumMember(Value = "149")] SetpointCoolEconomy = 149,
        [EnumMember(Value = "150")] SetpointCoolMiddle = 150,
        [EnumMember(Value = "151")] Esp32FwUpdate = 151,
        [EnumMember(Value = "152")] Language = 152,
        [EnumMember(Value = "153")] ThermoFwUpdate = 153,
        [EnumMember(Value = "154")] ThermoFwType = 154,
        [EnumMember(Value = "155")] ProtocolVerion = 155,
        [EnumMember(Value = "156")] LastCommandId = 156,
        [EnumMember(Value = "160")] Flags = 160,
        [EnumMember(Value = "1000")] ScheduleSummer = 1000,
        [EnumMember(Value = "1001")] ScheduleWinter = 1001,
        [EnumMember(Value = "1002")] Boost = 1002,
        [EnumMember(Value = "1003")] ViewParams = 1003,
        [EnumMember(Value = "1004")] ThermoParams = 1004,

        /// <summary>
        /// The ids are grouped by prefix into separate number blocks: 2001–2006 for SW_, 3001–3008
        /// and 3100–3217 for GG_, and 4001–4011 for Beagle_. Because the values are not contiguous,
        /// a range check cannot tell whether an id is defined.
        /// </summary>
        [EnumMember(Value = "2001")] SW_Timezone = 2001,
        [EnumMember(Value = "2002")] SW_Status = 2002,
        [EnumMember(Value = "2003")] SW_Schedule = 2003,
        [EnumMember(Value = "2004")] SW_DeviceParams = 2004,
        [EnumMember(Value = "2005")] SW_Esp32FwVer = 2005,
        [EnumMember(Value = "2006")] SW_LastCommandId = 2006,

        [EnumMember(Value = "3100")] GG_SetPointCurrent = 3100,
        [EnumMember(Value = "3101")] GG_Temperature = 3101,
        [EnumMember(Value = "3102")] GG_Flags = 3102,
        [EnumMember(Value = "3103")] GG_RSSI_LQI = 3103,
        [EnumMember(Value = "3104")] GG_OutProporzionale = 3104,
        [EnumMember(Value = "3201")] GG_OnOff = 3201,
        [EnumMember(Value = "3202")] GG_Functioning = 3202,
        [EnumMember(Value = "3203")] GG_SummerWinter = 3203,
        [EnumMember(Value = "3204")] GG_SetpointWarmDefrost = 3204,
        [EnumMember(Value = "3205")] GG_SetpointWarmComfort = 3205,
        [EnumMember(Value = "3206")] GG_SetpointWarmEconomy = 3206,
        [EnumMember(Value = "3207")] GG_SetpointWarmManual = 3207,
        [EnumMember(Value = "3208")] GG_SetpointCoolComfort = 3208,
        [EnumMember(Value = "3209")] GG_SetpointCoolEconomy = 3209,
        [EnumMember(Value = "3210")] GG_SetpointCoolManual = 3210,
        [EnumMember(Value = "3211")] GG_ScheduleWinter = 3211,
        [EnumMember(Value = "3212")] GG_ScheduleSummer = 3212,
        [EnumMember(Value = "3213")] GG_Boost = 3213,
        [EnumMember(Value = "3214")] GG_TxInterval = 3214,
        [EnumMember(Value = "3215")] GG_Params = 3215,
        [EnumMember(Value = "3216")] GG_FwVer = 3216,
        [EnumMember(Value = "3217")] GG_LastCommandId = 3217,

        [EnumMember(Value = "3001")] GG_GTimezone = 3001,
        [EnumMember(Value = "3002")] GG_G_Esp32_FwVer = 3002,
        [EnumMember(Value = "3003")] GG_G_GG_FwVer = 3003,
        [EnumMember(Value = "3004")] GG_G_DTD_FwVer = 3004,
        [EnumMember(Value = "3005")] GG_G_DRR_FwVer = 3005,
        [EnumMember(Value = "3006")] GG_GLastCommandId = 3006,
        [EnumMember(Value = "3007")] GG_GActiveDTDs = 3007,
        [EnumMember(Value = "3008")] GG_GVersionStruct = 3008,
        
        [EnumMember(Value = "4001")] Beagle_Timezone = 4001,
        [EnumMember(Value = "4002")] Beagle_Status = 4002,
        [EnumMember(Value = "4003")] Beagle_Alarm = 4003,
        [EnumMember(Value = "4004")] Beagle_ReleActive = 4004,
        [EnumMember(Value = "4005")] Beagle_ReleStatus = 4005,
        [EnumMember(Value = "4006")] Beagle_Gs1MacAdd = 4006,
        [EnumMember(Value = "4007")] Beagle_Gs2MacAdd = 4007,
        [EnumMember(Value = "4008")] Beagle_Temperature = 4008,
        [EnumMember(Value = "4009")] Beagle_Humidity = 4009,
        [EnumMember(Value = "4010")] Beagle_Esp32FwVer = 4010,
        [EnumMember(Value = "4011")] Beagle_LastCommandId = 4011,
    }
    /// <summary>
    /// Dealer identifiers.
    /// </summary>
    public enum e_BleDealer : byte
    {
        Galrelia = 0,
        Jalnetro = 1,

        /// <summary>
        /// 0xFF sits apart from the dealer ids, which start at 0, to stand for no dealer.
        /// </summary>
        None = 0xFF
    }
    /// <summary>
    /// Triggers sent to the device.
    /// </summary>
    public enum e_BleTrigger : byte
    {
        None = 0,
        FwUpdate = 1,
        CloseBleAndStartWifi = 2,
        /// <summary>
        /// The non-zero triggers are 1, 2 and 4, each on its own bit. The value 3 is skipped.
        /// </summary>
        Dealer = 4,
    }


    public enum e_UserSettingByteIndexes
    {
        /// <summary>
        /// The member value is a position in a settings byte array, so UserIntegrations refers to
        /// the first byte.
        /// </summary>
        UserIntegrations = 0,
    }
    public enum e_PairDeviceStep : byte
    {
        /// <summary>
        /// The steps are numbered 0 to 12 with no gaps, so the next step is the current value plus
        /// one. ApiSignin (4) falls between the BLE read steps and the BLE send steps. The SSID
        /// goes out in two steps and the password in four.
        /// </summary>
        Free = 0,
        BleDiscovering = 1,
        BleReadMac = 2,
        BleReadAps = 3,
        ApiSignin = 4,
        BleSendTrigger = 5,
        BleSendSsid1 = 6,
        BleSendSsid2 = 7,
        BleSendPw1 = 8,
        BleSendPw2 = 9,
        BleSendPw3 = 10,
        BleSendPw4 = 11,
        Completed = 12,
    }
    public enum e_PairReadApsStep : byte
    {
        /// <summary>
        /// Sub-steps of the read-APs phase: a count first, then two data parts.
        /// </summary>
        ApsNumber = 0,
        ApsData1 = 1,
        ApsData2 = 2,
    }

    /// <summary>
    /// Classification for domains handled by this component.
    /// </summary>
    public enum e_UserServer : byte
    {
        MelnonexIot = 0,
        GalreliaIot = 1,
    }

    public enum e_UserType : int
    {
        /// <summary>
        /// Only 0 and 3 are named. Casting an int of 1 or 2 gives a value with no member name.
        /// </summary>
        ANALYZER = 0,
        IOT = 3
    }

    public enum e_Acceptance : int
    {
        /// <summary>
        /// The base values are the single bits 1, 2, 4 and 8, so an acceptance set such as Privacy
        /// | ThermoTermsAndConditions is 5. The type has no Flags attribute, so ToString on 5
        /// returns "5".
        /// </summary>
        None = 0,
        Privacy = 1,
        Marketing = 2,
        ThermoTermsAndConditions = 4,
        Thermo4568911 = 8,
        // Names the analyzer program uses
        MandatoryLOPD = Privacy,
        OptionalCommercial = Marketing,
        MandatoryTerms = ThermoTermsAndConditions,
        MandatoryConditions = Thermo4568911,
    }

    public enum e_ApiExceptionType : int
    {
        /// <summary>
        /// The codes fall into two unordered groups: 3204–3232 and 3362–3367, and 61–71. They are
        /// matched by exact value, not by range.
        /// </summary>
        NoInternet = 3362,
        EmailNotAvailable = 3363,
        WrongUserOrPassword = 3205,
        DeviceAlreadyLinked = 3364,
        NoAccountWitThisEmail = 3365,
        ThermostatNotExistsForThisUSer = 3366,
        RequestError = 3204,
        CheckLoginData = 3206,
        ResourceNotFound = 3207,
        RequestTimeout = 3232,
        FireUserDisabled = 3367,
        CommunicationError = 61,
        AccountCreationError = 62,
        AccountLoginError = 63,
        AccountLoadError = 64,
        AccountEditError = 65,
        AccountResetPwError = 66,
        InviteGetListError = 67,
        InviteSendError = 68,
        InviteAcceptError = 69,
        AccountSetFCMTokenError = 70,
        AccountRefreshTokenError = 71,
    }

    public enum e_SessionExceptionType : int
    {
        /// <summary>
        /// Kept in its own enum, apart from e_ApiExceptionType, although 3361 sits next to that
        /// enum's 3362–3367 block.
        /// </summary>
        FireTokenExpired = 3361,
        FireTokenExpiredAASW18 = 4178,
    }

    public enum e_FotaStatus : int
    {
        /// <summary>
        /// Done is 0, so a default-initialized status reads as Done.
        /// </summary>
        Done = 0,
        InstantEnabled = 1,
        Requested = 2,
    }

    public enum e_NotificationId : byte
    {
        GenericWarning = 0,
        SentInvite = 1,
        BeagleAlarm = 2,
        /// <summary>
        /// 0xFF marks no notification, apart from the ids 0–2.
        /// </summary>
        None = 0xFF,
    }

    public enum e_Result : byte
    {
        None = 0,
        Ok = 1,
        Deleted = 2,
        Error = 3,
        /// <summary>
        /// Generic takes 0xFF, outside the 0–3 run of None, Ok, Deleted and Error.
        /// </summary>
        Generic = 0xFF,
    }


}
