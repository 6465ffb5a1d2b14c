/*
 * Holds a sensor calibration record in a fixed-layout struct and converts it between raw bytes,
 * the struct fields behind the properties, and a short text label. The label constructor rebuilds
 * the 42-byte image from the label, recomputes the CRC with FLEX_ID_PSW and throws if it differs
 * from the CRC the label carried; GetEncodedLabel runs the other way. After any field change,
 * UpdateCRC must run, as MarkForRemoval does, or the stored CRC no longer matches the bytes.
 */
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using AASW08_Lib.Core.J1;

namespace AASW08_Lib.Core.K1
{
    public class EEpCalSenCalib : VComBindable
    {
        /// <summary>
        /// Every property reads or writes this struct directly, so ToRawByte reflects the latest
        /// property values.
        /// </summary>
        private K1DataStructs.EEPCALSENCALIB d;

        public uint SerialNumber
        {
            get => d.sn;
            set => d.sn = value;
        }

        public float ParA { get => d.parA; set => d.parA = value; }
        public float ParB { get => d.parB; set => d.parB = value; }
        public float ParC { get => d.parC; set => d.parC = value; }
        public float ParD { get => d.parD; set => d.parD = value; }
        public SensorCode Code { get => d.code; set => d.code = value; }
        public SensorModel Model { get => d.model; set => d.model = value; }
        public byte Status { get => d.status; set => d.status = value; }
        public byte Version { get => d.version; set => d.version = value; }
        public byte Initialized { get => d.initialized; set => d.initialized = value; }
        public ushort CRC { get => d.crc; set => d.crc = value; }

        public EEpCalSenCalib()
        {
            //~~~ per evitare che vengano note in mifare file di default valori di calsen
            //    in pratica tutti 0: come riferimento parto tutte cose NA = FF FF FF FF FF.
            var hz = new byte[Marshal.SizeOf(typeof(K1DataStructs.EEPCALSENCALIB))];
            for (int i = 0; i < hz.Length; i++)
                hz[i] = (byte)0xff;

            FromRawByte(hz);

            d.version = K1Constants.EEPCALSENCALIB_VERSION;
            d.initialized = K1Constants.PATTERN;
        }

        public EEpCalSenCalib(byte[] rawData)
        {
            FromRawByte(rawData);
        }

        public EEpCalSenCalib(string tag)
        {
            // The first 8 characters are the serial number, converted by
            // TracciabilitàPatchToDecimal; the rest is the encoded payload. A tag shorter than 8
            // characters makes Substring throw.
            uint sn = DataStructsFunctions.TracciabilitàPatchToDecimal(tag.Substring(0, 8));
            tag = tag.Substring(8);

            string binStr = "";
            // Each character becomes the 5-bit binary form of its index in K1_LABEL_MAP, so 18
            // payload characters give 90 bits.
            foreach (var c in tag) 
                binStr += Convert.ToString(K1DataStructs.K1_LABEL_MAP.IndexOf(c), 2).PadLeft(5, '0');

            var hz = new byte[42]; 
            for (int i = 0; i < hz.Length; i++) 
                hz[i] = (byte)0xff;

            var bytes = new List<byte>();
            string str = "";
            for (int i = 0; i < binStr.Length; i++)
            {
                str += binStr[i];
                // Bits are cut into whole bytes and trailing bits that cannot fill a byte are
                // dropped: 90 bits give 11 bytes and 2 discarded bits.
                if (i > 0 && ((i + 1) % 8 == 0))
                {
                    byte b = Convert.ToByte(str, 2);
                    bytes.Add(b);
                    str = "";
                }
            }

            //~~~ il primo è il leader 26
            bytes.RemoveAt(0);

            // Header bytes are taken in label order and placed at their struct offsets; of 11
            // decoded bytes, the leader and six header bytes leave exactly the four copied below.
            // With fewer bytes, bytes[0] throws.
            hz[40] = bytes[0];  // TAG ID
            bytes.RemoveAt(0);
            hz[41] = bytes[0];  // CODE
            bytes.RemoveAt(0);
            hz[20] = bytes[0];  // MODEL
            bytes.RemoveAt(0);
            hz[21] = bytes[0];  // SPARE
            bytes.RemoveAt(0);
            hz[22] = bytes[0];  // STATUS
            bytes.RemoveAt(0);
            hz[23] = bytes[0];  // VERSION
            bytes.RemoveAt(0);

            int j = 4;

            // Only offsets 4 to 7 come from the payload, so offsets 8 to 19 keep 0xFF.
            for (int i = 0; i < 4; i++, j++)
                hz[j] = bytes[i];

            byte[] snEndianHz = BitConverter.GetBytes(sn);
            hz[0] = snEndianHz[0];          //~~~ sn 
            hz[1] = snEndianHz[1];          
            hz[2] = snEndianHz[2];          
            hz[3] = snEndianHz[3];          
            hz[24] = K1Constants.PATTERN;   //~~~ initialized

            Logger.DS("DECODED", hz);
            FromRawByte(hz);

            // This value is the CRC parsed from the label bytes; recomputing it over the rebuilt
            // image and comparing checks the whole decode.
            var preUpdatedCRC = CRC;   //~~~ è il crc contenuto nel tag
            UpdateCRC(CommunicationUtils.FLEX_ID_PSW);    //~~~ ecco dichiarata la crc, ora dobbiamo aggiornare le due crc
            Logger.DS("REJIGGED: " + preUpdatedCRC + " - " + CRC, ToRawByte());
            if (preUpdatedCRC != CRC)
                throw new Exception("PARSING FAIL: CRC expected (from tag) " + preUpdatedCRC + ", actual (computed) " + CRC + ": " + Utility.Stringify(ToRawByte()));
        }

