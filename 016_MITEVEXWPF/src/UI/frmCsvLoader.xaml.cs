/*
 * Lets the user pick a CSV file and set its separator, text qualifier, header-row flag and
 * tokenizer, with a preview grid that is rebuilt whenever any of these change. The constructor
 * fills the combo boxes and wires each control's change event to LoadPreview. LoadPreview checks
 * the path's extension, gets the separator from ValueSeparator, hands everything to CsvExcelLoader
 * and binds the resulting table's default view to grdExample. OnLoaded either previews a path
 * passed to the constructor or opens the file dialog at once. OnOk checks the file, tokenizer and
 * separator before closing with DialogResult true; after that the public properties expose the
 * chosen settings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using MITEVEX.Lang;
using MITEVEX.Utility;
using MITEVEX.WPF;
using MITEVEX.WPF.CSV;
using MITEVEX.WPF.UI;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;

namespace MITEVEX.WPF.UI
{
    /// <summary>
    /// Interaction logic for frmCsvLoader.xaml
    /// </summary>
    public partial class frmCsvLoader: Window
    {
        /// <summary>
        /// Each named separator's value is its character code (59, 44, 9), so a member can be cast
        /// to char. Custom is 0 and has no character of its own.
        /// </summary>
        public enum e_CSVSeparator
        {
            Custom = 0,

            /// <summary>
            /// Semicolon <c>;</c>.
            /// </summary>
            Semicolon = 59,

            /// <summary>
            /// Komma <c>,</c>.
            /// </summary>
            Comma = 44,

            /// <summary>
            /// Tab.
            /// </summary>
            Tab = 9
        }

        #region PUBLIC PROPERTIES
        /// <summary>
        /// The path label is also where the chosen file is stored; it holds whatever the
        /// constructor or the open dialog put there.
        /// </summary>
        public string FileName { get { return lblPath.Text; } }

        /// <summary>
        /// Takes .Value of the nullable result, which throws if ValueSeparator returns null; OnOk
        /// only closes with success after ValueSeparator returned a non-null value.
        /// </summary>
        public char Separator { get { return ValueSeparator().Value; } }

        public char? Textqualifier
        {
            get
            {
                // Null when nothing or the empty first entry is selected; otherwise the first
                // character of the selected entry's text. LoadPreview repeats this same
                // expression.
                return (cmbQualifier.SelectedItem == null || string.IsNullOrEmpty(cmbQualifier.SelectedItem.ToString())) ? (char?)null : cmbQualifier.SelectedItem.ToString()[0];
            }
        }

        /// <summary>
        /// IsChecked is bool?, so an indeterminate (null) state counts as false.
        /// </summary>
        public bool FirstRowHeader { get { return chkFirstRowHeader.IsChecked == true; } }

        public string Tokenizer { get { return txtTokenizer.Text; } }
        #endregion
        #region PRIVATE FIELDS
        /// <summary>
        /// Backs cmbSeparator; the order set in the constructor decides what SelectedIndex 0
        /// selects (Semicolon).
        /// </summary>
        List<MITEVEX.Lang.EnumTrans<e_CSVSeparator>> separatorChoices;
        #endregion
        public frmCsvLoader(string optionalPreselectedPath)
        {
            InitializeComponent();

            #region GET SEPARATOR
            separatorChoices = new List<EnumTrans<e_CSVSeparator>>() {
                new EnumTrans<e_CSVSeparator>(){Enum = e_CSVSeparator.Semicolon, Trans = global::StringResources.LookupString("", 61706)},
                new EnumTrans<e_CSVSeparator>(){Enum = e_CSVSeparator.Comma, Trans = global::StringResources.LookupString("", 61708)},
                new EnumTrans<e_CSVSeparator>(){Enum = e_CSVSeparator.Tab, Trans = global::StringResources.LookupString("", 57766)},
                new EnumTrans<e_CSVSeparator>(){Enum = e_CSVSeparator.Custom, Trans = LanguageManager.Instance[3307]}
            };
            cmbSeparator.ItemsSource = separatorChoices;
            // The index is set before the handler is attached, so this initial selection does not
            // trigger a preview.
            cmbSeparator.SelectedIndex = 0;
            cmbSeparator.SelectionChanged += new SelectionChangedEventHandler(ComboSeparatorChanged);
            #endregion
            #region GET TEXTQUALIFIER
            // The empty first item stands for "no qualifier"; Textqualifier and LoadPreview map it
            // to null.
            cmbQualifier.Items.Add("");
            cmbQualifier.Items.Add(global::StringResources.LookupString("", 61695));
            cmbQualifier.Items.Add(global::StringResources.LookupString("", 63114));
            cmbQualifier.SelectedIndex = 0;
            // The qualifier combo reuses ComboSeparatorChanged, so changing the qualifier also
            // re-evaluates the custom-separator visibility before reloading the preview.
            cmbQualifier.SelectionChanged += new SelectionChangedEventHandler(ComboSeparatorChanged);
            #endregion
            // Checked and Unchecked share one handler, so toggling the header flag either way
            // refreshes the preview.
            chkFirstRowHeader.Checked += new RoutedEventHandler(ChkFirstRowHeader_CheckChanged);
            chkFirstRowHeader.Unchecked += new RoutedEventHandler(ChkFirstRowHeader_CheckChanged);
            #region GET TOKENIZER
            // The default tokenizer comes from the string table; OnOk later requires it to have an
            // even length of at least 2.
            txtTokenizer.Text = global::StringResources.LookupString("", 63120);
            #endregion
            #region GET CUSTOM SEPARATOR
            txtCustomSeparator.Text = global::StringResources.LookupString("", 61706);
            // The default text is assigned before the handler is attached, so setting it does not
            // trigger a preview.
            txtCustomSeparator.TextChanged += new TextChangedEventHandler(TxtCustomSeparator_TextChanged);
            #endregion
            // A preselected path is only stored here; its preview is built in OnLoaded once the
            // window has loaded.
            if (!string.IsNullOrEmpty(optionalPreselectedPath))
                lblPath.Text = optionalPreselectedPath;
        }

        #region SameOldSameOld
        /// <summary>
        /// Opens the file dialog and, on confirmation, stores the path and rebuilds the preview.
        /// Any exception is ignored, leaving the form as it was.
        /// </summary>
        private void OnLoadFileWithFilePath(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.DefaultExt = global::StringResources.LookupString("", 59162);
                dlg.Filter = global::StringResources.LookupString("", 63578);
                if (dlg.ShowDialog() == true)
                {
                    lblPath.Text = dlg.FileName;
                    LoadPreview();
                }

                // Runs even when the dialog is cancelled, so a grid already showing a preview
                // keeps its first column hidden.
                if ((grdExample != null) && (grdExample.Columns.Count > 0))
                    grdExample.Columns[0].Visibility = Visibility.Hidden;
            }
            catch
            {
            }
        }

        private void ComboSeparatorChanged(object sender, SelectionChangedEventArgs cea)
        {
            // Shows the custom-separator label and text box only while Custom is selected;
            // otherwise they are collapsed and take no layout space.
            lblCustomSeparator.Visibility = txtCustomSeparator.Visibility = (e_CSVSeparator)cmbSeparator.SelectedValue == e_CSVSeparator.Custom ? Visibility.Visible : Visibility.Collapsed;
            LoadPreview();
        }

        private void LoadPreview()
        {
            try
            {
                // The preview grid is hidden first, so a missing path or wrong extension leaves no
                // stale preview visible.
                grdCSV.Visibility = Visibility.Hidden;
                // The extension is upper-cased before comparison, so the match ignores case.
                if (
                    ((string.IsNullOrWhiteSpace(lblPath.Text))) ||
                    ((Path.GetExtension(lblPath.Text).ToUpperInvariant() != global::StringResources.LookupString("", 63557))))
                    return;
                char? textQualifier = null;
                textQualifier = cmbQualifier.SelectedItem == null || string.IsNullOrEmpty(cmbQualifier.SelectedItem.ToString()) ? (char?)null : cmbQualifier.SelectedItem.ToString()[0];
                // Clearing the source first means a missing separator leaves a visible but empty
                // grid rather than the previous file's rows.
                grdExample.ItemsSource = null;
                grdCSV.Visibility = Visibility.Visible;
                var sep = ValueSeparator();
                if (!sep.HasValue)
                    return;
                // The null-conditional on Table leaves ItemsSource null when the loader produces
                // no table. Exceptions thrown here are shown to the user and logged.
                grdExample.ItemsSource = new CsvExcelLoader(lblPath.Text, sep.Value, textQualifier, true, chkFirstRowHeader.IsChecked == true, OnCsvProgress).Table?.DefaultView;

            }
            catch (Exception e)
            {
                frmPrompt.DisplayError(global::StringResources.LookupString("", 62426), e, LanguageManager.Instance[702], true);
                Logger.E(e, global::StringResources.LookupString("", 57825));
            }
        }

        /// <summary>
        /// Progress callback for CsvExcelLoader. It ignores progress and row counts and only shows
        /// an exception when it arrives together with done.
        /// </summary>
        private void OnCsvProgress(bool previewMode, int rowIndex1based, Exception exception, int progressPercent, DataTable table, int rowErrorsCounter, bool done, CancellationTokenSource cancelToken)
        {
            if ((exception != null) && (done))
                frmPrompt.DisplayError(global::StringResources.LookupString("", 62232), exception, LanguageManager.Instance[702], true);
        }

        private void ChkFirstRowHeader_CheckChanged(object sender, RoutedEventArgs e)
        {
            LoadPreview();
        }

        /// <summary>
        /// Checks in order that the file exists, the tokenizer is valid and a separator is
        /// available. Each of the first two failures shows a message and focuses the control to
        /// correct.
        /// </summary>
        private void OnOk(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(FileName) || !File.Exists(FileName))
            {
                frmPrompt.DisplayError(global::StringResources.LookupString("", 58935), null, LanguageManager.Instance[3300], true);
                cmdBrowse.Focus();
                return;
            }

            // Needs an even length of at least 2: "ab" passes, while "a" (too short), "abc" (3 % 2
            // = 1) and null (the lifted comparison gives false) fail.
            if (!(txtTokenizer.Text?.Length > 1) || (txtTokenizer.Text?.Length % 2 != 0))
            {
                frmPrompt.DisplayError(global::StringResources.LookupString("", 58935), null, LanguageManager.Instance[3297] + global::StringResources.LookupString("", 62661) + LanguageManager.Instance[3299], true);
                txtTokenizer.Focus();
                return;
            }
            // A null separator returns without a message and keeps the dialog open.
            if (ValueSeparator() == null)
                return;
            DialogResult = true;
            Close();
        }
        #endregion SameOldSameOld

        /// <summary>
        /// grdCSV starts collapsed. With a preselected path the preview is built at once; otherwise
        /// the file dialog opens immediately.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            grdCSV.Visibility = Visibility.Collapsed;
            if (!string.IsNullOrWhiteSpace(lblPath.Text))
            {
                LoadPreview();
                if ((grdExample != null) && (grdExample.Columns.Count > 0))
                    grdExample.Columns[0].Visibility = Visibility.Hidden;
                return;
            }
            OnLoadFileWithFilePath(sender, e);
        }

        #region Events
        private void TxtCustomSeparator_TextChanged(object sender, TextChangedEventArgs e)
        {
            LoadPreview();
        }

        /// <summary>
        /// Hides the first generated column when the grid loads, matching the same step taken after
        /// each preview.
        /// </summary>
        private void GridExample_Loaded(object sender, RoutedEventArgs e)
        {
            if ((grdExample != null) && (grdExample.Columns.Count > 0))
                grdExample.Columns[0].Visibility = Visibility.Hidden;
        }
        #endregion
    }
}
