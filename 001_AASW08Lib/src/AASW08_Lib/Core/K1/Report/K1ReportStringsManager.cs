/*
 * Builds report text for K1 analyses: a label, unit, tag and formatted value for each analysis
 * index, and a tag, label and unit for each auxiliary index. It also turns a live snapshot into a
 * memory record that holds one sample. Labels come from LanguageManager strings. Units come from
 * the unit table in the analyzer's K1 configuration, and values come straight from the sample's
 * measure records. The dealer passed to the constructor picks between two label or tag forms in
 * several cases. The overridden bind hooks are empty, so the base binding steps add nothing for
 * this family.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K1.Data.Analyzer;
using AASW08_Lib.Core.Report;
using MITEVEX.Lang.Core;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace AASW08_Lib.Core.K1.Report
{
    public class K1ReportStringsManager : ReportStringsManager
    {
        /// <summary>
        /// The dealer goes to the base class and comes back as Dealer, which the switches below
        /// test. A null dealer matches no dealer case, so every dealer switch then takes its
        /// default branch.
        /// </summary>
        public K1ReportStringsManager(DEALER_ENUM? dealer) : base(dealer)
        {
        }

        // The K1 keeps its auxiliary measures in EEREP records (K1MemorySample.Measures), not in the
        // analysis parts the other families bind here.
        protected override void bindDraft(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas) { }
        /// <summary>
        /// Like bindDraft, these overrides have empty bodies, so the base class contributes nothing
        /// for these measures on a K1 sample.
        /// </summary>
        protected override void bindTemperature(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas) { }
        protected override void bindPressure(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas) { }
        protected override void bindVelocity(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, byte altitudeMu, List<J1MeasLabel> j1Meas) { }
        protected override void bindTightness(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas) { }
        protected override void bindVentilation(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas) { }
        protected override void bindPGas(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas) { }

        /// <summary>
        /// Maps an analysis index byte to a localized caption. The byte is cast to AnalysisIndex
        /// without a range check, so any value is accepted; unknown values fall through to the
        /// default branch.
        /// </summary>
        public override string GetLabel(byte analysisIndexEnum, Configuration5 cfg5, List<SensorLib> sensors,
            K1AnalyzerData k1AData = null, J1MeasLabel j1Meas = null)
        {
            var analysisIndex = (AnalysisIndex) analysisIndexEnum;
            // When no analyzer data is supplied, analysisUser takes its default value, so the
            // reference-O2 cases below depend on k1AData being present.
            var analysisUser = k1AData?.K1Configuration.Instance.analysisUser ?? default;

            switch (analysisIndex)
            {
                case AnalysisIndex.T_FLUE:
                    return LanguageManager.Instance[1105];
                case AnalysisIndex.T_AIR:
                    return LanguageManager.Instance[1106];
                case AnalysisIndex.T_DT:
                    return LanguageManager.Instance[1107];
                case AnalysisIndex.CNC_O2_GAS:
                    return LanguageManager.Instance[601];
                case AnalysisIndex.CNC_CO_GAS:
                    return LanguageManager.Instance[602];
                case AnalysisIndex.CNC_CO_GAS_refO2:
                    // The CO label ends with the reference O2 taken from refO2 slot 1, printed
                    // with two decimals in the invariant culture so the separator is always a dot.
                    // For example, a stored 3 gives "<CO label>/3.00%".
                    return $"{LanguageManager.Instance[602]}/{(analysisUser.refO2[1]).ToString("0.00", CultureInfo.InvariantCulture)}%";
                case AnalysisIndex.CNC_NO_GAS:
                    return LanguageManager.Instance[603];
                case AnalysisIndex.CNC_NO_GAS_refO2:
                    // NO reads refO2 slot 2. The NOx reference case further down reads the same
                    // slot, so both labels show the same percentage.
                    return $"{LanguageManager.Instance[603]}/{(analysisUser.refO2[2]).ToString("0.00", CultureInfo.InvariantCulture)}%";
                case AnalysisIndex.CNC_CO2_T:
                    return LanguageManager.Instance[1102];
                case AnalysisIndex.LAMBDA:
                    return LanguageManager.Instance[1103];
                case AnalysisIndex.EXC_AIR:
                    // For the singled-out dealer, excess air gets a different caption string. All
                    // other dealers, including a null dealer, get the default one.
                    switch (Dealer)
                    {
                        case DEALER_ENUM.DEALER_GALRELIA_AMERICAS:
                            return LanguageManager.Instance[1192];
                        default:
                            return LanguageManager.Instance[1104];
                    }

                case AnalysisIndex.QS:

                    // For the singled-out dealer, these non-HHV efficiency labels join a second
                    // string with "/". For every other dealer they are a single string.
                    switch (Dealer)
                    {
                        case DEALER_ENUM.DEALER_GALRELIA_AMERICAS:
                            return LanguageManager.Instance[1168] + "/" + LanguageManager.Instance[1190];
                        default:
                            return LanguageManager.Instance[1108];
                    }

                case AnalysisIndex.ES:
                    switch (Dealer)
                    {
                        case DEALER_ENUM.DEALER_GALRELIA_AMERICAS:
                            return LanguageManager.Instance[1169] + "/" + LanguageManager.Instance[1190];
                        default:
                            return LanguageManager.Instance[1109];
                    }


                case AnalysisIndex.EC:
                    switch (Dealer)
                    {
                        case DEALER_ENUM.DEALER_GALRELIA_AMERICAS:
                            return LanguageManager.Instance[1170] + "/" + LanguageManager.Instance[1190];
                        default:
                            return LanguageManager.Instance[1110];
                    }


                case AnalysisIndex.ET:
                    switch (Dealer)
                    {
                        case DEALER_ENUM.DEALER_GALRELIA_AMERICAS:
                            return LanguageManager.Instance[1171] + "/" + LanguageManager.Instance[1190];
                        default:
                            return LanguageManager.Instance[1111];
                    }

                case AnalysisIndex.QS_HHV:
                    // The HHV cases flip the pattern of the cases above. The singled-out dealer
                    // gets a single string, and the default branch joins "/" and a suffix string.
                    switch (Dealer)
                    {
                        case DEALER_ENUM.DEALER_GALRELIA_AMERICAS:
                            return LanguageManager.Instance[1172];
                        default:
                            return LanguageManager.Instance[1112] + "/" + LanguageManager.Instance[1191];
                    }



                case AnalysisIndex.ES_HHV:
                    switch (Dealer)
                    {
                        case DEALER_ENUM.DEALER_GALRELIA_AMERICAS:
                            return LanguageManager.Instance[1174];
                        default:
                            return LanguageManager.Instance[1114] + "/" + LanguageManager.Instance[1191];
                    }


                case AnalysisIndex.EC_HHV:
                    switch (Dealer)
                    {
                        case DEALER_ENUM.DEALER_GALRELIA_AMERICAS:
                            return LanguageManager.Instance[1175];
                        default:
                            return LanguageManager.Instance[1115] + "/" + LanguageManager.Instance[1191];
                    }

                case AnalysisIndex.ET_HHV:
                    switch (Dealer)
                    {
                        case DEALER_ENUM.DEALER_GALRELIA_AMERICAS:
                            return LanguageManager.Instance[1176];
                        default:
                            return LanguageManager.Instance[1116] + "/" + LanguageManager.Instance[1191];
                    }

                case AnalysisIndex.QT_HHV:
                    switch (Dealer)
                    {
                        case DEALER_ENUM.DEALER_GALRELIA_AMERICAS:
                            return LanguageManager.Instance[1173];
                        default:
                            return LanguageManager.Instance[1113] + "/" + LanguageManager.Instance[1191];
                    }

                case AnalysisIndex.CNC_NOx_GAS:
                    return LanguageManager.Instance[1120];
                case AnalysisIndex.CNC_NOx_GAS_refO2:
                    return $"{LanguageManager.Instance[1120]}/{analysisUser.refO2[2].ToString("0.00", CultureInfo.InvariantCulture)}%";
                case AnalysisIndex.POISON_INDEX:
                    return LanguageManager.Instance[1134];
                case AnalysisIndex.CNC_CO_GAS_ref0:
                    // The "ref0" variants print a fixed 0.00 instead of a configured reference, so
                    // this label reads "<CO label>/0.00%" whatever the configuration says.
                    return $"{LanguageManager.Instance[602]}/{0.00.ToString("0.00", CultureInfo.InvariantCulture)}%";
                case AnalysisIndex.CNC_NO_GAS_ref0:
                    return $"{LanguageManager.Instance[603]}/{0.00.ToString("0.00", CultureInfo.InvariantCulture)}%";
                case AnalysisIndex.CNC_NOx_GAS_ref0:
                    return $"{LanguageManager.Instance[1120]}/{0.00.ToString("0.00", CultureInfo.InvariantCulture)}%";
                default:
                    // Indices with no caption show the enum name, or the plain number if the byte
                    // matches no defined member.
                    return analysisIndex.ToString();
            }
        }

        /// <summary>
        /// Returns the unit for an analysis index by reading the unit table in the K1
        /// configuration. It uses only k1AData; cfg5 and analysesMUForJ1 are not read here.
        /// </summary>
        public override string GetMU(byte analysisIndexEnum, Configuration5 cfg5, byte? analysesMUForJ1 = null,
            K1AnalyzerData k1AData = null)
        {
            // Without analyzer data, eep takes its default value. So the unit lookups below expect
            // k1AData to be supplied, while cases that return fixed strings do not touch it.
            var eep = k1AData?.K1Configuration.Instance ?? default;
            var analysisIndex = (AnalysisIndex) analysisIndexEnum;

            switch (analysisIndex)
            {
                case AnalysisIndex.T_FLUE:
                case AnalysisIndex.T_AIR:
                case AnalysisIndex.T_DT:
                    // All three temperatures, the difference included, share the DT slot of the
                    // unit table, so changing that one setting changes all three units.
                    return eep.analysisUser.unit[(byte) K1AnalysisUnit.DT].MU();
                case AnalysisIndex.CNC_O2_GAS:
                    return eep.analysisUser.unit[(byte) K1AnalysisUnit.CO2].MU();
                case AnalysisIndex.CNC_CO_GAS:
                case AnalysisIndex.CNC_CO_GAS_refO2:
                case AnalysisIndex.CNC_CO_GAS_ref0:
                    // The plain, reference-O2 and zero-reference forms of CO share one unit slot.
                    // NO and NOx below follow the same grouping.
                    return eep.analysisUser.unit[(byte) K1AnalysisUnit.CO].MU();
                case AnalysisIndex.CNC_NO_GAS:
                case AnalysisIndex.CNC_NO_GAS_refO2:
                case AnalysisIndex.CNC_NO_GAS_ref0:
                    return eep.analysisUser.unit[(byte) K1AnalysisUnit.NO].MU();
                case AnalysisIndex.CNC_CO2_T:
                    return eep.analysisUser.unit[(byte) K1AnalysisUnit.CO2Formula].MU();
                case AnalysisIndex.LAMBDA:
                    // Lambda has no unit, so an empty string is returned instead of a localized
                    // one.
                    return "";
                case AnalysisIndex.EXC_AIR:
                case AnalysisIndex.QS:
                case AnalysisIndex.ES:
                case AnalysisIndex.EC:
                case AnalysisIndex.ET:
                case AnalysisIndex.QS_HHV:
                case AnalysisIndex.ES_HHV:
                case AnalysisIndex.EC_HHV:
                case AnalysisIndex.ET_HHV:
                case AnalysisIndex.QT_HHV:
                    // Every efficiency and excess-air index returns the same fixed localized unit
                    // string, which the unit table does not affect. POISON_INDEX below returns
                    // that same string.
                    return LanguageManager.Instance[235];
                case AnalysisIndex.CNC_NOx_GAS:
                case AnalysisIndex.CNC_NOx_GAS_refO2:
                case AnalysisIndex.CNC_NOx_GAS_ref0:
                    // NOx has no unit slot of its own and reuses the NO unit, so both always show
                    // the same unit.
                    return eep.analysisUser.unit[(byte) K1AnalysisUnit.NO].MU();
                case AnalysisIndex.POISON_INDEX:
                    return LanguageManager.Instance[235];
                default:
                    // Any other index gets a separate fallback unit string instead of an empty
                    // one.
                    return LanguageManager.Instance[239];
            }
        }

        /// <summary>
        /// Maps an analysis index to a report tag constant taken from the base class. j1Meas is not
        /// used by this family.
        /// </summary>
        public override string GetTag(byte analysisIndexEnum, J1MeasLabel j1Meas = null)
        {
            var analysisIndex = (AnalysisIndex) analysisIndexEnum;

            switch (analysisIndex)
            {
                case AnalysisIndex.T_FLUE:
                    return TAG_T_FLUE;
                case AnalysisIndex.T_AIR:
                    return TAG_T_AIR;
                case AnalysisIndex.T_DT:
                    return TAG_T_DT;
                case AnalysisIndex.CNC_O2_GAS:
                    return TAG_02_PERC;
                case AnalysisIndex.CNC_CO_GAS:
                    return TAG_GAS2;
                case AnalysisIndex.CNC_CO_GAS_refO2:
                    return TAG_GAS2REFO2;
                case AnalysisIndex.CNC_NO_GAS:
                    return TAG_GAS3;
                case AnalysisIndex.CNC_NO_GAS_refO2:
                    return TAG_GAS3REFO2;
                case AnalysisIndex.CNC_CO2_T:
                    return TAG_C02_PERC;
                case AnalysisIndex.LAMBDA:
                    return TAG_LAMBDA;
                case AnalysisIndex.EXC_AIR:
                    return TAG_AIRXS;
                case AnalysisIndex.QS:
                    return TAG_QS;
                case AnalysisIndex.ES:
                    return TAG_ES;
                case AnalysisIndex.EC:
                    return TAG_EC;
                case AnalysisIndex.ET:
                    return TAG_ET;
                case AnalysisIndex.QS_HHV:
                    return TAG_QSHHV;
                case AnalysisIndex.ES_HHV:
                    return TAG_ESHHV;
                case AnalysisIndex.EC_HHV:
                    return TAG_ECHHV;
                case AnalysisIndex.ET_HHV:
                    return TAG_ETHHV;
                case AnalysisIndex.QT_HHV:
                    return TAG_QTHHV;
                case AnalysisIndex.CNC_NOx_GAS:
                    return TAG_GASNOX;
                case AnalysisIndex.CNC_NOx_GAS_refO2:
                    return TAG_GASNOXREFO2;
                case AnalysisIndex.POISON_INDEX:
                    return TAG_POISON_INDEX;
                case AnalysisIndex.CNC_CO_GAS_ref0:
                    // Each zero-reference tag is its base tag with "0" appended. For example, the
                    // CO tag TAG_GAS2 becomes TAG_GAS2 + "0", which keeps it apart from the
                    // reference-O2 tag.
                    return TAG_GAS2 + "0";
                case AnalysisIndex.CNC_NO_GAS_ref0:
                    return TAG_GAS3 + "0";
                case AnalysisIndex.CNC_NOx_GAS_ref0:
                    return TAG_GASNOX + "0";
                default:
                    // As in GetLabel, unmapped indices give the enum name or number.
                    return analysisIndex.ToString();
            }
        }

        /// <summary>
        /// Formats the stored measure directly and never raises an alarm. The fuel, cfg5 and j1Meas
        /// arguments are not read.
        /// </summary>
        public override string GetValue(byte analysesIndex, MemorySlotSampleLib sampleLib, FuelLib fuel, Configuration5 cfg5,
            J1MeasLabel j1Meas, out bool alarmed)
        {
            alarmed = false;
            // sampleLib must be a K1MemorySample, because the "as" cast yields null for any other
            // type and the member access then throws. analysesIndex indexes Measures directly, so
            // it must be below the array length. The element is passed by ref to the EERep
            // constructor.
            return new EERep(ref (sampleLib as K1MemorySample).Measures[analysesIndex]).ToString();
        }

        /// <summary>
        /// Tag lookup for auxiliary measures. It returns null both for indices with no tag and for
        /// the two draft entries the singled-out dealer leaves out.
        /// </summary>
        internal string getTag(AuxiliaryIndex auxiliaryIndex)
        {
            switch (auxiliaryIndex)
            {
                case AuxiliaryIndex.T_MEAS_FLUE:
                    return TAG_TFLUE_AUX;
                case AuxiliaryIndex.T_MEAS_AIR:
                    return TAG_TAIR_AUX;
                case AuxiliaryIndex.T_MEAS_DT:
                    return TAG_T_DT_AUX;
                case AuxiliaryIndex.P_MEAS_PRESSURE:
                    return TAG_PRESSURE_AUX;
                case AuxiliaryIndex.CNC_CO_MAX:
                    return TAG_CO_MAX;
                case AuxiliaryIndex.P_MEAS_DRAFT:
                    return TAG_DRAFT;
                case AuxiliaryIndex.P_MEAS_DRAFT_RIF:
                    // For the singled-out dealer, the draft reference pressure and the draft
                    // temperature below have no tag, while all other dealers get one.
                    switch (Dealer)
                    {
                        case DEALER_ENUM.DEALER_GALRELIA_AMERICAS:
                            return null;
                        default:
                            return TAG_DRAFT_P_RIF;
                    }

                case AuxiliaryIndex.T_MEAS_DRAFT:
                    switch (Dealer)
                    {
                        case DEALER_ENUM.DEALER_GALRELIA_AMERICAS:
                            return null;
                        default:
                            return TAG_DRAFT_T_OUT;
                    }

                default:
                    return null;
            }
        }

        /// <summary>
        /// Caption lookup for auxiliary measures. Unknown indices give an empty string instead of
        /// null, unlike getTag.
        /// </summary>
        internal string getLabel(AuxiliaryIndex auxiliaryIndex)
        {
            switch (auxiliaryIndex)
            {
                case AuxiliaryIndex.T_MEAS_FLUE:
                    return LanguageManager.Instance[1303];
                case AuxiliaryIndex.T_MEAS_AIR:
                    return LanguageManager.Instance[1304];
                case AuxiliaryIndex.T_MEAS_DT:
                    // The auxiliary temperature difference uses the same caption string as T_DT in
                    // GetLabel.
                    return LanguageManager.Instance[1107];
                case AuxiliaryIndex.P_MEAS_PRESSURE:
                    return LanguageManager.Instance[482];
                case AuxiliaryIndex.CNC_CO_MAX:
                    return LanguageManager.Instance[1127];
                case AuxiliaryIndex.P_MEAS_DRAFT:
                    return LanguageManager.Instance[1125];
                case AuxiliaryIndex.P_MEAS_DRAFT_RIF:
                    // The draft reference caption is the draft caption plus " / " plus a second
                    // string, with spaces around the slash, unlike the analysis labels.
                    return LanguageManager.Instance[1125] + " / " + LanguageManager.Instance[1299];
                case AuxiliaryIndex.T_MEAS_DRAFT:
                    return LanguageManager.Instance[1301];
                default:
                    return "";
            }
        }

        /// <summary>
        /// k1AData is cast directly rather than with "as", so it must be a K1AnalyzerData; anything
        /// else throws InvalidCastException, and null throws when Instance is read.
        /// </summary>
        internal string getMU(AuxiliaryIndex auxiliaryIndex, AnalyzerData k1AData)
        {
            var eep = ((K1AnalyzerData) k1AData).K1Configuration.Instance;

            switch (auxiliaryIndex)
            {
                case AuxiliaryIndex.T_MEAS_FLUE:
                case AuxiliaryIndex.T_MEAS_AIR:
                case AuxiliaryIndex.T_MEAS_DT:
                    return eep.analysisUser.unit[(byte) K1AnalysisUnit.DT].MU();
                case AuxiliaryIndex.P_MEAS_PRESSURE:
                    // Auxiliary pressure uses the H2O unit slot, while the draft and the draft
                    // reference both use the Draft slot.
                    return eep.analysisUser.unit[(byte) K1AnalysisUnit.H2O].MU();
                case AuxiliaryIndex.CNC_CO_MAX:
                    return eep.analysisUser.unit[(byte) K1AnalysisUnit.CO].MU();
                case AuxiliaryIndex.P_MEAS_DRAFT:
                    return eep.analysisUser.unit[(byte) K1AnalysisUnit.Draft].MU();
                case AuxiliaryIndex.P_MEAS_DRAFT_RIF:
                    return eep.analysisUser.unit[(byte) K1AnalysisUnit.Draft].MU();
                case AuxiliaryIndex.T_MEAS_DRAFT:
                    // The draft temperature uses the DT slot, the same unit as the flue, air and
                    // difference temperatures.
                    return eep.analysisUser.unit[(byte) K1AnalysisUnit.DT].MU();
                default:
                    return "";
            }
        }

        /// <summary>
        /// Builds a memory record holding one sample from a live snapshot. dt must be a
        /// K1DataOutput, and aData.FromEmpty() must return a K1Memory, or the cast throws.
        /// </summary>
        public override MemorySlotLib ConvertSnapToMemory(DataOutput dt, DateTime sampleDate,
            ushort? sampleNumber, AnalyzerData aData, string notes = null)
        {
            var k1DataOutput = dt as K1DataOutput;

            var memory = (K1Memory) aData.FromEmpty();

            // The current fuel number is cast to byte, so numbers above 255 keep only their low
            // eight bits; for example, 260 is stored as 4.
            memory.FuelIndex = (byte) aData.FuelCurrent.Number;

            // The same sample date is stored on the memory record and, below, on the analysis time
            // stamp, so both carry the same moment.
            memory.SetDate(sampleDate);

            var analisys = new K1DataStructs.ANALYSIS
            {
                timeDate = K1DataStructs.TIMEDATE.FromDateTime(sampleDate),
                measures = new K1DataStructs.EEREP[32]
            };

            // Exactly 32 measure records are copied, so AnalysisMeasures must hold at least 32
            // entries. Each slot takes the Instance of the matching snapshot measure, in order.
            for (var i = 0; i < analisys.measures.Length; i++)
            {
                analisys.measures[i] = k1DataOutput.AnalysisMeasures[i].Instance;
            }

            // The sample wraps the filled analysis and is the only sample added to the new memory,
            // which is then returned.
            var memorySample = new K1MemorySample(analisys, 1u);
            memory.Samples.Add(memorySample);
            return memory;
        }
    }
}
