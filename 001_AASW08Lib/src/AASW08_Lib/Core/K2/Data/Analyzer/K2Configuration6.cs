/*
 * Wraps one K2 CONFIGURATION_6 record, held as raw bytes, and exposes its analysis list, its
 * report list and two 4–20 mA output lists. It also builds the translated choice lists a caller
 * can offer for those slots. Bytes enter through the byte-array constructor or the serialization
 * constructor and are parsed into the private config field. They leave again through ToRawByte,
 * which Copy also uses, so a copy is re-parsed and re-normalized. The static AnalysisListTrans and
 * ReportsListTrans build EnumTrans entries in a fixed order, label them through TranslateAnalysis
 * or TranslateReport, and can filter them with IsAnalysisValid or IsReportValid against the
 * AnalyzerData passed in.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K2.Report;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;

namespace AASW08_Lib.Core.K2.Data.Analyzer
{
    /// <summary>
    /// Marked serializable and implementing ISerializable, so .NET serialization can carry it. The
    /// special constructor below rebuilds an instance from a single byte array stored under one
    /// key, not from individual fields.
    /// </summary>
    [Serializable]
    public class K2Configuration6 : Configuration6, ISerializable
    {
        /// <summary>
        /// Parsed configuration record that every property reads and writes. All instance state
        /// lives here, and ToRawByte turns it back into bytes, so any change made through the
        /// properties is what Copy and ToRawByte will see.
        /// </summary>
        private K2DataStructs.CONFIGURATION_6 config;

        /// <summary>
        /// Parses rawData and then compacts both lists, analysis first and report second. The two
        /// normalizations touch separate fields, so their order does not change the result. Nothing
        /// here checks rawData before parsing, so a null or wrongly sized buffer meets whatever
        /// FromRawByte does with it.
        /// </summary>
        public K2Configuration6(byte[] rawData)
        {
            // The generic extension call parses the bytes into the CONFIGURATION_6 layout and
            // stores the result in config. Both normalization steps below read from it, so it must
            // come first.
            config = this.FromRawByte<K2DataStructs.CONFIGURATION_6>(rawData);
            // Normalization runs only on this constructor path. Copy goes through it too, because
            // Copy calls this constructor with the bytes from ToRawByte.
            NormalizeAnalysisList();
            NormalizeReportList();
        }

        /// <summary>
        /// Restores an instance from serialization data. The byte array stored under the key read
        /// here is parsed the same way as in the other constructor, but neither list is normalized.
        /// The lists therefore keep whatever codes the stored bytes hold, including codes the
        /// byte-array constructor would have removed. If the key is absent,
        /// SerializationInfo.GetValue throws.
        /// </summary>
        public K2Configuration6(SerializationInfo info, StreamingContext ctxt)
        {
            // The cast expects a byte array under this key. A stored null would pass the cast and
            // reach FromRawByte as null.
            var v = (byte[])info.GetValue("str59186", typeof(byte[]));
            config = this.FromRawByte<K2DataStructs.CONFIGURATION_6>(v);
        }

        /// <summary>
        /// The getter returns the array held inside config, so writing into the returned array
        /// changes this configuration and what ToRawByte later emits. The setter stores a fresh
        /// copy of the assigned array, so the caller's array stays independent after assignment.
        /// </summary>
        public override byte[] AnalysisList
        {
            get { return config.analysis_list; }
            set
            {
                // Assigning null is silently ignored and the current list stays. This property
                // therefore cannot clear the list.
                if (value != null)
                {
                    var v = value;
                    // The new array takes the length of the assigned value, not of the old list,
                    // so the stored length follows whatever array is assigned. Count() on an array
                    // gives its Length. Assigned values are not normalized: codes of 80 and above
                    // stay until the bytes pass through the byte-array constructor again, for
                    // instance via Copy.
                    config.analysis_list = new byte[v.Count()];
                    Array.Copy(v, config.analysis_list, v.Count());
                }
            }
        }

        /// <summary>
        /// Same pattern as AnalysisList, on the report_list field. The getter hands out the stored
        /// array itself. The setter ignores null and stores a copy sized to the assigned value.
        /// Values set here are not compacted until the bytes are parsed again by the byte-array
        /// constructor.
        /// </summary>
        public override byte[] ReportList
        {
            get { return config.report_list; }
            set
            {
                // Null leaves the existing report list in place, as with AnalysisList.
                if (value != null)
                {
                    var v = value;
                    // The stored array is resized to the assigned value's length before copying,
                    // so no old entries survive past the copied ones.
                    config.report_list = new byte[v.Count()];
                    Array.Copy(v, config.report_list, v.Count());
                }
            }
        }

        /// <summary>
        /// Returns the out_4_20mA_list array stored in config. There is no setter, but element
        /// writes through the returned array still reach config and so reach ToRawByte.
        /// </summary>
        public ANALYSIS_LIST_ENUM[] Out_4_20mA => config.out_4_20mA_list;

        /// <summary>
        /// Returns the out_4_20mA_list1 field of config. Like the property above, it is read-only
        /// and hands out the stored array itself.
        /// </summary>
        public ANALYSIS_LIST_ENUM[] Out_4_20mA_list2 => config.out_4_20mA_list1;

        /// <summary>
        /// Makes the copy by turning this instance into raw bytes and parsing them into a new one,
        /// so the copy shares no array with the original. Because the byte-array constructor runs,
        /// the copy's lists come out compacted. For example, an analysis list set to [4, 120, 7]
        /// comes back as [4, 7, 0xFF].
        /// </summary>
        public override Configuration6 Copy() => new K2Configuration6(ToRawByte());


        /// <summary>
        /// Serializes the current config through the generic extension. Copy depends on this giving
        /// bytes that the byte-array constructor can parse back.
        /// </summary>
        public override byte[] ToRawByte() => this.ToRawByte<K2DataStructs.CONFIGURATION_6>(config);

        /// <summary>
        /// Compacts analysis_list in place. Entries below 80 keep their order and move to the
        /// front, all other bytes are dropped, and the freed slots at the end are set to 0xFF, so
        /// the length never changes. For example, [3, 90, 5, 0xFF] becomes [3, 5, 0xFF, 0xFF]: 3
        /// and 5 pass, while 90 and 255 do not. A null list is left null and an empty list stays
        /// empty.
        /// </summary>
        private void NormalizeAnalysisList()
        {
            if (config.analysis_list != null)
            {
                // The original values are copied aside first because the next statement replaces
                // the field with a new zero-filled array. The loop reads from this copy while
                // writing into that new array.
                var v = new byte[config.analysis_list.Length];
                Array.Copy(config.analysis_list, v, config.analysis_list.Length);
                config.analysis_list = new byte[v.Length];

                // i counts the kept entries and is the next write position. Each input byte yields
                // at most one output byte, so i never runs past the end of the new array.
                var i = 0;
                foreach (var b in v)
                {
                    // Bytes of 80 and above are skipped here, including any 0xFF padding already
                    // present. Padding only returns through the fill loop below.
                    if (b < 80)
                    {
                        config.analysis_list[i] = b;
                        i++;
                    }
                }
                // Pads from the first unused slot to the end. If every byte passed the test, i
                // already equals the length and nothing is written. Without this loop the tail
                // would keep the zeroes of the new array, and 0 would count as a kept code because
                // it is below 80.
                for (; i < config.analysis_list.Length; i++)
                {
                    config.analysis_list[i] = 0xFF;
                }
            }
        }

        /// <summary>
        /// Same compaction as NormalizeAnalysisList but with a cut-off of 86: codes below 86
        /// survive in order, the rest are removed, and the tail is filled with 0xFF. IsReportValid
        /// uses the same limit and rejects any report value of 86 or more. Example: [85, 86, 2]
        /// becomes [85, 2, 0xFF].
        /// </summary>
        private void NormalizeReportList()
        {
            if (config.report_list != null)
            {
                // Keeps the original bytes to read from while the field is replaced with a new
                // array of the same length.
                var v = new byte[config.report_list.Length];
                Array.Copy(config.report_list, v, config.report_list.Length);
                config.report_list = new byte[v.Length];

                var i = 0;
                foreach (var b in v)
                {
                    // Only codes below 86 are written forward, and i advances only for those.
                    // Position in the output therefore reflects the order of kept codes, not their
                    // original index.
                    if (b < 86)
                    {
                        config.report_list[i] = b;
                        i++;
                    }
                }
                // Fills the remainder with 0xFF. Otherwise the zeroes of the fresh array would
                // remain and read as code 0, which passes the test above.
                for (; i < config.report_list.Length; i++)
                {
                    config.report_list[i] = 0xFF;
                }
            }
        }

        /// <summary>
        /// Builds the selectable analysis entries as EnumTrans&lt;ANALYSIS_LIST_ENUM&gt; objects in
        /// a fixed display order. Each entry starts from a translated string that TranslateAnalysis
        /// may extend or replace. dealer picks one of two translation keys for ExcAir and for the
        /// Qs to Et_HHV block, and a null dealer takes the same branch as any non-matching value.
        /// With H2 true, Taux, Thead, Those and PI are left out. Elements are typed object, and the
        /// filter depends on each one being an EnumTrans&lt;ANALYSIS_LIST_ENUM&gt; when it casts.
        /// </summary>
        public static IEnumerable<object> AnalysisListTrans(DEALER_ENUM? dealer, K2ReportStringsManager rsm, AnalyzerData aData, bool onlyValid, bool showEmptyAnalysis, bool H2)
        {
            // Local alias of aData, passed to every TranslateAnalysis call and captured by the
            // filter lambda at the end.
            var data = aData;
            var list = new List<object>();
            // Each group is an array literal appended in order, so an entry's position in the
            // result follows its position in this method. TranslateAnalysis is called for every
            // item before any filtering, so rsm and data are used even for entries that onlyValid
            // later drops.
            foreach (var v in new[] { TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_EMPTY,      Trans = LanguageManager.Instance.GetTranslation("str63521") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasO2,       Trans = LanguageManager.Instance.GetTranslation("str58317") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasCO2,      Trans = LanguageManager.Instance.GetTranslation("str63396") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Lambda,      Trans = LanguageManager.Instance.GetTranslation("str61946") }, rsm, data),
            }) { list.Add(v); }
            // Only the one dealer value tested here switches the ExcAir label key. Both branches
            // add exactly one ExcAir entry at the same position, so the list length does not
            // depend on dealer.
            if (dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
            {
                list.Add(TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_ExcAir, Trans = LanguageManager.Instance.GetTranslation("str61103") }, rsm, data));
            } else {
                list.Add(TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_ExcAir, Trans = LanguageManager.Instance.GetTranslation("str59072") }, rsm, data));
            }
            // Tflue and Tair are added for every dealer and H2 setting.
            foreach (var v in new[] { TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tflue,        Trans = LanguageManager.Instance.GetTranslation("str59525") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tair,         Trans = LanguageManager.Instance.GetTranslation("str59261") }, rsm, data),
            }) { list.Add(v); }
            // H2 removes Taux at this point. Without it the list is one entry shorter, and every
            // later entry moves up one position.
            if (!H2)
            {
                list.Add(TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Taux,         Trans = LanguageManager.Instance.GetTranslation("str61808") }, rsm, data));
            }
            // Tpeltier is added whatever H2 is. Whether it survives filtering depends on the
            // Peltier setting checked in IsAnalysisValid.
            foreach (var v in new[] { TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tpeltier,    Trans = LanguageManager.Instance.GetTranslation("str57491") }, rsm, data),
            }) { list.Add(v); }
            // With H2 true, both Thead and Those are dropped, while Tpeltier just above stays.
            if (!H2)
            {
                list.Add(TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Thead,          Trans = LanguageManager.Instance.GetTranslation("str57958") }, rsm, data));
                list.Add(TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Those,          Trans = LanguageManager.Instance.GetTranslation("str59944") }, rsm, data));
            }
            // dT is added in every case and, like the temperatures, keeps its translated key
            // unchanged.
            foreach (var v in new[] { TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_dT,          Trans = LanguageManager.Instance.GetTranslation("str61344") }, rsm, data),
            }) { list.Add(v); }
            // dealer again decides the translation keys for the nine Qs to Et_HHV entries. The
            // enum values and their order are the same in both branches, so only the base text
            // differs. TranslateAnalysis then appends one of two suffixes to each of them.
            if (dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
            {
                foreach (var v in new[] { TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs,          Trans = LanguageManager.Instance.GetTranslation("str62575") }, rsm, data),
                                          TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es,          Trans = LanguageManager.Instance.GetTranslation("str58656") }, rsm, data),
                                          TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec,          Trans = LanguageManager.Instance.GetTranslation("str57678") }, rsm, data),
                                          TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et,          Trans = LanguageManager.Instance.GetTranslation("str63461") }, rsm, data),
                                          TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs_HHV,      Trans = LanguageManager.Instance.GetTranslation("str61496") }, rsm, data),
                                          TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qt_HHV,      Trans = LanguageManager.Instance.GetTranslation("str61792") }, rsm, data),
                                          TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es_HHV,      Trans = LanguageManager.Instance.GetTranslation("str58770") }, rsm, data),
                                          TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec_HHV,      Trans = LanguageManager.Instance.GetTranslation("str57765") }, rsm, data),
                                          TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et_HHV,      Trans = LanguageManager.Instance.GetTranslation("str58536") }, rsm, data),
                }) { list.Add(v); }
            } else {
                // The else branch covers a null dealer and every other dealer value, with the same
                // nine enum values in the same order.
                foreach (var v in new[] { TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs,          Trans = LanguageManager.Instance.GetTranslation("str59976") }, rsm, data),
                                          TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es,          Trans = LanguageManager.Instance.GetTranslation("str63327") }, rsm, data),
                                          TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec,          Trans = LanguageManager.Instance.GetTranslation("str59192") }, rsm, data),
                                          TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et,          Trans = LanguageManager.Instance.GetTranslation("str58841") }, rsm, data),
                                          TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs_HHV,      Trans = LanguageManager.Instance.GetTranslation("str57992") }, rsm, data),
                                          TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qt_HHV,      Trans = LanguageManager.Instance.GetTranslation("str61612") }, rsm, data),
                                          TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es_HHV,      Trans = LanguageManager.Instance.GetTranslation("str60280") }, rsm, data),
                                          TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec_HHV,      Trans = LanguageManager.Instance.GetTranslation("str59831") }, rsm, data),
                                          TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et_HHV,      Trans = LanguageManager.Instance.GetTranslation("str61426") }, rsm, data),
                }) { list.Add(v); }
            }
            // Gas, NDIR and NOx entries, their RefO2 forms and a few more. For every gas-type
            // entry, TranslateAnalysis discards the translated key and uses the label from rsm
            // instead. The keys given here therefore only show for Draft, Smoke, COAUTO,
            // COAUTORefO2 and FlowRate.
            foreach (var v in new[] { TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1,         Trans = LanguageManager.Instance.GetTranslation("str62439") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2,         Trans = LanguageManager.Instance.GetTranslation("str58044") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3,         Trans = LanguageManager.Instance.GetTranslation("str60201") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4,         Trans = LanguageManager.Instance.GetTranslation("str57515") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5,         Trans = LanguageManager.Instance.GetTranslation("str63612") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6,         Trans = LanguageManager.Instance.GetTranslation("str60361") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7,         Trans = LanguageManager.Instance.GetTranslation("str58850") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8,         Trans = LanguageManager.Instance.GetTranslation("str60064") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9,         Trans = LanguageManager.Instance.GetTranslation("str60018") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO2,     Trans = LanguageManager.Instance.GetTranslation("str61782") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO,      Trans = LanguageManager.Instance.GetTranslation("str62419") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HC,      Trans = LanguageManager.Instance.GetTranslation("str63536") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx,          Trans = LanguageManager.Instance.GetTranslation("str63657") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2,   Trans = LanguageManager.Instance.GetTranslation("str59047") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2,   Trans = LanguageManager.Instance.GetTranslation("str61967") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2,   Trans = LanguageManager.Instance.GetTranslation("str60406") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2,   Trans = LanguageManager.Instance.GetTranslation("str57632") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2,   Trans = LanguageManager.Instance.GetTranslation("str60634") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2,   Trans = LanguageManager.Instance.GetTranslation("str63467") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7RefO2,   Trans = LanguageManager.Instance.GetTranslation("str60314") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8RefO2,   Trans = LanguageManager.Instance.GetTranslation("str61822") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9RefO2,   Trans = LanguageManager.Instance.GetTranslation("str62232") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO2RefO2,Trans = LanguageManager.Instance.GetTranslation("str61940") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CORefO2,Trans = LanguageManager.Instance.GetTranslation("str59702") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HCRefO2,Trans = LanguageManager.Instance.GetTranslation("str59686") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2,    Trans = LanguageManager.Instance.GetTranslation("str60953") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Draft,       Trans = LanguageManager.Instance.GetTranslation("str62097") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Smoke,       Trans = LanguageManager.Instance.GetTranslation("str60476") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTO,      Trans = LanguageManager.Instance.GetTranslation("str60211") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTORefO2, Trans = LanguageManager.Instance.GetTranslation("str59216") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_FlowRate,    Trans = LanguageManager.Instance.GetTranslation("str57671") }, rsm, data),
            }) { list.Add(v); }
            // PI is the fourth and last entry that H2 removes from the analysis list.
            if (!H2)
            {
                list.Add(TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_PI,     Trans = LanguageManager.Instance.GetTranslation("str59767") }, rsm, data));
            }
            // P, CarbonContent and VPitot keep their translated key. The _ppm entries from NOx_ppm
            // onward are relabelled by rsm inside TranslateAnalysis.
            foreach (var v in new[] { TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_P,          Trans = LanguageManager.Instance.GetTranslation("str59456") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_CarbonContent,Trans = LanguageManager.Instance.GetTranslation("str60836") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_VPitot,      Trans = LanguageManager.Instance.GetTranslation("str62667") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx_ppm,      Trans = LanguageManager.Instance.GetTranslation("str63067") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2_ppm,Trans = LanguageManager.Instance.GetTranslation("str63264") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1_ppm,     Trans = LanguageManager.Instance.GetTranslation("str60573") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2_ppm,     Trans = LanguageManager.Instance.GetTranslation("str62319") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3_ppm,     Trans = LanguageManager.Instance.GetTranslation("str62331") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4_ppm,     Trans = LanguageManager.Instance.GetTranslation("str62064") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5_ppm,     Trans = LanguageManager.Instance.GetTranslation("str60263") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6_ppm,     Trans = LanguageManager.Instance.GetTranslation("str59584") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7_ppm,     Trans = LanguageManager.Instance.GetTranslation("str59723") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8_ppm,     Trans = LanguageManager.Instance.GetTranslation("str63660") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9_ppm,     Trans = LanguageManager.Instance.GetTranslation("str62252") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO_ppm, Trans = LanguageManager.Instance.GetTranslation("str61579") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HC_ppm, Trans = LanguageManager.Instance.GetTranslation("str62310") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2_ppm,Trans = LanguageManager.Instance.GetTranslation("str63082") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2_ppm,Trans = LanguageManager.Instance.GetTranslation("str58368") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2_ppm,Trans = LanguageManager.Instance.GetTranslation("str58035") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2_ppm,Trans = LanguageManager.Instance.GetTranslation("str57462") }, rsm, data),
            }) { list.Add(v); }
            // Added singly, but in sequence with the groups around it, so the order runs straight
            // on from Gas4RefO2_ppm to Gas6RefO2_ppm.
            list.Add(TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2_ppm, Trans = LanguageManager.Instance.GetTranslation("str61748") }, rsm, data));
            // Continues the _ppm entries from Gas6RefO2_ppm to NDIR_CORefO2_ppm, all of which
            // TranslateAnalysis relabels.
            foreach (var v in new[] { TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2_ppm,Trans = LanguageManager.Instance.GetTranslation("str63015") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7RefO2_ppm,Trans = LanguageManager.Instance.GetTranslation("str59511") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8RefO2_ppm,Trans = LanguageManager.Instance.GetTranslation("str61430") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9RefO2_ppm,Trans = LanguageManager.Instance.GetTranslation("str62736") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CORefO2_ppm, Trans = LanguageManager.Instance.GetTranslation("str61633") }, rsm, data),
            }) { list.Add(v); }
            // NDIR_HCRefO2_ppm closes the gas entries; like the others, it is relabelled by rsm.
            list.Add(TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HCRefO2_ppm, Trans = LanguageManager.Instance.GetTranslation("str61793") }, rsm, data));
            // MAX and DUMMY are appended last with the same translation key. Neither is named in
            // TranslateAnalysis, so both keep that text. Neither is named in IsAnalysisValid
            // either, whose default answer is false, so they are dropped when onlyValid is true.
            foreach (var v in new[] { TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_MAX,      Trans = LanguageManager.Instance.GetTranslation("str58992") }, rsm, data),
                                      TranslateAnalysis(new EnumTrans<ANALYSIS_LIST_ENUM> { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_DUMMY,    Trans = LanguageManager.Instance.GetTranslation("str58992") }, rsm, data),
            }) { list.Add(v); }
            // Copied to a local so the lambda captures it. The lambda also captures data, so the
            // filter reads the AnalyzerData state at the time the result is enumerated, not when
            // this method returns.
            var showEmpty = showEmptyAnalysis;
            // Where is lazy: validity is evaluated every time the returned sequence is enumerated,
            // so a change to data between enumerations can change which entries appear. Without
            // onlyValid, the full list is returned, including EMPTY, MAX and DUMMY.
            if (onlyValid) {
                return list.Where(v => IsAnalysisValid(showEmpty, ((EnumTrans<ANALYSIS_LIST_ENUM>)v).Enum, data));
            }
            // The List itself is returned, typed as IEnumerable<object>. showEmptyAnalysis has no
            // effect on this path.
            return list;
        }
        /// <summary>
        /// Report counterpart of AnalysisListTrans. It builds EnumTrans&lt;REPORT_LIST_ENUM&gt;
        /// entries in fixed order, labels them with TranslateReport and can filter them with
        /// IsReportValid. dealer selects the keys for ExcAir and the Qs to Et_HHV block in the same
        /// way. With H2 true, only Taux, Thead and PI are omitted, and Those stays in. This list
        /// has no CarbonContent or VPitot entry, but adds COmax, Tflow, Pgas, Pitot, ThermalPower,
        /// I_ion and Tsen.
        /// </summary>
        public static IEnumerable<object> ReportsListTrans(DEALER_ENUM? dealer, K2ReportStringsManager rsm, AnalyzerData aData, bool onlyValid, bool showEmptyAnalysis, bool H2)
        {
            // Local alias of aData, shared by every TranslateReport call and by the filter lambda.
            var data = aData;
            var list = new List<object>();
            // Entries are translated as they are created, so TranslateReport runs for every item
            // before any filtering decides which ones stay.
            foreach (var v in new[] { TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_EMPTY,                   Trans = LanguageManager.Instance.GetTranslation("str58215") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_GasO2,                    Trans = LanguageManager.Instance.GetTranslation("str62819") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_GasCO2,                   Trans = LanguageManager.Instance.GetTranslation("str61286") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Lambda,                   Trans = LanguageManager.Instance.GetTranslation("str57970") }, rsm, data),
            }) { list.Add(v); }
            // A null dealer or any other value takes the else key. Exactly one ExcAir entry is
            // added either way, at the same position.
            if (dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
            {
                list.Add(TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_ExcAir,                   Trans = LanguageManager.Instance.GetTranslation("str57850") }, rsm, data));
            } else {
                list.Add(TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_ExcAir,                   Trans = LanguageManager.Instance.GetTranslation("str61016") }, rsm, data));
            }
            // Tflue and Tair are always present.
            foreach (var v in new[] { TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Tflue,                     Trans = LanguageManager.Instance.GetTranslation("str61756") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Tair,                      Trans = LanguageManager.Instance.GetTranslation("str63471") }, rsm, data),
            }) { list.Add(v); }
            // With H2 true, Taux is omitted here and all following entries move up one place.
            if (!H2)
            {
                list.Add(TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Taux,                      Trans = LanguageManager.Instance.GetTranslation("str61837") }, rsm, data));
            }
            // Tpeltier is always added. IsReportValid later keeps or hides it depending on the
            // Peltier setting.
            foreach (var v in new[] { TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Tpeltier,                 Trans = LanguageManager.Instance.GetTranslation("str57663") }, rsm, data),
            }) { list.Add(v); }
            // H2 drops Thead only. Those is added in the next group in every case, which differs
            // from the analysis list.
            if (!H2)
            {
                list.Add(TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Thead,                       Trans = LanguageManager.Instance.GetTranslation("str62798") }, rsm, data));
            }
            // Those and dT are added for every H2 setting.
            foreach (var v in new[] { TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Those,                      Trans = LanguageManager.Instance.GetTranslation("str61067") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_dT,                         Trans = LanguageManager.Instance.GetTranslation("str58686") }, rsm, data),
            }) { list.Add(v); }
            // The dealer test picks the base keys for the nine energy entries. TranslateReport
            // adds a suffix to each, so their final text is base key plus suffix.
            if (dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
            {
                foreach (var v in new[] { TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Qs,                      Trans = LanguageManager.Instance.GetTranslation("str61463") }, rsm, data),
                                          TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Es,                      Trans = LanguageManager.Instance.GetTranslation("str59321") }, rsm, data),
                                          TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Ec,                      Trans = LanguageManager.Instance.GetTranslation("str58644") }, rsm, data),
                                          TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Et,                      Trans = LanguageManager.Instance.GetTranslation("str63721") }, rsm, data),
                                          TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV,                  Trans = LanguageManager.Instance.GetTranslation("str61895") }, rsm, data),
                                          TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV,                  Trans = LanguageManager.Instance.GetTranslation("str62313") }, rsm, data),
                                          TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Es_HHV,                  Trans = LanguageManager.Instance.GetTranslation("str61861") }, rsm, data),
                                          TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV,                  Trans = LanguageManager.Instance.GetTranslation("str59618") }, rsm, data),
                                          TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Et_HHV,                  Trans = LanguageManager.Instance.GetTranslation("str61418") }, rsm, data),
                }) { list.Add(v); }
            } else {
                // The else branch serves null and all other dealers with the same nine values in
                // the same order.
                foreach (var v in new[] { TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Qs,                      Trans = LanguageManager.Instance.GetTranslation("str59879") }, rsm, data),
                                          TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Es,                      Trans = LanguageManager.Instance.GetTranslation("str59548") }, rsm, data),
                                          TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Ec,                      Trans = LanguageManager.Instance.GetTranslation("str60182") }, rsm, data),
                                          TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Et,                      Trans = LanguageManager.Instance.GetTranslation("str61513") }, rsm, data),
                                          TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV,                  Trans = LanguageManager.Instance.GetTranslation("str59948") }, rsm, data),
                                          TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV,                  Trans = LanguageManager.Instance.GetTranslation("str59233") }, rsm, data),
                                          TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Es_HHV,                  Trans = LanguageManager.Instance.GetTranslation("str57901") }, rsm, data),
                                          TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV,                  Trans = LanguageManager.Instance.GetTranslation("str58439") }, rsm, data),
                                          TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Et_HHV,                  Trans = LanguageManager.Instance.GetTranslation("str62067") }, rsm, data),
                }) { list.Add(v); }
            }
            // For every Gas, NDIR, NOx and RefO2 entry in this group, TranslateReport replaces the
            // text with the rsm label for that report code. The keys given here therefore do not
            // reach the result for these items.
            foreach (var v in new[] { TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas1,                     Trans = LanguageManager.Instance.GetTranslation("str62828") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas2,                     Trans = LanguageManager.Instance.GetTranslation("str61215") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas3,                     Trans = LanguageManager.Instance.GetTranslation("str58869") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas4,                     Trans = LanguageManager.Instance.GetTranslation("str58413") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas5,                     Trans = LanguageManager.Instance.GetTranslation("str60906") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas6,                     Trans = LanguageManager.Instance.GetTranslation("str63661") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas7,                     Trans = LanguageManager.Instance.GetTranslation("str59146") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas8,                     Trans = LanguageManager.Instance.GetTranslation("str61419") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas9,                     Trans = LanguageManager.Instance.GetTranslation("str58483") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2,                 Trans = LanguageManager.Instance.GetTranslation("str62575") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO,                  Trans = LanguageManager.Instance.GetTranslation("str62610") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC,                  Trans = LanguageManager.Instance.GetTranslation("str62097") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_NOx,                      Trans = LanguageManager.Instance.GetTranslation("str61254") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2,               Trans = LanguageManager.Instance.GetTranslation("str60885") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2,               Trans = LanguageManager.Instance.GetTranslation("str62008") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2,               Trans = LanguageManager.Instance.GetTranslation("str60629") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2,               Trans = LanguageManager.Instance.GetTranslation("str57373") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2,               Trans = LanguageManager.Instance.GetTranslation("str62456") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2,               Trans = LanguageManager.Instance.GetTranslation("str61553") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2,               Trans = LanguageManager.Instance.GetTranslation("str61892") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2,               Trans = LanguageManager.Instance.GetTranslation("str60610") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2,               Trans = LanguageManager.Instance.GetTranslation("str60910") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2RefO2,           Trans = LanguageManager.Instance.GetTranslation("str59714") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2,            Trans = LanguageManager.Instance.GetTranslation("str61489") }, rsm, data),
            }) { list.Add(v); }
            // NDIR_HCRefO2 is added singly, in sequence between the two groups, and relabelled by
            // rsm like its neighbours.
            list.Add(TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2,           Trans = LanguageManager.Instance.GetTranslation("str61573") }, rsm, data));
            // Of this group, only NOxRefO2 is relabelled by rsm; Draft through FlowRate keep their
            // translated key. Pitot is kept under filtering only when IsReportValid finds the
            // Pitot setting equal to 1. COAUTO and COAUTORefO2 are kept only when data reports
            // multiple CO sensors.
            foreach (var v in new[] { TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2,               Trans = LanguageManager.Instance.GetTranslation("str61671") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Draft,                  Trans = LanguageManager.Instance.GetTranslation("str60283") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Smoke,                  Trans = LanguageManager.Instance.GetTranslation("str59504") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_COmax,                  Trans = LanguageManager.Instance.GetTranslation("str61553") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Tflow,                  Trans = LanguageManager.Instance.GetTranslation("str61033") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Pgas,                   Trans = LanguageManager.Instance.GetTranslation("str58679") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Pitot,                  Trans = LanguageManager.Instance.GetTranslation("str60788") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_ThermalPower,           Trans = LanguageManager.Instance.GetTranslation("str60239") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_I_ion,                  Trans = LanguageManager.Instance.GetTranslation("str60618") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Tsen,                   Trans = LanguageManager.Instance.GetTranslation("str61750") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_COAUTO,                 Trans = LanguageManager.Instance.GetTranslation("str62020") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2,            Trans = LanguageManager.Instance.GetTranslation("str60716") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_FlowRate,               Trans = LanguageManager.Instance.GetTranslation("str59564") }, rsm, data),
            }) { list.Add(v); }
            // PI is the third and last entry removed when H2 is true.
            if (!H2)
            {
                list.Add(TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_PI,      Trans = LanguageManager.Instance.GetTranslation("str58234") }, rsm, data));
            }
            // P keeps its key. Every _ppm entry in this group has its text replaced by rsm in
            // TranslateReport.
            foreach (var v in new[] { TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_P,                   Trans = LanguageManager.Instance.GetTranslation("str57905") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm,               Trans = LanguageManager.Instance.GetTranslation("str60290") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm,          Trans = LanguageManager.Instance.GetTranslation("str60319") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm,              Trans = LanguageManager.Instance.GetTranslation("str58374") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm,              Trans = LanguageManager.Instance.GetTranslation("str61607") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm,              Trans = LanguageManager.Instance.GetTranslation("str60646") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm,              Trans = LanguageManager.Instance.GetTranslation("str57473") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm,              Trans = LanguageManager.Instance.GetTranslation("str62229") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm,              Trans = LanguageManager.Instance.GetTranslation("str59103") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas7_ppm,              Trans = LanguageManager.Instance.GetTranslation("str60359") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas8_ppm,              Trans = LanguageManager.Instance.GetTranslation("str62200") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas9_ppm,              Trans = LanguageManager.Instance.GetTranslation("str61921") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO_ppm,           Trans = LanguageManager.Instance.GetTranslation("str58972") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC_ppm,           Trans = LanguageManager.Instance.GetTranslation("str60445") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm,         Trans = LanguageManager.Instance.GetTranslation("str57576") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm,         Trans = LanguageManager.Instance.GetTranslation("str62870") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm,         Trans = LanguageManager.Instance.GetTranslation("str59683") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm,         Trans = LanguageManager.Instance.GetTranslation("str62280") }, rsm, data),
            }) { list.Add(v); }
            // Gas5RefO2_ppm is added singly, keeping the sequence from Gas4RefO2_ppm to
            // Gas6RefO2_ppm unbroken.
            list.Add(TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm,         Trans = LanguageManager.Instance.GetTranslation("str63218") }, rsm, data));
            // Continues the RefO2 _ppm entries up to NDIR_CORefO2_ppm, all relabelled by rsm.
            foreach (var v in new[] { TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm,        Trans = LanguageManager.Instance.GetTranslation("str57601") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2_ppm,        Trans = LanguageManager.Instance.GetTranslation("str63457") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2_ppm,        Trans = LanguageManager.Instance.GetTranslation("str59643") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2_ppm,        Trans = LanguageManager.Instance.GetTranslation("str57689") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2_ppm,     Trans = LanguageManager.Instance.GetTranslation("str58857") }, rsm, data),
            }) { list.Add(v); }
            // Last gas entry before the two end markers, relabelled by rsm.
            list.Add(TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2_ppm,     Trans = LanguageManager.Instance.GetTranslation("str60245") }, rsm, data));
            // MAX and DUMMY share one key and sit at the end. When onlyValid is true,
            // IsReportValid rejects any of them whose value is 86 or more in its range check. It
            // also returns false for unnamed values.
            foreach (var v in new[] { TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_MAX,                     Trans = LanguageManager.Instance.GetTranslation("str58949") }, rsm, data),
                                      TranslateReport(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_DUMMY,                   Trans = LanguageManager.Instance.GetTranslation("str58949") }, rsm, data),
            }) { list.Add(v); }
            // Captured by the filter lambda together with data. As in the analysis version, the
            // filter is evaluated on each enumeration of the result.
            var showEmpty = showEmptyAnalysis;
            // Only this path consults showEmptyAnalysis, to decide whether REPORT_LIST_EMPTY stays
            // in the filtered result.
            if (onlyValid) {
                return list.Where(v => IsReportValid(showEmpty, ((EnumTrans<REPORT_LIST_ENUM>)v).Enum, data));
            }
            // Returns every built entry, EMPTY, MAX and DUMMY included, without consulting data
            // for validity.
            return list;
        }

        /// <summary>
        /// Adjusts an entry's display text according to its enum value and returns the same item.
        /// The four Qs, Es, Ec and Et entries get one suffix, and the five _HHV entries another.
        /// Every gas-type entry has its text replaced by the report label from rsm. Any other value
        /// comes back with its text unchanged.
        /// </summary>
        private static EnumTrans<ANALYSIS_LIST_ENUM> TranslateAnalysis(EnumTrans<ANALYSIS_LIST_ENUM> item, K2ReportStringsManager rsm, AnalyzerData data)
        {
            switch (item.Enum)
            {
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et:
                    // Appends to, rather than replaces, the text chosen in AnalysisListTrans, so
                    // the dealer-dependent base text stays at the front. The suffix is two literal
                    // strings around one translation.
                    item.Trans += "str58332" + LanguageManager.Instance.GetTranslation("str62043") + "str63020";
                    break;
                // The _HHV group differs from the group above only in the translation key used
                // inside the suffix.
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs_HHV:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qt_HHV:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es_HHV:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec_HHV:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et_HHV:
                    item.Trans += "str58332" + LanguageManager.Instance.GetTranslation("str59000") + "str63020";
                    break;

                // Gas-type labels do not come from the translation table; rsm builds them from the
                // configured sensors, so they follow the analyzer's setup.
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HC:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO2RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CORefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HCRefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HC_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7RefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8RefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9RefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CORefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HCRefO2_ppm:
                    // rsm.GetLabel works on report codes, so the analysis value is first mapped
                    // with Analysis2Report and narrowed to byte. The label also depends on
                    // data.Configuration5 and data.Sensors, which data must carry. The two
                    // trailing arguments are passed as null here.
                    item.Trans = rsm.GetLabel((byte)K2DataStructsFunctions.Analysis2Report(item.Enum), data.Configuration5, data.Sensors, null, null);
                    break;
            }
            // The item is returned even when no case matched, so every caller gets an entry back
            // with at least its original text.
            return item;
        }
        /// <summary>
        /// Report version of TranslateAnalysis with the same three groups. The energy entries get
        /// one of two suffixes, and gas-type entries get the rsm label in place of their text. All
        /// other values keep the text they came in with.
        /// </summary>
        private static EnumTrans<REPORT_LIST_ENUM> TranslateReport(EnumTrans<REPORT_LIST_ENUM> item, K2ReportStringsManager rsm, AnalyzerData data)
        {
            switch (item.Enum)
            {
                case REPORT_LIST_ENUM.REPORT_LIST_Qs:
                case REPORT_LIST_ENUM.REPORT_LIST_Es:
                case REPORT_LIST_ENUM.REPORT_LIST_Ec:
                case REPORT_LIST_ENUM.REPORT_LIST_Et:
                    // Suffix made of two literals around a translation, appended after the
                    // dealer-dependent base text for Qs, Es, Ec and Et.
                    item.Trans += "str57886" + LanguageManager.Instance.GetTranslation("str58926") + "str58737";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Es_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Et_HHV:
                    // Same suffix shape as above with a different translation key, applied to the
                    // five _HHV report entries.
                    item.Trans += "str57886" + LanguageManager.Instance.GetTranslation("str61345") + "str58737";
                    break;

                // These gas-type report entries all take their label from rsm, ignoring the key
                // they were created with.
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas7:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas8:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas9:
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2:
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO:
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC:
                case REPORT_LIST_ENUM.REPORT_LIST_NOx:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas7_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas8_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas9_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2_ppm:
                    // The value is already a report code, so it is cast straight to byte without
                    // the Analysis2Report mapping used on the analysis side. Configuration5 and
                    // Sensors from data decide the label.
                    item.Trans = rsm.GetLabel((byte)item.Enum, data.Configuration5, data.Sensors, null, null);
                    break;
            }
            return item;
        }
        /// <summary>
        /// Decides whether an analysis entry is offered when onlyValid is true. EMPTY depends only
        /// on showEmpty, and the Peltier test removes the three Peltier-related temperatures. The
        /// switch then returns a fixed true, a flag from data, or whether the matching sensor is
        /// enabled; anything not named falls to false. For example, Gas3RefO2_ppm is shown exactly
        /// when data.SensorEnabled(GAS3_INDEX, true) returns true.
        /// </summary>
        private static bool IsAnalysisValid(bool showEmpty, ANALYSIS_LIST_ENUM analysis, AnalyzerData data)
        {
            // EMPTY is handled before anything else, so the caller's showEmpty choice alone
            // decides it.
            if (analysis == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_EMPTY)
            {
                return showEmpty;
            }
            // This test runs only when Configuration2 is a K2Configuration2. If it is another type
            // or null, the pattern fails and the Peltier entries reach the switch, which accepts
            // them. With Peltier equal to 0, Tpeltier, Thead and Those are rejected. With any
            // other Peltier value, they pass on to the switch and get true.
            if (data.Configuration2 is K2Configuration2 config2 && config2.Peltier == 0
                && (analysis == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tpeltier
                    || analysis == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Thead
                    || analysis == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Those))
            {
                return false;
            }
            switch (analysis)
            {
                // COAUTO and its RefO2 form are offered only when data reports more than one CO
                // sensor.
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTO:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTORefO2:
                    return data.COHasMultipleSensors;
                // CarbonContent is offered only when data's COTenorAvailable flag is set.
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_CarbonContent:
                    return data.COTenorAvailable;
                // GasCO2 is offered only while CO2Installed is false; once the flag is set, the
                // entry is hidden.
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasCO2:
                    return !data.CO2Installed;
                // These entries are always valid once past the EMPTY and Peltier checks above.
                // Tpeltier, Thead and Those only get here when the Peltier check did not reject
                // them.
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Lambda:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_ExcAir:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tflue:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tair:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Taux:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tpeltier:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Thead:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Those:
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
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Smoke:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_FlowRate:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_PI:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_P:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_VPitot:
                    return true;
                // Each gas number maps its four variants (plain, RefO2, _ppm and RefO2_ppm) to one
                // sensor index. The analysis side passes true as the second argument to
                // SensorEnabled, where the report side passes false.
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2_ppm:
                    return data.SensorEnabled(Configuration5.GAS1_INDEX, true);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2_ppm:
                    return data.SensorEnabled(Configuration5.GAS2_INDEX, true);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2_ppm:
                    return data.SensorEnabled(Configuration5.GAS3_INDEX, true);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2_ppm:
                    return data.SensorEnabled(Configuration5.GAS4_INDEX, true);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2_ppm:
                    return data.SensorEnabled(Configuration5.GAS5_INDEX, true);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2_ppm:
                    return data.SensorEnabled(Configuration5.GAS6_INDEX, true);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7RefO2_ppm:
                    return data.SensorEnabled(Configuration5.GAS7_INDEX, true);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8RefO2_ppm:
                    return data.SensorEnabled(Configuration5.GAS8_INDEX, true);
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9RefO2_ppm:
                    return data.SensorEnabled(Configuration5.GAS9_INDEX, true);
                // NDIR CO2 has only a plain and a RefO2 variant in this switch; both depend on the
                // NDIR CO2 sensor index.
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO2RefO2:
                    return data.SensorEnabled(Configuration5.NDIR_CO2IR_INDEX, true);
                // All four NDIR CO variants share the NDIR CO sensor index.
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CORefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CORefO2_ppm:
                    return data.SensorEnabled(Configuration5.NDIR_COIR_INDEX, true);
                // All four NDIR HC variants share the NDIR HC sensor index.
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HC:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HCRefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HC_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HCRefO2_ppm:
                    return data.SensorEnabled(Configuration5.NDIR_HCIR_INDEX, true);
                // NOx uses the index constant from K2Configuration5 rather than Configuration5,
                // unlike the other sensors.
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2_ppm:
                    return data.SensorEnabled(K2Configuration5.GASNOx_INDEX, true);
                // Any value not named above, such as MAX or DUMMY, is rejected.
                default:
                    return false;
            }
        }
        /// <summary>
        /// Report counterpart of IsAnalysisValid, used by ReportsListTrans when onlyValid is true.
        /// After EMPTY, any report value of 86 or above is rejected, the same cut-off
        /// NormalizeReportList applies to stored report bytes. The switch then answers per value: a
        /// fixed true, the Peltier setting, a sensor check with false as its second argument, the
        /// Pitot setting, or a data flag. Unnamed values give false.
        /// </summary>
        private static bool IsReportValid(bool showEmpty, REPORT_LIST_ENUM report, AnalyzerData data)
        {
            // EMPTY depends only on the caller's showEmpty choice and skips every other check.
            if (report == REPORT_LIST_ENUM.REPORT_LIST_EMPTY)
            {
                return showEmpty;
            }
            // Range check before the switch. A value of 86 or more returns false even if a case
            // below names it.
            if ((int)report >= 86)
            {
                return false;
            }
            switch (report)
            {
                // The Peltier entries read Configuration2K2 directly, with no type test, so this
                // path expects data to provide it. Peltier 0 hides the three entries, and any
                // other value shows them.
                case REPORT_LIST_ENUM.REPORT_LIST_Tpeltier:
                case REPORT_LIST_ENUM.REPORT_LIST_Thead:
                case REPORT_LIST_ENUM.REPORT_LIST_Those:
                    return data.Configuration2K2.Peltier != 0;
                // These report entries are always valid once past the EMPTY and range checks.
                case REPORT_LIST_ENUM.REPORT_LIST_GasO2:
                case REPORT_LIST_ENUM.REPORT_LIST_GasCO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Lambda:
                case REPORT_LIST_ENUM.REPORT_LIST_ExcAir:
                case REPORT_LIST_ENUM.REPORT_LIST_Tflue:
                case REPORT_LIST_ENUM.REPORT_LIST_Tair:
                case REPORT_LIST_ENUM.REPORT_LIST_Taux:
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
                case REPORT_LIST_ENUM.REPORT_LIST_Tsen:
                case REPORT_LIST_ENUM.REPORT_LIST_FlowRate:
                case REPORT_LIST_ENUM.REPORT_LIST_PI:
                case REPORT_LIST_ENUM.REPORT_LIST_P:
                    return true;
                // Sensor-backed report entries pass false as the second argument to SensorEnabled.
                // Each gas number groups its four variants under one sensor index.
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm:
                    return data.SensorEnabled(Configuration5.GAS1_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm:
                    return data.SensorEnabled(Configuration5.GAS2_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm:
                    return data.SensorEnabled(Configuration5.GAS3_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm:
                    return data.SensorEnabled(Configuration5.GAS4_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm:
                    return data.SensorEnabled(Configuration5.GAS5_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm:
                    return data.SensorEnabled(Configuration5.GAS6_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas7:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas7_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2_ppm:
                    return data.SensorEnabled(Configuration5.GAS7_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas8:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas8_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2_ppm:
                    return data.SensorEnabled(Configuration5.GAS8_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas9:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas9_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2_ppm:
                    return data.SensorEnabled(Configuration5.GAS9_INDEX, false);
                // NDIR CO2 has a plain and a RefO2 variant here, both tied to the NDIR CO2 sensor
                // index.
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2:
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2RefO2:
                    return data.SensorEnabled(Configuration5.NDIR_CO2IR_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO:
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2_ppm:
                    return data.SensorEnabled(Configuration5.NDIR_COIR_INDEX, false);
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC:
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2_ppm:
                    return data.SensorEnabled(Configuration5.NDIR_HCIR_INDEX, false);
                // NOx takes its index constant from K2Configuration5, as on the analysis side.
                case REPORT_LIST_ENUM.REPORT_LIST_NOx:
                case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm:
                    return data.SensorEnabled(K2Configuration5.GASNOx_INDEX, false);
                // Pitot uses the null-conditional operator. A null Configuration2 gives a null
                // pitot, GetValueOrDefault turns that into 0, and the entry is hidden. Only a
                // stored value of exactly 1 shows it; 0, 2 or anything else hides it.
                case REPORT_LIST_ENUM.REPORT_LIST_Pitot:
                    byte? pitot = data.Configuration2?.Pitot;
                    return pitot.GetValueOrDefault() == 1;
                // COAUTO entries depend on data reporting more than one CO sensor, as in
                // IsAnalysisValid.
                case REPORT_LIST_ENUM.REPORT_LIST_COAUTO:
                case REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2:
                    return data.COHasMultipleSensors;
                case REPORT_LIST_ENUM.REPORT_LIST_Carbon_Content:
                    return data.COTenorAvailable;
                // Every value not named above yields false, so report codes below 86 that appear
                // in no case are hidden under filtering.
                default:
                    return false;
            }
        }
    }
}
