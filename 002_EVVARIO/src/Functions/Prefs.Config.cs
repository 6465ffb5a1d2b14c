/*
 * Groups a set of nested types under one sealed Prefs class: an init-step enum, an archive-upload
 * enum, a static guided-tour counter, helpers that turn chart settings to and from text, and a
 * platform-dependent banner path default. Most nested classes carry nothing but a public
 * parameterless constructor, so only their type names are available to other code. The chart
 * helpers come in pairs, and each ToString method has a FromString partner that uses the same
 * serializer.
 */
using EVVARIO.Models;
using EVVARIO.Models.Charts;
using EVVARIO.ViewModels;
using MvvmCross;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System.Collections.ObjectModel;

namespace EVVARIO.Functions
{
    /// <summary>
    /// Has no instance members, so the nested types are reached as Prefs.X without ever creating a
    /// Prefs.
    /// </summary>
    public sealed class Prefs
    {
        public Prefs() { }

        public class APP_INIT_STEPS
        {
            public APP_INIT_STEPS() { }

            /// <summary>
            /// Byte-backed. ShowQuickGuide takes 2 by implicit increment from OverwriteMessage, and
            /// LOGIN is set to 4. The three members therefore hold 1, 2 and 4, each a distinct
            /// single bit, and no member has the value 0.
            /// </summary>
            public enum e_AppInit : byte
            {
                OverwriteMessage = 1,
                ShowQuickGuide,
                LOGIN = 4,
            }
        }
        public class APP_GUIDED_TOUR
        {
            public APP_GUIDED_TOUR() { }

            /// <summary>
            /// A public static field, neither const nor readonly, so any code can change it at run
            /// time and the new value is seen process-wide. It starts at 1.
            /// </summary>
            public static int Login = 1;
        }

        /// <summary>
        /// This class and the four API_LOGIN classes after it declare only an empty public
        /// constructor, with no fields, properties or methods.
        /// </summary>
        public class API_LAST_UPLOAD
        {
            public API_LAST_UPLOAD() { }
        }

        public class API_LOGIN_EMAIL
        {
            public API_LOGIN_EMAIL() { }
        }

        public class API_LOGIN_PASSWORD
        {
            public API_LOGIN_PASSWORD() { }
        }

        public class API_LOGIN_TOKEN_ACC
        {
            public API_LOGIN_TOKEN_ACC() { }
        }

        public class API_LOGIN_TOKEN_REF
        {
            public API_LOGIN_TOKEN_REF() { }
        }

        //--------------------------------------------------------------------------------------------------------------

        public class PAIRED_DEVICE_SCAN_NAME
        {
            public PAIRED_DEVICE_SCAN_NAME() { }
        }

        //--------------------------------------------------------------------------------------------------------------

        public class APP_REPORT_FORMAT
        {
            public APP_REPORT_FORMAT() { }
        }
        public class APP_REPORT_BANNER_PATH
        {
            public static string PlatformDefault(Interfaces.IUtilInfo iutils)
            {
                // On Windows the default is Constants.BannerPdf joined to the process's current
                // working directory, which can differ from the executable's folder. On every other
                // platform the constant is returned as is. If Constants.BannerPdf is itself an
                // absolute path, Path.Combine returns it unchanged.
                if (iutils.RuntimePlatform == Interfaces.e_RuntimePlatform.Windows)
                {
                    // The working directory is read at call time, so two calls can return
                    // different paths if it changes between them.
                    var cd = System.IO.Directory.GetCurrentDirectory();
                    return System.IO.Path.Combine(cd, Constants.BannerPdf);
                }
                return Constants.BannerPdf;
            }
        }
        public class APP_REPORT_CSV_SAMPLES_PER_FILE
        {
            public APP_REPORT_CSV_SAMPLES_PER_FILE() { }
        }
        public class APP_REPORT_CSV_SEPARATOR
        {
            public APP_REPORT_CSV_SEPARATOR() { }
        }
        public class APP_REPORT_CSV_TICKTIME
        {
            public APP_REPORT_CSV_TICKTIME() { }
        }
        public class APP_REPORT_CSV_STARTDATE
        {
            public APP_REPORT_CSV_STARTDATE() { }
        }
        public class APP_REPORT_CSV_STOPDATE
        {
            public APP_REPORT_CSV_STOPDATE() { }
        }
        public class APP_ANALYSIS_TEXTUAL
        {
            public APP_ANALYSIS_TEXTUAL() { }
        }

        //--------------------------------------------------------------------------------------------------------------

        public class APP_PC_SCAN_TYPE
        {
            public APP_PC_SCAN_TYPE() { }
        }

        public class APP_CHART_SERIES
        {
            public static string SeriesToString(ObservableCollection<ChartSeriesConfig> seriesConfigs)
            {
                // The plain form of SerializeObject in MITEVEX.Utility.Core.
                string serialized = Utility.SerializeObject(seriesConfigs);
                return serialized;
            }
            public static ObservableCollection<ChartSeriesConfig> SeriesFromString(string serialized)
            {
                // Reads the text with Utility.DeserializeObject, the counterpart of the serializer
                // that SeriesToString uses.
                var series = Utility.DeserializeObject<ObservableCollection<ChartSeriesConfig>>(serialized);
                // A null result is returned as is. Otherwise ForeColorAuto is set to null on every
                // loaded series, so whatever value was stored for it does not survive the round
                // trip.
                if (series != null)
                {
                    foreach (var s in series)
                        s.ForeColorAuto = null;
                }
                return series;
            }
        }
        public class APP_CHART_CONFIG
        {
            public static string ConfigToString(ChartConfig config)
            {
                // Uses Newtonsoft JsonConvert directly with default settings, unlike the series
                // helper, so ConfigFromString is the matching reader for this text.
                return JsonConvert.SerializeObject(config);
            }
            public static ChartConfig ConfigFromString(string serialized)
            {
                // The result is returned without any adjustment, unlike SeriesFromString, which
                // resets ForeColorAuto on each item.
                return JsonConvert.DeserializeObject<ChartConfig>(serialized);
            }
        }
        public class APP_CHART_TIME_FRAME_MINUTES
        {
            public APP_CHART_TIME_FRAME_MINUTES() { }
        }

