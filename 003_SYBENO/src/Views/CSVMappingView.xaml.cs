/*
 * Code-behind for a page that maps CSV columns to fields, working through the view model taken
 * from DataContext. The user opens a file through a loader dialog, appends field tokens to the
 * selected mapping through a series-adder dialog, checks the preview and confirms. Each change
 * builds a new CsvExcelLoader from the view model's current path, separator, text qualifier and
 * header flag, with the view model's progress notifier attached. Every handler catches any
 * exception and reports it in an error prompt, prefixed with a localized string.
 */
using EVVARIO.ViewModels.WPF;
using SYBENO.Charts.UI;
using SYBENO.Mvvm;
using MvvmCross.Platforms.Wpf.Views;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using MITEVEX.WPF.CSV;

namespace SYBENO.Views
{
    [MvxRegion("PageContent")]
    public partial class CSVMappingView : MvxWpfView
    {
        public CSVMappingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when DataContext is not a CSVMappingViewModel. Handlers that use it then throw
        /// NullReferenceException, which their catch blocks report.
        /// </summary>
        private CSVMappingViewModel ViewModel => DataContext as CSVMappingViewModel;

        #region BUTTON_EVENTS
        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the first selected row is used. If nothing is selected, or the row is not a
                // CSVMap, the handler does nothing.
                int count = grdMappings.SelectedItems.Count;
                EVVARIO.Models.CSVMap _csvMap = null;
                if (count > 0)
                {
                    _csvMap = grdMappings.SelectedItems[0] as EVVARIO.Models.CSVMap;
                }

