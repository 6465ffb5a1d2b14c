/*
 * Binds the K6 user-settings page to KxConfiguration4, which does the parsing and serialization;
 * this type adds only its constructors and a typed copy.
 */
using System;
using System.Runtime.Serialization;
using AASW08_Lib.Core.Data.Analyzer;

namespace AASW08_Lib.Core.K6.Data.Analyzer
{
    /// <summary>
    /// K6 configuration page 4 (user settings).
    /// </summary>
    [Serializable]
    public class K6Configuration4 : KxConfiguration4
    {
        public K6Configuration4(byte[] rawData) : base(rawData)
        {
        }

        public K6Configuration4(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
        {
        }

        public override Configuration4 Copy()
        {
            // The copy is rebuilt from this page's raw bytes.
            return new K6Configuration4(ToRawByte());
        }
    }
}
