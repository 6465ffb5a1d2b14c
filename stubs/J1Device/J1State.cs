// Stand-in for a J1 analyzer: the device state that the stand-in's rpcs read and change.
namespace J1Device
{
	public class J1State
	{
		private readonly object _lock = new object();

		public uint Battery { get; set; } = 80;
		public bool Charging { get; set; }
		public bool Diluter { get; set; }

		/// <summary>
		/// Set by RebootSet: the J1 restarts, into firmware update mode when the request asks for it.
		/// </summary>
		public int Reboots { get; private set; }
		public bool UpdateMode { get; private set; }
		public uint RebootTimeout { get; private set; }

		public void Reboot(bool update, uint timeout)
		{
			lock (_lock)
			{
				Reboots++;
				UpdateMode = update;
				RebootTimeout = timeout;
			}
		}
	}
}
