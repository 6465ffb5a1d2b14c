/*
 * Maps universal data logger modes to and from the gRPC DataloggerMode enum, derives a gRPC
 * analysis type from a chemist mode, and picks a display label for a mode. The two mode converters
 * share six modes; anything else is reported through the optional err callback and given a
 * default. The label methods send gRPC modes through the universal converter, so one switch
 * decides every label.
 */
using System;
using AASW08_Lib.Core.Data.Analyzer;
using mitevex.j1grpc;
using MITEVEX.Lang.Core;

namespace AASW08_Lib.Extensions
{
    public static class J1Extensions
    {
        public static DataloggerMode ToJ1DLModeEnum(this e_DataLoggerModesU chemistMode, Action<string> err)
        {
            switch (chemistMode)
            {
                case e_DataLoggerModesU.DATA_LOGGER_MANUAL:
                    return DataloggerMode.Manual;
                case e_DataLoggerModesU.DATA_LOGGER_UNI10389:
                    return DataloggerMode.Uni10389;
                case e_DataLoggerModesU.DATA_LOGGER_DATALOGGER:
                    return DataloggerMode.Auto;
                case e_DataLoggerModesU.DATA_LOGGER_ATESTATION:
                    return DataloggerMode.Ade;
                case e_DataLoggerModesU.DATA_LOGGER_SNAPSHOT:
                    return DataloggerMode.Snapshot;
                case e_DataLoggerModesU.DATA_LOGGER_UNI10389_2:
                    return DataloggerMode.Uni103892;
            }

            // BImSchV and periodic have no gRPC counterpart, so they land here and become Auto.
            err?.Invoke(string.Format("Chemist mode {0} not covered by universal mode", chemistMode));

            return DataloggerMode.Auto;
        }

        public static e_DataLoggerModesU ToUniversalDlModeEnum(this DataloggerMode j1Mode, Action<string> err)
        {
            switch (j1Mode)
            {
                case DataloggerMode.Auto:
                    return e_DataLoggerModesU.DATA_LOGGER_DATALOGGER;
                case DataloggerMode.Uni10389:
                    return e_DataLoggerModesU.DATA_LOGGER_UNI10389;
                case DataloggerMode.Snapshot:
                    return e_DataLoggerModesU.DATA_LOGGER_SNAPSHOT;
                case DataloggerMode.Manual:
                    return e_DataLoggerModesU.DATA_LOGGER_MANUAL;
                case DataloggerMode.Ade:
                    return e_DataLoggerModesU.DATA_LOGGER_ATESTATION;
                case DataloggerMode.Uni103892:
                    return e_DataLoggerModesU.DATA_LOGGER_UNI10389_2;
            }
            err?.Invoke(string.Format("Universal mode {0} not covered by j1 mode (grpc)", j1Mode));

            // Unknown gRPC values become manual, which ToTrans then labels as the manual mode
            // without raising a second error.
            return e_DataLoggerModesU.DATA_LOGGER_MANUAL;
        }

        public static AnalysisType ToJ1AnalysisTypeEnum(this DATA_LOGGER_MODE_ENUM chemistMode, uint recordNumber)
        {
            // Only these three modes have their own analysis types; manual, data logger and any
            // other value share the generic Analysis type.
            switch (chemistMode)
            {
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_UNI10389:
                    return AnalysisType.AnalysisUni10389;
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_BImSchV:
                    return AnalysisType.AnalysisBimschv;
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_ATESTATION:
                    return AnalysisType.CombustionAde;
                default:
                    return AnalysisType.Analysis;
            }
        }

        public static string ToTrans(this DataloggerMode dlmJ1, bool americas, Action<string> err)
        {
            // The err callback is passed on, so an unmapped gRPC mode is reported once by the
            // conversion and then labelled as manual.
            return ToTrans(ToUniversalDlModeEnum(dlmJ1, err), americas, err);
        }

        public static string ToTrans(this e_DataLoggerModesU dlm, bool americas, Action<string> err)
        {
            // Labels come from three sources: the manual one from LangConsts, where americas picks
            // the regional wording, some from LanguageManager by numeric key, and the rest as
            // fixed English text; americas has no effect on the other modes.
            switch (dlm)
            {
                case e_DataLoggerModesU.DATA_LOGGER_MANUAL:
                    return LangConsts.ManualSnapshot(americas);
                case e_DataLoggerModesU.DATA_LOGGER_UNI10389:
                    return "Unattended EN 1125";
                case e_DataLoggerModesU.DATA_LOGGER_BImSchV:
                    return "Bimschv measurement report";
                case e_DataLoggerModesU.DATA_LOGGER_DATALOGGER:
                    return LanguageManager.Instance[3140, false];
                case e_DataLoggerModesU.DATA_LOGGER_PERIODIC:
                    return LanguageManager.Instance[3255, false];
                case e_DataLoggerModesU.DATA_LOGGER_ATESTATION:
                    return "Unattended US MTT";
                case e_DataLoggerModesU.DATA_LOGGER_SNAPSHOT:
                    return LanguageManager.Instance[3712, false];
                case e_DataLoggerModesU.DATA_LOGGER_UNI10389_2:
                    return "Unattended EN 1125 (2)";
            }

            err?.Invoke(string.Format("Chemist mode {0} not covered by universal mode", dlm));

            // The fallback label is plain text and does not go through the language manager.
            return "Unsupported";
        }
    }
}
