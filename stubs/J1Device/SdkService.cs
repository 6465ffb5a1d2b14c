// Stand-in for a J1 analyzer: the Sdk service rpcs that the program calls, answered from J1State.
using System.Threading.Tasks;
using Grpc.Core;
using mitevex.j1grpc;

namespace J1Device
{
	internal class SdkService : Sdk.SdkBase
	{
		private readonly J1State _state;

		public SdkService(J1State state)
		{
			_state = state;
		}

		public override Task<SdkPingState> SdkPingGet(SdkPingRequest request, ServerCallContext context)
		{
			return Task.FromResult(new SdkPingState { BatteryPercentage = _state.Battery, BatteryCharging = _state.Charging });
		}
	}
}
