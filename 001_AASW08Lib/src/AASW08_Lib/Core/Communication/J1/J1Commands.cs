/*
 * Defines the constants that frame J1 messages: a seven-byte header template with named byte
 * positions, a byte-valued message code enum, and string command names. Each read of HEADER yields
 * a new array with the version at byte 1 and CMD_FREE at byte 2, and callers fill the other fields
 * through the CMD_HEADER_* positions without sharing any state. The class holds only const, static
 * and nested enum members, so it has no instance state and no required call order. Nothing in the
 * class ties a command name string to a J1MessageCode value.
 */
using System;

namespace AASW08_Lib.Core.Communication.J1
{
    public class J1Commands
    {
        #region Protocol Header
        /// <summary>
        /// HEADER copies this into index CMD_HEADER_VERSION, so every header built from it carries
        /// version 1.
        /// </summary>
        public const byte CMD_VERSION = 1;
        /// <summary>
        /// HEADER places this value (255, 0xFF) at index 2, which no position constant names,
        /// between the version byte and the low length byte.
        /// </summary>
        public const byte CMD_FREE = 255;
        /// <summary>
        /// 128 is 0x80, with only bit 7 set; inside this class it is neither written into HEADER
        /// nor combined with any code.
        /// </summary>
        public const byte CMD_FAIL = 128;

        //The headers of both requests and replies are fixed to 7
        //bytes.
        //Header field position description
        public const int CMD_HEADER_ID = 0;
        /// <summary>
        /// The position constants cover indices 0, 1 and 3 to 6 of the seven bytes and skip index
        /// 2.
        /// </summary>
        public const int CMD_HEADER_VERSION = 1;
        /// <summary>
        /// Length and part number each take two bytes named low then high; going by those names, a
        /// length of 300 (0x012C) would put 0x2C at index 3 and 0x01 at index 4.
        /// </summary>
        public const int CMD_HEADER_LENGTH_LOW = 3;
        public const int CMD_HEADER_LENGTH_HIGH = 4;
        public const int CMD_HEADER_PART_NUM_LOW = 5;
        public const int CMD_HEADER_PART_NUM_HIGH = 6;

        /// <summary>
        /// Returns a new array on every read, so writing fields into one header cannot change the
        /// template or another caller's header, at the cost of one allocation per access.
        /// </summary>
        public static byte[] HEADER
        {
            get
            {
                // Bytes 0 and 3 to 6 start at zero; only the version byte and byte 2 have non-zero
                // defaults.
                return new byte[] { 0, CMD_VERSION, CMD_FREE, 0, 0, 0, 0 };
            }
        }

        /// <summary>
        /// Builds a throwaway HEADER array just to read its length, which is 7, so the value
        /// follows any change to the initializer.
        /// </summary>
        public static int HEADER_LEN { get { return HEADER.Length; } }
        #endregion

