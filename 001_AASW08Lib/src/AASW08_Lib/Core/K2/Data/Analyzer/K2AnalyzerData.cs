/*
 * Holds the K2 analyzer's state: configuration blocks, alarms, headers, operators, service info,
 * fuels, sensors and languages, on top of the shared analyzer data base class. It is saved and
 * restored through ISerializable, using named keys that the deserialization constructor and
 * GetObjectData must keep in step. Copy builds a detached instance, and GetSerializationHash
 * hashes a trimmed copy of it. SensorEnabled combines the gas type from configuration 5 with the
 * GasPosition bit mask of configuration 2, and the report and analysis lists are both read from
 * configuration 6.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace AASW08_Lib.Core.K2.Data.Analyzer
{
    [Serializable]
    public class K2AnalyzerData : Core.Data.Analyzer.AnalyzerData, ISerializable
    {
        /// <summary>
        /// Value returned by SensorsCount. It is static and not readonly, so assigning it changes
        /// the count seen by every instance at once.
        /// </summary>
        public static int SENSORS_COUNT = 12;

        /// <summary>
        /// Passes the K2 analyzer type, cast to int, to the base constructor. The configuration
        /// blocks stay unset until they are deserialized, copied in, or set through the Update
        /// methods.
        /// </summary>
        public K2AnalyzerData() : base((int)Core.Data.Analyzer.DataStructs.ANALYZER_TYPE.K2)
        {
        }

        /// <summary>
        /// Deserialization constructor. SerializationInfo looks values up by key string, so each
        /// key here must match the string used when the data was written. A missing key makes
        /// GetValue throw SerializationException, and the object is then never built.
        /// </summary>
        public K2AnalyzerData(SerializationInfo info, StreamingContext ctxt) : base((int)Core.Data.Analyzer.DataStructs.ANALYZER_TYPE.K2)
        {
            vComDataVersionT = (K2VComVersionDataT)info.GetValue("vComDataVersionT", typeof(K2VComVersionDataT));
            vComVersionSystemT = (Core.Data.Analyzer.VComVersionSystemT)info.GetValue("vComVersionSystemT", typeof(Core.Data.Analyzer.VComVersionSystemT));
            configuration0 = (K2Configuration0)info.GetValue("K2Configuration0", typeof(K2Configuration0));
            configuration2 = (K2Configuration2)info.GetValue("K2Configuration2", typeof(K2Configuration2));
            configuration4 = (K2Configuration4)info.GetValue("K2Configuration4", typeof(K2Configuration4));
            configuration5 = (K2Configuration5)info.GetValue("K2Configuration5", typeof(K2Configuration5));
            configuration6 = (K2Configuration6)info.GetValue("K2Configuration6", typeof(K2Configuration6));
            this._Alarms = (Core.Data.Analyzer.Alarms)info.GetValue("_Alarms", typeof(Core.Data.Analyzer.Alarms));
            this.headers = (Core.Data.Analyzer.Headers)info.GetValue("_Headers", typeof(Core.Data.Analyzer.Headers));
            this.operators = (Core.Data.Analyzer.Operators)info.GetValue("_Operators", typeof(Core.Data.Analyzer.Operators));
            this.infoService = (Core.Data.Analyzer.InfoService)info.GetValue("_InfoService", typeof(Core.Data.Analyzer.InfoService));
            // Appends to the existing _Fuels list instead of assigning a new one, so the list
            // object itself is kept.
            this._Fuels.AddRange((List<Core.Data.Analyzer.FuelLib>)info.GetValue("Fuels", typeof(List<Core.Data.Analyzer.FuelLib>)));
            // Runs after every field above is set, so the extra flavour-specific data is read into
            // an object whose core blocks are already filled.
            SerializationFlavourAddition(info);
        }

        public override int SensorsCount => SENSORS_COUNT;

        public override Core.Data.Analyzer.e_AnalyzerType Family => Core.Data.Analyzer.e_AnalyzerType.K2;

        /// <summary>
        /// Builds a new list on each get, so changes to the returned list do not reach _Alarms.
        /// </summary>
        public override List<Core.Data.Analyzer.Alarm> AlarmsToList
        {
            get
            {
                List<Core.Data.Analyzer.Alarm> ret = new List<Core.Data.Analyzer.Alarm>();
                // Relay numbers are 1-based, while Relays is indexed from 0. The third alarm, for
                // example, gets relay number 3 and Relays[2]. Relays needs at least as many
                // entries as Number, or the indexer throws.
                int relayNumber = 1;
                foreach (Core.Data.Analyzer.DataStructs.SINGLE_ALARM singleAlarm in _Alarms.Number)
                {
                    K2Alarm currAlarm = new K2Alarm(relayNumber, singleAlarm, _Alarms.Relays[relayNumber - 1]);
                    ret.Add(currAlarm);
                    relayNumber++;
                }
                return ret;
            }
        }

        /// <summary>
        /// Casts the raw byte to the alarm type enum and returns true only for the H2, fuel and O2
        /// on/off kinds. Any other byte, including one with no matching enum member, falls to
        /// default and returns false.
        /// </summary>
        public override bool AlarmIsOfKindOnOff(byte measure)
        {
            switch ((Core.Data.Analyzer.ALARM_TYPE_ENUM)measure)
            {
                case Core.Data.Analyzer.ALARM_TYPE_ENUM.ALARM_H2_ON_OFF:
                case Core.Data.Analyzer.ALARM_TYPE_ENUM.ALARM_FUEL_ON_OFF:
                case Core.Data.Analyzer.ALARM_TYPE_ENUM.ALARM_O2_ON_OFF:
                    return true;
                default:
                    return false;
            }
        }



        /// <summary>
        /// Upper bound on stored records, taken from K2Record's constant.
        /// </summary>
        public override int MaxRecordNumber => K2Record.MAX_RECORD_NUMBER;

        /// <summary>
        /// Fixed K2 upper bounds for the data logger period in each of the three suffixed units.
        /// They are constants and are not read from any configuration block.
        /// </summary>
        public override ushort DataLoggerPeriodMax_s => 1000;
        public override ushort DataLoggerPeriodMax_m => 1000;
        public override ushort DataLoggerPeriodMax_h => 100;

        /// <summary>
        /// Fixed K2 upper bound on data logger samples.
        /// </summary>
        public override ushort DataLoggerSamplesMax => 16000;

        /// <summary>
        /// Runs the base reset first, then drops configurations 0, 2, 4, 5 and 6 and maintenance.
        /// After this, ReportListGet and AnalysesListAll dereference a null configuration6 and
        /// throw until a new block is set. SensorEnabled instead returns false while configuration5
        /// is null.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            this.configuration0 = null;
            this.configuration2 = null;
            this.configuration4 = null;
            this.configuration5 = null;
            this.configuration6 = null;
            this.maintenance = null;
        }

        /// <summary>
        /// Writes under the same key strings the deserialization constructor reads. Renaming a key
        /// here or there stops earlier saved data from loading.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("vComDataVersionT", vComDataVersionT);
            info.AddValue("vComVersionSystemT", vComVersionSystemT);
            info.AddValue("K2Configuration0", configuration0);
            info.AddValue("K2Configuration2", configuration2);
            info.AddValue("K2Configuration4", configuration4);
            info.AddValue("K2Configuration5", configuration5);
            info.AddValue("K2Configuration6", configuration6);
            info.AddValue("_Alarms", _Alarms);
            info.AddValue("_Headers", headers);
            info.AddValue("_Operators", operators);
            info.AddValue("_InfoService", infoService);

            // Uses the overload that also takes the streaming context, after all the named values
            // above are added.
            SerializationFlavourAddition(info, ctxt);
        }

        /// <summary>
        /// Works on a copy so that nulling the six blocks below does not touch this instance. The
        /// returned value is whatever GetHashCode yields for that trimmed copy.
        /// </summary>
        public override int GetSerializationHash()
        {
            K2AnalyzerData result = Copy();
            // The Configuration1/3/7, Calibration, Maintenance and RTC properties are cleared on
            // the copy only.
            result.Configuration1 = null;
            result.Configuration3 = null;
            result.Configuration7 = null;
            result.Calibration = null;
            result.Maintenance = null;
            result.RTC = null;
            return result.GetHashCode();
        }

        /// <summary>
        /// Each block is duplicated through its own Copy method. The ?. operator turns a null block
        /// into a null copy instead of throwing. Fields not set here, such as vComDataVersionT and
        /// vComVersionSystemT, keep what the parameterless constructor gives them.
        /// </summary>
        public K2AnalyzerData Copy()
        {
            // The operators field is cast to Operators so that its Copy can be called. A null
            // field still yields null, but a non-null value of another type throws
            // InvalidCastException.
            K2AnalyzerData cpy = new K2AnalyzerData()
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
                operators = ((Core.Data.Analyzer.Operators)this.operators)?.Copy(),
                infoService = this.infoService?.Copy(),

                maintenance = this.maintenance?.Copy()
            };
            // Only the target list is new. The fuel elements are added as they are, without
            // calling Copy on them.
            cpy._Fuels.AddRange(this._Fuels);
            // A new sensors list is always created. When the source list is null, the empty array
            // fallback leaves the copy with an empty list rather than null.
            cpy.sensors = new List<Core.Data.Analyzer.SensorLib>(); cpy.sensors.AddRange(this.sensors?.ToArray() ?? new Core.Data.Analyzer.SensorLib[0]);
            // Same pattern for languages: a new list that is empty when the source is null.
            cpy.languages = new List<Core.Data.Analyzer.AnalyzerLanguage>(); cpy.languages.AddRange(this.languages?.ToArray() ?? new Core.Data.Analyzer.AnalyzerLanguage[0]);

            return cpy;
        }

        /// <summary>
        /// Returns false when configuration5 is missing. Otherwise the gas type for id is read
        /// once, and id is matched against the slot indices in case order, the first matching guard
        /// winning. Each gas slot is tied to one bit of Configuration2.GasPosition: GAS1 to 1, GAS2
        /// to 2, doubling up to GAS9 at 256, then the three NDIR slots at 512, 1024 and 2048.
        /// </summary>
        public override bool SensorEnabled(int id, bool excludeO2 = false)
        {
            if (this.configuration5 == null)
                return false;

            // The slot indices are matched with when guards against their values at run time, not
            // as constant case labels.
            var selectedGas = this.configuration5.GetTypeGas(id);
            switch (id)
            {
                // Unlike the other slots, GAS1 tests the raw byte against 0xff instead of
                // comparing with TYPE_DUMMY.
                case int gas when gas == Core.Data.Analyzer.Configuration5.GAS1_INDEX:
                    {
                        // A slot is enabled when its type is set and its position bit is on. For
                        // example, with GasPosition 5 (binary 101), GAS1 (bit 1) and GAS3 (bit 4)
                        // pass, and GAS2 (bit 2) fails.
                        if ((byte)selectedGas != 0xff && (this.Configuration2.GasPosition & 1) != 0)
                        {
                            if (selectedGas == Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_O2)
                            {
                                // An O2 sensor counts as enabled unless excludeO2 is true. In that
                                // case the empty branch falls through to break and then to return
                                // false.
                                if (excludeO2)
                                {
                                }
                                else
                                    return true;
                            }
                            else
                                return true;
                        }
                    }
                    break;
                case int gas when gas == Core.Data.Analyzer.Configuration5.GAS2_INDEX:
                    {
                        // Same rule as GAS1, with bit 2 of GasPosition.
                        if (selectedGas != Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_DUMMY && (this.Configuration2.GasPosition & 2) != 0)
                        {
                            if (selectedGas == Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_O2)
                            {
                                if (excludeO2)
                                {
                                }
                                else
                                    return true;
                            }
                            else
                                return true;
                        }
                    }
                    break;
                case int gas when gas == Core.Data.Analyzer.Configuration5.GAS3_INDEX:
                    {
                        if (selectedGas != Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_DUMMY && (this.Configuration2.GasPosition & 4) != 0)
                        {
                            if (selectedGas == Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_O2)
                            {
                                if (excludeO2)
                                {
                                }
                                else
                                    return true;
                            }
                            else
                                return true;
                        }
                    }
                    break;
                case int gas when gas == Core.Data.Analyzer.Configuration5.GAS4_INDEX:
                    {
                        if (selectedGas != Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_DUMMY && (this.Configuration2.GasPosition & 8) != 0)
                        {
                            if (selectedGas == Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_O2)
                            {
                                if (excludeO2)
                                {
                                }
                                else
                                    return true;
                            }
                            else
                                return true;
                        }
                    }
                    break;
                case int gas when gas == Core.Data.Analyzer.Configuration5.GAS5_INDEX:
                    {
                        if (selectedGas != Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_DUMMY && (this.Configuration2.GasPosition & 16) != 0)
                        {
                            if (selectedGas == Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_O2)
                            {
                                if (excludeO2)
                                {
                                }
                                else
                                    return true;
                            }
                            else
                                return true;
                        }
                    }
                    break;
                case int gas when gas == Core.Data.Analyzer.Configuration5.GAS6_INDEX:
                    {
                        if (selectedGas != Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_DUMMY && (this.Configuration2.GasPosition & 32) != 0)
                        {
                            if (selectedGas == Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_O2)
                            {
                                if (excludeO2)
                                {
                                }
                                else
                                    return true;
                            }
                            else
                                return true;
                        }
                    }
                    break;
                case int gas when gas == Core.Data.Analyzer.Configuration5.GAS7_INDEX:
                    {
                        if (selectedGas != Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_DUMMY && (this.Configuration2.GasPosition & 64) != 0)
                        {
                            if (selectedGas == Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_O2)
                            {
                                if (excludeO2)
                                {
                                }
                                else
                                    return true;
                            }
                            else
                                return true;
                        }
                    }
                    break;
                case int gas when gas == Core.Data.Analyzer.Configuration5.GAS8_INDEX:
                    {
                        if (selectedGas != Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_DUMMY && (this.Configuration2.GasPosition & 128) != 0)
                        {
                            if (selectedGas == Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_O2)
                            {
                                if (excludeO2)
                                {
                                }
                                else
                                    return true;
                            }
                            else
                                return true;
                        }
                    }
                    break;
                case int gas when gas == Core.Data.Analyzer.Configuration5.GAS9_INDEX:
                    {
                        if (selectedGas != Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_DUMMY && (this.Configuration2.GasPosition & 256) != 0)
                        {
                            if (selectedGas == Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_O2)
                            {
                                if (excludeO2)
                                {
                                }
                                else
                                    return true;
                            }
                            else
                                return true;
                        }
                    }
                    break;
                // The NDIR slots have no O2 branch, so excludeO2 has no effect on them.
                case int gas when gas == Core.Data.Analyzer.Configuration5.NDIR_CO2IR_INDEX:
                    {
                        if (selectedGas != Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_DUMMY && (this.Configuration2.GasPosition & 512) != 0)
                            return true;
                    }
                    break;
                case int gas when gas == Core.Data.Analyzer.Configuration5.NDIR_COIR_INDEX:
                    {
                        if (selectedGas != Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_DUMMY && (this.Configuration2.GasPosition & 1024) != 0)
                            return true;
                    }
                    break;
                case int gas when gas == Core.Data.Analyzer.Configuration5.NDIR_HCIR_INDEX:
                    {
                        if (selectedGas != Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_DUMMY && (this.Configuration2.GasPosition & 2048) != 0)
                            return true;
                    }
                    break;
                // Any id that matches no slot reaches here. Only GASNOx_INDEX can return true.
                default:
                    {
                        // NOx counts as enabled if checkNO succeeds for any slot, passed with the
                        // same bit as above. The || chain stops at the first true.
                        if (id == K2Configuration5.GASNOx_INDEX)
                        {
                            if (checkNO(Core.Data.Analyzer.Configuration5.GAS1_INDEX, 1) ||
                                checkNO(Core.Data.Analyzer.Configuration5.GAS2_INDEX, 2) ||
                                checkNO(Core.Data.Analyzer.Configuration5.GAS3_INDEX, 4) ||
                                checkNO(Core.Data.Analyzer.Configuration5.GAS4_INDEX, 8) ||
                                checkNO(Core.Data.Analyzer.Configuration5.GAS5_INDEX, 16) ||
                                checkNO(Core.Data.Analyzer.Configuration5.GAS6_INDEX, 32) ||
                                checkNO(Core.Data.Analyzer.Configuration5.GAS7_INDEX, 64) ||
                                checkNO(Core.Data.Analyzer.Configuration5.GAS8_INDEX, 128) ||
                                checkNO(Core.Data.Analyzer.Configuration5.GAS9_INDEX, 256) ||
                                checkNO(Core.Data.Analyzer.Configuration5.NDIR_CO2IR_INDEX, 512) ||
                                checkNO(Core.Data.Analyzer.Configuration5.NDIR_COIR_INDEX, 1024) ||
                                checkNO(Core.Data.Analyzer.Configuration5.NDIR_HCIR_INDEX, 2048)
                                )
                                return true;
                        }
                    }
                    break;
            }

            // Reached when a slot's type is unset, its bit is off, or an O2 sensor is excluded.
            return false;
        }

        /// <summary>
        /// Only a K2Configuration0 is accepted. Any other subtype, or null, is ignored without
        /// error. The block stored is a new K2 object built from the raw bytes of newConf, not
        /// newConf itself.
        /// </summary>
        public override void UpdateConfiguration0(Core.Data.Analyzer.Configuration02 newConf)
        {
            if (newConf is K2Configuration0)
            {
                this.configuration0 = new K2Configuration0(newConf.ToRawByte());
            }
        }

        /// <summary>
        /// Same rule for configuration 2: it must be a K2 subtype and is rebuilt from its raw
        /// bytes.
        /// </summary>
        public override void UpdateConfiguration2(Core.Data.Analyzer.Configuration02 newConf)
        {
            if (newConf is K2Configuration2)
            {
                this.configuration2 = new K2Configuration2(newConf.ToRawByte());
            }
        }

        /// <summary>
        /// Same rule for configuration 4.
        /// </summary>
        public override void UpdateConfiguration4(Core.Data.Analyzer.Configuration4 newConf)
        {
            if (newConf is K2Configuration4)
            {
                this.configuration4 = new K2Configuration4(newConf.ToRawByte());
            }
        }

        /// <summary>
        /// Same rule for configuration 5. SensorEnabled reads this block.
        /// </summary>
        public override void UpdateConfiguration5(Core.Data.Analyzer.Configuration5 newConf)
        {
            if (newConf is K2Configuration5)
            {
                this.configuration5 = new K2Configuration5(newConf.ToRawByte());
            }
        }

        /// <summary>
        /// Same rule for configuration 6. ReportListGet and the analysis lists read this block.
        /// </summary>
        public override void UpdateConfiguration6(Core.Data.Analyzer.Configuration6 newConf)
        {
            if (newConf is K2Configuration6)
            {
                this.configuration6 = new K2Configuration6(newConf.ToRawByte());
            }
        }

        /// <summary>
        /// Asks the shared Record factory for an empty memory slot of the K2 type.
        /// </summary>
        public override Core.Data.Analyzer.MemorySlotLib FromEmpty() => Core.Data.Analyzer.Record.FromEmpty(Core.Data.Analyzer.e_AnalyzerType.K2);

        /// <summary>
        /// Returns a list with the same length and order as configuration6.ReportList. Code 52 is
        /// kept only when pitot is true and is otherwise replaced by 0xff, so positions do not
        /// shift. For example, [3, 52, 7] with pitot false gives [3, 0xff, 7].
        /// </summary>
        public override byte[] ReportListGet(bool pitot)
        {
            List<byte> gasReports = new List<byte>();

            foreach (byte reportInByte in this.configuration6.ReportList)
            {
                switch (reportInByte)
                {
                    case 52:
                        {
                            if (!pitot)
                                gasReports.Add(0xff);
                            else
                                gasReports.Add(reportInByte);
                        }
                        break;
                    default:
                        {
                            gasReports.Add(reportInByte);
                        }
                        break;
                }
            }

            return gasReports.ToArray();
        }

        /// <summary>
        /// Returns configuration6's AnalysisList straight from the block, without filtering.
        /// </summary>
        public override byte[] AnalysesListAll => configuration6.AnalysisList;

        /// <summary>
        /// Hands the full analysis list to the shared K2 helper, which returns the list and sets
        /// nonDummyCount through the out parameter.
        /// </summary>
        public override byte[] AnalysisListGet(out int nonDummyCount) => K2DataStructsFunctions.ReportsListGet(AnalysesListAll, out nonDummyCount);
    }
}
