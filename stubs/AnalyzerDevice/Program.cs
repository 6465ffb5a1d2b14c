// Stand-in for a K0/K1/K2/K6 analyzer (reached by the program over a serial port, 015 VComSerial): the console start.
// socat -d -d pty,raw,echo=0,link=/tmp/analyzer pty,raw,echo=0,link=/tmp/program
// dotnet run --project stubs/AnalyzerDevice -- K2 /tmp/analyzer      (the program opens /tmp/program)
// dotnet run --project stubs/AnalyzerDevice -- K2 /tmp/analyzer PRODUCT_FAMILY_ROOT_H20010      (an H2 leak tester)
using System;
using System.Threading;
using AASW08_Lib.Core.Data.Analyzer;

namespace AnalyzerDevice
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			PRODUCT_FAMILY_ENUM productFamily = PRODUCT_FAMILY_ENUM.ANALYZER;
			if (args.Length < 2 || args.Length > 3 || !Enum.TryParse(args[0], true, out e_AnalyzerType family)
				|| (family != e_AnalyzerType.K0 && family != e_AnalyzerType.K1 && family != e_AnalyzerType.K2 && family != e_AnalyzerType.K6)
				|| (args.Length == 3 && !Enum.TryParse(args[2], true, out productFamily)))
			{
				Console.Error.WriteLine("Usage: AnalyzerDevice <K0|K1|K2|K6> <serial port or pty path> [ANALYZER|PRODUCT_FAMILY_ROOT_H20010|PRODUCT_FAMILY_ROOT_H20020|PRODUCT_FAMILY_ROOT_H20021]");
				return 2;
			}

			using var device = new SerialAnalyzer(family, productFamily) { Log = Console.WriteLine };
			device.Start(args[1]);
			Console.WriteLine($"{family} analyzer stand-in on {args[1]}, Ctrl+C to stop");

			var stop = new ManualResetEventSlim();
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
			stop.Wait();
			return 0;
		}
	}
}
