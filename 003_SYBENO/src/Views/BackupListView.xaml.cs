/*
 * Code-behind for a backup list page that keeps the view model's single BackupSelected in step
 * with the grid selection. A left click away from the first selected row clears the selection, and
 * a click on it deselects it when it is the only item selected.
 */
using SYBENO.Mvvm;
using EVVARIO.Models;
using EVVARIO.ViewModels;
using MvvmCross.Platforms.Wpf.Views;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace SYBENO.Views
{
    /// <summary>
    /// Logica di interazione per BackupListView.xaml
    /// </summary>
    [MvxRegion("PageContent")]
    public partial class BackupListView : MvxWpfView
    {
        /// <summary>
        /// Null when DataContext is not a BackupListViewModel, in which case the selection handler
        /// throws on its first assignment.
        /// </summary>
        private BackupListViewModel viewModel => DataContext as BackupListViewModel;

        public BackupListView()
        {
            InitializeComponent();
            grdBackups.SelectedCellsChanged += GrdBackups_SelectedCellsChanged;
            grdBackups.MouseLeftButtonDown += GrdBackups_MouseLeftButtonDown;
        }

        private void GrdBackups_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // Assigning each selected item in turn leaves the last one in SelectedItems. For
            // example, with two backups selected the second wins, and with none the property stays
            // null.
            viewModel.BackupSelected = null;
            foreach (BackupItem bi in grdBackups.SelectedItems)
                viewModel.BackupSelected = bi;
        }

        private void GrdBackups_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is DataGrid dg)
                if (dg.SelectedItems != null)
                    if (dg.SelectedItems.Count > 0)
                    {
                        DataGridRow row = dg.ItemContainerGenerator.ContainerFromItem(dg.SelectedItem) as DataGridRow;
                        if (row == null || row.IsMouseOver == false)
                        {
                            dg.UnselectAll();
                            dg.UnselectAllCells();
                        }
                        else
                            if (dg.SelectedItems.Count == 1)
                                if (row.IsMouseOver)
                                    row.IsSelected = false;
                    }
        }
    }
}
