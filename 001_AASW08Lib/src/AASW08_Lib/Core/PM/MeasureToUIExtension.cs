/*
 * Converts gas measurements and sensor ranges into localized display strings. The core is PpmToMU
 * and its inverse MUToPpm, which turn a ppm concentration into mg/m³, %vol or %LEL and back. The
 * PpmToMUUI overloads format that result with the current language's ISO code, at a resolution
 * either given or looked up with DataStructs.ResolTable. Type and unit names come from string ids
 * resolved through LanguageManager.
 */
using AASW08_Lib.Core.Data.Analyzer.Conversions;
using MITEVEX.Lang.Core;

namespace AASW08_Lib.Core.PM
{
    public static class MeasureToUIExtension
    {
        public static string MeasureTypeToString(this DataStructs.MEASURE measure)
        {
            // The enum is mapped to a string id first, and the id is then looked up in the active
            // language, so the text follows the current UI language.
            var measureTypeId = DataEnumExtensions.MeasureTypeToStringId(measure.type);
            return LanguageManager.Instance[measureTypeId, false];
        }

        public static string MeasureADCToString(this DataStructs.MEASURE measure)
        {
            return measure.adc.ToString();
        }

        public static string MeasureIsToString(this DataStructs.MEASURE measure)
        {
            // The Is value is always formatted with a fixed resolution argument of 2 rather than
            // the measure's own resol.
            return MITEVEX.Lang.NumUtils.Stored(measure.Is, 2, LanguageManager.Instance.Current.ISOCodeComplete);
        }

        public static string MeasureValueToString(this DataStructs.MEASURE measure)
        {
            // A null result from the formatter becomes an empty string, so callers never receive
            // null from this method.
            return MITEVEX.Lang.NumUtils.Stored(measure.value, measure.resol, LanguageManager.Instance.Current.ISOCodeComplete) ?? "";
        }

        public static string MeasureUnitToString(this DataStructs.MEASURE measure)
        {
            var measureUnitId = DataEnumExtensions.MeasureUnitToStringId(measure.unit);
            return LanguageManager.Instance[measureUnitId, false];
        }

        public static string MeasureRangeToString(this DataStructs.MEASURE measure)
        {
            // Min and max use their default ToString, not the culture-aware formatter used for the
            // value, so decimals are not localized here.
            return $"{measure.min} - {measure.max}";
        }


        /// <summary>
        /// Both ends are converted from ppm into the target unit, each with the resolution
        /// ResolTable gives for that unit and gas. With showMin false, only the converted maximum
        /// is returned.
        /// </summary>
        public static string RangeToString(this DataStructs.SENSOR_RANGE rangePpm, e_MEASURE_UNIT unit, float LEL, e_MEASURE_TYPE gas, bool showMin = true)
        {
            double minPpm = rangePpm.minPpm;
            double maxPpm = rangePpm.maxPpm;
            if (showMin)
            {
                return $"{PpmToMUUI(minPpm, unit, LEL, gas)} - {PpmToMUUI(maxPpm, unit, LEL, gas)}";
            }
            return PpmToMUUI(maxPpm, unit, LEL, gas);
        }

        /// <summary>
        /// Negative resolutions become a digit count and all others become zero. For example, -2
        /// gives 2, and 0 or 3 gives 0.
        /// </summary>
        public static int ToFractionDigits(this sbyte resol)
        {
            if (resol < 0)
            {
                return -resol;
            }
            return 0;
        }
        /// <summary>
        /// Uses %vol only for O2 and TYPE_GAS_MIN and the enum default for every other gas. LEL is
        /// fixed at 0.
        /// </summary>
        public static string PpmToMUUISimplex(this float ppm, e_MEASURE_TYPE gas)
        {
            float LEL = 0f;
            e_MEASURE_UNIT unit = default(e_MEASURE_UNIT);
            if (gas == e_MEASURE_TYPE.TYPE_GAS_O2 || gas == e_MEASURE_TYPE.TYPE_GAS_MIN)
            {
                unit = e_MEASURE_UNIT.UNIT_percVol;
            }
            return PpmToMUUI((double)ppm, unit, LEL, gas);
        }

        /// <summary>
        /// The double result is narrowed to float before formatting.
        /// </summary>
        public static string PpmToMUUI(this double ppm, e_MEASURE_UNIT toUnit, float LEL, e_MEASURE_TYPE gas, sbyte resol)
        {
            return MITEVEX.Lang.NumUtils.Stored((float)PpmToMU(ppm, toUnit, LEL, gas), resol, LanguageManager.Instance.Current.ISOCodeComplete);
        }

        public static string PpmToMUUI(this double ppm, e_MEASURE_UNIT toUnit, float LEL, e_MEASURE_TYPE gas)
        {
            // When no resolution is given, it is taken from ResolTable for the target unit and
            // gas.
            return PpmToMUUI(ppm, toUnit, LEL, gas, DataStructs.ResolTable(toUnit, gas));
        }

        public static string PpmToMUUI(this float ppm, e_MEASURE_UNIT toUnit, float LEL, e_MEASURE_TYPE gas)
        {
            return PpmToMUUI((double)ppm, toUnit, LEL, gas);
        }