        //--------------------------------------------------------------------------------------------------------------

        public class APP_LAST_DEALER
        {
            /// <summary>
            /// APP_LAST_DEALER through APP_SURNAME_FIRST each consist of only an empty public
            /// constructor.
            /// </summary>
            public APP_LAST_DEALER() { }
        }
        public class APP_LAST_DEALER_REMEMBER
        {
            public APP_LAST_DEALER_REMEMBER() { }
        }
        public class APP_LAST_J1COUNTRY_REMEMBER
        {
            public APP_LAST_J1COUNTRY_REMEMBER() { }
        }
        public class APP_LAST_FAMILY_REMEMBER
        {
            public APP_LAST_FAMILY_REMEMBER() { }
        }

        //--------------------------------------------------------------------------------------------------------------

        public class APP_LANGUAGE_OVERRIDE
        {
            public APP_LANGUAGE_OVERRIDE() { }
        }
        public class APP_LICENSE_KEY
        {
            public APP_LICENSE_KEY() { }
        }
        public class APP_DATALOGGER_PC
        {
            public APP_DATALOGGER_PC() { }
        }
        public class APP_H2_PERIODIC
        {
            public APP_H2_PERIODIC() { }
        }
        public class APP_H2_DATALOGGER_MODE
        {
            public APP_H2_DATALOGGER_MODE() { }
        }
        public class APP_SURNAME_FIRST
        {
            public APP_SURNAME_FIRST() { }
        }

        //--------------------------------------------------------------------------------------------------------------

        public class APP_REPORT_COMPANY_ENABLED
        {
            /// <summary>
            /// The company, split, export and CSV classes in this block likewise hold no members
            /// besides their constructor.
            /// </summary>
            public APP_REPORT_COMPANY_ENABLED() { }
        }
        public class APP_REPORT_COMPANY
        {
            public APP_REPORT_COMPANY() { }
        }
        public class APP_REPORT_COMPANY_PHONE
        {
            public APP_REPORT_COMPANY_PHONE() { }
        }
        public class APP_REPORT_COMPANY_ADDRESS1
        {
            public APP_REPORT_COMPANY_ADDRESS1() { }
        }
        public class APP_REPORT_COMPANY_ADDRESS2
        {
            public APP_REPORT_COMPANY_ADDRESS2() { }
        }
        public class APP_REPORT_COMPANY_ADDRESS3
        {
            public APP_REPORT_COMPANY_ADDRESS3() { }
        }

        public class APP_REPORT_SPLIT_STRATEGY
        {
            public APP_REPORT_SPLIT_STRATEGY() { }
        }
        public class APP_REPORT_FILENAME_ADD_TIMESTAMP
        {
            public APP_REPORT_FILENAME_ADD_TIMESTAMP() { }
        }

        public class APP_REPORT_EXPORT_ANALYZER_DATA
        {
            public APP_REPORT_EXPORT_ANALYZER_DATA() { }
        }
        public class APP_REPORT_EXPORT_PLANT_DATA
        {
            public APP_REPORT_EXPORT_PLANT_DATA() { }
        }
        public class APP_REPORT_EXPORT_SAMPLES
        {
            public APP_REPORT_EXPORT_SAMPLES() { }
        }
        public class APP_REPORT_EXPORT_PLANT_MEASURES
        {
            public APP_REPORT_EXPORT_PLANT_MEASURES() { }
        }
        public class APP_REPORT_EXPORT_AVG_SAMPLE
        {
            public APP_REPORT_EXPORT_AVG_SAMPLE() { }
        }
        public class APP_REPORT_CSV_FLOW
        {
            public APP_REPORT_CSV_FLOW() { }
        }
        public class APP_REPORT_H2_SKIP_AZ
        {
            public APP_REPORT_H2_SKIP_AZ() { }
        }

        //--------------------------------------------------------------------------------------------------------------

        public class APP_BACKUP_FULL_PATH
        {
            /// <summary>
            /// The three backup classes also contain only a constructor.
            /// </summary>
            public APP_BACKUP_FULL_PATH() { }
        }
        public class APP_BACKUP_FULL_ENABLED
        {
            public APP_BACKUP_FULL_ENABLED() { }
        }
        public class APP_BACKUP_FULL_PERIOD
        {
            public APP_BACKUP_FULL_PERIOD() { }
        }

        public class APP_ARCHIVE_UPLOAD_RULE
        {
            /// <summary>
            /// Byte-backed with implicit values: RegistryAndAnalysis is 0, RegistryOnly is 1 and
            /// AskToUser is 2, so default(e_ArchiveUploadRule) is RegistryAndAnalysis.
            /// </summary>
            public enum e_ArchiveUploadRule : byte
            {
                RegistryAndAnalysis = 0,
                RegistryOnly,
                AskToUser,
            }
        }
    }
}
