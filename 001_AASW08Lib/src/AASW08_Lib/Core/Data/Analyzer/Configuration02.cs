using System;
using System.Runtime.Serialization;

namespace AASW08_Lib.Core.Data.Analyzer
{
    /// <summary>
    /// Configuration pages 0 (manufacturer) and 2 (dealer): same fields, one page each.
    /// </summary>
    [Serializable]
    public abstract partial class Configuration02 : VComBindable, ISerializable
    {
        public abstract byte Pattern { get; set; }
        public abstract DataStructs.CONFIGURATION_TYPE Type { get; set; }
        public abstract string PasswordCalibStandard { get; set; }
        public abstract string PasswordCalibGas { get; set; }
        public abstract uint Sernum { get; }
        public abstract void SerNumSet(uint value);
        public abstract string Model { get; set; }

        /// <summary>
        /// Gas slots fitted, one bit each.
        /// </summary>
        public abstract ushort GasPosition { get; set; }
        public abstract byte Standard { get; set; }
        public abstract byte Dilutor { get; set; }
        public abstract byte EvalvFlue { get; set; }
        public abstract byte EvalvPress { get; set; }
        public abstract byte Bluetooth { get; set; }
        public abstract byte PlowInt { get; set; }
        public abstract byte PlowExt { get; set; }
        public abstract byte Iion { get; set; }

        /// <summary>
        /// National standard of the analyses (ANALYSIS_AVAIL_ENUM).
        /// </summary>
        public abstract byte StdType { get; set; }
        public abstract byte Pitot { get; set; }

        /// <summary>
        /// National analyses the device offers, from StdType.
        /// </summary>
        public ANALYSIS_AVAIL_ENUM Analysis { get => (ANALYSIS_AVAIL_ENUM)StdType; set => StdType = (byte)value; }

        public abstract byte[] ToRawByte();
        public abstract Configuration02 Copy();

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("rawData", ToRawByte());
        }
    }
}
