using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace MITEVEX.WPF.CSV
{
    /// <summary>
    /// Loads a CSV file (as Excel writes it: separator, optional text qualifier, optional header row)
    /// into <see cref="Table"/>: whether the row is to be imported (it has the fields of the header), its line in the file,
    /// then one string column per field; and tells its progress row by row.
    /// </summary>
    public class CsvExcelLoader
    {
        /// <summary>
        /// Progress of a load: one call per row (with the row's error, if any), and a last one with
        /// <paramref name="done"/> and the loaded table.
        /// </summary>
        public delegate void ProgressNotifierDelegate(bool previewMode, int rowIndex1based, Exception exception, int progressPercent, DataTable table, int rowErrorsCounter, bool done, CancellationTokenSource cancelToken);

        /// <summary>
        /// Rows loaded in preview mode.
        /// </summary>
        public const int PREVIEW_ROWS = 100;

        public DataTable Table { get; private set; }

        public CsvExcelLoader(string path) : this(path, true)
        {
        }

        /// <summary>
        /// The separator is the most frequent of ';', ',' and tab in the first line.
        /// </summary>
        public CsvExcelLoader(string path, bool firstRowHeader)
            : this(path, DetectSeparator(path), '"', false, firstRowHeader, null)
        {
        }

        public CsvExcelLoader(string path, char separator, char? textQualifier, bool previewMode, bool firstRowHeader, ProgressNotifierDelegate progress)
        {
            var cts = new CancellationTokenSource();
            var lines = File.ReadAllLines(path, Encoding.UTF8).Where(l => !string.IsNullOrWhiteSpace(l)).ToList();
            var rows = lines.Select(l => Split(l, separator, textQualifier)).ToList();
            Table = new DataTable(Path.GetFileNameWithoutExtension(path));
            Table.Columns.Add("Import", typeof(bool));
            Table.Columns.Add("Row", typeof(int));
            int columns = rows.Count == 0 ? 0 : rows.Max(r => r.Count);
            for (int c = 0; c < columns; c++)
            {
                var name = firstRowHeader && c < rows[0].Count && !string.IsNullOrWhiteSpace(rows[0][c]) ? rows[0][c] : "Column" + (c + 1);
                Table.Columns.Add(Table.Columns.Contains(name) ? name + "_" + (c + 1) : name);
            }

            int first = firstRowHeader ? 1 : 0;
            int last = previewMode ? Math.Min(rows.Count, first + PREVIEW_ROWS) : rows.Count;
            int errors = 0;
            for (int r = first; r < last && !cts.IsCancellationRequested; r++)
            {
                Exception rowError = null;
                if (firstRowHeader && rows[r].Count != rows[0].Count)
                {
                    errors++;
                    rowError = new InvalidDataException($"{rows[r].Count} fields, {rows[0].Count} expected");
                }
                // rows numbered from 1 without the header, as the caller counts them (it starts its log at row 1)
                Table.Rows.Add(new object[] { rowError == null, r - first + 1 }.Concat(rows[r]).ToArray());
                progress?.Invoke(previewMode, r - first + 1, rowError, (int)(100L * (r + 1) / Math.Max(1, last)), null, errors, false, cts);
            }
            progress?.Invoke(previewMode, last - first, null, 100, Table, errors, true, cts);
        }

        private static char DetectSeparator(string path)
        {
            var line = File.ReadLines(path).FirstOrDefault() ?? string.Empty;
            return new[] { ';', ',', '\t' }.OrderByDescending(s => line.Count(c => c == s)).First();
        }

        /// <summary>
        /// Fields of one line; a qualified field may hold the separator, and a doubled qualifier
        /// stands for one.
        /// </summary>
        private static List<string> Split(string line, char separator, char? qualifier)
        {
            var fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (qualifier.HasValue && c == qualifier.Value)
                {
                    if (quoted && i + 1 < line.Length && line[i + 1] == c)
                    {
                        field.Append(c);
                        i++;
                    }
                    else
                        quoted = !quoted;
                }
                else if (c == separator && !quoted)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else
                    field.Append(c);
            }
            fields.Add(field.ToString());
            return fields;
        }
    }
}
