using AASW08_Lib.Core.Data.Utils;
using System;
using System.Linq;

namespace AASW08_Lib.Core.Data.Analyzer
{
    /// <summary>
    /// Property Observer for the "FixedPoint" Library object type
    /// </summary>
    public class m64 : VComBindable
    {
        #region Data member

        private int value;
        private int resol;
        private bool alarm;
        private MEAS_STATUS_ENUM status;
        private MEAS_TYPE_ENUM type;

        #endregion

        #region Members

        /// <summary>
        /// Create a new <see cref="m64"/> object from decimal-point notation (e.g ppm)
        /// </summary>
        /// <param name="decimalValue">e.g 172.3 ppm</param>
        /// <param name="decimalPlaces">e.g. in case of 172.3 ppm</param>
        public static m64 m64FromDecimal(decimal decimalValue, int decimalPlaces)
        {
            try
            {
                // Ahat amely itt meg kell adni a tizedesjegyek szamat
                // Mindig "jobboldalt" kell negativan adni
                int valueAsInt = (int) (decimalValue * (decimal) Math.Pow(10, decimalPlaces));

                return new m64(valueAsInt, -1 * decimalPlaces, false,
                    MEAS_STATUS_ENUM.MEAS_OK, (MEAS_TYPE_ENUM) 0xFF);
            }
            catch
            {
            }

            return new m64(true);
        }

        /// <summary>
        /// Create a 0-as "OK" <see cref="m64"/> object value type
        /// </summary>
        /// <param name="error">true creates the value with a calculation error status</param>
        public m64(bool error = false)
        {
            value = 0;
            resol = 0;
            alarm = false;
            if (error == false)
            {
                status = MEAS_STATUS_ENUM.MEAS_OK;
            }
            else
            {
                status = MEAS_STATUS_ENUM.MEAS_ERR_CALC;
            }

            type = MEAS_TYPE_ENUM.TYPE_DUMMY;
        }

        /// <summary>
        /// Create a <see cref="m64"/> object value type
        /// </summary>
        public m64(int value, int resol, bool alarm, MEAS_STATUS_ENUM status, MEAS_TYPE_ENUM type)
        {
            this.value = value;
            this.resol = resol;
            this.alarm = alarm;
            this.status = status;
            this.type = type;
        }

