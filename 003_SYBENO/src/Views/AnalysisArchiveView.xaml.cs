/*
 * Code-behind for an archive page that passes DataGrid interaction on to AnalysisArchiveViewModel.
 * The constructor wires the grid events to the handlers. Sort clicks become an order value on the
 * view model, selection changes rebuild its MemoriesSelected list, and a double click on a single
 * row sets MemorySelected. A left click can also clear or toggle the grid's selection. Every
 * handler reads the view model from DataContext, so they rely on it being an
 * AnalysisArchiveViewModel.
 */
using EVVARIO.Functions;
using EVVARIO.Models;
using EVVARIO.ViewModels;
using SYBENO.Mvvm;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;

namespace SYBENO.Views
{
    [MvxRegion("PageContent")]
    public partial class AnalysisArchiveView : MvvmCross.Platforms.Wpf.Views.MvxWpfView
    {
        /// <summary>
        /// Resolved from DataContext on every access; it is null when the DataContext is of another
        /// type.
        /// </summary>
        AnalysisArchiveViewModel ViewModelX { get { return DataContext as AnalysisArchiveViewModel; } }


        public AnalysisArchiveView()
        {
            InitializeComponent();
            // The handlers are attached after InitializeComponent, because grdAnalyses only exists
            // once the XAML has loaded.
            this.grdAnalyses.SelectedCellsChanged += GrdAnalyses_SelectedCellsChanged;
            this.grdAnalyses.MouseDoubleClick += GrdAnalyses_MouseDoubleClick;
            this.grdAnalyses.MouseLeftButtonDown += GrdAnalyses_MouseLeftButtonDown;
            this.grdAnalyses.Sorting += GrdAnalyses_Sorting;
            // The share command stays visible only while Constants.AdeEnabled is true.
            if (!Constants.AdeEnabled) cmdShareAdE.Visibility = Visibility.Collapsed;
        }

        // On table element sorting
        private void GrdAnalyses_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // Column name       
            try
            {
                // SortDirection still holds the state from before this click, so Ascending selects
                // the descending order and anything else selects the ascending one. For example,
                // the first click on Name (direction null) sets NameAsc and the next click sets
                // NameDes. Columns not listed leave the order unchanged.
                switch (e.Column.SortMemberPath)
                {
                    case "Name":
                        if (e.Column.SortDirection == ListSortDirection.Ascending)
                            this.ViewModelX.ItemsOrderWPF = e_AnalysisArchiveOrder.NameDes;
                        else
                            this.ViewModelX.ItemsOrderWPF = e_AnalysisArchiveOrder.NameAsc;
                        break;
                    case "Surname":
                        if (e.Column.SortDirection == ListSortDirection.Ascending)
                            this.ViewModelX.ItemsOrderWPF = e_AnalysisArchiveOrder.SurnameDes;
                        else
                            this.ViewModelX.ItemsOrderWPF = e_AnalysisArchiveOrder.SurnameAsc;
                        break;
                    case "Date":
                        if (e.Column.SortDirection == ListSortDirection.Ascending)
                            this.ViewModelX.ItemsOrderWPF = e_AnalysisArchiveOrder.DateDes;
                        else
                            this.ViewModelX.ItemsOrderWPF = e_AnalysisArchiveOrder.DateAsc;
                        break;
                    case "Notes":
                        if (e.Column.SortDirection == ListSortDirection.Ascending)
                            this.ViewModelX.ItemsOrderWPF = e_AnalysisArchiveOrder.NotesDes;
                        else
                            this.ViewModelX.ItemsOrderWPF = e_AnalysisArchiveOrder.NotesAsc;
                        break;
                    case "Address":
                        if (e.Column.SortDirection == ListSortDirection.Ascending)
                            this.ViewModelX.ItemsOrderWPF = e_AnalysisArchiveOrder.AddressDes;
                        else
                            this.ViewModelX.ItemsOrderWPF = e_AnalysisArchiveOrder.AddressAsc;
                        break;
                    // The Boiler column sets the Burner order values.
                    case "Boiler":
                        if (e.Column.SortDirection == ListSortDirection.Ascending)
                            this.ViewModelX.ItemsOrderWPF = e_AnalysisArchiveOrder.BurnerDes;
                        else
                            this.ViewModelX.ItemsOrderWPF = e_AnalysisArchiveOrder.BurnerAsc;
                        break;
                }

            }
            catch (Exception) { }
        }
        // On table element selected
        private void GrdAnalyses_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // Clearing first makes the list mirror the current grid selection instead of piling up
            // old rows; the foreach cast expects every selected item to be a TabCustomer.
            ViewModelX.MemoriesSelected.Clear();
            foreach (TabCustomer row in grdAnalyses.SelectedItems)
            {
                ViewModelX.MemoriesSelected.Add(row);
            }
        }

        // On Grid double click show selected user
        private void GrdAnalyses_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            global::System.Collections.IList selectedItems = grdAnalyses.SelectedItems;
            // A double click with zero or several rows selected leaves MemorySelected unchanged.
            if (selectedItems != null && selectedItems.Count == 1)
            {
                ViewModelX.MemorySelected = grdAnalyses.SelectedItems[0] as TabCustomer;
                Logger.V("User selected: {0}", ViewModelX.MemorySelected.Name);
            }
        }

        // On Grid Left MouseDown Event
        private void GrdAnalyses_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGrid grd = sender as DataGrid;
            if (grd != null)
            {
                if ((grd.SelectedItems != null))
                {
                    if (grd.SelectedItems.Count > 0)
                    {
                        // ContainerFromItem returns null when no row container exists for the
                        // selected item, such as a virtualized row scrolled out of view; that case
                        // takes the clear-all branch.
                        DataGridRow row = grd.ItemContainerGenerator.ContainerFromItem(grd.SelectedItem) as DataGridRow;

                        // A click that is not over the selected row clears the whole selection, so
                        // clicking elsewhere in the grid deselects.
                        if (row == null || !row.IsMouseOver)
                        {
                            grd.UnselectAll();
                            grd.UnselectAllCells();
                            return;
                        }

                        // check if its only one row
                        if (grd.SelectedItems.Count == 1)
                        {
                            // With exactly one row selected, clicking that row again deselects it,
                            // so single selection works as a toggle; with several rows selected
                            // this handler changes nothing.
                            if (row.IsMouseOver)
                            {
                                row.IsSelected = false;
                            }
                        }
                    }
                }
            }
        }
    }
}
