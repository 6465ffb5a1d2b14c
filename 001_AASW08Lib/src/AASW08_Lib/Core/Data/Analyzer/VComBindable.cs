/*
 * Base class for the record wrappers, converting marshal-compatible types to and from byte arrays
 * through unmanaged memory.
 */
using System;
using System.Runtime.InteropServices;

namespace AASW08_Lib.Core.Data.Analyzer
{
	public class VComBindable
	{
		public byte[] ToRawByte<T>(T instance)
		{
			int num = Marshal.SizeOf(typeof(T));
			byte[] array = new byte[num];
			IntPtr intPtr = Marshal.AllocHGlobal(num);
			// Zeroes the unmanaged buffer first, because StructureToPtr with fDeleteOld true frees
			// whatever the buffer already holds.
			Marshal.Copy(array, 0, intPtr, num);
			try
			{
				Marshal.StructureToPtr(instance, intPtr, fDeleteOld: true);
				Marshal.Copy(intPtr, array, 0, num);
				return array;
			}
			finally
			{
				Marshal.FreeHGlobal(intPtr);
			}
		}

		/// <summary>
		/// With subSize 0 the whole array is read from offset 0. Otherwise subSize bytes are read
		/// starting at index * subSize, e.g. index 3 and subSize 16 read bytes 48 to 63. Null or
		/// empty input returns default(T).
		/// </summary>
		public T FromRawByte<T>(byte[] rawData, int index, int subSize)
		{
			T output = default(T);
			if (rawData == null || rawData.Length == 0)
			{
				return output;
			}
			IntPtr intPtr = Marshal.AllocHGlobal((subSize > 0) ? subSize : rawData.Length);
			try
			{
				Marshal.Copy(rawData, index * subSize, intPtr, (subSize > 0) ? subSize : rawData.Length);
				output = Marshal.PtrToStructure<T>(intPtr);
				return output;
			}
			finally
			{
				Marshal.FreeHGlobal(intPtr);
			}
		}

		public T FromRawByte<T>(byte[] rawData)
		{
			return FromRawByte<T>(rawData, 0, 0);
		}
	}
}
