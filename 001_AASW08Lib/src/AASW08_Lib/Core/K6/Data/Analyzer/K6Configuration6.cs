/*
 * Parses a raw byte block into a configuration holding two ordered byte lists, one of analysis
 * entries and one of report entries, and builds the translated option lists offered for them. The
 * byte constructor parses the block into _data and then compacts both lists; Copy and ToRawByte
 * turn _data back into bytes. The static AnalysisListTrans and ReportsListTrans add a fixed
 * sequence of enum entries, each with a translated caption. Each entry passes through
 * TransAnalysisEnum or TransReportsEnum to adjust its caption. When asked, the lists are filtered
 * through IsValidAnalysis or IsValidReports, which read sensor state from
 * AnalyzerDataProvider.AnalyzerData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K6.Report;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;

namespace AASW08_Lib.Core.K6.Data.Analyzer
{
    /// <summary>
    /// The second constructor rebuilds an instance from the byte array stored under the "_Data"
    /// key. This class declares one field, _data, and its properties, Copy and ToRawByte all read
    /// from or write to that field.
    /// </summary>
    [Serializable]
    public class K6Configuration6 : AASW08_Lib.Core.Data.Analyzer.Configuration6, ISerializable
    {
        /// <summary>
        /// Parsed form of the raw block; analysis_list and report_list are byte arrays inside it.
        /// ToRawByte serialises this value, so a list replaced through the properties is what ends
        /// up in the bytes returned.
        /// </summary>
        private K6DataStructs.CONFIGURATION_6 _data;

        /// <summary>
        /// Parses rawData and then compacts both lists. The cleanup calls must come after the
        /// assignment to _data, because they read and replace the arrays that FromRawByte produced;
        /// called earlier they would find the field unset and return without doing anything.
        /// </summary>
        public K6Configuration6(byte[] rawData)
        {
            _data = FromRawByte<K6DataStructs.CONFIGURATION_6>(rawData);
            // Analysis entries of 51 and above are dropped and the freed slots are moved to the
            // end; see CleanAnalysisListData for a worked example.
            CleanAnalysisListData();
            // Report entries are held to a different bound, 58, so the two lists are cleaned by
            // separate methods. Values from 51 to 57 therefore survive in the report list while
            // they would be removed from the analysis list.
            CleanReportListData();
        }

        /// <summary>
        /// Deserialisation constructor. It reads the same raw byte form that ToRawByte produces but
        /// does not call the two cleanup methods, so the lists come back exactly as they were
        /// stored. SerializationInfo.GetValue throws SerializationException when no "_Data" entry
        /// exists.
        /// </summary>
        public K6Configuration6(SerializationInfo info, StreamingContext ctxt)
        {
            byte[] rawData = (byte[])info.GetValue("_Data", typeof(byte[]));
            _data = FromRawByte<K6DataStructs.CONFIGURATION_6>(rawData);
        }

        /// <summary>
        /// The getter returns the array held in _data, not a copy, so a caller that changes its
        /// elements changes this configuration and what ToRawByte later emits.
        /// </summary>
        public override byte[] AnalysisList
        {
            get { return _data.analysis_list; }
            set
            {
                // A null assignment is ignored and the previous list stays in place; no exception
                // is raised.
                if (value == null) return;

                // The new array is sized to the incoming value, so a 4-byte value gives a 4-byte
                // list whatever length the parsed list had. Count() on an array yields its Length.
                _data.analysis_list = new byte[value.Count()];

                // Copying rather than keeping value means later edits to the caller's array do not
                // reach _data. The setter does not run the cleanup, so entries of 51 and above
                // assigned here are kept until the bytes are parsed again.
                Array.Copy(value, _data.analysis_list, value.Count());
            }
        }

        /// <summary>
        /// Works like AnalysisList over report_list: the getter hands out the live array and the
        /// setter stores a copy.
        /// </summary>
        public override byte[] ReportList
        {
            get { return _data.report_list; }
            set
            {
                // Null is ignored here too, leaving the old report list unchanged.
                if (value == null) return;

                _data.report_list = new byte[value.Count()];

                // No cleanup is applied on set, so values of 58 and above stay in the list until
                // the bytes are parsed again by the byte constructor, as Copy does.
                Array.Copy(value, _data.report_list, value.Count());
            }
        }

        #region Public
        /// <summary>
        /// Builds the copy by serialising _data and parsing the bytes with the byte constructor.
        /// Because that constructor runs the cleanup, the copy's lists are compacted even if the
        /// original's were set with out-of-range values. For example, a report list of [60, 2] set
        /// on the original becomes [2, 0xFF] on the copy, since 60 is not below 58.
        /// </summary>
        public override Configuration6 Copy()
        {
            return new K6Configuration6(ToRawByte());
        }

        /// <summary>
        /// Converts the current _data back into the raw byte form that both constructors accept.
        /// This includes any list replaced through the setters, left uncleaned.
        /// </summary>
        public override byte[] ToRawByte()
        {
            return ToRawByte<K6DataStructs.CONFIGURATION_6>(_data);
        }

        #endregion

        #region Private

        /// <summary>
        /// Compacts analysis_list while keeping its length. Entries below 51 are moved to the front
        /// in their original order, and every slot after them is set to 0xFF. Example: [7, 60, 2,
        /// 51, 0xFF] keeps 7 and 2, so count becomes 2; indices 2 to 4 are then filled, giving [7,
        /// 2, 0xFF, 0xFF, 0xFF]. A null list is left as it is.
        /// </summary>
        private void CleanAnalysisListData()
        {
            if (_data.analysis_list == null) return;

            // Values are read from this clone while a new array of the same length takes their
            // place in _data, so the loop never reads a slot it has already written.
            byte[] clone = new byte[_data.analysis_list.Length];

            Array.Copy(_data.analysis_list, clone, _data.analysis_list.Length);
            _data.analysis_list = new byte[clone.Length];

            // count is both the number of entries kept so far and the next write index. It never
            // passes the loop's position in clone, so writes stay within the array.
            int count = 0;
            foreach (byte val in clone)
            {
                // 0xFF is not below 51, so filler already present is dropped here and added back
                // at the end. Running the cleanup a second time therefore gives the same list.
                if (val < 51)
                {
                    _data.analysis_list[count] = val;
                    count++;
                }
            }
            // Fills the remainder with 0xFF. If every entry was below 51, count already equals the
            // length and nothing is written; for a zero-length list both loops are skipped.
            while (count < _data.analysis_list.Length)
            {
                _data.analysis_list[count] = 0xFF;
                count++;
            }
        }

        /// <summary>
        /// Same compaction as CleanAnalysisListData, applied to report_list with 58 as the
        /// exclusive upper bound. Example: [57, 58, 3] keeps 57 and 3 and pads one slot, giving
        /// [57, 3, 0xFF].
        /// </summary>
        private void CleanReportListData()
        {
            if (_data.report_list == null) return;

            // As in the analysis cleanup, the source values are read from the clone while a fresh
            // array of the same length is filled.
            byte[] clone = new byte[_data.report_list.Length];

            Array.Copy(_data.report_list, clone, _data.report_list.Length);
            _data.report_list = new byte[clone.Length];

            // count tracks kept entries and doubles as the write position, exactly as in
            // CleanAnalysisListData.
            int count = 0;
            foreach (byte val in clone)
            {
                // This bound is the only difference from the analysis cleanup; changing either
                // bound does not affect the other list.
                if (val < 58)
                {
                    _data.report_list[count] = val;
                    count++;
                }
            }
            // Pads the tail with 0xFF so the list keeps its original length; nothing is written
            // when no entry was removed.
            while (count < _data.report_list.Length)
            {
                _data.report_list[count] = 0xFF;
                count++;
            }
        }

        #endregion

        #region Static

        /// <summary>
        /// Builds the option list for analysis entries. Each EnumTrans pairs an enum value with a
        /// caption from LanguageManager, and TransAnalysisEnum may extend or replace that caption
        /// using rsm, cfg5 and sensors. The dealer argument changes only captions, not which
        /// entries are added. When onlyValid is true the filter is a lazy query, so IsValidAnalysis
        /// reads sensor state each time the result is enumerated, not when this method returns.
        /// </summary>
        public static IEnumerable<object> AnalysisListTrans(AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM? dealer,
            AASW08_Lib.Core.K6.Report.K6ReportStringsManager rsm, Configuration5 cfg5, List<SensorLib> sensors,
            bool onlyValid)
        {
            // Elements are stored as object, which is why the filter lambda casts each one back to
            // EnumTrans<ANALYSIS_LIST_ENUM>.
            List<object> ret = new List<object>();
            // Empty is added first and is present in the unfiltered list. IsValidAnalysis returns
            // false for it, so it disappears when onlyValid is true.
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_EMPTY,
                Trans = LanguageManager.Instance.GetTranslation("Empty")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasO2,
                Trans = LanguageManager.Instance.GetTranslation("O2")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasCO2,
                Trans = LanguageManager.Instance.GetTranslation("CO2")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Lambda,
                Trans = LanguageManager.Instance.GetTranslation("Lamda")
            }, rsm, cfg5, sensors));
            // Only DEALER_GALRELIA_AMERICAS gets the shorter caption key. A null dealer takes the
            // else branch like any other value, because == on a null nullable enum is false.
            if (dealer == AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
            {
                ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
                {
                    Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_ExcAir,
                    Trans = LanguageManager.Instance.GetTranslation("Exc. Air.")
                }, rsm, cfg5, sensors));
            }
            else
            {
                ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
                {
                    Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_ExcAir,
                    Trans = LanguageManager.Instance.GetTranslation("Excess Air")
                }, rsm, cfg5, sensors));
            }
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tflue,
                Trans = LanguageManager.Instance.GetTranslation("Flue Temp.")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tair,
                Trans = LanguageManager.Instance.GetTranslation("Air Temp.")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_dT,
                Trans = LanguageManager.Instance.GetTranslation("delta T")
            }, rsm, cfg5, sensors));
            // Both branches add the same nine energy values in the same order; only the caption
            // keys differ. Under DEALER_GALRELIA_AMERICAS, Qs, Es, Ec and Et are captioned Qa, Qr,
            // Qc and Qtot. TransAnalysisEnum then appends a "Steady" or "Steady Max" suffix to
            // each.
            if (dealer == AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
            {
                ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
                {
                    Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs,
                    Trans = LanguageManager.Instance.GetTranslation("Qa")
                }, rsm, cfg5, sensors));
                ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
                {
                    Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es,
                    Trans = LanguageManager.Instance.GetTranslation("Qr")
                }, rsm, cfg5, sensors));
                ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
                {
                    Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec,
                    Trans = LanguageManager.Instance.GetTranslation("Qc")
                }, rsm, cfg5, sensors));
                ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
                {
                    Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et,
                    Trans = LanguageManager.Instance.GetTranslation("Qtot")
                }, rsm, cfg5, sensors));
                ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
                {
                    Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs_HHV,
                    Trans = LanguageManager.Instance.GetTranslation("Qa, HHV")
                }, rsm, cfg5, sensors));
                ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
                {
                    Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qt_HHV,
                    Trans = LanguageManager.Instance.GetTranslation("Qtot, HHV")
                }, rsm, cfg5, sensors));
                ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
                {
                    Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es_HHV,
                    Trans = LanguageManager.Instance.GetTranslation("Qr, HHV")
                }, rsm, cfg5, sensors));
                ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
                {
                    Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec_HHV,
                    Trans = LanguageManager.Instance.GetTranslation("Qc, HHV")
                }, rsm, cfg5, sensors));
                ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
                {
                    Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et_HHV,
                    Trans = LanguageManager.Instance.GetTranslation("Qtot, HHV")
                }, rsm, cfg5, sensors));
            }
            else
            {
                // For other dealers the caption keys follow the enum names, for example Qs, or Es,
                // HHV for Es_HHV.
                ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
                {
                    Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs,
                    Trans = LanguageManager.Instance.GetTranslation("Qs")
                }, rsm, cfg5, sensors));
                ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
                {
                    Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es,
                    Trans = LanguageManager.Instance.GetTranslation("Es")
                }, rsm, cfg5, sensors));
                ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
                {
                    Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec,
                    Trans = LanguageManager.Instance.GetTranslation("Ec")
                }, rsm, cfg5, sensors));
                ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
                {
                    Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et,
                    Trans = LanguageManager.Instance.GetTranslation("Et")
                }, rsm, cfg5, sensors));
                ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
                {
                    Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs_HHV,
                    Trans = LanguageManager.Instance.GetTranslation("Qs, HHV")
                }, rsm, cfg5, sensors));
                ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
                {
                    Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qt_HHV,
                    Trans = LanguageManager.Instance.GetTranslation("Qt, HHV")
                }, rsm, cfg5, sensors));
                ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
                {
                    Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es_HHV,
                    Trans = LanguageManager.Instance.GetTranslation("Es, HHV")
                }, rsm, cfg5, sensors));
                ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
                {
                    Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec_HHV,
                    Trans = LanguageManager.Instance.GetTranslation("Ec, HHV")
                }, rsm, cfg5, sensors));
                ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
                {
                    Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et_HHV,
                    Trans = LanguageManager.Instance.GetTranslation("Et, HHV")
                }, rsm, cfg5, sensors));
            }
            // The captions looked up for Gas1 to Gas6 are not what is shown. TransAnalysisEnum
            // overwrites them with the label returned by rsm.GetLabel.
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 1")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 2")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 3")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 4")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 5")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 6")
            }, rsm, cfg5, sensors));
            // NOx and the RefO2 entries below are also relabelled through rsm.GetLabel, so their
            // translated keys are replaced as well.
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx,
                Trans = LanguageManager.Instance.GetTranslation("NOx")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 1 RefO2")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 2 RefO2")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 3 RefO2")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 4 RefO2")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 5 RefO2")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 6 RefO2")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2,
                Trans = LanguageManager.Instance.GetTranslation("NOx RefO2")
            }, rsm, cfg5, sensors));
            // Draft, PI, COAUTO, COAUTORefO2 and P have no case in TransAnalysisEnum, so they keep
            // these translated captions.
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Draft,
                Trans = LanguageManager.Instance.GetTranslation("Draft")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_PI,
                Trans = LanguageManager.Instance.GetTranslation("P.I")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTO,
                Trans = LanguageManager.Instance.GetTranslation("CO_Auto")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTORefO2,
                Trans = LanguageManager.Instance.GetTranslation("CO_Auto RefO2")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                 Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_P,
                 Trans = LanguageManager.Instance.GetTranslation("P")
            }, rsm, cfg5, sensors));
            // The ppm forms of NOx and of each gas are relabelled through rsm.GetLabel like the
            // plain forms.
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx_ppm,
                Trans = LanguageManager.Instance.GetTranslation("NOx ppm")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2_ppm,
                Trans = LanguageManager.Instance.GetTranslation("NOx ppm RefO2")
            }, rsm, cfg5, sensors));
            // CO_EXT keeps its translated caption, and IsValidAnalysis accepts it without checking
            // any sensor.
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_CO_EXT,
                Trans = LanguageManager.Instance.GetTranslation("CO Ext")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1_ppm,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 1 ppm")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2_ppm,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 2 ppm")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3_ppm,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 3 ppm")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4_ppm,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 4 ppm")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5_ppm,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 5 ppm")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6_ppm,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 6 ppm")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2_ppm,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 1 RefO2 ppm")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2_ppm,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 2 RefO2 ppm")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2_ppm,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 3 RefO2 ppm")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2_ppm,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 4 RefO2 ppm")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2_ppm,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 5 RefO2 ppm")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2_ppm,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 6 RefO2 ppm")
            }, rsm, cfg5, sensors));
            // Both closing entries are captioned with the "NONE" key. IsValidAnalysis has no case
            // for MAX or DUMMY, so its default returns false and they are dropped when onlyValid
            // is true.
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_MAX,
                Trans = LanguageManager.Instance.GetTranslation("NONE")
            }, rsm, cfg5, sensors));
            ret.Add(TransAnalysisEnum(new EnumTrans<ANALYSIS_LIST_ENUM>()
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_DUMMY,
                Trans = LanguageManager.Instance.GetTranslation("NONE")
            }, rsm, cfg5, sensors));
            if (onlyValid)
            {
                // The cast throws InvalidCastException if an element of another type is ever added
                // to ret. The order of ret is kept in the filtered result.
                return ret.Where((Object eml) => { return IsValidAnalysis(((EnumTrans<ANALYSIS_LIST_ENUM>)eml).Enum); });
            }
            else
            {
                // Returns the List itself, while the filtered branch returns a query; callers
                // should not depend on getting one or the other.
                return ret;
            }            
        }

        /// <summary>
        /// Same construction as AnalysisListTrans for report entries. The report list also has
        /// Smoke, COmax, Tflow, Pgas, Pitot, ThermalPower and I_ion between Draft and PI, which the
        /// analysis list lacks. cfg2 is read only by the filter, for the Pitot entry; captions
        /// depend on dealer, rsm, cfg5 and sensors.
        /// </summary>
        public static IEnumerable<object> ReportsListTrans(AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM? dealer, 
            K6ReportStringsManager rsm, AASW08_Lib.Core.Data.Analyzer.Configuration02 cfg2,
            AASW08_Lib.Core.Data.Analyzer.Configuration5 cfg5, List<SensorLib> sensors, bool onlyValid)
        {            
            List<Object> ret = new List<object>();
            // Empty heads the list; IsValidReports rejects it, so it is only seen when onlyValid
            // is false.
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Empty,
                Trans = LanguageManager.Instance.GetTranslation("Empty")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_GasO2,
                Trans = LanguageManager.Instance.GetTranslation("O2")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_GasCO2,
                Trans = LanguageManager.Instance.GetTranslation("CO2")
            }, rsm, cfg5, sensors));     
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Lambda,
                Trans = LanguageManager.Instance.GetTranslation("Lamda")
            }, rsm, cfg5, sensors));
            // Same dealer test as in the analysis list; a null dealer falls to the "Excess Air"
            // caption.
            if (dealer == AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
            {
                ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
                {
                    Enum = REPORT_LIST_ENUM.REPORT_LIST_ExcAir,
                    Trans = LanguageManager.Instance.GetTranslation("Exc. Air.")
                }, rsm, cfg5, sensors));
            }
            else
            {
                ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
                {
                    Enum = REPORT_LIST_ENUM.REPORT_LIST_ExcAir,
                    Trans = LanguageManager.Instance.GetTranslation("Excess Air")
                }, rsm, cfg5, sensors));
            }
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Tflue,
                Trans = LanguageManager.Instance.GetTranslation("Flue Temp.")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Tair,
                Trans = LanguageManager.Instance.GetTranslation("Air Temp.")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_dT,
                Trans = LanguageManager.Instance.GetTranslation("delta T")
            }, rsm, cfg5, sensors));
            // Nine energy entries are added in both branches, with dealer-dependent caption keys.
            // TransReportsEnum later appends "Steady Max" to every one of them.
            if (dealer == AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
            {
                ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
                {
                    Enum = REPORT_LIST_ENUM.REPORT_LIST_Qs,
                    Trans = LanguageManager.Instance.GetTranslation("Qa")
                }, rsm, cfg5, sensors));
                ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
                {
                    Enum = REPORT_LIST_ENUM.REPORT_LIST_Es,
                    Trans = LanguageManager.Instance.GetTranslation("Qr")
                }, rsm, cfg5, sensors));
                ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
                {
                    Enum = REPORT_LIST_ENUM.REPORT_LIST_Ec,
                    Trans = LanguageManager.Instance.GetTranslation("Qc")
                }, rsm, cfg5, sensors));
                ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
                {
                    Enum = REPORT_LIST_ENUM.REPORT_LIST_Et,
                    Trans = LanguageManager.Instance.GetTranslation("Qtot")
                }, rsm, cfg5, sensors));
                ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
                {
                    Enum = REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV,
                    Trans = LanguageManager.Instance.GetTranslation("Qa, HHV")
                }, rsm, cfg5, sensors));
                ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
                {
                    Enum = REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV,
                    Trans = LanguageManager.Instance.GetTranslation("Qtot, HHV")
                }, rsm, cfg5, sensors));
                ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
                {
                    Enum = REPORT_LIST_ENUM.REPORT_LIST_Es_HHV,
                    Trans = LanguageManager.Instance.GetTranslation("Qr, HHV")
                }, rsm, cfg5, sensors));
                ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
                {
                    Enum = REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV,
                    Trans = LanguageManager.Instance.GetTranslation("Qc, HHV")
                }, rsm, cfg5, sensors));
                ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
                {
                    Enum = REPORT_LIST_ENUM.REPORT_LIST_Et_HHV,
                    Trans = LanguageManager.Instance.GetTranslation("Qtot, HHV")
                }, rsm, cfg5, sensors));
            }
            else
            {
                ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
                {
                    Enum = REPORT_LIST_ENUM.REPORT_LIST_Qs,
                    Trans = LanguageManager.Instance.GetTranslation("Qs")
                }, rsm, cfg5, sensors));
                ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
                {
                    Enum = REPORT_LIST_ENUM.REPORT_LIST_Es,
                    Trans = LanguageManager.Instance.GetTranslation("Es")
                }, rsm, cfg5, sensors));
                ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
                {
                    Enum = REPORT_LIST_ENUM.REPORT_LIST_Ec,
                    Trans = LanguageManager.Instance.GetTranslation("Ec")
                }, rsm, cfg5, sensors));
                ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
                {
                    Enum = REPORT_LIST_ENUM.REPORT_LIST_Et,
                    Trans = LanguageManager.Instance.GetTranslation("Et")
                }, rsm, cfg5, sensors));
                ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
                {
                    Enum = REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV,
                    Trans = LanguageManager.Instance.GetTranslation("Qs, HHV")
                }, rsm, cfg5, sensors));
                ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
                {
                    Enum = REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV,
                    Trans = LanguageManager.Instance.GetTranslation("Qt, HHV")
                }, rsm, cfg5, sensors));
                ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
                {
                    Enum = REPORT_LIST_ENUM.REPORT_LIST_Es_HHV,
                    Trans = LanguageManager.Instance.GetTranslation("Es, HHV")
                }, rsm, cfg5, sensors));
                ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
                {
                    Enum = REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV,
                    Trans = LanguageManager.Instance.GetTranslation("Ec, HHV")
                }, rsm, cfg5, sensors));
                ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
                {
                    Enum = REPORT_LIST_ENUM.REPORT_LIST_Et_HHV,
                    Trans = LanguageManager.Instance.GetTranslation("Et, HHV")
                }, rsm, cfg5, sensors));
            }
            // These gas captions are replaced by TransReportsEnum with rsm.GetLabel's label, which
            // is looked up by the report value itself.
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas1,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 1")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas2,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 2")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas3,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 3")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas4,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 4")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas5,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 5")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas6,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 6")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_NOx,
                Trans = LanguageManager.Instance.GetTranslation("NOx")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 1 RefO2")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 2 RefO2")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 3 RefO2")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 4 RefO2")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 5 RefO2")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 6 RefO2")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2,
                Trans = LanguageManager.Instance.GetTranslation("NOx RefO2")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Draft,
                Trans = LanguageManager.Instance.GetTranslation("Draft")
            }, rsm, cfg5, sensors));
            // Smoke to I_ion appear only in the report list and keep their translated captions.
            // The keys do not follow the enum names: Tflow uses "Burn Temp.", Pitot uses
            // "Velocity" and ThermalPower uses "BTU Factor".
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Smoke,
                Trans = LanguageManager.Instance.GetTranslation("Smoke value")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_COmax,
                Trans = LanguageManager.Instance.GetTranslation("COmax")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Tflow,
                Trans = LanguageManager.Instance.GetTranslation("Burn Temp.")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Pgas,
                Trans = LanguageManager.Instance.GetTranslation("Pgas")
            }, rsm, cfg5, sensors));
            // Pitot is the only entry whose validity depends on cfg2. IsValidReports keeps it only
            // when cfg2.Pitot equals 1.
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Pitot,
                Trans = LanguageManager.Instance.GetTranslation("Velocity")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_ThermalPower,
                Trans = LanguageManager.Instance.GetTranslation("BTU Factor")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_I_ion,
                Trans = LanguageManager.Instance.GetTranslation("I_ion")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_PI,
                Trans = LanguageManager.Instance.GetTranslation("P.I")
            }, rsm, cfg5, sensors));
            // In the analysis list the CO_Auto entries are accepted without a check. Here
            // IsValidReports keeps them only when AnalyzerData.CO2Installed is true.
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_COAUTO,
                Trans = LanguageManager.Instance.GetTranslation("CO_Auto")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2,
                Trans = LanguageManager.Instance.GetTranslation("CO_Auto RefO2")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_P,
                Trans = LanguageManager.Instance.GetTranslation("P")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm,
                Trans = LanguageManager.Instance.GetTranslation("NOx ppm")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm,
                Trans = LanguageManager.Instance.GetTranslation("NOx ppm RefO2")
            }, rsm, cfg5, sensors));
            // CO_EXT keeps its caption and is accepted by IsValidReports without a sensor check.
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_CO_EXT,
                Trans = LanguageManager.Instance.GetTranslation("CO Ext")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 1 ppm")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 2 ppm")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 3 ppm")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 4 ppm")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 5 ppm")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 6 ppm")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 1 RefO2 ppm")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 2 RefO2 ppm")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 3 RefO2 ppm")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 4 RefO2 ppm")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 5 RefO2 ppm")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm,
                Trans = LanguageManager.Instance.GetTranslation("Sensor 6 RefO2 ppm")
            }, rsm, cfg5, sensors));
            // MAX and DUMMY both fall to the default of IsValidReports and are removed when
            // onlyValid is true.
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_MAX,
                Trans = LanguageManager.Instance.GetTranslation("NONE")
            }, rsm, cfg5, sensors));
            ret.Add(TransReportsEnum(new EnumTrans<REPORT_LIST_ENUM>()
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_DUMMY,
                Trans = LanguageManager.Instance.GetTranslation("NONE")
            }, rsm, cfg5, sensors));
            if (onlyValid)
            {
                // The lambda captures cfg2 and reads it when the result is enumerated, together
                // with the current sensor state, not at the time of this call.
                return ret.Where((Object eml) => { return IsValidReports(((EnumTrans<REPORT_LIST_ENUM>)eml).Enum, cfg2); });
            }
            else
            {
                // Unfiltered, the List is returned as built, including Empty, MAX and DUMMY.
                return ret;
            }            
        }

        /// <summary>
        /// Returns trans with its caption adjusted for one analysis entry. Energy entries get a
        /// suffix. Gas, NOx and their RefO2 and ppm forms get a label from rsm. All other values
        /// pass through unchanged. Example: Qs captioned "Qs" becomes "Qs - ", followed by the
        /// translation of "Steady", then " *".
        /// </summary>
        private static EnumTrans<ANALYSIS_LIST_ENUM> TransAnalysisEnum(EnumTrans<ANALYSIS_LIST_ENUM> trans, AASW08_Lib.Core.K6.Report.K6ReportStringsManager rsm,
            AASW08_Lib.Core.Data.Analyzer.Configuration5 cfg5, List<SensorLib> sensors)
        {   
            switch(trans.Enum)
            {
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et:
                    // The four plain energy values get "Steady" here, whereas TransReportsEnum
                    // gives the same four "Steady Max". The two lists therefore show different
                    // suffixes for these entries.
                    trans.Trans = trans.Trans + " - " + LanguageManager.Instance.GetTranslation("Steady") + " *";
                    break;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs_HHV:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qt_HHV:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es_HHV:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec_HHV:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et_HHV:
                    // HHV energy values get the "Steady Max" suffix, the same as in the report
                    // list.
                    trans.Trans = trans.Trans + " - " + LanguageManager.Instance.GetTranslation("Steady Max") + " *";
                    break;
                // For these cases the caption built by the caller is discarded and replaced
                // entirely.
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2_ppm:
                    // The analysis value is first passed through
                    // K6DataStructsFunctions.Analysis2Report and the result cast to byte before
                    // GetLabel. TransReportsEnum instead casts its own enum value directly. The
                    // two trailing arguments are passed as null in both methods.
                    trans.Trans = rsm.GetLabel((byte)K6DataStructsFunctions.Analysis2Report(trans.Enum), cfg5, sensors, null, null);
                    break;
            }

            return trans;
        }

        /// <summary>
        /// Report counterpart of TransAnalysisEnum: energy values get a suffix, and gas and NOx
        /// forms are relabelled by rsm. Values without a case keep their caption.
        /// </summary>
        private static EnumTrans<REPORT_LIST_ENUM> TransReportsEnum(EnumTrans<REPORT_LIST_ENUM> trans, AASW08_Lib.Core.K6.Report.K6ReportStringsManager rsm,
            AASW08_Lib.Core.Data.Analyzer.Configuration5 cfg5, List<SensorLib> sensors)
        {
            switch(trans.Enum)
            {
                case REPORT_LIST_ENUM.REPORT_LIST_Qs:
                case REPORT_LIST_ENUM.REPORT_LIST_Es:
                case REPORT_LIST_ENUM.REPORT_LIST_Ec:
                case REPORT_LIST_ENUM.REPORT_LIST_Et:
                    // Plain energy values get "Steady Max" here; the branch below appends the same
                    // text, so every energy entry in the report list ends the same way.
                    trans.Trans = trans.Trans + " - " + LanguageManager.Instance.GetTranslation("Steady Max") + " *";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Es_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Et_HHV:
                    trans.Trans = trans.Trans + " - " + LanguageManager.Instance.GetTranslation("Steady Max") + " *";
                    break;
                // Gas and NOx entries, with their RefO2 and ppm forms, take their label from rsm
                // rather than from the translation set by the caller.
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6:
                case REPORT_LIST_ENUM.REPORT_LIST_NOx:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm:
                    // The report enum value itself, cast to byte, is the index passed to GetLabel;
                    // no conversion step is needed as in the analysis case.
                    trans.Trans = rsm.GetLabel((byte)trans.Enum, cfg5, sensors, null, null);
                    break;
            }
            return trans;
        }

        /// <summary>
        /// Decides which analysis entries survive when onlyValid is true. Fixed measurements and
        /// energy values are accepted. NOx forms depend on the sensor at
        /// K6Configuration5.GASNOx_INDEX, and each Gas1 to Gas6 form on its own index. Empty is
        /// rejected, as is any value without a case, such as MAX and DUMMY. Example: with only
        /// sensor 2 enabled, Gas2, Gas2RefO2, Gas2_ppm and Gas2RefO2_ppm pass and the other gas
        /// entries are removed.
        /// </summary>
        private static bool IsValidAnalysis(ANALYSIS_LIST_ENUM eml)
        {
            switch (eml)
            {
                // Empty is the only value rejected explicitly; others are rejected through the
                // default.
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_EMPTY: return false;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasO2: return true;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasCO2: return true;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Lambda: return true;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tflue: return true;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_dT: return true;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_ExcAir: return true;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_CO_EXT: return true;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tair: return true;

                // Energy entries are accepted for every dealer and without any sensor check.
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qt_HHV: return true;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es: return true;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec: return true;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et: return true;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es_HHV: return true;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec_HHV: return true;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et_HHV: return true;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs: return true;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs_HHV: return true;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Draft: return true;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_PI: return true;
                // The CO_Auto entries are accepted here without checking CO2Installed, unlike in
                // IsValidReports.
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTO: return true;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTORefO2: return true;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_P: return true;
                // All four NOx forms share one check. Every SensorEnabled call in this file passes
                // false as its second argument.
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(K6Configuration5.GASNOx_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2_ppm: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(K6Configuration5.GASNOx_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(K6Configuration5.GASNOx_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx_ppm: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(K6Configuration5.GASNOx_INDEX, false);
                // The plain, RefO2, ppm and RefO2 ppm forms of a gas all test the same index, so
                // enabling one sensor makes all four of its entries valid together.
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS1_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS2_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS3_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS4_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS5_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS6_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS1_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS2_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS3_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS4_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS5_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS6_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1_ppm: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS1_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2_ppm: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS2_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3_ppm: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS3_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4_ppm: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS4_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5_ppm: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS5_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6_ppm: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS6_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2_ppm: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS1_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2_ppm: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS2_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2_ppm: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS3_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2_ppm: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS4_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2_ppm: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS5_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2_ppm: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS6_INDEX, false);
                // MAX, DUMMY and any enum value added later without a case fall here and are
                // filtered out.
                default: return false;
            }            
        }


        /// <summary>
        /// Report counterpart of IsValidAnalysis, with extra rules for Pitot, which reads cfg2, and
        /// for the CO_Auto entries, which read CO2Installed. Gas and NOx entries use the same
        /// sensor checks as in the analysis filter.
        /// </summary>
        private static bool IsValidReports(REPORT_LIST_ENUM eml, AASW08_Lib.Core.Data.Analyzer.Configuration02 cfg2)
        {
            switch (eml)
            {
                // Empty is rejected, so it never appears in a filtered report list.
                case REPORT_LIST_ENUM.REPORT_LIST_Empty: return false;
                case REPORT_LIST_ENUM.REPORT_LIST_Tflue: return true;
                case REPORT_LIST_ENUM.REPORT_LIST_dT: return true;
                case REPORT_LIST_ENUM.REPORT_LIST_Tair: return true;
                // With a null cfg2 the null-conditional yields null, and null == 1 is false, so
                // Pitot is dropped. Any Pitot value other than 1 drops it as well.
                case REPORT_LIST_ENUM.REPORT_LIST_Pitot: return  cfg2?.Pitot == 1;

                // Energy entries are always valid in the report list, whatever the dealer.
                case REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV: return true;
                case REPORT_LIST_ENUM.REPORT_LIST_Es: return true;
                case REPORT_LIST_ENUM.REPORT_LIST_Ec: return true;
                case REPORT_LIST_ENUM.REPORT_LIST_Et: return true;
                case REPORT_LIST_ENUM.REPORT_LIST_Es_HHV: return true;
                case REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV: return true;
                case REPORT_LIST_ENUM.REPORT_LIST_Et_HHV: return true;
                case REPORT_LIST_ENUM.REPORT_LIST_Qs: return true;
                case REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV: return true;
                // The two NOx RefO2 forms test the NOx sensor index, like the plain and ppm forms
                // further down.
                case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(K6Configuration5.GASNOx_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(K6Configuration5.GASNOx_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_GasO2: return true;
                case REPORT_LIST_ENUM.REPORT_LIST_GasCO2: return true;
                case REPORT_LIST_ENUM.REPORT_LIST_Lambda: return true;
                case REPORT_LIST_ENUM.REPORT_LIST_ExcAir: return true;
                case REPORT_LIST_ENUM.REPORT_LIST_Draft: return true;
                // Smoke through CO_EXT are accepted without any configuration or sensor check.
                case REPORT_LIST_ENUM.REPORT_LIST_Smoke: return true;
                case REPORT_LIST_ENUM.REPORT_LIST_COmax: return true;
                case REPORT_LIST_ENUM.REPORT_LIST_Tflow: return true;
                case REPORT_LIST_ENUM.REPORT_LIST_Pgas: return true;
                case REPORT_LIST_ENUM.REPORT_LIST_ThermalPower: return true;
                case REPORT_LIST_ENUM.REPORT_LIST_I_ion: return true;
                case REPORT_LIST_ENUM.REPORT_LIST_PI: return true;
                case REPORT_LIST_ENUM.REPORT_LIST_P: return true;
                case REPORT_LIST_ENUM.REPORT_LIST_CO_EXT: return true;
                // Each gas form tests its own sensor index; the RefO2 and ppm forms below follow
                // the same mapping.
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS1_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS2_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS3_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS4_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS5_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS6_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS1_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS2_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS3_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS4_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS5_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS6_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_NOx: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(K6Configuration5.GASNOx_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(K6Configuration5.GASNOx_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS1_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS2_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS3_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS4_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS5_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS6_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS1_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS2_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS3_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS4_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS5_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm: return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS6_INDEX, false);
                // Both CO_Auto entries are kept only when AnalyzerData.CO2Installed is true.
                case REPORT_LIST_ENUM.REPORT_LIST_COAUTO: return AnalyzerDataProvider.AnalyzerData.CO2Installed;
                case REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2: return AnalyzerDataProvider.AnalyzerData.CO2Installed;
                // MAX, DUMMY and any value without a case are rejected here.
                default: return false;
            }
        }

        #endregion
    }
}
