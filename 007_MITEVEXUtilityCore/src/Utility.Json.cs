using Newtonsoft.Json;

namespace MITEVEX.Utility.Core
{
	public static partial class Utility
	{
		/// <summary>
		/// JSON of <paramref name="value"/>, indented or not, with or without the null members.
		/// </summary>
		public static string SerializeObject(object value, bool indented, bool ignoreNulls)
		{
			return JsonConvert.SerializeObject(value, indented ? Formatting.Indented : Formatting.None,
				new JsonSerializerSettings { NullValueHandling = ignoreNulls ? NullValueHandling.Ignore : NullValueHandling.Include });
		}
	}
}
