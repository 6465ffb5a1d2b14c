/*
 * Code-behind for a data grid page that copies the grid selection into the view model, clears or
 * toggles that selection on left clicks, and hides dgtcRom and dgtcUniversal in J1 mode. A
 * double-click builds a CSV export. It loads a CSV file the user picks and downloads sites,
 * interventions and analyses for the selected record's customer through the analyzer service. It
 * then zeroes sample cells and fills them from each analysis's parsed measures. Finally it writes
 * the result to a second chosen file and starts an add-in file with a refresh command. The
 * handlers read the view model through DataContext, so it must be set before grid events fire.
 */
using SYBENO.Mvvm;
using EVVARIO.Models;
using EVVARIO.Models.J1;
using EVVARIO.Services;
using AASW08_Lib.Core.Data.Analyzer;
using MITEVEX.Utility.Core;
using EVVARIO.ViewModels;
using MvvmCross.Platforms.Wpf.Views;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using MITEVEX.WPF.CSV;
using mitevex.j1grpc;

namespace SYBENO.Views
{
    /// <summary>
    /// Interaction logic for AnalysesImportView.xaml
    /// </summary>
    [MvxRegion("PageContent")]
    public partial class AnalysesImportView : MvxWpfView
    {
        /// <summary>
        /// Null whenever DataContext is not an AnalysesImportViewModel. The selection handler uses
        /// it without a check, while MvxWpfView_DataContextChanged tolerates null through
        /// conditional access.
        /// </summary>
        private AnalysesImportViewModel viewModel => DataContext as AnalysesImportViewModel;

        public AnalysesImportView()
        {
            InitializeComponent();

            // The handlers are attached after InitializeComponent because grdAnalyses is assigned
            // only once the XAML has been loaded.
            grdAnalyses.SelectedCellsChanged += GrdAnalyses_SelectedCellsChanged;
            grdAnalyses.MouseLeftButtonDown += GrdAnalyses_MouseLeftButtonDown;
        }

        private void GrdAnalyses_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // The collection is rebuilt on every change instead of applying the added and removed
            // cells from e, so it always matches SelectedItems. The foreach cast throws if any
            // selected item is not a MemorySlotLib.
            viewModel.MemoriesSelected.Clear();
            foreach (MemorySlotLib item in grdAnalyses.SelectedItems)
                viewModel.MemoriesSelected.Add(item);
        }

