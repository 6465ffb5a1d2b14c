// Stand-in for a K0, K2 or K6 analyzer: its answers written in the family's structs of 001
// (K0DataStructs, K2DataStructs, K6DataStructs, the shared DataStructs) and the family's version constants.
using System;
using System.Collections.Generic;
using System.Linq;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Utils;
using AASW08_Lib.Core.K0.Data.Analyzer;
using AASW08_Lib.Core.K2.Data.Analyzer;
using AASW08_Lib.Core.K6.Data.Analyzer;
using MITEVEX.Utility.Core;
using static AASW08_Lib.Core.Communication.CommandConstants;

namespace AnalyzerDevice
{
	public class KxAnalyzer : Analyzer
	{
		private const int PAGE_SIZE = 256;
		private const int PAGES = 8;

		/// <summary>
		/// The device's manufacturer and dealer configuration (one the program serves, LibConstants.ACCEPTED_CONFS).
		/// </summary>
		private readonly DataStructs.CONFIGURATION_TYPE CONFIGURATION_TYPE;

		/// <summary>
		/// Gas of each sensor slot (configuration page 5); the first three hold a sensor.
		/// </summary>
		private static readonly MEAS_TYPE_ENUM[] SENSOR_TYPES = { MEAS_TYPE_ENUM.TYPE_O2, MEAS_TYPE_ENUM.TYPE_CO, MEAS_TYPE_ENUM.TYPE_NO };

		private readonly Func<byte[], Box> _analysis, _calculation, _sample, _plant, _record, _dataOutput;
		private readonly Func<byte[], Box>[] _pageLayout = new Func<byte[], Box>[PAGES];
		private readonly Type _constants;
		private readonly string _productCode;
		private readonly int _snapSize;
		private readonly int _sensorsCount;

		/// <summary>
		/// Configuration pages as stored; the H2 RAM writes change only the working copy.
		/// </summary>
		private readonly byte[][] _pages = new byte[PAGES][];
		private readonly byte[][] _ramPages = new byte[PAGES][];
		private byte[] _infoService;
		private byte[] _alarms;
		private byte[] _operators;
		/// <summary>
		/// The receipt headers (DataStructs.HEADERS), in the 512 bytes the program reads and writes in two halves.
		/// </summary>
		private byte[] _headers;

		/// <summary>
		/// First half of the analysis sent by a calculation request (part 0), till part 1 comes.
		/// </summary>
		private byte[] _calculationPart0;

