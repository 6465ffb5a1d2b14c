using System.Runtime.InteropServices;

namespace AASW08_Lib.Core.Data.Analyzer
{
    public partial class DataStructs
    {
        /// <summary>
        /// Linearisation of one sensor as the analyzer keeps it (129 bytes): enable flag and 32 x, y points.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SENSOR_CORRECTION
        {
            public byte enableCorrection;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public CORRECTION_TYPE[] correctionCoordinates;
        }
    }
}
