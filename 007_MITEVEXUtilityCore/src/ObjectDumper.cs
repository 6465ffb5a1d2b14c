/*
 * Turns an object into text with one " - Name: value" line per field and/or property, read by
 * reflection. FormatValue picks a layout by runtime type. Read failures become "{message}" text,
 * so one bad member does not stop the dump.
 */
using System;
using System.Text;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;

namespace MITEVEX.Utility.Core
{
	public class ObjectDumper
	{
		public static string Dump(object o, bool getFields, bool getProps)
		{
			StringBuilder output = new StringBuilder();

			// o must not be null, since its runtime type drives the reflection.
			var t = o.GetType();

			IEnumerable<MemberInfo> Fields = new List<MemberInfo>();
			if (getFields)
				Fields = t.GetRuntimeFields();

			IEnumerable<MemberInfo> Properties = new List<MemberInfo>();
			if (getProps)
				Properties = t.GetRuntimeProperties();

			foreach (var p in Fields.Concat(Properties))
			{
				object result = p.TryGetValue(o);
				output.Append($" - {p.Name}");
				output.Append(": ");
				output.Append(FormatValue(result, p.Name));
				output.Append(Environment.NewLine);
			}

			return output.ToString();
		}

		private static string FormatValue(object o, string memberName)
		{
			switch (o)
			{
				case null:
					return "null";
				case string s:
					return s;
				case byte[] b:
					return Utility.Stringify(b);
				case ushort s:
					// Adds hex digits: ushort 255 prints "255 [0xFF]" and uint 4096 prints "4096
					// [0x1000]". A uint member named Timestamp also gets a date from
					// Utility.DateTimeFromSNTP.
					return $"{s} [0x{s:X2}]";
				case uint i:
					return $"{i} [0x{i:X4}]" + (memberName == "Timestamp" ? " " + Utility.DateTimeFromSNTP(i).ToString() : ""); 
				default:
					return o.ToString();
			}
		}
	}

	static class MemberInfoExtensions
	{
		internal static object TryGetValue(this MemberInfo member, object element)
		{
			try
			{
				if (member is FieldInfo)
					return ((FieldInfo)member).GetValue(element);
				if (member is PropertyInfo)
					return ((PropertyInfo)member).GetValue(element);

				throw new Exception("Nor field neither property");
			}
			catch (Exception E)
			{
				// Failed reads, including a throwing property getter, are returned as text instead
				// of raised.
				return "{" + E.Message + "}";
			}
		}
	}
}
