/*
 * Holds the table and column name strings for three database tables, grouped as nested classes of
 * DBTables. Each name is a public static field that is not readonly, so any code can reassign it
 * at runtime, and the change is seen by every caller.
 */
using System;

namespace AASW08_Lib.Core.Data.Utils
{
    public class DBTables
    {
        public DBTables() { }
        public class AnalyzerDB
        {
            public static string TableName = "Analyzer";
            public static string IdColumn = "id";
            /// <summary>
            /// The RawByte member points to the column "memory" here but to "raw_data" in Analysis,
            /// so the same member name means a different column in each table.
            /// </summary>
            public static string RawByte = "memory";
            public static string Model = "Model";
            public static string SerialNumber = "SerialNumber";
            public static string Firmware = "Firmware";
            public static string Family = "Family";
        }

        public class Plant
        {
            public static string TableName = "plant";
            public static string IdColumn = "plant_id";
            public static string Version = "version";
            public static string VersionPlant = "version_plant";
            public static string Fuel = "fuel_database_id";
        }

            public class Analysis
        {
            public static string TableName = "energy_analysis";
            public static string IdColumn = "id";
            public static string RawByte = "raw_data";
            public static string RawByteCalculation = "raw_data_calculation";
            public static string Version = "version";
            /// <summary>
            /// VersionCalc uses the same column name as Plant.VersionPlant, not "version".
            /// </summary>
            public static string VersionCalc = "version_plant";
        }

    }
}
