/*
 * A WPF view class marked with the "PageContent" region attribute, with its controls declared in
 * the XAML markup.
 */
using SYBENO.Mvvm;
using MvvmCross.Platforms.Wpf.Views;

namespace SYBENO.Views
{
    /// <summary>
    /// The analysis settings (AnalysisSettingsViewModel).
    /// </summary>
    [MvxRegion("PageContent")]
    public partial class AnalysisSettingsView : MvxWpfView
    {
        public AnalysisSettingsView()
        {
            // Builds the controls declared in the XAML; without this call the view shows nothing.
            InitializeComponent();
        }
    }
}
