using System;
using System.Runtime.InteropServices;
using AASW08_Lib.Core.Data.Analyzer;

namespace AASW08_Lib.Core.K2.Data.Analyzer
{
    public class K2DataStructs
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CALCULATION
        {
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CONFIGURATION_0
        {
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CONFIGURATION_2
        {
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CONFIGURATION_4
        {
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CONFIGURATION_5
        {
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CONFIGURATION_6
        {
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct RECORD
        {
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SAMPLE
        {
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ANALYSIS
        {
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DATA_OUTPUT
        {
        }

    }
}
