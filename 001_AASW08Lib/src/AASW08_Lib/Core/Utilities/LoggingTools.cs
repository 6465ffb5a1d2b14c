using MITEVEX.Utility.Core;

namespace AASW08_Lib.Core.Utilities
{
    public static class LoggingTools
    {
        /// <summary>
        /// Verbose trace of the steps of a long run (the H2 periodic test): kept out of the normal log levels.
        /// </summary>
        public static void SupressLogging(string message)
        {
            Logger.V(message);
        }
    }
}
