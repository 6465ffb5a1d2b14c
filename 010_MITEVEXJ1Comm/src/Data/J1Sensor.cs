/*
 * Wraps a J1 sensor's protobuf elements message, parsed from raw bytes and serialized back. The
 * properties that use it read or write only the first element, giving false, 0 or empty text when
 * the list is empty.
 */
using AASW08_Lib.Core.Data.Analyzer;
using Google.Protobuf;
using mitevex.j1grpc;
using System.Linq;

namespace MITEVEX.J1Comm.Data
{
	/// <summary>
	/// A J1 sensor as the archive keeps it: its elements message (DiaSensorElements), raw bytes in and out.
	/// </summary>
	public class J1Sensor : SensorLib
	{
		private readonly DiaSensorElements _elements;

		public J1Sensor(byte[] raw)
		{
			_elements = DiaSensorElements.Parser.ParseFrom(raw);
		}

		private DiaSensorElement First => _elements.List.FirstOrDefault();

		public override bool Enabled { get => First?.SwitchEnable ?? false; set { if (First != null) First.SwitchEnable = value; } }
		public override byte PositionVolatile1Based => (byte)(First?.Id ?? 0);
		public override string GasDescription => First?.Name ?? "";
		public override string NameOrDefault => First?.Name ?? "";
		public override string Range => "";
		public override string SerialNumManufact => "";
		public override bool Linearizable => false;
		public override bool IR => false;

		/// <summary>
		/// Copy round-trips through the bytes, so the new sensor parses its own message rather than
		/// sharing this one.
		/// </summary>
		public override SensorLib Copy() => new J1Sensor(ToRawByte());
		public override byte[] ToRawByte() => _elements.ToByteArray();
	}
}
