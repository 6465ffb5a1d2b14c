/*
 * Code-behind that forwards data-logger text box edits to commands on the settings view model
 * reached through the DataContext, and blocks non-digit typing in those boxes.
 */
using EVVARIO;

using EVVARIO.ViewModels;
using SYBENO.Mvvm;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace SYBENO.Views
{
    /// <summary>
    /// Interaction logic for MainDetailView.xaml
    /// </summary>
    [MvxRegion("PageContent")]
    public partial class MainDetailView
    {
        /// <summary>
        /// Null when DataContext is not a MainDetailViewModel or has no SettingsVM; the handlers
        /// below then do nothing.
        /// </summary>
        AnalysisSettingsViewModel Settings {
            get {
                return (this.DataContext as MainDetailViewModel)?.SettingsVM;
            }
        }

        public MainDetailView()
        {
            InitializeComponent();
        }

        private void MainDetailView_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Sends the box's raw text when focus leaves it; any exception from the cast or the
        /// command is caught and dropped.
        /// </summary>
        private void DataLoggerInterval_LostFocusEvent(object sender, RoutedEventArgs e)
        {
            try {
                Settings?.AdjustDataLoggerInterval?.Execute((sender as TextBox).Text);
            } catch {}
        }

        private void DataLoggerSamples_LostFocusEvent(object sender, RoutedEventArgs e)
        {
            try {
                Settings?.AdjustDataLoggerSamples?.Execute((sender as TextBox).Text);
            } catch {}
        }

        private void DataLogger_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try {
                // Handled set to true cancels the typed input: "7" gets through, while "a" or "-"
                // is rejected.
                Regex tNonNumeric = new Regex("[^0-9]+");
                e.Handled = tNonNumeric.IsMatch(e.Text);
            } catch { }
        }
    }
}
