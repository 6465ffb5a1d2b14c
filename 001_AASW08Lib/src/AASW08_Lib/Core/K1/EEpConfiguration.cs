/*
 * Wraps a configuration struct that is parsed from raw bytes and turned back into bytes on demand.
 */
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;

namespace AASW08_Lib.Core.K1
{
    public class EEpConfiguration : VComBindable
    {
        private K1DataStructs.EEPCONFIGURATION _Instance;

        public K1DataStructs.EEPCONFIGURATION Instance { get => _Instance; set => _Instance = value; }

        /// <summary>
        /// The copy is built by serializing the struct and parsing those bytes into a new instance.
        /// </summary>
        public EEpConfiguration Copy()
        {
            return new EEpConfiguration(ToRawByte<K1DataStructs.EEPCONFIGURATION>(_Instance));
        }

        public EEpConfiguration(byte[] rawData)
        {
            _Instance = FromRawByte<K1DataStructs.EEPCONFIGURATION>(rawData);
        }

        public byte[] ToRawByte()
        {
            return ToRawByte<K1DataStructs.EEPCONFIGURATION>(_Instance);
        }

    }
}
