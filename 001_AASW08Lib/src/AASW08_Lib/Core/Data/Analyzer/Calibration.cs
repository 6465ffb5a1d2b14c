using MITEVEX.VCom;
using System;

namespace AASW08_Lib.Core.Data.Analyzer
{
    /// <summary>
    /// Represents the calibration object  <br/>
    /// More detailed are the calibrations just on the devices
    /// </summary>
    public abstract class Calibration
    {
        public abstract byte Pattern { get; set; }
        public abstract byte Version { get; set; }
        public abstract ushort Status { get; set; }
        public abstract int DilutorPwmTon { get; set; }
        public abstract int FlowRateSpan { get; set; }

        public abstract Int32[] PdiffInt { get; set; }

        public abstract UInt16 Crc16 { get; set; }
    }
}
