using System;

namespace MITEVEX.Utility.Core
{
	public static partial class Utility
	{
		/// <summary>
		/// The text with at least the given number of rows: empty rows are added at its end.
		/// </summary>
		public static string RowPad(string text, int rows)
		{
			text = text ?? string.Empty;
			int count = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).Length;
			for (int i = count; i < rows; i++)
				text += Environment.NewLine;
			return text;
		}
	}
}
