/*
 * Code-behind for an edit view in the PageContent region. When the samples grid is double-clicked
 * with exactly one row selected, the row, taken as TabSample, is passed to the view model's
 * EditSampleCommand, and its id and formatted date are logged. Exceptions, including a missing
 * view model, are caught and logged.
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
    public partial class InterEditView : MvxWpfView
    {
        /// <summary>
        /// Null if DataContext is not an InterEditViewModel; the resulting exception is logged by
        /// the handler's catch.
        /// </summary>
        private InterEditViewModel ViewModel => DataContext as InterEditViewModel;

        public InterEditView()
        {
            InitializeComponent();
            grdSamples.MouseDoubleClick += grdSamples_MouseDoubleClick;
        }

        void grdSamples_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Requires exactly one selected row; a null SelectedItems compares unequal through
                // ?. and does nothing.
                if (grdSamples.SelectedItems?.Count == 1)
                {
                    var sampleSelected = grdSamples.SelectedItems[0] as TabSample;
                    // A row that is not a TabSample arrives here as null.
                    ViewModel.EditSampleCommand.Execute(sampleSelected);
                    MITEVEX.Utility.Core.Logger.V("Sample {0} | {1}", sampleSelected?.Id, sampleSelected?.DateFormatted);
                }
            }
            catch (System.Exception ex)
            {
                MITEVEX.Utility.Core.Logger.E(ex, nameof(grdSamples_MouseDoubleClick));
            }
        }
    }
}