		/// <param name="productFamily">An H2 leak tester (PRODUCT_FAMILY_ROOT_H2...) or a combustion analyzer.</param>
		public KxAnalyzer(e_AnalyzerType family, PRODUCT_FAMILY_ENUM productFamily = PRODUCT_FAMILY_ENUM.ANALYZER) : base(family)
		{
			CONFIGURATION_TYPE = new DataStructs.CONFIGURATION_TYPE(productFamily, (byte)TRADEMARK_ENUM.SWITZERLAND, (byte)DEALER_ENUM.DEALER_GALRELIA);
			switch (family)
			{
				case e_AnalyzerType.K0:
					_analysis = r => Box.Of<K0DataStructs.ANALYSIS>(r);
					_calculation = r => Box.Of<K0DataStructs.CALCULATION>(r);
					_sample = r => Box.Of<K0DataStructs.SAMPLE>(r);
					_plant = r => Box.Of<K0DataStructs.PLANT>(r);
					_record = r => Box.Of<K0DataStructs.RECORD>(r);
					_dataOutput = r => Box.Of<K0DataStructs.DATA_OUTPUT>(r);
					_pageLayout[0] = r => Box.Of<K0DataStructs.CONFIGURATION_0>(r);
					_pageLayout[2] = r => Box.Of<K0DataStructs.CONFIGURATION_2>(r);
					_pageLayout[4] = r => Box.Of<K0DataStructs.CONFIGURATION_4>(r);
					_pageLayout[5] = r => Box.Of<K0DataStructs.CONFIGURATION_5>(r);
					_pageLayout[6] = r => Box.Of<K0DataStructs.CONFIGURATION_6>(r);
					_constants = typeof(K0Constants);
					_productCode = K0VComVersionDataT.PRODUCT_CODE;
					_sensorsCount = K0AnalyzerData.SENSORS_COUNT;
					// Snapshot sizes: the buffers of the session managers' DownloadSnap.
					_snapSize = 2635;
					break;
				case e_AnalyzerType.K2:
					_analysis = r => Box.Of<K2DataStructs.ANALYSIS>(r);
					_calculation = r => Box.Of<K2DataStructs.CALCULATION>(r);
					_sample = r => Box.Of<K2DataStructs.SAMPLE>(r);
					_plant = r => Box.Of<K2DataStructs.PLANT>(r);
					_record = r => Box.Of<K2DataStructs.RECORD>(r);
					_dataOutput = r => Box.Of<K2DataStructs.DATA_OUTPUT>(r);
					_pageLayout[0] = r => Box.Of<K2DataStructs.CONFIGURATION_0>(r);
					_pageLayout[2] = r => Box.Of<K2DataStructs.CONFIGURATION_2>(r);
					_pageLayout[4] = r => Box.Of<K2DataStructs.CONFIGURATION_4>(r);
					_pageLayout[5] = r => Box.Of<K2DataStructs.CONFIGURATION_5>(r);
					_pageLayout[6] = r => Box.Of<K2DataStructs.CONFIGURATION_6>(r);
					_constants = typeof(K2Constants);
					_productCode = K2VComVersionDataT.PRODUCT_CODE;
					_sensorsCount = K2AnalyzerData.SENSORS_COUNT;
					_snapSize = 2656;
					break;
				case e_AnalyzerType.K6:
					_analysis = r => Box.Of<K6DataStructs.ANALYSIS>(r);
					_calculation = r => Box.Of<K6DataStructs.CALCULATION>(r);
					_sample = r => Box.Of<K6DataStructs.SAMPLE>(r);
					_plant = r => Box.Of<K6DataStructs.PLANT>(r);
					_record = r => Box.Of<K6DataStructs.RECORD>(r);
					_dataOutput = r => Box.Of<K6DataStructs.DATA_OUTPUT>(r);
					_pageLayout[0] = r => Box.Of<K6DataStructs.CONFIGURATION_0>(r);
					_pageLayout[2] = r => Box.Of<K6DataStructs.CONFIGURATION_2>(r);
					_pageLayout[4] = r => Box.Of<K6DataStructs.CONFIGURATION_4>(r);
					_pageLayout[5] = r => Box.Of<K6DataStructs.CONFIGURATION_5>(r);
					_pageLayout[6] = r => Box.Of<K6DataStructs.CONFIGURATION_6>(r);
					_constants = typeof(K6Constants);
					_productCode = K6VComVersionDataT.PRODUCT_CODE;
					_sensorsCount = K6AnalyzerData.SENSORS_COUNT;
					_snapSize = 2608;
					break;
				default:
					throw new ArgumentException("Not a K0, K2 or K6 analyzer: " + family);
			}
			// Pages 1, 3 and 7 are kept as they are.
			_pageLayout[1] = _pageLayout[3] = _pageLayout[7] = r => Box.Of<DataStructs.CONFIGURATION_7>(r);

			for (int page = 0; page < PAGES; page++)
				_pages[page] = InitialPage(page);
			_infoService = InitialInfoService();
			_alarms = InitialAlarms();
			_operators = InitialOperators();
			_headers = InitialHeaders();
		}

		protected override string ProductCode => _productCode;

		/// <summary>
		/// The operators, the alarms and configuration page <c>page</c> as stored (copies; lock <see cref="Analyzer.Lock"/> to read them).
		/// </summary>
		public byte[] OperatorsData => (byte[])_operators.Clone();
		public byte[] AlarmsData => (byte[])_alarms.Clone();
		public byte[] ConfigurationPage(int page) => (byte[])_pages[page].Clone();

		/// <summary>
		/// The print frames received: what to print (the ticket), the memory and its sample (0xFFFF: their average).
		/// </summary>
		public List<(byte Ticket, ushort Memory, ushort Sample)> Prints { get; } = new List<(byte, ushort, ushort)>();

		/// <summary>
		/// Configuration page as stored (<paramref name="page"/> 0-7).
		/// </summary>
		private Box Page(int page) => _pageLayout[page](_pages[page]);

		/// <summary>
		/// Configuration page the device works with: the stored one, or what an H2 RAM write put in its place.
		/// </summary>
		private Box WorkingPage(int page) => _pageLayout[page](_ramPages[page] ?? _pages[page]);

