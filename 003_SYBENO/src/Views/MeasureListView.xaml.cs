/*
 * Code-behind for a WPF view marked for the PageContent region and for content presentation; it
 * only loads its XAML.
 */
using SYBENO.Mvvm;
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;

namespace SYBENO.Views
{
    [MvxRegion("PageContent")]
    [MvxContentPresentation]
    public partial class MeasuresListView : MvxWpfView
    {
        public MeasuresListView()
        {
            InitializeComponent();
        }
    }
}
