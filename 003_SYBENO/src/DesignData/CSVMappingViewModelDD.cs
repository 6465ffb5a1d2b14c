/*
 * Builds an observable list of CSV column mappings, one per value of e_DatabaseMappableFields, and
 * a three-column DataTable with ten example rows. It exposes both, together with the CSV column
 * names, a template file name and a fixed import log text. The constructor fills Mappings and
 * Examples through their properties, so each backing field must be assigned before its property is
 * used.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using AASW08_Lib.Core.Utils;
using EVVARIO.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace SYBENO.DesignData
{
    public class CSVMappingViewModelDD : BaseViewModelDD
    {

        private readonly ObservableCollection<CSVMap> mMappings;

        private readonly DataTable mExamples;

        public CSVMappingViewModelDD()
        {
            HeaderText = "Kundenstammdaten";
            mMappings = new ObservableCollection<CSVMap>(); 
            
            // Enum.GetValues yields each defined value once, so Mappings gets one entry per field.
            // Every entry uses DEALER_ENUM.VAIFFER and the same column text, "Spalte" joined with
            // CSVFields[0], which gives "SpalteCH_Name".
            foreach (e_DatabaseMappableFields e in Enum.GetValues(typeof(e_DatabaseMappableFields)))
            {
                Mappings.Add(new CSVMap(DEALER_ENUM.VAIFFER, e, "Spalte" + CSVFields[0]));
            }

            mExamples = new DataTable("Examples");
            Examples.Columns.Add("Spalte1");
            Examples.Columns.Add("Spalte2");
            Examples.Columns.Add("Spalte3");

            // Ten rows, with i from 0 to 9; for i = 3 the cells read "Test3", "Hotel3,
            // Restaurant3" and "Der Weg 3a".
            for (int i=0; i<10; i++)
            {
                DataRow lRow = Examples.NewRow();
                lRow[0] = "Test" + i.ToString();
                lRow[1] = "Hotel" + i.ToString() + ", Restaurant" + i.ToString();
                lRow[2] = "Der Weg " + i.ToString() + "a";
                Examples.Rows.Add(lRow);
            }
        }

        /// <summary>
        /// Gets the collection of Mappings.
        /// </summary>
        /// <value>
        /// The mappings.
        /// </value>
        public ObservableCollection<CSVMap> Mappings
        {
            get
            {
                return mMappings;
            }
        }

        /// <summary>
        /// Alle vorhandenen Spalten gemäss CSV-Datei
        /// </summary>
        public List<string> CSVFields
        {
            // Builds a new list on every read, so the constructor rebuilds the whole list once per
            // enum value when it reads CSVFields[0].
            get
            {
             return new List<string> { "CH_Name", "XLang", "KImage", "EnRuVisCO", "LgTransCH4", "LableType" };
            }
        }

        public DataTable Examples
        {
            get
            {
                return mExamples;
            }
        }

        public string MapTemplateFile
        {
            get
            {
                return "CSV_CODE_Dealers_Master_Template.csv";
            }
        }

        public string ImportLog
        {
            get
            {
                // Ten log lines joined by Environment.NewLine: nine at INFO level and the last at
                // ERROR. The setter discards writes.
                return "2019-07-05 11:12:30 INFO  Reuse" + Environment.NewLine + "2019-07-05 11:12:30 INFO  New" + Environment.NewLine + "2019-07-05 11:12:30 INFO  New" + Environment.NewLine + "2019-07-05 11:12:30 INFO  New" + Environment.NewLine + "2019-07-05 11:12:30 INFO  New" + Environment.NewLine + "2019-07-05 11:12:30 INFO  New" + Environment.NewLine + "2019-07-05 11:12:30 INFO  New" + Environment.NewLine + "2019-07-05 11:12:30 INFO  New" + Environment.NewLine + "2019-07-05 11:12:30 INFO  New" + Environment.NewLine + "2019-07-05 11:12:30 ERROR New";
            }
            set
            {

            }
        }

    }
}
