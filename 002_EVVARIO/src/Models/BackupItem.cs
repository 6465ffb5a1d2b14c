using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using AASW08_Lib.Core.Data.Analyzer;

namespace EVVARIO.Models
{
    /// <summary>
    /// BackupItem management class
    /// </summary>
    public class BackupItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BackupItem"/> class.
        /// </summary>
        /// <param name="fileName">corresponding file name of the backup.</param>
        public BackupItem(string fileName)
        {
            // default values
            this.Family = e_AnalyzerType.UNKNOWN;
            this.File = fileName;
            this.SerialNumber = string.Empty;
            this.Date = DateTime.MinValue;
            this.ElementsCount = 0;

            // check for valid file name
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return;
            }

            // require at least 4 underscore separators
            if (Path.GetFileNameWithoutExtension(fileName).Count(c => c == '_') < 4)
            {
                return;
            }

            // discard filename extension
            fileName = Path.GetFileNameWithoutExtension(fileName);
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return;
            }

            // split tokens
            string[] tokens = fileName.Split('_');

            // parse family name
            // - check for valid family names (with 'Enum.TryParse()')
            // - update if valid
            if (Enum.TryParse<e_AnalyzerType>(tokens[0], out e_AnalyzerType family))
            {
                this.Family = family;
            }

            // parse SN
            this.SerialNumber = tokens[1];

            // parse Date and Time, converting 'yyMMdd' and 'HHmmss' to 'DateTime'
            // - concatenate third and fourth tokens
            // - convert concatenation to 'DateTime' and assign to BackupItem.Date
            if (DateTime.TryParseExact(
                tokens[2] + "_" + tokens[3],
                "yyMMdd_HHmmss",
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out DateTime date))
            {
                this.Date = date;
            }

            // parse N
            // - fifth token may not exist: test before conversion
            // - assign value to this.ElementsCount
            if (tokens.Length > 4)
            {
                if (int.TryParse(tokens[4], out int count))
                {
                    this.ElementsCount = count;
                }
            }
        }

        #region properties

        /// <summary>
        /// Gets or sets the family.
        /// </summary>
        /// <value>
        /// The family.
        /// </value>
        public e_AnalyzerType Family { get; set; }

        /// <summary>
        /// Gets or sets the file.
        /// </summary>
        /// <value>
        /// The file.
        /// </value>
        public string File { get; set; }

        /// <summary>
        /// Gets or sets the serialnumber.
        /// </summary>
        /// <value>
        /// The serialnumber.
        /// </value>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the date and time when the backup was performed.
        /// </summary>
        /// <value>
        /// The date.
        /// </value>
        public DateTime Date { get; set; }

        /// <summary>
        /// Gets or sets the elements count.
        /// </summary>
        /// <value>
        /// The elements count.
        /// </value>
        public int ElementsCount { get; set; }
        #endregion

        /// <summary>
        /// Filters a list of back ups to only include relevant entries (i.e. same SN and valid).
        /// </summary>
        /// <param name="family">Instrument family.</param>
        /// <param name="serialnumber">Instrument serial number.</param>
        /// <param name="rawList">List of backups.</param>
        /// <returns>Filtered list of backups.</returns>
        public static IEnumerable<BackupItem> FilterValids(e_AnalyzerType family, string serialnumber, IEnumerable<BackupItem> rawList)
        {
            // list of filtered backups
            List<BackupItem> filteredList = new List<BackupItem>();

            // String.IsNullOrWhiteSpace(serialnumber) == TRUE: return empty list
            if (string.IsNullOrWhiteSpace(serialnumber))
            {
                return filteredList;
            }

            string pSerNum = serialnumber;

            // input list rawList has at least 1 element
            if (rawList != null && rawList.Count() != 0)
            {
                filteredList.AddRange(rawList.Where(b => b.Date > DateTime.MinValue && b.Family != e_AnalyzerType.UNKNOWN && b.SerialNumber == pSerNum));
            }

            // return list with backups with valid SN
            // elements do not necessarily have the same family
            return filteredList;
        }
    }
}