        /// <summary>
        /// For mg/m³, ppm is multiplied by the second entry of the gas's conversion table. Gases
        /// without a case are returned unchanged. For %vol, the value is divided by 10000, so 5000
        /// ppm gives 0.5. For %LEL, that %vol figure is scaled by 100 over LEL: 5000 ppm with LEL 5
        /// gives 10. Any other unit passes ppm through.
        /// </summary>
        public static double PpmToMU(this double ppm, e_MEASURE_UNIT toUnit, float LEL, e_MEASURE_TYPE gas)
        {
            switch (toUnit)
            {
                case e_MEASURE_UNIT.UNIT_mg_m3:
                    {
                        switch (gas)
                        {
                            case e_MEASURE_TYPE.TYPE_GAS_CH4:
                                return (double)ppm * (double)Unit_HCIR.conv[1];
                            case e_MEASURE_TYPE.TYPE_GAS_CO:
                            case e_MEASURE_TYPE.TYPE_GAS_CO_DS:
                                return (double)ppm * (double)Unit_CO.conv[1];
                            case e_MEASURE_TYPE.TYPE_GAS_NO:
                                return (double)ppm * (double)Unit_NO.conv[1];
                            case e_MEASURE_TYPE.TYPE_GAS_SO2:
                                return (double)ppm * (double)Unit_SO2.conv[1];
                            case e_MEASURE_TYPE.TYPE_GAS_NO2:
                                return (double)ppm * (double)Unit_NO2.conv[1];
                            case e_MEASURE_TYPE.TYPE_GAS_H2S:
                            case e_MEASURE_TYPE.TYPE_GAS_H2S_DS:
                                return (double)ppm * (double)Unit_H2S.conv[1];
                            case e_MEASURE_TYPE.TYPE_GAS_NH3:
                                return (double)ppm * (double)Unit_NH3.conv[1];
                            case e_MEASURE_TYPE.TYPE_GAS_H2:
                                return (double)ppm * (double)Unit_H2.conv[1];
                            case e_MEASURE_TYPE.TYPE_GAS_CL2:
                                return (double)ppm * (double)Unit_CL2.conv[1];
                            default:
                                return ppm;
                        }
                    }
                case e_MEASURE_UNIT.UNIT_percVol:
                case e_MEASURE_UNIT.UNIT_percVolNEW:
                    return ppm / 10000.0;
                case e_MEASURE_UNIT.UNIT_percLel:
                    return ppm / 10000.0 * 100.0 / LEL;
                default:
                    {
                        return (double)ppm;
                    }
            }
        }

        /// <summary>
        /// Exact inverse of PpmToMU, with the same per-gas factors and cases. Any change to one
        /// switch must be mirrored in the other. Example: 10 %LEL with LEL 5 gives 10 × 10000 / 100
        /// × 5 = 5000 ppm.
        /// </summary>
        public static double MUToPpm(this double val, e_MEASURE_UNIT fromUnit, float LEL, e_MEASURE_TYPE gas)
        {
            switch (fromUnit)
            {
                case e_MEASURE_UNIT.UNIT_mg_m3:
                    switch (gas)
                    {
                        case e_MEASURE_TYPE.TYPE_GAS_CH4:
                            return val / (double)Unit_HCIR.conv[1];
                        case e_MEASURE_TYPE.TYPE_GAS_CO:
                        case e_MEASURE_TYPE.TYPE_GAS_CO_DS:
                            return val / (double)Unit_CO.conv[1];
                        case e_MEASURE_TYPE.TYPE_GAS_NO:
                            return val / (double)Unit_NO.conv[1];
                        case e_MEASURE_TYPE.TYPE_GAS_SO2:
                            return val / (double)Unit_SO2.conv[1];
                        case e_MEASURE_TYPE.TYPE_GAS_NO2:
                            return val / (double)Unit_NO2.conv[1];
                        case e_MEASURE_TYPE.TYPE_GAS_H2S:
                        case e_MEASURE_TYPE.TYPE_GAS_H2S_DS:
                            return val / (double)Unit_H2S.conv[1];
                        case e_MEASURE_TYPE.TYPE_GAS_NH3:
                            return val / (double)Unit_NH3.conv[1];
                        case e_MEASURE_TYPE.TYPE_GAS_H2:
                            return val / (double)Unit_H2.conv[1];
                        case e_MEASURE_TYPE.TYPE_GAS_CL2:
                            return val / (double)Unit_CL2.conv[1];
                        default:
                            return val;
                    }
                case e_MEASURE_UNIT.UNIT_percVol:
                case e_MEASURE_UNIT.UNIT_percVolNEW:
                    return val * 10000.0;
                case e_MEASURE_UNIT.UNIT_percLel:
                    return val * 10000.0 / 100.0 * LEL;
                default:
                    return val;
            }
        }

        public static float CelsiusToFahrenheit(this float celsius)
        {
            // Computes in double and narrows the result to float. For example, 25 °C gives 77 °F.
            return (float)((double)celsius * 1.8 + 32.0);
        }
    }
}
