using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace MITEVEX.WPF.CSV
{
    /// <summary>
    /// The writing side of <see cref="CsvExcelLoader"/> that AnalysesImportView uses to fill a loaded sheet with the
    /// analyses of the J1 and save it again: a value into a cell of <see cref="CsvExcelLoader.Table"/>, then the table as CSV.
    /// </summary>
    public static class CsvExcelLoaderWrite
    {
        /// <summary>
        /// Writes a value into the cell of the table at row and column (0-based), adding rows and columns up to them.
        /// </summary>
        public static void WriteSample(this CsvExcelLoader loader, uint row, int column, double value)
        {
            var table = loader.Table;
            while (table.Columns.Count <= column)
                table.Columns.Add("Column" + (table.Columns.Count + 1));
            while (table.Rows.Count <= row)
                table.Rows.Add(table.NewRow());
            table.Rows[(int)row][column] = value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Saves the table as a CSV file: the header row, then one line per row, fields separated by ';'.
        /// </summary>
        public static void WriteUnitTest(this CsvExcelLoader loader, string path)
        {
            var table = loader.Table;
            var csv = new StringBuilder();
            csv.AppendLine(string.Join(";", table.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName)));
            foreach (System.Data.DataRow row in table.Rows)
                csv.AppendLine(string.Join(";", row.ItemArray.Select(v => v?.ToString())));
            File.WriteAllText(path, csv.ToString(), Encoding.UTF8);
        }
    }
}
