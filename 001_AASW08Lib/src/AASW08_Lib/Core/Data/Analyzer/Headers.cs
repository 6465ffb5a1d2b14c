/*
 * Headers keeps a DataStructs.HEADERS record of six text rows plus an optional whole-header
 * string. When that string is non-empty, FullHeader returns it and ignores the rows; otherwise
 * FullHeader joins the six rows. Each row property reads or writes its buffer through HexUtils.
 * Copy and serialization both carry the raw record and the string together, stored under "Headers"
 * and "J1Header".
 */
using AASW08_Lib.Core.Data.Utils;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;
using AASW08_Lib.Core.Communication;

namespace AASW08_Lib.Core.Data.Analyzer
{
	[Serializable]
	public class Headers : VComBindable, ISerializable
	{
		private DataStructs.HEADERS _headers;
		private string jheader;

		private Headers()
		{
		}

		public Headers(byte[] rawData)
		{
			_headers = FromRawByte<DataStructs.HEADERS>(rawData);
		}

		/// <summary>
		/// Needs both keys written by GetObjectData; the string may come back null.
		/// </summary>
		public Headers(SerializationInfo info, StreamingContext ctxt)
		{
			byte[] rawData = (byte[])info.GetValue("Headers", typeof(byte[]));

			_headers = FromRawByte<DataStructs.HEADERS>(rawData);
			jheader = info.GetString("J1Header");
		}

		/// <summary>
		/// Leaves the record at its default value; FullHeader returns the given string as long as
		/// it is non-empty.
		/// </summary>
		public Headers(string j1Header)
		{
			jheader = j1Header;
		}

		/// <summary>
		/// The rows are joined with no separator. Setting null or an empty string makes the getter
		/// fall back to the rows.
		/// </summary>
		public string FullHeader
		{
			get
			{
				if (!string.IsNullOrEmpty(jheader))
				{
					return jheader;
				}

				return Row0 + Row1 + Row2 + Row3 + Row4 + Row5;
			}

			set
			{
				jheader = value;
			}
		}

		public string Row0
		{
			get
			{
				return Utils.HexUtils.GetString4Class(_headers.row_0);
			}

			// Row setters change only the record, so while the whole-header string is non-empty
			// the edit does not show in FullHeader.
			set
			{
				Utils.HexUtils.SetString4Class(value, _headers.row_0);
			}
		}

		public string Row1
		{
			get
			{
				return Utils.HexUtils.GetString4Class(_headers.row_1);
			}

			set
			{
				Utils.HexUtils.SetString4Class(value, _headers.row_1);
			}
		}

		public string Row2
		{
			get
			{
				return Utils.HexUtils.GetString4Class(_headers.row_2);
			}

			set
			{
				Utils.HexUtils.SetString4Class(value, _headers.row_2);
			}
		}

		public string Row3
		{
			get
			{
				return Utils.HexUtils.GetString4Class(_headers.row_3);
			}

			set
			{
				Utils.HexUtils.SetString4Class(value, _headers.row_3);
			}
		}

		public string Row4
		{
			get
			{
				return Utils.HexUtils.GetString4Class(_headers.row_4);
			}

			set
			{
				Utils.HexUtils.SetString4Class(value, _headers.row_4);
			}
		}

		public string Row5
		{
			get
			{
				return Utils.HexUtils.GetString4Class(_headers.row_5);
			}

			set
			{
				Utils.HexUtils.SetString4Class(value, _headers.row_5);
			}
		}

		/// <summary>
		/// Copies the record through its raw image and also carries over the whole-header string.
		/// </summary>
		public Headers Copy()
		{
			return new Headers(ToRawByte()) { jheader = jheader };
		}

		public byte[] ToRawByte()
		{
			return ToRawByte<DataStructs.HEADERS>(_headers);
		}

		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue("Headers", ToRawByte());
			info.AddValue("J1Header", jheader);
		}
	}
}
