/*
 * Reports a machine identifier and this process's memory use, using WMI queries and
 * System.Diagnostics. The identifier joins the first non-null processor id with the first non-null
 * volume serial of a disk with DriveType 3 (local disk). It is cached in a static field shared by
 * all instances. Memory reporting keeps one Process object per instance and refreshes it on later
 * calls.
 */
using System.Management;

namespace SYBENO.Interfaces
{
	/// <summary>
	/// WPF implementation of ISystemInfo
	/// </summary>
	public class SystemInfo : SW.ACL.ISystemInfo
	{
		private static string _systemId = null;
		System.Diagnostics.Process _process;

		/// <summary>
		/// Gets the system identifier.
		/// </summary>
		/// <returns></returns>
		public string GetSystemId()
		{
			// If both WMI queries find nothing, the cached id stays empty, so the queries run
			// again on every call.
			if (string.IsNullOrWhiteSpace(_systemId))
			{
				_systemId = GetCpuId() + GetPartition();
			}

			return _systemId;
		}

		/// <summary>
		/// Gets the memory usage.
		/// </summary>
		/// <returns></returns>
		public string GetMemoryUsage()
		{
			if (_process == null)
			{
				_process = System.Diagnostics.Process.GetCurrentProcess();
			}
			else
			{
				// Process caches its counters on first read, so without Refresh later calls would
				// repeat the first value.
				_process.Refresh();
			}

			// Formats with group separators from the current culture, e.g. 123456789 becomes
			// "123,456,789" under en-US.
			return "Windows memory usage: " + _process.PrivateMemorySize64.ToString("#,##0");
		}

		#region Private methods
		private static string GetCpuId()
		{
			string cpuId = "";
			ManagementObjectSearcher mosProcessor = new ManagementObjectSearcher("SELECT ProcessorId FROM Win32_Processor");
			foreach (ManagementObject moProcessor in mosProcessor.Get())
			{
				if (moProcessor["ProcessorId"] != null)
				{
					cpuId = moProcessor["ProcessorId"].ToString();
					break;
				}
			}

			return cpuId;
		}

		private static string GetPartition()
		{
			string systemDriveSerialNumber = "";
			ManagementObjectSearcher mosLogicalDisk = new ManagementObjectSearcher("SELECT VolumeSerialNumber FROM Win32_LogicalDisk WHERE DriveType = 3");
			foreach (ManagementObject moLogicalDisk in mosLogicalDisk.Get())
			{
				if (moLogicalDisk["VolumeSerialNumber"] != null)
				{
					systemDriveSerialNumber = moLogicalDisk["VolumeSerialNumber"].ToString();
					break;
				}
			}

			return systemDriveSerialNumber;
		}

		/// <summary>
		/// Returns the first non-null baseboard serial, or an empty string if none is found.
		/// </summary>
		private static string GetBaseBoardId()
		{
			string baseBoardId = "";
			ManagementObjectSearcher mosBaseBoard = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BaseBoard");
			foreach (ManagementObject moBase in mosBaseBoard.Get())
			{
				if (moBase["SerialNumber"] != null)
				{
					baseBoardId = moBase["SerialNumber"].ToString();
					break;
				}
			}

			return baseBoardId;
		}
		#endregion
	}
}
