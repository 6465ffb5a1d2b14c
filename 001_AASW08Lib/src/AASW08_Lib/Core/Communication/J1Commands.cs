/*
 * Defines the fixed framing pieces of a command protocol: a seven-byte header template, the byte
 * offsets of fields inside it, one-byte command identifiers grouped by numeric range, and string
 * names for the commands. HEADER and HEADER_LEN are rebuilt from the constants below on every
 * read, so the template and its length follow CMD_HEADER_ID, CMD_VERSION and CMD_FREE. The command
 * identifiers are internal to the assembly, while every other member here is public. The class
 * holds no state, since all members are static or const.
 */
namespace AASW08_Lib.Core.Communication
{
    public class J1Commands
    {
        #region Property

        /// <summary>
        /// Each get allocates a fresh array, so a caller may write length or part-number bytes into
        /// the result without changing what later reads return. The bytes are 0x00, 0x01, 0xFF,
        /// 0x00, 0x00, 0x00, 0x00. CMD_HEADER_ID is an int constant of 0 that converts to byte at
        /// compile time and fills index 0 and indexes 3 to 6. Index 2 has no named offset below and
        /// carries CMD_FREE.
        /// </summary>
        public static byte[] HEADER { get => new byte[] {
                CMD_HEADER_ID,
                CMD_VERSION,
                CMD_FREE,
                CMD_HEADER_ID,
                CMD_HEADER_ID,
                CMD_HEADER_ID,
                CMD_HEADER_ID
                }; }

        /// <summary>
        /// Reads HEADER, so each call allocates a 7-element array only to return 7; the value
        /// follows any element added to or removed from HEADER.
        /// </summary>
        public static int HEADER_LEN { get => HEADER.Length; }

        #endregion

        #region Enum

        /// <summary>
        /// One-byte command identifiers grouped by value: 0x01 status, 0x10 to 0x1F configuration,
        /// 0x20 to 0x21 diagnostics, 0x30 to 0x46 analysis, and 0x51 to 0x55 legacy user-interface
        /// commands. Every value is written out explicitly, so reordering members changes nothing,
        /// but renumbering one changes the byte it maps to.
        /// </summary>
        internal enum CommandsID : byte
        {
            #region Comandi di stato------->

            HeaderStateGet = 0x01,

            #endregion

            #region Comandi di configurazione------>

            InternalConfigGet = 0x10,

            InternalConfigSet = 0x11,

            ExternalConfigGet = 0x12,

            ExternalConfigSet = 0x13,

            ConnectionSet = 0x14,

            PrinterSetup = 0x15,

            ReportSetup = 0x16,

            RealtimeConfigGet = 0x17,

            RealtimeConfigSet = 0x18,

            /// <summary>
            /// Members named after their own hex value fill 0x19 to 0x1F, so each byte from 0x10 to
            /// 0x1F has a member.
            /// </summary>
            ConfigCommand19 = 0x19,
            ConfigCommand1A = 0x1A,
            ConfigCommand1B = 0x1B,
            ConfigCommand1C = 0x1C,
            ConfigCommand1D = 0x1D,
            ConfigCommand1E = 0x1E,
            ConfigCommand1F = 0x1F,

            #endregion

            #region Comandi diagnostica----->

            DiagnosticPumpsGet = 0x20,

            DiagnosticSensorsGet = 0x21,

            #endregion

            #region Comandi di analysi--------->

            AnalysisStart = 0x30,

            /// <summary>
            /// From 0x31 to 0x37 the values run without gaps, including the country, service-info
            /// and calibration entries that share this block.
            /// </summary>
            AnalysisSelectModel = 0x31,
            AnalysisMeasureListGet = 0x32,
            DeviceCountrySet = 0x33,
            AnalysisPauseResetSet = 0x34,
            InfoServiceModelGet = 0x35,
            InfoServiceAddressGet = 0x36,
            DiagnosticCalibrationResultsGet = 0x37,

            AnalysisStop = 0x38,

            AnalysisSelectedMeasureListGet = 0x39,

            AnalysisPlayStatusGet = 0x3A,

            AnalysisPlaySet = 0x3B,

            AnalysisStopSet = 0x3C,

            AnalysisPauseSet = 0x3D,

            AnalysisAutozeroStart = 0x3E,

            PumpGasSet = 0x3F,

            /// <summary>
            /// Named only by their value, these extend the analysis block past 0x3F, with no gaps,
            /// up to 0x46.
            /// </summary>
            AnalysisCommand40 = 0x40,
            AnalysisCommand41 = 0x41,
            AnalysisCommand42 = 0x42,
            AnalysisCommand43 = 0x43,
            AnalysisCommand44 = 0x44,
            AnalysisCommand45 = 0x45,
            AnalysisCommand46 = 0x46,

            #endregion

            #region Comandi Legacy Interfaccia Utente----->

            /// <summary>
            /// The legacy block starts at 0x51, and 0x47 to 0x50 have no member, so casting one of
            /// those bytes to CommandsID yields an unnamed value rather than an exception.
            /// </summary>
            SettingsTerminalSet = 0x51,
            AnalysisDeleteAll = 0x52,
            AnalysisDeleteAllAsync = 0x53,
            FuelDataGet = 0x54,
            FuelDataGetAsync = 0x55,
            #endregion

        }

