/*
 * Holds settings for an analysis run as plain fields with fixed starting values: mode, interval,
 * report format, a three-entry fuel list and an operator table. The constructor seeds these fields
 * in an order that matters, because mAnalysisModeData is derived from AnalysisValueData, which
 * reads mAnalysisModeAutomatic. The mode flags are computed from mSelectedMode, which only the
 * constructor assigns. Many time-unit, schedule and sample properties return constants and ignore
 * writes. Header texts are looked up from LanguageManager by numeric key.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Utils;
using AASW08_Lib.Core.Report;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;

namespace SYBENO.DesignData
{
    public class AnalysisSettingsViewModelDD : BaseViewModelDD
    {

        private bool mAnalysisModeAutomatic;

        private bool mAnalysisModeData;

        private DATA_LOGGER_MODE_ENUM mSelectedMode;

        private FuelLib mSelectedFuel;

        private List<FuelLib> mFuelList;

        private ushort mIntervalValue;

        private string mIntervalValueString;

        private byte mOperatorSelected;

        private readonly Operators mOperatorsSW;

        private bool mIsBusy;

        private string mReportFormatSelected;

        public AnalysisSettingsViewModelDD()
        {
            // The constructor sets this to true and no member of the class clears it, so it stays
            // true unless a caller writes false.
            IsBusy = true;

            mAnalysisModeAutomatic = true;
            // mAnalysisModeAutomatic must already be set here, because AnalysisValueData returns
            // it. With true, mAnalysisModeData becomes false, so AnalysisValueData reads true and
            // AnalysisGraphData reads false.
            mAnalysisModeData = !AnalysisValueData;

            // This is the only assignment of mSelectedMode. With AUTOMATIC, AnalysisModeAutomatic
            // reads true, AnalysisModeManual and AnalysisModePeriodic read false, and
            // AnalysisModeDataLogger reads true because the mode is not LIVE_DATA.
            mSelectedMode = DATA_LOGGER_MODE_ENUM.AUTOMATIC;
            // 208 lies inside the 5 to 240 range given by MinimumInterval and MaximumInterval. Its
            // text form "208" is stored separately in mIntervalValueString, and later writes to
            // either value do not update the other.
            mIntervalValue = 208;
            mIntervalValueString = Convert.ToString(mIntervalValue);
            // Uses the enum's ToString, so the selection equals the first entry of ReportFormats,
            // which builds its strings the same way.
            ReportFormatSelected = AnalyzerReportType.PDF.ToString();
            
            mFuelList = new List<FuelLib>();
            // Each fuel is built from a fresh 512-byte buffer, and only its Name is set
            // afterwards.
            mFuelList.Add(new Fuel(new byte[512]) { Name = "Erdgas (in DE)"});
            mFuelList.Add(new Fuel(new byte[512]) { Name = "Heizöl extra leicht"});
            mFuelList.Add(new Fuel(new byte[512]) { Name = "Flüssiggas (Propan)"});
            // Selects the second of the three fuels; FuelSelected then holds the very object
            // stored at Fuels[1], so a reference comparison against the list finds it.
            FuelSelected = mFuelList[1];

            // The operator table is built the same way from a 512-byte buffer, with three rows
            // named; the Operators property later reads them through the object's List.
            mOperatorsSW = new Operators(new byte[512]);
            mOperatorsSW.Row0 = "Hans Dampf";
            mOperatorsSW.Row1 = "Minna Höhsterli";
            mOperatorsSW.Row2 = "Columbus";

            // OperatorSelected starts at 1 and is a byte, so it can only hold values from 0 to
            // 255.
            mOperatorSelected = 1;
        }

        public ushort MinimumInterval
        {
            get
            {
                return 5;
            }
        }

        public ushort MaximumInterval
        {
            get
            {
                return 240;
            }
        }

        public bool IsBusy
        {

            get 
            { 
                return mIsBusy; 
            }

            set
            {
                mIsBusy = value;
            }

        }

        public bool AnalysisModeAutomatic
        {
            get
            {
                return mSelectedMode == DATA_LOGGER_MODE_ENUM.AUTOMATIC;
            }

            set
            {
                mAnalysisModeAutomatic = value;
            }
        }

        public bool AnalysisModeManual
        {
            get
            {
                return mSelectedMode == DATA_LOGGER_MODE_ENUM.MANUAL;
            }

            set
            {
                mAnalysisModeAutomatic = value;
            }
        }

        public bool AnalysisModeDataLogger
        {
            get
            {
                return !(mSelectedMode == DATA_LOGGER_MODE_ENUM.LIVE_DATA);
            }

            set
            {
                mAnalysisModeAutomatic = value;
            }
        }

        public bool AnalysisModePeriodic
        {
            get
            {
                return mSelectedMode == DATA_LOGGER_MODE_ENUM.PERIODIC_MODE;
            }

            set
            {
                mAnalysisModeAutomatic = value;
            }
        }

        /// <summary>
        /// Getter and setter both use mAnalysisModeAutomatic, so this property mirrors that flag
        /// instead of keeping a separate field.
        /// </summary>
        public bool AnalysisValueData
        {
            get
            {
                return mAnalysisModeAutomatic;
            }

            set
            {
                mAnalysisModeAutomatic = value;
            }
        }

        public bool AnalysisGraphData
        {
            get
            {
                return mAnalysisModeData;
            }

            set
            {
                mAnalysisModeData = value;
            }
        }

        public List<FuelLib> Fuels
        {
            get
            {
                return mFuelList;
            }
        }

        public FuelLib FuelSelected
        {
            get
            {
                return mSelectedFuel;
            }

            set
            {
                mSelectedFuel = value;
            }
        }

        /// <summary>
        /// Stores the raw number without checking it against MinimumInterval or MaximumInterval,
        /// and does not refresh DataLoggerIntervalString.
        /// </summary>
        public ushort DataLoggerIntervalSeconds
        {
            get
            {
                return mIntervalValue;
            }

            set
            {
                mIntervalValue = value;
            }
        }

        public List<EnumTrans<UNIT_TIME_ENUM>> TimeUnits
        {
            get
            {
                return Globalization.TimeUnits;
            }
        }

        /// <summary>
        /// The three time-unit properties return fixed units and their setters ignore writes, so
        /// they always read MINUTES, HOURS and SECONDS respectively.
        /// </summary>
        public UNIT_TIME_ENUM DataLoggerTimeUnit
        {
            get
            {
                return UNIT_TIME_ENUM.MINUTES;
            }

            set
            {

            }
        }

        public UNIT_TIME_ENUM PeriodicTimeUnit
        {
            get
            {
                return UNIT_TIME_ENUM.HOURS;
            }

            set
            {

            }
        }

        public UNIT_TIME_ENUM PeriodicCycleTimeUnit
        {
            get
            {
                return UNIT_TIME_ENUM.SECONDS;
            }

            set
            {

            }
        }

        public ushort DataLoggerSamples
        {
            get
            {
                return 3;
            }

            set
            {

            }
        }

        /// <summary>
        /// Text form of DataLoggerSamples, which is always "3" because that getter returns a
        /// constant.
        /// </summary>
        public string DataLoggerSamplesString
        {
            get
            {
                return this.DataLoggerSamples.ToString();
            }
        }

        public string DataLoggerIntervalString
        {
            get
            {
                return mIntervalValueString;
            }
            set
            {
                mIntervalValueString = value;
            }
        }

        /// <summary>
        /// Builds a new three-item list on every read, so no stored list is shared between callers.
        /// </summary>
        public List<string> ReportFormats
        {
            get
            {
                return new List<string> { AnalyzerReportType.PDF.ToString(), AnalyzerReportType.CSV.ToString(), AnalyzerReportType.TXT.ToString() };
            }
        }

        public string ReportFormatSelected
        {
            get
            {
                return mReportFormatSelected;
            }
            set
            {
                mReportFormatSelected = value;
            }
        }

        public string FuelHeaderText
        {
            get
            {
                return LanguageManager.Instance[264, false];
            }
        }

        /// <summary>
        /// Builds a new ObservableCollection from mOperatorsSW.List on every read, so items added
        /// to or removed from a returned collection are gone on the next read.
        /// </summary>
        public ObservableCollection<Operator> Operators
        {
            get
            {
                return new ObservableCollection<Operator>(mOperatorsSW.List);
            }
        }

        public byte OperatorSelected
        {
            get
            {
                return mOperatorSelected;
            }

            set
            {
                mOperatorSelected = value;
            }
        }

        public string ReportsHeaderText
        {
            get
            {
                return LanguageManager.Instance[229, false];
            }
        }

        /// <summary>
        /// FromOADate(0.12) counts 0.12 of a day from the OLE Automation base date. That is 2.88
        /// hours, so the time part is 02:52:48; the setter discards writes.
        /// </summary>
        public DateTime PeriodicScheduledTime
        {
            get
            {
                return DateTime.FromOADate(0.12);
            }

            set
            {

            }
        }

        public bool PeriodicScheduled
        {
            get
            {
                return true;
            }

            set
            {

            }
        }

        public string SettingsSectionTitle
        {
            get
            {
                return LanguageManager.Instance[3147, false];
            }
        }

        public string H2PeriodicStartDateCountdown
        {
            get
            {
                return "1200";
            }
        }

    }
}
