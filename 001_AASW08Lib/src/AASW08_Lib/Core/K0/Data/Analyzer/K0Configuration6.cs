/*
 * Wraps a raw byte record that holds two byte lists, an analysis list and a report list, and
 * builds the translated option lists that entries for them are picked from. Building from bytes
 * parses the record into _data and then compacts both lists: only bytes below a per-list limit are
 * kept, and the tail is padded with 0xff. Copy reuses that path by round-tripping through
 * ToRawByte. The static builders emit the enum entries in a fixed order and let the dealer pick
 * translation keys for some entries. They relabel some entries through the report strings manager
 * and can filter to entries whose sensors are enabled in the shared
 * AnalyzerDataProvider.AnalyzerData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K0.Report;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;

namespace AASW08_Lib.Core.K0.Data.Analyzer
{
    /// <summary>
    /// Serializable configuration record. All of its state lives in _data, and the list properties
    /// read and write that record's two arrays directly, so every member works on the same parsed
    /// record.
    /// </summary>
    [Serializable]
    public class K0Configuration6 : Configuration6, ISerializable
    {
        /// <summary>
        /// Parsed record behind every property. The two public constructors set it, the list
        /// properties replace its arrays, and ToRawByte turns it back into bytes.
        /// </summary>
        private K0DataStructs.CONFIGURATION_6 _data;

        /// <summary>
        /// Leaves _data at its default value. Because this constructor is private, outside code
        /// must build instances through the byte[] or deserialization constructor.
        /// </summary>
        private K0Configuration6()
        {
        }

        /// <summary>
        /// Parses rawData into _data and then normalizes both lists. The two Fix calls keep each
        /// list limited to in-range bytes packed at the front with 0xff after them. Without them
        /// the lists would hold whatever bytes the raw record contained.
        /// </summary>
        public K0Configuration6(byte[] rawData)
        {
            _data = FromRawByte<K0DataStructs.CONFIGURATION_6>(rawData);
            FixAnalysisList();
            FixReportsList();
        }

        /// <summary>
        /// Deserialization constructor. It reads the bytes stored under the key
        /// "K01.Configuration6" and parses them, but unlike the byte[] constructor it runs neither
        /// Fix step, so both lists come back exactly as they were stored.
        /// </summary>
        public K0Configuration6(SerializationInfo info, StreamingContext ctxt)
        {
            // SerializationInfo.GetValue throws when the key is absent, so a stream without this
            // entry cannot produce an instance.
            var rawArray = (byte[]) info.GetValue("K01.Configuration6", typeof (byte[]));
            _data = FromRawByte<K0DataStructs.CONFIGURATION_6>(rawArray);
        }

        /// <summary>
        /// The getter returns the stored array itself, so writing into the returned array changes
        /// this configuration directly.
        /// </summary>
        public override byte[] AnalysisList
        {
            get { return _data.analysis_list; }
            set
            {
                // A null value is ignored and the current list is kept. A non-null value is copied
                // into a fresh array of the same length, so later changes to the caller's array do
                // not reach _data. No filtering runs here, so bytes of 39 or more stay in the
                // list; only the byte[] constructor, and so Copy, removes them.
                if (value != null)
                {
                    var tmp = value;
                    _data.analysis_list = new byte[tmp.Count()];
                    Array.Copy(tmp, _data.analysis_list, tmp.Count());
                }
            }
        }

        /// <summary>
        /// Same contract as AnalysisList. The getter exposes the stored array, a null set is
        /// ignored and a non-null set stores a copy. Bytes of 47 or more are not removed here.
        /// </summary>
        public override byte[] ReportList
        {
            get { return _data.report_list; }
            set
            {
                if (value != null)
                {
                    var tmp = value;
                    _data.report_list = new byte[tmp.Count()];
                    Array.Copy(tmp, _data.report_list, tmp.Count());
                }
            }
        }

        /// <summary>
        /// Copies by turning this record into bytes and parsing them into a new instance, so the
        /// copy shares no arrays with this one. Because that path runs both Fix steps, the copy's
        /// lists are compacted and padded even if this instance's lists were set with out-of-range
        /// bytes.
        /// </summary>
        public override Configuration6 Copy()
        {
            return new K0Configuration6(ToRawByte());
        }

        /// <summary>
        /// Hands the current record to the ToRawByte overload that takes a record; Copy depends on
        /// this output parsing back through the byte[] constructor.
        /// </summary>
        public override byte[] ToRawByte()
        {
            return ToRawByte(_data);
        }

        /// <summary>
        /// Keeps only the analysis bytes below 39, in their original order and packed at the front,
        /// and fills every remaining slot with 0xff; the length never changes. For example, [2, 40,
        /// 0xff, 7] keeps 2 and 7 and becomes [2, 7, 0xff, 0xff]. Since 0xff is above the limit,
        /// earlier padding is dropped and added again, so a second run gives the same result. A
        /// null list is left null.
        /// </summary>
        private void FixAnalysisList()
        {
            if (_data.analysis_list != null)
            {
                // Snapshots the current bytes before the list is replaced, because the loop below
                // reads from the snapshot while it writes into the new array.
                var rawData = new byte[_data.analysis_list.Length];
                Array.Copy(_data.analysis_list, rawData, _data.analysis_list.Length);
                _data.analysis_list = new byte[rawData.Length];
                // idx counts the kept bytes and is also the next write position. It can never pass
                // the length, because at most every source byte is kept.
                var idx = 0;
                foreach (var _b in rawData)
                {
                    // Bytes 0 through 38 are kept. Anything from 39 up, including existing 0xff
                    // padding, is skipped.
                    if (_b < 39)
                    {
                        _data.analysis_list[idx] = _b;
                        ++idx;
                    }
                }

                // Pads from the first unused slot to the end. When every byte was kept, idx
                // already equals the length and nothing is written.
                for (; idx < _data.analysis_list.Length; ++idx)
                {
                    _data.analysis_list[idx] = 0xff;
                }
            }
        }

        /// <summary>
        /// Same compaction as FixAnalysisList, but with a limit of 47 for the report list. For
        /// example, [0, 50, 46] becomes [0, 46, 0xff]. A null list stays null and the length is
        /// kept.
        /// </summary>
        private void FixReportsList()
        {
            if (_data.report_list != null)
            {
                // The snapshot is needed for the same reason as in FixAnalysisList: the source is
                // read while the replacement array is filled.
                var rawData = new byte[_data.report_list.Length];
                Array.Copy(_data.report_list, rawData, _data.report_list.Length);
                _data.report_list = new byte[rawData.Length];
                var idx = 0;
                foreach (var _b in rawData)
                {
                    // Bytes 0 through 46 are kept and everything above is dropped, so the report
                    // list accepts a wider range than the analysis list.
                    if (_b < 47)
                    {
                        _data.report_list[idx] = _b;
                        ++idx;
                    }
                }

                // Fills the tail left by the dropped bytes. For example, one dropped byte in a
                // list of 10 leaves exactly one 0xff at index 9.
                for (; idx < _data.report_list.Length; ++idx)
                {
                    _data.report_list[idx] = 0xff;
                }
            }
        }

        /// <summary>
        /// Builds the full analysis option list, one entry per value listed below, in a fixed
        /// display order. Each entry first gets a translation by key and then passes through
        /// FixAnalysisListTrans, which may extend or replace that text using rsm, cfg5 and sensors.
        /// With onlyValid set, the result is a deferred Where, so IsValidAnalysisTrans and its
        /// sensor checks run each time the sequence is enumerated. The new modifier hides the base
        /// member of the same name.
        /// </summary>
        public new static IEnumerable<object> AnalysisListTrans(DEALER_ENUM? dealer, K0ReportStringsManager rsm,
            Configuration5 cfg5, List<SensorLib> sensors, bool onlyValid)
        {
            // Elements are stored as object to match the IEnumerable<object> return type, but each
            // one is an EnumTrans<ANALYSIS_LIST_ENUM>, which the filter below relies on.
            var _tmp = new List<object>();
            // Empty is always first. The validity filter always drops it, so it appears only when
            // onlyValid is false.
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Empty,
                Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Empty")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasO2,
                Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_GasO2")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasCO2,
                Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_GasCO2")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Lambda,
                Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Lambda")
            }, rsm, cfg5, sensors));
            // The dealer changes only which translation key labels ExcAir. The enum value and its
            // position are the same in both branches, and a null dealer falls to the default
            // branch.
            switch (dealer)
            {
                case DEALER_ENUM.DEALER_GALRELIA_AMERICAS:
                    _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
                    {
                        Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_ExcAir,
                        Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_ExcAir2")
                    }, rsm, cfg5, sensors));
                    break;
                default:
                    _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
                    {
                        Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_ExcAir,
                        Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_ExcAir")
                    }, rsm, cfg5, sensors));
                    break;
            }

            // Tflue, Tair and dT have no case in FixAnalysisListTrans, so their keyed translation
            // is the final label.
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tflue,
                Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Tflue")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tair,
                Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Tair")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_dT,
                Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_dT")
            }, rsm, cfg5, sensors));
            // Same pattern for the nine entries from Qs through Et_HHV. The dealer named in the
            // case uses the plain keys, and every other dealer, null included, uses the keys
            // ending in 2. Order and enum values match in both branches, and FixAnalysisListTrans
            // appends the same inert suffix either way.
            switch (dealer)
            {
                case DEALER_ENUM.DEALER_GALRELIA_AMERICAS:
                    _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
                    {
                        Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs,
                        Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Qs")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
                    {
                        Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es,
                        Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Es")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
                    {
                        Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec,
                        Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Ec")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
                    {
                        Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et,
                        Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Et")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
                    {
                        Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs_HHV,
                        Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Qs_HHV")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
                    {
                        Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qt_HHV,
                        Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Qt_HHV")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
                    {
                        Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es_HHV,
                        Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Es_HHV")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
                    {
                        Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec_HHV,
                        Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Ec_HHV")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
                    {
                        Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et_HHV,
                        Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Et_HHV")
                    }, rsm, cfg5, sensors));
                    break;
                default:
                    _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
                    {
                        Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs,
                        Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Qs2")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
                    {
                        Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es,
                        Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Es2")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
                    {
                        Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec,
                        Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Ec2")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
                    {
                        Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et,
                        Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Et2")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
                    {
                        Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs_HHV,
                        Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Qs_HHV2")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
                    {
                        Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qt_HHV,
                        Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Qt_HHV2")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
                    {
                        Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es_HHV,
                        Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Es_HHV2")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
                    {
                        Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec_HHV,
                        Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Ec_HHV2")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
                    {
                        Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et_HHV,
                        Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Et_HHV2")
                    }, rsm, cfg5, sensors));
                    break;
            }

            // From here the gas and NOx entries are looked up by key, but FixAnalysisListTrans
            // replaces that text with the report label. Changing these keys alone does not change
            // what is shown.
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2,
                Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Gas2")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3,
                Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Gas3")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4,
                Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Gas4")
            }, rsm, cfg5, sensors));
            // NOx follows Gas4 in display order. Both the relabel step and the validity filter
            // treat it as a fourth gas group with its own sensor index.
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx,
                Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_NOx")
            }, rsm, cfg5, sensors));
            // Each RefO2 entry is relabeled like its plain gas and is validated by the same
            // sensor.
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2,
                Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Gas2RefO2")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2,
                Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Gas3RefO2")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2,
                Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Gas4RefO2")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2,
                Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_NOxRefO2")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Draft,
                Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_Draft")
            }, rsm, cfg5, sensors));
            // Draft and PI are always valid and keep their translated text.
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_PI,
                Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_PI")
            }, rsm, cfg5, sensors));
            // The translation keys for the CO entries drop the AUTO part of the enum names, so the
            // label key cannot be derived from the enum name.
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTO,
                Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_CO")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTORefO2,
                Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_CORefO2")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_P,
                Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_P")
            }, rsm, cfg5, sensors));
            // The ppm entries and CO_EXT use keys without the ANALYSIS_LIST_ prefix. The ppm gas
            // and NOx entries are relabeled anyway, but CO_EXT keeps its keyed text.
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx_ppm,
                Trans = LanguageManager.Instance.GetTranslation("K01.NOx_ppm")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2_ppm,
                Trans = LanguageManager.Instance.GetTranslation("K01.NOxRefO2_ppm")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_CO_EXT,
                Trans = LanguageManager.Instance.GetTranslation("K01.CO_EXT")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2_ppm,
                Trans = LanguageManager.Instance.GetTranslation("K01.Gas2_ppm")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3_ppm,
                Trans = LanguageManager.Instance.GetTranslation("K01.Gas3_ppm")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4_ppm,
                Trans = LanguageManager.Instance.GetTranslation("K01.Gas4_ppm")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2_ppm,
                Trans = LanguageManager.Instance.GetTranslation("K01.Gas2RefO2_ppm")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2_ppm,
                Trans = LanguageManager.Instance.GetTranslation("K01.Gas3RefO2_ppm")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2_ppm,
                Trans = LanguageManager.Instance.GetTranslation("K01.Gas4RefO2_ppm")
            }, rsm, cfg5, sensors));
            // MAX and DUMMY share the MAX translation key. IsValidAnalysisTrans rejects both, so
            // they appear only when onlyValid is false.
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_MAX,
                Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_MAX")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixAnalysisListTrans(new EnumTrans<ANALYSIS_LIST_ENUM>
            {
                Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_DUMMY,
                Trans = LanguageManager.Instance.GetTranslation("K01.ANALYSIS_LIST_MAX")
            }, rsm, cfg5, sensors));
            // The cast works because every element added above is an
            // EnumTrans<ANALYSIS_LIST_ENUM>. Adding any other type to _tmp would make enumeration
            // throw when onlyValid is true.
            return onlyValid ? _tmp.Where(x => IsValidAnalysisTrans(((EnumTrans<ANALYSIS_LIST_ENUM>) x).Enum)) : _tmp;
        }

        /// <summary>
        /// Adjusts one entry's label and returns the same entry. The Qs, Es, Ec and Et entries get
        /// " - ", the W_O_INERT translation and ")" appended, and the five HHV entries get the same
        /// with W_INERT. The gas, NOx, RefO2 and ppm entries have their label replaced outright by
        /// rsm.GetLabel. Every other entry keeps its text.
        /// </summary>
        private static EnumTrans<ANALYSIS_LIST_ENUM> FixAnalysisListTrans(EnumTrans<ANALYSIS_LIST_ENUM> trans,
            K0ReportStringsManager rsm, Configuration5 cfg5, List<SensorLib> sensors)
        {
            // The rule is chosen by the enum value alone, so the dealer branch that supplied the
            // text does not change which rule applies.
            switch (trans.Enum)
            {
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et:
                    // Only the closing parenthesis is added here; all text before the suffix comes
                    // from the translation chosen by the caller.
                    trans.Trans = trans.Trans + " - " + LanguageManager.Instance.GetTranslation("K01.W_O_INERT") + ")";
                    break;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs_HHV:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qt_HHV:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es_HHV:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec_HHV:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et_HHV:
                    // The HHV group gets the same " - " and ")" framing around the W_INERT
                    // translation instead of W_O_INERT.
                    trans.Trans = trans.Trans + " - " + LanguageManager.Instance.GetTranslation("K01.W_INERT") + ")";
                    break;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2_ppm:
                    // Analysis and report enums are separate types, so Analysis2Report maps the
                    // value before it is narrowed to the byte index that GetLabel takes. The
                    // resulting label depends on cfg5 and sensors and ignores the translation set
                    // by the caller.
                    trans.Trans = rsm.GetLabel((byte) K0DataStructsFunctions.Analysis2Report(trans.Enum), cfg5, sensors, null, null);
                    break;
            }

            // Callers add the returned entry to their list; it is the same object that came in,
            // with Trans possibly changed.
            return trans;
        }

        /// <summary>
        /// Decides whether an analysis entry is offered when onlyValid is set. Empty, MAX, DUMMY
        /// and any unlisted value return false, and the fixed measurements, including COAUTO,
        /// COAUTORefO2 and CO_EXT, always return true. Each Gas2, Gas3, Gas4 or NOx group returns
        /// whether that sensor is enabled in the shared AnalyzerDataProvider.AnalyzerData, not in
        /// the cfg5 or sensors passed to the builders.
        /// </summary>
        private static bool IsValidAnalysisTrans(ANALYSIS_LIST_ENUM item)
        {
            switch (item)
            {
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Empty:
                    return false;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasCO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Lambda:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_ExcAir:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tflue:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tair:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_dT:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs_HHV:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qt_HHV:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es_HHV:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec_HHV:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et_HHV:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Draft:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_PI:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTO:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTORefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_P:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_CO_EXT:
                    return true;
                // All four variants of a gas (plain, RefO2, ppm and RefO2 ppm) follow one sensor
                // index, so enabling or disabling that sensor adds or removes all four entries
                // together.
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2_ppm:
                    return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS2_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2_ppm:
                    return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS3_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2_ppm:
                    return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS4_INDEX, false);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2_ppm:
                    // NOx takes its index from K0Configuration5, while the other gas groups use
                    // constants on Configuration5.
                    return AnalyzerDataProvider.AnalyzerData.SensorEnabled(K0Configuration5.GASNOx_INDEX, false);
                default:
                    // The default also covers MAX and DUMMY, so a new enum member stays hidden
                    // from filtered lists until it is given a case above.
                    return false;
            }
        }

        /// <summary>
        /// Builds a valid-only analysis list without dealer input or translation keys. It walks
        /// every value in Enum.GetValues order, which is ascending by numeric value, and keeps
        /// those IsValidAnalysisTrans accepts. Each kept value is labeled by rsm.GetLabel for its
        /// mapped report index with null context, so entries such as Qs get the report label rather
        /// than the suffixed text from FixAnalysisListTrans.
        /// </summary>
        public static IEnumerable<object> AnalysisListTransFast(K0ReportStringsManager rsm)
        {
            var _tmp = new List<object>();
            foreach (ANALYSIS_LIST_ENUM item in Enum.GetValues(typeof (ANALYSIS_LIST_ENUM)))
            {
                // The filter runs before labeling, so GetLabel is called only for entries that
                // will be returned, and the sensor state is read once per value during this call.
                if (IsValidAnalysisTrans(item))
                {
                    var report_item = K0DataStructsFunctions.Analysis2Report(item);
                    _tmp.Add(new EnumTrans<ANALYSIS_LIST_ENUM>
                    {
                        Enum = item,
                        Trans = rsm.GetLabel((byte) report_item, null, null, null, null)
                    });
                }
            }
            // Returned as an already filled list, so unlike the onlyValid path of
            // AnalysisListTrans, later sensor changes do not affect it.
            return _tmp;
        }

        /// <summary>
        /// Report counterpart of AnalysisListTrans, with the same ordering, dealer branches and
        /// deferred onlyValid filter. It adds the report-only entries Smoke, COmax, Tflow, Pgas,
        /// Pitot, ThermalPower and I_ion. cfg2 is used only by the filter, where it decides Pitot,
        /// and cfg5 and sensors only reach FixReportsListTrans.
        /// </summary>
        public new static IEnumerable<object> ReportsListTrans(DEALER_ENUM? dealer, K0ReportStringsManager rsm,
            Configuration02 cfg2, Configuration5 cfg5, List<SensorLib> sensors, bool onlyValid)
        {
            var _tmp = new List<object>();
            // Empty comes first here too and is always dropped by the filter.
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Empty,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Empty")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_GasO2,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_GasO2")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_GasCO2,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_GasCO2")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Lambda,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Lambda")
            }, rsm, cfg5, sensors));
            // As in the analysis list, the dealer picks only the ExcAir translation key, and null
            // goes to the default branch.
            switch (dealer)
            {
                case DEALER_ENUM.DEALER_GALRELIA_AMERICAS:
                    _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
                    {
                        Enum = REPORT_LIST_ENUM.REPORT_LIST_ExcAir,
                        Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_ExcAir2")
                    }, rsm, cfg5, sensors));
                    break;
                default:
                    _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
                    {
                        Enum = REPORT_LIST_ENUM.REPORT_LIST_ExcAir,
                        Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_ExcAir")
                    }, rsm, cfg5, sensors));
                    break;
            }

            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Tflue,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Tflue")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Tair,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Tair")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_dT,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_dT")
            }, rsm, cfg5, sensors));
            // The named dealer uses the plain keys for Qs through Et_HHV and all others use the
            // keys ending in 2. Values and order match, and FixReportsListTrans appends its suffix
            // to either text.
            switch (dealer)
            {
                case DEALER_ENUM.DEALER_GALRELIA_AMERICAS:
                    _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
                    {
                        Enum = REPORT_LIST_ENUM.REPORT_LIST_Qs,
                        Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Qs")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
                    {
                        Enum = REPORT_LIST_ENUM.REPORT_LIST_Es,
                        Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Es")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
                    {
                        Enum = REPORT_LIST_ENUM.REPORT_LIST_Ec,
                        Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Ec")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
                    {
                        Enum = REPORT_LIST_ENUM.REPORT_LIST_Et,
                        Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Et")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
                    {
                        Enum = REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV,
                        Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Qs_HHV")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
                    {
                        Enum = REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV,
                        Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Qt_HHV")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
                    {
                        Enum = REPORT_LIST_ENUM.REPORT_LIST_Es_HHV,
                        Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Es_HHV")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
                    {
                        Enum = REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV,
                        Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Ec_HHV")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
                    {
                        Enum = REPORT_LIST_ENUM.REPORT_LIST_Et_HHV,
                        Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Et_HHV")
                    }, rsm, cfg5, sensors));
                    break;
                default:
                    _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
                    {
                        Enum = REPORT_LIST_ENUM.REPORT_LIST_Qs,
                        Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Qs2")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
                    {
                        Enum = REPORT_LIST_ENUM.REPORT_LIST_Es,
                        Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Es2")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
                    {
                        Enum = REPORT_LIST_ENUM.REPORT_LIST_Ec,
                        Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Ec2")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
                    {
                        Enum = REPORT_LIST_ENUM.REPORT_LIST_Et,
                        Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Et2")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
                    {
                        Enum = REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV,
                        Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Qs_HHV2")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
                    {
                        Enum = REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV,
                        Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Qt_HHV2")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
                    {
                        Enum = REPORT_LIST_ENUM.REPORT_LIST_Es_HHV,
                        Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Es_HHV2")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
                    {
                        Enum = REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV,
                        Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Ec_HHV2")
                    }, rsm, cfg5, sensors));
                    _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
                    {
                        Enum = REPORT_LIST_ENUM.REPORT_LIST_Et_HHV,
                        Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Et_HHV2")
                    }, rsm, cfg5, sensors));
                    break;
            }

            // The gas and NOx entries from here are relabeled by FixReportsListTrans, so their
            // keyed text is looked up and then replaced.
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas2,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Gas2")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas3,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Gas3")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas4,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Gas4")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_NOx,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_NOx")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Gas2RefO2")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Gas3RefO2")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Gas4RefO2")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_NOxRefO2")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Draft,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Draft")
            }, rsm, cfg5, sensors));
            // The entries from Smoke through I_ion exist only in the report list.
            // FixReportsListTrans has no case for them, so they keep their translated text.
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Smoke,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Smoke")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_COmax,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_COmax")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Tflow,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Tflow")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Pgas,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Pgas")
            }, rsm, cfg5, sensors));
            // Pitot is the only entry whose validity depends on cfg2.
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Pitot,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Pitot")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_ThermalPower,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_ThermalPower")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_I_ion,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_I_ion")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_PI,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_PI")
            }, rsm, cfg5, sensors));
            // In the report list, the CO entries are checked against AnalyzerData.CO2Installed
            // rather than always being offered.
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_COAUTO,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_CO")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_CORefO2")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_P,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_P")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST__NOx_ppm")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_NOxRefO2_ppm")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_CO_EXT,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_CO_EXT")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Gas2_ppm")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Gas3_ppm")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Gas4_ppm")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Gas2RefO2_ppm")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Gas3RefO2_ppm")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_Gas4RefO2_ppm")
            }, rsm, cfg5, sensors));
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_MAX,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_MAX")
            }, rsm, cfg5, sensors));
            // DUMMY reuses the MAX key, and IsValidReportTrans rejects both, so they show only in
            // unfiltered lists.
            _tmp.Add(FixReportsListTrans(new EnumTrans<REPORT_LIST_ENUM>
            {
                Enum = REPORT_LIST_ENUM.REPORT_LIST_DUMMY,
                Trans = LanguageManager.Instance.GetTranslation("K01.REPORT_LIST_MAX")
            }, rsm, cfg5, sensors));
            // Deferred like the analysis version: cfg2 and the shared sensor state are read when
            // the result is enumerated, so a caller that keeps the sequence sees later changes.
            return onlyValid
                ? _tmp.Where(x => IsValidReportTrans(((EnumTrans<REPORT_LIST_ENUM>) x).Enum, cfg2))
                : _tmp;
        }

        /// <summary>
        /// Report version of FixAnalysisListTrans. The suffix format differs: a single space before
        /// the inert translation and " )" after it, instead of " - " and ")". Gas and NOx entries
        /// are relabeled by rsm.GetLabel using the enum value itself as the byte index, because it
        /// is already a report value and needs no Analysis2Report mapping.
        /// </summary>
        private static EnumTrans<REPORT_LIST_ENUM> FixReportsListTrans(EnumTrans<REPORT_LIST_ENUM> trans,
            K0ReportStringsManager rsm, Configuration5 cfg5, List<SensorLib> sensors)
        {
            switch (trans.Enum)
            {
                case REPORT_LIST_ENUM.REPORT_LIST_Qs:
                case REPORT_LIST_ENUM.REPORT_LIST_Es:
                case REPORT_LIST_ENUM.REPORT_LIST_Ec:
                case REPORT_LIST_ENUM.REPORT_LIST_Et:
                    // The suffix is appended to whichever key the dealer branch selected, so both
                    // dealer variants end the same way.
                    trans.Trans = trans.Trans + " " + LanguageManager.Instance.GetTranslation("K01.W_O_INERT") + " )";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Es_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Et_HHV:
                    trans.Trans = trans.Trans + " " + LanguageManager.Instance.GetTranslation("K01.W_INERT") + " )";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4:
                case REPORT_LIST_ENUM.REPORT_LIST_NOx:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm:
                    // The cast narrows the report enum straight to a byte, so GetLabel receives
                    // the entry's own numeric value.
                    trans.Trans = rsm.GetLabel((byte) trans.Enum, cfg5, sensors, null, null);
                    break;
            }

            return trans;
        }

        /// <summary>
        /// Report filter. It matches IsValidAnalysisTrans for the shared entries except COAUTO and
        /// COAUTORefO2, which here depend on AnalyzerData.CO2Installed. The report-only
        /// measurements are always valid except Pitot, which depends on cfg2. Empty, MAX, DUMMY and
        /// unlisted values return false.
        /// </summary>
        private static bool IsValidReportTrans(REPORT_LIST_ENUM item, Configuration02 cfg2)
        {
            switch (item)
            {
                case REPORT_LIST_ENUM.REPORT_LIST_Empty:
                    return false;
                case REPORT_LIST_ENUM.REPORT_LIST_GasO2:
                case REPORT_LIST_ENUM.REPORT_LIST_GasCO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Lambda:
                case REPORT_LIST_ENUM.REPORT_LIST_ExcAir:
                case REPORT_LIST_ENUM.REPORT_LIST_Tflue:
                case REPORT_LIST_ENUM.REPORT_LIST_Tair:
                case REPORT_LIST_ENUM.REPORT_LIST_dT:
                case REPORT_LIST_ENUM.REPORT_LIST_Qs:
                case REPORT_LIST_ENUM.REPORT_LIST_Es:
                case REPORT_LIST_ENUM.REPORT_LIST_Ec:
                case REPORT_LIST_ENUM.REPORT_LIST_Et:
                case REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Es_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Et_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Draft:
                case REPORT_LIST_ENUM.REPORT_LIST_Smoke:
                case REPORT_LIST_ENUM.REPORT_LIST_COmax:
                case REPORT_LIST_ENUM.REPORT_LIST_Tflow:
                case REPORT_LIST_ENUM.REPORT_LIST_Pgas:
                case REPORT_LIST_ENUM.REPORT_LIST_ThermalPower:
                case REPORT_LIST_ENUM.REPORT_LIST_I_ion:
                case REPORT_LIST_ENUM.REPORT_LIST_PI:
                case REPORT_LIST_ENUM.REPORT_LIST_P:
                case REPORT_LIST_ENUM.REPORT_LIST_CO_EXT:
                    return true;
                // Each gas group again checks one sensor index for all four of its variants, using
                // the same indexes as the analysis filter.
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm:
                    return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS2_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm:
                    return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS3_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm:
                    return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS4_INDEX, false);
                // NOx uses the K0Configuration5 index, as in the analysis filter.
                case REPORT_LIST_ENUM.REPORT_LIST_NOx:
                case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm:
                    return AnalyzerDataProvider.AnalyzerData.SensorEnabled(K0Configuration5.GASNOx_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Pitot:
                    // A null cfg2 counts as 0, so Pitot is offered only when a configuration is
                    // given and its Pitot value is exactly 1. Any other value, such as 2, hides
                    // it.
                    return (cfg2?.Pitot ?? 0) == 1;
                case REPORT_LIST_ENUM.REPORT_LIST_COAUTO:
                case REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2:
                    // Reads the shared analyzer data rather than cfg2 or cfg5, so both CO entries
                    // appear or disappear together.
                    return AnalyzerDataProvider.AnalyzerData.CO2Installed;
                default:
                    return false;
            }
        }
    }
}
