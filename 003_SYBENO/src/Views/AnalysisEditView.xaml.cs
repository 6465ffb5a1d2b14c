/*
 * Code-behind for a view that opens a sample for editing when the user double-clicks the analyses
 * grid. The constructor attaches the double-click handler. The handler sends the single selected
 * row, cast to TabSample, to the view model's EditSampleCommand and then logs the sample's Id and
 * Number. Any exception is logged and not rethrown.
 */
using EVVARIO.Models;
using SYBENO.Mvvm;
using EVVARIO.ViewModels;
using MvvmCross.Platforms.Wpf.Views;
using MITEVEX.Utility.Core;
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;

namespace SYBENO.Views
{
    /// <summary>
    /// Logique d'interaction pour AnalysisEditView.xaml
    /// </summary>
    [SuppressMessage("ReSharper", "ConvertToLambdaExpression")]
    [MvxRegion("PageContent")]
    public partial class AnalysisEditView : MvxWpfView
    {
        /// <summary>
        /// Null when the DataContext is not an AnalysisEditViewModel; the Execute call then throws
        /// and the handler's catch logs it.
        /// </summary>
        private AnalysisEditViewModel ViewModel
        {
            get
            {
                return DataContext as AnalysisEditViewModel;
            }
        }

        public AnalysisEditView()
        {
            InitializeComponent();
            // Attached after InitializeComponent, because grdAnalyses exists only once the XAML
            // has loaded.
            grdAnalyses.MouseDoubleClick += new MouseButtonEventHandler(grdAnalyses_MouseDoubleClick);
        }

        private void grdAnalyses_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                IList selectedItems = grdAnalyses.SelectedItems;

                // With zero or several rows selected, a double-click does nothing.
                bool canEdit = selectedItems != null && selectedItems.Count == 1;
                
                if (canEdit)
                {
                    // The as cast gives null for a row that is not a TabSample; that null still
                    // goes to the command, and the log's ?. operators cover it.
                    TabSample ts = grdAnalyses.SelectedItems[0] as TabSample;

                    ViewModel.EditSampleCommand.Execute(ts);
                                        
                    Logger.V("Edit sample Id-{Id} on sample number {Number}", ts?.Id, ts?.Number);
                }
            }
            catch (Exception ex)
            {
                Logger.E(ex, "Can not open analysis edit.");
            }
        }


    }
}