		protected override TimeSpan AutozeroTime => TimeSpan.FromSeconds(Convert.ToDouble(WorkingPage(4).Get("autozero_time_sec") ?? 0));
		protected override TimeSpan CleanTime => TimeSpan.FromSeconds(Convert.ToDouble(WorkingPage(4).Get("datalogger_autoclean_time") ?? 0));

		/// <summary>
		/// The serial number as the configuration pages hold it (text, DataStructsFunctions.TracciabilitàPatchToDecimal reads it).
		/// </summary>
		private string SerialNumberText => DataStructsFunctions.TracciabilitàPatchToString8(SerialNumber);

		private byte Version(string name) => (byte)_constants.GetField(name).GetValue(null);

		/// <summary>
		/// 0-based number of the fuel in use (configuration page 4).
		/// </summary>
		private int CurrentFuelNumber => Convert.ToInt32(Page(4).Get("combustible"));

		/// <summary>
		/// Gas type of each of the 12 slots (configuration page 5).
		/// </summary>
		private MEAS_TYPE_ENUM[] GasTypes => (MEAS_TYPE_ENUM[])Page(5).Get("type_gas");

		protected override List<byte[]> Answer(byte function, byte arg1, byte arg2, byte[] payload, byte[] request)
		{
			switch (function)
			{
				case VERSION_FUNCTION:
					return One(function, VersionData());
				case READ_CONFIGURATION_FUNCTION:
					if (arg1 == CONFIG_ALL_PAGES)
						return Frames(function, Enumerable.Range(0, PAGES / 2).Select(i => _pages[2 * i].Concat(_pages[2 * i + 1]).ToArray()).ToList());
					return arg1 < PAGES ? One(function, _pages[arg1]) : null;
				case SENSOR_FUNCTION:
					return arg1 >= 1 && arg1 <= _sensorsCount ? One(function, SensorData(arg1 - 1)) : null;
				case ALARMS_FUNCTION:
					return One(function, _alarms);
				case OPERATORS_FUNCTION:
					return One(function, _operators);
				case INFOSERVICE_FUNCTION:
					return One(function, _infoService);
				case FUEL_FUNCTION:
					int first = arg1 == 1 ? 32 : 0;
					if (arg2 == 0)
						return Frames(function, Enumerable.Range(first, 32).SelectMany(FuelBlock).ToArray());
					return arg2 <= 32 ? One(function, FuelBlock(first + arg2 - 1)) : null;
				case DOWNLOAD_RECORDS_FUNCTION:
					return Frames(function, MemoryNodes(arg1 | arg2 << 8).SelectMany(node => new[] { node.SubArray(0, 512), node.SubArray(512, 512) }).ToList());
				case WRITE_FUELS_FUNCTION:
					return arg2 == USER_FUEL && arg1 >= 1 && arg1 <= 32 && WriteFuel(32 + arg1 - 1, payload) ? One(function) : null;
				case WRITE_CONFIGURATION_FUNCTION:
					return Write(function, arg1, arg2, payload, _pages) ? One(function) : null;
				case H2_WRITE_CONFIGURATION_RAM_FUNCTION:
					return Write(function, arg1, arg2, payload, _ramPages) ? One(function) : null;
				case GET_CALCULATION_FUNCTION:
					return CalculationAnswer(function, request);
				case SNAP_FUNCTION:
					return Frames(function, DataOutput());
				case DELETE_RECORDS_FUNCTION:
					Memories.RemoveAll(m => m.Number == (arg1 | arg2 << 8));
					return One(function);
				case SAVE_SAMPLE_FUNCTION:
					SaveSample(Convert.ToUInt16(Page(4).Get("record")));
					return One(function);
				case HEADERS_FUNCTION:
					if (arg1 == 0)
						return One(function, _headers);
					if (arg2 != 1 && arg2 != 2 || payload.Length > PAGE_SIZE)
						return null;
					Array.Copy(payload, 0, _headers, (arg2 - 1) * PAGE_SIZE, payload.Length);
					return One(function);
				case PRINT_FUNCTION:
					Prints.Add((arg1, BitConverter.ToUInt16(payload, 2), BitConverter.ToUInt16(payload, 4)));
					return One(function, BitConverter.GetBytes((ushort)CommandConstants.e_PrintStatus.STATUS_READY));
				case REBOOT_FUNCTION:
					// What an H2 RAM write changed is lost.
					Array.Clear(_ramPages);
					return One(function);
				case WRITE_RECORD_FUNCTION:
				case WRITE_SAMPLE_FUNCTION:
					// Part 0 the record (or sample) node, part 1 the same again, to check it.
					if (payload.Length < 2)
						return null;
					if (payload[0] == 0)
						WriteMemory(function == WRITE_RECORD_FUNCTION, (ushort)(arg1 | arg2 << 8), payload.SubArray(1, payload.Length - 1));
					return One(function);
				default:
					return null;
			}
		}

