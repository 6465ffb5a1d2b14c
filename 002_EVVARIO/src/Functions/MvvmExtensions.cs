/*
 * Builds MvvmCross presentation hints and exposes typed app preferences. The extension method
 * clears five known keys in an existing hint's data dictionary, then writes one value for the
 * chosen action plus a depth, so whoever reads the dictionary sees only the current request.
 * PrefProvider is a singleton created on first access. It resolves the preference service from the
 * MvvmCross IoC container once and turns stored integers, strings and flags into enums, nullable
 * values and a report settings object, passing a default to each read.
 */
using System;
using AASW08_Lib.Core.Data.Analyzer;
using EVVARIO.ViewModels;
using MvvmCross;
using MvvmCross.ViewModels;
using MITEVEX.Utility.Core;
using static EVVARIO.Functions.MvvmExtension;

namespace EVVARIO.Functions
{
	public static class MvvmExtension
	{
		public enum e_MvxAction
		{
			ToggleMasterMenu,
			GoBackFullScreen,
			GoBackContentPage,
			PopToRoot
		}

		public static readonly string MVVM_MASTER_ENABLE_HINT_KEY = "MVVM_MASTER_ENABLE_HINT_KEY";
		public static readonly string MVVM_GO_BACK_FULLSCREEN_HINT_KEY = "MVVM_GO_BACK_FULLSCREEN_HINT_KEY";
		public static readonly string MVVM_POP_TO_ROOT = "MVVM_POP_TO_ROOT";
		public static readonly string MVVM_GO_BACK_CONTENTPAGE_HINT_KEY = "MVVM_GO_BACK_CONTENTPAGE_HINT_KEY";
		public static readonly string MVVM_GO_BACK_CONTENTPAGE_DEPTH_HINT_KEY = "MVVM_GO_BACK_CONTENTPAGE_DEPTH_HINT_KEY";

		/// <summary>
		/// The hint's data must already hold all five keys. At the first missing key the method
		/// logs and returns, leaving the earlier keys nulled and no action written.
		/// ToggleMasterMenu stores the caller's string as given, which may be null. The other
		/// handled actions store true.ToString(). For example, GoBackContentPage with depth 2
		/// leaves GO_BACK_CONTENTPAGE as "True", DEPTH as "2" and the other keys null.
		/// </summary>
		public static void SetPresentationHints(this MvxPresentationHint hints, e_MvxAction action, int contentPageBackDepth, string masterMenuToggleValue=null)
		{
			if (hints?.Body?.Data == null)
			{
				Logger.E("presentationHint");
				return;
			}
			// Every key is nulled first so values left from an earlier use of the same hint object
			// cannot mix with the new action.
			if (hints.Body.Data.ContainsKey(MVVM_MASTER_ENABLE_HINT_KEY))
			{
				hints.Body.Data[MVVM_MASTER_ENABLE_HINT_KEY] = null;
			}
			else
			{
				Logger.E("no key, "+ MVVM_MASTER_ENABLE_HINT_KEY);
				return;
			}
			if (hints.Body.Data.ContainsKey(MVVM_GO_BACK_FULLSCREEN_HINT_KEY))
			{
				hints.Body.Data[MVVM_GO_BACK_FULLSCREEN_HINT_KEY] = null;
			}
			else
			{
				Logger.E("no key, "+ MVVM_GO_BACK_FULLSCREEN_HINT_KEY);
				return;
			}
			if (hints.Body.Data.ContainsKey(MVVM_POP_TO_ROOT))
			{
				hints.Body.Data[MVVM_POP_TO_ROOT] = null;
			}
			else
			{
				Logger.E("no key, "+ MVVM_POP_TO_ROOT);
				return;
			}
			if (hints.Body.Data.ContainsKey(MVVM_GO_BACK_CONTENTPAGE_HINT_KEY))
			{
				hints.Body.Data[MVVM_GO_BACK_CONTENTPAGE_HINT_KEY] = null;
			}
			else
			{
				Logger.E("no key, "+ MVVM_GO_BACK_CONTENTPAGE_HINT_KEY);
				return;
			}
			if (hints.Body.Data.ContainsKey(MVVM_GO_BACK_CONTENTPAGE_DEPTH_HINT_KEY))
			{
				hints.Body.Data[MVVM_GO_BACK_CONTENTPAGE_DEPTH_HINT_KEY] = null;
			}
			else
			{
				Logger.E("no key, "+ MVVM_GO_BACK_CONTENTPAGE_DEPTH_HINT_KEY);
				return;
			}
			switch (action)
			{
				case e_MvxAction.ToggleMasterMenu:
					hints.Body.Data[MVVM_MASTER_ENABLE_HINT_KEY] = masterMenuToggleValue;
					break;
				case e_MvxAction.GoBackFullScreen:
					hints.Body.Data[MVVM_GO_BACK_FULLSCREEN_HINT_KEY] = true.ToString();
					break;
				case e_MvxAction.PopToRoot:
					hints.Body.Data[MVVM_POP_TO_ROOT] = true.ToString();
					break;
				case e_MvxAction.GoBackContentPage:
					hints.Body.Data[MVVM_GO_BACK_CONTENTPAGE_HINT_KEY] = true.ToString();
					break;
				// An unhandled action returns before the depth is written, so every key stays
				// null.
				default:
					Logger.E("not considered action,"+ action.ToString());
					return;
			}
			hints.Body.Data[MVVM_GO_BACK_CONTENTPAGE_DEPTH_HINT_KEY] = contentPageBackDepth.ToString();
		}
	}

