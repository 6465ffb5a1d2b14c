namespace AASW08_Lib.Core.Data.Utils
{
    /// <summary>
    /// Helpers on the string matrices of the reports.
    /// </summary>
    public static class Matrix
    {
        /// <summary>
        /// The cells of one row.
        /// </summary>
        public static string[] GetRow(string[,] matrix, int row)
        {
            var cells = new string[matrix.GetLength(1)];
            for (int c = 0; c < cells.Length; c++)
                cells[c] = matrix[row, c];
            return cells;
        }
    }
}