		#region Writes

		/// <summary>
		/// A configuration write: argument 2 is the page + 1 (WRITE_INFOSERVICE_CODE, WRITE_ALARMS_CODE, WRITE_OPERATORS_CODE the service
		/// information, the alarms, the operators: argument 1 the half).
		/// </summary>
		private bool Write(byte function, byte arg1, byte arg2, byte[] data, byte[][] pages)
		{
			byte[] halves = arg2 == WRITE_INFOSERVICE_CODE ? _infoService : arg2 == WRITE_ALARMS_CODE ? _alarms : arg2 == WRITE_OPERATORS_CODE ? _operators : null;
			if (function == WRITE_CONFIGURATION_FUNCTION && halves != null && (arg1 == 1 || arg1 == 2) && data.Length == PAGE_SIZE)
			{
				Array.Copy(data, 0, halves, (arg1 - 1) * PAGE_SIZE, PAGE_SIZE);
				return true;
			}
			int page = arg2 - 1;
			if (page < 0 || page >= PAGES || data.Length != PAGE_SIZE)
				return false;
			pages[page] = (byte[])data.Clone();
			if (pages == _pages)
				_ramPages[page] = null;
			return true;
		}

		/// <summary>
		/// A user fuel write (the COMBUSTIBLE the program's fuel writes): stored in place <paramref name="number"/>; an erased pattern empties it.
		/// </summary>
		private bool WriteFuel(int number, byte[] data)
		{
			if (data.Length != System.Runtime.InteropServices.Marshal.SizeOf<DataStructs.COMBUSTIBLE>())
				return false;
			var c = Utility.FromRawByte<DataStructs.COMBUSTIBLE>(data);
			Fuels[number] = c.pattern == 0xFF ? null : new FuelData
			{
				Name = HexUtils.GetString4Class(c.name), Phase = c.phase,
				A1 = new m64(c.A1).ToDecimal(), A2 = new m64(c.A2).ToDecimal(), B = new m64(c.B).ToDecimal(),
				CO2t = new m64(c.CO2t).ToDecimal(), LHV = new m64(c.LHV).ToDecimal(), HHV = new m64(c.HHV).ToDecimal(),
			};
			return true;
		}

		/// <summary>
		/// A memory written by the program: its record (the plant; the memory of that number starts anew) or one of its samples (the analysis,
		/// in the place of its number).
		/// </summary>
		private void WriteMemory(bool record, ushort number, byte[] node)
		{
			if (record)
			{
				Box plant = _plant(node.SubArray(1, node.Length - 1));
				Memories.RemoveAll(m => m.Number == number);
				int position = Memories.FindIndex(m => m.Number > number);
				Memories.Insert(position < 0 ? Memories.Count : position, new Memory
				{
					Number = number, Date = ((DataStructs.DATE)plant.Get("date")).ToDateTime(), Fuel = Convert.ToByte(plant.Get("combustible")),
					Client = HexUtils.GetString4Class((byte[])plant.Get("client_name")), Burner = HexUtils.GetString4Class((byte[])plant.Get("burner_model")),
					Operator = HexUtils.GetString4Class((byte[])plant.Get("operator_name")),
				});
				return;
			}
			Memory memory = Memories.Find(m => m.Number == number);
			byte[] analysis = node.SubArray(1, node.Length - 1);
			int sample = Convert.ToInt32(_analysis(analysis).Get("number"));
			if (memory == null || sample < 1 || sample > memory.Samples.Count + 1)
				return;
			if (sample <= memory.Samples.Count)
				memory.Samples[sample - 1] = FromAnalysis(analysis);
			else
				memory.Samples.Add(FromAnalysis(analysis));
		}

