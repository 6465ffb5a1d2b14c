/*
 * Code-behind for a WPF view marked for the PageContent region; its constructor only loads the
 * XAML-defined components.
 */
using SYBENO.Mvvm;
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;

namespace SYBENO.Views
{
    [MvxRegion("PageContent")]
    public partial class AnalysisEditSampleView : MvxWpfView
    {
        public AnalysisEditSampleView()
        {
            InitializeComponent();
        }
    }
}