        private void GrdAnalyses_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the row of dg.SelectedItem, the first selected item, is tested. A click not
            // over that row clears the whole selection, and a click over it deselects it only when
            // it is the sole selection. With several items selected, clicking the first one
            // changes nothing.
            if (sender is DataGrid dg)
                if (dg.SelectedItems != null)
                    if (dg.SelectedItems.Count > 0)
                    {
                        DataGridRow row = dg.ItemContainerGenerator.ContainerFromItem(dg.SelectedItem) as DataGridRow;
                        // row is null when no container exists for the item, for example when its
                        // row is virtualized off screen, and that case is handled like a click
                        // elsewhere.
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

        private void MvxWpfView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Comparing with == true makes a null view model or a false J1 fall through to
                // Visible. Only a BaseContentViewModel with J1 set hides both columns.
                dgtcRom.Visibility = dgtcUniversal.Visibility = (viewModel as BaseContentViewModel)?.J1 == true ? Visibility.Collapsed : Visibility.Visible;
            }
            catch (Exception ex)
            {
                MITEVEX.Utility.Core.Logger.E(ex, nameof(MvxWpfView_DataContextChanged));
            }
        }

        /// <summary>
        /// As async void, the handler awaits downloads on the UI thread and has no task for callers
        /// to observe. Any failure, including a failed cast or download, ends in the catch below
        /// and is shown in a message box.
        /// </summary>
        private async void GrdAnalyses_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.InitialDirectory = @"C:\AAS\CSV";
                if (openFileDialog.ShowDialog() == true)
                {
                    var ld = new CsvExcelLoader(openFileDialog.FileName, true);
                    // A new CancellationToken can never be cancelled, so each download runs until
                    // it completes or throws.
                    var cancellationToken = new System.Threading.CancellationToken();

                    // SelectedItem must be a J1Record with a Customer. A null from either cast
                    // makes the download call throw, and the catch reports it.
                    var record = (sender as DataGrid).SelectedItem as MITEVEX.J1Comm.Data.J1Record;
                    var service = (AnalyzerService)viewModel.JSERVICEDEBUG;
                    // The downloads run one after another: the customer's sites, then each site's
                    // interventions, then each intervention's analyses. A TabSito, TabIntervento
                    // and TabSample tree is built alongside the CSV writes.
                    var siti = await service.AnaJ1DownloadSiti(record.Customer.ClienteId, null, cancellationToken);
                    List<TabSito> tabSito = new List<TabSito>();
                    foreach (var sito in siti.Siti_)
                    {
                        var tabsito = sito.ToTabSito();
                        tabSito.Add(tabsito);
                        var inter = await service.AnaJ1DownloadInterventi(sito.SitoId, null, cancellationToken);
                        foreach (var intervento in inter.Interventi_)
                        {
                            var inte = intervento.ToTabIntervento(0);
                            tabsito.Interventi.Add(inte);
                            var analyses = await service.AnaJ1DownloadAnalisi(intervento.InterventoId, null, cancellationToken);
                            //Write tab sample
                            for (uint i = 1; i < 5; i++)
                            {
                                // Writes 0 at positions 1 to 4 in twelve columns, namely every
                                // fill constant below except fillDensityInJar, so a column with no
                                // matching measure holds 0. This runs again for each intervention
                                // before its analyses are written.
                                foreach (var column1 in new List<int> { 8, 2, 3, 9, 22, 13, 4, 10, 25, 20, 17, 16 })
                                    ld.WriteSample(i, column1, 0);
                            }
                            foreach (var item in analyses.Analyses_)
                            {
                                // Items of type Analysis use their Numero as position, and any
                                // other type uses composite. For example, an Analysis with Numero
                                // 2 writes to position 2, while another type writes to position 4,
                                // which the zeroing loop also covers.
                                var pos = item.Tipo == (uint)AnalysisType.Analysis ? item.Numero : composite;
                                var sample = item.ToTabSample();
                                inte.Samples.Add(sample);

                                //Fill
                                foreach (var misura in AnalysisStrct.Parser.ParseFrom(item.Strct.ToByteArray()).Measures)
                                {
                                    // Each measure type is mapped to its fill column, and
                                    // DestValue is written there. Types with no case are skipped.
                                    // A second measure of the same type at the same position is
                                    // written after the first.
                                    switch (misura.Type)
                                    {
                                        case MeasureType.DensityInJar:
                                            ld.WriteSample(pos, fillDensityInJar, misura.DestValue);
                                            break;
                                        case MeasureType.DensityInTarret:
                                            ld.WriteSample(pos, fillDensityInTarret, misura.DestValue);
                                            break;
                                        case MeasureType.DensityKnownTarret:
                                            ld.WriteSample(pos, fillDensityKnowTarret, misura.DestValue);
                                            break;
                                        case MeasureType.DensityUnknownTarret:
                                            ld.WriteSample(pos, fillDensityUnknowTarret, misura.DestValue);
                                            break;
                                        case MeasureType.BigTubeDensityInTarret:
                                            ld.WriteSample(pos, fillBigTubeDensityInTarret, misura.DestValue);
                                            break;
                                        case MeasureType.DensityInTarretSovraffollamento:
                                            ld.WriteSample(pos, fillDensityCorrectedTarret, misura.DestValue);
                                            break;
                                        case MeasureType.TypeDensityCorrectedTarret:
                                            ld.WriteSample(pos, fillTypeDensityCorrectedTarret, misura.DestValue);
                                            break;
                                        case MeasureType.BigTubePesoNaturale:
                                            ld.WriteSample(pos, fillTotalPeso, misura.DestValue);
                                            break;
                                        case MeasureType.BigTubeWaterDensity:
                                            ld.WriteSample(pos, fillBigTubeWaterDensity, misura.DestValue);
                                            break;
                                        case MeasureType.BigTubeOilDensity:
                                            ld.WriteSample(pos, fillBigTubeOilDensity, misura.DestValue);
                                            break;
                                        case MeasureType.BigTubeSaturation:
                                            // A destination unit other than G only raises a
                                            // message box, and the value is still written
                                            // unchanged.
                                            if (misura.DestUnit != MeasureUnitType.G)
                                                MessageBox.Show("Unità di misura non prevista");
                                            ld.WriteSample(pos, fillSaturation, misura.DestValue);
                                            break;
                                        case MeasureType.Saturation:
                                            if (misura.DestUnit != MeasureUnitType.G)
                                                MessageBox.Show("Unità di misura non prevista");
                                            ld.WriteSample(pos, fillTotalSaturation, misura.DestValue);
                                            break;
                                        case MeasureType.BigTubeDensityCorrected:
                                            ld.WriteSample(pos, fillBigTubeDensityCorrected, misura.DestValue);
                                            break;
                                    }
                                }
                            }
                        }
                    }
                    // This dialog appears only after every download has finished. Cancelling it
                    // leaves the filled loader unwritten.
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Filter = "CSV files (*.csv)|*.csv";
                    saveFileDialog.InitialDirectory = @"C:\Temp";
                    if (saveFileDialog.ShowDialog() == true)
                    {
                        var filename = saveFileDialog.FileName;
                        ld.WriteUnitTest(filename);
                        var text = $"Execute Macro\n{filename}\nRefreshCSV";
                        // The argument is a slash followed by three newline-separated lines:
                        // Execute Macro, the saved file name and RefreshCSV.
                        System.Diagnostics.Process.Start(@"Résultium.xlam", $"/{text}");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Errore Conversione Analisi: " + ex);
            }
        }

        /// <summary>
        /// These are the second argument of WriteSample, the slot the zeroing loop also uses. The
        /// exception is composite, the position given to non-Analysis items.
        /// </summary>
        private const uint composite = 4;
        private const int fillDensityInJar = 1;
        private const int fillDensityInTarret = 2;
        private const int fillDensityKnowTarret = 3;
        private const int fillDensityUnknowTarret = 4;
        private const int fillDensityCorrectedTarret = 8;
        private const int fillTypeDensityCorrectedTarret = 9;
        private const int fillTotalPeso = 10;
        private const int fillBigTubeWaterDensity = 13;
        private const int fillBigTubeDensityInTarret = 16;
        private const int fillBigTubeOilDensity = 17;
        private const int fillBigTubeDensityCorrected = 20;
        private const int fillSaturation = 22;
        private const int fillTotalSaturation = 25;
    }
}