		/// <summary>
		/// Calculation request: the analysis comes in two parts (0: its first 512 bytes, 1: the rest); the answer to
		/// part 1 is the calculation node of that analysis, in two frames.
		/// </summary>
		private List<byte[]> CalculationAnswer(byte function, byte[] request)
		{
			ushort record = BitConverter.ToUInt16(request, EDIT_RECORD_RECORD_OFFSET);
			ushort part = BitConverter.ToUInt16(request, EDIT_RECORD_PART_NO_OFFSET);
			int length = Math.Min(BitConverter.ToUInt16(request, EDIT_RECORD_LENGTH_OFFSET), request.Length - GET_CALCULATION_HEADER_LENGTH);
			byte[] data = request.SubArray(GET_CALCULATION_HEADER_LENGTH, Math.Max(0, length));
			if (part == 0)
			{
				_calculationPart0 = data;
				return One(function);
			}
			if (_calculationPart0 == null)
				return null;
			Measures measures = FromAnalysis(_calculationPart0.Concat(data).ToArray());
			_calculationPart0 = null;
			Memory memory = Memories.FirstOrDefault(m => m.Number == record);
			byte[] node = CalculationNode(measures, Fuel(memory?.Fuel ?? CurrentFuelNumber));
			return Frames(function, node);
		}

		#endregion

		#region Answers

		private byte[] VersionData()
		{
			var v = Utility.FromRawByte<DataStructs.VCOM_VERSION_DATA_T>(null);
			v.vcom_protocol_version_major = PROTOCOL_MAJOR;
			v.vcom_protocol_version_minor = PROTOCOL_MINOR;
			v.hardware = new DataStructs.VERSION_HW { mother_board = 2, cpu_board = 1 };
			v.cfg_manuf_pattern = v.cfg_deal_pattern = Version("PATTERN");
			v.cfg_type_manuf = v.cfg_type_deal = CONFIGURATION_TYPE;
			SerialNumberText.SetString4Class(v.cfg_manuf_sernum);
			SerialNumberText.SetString4Class(v.cfg_deal_sernum);
			Model.SetString4Class(v.cfg_manuf_model);
			Model.SetString4Class(v.cfg_deal_model);
			v.cfg_user_version = Version("USER_CFG_VERSION");
			v.alarm_version = Version("ALARM_VERSION");
			v.maintenance_version = Version("MAINTENANCE_VERSION");
			v.combustible_version = Version("COMB_VERSION");
			v.calibration_version = Version("CALIB_VERSION");
			v.plant_version = Version("PLANT_VERSION");
			v.analysis_version = Version("ANALYSIS_VERSION");
			v.calculation_version = Version("CALCULATION_VERSION");
			v.dataout_version = Version("DATA_OUTPUT_VERSION");
			v.record_version = Version("RECORD_VERSION");
			v.sample_version = Version("SAMPLE_VERSION");
			return Utility.ToRawByte(v);
		}

		private byte[] SensorData(int slot)
		{
			var s = Utility.FromRawByte<DataStructs.SENSOR_DATA>(null);
			MEAS_TYPE_ENUM type = GasTypes[slot];
			int present = Array.IndexOf(SENSOR_TYPES, type);
			s.type = type;
			// a sensor switched off in the dealer page (2) answers absent
			if (present < 0 || (Convert.ToInt32(Page(2).Get("gas_position")) & 1 << slot) == 0)
			{
				s.status = SENS_STATUS_ENUM.SENS_ABSENT;
				return Utility.ToRawByte(s);
			}
			s.status = SENS_STATUS_ENUM.STATUS_OK;
			"STANDIN".SetString4Class(s.id.firm);
			s.id.sensor_name = (SENS_NAME_ENUM)present;
			s.id.gas = (SENS_GAS_TYPE_ENUM)present;
			s.id.serNumManuf = (uint)(100100 + slot);
			s.id.serNumGalrelia = (uint)(200200 + slot);
			s.id.day = 1;
			s.id.month = 1;
			s.id.year = 24;
			return Utility.ToRawByte(s);
		}

