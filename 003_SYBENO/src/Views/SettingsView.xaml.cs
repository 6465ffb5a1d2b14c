/*
 * Code-behind for a settings page with two browse buttons that write a chosen path into the view
 * model. One picks an image file for the report banner and the other a folder for backups. The
 * banner dialog opens on the current ReportBannerFile, uses a localized title and logs any
 * failure. The folder handler has no try block, so its exceptions propagate to the caller.
 */
using System;
using System.Windows;
using Microsoft.Win32;
using SYBENO.Mvvm;
using MvvmCross.Platforms.Wpf.Views;
using MITEVEX.Lang.Core;
using EVVARIO.ViewModels;
using MITEVEX.Utility.Core;

namespace SYBENO.Views
{
    /// <summary>
    /// Logique d'interaction pour SettingsView.xaml
    /// </summary>
    [MvxRegion("PageContent")]
    public partial class SettingsView : MvxWpfView
    {
        /// <summary>
        /// Null when the DataContext is not a SettingsViewModel, which makes the handlers throw.
        /// </summary>
        private SettingsViewModel SettingsVM
        {
            get
            {
                return DataContext as SettingsViewModel;
            }
        }

        public SettingsView()
        {
            InitializeComponent();
        }

        private void cmdBannerfile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The current banner path is preselected, and the title is looked up in
                // LanguageManager by a numeric text key.
                OpenFileDialog dialog = new OpenFileDialog()
                {
                    FileName = SettingsVM.ReportBannerFile,
                    Filter = EVVARIO.Functions.Constants.DialogImagesFilter,
                    Title = LanguageManager.Instance[3241, false]
                };

                // Only a true result replaces the setting; cancelling leaves ReportBannerFile
                // unchanged.
                if (dialog.ShowDialog() == true)
                    SettingsVM.ReportBannerFile = dialog.FileName;
            }
            catch (Exception ex)
            {
                Logger.E("Error choosing banner file!", ex, "Can't choose banner!");
            }
        }

        private void cmdBackupPathBrowse_Click(object sender, RoutedEventArgs e)
        {
            // The folder browser comes from Windows Forms.
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            // Only DialogResult.OK updates BackupPath; any other result keeps the old path.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SettingsVM.BackupPath = dialog.SelectedPath;
            }
        }
    }
}
