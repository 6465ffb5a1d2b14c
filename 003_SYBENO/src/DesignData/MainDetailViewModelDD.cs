/*
 * Returns fixed values for binding: status flags, a progress of 33 with its message, an icon glyph
 * and report banner names, plus two titles looked up in LanguageManager by numeric key.
 */
using EVVARIO.Models;
using MITEVEX.Lang.Core;
namespace SYBENO.DesignData
{
	public class MainDetailViewModelDD
	{
		public string AnalysisMode
		{
			get
			{
				// The lookup runs on every read, so the text follows whatever
				// LanguageManager.Instance returns at that moment.
				return LanguageManager.Instance[3139, false];
			}
		}

		public bool IsBootstrapped
		{
			get
			{
				return true;
			}
		}

		public bool IsBusyOrInvalidSettings
		{
			get
			{
				return true;
			}
		}

		public bool ProgressUnspecified
		{
			get
			{
				return true;
			}
		}

		public int Progress
		{
			get
			{
				return 33;
			}
		}

		public string ProgressMessage
		{
			get
			{
				return "Operation in progress...";
			}
		}

		public string DeviceIcon
		{
			get
			{
				return "󱨦";
			}
		}

		public AnalysisSettingsViewModelDD SettingsVM
		{
			get
			{
				// Each read creates a new AnalysisSettingsViewModelDD, so two reads never return
				// the same instance.
				return new AnalysisSettingsViewModelDD();
			}
		}

		public bool Busy
		{
			get
			{
				return false;
			}
		}

		public bool IsChanged
		{
			get
			{
				return false;
			}
		}

		public string AnalysisStartTitle
		{
			get
			{
				return LanguageManager.Instance[3118, false];
			}
		}

		public string ReportBannerFile
		{
			get
			{
				return "car";
			}
		}

		public string ReportBannerFileNameOnly
		{
			get
			{
				return "car";
			}
		}
	}
}
