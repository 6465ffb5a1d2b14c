/*
 * Extension methods that turn the sw measurement structures into display units, value strings and
 * labels. GetMU and GetValue share one switch, AdE. When it is true they use the raw Value and
 * Unit and rescale differential pressure. When it is false they use the converted DestUnit and
 * DestValue, with DestValueRepr as its text. The two ToMeasLabel overloads copy position, measure,
 * unit and suffix into a J1MeasLabel, from either an analysis element or a measurement.
 */
using System;
using System.Linq;

using sw = mitevex.j1grpc;
using AASW08_Lib.Core.Report;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using System.Globalization;

namespace AASW08_Lib.Core.J1
{
    public static class J1Extensions
    {
        /// <summary>Gets measurement unit by allowing Differential Pressure</summary>
        /// <param name="AdE">Allow Differential Pressure</param>
        public static sw.MeasureUnitType GetMU(this sw.MeasureStrct measStrct, bool AdE)
        {
            // With AdE on, a differential-pressure reading reports PaDiff whatever Unit held. With
            // AdE off, DestUnit is returned and the measure type is not consulted.
            if (AdE && measStrct.Type == sw.MeasureType.DiffPressure)
                measStrct.Unit = sw.MeasureUnitType.PaDiff;
            return AdE ? measStrct.Unit : measStrct.DestUnit;
        }


        public static string GetValue(this sw.MeasureStrct measStrct,
            bool AdE, string fallbackValue)
        {
            // A non-ok status returns fallbackValue before any NaN test or formatting.
            if (!measStrct.Status.IsOk())
                return fallbackValue;
            if (AdE)
            {
                if (double.IsNaN(measStrct.Value))
                    return fallbackValue;
                // The raw differential value is divided by 10000, so a Value of 25000 is formatted
                // as 2.5.
                if (measStrct.Type == sw.MeasureType.DiffPressure)
                    measStrct.Value = measStrct.Value / 10000;
                // A Pa unit forces one decimal digit and overrides the DecimalDigits sent with the
                // reading.
                if (measStrct.Unit == sw.MeasureUnitType.Pa)
                    measStrct.DecimalDigits = 1;
                return NumUtils.Stored((decimal)measStrct.Value,
                    (int)measStrct.DecimalDigits);
            }
            if (double.IsNaN(measStrct.DestValue))
                return fallbackValue;
            decimal dec;
            // The text is parsed with the invariant culture. The decimals are the characters after
            // the first '.', so "12.340" gives 3, which keeps trailing zeros when it is
            // reformatted in the UI culture.
            if (decimal.TryParse(measStrct.DestValueRepr, 
                NumberStyles.Any, CultureInfo.InvariantCulture, out dec))
            {
                int decimals = 0;
                int decPos = measStrct.DestValueRepr.IndexOf('.');
                if (decPos >= 0)
                    decimals = measStrct.DestValueRepr.Substring(decPos + 1).Length;
                return NumUtils.Stored(dec, decimals,
                    LanguageManager.Instance.Culture.Name);
            }
            // Text that decimal.TryParse rejects is returned as it is.
            return measStrct.DestValueRepr;
        }

        public static bool Calibrated(this sw.PointPressure pt)
        {
            // Calibration is judged only by V holding a float value.
            return pt.V is float;
        }

        /// <summary>
        /// Analysis elements supply Pos and Id. IncrementalCounter keeps its default.
        /// </summary>
        public static J1MeasLabel ToMeasLabel(this sw.AnalysisDataElement m)
        {
            return new J1MeasLabel() { 
                Position = m.Pos,
                Measure = m.Id,
                MU = m.Unit,
                Suffix = m.Suffix
            };
        }

        /// <summary>
        /// For a measurement, Type becomes Measure and the converted DestUnit becomes MU, matching
        /// GetMU with AdE off.
        /// </summary>
        public static J1MeasLabel ToMeasLabel(this sw.MeasureStrct m, int? index = null, sw.AnalysisType? anaType = null)
        {
            return new J1MeasLabel()
            {
                Position = m.Position,
                Measure = m.Type,
                MU = m.DestUnit,
                Suffix = m.Suffix,
                IncrementalCounter = null // the J1 schema has no binned analysis type (AnalysisType.Binned), the only one counted
            };
        }
    }
}
