/*
 * Wraps the marshalled system-version record, which holds the hardware, firmware and bootloader
 * versions and a product code. The plain properties expose the record's fields, and the properties
 * ending in S turn its byte arrays into strings through HexUtils. Serialisation stores the whole
 * record as one "rawData" byte array, and the serialisation constructor unmarshals it back.
 */
using System;
using System.Runtime.Serialization;

using AASW08_Lib.Core.Data.Utils;

namespace AASW08_Lib.Core.Data.Analyzer
{
	[Serializable]
	public class VComVersionSystemT : VComBindable, ISerializable
	{
		private DataStructs.VCOM_VERSION_SYSTEM_T instance;

		public DataStructs.VERSION_HW Hardware
		{
			get
			{
				return instance.hardware;
			}
			set
			{
				instance.hardware = value;
			}
		}

		public DataStructs.VERSION_FW Firmware
		{
			get
			{
				return instance.firmware;
			}
			set
			{
				instance.firmware = value;
			}
		}

		public DataStructs.VERSION_FW Bootloader
		{
			get
			{
				return instance.bootloader;
			}
			set
			{
				instance.bootloader = value;
			}
		}

		/// <summary>
		/// Each get converts the current array again, so changes made through Firmware or
		/// Bootloader are reflected.
		/// </summary>
		public string FirmwareS => HexUtils.GetString4Class(instance.firmware.version);

		public string FirmwareProtoS => HexUtils.GetString4Class(instance.firmware.protocol);

		public string BootloaderS => HexUtils.GetString4Class(instance.bootloader.version);

		public string BootloaderProtoS => HexUtils.GetString4Class(instance.bootloader.protocol);

		public string ProductCodeS => HexUtils.GetString4Class(instance.product_code);

		public byte[] ProductCode
		{
			get
			{
				return instance.product_code;
			}
			set
			{
				instance.product_code = value;
			}
		}

		/// <summary>
		/// Gives the listed array fields buffers of the lengths shown and zeroes the numeric
		/// fields, so that a new object has those arrays in place before it is marshalled.
		/// </summary>
		public VComVersionSystemT()
		{
			instance.hardware.mother_board = (instance.hardware.cpu_board = 0);
			instance.free_0 = new byte[2];
			instance.firmware.version = new byte[5];
			instance.firmware.protocol = new byte[7];
			instance.firmware.crc = 0;
			instance.bootloader.version = new byte[5];
			instance.bootloader.protocol = new byte[7];
			instance.bootloader.crc = 0;
			instance.product_code = new byte[12];
		}

		public VComVersionSystemT(byte[] rawData)
		{
			instance = FromRawByte<DataStructs.VCOM_VERSION_SYSTEM_T>(rawData);
		}

		/// <summary>
		/// Reads the same "rawData" key that GetObjectData writes.
		/// </summary>
		public VComVersionSystemT(SerializationInfo info, StreamingContext ctxt)
		{
			byte[] rawData = (byte[])info.GetValue("rawData", typeof(byte[]));
			instance = FromRawByte<DataStructs.VCOM_VERSION_SYSTEM_T>(rawData);
		}

		public byte[] ToRawByte()
		{
			return ToRawByte(instance);
		}

		public VComVersionSystemT Copy()
		{
			return new VComVersionSystemT(ToRawByte());
		}

		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue("rawData", ToRawByte());
		}
	}
}
