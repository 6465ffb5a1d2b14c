using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MITEVEX.Utility.Core;
using ApiService.Utility;

namespace ApiService.Models
{
    /// <summary>
    /// Packed binary layouts exchanged with the heating devices, plus helpers that map a struct
    /// field name to its control table byte and its API control identifier through the
    /// IdAssociation attribute.
    /// </summary>
    public class DataStructs
    {
        /// <summary>
        /// Each length is the exact byte size of the matching struct below, passed as StructLayout
        /// Size, so a raw buffer of this length maps onto one struct.
        /// </summary>
        public const short THERMO_MEASURES_LENGTH = 12;
        /// <summary>
        /// Adding or resizing a field in a struct means changing its length here, because an
        /// explicit Size larger than the fields pads the struct and a smaller one is ignored by the
        /// marshaller.
        /// </summary>
        public const short THERMO_PARAMETERS_LENGTH = 400;
        public const short SWITCH_MAIN_PARAMETERS_LENGTH = 18;
        public const short SWITCH_RELE_PARAMETERS_LENGTH = 94;
        public const short GG_GATEWAY_PARAMETERS_LENGTH = 30;
        public const short GG_DTD_MEASURES_LENGTH = 16;
        public const short GG_DTD_PARAMETERS_LENGTH = 374;
        public const short BEAGLE_PARAMETERS_LENGTH = 34;

        #region Conversions
        /// <summary>
        /// Returns the control table byte that the field's IdAssociation gives for this device; 0
        /// marks a field that is not part of the control panel.
        /// </summary>
        public static byte GetControlsId(e_DevId devId, string fieldName)
        {
            return fieldName.GetControlId(devId);
        }

        /// <summary>
        /// Same lookup as GetControlsId but returns the API identifier; the extra true argument is
        /// passed as given to the extension method.
        /// </summary>
        public static e_ControlId GetApiId(e_DevId devId, string fieldName)
        {
            return fieldName.GetApiId(devId, true);
        }

        #endregion


