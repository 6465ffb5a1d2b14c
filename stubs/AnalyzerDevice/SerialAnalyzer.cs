// Stand-in for a K0/K1/K2/K6 analyzer on a serial line: opens one end of a pseudo-terminal pair (socat), reads the
// program's frames (COBS, CRC-16 by 001's CommunicationUtils) and writes back the answers of its Analyzer.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;

namespace AnalyzerDevice
{
	public sealed class SerialAnalyzer : IDisposable
	{
		private const int READ_TIMEOUT_MS = 100;

		private SerialPort _port;
		private Thread _thread;
		private volatile bool _stop;

		public SerialAnalyzer(e_AnalyzerType family, PRODUCT_FAMILY_ENUM productFamily = PRODUCT_FAMILY_ENUM.ANALYZER)
		{
			Analyzer = Analyzer.Create(family, productFamily);
		}

		public Analyzer Analyzer { get; }

		/// <summary>
		/// Told each request and what the device did with it.
		/// </summary>
		public Action<string> Log { get; set; }

		public bool IsRunning => _thread != null;

		/// <summary>
		/// Opens the device's end of the serial line (<paramref name="path"/>, e.g. a socat pty link) and starts answering.
		/// </summary>
		public void Start(string path)
		{
			if (IsRunning)
				throw new InvalidOperationException("Already started");
			_port = new SerialPort(path, 115200) { ReadTimeout = READ_TIMEOUT_MS, WriteTimeout = 2000 };
			_port.Open();
			_stop = false;
			_thread = new Thread(ReadLoop) { IsBackground = true, Name = "SerialAnalyzer " + Analyzer.Family };
			_thread.Start();
		}

		/// <summary>
		/// Stops answering and closes the line: the device falls silent.
		/// </summary>
		public void Stop()
		{
			_stop = true;
			_thread?.Join(2000);
			_thread = null;
			_port?.Close();
			_port = null;
		}

		public void Dispose() => Stop();

		private void ReadLoop()
		{
			byte[] buffer = new byte[0];
			byte[] chunk = new byte[4096];
			while (!_stop)
			{
				int read;
				try
				{
					read = _port.Read(chunk, 0, chunk.Length);
				}
				catch (TimeoutException)
				{
					continue;
				}
				catch (Exception ex) when (ex is System.IO.IOException || ex is InvalidOperationException)
				{
					// The line is gone (the other end closed): the device stops answering.
					Log?.Invoke("Serial line closed: " + ex.Message);
					break;
				}
				CommunicationUtils.GetLinearBuffer(ref buffer, new[] { chunk.SubArray(0, read) });

				// Frames end with 0x00 (COBS holds none inside).
				byte[] cobs;
				while ((cobs = CommunicationUtils.RemoveFirstFrame(ref buffer)) != null)
				{
					if (cobs.Length == 0)
						continue;
					byte[] request = Decode(cobs);
					if (request == null)
					{
						Log?.Invoke("Frame dropped (COBS or CRC): " + Utility.Stringify(cobs));
						continue;
					}
					List<byte[]> answer;
					try
					{
						answer = Analyzer.Answer(request);
					}
					catch (Exception ex)
					{
						Log?.Invoke($"Request 0x{request[CommandConstants.COMMAND_ID_INDEX]:X2} not answered: {ex.Message}");
						continue;
					}
					Log?.Invoke($"Request 0x{request[CommandConstants.COMMAND_ID_INDEX]:X2} args {request[CommandConstants.WRITE_ARG1_INDEX]},{request[CommandConstants.WRITE_ARG2_INDEX]}: "
						+ (answer == null ? "not answered" : answer.Count + " frame(s)"));
					if (answer != null)
						Send(answer);
				}
			}
		}

		/// <summary>
		/// The request frame (header and payload) when its COBS and CRC are good, else null.
		/// </summary>
		private static byte[] Decode(byte[] cobs)
		{
			byte[] received;
			try
			{
				received = CommunicationUtils.DecodeCOBS(cobs, CommandConstants.HEADER_LENGTH + 2);
			}
			catch (FormatException)
			{
				return null;
			}
			byte[] data = received.SubArray(0, received.Length - 2);
			ushort crc = BitConverter.ToUInt16(received, received.Length - 2);
			if (!CommunicationUtils.CheckCRC(data, "", crc, false) || data[CommandConstants.FRAME_START_INDEX] != CommandConstants.FRAME_START)
				return null;
			return data;
		}

		/// <summary>
		/// Each frame with its CRC and COBS, ended by 0x00; one more 0x00 ends the answer, since the program's serial
		/// layer (015 VComSerial) hands what it received on only once it ends with two zeros.
		/// </summary>
		private void Send(List<byte[]> frames)
		{
			List<byte[]> withCrc = CommunicationUtils.AppendCRC(frames, "", CommunicationEnums.e_DeviceFamily.Analyzer, e_VComLayer.Usb);
			byte[] line = CommunicationUtils.EncodeCOBS(withCrc, true).SelectMany(f => f).Append((byte)0).ToArray();
			_port.Write(line, 0, line.Length);
		}
	}
}
