using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using EVVARIO.Services;
using MITEVEX.Lang.Core;
using MITEVEX.VCom;

namespace EVVARIO.Resources
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [DebuggerNonUserCode]
    [CompilerGenerated]
    internal class Res
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Res()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    ResourceManager temp = new ResourceManager("EVVARIO.Resources.Res", typeof(Res).Assembly);
                    resourceMan = temp;
                }

                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get => resourceCulture;

            set => resourceCulture = value;
        }

        internal static string APP_NAME => ResourceManager.GetString("APP_NAME", resourceCulture);

        internal static string APP_SIGNIN => ResourceManager.GetString("APP_SIGNIN", resourceCulture);

        internal static string APP_TEMPLATE_NAME => ResourceManager.GetString("APP_TEMPLATE_NAME", resourceCulture);
        
        internal static string MAIN_APP_ABOUT => ResourceManager.GetString("ios_TesterAppAbout", resourceCulture);
        
        internal static string MAIN_EXIT => ResourceManager.GetString("ios_TesterAppExit", resourceCulture);

        internal static string MAIN_SETTINGS => ResourceManager.GetString("ios_TesterAppSettings", resourceCulture);
        
        internal static string MAIN_SIGNIN => ResourceManager.GetString("ios_TesterAppSessionConnect", resourceCulture);
        
        internal static string MAIN_SIGNOUT => ResourceManager.GetString("ios_TesterAppSessionDisconnect", resourceCulture);

        internal static string RES_STRING_9 => ResourceManager.GetString("RES_STRING_9", resourceCulture);

        internal static string RES_STRING_10 => ResourceManager.GetString("RES_STRING_10", resourceCulture);

        internal static string Common_Entering => "Entering ";

        internal static string Common_ExceptionG => "Exception";

        // The schema of the memories database as the models map it (TabCustomer, TabSample, TabSito, TabIntervento),
        // at the current version (Constants.VERSION_DB_SCHEMA).
        internal static string dbCreateSql =>
            "CREATE TABLE IF NOT EXISTS MemorySlot (Id integer primary key autoincrement not null, VersionDB integer, Date bigint, Family integer, " +
            "AnalyserModel varchar(48), AnalyserSN varchar(48), Operator varchar(48), OperatorAddress varchar(146), OperatorPhone varchar(48), " +
            "OperatorEmail varchar(48), Name varchar(48), Contact varchar(40), Zip varchar(12), City varchar(40), StateProvince varchar(40), " +
            "Country varchar(40), Surname varchar(48), Address varchar(146), Phone varchar(48), Email varchar(48), SiteName varchar(48), " +
            "Boiler varchar(48), BoilerAddress varchar(146), BoilerPhone varchar(48), PhotoRaw blob, Notes varchar(128), RawData blob, " +
            "RawDataConfig5 blob, RawDataFuels blob, ReportDataJson varchar, RawDataSensors blob, AltitudeUnit integer, VersionRecord integer, " +
            "VersionPlant integer, AnalysesList blob, AnalysesAvailable integer, J1IdCliente integer, J1AnalysisElementListRaw blob);" +
            "CREATE TABLE IF NOT EXISTS MemorySlotSample (Id integer primary key autoincrement not null, VersionDB integer, MemoryId integer, " +
            "InterventoId integer, Number integer, Date bigint, Family integer, RawData blob, RawDataCalc blob, VersionSample integer, " +
            "VersionCalculation integer, IsQrSample integer, QrRaw varchar, Notes varchar, J1Type integer, J1Report varchar, " +
            "J1IdAnalysis integer, J1IdIntervento integer);" +
            "CREATE INDEX IF NOT EXISTS MemorySlotSample_MemoryId ON MemorySlotSample (MemoryId);" +
            "CREATE VIEW IF NOT EXISTS sample8 AS SELECT Id, MemoryId AS MemId FROM MemorySlotSample;" +
            "CREATE TABLE IF NOT EXISTS sito (Id integer primary key autoincrement not null, cliente integer, nomegeneratore varchar(40), " +
            "produttore varchar(40), modello varchar(40), numeroseriale varchar(40), potenzageneratore varchar(40), tipogeneratore varchar(40), " +
            "note varchar(40), J1IdSito integer);" +
            "CREATE TABLE IF NOT EXISTS intervento (Id integer primary key autoincrement not null, sito integer, dataora bigint, " +
            "nomeoperatore varchar(40), combustibile blob, modalita integer, altitude float, altitudemu integer, rhair integer, " +
            "note varchar(40), J1IdIntervento integer);" +
            "PRAGMA user_version = 8";

        // The samples of a memory under the names MemoriesRepository.DeleteSamplesForChemist deletes them by: the view sample8 of
        // dbCreateSql and its delete (one statement, which the split of dbCreateSql at ';' would cut).
        internal static string dbSample8DeleteSql =>
            "CREATE TRIGGER IF NOT EXISTS sample8_delete INSTEAD OF DELETE ON sample8 BEGIN DELETE FROM MemorySlotSample WHERE Id = OLD.Id; END";

        // The steps from older databases. dbCreateSql writes every column of the models, so a database made here starts at
        // version 8 and takes none of them; the columns that the steps 1 to 7 added are not in the models.
        internal static string dbInsideDimensionAddColumnV1Sql => "PRAGMA user_version = 1";

        internal static string dbSoftVersionAddColumnV2Sql => "PRAGMA user_version = 2";

        internal static string dbNeutralTypeAddColumnV3Sql => "PRAGMA user_version = 3";

        internal static string dbCorrectionAddColumnV4Sql => "PRAGMA user_version = 4";

        internal static string dbChangeCorrectionAddColumnV6Sql => "PRAGMA user_version = 6";

        internal static string dbCustomerDimensionAddColumnV7Sql => "PRAGMA user_version = 7";

        internal static string dbAlterColumnV8Sql => "ALTER TABLE MemorySlot ADD COLUMN J1AnalysisElementListRaw blob;PRAGMA user_version = 8";

        // Hidden strings: the obfuscator's string methods of the database backup and recovery (their runtime was not
        // shipped). They stay hidden: each returns string.Empty, nothing is decoded.
        internal static string backup_file_ext() => string.Empty;
        internal static string backup_not_encrypt_Sql() => string.Empty;
        internal static string Backup_Attach_Start_String() => string.Empty;
        internal static string Backup_Attach_Middle_String() => string.Empty;
        internal static string Backup_Attach_End_String() => string.Empty;
        internal static string Backup_Attach_Select_String() => string.Empty;
        internal static string Backup_Attach_Detach_String() => string.Empty;
        internal static string Backup_Base_String() => string.Empty;
        internal static string BackUp_Search_String() => string.Empty;
        internal static string BackUp_Execute_String() => string.Empty;
        internal static string BackUp_Success_String() => string.Empty;
        internal static string BackUp_Fail_String() => string.Empty;
        internal static string BackUp_TAG() => string.Empty;
        internal static string BackUp_BackUp_String() => string.Empty;
        internal static string DeCrypDataBase_String() => string.Empty;
        internal static string Version_TAG() => string.Empty;
        internal static string Recover_File_Name() => string.Empty;
        internal static string Recover_File_Ext() => string.Empty;
        internal static string SELECT_COUNT_FROM_Logs_sql() => string.Empty;
        internal static string Recover_Base_String() => string.Empty;
        internal static string Recover_String() => string.Empty;
        internal static string Recover_FAIL_String() => string.Empty;
        internal static string Recover_Success_String() => string.Empty;
        internal static string Recover_TAG() => string.Empty;
        internal static string Recover_Fail_String() => string.Empty;
        internal static string DB_Error_String() => string.Empty;
    }

    /// <summary>
    ///     This class is used to translate the analyzer connection status into the local language
    /// </summary>
    public static class TranslateVComStatus
    {
        /// <summary>
        ///     The method returns the local language strings related to a corresponding analyzer connection status
        /// </summary>
        /// <param name="status"> VCom status</param>
        /// <returns>
        ///     The translated text, or the status name when no translation exists
        /// </returns>
        public static string TranslateVCom(this e_VComStatus status)
        {
            switch (status)
            {
                case e_VComStatus.DISCONNECTED:
                    return LanguageManager.Instance[3112];

                case e_VComStatus.DETECTINGLAYER:
                    return LanguageManager.Instance[3113];

                case e_VComStatus.CONNECTING:
                    return LanguageManager.Instance[3115];

                case e_VComStatus.CONNECTED:
                    return LanguageManager.Instance[3116];

                case e_VComStatus.CONFIGURING:
                    return LanguageManager.Instance[3117];

                default:
                    return status.ToString();
            }
        }
    }

    /// <summary>
    ///     This class is used to translate the analyzer session status into the local language
    /// </summary>
    public static class TranslateSessionStage
    {
       
        /// <summary>
        ///     The method returns the local language strings related to a corresponding analyzer session status
        /// </summary>
        /// <param name="stage">
        /// EVVARIO.Services.e_SessionStage </param> 
        /// <returns> 
        ///     The translated text, or the stage name when no translation exists
        /// </returns>
        public static string TranslateSession(this e_SessionStage stage)
        {
            switch (stage)
            {
                case e_SessionStage.PowerOff: return LanguageManager.Instance[3173];
                case e_SessionStage.Idle: return LanguageManager.Instance[3111];
                case e_SessionStage.BootStrap:
                case e_SessionStage.SerialNumber: return LanguageManager.Instance[3115];
                case e_SessionStage.Print: return LanguageManager.Instance[3130] + "...";
                case e_SessionStage.Snap:
                case e_SessionStage.Pinging: return LanguageManager.Instance[3116];
                case e_SessionStage.FatalBlockingError: return LanguageManager.Instance[702];
                default: return stage.ToString();
            }
        }

        /// <summary>
        ///     The method returns the local language strings related to a corresponding analyzer session status
        /// </summary>
        /// <param name="stage">
        /// EVVARIO.Services.e_SessionStage </param>
        /// <returns>
        ///     The translated text, or the stage name when no translation exists
        /// </returns>
        public static string TranslateGlobalSession(this e_SessionStage stage)
        {
            switch (stage)
            {
                case e_SessionStage.PowerOff:
                case e_SessionStage.Idle:
                case e_SessionStage.BootStrap:
                case e_SessionStage.SerialNumber:
                case e_SessionStage.Print:
                    return LanguageManager.Instance[3115];

                case e_SessionStage.Pinging:
                case e_SessionStage.Snap:
                    return LanguageManager.Instance[3116];

                case e_SessionStage.FatalBlockingError:
                    return LanguageManager.Instance[702];

                default:
                    return stage.ToString();
            }
        }
    }
}
