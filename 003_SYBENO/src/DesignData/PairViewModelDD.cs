/*
 * Wraps one Device built from a scan-info string and exposes its model and icon, together with
 * stored busy, bootstrap, error and progress values. The parameterless constructor fills these
 * with fixed values. The one-argument constructor only builds the device, leaving IsBusy and
 * Bootstrapped false, Errors null and Progress 0.
 */
using EVVARIO.Models;
using MITEVEX.Lang.Core;
namespace SYBENO.DesignData
{
	public class PairViewModelDD : BaseViewModelDD
	{
		private bool isBusy;

		private Device device;

		private bool bootstrapped;

		private string errors;

		private int progress;

		public bool IsBusy
		{
			get
			{
				return this.isBusy;
			}
			set
			{
				this.isBusy = value;
			}
		}

		public bool Bootstrapped
		{
			get
			{
				return this.bootstrapped;
			}
			set
			{
				this.bootstrapped = value;
			}
		}

		public string Errors
		{
			get
			{
				return this.errors;
			}
			set
			{
				this.errors = value;
			}
		}

		public string ConnectionStatus
		{
			get
			{
				return "Instrument Connected";
			}
		}

		public string AnalyzerName
		{
			get
			{
				// Copying the field into a local and testing it makes the getter return null
				// instead of throwing when the device is null; AnalyzerIcon does the same.
				Device device = this.device;
				if(device == null)
				{
					return null;
				}
				return device.Model;
			}
		}

		public string AnalyzerIcon
		{
			get
			{
				Device device = this.device;
				if(device == null)
				{
					return null;
				}
				return device.Icon;
			}
		}

		public string AnalyzerSerial
		{
			get
			{
				// A localized label from LanguageManager is prefixed to a fixed serial text;
				// AnalyzerFirmware builds its text the same way.
				return LanguageManager.Instance[156, false] + "XXXX-XXXX";
			}
		}

		public string AnalyzerFirmware
		{
			get
			{
				return LanguageManager.Instance[2919, false] + "2.23.0.0";
			}
		}

		public int Progress
		{
			get
			{
				return this.progress;
			}
			set
			{
				this.progress = value;
			}
		}

		public int StopVisible
		{
			get
			{
				return 14;
			}
		}

		public PairViewModelDD()
		{
			this.device = Device.CreateFromScanInfo("BLE!HC-08#54:6C:0E:4E:16:36");
			this.IsBusy = false;
			this.Errors = "7 - ATE Tag Not Detected";
			this.Bootstrapped = true;
		}

		public PairViewModelDD(string scanInfo)
		{
			this.device = Device.CreateFromScanInfo(scanInfo);
		}
	}
}
