/*
 * An exception that records three flags and appends their codes to its message.
 */
using System;

namespace NovoUpdater.Utils.Exceptions
{
    public class DataLostException : System.Exception
    {
        public bool ExtEE { get; set; }
        public bool IntEE { get; set; }
        public bool CS { get; set; }

        public override string Message
        {
            get
            {
                // The codes are joined in a fixed order with no separators; msg "Lost" with extEE
                // and cs set gives "LostEXTCS".
                return base.Message + (ExtEE ? "EXT" : "") + (IntEE ? "INT" : "") + (CS ? "CS" : "");
            }
        }
        public DataLostException(string msg, bool extEE, bool intEE, bool cs) : base(msg)
        {
            ExtEE = extEE;
            IntEE = intEE;
            CS = cs;
        }
    }
}
