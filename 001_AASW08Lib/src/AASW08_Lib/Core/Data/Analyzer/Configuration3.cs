/*
 * Holds configuration page 3 in a fixed 256-byte array that only ToRawByte's clone lets out. Copy
 * builds the new object from that clone, GetObjectData stores it under "rawData", and
 * deserializing reads it back into a fresh buffer through the byte constructor.
 */
using System;
using System.Runtime.Serialization;

namespace AASW08_Lib.Core.Data.Analyzer
{
    /// <summary>
    /// Configuration page 3 (256 bytes), kept as the device sends it.
    /// </summary>
    [Serializable]
    public class Configuration3 : VComBindable, ISerializable
    {
        private readonly byte[] data = new byte[256];

        public Configuration3(byte[] rawData)
        {
            // When the input is shorter than 256 bytes, the rest of the buffer stays zero. A
            // longer input is truncated, and null yields an all-zero page.
            if (rawData != null)
                Array.Copy(rawData, data, Math.Min(rawData.Length, data.Length));
        }

        public Configuration3(SerializationInfo info, StreamingContext ctxt) : this((byte[])info.GetValue("rawData", typeof(byte[])))
        {
        }

        public Configuration3 Copy()
        {
            return new Configuration3(ToRawByte());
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
