using AASW08_Lib.Extensions;
using MITEVEX.Lang;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace AASW08_Lib.Core.J1
{
    public class ModbusDataStructs
    {
        public const int J1_STRUCT_LEN_ID = 180;
        public const int J1_STRUCT_LEN_DATE = 10;
        public const int J1_STRUCT_LEN_CALPARAM = 276;
        public const int J1_STRUCT_LEN_CALDATA = 146;
        public const int J1_STRUCT_LEN_DATASTATS = 322;
        public const int J1_STRUCT_LEN_CALPROG = 54;
        public const int J1_STRUCT_LEN_MEASURE = 172;

        public const int J1_STRUCT_ASCII_LENGTH_DEALER = 16;
        public const int J1_STRUCT_ASCII_LENGTH_MODEL = 16;
        public const int J1_STRUCT_ASCII_LENGTH_MANUF = 16;
        public const int J1_STRUCT_ASCII_LENGTH_GALRELIACODE = 16;
        public const int J1_STRUCT_ASCII_LENGTH_GALRELIASERIAL = 16;

        public const int J1_STRUCT_ASCII_LENGTH_GASNAME = 8;

        public const int J1_STRUCT_FREE_CALDATA = 18;
        public const int J1_STRUCT_FREE_CALPARAM = 7;

        public const ushort STRUCT_VERSION = 0;
        public const ushort STRUCT_INIT_PATTERN = 0x005a;

        public const int TIMEOUT = 500;
        public const int TIMEOUT_GRPC = 2500;

        
        public const int MODBUS_MAX_REGISTERS = 123; //123 : 125-2

        public const ushort MODBUS_ADDRESS_ID = 33;
        public static ushort MODBUS_ADDRESS_CALPARAM => MODBUS_MAX_REGISTERS;
        public static ushort MODBUS_ADDRESS_CALPARAM_ONSITE => (ushort)(MODBUS_ADDRESS_CALPARAM + 109); //+RSR+TCRSR+Kcal+CR+ProtocolData
        public static ushort MODBUS_ADDRESS_CALDATA(bool onSite) => (ushort)((onSite) ? (MODBUS_ADDRESS_CALPARAM + 138 + 73) : (MODBUS_ADDRESS_CALPARAM + 138));
        public static ushort MODBUS_ADDRESS_CALDATA_VERSION(bool onSite) => (ushort)(MODBUS_ADDRESS_CALDATA(onSite) + 55);
        public static ushort MODBUS_ADDRESS_CALDATA_INITIALIZED(bool onSite) => (ushort)(MODBUS_ADDRESS_CALDATA(onSite) + 56);
        public static ushort MODBUS_ADDRESS_DATASTATS => (ushort)(MODBUS_ADDRESS_CALDATA(true) + 73);
        public static ushort MODBUS_ADDRESS_CALPROG => (ushort)(MODBUS_ADDRESS_DATASTATS + 161);
        public static ushort MODBUS_ADDRESS_MEASURE => (ushort)(MODBUS_ADDRESS_CALPROG + 27);
        public static ushort MODBUS_ADDRESS_ACMTKENABLE => (ushort)(316);
        public static ushort MODBUS_ADDRESS_DATASTATS_SENSOR_LIFE => (ushort)(486);

        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = J1_STRUCT_LEN_ID)]
        public struct ID
        {
            public ushort crc16;
            public ushort initialized;
            public ushort version;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2 * J1_STRUCT_ASCII_LENGTH_DEALER)]
            public byte[] free;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = J1_STRUCT_ASCII_LENGTH_GALRELIASERIAL)]
            public byte[] snGalrelia;
            public UInt32 fwProtocol; //ProtocolData.SwVersion
            public UInt16 type;
            public UInt16 GasFilter;
            public UInt32 lifeTimeFilterMax; //h
            public UInt32 lifeTimeSensorMax; //h

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = J1_STRUCT_ASCII_LENGTH_GALRELIACODE)]
            public byte[] nameCodeGalrelia;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = J1_STRUCT_ASCII_LENGTH_MODEL)]
            public byte[] nameModelManuf;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = J1_STRUCT_ASCII_LENGTH_MANUF)]
            public byte[] nameBrandManuf;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = J1_STRUCT_ASCII_LENGTH_DEALER)]
            public byte[] nameDealer;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] free1;
            public UInt16 hwRev;
            public UInt16 modelManuf; //e_MODEL_MANUF
            public UInt16 brandManuf; //e_BRAND_MANUF
            public UInt16 dealer; //e_DEALER
            public UInt16 lelFactor100th;
            public DATE dateWarrantyStart; //4Byte/uint32
            public DATE dateProd; //4Byte/uint32
            public UInt16 codeGalrelia; //e_CODE
            public e_GAS gasDetect;
            public UInt16 measureNum;
            public UInt16 measureNumMax;
            public UInt16 configVer;
            public UInt16 fwVer;

            public string UIGas { get { return gasDetect.ToString(); } }
            public string UIFwVer { get { return (fwVer / 100f).ToString(""); } }
            public string UIfwProtocol { get { return fwProtocol.ToString().PadLeft(6, '0'); } }
            public string UIDateProd
            {
                get
                {
                    if (dateProd.ToDateTime(out DateTime date))
                        return date.ToString();
                    return "";
                }
            }
            public string UISerialGalrelia { get { return snGalrelia?.GetASCIIStringForSerial(); } }
            public string UICodeGalrelia { get { return ((e_CODEf)codeGalrelia).ToString(); } }
            public string UIManufName { get { return (nameBrandManuf == null) ? "" : ASCIIUtils.GetASCIIString(nameBrandManuf); } }
            public string UIManufModel { get { return (nameModelManuf == null) ? "" : ASCIIUtils.GetASCIIString(nameModelManuf); } }
            public string UIModel { get { return (nameCodeGalrelia == null) ? "" : ASCIIUtils.GetASCIIString(nameCodeGalrelia); } }
            public string UILifeTimeSensorMax { get { return string.Format("", lifeTimeSensorMax) + DateTimeUtils.TimeSpanHoursToString(lifeTimeSensorMax); } }
            public string UIHwRev { get { return hwRev.ToString(); } }
            public string UIHwRevDesc { get { return UIHwRev + "" + ((e_HwRev)(byte)hwRev).ToString() + ""; } }
            public string UILEL100th { get { return lelFactor100th.ToString(); } }
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = J1_STRUCT_LEN_DATE)]
        public struct DATE
        {
            public UInt16 year;
            public UInt16 dayYear;
            public UInt16 month;
            public UInt16 dayWeek;
            public UInt16 dayMonth;
            public DATE FromDate(DateTime now)  //Function should fit to the class DateTime
            {
                year = (ushort)now.Year;
                dayYear = (ushort)now.DayOfYear;
                month = (ushort)now.Month;
                dayWeek = (ushort)now.DayOfWeek;
                dayMonth = (ushort)now.Day;
                return this;
            }

            public bool ToDateTime(out DateTime dateTime)
            {
                try
                {
                    dateTime = new DateTime(year, month, dayMonth);
                    return true;
                }
                catch
                {
                    dateTime = DateTime.Now;
                    return false;
                }
            }
        }
        
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = J1_STRUCT_LEN_CALPARAM)]
        public struct CALPARAM
        {
            public ushort crc16;
            public ushort initialized;
            public ushort version;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = J1_STRUCT_FREE_CALPARAM)]
            public ushort[] free;

            public ushort calManStabilTimeSec;
            public float bumpCncThreshold;	//<Percent the gas should reach in span to be considered pass, fail /prs/Core/J1/Scripts/AASW08_Register_Global_VU/Addresses/Individual Addresses/MemCalParam
            public byte bumpStatus; 	//<Pass/fail flag of the bump process, pass==0x00 fail!=0x00
            public byte bumpYear;		//<Year  at which the bump gas test was performed, range [1-99]
            public byte bumpMonth; 	//<Month at which the bump gas test was performed, range [1-12]
            public byte bumpDay;		//<Day   at which the bump gas test was performed, range [1-31]

            public float gasInterf1;				//<Correction factor to compensate possible interference signals (!USED!)
            public byte senseDivExp;				//<Coefficient with which the sensor output signal must be divided such that to have typical 3.0 nA/ 100%vol Methane
            public byte senseVer;					//<Sense version given by sensor supplier

            public byte senseMinDOrWarmupMSB;		//<Sensitivity warmup bounds, lower bound
            public byte senseMaxDOrWarmupLSB;		//<Sensitivity warmup bounds, upper bound

            public byte senseMinC;		//<Sensitivity bounds in use by firmware
            public byte senseMaxC;		//<Sensitivity bounds in use by firmware
            public byte senseMinB;		//<Sensitivity bounds saved in EEPROM
            public byte senseMaxB;		//<Sensitivity bounds saved in EEPROM
            public float gain2HwOrDefaultSpanCnc;	//<NOT USED Gain of sensor block for all sensors, range section 2 in Compo Frame
            public ushort ConfigCalData;			//<Describes the number of calibration intervals present in the memory
            public float Voffset;					//<Default sensor output, usually 0.000 V
            public float gasDensityPrinc;			//<Gas density parameter used to move the gas compositions around

            public ushort CalOnSiteEnable;			//<Flag to enable user calibration on unit

            public float gain1Hw;	//<NOT USED Gain of sensor block for all sensors, range section 1 in Compo Frame
            public float baselineMax;	//<Upper sensitivity bounds
            public float baselineMin;	//<Lower sensitivity bounds
            public float senseMax;		//<Upper sensitivity bounds saved in EEPROM during calibration (use value will be shifted according to the calibration gas temperature)
            public float senseMin;		//<Lower sensitivity bounds saved in EEPROM during calibration (use value will be shifted according to the calibration gas temperature)
            public float rangeMax;				//<Upper range bounds, saved in EEPROM during calibration

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public float[] resolCnc;		//<Concentration at which each adc range is split (separator[0] => separator between 1% and 10% is at e.g. 0.93 CalGas, separator[1] 18% e.g. 18.324 CalGas, separator[2] 36.7% e.g. 36.724 CalGas, separator[0] -> 100% e.g. 100.55 CalGas

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public sbyte[] resol;			//<Value of the range division where each range division is positioned (range division [1.xx%,10%[ => resol[0] = 0x00, [10.xx%,18%[ => resol[0] = 0x01, [18.xx%,36.7%[ => resol[2] = 0x02

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = J1_STRUCT_ASCII_LENGTH_GASNAME*8)]
            public byte[] calNameGas2; //<string with gas name e.g. "CH4"

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = J1_STRUCT_ASCII_LENGTH_GASNAME*8)]
            public byte[] calNameGas1; //<string with gas name e.g. "CH4"

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = J1_STRUCT_ASCII_LENGTH_GASNAME)]
            public byte[] gasName;			//<string with gas name e.g. "CH4"

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public e_GAS[] calListGas2;		//<array with the gas type that was used for interference calibration; !USER DEFINED! I don't know what all codes mean

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public e_GAS[] calListGas1;		//<array with the gas type that was used for princapal calibration; !USER DEFINED! I don't know what all codes mean

            public ushort resolPntNumMax;	//<Maximum number of concentration range divisions >= 1
            /// <summary>
            /// Every calibration can have 4 calibration points (e.g. 0% 50% and 100% but never all 4 are used). "calPntNum" describes which of those points are actually used be the User. 
            /// It's a bit field ([0008] in Modbus Map) where the least significant bit [0] indicates if calibration point 0% is used and so on...
            /// </summary>
            public ushort calPntNumInter;	//<Indicates the calibration points that are used for calibration number 2, each of the first 8 bits of the number signalize a calibration point
            public ushort calPntNumPrinc;	//<Indicates the calibration points that are used for calibration number 1, each of the first 8 bits of the number signalize a calibration point

            public int UICalPointsInterf { get { return calPntNumInter; } }
            public int UICalPointsPrinc { get { return calPntNumPrinc; } }
            public float UIRangeMax { get { return rangeMax; } }
            public bool UICalOnSiteEnable { get { return CalOnSiteEnable == 1; } }
            public string UIBumpTestDate
            {
                get
                {
                    DateTime date;
                    try
                    {
                        date = new DateTime(2000 + bumpYear, bumpMonth, bumpDay);
                    }
                    catch
                    {
                        date = DateTime.MinValue;
                    }
                    return date.ToShortDateString();
                }
            }
            public string UIBumpStatus { get { return $"{bumpStatus.ToString()}"; } }
            public float UIBumpCnc { get { return bumpCncThreshold; } }

            public ushort UIWarmUp { get { return BitConverter.ToUInt16(new byte[] { this.senseMaxDOrWarmupLSB, this.senseMinDOrWarmupMSB }, 0); } }

            public float UISenseMin { get { return senseMin; } }
            public float UISenseMax { get { return senseMax; } }

            public float UIVOffset { get { return Voffset; } }
            public float UIBaselineMin { get { return baselineMin; } }
            public float UIBaselineMax { get { return baselineMax; } }
            public float UIGain2DefaultCnc { get { return gain2HwOrDefaultSpanCnc; } }

            public string UICalGasList1 { get { return (calListGas1 == null) ? "" : string.Join(", ", calListGas1.ToList().Select(lx => lx.ToString()).Reverse<String>()); } }
            public string UICalGasNameList1 { get { return calNameGas1?.GetASCIIStringForSerial(); } }
            public ushort UICalManStabilTimeSec { get { return calManStabilTimeSec; } }
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = J1_STRUCT_LEN_CALDATA)]
        public struct CALDATA
        {
            public ushort crc16;
            public ushort initialized;
            public ushort version;

            public ushort status;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = J1_STRUCT_FREE_CALDATA)]
            public byte[] free;

            public float TnctAZ;			//< NOT_USED GLOBAL
            public float VCalZeroAux;		//< NOT_USED AUXILIARY
            public ushort AcmtKenable;			//< SHR
            public float VCalZero;		//< VCNCMIN PRINCIPAL (VNC0)
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public float[] CalCncGas2;	//< Calibration gas concentrations interference

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public float[] CalCncGas1;	//< Calibration gas concentrations main

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public float[] Sense;		//< Calibration sensitivity value
            public DATE dateCal;		//< Date at which the last calibration was performed

            public string UIDateCalib
            {
                get
                {
                    if (dateCal.ToDateTime(out DateTime date))
                        return date.ToString();
                    return "";
                }
            }
            public string UISenses { get { return (Sense == null) ? "" : string.Join(", ", Sense.ToList().Select(ly => ly.ToString("0.####E+0")));} }
            public string UICalCncs { get { return (CalCncGas1 == null) ? "" : string.Join(", ", CalCncGas1.ToList().Select(lz => lz.ToString("0.####E+0")));} }

            public string UICalCncsGas2 { get { return (CalCncGas2 == null) ? "" : string.Join(", ", CalCncGas2.ToList().Select(ma => ma.ToString("0.####E+0")));} }

            public string UIVCalZero { get { return VCalZero.ToString("0.#####"); } }
            public string UIVCalZeroAux { get { return VCalZeroAux.ToString("0.#####"); } }
            public string UITnctAZ { get { return TnctAZ.ToString("0.#####"); } }
            public string UIStatus { get { return status.ToString("X"); } }
            public string UIAcmtKenable { get { return AcmtKenable.ToString(); } }
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = J1_STRUCT_LEN_DATASTATS)]
        public struct DATASTATS
        {
            public ushort crc16;
            public ushort initialized;
            public ushort version;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 150)]
            public byte[] free;

            public float cntLifeFilter;		//AASW03 Modbus OP-Statistics19 Cycles
            public float cntLifeSensor;		//AASW03 Modbus OP-Statistics18 Time
            public float IsAzFail;			//AASW03 Modbus OP-Statistics7 Resultate Nullpunktkalibration
            public float cncAccTot;		//AASW03 Modbus OP-Statistics5 Concentration
            public float cncMax;			//AASW03 Modbus OP-Statistics6 Concentration
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public CALDATA[] CalOnSite;

            public string UICncMax { get { return cncMax.ToString("0.####E+0"); } }
            public string UICncAccTot { get { return cncAccTot.ToString("0.####E+0"); } }
            public string UIIsAzFail { get { return IsAzFail.ToString("0.####E+0"); } }
            public string UICntLifeSensor { get { return $"[" + cntLifeSensor.ToString() + "]" + DateTimeUtils.TimeSpanSecondsToString(cntLifeSensor, null); } }

        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = J1_STRUCT_LEN_CALPROG)]
        public struct CALPROG
        {
            public ushort version;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] free;

            public float CalCncGas2;
            public float CalCncGas1;
            public DATE Date;
            public ushort numPnt;

            public e_CALIBCMD calibCmd;

            public e_CALIBCMD UICalibCommand { get { return calibCmd; } }

            public ushort UIPointToCalib { get { return numPnt; } }
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = J1_STRUCT_LEN_MEASURE)]
        public struct MEASURE
        {
            public float ButterWorth;
            public e_FLASH_E_W_R_ERROR FLASH_E_W_R_ERROR;
            public ushort t_i;
            public float Rs;
            public float Idac;

            public float RSR_3;
            public float RSR_2;
            public float RSR_1;
            public float RSR_0;
            public float TCRSR_3;
            public float TCRSR_2;
            public float TCRSR_1;
            public float TCRSR_0;
            public float Kcal_3;
            public float Kcal_2;
            public float Kcal_1;
            public float Kcal_0;
            public float CR_3;
            public float CR_2;
            public float CR_1;
            public float CR_0;
            public float address_mv;
            public ushort filter_Reset_status;

            public float adc_va_avg;
            public float adc_va_inst;
            public float adc_vs_avg;
            public float adc_vs_inst;

            /* CalieperTools Protocol Data */
            public ushort NumElectrodes;
            public ushort version;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public float[] SenseTcompInter;
            public ushort SenseIndexGasPrinc;
            public e_UNIT unit;
            public e_ERROR_STATUS StatusError;
            public e_MEASURE_STATUS StatusMeasure;
            public sbyte resol;
            public byte PADDINGBYTE;
            public float Tntc;
            public float Vs;
            public float Ia;
            public float Is;
            public float Cnc;

            public string UISenseIndexGasPrinc { get { return SenseIndexGasPrinc.ToString(); } }

            public string UIUnit { get { return unit.ToString().Replace("e_UNIT_", ""); } }
            public string UIStatusError { get { return StatusError.ToString("G"); } }
            public string UIStatusErrorHex { get { return "0x" + ((uint)StatusError).ToString("X"); } }
            public string UIStatusMeasure { get { return StatusMeasure.ToString("G"); } }
            public string UIStatusMeasureHex { get { return "0x" + ((UInt16)StatusMeasure).ToString("X"); } }
            public string UIFlashErrors { get { return $"0x{(UInt32)FLASH_E_W_R_ERROR:X}"; } }
            public string UIResol { get { return resol.ToString(); } }
            public string UITntc { get { return Tntc.ToString("0.####E+0"); } }
            public string UIVs { get { return Vs.ToString("0.####E+0"); } }
            public string UIIa { get { return Ia.ToString("0.####E+0"); } }
            public string UIIs { get { return Is.ToString("0.####E+0"); } }
            public string UICnc { get { return Cnc.ToString("0.####E+0"); } }
            public string UIAdcVsInst { get { return (adc_vs_inst.ToString("0.####E+0")); } }
            public float AdcVsInstCalc { get { return (this.adc_vs_inst * 2500 / 262144); } }
            public string UIAdcVsInstCalc { get { return (this.AdcVsInstCalc.ToString("0.####E+0")); } }
            public string UIAdcVsAvg { get { return (adc_vs_avg.ToString("0.####E+0")); } }
            public float AdcVsAvgCalc { get { return (this.adc_vs_avg * 2500 / 262144); } }
            public string UIAdcVsAvgCalc { get { return (this.AdcVsAvgCalc.ToString("0.####E+0")); } }
            public string UIAdcVaInst { get { return (adc_va_inst.ToString("0.####E+0")); } }
            public float AdcVaInstCalc { get { return (this.adc_va_inst * 2500 / 262144); } }
            public string UIAdcVaInstCalc { get { return (this.AdcVaInstCalc.ToString("0.####E+0")); } }
            public string UIAdcVaAvg { get { return (adc_va_avg.ToString("0.####E+0")); } }
            public float AdcVaAvgCalc { get { return (this.adc_va_avg * 2500 / 262144); } }
            public string UIAdcVaAvgCalc { get { return (this.AdcVaAvgCalc.ToString("0.####E+0")); } }
            public string UIFilterStatus { get { return filter_Reset_status.ToString("0.####E+0"); } }
            public int UIFilterStatusProg { get { return (100 * this.filter_Reset_status) / 256; } }
            public string UIAddressMv { get { return address_mv.ToString("0.####E+0"); } }
            public string UIResistenceACMT02 { get { return adc_vs_inst.ToString("0.####E+0"); } }
            public string UIButterWorth { get { return ButterWorth.ToString("0.####E+0"); } }
        }
    }
}