        #endregion

        #region CMD Field

        /// <summary>
        /// Stored at index 1 of HEADER, the position named by CMD_HEADER_VERSION.
        /// </summary>
        public const byte CMD_VERSION = 0x01;

        /// <summary>
        /// Fills index 2 of HEADER, the one position without a named offset below.
        /// </summary>
        public const byte CMD_FREE = 0xFF;

        /// <summary>
        /// Only the top bit of a byte is set, and that is above every CommandsID value (the largest
        /// is 0x55), so it cannot equal any listed command id.
        /// </summary>
        public const byte CMD_FAIL = 0x80;

        /// <summary>
        /// Byte offsets into the header. CMD_HEADER_ID also supplies the 0 that HEADER writes at
        /// indexes 0 and 3 to 6, so changing it moves both this offset and the default header
        /// bytes.
        /// </summary>
        public const int CMD_HEADER_ID = 0;
        public const int CMD_HEADER_VERSION = 1;

        /// <summary>
        /// The low byte comes before the high byte; a 16-bit value laid out by these offsets, such
        /// as 300 (0x012C), puts 0x2C at index 3 and 0x01 at index 4.
        /// </summary>
        public const int CMD_HEADER_LENGTH_LOW = 3;
        public const int CMD_HEADER_LENGTH_HIGH = 4;

        /// <summary>
        /// Same low-then-high order at indexes 5 and 6; with 3 and 4 these cover the last four
        /// bytes of the 7-byte HEADER.
        /// </summary>
        public const int CMD_HEADER_PART_NUM_LOW = 5;
        public const int CMD_HEADER_PART_NUM_HIGH = 6;

        #endregion

