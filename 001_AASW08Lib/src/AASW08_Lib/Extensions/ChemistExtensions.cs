/*
 * Translates data logger modes between the universal enum and the chemist enum in both directions.
 * Five modes map one to one, so they survive a round trip unchanged. Any other value is reported
 * through the optional err callback, which may be null, and replaced by a fixed default.
 */
using System;
using AASW08_Lib.Core.Data.Analyzer;

namespace AASW08_Lib.Extensions
{
    public static class ChemistExtensions
    {
        public static DATA_LOGGER_MODE_ENUM ToChemistDLModeEnum(this e_DataLoggerModesU chemistMode, Action<string> err)
        {
            switch (chemistMode)
            {
                case e_DataLoggerModesU.DATA_LOGGER_MANUAL:
                    return DATA_LOGGER_MODE_ENUM.DATA_LOGGER_MANUAL;
                case e_DataLoggerModesU.DATA_LOGGER_UNI10389:
                    return DATA_LOGGER_MODE_ENUM.DATA_LOGGER_UNI10389;
                case e_DataLoggerModesU.DATA_LOGGER_DATALOGGER:
                    return DATA_LOGGER_MODE_ENUM.DATA_LOGGER_DATALOGGER;
                case e_DataLoggerModesU.DATA_LOGGER_ATESTATION:
                    return DATA_LOGGER_MODE_ENUM.DATA_LOGGER_ATESTATION;
                case e_DataLoggerModesU.DATA_LOGGER_BImSchV:
                    return DATA_LOGGER_MODE_ENUM.DATA_LOGGER_BImSchV;
            }

            // Reached for universal values with no chemist counterpart, such as the snapshot,
            // periodic and second EN 1125 modes used in J1Extensions; these fall back to the data
            // logger mode.
            err?.Invoke(string.Format("Chemist mode {0} not covered by universal mode", chemistMode));

            return DATA_LOGGER_MODE_ENUM.DATA_LOGGER_DATALOGGER;
        }

        public static e_DataLoggerModesU ToUniversalDlModeEnum(this DATA_LOGGER_MODE_ENUM cMode, Action<string> err)
        {
            switch (cMode)
            {
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_DATALOGGER:
                    return e_DataLoggerModesU.DATA_LOGGER_DATALOGGER;
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_UNI10389:
                    return e_DataLoggerModesU.DATA_LOGGER_UNI10389;
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_MANUAL:
                    return e_DataLoggerModesU.DATA_LOGGER_MANUAL;
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_ATESTATION:
                    return e_DataLoggerModesU.DATA_LOGGER_ATESTATION;
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_BImSchV:
                    return e_DataLoggerModesU.DATA_LOGGER_BImSchV;
            }
            // Unknown chemist values fall back to manual, not to the data logger default used in
            // the other direction.
            err?.Invoke(string.Format("Universal mode {0} not covered by chemist mode", cMode));
            return e_DataLoggerModesU.DATA_LOGGER_MANUAL;
        }
    }
}
