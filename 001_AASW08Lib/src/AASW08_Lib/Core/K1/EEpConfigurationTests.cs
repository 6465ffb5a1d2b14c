/*
 * Tries out marshalling fixed-layout structs to and from bytes with the generic ToRawByte and
 * FromRawByte helpers. Tester<T> parses an all-zero buffer as T and logs the result or the
 * exception. The constructor serializes a BUGAFLOAT, reads the same bytes back as a BUGARRAY, then
 * serializes a default CFG_ANALYSIS. The nested structs come in pairs whose layouts differ in
 * whether a field is a scalar or an embedded array. Exceptions are logged with the TEST tag rather
 * than rethrown.
 */
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using MITEVEX.Utility.Core;
using System;
using System.Runtime.InteropServices;
using static AASW08_Lib.Core.K1.K1DataStructs;

namespace AASW08_Lib.Core.K1
{
    public class EEpConfigurationTests : VComBindable
    {
        private K1DataStructs.EEPCONFIGURATION d;
        public K1DataStructs.EEPCONFIGURATION Instance { get 
                => d; set => d = value; }

        /// <summary>
        /// Returns an EEpConfiguration, not this type, built from the bytes of d.
        /// </summary>
        public EEpConfiguration Copy()
        {
            return new EEpConfiguration(ToRawByte<K1DataStructs.EEPCONFIGURATION>(d));
        }

        /// <summary>
        /// A new byte array is all zeros, so T is parsed from zeroed memory; the unmanaged block is
        /// freed in finally whether or not parsing succeeds.
        /// </summary>
        public void Tester<T>()
        {
            //~~~ limitando l'uso alle strutture di dimensione fissa
            int structSize = Marshal.SizeOf<T>(); 

            byte[] bytearray = new byte[structSize];
            IntPtr unmanagedPointer = Marshal.AllocHGlobal(structSize);
            try
            {
                //marshal the byte array into the pointer's memory
                Marshal.Copy(bytearray, 0, unmanagedPointer, structSize);
                Logger.E("going to parse using struct " + structSize + " for type "+typeof(T));
                T st = Marshal.PtrToStructure<T>(unmanagedPointer);

                Logger.E("parsed " + st);
            }
            catch (Exception e) { 
                Logger.E("pftt",e);
            }
            finally
            {
                Logger.E("pftendo");
                Marshal.FreeHGlobal(unmanagedPointer);
            }
        }

        /// <summary>
        /// With Pack = 1 there is no padding: 1 + 16×4 + 10×4 = 105 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct BUGARRAY
        {
            public byte rSet;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] 
            public float[] refO2;

            public float ratio;
            public float ratio1; 
            public float ratio2; 
            public float ratio3; 
            public float ratio4; 
            public float ratio5; 
            public float ratio6; 
            public float ratio7; 
            public float ratio8; 
            public float ratio9;

            public BUGARRAY(byte i) {
                rSet = i;
                refO2 = new float[] { 1.2f, 2.3f, 3.4f, 4.0f, 5, 6, 7, 8, 9.0f, 0, 1, 2, 3, 4, 5, 6 };
                ratio = 2;
                ratio1 = 2;
                ratio2 = 2;
                ratio3 = 2;
                ratio4 = 2;
                ratio5 = 2;
                ratio6 = 2;
                ratio7 = 2;
                ratio8 = 2;
                ratio9 = 33.34567f;
            }

        }

        /// <summary>
        /// With Pack = 1 this is 1 + 16×4 + 9×4 + 16×4 = 165 bytes; its first 101 bytes match
        /// BUGARRAY field for field, and ratio9 is a 16-float array instead of a single float.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct BUGAFLOAT
        {
            public byte rSet;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
                public float[] refO2;

            public float ratio;
            public float ratio1;
            public float ratio2;
            public float ratio3;
            public float ratio4;
            public float ratio5;
            public float ratio6;
            public float ratio7;
            public float ratio8;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
                public float[] ratio9;


            public BUGAFLOAT(byte i)
            {
                rSet = i;
                refO2 = new float[] { 1.2f, 2.3f, 3.4f, 4.0f, 5, 6, 7, 8, 9.0f, 0, 1, 2, 3, 4, 5, 6 };
                ratio = 2;
                ratio1 = 2;
                ratio2 = 2;
                ratio3 = 2;
                ratio4 = 2;
                ratio5 = 2;
                ratio6 = 2;
                ratio7 = 2;
                ratio8 = 2;
                // ratio9 is given one element while its layout declares 16.
                ratio9 = new float[] { 33.34567f };
            }
        }

        /// <summary>
        /// Packed size is 1 + 8 + 2 + 4 + 4 + 3 + 4 = 26 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct RECORD
        {
            public Byte tag_id;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
                public float[] refO2;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
                public byte[] free_0;

            public int number_prev;
            public int number_next;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
                public byte[] free_1;
            public int reserved;
        };

        /// <summary>
        /// Same 26 bytes and offsets as RECORD, but number_prev and number_next are one-element
        /// float arrays instead of ints.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct REFORD
        {
            public Byte tag_id;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
                public float[] refO2;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
                public byte[] free_0;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
                public float[] number_prev;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
                public float[] number_next;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
                public byte[] free_1;
            public int reserved;
        };

        public EEpConfigurationTests(byte[] rawData)
        {
            try
            {
                BUGAFLOAT printFloat = new BUGAFLOAT(4);
                byte[] hz = ToRawByte<BUGAFLOAT>(printFloat);
                string s11 = Utility.Stringify(ToRawByte<BUGAFLOAT>(printFloat));
                Logger.E("pprint: " + s11, null, "TEST");

                // BUGARRAY reads the same buffer: up to ratio8 the offsets line up, and its ratio9
                // takes the first four bytes of BUGAFLOAT's ratio9 array.
                BUGARRAY printArray = FromRawByte<BUGARRAY>(hz);

                CFG_ANALYSIS a = new CFG_ANALYSIS();
                // Only the serialization of a default CFG_ANALYSIS is exercised here.
                var s119 = Utility.Stringify(ToRawByte<CFG_ANALYSIS>(a));
            }
            catch (Exception ee) {
                Logger.E("ptfff" + ee, null, "TEST");
            }
        }
    }
}
