namespace MITEVEX.WPF.UI
{
    public partial class frmCsvLoader
    {
        /// <summary>
        /// The chosen separator: the character of the listed one, or the first one typed as custom;
        /// null while a custom one is not typed.
        /// </summary>
        private char? ValueSeparator()
        {
            var chosen = cmbSeparator.SelectedValue is e_CSVSeparator s ? s : e_CSVSeparator.Custom;
            if (chosen != e_CSVSeparator.Custom)
                return (char)chosen;
            return string.IsNullOrEmpty(txtCustomSeparator.Text) ? (char?)null : txtCustomSeparator.Text[0];
        }
    }
}
