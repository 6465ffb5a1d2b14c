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
                OpenFileDialog d = new OpenFileDialog()
                {
                    FileName = SettingsVM.ReportBannerFile,
                    Filter = EVVARIO.Functions.Constants.DialogImagesFilter,
                    Title = LanguageManager.Instance[3241, false]
                };

                bool? fd = d.ShowDialog();

                if (fd == true)
                    SettingsVM.ReportBannerFile = d.FileName;
            }
            catch (Exception ex)
            {
                Logger.E("Error choosing banner file!", ex, "Can't choose banner!");
            }
        }

        private void cmdBackupPathBrowse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog d = new System.Windows.Forms.FolderBrowserDialog();
            if (d.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SettingsVM.BackupPath = d.SelectedPath;
            }
        }
    }
}
