using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace MITEVEX.Utility.Core
{
	/// <summary>
	/// FW and MITEVEX start out empty, never null, unless a setter or the deserializer replaces
	/// them.
	/// </summary>
	public class Updater
	{
		public List<Release> FW { get; set; }
		public List<Release> SW { get; set; }

		public Updater()
		{
			this.FW = new List<Release>();
			this.SW = new List<Release>();
		}
	}

	public class Release
	{
		[JsonProperty("type")]
		public string ProductCode { get; set; }
		[JsonProperty("currentVersion")]
		public string CurrentVersion { get; set; }

		[JsonProperty("currentProtocol")]
		public string CurrentProtocol { get; set; }
		
		/// <summary>
		/// No JsonProperty attribute, so the JSON key "URL" is used as is.
		/// </summary>
		public string URL { get; set; }

		public int CurrentProtocolParsed
		{
			get
			{
				// A missing or non-numeric protocol gives 0.
				if (int.TryParse(CurrentProtocol, out int p))
					return p;
				return 0;
			}
		}
	}
}
