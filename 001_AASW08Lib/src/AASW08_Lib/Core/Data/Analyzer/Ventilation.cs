/*
 * Wraps the marshalled ventilation-check record: date, result, wait and sampling times in minutes,
 * sample count, average pressure and probe serial number. It is filled from raw bytes or from a
 * struct passed by reference, and ToRawByte and Copy marshal it back to bytes.
 */
using AASW08_Lib.Core.Data.Utils;

using MITEVEX.Lang.Core;

namespace AASW08_Lib.Core.Data.Analyzer
{
    public class Ventilation : VComBindable
    {
        private DataStructs.VENTILATION instance;

        public DataStructs.DATE Date => instance.date;

        public VENTILATION_STATUS_RESULT_ENUM Result => instance.result;

        public byte WaitTimeMinutes => instance.wait;

        public byte SamplingTimeMinutes => instance.time;

        public byte SamplesCount => instance.number;

        public m64 PressureAVG => new m64(instance.P);

        public string ProbeSerialNumber => HexUtils.GetString4Class(instance.sernum);

        public string ResultToString
        {
            get
            {
                // The three listed results map to translated strings by numeric index; any other
                // value gives an empty string.
                switch (Result)
                {
                    case VENTILATION_STATUS_RESULT_ENUM.VENTILATION_STATUS_RESULT_OK:
                        return LanguageManager.Instance[1323, false];
                    case VENTILATION_STATUS_RESULT_ENUM.VENTILATION_STATUS_RESULT_ERROR:
                        return LanguageManager.Instance[1320, false];
                    case VENTILATION_STATUS_RESULT_ENUM.VENTILATION_STATUS_RESULT_ANOMALIE:
                        return LanguageManager.Instance[1325, false];
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Null or empty raw data leaves the record at default(T).
        /// </summary>
        public Ventilation(byte[] rawData)
		{
			instance = FromRawByte<DataStructs.VENTILATION>(rawData);
		}

		public Ventilation(ref DataStructs.VENTILATION i)
		{
			instance = i;
		}
		public byte[] ToRawByte()
		{
			return ToRawByte(instance);
		}

		public Ventilation Copy()
		{
			return new Ventilation(ToRawByte());
		}
	}
}