        /// <summary>
        /// Create a <see cref="m64"/> object value type
        /// </summary>
        /// <param name="m64Value">m64 RAW structura</param>
        public m64(DataStructs.M64RAW m64Value)
        {
            value = m64Value.value;
            if ((value & 0x10000000) != 0) //Ha -ve szam
                value |= unchecked((int) 0xE0000000);

            resol = (int) m64Value.flags & 31;

            if ((resol & 16) != 0) //Ha negativ szam
                resol |= unchecked((int) 0xFFFFFFE0);

            alarm = m64Value.Alarmed;
            status = (MEAS_STATUS_ENUM) ((m64Value.flags >> 18) & 0x3F);
            type = (MEAS_TYPE_ENUM) ((m64Value.flags >> 24) & 0xFF);
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="val">m64 objektum, ami lemasolodik</param>
        public m64(m64 val)
        {
            if (val != null)
            {
                DataStructs.M64RAW v = val.ToM64RAW();

                value = v.value;
                if ((value & 0x10000000) != 0) //Ha -ve szam
                    value |= unchecked((int) 0xE0000000);

                resol = (int) v.flags & 31;

                if ((resol & 16) != 0) //Ha negativ szam
                    resol |= unchecked((int) 0xFFFFFFE0);

                alarm = ((v.flags >> 5) & 1) == 1;
                status = (MEAS_STATUS_ENUM) ((v.flags >> 18) & 0x3F);
                type = (MEAS_TYPE_ENUM) ((v.flags >> 24) & 0xFF);
            }
        }

        /// <summary>
        /// Create a <see cref="m64"/> object value type
        /// </summary>
        /// <param name="rawData">Raw byte array of a m64</param>
        public m64(byte[] rawData)
        {
            DataStructs.M64RAW v = FromRawByte<DataStructs.M64RAW>(rawData);

            value = v.value;
            if ((value & 0x10000000) != 0) //Ha -ve szam
                value |= unchecked((int) 0xE0000000);

            resol = (int) v.flags & 31;

            if ((resol & 16) != 0) //Ha negativ szam
                resol |= unchecked((int) 0xFFFFFFE0);

            alarm = ((v.flags >> 5) & 1) == 1;
            status = (MEAS_STATUS_ENUM) ((v.flags >> 18) & 0x3F);
            type = (MEAS_TYPE_ENUM) ((v.flags >> 24) & 0xFF);
        }


        public m64(decimal dValue, m64 reference) : this(reference)
        {
            SetDecimal(dValue);
        }

        #endregion

        #region Properties

        public MEAS_STATUS_ENUM Status
        {
            get => status;
            set => status = value;
        }

        public int Value
        {
            get => value;
            set => this.value = value;
        }

        public int Resol
        {
            get => resol;
            set => resol = value;
        }


        public MEAS_TYPE_ENUM Type
        {
            get => type;
            set => type = value;
        }

        /// <summary>
        /// A measurements alarm state.
        /// This can be alarmed even when the Value is still valid.
        /// </summary>
        public bool Alarm
        {
            get
            {
                if ((int) Status == 0x3F)
                    return false;

                //Ha ures szenzor van, akkor mindig False
                if (Type == MEAS_TYPE_ENUM.TYPE_DUMMY)
                    return false;

                return alarm;
            }

            set => alarm = value;
        }


        #endregion

        #region Member

        /// <summary>
        /// Convert internal value to a Decimal
        /// The "Alarm" and "Status" values are ignored.
        /// Przyklad: value  = 105, resol = -2  =>  w decimal = 1.05
        /// </summary>
        public decimal ToDecimal()
        {
            return value * (decimal) Math.Pow(10, resol);
        }


        /// <summary>
        /// Convert to a Decimal value with the passed resolution
        /// The "Alarm" and "Status" values are ignored.
        /// Przyklad: value  = 105, res = -2  =>  w decimal = 1.05
        /// </summary>
        public decimal ToDecimal(int res)
        {
            return value * (decimal) Math.Pow(10, res);
        }

        public void SetDecimal(decimal dec)
        {
            switch (Status)
            {
                case MEAS_STATUS_ENUM.MEAS_OK:
                    break;
                default:
                    Value = 0;
                    return;
            }

            if (dec > int.MaxValue)
            {
                Status = MEAS_STATUS_ENUM.MEAS_ERR_CALC;
                Value = 0;
                return;
            }

            try
            {
                dec = round(dec, -resol);
                Value = (int) Math.Round(dec * (decimal) Math.Pow(10, -resol), 0);
            }
            catch (Exception)
            {
                Value = 0;
            }
        }

        public override string ToString()
        {
            string _tmpText = "";
            switch (Status)
            {
                case MEAS_STATUS_ENUM.MEAS_OK:
                    if (ToDecimal() >= -10000)
                    {
                        _tmpText = MITEVEX.Lang.NumUtils.Stored(ToDecimal(), -1 * resol,
                            MITEVEX.Lang.Core.LanguageManager.Instance.Culture.Name);
                    }
                    else
                    {
                        _tmpText = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("_0029");
                    }

                    break;
                case MEAS_STATUS_ENUM.MEAS_ERR_CALC:
                    _tmpText = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("_0029");
                    break;
                case MEAS_STATUS_ENUM.MEAS_ERR_SENS:
                    _tmpText = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("ERRSTD_012");
                    break;
                case MEAS_STATUS_ENUM.MEAS_LIM_INF:
                    _tmpText = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("_0017");
                    break;
                case MEAS_STATUS_ENUM.MEAS_LIM_SUP:
                    _tmpText = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("_3102");
                    break;
                case MEAS_STATUS_ENUM.MEAS_ABSENT:
                    _tmpText = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("_0029");
                    break;
                case MEAS_STATUS_ENUM.MEAS_AZ_RUN:
                    _tmpText = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("S_AS_W08_1");
                    break;
                case MEAS_STATUS_ENUM.MEAS_AZ_ERR:
                    _tmpText = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("S_AS_W08_2");
                    break;
                case MEAS_STATUS_ENUM.MEAS_NO_MEAS:
                    _tmpText = MITEVEX.Lang.Core.LanguageManager.Instance[1007, false];
                    break;
            }

            return _tmpText;
        }


        public DataStructs.M64RAW ToM64RAW()
        {
            DataStructs.M64RAW m64 = new DataStructs.M64RAW();
            m64.value = value;

            m64.flags = 0;
            m64.flags |= (uint) (resol & 31);
            m64.flags |= ((uint) (alarm ? 1 : 0) & 1) << 5;
            m64.flags |= (((uint) status) & 0x3F) << 18;
            m64.flags |= (((byte) type) & 0xFFu) << 24;

            return m64;
        }

        /// <summary>
        /// Lekerdezi a status erteket
        /// </summary>
        /// <param name="m64Value"></param>
        public static MEAS_STATUS_ENUM GetM64RAWStatus(DataStructs.M64RAW m64Value)
        {
            return (MEAS_STATUS_ENUM) ((m64Value.flags >> 18) & 0x3F);
        }

        /// <summary>
        /// Settin the status of a m64 structure
        /// </summary>
        /// <param name="newStatus"></param>
        public static DataStructs.M64RAW SetM64RAWStatus(DataStructs.M64RAW m64Value, MEAS_STATUS_ENUM newStatus)
        {
            m64Value.flags = (m64Value.flags & ~(0x3Fu << 18)) | ((((uint) newStatus) & 0x3F) << 18);
            return m64Value;
        }

        /// <summary>
        /// Lekerdezi a type erteket
        /// </summary>
        /// <param name="m64Value"></param>
        public static MEAS_TYPE_ENUM GetM64RAWType(DataStructs.M64RAW m64Value)
        {
            return (MEAS_TYPE_ENUM) ((m64Value.flags >> 24) & 0xFF);
        }

        private decimal round(decimal value, int digits)
        {
            value = value * Convert.ToDecimal(Math.Pow(10, digits + 1));

            int roundingDigit = Convert.ToInt32(decimal.Floor(value) - decimal.Floor(value / 10) * 10);
            value = decimal.Floor(value / 10);

            if (roundingDigit >= 5)
                value = value + decimal.One;

            value = value / Convert.ToDecimal(Math.Pow(10, digits));
            return value;
        }

        #endregion
    }
}