        private void FromRawByte(byte[] hz)
        {
            d = FromRawByte<K1DataStructs.EEPCALSENCALIB>(hz);
        }

        public byte[] ToRawByte()
        {
            return ToRawByte<K1DataStructs.EEPCALSENCALIB>(d);
        }

        public void UpdateCRC(string pwd)
        {
            // The CRC covers every marshalled byte except the last two; pwd is passed on to
            // CalcCRC.
            byte[] rawDataMinusCRC = new byte[Marshal.SizeOf(d) - 2];
            Array.Copy(ToRawByte(), 0, rawDataMinusCRC, 0, rawDataMinusCRC.Length);

            d.crc = CommunicationUtils.CalcCRC(rawDataMinusCRC, pwd);
        }

        public string GetEncodedLabel()
        {
            var sn = DataStructsFunctions.TracciabilitàPatchToString8(SerialNumber).PadLeft(8, '0').ToUpperInvariant(); 

            string binStr = "";
            byte[] hz = ToRawByte();
            Logger.DS("xkxkx", hz);
            if (hz.Length != 42) 
                throw new Exception("Custom struct (array) size " + hz.Length + " of of!! expecting " + 42);

            // The list starts with 26, then the six header bytes and offsets 4 to 19: 23 bytes, or
            // 184 bits.
            List<byte> bytes = new List<byte> { 26 };
            bytes.Add(hz[40]); // TAG ID
            bytes.Add(hz[41]); // CODE
            bytes.Add(hz[20]); // MODEL
            bytes.Add(hz[21]); // SPARE
            bytes.Add(hz[22]); // STATUS
            bytes.Add(hz[23]); // VERSION
            for (int i = 4; i < 20; i++)
                bytes.Add(hz[i]);

            for (int i = 0; i < bytes.Count; i++)
            {
                binStr += Convert.ToString(bytes[i], 2).PadLeft(8, '0');
            }

            //~~~ ecco è solo il codice, va associato col SN
            string label = "";
            string str = "";
            for (int i = 0; i < binStr.Length; i++)
            {
                str += binStr[i];
                // Bits are cut into 5-bit groups, and the final partial group is flushed at the
                // last bit and padded with '1': 184 bits give 36 full groups plus one 4-bit group,
                // 37 characters.
                if (i > 0 && ((i + 1) % 5 == 0 || i == binStr.Length - 1))
                {
                    if (str.Length != 5) 
                        str = str.PadRight(5, '1');

                    byte c = Convert.ToByte(str, 2);
                    label += K1DataStructs.K1_LABEL_MAP[c];
                    str = "";
                }
            }
            // 8 serial characters plus 37 label characters are cut to 26, keeping 18 label
            // characters. These carry the first 11 bytes, which is what the label constructor
            // reads back: the leader, the header and offsets 4 to 7.
            return (sn + label).Remove(26);
        }


        public override string ToString()
        {
            return "SN: " + SerialNumber + ", Code: " + Code + ", Model: " + Model + ", Status: " + Status.ToString("X") + ", CRC: " + CRC.ToString("X");
        }
        public override bool Equals(object obj)
        {
            if (obj is null || GetType() != obj.GetType())
            {
                return false;
            }

            return d.Equals(((EEpCalSenCalib)obj).d);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Decodes only the first payload byte, the same way the label constructor does, which is
        /// 26 for a label from GetEncodedLabel. Returns 0 if fewer than 8 bits are present or
        /// anything throws, such as a tag shorter than 8 characters.
        /// </summary>
        public static int PreparseLength(string tag)
        {
            try
            {
                tag = tag.Substring(8);

                string binStr = "";
                foreach (var c in tag)
                    binStr += Convert.ToString(K1DataStructs.K1_LABEL_MAP.IndexOf(c), 2).PadLeft(5, '0');

                var bytes = new List<byte>();
                string str = "";
                for (int i = 0; i < binStr.Length; i++)
                {
                    str += binStr[i];
                    if (i > 0 && ((i + 1) % 8 == 0))
                        return Convert.ToByte(str, 2);
                }
            }
            catch { }

            return 0;
        }

        /// <summary>
        /// Changing Code invalidates the CRC, so it is recomputed with the password the label
        /// constructor checks against.
        /// </summary>
        public void MarkForRemoval()
        {
            Code = SensorCode.CODE_INVALID;
            UpdateCRC(CommunicationUtils.FLEX_ID_PSW);
        }
    }

}
