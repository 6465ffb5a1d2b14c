// Stand-in for a K0/K1/K2/K6 analyzer: the device's state and its answer to each request frame of 001
// (AASW08_Lib CommandConstants); the family classes (KxAnalyzer, K1Analyzer) write the answers in their layouts.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Utils;
using MITEVEX.Utility.Core;
using static AASW08_Lib.Core.Communication.CommandConstants;

namespace AnalyzerDevice
{
	public abstract class Analyzer
	{
		/// <summary>
		/// Payload of one answer frame; longer answers go in several frames, the remaining count going down to 0.
		/// </summary>
		public const int FRAME_PAYLOAD = 512;

		private Stopwatch _autozero;
		private Stopwatch _clean;

		protected Analyzer(e_AnalyzerType family)
		{
			Family = family;
			Model = family + " stand-in";
			DateTime day = DateTime.Today.AddDays(-1);
			Memories.Add(NewMemory(1, day.AddHours(9), "ACME Ltd", "Boiler room 1", "Operator 1", 0, new[] { 4.1m, 4.3m, 4.0m }));
			Memories.Add(NewMemory(2, day.AddHours(14), "Smith house", "Wall boiler", "Operator 2", 3, new[] { 6.2m, 6.0m }));
		}

		public static Analyzer Create(e_AnalyzerType family, PRODUCT_FAMILY_ENUM productFamily = PRODUCT_FAMILY_ENUM.ANALYZER)
		{
			return family == e_AnalyzerType.K1 ? new K1Analyzer() : (Analyzer)new KxAnalyzer(family, productFamily);
		}

		public e_AnalyzerType Family { get; }

		/// <summary>
		/// Held while a request is answered: lock it to change the state from outside.
		/// </summary>
		public object Lock { get; } = new object();

		/// <summary>
		/// What the sensors read now (the snapshot).
		/// </summary>
		public Measures Live { get; set; } = new Measures { O2 = 4.2m, CO = 35m, NO = 42m, Tflue = 168.4m, Tair = 21.5m, Draft = -0.12m };

		public List<Memory> Memories { get; } = new List<Memory>();

		/// <summary>
		/// Fuels by 0-based number: the standard page (0-31), then the user page (32-63); null where none is stored.
		/// </summary>
		public FuelData[] Fuels { get; } = StandardFuels();

		public uint SerialNumber { get; } = 24000417;
		public string Model { get; }
		public bool PumpOn { get; private set; } = true;
		public bool RemoteLocked { get; private set; }
		/// <summary>Pause between BLE packets the host asked for (battery request), ms.</summary>
		public ushort InterpacketDelayMs { get; private set; }
		public bool Charging { get; set; }
		/// <summary>Battery level, 0-5.</summary>
		public byte BatteryLevel { get; set; } = 4;
		/// <summary>hPa</summary>
		public decimal PlowExt { get; set; } = 0.05m;
		/// <summary>hPa</summary>
		public decimal PlowInt { get; set; } = -0.02m;
		/// <summary>H2 gas line: 0 off (background air), 1 line 1, 2 line 2.</summary>
		public byte GasLine { get; private set; }
		/// <summary>The data logger: on (running or paused) or off.</summary>
		public bool DataloggerOn { get; private set; }
		public bool DataloggerPaused { get; private set; }

