/*
 * Holds one CONFIGURATION_7 struct decoded from raw bytes. ToRawByte encodes it back, and Copy
 * builds a new instance by round-tripping through that encoding.
 */
using MITEVEX.VCom;

namespace AASW08_Lib.Core.Data.Analyzer
{
	// User DataStructs.CONFIGURATION_7 structre
	public class Configuration7 : VComBindable
	{
		DataStructs.CONFIGURATION_7 configuration7;

		#region Methods
		public Configuration7(byte[] rawData)
		{
			configuration7 = this.FromRawByte<DataStructs.CONFIGURATION_7>(rawData);
		}
		public byte[] ToRawByte()
		{
			return this.ToRawByte<DataStructs.CONFIGURATION_7>(configuration7);
		}
		public Configuration7 Copy()
		{
			return new Configuration7(ToRawByte());
		}
		#endregion Methods
	}
}
