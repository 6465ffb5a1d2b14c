using MITEVEX.Lang;
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using AASW08_Lib.Extensions;

namespace AASW08_Lib.Core.J1
{
#region CONSTANTS

    public enum e_TYPE : ushort
    {
        TYPE_EC         = 0,
        TYPE_PELLISTORE = 1,
        TYPE_SINGLE_BAND= 2,
        TYPE_DUAL_BAND  = 3,
        TYPE_MAX        = 4,
    }
    public enum e_BRAND : ushort
    {
        CITY          = 0,         // city tec
        ALPHASENSE    = 1,         // alphasense
        DD_SCIENTIFIC = 2,         // dd scientific
        NEMOTO        = 3,         // nemoto
        DYNAMENT      = 4,         // dynament
        MEMBRAPOR     = 5,         // membranapore
        LUMASENS      = 6,         // lumasens
        FIGARO        = 7,         // figaro
        WINSEN        = 8,         // winsen
        SENSORIC      = 9,         // sensoric
        NET           = 10,        // net
        MAX           = 11,        // marked of the last element
        INVALID       = 255
    }
    public enum e_CODE : ushort
    {
        AJS0040001SE       = 0,    // O2  (5FO)    / Anodic     / City    Naples
        AJS0070001SE       = 1,    // O2  (A5F)    / Anodic     / City    Naples
        AJS0060001SE       = 2,    // O2  (5NF)    / Anodic     / City    Naples
        AJS0100001SE       = 3,    // O2  (O2C2)   / Cathodic   / City    Naples
        AJS0090001SE       = 4,    // O2  (O2C3)   / Cathodic   / City    Naples
        AJS0010001SE       = 5,    // CO  (5SFF)   / Anodic     / City    Naples
        AJS0020001SE       = 6,    // CO  (5ND)    / Anodic     / City    Naples
        AJS0030001SE       = 7,    // CO  (5F)     / Anodic     / City    Naples
        AJS0150001SE       = 8,    // CO  (5MF)    / Anodic     / City    Naples
        AJS0160001SE       = 9,    // O2  (NP17)   / Anodic     / City    Naples
        AJS0170001SE       = 10,   // CO  (5COCX)  / Cathodic   / City    Naples
        AJS0180001SE       = 11,   // H2S(5HCO2)   / Cathodic   / City    Naples
        AJS0110001SE       = 12,   // CO2 (INP20T) / Infrared   / City    Naples
        AJS0120001SE       = 13,   // CO2 (INP20P) / Infrared   / City    Naples
        AJS0130001SE       = 14,   // CO2 (INP20V) / Infrared   / City    Naples
        AJS0140001SE       = 15,   // CO2 (TGS2611)/ Semiconduct/ City    Naples
        AJS0210001SE       = 16,   // H2S (HA1)    / Amperometric/ City    Naples
        AJS0190001SE       = 17,   // CO2 (LUM6511)/ Infrared   / City    Naples
        AJS0200001SE       = 18,   // CO  (LUM6511)/ Infrared   / City    Naples
        AJS0220001SE       = 19,   // CH4 (LUM6511)/ Infrared   / City    Naples
        AJS0230001SE       = 20,   // NOXo(AE)     / 2 MEMBR    / City    Naples
        AJS0240001SE       = 21,   // O2  (A4)     / 2 MEMBR    / City    Naples
        AJS0250001SE       = 22,   // NOxx(LL)     / 2 MEMBR    / City    Naples
        AJS0050001SE       = 23,   // O2  (M100)   / Thermo-Para/ City    Naples
        AJS0080001SE       = 24,   // O2  (4OX)    / Thermo-Para/ City    Naples
        AJS0260001SE       = 25,   // CO  (4COAX)  / Amperometric/ City    Naples
        MAX                = 26,   //marked of the last element
        INVALID            = 65535
    }
    public enum e_DEALER : ushort
    {
        Galrelia    = 0,       // City Techn
        MAX        = 1,       // marked of the last element
        INVALID    = 255
    }
    public enum e_MODEL : ushort
    {
        MODEL_5FO       = 0,       // O2  (5FO)    / Anodic     / City    Naples
        MODEL_A5F       = 1,       // O2  (A5F) 
        MODEL_5NF       = 2,       // O2  (5NF) 
        MODEL_O2C2      = 3,       // O2  (O2C2)   / Cathodic   / City    Naples
        MODEL_O2C3      = 4,       // O2  (O2C3)   / Cathodic   / City    Naples
        MODEL_5SFF      = 5,       // CO  (5SFF)   / Anodic     / City    Naples
        MODEL_5ND       = 6,       // CO  (5ND)    / Anodic     / City    Naples
        MODEL_5F        = 7,       // CO  (5F)     / Anodic     / City    Naples
        MODEL_5MF       = 8,       // CO  (5MF)    / Anodic     / City    Naples
        MODEL_NP17      = 9,       // O2  (NP17)   / Anodic     / City    Naples
        MODEL_COCX      = 10,      // CO  (5COCX)  / Cathodic   / City    Naples
        MODEL_HCO2      = 11,      // H2S (5HCO2)  / Cathodic   / City    Naples
        MODEL_INP20CO2T = 12,      // CO2 (INP20T) / Infrared   / City    Naples
        MODEL_INP20CO2P = 13,      // CO2 (INP20P) / Infrared   / City    Naples
        MODEL_INP20CO2V = 14,      // CO2 (INP20V) / Infrared   / City    Naples
        MODEL_TGS2611   = 15,      // CO2 (TGS2611)/ Semiconduct/ City    Naples
        MODEL_H2SA1     = 16,      // H2S (HA1)    / Amperometric/ City    Naples
        MODEL_LUM6511_CO2 = 17,    // CO2 (LUM6511)/ Infrared   / City    Naples
        MODEL_LUM6511_CO = 18,     // CO  (LUM6511)/ Infrared   / City    Naples
        MODEL_LUM6511_CH4 = 19,    // CH4 (LUM6511)/ Infrared   / City    Naples
        MODEL_NO_AE = 20,          // NOXo(AE)     / 2 MEMBR    / City    Naples
        MODEL_LFO2_A4 = 21,        // O2  (A4)     / 2 MEMBR    / City    Naples
        MODEL_4OXLL = 22,          // NOxx(LL)     / 2 MEMBR    / City    Naples
        MODEL_O2M_100 = 23,        // O2  (M100)   / Thermo-Para/ City    Naples
        MODEL_S_4OX = 24,          // O2  (4OX)    / Thermo-Para/ City    Naples
        MODEL_COAX = 25,           // CO  (4COAX)  / Amperometric/ City    Naples
        MODEL_GS_4NH3_300 = 26,    // NH3 (000300) / Amperometric/ City    Naples
        MODEL_O2A2NI = 27,         // O2  (A2NI)   / Potentiostatic/ City  Naples
        MODEL_GS_4COF = 28,        // FR  (FRAX04) / Potentiostatic/ City  Naples
        MODEL_GS_4NO = 29,         // NO (02NO)  / Potentiostatic/ City  Naples
        MODEL_NE4_NO = 30,         // NO (04NO)  / Potentiostatic/ City  Naples
        MODEL_NO_A1 = 31,          // NO (02NO)  / Potentiostatic/ City  Naples
        MODEL_4OXV = 32,           // NO (04NO)  / Potentiostatic/ City  Naples
        MODEL_MAX = 33,            // marked of the last element
        MODEL_INVALID = 255,
    }
    // --- AL350 point ---
    public enum e_POINT : ushort
    {
        POINT_0 = 0,
        POINT_1 = 1,
        POINT_2 = 2,
        POINT_3 = 3,
        POINT_4 = 4,
        POINT_5 = 5,
        POINT_6 = 6,
        POINT_7 = 7,
        POINT_MAX = 8,
    }

