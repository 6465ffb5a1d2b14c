/*
 * Writes each message to the console with a fixed prefix, a level tag and the calling member's
 * name, then passes the same message and caller to Logger at the matching level.
 */
using System;
using System.Runtime.CompilerServices;

namespace MITEVEX.Utility.Core.Maui
{
	public static class MauiLogger
    {

        /// <summary>
        /// When caller is omitted, CallerMemberName has the compiler fill in the invoking member's
        /// name.
        /// </summary>
        public static void D(string message, [CallerMemberName] string caller = "")
        {
            System.Console.WriteLine(" QUALEREX : QUALEREX/DEBUG : : " + caller + " : "+ message);
            Logger.D(message, caller);
        }

        public static void I(string message, [CallerMemberName] string caller = "")
        {
            System.Console.WriteLine(" QUALEREX : QUALEREX/INFO : : " + caller + " : " + message);
            Logger.I(message, caller);
        }

        public static void W(string message, [CallerMemberName] string caller = "")
        {
            System.Console.WriteLine(" QUALEREX : QUALEREX/WARNING : : " + caller + " : " + message);
            Logger.W(message, caller);
        }

        public static void E(string message, Exception ex = null, [CallerMemberName] string caller = "")
        {
            // With no exception, ex?.ToString() is null and adds nothing, so the line ends with a
            // bare separator.
            System.Console.WriteLine(" QUALEREX : QUALEREX/ERROR : : " + caller + " : " + message+" : "+ ex?.ToString());
            Logger.E(message, ex, caller);
        }

    }
}
