// Stand-in for a K0/K1/K2/K6 analyzer (reached by the program over a serial port, 015 VComSerial): the console start.
// socat -d -d pty,raw,echo=0,link=/tmp/analyzer pty,raw,echo=0,link=/tmp/program
// dotnet run --project stubs/AnalyzerDevice -- K2 /tmp/analyzer      (the program opens /tmp/program)
using System;
using System.Threading;
using AASW08_Lib.Core.Data.Analyzer;

namespace AnalyzerDevice
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length != 2 || !Enum.TryParse(args[0], true, out e_AnalyzerType family)
				|| (family != e_AnalyzerType.K0 && family != e_AnalyzerType.K1 && family != e_AnalyzerType.K2 && family != e_AnalyzerType.K6))
			{
				Console.Error.WriteLine("Usage: AnalyzerDevice <K0|K1|K2|K6> <serial port or pty path>");
				return 2;
			}

			using var device = new SerialAnalyzer(family) { Log = Console.WriteLine };
			device.Start(args[1]);
			Console.WriteLine($"{family} analyzer stand-in on {args[1]}, Ctrl+C to stop");

			var stop = new ManualResetEventSlim();
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
			stop.Wait();
			return 0;
		}
	}
}
