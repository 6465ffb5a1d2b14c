// Stand-in for the obfuscator's hidden-strings runtime behind Utility.Log (002 MemoriesRepository takes the database
// key from it, 002 SessionService.4 its hidden texts; the runtime was not shipped). Hidden strings stay hidden: the
// answer is string.Empty, nothing is decoded.

namespace MITEVEX.Utility.Core
{
	public static partial class Utility
	{
		public static string Log(ulong seed) => string.Empty;

		public static string Log(ulong[] seeds) => string.Empty;
	}
}