		/// <summary>
		/// A fuel of the device (256 bytes); an empty place keeps the pattern of erased flash.
		/// </summary>
		private byte[] FuelBlock(int number)
		{
			var c = Utility.FromRawByte<DataStructs.COMBUSTIBLE>(null);
			c.number = (byte)number;
			FuelData fuel = Fuel(number);
			if (fuel == null)
				c.pattern = 0xFF;
			else
			{
				c.pattern = Version("PATTERN");
				c.version = Version("COMB_VERSION");
				fuel.Name.SetString4Class(c.name);
				c.phase = fuel.Phase;
				c.A1 = M64(fuel.A1, 3, MEAS_TYPE_ENUM.TYPE_DUMMY);
				c.A2 = M64(fuel.A2, 3, MEAS_TYPE_ENUM.TYPE_DUMMY);
				c.B = M64(fuel.B, 4, MEAS_TYPE_ENUM.TYPE_DUMMY);
				c.CO2t = M64(fuel.CO2t, 1, MEAS_TYPE_ENUM.TYPE_CO2_CALC);
				c.LHV = M64(fuel.LHV, 0, MEAS_TYPE_ENUM.TYPE_DUMMY);
				c.HHV = M64(fuel.HHV, 0, MEAS_TYPE_ENUM.TYPE_DUMMY);
			}
			byte[] raw = Utility.ToRawByte(c);
			CommunicationUtils.CalcCRC(CommunicationUtils.CRC_FLASH_DATA, ref raw, false);
			return raw;
		}

		/// <summary>
		/// Memories as node chain: per record its record node, then per sample its sample and calculation nodes (1024 bytes each).
		/// </summary>
		private IEnumerable<byte[]> MemoryNodes(int position1based)
		{
			IEnumerable<Memory> memories = position1based == 0 ? Memories : Memories.Skip(position1based - 1).Take(1);
			foreach (Memory memory in memories)
			{
				Box plant = _plant(null)
					.Set("number", memory.Number).Set("version", Version("PLANT_VERSION")).Set("date", DataStructs.DATE.FromDateTime(memory.Date))
					.Set("combustible", memory.Fuel).Set("altitude", 0).Set("rh_air", 50)
					.Text("client_name", memory.Client).Text("burner_model", memory.Burner).Text("operator_name", memory.Operator);
				yield return _record(null).Set("tag_id", 0).Set("plant", plant).Set("version", Version("RECORD_VERSION")).ToRawByte(LibNodeSize);
				for (int i = 0; i < memory.Samples.Count; i++)
				{
					yield return _sample(null).Set("tag_id", 1).Set("analysis", Analysis(memory.Samples[i], (ushort)(i + 1))).Set("version", Version("SAMPLE_VERSION")).ToRawByte(LibNodeSize);
					yield return CalculationNode(memory.Samples[i], Fuel(memory.Fuel));
				}
			}
		}

		private static int LibNodeSize => AASW08_Lib.Core.LibSessionManager.NODE_SIZE;

		private byte[] CalculationNode(Measures measures, FuelData fuel)
		{
			return Calculation(measures, fuel).Set("tag_id", 2).ToRawByte(LibNodeSize);
		}

		/// <summary>
		/// Snapshot: the live analysis, its calculation, the current fuel and the data logger state.
		/// </summary>
		private byte[] DataOutput()
		{
			FuelData fuel = Fuel(CurrentFuelNumber);
			Measures live = Live.Copy();
			live.Date = DateTime.Now;
			return _dataOutput(null)
				.Set("version", Version("DATA_OUTPUT_VERSION"))
				.Set("analysis", Analysis(live, 0))
				.Set("calculation", Calculation(live, fuel))
				.Set("combustible", Utility.FromRawByte<DataStructs.COMBUSTIBLE>(FuelBlock(CurrentFuelNumber)))
				.Set("datalogger_sample", DataloggerSample())
				.ToRawByte(_snapSize);
		}

		private Box Analysis(Measures m, ushort number)
		{
			Box a = _analysis(null)
				.Set("number", number).Set("version", Version("ANALYSIS_VERSION")).Set("date", DataStructs.DATE.FromDateTime(m.Date))
				.Set("mode", DATA_LOGGER_MODE_ENUM.DATA_LOGGER_MANUAL)
				.Set("Tair", M64(m.Tair, 1, MEAS_TYPE_ENUM.TYPE_TA)).Set("Tflue", M64(m.Tflue, 1, MEAS_TYPE_ENUM.TYPE_TF))
				.Set("Pdraft", M64(m.Draft, 2, MEAS_TYPE_ENUM.TYPE_PD));
			MEAS_TYPE_ENUM[] types = GasTypes;
			for (int slot = 0; slot < types.Length; slot++)
				a.SetAt("gas", slot, Gas(m, types[slot]));
			return a;
		}

		private static DataStructs.M64RAW Gas(Measures m, MEAS_TYPE_ENUM type)
		{
			switch (type)
			{
				case MEAS_TYPE_ENUM.TYPE_O2:
					return M64(m.O2, 1, type);
				case MEAS_TYPE_ENUM.TYPE_CO:
					return M64(m.CO, 0, type);
				case MEAS_TYPE_ENUM.TYPE_NO:
					return M64(m.NO, 0, type);
				default:
					return M64(0, 0, type, MEAS_STATUS_ENUM.MEAS_ABSENT);
			}
		}

