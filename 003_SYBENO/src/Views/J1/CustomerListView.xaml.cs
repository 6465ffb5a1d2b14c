/*
 * Code-behind for the customer list in the PageContent region. When the customers grid is
 * double-clicked with exactly one row selected, that row, taken as TabCustomer, is written to the
 * view model's CustomerSelected and the customer's name is logged.
 */
using EVVARIO.Models;
using EVVARIO.ViewModels.J1;
using SYBENO.Mvvm;
using MvvmCross.Platforms.Wpf.Views;
using System.Windows.Controls;
using System.Windows.Input;

namespace SYBENO.Views.J1
{
    [MvxRegion("PageContent")]
    public partial class CustomerListView : MvxWpfView
    {
        private CustomerListViewModel ViewModel => DataContext as CustomerListViewModel;

        public CustomerListView()
        {
            InitializeComponent();
            grdCustomers.MouseDoubleClick += grdCustomers_MouseDoubleClick;
        }

        void grdCustomers_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Zero or several selected rows skip the assignment. A null SelectedItems also skips
            // it, because ?. gives a null count.
            if (grdCustomers.SelectedItems?.Count == 1)
            {
                // No try/catch here: a DataContext that is not a CustomerListViewModel makes
                // ViewModel null, and the exception leaves the handler.
                ViewModel.CustomerSelected = grdCustomers.SelectedItems[0] as TabCustomer;
                MITEVEX.Utility.Core.Logger.V("Customer {0}", ViewModel.CustomerSelected.Name);
            }
        }
    }
}
