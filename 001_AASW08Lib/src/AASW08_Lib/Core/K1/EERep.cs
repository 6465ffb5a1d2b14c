/*
 * Wraps one K1 measurement record and exposes its value, decimal digits, status and type as typed
 * properties, casting status and type to and from bytes. An instance is built either by parsing a
 * raw byte buffer at a given measurement index or from an existing record. ToRawByte turns the
 * held record back into bytes. ToString turns the status into display text: a culture-formatted
 * number for a usable OK reading, otherwise a translated status label.
 */
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using System;
using static AASW08_Lib.Core.K1.K1Constants;

namespace AASW08_Lib.Core.K1
{
    public class EERep : Core.Data.Analyzer.VComBindable
    {
        /// <summary>
        /// Every property reads and writes through this field, so ToRawByte reflects earlier setter
        /// calls.
        /// </summary>
        K1DataStructs.EEREP D;
        public K1DataStructs.EEREP Instance => D;
        public float Value { get => D.value; set => D.value = value; }
        public byte DecimalDigits { get => D.decimalDigits; set => D.decimalDigits = value; }
        public Status Status { get => (Status)D.status; set => D.status = (byte)value; }
        public MeasureType Type { get => (MeasureType)D.type; set => D.type = (byte)value; }

        public string ToString(bool full)
        {
            return Type.ToString() + " " + Value.ToString() + " " + this.Status.ToString();
        }
        public EERep(byte[] rawData, int measNumber = 0)
        {
            D = this.FromRawByte<K1DataStructs.EEREP>(rawData, measNumber, 8);
        }
        public EERep(ref K1DataStructs.EEREP instance)
        {
            D = instance;
        }

        public byte[] ToRawByte()
        {
            return this.ToRawByte<K1DataStructs.EEREP>(D);
        }

        public override string ToString()
        {
            string result;
            switch (Status)
            {
                case Status.MEAS_OK:
                    // Under MEAS_OK, values below -10000 act as a missing-value marker, so -10001
                    // shows the MEAS_ERR text instead of a number.
                    bool measAvailable = Value >= -10000; //missing value
                    if (measAvailable)
                    {
                        // The number is formatted with the record's own decimal digits and the
                        // current language's culture name.
                        result = NumUtils.Stored(Value, this.DecimalDigits, LanguageManager.Instance.Culture.Name);
                    }
                    else
                    {
                        result = LanguageManager.Instance.GetTranslation("MEAS_ERR");
                    }
                    break;
                case Status.MEAS_ERR:
                    result = LanguageManager.Instance.GetTranslation("MEAS_ERR");
                    break;
                case Status.MEAS_LIM_INF:
                    result = LanguageManager.Instance.GetTranslation("MEAS_LIM_INF");
                    break;
                case Status.MEAS_LIM_SUP:
                    result = LanguageManager.Instance.GetTranslation("MEAS_LIM_SUP");
                    break;
                case Status.MEAS_ABSENT:
                    // Absent measurements show a fixed constant rather than a translated label.
                    result = LangConsts.NA_VALUE;
                    break;
                case Status.MEAS_AZ_RUN:
                    result = LanguageManager.Instance.GetTranslation("MEAS_AZ_RUN");
                    break;
                case Status.MEAS_AZ_ERR:
                    result = LanguageManager.Instance.GetTranslation("MEAS_AZ_ERR");
                    break;
                default:
                    // Any status value outside the listed cases yields an empty string.
                    result = "";
                    break;
            }
            return result;
        }
    }
}
