/*
 * Lets the user pick a .bin firmware file and passes its path to the view model's firmware loader,
 * with true as the second argument. Failures are written to the log, not shown to the user.
 */
using EVVARIO.ViewModels.WPF;
using MvvmCross.Platforms.Wpf.Views;
using Serilog;
using System;
using System.Windows;
using System.Windows.Controls;
using MITEVEX.Utility.Core;
using SYBENO.Mvvm;

namespace SYBENO.Views
{
    [MvxRegion("PageContent")]
    public partial class J1SoftwareUpdateView : MvxWpfView
    {
        public J1SoftwareUpdateView()
        {
            this.InitializeComponent();
        }

        private void BrowseFileButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                var openFileDialog = new Microsoft.Win32.OpenFileDialog
                {
                    DefaultExt = ".bin",
                    Filter = "Firmware (.bin)|*.bin"
                };

                // ShowDialog returns a nullable bool, so only an explicit true continues. Cancel
                // or close loads nothing.
                var result = openFileDialog.ShowDialog();
                if (result == true)
                {
                    (DataContext as J1SoftwareUpdateViewModel).LoadFwFile(openFileDialog.FileName, true);
                }
            }
            catch (Exception ex)
            {
                // This also catches the null reference thrown when DataContext is not a
                // J1SoftwareUpdateViewModel.
                Logger.E("BrowseFileButton_Click", ex, "Error while loading the FW file: ");
            }
        }
    }
}
