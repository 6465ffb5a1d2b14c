/*
 * Code-behind for a view in the PageContent region. When the sites grid is double-clicked with
 * exactly one row selected, the row, taken as TabSito, goes to the view model's EditSiteCommand,
 * and its id and tag are logged. Any exception on that path is logged rather than thrown.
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
    public partial class CustomerEditView : MvxWpfView
    {
        /// <summary>
        /// Null when DataContext is not a CustomerEditViewModel; the handler then throws and its
        /// catch logs the error.
        /// </summary>
        private CustomerEditViewModel ViewModel => DataContext as CustomerEditViewModel;

        public CustomerEditView()
        {
            InitializeComponent();
            grdSites.MouseDoubleClick += grdSites_MouseDoubleClick;
        }

        void grdSites_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // ?. turns a null SelectedItems into a null count, which is not equal to 1. Zero
                // or several selected rows do nothing.
                if (grdSites.SelectedItems?.Count == 1)
                {
                    // as yields null for a row of another type; the command still receives it,
                    // hence the ?. in the log call.
                    var siteSelected = grdSites.SelectedItems[0] as TabSito;
                    ViewModel.EditSiteCommand.Execute(siteSelected);
                    MITEVEX.Utility.Core.Logger.V("Site {0} | {1}", siteSelected?.Id, siteSelected?.Tag);
                }
            }
            catch(System.Exception ex)
            {
                MITEVEX.Utility.Core.Logger.E(ex, nameof(grdSites_MouseDoubleClick));
            }
        }
    }
}
