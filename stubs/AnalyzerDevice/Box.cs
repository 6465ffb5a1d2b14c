// Stand-in for a K0/K1/K2/K6 analyzer: a device struct of 001 held boxed, so that the K0, K2 and K6 structs,
// which share their field names, are filled by the same code and written out with 007's Utility.ToRawByte.
using System;
using System.Reflection;
using AASW08_Lib.Core.Data.Utils;
using MITEVEX.Utility.Core;

namespace AnalyzerDevice
{
	internal sealed class Box
	{
		private readonly object _value;
		private readonly Func<object, byte[]> _bytes;

		private Box(object value, Func<object, byte[]> bytes)
		{
			_value = value;
			_bytes = bytes;
		}

		/// <summary>
		/// The struct read from <paramref name="raw"/> (null: all zero, its fixed arrays allocated).
		/// </summary>
		public static Box Of<T>(byte[] raw = null) where T : struct
		{
			return new Box(Utility.FromRawByte<T>(raw), o => Utility.ToRawByte((T)o));
		}

		/// <summary>
		/// Sets a field that this family's struct has (others are skipped); numbers are converted to the field's type.
		/// </summary>
		public Box Set(string field, object value)
		{
			FieldInfo f = Field(field);
			if (f == null)
				return this;
			if (value is Box box)
				value = box._value;
			else if (f.FieldType.IsEnum)
				value = Enum.ToObject(f.FieldType, value);
			else if (f.FieldType.IsPrimitive)
				value = Convert.ChangeType(value, f.FieldType);
			f.SetValue(_value, value);
			return this;
		}

		/// <summary>
		/// Sets element <paramref name="index"/> of a fixed array field.
		/// </summary>
		public Box SetAt(string field, int index, object value)
		{
			if (Field(field)?.GetValue(_value) is Array array && index < array.Length)
			{
				Type type = array.GetType().GetElementType();
				array.SetValue(type.IsEnum ? Enum.ToObject(type, value) : type.IsPrimitive ? Convert.ChangeType(value, type) : value, index);
			}
			return this;
		}

		/// <summary>
		/// Writes a text field (fixed byte array) as the program's HexUtils reads it back.
		/// </summary>
		public Box Text(string field, string text)
		{
			if (Field(field)?.GetValue(_value) is byte[] array)
				text.SetString4Class(array);
			return this;
		}

		public object Get(string field) => Field(field)?.GetValue(_value);

		public byte[] ToRawByte() => _bytes(_value);

		/// <summary>
		/// The struct's bytes padded with zeros to <paramref name="length"/>.
		/// </summary>
		public byte[] ToRawByte(int length)
		{
			byte[] raw = ToRawByte();
			if (raw.Length < length)
				Array.Resize(ref raw, length);
			return raw;
		}

		private FieldInfo Field(string name) => _value.GetType().GetField(name);
	}
}