		/// <summary>
		/// The measures of an analysis sent back by the program (its gases by type, the temperatures, the draft).
		/// </summary>
		private Measures FromAnalysis(byte[] raw)
		{
			Box a = _analysis(raw);
			var m = new Measures
			{
				Date = ((DataStructs.DATE)a.Get("date")).ToDateTime(),
				Tair = new m64((DataStructs.M64RAW)a.Get("Tair")).ToDecimal(),
				Tflue = new m64((DataStructs.M64RAW)a.Get("Tflue")).ToDecimal(),
				Draft = new m64((DataStructs.M64RAW)a.Get("Pdraft")).ToDecimal(),
			};
			foreach (DataStructs.M64RAW gas in (DataStructs.M64RAW[])a.Get("gas"))
			{
				var value = new m64(gas);
				if (value.Type == MEAS_TYPE_ENUM.TYPE_O2)
					m.O2 = value.ToDecimal();
				else if (value.Type == MEAS_TYPE_ENUM.TYPE_CO)
					m.CO = value.ToDecimal();
				else if (value.Type == MEAS_TYPE_ENUM.TYPE_NO)
					m.NO = value.ToDecimal();
			}
			return m;
		}

		private Box Calculation(Measures m, FuelData fuel)
		{
			Combustion c = Combustion.Of(m, fuel);
			MEAS_STATUS_ENUM status = c.Valid ? MEAS_STATUS_ENUM.MEAS_OK : MEAS_STATUS_ENUM.MEAS_ERR_CALC;
			Box calc = _calculation(null)
				.Set("version", Version("CALCULATION_VERSION"))
				.Set("gasO2", M64(m.O2, 1, MEAS_TYPE_ENUM.TYPE_O2))
				.Set("gasCO2", M64(c.CO2, 1, MEAS_TYPE_ENUM.TYPE_CO2_CALC, status))
				.Set("lambda", M64(c.Lambda, 2, MEAS_TYPE_ENUM.TYPE_LAMBDA, status))
				.Set("exc_air", M64(c.ExcessAir, 1, MEAS_TYPE_ENUM.TYPE_EXCESS_AIR, status))
				.Set("dT", M64(c.DT, 1, MEAS_TYPE_ENUM.TYPE_DUMMY))
				.Set("Qs", M64(c.Qs, 1, MEAS_TYPE_ENUM.TYPE_Qs, status))
				.Set("Es", M64(c.Es, 1, MEAS_TYPE_ENUM.TYPE_DUMMY, status));
			MEAS_TYPE_ENUM[] types = GasTypes;
			for (int slot = 0; slot < types.Length; slot++)
			{
				if (types[slot] == MEAS_TYPE_ENUM.TYPE_CO)
				{
					calc.SetAt("gas_ref0", slot, M64(c.CORef0, 0, types[slot], status));
					calc.SetAt("gas_refO2", slot, M64(c.CORefO2, 0, types[slot], status));
				}
				else if (types[slot] == MEAS_TYPE_ENUM.TYPE_NO)
				{
					calc.SetAt("gas_ref0", slot, M64(c.NORef0, 0, types[slot], status));
					calc.SetAt("gas_refO2", slot, M64(c.NORefO2, 0, types[slot], status));
				}
			}
			return calc;
		}

		#endregion

		#region Initial state