	public sealed class PrefProvider
	{
		private static PrefProvider _instance;

		public static PrefProvider Instance
		{
			get
			{
				if (_instance == null) _instance = new PrefProvider();
				return _instance;
			}
		}

		// BACKING
		EVVARIO.Services.IPrefService? prefSvc => _prefSvc ?? (_prefSvc = Mvx.IoCProvider.Resolve<EVVARIO.Services.IPrefService>());
		/// <summary>
		/// Filled by prefSvc on first use and reused afterwards. While it is null, the members that
		/// use ?. read as null or do nothing.
		/// </summary>
		EVVARIO.Services.IPrefService? _prefSvc;

		// ------------------------------
		//  friendly properties
		// ------------------------------
		public DEALER_ENUM? DealerLast
		{
			get
			{
				// -1 marks "nothing stored". If the service is missing, r is null, the comparison
				// is false and the result is null. Stored values are cast through byte before
				// becoming the enum.
				var r = this.prefSvc?.Get<Prefs.APP_LAST_DEALER>(-1);
				if (r >= 0)
					return (DEALER_ENUM)(byte)(r.Value);
				return null;
			}
		}

		/// <summary>
		/// A null dealer stores -1 under APP_LAST_DEALER only and keeps the remembered dealer and
		/// family. A non-null dealer also updates the remembered dealer. The remembered family
		/// changes only when family is not the default enum value.
		/// </summary>
		public void DealerLastSet(e_AnalyzerType family, DEALER_ENUM? dealer)
		{
			var payload = -1;
			if (dealer.HasValue)
			{
				payload = (int)dealer.Value;
				this.prefSvc?.Set<Prefs.APP_LAST_DEALER_REMEMBER>(payload);

				if (family != default(e_AnalyzerType))
					this.prefSvc?.Set<Prefs.APP_LAST_FAMILY_REMEMBER>((int)family);
			}
			this.prefSvc?.Set<Prefs.APP_LAST_DEALER>(payload);
		}

		public mitevex.j1grpc.J1Country J1CountryLastRemember
		{
			get
			{
				// Returns the enum's default when nothing is stored or the service is missing.
				var r = this.prefSvc?.Get<Prefs.APP_LAST_J1COUNTRY_REMEMBER>(-1);
				if (r >= 0)
					return (mitevex.j1grpc.J1Country)(r.Value);
				return default(mitevex.j1grpc.J1Country);
			}
			set
			{
				// Zero and negative values are ignored, so the default country never overwrites a
				// remembered one.
				if ((int)value > 0)
					this.prefSvc?.Set<Prefs.APP_LAST_J1COUNTRY_REMEMBER>((int)(value));
			}
		}

