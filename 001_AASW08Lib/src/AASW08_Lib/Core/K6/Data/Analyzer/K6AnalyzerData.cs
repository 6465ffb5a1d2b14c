/*
 * Holds the state of a six-sensor, K6-family analyzer on top of the K0 analyzer data model. The
 * serialization constructor reads configuration blocks, alarms, headers, operators, service info
 * and fuels by key, and GetObjectData writes the same keys back. Copy builds a new instance from
 * each block's own Copy, and GetSerializationHash hashes such a copy after clearing several
 * blocks. SensorEnabled, ReportListGet and the analysis-list members read configuration2,
 * configuration5 and configuration6, so those blocks must be loaded before these members are used.
 */
using AASW08_Lib.Core.Data.Analyzer;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#nullable enable

namespace AASW08_Lib.Core.K6.Data.Analyzer
{
    [Serializable]
    public class K6AnalyzerData : AASW08_Lib.Core.K0.Data.Analyzer.K0AnalyzerData
    {
        /// <summary>
        /// Backs SensorsCount and also limits the gas index in K6Calculation.GetM64GasRef0 and
        /// GetM64GasRefO2, so changing it changes both.
        /// </summary>
        public static int SENSORS_COUNT = 6;

        public K6AnalyzerData() : base() { }

        /// <summary>
        /// Calls base() rather than a serialization base constructor, so every field the base would
        /// need is set here by key; a missing key makes GetValue throw, and a stored value of
        /// another type makes the cast throw.
        /// </summary>
        public K6AnalyzerData(SerializationInfo info, StreamingContext ctxt) : base()
        {
            vComDataVersionT = (K6VComVersionDataT) info.GetValue("vComDataVersionT", typeof(K6VComVersionDataT)); 
            vComVersionSystemT = (VComVersionSystemT)info.GetValue("vComVersionSystemT", typeof(VComVersionSystemT));

            configuration0 = (K6Configuration0)info.GetValue("configuration0", typeof(K6Configuration0));
            configuration2 = (K6Configuration2)info.GetValue("configuration2", typeof(K6Configuration2));
            configuration4 = (K6Configuration4)info.GetValue("configuration4", typeof(K6Configuration4));
            configuration5 = (K6Configuration5)info.GetValue("configuration5", typeof(K6Configuration5));
            configuration6 = (K6Configuration6)info.GetValue("configuration6", typeof(K6Configuration6));

            _Alarms = (Alarms)info.GetValue("Alarms", typeof(Alarms));
            headers = (Headers)info.GetValue("headers", typeof(Headers));
            operators = (Operators)info.GetValue("operators", typeof(Operators));
            infoService = (InfoService)info.GetValue("infoService", typeof(InfoService));

            // Appends to the existing _Fuels list instead of replacing it.
            _Fuels.AddRange((List<FuelLib>)info.GetValue("Fuels", typeof(List<FuelLib>)));

            // Runs after all keyed fields are set, so it can read them.
            SerializationFlavourAddition(info);
        }

        public override int SensorsCount => SENSORS_COUNT;
        public override e_AnalyzerType Family => e_AnalyzerType.K6;

        public override bool BeGreenEdition
        {
            get
            {
                // True only when configuration2 is a K6Configuration2 whose InternalPrinterOff is
                // 1; a null block or another type falls back to 0 and gives false.
                return ((configuration2 as K6Configuration2)?.InternalPrinterOff ?? default) == 1;
            }
        }

        public override List<Alarm> AlarmsToList
        {
            get
            {
                List<Alarm> alarms = new List<Alarm>();

                //
                // Initialization
                //
                int id = 1;
                // Ids are assigned by position, not taken from the stored alarm numbers: numbers
                // {5, 7} become K6Alarm(1, 5) and K6Alarm(2, 7).
                var numbers = _Alarms.Number;

                //
                // Conversion to K0 format
                //
                foreach (var number in numbers)
                {
                    Alarm toAdd = new K6Alarm(id, number);
                    alarms.Add(toAdd);
                    id++;
                }

                return alarms;
            }
        }

        public override int MaxRecordNumber => K6Record.MAX_RECORD_NUMBER;

        public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            // Key names here must match those read in the serialization constructor exactly, or
            // deserialization cannot find them.
            info.AddValue("vComDataVersionT", vComDataVersionT);
            info.AddValue("vComVersionSystemT", vComVersionSystemT);

            info.AddValue("configuration0", configuration0);
            info.AddValue("configuration2", configuration2);
            info.AddValue("configuration4", configuration4);
            info.AddValue("configuration5", configuration5);
            info.AddValue("configuration6", configuration6);

            info.AddValue("Alarms", _Alarms);
            info.AddValue("headers", headers);
            info.AddValue("operators", operators);
            info.AddValue("infoService", infoService);

            // Uses the overload that takes the context, unlike the single-argument call in the
            // constructor.
            SerializationFlavourAddition(info, ctxt);
        }

        public override int GetSerializationHash()
        {
            // Works on a copy so that nulling blocks below leaves this instance unchanged.
            K6AnalyzerData data = Copy();

            // Configuration1, 3 and 7, Calibration, Maintenance and RTC are cleared so their
            // contents have no effect on the resulting hash.
            data.Configuration1 = null;
            data.Configuration3 = null;
            data.Configuration7 = null;
            data.Calibration = null;
            data.Maintenance = null;
            data.RTC = null;

            return data.GetHashCode();
        }

