// Stand-in for a J1 analyzer: the device state that the stand-in's rpcs read and change.
namespace J1Device
{
	public class J1State
	{
		private readonly object _lock = new object();

		public uint Battery { get; set; } = 80;
		public bool Charging { get; set; }
		public bool Diluter { get; set; }

		/// <summary>
		/// Configuration pages, kept as the J1 stores them (read by InternalConfigGet, ExternalConfigGet,
		/// CountriesSettingsGet; the model details list their versions).
		/// </summary>
		internal mitevex.j1grpc.ExternalConfig External { get; set; } = new mitevex.j1grpc.ExternalConfig { Model = "J1", Serialnumber = "J1000001", Altitude = 0, RHair = 50, Fuel = 1 };
		internal mitevex.j1grpc.InternalConfig Internal { get; set; } = new mitevex.j1grpc.InternalConfig
		{
			Serialnumberboard = "B000001",
			Calib = new mitevex.j1grpc.CalibPressure { SP1 = { new mitevex.j1grpc.PointPressure { V = 0.5f, P = 0f } } },
		};
		internal mitevex.j1grpc.CountriesSettings Countries { get; set; } = new mitevex.j1grpc.CountriesSettings { Version = 1, MacroFamily = { new mitevex.j1grpc.countrySettings { CountryId = 0 } } };
		public string FirmwareVersion { get; set; } = "v1.0";

		/// <summary>
		/// The J1's database: operators and customers (DbService).
		/// </summary>
		internal System.Collections.Generic.List<mitevex.j1grpc.Operatore> Operators { get; } = new System.Collections.Generic.List<mitevex.j1grpc.Operatore>
		{
			new mitevex.j1grpc.Operatore { OperatoreId = 1, Nome = "Mario", Ordine = 1, Attivo = true, Selezionato = true },
		};
		internal System.Collections.Generic.List<mitevex.j1grpc.Cliente> Clienti { get; } = new System.Collections.Generic.List<mitevex.j1grpc.Cliente>
		{
			new mitevex.j1grpc.Cliente { ClienteId = 1, Ragionesociale = "Rossi SpA", City = "Milano" },
		};

		/// <summary>
		/// The fuels of the J1's database (FuelDataGet lists their ids, FuelGetRecord reads one).
		/// </summary>
		internal System.Collections.Generic.List<mitevex.j1grpc.Fuel> Fuels { get; } = new System.Collections.Generic.List<mitevex.j1grpc.Fuel>
		{
			new mitevex.j1grpc.Fuel { FuelId = 1, Nome = "Metano", A1 = 0.66f, B = 0.009f, Co2T = 11.7f, Lhv = 50.0f, Hhv = 55.5f, Fisso = 1 },
			new mitevex.j1grpc.Fuel { FuelId = 2, Nome = "GPL", A1 = 0.63f, B = 0.008f, Co2T = 13.9f, Lhv = 46.0f, Hhv = 50.0f, Fisso = 1 },
			new mitevex.j1grpc.Fuel { FuelId = 3, Nome = "Gasolio", A1 = 0.68f, B = 0.007f, Co2T = 15.1f, Lhv = 42.7f, Hhv = 45.6f, Fisso = 0 },
		};

		/// <summary>
		/// The J1's sensors (DiagnosticSensorsGet) and the details of each by its id (DiagnosticSensorIdDetailsGet).
		/// </summary>
		internal System.Collections.Generic.List<mitevex.j1grpc.DiaSensorElement> Sensors { get; } = new System.Collections.Generic.List<mitevex.j1grpc.DiaSensorElement>
		{
			new mitevex.j1grpc.DiaSensorElement { Id = 1, Name = "O2", SwitchEnable = true, SwitchToggle = true },
			new mitevex.j1grpc.DiaSensorElement { Id = 2, Name = "CO", SwitchEnable = true, SwitchToggle = true },
			new mitevex.j1grpc.DiaSensorElement { Id = 3, Name = "NO", SwitchEnable = false },
		};
		internal mitevex.j1grpc.DiaSensorDetails SensorDetails(mitevex.j1grpc.DiaSensorElement sensor)
		{
			mitevex.j1grpc.DiaSensorDetail Detail(mitevex.j1grpc.tipoSensorDetail kind, string value) => new mitevex.j1grpc.DiaSensorDetail { Id = sensor.Id, Value = value, TipoSensorDetail = (uint)kind };
			return new mitevex.j1grpc.DiaSensorDetails
			{
				List =
				{
					Detail(mitevex.j1grpc.tipoSensorDetail.Gas, sensor.Name),
					Detail(mitevex.j1grpc.tipoSensorDetail.SerialNumber, $"S{sensor.Id:D6}"),
				}
			};
		}

		/// <summary>
		/// The gas pump (PumpGasSet).
		/// </summary>
		public bool PumpOn { get; set; }

		/// <summary>
		/// The measures of the running analysis (AnalysisDataGet): the O2 value moves with each reading.
		/// </summary>
		private int _readings;
		internal mitevex.j1grpc.AnalysisDataElements Measures()
		{
			var n = System.Threading.Interlocked.Increment(ref _readings);
			return new mitevex.j1grpc.AnalysisDataElements { List = { new mitevex.j1grpc.AnalysisDataElement { Id = mitevex.j1grpc.MeasureType.O2, Pos = 0, Value = (20.0 + n / 10.0).ToString(System.Globalization.CultureInfo.InvariantCulture), Enable = true } } };
		}

		/// <summary>
		/// Set by RebootSet: the J1 restarts, into firmware update mode when the request asks for it.
		/// </summary>
		public int Reboots { get; private set; }
		public bool UpdateMode { get; private set; }
		public uint RebootTimeout { get; private set; }

		/// <summary>
		/// The firmware package last taken in update mode (UpdateMode).
		/// </summary>
		public byte[] Package { get; set; }

		public void Reboot(bool update, uint timeout)
		{
			lock (_lock)
			{
				Reboots++;
				UpdateMode = update;
				RebootTimeout = timeout;
			}
		}
	}
}
