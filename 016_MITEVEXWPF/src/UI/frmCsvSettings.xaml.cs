/*
 * Asks for a target file path and free-text notes, with a save-file dialog to browse for the path.
 * DisplayPrompt builds and configures the window and fills in the path, using the given path or
 * the safe file name when it is blank. It also restores the notes from the static LastNotes, shows
 * the window modally and returns the path and notes through out parameters. LastNotes is static,
 * so notes from one accepted prompt reappear in the next.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using MITEVEX.Lang;
using MITEVEX.Utility;
using MITEVEX.WPF;
using MITEVEX.WPF.UI;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using MITEVEX.WPF.Properties;

namespace MITEVEX.WPF.UI
{
    /// <summary>
    /// Interaction logic for frmCsvSettings.xaml
    /// </summary>
    public partial class frmCsvSettings: Window
    {
        /// <summary>
        /// Holds the raw notes text, line breaks included; it is written only when the dialog
        /// returns true.
        /// </summary>
        public static string LastNotes;

        public string PathSelected { get { return txtPath.Text; } }

        /// <summary>
        /// Replaces each Environment.NewLine with a string-table value, so the returned notes
        /// differ in form from what LastNotes keeps.
        /// </summary>
        public string Notes { get { return txtInput.Text?.Replace(Environment.NewLine, global::StringResources.LookupString("", 57858)); } }

        /// <summary>
        /// Fallback file name used for the path box and the save dialog when no path is set.
        /// </summary>
        private string SafeFileName;

        public frmCsvSettings()
        {
            InitializeComponent();
            #region SHOW LABEL WITH DEFAULT PATH
            txtMessage.Text = LanguageManager.Instance[277] + global::StringResources.LookupString("", 60677);
            #endregion
        }

        /// <summary>
        /// Returns false with both out values null when the dialog is cancelled or closed; on
        /// success the notes are the converted Notes, not the raw text.
        /// </summary>
        public static bool DisplayPrompt(string safeFileName, string path, out string selectedPath, out string notes)
        {
            var dlg = new frmCsvSettings()
            {
                Title = LanguageManager.Instance[2902]
            };
            dlg.Icon = new BitmapImage(new Uri(global::StringResources.LookupString("", 61366)));
            dlg.pctBigIcon.Source = new BitmapImage(new Uri(global::StringResources.LookupString("", 61057)));
            dlg.pctBigIcon.Visibility = Visibility.Visible;
            dlg.cmdCancel.Visibility = Visibility.Visible;
            dlg.cmdOk.Content = LanguageManager.Instance[180];
            dlg.cmdCancel.Content = LanguageManager.Instance[3143];
            dlg.SafeFileName = safeFileName;
            dlg.txtInput.Text = LastNotes;

            // A whitespace-only path is treated the same as no path.
            if (!string.IsNullOrWhiteSpace(path))
                dlg.txtPath.Text = path;
            else
                dlg.txtPath.Text = safeFileName;

            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                selectedPath = dlg.PathSelected;
                notes = dlg.Notes;
                LastNotes = dlg.txtInput.Text;
                return true;
            }
            selectedPath = null;
            notes = null;

            return false;
        }

        private void ONloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Closes without checking the path; DialogResult true makes ShowDialog in DisplayPrompt
        /// return true.
        /// </summary>
        private void Ok_click(object sender, RoutedEventArgs e)
        {
               DialogResult = true;
               Close();
        }
        private void Browse_click(object sender, RoutedEventArgs e)
        {
            try
            {
                var save = new SaveFileDialog();
                // The save dialog starts from the current path, or from SafeFileName when the box
                // is blank. Exceptions are ignored and leave the path unchanged.
                if (string.IsNullOrWhiteSpace(txtPath.Text))
                    save.FileName = SafeFileName;
                else
                    save.FileName = txtPath.Text;
                save.DefaultExt = global::StringResources.LookupString("", 60836);
                save.Filter = global::StringResources.LookupString("", 59710);
                var result = save.ShowDialog();
                if (result == true)
                {
                    txtPath.Text = save.FileName;
                }
            }
            catch
            {
            }
        }
    }
}
