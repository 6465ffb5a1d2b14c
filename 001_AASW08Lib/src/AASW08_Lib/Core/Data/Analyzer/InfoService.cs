/*
 * InfoService keeps a DataStructs.INFOSERVICE record of six text rows, each read and written
 * through HexUtils. Unlike Headers it has no whole-header string, and unlike Fuel no setter
 * recomputes a checksum. Copy and serialization go through the raw byte image, stored under the
 * key "InfoService".
 */
using AASW08_Lib.Core.Data.Utils;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;
using AASW08_Lib.Core.Communication;

namespace AASW08_Lib.Core.Data.Analyzer
{
	[Serializable]
	public class InfoService : VComBindable, ISerializable
	{
		private DataStructs.INFOSERVICE _infos;
		/// <summary>
		/// Leaves the record at its default value until rows are assigned.
		/// </summary>
		public InfoService()
		{
		}

		public InfoService(byte[] rawData)
		{
			_infos = FromRawByte<DataStructs.INFOSERVICE>(rawData);
		}

		public InfoService(SerializationInfo info, StreamingContext ctxt)
		{
			byte[] rawData = (byte[])info.GetValue("InfoService", typeof(byte[]));

			_infos = FromRawByte<DataStructs.INFOSERVICE>(rawData);
		}

		public string Row0
		{
			get
			{
				return Utils.HexUtils.GetString4Class(_infos.row_0);
			}

			set
			{
				// Writes the text into the record's row buffer in place through HexUtils; the
				// other rows are left as they are.
				Utils.HexUtils.SetString4Class(value, _infos.row_0);
			}
		}

		public string Row1
		{
			get
			{
				return Utils.HexUtils.GetString4Class(_infos.row_1);
			}

			set
			{
				Utils.HexUtils.SetString4Class(value, _infos.row_1);
			}
		}

		public string Row2
		{
			get
			{
				return Utils.HexUtils.GetString4Class(_infos.row_2);
			}

			set
			{
				Utils.HexUtils.SetString4Class(value, _infos.row_2);
			}
		}

		public string Row3
		{
			get
			{
				return Utils.HexUtils.GetString4Class(_infos.row_3);
			}

			set
			{
				Utils.HexUtils.SetString4Class(value, _infos.row_3);
			}
		}

		public string Row4
		{
			get
			{
				return Utils.HexUtils.GetString4Class(_infos.row_4);
			}

			set
			{
				Utils.HexUtils.SetString4Class(value, _infos.row_4);
			}
		}

		public string Row5
		{
			get
			{
				return Utils.HexUtils.GetString4Class(_infos.row_5);
			}

			set
			{
				Utils.HexUtils.SetString4Class(value, _infos.row_5);
			}
		}

		/// <summary>
		/// Round-trips through the raw image, so the copy holds its own record.
		/// </summary>
		public InfoService Copy()
		{
			return new InfoService(ToRawByte());
		}

		public byte[] ToRawByte()
		{
			return ToRawByte<DataStructs.INFOSERVICE>(_infos);
		}

		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue("InfoService", ToRawByte());
		}
	}
}
