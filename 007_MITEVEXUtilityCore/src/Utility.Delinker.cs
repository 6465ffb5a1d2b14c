using System;

namespace MITEVEX.Utility.Core
{
	public static partial class Utility
	{
		/// <summary>
		/// The parts of a text that holds a link, <c>before &lt;a href="url"&gt;link&lt;/a&gt; after</c>: the parts asked for, joined in
		/// their order. A text without a link is all "before".
		/// </summary>
		public static string Delinker(this string text, bool before = false, bool link = false, bool url = false, bool after = false)
		{
			text = text ?? string.Empty;
			string partBefore = text, partLink = string.Empty, partUrl = string.Empty, partAfter = string.Empty;

			int open = text.IndexOf("<a ", StringComparison.OrdinalIgnoreCase);
			int openEnd = open < 0 ? -1 : text.IndexOf('>', open);
			int close = openEnd < 0 ? -1 : text.IndexOf("</a>", openEnd, StringComparison.OrdinalIgnoreCase);
			if (close >= 0)
			{
				partBefore = text.Substring(0, open);
				partLink = text.Substring(openEnd + 1, close - openEnd - 1);
				partAfter = text.Substring(close + 4);

				string tag = text.Substring(open, openEnd - open);
				int href = tag.IndexOf("href=", StringComparison.OrdinalIgnoreCase);
				if (href >= 0)
				{
					string value = tag.Substring(href + 5).TrimStart();
					char quote = value.Length > 0 && (value[0] == '"' || value[0] == '\'') ? value[0] : ' ';
					value = quote == ' ' ? value : value.Substring(1);
					int end = value.IndexOf(quote);
					partUrl = end < 0 ? value : value.Substring(0, end);
				}
			}

			return (before ? partBefore : string.Empty) + (link ? partLink : string.Empty) + (url ? partUrl : string.Empty) + (after ? partAfter : string.Empty);
		}
	}
}
