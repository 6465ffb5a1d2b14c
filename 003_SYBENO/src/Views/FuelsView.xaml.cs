/*
 * Code-behind for a fuels page that lets the user pick a CSV file and pass its path to the view
 * model for import. The click handler stores the chosen path in FuelsToImport and then runs
 * ImportCustomFuelsCommand, so the path is set before the command executes.
 */
using Microsoft.Win32;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using SYBENO.Mvvm;
using EVVARIO.ViewModels.WPF;
using EVVARIO.Functions;
using MvvmCross.Platforms.Wpf.Views;

namespace SYBENO.Views
{
    /// <summary>
    /// Logique d'interaction pour FuelsView.xaml
    /// </summary>
    [SuppressMessage("ReSharper", "ConvertToLambdaExpression")]
    [MvxRegion("PageContent")]
    public partial class FuelsView : MvxWpfView
    {
        /// <summary>
        /// Null when the DataContext is not a FuelsViewModel.
        /// </summary>
        private FuelsViewModel ViewModel
        {
            get
            {
                return DataContext as FuelsViewModel;
            }
        }
        public FuelsView()
        {
            InitializeComponent();
        }

        private void cmdImportFuelsFile_Click(object sender, RoutedEventArgs e)
        {
            // The empty catch discards any exception from the dialog or the import silently.
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog
                {
                    DefaultExt = Constants.DIALOG_FILE_EXTENSION_CSV,
                    Filter = Constants.DIALOG_FILTER_CSV_FILES,
                };

                // ShowDialog returns a nullable bool, and only true imports; cancelling gives
                // false or null.
                if (openFileDialog.ShowDialog() == true)
                {
                    ViewModel.FuelsToImport = openFileDialog.FileName;
                    ViewModel.ImportCustomFuelsCommand.Execute();
                }
            }
            catch
            {
            }
        }
    }
}
