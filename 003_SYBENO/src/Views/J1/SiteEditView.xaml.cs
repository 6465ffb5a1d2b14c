/*
 * Code-behind for a site edit view in the PageContent region. When the interventions grid is
 * double-clicked with exactly one row selected, that row, taken as TabIntervento, goes to the view
 * model's EditInterCommand, and its id and formatted date are logged. Any exception on that path
 * is logged, not rethrown.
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
    public partial class SiteEditView : MvxWpfView
    {
        /// <summary>
        /// Null when DataContext is not a SiteEditViewModel; the handler's catch then logs the
        /// failure.
        /// </summary>
        private SiteEditViewModel ViewModel => DataContext as SiteEditViewModel;

        public SiteEditView()
        {
            InitializeComponent();
            grdInterventi.MouseDoubleClick += grdInterventi_MouseDoubleClick;
        }

        void grdInterventi_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only a single selection proceeds; no selection, several rows or a null
                // SelectedItems leave the command unrun.
                if (grdInterventi.SelectedItems?.Count == 1)
                {
                    // as gives null for other row types, and the command is still executed with
                    // that null.
                    var interSelected = grdInterventi.SelectedItems[0] as TabIntervento;
                    ViewModel.EditInterCommand.Execute(interSelected);
                    MITEVEX.Utility.Core.Logger.V("Inter {0} | {1}", interSelected?.Id, interSelected?.DateFormatted);
                }
            }
            catch (System.Exception ex)
            {
                MITEVEX.Utility.Core.Logger.E(ex, nameof(grdInterventi_MouseDoubleClick));
            }
        }
    }
}
