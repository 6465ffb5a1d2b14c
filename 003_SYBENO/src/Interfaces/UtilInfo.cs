/*
 * Reports fixed platform facts for the WPF build and derives version strings from the executing
 * assembly.
 */
using EVVARIO.Interfaces;
using MITEVEX.Utility.Core;
using System;
using System.Reflection;

namespace SYBENO.Interfaces
{
    public class UtilInfo : IUtilInfo
    {
        public Int32 NavigationBarHeight {
            get
            {
                return 0;
            }
        }

        public e_RuntimePlatform RuntimePlatform {
            get
            {
                return e_RuntimePlatform.WPF;
            }
        }

        public String RuntimePlatformVersion {
            get
            {
                return "10.0";
            }
        }

        public String GetBuildNumber()
        {
			Version version = Assembly.GetExecutingAssembly().GetName().Version;
			return version.Major + "." + version.Minor + "." + version.Build;
		}

		public String GetVersionNumber()
		{
            return GetBuildNumber();
		}

        public Boolean Windows7TLSBug {
            get
            {
                // Each read logs the OS version and returns true when its major number is below
                // 10.
                Logger.I("GetVersionNumber Windows7TLSBug " + System.Environment.OSVersion.Version?.ToString(), "JK");
                return System.Environment.OSVersion.Version.Major < 10;
            }
        }
    }
}
