using AASW08_Lib.Core.Data.Serialization;
using AASW08_Lib.Core.K2.Data.Analyzer;
using MITEVEX.Lang.Core;
using MITEVEX.VCom;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AASW08_Lib.Core.Data.Analyzer
{
    /// <summary>
    /// Analyzer components and configurations <br/>
    /// Information managing between application and device regardless to used technology
    /// </summary>
    public abstract class AnalyzerData
    {
        protected IVersionData vComDataVersionT;
        protected VComVersionSystemT vComVersionSystemT;
        protected Configuration02 configuration0;
        protected Configuration1 configuration1;
        protected Configuration02 configuration2;
        protected Configuration3 configuration3;
        protected Configuration4 configuration4;
        protected Configuration5 configuration5;
        protected Configuration6 configuration6;
        protected Configuration7 configuration7;
        protected Alarms _Alarms;
        protected Headers headers;
        protected OperatorsLib operators;
        protected InfoService infoService;
        protected Maintenance maintenance;
        /// <summary>
        /// All fuels in analyzer
        /// </summary>
        protected List<FuelLib> _Fuels;
        protected Calibration calibration;
        protected List<SensorLib> sensors;
        protected List<AnalyzerLanguage> languages;
        protected RTC rtc;
        private List<MemorySlotLib> memorySlots;
        protected Diagnostic diagnostic;
        private Statistics statistics;

        /// <summary>
        /// Get number of sensors in current analyzer configuration
        /// </summary>
        public abstract int SensorsCount { get; }

        /// <summary>
        /// Get connected analyzer family
        /// </summary>
        public abstract e_AnalyzerType Family { get; }

        /// <summary>
        /// Get a list of all possible alarms stuck to the device
        /// </summary>
        public abstract List<Alarm> AlarmsToList { get; }

        /// <summary>
        /// Get the maximum record number of the analyzer
        /// </summary>
        public abstract int MaxRecordNumber { get; }

        /// <summary>
        /// Get the maximum logging value in seconds
        /// </summary>
        public abstract ushort DataLoggerPeriodMax_s { get; }

        /// <summary>
        /// Get the maximum logging value in minutes
        /// </summary>
        public abstract ushort DataLoggerPeriodMax_m { get; }

        /// <summary>
        /// Get the maximum logging value in hours
        /// </summary>
        public abstract ushort DataLoggerPeriodMax_h { get; }

        /// <summary>
        /// Get the maximum logging value in samples
        /// </summary>
        public abstract ushort DataLoggerSamplesMax { get; }

        /// <summary>
        /// Is the sensor with selected id enabled
        /// </summary>
        /// <param name="id">0-20</param>
        /// <returns></returns>
        public abstract bool SensorEnabled(int id, bool excludeO2 = false);

        public abstract void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt);

        public abstract int GetSerializationHash();

        #region Configurations 0, 2 & 4 update
        /// <summary>
        /// Update configuration 0 with given new one
        /// </summary>
        /// <param name="newConf"> new configuration 0 </param> 
        public abstract void UpdateConfiguration0(Configuration02 newConf);

        /// <summary>
        /// Update configuration 2 with given new one
        /// </summary>
        /// <param name="newConf"> new configuration 2</param> 
        public abstract void UpdateConfiguration2(Configuration02 newConf);

        /// <summary>
        /// Update configuration 4 with given new one
        /// </summary>
        /// <param name="newConf"> new configuration 4</param>
        public abstract void UpdateConfiguration4(Configuration4 newConf);
        #endregion

        #region Configuration 5, 6 & 7
        /// <summary>
        /// Update configuration 5 with given new one
        /// </summary>
        /// <param name="newConf"> new configuration 5</param> 
        public abstract void UpdateConfiguration5(Configuration5 newConf);

        /// <summary>
        /// Update configuration 6 with given new one
        /// </summary>
        /// <param name="newConf"> new configuration 6</param>
        public abstract void UpdateConfiguration6(Configuration6 newConf);
        #endregion

        public abstract MemorySlotLib FromEmpty();

        #region Statistic
        public abstract byte[] ReportListGet(bool pitot);

        public abstract byte[] AnalysesListAll { get; }

        public abstract byte[] AnalysisListGet(out int nonDummyCount);

        public bool SensorStatistics(Sensor sensor, out DataStructs.STATISTIC_MEASURE measStat)
        {
            try
            {
                if (Sensors != null && Sensors.Count > 0)
                {
                    if (Statistics != null && Statistics.Measures?.Length > 0)
                    {
                        foreach (DataStructs.STATISTIC_MEASURE statMeas in Statistics.Measures)
                        {
                            if (statMeas.SerialNumber == sensor.SerialNumManufUint)
                            {
                                measStat = statMeas;
                                return true;
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            measStat = new DataStructs.STATISTIC_MEASURE();
            return false;
        }
        #endregion

        /// <summary>
        /// Analyzer model name from the Configuration2 object. Could be null when configuration2 not loaded yet!
        /// </summary>
        public virtual string Model => Configuration2?.Model;

        public virtual bool BeGreenEdition => false;

        #region Families
        public bool H20020 => VComVersionDataT?.FamilyRoot.Equals(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_H20020) ?? false;

        public bool H20010 => VComVersionDataT?.FamilyRoot.Equals(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_H20010) ?? false;

        public bool H20021 => VComVersionDataT?.FamilyRoot.Equals(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_H20021) ?? false;

        public bool H2AnyKind => H20020 || H20010 || H20021;
        #endregion

        #region Properties

        /// <summary>
        /// VComConnection Info Data from the device. Contains all device infos (versions, ...) etc..
        /// </summary>
        public IVersionData VComVersionDataT { get => vComDataVersionT; set => vComDataVersionT = value; }

        /// <summary>
        /// Get the VCom System Version Informations
        /// </summary>
        public VComVersionSystemT VComVersionSystemT { get => vComVersionSystemT; set => vComVersionSystemT = value; }

        /// <summary>
        /// Get configuration 0
        /// </summary>
        public Configuration02 Configuration0 { get => configuration0; set => configuration0 = value; }

        /// <summary>
        /// Get configuration 1
        /// </summary>
        public Configuration1 Configuration1 { get => configuration1; set => configuration1 = value; }

        /// <summary>
        /// Get configuration 2
        /// </summary>
        public Configuration02 Configuration2 { get => configuration2; set => configuration2 = value; }

        /// <summary>
        /// Casts configuration 2 to K2 configuration 2 if type match
        /// </summary>
        public K2Configuration2 Configuration2K2 => Configuration2 as K2Configuration2;

        /// <summary>
        /// Get configuration 3
        /// </summary>
        public Configuration3 Configuration3 { get => configuration3; set => configuration3 = value; }

        /// <summary>
        /// Get configuration 4
        /// </summary>
        public Configuration4 Configuration4 { get => configuration4; set => configuration4 = value; }

        /// <summary>
        /// Casts configuration 4 to K2 configuration 4 if type match
        /// </summary>
        public K2Configuration4 Configuration4K2 => Configuration4 as K2Configuration4;

        /// <summary>
        /// Get configuration 5
        /// </summary>
        public Configuration5 Configuration5 { get => configuration5; set => configuration5 = value; }

        /// <summary>
        /// Get configuration 6
        /// </summary>
        public Configuration6 Configuration6 { get => configuration6; set => configuration6 = value; }

        /// <summary>
        /// Casts configuration 6 to K2 configuration 6 if type match
        /// </summary>
        public K2Configuration6 Configuration6K2 => Configuration6 as K2Configuration6;

        /// <summary>
        /// Get configuration 7
        /// </summary>
        public Configuration7 Configuration7 { get => configuration7; set => configuration7 = value; }

        /// <summary>
        /// All analyzer alarms
        /// </summary>
        public Alarms Alarms => _Alarms;

        /// <summary>
        /// Get header configuration
        /// </summary>
        public Headers Headers { get => headers; set => headers = value; }

        /// <summary>
        /// Get operator configuration
        /// </summary>
        public OperatorsLib Operators { get => operators; set => operators = value; }

        /// <summary>
        /// Get information service configuration
        /// </summary>
        public InfoService InfoService { get => infoService; set => infoService = value; }

        /// <summary>
        /// Get maintenance informations
        /// </summary>
        public Maintenance Maintenance { get => maintenance; set => maintenance = value; }
        #endregion

        #region Fuels
        /// <summary>
        /// Update the most current used fuel
        /// </summary>
        /// <param name="userFuel"></param>
        public void FuelUpdateUser(FuelLib userFuel)
        {
            int index = _Fuels.FindIndex(f => f.Number == userFuel.Number);
            if (index >= 0)
                _Fuels[index] = userFuel;
            else
                _Fuels.Add(userFuel);
        }

        /// <summary>
        /// Project dependend implementation
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public virtual FuelLib FuelFromEmpty(byte number)
        {
            return Fuel.FromEmpty(number);
        }

        /// <summary>
        /// Get the fuel with an certain number
        /// </summary>
        /// <param name="number0based"></param>
        /// <returns></returns>
        public FuelLib FuelByNumber(byte number0based)
        {
            FuelLib.FuelByNumber(number0based, _Fuels, out FuelLib result);
            return result;
        }

        /// <summary>
        /// Get the current used fuel of the analyzer configuration   <br/>
        /// Configuration4 needed for fuel information
        /// </summary>
        public virtual FuelLib FuelCurrent => Configuration4 != null ? FuelByNumber(Configuration4.Combustible) : null;

        /// <summary>
        /// Add all fuels to the existing collection
        /// </summary>
        /// <param name="fuelsTemp"></param>
        public void FuelsAdd(List<FuelLib> fuelsTemp)
        {
            _Fuels = new List<FuelLib>();
            foreach (var fuel in fuelsTemp)
            {
                if (FuelByNumber((byte)fuel.Number) == null)
                {
                    _Fuels.Add(fuel);
                }
            }
        }

        /// <summary>
        /// Add a current fuel to empty collection
        /// </summary>
        /// <param name="fuel"></param>
        public void FuelsAddCurrent(FuelLib fuel)
        {
            _Fuels = new List<FuelLib>();
            _Fuels.Add(fuel);
        }

        /// <summary>
        /// Get all fuels from the current analyzer configuration
        /// </summary>
        public List<FuelLib> FuelsAll => _Fuels?.Where(mh => mh != null)?.ToList();

        /// <summary>
        /// Get all valid fuels from the current analyzer configuration
        /// </summary>
        public List<FuelLib> FuelsValidOnly => _Fuels?.Where(mi => !string.IsNullOrEmpty(mi.Name))?.ToList();

        /// <summary>
        /// Get all user fuels from the current analyzer configuration
        /// </summary>
        public List<FuelLib> FuelsUserOnly => _Fuels?.Where(mj => mj.Number >= 32)?.ToList();
        #endregion

        /// <summary>
        /// Get or set the devices sensor calibration object
        /// </summary>
        public Calibration Calibration { get => calibration; set => calibration = value; }

        /// <summary>
        /// Get or set the collection of all current analyzer sensors
        /// </summary>
        public List<SensorLib> Sensors { get { if (sensors == null) { sensors = new List<SensorLib>(); } return sensors; } set => sensors = value; }

        /// <summary>
        /// Get or set the collection of all current analyzer languages
        /// </summary>
        public List<AnalyzerLanguage> Languages { get { if (languages == null) { languages = new List<AnalyzerLanguage>(); } return languages; } set => languages = value; }

        /// <summary>
        /// Get or set the devices rtc
        /// </summary>
        public RTC RTC { get => rtc; set => rtc = value; }

        /// <summary>
        /// Get all memory slots from the device
        /// </summary>
        public List<MemorySlotLib> MemorySlots { get { if (memorySlots == null) { memorySlots = new List<MemorySlotLib>(); } return memorySlots; } }

        /// <summary>
        /// Devices diagnostic data
        /// </summary>
        public Diagnostic Diagnostic { get { if (diagnostic == null) { diagnostic = new Diagnostic(); } return diagnostic; } set => diagnostic = value; }

        /// <summary>
        /// Get the current memory slot position
        /// </summary>
        public virtual ushort? MemoryPosition => Configuration4?.Record;

        /// <summary>
        /// Get the current datalogger mode
        /// </summary>
        public virtual DATA_LOGGER_MODE_ENUM DataLoggerMode => Configuration4 != null ? Configuration4.DataloggerMode : DATA_LOGGER_MODE_ENUM.DATA_LOGGER_MODE_MAX;

        /// <summary>
        /// Get the current logging interval
        /// </summary>
        public virtual ushort DataLoggerInterval => Configuration4 != null ? Configuration4.GetDataLoggerInterval() : (ushort)1;

        /// <summary>
        /// Get the current logging unit
        /// </summary>
        public virtual UNIT_TIME_ENUM DataLoggerIntervalUnit => Configuration4 != null ? Configuration4.GetDataLoggerUnit() : UNIT_TIME_ENUM.UNIT_TIME_MAX;

        /// <summary>
        /// Get the current logging samples number
        /// </summary>
        public virtual ushort DataLoggerSamples => Configuration4 != null ? Configuration4.GetDataLoggerSamples() : (ushort)1;

        /// <summary>
        /// Bluetooth printer available and used
        /// </summary>
        public virtual bool BluetoothPrinter => Configuration4?.PrinterType == 1;

        /// <summary>
        ///  Get the current used altitude raw unit
        /// </summary>
        public virtual byte AltitudeUnit => Configuration4.AltitudeUnit;

        /// <summary>
        /// Get the current used altitude unit string value
        /// </summary>
        public virtual string AltitudeUnitS => DataStructsFunctions.AltitudeUnitS(AltitudeUnit);

        /// <summary>
        /// New empty analyzer data object
        /// </summary>
        /// <param name="mandatory"></param>
        public AnalyzerData(int mandatory)
        {
            _Fuels = new List<FuelLib>();
        }

        /// <summary>
        /// Reset all analyzer data entries
        /// </summary>
        public virtual void Reset()
        {
            vComDataVersionT = null;
            vComVersionSystemT = null;

            configuration1 = null;
            configuration3 = null;
            configuration7 = null;
            _Alarms = null;
            headers = null;
            operators = null;
            infoService = null;
            _Fuels?.Clear();
            calibration = null;
            sensors?.Clear();
            sensors = null;
            languages?.Clear();
            languages = null;
            MemorySlots.Clear();
        }

        /// <summary>
        /// Is the sensor measuring the common gas over multiple sensors
        /// </summary>
        /// <param name="gasIndex0based"></param>
        /// <returns></returns>
        public bool SensorGasMultiple(byte gasIndex0based)
        {
            return DataStructsFunctions.SensorGasMultiple(gasIndex0based, Sensors, Configuration5);
        }

        protected void SerializationFlavourAddition(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {
            if (ctxt.Context as string == SerializeStreamer.parameterShortCut)
            {
                info.AddValue("Fuels", _Fuels); // Currently the U.serialization doesnt recognize fuels from configuration 7 // only for short analyzers
                info.AddValue("Sensors", sensors);
                return;
            }

            info.AddValue("Fuels", FuelsUserOnly); // only user created fuels necessary to save
        }

        protected void SerializationFlavourAddition(System.Runtime.Serialization.SerializationInfo info)
        {
            foreach (System.Runtime.Serialization.SerializationEntry entry in info)
            {
                if (entry.Name == "Sensors")
                {
                    sensors = entry.Value as List<SensorLib>;
                }
            }


        }

        /// <summary>
        /// Get a saved data container from the analyzer
        /// </summary>
        /// <param name="number1based"></param>
        /// <returns></returns>
        public MemorySlotLib GetRecord(int number1based)
        {
            if (number1based > 0)
            {
                // means the given number1based parameter has to be equal to the container number
                foreach (MemorySlotLib memorySlot in MemorySlots)
                {
                    if (memorySlot.Number == number1based)
                    {
                        return memorySlot;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Does the device use multiple CO/CO2/H2 sensors
        /// </summary>
        public bool COHasMultipleSensors
        {
            get
            {
                if (sensors != null)
                {
                    if (configuration5 != null)
                    {
                        if ((Configuration5.CheckTypeGas(MEAS_TYPE_ENUM.TYPE_CO) ? 1 : 0)
                            + (Configuration5.CheckTypeGas(MEAS_TYPE_ENUM.TYPE_CO_LOW) ? 1 : 0)
                            + (Configuration5.CheckTypeGas(MEAS_TYPE_ENUM.TYPE_CO_20000) ? 1 : 0)
                            + (Configuration5.CheckTypeGas(MEAS_TYPE_ENUM.TYPE_CO_100000) ? 1 : 0)
                            + (Configuration5.CheckTypeGas(MEAS_TYPE_ENUM.TYPE_COIR) ? 1 : 0)
                            >= 2)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Does the device use multiple CO/CO2/H2/CH4 sensors
        /// </summary>
        public bool COTenorAvailable
        {
            get
            {
                if (configuration5 != null)
                {
                    if ((Configuration5.CheckTypeGas(MEAS_TYPE_ENUM.TYPE_COIR) ? 1 : 0)
                        + (Configuration5.CheckTypeGas(MEAS_TYPE_ENUM.TYPE_CO2IR_LUM) ? 1 : 0)
                        + (Configuration5.CheckTypeGas(MEAS_TYPE_ENUM.TYPE_HCIR) ? 1 : 0)
                        >= 3)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Is at least one CO2 sensor installed
        /// </summary>
        public bool CO2Installed
        {
            get
            {
                if (configuration5 != null)
                {
                    if (Configuration5.CheckTypeGas(MEAS_TYPE_ENUM.TYPE_CO2IR_20))
                        return true;
                    if (Configuration5.CheckTypeGas(MEAS_TYPE_ENUM.TYPE_CO2IR_50))
                        return true;
                    if (Configuration5.CheckTypeGas(MEAS_TYPE_ENUM.TYPE_CO2IR_LUM))
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Update the configuration 1
        /// </summary>
        /// <param name="newConf"></param>
        public void UpdateConfiguration1(Configuration1 newConf)
        {
            if (newConf != null)
                configuration1 = new Configuration1(newConf.ToRawByte());
        }

        /// <summary>
        /// Update the configuration 3
        /// </summary>
        /// <param name="newConf"></param>
        public void UpdateConfiguration3(Configuration3 newConf)
        {
            if (newConf != null)
                configuration3 = new Configuration3(newConf.ToRawByte());
        }
        #region Configuration 8,9 & 10 update

        /// <summary>
        /// Update the alarms
        /// </summary>
        /// <param name="alarm"></param>
        public void UpdateAlarms(byte[] alarm)
        {
            if (alarm != null)
                _Alarms = new Alarms(alarm);
        }

        /// <summary>
        /// Update the headers
        /// </summary>
        /// <param name="newConf"></param>
        public void UpdateHeaders(Headers newConf)
        {
            if (newConf != null)
                headers = new Headers(newConf.ToRawByte());
        }

        /// <summary>
        /// Update the operators
        /// </summary>
        /// <param name="newConf"></param>
        public void UpdateOperators(Operators newConf)
        {
            if (newConf != null)
                operators = new Operators(newConf.ToRawByte());
        }

        /// <summary>
        /// Update the info services
        /// </summary>
        /// <param name="newConf"></param>
        public void UpdateInfoservices(InfoService newConf)
        {
            if (newConf != null)
                infoService = new InfoService(newConf.ToRawByte());

        }
        #endregion

        public virtual uint? SerialNumber => Configuration2?.Sernum;

        /// <summary>
        /// Get or set the datas stored measure statistics of the connected analyzer
        /// </summary>
        public Statistics Statistics { get => statistics; set => statistics = value; }

        #region Functions related or *used to determine "VCF nullable condition" (fragmental implementation)
        /// <summary>
        /// Is image of NO gas possible
        /// </summary>
        /// <param name="gasIndex"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        protected bool checkNO(int gasIndex, ushort offset)
        {
            if (((byte)configuration5.GetTypeGas(gasIndex) >= 19 && (byte)configuration5.GetTypeGas(gasIndex) <= 22
                || (byte)configuration5.GetTypeGas(gasIndex) >= 25 && (byte)configuration5.GetTypeGas(gasIndex) <= 28)
                && ((Configuration2.GasPosition & offset) != 0))
            {
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Is the alarm of kind on-off
        /// </summary>
        /// <param name="measure"></param>
        /// <returns></returns>
        public virtual bool AlarmIsOfKindOnOff(byte measure)
        {
            return false;
        }
    }

    public static class AnalyzerDataProvider
    {
        private static AnalyzerData _AnalyzerData;

        public static AnalyzerData AnalyzerData { get => _AnalyzerData; set => _AnalyzerData = value; }

    }
}
