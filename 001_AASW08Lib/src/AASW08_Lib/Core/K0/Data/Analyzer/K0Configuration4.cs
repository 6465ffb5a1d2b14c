/*
 * K0 page 4 adds no fields of its own. Both constructors and every setting come from
 * KxConfiguration4, and Copy rebuilds a K0Configuration4 from this object's raw bytes.
 */
using System;
using System.Runtime.Serialization;
using AASW08_Lib.Core.Data.Analyzer;

namespace AASW08_Lib.Core.K0.Data.Analyzer
{
    /// <summary>
    /// K0 configuration page 4 (user settings).
    /// </summary>
    [Serializable]
    public class K0Configuration4 : KxConfiguration4
    {
        public K0Configuration4(byte[] rawData) : base(rawData)
        {
        }

        public K0Configuration4(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
        {
        }

        public override Configuration4 Copy()
        {
            return new K0Configuration4(ToRawByte());
        }
    }
}