        public K6AnalyzerData Copy()
        {
            // Each block is copied through its own Copy; a null block stays null in the copy.
            K6AnalyzerData instance = new K6AnalyzerData()
            {
                configuration0 = this.configuration0?.Copy(),
                configuration1 = this.configuration1?.Copy(),
                configuration2 = this.configuration2?.Copy(),
                configuration3 = this.configuration3?.Copy(),
                configuration4 = this.configuration4?.Copy(),
                configuration5 = this.configuration5?.Copy(),
                configuration6 = this.configuration6?.Copy(),
                configuration7 = this.configuration7?.Copy(),

                _Alarms = this._Alarms?.Copy(),
                headers = this.headers?.Copy(),
                operators = ((Operators) this.operators)?.Copy(),
                infoService = this.infoService?.Copy(),
                maintenance = this.maintenance?.Copy()
            };

            // The fuel, sensor and language lists are new, but their entries are added as they are
            // rather than copied one by one.
            instance._Fuels.AddRange(_Fuels);
            instance.sensors = new List<SensorLib>();
            instance.sensors.AddRange(sensors?.ToArray() ?? new SensorLib[0]);
            instance.languages = new List<AnalyzerLanguage>();
            instance.languages.AddRange(languages?.ToArray() ?? new AnalyzerLanguage[0]);

            return instance;
        }

        public override bool SensorEnabled(int id, bool excludeO2 = false)
        {
            bool ret = false;

            // Without configuration5 no gas type can be checked, so every id reports disabled.
            if (configuration5 == null)
            {
                return ret;
            }

            // Each gas index maps to one bit of GasPosition: GAS1 to 1, GAS2 to 2, up to GAS6 to
            // 32. With GasPosition 5 (binary 101), GAS1 and GAS3 are enabled if their type is not
            // TYPE_DUMMY, and GAS2 is not.
            if (id == K6Configuration5.GAS1_INDEX && configuration5.GetTypeGas(id) != MEAS_TYPE_ENUM.TYPE_DUMMY && (Configuration2.GasPosition & 1) == 1)
            {
                ret = true;
            }
            else if (id == K6Configuration5.GAS2_INDEX && configuration5.GetTypeGas(id) != MEAS_TYPE_ENUM.TYPE_DUMMY && (Configuration2.GasPosition & 2) != 0)
            {
                ret = true;
            }
            else if (id == K6Configuration5.GAS3_INDEX && configuration5.GetTypeGas(id) != MEAS_TYPE_ENUM.TYPE_DUMMY && (Configuration2.GasPosition & 4) != 0)
            {
                ret = true;
            }
            else if (id == K6Configuration5.GAS4_INDEX && configuration5.GetTypeGas(id) != MEAS_TYPE_ENUM.TYPE_DUMMY && (Configuration2.GasPosition & 8) != 0)
            {
                ret = true;
            }
            else if (id == K6Configuration5.GAS5_INDEX && configuration5.GetTypeGas(id) != MEAS_TYPE_ENUM.TYPE_DUMMY && (Configuration2.GasPosition & 16) != 0)
            {
                ret = true;
            }
            else if (id == K6Configuration5.GAS6_INDEX && configuration5.GetTypeGas(id) != MEAS_TYPE_ENUM.TYPE_DUMMY && (Configuration2.GasPosition & 32) != 0)
            {
                ret = true;
            }
            else if (id == K6Configuration5.GASNOx_INDEX && (checkNO((int)K6Configuration5.GAS1_INDEX, 1) // NOx from GAS1
                 || checkNO((int)K6Configuration5.GAS2_INDEX, 2) // NOx from GAS2
                 || checkNO((int)K6Configuration5.GAS3_INDEX, 4) // NOx from GAS3
                 || checkNO((int)K6Configuration5.GAS4_INDEX, 8) // NOx from GAS4
                 || checkNO((int)K6Configuration5.GAS5_INDEX, 16) // NOx from GAS5
                 || checkNO((int)K6Configuration5.GAS6_INDEX, 32))) // NOx from GAS6
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Builds an empty K6 record through Record.FromEmpty with 0 as its second argument.
        /// </summary>
        public override MemorySlotLib FromEmpty() => Record.FromEmpty(e_AnalyzerType.K6, 0);

        public override byte[] ReportListGet(bool pitot)
        {
            List<byte> reportList = new List<byte>();

            // Output keeps the length and order of ReportList; only entries equal to 36 can
            // change.
            foreach (byte item in configuration6.ReportList)
            {
                if (item == 36)
                {
                    if (pitot == true)
                    {
                        reportList.Add(item);
                    }
                    else
                    {
                        // Without pitot the 36 entry is replaced by 255 rather than dropped: {12,
                        // 36, 4} becomes {12, 255, 4}.
                        reportList.Add(255);
                    }
                }
                else
                {
                    reportList.Add(item);
                }
            }

            return reportList.ToArray();
        }

        public override byte[] AnalysesListAll => configuration6.AnalysisList;
        /// <summary>
        /// Passes the full analysis list to K6DataStructsFunctions.ReportsListGet and returns its
        /// array and count.
        /// </summary>
        public override byte[] AnalysisListGet(out int nonDummyCount) => K6DataStructsFunctions.ReportsListGet(AnalysesListAll, out nonDummyCount);
    }
}
