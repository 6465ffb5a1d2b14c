/*
 * Keeps configuration page 1 in a private 256-byte buffer that only ever leaves the object as a
 * fresh clone from ToRawByte, so callers cannot change the stored bytes. Copy and GetObjectData
 * both use that clone, and the serialization constructor passes the "rawData" bytes back through
 * the byte constructor.
 */
using System;
using System.Runtime.Serialization;

namespace AASW08_Lib.Core.Data.Analyzer
{
    /// <summary>
    /// Configuration page 1 (256 bytes), kept as the device sends it.
    /// </summary>
    [Serializable]
    public class Configuration1 : VComBindable, ISerializable
    {
        private readonly byte[] data = new byte[256];

        public Configuration1(byte[] rawData)
        {
            // A null input leaves all 256 bytes zero. Ten input bytes fill offsets 0 to 9 and
            // leave the rest zero. An input of 300 bytes is cut to its first 256.
            if (rawData != null)
                Array.Copy(rawData, data, Math.Min(rawData.Length, data.Length));
        }

        public Configuration1(SerializationInfo info, StreamingContext ctxt) : this((byte[])info.GetValue("rawData", typeof(byte[])))
        {
        }

        public Configuration1 Copy()
        {
            return new Configuration1(ToRawByte());
        }

        public byte[] ToRawByte()
        {
            return (byte[])data.Clone();
        }

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("rawData", ToRawByte());
        }
    }
}