                if (_csvMap != null)
                {
                    ObservableCollection<EVVARIO.Models.Charts.IBullet> bullets = new ObservableCollection<EVVARIO.Models.Charts.IBullet>();
                    // Wraps each available field name in a CSVMap with the default mappable field,
                    // so the adder dialog can offer them as bullets.
                    foreach (string field in ViewModel.CSVFieldsForBullets)
                    {
                        bullets.Add(new EVVARIO.Models.CSVMap(ViewModel.DealerOrLocale, default(EVVARIO.Models.e_DatabaseMappableFields), field));
                    }

                    // The second argument is true here. The method does nothing more if the dialog
                    // is cancelled or closed.
                    frmChartSeriesAdder adder = new frmChartSeriesAdder(bullets, true);
                    if (adder.ShowDialog() == true)
                    {
                        foreach (EVVARIO.Models.Charts.IBullet bullet in adder.AddedBullets)
                        {
                            // Each chosen bullet is appended in order, wrapped in the view model's
                            // tokenizer delimiters. For example, with delimiters "<" and ">",
                            // adding Price then Qty to an empty column gives "<Price><Qty>".
                            _csvMap.CSVColumn += ViewModel.CSVTokenizerOpen + bullet.Description + ViewModel.CSVTokenizerClose;
                        }
                        // A loader is built only when at least one token was appended, so that it
                        // reflects the changed mapping.
                        if (adder.AddedBullets.Count > 0)
                        {
                            CsvExcelLoader csvLoader = new CsvExcelLoader(ViewModel.CSVFileCompletePath, ViewModel.CSVSeparator, ViewModel.CSVTextQualifier, true, ViewModel.CSVFirstRowHeader, new CsvExcelLoader.ProgressNotifierDelegate(ViewModel.ProgressNotifier));
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                MITEVEX.WPF.UI.frmPrompt.DisplayError("ButtonAdd_Click", ex, MITEVEX.Lang.Core.LanguageManager.Instance[702, false] + " Something wrong: " + ex.Message, true);
            }
        }
        private void ButtonLoadCSV_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The current path is only passed on: readCSV lets the user confirm or change it
                // in the loader dialog.
                readCSV(ViewModel.CSVFileCompletePath);
            }
            catch (Exception ex)
            {
                MITEVEX.WPF.UI.frmPrompt.DisplayError("ButtonLoadCSV_Click", ex, MITEVEX.Lang.Core.LanguageManager.Instance[702, false] + " Something wrong: " + ex.Message, true);
            }
        }
        private void readCSV(string path)
        {
            MITEVEX.WPF.UI.frmCsvLoader loaderForm = new MITEVEX.WPF.UI.frmCsvLoader(path);
            if (loaderForm.ShowDialog() == true)
            {
                // Passes everything the user chose in the dialog, including the tokenizer, to the
                // view model.
                ViewModel.LoadCSV(loaderForm.FileName, loaderForm.Separator, loaderForm.Textqualifier, loaderForm.FirstRowHeader, loaderForm.Tokenizer);
                // The loader is built after LoadCSV, so it reads whatever settings the view model
                // holds after that call.
                CsvExcelLoader csvLoader = new CsvExcelLoader(ViewModel.CSVFileCompletePath, ViewModel.CSVSeparator, ViewModel.CSVTextQualifier, true, ViewModel.CSVFirstRowHeader, new CsvExcelLoader.ProgressNotifierDelegate(ViewModel.ProgressNotifier));
            }
        }
        private void ButtonCheck_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CsvExcelLoader csvLoader = new CsvExcelLoader(ViewModel.CSVFileCompletePath, ViewModel.CSVSeparator, ViewModel.CSVTextQualifier, false, ViewModel.CSVFirstRowHeader, new CsvExcelLoader.ProgressNotifierDelegate(ViewModel.ProgressNotifier));
                if (grdExample != null && grdExample.Columns.Count > 0)
                {
                    grdExample.Columns[0].Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                MITEVEX.WPF.UI.frmPrompt.DisplayError("ButtonLoadCSV_Click", ex, MITEVEX.Lang.Core.LanguageManager.Instance[702, false] + " Problem with the file: " + ex.Message, true);
            }
        }

        #endregion


        #region DATAGRID_EVENTS
        private void dgMappings_RowEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                // Runs only for committed edits. Cancelled edits leave the loader untouched.
                if (e.EditAction == DataGridEditAction.Commit)
                {
                    CsvExcelLoader csvLoader = new CsvExcelLoader(ViewModel.CSVFileCompletePath, ViewModel.CSVSeparator, ViewModel.CSVTextQualifier, true, ViewModel.CSVFirstRowHeader, new CsvExcelLoader.ProgressNotifierDelegate(ViewModel.ProgressNotifier));
                }
            }
            catch (Exception ex)
            {
                MITEVEX.WPF.UI.frmPrompt.DisplayError("ButtonAdd_Click", ex, MITEVEX.Lang.Core.LanguageManager.Instance[702, false] + " Something wrong: " + ex.Message, true);
            }
        }

        private void IsConfirm_ButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only ever set to true here. Nothing in this view clears it.
                ViewModel.MappingConfirmed = true;
            }
            catch (Exception ex)
            {
                MITEVEX.WPF.UI.frmPrompt.DisplayError("confirm button Click", ex, MITEVEX.Lang.Core.LanguageManager.Instance[702, false] + " Something wromg: " + ex.Message, true);
            }
        }

        private void grdExample_AutoGeneratedColumns(object sender, EventArgs e)
        {
            try
            {
                if (grdExample != null && grdExample.Columns.Count > 0)
                {
                    // Hides the third and fourth generated columns whenever columns are
                    // regenerated. In preview mode the first column is hidden as well, until
                    // ButtonCheck shows it again.
                    grdExample.Columns[2].Visibility = Visibility.Hidden;
                    grdExample.Columns[3].Visibility = Visibility.Hidden;
                    if (ViewModel.CSVPreviewMode)
                    {
                        grdExample.Columns[0].Visibility = Visibility.Hidden;
                    }
                }
            }
            catch (Exception ex)
            {
                MITEVEX.WPF.UI.frmPrompt.DisplayError("example columns", ex, MITEVEX.Lang.Core.LanguageManager.Instance[702, false] + " Something wromg: " + ex.Message, true);
            }
        }
        #endregion
    }
}
