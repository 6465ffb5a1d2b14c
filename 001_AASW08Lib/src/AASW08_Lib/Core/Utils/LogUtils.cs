using System;
using MITEVEX.Utility.Core;

namespace AASW08_Lib.Core.Utils
{
    /// <summary>
    /// Log calls of the K2 H2 periodic steps.
    /// </summary>
    public static class LogUtils
    {
        public static void LogInfo(string message)
        {
            Logger.I(message);
        }

        public static void ReportError(Exception ex, string message)
        {
            Logger.E(message, ex);
        }
    }
}