        #region Thermostat ------------------------------------------------------
        /// <summary>
        /// Structure of bytes received from thermostat. Last modified 2021.09.30
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = THERMO_MEASURES_LENGTH)]
        public struct ThermoMeasures
        {
            /// <summary>
            /// The first six bytes of every struct (device id, device number, 4-byte timestamp)
            /// share one layout, so the header can be read before the struct type is known.
            /// </summary>
            public byte DeviceID;
            public byte DeviceNumber;
            public uint Timestamp;
            [IdAssociation(e_ControlId.SetPointCurrent)]
            public Int16 SetpointCurrent;
            [IdAssociation(e_ControlId.Temperature)]
            public Int16 TempEnv;
            [IdAssociation(e_ControlId.Flags)]
            public UInt16 Flags;

            /// <summary>
            /// Flags bit 0 is the boiler; bits 12 and 13 are remote relay 1 and 2 on; bits 14 and
            /// 15 are relay 1 and 2 acknowledged.
            /// </summary>
            public bool BoilerIsOn => (Flags & (1 << 0)) == (1 << 0);
            public bool RemoteRele1IsOn => (Flags & (1 << 12)) == (1 << 12);
            public bool RemoteRele2IsOn => (Flags & (1 << 13)) == (1 << 13);
            /// <summary>
            /// An error is reported only when the relay is on and its acknowledge bit is clear; a
            /// relay that is off never reports an error. Example: Flags 0x1000 gives relay 1 on
            /// with an error, and 0x5000 gives relay 1 on with no error.
            /// </summary>
            public bool RemoteRele1IsError => RemoteRele1IsOn && (Flags & (1 << 14)) == 0;    // always supported rele1 for AP5
            public bool RemoteRele2IsError => RemoteRele2IsOn && (Flags & (1 << 15)) == 0;    // always supported rele2 for AP5

            /// <summary>
            /// Read <see cref="ThermoMeasures"/> structure from bytes array.
            /// </summary>
            /// <param name="raw">Serialized structure in bytes array format.</param>
            /// <returns></returns>
            public static ThermoMeasures FromRawByte(byte[] raw)
            {
                // Marshals the packed bytes into the struct; the buffer should hold at least
                // THERMO_MEASURES_LENGTH bytes.
                return MITEVEX.Utility.Core.Utility.FromRawByte<ThermoMeasures>(raw);
            }
        }

        /// <summary>
        /// Structure of bytes sent from / sent to thermostat. Last modified 2024.02.01.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = THERMO_PARAMETERS_LENGTH)]
        public struct ThermoParameters
        {
            public byte DeviceID;
            public byte DeviceNumber;
            /// <summary>
            /// Field order and widths must match the device byte stream exactly. Pack = 1 keeps
            /// this uint at offset 2 with no alignment padding.
            /// </summary>
            public uint Timestamp;    // last timestamp received by device, not written in control table
            [IdAssociation((byte)1, e_ControlId.Timezone)]
            public Int32 TimeZoneOffset;
            [IdAssociation((byte)2, e_ControlId.OnOff)]
            public UInt16 OnOff;
            [IdAssociation((byte)3, e_ControlId.Functioning)]
            public UInt16 Functioning;
            [IdAssociation((byte)4, e_ControlId.SummerWinter)]
            public UInt16 SummerWinter;
            [IdAssociation((byte)5, e_ControlId.SetpointWarmDefrost)]
            public Int16 SetpointWarmDefrost;
            [IdAssociation((byte)6, e_ControlId.SetpointManual)]
            public Int16 SetpointManual;
            [IdAssociation((byte)7, e_ControlId.SetpointWarmComfort)]
            public Int16 SetpointWarmComfort;
            [IdAssociation((byte)8, e_ControlId.SetpointWarmEconomy)]
            public Int16 SetpointWarmRedux;
            [IdAssociation((byte)9, e_ControlId.SetpointWarmMiddle)]
            public Int16 SetpointWarmMiddle;
            [IdAssociation((byte)10, e_ControlId.SetpointCoolComfort)]
            public Int16 SetpointCoolComfort;
            [IdAssociation((byte)11, e_ControlId.SetpointCoolEconomy)]
            public Int16 SetpointCoolRedux;
            [IdAssociation((byte)12, e_ControlId.SetpointCoolMiddle)]
            public Int16 SetpointCoolMiddle;
            /// <summary>
            /// The 7 * 3 * 8 array size gives 168 bytes per schedule. ByValArray arrays are inline
            /// and fixed, so a managed array of another length won't fit the layout when marshalled
            /// back.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7 * 3 * 8)]
            [IdAssociation((byte)13, e_ControlId.ScheduleSummer)]
            public byte[] ScheduleWeekSummer;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7 * 3 * 8)]
            [IdAssociation((byte)14, e_ControlId.ScheduleWinter)]
            public byte[] ScheduleWeekWinter;
            [IdAssociation((byte)15, e_ControlId.Boost)]
            public UInt16 BoostCountdownMinutes;
            [IdAssociation((byte)16, e_ControlId.ViewParams)]
            public UInt16 ViewParams;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            [IdAssociation((byte)17, e_ControlId.ThermoParams)]
            public byte[] ThermostatParams;
            [IdAssociation((byte)18, e_ControlId.Esp32FwUpdate)]
            public UInt16 FwEsp32Version;
            [IdAssociation((byte)19, e_ControlId.Language)]
            public UInt16 Language;
            [IdAssociation((byte)20, e_ControlId.ThermoFwUpdate)]
            public UInt16 FwThermVersion;
            [IdAssociation((byte)21, e_ControlId.ThermoFwType)]
            public UInt16 FwThermTypeTBD;
            /// <summary>
            /// The single-argument attribute sets the control id to 0, which leaves this field out
            /// of the numbered control table.
            /// </summary>
            [IdAssociation(e_ControlId.ProtocolVerion)]      // not sent
            public UInt16 Version;
            [IdAssociation((byte)22, e_ControlId.LastCommandId)]
            public UInt16 LastCommandIdParam;


            /// <summary>
            /// Only the low byte of OnOff is compared, so the high byte doesn't affect the on
            /// state.
            /// </summary>
            public bool DeviceIsOn => (byte)OnOff == 1;
            public bool ScheduleIsOn => (Functioning & (1 << 0)) == 1 << 0;
            /// <summary>
            /// Functioning bit 1 clear means temporary manual mode and set means permanent; bit 7
            /// selects Fahrenheit and bit 8 selects the 12h clock.
            /// </summary>
            public e_ThermostatManualMode ManualMode => (Functioning & (1 << 1)) != (1 << 1) ? e_ThermostatManualMode.ManualTemporary : e_ThermostatManualMode.ManualPermanent;
            public e_SummerWinterMode SummerWinterMode => (e_SummerWinterMode)(byte)SummerWinter;
            public e_TempUnit TemperatureUnit => (Functioning & (1 << 7)) != (1 << 7) ? e_TempUnit.Celsius : e_TempUnit.Fahrenheit;
            public e_TimeHourFormat TimeFormat => (Functioning & (1 << 8)) != (1 << 8) ? e_TimeHourFormat.Format_24h : e_TimeHourFormat.Format_12h;
            /// <summary>
            /// The low 3 bits of ViewParams give the first weekday, values 0..7.
            /// </summary>
            public e_DayOfWeek WeekFirstDay => (e_DayOfWeek)((byte)ViewParams & 0b111);
            /// <summary>
            /// The command id uses only the low byte of LastCommandIdParam; the setter keeps the
            /// high byte. Example: param 0x1234 set to 0x56 becomes 0x1256.
            /// </summary>
            public byte LastCommandId { 
                get => (byte)(LastCommandIdParam & 0xFF);
                set => LastCommandIdParam = (ushort)((LastCommandIdParam & 0xFF00) | value); 
            }

            // Logic to manage extraparams association for a GW
            public List<byte> GWActiveThermostats => new List<byte>() { 1 }; // Control ID for Active dtds;
            public int ThermostatsNumber => GWActiveThermostats.Count;

            /// <summary>
            /// Read <see cref="ThermoParameters"/> structure from bytes array.
            /// </summary>
            /// <param name="raw">Serialized structure in bytes array format.</param>
            /// <returns></returns>
            public static ThermoParameters FromRawByte(byte[] raw)
            {
                return MITEVEX.Utility.Core.Utility.FromRawByte<ThermoParameters>(raw);
            }            
            
        }
        #endregion



        #region SWITCH ------------------------------------------------------
        /// <summary>
        /// Structure of bytes received from / sent to gsdevice. Last modified 2024.01.19.
        /// </summary>

        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = SWITCH_MAIN_PARAMETERS_LENGTH)]
        public struct SwitchMainParameters
        {
            /// <summary>
            /// DeviceID is typed e_DevId here and must stay one byte wide, or every later offset
            /// shifts.
            /// </summary>
            public e_DevId DeviceID;
            public byte DeviceNumber;
            public uint Timestamp;    // last timestamp received by device, not written in control table
            [IdAssociation((byte)1, e_ControlId.SW_Timezone)]
            public Int32 TimeZoneOffset;
            [IdAssociation((byte)2, e_ControlId.SW_DeviceParams)]
            public UInt32 DeviceParams;    // bit 0 = rele 1 isActive / bit 1 = rele 2 isActive
            [IdAssociation((byte)3, e_ControlId.SW_Esp32FwVer)]
            public UInt16 FwEsp32Version;
            [IdAssociation((byte)4, e_ControlId.SW_LastCommandId)]
            public UInt16 LastCommandIdParam;


            public byte LastCommandId
            {
                get => (byte)(LastCommandIdParam & 0xFF);
                set => LastCommandIdParam = (ushort)((LastCommandIdParam & 0xFF00) | value);
            }

            // Logic to manage extraparams association for a GGateway
            public List<byte> GSActiveReles  => new List<byte>() { 1, 2 }; // Control ID for Active dtds;
            public int RelesNumber => GSActiveReles.Count;


            /// <summary>
            /// Read <see cref="SwitchMainParameters"/> structure from bytes array.
            /// </summary>
            /// <param name="raw">Serialized structure in bytes array format.</param>
            /// <returns></returns>
            public static SwitchMainParameters FromRawByte(byte[] raw)
            {
                return MITEVEX.Utility.Core.Utility.FromRawByte<SwitchMainParameters>(raw);
            }

        }



        /// <summary>
        /// Structure of bytes received from / sent to gsrele. Last modified 2024.01.19.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = SWITCH_RELE_PARAMETERS_LENGTH)]
        public struct SwitchReleParameters
        {
            public e_DevId DeviceID;
            public byte DeviceNumber;
            public uint Timestamp;    // last timestamp received by device, not written in control table
            /// <summary>
            /// 84-byte schedule, 12 bytes for each of the 7 days.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7 * 12)]
            [IdAssociation((byte)1, e_ControlId.SW_Schedule)]
            public byte[] ScheduleRaw;
            [IdAssociation((byte)2, e_ControlId.SW_Status)]
            public UInt16 Status;
            [IdAssociation((byte)3, e_ControlId.SW_DeviceParams)]
            public UInt16 Parameters;

            /// <summary>
            /// In Status, bit 0 is relay on, bit 1 is schedule, bit 2 is impulsive mode, and the
            /// high byte is the impulse duration in seconds.
            /// </summary>
            public bool ReleIsOn => (Status & 0x01) == 1; 

            public void SetReleOn()
            {
                Status = ApiUtility.FactorySwitchStatusToOn(Status);
            }

            public void SetReleOff()
            {
                Status = ApiUtility.FactorySwitchStatusToOff(Status);
            }

            public bool ScheduleIsOn => (Status & 0x02) == 2; // bit 1

            public void SetScheduleOn()
            {
                Status = ApiUtility.FactorySwitchScheduleToOn(Status);
            }

            public void SetScheduleOff()
            {
                Status = ApiUtility.FactorySwitchScheduleToOff(Status);
            }

            public bool ImpulsiveIsOn => (Status & 0x04) == 4; // bit 2

            public void SetImpulsiveOn()
            {
                Status = ApiUtility.FactorySwitchImpulseToOn(Status);
            }

            public void SetImpulsiveOff()
            {
                Status = ApiUtility.FactorySwitchImpulseToOff(Status);  // done on UI side
            }

            /// <summary>
            /// BitConverter uses the host byte order, so index 1 is the high byte only on
            /// little-endian hosts, which is what this code assumes.
            /// </summary>
            public byte ImpulseDuration => BitConverter.GetBytes(Status)[1];

            /// <summary>
            /// Rewrites only the duration byte and keeps the mode bits in the other byte.
            /// </summary>
            public void SetImpulseDuration(byte impulseDurationSeconds)
            {
                var bytes = BitConverter.GetBytes(Status);
                bytes[1] = impulseDurationSeconds;
                Status = BitConverter.ToUInt16(bytes, 0);
            }

            public byte[] StatusForControl => BitConverter.GetBytes(Status);

            /// <summary>
            /// Shouldn't be used
            /// </summary>
            public byte[] Schedule
            {
                // An unmarshalled default struct has a null array; a zeroed 84-byte buffer is
                // created on first read so callers never receive null.
                get
                {
                    if (ScheduleRaw == null)
                        ScheduleRaw = new byte[7 * 12];
                    return ScheduleRaw;
                }
                set => ScheduleRaw = value;
            }
            public e_DayOfWeek WeekFirstDay => (e_DayOfWeek)((byte)Parameters & 0b111);
            /// <summary>
            /// Bit 7 of Parameters selects the 12h clock; bits 0..2 give the first weekday.
            /// </summary>
            public e_TimeHourFormat TimeFormat => (Parameters & (1 << 7)) != (1 << 7) ? e_TimeHourFormat.Format_24h : e_TimeHourFormat.Format_12h;


            /// <summary>
            /// Read <see cref="SwitchReleParameters"/> structure from bytes array.
            /// </summary>
            /// <param name="raw">Serialized structure in bytes array format.</param>
            /// <returns></returns>
            public static SwitchReleParameters FromRawByte(byte[] raw)
            {
                return MITEVEX.Utility.Core.Utility.FromRawByte<SwitchReleParameters>(raw);
            }
        }
        #endregion




        #region GGATEWAY/DTD ------------------------------------------------------
        /// <summary>
        /// Structure of bytes received from ggdevice. Last modified 2024.01.19.
        /// </summary>

        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = GG_GATEWAY_PARAMETERS_LENGTH)]
        public struct GGGatewayParameters
        {
            public e_DevId DeviceID;
            public byte DeviceNumber;
            public uint Timestamp;    // last timestamp received by device, not written in control table
            [IdAssociation((byte)1, e_ControlId.GG_GTimezone)]
            public Int32 TimeZoneOffset;
            [IdAssociation((byte)2, e_ControlId.GG_G_Esp32_FwVer)]
            public UInt16 FwEsp32Version;
            [IdAssociation((byte)3, e_ControlId.GG_G_GG_FwVer)]
            public UInt16 FwGGVersion;
            [IdAssociation((byte)4, e_ControlId.GG_G_DTD_FwVer)]
            public UInt16 FwDTDVersion;
            [IdAssociation((byte)5, e_ControlId.GG_G_DRR_FwVer)]
            public UInt16 FwDRRVersion;
            [IdAssociation(e_ControlId.GG_GActiveDTDs)]
            public UInt64 ActiveDTDs;    // bit 0 = dtd 1 isActive ...  bit 49 = dtd 50 isActive
            [IdAssociation(e_ControlId.GG_GVersionStruct)]
            public UInt16 Version;
            [IdAssociation((byte)6, e_ControlId.GG_GLastCommandId)]
            public UInt16 LastCommandIdParam;


            public byte LastCommandId
            {
                get => (byte)(LastCommandIdParam & 0xFF);
                set => LastCommandIdParam = (ushort)((LastCommandIdParam & 0xFF00) | value);
            }

            // Logic to manage extraparams association for a GGateway
            // getting selected devices for the GG
            public List<byte> GGActiveThermostats
            {
                get
                {
                    List<byte> ggActiveThermostats = new List<byte>();
                    // Turns set bits into 1-based DTD numbers. Example: ActiveDTDs 0b101 gives {1,
                    // 3}.
                    for (int i = 0; i < 50; i++)
                    {
                        // Uses a ulong shift because an int shift at i of 32 or more would wrap
                        // the shift count and test the wrong bit.
                        ulong temp = 1UL << i;
                        if ((ActiveDTDs & temp) == temp)
                            ggActiveThermostats.Add((byte)(i + 1));
                    }

                    return ggActiveThermostats;
                }
            }
            public int ThermostatsNumber => GGActiveThermostats.Count;

            /// <summary>
            /// Read <see cref="GGGatewayParameters"/> structure from bytes array.
            /// </summary>
            /// <param name="raw">Serialized structure in bytes array format.</param>
            /// <returns></returns>
            public static GGGatewayParameters FromRawByte(byte[] raw)
            {
                return MITEVEX.Utility.Core.Utility.FromRawByte<GGGatewayParameters>(raw);
            }
        }

        /// <summary>
        /// Structure of bytes received from ggdevice. Last modified 2024.01.19.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = GG_DTD_MEASURES_LENGTH)]
        public struct GGDTDMeasures
        {
            public byte DeviceID;
            public byte DeviceNumber;
            public uint Timestamp;
            [IdAssociation(e_ControlId.GG_SetPointCurrent)]
            public Int16 SetpointCurrent;
            [IdAssociation(e_ControlId.GG_Temperature)]
            public Int16 TempEnv;
            [IdAssociation(e_ControlId.GG_Flags)]
            public UInt16 Flags;              // bit 0 = boiler isOn // bit 1 = Remote Rele State // bit 2 = Meas Error
            [IdAssociation(e_ControlId.GG_RSSI_LQI)]
            public Int16 RSSIodLQI;
            [IdAssociation(e_ControlId.GG_OutProporzionale)]
            public UInt16 OutProporzionale;               // read only for FWMain, it is a bit more powerfull on Iot devices

            public bool BoilerIsOn => (Flags & (1 << 0)) == (1 << 0);
            public bool TemperatureError => (Flags & (1 << 2)) == (1 << 2);

            /// <summary>
            /// Read <see cref="GGDTDMeasures"/> structure from bytes array.
            /// </summary>
            /// <param name="raw">Serialized structure in bytes array format.</param>
            /// <returns></returns>
            public static GGDTDMeasures FromRawByte(byte[] raw)
            {
                return MITEVEX.Utility.Core.Utility.FromRawByte<GGDTDMeasures>(raw);
            }
        }


        /// <summary>
        /// Structure of bytes received from / sent to thermostat. Last modified 2024.01.19.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = GG_DTD_PARAMETERS_LENGTH)]
        public struct GGDTDParameters
        {
            public byte DeviceID;
            public byte DeviceNumber;
            public uint Timestamp;    // last timestamp received by device, not written in control table
            [IdAssociation((byte)1, e_ControlId.GG_OnOff)]
            public UInt16 OnOff;                   // bit 0:7 = device/ bit 8:15 = schedule
            [IdAssociation((byte)2, e_ControlId.GG_Functioning)]
            public UInt16 Functioning;
            [IdAssociation((byte)3, e_ControlId.GG_SummerWinter)]
            public UInt16 SummerWinter;
            [IdAssociation((byte)4, e_ControlId.GG_SetpointWarmDefrost)]
            public Int16 SetpointWarmDefrost;
            [IdAssociation((byte)5, e_ControlId.GG_SetpointWarmComfort)]
            public Int16 SetpointWarmComfort;
            [IdAssociation((byte)6, e_ControlId.GG_SetpointWarmEconomy)]
            public Int16 SetpointWarmRedux;
            [IdAssociation((byte)7, e_ControlId.GG_SetpointWarmManual)]
            public Int16 SetpointWarmManual;
            [IdAssociation((byte)8, e_ControlId.GG_SetpointCoolComfort)]
            public Int16 SetpointCoolComfort;
            [IdAssociation((byte)9, e_ControlId.GG_SetpointCoolEconomy)]
            public Int16 SetpointCoolRedux;
            [IdAssociation((byte)10, e_ControlId.GG_SetpointCoolManual)]
            public Int16 SetpointCoolManual;
            /// <summary>
            /// 14 * 12 gives 168 bytes per season schedule.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14 * 12)]
            [IdAssociation((byte)11, e_ControlId.GG_ScheduleWinter)]
            public byte[] ScheduleWeekWinter;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14 * 12)]
            [IdAssociation((byte)12, e_ControlId.GG_ScheduleSummer)]
            public byte[] ScheduleWeekSummer;
            [IdAssociation((byte)13, e_ControlId.GG_Boost)]
            public UInt16 BoostCountdownMinutes;
            [IdAssociation((byte)14, e_ControlId.GG_TxInterval)]
            public UInt16 TxInterval;
            [IdAssociation((byte)15, e_ControlId.GG_Params)]
            public UInt32 ThermostatParams;
            [IdAssociation(e_ControlId.GG_FwVer)]
            public UInt16 FwThermVersion;
            [IdAssociation((byte)16, e_ControlId.GG_LastCommandId)]
            public UInt16 LastCommandIdParam;


            public bool DeviceIsOff => (OnOff & 0xFF) == 0;
            /// <summary>
            /// Defrost counts only when the device is off and the low nibble of Functioning is 3.
            /// </summary>
            public bool DefrostIsOn => DeviceIsOff && ((Functioning & 0x0F) == 3);
            public bool ScheduleIsOn => (OnOff & 0xFF00) == 0x0100;
            public bool ManualPermIsOn => (Functioning & 0x0F) == 0x06;     // manual permanent mode - impostata da applicazione or impostata da orologietto
            public bool ManualTempIsOn => (Functioning & 0x0F) == 0x07;     // manual temporary mode - impostata da screen
            /// <summary>
            /// Explicit modes 6 and 7 in the Functioning nibble take priority; any other value
            /// falls back to the preference in ThermostatParams bit 5.
            /// </summary>
            public e_ThermostatManualMode ManualMode => ManualPermIsOn ? e_ThermostatManualMode.ManualPermanent : ManualTempIsOn ? e_ThermostatManualMode.ManualTemporary : ManualModePreference;
            public e_SummerWinterMode SummerWinterMode => (e_SummerWinterMode)(byte)SummerWinter;

            /// <summary>
            /// In ThermostatParams, bits 0..2 give the first weekday, bit 3 selects Fahrenheit and
            /// bit 4 selects the 12h clock.
            /// </summary>
            public e_DayOfWeek WeekFirstDay => (e_DayOfWeek)(uint)(ThermostatParams & 0b111);
            public e_TempUnit TemperatureUnit => (ThermostatParams & 0x08) != 0x08 ? e_TempUnit.Celsius : e_TempUnit.Fahrenheit;
            public e_TimeHourFormat TimeFormat => (ThermostatParams & 0x10) != 0x10 ? e_TimeHourFormat.Format_24h : e_TimeHourFormat.Format_12h;
            public e_ThermostatManualMode ManualModePreference => (ThermostatParams & 0x20) != 0x20 ? e_ThermostatManualMode.ManualTemporary : e_ThermostatManualMode.ManualPermanent;

            public byte LastCommandId
            {
                get => (byte)(LastCommandIdParam & 0xFF);
                set => LastCommandIdParam = (ushort)((LastCommandIdParam & 0xFF00) | value);
            }

            /// <summary>
            /// Read <see cref="GGDTDParameters"/> structure from bytes array.
            /// </summary>
            /// <param name="raw">Serialized structure in bytes array format.</param>
            /// <returns></returns>
            public static GGDTDParameters FromRawByte(byte[] raw)
            {
                return MITEVEX.Utility.Core.Utility.FromRawByte<GGDTDParameters>(raw);
            }
        }
        #endregion


        #region BEAGLE
        /// <summary>
        /// Structure of bytes received from / sent to thermostat. Last modified 2021.09.30
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = BEAGLE_PARAMETERS_LENGTH)]
        public struct BeagleParameters
        {
            public byte DeviceID;
            public byte DeviceNumber;
            public uint Timestamp;    // last timestamp received by device, not written but compared controls table
            [IdAssociation((byte)1, e_ControlId.Beagle_Timezone)]
            public Int32 TimeZoneOffset;
            [IdAssociation((byte)2, e_ControlId.Beagle_Status)]
            public byte BeagleStatus;               // read only  // bit 0 = On/Off snowmelt rele // bit 1 = Beagle discovering // bit 2 GS1 error // bit 3 GS2 error // bit 6 GS1 enabled // bit 7 GS2 enabled
            [IdAssociation(e_ControlId.Beagle_Alarm)]
            public byte BeagleAlarm;                // read only  // bit 0 = rele status/error // bit 1 = GS error (any)
            [IdAssociation((byte)3, e_ControlId.Beagle_ReleActive)]
            public byte ReleActive;                 // NOT USED YET  // rele active (percentage of working time) for each gs ==> string not uint8[]! example: "Rele1: 85 // Rele2: 55"
            [IdAssociation((byte)4, e_ControlId.Beagle_ReleStatus)]
            public byte ReleStatus;                 // rele status (on/off) for each gs  // only respond to "tot" commands
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            [IdAssociation(e_ControlId.Beagle_Gs1MacAdd)]
            public byte[] Gs1MacAddress;        // Shouldn't be readble for AP5
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            [IdAssociation(e_ControlId.Beagle_Gs2MacAdd)]
            public byte[] Gs2MacAddress;        // Shouldn't be readble AP5
            [IdAssociation(e_ControlId.Beagle_Temperature)]
            public Int16 BeagleTemperature;         // read only   
            [IdAssociation(e_ControlId.Beagle_Humidity)]
            public Int16 BeagleHumidity;            // read only   
            [IdAssociation(e_ControlId.Beagle_Esp32FwVer)]
            public UInt16 FwEsp32Version;           // read only   
            [IdAssociation((byte)5, e_ControlId.Beagle_LastCommandId)]
            public UInt16 LastCommandIdParam;

            #region Logic for Beagle
            // snowmelt rele is ON only if beagle is discovering GS and best GS has enough signal
            public bool ReleIsOn => (BeagleStatus & 0x01) == 0; // Bit 0 ==> rele Non attivo ovvero gs non trovati oppure rssi < threshould
            public bool AlarmIsOn => (BeagleAlarm & 0x01) == 1; // Bit 0 ==> errore rele
            public bool AnyError => (BeagleAlarm & 0x02) == 2; // Bit 1 ==> errore  su alarm per press uso impropio fw di test (after that will be removed)

            public bool GsRele1AreActive => (ReleActive & 0x01) == 1; // Bit 0 ==> rele 1 attivo 
            public bool GsRele2AreActive => (ReleActive & 0x02) == 2; // Bit 1 ==> rele 2 attivo 
            public bool GsDiscovering => (ReleStatus & 0x01) == 1; // Bit 0 ==> gs discovering
            public bool Gs1Error => (ReleStatus & 0x02) == 2; // Bit 1 ==> gs1 alarm
            public bool Gs2Error => (ReleStatus & 0x04) == 4; // Bit 2 ==> gs2 alarm
            public bool Gs1Enable => (ReleStatus & 0x08) == 8; // Bit 3 ==> gs1 enable
            /// <summary>
            /// Masks on ReleStatus use bits 0..4; the bit meanings listed in the BeagleStatus field
            /// comment are not the ones used here.
            /// </summary>
            public bool Gs2Enable => (ReleStatus & 0x10) == 16; // Bit 4 ==> gs2 enable
            #endregion

            public byte LastCommandId
            {
                get => (byte)(LastCommandIdParam & 0xFF);
                set => LastCommandIdParam = (ushort)((LastCommandIdParam & 0xFF00) | value);
            }

            // Logic to manage extraparams association for Beagle
            public List<byte> BeagleActiveDevices => new List<byte>() { 1 }; // Control ID for Active dtds;
            public int DevicesNumber => BeagleActiveDevices.Count;

            /// <summary>
            /// Read <see cref="BeagleParameters"/> structure from bytes array.
            /// </summary>
            /// <param name="raw">Serialized structure in bytes array format.</param>
            /// <returns></returns>
            public static BeagleParameters FromRawByte(byte[] raw)
            {
                return MITEVEX.Utility.Core.Utility.FromRawByte<BeagleParameters>(raw);
            }

        }
        #endregion

    }



    #region Attribute classes
    /// <summary>
    /// Marks a struct field with its control table byte (0 means none) and its API identifier; the
    /// lookups in DataStructs read it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class IdAssociationAttribute : Attribute
    {
        private byte controlsId;
        private e_ControlId apiId;

        public byte ControlsID
        {
            get { return controlsId; }
            set { controlsId = value; }
        }

        public e_ControlId ApiID
        {
            get { return apiId; }
            set { apiId = value; }
        }

        public IdAssociationAttribute(byte controlsId, e_ControlId apiId)
        {
            ControlsID = controlsId;
            ApiID = apiId;
        }

        public IdAssociationAttribute(e_ControlId apiId)
        {
            // Control id 0 is reserved, so numbered fields start at 1.
            ControlsID = 0;      // 0 indicates that is not associated with thermostat control panel
            ApiID = apiId;
        }

    }
    #endregion

}