        #region Commands Enum
        /// <summary>
        /// Internal, so only code in this assembly can use it even though J1Commands is public; the
        /// byte base type lets a value be cast directly to or from a single frame byte.
        /// </summary>
        internal enum J1MessageCode : byte
        {
            /// <summary>
            /// Obsolete makes any use of Code1 raise a compiler warning, but the value stays, so
            /// casting byte 0x01 still gives Code1.
            /// </summary>
            [Obsolete]
            Code1 = 0x01,
            Code2 = 0x02,
            /// <summary>
            /// Each member's number is its hex value in decimal (Code16 = 0x10 = 16); values run
            /// 0x10 to 0x29, skip 0x2A to 0x2F, then continue at 0x30.
            /// </summary>
            Code16 = 0x10,
            Code17 = 0x11,
            Code18 = 0x12,
            Code19 = 0x13,
            Code20 = 0x14,
            Code21 = 0x15,
            Code22 = 0x16,
            Code23 = 0x17,
            Code24 = 0x18,
            Code25 = 0x19,
            Code26 = 0x1A,
            Code27 = 0x1B,
            Code28 = 0x1C,
            Code29 = 0x1D,
            Code30 = 0x1E,
            Code31 = 0x1F,
            Code32 = 0x20,
            Code33 = 0x21,
            Code34 = 0x22,
            Code35 = 0x23,
            Code36 = 0x24,
            Code37 = 0x25,
            Code38 = 0x26,
            Code39 = 0x27,
            Code40 = 0x28,
            Code41 = 0x29,
            Code48 = 0x30,
            Code49 = 0x31,
            Code50 = 0x32,
            Code51 = 0x33,
            /// <summary>
            /// Code52 (0x34) is obsolete like Code1, yet it sits inside the otherwise unbroken 0x30
            /// to 0x4A run.
            /// </summary>
            [Obsolete]
            Code52 = 0x34,
            Code53 = 0x35,
            Code54 = 0x36,
            Code55 = 0x37,
            Code56 = 0x38,
            Code57 = 0x39,
            Code58 = 0x3A,
            Code59 = 0x3B,
            Code60 = 0x3C,
            Code61 = 0x3D,
            Code62 = 0x3E,
            Code63 = 0x3F,
            Code64 = 0x40,
            Code65 = 0x41,
            Code66 = 0x42,
            Code67 = 0x43,
            Code68 = 0x44,
            Code69 = 0x45,
            Code70 = 0x46,
            Code71 = 0x47,
            Code72 = 0x48,
            Code73 = 0x49,
            Code74 = 0x4A,
            /// <summary>
            /// The values jump from 0x4A to 0x51, so a byte from 0x4B to 0x50 cast to this enum
            /// matches no named member and Enum.IsDefined returns false for it.
            /// </summary>
            Code81 = 0x51,
            Code82 = 0x52,
            Code83 = 0x53,
            Code84 = 0x54,
            Code85 = 0x55,
        }
        #endregion

        #region Commands String name