        #region CMD Name const
        /// <summary>
        /// Command names as strings, mostly pairs of a name and the same name with an Async suffix.
        /// Where a CommandsID member exists, the string equals its name, so
        /// CommandsID.HeaderStateGet.ToString() equals HEADERSTATEGET, and renaming either side
        /// ends that match. The Cliente, Sito, Intervento, Operatore and Print entries have no
        /// CommandsID member.
        /// </summary>
        public const string HEADERSTATEGET = "HeaderStateGet";
        public const string HEADERSTATEGETASYNC = "HeaderStateGetAsync";
        public const string INTERNALCONFIGGET = "InternalConfigGet";
        public const string INTERNALCONFIGGETASYNC = "InternalConfigGetAsync";
        public const string INTERNALCONFIGSET = "InternalConfigSet";
        public const string INTERNALCONFIGSETASYNC = "InternalConfigSetAsync";
        public const string EXTERNALCONFIGGET = "ExternalConfigGet";
        public const string EXTERNALCONFIGGETASYNC = "ExternalConfigGetAsync";
        public const string EXTERNALCONFIGSET = "ExternalConfigSet";
        public const string EXTERNALCONFIGSETASYNC = "ExternalConfigSetAsync";
        public const string DIAGNOSTICSENSORSGET = "DiagnosticSensorsGet";
        public const string DIAGNOSTICSENSORSGETASYNC = "DiagnosticSensorsGetAsync";
        public const string ANALYSISSELECTEDMEASURELISTGET = "AnalysisSelectedMeasureListGet";
        public const string ANALYSISSELECTEDMEASURELISTGETASYNC = "AnalysisSelectedMeasureListGetAsync";
        public const string ANALYSISPLAYSTATUSGET = "AnalysisPlayStatusGet";
        public const string ANALYSISPLAYSTATUSGETASYNC = "AnalysisPlayStatusGetAsync";
        public const string ANALYSISPLAYSET = "AnalysisPlaySet";
        public const string ANALYSISPLAYSETASYNC = "AnalysisPlaySetAsync";
        public const string ANALYSISSTOPSET = "AnalysisStopSet";
        public const string ANALYSISSTOPSETASYNC = "AnalysisStopSetAsync";
        public const string ANALYSISPAUSESET = "AnalysisPauseSet";
        public const string ANALYSISPAUSESETASYNC = "AnalysisPauseSetAsync";
        /// <summary>
        /// ANALYSISAUTOZEROSTART has no Async partner, while INFOSERVICEADDRESSGETASYNC and
        /// DELETECLIENTEASYNC have no plain partner, so the name pairs are not uniform.
        /// </summary>
        public const string ANALYSISAUTOZEROSTART = "AnalysisAutozeroStart";
        public const string PUMPGASSET = "PumpGasSet";
        public const string PUMPGASSETASYNC = "PumpGasSetAsync";
        public const string ANALYSISMEASURELISTGET = "AnalysisMeasureListGet";
        public const string ANALYSISMEASURELISTGETASYNC = "AnalysisMeasureListGetAsync";
        public const string DEVICECOUNTRYSET = "DeviceCountrySet";
        public const string DEVICECOUNTRYSETASYNC = "DeviceCountrySetAsync";
        public const string ANALYSISPAUSERESETSET = "AnalysisPauseResetSet";
        public const string ANALYSISPAUSERESETSETASYNC = "AnalysisPauseResetSetAsync";
        public const string INFOSERVICEMODELGET = "InfoServiceModelGet";
        public const string INFOSERVICEMODELGETASYNC = "InfoServiceModelGetAsync";
        public const string INFOSERVICEADDRESSGETASYNC = "InfoServiceAddressGetAsync";
        /// <summary>
        /// DiagnosticSensorIdDetailsGet has no CommandsID member.
        /// </summary>
        public const string DIAGNOSTICSENSORIDDETAILSGET = "DiagnosticSensorIdDetailsGet";
        public const string DIAGNOSTICSENSORIDDETAILSGETASYNC = "DiagnosticSensorIdDetailsGetAsync";
        /// <summary>
        /// AnalysisDeleteAll and FuelDataGet match members 0x52 and 0x54, and their Async names
        /// also match members, 0x53 and 0x55, unlike the other Async names, which have no enum
        /// entry.
        /// </summary>
        public const string ANALYSISDELETEALL = "AnalysisDeleteAll";
        public const string ANALYSISDELETEALLASYNC = "AnalysisDeleteAllAsync";
        public const string FUELDATAGET = "FuelDataGet";
        public const string FUELDATAGETASYNC = "FuelDataGetAsync";
        public const string FUELGETRECORD = "FuelGetRecord";
        public const string FUELGETRECORDASYNC = "FuelGetRecordAsync";
        public const string LISTOPERATORE = "ListOperatore";
        public const string LISTOPERATOREASYNC = "ListOperatoreAsync";
        public const string LISTANALYSIS = "ListAnalysis";
        public const string LISTANALYSISASYNC = "ListAnalysisAsync";
        public const string LISTCLIENTESITO = "ListClienteSito";
        public const string LISTCLIENTESITOASYNC = "ListClienteSitoAsync";
        public const string GETCLIENTE = "GetCliente";
        public const string GETCLIENTEASYNC = "GetClienteAsync";
        public const string CREATECLIENTE = "CreateCliente";
        public const string CREATECLIENTEASYNC = "CreateClienteAsync";
        public const string UPDATECLIENTE = "UpdateCliente";
        public const string UPDATECLIENTEASYNC = "UpdateClienteAsync";
        public const string DELETECLIENTEASYNC = "DeleteClienteAsync";
        public const string GETSITO = "GetSito";
        public const string GETSITOASYNC = "GetSitoAsync";
        public const string CREATESITO = "CreateSito";
        public const string CREATESITOASYNC = "CreateSitoAsync";
        public const string UPDATESITO = "UpdateSito";
        public const string UPDATESITOASYNC = "UpdateSitoAsync";
        public const string GETINTERVENTO = "GetIntervento";
        public const string GETINTERVENTOASYNC = "GetInterventoAsync";
        public const string CREATEINTERVENTO = "CreateIntervento";
        public const string CREATEINTERVENTOASYNC = "CreateInterventoAsync";
        public const string UPDATEINTERVENTO = "UpdateIntervento";
        public const string UPDATEINTERVENTOASYNC = "UpdateInterventoAsync";
        public const string LISTINTERVENTO = "ListIntervento";
        public const string LISTINTERVENTOASYNC = "ListInterventoAsync";
        public const string CREATEOPERATORE = "CreateOperatore";
        public const string CREATEOPERATOREASYNC = "CreateOperatoreAsync";
        public const string UPDATEOPERATORE = "UpdateOperatore";
        public const string UPDATEOPERATOREASYNC = "UpdateOperatoreAsync";
        public const string DELETEOPERATORE = "DeleteOperatore";
        public const string DELETEOPERATOREASYNC = "DeleteOperatoreAsync";
        public const string CREATEANALYSIS = "CreateAnalysis";
        public const string CREATEANALYSISASYNC = "CreateAnalysisAsync";
        public const string FUELCREATE = "FuelCreate";
        public const string FUELCREATEASYNC = "FuelCreateAsync";
        public const string FUELUPDATE = "FuelUpdate";
        public const string FUELUPDATEASYNC = "FuelUpdateAsync";
        public const string FUELDELETE = "FuelDelete";
        public const string FUELDELETEASYNC = "FuelDeleteAsync";
        public const string PRINTHEADERGET = "PrintHeaderGet";
        public const string PRINTHEADERGETASYNC = "PrintHeaderGetAsync";
        public const string PRINTHEADERSET = "PrintHeaderSet";
        public const string PRINTHEADERSETASYNC = "PrintHeaderSetAsync";
        public const string PRINTMEASURELISTGET = "PrintMeasureListGet";
        public const string PRINTMEASURELISTGETASYNC = "PrintMeasureListGetAsync";
        public const string ARCHIVEMEASUREPRINT = "ArchiveMeasurePrint";
        public const string ARCHIVEMEASUREPRINTASYNC = "ArchiveMeasurePrintAsync";
        public const string PRINTMEASURELIST = "PrintMeasureList";
        public const string PRINTMEASURELISTASYNC = "PrintMeasureListAsync";

        #endregion
    }
}
