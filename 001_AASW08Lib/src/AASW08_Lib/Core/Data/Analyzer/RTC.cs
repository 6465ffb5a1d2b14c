/*
 * Decodes a raw byte buffer into a DATE struct once, in the constructor, through FromRawByte. It
 * then exposes that struct's second, minute, hour, day, month and year fields as read-only byte
 * properties.
 */
using System;


using static AASW08_Lib.Core.Data.Analyzer.DataStructs;

namespace AASW08_Lib.Core.Data.Analyzer
{
    public class RTC : VComBindable
    {
        #region Field(s)
        private DataStructs.DATE m_Date;
        #endregion

        #region Property(ies)
        public Byte Sec { get { return m_Date.sec; } }
        public Byte Min { get { return m_Date.min; } }
        public Byte Hrs { get { return m_Date.hrs; } }
        public Byte Day { get { return m_Date.day; } }
        public Byte Month { get { return m_Date.mth; } }
        public Byte Year { get { return m_Date.yer; } }
        #endregion

        #region core method(s)
        public RTC(byte[] rawData) : base()
        {
            m_Date = this.FromRawByte<DataStructs.DATE>(rawData);
        }
        #endregion
    }
}
