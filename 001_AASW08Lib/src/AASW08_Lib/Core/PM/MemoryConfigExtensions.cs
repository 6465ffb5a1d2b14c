using MITEVEX.Utility.Core;

namespace AASW08_Lib.Core.PM
{
    public static class MemoryConfigExtensions
    {
        /// <summary>
        /// Builds instrument memory configs from raw bytes. InitFrom fills a 1024-byte buffer with
        /// one byte value, parses it, then stamps version 1 and the initialized marker.
        /// </summary>
        public static DataStructs.MEMORY_INSTRUMENT_CONFIG FromRawByte(byte[] raw)
        {
            return Utility.FromRawByte<DataStructs.MEMORY_INSTRUMENT_CONFIG>(raw);
        }

        public static DataStructs.MEMORY_INSTRUMENT_CONFIG InitFrom(byte ee)
        {
            byte[] raw = new byte[1024];
            for (int i = 0; i < raw.Length; i++)
            {
                raw[i] = ee;
            }

            DataStructs.MEMORY_INSTRUMENT_CONFIG result = FromRawByte(raw);
            // These two fields are the only ones set explicitly. Every other field keeps the fill
            // byte's pattern.
            result.version = 1;
            result.initialized = 0x5A;
            return result;
        }
    }
}
