/*
 * Holds a fixed device list and a stored selection. The constructor adds two PairViewModelDD
 * entries through the one-argument constructor, so each keeps the default busy, error and progress
 * state. SelectedDevice stays null until it is assigned.
 */
using System.Collections.ObjectModel;
namespace SYBENO.DesignData
{
	public class ScanViewModelDD
	{
		private PairViewModelDD selectedDevice;

		private bool scannerIsRefreshing;

		/// <summary>
		/// Readonly, so this collection object never changes after construction, though its items
		/// can be added or removed.
		/// </summary>
		private readonly ObservableCollection<PairViewModelDD> devices;

		public ObservableCollection<PairViewModelDD> Devices
		{
			get
			{
				return this.devices;
			}
		}

		public PairViewModelDD SelectedDevice
		{
			get
			{
				return this.selectedDevice;
			}
			set
			{
				this.selectedDevice = value;
			}
		}

		public bool ScannerIsRefreshing
		{
			get
			{
				return this.scannerIsRefreshing;
			}
			set
			{
				this.scannerIsRefreshing = value;
			}
		}

		public ScanViewModelDD()
		{
			this.devices = new ObservableCollection<PairViewModelDD>();
			this.Devices.Add(new PairViewModelDD("BLE!HC-08#01:23:45:67:89:00"));
			this.Devices.Add(new PairViewModelDD("BLE!HC-08#34:45:67:89:00:11"));
		}
	}
}