		public DEALER_ENUM? DealerLastRemember
		{
			get
			{
				var r = this.prefSvc?.Get<Prefs.APP_LAST_DEALER_REMEMBER>(-1);
				if (r >= 0)
					return (DEALER_ENUM)(byte)(r.Value);
				return null;
			}
		}

		/// <summary>
		/// A stored 0, which is also the read default, maps to default(e_AnalyzerType), the same
		/// value DealerLastSet treats as "no family".
		/// </summary>
		public e_AnalyzerType FamilyLastRemember => (e_AnalyzerType)(byte)prefSvc.Get<Prefs.APP_LAST_FAMILY_REMEMBER>(0);

		/// <summary>
		/// On non-Windows platforms the fallback banner path comes from the library constant
		/// instead of Constants.BannerPdf. A blank stored banner falls back to that path as well.
		/// The remaining arguments are positional and must follow the ReportSettings constructor
		/// order. Unset values give 500 samples per file, tick time 1, a separator chosen by the
		/// last dealer, start and stop dates built from 0 ticks, empty company fields, a
		/// per-instrument split and the standard CSV flow.
		/// </summary>
		public AASW08_Lib.Core.Report.ReportSettings ReportSettings(EVVARIO.Interfaces.IUtilInfo uinfo)
		{
			string? path = Constants.BannerPdf;

			// On xamarin, the storage is app related: not user, so must replace banner path ..
			if (uinfo.RuntimePlatform != EVVARIO.Interfaces.e_RuntimePlatform.Windows)
			{
				// ..in such cases, let's take what core gives us as default).
				path = AASW08_Lib.Core.LibConstants.BannerPdfPath;
			}
			var banner = this.prefSvc.Get<Prefs.APP_REPORT_BANNER_PATH>(path, true);

			if (string.IsNullOrWhiteSpace(banner)) banner = path;

			return new AASW08_Lib.Core.Report.ReportSettings(
				banner,

				this.prefSvc.Get<Prefs.APP_REPORT_CSV_SAMPLES_PER_FILE>(500),
				this.prefSvc.Get<Prefs.APP_REPORT_CSV_TICKTIME>(1),
				this.prefSvc.Get<Prefs.APP_REPORT_CSV_SEPARATOR>(Constants.CsvSeparator(DealerLast), false),
				DataStructsFunctions.DatetimeFromTicks(this.prefSvc.Get<Prefs.APP_REPORT_CSV_STARTDATE>((long)0)),
				DataStructsFunctions.DatetimeFromTicks(this.prefSvc.Get<Prefs.APP_REPORT_CSV_STOPDATE>((long)0)),

				this.prefSvc.Get<Prefs.APP_REPORT_COMPANY_ENABLED>(true),
				this.prefSvc.Get<Prefs.APP_REPORT_COMPANY>("", true),
				this.prefSvc.Get<Prefs.APP_REPORT_COMPANY_ADDRESS1>("", true),
				this.prefSvc.Get<Prefs.APP_REPORT_COMPANY_ADDRESS2>("", true),
				this.prefSvc.Get<Prefs.APP_REPORT_COMPANY_ADDRESS3>("", true),
				this.prefSvc.Get<Prefs.APP_REPORT_COMPANY_PHONE>("", true),

				(AASW08_Lib.Core.Report.AnalyzerReportFileCreationType)this.prefSvc.Get<Prefs.APP_REPORT_SPLIT_STRATEGY>((int)(AASW08_Lib.Core.Report.AnalyzerReportFileCreationType.ByInstrument)),
				this.prefSvc.Get<Prefs.APP_REPORT_FILENAME_ADD_TIMESTAMP>(true),
				this.prefSvc.Get<Prefs.APP_REPORT_EXPORT_ANALYZER_DATA>(true),
				this.prefSvc.Get<Prefs.APP_REPORT_EXPORT_PLANT_DATA>(true),
				this.prefSvc.Get<Prefs.APP_REPORT_EXPORT_SAMPLES>(true),
				this.prefSvc.Get<Prefs.APP_REPORT_EXPORT_PLANT_MEASURES>(true),
				this.prefSvc.Get<Prefs.APP_REPORT_EXPORT_AVG_SAMPLE>(true),

				(AASW08_Lib.Core.Report.CSV_REPORT_TYPE_FORMAT)this.prefSvc.Get<Prefs.APP_REPORT_CSV_FLOW>((int)(AASW08_Lib.Core.Report.CSV_REPORT_TYPE_FORMAT.Standard)),
				this.prefSvc.Get<Prefs.APP_REPORT_H2_SKIP_AZ>(false)
			);
		}

