/*
 * Holds app-wide constants and lookups keyed by dealer, analyzer family and runtime platform: file
 * names and versions, support and tutorial links, report and data-logger choices, and model codes
 * for analyzers. Many members read the last-used dealer, family and J1 country from
 * PrefProvider.Instance on every call, so their results follow those preferences with no caching.
 * The per-model methods K0 to J1 return model code strings, and ModelCode, ModelFromSerial and
 * ModelFromDescription choose among them; the icon helpers build on those three. The data-logger
 * helpers chain: DataLoggerModesForApps builds the mode list from the UNI and ADE switches,
 * DataLoggerModeOperable looks a mode up in that list, and DataLoggerModeOperable2 adds dealer,
 * time-unit and memory checks on top of it.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using AASW08_Lib.Core.Report;
using EVVARIO.Interfaces;
using MvvmCross;
using SQLite;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace EVVARIO.Functions
{
    public static partial class Constants
    {
        /// <summary>
        /// Memory size that DataLoggerModeOperable2 compares HWMemSize against; only an exact match
        /// with this value of 1 lets that method's last check return false.
        /// </summary>
        public static readonly ushort MEMORY_SLOT_BUFFER = 1;

        // Log message and codes of the app start (CoreApp, AppStart)
        public static readonly string CODETABLE = "EVVARIO start";
        public static readonly string CODE000 = "CODE000";
        public static readonly string CODE009 = "CODE009";

        public static readonly string DB_FILE = "AASW15db.sqlite";

        // The database of the versions before the encryption: copied into DB_FILE, then kept with another extension.
        public static readonly string DB_FILE_BAK = "AASW15db_plain.sqlite";

        public static readonly string SVN_NUMBER = "1.2.1";

        /// <summary>
        /// An e-mail address: something, @, a domain with a dot.
        /// </summary>
        public static readonly string EMAIL_PATTERN = @"[^@]+@[^\.]+\..+";
        public static readonly int VERSION_DB_SCHEMA = 8;

        /// <summary>
        /// Not readonly, unlike the fields above: any code can reassign it at run time, and every
        /// later reader sees the new value.
        /// </summary>
        public static string J1_MIN_FW_VER = "1.3.0";

        /// <summary>
        /// Also writable shared state; it stays 0 until some code assigns it.
        /// </summary>
        public static uint J1_SDK_VER = 0;

        /// <summary>
        /// Gives the same product code for Android, iOS and Windows; any other platform value
        /// throws NotImplementedException naming that platform, so callers must pass one of those
        /// three.
        /// </summary>
        public static string PRODUCT_CODE(e_RuntimePlatform platform)
        {
            switch (platform)
            {
                case e_RuntimePlatform.Android:
                    return "EVVARIO";
                case e_RuntimePlatform.iOS:
                    return "EVVARIO";
                case e_RuntimePlatform.Windows:
                    return "EVVARIO";
                default:
                    throw new NotImplementedException("PRODUCT_CODE for platform: " + platform.ToString() + " ");
            }
        }

        /// <summary>
        /// Resolves IUtilInfo from the MvvmCross IoC provider on each get; if the provider or the
        /// resolved service is null, the platform falls back to Windows. All three known platforms
        /// map to one protocol string, and any other value throws, with the message built by
        /// resolving the platform a second time.
        /// </summary>
        public static string PROTOCOL_NUMBER
        {
            get
            {
                switch (MvvmCross.Mvx.IoCProvider?.Resolve<IUtilInfo>()?.RuntimePlatform ?? e_RuntimePlatform.Windows)
                {
                    case e_RuntimePlatform.Android:
                    case e_RuntimePlatform.iOS:
                    case e_RuntimePlatform.Windows:
                        return "1.2.0";
                    default:
                        throw new NotImplementedException("PROTOCOL_NUMBER for platform: " + (MvvmCross.Mvx.IoCProvider?.Resolve<IUtilInfo>()?.RuntimePlatform ?? e_RuntimePlatform.Windows).ToString() + " ");
                }
            }
        }

        /// <summary>
        /// Builds a file-dialog filter in description|patterns form: the translated label at
        /// LanguageManager entry 3727, then the JPEG and PNG extensions separated by semicolons.
        /// </summary>
        public static string DialogImagesFilter
        {
            get
            {
                return LanguageManager.Instance[3727] + "|*.jpg;*.jpeg;*.png";
            }
        }

        /// <summary>
        /// Always yields an empty string.
        /// </summary>
        public static string EVAL_WINDOWS
        {
            get
            {
                return "";
            }
        }

        public static string BugReportRecipient
        {
            get
            {
                return "bugreport@vendor.example";
            }
        }

        /// <summary>
        /// Only NL_DRARITRA has a contact page; every other dealer and a null dealer get an empty
        /// string, so callers should treat empty as no link.
        /// </summary>
        public static string URL_CONTACT(AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM? dealerNull)
        {
            string res = "";
            if (dealerNull != null)
            {
                if (dealerNull == AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.NL_DRARITRA)
                {
                    res = "https://www.dealer-nl.example/contact";
                }
            }
            return res;
        }

        /// <summary>
        /// The two American dealers share one page, while NL_DRARITRA and I_DRARITRA_NEX each get
        /// their own; any other dealer, or null, yields an empty string.
        /// </summary>
        public static string URL_ASSISTANCE(AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM? dealerNull)
        {
            string res = "";
            if (dealerNull != null)
            {
                switch (dealerNull)
                {
                    case AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.G_DRARITRA_USA:
                    case AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.G_DRARITRA_CANADA:
                        res = "https://www.dealer-global.example/technical-service";
                        break;
                    case AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.NL_DRARITRA:
                        res = "https://www.dealer-nl.example/technical-service";
                        break;
                    case AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.I_DRARITRA_NEX:
                        res = "http://www.dealer-it.example";
                        break;
                    default:
                        break;
                }
            }
            return res;
        }

        /// <summary>
        /// Uses the same dealer grouping as URL_ASSISTANCE, with one playlist per group; unmatched
        /// or null dealers give an empty string.
        /// </summary>
        public static string URL_TUTORIAL(AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM? dealerNull)
        {
            string res = "";
            if (dealerNull != null)
            {
                switch (dealerNull)
                {
                    case (AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.G_DRARITRA_USA):
                    case (AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.G_DRARITRA_CANADA):
                        res = "https://www.youtube.com/playlist?list=PLAYLIST_ID_GLOBAL";
                        break;

                    case (AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.NL_DRARITRA):
                        res = "https://www.youtube.com/playlist?list=PLAYLIST_ID_NL";
                        break;

                    case (AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.I_DRARITRA_NEX):
                        res = "https://www.youtube.com/playlist?list=PLAYLIST_ID_IT";
                        break;

                    default:
                        break;
                }
            }
            return res;
        }

        /// <summary>
        /// GetValueOrDefault turns a null argument into the enum's zero value before the switch, so
        /// null is treated like whichever dealer has that value. The two American dealers get a
        /// fixed icon; all others defer to CustomizationUtility with false.
        /// </summary>
        public static string TUTORIAL_ICON(DEALER_ENUM? dynamicForAmericas = null)
        {
            var dynamicValue = dynamicForAmericas.GetValueOrDefault();
            switch (dynamicValue)
            {
                case (AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.G_DRARITRA_USA):
                case DEALER_ENUM.G_DRARITRA_CANADA:
                    return "global_tutorial_draritra.png";
                default:
                    return CustomizationUtility.GetTutorialIcon(false);
            }
        }

        /// <summary>
        /// Mirrors TUTORIAL_ICON. The same two dealers get translated entry 3265 and everyone else
        /// gets the customized tutorial text; null goes through GetValueOrDefault the same way.
        /// </summary>
        public static string TUTORIAL_TEXT(DEALER_ENUM? dynamicForAmericas = null)
        {
            var dynamicValue = dynamicForAmericas.GetValueOrDefault();
            switch (dynamicValue)
            {
                case (AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.G_DRARITRA_USA):
                case DEALER_ENUM.G_DRARITRA_CANADA:
                    return LanguageManager.Instance[3265];
                default:
                    return CustomizationUtility.GetTutorialTranslation(false);
            }
        }

        /// <summary>
        /// Starts from the group site and overrides it only for I_DRARITRA, I_AUTO and NL_DRARITRA,
        /// so unlike the other URL helpers it never returns an empty string. For example, null or
        /// G_DRARITRA_USA keep the group address.
        /// </summary>
        public static string URL_FOOTER(AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM? dealerNull)
        {
            string res = "http://www.vendor-group.example";
            if (dealerNull != null)
            {
                switch (dealerNull)
                {
                    case AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.I_DRARITRA:
                    case AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.I_AUTO:
                        res = "http://www.vendor-tools.example";
                        break;
                    case AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.NL_DRARITRA:
                        res = "http://www.vendor-tools-us.example";
                        break;
                    default:
                        break;
                }
            }
            return res;
        }

        /// <summary>
        /// Fixed feature switches: CustomEJ, QrMode and QrAndDataloggerMode are constant false and
        /// BugReportEnabled is constant true here, so every branch on them always goes the same
        /// way.
        /// </summary>
        public static bool CustomEJ { get { return false; } }

        /// <summary>
        /// On Windows the logo is an absolute path under the process's current directory, resolved
        /// at each call, so changing the working directory changes the result; other platforms get
        /// only the file name.
        /// </summary>
        public static string Logo(e_RuntimePlatform platform)
        {
            if (platform == e_RuntimePlatform.Windows)
                return Path.Combine(Directory.GetCurrentDirectory(), "logoEVVARIO.png");
            return "evvario_logo.png";
        }

        public static bool BugReportEnabled { get { return true; } }

        /// <summary>
        /// Returns the library's BannerPdfMobile value on every platform, Windows included.
        /// </summary>
        public static string BannerPdf { get { return AASW08_Lib.Core.LibConstants.BannerPdfMobile; } }

        public static bool QrMode { get { return false; } }

        public static bool QrAndDataloggerMode { get { return false; } }

        /// <summary>
        /// Generic model codes used as fallbacks: KxSquare when the is26 or rr flag is set, and Kx
        /// otherwise or for blank icons in GetCutIcon.
        /// </summary>
        public static string Kx { get { return "AS8x"; } }
        public static string KxSquare { get { return "AS8X"; } }

        /// <summary>
        /// K0, K1 and K2 share one rule: a null dealer, G_DRARITRA or G_DRARITRA_CANADA gets the
        /// first code, and every other dealer, G_DRARITRA_USA included, gets the second. For
        /// example, K0(null) is K086 and K0(G_DRARITRA_USA) is K089.
        /// </summary>
        public static string K0(AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM? dealer)
        {
            if (dealer == null || dealer == AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.G_DRARITRA || dealer == AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.G_DRARITRA_CANADA)
                return "K086";
            else
                return "K089";
        }

        public static string K1(AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM? dealer)
        {
            if (dealer == null || dealer == AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.G_DRARITRA || dealer == AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.G_DRARITRA_CANADA)
                return "K084";
            else
                return "K088";
        }

        public static string K2(AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM? dealer)
        {
            if (dealer == null || dealer == AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.G_DRARITRA || dealer == AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.G_DRARITRA_CANADA)
                return "K090";
            else
                return "K091";
        }

        /// <summary>
        /// Returns K086 for every dealer, the same string that K0(null) and K4(null) produce, so a
        /// description alone cannot tell those three apart.
        /// </summary>
        public static string K6(AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM? dealer)
        {
            if (dealer == null || dealer == AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.G_DRARITRA || dealer == AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.G_DRARITRA_CANADA)
                return "K086";
            else
                return "K086";
        }

        /// <summary>
        /// Returns K087 for every dealer.
        /// </summary>
        public static string K3(AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM? dealer)
        {
            if (dealer == null || dealer == AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.G_DRARITRA || dealer == AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.G_DRARITRA_CANADA)
                return "K087";
            else
                return "K087";
        }

        /// <summary>
        /// Unlike the helpers around it, K4 returns an empty string for dealers outside the default
        /// group. ModelFromSerial and ModelCode can therefore yield an empty code, which the ??
        /// fallback in GetIconFromScanName does not replace.
        /// </summary>
        public static string K4(AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM? dealer)
        {
            if (dealer == null || dealer == AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.G_DRARITRA || dealer == AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.G_DRARITRA_CANADA)
                return "K086";
            else
                return "";
        }

        /// <summary>
        /// Returns K088 for every dealer, the same string that K1 gives dealers outside the default
        /// group.
        /// </summary>
        public static string H2(AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM? dealer)
        {
            if (dealer == null || dealer == AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.G_DRARITRA || dealer == AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.G_DRARITRA_CANADA)
                return "K088";
            else
                return "K088";
        }

        /// <summary>
        /// The dealer argument has no effect; J1 is always K095.
        /// </summary>
        public static string J1(AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM? dealer)
        {
            return "K095";
        }

        /// <summary>
        /// Returns its argument unchanged, so the caller's flag alone decides.
        /// </summary>
        internal static bool IS_EVAL_BUILD(bool vk)
        {
            return vk;
        }

        internal static string EvalStackLed()
        {
            return null;
        }

        internal static string EvalSpecAcqStop()
        {
            return null;
        }

        internal static bool ReservedFlag()
        {
            return false;
        }

        /// <summary>
        /// The two American dealers get the first number; every other dealer, and null, gets the
        /// second.
        /// </summary>
        internal static string SupportPhoneNumber(AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM? vl)
        {
            return (vl == DEALER_ENUM.G_DRARITRA_CANADA || vl == DEALER_ENUM.G_DRARITRA_USA) ? "0008005550100" : "0008665550199";
        }


        /// <summary>
        /// Constant switch: CSV reports never add notes here.
        /// </summary>
        public static bool CSV_ADD_NOTES()
        {
            return false;
        }

        internal static bool ReservedOption()
        {
            return false;
        }

        /// <summary>
        /// Starts at 0; any code can read it, but only code in this assembly can set it.
        /// </summary>
        public static int ID_GENERATOR { get; internal set; } = 0;
        /// <summary>
        /// Copies an embedded Excel template for one ADE phase to destinationFullPath. The make
        /// part of the resource name comes from the last-used dealer in preferences: four dealers
        /// share one make, I_ELSATEC has its own, and all others keep the default. For example,
        /// I_AUTO with COMB_MEAS_LINE_FINDER gives EVVARIO.Templates., then that shared make, then
        /// -ADELF_EN.xlsx. Any other phase throws before a file is touched.
        /// </summary>
        public static void AdeTemplateGenerate(COMB_PHASE_ENUM phase,
                                               string destinationFullPath)
                                   
        {
            var dealer = PrefProvider.Instance.DealerLast;
            string make = "Draritra";
            switch (dealer)
            {
                case AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.I_DRARITRA:
                case DEALER_ENUM.I_AUTO:
                case DEALER_ENUM.ZALVIFEN:
                case DEALER_ENUM.G_IXDALIN:
                    make = "Ixdalin";
                    break;
                case AASW08_Lib.Core.Data.Analyzer.DEALER_ENUM.I_ELSATEC:
                    make = "Obbetix";
                    break;
                default:
                    break;
            }
            string resourceName = "EVVARIO.Templates.";
            switch (phase)
            {
                case (COMB_PHASE_ENUM.COMB_MEAS_GAS_CHECK):
                    resourceName = resourceName + make + "-ADEGC_EN.xlsx";
                    break;
                case (COMB_PHASE_ENUM.COMB_MEAS_STABILITY_TEST):
                    resourceName = resourceName + make + "-ADESC_EN.xlsx";
                    break;
                case (COMB_PHASE_ENUM.COMB_MEAS_LINE_FINDER):
                    resourceName = resourceName + make + "-ADELF_EN.xlsx";
                    break;
                default:
                    throw new Exception("Error invalid COMB phase  " + phase.ToString());
            }

            // Resources are read from the assembly that defines IShareService, so the templates
            // must be embedded there under exactly the name built above.
            var _assembly = typeof(EVVARIO.Report.IShareService).GetTypeInfo().Assembly;
            Stream stream = _assembly.GetManifestResourceStream(resourceName);
            try
            {
                // FileMode.Create makes a new file or truncates an existing one, so any earlier
                // file at that path is overwritten.
                using (FileStream dest = new FileStream(destinationFullPath, FileMode.Create))
                {
                    Logger.I("about to start extracting resource " + resourceName + " to " + destinationFullPath, "AdeTemplateGenerate");
                    // Copies one byte at a time until ReadByte returns -1 at the end of the
                    // stream.
                    int b = -1;
                    while ((b = stream.ReadByte()) >= 0)
                    {
                        dest.WriteByte((byte)b);
                    }
                }
            } finally
            {
                // Runs in finally so the resource stream is released even when creating or writing
                // the destination throws.
                if (stream != null)
                    stream.Dispose();
            }
            Logger.I("extracted resource " + resourceName + " to " + destinationFullPath, "AdeTemplateGenerate");
        }

        /// <summary>
        /// For the K0, K1, K2 and K6 families the result depends only on the last dealer being
        /// G_DRARITRA, and for J1 only on the remembered country being Italy; every other family is
        /// off. Preferences are read on each get.
        /// </summary>
        public static bool UNI10389_1_Enabled
        {
            get
            {
                switch (PrefProvider.Instance.FamilyLastRemember) {
                    case e_AnalyzerType.K2:
                    case e_AnalyzerType.K6:
                    case e_AnalyzerType.K0:
                    case e_AnalyzerType.K1:
                        return PrefProvider.Instance.DealerLast == DEALER_ENUM.G_DRARITRA;
                    case e_AnalyzerType.J1:
                        return PrefProvider.Instance.J1CountryLastRemember == mitevex.j1grpc.J1Country.Italy;
                    default:
                        return false;
                }
            }
        }
        /// <summary>
        /// Narrower than UNI10389_1_Enabled: it holds only for a J1 with country Italy, and
        /// whenever it is true the first switch is true as well.
        /// </summary>
        public static bool UNI10389_2_Enabled
        {
            get
            {
                return PrefProvider.Instance.FamilyLastRemember == e_AnalyzerType.J1 &&
                    PrefProvider.Instance.J1CountryLastRemember == mitevex.j1grpc.J1Country.Italy;
            }
        }

        /// <summary>
        /// Uses the same family split as UNI10389_1_Enabled: K-family analyzers are enabled for the
        /// five listed dealers, and J1 only when the remembered country is Brazil. ReportTypes and
        /// DataLoggerModesForApps add their ADE entries only when this is true.
        /// </summary>
        public static bool AdeEnabled
        {
            get
            {
                switch (PrefProvider.Instance.FamilyLastRemember)
                {
                    case e_AnalyzerType.K2:
                    case e_AnalyzerType.K6:
                    case e_AnalyzerType.K0:
                    case e_AnalyzerType.K1:
                        return
                            PrefProvider.Instance.DealerLast == DEALER_ENUM.I_DRARITRA ||
                            PrefProvider.Instance.DealerLast == DEALER_ENUM.I_ELSATEC ||
                            PrefProvider.Instance.DealerLast == DEALER_ENUM.I_AUTO ||
                            PrefProvider.Instance.DealerLast == DEALER_ENUM.ZALVIFEN ||
                            PrefProvider.Instance.DealerLast == DEALER_ENUM.G_IXDALIN;
                    case e_AnalyzerType.J1:
                        return PrefProvider.Instance.J1CountryLastRemember == mitevex.j1grpc.J1Country.Brazil;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Builds a new list on each call, in a fixed order: in-app view, detailed PDF,
        /// spreadsheet, then ADE csv when AdeEnabled is true. The labels are fixed English text,
        /// and the dealer argument does not change the result.
        /// </summary>
        public static List<EnumTrans<AnalyzerReportType>> ReportTypes(DEALER_ENUM? dealerNull)
        {
            var reportTypes = new List<EnumTrans<AnalyzerReportType>>(new EnumTrans<AnalyzerReportType>[] {
                new EnumTrans<AnalyzerReportType>() { Enum = AnalyzerReportType.NOT_WRITTEN_TO_FILE, Trans = "Show with Application" },
            });
            reportTypes.Add(new EnumTrans<AnalyzerReportType>() { Enum = AnalyzerReportType.DETAILED, Trans = "Detailed PDF" });
            reportTypes.Add(new EnumTrans<AnalyzerReportType>() { Enum = AnalyzerReportType.CSV, Trans = "Spreadsheet" });
            if (Constants.AdeEnabled)
            {
                reportTypes.Add(new EnumTrans<AnalyzerReportType>() { Enum = AnalyzerReportType.ADE, Trans = "ADE csv" });
            }
            return reportTypes;
        }

        /// <summary>
        /// Returns the two CSV layouts with translated labels, models as columns first and models
        /// as rows second.
        /// </summary>
        public static List<EnumTrans<CSV_REPORT_TYPE_FORMAT>> ReportCSVFlows()
        {
            var ret = new List<EnumTrans<CSV_REPORT_TYPE_FORMAT>>
            {
                new EnumTrans<CSV_REPORT_TYPE_FORMAT>()
                {
                    Enum = CSV_REPORT_TYPE_FORMAT.MODELS_AS_COLS,
                    Trans = LanguageManager.Instance[2011] //"Model As Coloumns" 
                },
                new EnumTrans<CSV_REPORT_TYPE_FORMAT>()
                {
                    Enum = CSV_REPORT_TYPE_FORMAT.MODELS_AS_ROWS,
                    Trans = LanguageManager.Instance[2012] //"Model As Rows" 
                }
            };
            return ret;
        }

        /// <summary>
        /// Rebuilds the mode list for the same pcApp and family and returns the Operable flag of
        /// the first entry whose Enum equals analysisMode. A null mode, or one not in the list,
        /// gives false. Taking the first match matters for K2 on the PC app, where SNAPSHOT appears
        /// twice.
        /// </summary>
        public static bool DataLoggerModeOperable(e_DataLoggerModesU? analysisMode, bool pcApp, e_AnalyzerType family)
        {
            System.Collections.Generic.List<AASW08_Lib.Core.Data.Models.EnumTransDL> all = DataLoggerModesForApps(pcApp, family);
            foreach (AASW08_Lib.Core.Data.Models.EnumTransDL r in all)
                if (r.Enum == analysisMode)
                    return r.Operable;
            return false;
        }

        /// <summary>
        /// The snapshot label depends on J1Americas, so it follows the remembered J1 family and
        /// country.
        /// </summary>
        public static string TranslManualSnapshot
        {
            get {
                return LangConsts.ManualSnapshot(J1Americas);
            }
        }

        /// <summary>
        /// Returns a fresh list that starts with SNAPSHOT. The UNI and ADE switches read family and
        /// dealer from preferences, not from the family argument, which only controls the K2
        /// extras. Example: PC app, family K2, remembered family K2 and dealer G_DRARITRA give
        /// SNAPSHOT, SYNCED_TIMED_ACQ, SYNCED_TIMED_ACQ_STAR_TOOL, FIND_MAX and a second SNAPSHOT.
        /// </summary>
        public static List<AASW08_Lib.Core.Data.Models.EnumTransDL> DataLoggerModesForApps(bool pcApp, e_AnalyzerType family)
        {
            var modes = new List<AASW08_Lib.Core.Data.Models.EnumTransDL>();
            modes.Add(new AASW08_Lib.Core.Data.Models.EnumTransDL(e_DataLoggerModesU.SNAPSHOT, TranslManualSnapshot, false, true));

            //casi eccezionali in cui la modalita e cambiata nel tempo
            if (pcApp || !UNI10389_1_Enabled)
                modes.Add(new AASW08_Lib.Core.Data.Models.EnumTransDL(e_DataLoggerModesU.SYNCED_TIMED_ACQ, LanguageManager.Instance.GetTranslation("K1_Timed_Session"), false, true));
            // On mobile exactly one of the two timed-session modes is listed, chosen by
            // UNI10389_1_Enabled. On the PC app the plain one is always present, and the star-tool
            // one joins it when the switch is on.
            if (UNI10389_1_Enabled)
                modes.Add(new AASW08_Lib.Core.Data.Models.EnumTransDL(e_DataLoggerModesU.SYNCED_TIMED_ACQ_STAR_TOOL, LanguageManager.Instance.GetTranslation("K3_Timed_Session") + (pcApp ? "" : ""), false, true));
            //fine casi speciali
            if (pcApp)
            {
                // PC-only extras; the OA timed session and ADE line finder labels are fixed
                // English text rather than translations.
                if (UNI10389_2_Enabled)
                    modes.Add(new AASW08_Lib.Core.Data.Models.EnumTransDL(e_DataLoggerModesU.OA_SYNCED_TIMED_ACQ, "Timed session", false, false));
                if (family == e_AnalyzerType.K2)
                {
                    modes.Add(new AASW08_Lib.Core.Data.Models.EnumTransDL(e_DataLoggerModesU.FIND_MAX, LanguageManager.Instance.GetTranslation("Find_Max"), false, true));
                    modes.Add(new AASW08_Lib.Core.Data.Models.EnumTransDL(e_DataLoggerModesU.SNAPSHOT, LanguageManager.Instance[3256], true, true));
                }
                if (AdeEnabled)
                    modes.Add(new AASW08_Lib.Core.Data.Models.EnumTransDL(e_DataLoggerModesU.ADE_LINE_FINDER, "ADE Line Finder", false, false));
            }

            return modes;
        }

        /// <summary>
        /// Returns a fixed three-mode list that does not depend on preferences: snapshot, find max
        /// and periodic, in that order.
        /// </summary>
        public static List<EnumTransDL> DataLoggerModesForH2()
        {
            return new List<EnumTransDL>(new EnumTransDL[] {
                new EnumTransDL(e_DataLoggerModesU.SNAPSHOT, LanguageManager.Instance[3256], true, true),
                new EnumTransDL(e_DataLoggerModesU.FIND_MAX, LanguageManager.Instance.GetTranslation("Find_Max"), false, true),
                new EnumTransDL(e_DataLoggerModesU.PERIODIC, LanguageManager.Instance.GetTranslation("H2_Periodic"), false, true)
            });
        }

        /// <summary>
        /// Checks run in order and the first hit decides. If LibConstants.K1WhiteList accepts the
        /// dealer and the K1 flag, the result is false at once. A mode the app cannot operate,
        /// checked with pcApp meaning Windows, yields true with a warning; so does a non-snapshot
        /// mode on mobile with no time unit. After that, only a HWMemSize equal to
        /// MEMORY_SLOT_BUFFER yields false; any other size, or null, logs and yields true.
        /// </summary>
        internal static bool DataLoggerModeOperable2(ushort? HWMemSize, e_AnalyzerType family, e_DataLoggerModesU? analysisMode, UNIT_TIME_ENUM? timeUnit, ushort? eightBitExist, e_RuntimePlatform platform, DEALER_ENUM? dealerNull)
        {


            if (AASW08_Lib.Core.LibConstants.K1WhiteList(dealerNull, family == e_AnalyzerType.K1))
                return false;

            if (!DataLoggerModeOperable(analysisMode, platform == e_RuntimePlatform.Windows, family))
            {
                Logger.W(analysisMode.ToString() + "  mode not operable", "Constants.DataLoggerModeOperable2");
                return true;
            }


            if (platform != e_RuntimePlatform.Windows && analysisMode != e_DataLoggerModesU.SNAPSHOT && timeUnit == UNIT_TIME_ENUM.None)
            {
                Logger.W(analysisMode.ToString() + "  mode needs timeunti to be set but it's:" + timeUnit.ToString(), "Constants.DataLoggerModeOperable2");
                return true;
            }
            // A null size stays null and never equals 1, so it falls through to the warning. For
            // example, HWMemSize 1 gives false and 4 gives true.
            var hwMemSizeVal = (HWMemSize == null) ? (int?)null : ((int)HWMemSize.GetValueOrDefault());
            if (hwMemSizeVal == Constants.MEMORY_SLOT_BUFFER)
                return false;
            Logger.W("Constants.MEMORY_SLOT_BUFFER NOT4  " + HWMemSize, "Constants.DataLoggerModeOperable2");

            return true;
        }

        /// <summary>
        /// True only for a remembered J1 whose country value lies from Usa up to, but not
        /// including, Italy, so the result depends on the numeric order of the J1Country values.
        /// </summary>
        public static bool J1Americas
        {
            get
            {
                if (
                  PrefProvider.Instance.FamilyLastRemember == e_AnalyzerType.J1 &&
                  PrefProvider.Instance.J1CountryLastRemember >= mitevex.j1grpc.J1Country.Usa &&
                  PrefProvider.Instance.J1CountryLastRemember < mitevex.j1grpc.J1Country.Italy
                )
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Default separator of the CSV reports: comma for the American dealers, semicolon elsewhere.
        /// </summary>
        public static string CsvSeparator(DEALER_ENUM? dealerNull)
        {
            // A null dealer falls to the default, giving a semicolon.
            switch (dealerNull)
            {
                case DEALER_ENUM.G_DRARITRA_USA:
                case DEALER_ENUM.G_DRARITRA_CANADA:
                    return ",";
                default:
                    return ";";
            }
        }

        /// <summary>
        /// Icon (model code) of an analyzer found by its scan name; name is the model shown.
        /// </summary>
        public static string GetIconFromScanName(string scanName, out string name, bool is26)
        {
            // ModelFromSerial returns null only for a null or one-character name or a VCA1 or VCA2
            // prefix, and those fall back to a generic code. The out parameter and the return
            // value carry the same string.
            name = ModelFromSerial(scanName, out _, is26) ?? (is26 ? KxSquare : Kx);
            return name;
        }

        /// <summary>
        /// Icon (model code) of a paired analyzer of the family.
        /// </summary>
        public static string GetIconFromFamily(e_AnalyzerType family, bool beGreen, bool hasGPS, bool is26)
        {
            // Only family and is26 affect the result: dual and am86 are passed as false, so K0 and
            // K6 give their single models and K2 never yields H2.
            return ModelCode(family, false, false, is26);
        }

        /// <summary>
        /// Short icon: the model code, or the generic one.
        /// </summary>
        public static string GetCutIcon(string icon)
        {
            // Null, empty or whitespace-only icons become Kx; anything else is returned as given.
            return string.IsNullOrWhiteSpace(icon) ? Kx : icon;
        }

        /// <summary>
        /// Each family picks its code through the dealer-based helpers, using the last dealer in
        /// preferences. dual switches K0 to K3 and K6 to K4, am86 switches K2 to H2, and rr matters
        /// only for unknown families. For example, K6 with dual and dealer G_DRARITRA_USA gives
        /// K4's empty string.
        /// </summary>
        internal static string ModelCode(e_AnalyzerType analyzerType, bool dual, bool am86, bool rr)
        {
            switch (analyzerType)
            {
                case e_AnalyzerType.K0:
                    return dual ? K3(PrefProvider.Instance.DealerLast) : K0(PrefProvider.Instance.DealerLast);
                case e_AnalyzerType.K2:
                    return am86 ? H2(PrefProvider.Instance.DealerLast) : K2(PrefProvider.Instance.DealerLast);
                case e_AnalyzerType.K6:
                    return dual ? K4(PrefProvider.Instance.DealerLast) : K6(PrefProvider.Instance.DealerLast);
                case e_AnalyzerType.K1:
                    return K1(PrefProvider.Instance.DealerLast);
                case e_AnalyzerType.J1:
                    return J1(PrefProvider.Instance.DealerLast);
                default:
                    return rr ? KxSquare : Kx;
            }
        }

        /// <summary>
        /// Prefixes are tested on an upper-cased copy, so they match in any case, but serialDigits
        /// is cut from the original string with any leading T or t dropped. Tests run in order and
        /// the first match wins: t123 gives serialDigits 123 and K3's K087.
        /// </summary>
        internal static string ModelFromSerial(string serial, out string serialDigits, bool is26 = true)
        {
            // Null or one-character serials set serialDigits to null and return null, which
            // GetIconFromScanName replaces with a generic code.
            if (serial == null || serial.Length <= 1)
            {
                serialDigits = null;
                return null;
            }
            string code = serial.ToUpperInvariant();
            if (code.StartsWith("T"))
            {
                serialDigits = serial.Substring(1);
            }
            else
            {
                serialDigits = serial;
            }
            // VCA1 and VCA2 return null before the VC-prefix tests below, which leaves the model
            // unknown while serialDigits is still set.
            if (code.StartsWith("VCA1"))
                return null;
            if (code.StartsWith("VCA2"))
                return null;
            if (code.StartsWith("T1") || code.StartsWith("VC3"))
                return K3(PrefProvider.Instance.DealerLast);
            if (code.StartsWith("T3") || code.StartsWith("86") || code.StartsWith("VC4"))
                return K4(PrefProvider.Instance.DealerLast);
            if (code.StartsWith("T9") || code.StartsWith("VC1"))
                return K1(PrefProvider.Instance.DealerLast);
            if (code.StartsWith("T8"))
                return K0(PrefProvider.Instance.DealerLast);
            if (code.StartsWith("T6"))
                return K2(PrefProvider.Instance.DealerLast);
            if (code.StartsWith("T2") || code.StartsWith("T7") || code.StartsWith("VC2"))
                return K6(PrefProvider.Instance.DealerLast);
            if (code.StartsWith("VCH"))
                return H2(PrefProvider.Instance.DealerLast);
            // Unmatched serials get a generic code: KxSquare when is26 is true, which is the
            // default, and Kx otherwise.
            return is26 ? KxSquare : Kx;
        }

        /// <summary>
        /// Maps a description to a model code by substring search, using the default-group codes
        /// that the helpers give a null dealer. Blank input, or no match, gives K4(null), which is
        /// K086. A description containing K084 gives K084, and one containing K087 gives K087.
        /// Because K0, K6 and K4 all give K086, any description containing that code stops at the
        /// first test.
        /// </summary>
        internal static string ModelFromDescription(string base26)
        {
            if (string.IsNullOrWhiteSpace(base26))
                return Constants.K4(null);
            if (base26.Contains(Constants.K0(null)) || base26.Contains(Constants.K6(null)))
                return Constants.K0(null);
            if (base26.Contains(Constants.K1(null)))
                return Constants.K1(null);
            if (base26.Contains(Constants.K2(null)))
                return Constants.K2(null);
            if (base26.Contains(Constants.K3(null)) || base26.Contains(Constants.K4(null)))
                return Constants.K3(null);
            if (base26.Contains(Constants.J1(null)))
                return Constants.J1(null);

            return Constants.K4(null);
        }
    };
}
