// Stand-in for a J1 analyzer: the Analyzer service rpcs that the program calls, answered from J1State.
using System;
using System.Linq;
using System.Threading.Tasks;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using mitevex.j1grpc;

namespace J1Device
{
	internal class AnalyzerService : Analyzer.AnalyzerBase
	{
		private static readonly TimeSpan HEADER_PERIOD = TimeSpan.FromSeconds(1);

		private readonly J1State _state;
		private readonly UpdateMode _updateMode;

		public AnalyzerService(J1State state, UpdateMode updateMode)
		{
			_state = state;
			_updateMode = updateMode;
		}

		/// <summary>
		/// The header (battery, charge, diluter...) streamed while the caller listens.
		/// </summary>
		public override async Task HeaderStateGet(Empty request, IServerStreamWriter<HeaderState> responseStream, ServerCallContext context)
		{
			var ct = context.CancellationToken;
			while (!ct.IsCancellationRequested)
			{
				await responseStream.WriteAsync(new HeaderState
				{
					Battery = _state.Battery,
					BatteryString = $"{_state.Battery}%",
					Charge = _state.Charging,
					Diluter = _state.Diluter,
				});
				try { await Task.Delay(HEADER_PERIOD, ct); }
				catch (OperationCanceledException) { break; }
			}
		}

		public override Task<InternalConfig> InternalConfigGet(Empty request, ServerCallContext context) => Task.FromResult(_state.Internal);

		public override Task<ExternalConfig> ExternalConfigGet(Empty request, ServerCallContext context) => Task.FromResult(_state.External);

		public override Task<CountriesSettings> CountriesSettingsGet(Empty request, ServerCallContext context) => Task.FromResult(_state.Countries);

		/// <summary>
		/// Model, serial number and the versions of firmware and configuration pages.
		/// </summary>
		public override Task<ModelDetails> InfoServiceModelGet(Empty request, ServerCallContext context)
		{
			ModelDetail Detail(TipoSystemInfo kind, string value) => new ModelDetail { Text = kind.ToString(), Value = value, TipoSystemInfo = (uint)kind };
			return Task.FromResult(new ModelDetails
			{
				List =
				{
					Detail(TipoSystemInfo.Model, _state.External.Model),
					Detail(TipoSystemInfo.Serial, _state.External.Serialnumber),
					Detail(TipoSystemInfo.FwVersion, _state.FirmwareVersion),
					Detail(TipoSystemInfo.CountryVersion, _state.Countries.Version.ToString()),
				}
			});
		}

		/// <summary>
		/// The measures of the analysis, streamed while the caller listens.
		/// </summary>
		public override async Task AnalysisDataGet(Empty request, IServerStreamWriter<AnalysisDataElements> responseStream, ServerCallContext context)
		{
			var ct = context.CancellationToken;
			while (!ct.IsCancellationRequested)
			{
				await responseStream.WriteAsync(_state.Measures());
				try { await Task.Delay(HEADER_PERIOD, ct); }
				catch (OperationCanceledException) { break; }
			}
		}

		/// <summary>
		/// The measures the J1 can show: those its analysis data carries.
		/// </summary>
		public override Task<AnalysisDataElements> AnalysisMeasureListGet(Empty request, ServerCallContext context) => Task.FromResult(_state.Measures());

		/// <summary>
		/// The J1's sensors, streamed while the caller listens.
		/// </summary>
		public override async Task DiagnosticSensorsGet(DiaSensorMode request, IServerStreamWriter<DiaSensorElements> responseStream, ServerCallContext context)
		{
			var ct = context.CancellationToken;
			while (!ct.IsCancellationRequested)
			{
				var list = new DiaSensorElements();
				lock (_state.Sensors)
					list.List.AddRange(_state.Sensors.Select(s => s.Clone()));
				await responseStream.WriteAsync(list);
				try { await Task.Delay(HEADER_PERIOD, ct); }
				catch (OperationCanceledException) { break; }
			}
		}

		/// <summary>
		/// The details of one sensor (by its id), streamed while the caller listens.
		/// </summary>
		public override async Task DiagnosticSensorIdDetailsGet(UInt32Value request, IServerStreamWriter<DiaSensorDetails> responseStream, ServerCallContext context)
		{
			var ct = context.CancellationToken;
			DiaSensorElement sensor;
			lock (_state.Sensors)
				sensor = _state.Sensors.FirstOrDefault(s => s.Id == request.Value) ?? throw new RpcException(new Status(StatusCode.NotFound, "sensor"));
			while (!ct.IsCancellationRequested)
			{
				await responseStream.WriteAsync(_state.SensorDetails(sensor));
				try { await Task.Delay(HEADER_PERIOD, ct); }
				catch (OperationCanceledException) { break; }
			}
		}

		public override Task<PumpGasState> PumpGasSet(PumpGasState request, ServerCallContext context)
		{
			_state.PumpOn = request.Enabled;
			return Task.FromResult(new PumpGasState { Enabled = _state.PumpOn });
		}

		public override async Task<Empty> RebootSet(RebootRequest request, ServerCallContext context)
		{
			_state.Reboot(request.Update, request.Timeout);
			if (request.Update)
				await _updateMode.EnterAsync();
			return new Empty();
		}
	}
}
