using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace MITEVEX.Utility.Core
{
	/// <summary>
	/// Helpers shared by every part: byte dumps for the logs, timed locks, device time stamps,
	/// raw struct marshalling and JSON.
	/// </summary>
	public static partial class Utility
	{
		private static readonly DateTime SNTP_EPOCH = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		// LOG ---------------------------------------------------------------------------------
		/// <summary>
		/// Hex dump of a frame: its length in three digits and a space, then the bytes in hex
		/// (upper case unless <paramref name="upper"/> is false); with <paramref name="cut"/> only the
		/// first bytes are shown, followed by "..".
		/// </summary>
		public static string Stringify(byte[] raw, int? cut = null, bool upper = true)
		{
			if (raw == null)
				return "null";
			var shown = cut.HasValue && cut.Value < raw.Length ? raw.Take(cut.Value).ToArray() : raw;
			var sb = new StringBuilder(raw.Length.ToString("D3")).Append(' ');
			foreach (var b in shown)
				sb.Append(b.ToString(upper ? "X2" : "x2"));
			if (shown.Length < raw.Length)
				sb.Append("..");
			return sb.ToString();
		}

		// LOCK ---------------------------------------------------------------------------------
		/// <summary>
		/// Runs the action under the lock of <paramref name="locker"/>; false when the lock was not
		/// taken within the time.
		/// </summary>
		public static bool SafeLocker(object locker, int timeoutMs, Action action)
		{
			bool taken = false;
			try
			{
				Monitor.TryEnter(locker, timeoutMs, ref taken);
				if (!taken)
					return false;
				action();
				return true;
			}
			finally
			{
				if (taken)
					Monitor.Exit(locker);
			}
		}

		// TIME ---------------------------------------------------------------------------------
		/// <summary>
		/// Seconds since 1900-01-01 UTC (the SNTP era 0 count), shifted by <paramref name="offsetSeconds"/>.
		/// </summary>
		public static DateTime DateTimeFromSNTP(uint seconds, int offsetSeconds = 0)
		{
			return SNTP_EPOCH.AddSeconds((double)seconds + offsetSeconds);
		}

		public static uint DateTimeToSNTP(DateTime dateTime)
		{
			return (uint)(dateTime.ToUniversalTime() - SNTP_EPOCH).TotalSeconds;
		}

		/// <summary>
		/// J1 analyzers stamp their records (Dataora) in seconds since 1970-01-01 of their local clock.
		/// </summary>
		public static long DateTimeToJ1(DateTime dateTime)
		{
			return (long)(dateTime - new DateTime(1970, 1, 1)).TotalSeconds;
		}

		public static DateTime DateTimeFromJ1(long dataora)
		{
			return new DateTime(1970, 1, 1).AddSeconds(dataora);
		}

		// RAW ---------------------------------------------------------------------------------
		/// <summary>
		/// Struct from its device bytes, read at <paramref name="offset"/>; missing bytes read as 0.
		/// </summary>
		public static T FromRawByte<T>(byte[] raw, int offset = 0) where T : struct
		{
			int size = Marshal.SizeOf<T>();
			var buffer = new byte[size];
			if (raw != null && offset < raw.Length)
				Array.Copy(raw, offset, buffer, 0, Math.Min(size, raw.Length - offset));
			var handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return Marshal.PtrToStructure<T>(handle.AddrOfPinnedObject());
			}
			finally
			{
				handle.Free();
			}
		}

		/// <summary>
		/// Device bytes of a struct, written at <paramref name="offset"/> of a buffer of
		/// <paramref name="length"/> bytes (0: the struct's own size).
		/// </summary>
		public static byte[] ToRawByte<T>(T value, int offset = 0, int length = 0) where T : struct
		{
			int size = Marshal.SizeOf<T>();
			var raw = new byte[Math.Max(length, offset + size)];
			var ptr = Marshal.AllocHGlobal(size);
			try
			{
				Marshal.StructureToPtr(value, ptr, false);
				Marshal.Copy(ptr, raw, offset, size);
			}
			finally
			{
				Marshal.FreeHGlobal(ptr);
			}
			return raw;
		}

		// JSON ---------------------------------------------------------------------------------
		public static string SerializeObject(object value)
		{
			return JsonConvert.SerializeObject(value);
		}

		public static T DeserializeObject<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json);
		}

		// FILES ---------------------------------------------------------------------------------
		/// <summary>
		/// The name with every character that a file name cannot hold replaced by '_'.
		/// </summary>
		public static string SafeFileName(string name)
		{
			var invalid = Path.GetInvalidFileNameChars().Concat(new[] { '<', '>', ':', '"', '/', '\\', '|', '?', '*' }).ToArray();
			return new string((name ?? string.Empty).Select(c => invalid.Contains(c) ? '_' : c).ToArray());
		}
	}
}