		/// <summary>
		/// The answer frames (header and payload, before CRC and COBS) to a request frame; null when the device does not answer it.
		/// </summary>
		public List<byte[]> Answer(byte[] request)
		{
			byte function = request[COMMAND_ID_INDEX];
			byte arg1 = request[WRITE_ARG1_INDEX];
			byte arg2 = request[WRITE_ARG2_INDEX];
			int length = Math.Max(0, Math.Min(BitConverter.ToUInt16(request, PAYLOAD_LENGTH_INDEX), request.Length - HEADER_LENGTH));
			byte[] payload = request.SubArray(HEADER_LENGTH, length);

			lock (Lock)
			{
				switch (function)
				{
					case SYS_INFO_FUNCTION:
						var system = Utility.FromRawByte<DataStructs.VCOM_VERSION_SYSTEM_T>(null);
						system.hardware = new DataStructs.VERSION_HW { mother_board = 2, cpu_board = 1 };
						"2.20".SetString4Class(system.firmware.version);
						"1.0.0".SetString4Class(system.bootloader.version);
						ProductCode.SetString4Class(system.product_code);
						return One(function, Utility.ToRawByte(system));
					case STOP_EXECUTION_FUNCTION:
						return One(function);
					case REMOTE_LOCK_FUNCTION:
						RemoteLocked = true;
						return One(function);
					case PUMP_FUNCTION:
						PumpOn = arg1 == 1;
						return One(function);
					case BATTERY_INFO_FUNCTION:
						InterpacketDelayMs = (ushort)(arg1 | arg2 << 8);
						return One(function, new byte[] { (byte)(Charging ? 1 : 0), BatteryLevel });
					case PLOW_EXT_FUNCTION:
						return One(function, Bytes(M64(PlowExt, 2, MEAS_TYPE_ENUM.TYPE_PlowExt)));
					case PLOW_INT_FUNCTION:
						return One(function, Bytes(M64(PlowInt, 2, MEAS_TYPE_ENUM.TYPE_P_LOW_INT)));
					case AUTOZERO_FUNCTION:
						if (arg1 == 0)
						{
							_autozero = Stopwatch.StartNew();
							return One(function);
						}
						return One(function, new byte[] { (byte)(AutozeroRunning ? 1 : 0) });
					case CLEAN_FUNCTION:
						_clean = Stopwatch.StartNew();
						return One(function);
					case SWITCH_FUNCTION:
						GasLine = arg1;
						return One(function);
					case DATA_LOGGER_FUNCTION:
						return Datalogger((e_AnalysisDataloggerCmd)arg1) ? One(function) : null;
					default:
						return Answer(function, arg1, arg2, payload, request);
				}
			}
		}

		/// <summary>
		/// The family's answers: version, configuration, sensors, fuels, memories, snapshot and writes; null when not served.
		/// </summary>
		protected abstract List<byte[]> Answer(byte function, byte arg1, byte arg2, byte[] payload, byte[] request);

		/// <summary>
		/// Product code of the system information, by which the program tells the family.
		/// </summary>
		protected abstract string ProductCode { get; }

		/// <summary>
		/// How long an autozero and a clean take (the H2 settings of the family's configuration).
		/// </summary>
		protected virtual TimeSpan AutozeroTime => TimeSpan.Zero;
		protected virtual TimeSpan CleanTime => TimeSpan.Zero;

		/// <summary>
		/// A data logger command; its key (AutomaticStartPauseOrStop) starts it, pauses it while it runs, stops it while paused.
		/// </summary>
		private bool Datalogger(e_AnalysisDataloggerCmd command)
		{
			if (command == e_AnalysisDataloggerCmd.AutomaticStartPauseOrStop)
				command = !DataloggerOn ? e_AnalysisDataloggerCmd.Start : DataloggerPaused ? e_AnalysisDataloggerCmd.Stop : e_AnalysisDataloggerCmd.Pause;
			switch (command)
			{
				case e_AnalysisDataloggerCmd.Start:
					DataloggerOn = true;
					DataloggerPaused = false;
					return true;
				case e_AnalysisDataloggerCmd.Pause:
					DataloggerPaused = DataloggerOn;
					return true;
				case e_AnalysisDataloggerCmd.Stop:
					DataloggerOn = DataloggerPaused = false;
					return true;
				default:
					return false;
			}
		}

		private bool AutozeroRunning => _autozero != null && _autozero.Elapsed < AutozeroTime;

		/// <summary>
		/// Data logger state of the snapshot: on, running or paused, autozero and clean done, gas line.
		/// </summary>
		protected DataStructs.DATA_LOGGER_SAMPLE DataloggerSample()
		{
			DL_STATUSES_ENUM statuses = DL_STATUSES_ENUM.NONE;
			if (_autozero != null && !AutozeroRunning)
				statuses |= DL_STATUSES_ENUM.AUTOZERO_DONE;
			if (_clean != null && _clean.Elapsed >= CleanTime)
				statuses |= DL_STATUSES_ENUM.CLEAN_DONE;
			if (GasLine == 1)
				statuses |= DL_STATUSES_ENUM.L1_STATUS;
			if (GasLine == 2)
				statuses |= DL_STATUSES_ENUM.L2_STATUS;
			return new DataStructs.DATA_LOGGER_SAMPLE { on = (byte)(DataloggerOn ? 1 : 0), status = DataloggerPaused ? DL_STATUS_ENUM.DL_PAUSE : DL_STATUS_ENUM.DL_RUN, statuses = statuses };
		}

