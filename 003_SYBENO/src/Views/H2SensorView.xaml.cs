/*
 * Code-behind for a sensor page that loads linear correction points from a CSV file and can show
 * the view model's correction dump. When the user picks a file, the view stores its path on the
 * view model and parses the file into a fixed-size array of points. It then writes back the array
 * and the number of rows converted. The array size is taken from the view model's existing
 * LinearCoords, so that must already be set.
 */
using EVVARIO.ViewModels.WPF.H2;
using MvvmCross.Platforms.Wpf.Views;
using Serilog;
using System;
using System.Windows;
using System.Windows.Controls;
using MITEVEX.Utility.Core;
using AASW08_Lib.Core.Data.Analyzer;
using SYBENO.Mvvm;

namespace SYBENO.Views
{
    [MvxRegion("PageContent")]
    public partial class H2SensorView : MvxWpfView
    {
        public H2SensorView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Null when DataContext is not an H2SensorViewModel. The handlers then throw, and their
        /// catch blocks show a message box.
        /// </summary>
        private H2SensorViewModel ViewModel => this.DataContext as H2SensorViewModel;

        private void OpenFileButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog l_DialogOpen = new Microsoft.Win32.OpenFileDialog();

                if (l_DialogOpen.ShowDialog() == true)
                {
                    int count;
                    // The path is stored before parsing. If LoadCsv throws, the new path stays set
                    // while the count and coordinates keep their old values.
                    ViewModel.LinearPath = l_DialogOpen.FileName;
                    DataStructs.CORRECTION_TYPE[] lcoords = LoadCsv(l_DialogOpen.FileName, out count);
                    ViewModel.LinearCount = count;
                    ViewModel.LinearCoords = lcoords;
                }
            }
            catch (NullReferenceException ex)
            {
                MessageBox.Show("Bad csv acces", "LOAD_ERROR");
            }
            catch (Exception ex)
            {
                MessageBox.Show("No csv acces, " + ex);
            }
        }

        private DataStructs.CORRECTION_TYPE[] LoadCsv(string path, out int count)
        {
            var csvPreview = new MITEVEX.WPF.CSV.CsvExcelLoader(path);
            // The array length follows the current LinearCoords, not the file. A null LinearCoords
            // throws here, and OpenFileButton_Click reports that as a bad CSV.
            DataStructs.CORRECTION_TYPE[] ans = new DataStructs.CORRECTION_TYPE[ViewModel.LinearCoords.Length];
            for (int i = 0; i < ans.Length; i++)
            {
                // Every slot starts at UInt16.MaxValue, so slots without a parsed row keep that
                // value.
                ans[i].x = UInt16.MaxValue;
                ans[i].y = UInt16.MaxValue;
            }
            int cntr = 0;
            for (cntr = 0; cntr < ans.Length; cntr++)
            {
                // Reading stops when the file runs out of rows. Extra rows beyond the array length
                // are ignored.
                if (csvPreview.Table.Rows.Count > cntr)
                {
                    var row = csvPreview.Table.Rows[cntr];

                    // Reads the third and fourth columns. Commas become dots, so both "1,5" and
                    // "1.5" parse as 1.5 under the invariant culture.
                    bool pt1Conv_ok = double.TryParse(row[2].ToString().Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double pt1Value);
                    bool pt2Conv_ok = double.TryParse(row[3].ToString().Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double pt2Value);
                    // The first row that fails to parse ends the read, and that row and all later
                    // rows stay at UInt16.MaxValue.
                    if (!(pt1Conv_ok && pt2Conv_ok))
                    {
                        break;
                    }

                    ans[cntr].x = DataStructsFunctions.ToThousandthsOfPercentage(pt1Value);
                    ans[cntr].y = DataStructsFunctions.ToThousandthsOfPercentage(pt2Value);
                }
                else
                    break;
            }
            // This is the number of rows converted. For example, with 10 slots and a file whose
            // third row is bad, count is 2. With 10 slots and 15 good rows, count is 10.
            count = cntr;
            return ans;
        }

        private void onShowCorrectionTable(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Any exception while reading or showing the dump, such as a null view model, is
                // shown as a plain message.
                MessageBox.Show(ViewModel.LinearDump, "correction table");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