		private byte[] InitialPage(int page)
		{
			Box p = _pageLayout[page](null);
			switch (page)
			{
				case 0:
				case 2:
					// Manufacturer (0) and dealer (2) pages: identity and the sensors fitted (bit per slot).
					p.Set("pattern", Version("PATTERN")).Set("type", CONFIGURATION_TYPE).Text("sernum", SerialNumberText).Text("model", Model)
						.Set("gas_position", (1 << SENSOR_TYPES.Length) - 1).Set("manufactured", 1);
					break;
				case 4:
					p.Set("pattern", Version("PATTERN")).Set("version", Version("USER_CFG_VERSION"))
						.Set("combustible", 0).Set("operator_index", 0).Set("record", 1).Set("rh_air", 50)
						.Set("datalogger_mode", DATA_LOGGER_MODE_ENUM.DATA_LOGGER_MANUAL)
						.Set("autozero_time_sec", 10).Set("datalogger_autoclean_time", 60).Set("gas_line_switch_mode", GAS_LINE_ENUM.GAS_LINE_OFF);
					for (int i = 0; i < 5; i++)
						p.SetAt("datalogger_period", i, 60).SetAt("datalogger_unit", i, UNIT_TIME_ENUM.UNIT_TIME_s).SetAt("datalogger_samples", i, 10);
					break;
				case 5:
					p.Set("pattern", Version("PATTERN")).Set("version", Version("USER_CFG_VERSION"))
						.Set("ref_o2_co", Combustion.REFERENCE_O2).Set("ref_o2_nox", Combustion.REFERENCE_O2)
						.Set("unit_t", UNIT_TEMP_ENUM.UNIT_TEMP_C).Set("unit_p", UNIT_PRESS_ENUM.UNIT_hPa).Set("unit_p_draft", UNIT_PRESS_ENUM.UNIT_hPa)
						.Set("pitot_k", 1000);
					for (int slot = 0; slot < DataStructs.GAS_NUMBER; slot++)
						p.SetAt("type_gas", slot, slot < SENSOR_TYPES.Length ? SENSOR_TYPES[slot] : MEAS_TYPE_ENUM.TYPE_DUMMY);
					break;
				case 6:
					// the same entries for each family, in its own numbering (a K0 numbers its entries its own way)
					string[] analyses = { "GasO2", "Gas2", "Gas3", "GasCO2", "Tflue", "Tair", "dT" }, reports = { "GasO2", "Gas2", "Gas3" };
					bool k0 = Family == e_AnalyzerType.K0;
					Type analysisList = k0 ? typeof(AASW08_Lib.Core.K0.Data.Analyzer.ANALYSIS_LIST_ENUM) : typeof(AASW08_Lib.Core.Data.Analyzer.ANALYSIS_LIST_ENUM);
					Type reportList = k0 ? typeof(AASW08_Lib.Core.K0.Data.Analyzer.REPORT_LIST_ENUM) : typeof(AASW08_Lib.Core.Data.Analyzer.REPORT_LIST_ENUM);
					for (int i = 0; i < analyses.Length; i++)
						p.SetAt("analysis_list", i, Enum.Parse(analysisList, "ANALYSIS_LIST_" + analyses[i]));
					for (int i = 0; i < reports.Length; i++)
						p.SetAt("report_list", i, Enum.Parse(reportList, "REPORT_LIST_" + reports[i]));
					break;
			}
			return p.ToRawByte(PAGE_SIZE);
		}

		private byte[] InitialHeaders()
		{
			var headers = Utility.FromRawByte<DataStructs.HEADERS>(null);
			headers.pattern = Version("PATTERN");
			"Service centre".SetString4Class(headers.row_0);
			"Main street 1".SetString4Class(headers.row_1);
			return Utility.ToRawByte(headers, 0, 2 * PAGE_SIZE);
		}

		private byte[] InitialInfoService()
		{
			var info = Utility.FromRawByte<DataStructs.INFOSERVICE>(null);
			info.pattern = Version("PATTERN");
			"Service centre".SetString4Class(info.row_0);
			"Main street 1".SetString4Class(info.row_1);
			return Utility.ToRawByte(info);
		}

		private byte[] InitialAlarms()
		{
			var alarm = Utility.FromRawByte<DataStructs.ALARM>(null);
			alarm.pattern = Version("PATTERN");
			alarm.version = Version("ALARM_VERSION");
			alarm.number[0] = new DataStructs.SINGLE_ALARM { type = (byte)ALARM_TYPE_ENUM.ALARM_CO, mode = ALARM_MODE_ENUM.AMN_ON_TH2, unit = (byte)UNIT_GAS_ENUM.UNIT_ppm, threshold = M64(100, 0, MEAS_TYPE_ENUM.TYPE_CO) };
			for (int i = 0; i < alarm.relay.Length; i++)
				alarm.relay[i] = RELAY_ENUM.NONE;
			return Utility.ToRawByte(alarm);
		}

		private byte[] InitialOperators()
		{
			var operators = Utility.FromRawByte<DataStructs.OPERATOR>(null);
			operators.pattern = Version("PATTERN");
			"Operator 1".SetString4Class(operators.row_0);
			"Operator 2".SetString4Class(operators.row_1);
			return Utility.ToRawByte(operators);
		}

		#endregion
	}
}
