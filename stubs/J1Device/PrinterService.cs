// Stand-in for a J1 analyzer: the Printer service rpcs that the program calls, answered from J1State.
using System.Threading.Tasks;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using mitevex.j1grpc;

namespace J1Device
{
	internal class PrinterService : Printer.PrinterBase
	{
		private readonly J1State _state;

		public PrinterService(J1State state)
		{
			_state = state;
		}

		/// <summary>
		/// The measures the J1 prints: those of its configuration page.
		/// </summary>
		public override Task<AnalysisDataElements> PrintMeasureListGet(Empty request, ServerCallContext context)
			=> Task.FromResult(new AnalysisDataElements { List = { _state.External.PrintingList } });
	}
}