		/// <summary>
		/// The fuel with this 0-based number (null when none is stored there).
		/// </summary>
		protected FuelData Fuel(int number) => number >= 0 && number < Fuels.Length ? Fuels[number] : null;

		#region Frames

		/// <summary>
		/// An answer frame: the function code repeated, <paramref name="remaining"/> frames still to come.
		/// </summary>
		protected static byte[] Frame(byte function, ushort remaining, byte[] payload)
		{
			byte[] frame = CommandConstants.Frame(function, payload: payload);
			frame[PART_NUMBER_INDEX] = (byte)(remaining & 0xFF);
			frame[PART_NUMBER_INDEX + 1] = (byte)(remaining >> 8);
			return frame;
		}

		protected static List<byte[]> One(byte function, byte[] payload = null)
		{
			return new List<byte[]> { Frame(function, 0, payload) };
		}

		/// <summary>
		/// <paramref name="data"/> in frames of <paramref name="size"/> bytes, the last one holding the rest.
		/// </summary>
		protected static List<byte[]> Frames(byte function, byte[] data, int size = FRAME_PAYLOAD)
		{
			var parts = new List<byte[]>();
			for (int i = 0; i < data.Length; i += size)
				parts.Add(data.SubArray(i, Math.Min(size, data.Length - i)));
			return Frames(function, parts);
		}

		/// <summary>
		/// One frame per part, the remaining count going down to 0; a header-only frame when there is nothing.
		/// </summary>
		protected static List<byte[]> Frames(byte function, List<byte[]> parts)
		{
			if (parts.Count == 0)
				return One(function);
			var frames = new List<byte[]>();
			for (int i = 0; i < parts.Count; i++)
				frames.Add(Frame(function, (ushort)(parts.Count - 1 - i), parts[i]));
			return frames;
		}

		#endregion

		/// <summary>
		/// A measure as the device stores it: fixed point with <paramref name="decimals"/> decimals.
		/// </summary>
		protected static DataStructs.M64RAW M64(decimal value, int decimals, MEAS_TYPE_ENUM type, MEAS_STATUS_ENUM status = MEAS_STATUS_ENUM.MEAS_OK)
		{
			int scaled = (int)Math.Round(value * (decimal)Math.Pow(10, decimals), MidpointRounding.AwayFromZero);
			return new m64(scaled, -decimals, false, status, type).ToM64RAW();
		}

		protected static byte[] Bytes(DataStructs.M64RAW value) => Utility.ToRawByte(value);

		private static FuelData[] StandardFuels()
		{
			var fuels = new FuelData[64];
			FuelData.Standard().CopyTo(fuels);
			return fuels;
		}

		/// <summary>
		/// The save key: what the sensors read now becomes a sample of the memory in use (a new memory, in the order of the numbers,
		/// if it holds none yet).
		/// </summary>
		protected void SaveSample(ushort number)
		{
			Memory memory = Memories.Find(m => m.Number == number);
			if (memory == null)
			{
				memory = new Memory { Number = number, Date = DateTime.Now, Operator = "Operator 1" };
				int position = Memories.FindIndex(m => m.Number > number);
				Memories.Insert(position < 0 ? Memories.Count : position, memory);
			}
			memory.Samples.Add(new Measures { Date = DateTime.Now, O2 = Live.O2, CO = Live.CO, NO = Live.NO, Tflue = Live.Tflue, Tair = Live.Tair, Draft = Live.Draft });
		}

		private static Memory NewMemory(ushort number, DateTime date, string client, string burner, string op, byte fuel, decimal[] o2)
		{
			var memory = new Memory { Number = number, Date = date, Client = client, Burner = burner, Operator = op, Fuel = fuel };
			for (int i = 0; i < o2.Length; i++)
				memory.Samples.Add(new Measures { Date = date.AddMinutes(2 * i), O2 = o2[i], CO = 30m + 5 * i, NO = 40m + i, Tflue = 160m + 3 * i, Tair = 20.5m, Draft = -0.10m });
			return memory;
		}
	}
}