        /// <summary>
        /// These are public const strings, so C# copies their values into every assembly that
        /// references them; a changed value reaches those assemblies only after they are rebuilt.
        /// </summary>
        [Obsolete]
        public const string HEADERSTATEGET = "HeaderStateGet";
        /// <summary>
        /// Most names come as a plain and an Async pair whose values differ only by the Async
        /// suffix.
        /// </summary>
        public const string SDKPINGGET = "SDKPingGet";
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
        public const string ANALYSISSELECTEDMEASURELISTGETBYAPP = "AnalysisSelectedMeasureListGetByApp";
        public const string ANALYSISPLAYSTATUSGET = "AnalysisPlayStatusGet";
        /// <summary>
        /// The value ends in "SideEffect", without the trailing s of the constant name, so any text
        /// compared with it must use this exact spelling.
        /// </summary>
        public const string ANALYSISPLAYSTATUSGETNOSIDEEFFECTS = "AnalysisPlayStatusGetNoSideEffect";
        public const string ANALYSISPLAYSET = "AnalysisPlaySet";
        public const string SNAPSHOT = "Snapshot";
        public const string ANALYSISDONE = "AnalysisDone";
        public const string ANALYSISSTOPSET = "AnalysisStopSet";
        public const string ANALYSISSTOPSETASYNC = "AnalysisStopSetAsync";
        public const string ANALYSISPAUSESET = "AnalysisPauseSet";
        public const string ANALYSISPAUSESETASYNC = "AnalysisPauseSetAsync";
        public const string ANALYSISAUTOZEROSTART = "AnalysisAutozeroStart";
        public const string PUMPGASSET = "PumpGasSet";
        public const string ANALYSISMEASURELISTGET = "AnalysisMeasureListGet";
        public const string ANALYSISMEASURELISTGETASYNC = "AnalysisMeasureListGetAsync";
        public const string ANALYSISMEASURELISTSET = "AnalysisMeasureListSet";
        public const string ANALYSISMEASURELISTSETASYNC = "AnalysisMeasureListSetAsync";
        public const string PRINTMEASURELISTSET = "PrintMeasureListSet";
        public const string PRINTMEASURELISTSETASYNC = "PrintMeasureListSetAsync";
        public const string DEVICECOUNTRYSET = "DeviceCountrySet";
        public const string DEVICECOUNTRYSETASYNC = "DeviceCountrySetAsync";
        public const string ANALYSISPAUSERESETSET = "AnalysisPauseResetSet";
        public const string ANALYSISPAUSERESETSETASYNC = "AnalysisPauseResetSetAsync";
        public const string INFOSERVICEMODELGET = "InfoServiceModelGet";
        public const string INFOSERVICEMODELGETASYNC = "InfoServiceModelGetAsync";
        public const string INFOSERVICEADDRESSGET = "InfoServiceAddressGet";
        public const string INFOSERVICEADDRESSGETASYNC = "InfoServiceAddressGetAsync";
        public const string INFOREMINDERGET = "InfoReminderGet";
        public const string INFOREMINDERGETASYNC = "InfoReminderGetAsync";
        public const string INFOREMINDERSET = "InfoReminderSet";
        public const string INFOREMINDERSETASYNC = "InfoReminderSetAsync";
        public const string DIAGNOSTICSENSORIDDETAILSGET = "DiagnosticSensorIdDetailsGet";
        public const string DIAGNOSTICSENSORIDDETAILSGETASYNC = "DiagnosticSensorIdDetailsGetAsync";
        public const string ANALYSISDELETEALL = "AnalysisDeleteAll";
        public const string ANALYSISDELETEALLASYNC = "AnalysisDeleteAllAsync";
        public const string FUELDATAGET = "FuelDataGet";
        public const string FUELDATAGETASYNC = "FuelDataGetAsync";
        public const string FUELGETRECORD = "FuelGetRecord";
        public const string FUELGETRECORDASYNC = "FuelGetRecordAsync";
        public const string LISTOPERATORE = "ListOperatore";
        public const string LISTOPERATOREASYNC = "ListOperatoreAsync";
        public const string LISTANALYSIS = "ListAnalysis";
        public const string LISTCLIENTE = "ListCliente";
        public const string LISTCLIENTEASYNC = "ListClienteAsync";
        public const string LISTSITO = "ListSito";
        public const string LISTSITOASYNC = "ListSitoAsync";
        /// <summary>
        /// As with HEADERSTATEGET, code using these still compiles, but with a warning, and the
        /// string values stay the same.
        /// </summary>
        [Obsolete]
        public const string LISTCLIENTESITO = "ListClienteSito";
        [Obsolete]
        public const string LISTCLIENTESITOASYNC = "ListClienteSitoAsync";
        public const string GETCLIENTE = "GetCliente";
        public const string GETCLIENTEASYNC = "GetClienteAsync";
        /// <summary>
        /// Not every operation has both forms: CREATECLIENTE and UPDATECLIENTE have no Async
        /// counterpart, while DELETECLIENTEASYNC has no plain one.
        /// </summary>
        public const string CREATECLIENTE = "CreateCliente";
        public const string UPDATECLIENTE = "UpdateCliente";
        public const string DELETECLIENTEASYNC = "DeleteClienteAsync";
        public const string GETSITO = "GetSito";
        public const string GETSITOASYNC = "GetSitoAsync";
        public const string CREATESITO = "CreateSito";
        public const string UPDATESITO = "UpdateSito";
        public const string GETINTERVENTO = "GetIntervento";
        public const string GETINTERVENTOASYNC = "GetInterventoAsync";
        public const string CREATEINTERVENTO = "CreateIntervento";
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
        public const string UPDATEANALYSIS = "UpdateAnalysis";
        public const string OPERATORCURRENTSET = "OperatorCurrentSet";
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
        /// <summary>
        /// This value, with no Get or Set suffix, is a different string from PRINTMEASURELISTGET
        /// and PRINTMEASURELISTSET.
        /// </summary>
        public const string PRINTMEASURELIST = "PrintMeasureList";

        #endregion
    }
}
