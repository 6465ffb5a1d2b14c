namespace MITEVEX.Utility.Core
{
	public static partial class Utility
	{
		/// <summary>
		/// The text cut to at most maxLength characters.
		/// </summary>
		public static string Trim(this string text, int maxLength)
		{
			if (text == null || text.Length <= maxLength)
				return text;
			return text.Substring(0, maxLength);
		}

		/// <summary>
		/// The text on one line (line breaks as spaces), cut to at most maxLength characters.
		/// </summary>
		public static string Linefy(this string text, int maxLength = int.MaxValue)
		{
			return text?.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ').Trim(maxLength);
		}
	}
}