    public enum e_SENSOR_STATUS : uint
    {
        ERR_ADC         = 0x00000001,
        ERR_NTC_OPEN    = 0x00000002,
        ERR_NTC_SHORT   = 0x00000004,
        ERR_FL_SETUP    = 0x00000008,
        ERR_FL_CACHE    = 0x00000010,
        ERR_FL_ERASE    = 0x00000020,
        ERR_FL_WRITE    = 0x00000040,
        ERR_FL_READ     = 0x00000080,
        ERR_FL_INI_P1   = 0x00000100,
        ERR_FL_INI_P2   = 0x00000200,
        ERR_FL_INI_P3   = 0x00000400,
        ERR_FL_INI_P4   = 0x00000800,
        ERR_bit12       = 0x00000801,
        ERR_bit13       = 0x00000802,
        ERR_bit14       = 0x00000803,
        ERR_bit15       = 0x00000804,
        ERR_bit16       = 0x00000805,
        ERR_bit17       = 0x00000806,
        ERR_bit18       = 0x00000807,
        ERR_bit19       = 0x00000808,
        ERR_bit20       = 0x00000809,
        ERR_bit21       = 0x0000080A,
        ERR_bit22       = 0x0000080B,
        ERR_bit23       = 0x0000080C,
        ERR_bit24       = 0x0000080D,
        ERR_bit25       = 0x0000080E,
        ERR_bit26       = 0x0000080F,
        ERR_bit27       = 0x00000810,
        ERR_bit28       = 0x00000811,
        ERR_bit29       = 0x00000812,
        ERR_bit30       = 0x00000813,
        ERR_bit31       = 0x00000814,

    }
#endregion
    public class DataStructs
    {
        public const int J1_STRUCT_LEN_ID = 182;
        public const int J1_STRUCT_LEN_DATE = 10;
        public const int J1_STRUCT_LEN_CALPARAM = 338;
        public const int J1_STRUCT_LEN_CALDATA = 70;
        public const int J1_STRUCT_LEN_DATASTATS = 434;
        public const int J1_STRUCT_LEN_CALPROG = 54;
        public const int J1_STRUCT_LEN_MEASURE = 52;
        public const int J1_STRUCT_ASCII_LENGTH_DEALER = 16;
        public const int J1_STRUCT_ASCII_LENGTH_MODEL = 16;
        public const int J1_STRUCT_ASCII_LENGTH_MANUF = 16;
        public const int J1_STRUCT_ASCII_LENGTH_GALRELIACODE = 16;
        public const int MODBUS_SLAVE_ADDRESS = 0x01;
        public const int MODBUS_MAX_REGISTERS = 123;

#region STRUCTS
        // --- ID info ---
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = J1_STRUCT_LEN_ID)]
        public struct ID
        {
            public ushort    crc16;               // crc16
            public ushort    initialized;         // to be set to 0xA57A when everything is OK
            public ushort    version;             // struct version
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 54)]
            public byte[]    free;                // free space
            public e_TYPE    type;                // sensor type / fixed
            public e_GAS     lifeGasFilter;       // filter type / fixed
            public uint      lifeTimeFilterMax;   // filter max life time in hours / @FACTORY
            public uint      lifeTimeSensorMax;   // sensor max life time in hours / @FACTORY
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[]    nameCodeGalrelia;     // Galrelia code / @FACTOR
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[]    nameModelManuf;      // sensor manufacture model (ASCII with 0 ending if less than 16 char) / @USER
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[]    nameBrandManuf;      // sensor manufacture brand (ASCII with 0 ending if less than 16 char) / @USER
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[]    nameDealer;          // sensor dealer (ASCII with 0 ending if less than 16 char) / @USER
            public uint      snGalrelia;           // Galrelia Sensor serial number / @FACTORY
            public ushort    hwRev;               // hardware revision / fixed
            public e_MODEL   modelManuf;          // model index / fixed
            public e_BRAND   brandManuf;          // brand manuf / fixed
            public e_DEALER  dealer;              // sensor dealer / fixed
            public ushort    batchManuf;          // batch manuf number / @FACTORY
            public DATE      dateWarranty;        // date of sensor warranty / @USER
            public DATE      dateProd;            // production date / @FACTORY          
            public e_CODE    codeGalrelia;         // Galrelia Sensor code / fixed
            public e_GAS     gasDetect;           // gas detected in Sensor / fixed
            public ushort    measureNum;          // exec measures counter
            public ushort    measureNumMax;       // max measure number
            public ushort    configVer;           // config version
            public ushort    fwVer;               //fw version

            public string UIGas => gasDetect.ToString();
            public string UIFwVer => (fwVer/100f).ToString("F2");
            public string UIDateProd => this.dateProd.ToDateTime(out System.DateTime time) ? time.ToString() : string.Empty;
            public uint UISerialGalrelia => this.snGalrelia;
            public string UICodeGalrelia => this.codeGalrelia.ToString();
            public ushort UIBatchManuf => this.batchManuf;
            public string UIManufName => nameBrandManuf != null ? ASCIIUtils.GetASCIIString(nameBrandManuf): "";
            public string UIManufModel => nameModelManuf != null ? ASCIIUtils.GetASCIIString(nameModelManuf) : "";
            public string UILifeTimeSensorMax => DateTimeUtils.TimeSpanToString(System.TimeSpan.FromHours(this.lifeTimeSensorMax));
        };
        // --- data struct ---
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = J1_STRUCT_LEN_DATE)]
        public struct DATE
        {
            public ushort year;                 // number of years
            public ushort dayYear;              // day of year
            public ushort month;                // month
            public ushort dayWeek;              // day of week
            public ushort dayMonth;             // day of month
            public DATE FromDate(DateTime now)
            {
                year = (ushort)now.Year;
                month = (ushort)now.Month;
                dayYear = (ushort)now.DayOfYear;
                dayWeek = (ushort)now.DayOfWeek;
                dayMonth = (ushort)now.Day;
                return this;
            }
            public bool ToDateTime(out System.DateTime dateTime)
            {
                try
                {
                    dateTime = new System.DateTime(year, month, dayMonth);
                    return true;
                }
                catch
                {
                    dateTime = DateTime.Now;
                    return false;
                }
            }
        }
        // --- CAL PARAM INFO ---
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = DataStructs.J1_STRUCT_LEN_CALPARAM)]
        public struct CALPARAM
        {
            public ushort        crc16;                  // crc16
            public ushort        initialized;            // to be set to 0xA57A when everything is OK
            public ushort        version;                // struct version
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public byte[]    free;                       // free space
            public float         ElectricSensitivity;    // sensitivity @calibration in mV/20uA
            public float         baselineMax;            // max sensor baseline in mV
            public float         baselineMin;            // min sensor baseline in mV
            public float         sensitivityMax;         // max sensitivity @calibration in mV/20uA
            public float         sensitivityMin;         // min sensitivity @calibration in mV/20uA
            public float         rangeMax;               // max range (Tarature)
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public float[]       CalCncGas2;             // 4OX/4OXV
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public float[]       CalCncGas1;             // 4OX/4OXV
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public float[]       resolCnc;               // resolution cnc value (V/ppm)
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public sbyte[]       resol;                  // resolution value (0=1ppm, 1=0.5ppm, 2=0.25ppm)  01K310 etc should use 0.01
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[]        calNameGas2;            //calibration. 8 points max 8 chanacters (4OX/4OXV)
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[]        calNameGas1;            //calibration. 8 points max 8 chanacters (4OX/4OXV)
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[]        gasName;                //from e_GAS
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public e_GAS[]        calListGas2;            // display first measure/cnc using this gas (4OX/4OXV)
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public e_GAS[]        calListGas1;            // display second measure using this gas (4OX/4OXV)
            public ushort        resolPntNumMax;         // max resolution sensor
            public ushort        calPntNumMax;           // max cal point number
            public ushort        calPntNum;              // actual cal point number (0=uncalibrate)

            public ushort UICalPointsCount => this.calPntNum;
            public float UIRangeMax => this.rangeMax;
        };
        // --- CalData struct ---
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = DataStructs.J1_STRUCT_LEN_CALDATA)]

        public struct CALDATA
        {
            public ushort        crc16;                  // crc16
            public ushort        initialized;            // to be set to 0xA57A when everything is OK
            public ushort        version;                // struct version
            public ushort        status;                 // status bit field  / @FACTORY
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public byte[]    free;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public float[]       par;                    //((baseLine-V)*1000000)/(cncPart*SENSITIVITY))
                                                         //[0] 4OX/4OXV same as ElectricSensitivity
                                                         //[1] baseline (*length==1) 4OX/4OXV same as baseline
                                                         //[2-6 ] NOT USED for 4OX/4OXV
                                                         //[7] Not Used
            public DATE          dateCal;                // Last calibration date / USER
            public string UIDateCalib => this.dateCal.ToDateTime(out System.DateTime date) ? (date).ToString() : string.Empty;
        };
        // --- CalProg struct ---
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = DataStructs.J1_STRUCT_LEN_CALPROG)]
        public struct CALPROG
        {
            public ushort        version;                // struct version
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[]    free;
            public float         CalCncGas2;            // 4OX/4OXV
            public float         CalCncGas1;            // 4OX/4OXV
            public DATE          Date;                   // date of calibration
            public ushort        numPnt;                 // point to be calibrated (1...num. points -> 0....NumPoints-1)
            public ushort        calibCmd;               // sensor calibration command
            //                      1 - Apply BaseLine
            //                      2 - Apply Sensitivity
            //                      3 - Save Calibration
            //                      4 - Reset Calibration (only in tatatura/test program)
            public ushort UICalibCommand => this.calibCmd;
            public ushort UIPointToCalib => this.numPnt;
        };
        // --- Measure struct ---
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = DataStructs.J1_STRUCT_LEN_MEASURE)]
        public struct MEASURE
        {
            public ushort        version;               // struct version
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
            public byte[]    free;
            public e_UNIT        unit;                  // measure unit
            public e_SENSOR_STATUS        statusSensor;          // sensor status
            public e_MEASURE_STATUS        statusMeasures;        // measure status
            public short         resol;                 //AL350 data this value is now -1000 (3 digits)
            public float         Tntc;                  // NTC temperature in degree
            public float         V;                     // output voltage in mV (4OX=par-calibration source e.g. previously V)
            public float         I;                     // instant Sensor current in uA
            public float         Cnc;                   // instant chnc being measure by the sensor
        };
        // --- DataStats struct ---
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = DataStructs.J1_STRUCT_LEN_DATASTATS)]
        public struct DATASTATS
        {
            public ushort         crc16;                  // checksum
            public ushort         initialized;            // to be set to 0xA57A when everything is OK
            public ushort         version;                // contains DS_ST_VERSION
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 58)]
            public byte[] free;
            public uint           cntLifeFilter;          // counter for filter life time in hour
            public uint           cntLifeSensor;          // counter for sensor life time in hour
            public float          IsAzFail;               // Sensor failure flag (0=calibration OK)
            public float          cncAccTot;              // total accumulated concentration in ppm x sec
            public float          cncMax;                 // maximum measured concentration ppm
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public CALDATA[] par;                // additional calibration measures and date （0..3: 1-4 adcitional, 5: backup）
        };
#endregion
    };
}
