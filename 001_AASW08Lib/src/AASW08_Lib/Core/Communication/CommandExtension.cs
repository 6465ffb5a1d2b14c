/*
 * Copies a byte array into a new array through Array.Clone.
 */
namespace AASW08_Lib.Core.Communication
{
    public static class CommandExtension
	{
		public static byte[] Clona(this byte[] original)
		{
			return original.Clone() as byte[];
		}
	}
}
