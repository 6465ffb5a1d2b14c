/*
 * Code-behind for the site list in the PageContent region. When the sites grid is double-clicked
 * with exactly one row selected, the row, taken as TabSito, is written to the view model's
 * SiteSelected, and its TagUI is logged.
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
    public partial class SiteListView : MvxWpfView
    {
        private SiteListViewModel ViewModel => DataContext as SiteListViewModel;

        public SiteListView()
        {
            InitializeComponent();
            grdSites.MouseDoubleClick += grdSites_MouseDoubleClick;
        }

        void grdSites_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // ?. makes a null SelectedItems count as not 1, so nothing happens.
            if (grdSites.SelectedItems?.Count == 1)
            {
                // Without a try/catch, a DataContext of another type leaves ViewModel null, and
                // the exception escapes the handler.
                ViewModel.SiteSelected = grdSites.SelectedItems[0] as TabSito;
                MITEVEX.Utility.Core.Logger.V("Site {0}", ViewModel.SiteSelected.TagUI);
            }
        }
    }
}