		public bool DataLoggerPc => this.prefSvc.Get<Prefs.APP_DATALOGGER_PC>(false);

		/// <summary>
		/// Returns true only when h2 is set and the stored H2 logger mode index names an entry
		/// whose Enum is PERIODIC. For example, a stored 1 with dls[1] PERIODIC gives true, and a
		/// stored index past the list end gives false. Any exception is logged and yields false.
		/// </summary>
		public bool H2Periodic(bool h2)
		{
			try
			{
				if (h2)
				{
					var dls = Constants.DataLoggerModesForH2();

					for (int j = 0; j < dls.Count; j++)
					{
						if (
								j == this.prefSvc.Get<Prefs.APP_H2_DATALOGGER_MODE>(0)
								&&
								dls[j].Enum == AASW08_Lib.Core.Data.Analyzer.e_DataLoggerModesU.PERIODIC
							)
						{
							return true;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.E(ex, "H2Periodic, h2: {0}", new object[] { h2 });
			}

			return false;
		}

		/// <summary>
		/// Uses the same defaults as ReportSettings, so both readers agree when nothing is stored.
		/// </summary>
		public int GeneralCSVSamplesPerFile => this.prefSvc.Get<Prefs.APP_REPORT_CSV_SAMPLES_PER_FILE>(500);
		public string GeneralCSVSeparator => this.prefSvc.Get<Prefs.APP_REPORT_CSV_SEPARATOR>(Constants.CsvSeparator(DealerLast), false);

		public string? Username => this.prefSvc.Get<Prefs.API_LOGIN_EMAIL>("", true);
		public bool SurnameFirst => this.prefSvc.Get<Prefs.APP_SURNAME_FIRST>(true);

		/// <summary>
		/// Reads empty when unset. Both the getter and the setter do nothing useful until the
		/// service resolves.
		/// </summary>
		public string? BackupFullPath { get => this.prefSvc?.Get<Prefs.APP_BACKUP_FULL_PATH>("", true); set => this.prefSvc?.Set<Prefs.APP_BACKUP_FULL_PATH>(value); }
		public bool BackupEnabled { get => this.prefSvc.Get<Prefs.APP_BACKUP_FULL_ENABLED>(false); set => this.prefSvc?.Set<Prefs.APP_BACKUP_FULL_ENABLED>(value); }
		/// <summary>
		/// Defaults to 180 when nothing is stored.
		/// </summary>
		public int BackupDays { get => this.prefSvc.Get<Prefs.APP_BACKUP_FULL_PERIOD>(180); set => this.prefSvc?.Set<Prefs.APP_BACKUP_FULL_PERIOD>(value); }

		/// <summary>
		/// The rule is stored as an int and read back through a byte cast into the enum; unset
		/// reads as 0.
		/// </summary>
		public Prefs.APP_ARCHIVE_UPLOAD_RULE.e_ArchiveUploadRule ArchiveUploadRule { get => (Prefs.APP_ARCHIVE_UPLOAD_RULE.e_ArchiveUploadRule)(byte)prefSvc.Get<Prefs.APP_ARCHIVE_UPLOAD_RULE>(0); set => prefSvc?.Set<Prefs.APP_ARCHIVE_UPLOAD_RULE>((int)(byte)value); }
	}
}
