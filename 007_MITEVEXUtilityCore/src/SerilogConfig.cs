/*
 * Lists the rolling intervals Logger.RollingInterval can take, Day by default.
 */
using Serilog;
using Serilog.Events;

namespace MITEVEX.Utility.Core
{
	public class SerilogConfig
	{
		public enum e_RollingInterval
		{
			Infinite,
			Year,
			Month,
			Day,
			Hour,
			Minute
		}
	}
}
